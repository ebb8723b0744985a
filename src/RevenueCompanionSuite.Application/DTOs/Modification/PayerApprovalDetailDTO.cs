/*
 * One approval action on a payer modification, recording who acted, in which role and ranking,
 * with a comment and timestamps.
 */
using System;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PayerApprovalDetailDTO
    {
#nullable disable 
        public string PayerApprovalId { get; set; }
        public string PayerId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        /// <summary>
        /// Status is a bare int and ActedUponOn is a non-nullable DateTime. An unset value
        /// therefore reads as 0 and DateTime.MinValue.
        /// </summary>
        public int Status { get; set; }
        public string CreatedBy { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
