/*
 * Lists the available modification types through MediatR. The request is empty. Its handler calls
 * the payment-modification repository's GetModificationType and returns that Response of
 * ModificationTypeDTO list as is.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    public class GetModificationTypeQuery : IRequest<Response<List<ModificationTypeDTO>>>
    {
    }
    /// <summary>
    /// The handler's name does not follow the request's name, but MediatR pairs the two through the
    /// IRequestHandler generic arguments. Renaming either class does not break dispatch, while
    /// changing the request type in the interface does.
    /// </summary>
    public class ModificationTypeQueryHandler : IRequestHandler<GetModificationTypeQuery, Response<List<ModificationTypeDTO>>>
    {
        private readonly IPaymentModRepository _receiptModRepository;
        private readonly IMapper _mapper;
        public ModificationTypeQueryHandler(IPaymentModRepository receiptModRepository, IMapper mapper)
        {
            _receiptModRepository = receiptModRepository;
            _mapper = mapper;
        }
        public async Task<Response<List<ModificationTypeDTO>>> Handle(GetModificationTypeQuery request, CancellationToken cancellationToken)
        {
            return await _receiptModRepository.GetModificationType();
        }
    }
}
