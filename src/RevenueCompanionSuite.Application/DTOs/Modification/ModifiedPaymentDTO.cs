/*
 * Payment summary keyed by reference number. Amount is a float, unlike the decimal amount in
 * PaymentDTO, so copying between the two needs an explicit cast.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class ModifiedPaymentDTO
    {
#nullable disable 
        public string PaymentRefNumber { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
        public string RevenueCode { get; set; }
        public string AgencyCode { get; set; }
        public string PaymentPeriod { get; set; }
        public float Amount { get; set; }
    }
}
