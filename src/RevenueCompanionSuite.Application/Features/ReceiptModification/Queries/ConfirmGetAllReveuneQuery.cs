/*
 * Fetches the list of revenue records through MediatR. The request takes no input. Its handler
 * calls the payment-modification repository's GetAllRevenue and returns that Response of
 * GetRevenueDTO items as it comes.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    /// <summary>
    /// This request has no fields, so every send asks the repository for the same unfiltered
    /// revenue list.
    /// </summary>
    public class ConfirmGetAllReveune: IRequest<Response<List<GetRevenueDTO>>>
    {
      
    }
    public class ConfirmGetAllReveuneQueryHandler : IRequestHandler<ConfirmGetAllReveune, Response<List<GetRevenueDTO>>>
    {
        private readonly IPaymentModRepository _repository;
        private readonly IMapper _mapper;
        public ConfirmGetAllReveuneQueryHandler(IPaymentModRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
        }
        public async Task<Response<List<GetRevenueDTO>>> Handle(ConfirmGetAllReveune request, CancellationToken cancellationToken)
        {
            return await _repository.GetAllRevenue();
        }
    }
}
