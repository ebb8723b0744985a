/*
 * Entity for one action on a high-net-worth request, linked to HighNetworthRequest only by the
 * HighNetWorthId number. ActedUponOn is non-nullable, so an unset value holds DateTime.MinValue.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.HighNetWorth
{
    /// <summary>
    /// One checker's or authorizer's action on a high-net-worth request.
    /// </summary>
    public class HighNetworthApprovalDetails
    {
        [Key]
        public int ApprovalDetailId { get; set; }
        public int HighNetWorthId { get; set; }
        public string UserId { get; set; }
        public string RoleName { get; set; }
        public string RequestType { get; set; }
        public int ApprovalRankingId { get; set; }
        public string Comment { get; set; }
        public string MerchantCode { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
