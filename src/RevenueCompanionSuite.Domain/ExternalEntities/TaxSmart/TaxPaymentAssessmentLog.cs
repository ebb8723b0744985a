namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    /// <summary>
    /// Links a payment to the assessment it was applied to.
    /// </summary>
    public class TaxPaymentAssessmentLog
    {
        public int Id { get; set; }
        public int PaymentId { get; set; }
        public int AssessmentId { get; set; }
    }
}
