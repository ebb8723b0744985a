namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A new payment normalisation request as the add command hands it to the repository; a
    /// TransType of "1" marks the payment used.
    /// </summary>
    public class CreateNormalizationRequestDTO
    {
        public int MenuSetupId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        public double ActualAmount { get; set; }
        public double AmountUsed { get; set; }
        public double Balance { get; set; }
        public DateTime DateRequested { get; set; }
        public string MerchantCode { get; set; }
        public string TransType { get; set; }
        public string PaymentPeriod { get; set; }
    }
}
