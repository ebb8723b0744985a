/*
 * Entity in the Request schema for one normalisation. It stores the amounts, the payment period,
 * the approval counts needed and reached, status and outcome, and requester details. Its
 * ApprovalDetail rows record each action on it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Assessment
{
    /// <summary>
    /// A request to set part of a payment against an assessment (payment normalisation), with its
    /// approval progress; StatusId follows CreditNoteStatusConstant.
    /// </summary>
    [Table("NormalizationRequest", Schema = "Request")]
    public class NormalizationRequest
    {
        [Key]
        public int NormalizationRequestId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        /// <summary>
        /// ActualAmount, AmountUsed and Balance are doubles set independently; this class does not
        /// derive Balance from the other two.
        /// </summary>
        public double ActualAmount { get; set; }
        public double AmountUsed { get; set; }
        public double Balance { get; set; }
        public string PaymentPeriod { get; set; }
        public int CreditNoteRequestTypeId { get; set; }
        public int ModuleApprovalId { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        /// <summary>
        /// For example, NoOfAuthorizersRequired 2 with CountOfAuthorized 1 means one authorization
        /// is still owed.
        /// </summary>
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public bool IsApprovalSequence { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// Nullable, so the outcome has an unset value besides true and false, kept apart from
        /// StatusId.
        /// </summary>
        public bool? IsApproved { get; set; }
        /// <summary>
        /// Non-nullable, as is CreatedOn, so an unset value is DateTime.MinValue rather than null;
        /// DateApproved is nullable.
        /// </summary>
        public DateTime DateRequested { get; set; }
        public DateTime? DateApproved { get; set; }
        public string MerchantCode { get; set; }
        public string RequestedById { get; set; }
        public string RequestedByName { get; set; }
        public string RequestedByEmail { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// Rows whose NormalizationRequestId equals this id; null on a new instance until loaded or
        /// assigned.
        /// </summary>
        public List<ApprovalDetail> ApprovalDetail { get; set; }
    }
}
