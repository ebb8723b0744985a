/*
 * Approval progress is held as required counts beside achieved counts, one pair for checkers and
 * one for authorizers. This type does not derive IsApproved or DateApproved from those counts.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A payment normalisation request with its approval progress.
    /// </summary>
    public class NormalizationRequestDTO
    {
        public int NormalizationRequestId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        public double ActualAmount { get; set; }
        public double AmountUsed { get; set; }
        public double Balance { get; set; }
        public int ModuleApprovalId { get; set; }
        /// <summary>
        /// The checker pair is two independent ints, and nothing here stops CountOfChecked
        /// exceeding NoOfCheckersRequired.
        /// </summary>
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public bool IsApprovalSequence { get; set; }
        /// <summary>
        /// IsApproved is nullable, so null is a third state beside true and false, with
        /// DateApproved likewise nullable.
        /// </summary>
        public bool? IsApproved { get; set; }
        public DateTime DateRequested { get; set; }
        public DateTime? DateApproved { get; set; }
        public string MerchantCode { get; set; }
        public string RequestedBy { get; set; }
    }
}
