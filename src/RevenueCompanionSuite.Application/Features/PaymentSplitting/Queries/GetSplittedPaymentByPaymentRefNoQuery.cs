/*
 * Finds a split payment by its payment reference number, with a SplitPaymentTable value alongside.
 * The handler sends both to GetSplittedPaymentByPaymentRefNo and returns that repository response
 * unchanged. This makes it a reference-number counterpart of the lookup by id.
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
    public class GetSplittedPaymentByPaymentRefNoQuery : IRequest<Response<ReceiptSplittedResponseDTO>>
    {

        /// <summary>
        /// The reference number to search on. It is not trimmed or validated before the repository
        /// call.
        /// </summary>
        public string PaymentRefNo { get; set; }
        /// <summary>
        /// Forwarded unchanged as the repository call's second argument.
        /// </summary>
        public SplitPaymentTable filter { get; set; }
    }

    /// <summary>
    /// MediatR builds this with the payment splitting repository and a mapper.
    /// </summary>
    public class GetSplittedPaymentByPaymentRefNoQueryHandler : IRequestHandler<GetSplittedPaymentByPaymentRefNoQuery,  Response<ReceiptSplittedResponseDTO>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public  GetSplittedPaymentByPaymentRefNoQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        public async Task<Response<ReceiptSplittedResponseDTO>> Handle(GetSplittedPaymentByPaymentRefNoQuery request, CancellationToken cancellationToken)
        {
            // Reference number first, then the filter. Any not-found outcome is expressed in the
            // repository's response, not here.
            return await _repository.GetSplittedPaymentByPaymentRefNo(request.PaymentRefNo, request.filter);
        }
    }
}
