/*
 * A document attached to a modification, with its name, its type and the file itself, all as
 * strings.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class UploadDocument
    {
        public string DocumentName { get; set; }
        public string DocumentFile { get; set; }
        public string DocumentType { get; set; }
    }
}
