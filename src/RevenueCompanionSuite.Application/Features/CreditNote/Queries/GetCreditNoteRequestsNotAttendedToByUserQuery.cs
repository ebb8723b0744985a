/*
 * Fetches the normalization requests for a user id by calling
 * INormalizationRepository.GetNormalizationRequestsNotAttendedToByUser. The handler wraps the
 * returned list in a Response. Whether the call counts as a success depends only on the list being
 * non-null.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    public class GetCreditNoteRequestsNotAttendedToByUserQuery : IRequest<Response<List<NormalizationRequestDTO>>>
    {
        public string UserId { get; set; }
    }

    public class GetCreditNoteRequestsNotAttendedToByUserQueryHandler : IRequestHandler<GetCreditNoteRequestsNotAttendedToByUserQuery, Response<List<NormalizationRequestDTO>>>
    {
        private readonly INormalizationRepository _creditNoteRepository;

        public GetCreditNoteRequestsNotAttendedToByUserQueryHandler(INormalizationRepository creditNoteRepository)
        {
            _creditNoteRepository = creditNoteRepository;
        }

        public async Task<Response<List<NormalizationRequestDTO>>> Handle(GetCreditNoteRequestsNotAttendedToByUserQuery request, CancellationToken cancellationToken)
        {
	    var response = await _creditNoteRepository.GetNormalizationRequestsNotAttendedToByUser(request.UserId);
	    // An empty list is not null, so it still counts as success with zero items. Only a null
	    // result gives the failure response.
	    if (response != null)
	    {
		return ApplicationConstants.SuccessMessage<List<NormalizationRequestDTO>>(response, "success");
	    }
            // The failure carries null data and the text "No record found", even though the cause
            // is a null result from the repository.
            return ApplicationConstants.FailureMessage<List<NormalizationRequestDTO>>(null, "No record found");

        }
    }
}
