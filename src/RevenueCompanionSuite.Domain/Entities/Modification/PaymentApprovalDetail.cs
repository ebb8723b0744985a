/*
 * Entity for one action on a payment change, linked by the PaymentId string with no navigation.
 * Its string key is marked identity-generated, and the non-nullable CreatedOn and ActedUponOn read
 * DateTime.MinValue when unset.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// One checker's or authorizer's action on a payment change.
    /// </summary>
    public class PaymentApprovalDetail
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string PaymentApprovalId { get; set; }
        public string PaymentId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
