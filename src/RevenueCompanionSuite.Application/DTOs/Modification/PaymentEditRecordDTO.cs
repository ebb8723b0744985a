/*
 * Editable payment fields in flat form: payer name and address, agency, revenue name and payment
 * period, all strings.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PaymentEditRecordDTO
    {
#nullable disable 
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
        public string PaymentPeriod { get; set; }
    }
}
