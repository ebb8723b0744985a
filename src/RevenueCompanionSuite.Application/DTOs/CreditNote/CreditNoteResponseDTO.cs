using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;

namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// Full credit note view: request details; the initiator, validator and authorizer ids, names,
    /// comments and dates; status and rejection tracking; attached documents and approval-detail
    /// entities; and checker and authorizer counters.
    /// </summary>
    public class CreditNoteResponseDTO
    {
        public string PayerName { get; set; }

        public string RevenueCode { get; set; }

        public DateTime? PaymentDate { get; set; }

        public DateTime? CreatedOn { get; set; }

        public string BankName { get; set; }

        public string PaymentPeriod { get; set; }

        public string BankBranch { get; set; }

        public string Purpose { get; set; }

        public string CreditDocumentSource { get; set; }

        /// <summary>
        /// OriginCreditNoteId and ParentCreditNoteId are plain strings, and nothing here ties them
        /// to CreditNoteId values.
        /// </summary>
        public string OriginCreditNoteId { get; set; }

        public string ParentCreditNoteId { get; set; }

        public string InitiatorUserId { get; set; }

        public string AuthorizerUserId { get; set; }

        public string ValidatorUserId { get; set; }

        public string Agency { get; set; }

        public decimal? Amount { get; set; }

        public string RevenueName { get; set; }

        public string BranchCode { get; set; }

        public string AgencyCode { get; set; }

        public string PayerAddress { get; set; }

        /// <summary>
        /// StatusId is a nullable int that sits next to the Status text, and the two are set
        /// independently.
        /// </summary>
        public int? StatusId { get; set; }

        public int? RejectedAt { get; set; }

        public int? RejectCounter { get; set; }

        public string InitiatorComment { get; set; }

        public string AuthorizerComment { get; set; }

        public string ValidatorComment { get; set; }

        public string AuthorizerName { get; set; }

        public string ValidatorName { get; set; }

        public string InitiatorName { get; set; }

        public string Status { get; set; }

        public string BankCode { get; set; }

        public DateTime? DateAuthorized { get; set; }

        public DateTime? DateValidated { get; set; }

        /// <summary>
        /// Each new instance gets a fresh random GUID string, so a response built without copying
        /// the id carries a made-up value instead of null.
        /// </summary>
        public string CreditNoteId { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Virtual lists of domain entities, left null until assigned.
        /// </summary>
        public virtual List<Document> Document { get; set; }

        public virtual List<CreditNoteApprovalDetail> CreditNoteApprovalDetail { get; set; }

        /// <summary>
        /// The counters default to 0, and no member here checks CountOfChecked against
        /// NoOfCheckersRequired.
        /// </summary>
        public int NoOfCheckersRequired { get; set; }

        public int CountOfChecked { get; set; }

        public int NoOfAuthorizersRequired { get; set; }

        public int CountOfAuthorized { get; set; }
    }
}
