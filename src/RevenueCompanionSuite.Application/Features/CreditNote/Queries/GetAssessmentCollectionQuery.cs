/*
 * Looks up the assessment and collection linked to a payment reference and an assessment
 * reference. The handler passes both references to
 * INormalizationRepository.GetAssessmentAndCollection. On success it returns the repository's
 * AssessmentCollectionDTO; on any failure it returns a not-found response with null data.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    public class GetAssessmentCollectionQuery : IRequest<Response<AssessmentCollectionDTO>>
    {
        /// <summary>
        /// [Required] only takes effect where data-annotation validation is run. Handle passes both
        /// references on without its own check.
        /// </summary>
        [Required]
        public string PaymentRefNo { get; set; }
        [Required]
        public string AssessmentRefNo { get; set; }
    }

    public class GetAssessmentCollectionQueryHandler : IRequestHandler<GetAssessmentCollectionQuery, Response<AssessmentCollectionDTO>>
    {
        private readonly INormalizationRepository _creditNoteRepository;

        public GetAssessmentCollectionQueryHandler(INormalizationRepository creditNoteRepository)
        {
            _creditNoteRepository = creditNoteRepository;
        }

        public async Task<Response<AssessmentCollectionDTO>> Handle(GetAssessmentCollectionQuery request, CancellationToken cancellationToken)
        {
	    var response  = await _creditNoteRepository.GetAssessmentAndCollection(request.PaymentRefNo, request.AssessmentRefNo);
	    if (response.Succeeded)
	    {
		// On success only response.Data is kept; the repository's message is replaced with
		// "success".
		return ApplicationConstants.SuccessMessage(response.Data, "success");
	    }
	     // Every repository failure is reported as "No record found", so the repository's own
	     // message is dropped.
	     return ApplicationConstants.NotFoundMessage<AssessmentCollectionDTO>(null,"No record found");
	}
    }
}
