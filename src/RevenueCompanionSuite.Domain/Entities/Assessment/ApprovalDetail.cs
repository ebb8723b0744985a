using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Assessment
{
    /// <summary>
    /// One check, authorization or rejection of a normalisation request: who acted, in which role
    /// and rank, and when.
    /// </summary>
    [Table("ApprovalDetail", Schema = "Approval")]
    public class ApprovalDetail
    {
        [Key]
        public int ApprovalDetailId { get; set; }
        public int NormalizationRequestId { get; set; }
        public NormalizationRequest NormalizationRequest { get; set; }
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
