/*
 * One payer's payment log entry from TaxSmart: payer and tax office names, phone and email, a
 * status string and the creation time.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class PaymentLog
    {
        public int Id { get; set; }
        public string TaxEntityId { get; set; }
        public string TaxPayerName { get; set; }
        public string TaxOfficeName { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Status { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
