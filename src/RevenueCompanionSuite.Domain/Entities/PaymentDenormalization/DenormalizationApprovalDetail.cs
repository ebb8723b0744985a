using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.PaymentDenormalization
{
    /// <summary>
    /// One step on a denormalisation request: who acted, in which role and rank, with what comment
    /// and status.
    /// </summary>
    public class DenormalizationApprovalDetail
    {
        [Key]
        public int DenormalizationApprovalDetailApprovalId { get; set; }
        public string DenormalizationId { get; set; }
        public int RankingId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string Comment { get; set; }
        public string UserId { get; set; }
        public string CreatedBy { get; set; }
        public string RoleName { get; set; }
        public int Status { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
