/*
 * Rejects a normalization request by passing its id and comment to
 * INormalizationRepository.DisApproveNormalizationRequest. The repository Response's Succeeded
 * flag picks the reply: a fixed success text, or the repository's own message on failure.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Commands
{
    public class DisapproveNormalizationRequestCommand : IRequest<Response<string>>
    {
        public int CreditRequestId { get; set; }
        public string Comment { get; set; }
    }

    public class DisapproveCreditNoteRequestCommandHandler : IRequestHandler<DisapproveNormalizationRequestCommand, Response<string>>
    {
        private readonly INormalizationRepository _creditNote;

        public DisapproveCreditNoteRequestCommandHandler(INormalizationRepository creditNote)
        {
            _creditNote = creditNote;
        }

        public async Task<Response<string>> Handle(DisapproveNormalizationRequestCommand request, CancellationToken cancellationToken)
        {
	    // The id goes first and the comment second. Both come straight from the command without
	    // any check here.
	    var response =await _creditNote.DisApproveNormalizationRequest(request.CreditRequestId, request.Comment);
	    if (response.Succeeded)
	    {
		return ApplicationConstants.SuccessMessage("Disapproved successfully");
	    }
	    // On failure the repository's message is returned unchanged, so the wording depends
	    // entirely on the repository.
	    return ApplicationConstants.FailureMessage(response.Message);
	}
    }
}
