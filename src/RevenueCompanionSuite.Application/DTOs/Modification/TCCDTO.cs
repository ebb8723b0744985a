/*
 * A TCC modification request: a [Required] TCC number, the current and edited records, a document
 * and a reason. Unlike PayerDTO and PaymentDTO, this class declares Document without a ?.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class TCCDTO
    {
        [Required]
        public string TCCNo { get; set; }
        public TCCRecord? TCCSearchRecord { get; set; }
        public TCCEditRecord? TCCEditRecord { get; set; }
        public UploadDocument Document { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
    }

    /// <summary>
    /// The #nullable disable inside this class lasts to the end of the file and covers
    /// TCCEditRecord as well. BusinessType is [Required] in both records.
    /// </summary>
    public class TCCRecord
    {
#nullable disable 
        [Required]
        public string BusinessType { get; set; }
        public string PayerName { get; set; }

    }

    public class TCCEditRecord
    {
#nullable disable 
        [Required]
        public string BusinessType { get; set; }
    }
}
