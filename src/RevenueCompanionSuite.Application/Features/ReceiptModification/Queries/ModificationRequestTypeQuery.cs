/*
 * Lists the modification request types that belong to one type code through MediatR. The query
 * carries TypeCode. Its handler passes that code to the payment-modification repository's
 * GetModificationRequestTypeByTypeCode and returns the Response of ModificationRequestTypeDTO list
 * unchanged.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    public class ModificationRequestTypeQuery : IRequest<Response<List<ModificationRequestTypeDTO>>>
    {
        /// <summary>
        /// This is the only filter, and it is forwarded as is, so a null or empty code reaches the
        /// repository without any check here.
        /// </summary>
        public string TypeCode { get; set; }
    }
    /// <summary>
    /// Here the handler carries the "Get" prefix while the request does not. Pairing still rests
    /// only on the IRequestHandler type arguments.
    /// </summary>
    public class GetModificationRequestTypeQueryHandler : IRequestHandler<ModificationRequestTypeQuery, Response<List<ModificationRequestTypeDTO>>>
    {
        private readonly IPaymentModRepository _receiptModRepository;

        public GetModificationRequestTypeQueryHandler(IPaymentModRepository receiptModRepository)
        {
            _receiptModRepository = receiptModRepository;
        }

        public async Task<Response<List<ModificationRequestTypeDTO>>> Handle(ModificationRequestTypeQuery request, CancellationToken cancellationToken)
        {
            return await _receiptModRepository.GetModificationRequestTypeByTypeCode(request.TypeCode);
        }
    }

}
