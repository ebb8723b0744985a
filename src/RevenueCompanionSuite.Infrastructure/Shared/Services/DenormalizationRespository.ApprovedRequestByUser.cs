/*
 * Looks up one approved denormalization request raised by a given user and returns it, with its
 * approval history, inside a Response wrapper. A single EF Core query filters the requests and
 * projects both the request and its approval details straight into DTOs. A missing match still
 * counts as success, and only a thrown exception produces a failure response.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using Serilog;
using AutoMapper;
using System.Collections.Generic;


namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        public async Task<Response<ApprovedDenormalizationDto>> GetApprovedDenormalizationRequestByUserId(string userId)
        {
            try
            {
                // Both conditions must hold, so a user's pending or rejected requests never match.
                // FirstOrDefaultAsync yields at most one request even when several qualify, or
                // null when none do. The enum-to-string conversions sit in the final projection,
                // which EF Core may evaluate on the client after fetching the row.
                var result = await _context.DenormalizationRequests
              .Where(a => a.RequestedBy == userId && a.StatusId == (int)ApprovalStatusEnum.Approved)
              .Select(a => new ApprovedDenormalizationDto
              {
                  DenormalizationRequestId = a.DenormalizationRequestId,
                  PayerId = a.PayerId,
                  PayerName = a.PayerName,
                  RevenueName = a.RevenueName,
                  PaymentRefNumber = a.PaymentRefNumber,
                  Status = ((ApprovalStatusEnum)a.StatusId).ToString(),
                  RequestedBy = a.RequestedBy,
                  RequestedDate = a.RequestedDate,
                  DenormalizationApprovalDetailsDtos = a.DenormalizationApprovalDetail
                      .Select(d => new DenormalizationApprovalDetailsDto
                      {
                          DenormalizationApprovalDetailId = d.DenormalizationApprovalDetailApprovalId,
                          Comment = d.Comment,
                          RoleName = d.RoleName,
                          FullName = d.CreatedBy,
                          Status = ((ApprovalStatusEnum)d.Status).ToString(),
                          CreatedDate = d.CreatedOn
                      }).ToList()
              }).FirstOrDefaultAsync();

                // A null result is not an error here: the caller gets a success response whose
                // message says no record was found.
                return ApplicationConstants.SuccessMessage(result,
                    result == null
                    ? ApplicationMessages.NoRecordFound
                    : ApplicationMessages.RequestFound);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Error occurred while performing operation: {MethodName}", nameof(GetApprovedDenormalizationRequest));
                // Any exception is logged and then turned into a failure response with null data,
                // so callers receive no exception.
                return ApplicationConstants.FailureMessage<ApprovedDenormalizationDto>(null, "Unable to retrieve denormalization requests");
            }
        }
    }
}
