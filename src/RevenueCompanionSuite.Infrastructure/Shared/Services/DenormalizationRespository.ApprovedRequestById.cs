/*
 * Looks up approved denormalization requests by request id through the shared `_context` of this
 * partial repository class, and projects each match with its approval history into DTOs. The
 * results are wrapped in a `Response` built by `ApplicationConstants` helpers. Any exception is
 * logged and turned into a failure response instead of being rethrown.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using RevenueCompanionSuite.Application.Filters;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.Entities.Assessment;
using RevenueCompanionSuite.Application.Enums;
using Microsoft.EntityFrameworkCore.Metadata.Internal;
using Serilog;
using RevenueCompanionSuite.Application.Constants;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        /// <summary>
        /// Returns the approved request whose DenormalizationRequestId is DenormalizationId. When
        /// none match, the result is an empty list, not null.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetApprovedDenormalizationRequest(string DenormalizationId)
        {
            try
            {
                // Both conditions must hold, so a request with this id but any status other than
                // Approved is excluded. Status strings are enum member names, and an undefined
                // status number would come out as its digits. `FullName` is filled from
                // `CreatedBy`. Approval details are sorted by `CreatedDate` ascending, so details
                // created at 10:00 then 09:00 are returned 09:00 first.
                var denormalizationRequest = await _context.DenormalizationRequests
                    .Where(s => s.DenormalizationRequestId == DenormalizationId && s.StatusId == (int)ApprovalStatusEnum.Approved)
                    .Select(s => new ApprovedDenormalizationDto
                    {
                        DenormalizationRequestId = s.DenormalizationRequestId,
                        PayerId = s.PayerId,
                        PayerName = s.PayerName,
                        RevenueName = s.RevenueName,
                        PaymentRefNumber = s.PaymentRefNumber,
                        Status = ((ApprovalStatusEnum)s.StatusId).ToString(),
                        RequestedBy = s.RequestedBy,
                        RequestedDate = s.RequestedDate,
                        DenormalizationApprovalDetailsDtos = s.DenormalizationApprovalDetail.Select(t => new DenormalizationApprovalDetailsDto
                        {
                            Comment = t.Comment,
                            RoleName = t.RoleName,
                            FullName = t.CreatedBy,
                            Status = ((ApprovalStatusEnum)t.Status).ToString(),
                            CreatedDate = t.CreatedOn
                        }).OrderBy(x => x.CreatedDate).ToList()
                    }
                    ).ToListAsync();
                // Even a match-free query takes this success path with the message "List
                // retrieved".
                return ApplicationConstants.SuccessMessage(denormalizationRequest, "List retrieved");
            }
            catch (Exception ex)
            {
                // `nameof` keeps the logged method name in step if the method is renamed.
                Log.Error(ex, $"Error occurred while performing operation: {nameof(GetApprovedDenormalizationRequest)}");
                // On failure the data is null rather than an empty list, so callers must check the
                // response outcome before using the list.
                return ApplicationConstants.FailureMessage<List<ApprovedDenormalizationDto>>(null, "Unable to retrieve approved denormalization requests");
            }

        }
    }
}
