/*
 * Returns every split payment record through a parameterless MediatR query. The handler delegates
 * to GetAllSplittedPayment and passes back the repository's
 * Response<List<ReceiptSplittedResponseDTO>> unchanged. Messages and empty-result handling come
 * from the repository.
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
using System.Collections.Generic;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Features.PaymentSplitting.Queries
{
    /// <summary>
    /// With no properties, every instance asks for the same full list.
    /// </summary>
    public class GetAllSplitPaymentQuery : IRequest<Response<List<ReceiptSplittedResponseDTO>>>
    {


    }

    /// <summary>
    /// MediatR builds this handler with the repository and a mapper.
    /// </summary>
    public class GetAllSplitPaymentQueryHandler : IRequestHandler<GetAllSplitPaymentQuery, Response<List<ReceiptSplittedResponseDTO>>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public  GetAllSplitPaymentQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        public async Task<Response<List<ReceiptSplittedResponseDTO>>> Handle(GetAllSplitPaymentQuery request, CancellationToken cancellationToken)
        {
            // There is no paging or filter, so the repository decides how many records come back.
            // Its response is returned directly.
            return await _repository.GetAllSplittedPayment();
        }
    }
}
