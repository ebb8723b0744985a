/*
 * Returns the list of normalization requests, optionally filtered by status. The handler passes
 * StatusId to INormalizationRepository.GetNormalizationRequestList and wraps whatever list comes
 * back as a success.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    public class GetListOfCreditNoteRequestQuery : IRequest<Response<List<NormalizationDTO>>>
    {
	public string MerchantCode { get; set; }
        public int? StatusId { get; set; }
       }

    public class GetListOfCreditNoteRequestQueryHandler : IRequestHandler<GetListOfCreditNoteRequestQuery, Response<List<NormalizationDTO>>>
    {
        private readonly INormalizationRepository _repository;

        public GetListOfCreditNoteRequestQueryHandler(INormalizationRepository repository)
        {
            _repository = repository;
        }

        public async Task<Response<List<NormalizationDTO>>> Handle(GetListOfCreditNoteRequestQuery request, CancellationToken cancellationToken)
        {
	    // Only StatusId reaches the repository, and a null StatusId is passed on as null. There is
	    // no failure branch, so any result, including an empty or null list, is labelled "List
	    // retrieved".
	    return ApplicationConstants.SuccessMessage(await _repository.GetNormalizationRequestList(request.StatusId), "List retrieved");  
	}
    }
}
