namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    /// <summary>
    /// A payment deposited against an assessment (its bill's base number).
    /// </summary>
    public class DepositOnConsent
    {
        public int Id { get; set; }
        public string PaymentRefNumber { get; set; }
        public string AssessmentRefNumber { get; set; }
    }
}
