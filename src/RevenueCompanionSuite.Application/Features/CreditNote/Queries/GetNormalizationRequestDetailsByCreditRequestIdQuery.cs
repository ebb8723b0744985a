/*
 * Answers a MediatR query for a normalisation request's full detail, looked up by its credit
 * request id rather than by its own id. The handler asks the normalisation repository for the
 * detail. It wraps a non-null result as success and a null one as not found.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    /// <summary>
    /// A payment normalisation request with its payment, its assessment and its approval steps.
    /// </summary>
    public class GetNormalizationRequestDetailsByCreditRequestIdQuery : IRequest<Response<NormalizationDetail>>
    {
        /// <summary>
        /// The key the detail is found by; the handler passes it to the repository unchanged.
        /// </summary>
        public int CreditRequestId { get; set; }
    }

    public class GetNormalizationRequestDetailsByCreditRequestIdQueryHandler : IRequestHandler<GetNormalizationRequestDetailsByCreditRequestIdQuery, Response<NormalizationDetail>>
    {
        private readonly INormalizationRepository _normalizationRepository;

        public GetNormalizationRequestDetailsByCreditRequestIdQueryHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        public async Task<Response<NormalizationDetail>> Handle(GetNormalizationRequestDetailsByCreditRequestIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _normalizationRepository.GetNormalizationRequestDetailsByCreditRequestId(request.CreditRequestId);
            // Only a null result counts as not found; any detail object, however sparse, is
            // returned with "success".
            if (response is not null)
                return ApplicationConstants.SuccessMessage(response, "success");
            // Data is null here, so callers must test the status before using it.
            return ApplicationConstants.NotFoundMessage<NormalizationDetail>(null, "No record found");
        }
    }
}
