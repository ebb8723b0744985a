/*
 * Entity for a payment change request. It holds the payment's reference, receipt, amounts, method
 * and date, the payer and officer details, and the existing and modified details of the named
 * field. It also records the approval counts and state, rejection data, and audit and delete
 * fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RevenueCompanionSuite.Domain.Common;

namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A change raised to a payment, and where it stands in its approval.
    /// </summary>
    public class Payment
    {
        /// <summary>
        /// PaymentId is a string key with no default here, so it is null on a new instance.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string PaymentId { get; set; }
        public string PaymentRefNo { get; set; }
        public string PayerName { get; set; }
        public string ExistingDetails { get; set; }
        public string ModifiedDetails { get; set; }
        public string ModifiedField { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// StatusId and PaymentApprovalState are separate status fields; the enum defaults to
        /// Created, its first member, on a new instance.
        /// </summary>
        public int StatusId { get; set; }
        public PaymentApprovalState PaymentApprovalState { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int CountOfAuthorized { get; set; }
        /// <summary>
        /// RejectedCounter starts at 0 and RejectedBy at null on a new instance.
        /// </summary>
        public int RejectedCounter { get; set; }
        public string RejectedBy { get; set; }
        public bool IsApproved { get; set; }
        public DateTime? DateApproved { get; set; }
        public string ReceiptNo { get; set; }
        /// <summary>
        /// Amount and PaymentAmount are separate decimals that this class does not relate.
        /// </summary>
        public decimal Amount { get; set; }
        public string Narration { get; set; }
        public string PayerId { get; set; }
        public string Location { get; set; }
        public decimal VATRate { get; set; }
        public DateTime PaymentDate { get; set; }
        public int ModificationReasonId { get; set; }
        public string PublicId { get; set; }
        public string Organization { get; set; }
        public string OfficerTitle { get; set; }
        public string OfficerFullName { get; set; }
        public string OfficerDepartment { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Created and LastModified are separate from CreatedOn and, being non-nullable, hold
        /// DateTime.MinValue unless set.
        /// </summary>
        public DateTime Created { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
        public string AssessmentRefNo { get; set; }
        /// <summary>
        /// Nullable, like PayerPayloadId, so it is null rather than 0 when not given.
        /// </summary>
        public int? PaymentMethodID { get; set; }
        public string PaymentMethod { get; set; }
        public decimal PaymentAmount { get; set; }
        public int? PayerPayloadId { get; set; }
        /// <summary>
        /// Holds a ModificationType enum value as an int; PaymentModification is 1, so an unset 0
        /// matches no member.
        /// </summary>
        public int ModificationTypeId { get; set; }
        /// <summary>
        /// A nullable Guid, so it is null unless set.
        /// </summary>
        public Guid? VerificationId { get; set; }
    }
}
