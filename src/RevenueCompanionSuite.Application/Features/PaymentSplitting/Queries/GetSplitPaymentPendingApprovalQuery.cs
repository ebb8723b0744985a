/*
 * Lists split payments awaiting approval. The handler calls GetSplittedPaymentPendingApproval and
 * wraps the result in a success response with the message "successfully retrieved". Unlike the
 * normalisation queries, it has no null branch, so every completed repository call is reported as
 * success.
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
    /// Carries no criteria. The repository alone defines which splits count as pending.
    /// </summary>
    public class GetSplitPaymentPendingApprovalQuery : IRequest<Response<List<ReceiptSplittedResponseDTO>>>
    {


    }

    public class GetSplitPaymentPendingApprovalQueryHandler : IRequestHandler<GetSplitPaymentPendingApprovalQuery, Response<List<ReceiptSplittedResponseDTO>>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public  GetSplitPaymentPendingApprovalQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        /// <summary>
        /// If the repository throws, the exception propagates out of Handle instead of becoming a
        /// failure response.
        /// </summary>
        public async Task<Response<List<ReceiptSplittedResponseDTO>>> Handle(GetSplitPaymentPendingApprovalQuery request, CancellationToken cancellationToken)
        {
            var response = await _repository.GetSplittedPaymentPendingApproval();
            // Wrapped without checking the result, so a null or an empty list is still reported as
            // success with this message.
            return ApplicationConstants.SuccessMessage(response, "successfully retrieved");
        }
    }
}
