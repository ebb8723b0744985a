/*
 * Document record returned for a credit note: its ids, name, description, type and the file
 * content held as a string.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    public class DocumentResponseDTO
    {
        public string DocumentId { get; set; }

        public string DocumentName { get; set; }

        public string CreditNoteId { get; set; }

        public string DocumentFile { get; set; }

        public string DocumentDescription { get; set; }

        public string DocumentType { get; set; }
    }
}
