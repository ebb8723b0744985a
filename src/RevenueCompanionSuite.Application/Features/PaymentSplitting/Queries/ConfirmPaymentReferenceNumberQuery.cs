/*
 * Looks up a payment by its reference number through the payment splitting repository. The handler
 * returns the repository's Response<SearchFromReconciliationDTO> unchanged. Found, not-found and
 * error outcomes are therefore all shaped by ConfirmPaymentRef, not by this handler.
 */
using AutoMapper;
using DevExtreme.AspNet.Data;
using MediatR;
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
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
    public class ConfirmPaymentReferenceNumberQuery : IRequest<Response<SearchFromReconciliationDTO>>
    {

         /// <summary>
         /// Passed to the repository exactly as received. No trimming, case change or empty check
         /// is done here.
         /// </summary>
         public string PaymentRefNo { get; set; }
    }

    /// <summary>
    /// MediatR resolves this handler with the payment splitting repository and a mapper.
    /// </summary>
    public class ConfirmPaymentReferenceNumberQueryHandler : IRequestHandler<ConfirmPaymentReferenceNumberQuery, Response<SearchFromReconciliationDTO>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public ConfirmPaymentReferenceNumberQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        public async Task<Response<SearchFromReconciliationDTO>> Handle(ConfirmPaymentReferenceNumberQuery request, CancellationToken cancellationToken)
        {
            // The handler adds nothing to the lookup: the repository's response object is returned
            // directly.
            return await _repository.ConfirmPaymentRef(request.PaymentRefNo);
        }
    }
}
