namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A supporting document sent with a new credit note.
    /// </summary>
    public class DocumentRequestDTO
    {
        public string DocumentName { get; set; }

        public string DocumentFile { get; set; }

        public string DocumentDescription { get; set; }

        public string DocumentType { get; set; }
    }
}
