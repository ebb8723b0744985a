namespace RevenueCompanionSuite.Domain.Entities.PaymentDenormalization
{
    /// <summary>
    /// A row of the denormalisation audit view: the audit rows written for searched payment
    /// references.
    /// </summary>
    public class DenormalizationAuditView
    {
        public string Id { get; set; }
        public string PaymentReference { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
