namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A kind of thing a request can be raised on.
    /// </summary>
    public class RequestEntityType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
