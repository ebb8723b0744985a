/*
 * Gets a fresh GUID string id on construction and refers to its credit note only through the
 * CreditNoteId string, with no navigation property.
 */
namespace RevenueCompanionSuite.Domain.Entities.CreditNoteEntities
{
    /// <summary>
    /// A supporting document of a credit note.
    /// </summary>
    public class Document
    {
        public string DocumentId { get; set; } = Guid.NewGuid().ToString();
        public string CreditNoteId { get; set; }
        public string DocumentName { get; set; }
        public string DocumentFile { get; set; }
        public string DocumentDescription { get; set; }
        public string DocumentType { get; set; }
    }
}
