/*
 * Answers a MediatR query for one payment normalisation request by its id. The handler passes the
 * id to the normalisation repository and wraps whatever comes back in a Response. A found record
 * is returned as success; a missing one is returned as not found.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    /// <summary>
    /// One payment normalisation request with the steps taken on it.
    /// </summary>
    public class GetNormalizationRequestByIdQuery : IRequest<Response<SingleNormalizationResponseDTO>>
    {
        public int Id { get; set; }
    }

    public class GetNormalizationRequestByIdQueryHandler : IRequestHandler<GetNormalizationRequestByIdQuery, Response<SingleNormalizationResponseDTO>>
    {
        private readonly INormalizationRepository _normalizationRepository;

        public GetNormalizationRequestByIdQueryHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        public async Task<Response<SingleNormalizationResponseDTO>> Handle(GetNormalizationRequestByIdQuery request, CancellationToken cancellationToken)
        {
            var response = await _normalizationRepository.GetNormalizationRequestById(request.Id);
            // A null from the repository is the only not-found case. Any other result is returned
            // as success, with the message "success".
            if (response is not null)
                return ApplicationConstants.SuccessMessage(response, "success");
            // The not-found answer carries null as its data, so a caller must check the status
            // before reading Data.
            return ApplicationConstants.NotFoundMessage<SingleNormalizationResponseDTO>(null, "No record found");
        }
    }
}
