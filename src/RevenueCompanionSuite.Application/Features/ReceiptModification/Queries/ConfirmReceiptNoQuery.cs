/*
 * Searches for a receipt by its payment reference number through MediatR. The query carries
 * paymentRefNo, and its handler forwards it to the payment-modification repository's
 * SearchReceipt. The handler returns the resulting Response of SearchFromReceiptDTO without
 * checking or reshaping it.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    public class ConfirmReceiptNoQuery : IRequest<Response<SearchFromReceiptDTO>>
    {
        /// <summary>
        /// Reaches SearchReceipt unchanged, so null, empty or padded values are handled, or not, by
        /// the repository.
        /// </summary>
        public string paymentRefNo {  get; set; }
    }
    public class ConfirmReceiptNoQueryHandler : IRequestHandler<ConfirmReceiptNoQuery, Response<SearchFromReceiptDTO>>
    {
        private readonly IPaymentModRepository _repository;
        private readonly IMapper _mapper;
        public ConfirmReceiptNoQueryHandler(IPaymentModRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
        }
        public async Task<Response<SearchFromReceiptDTO>> Handle(ConfirmReceiptNoQuery request, CancellationToken cancellationToken)
        {
            return await _repository.SearchReceipt(request.paymentRefNo);
        }
    }
}
