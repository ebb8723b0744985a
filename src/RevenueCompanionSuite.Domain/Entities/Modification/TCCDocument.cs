namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// The document sent with a certificate change.
    /// </summary>
    public class TCCDocument
    {
        public int TCCDocumentId { get; set; }
        public string TCCId { get; set; }
        public string DocumentName { get; set; }
        public string DocumentFile { get; set; }
        public string DocumentType { get; set; }
    }
}
