/*
 * Answers a MediatR query for the normalisation requests that are awaiting approval for AG payers.
 * The query class carries no parameters, so the handler only asks the normalization repository for
 * its current list. It then wraps that list in either a success or a failure response. The
 * repository decides which records belong in the list; this file only decides how the result is
 * reported.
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
    public class GetNormalisationRequestAGQuery : IRequest<Response<List<NormalisationRequestDto>>>
    {

       

    }

    /// <summary>
    /// MediatR creates this handler for the query above. It keeps one repository, which is injected
    /// through the constructor.
    /// </summary>
    public class GetNormalisationRequestAGQueryHandler : IRequestHandler<GetNormalisationRequestAGQuery, Response<List<NormalisationRequestDto>>>
    {

        private readonly INormalizationRepository _creditNoteRepository;

        public GetNormalisationRequestAGQueryHandler(INormalizationRepository creditNoteRepository)
        {
            _creditNoteRepository = creditNoteRepository;

        }

        public async Task<Response<List<NormalisationRequestDto>>> Handle(GetNormalisationRequestAGQuery request, CancellationToken cancellationToken)
        {
            // The repository call takes no arguments, and the cancellation token is not passed to
            // it.
            var response = await _creditNoteRepository.GetNormalisationRequestForApprovalForAGPayers();

            // Only null counts as no data. An empty list is not null, so zero rows still return
            // the success wrapper with an empty list and the message "success".
            if(response is not null)
            {
                return ApplicationConstants.SuccessMessage(response, "success");
            }

            // Reached only when the repository returns null. The payload is null typed as the
            // list, so callers still receive the same Response shape.
            return ApplicationConstants.FailureMessage<List<NormalisationRequestDto>>(null, "No record found");

        }
    }
}
