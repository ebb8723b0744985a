using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.Payment;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using Serilog;
using RevenueCompanionSuite.Application.Interfaces.Services.Setup;
using RevenueCompanionSuite.Domain.Entities.Setup;
using AutoMapper;
using System.Collections.Generic;


namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        /// <summary>
        /// Returns every approved request with its reviewer history sorted by CreatedDate, oldest
        /// first.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetApprovedDenormalizationRequest()
        {
            try
            {
                // The whole projection runs as one query. Each request's approval details are
                // loaded with it, so there is no separate query per request.
                var approvedRequest =
                    await _context.DenormalizationRequests
                        .Where(s => s.StatusId == (int)ApprovalStatusEnum.Approved)
                        .Select(s => new ApprovedDenormalizationDto()
                        {
                            DenormalizationRequestId = s.DenormalizationRequestId,
                            PayerId = s.PayerId,
                            PayerName = s.PayerName,
                            RevenueName = s.RevenueName,
                            PaymentRefNumber = s.PaymentRefNumber,
                            Status = ((ApprovalStatusEnum)s.StatusId).ToString(),
                            RequestedBy = s.RequestedBy,
                            RequestedDate = s.RequestedDate,
                            DenormalizationApprovalDetailsDtos = s.DenormalizationApprovalDetail
                                .Select(t => new DenormalizationApprovalDetailsDto()
                                {
                                    DenormalizationApprovalDetailId = t.DenormalizationApprovalDetailApprovalId,
                                    Comment = t.Comment,
                                    RoleName = t.RoleName,
                                    FullName = t.CreatedBy,
                                    Status = ((ApprovalStatusEnum)t.Status).ToString(),
                                    CreatedDate = t.CreatedOn
                                })
                            .OrderBy(x => x.CreatedDate)
                            .ToList()
                        })
                        .ToListAsync();

                // An empty list is a success with a "No record found" message, not a failure.
                return ApplicationConstants.SuccessMessage(approvedRequest, approvedRequest.Any() ? "List retrieved" : "No record found");

            }
            catch (Exception ex)
            {
                // Any exception, including one from the database, is logged and turned into a
                // failure response with null data, so callers never see the exception.
                Log.Error(ex, $"Error occurred while performing operation: {nameof(GetApprovedDenormalizationRequest)}");
                return ApplicationConstants.FailureMessage<List<ApprovedDenormalizationDto>>(null, "Unable to retrieve approved denormalization requests");
            }
        }

        /// <summary>
        /// Returns only the first approved request raised by userId, even when the user has
        /// several. Because there is no OrderBy, which one comes back is not fixed. The approval
        /// history here is left in whatever order the store returns it, unlike the list method.
        /// </summary>
        public async Task<Response<ApprovedDenormalizationDto>> GetApprovedDenormalizationRequestByUserId(string userId)
        {
            try
            {
                var denormalizationRequests = await _context.DenormalizationRequests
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

                var result = denormalizationRequests;

                // A missing request is still a success response with null data. Only an exception
                // produces a failure response.
                return ApplicationConstants.SuccessMessage(result,
                    result == null
                    ? ApplicationMessages.NoRecordFound
                    : ApplicationMessages.RequestFound);
            }
            catch (Exception exception)
            {
                // This logs the name of the list method, not this one, so log entries from the two
                // methods cannot be told apart by that name.
                Log.Error(exception, "Error occurred while performing operation: {MethodName}", nameof(GetApprovedDenormalizationRequest));
                return ApplicationConstants.FailureMessage<ApprovedDenormalizationDto>(null, "Unable to retrieve denormalization requests");
            }
        }
    }
}
