/*
 * Holds one request to undo a payment's normalisation: the payment's references, payer and
 * amounts, who normalised it and why, and its approval state. It also carries the checker and
 * authorizer counts, the approval record and the per-step DenormalizationApprovalDetail rows.
 */
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Enums;
using RevenueCompanionSuite.Domain.Enums.Denormalization;

namespace RevenueCompanionSuite.Domain.Entities.PaymentDenormalization
{
    /// <summary>
    /// A request to undo a payment's normalisation, with its approval progress and the payment it
    /// names.
    /// </summary>
    public class DenormalizationRequest
    {
        public int Id { get; set; }
        public string DenormalizationRequestId { get; set; }
        public string DenormalizationRequestNumber { get; set; }
        public string PaymentRefNumber { get; set; }
        public string PaymentReference { get; set; }
        public string PayValuePaymentReference { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// A new request defaults to 0, which matches no ModeOfRequest member, so it is neither MDA
        /// nor Bank until set.
        /// </summary>
        public ModeOfRequest ModeOfRequest { get; set; }
        public PayValueModeOfRequest PayValueModeOfRequest { get; set; }
        public string RevenueName { get; set; }
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public DateTime? PaymentDate { get; set; }
        public decimal PaymentAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public int? RequestedBalanceDays { get; set; }
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        public string ReasonForDenormilisation { get; set; }
        public string RequestedBy { get; set; }
        public DateTime RequestedDate { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// StatusId is a plain int, Status a StatusEnum (1, 2 or 4) and ApprovalStatus an
        /// ApprovalState; nothing in this class keeps the three in step.
        /// </summary>
        public int StatusId { get; set; }
        public StatusEnum Status { get; set; }
        public ApprovalState ApprovalStatus { get; set; }
        public int RankingId { get; set; }
        /// <summary>
        /// The Required fields give how many checkers and authorizers must act, and the CountOf
        /// fields how many have; e.g. 2 checkers required with CountOfChecked at 1 leaves one check
        /// to go.
        /// </summary>
        public int NumberOfValidator { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public bool IsApproved { get; set; }
        public DateTime? DateApproved { get; set; }
        public int RejectedCounter { get; set; }
        public string RejectedBy { get; set; }
        public bool? Editable { get; set; }
        public bool IsCaptured { get; set; }
        /// <summary>
        /// ExtractedOn is a DateTimeOffset, so unlike the DateTime fields it keeps its UTC offset.
        /// </summary>
        public DateTimeOffset? ExtractedOn { get; set; }
        public bool IsDeleted { get; set; }
        public virtual Approval DenormalizationApproval { get; set; }
        public virtual ICollection<DenormalizationApprovalDetail> DenormalizationApprovalDetail { get; set; }
    }
}
