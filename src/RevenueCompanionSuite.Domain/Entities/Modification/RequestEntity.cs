namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// The thing a request is raised on (EntityId, e.g. a payment's public id) with its tax lines.
    /// </summary>
    public class RequestEntity
    {
        public int Id { get; set; }
        public string EntityId { get; set; }
        public string AssesedTaxIDs { get; set; }
        public int EntityTypeId { get; set; }
    }
}
