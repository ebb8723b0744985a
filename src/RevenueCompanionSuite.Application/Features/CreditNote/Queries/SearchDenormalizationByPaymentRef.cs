/*
 * Searches the denormalization side for a payment reference number through
 * IDenormalizationRespository.SearchPaymentReference. The repository's Response is rebuilt through
 * ApplicationConstants. Success keeps the data with the text "success"; failure keeps the
 * repository's message but drops its data.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using MediatR;

namespace RevenueCompanionSuite.Application.Features.CreditNote.Queries
{
    public class SearchDenormalizationByPaymentRefQuery : IRequest<Response<SearchPaymentResponseDto>>
    {
        public string PaymentRefNo { get; set; }
    }

    public class SearchDenormalizatioByPaymentRefQueryHandler : IRequestHandler<SearchDenormalizationByPaymentRefQuery, Response<SearchPaymentResponseDto>>
    {
        private readonly IDenormalizationRespository _denormalizationRespository;

        public SearchDenormalizatioByPaymentRefQueryHandler(IDenormalizationRespository denormalizationRespository)
        {
            _denormalizationRespository = denormalizationRespository;
        }

        public async Task<Response<SearchPaymentResponseDto>> Handle(SearchDenormalizationByPaymentRefQuery request, CancellationToken cancellationToken)
        {
	    // The payment reference goes to the repository as given, with no check for null or empty
	    // here.
	    Response<SearchPaymentResponseDto> payment = await _denormalizationRespository.SearchPaymentReference(request.PaymentRefNo);
	    if(payment.Succeeded)
	    { 
		return ApplicationConstants.SuccessMessage(payment.Data, "success");
	    }
	    // On failure the data is forced to null even if the repository returned some, and only
	    // payment.Message is kept.
	    return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, payment.Message);
	}
    }
}
