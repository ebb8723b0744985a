/*
 * Searches for a payer by the utinNo value through MediatR. The query carries the string, and its
 * handler passes it to the payer-modification repository's SearchPayer. The handler returns that
 * repository's Response of SearchPayerDTO unchanged.
 */
using AutoMapper;
using MediatR;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;


namespace RevenueCompanionSuite.Application.Features.ReceiptModification.Queries
{
    public class ConfirmPayerQuery : IRequest<Response<SearchPayerDTO>>
    {
        /// <summary>
        /// Passed on exactly as given, with no trimming, casing or null check in this handler, so
        /// any such rule lives in SearchPayer.
        /// </summary>
        public string utinNo {  get; set; }
    }
    public class ConfirmPayerQueryHandler : IRequestHandler<ConfirmPayerQuery, Response<SearchPayerDTO>>
    {
        private readonly IPayerModRespository _repository;
        private readonly IMapper _mapper;
        public ConfirmPayerQueryHandler(IPayerModRespository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
        }
        public async Task<Response<SearchPayerDTO>> Handle(ConfirmPayerQuery request, CancellationToken cancellationToken)
        {
            return await _repository.SearchPayer(request.utinNo);
        }
    }
}
