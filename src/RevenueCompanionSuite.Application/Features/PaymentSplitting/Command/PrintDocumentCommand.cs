/*
 * Asks the payment splitting repository to print the document for a request id. The handler then
 * replaces the repository's answer with a new response. Success becomes a fixed "Operation
 * successful" message. Any other outcome becomes a failure that carries the repository's own
 * message.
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
    public class PrintDocumentCommand : IRequest<Response<string>>
    {
        public string RequestId { get; set; }
    }

    /// <summary>
    /// Holds one injected repository and turns its print result into a simpler response.
    /// </summary>
    public  class PrintDocumentCommandHandler : IRequestHandler<PrintDocumentCommand, Response<string>>
    {
        private readonly IPaymentSplittingRepository _repo;
        public PrintDocumentCommandHandler(IPaymentSplittingRepository repo)
        {
            _repo = repo;
        }

        public async Task<Response<string>> Handle(PrintDocumentCommand request, CancellationToken cancellationToken)
        {
            // The repository's whole response is read only for its Succeeded flag and its Message.
            var response = await _repo.PrintDocument(request.RequestId);
            if (response.Succeeded == true)
            {
                // Whatever data or message the repository returned on success is discarded;
                // callers only see this fixed text.
                return ApplicationConstants.SuccessMessage("Operation successful");
            }
            // Any result other than Succeeded == true lands here, with the repository's Message
            // passed through so the caller sees the reason.
            return ApplicationConstants.FailureMessage(response.Message);
        }
    }
}
