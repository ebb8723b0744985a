/*
 * Entity for a credit-note request. It holds payer, revenue, agency, bank and payment details, the
 * purpose and source, and the ids of earlier requests it relates to. It also keeps the status,
 * outcome and the checker and authorizer counts needed and reached.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Domain.Entities.CreditNoteEntities
{
    /// <summary>
    /// A credit-note request with its approval progress. The id and creation time are given when
    /// the request is made, as nothing else sets them before it is saved.
    /// </summary>
    public class CreditNoteRequest
    {
        [Key]
        public string CreditNoteId { get; set; } = Guid.NewGuid().ToString();
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string Agency { get; set; }
        public string AgencyCode { get; set; }
        /// <summary>
        /// Nullable, so a missing amount is null rather than zero; PaymentDate is likewise
        /// nullable.
        /// </summary>
        public decimal? Amount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentPeriod { get; set; }
        public string BankName { get; set; }
        public string BankCode { get; set; }
        public string BankBranch { get; set; }
        public string BranchCode { get; set; }
        public string Purpose { get; set; }
        public string CreditDocumentSource { get; set; }
        public string InitiatorComment { get; set; }
        /// <summary>
        /// Both are plain id strings with no navigation, so reaching the referenced requests takes
        /// separate lookups.
        /// </summary>
        public string PreviousCreditNoteId { get; set; }
        public string OriginCreditNoteId { get; set; }
        /// <summary>
        /// Nullable with no default, so it is null, not 0, until set.
        /// </summary>
        public int? RejectCounter { get; set; }
        /// <summary>
        /// Takes the numbers of the Status enum, where Approved and Completed share 4.
        /// </summary>
        public int StatusId { get; set; }
        public bool? IsApproved { get; set; }
        public DateTime? DateApproved { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public string MerchantCode { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// DateTime.Now is local server time with Kind Local, not UTC.
        /// </summary>
        public DateTime CreatedOn { get; set; } = DateTime.Now;
        /// <summary>
        /// A plain bool that defaults to false, unlike the nullable IsDeleted on the agency and
        /// revenue requests.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
