/*
 * A plain data holder with no logic; because nullable annotations are disabled below, its string
 * members may be null without compiler warnings.
 */
using System;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// One approver's action on a payment change. It has the same shape as PayerApprovalDetailDTO.
    /// </summary>
    public class PaymentApprovalDetailDTO
    {
#nullable disable 
        public string PaymentApprovalId { get; set; }
        public string PaymentId { get; set; }
        public string Comment { get; set; }
        public string RoleName { get; set; }
        public string UserId { get; set; }
        public int ApprovalRankingId { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// These DateTime members are non-nullable, so any left unset read as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime UpdatedOn { get; set; }
        /// <summary>
        /// Status is a bare int with no mapping here; when unset it is 0.
        /// </summary>
        public int Status { get; set; }
        public string CreatedBy { get; set; }
        public DateTime ActedUponOn { get; set; }
        public string Fullname { get; set; }
        public string Title { get; set; }
    }
}
