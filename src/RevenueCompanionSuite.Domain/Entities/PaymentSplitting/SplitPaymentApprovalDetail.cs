/*
 * Maps a row of the Approval.SplitPaymentApprovalDetail table: one user's action on a pending
 * split, with role, ranking id, merchant and comment.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.PaymentSplitting
{
    /// <summary>
    /// One checker's or authorizer's action on a split awaiting approval (TempSplitReceiptId).
    /// </summary>
    [Table("SplitPaymentApprovalDetail", Schema = "Approval")]
    public class SplitPaymentApprovalDetail
    {
        [Key]
        public int ApprovalDetailId { get; set; }
        /// <summary>
        /// A string, to match TempSplitReceipt's string Id; the Guid below is a separate value.
        /// </summary>
        public string TempSplitReceiptId { get; set; }
        public Guid Guid { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string MerchantCode { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
