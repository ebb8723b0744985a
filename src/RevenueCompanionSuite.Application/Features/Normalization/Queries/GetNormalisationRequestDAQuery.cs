/*
 * Handles a parameterless MediatR query for the normalisation requests that are awaiting approval
 * for DA payers. The handler asks the normalization repository for that list and reports the
 * outcome through the shared ApplicationConstants helpers. A non-null list is returned as success
 * with its contents. A null result becomes a failure whose message is "No record found".
 */
using AutoMapper;
using DevExtreme.AspNet.Data;
using MediatR;
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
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

namespace RevenueCompanionSuite.Application.Features.Normalization.Queries
{
    public class GetNormalisationRequestDAQuery : IRequest<Response<List<NormalisationRequestDto>>>
    {

       

    }

    /// <summary>
    /// MediatR resolves this handler for the DA query. Its only state is the repository set in the
    /// constructor.
    /// </summary>
    public class GetNormalisationRequestDAQueryHandler : IRequestHandler<GetNormalisationRequestDAQuery, Response<List<NormalisationRequestDto>>>
    {

        private readonly INormalizationRepository _creditNoteRepository;

        public GetNormalisationRequestDAQueryHandler( INormalizationRepository creditNoteRepository)
        {
            _creditNoteRepository = creditNoteRepository;

        }

        public async Task<Response<List<NormalisationRequestDto>>> Handle(GetNormalisationRequestDAQuery request, CancellationToken cancellationToken)
        {
            // No filter or cancellation token is passed on, so the repository alone chooses the
            // rows.
            var response = await _creditNoteRepository.GetNormalisationRequestForApprovalForDAPayers();


        
            // The check is against null, not emptiness. If the repository returns a list with no
            // items, callers still get success and an empty list.
            if(response is not null)
            {
                return ApplicationConstants.SuccessMessage(response, "success");
            }

            // Failure carries a null payload typed as the list, so the response type matches the
            // success branch.
            return ApplicationConstants.FailureMessage<List<NormalisationRequestDto>>(null, "No record found");
        }
    }
}
