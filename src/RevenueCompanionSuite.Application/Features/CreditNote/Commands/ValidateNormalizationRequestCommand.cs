/*
 * Marks a normalization request as validated by calling
 * INormalizationRepository.ValidateNormalizationRequest with the comment and the request id. A
 * successful repository Response becomes a fixed success text, and a failed one passes its message
 * through.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Commands
{
    public class ValidateNormalizationRequestCommand : IRequest<Response<string>>
    {
        public int NormalizationRequestId { get; set; }
        public string Comment { get; set; }
    }

    public class ValidateNormalizationRequestCommandHandler : IRequestHandler<ValidateNormalizationRequestCommand, Response<string>>
    {
        private readonly INormalizationRepository _creditNote;
        public ValidateNormalizationRequestCommandHandler(INormalizationRepository creditNote)
        {
            _creditNote = creditNote;
        }

        public async Task<Response<string>> Handle(ValidateNormalizationRequestCommand request, CancellationToken cancellationToken)
        {
	    // The argument order here is comment then id, unlike the approve and disapprove calls,
	    // which take the id first.
	    var response  = await _creditNote.ValidateNormalizationRequest(request.Comment, request.NormalizationRequestId);
	    if(response.Succeeded)
	    {
		return ApplicationConstants.SuccessMessage("Validated successfully");
	    }
	    return ApplicationConstants.FailureMessage(response.Message);
	}
    }
}
