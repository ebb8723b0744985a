/*
 * Flattened approval-detail row for a credit note that joins the step's comment, role, ranking and
 * acting user with revenue, amount, bank and audit fields.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    public class CreditNoteApprovalDetailDTO
    {
        public int ApprovalDetailId { get; set; }

        public string Comment { get; set; }

        public string RoleName { get; set; }

        public string RevenueCode { get; set; }

        public string RevenueName { get; set; }

        public string CreditNoteId { get; set; }

        public string PaymentPeriod { get; set; }

        public int ApprovalRankingId { get; set; }

        public string UserId { get; set; }

        public DateTime? ActedUponOn { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? LastUpdated { get; set; }

        public string UpdatedBy { get; set; }

        /// <summary>
        /// Defaults to false, not null, on a new instance.
        /// </summary>
        public bool? IsDeleted { get; set; } = false;

        public decimal? Amount { get; set; }

        public DateTime? DeletedOn { get; set; }

        public string DeletedBy { get; set; }

        /// <summary>
        /// A struct, so an unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid Guid { get; set; }

        public string MerchantCode { get; set; }

        public string FullName { get; set; }

        public string BankCode { get; set; }
    }
}
