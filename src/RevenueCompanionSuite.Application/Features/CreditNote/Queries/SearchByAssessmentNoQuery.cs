/*
 * Answers an assessment look-up for a payment by handing both reference numbers to the
 * normalisation repository and passing its response on, or a failure response when it has none.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    /// <summary>
    /// Looks an assessment up for a payment, checking that the payment may be set against it.
    /// </summary>
    public class SearchByAssessmentNoQuery : IRequest<Response<SearchFromAssessmentDTO>>
    {
        public string AssessmentRefNo { get; set; }
        public string PaymentRefNo { get; set; }
    }

    public class SearchByAssessmentNoQueryHandler : IRequestHandler<SearchByAssessmentNoQuery, Response<SearchFromAssessmentDTO>>
    {
        /// <summary>
        /// Set once by the constructor; the handler holds no other state, so each query goes
        /// straight to this repository.
        /// </summary>
        private readonly INormalizationRepository _normalizationRepository;

        public SearchByAssessmentNoQueryHandler(INormalizationRepository normalizationRepository)
        {
            _normalizationRepository = normalizationRepository;
        }

        /// <summary>
        /// Both reference numbers pass to the repository unchanged and unchecked, so empty or null
        /// values reach it as given.
        /// </summary>
        public async Task<Response<SearchFromAssessmentDTO>> Handle(SearchByAssessmentNoQuery request, CancellationToken cancellationToken)
        {
            // The repository answers null when the look-up itself failed.
            return await _normalizationRepository.GetAssessmentInfoByAssessmentRef(request.AssessmentRefNo, request.PaymentRefNo)
                ?? ApplicationConstants.FailureMessage<SearchFromAssessmentDTO>(null, "No record found");
        }
    }
}
