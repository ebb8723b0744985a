namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A document sent with a modification request; PayerId holds the request's id.
    /// </summary>
    public class PayerDocument
    {
        public int Id { get; set; }
        public string PayerId { get; set; }
        public string DocumentName { get; set; }
        public string DocumentFile { get; set; }
        public string DocumentType { get; set; }
    }
}
