namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    /// <summary>
    /// The Dratetra collection database's record that a payment was normalised.
    /// </summary>
    public class CollectionReportNormalisation
    {
        public int Id { get; set; }
        public string PaymentRefNumber { get; set; }
    }
}
