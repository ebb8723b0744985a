/*
 * Checks an agency by its id. MediatR routes a ConfirmAgencyQuery to its handler. The handler
 * hands the AgencyId to the payment-modification repository's GetAllAgencyid and returns that
 * call's Response without changing it.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    public class ConfirmAgencyQuery : IRequest<Response<GetAgencyDTO>>
    {
        public int AgencyId { get; set; }
    }
    public class ConfirmAgencyQueryHandler : IRequestHandler<ConfirmAgencyQuery, Response<GetAgencyDTO>>
    {
        private readonly IPaymentModRepository _repository;
        private readonly IMapper _mapper;
        public ConfirmAgencyQueryHandler(IPaymentModRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
        }
        public async Task<Response<GetAgencyDTO>> Handle(ConfirmAgencyQuery request, CancellationToken cancellationToken)
        {
            // The repository builds the whole Response, including any not-found outcome, because
            // the handler adds no check of its own.
            return await _repository.GetAllAgencyid(request.AgencyId);
        }
    }
}
