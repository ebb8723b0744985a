/*
 * Results come back in three shapes: plain values or lists, Response wrappers, and
 * RepositoryResponseDTO results. The query handlers read a RepositoryResponseDTO's Succeeded,
 * Data, Message and ResponseCode to build their answer. A request can be fetched by its own id or,
 * with its payment, assessment and steps, by its credit request id.
 */
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    /// <summary>
    /// Payment normalisation: the requests that set a payment against an assessment and their
    /// approval, the payment and assessment look-ups they rest on, the normalisation database's
    /// requests awaiting approval, and the revenues a user may act on.
    /// </summary>
    public interface INormalizationRepository
    {
        /// <summary>
        /// Reports only whether the request was added, with no message or id.
        /// </summary>
        Task<bool> AddNormalizationRequest(CreateNormalizationRequestDTO request);
        /// <summary>
        /// Approval takes a payment period as well as a comment. Disapproval has its own method and
        /// needs only the comment.
        /// </summary>
        Task<RepositoryResponseDTO<bool>> ApproveNormalizationRequest(int NormalizationRequestId, bool isApproved, string comment, string paymentperiod);
        Task<RepositoryResponseDTO<bool>> DisApproveNormalizationRequest(int NormalizationRequestId, string comment);
        Task<Response<string>> ValidateNormalizationRequest(string Comment, int NormalisationRequestId);
        /// <summary>
        /// excludedRequestId defaults to 0, as does SearchByPaymentRef's below.
        /// </summary>
        Task<Response<SearchFromAssessmentDTO>> GetAssessmentInfoByAssessmentRef(string assessmentRef, string paymentRefNo, int excludedRequestId = 0);
        Task<Response<AssessmentCollectionDTO>> GetAssessmentAndCollection(string PaymentRefNo, string AssessmentRefNo);
        /// <summary>
        /// SearchByPaymentRefQueryHandler passes only the reference, so it always searches with
        /// excludedRequestId 0.
        /// </summary>
        Task<RepositoryResponseDTO<SearchFromReconciliationDTO>> SearchByPaymentRef(string paymentRef, int excludedRequestId = 0);
        Task<RepositoryResponseDTO<SearchFromReconciliationDTO>> SearchPaymentRecordByPaymentRef(string paymentRef);
        /// <summary>
        /// statusId is a normalisation request's StatusId, whose numbers CreditNoteStatusConstant
        /// names.
        /// </summary>
        Task<List<NormalizationDTO>> GetNormalizationRequestList(int? statusId);
        /// <summary>
        /// The query handlers treat a null from this method, or from the details method below, as
        /// not found.
        /// </summary>
        Task<SingleNormalizationResponseDTO> GetNormalizationRequestById(int id);
        Task<NormalizationDetail> GetNormalizationRequestDetailsByCreditRequestId(int creditRequestId);
        Task<List<NormalizationRequestDTO>> GetNormalizationRequestsNotAttendedToByUser(string userId);
        Task<List<NormalisationRequestDto>> GetPendingNormalizationRequestList();
        /// <summary>
        /// Per PayerType, the DA list holds requests for payers known by UTIN, and the AG list
        /// below holds those known by TCC.
        /// </summary>
        Task<List<NormalisationRequestDto>> GetNormalisationRequestForApprovalForDAPayers();
        Task<List<NormalisationRequestDto>> GetNormalisationRequestForApprovalForAGPayers();
        Task<Response<string>> UpdateUserRevenueAsync(UpdateUserRevenueDto request);
        Task<Response<List<UserRevenueResponseDto>>> GetUserRevenueAsync(string userId);
    }
}
