/*
 * One approval action on a TCC modification, recording who acted, in which role and ranking, with
 * a comment and timestamps. An unset Status reads as 0.
 */
using System;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class TCCApprovalDetailDTO
    {
#nullable disable 
        public string TCCApprovalId { get; set; }
        public string TCCId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        public int Status { get; set; }
        public string CreatedBy { get; set; }
        public DateTime ActedUponOn { get; set; }
    }
}
