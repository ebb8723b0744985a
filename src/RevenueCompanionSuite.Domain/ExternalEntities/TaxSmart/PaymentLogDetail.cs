/*
 * One paid item from TaxSmart: its payment reference, title, UPN and method, with the amount as a
 * decimal and a currency string beside it.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    public class PaymentLogDetail
    {
        public int Id { get; set; }
        public int PaymentLogId { get; set; }
        public string PaymentReference { get; set; }
        public string PaymentTitle { get; set; }
        public string UPN { get; set; }
        public string PaymentMethod { get; set; }
        public decimal AmountPaid { get; set; }
        public string Currency { get; set; }
    }
}
