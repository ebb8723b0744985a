/*
 * Entity for one action on a payer modification, keyed by an int and linked to its Payer only
 * through the PayerId string, recording who acted, role, rank, comment and times.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// One checker's or authorizer's action on a payer modification request.
    /// </summary>
    public class PayerApprovalDetail
    {
        [Key]
        public int PayerApprovalId { get; set; }
        public string PayerId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
