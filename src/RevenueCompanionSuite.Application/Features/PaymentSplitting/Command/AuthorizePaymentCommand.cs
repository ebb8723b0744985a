/*
 * Carries an approve-or-reject decision for a payment split request, along with a comment. The
 * handler forwards the request id, the decision and the comment straight to the repository's
 * ApprovePayment. It adds no checks and no wrapping of its own. The repository's Response<string>
 * therefore reaches the caller exactly as produced.
 */
using AutoMapper;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Application.Features.PaymentSplitting.Command
{
    public class AuthorizePaymentCommand : IRequest<Response<string>>
    {
        public string RequestId { get; set; }
        /// <summary>
        /// Sent to the repository unchanged as the approval flag.
        /// </summary>
        public bool IsApproved { get; set; }
        public string Comment { get; set; }
    }
    public class AuthorizePaymentCommandHandler : IRequestHandler<AuthorizePaymentCommand, Response<string>>
    {
        private readonly IPaymentSplittingRepository _repo;
        public AuthorizePaymentCommandHandler(IPaymentSplittingRepository repo)
        {
            _repo = repo;
        }

        public async Task<Response<string>> Handle(AuthorizePaymentCommand request, CancellationToken cancellationToken)
        {
            // Arguments are passed in this order: request id, decision flag, then comment. That is
            // the order of ApprovePayment's parameters. Null or empty values are not checked here.
            return await _repo.ApprovePayment(request.RequestId, request.IsApproved, request.Comment);
        }
    }

}
