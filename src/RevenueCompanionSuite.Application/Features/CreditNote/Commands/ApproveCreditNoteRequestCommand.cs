/*
 * Forwards approval of a normalization request to the repository and converts its outcome into a
 * Response<string>. The request id, approval flag, comment and payment period go to
 * ApproveNormalizationRequest. On success the repository's message is replaced by a fixed approval
 * text; on failure the repository's own message is passed on.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Commands
{
    public class ApproveNormalizationRequestCommand : IRequest<Response<string>>
    {
        public int creditRequestId { get; set; }
        public bool IsApproved { get; set; }
        public string Comment { get; set; }
	 public string PaymentPeriod { get; set; }

    }

    public class ApproveCreditNoteRequestCommandHandler : IRequestHandler<ApproveNormalizationRequestCommand, Response<string>>
    {
        private readonly INormalizationRepository _creditNote;

        public ApproveCreditNoteRequestCommandHandler(INormalizationRepository creditNote)
        {
            _creditNote = creditNote;
        }

        public async Task<Response<string>> Handle(ApproveNormalizationRequestCommand request, CancellationToken cancellationToken)
        {

	    // IsApproved is sent as received, so what a false flag does is decided by the repository,
	    // not here.
	    var response =await _creditNote.ApproveNormalizationRequest(request.creditRequestId,request.IsApproved, request.Comment, request.PaymentPeriod);
	    if (response.Succeeded)
	    {
		return ApplicationConstants.SuccessMessage("Approved successfully");
	    }
	    // Forwarding response.Message lets the caller see the repository's reason for failing.
	    return ApplicationConstants.FailureMessage(response.Message);
	 }

    }
}
