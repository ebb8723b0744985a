/*
 * Fetches the child split records belonging to one parent payment. The query carries the parent id
 * and a SplitPaymentTable value. The handler passes both to GetChildSplittedPayment and returns
 * the repository's Response<ParentChildDTO> unchanged. The repository does all lookup work and
 * decides what happens when no match is found.
 */
using AutoMapper;
using DevExtreme.AspNet.Data;
using MediatR;
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Features.PaymentSplitting.Queries
{
    public class GetChildSplitQueryQuery : IRequest<Response<ParentChildDTO>>
    {

        /// <summary>
        /// The parent payment's id, forwarded without any null or format check.
        /// </summary>
        public string ParentId { get; set; }
        /// <summary>
        /// Passed unchanged as the repository call's second argument.
        /// </summary>
        public SplitPaymentTable filter { get; set; }
    }

    public class GetChildSplitQueryQueryHandler : IRequestHandler<GetChildSplitQueryQuery,  Response<ParentChildDTO>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public  GetChildSplitQueryQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        public async Task<Response<ParentChildDTO>> Handle(GetChildSplitQueryQuery request, CancellationToken cancellationToken)
        {
            // Argument order is parent id first, then filter, matching GetChildSplittedPayment.
            return await _repository.GetChildSplittedPayment(request.ParentId, request.filter);
        }
    }
}
