/*
 * Fetches the list of normalization requests still pending, through a parameterless MediatR query.
 * The handler calls the repository's pending-list method and turns the result into a response. Any
 * non-null list, even an empty one, is reported as "success". A null result is reported as a
 * failure with "No record found" and no data. All selection of which requests count as pending
 * happens in the repository.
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
    public class GetPendingNormalizationRequestQuery : IRequest<Response<List<NormalisationRequestDto>>>
    {

       

    }

    /// <summary>
    /// MediatR calls this handler for the pending query. It holds one injected repository and no
    /// other state.
    /// </summary>
    public class GetPendingNormalizationRequestQueryHandler : IRequestHandler<GetPendingNormalizationRequestQuery, Response<List<NormalisationRequestDto>>>
    {

        private readonly INormalizationRepository _creditNoteRepository;

        public GetPendingNormalizationRequestQueryHandler( INormalizationRepository creditNoteRepository)
        {
            _creditNoteRepository = creditNoteRepository;

        }

        public async Task<Response<List<NormalisationRequestDto>>> Handle(GetPendingNormalizationRequestQuery request, CancellationToken cancellationToken)
        {
            // The call takes no arguments; neither the request nor the cancellation token reaches
            // the repository.
            var response = await _creditNoteRepository.GetPendingNormalizationRequestList();


        
            // For example, an empty list passes this check because it is not null, so the caller
            // sees success with zero items rather than "No record found".
            if(response is not null)
            {
                return ApplicationConstants.SuccessMessage(response, "success");
            }

            // Only a null repository result reaches this line.
            return ApplicationConstants.FailureMessage<List<NormalisationRequestDto>>(null, "No record found");
        }
    }
}
