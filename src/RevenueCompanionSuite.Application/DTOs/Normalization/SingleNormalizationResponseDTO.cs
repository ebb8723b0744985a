/*
 * Unlike NormalizationRequestDTO, this type carries StatusId and the requester's name rather than
 * RequestedBy, and it embeds the steps taken on the request.
 */
namespace RevenueCompanionSuite.Application.DTOs.Normalization
{
    /// <summary>
    /// One payment normalisation request with the steps taken on it, each named by its user.
    /// </summary>
    public class SingleNormalizationResponseDTO
    {
        public int NormalizationRequestId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        public double ActualAmount { get; set; }
        public double AmountUsed { get; set; }
        public double Balance { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// IsApproved and DateApproved are nullable, so a request not yet decided can hold null in
        /// both.
        /// </summary>
        public bool? IsApproved { get; set; }
        public DateTime DateRequested { get; set; }
        public DateTime? DateApproved { get; set; }
        public string RequestedByName { get; set; }
        /// <summary>
        /// Stays null unless assigned. Each step is a NormalizationApprovalDetailResponseDTO, whose
        /// Status is named only for a StatusId other than 0.
        /// </summary>
        public List<NormalizationApprovalDetailResponseDTO> ApprovalDetail { get; set; }
    }
}
