/*
 * Fetches one split payment by its id, together with a SplitPaymentTable value. The handler passes
 * both to GetSplittedPaymentById and returns the repository's Response<ReceiptSplittedResponseDTO>
 * as is. Not-found and error handling belong to the repository.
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
    public class GetSplittedPaymentByIdQuery : IRequest<Response<ReceiptSplittedResponseDTO>>
    {

        /// <summary>
        /// Forwarded as is; the query itself does no format or empty check.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Sent as the second argument to the repository along with the id.
        /// </summary>
        public SplitPaymentTable filter { get; set; }
    }

    /// <summary>
    /// Holds the repository and a mapper, both injected through the constructor.
    /// </summary>
    public class GetSplittedPaymentByIdQueryHandler : IRequestHandler<GetSplittedPaymentByIdQuery, Response<ReceiptSplittedResponseDTO>>
    {
        private readonly IMapper _mapper;
        private readonly IPaymentSplittingRepository _repository;
       
        public  GetSplittedPaymentByIdQueryHandler(IPaymentSplittingRepository repository, IMapper mapper)
        {
            _mapper = mapper;
            _repository = repository;
           
        }

        public async Task<Response<ReceiptSplittedResponseDTO>> Handle(GetSplittedPaymentByIdQuery request, CancellationToken cancellationToken)
        {
            // Id is passed first, then the filter. The repository's response is returned directly.
            return await _repository.GetSplittedPaymentById(request.Id, request.filter);
        }
    }
}
