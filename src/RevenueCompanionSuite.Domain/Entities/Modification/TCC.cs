/*
 * Entity for a tax clearance certificate change: the certificate number, payer name, existing and
 * modified details of the named field, the reason, status, the approval counts needed and reached,
 * and the outcome.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A change raised to a tax clearance certificate, and where it stands in its approval.
    /// </summary>
    public class TCC
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string TCCId { get; set; }
        public string TCCNo { get; set; }
        public string PayerName { get; set; }
        public string ExistingDetails { get; set; }
        public string ModifiedDetails { get; set; }
        public string ModifiedField { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public int StatusId { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int CountOfAuthorized { get; set; }
        /// <summary>
        /// A plain bool, so false is also its value before any decision, and DateApproved stays
        /// null until set.
        /// </summary>
        public bool IsApproved { get; set; }
        public DateTime? DateApproved { get; set; }
    }
}
