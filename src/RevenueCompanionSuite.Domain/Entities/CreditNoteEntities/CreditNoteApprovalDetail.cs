using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.CreditNoteEntities
{
    /// <summary>
    /// One check or authorization of a credit note: who acted, in which role and rank, and when.
    /// </summary>
    public class CreditNoteApprovalDetail
    {
        [Key]
        public int ApprovalDetailId { get; set; }
        public string CreditNoteId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public int ApprovalRankingId { get; set; }
        public string UserId { get; set; }
        public string MerchantCode { get; set; }
        public Guid Guid { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? ActedUponOn { get; set; }
    }
}
