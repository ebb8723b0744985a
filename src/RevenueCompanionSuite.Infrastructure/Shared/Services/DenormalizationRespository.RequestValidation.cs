/*
 * Records a new denormalization request for a payment reference once three checks pass: the
 * denormalization module has an approval configuration, no request for that reference is still
 * open, and a collection report exists for it. Payment details come from the collection report
 * context. The requester's name comes from the identity context. Checker and authorizer counts and
 * the opening status come from the approval configuration. The request and its first approval step
 * are saved together through the main context. A refusal returns a failed response with a message,
 * and any exception is logged and turned into a generic failure.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        public async Task<Response<DenormalizationRequest>> ValidateDenormalizationRequest(DenormalizationRequestDto requestDto)
        {
            Response<DenormalizationRequest> response = new Response<DenormalizationRequest>();
            try
            {
               // The join keeps only modules that have an approval configuration row, and the
               // first row whose module code matches the denormalization module code is used.
               var approvalConfig = (from c in _context.ModuleApprovalConfig
                              join m in _context.Module on c.ModuleId equals m.ModuleId
                              select new
                              {
                                  m.Code,
                                  m.ModuleId,
                                  c.ModuleApprovalId,
                                  c.NoOfAuthorizersRequired,
                                  c.NoOfCheckersRequired,
                                  c.IsApprovalSequence,
                              }).FirstOrDefault(c => c.Code.Equals(_modulecode.Denormalization));

                if (approvalConfig == null)
                {

                    response.Succeeded = false;
                    response.Message = $"Approval Setting not configured for this app module";
                    return response;
                }

                // A request stays open while its status is neither Rejected nor Approved. One in
                // Treatmentinprogress blocks a new request for the same reference, while a
                // rejected or approved one does not.
                var checkDuplicateReq = _context.DenormalizationRequests.Any(x => x.PaymentRefNumber.Equals(requestDto.PaymentRefNumber) && x.StatusId != (int)ApprovalStatus.Rejected && x.StatusId != (int)ApprovalStatus.Approved);
                if (checkDuplicateReq)
                {
                    response.Succeeded = false;
                    response.Message = $"This request is already under process, kindly wait while the approval and authorization is completed";
                    return response;
                }


                var userId = _authenticatedUserService.UserId;
                // If no user matches the id, building the requester name below throws, and the
                // catch returns the generic failure.
                var userDetails = _indentitycontext.Users.FirstOrDefault(x => x.Id == userId);

                // The payment details are copied from the collection report matching the
                // reference. If no report matches, the request is refused as not found.
                var denormalizationRequest = await _icmaCollectionContext.CollectionReports.Where(x => x.PaymentRefNumber == requestDto.PaymentRefNumber).Select(x => new DenormalizationRequest { 
                PaymentRefNumber = x.PaymentRefNumber,
                RevenueName = x.RevenueName,
                PayerName = x.PayerName,
                PayerId = x.PayerId,
                PaymentDate = x.PaymentDate,
                PaymentAmount = (decimal)x.Amount,
                NormalisedBy = x.NormalisedBy,
                NormalisedDate = x.NormalisedDate,
                }).FirstOrDefaultAsync();

                if (denormalizationRequest == null)
                {
                    response.Succeeded = false;
                    response.Message = $"No collection report found for this payment reference";
                    return response;
                }

                // The mapped instance, not the projected one, is the entity filled in and saved
                // below.
                var checkMappedRequest = _mapper.Map<DenormalizationRequest>(denormalizationRequest);

                checkMappedRequest.RequestedDate = DateTime.Now;
                checkMappedRequest.RequestedBy = $"{userDetails.FirstName} {userDetails.LastName}";
                checkMappedRequest.NoOfCheckersRequired = approvalConfig.NoOfCheckersRequired;
                checkMappedRequest.NoOfAuthorizersRequired = approvalConfig.NoOfAuthorizersRequired;
                // With one or more checkers configured the request starts in treatment. With zero
                // checkers it skips straight to authorisation, so NoOfCheckersRequired = 0 gives
                // Authorisationinprogress.
                checkMappedRequest.StatusId = approvalConfig.NoOfCheckersRequired > 0 ? (int)ApprovalStatus.Treatmentinprogress : (int)ApprovalStatus.Authorisationinprogress;
                checkMappedRequest.ReasonForDenormilisation = requestDto.ReasonForDenormilisation;

                var approvalDetail = new List<DenormalizationApprovalDetail>();
                // The requester's own action is recorded as the first approval step, with their
                // reason as its comment and the request's opening status. A user without a RankId
                // gets 0; a RankId that is not numeric throws, and that surfaces as the generic
                // failure response.
                var detail = new DenormalizationApprovalDetail { CreatedOn = DateTime.Now, ApprovalRankingId = Convert.ToInt32(_authenticatedUserService.RankId), Comment = checkMappedRequest.ReasonForDenormilisation, DenormalizationId = checkMappedRequest.DenormalizationRequestId, UserId = _authenticatedUserService.UserId, CreatedBy = $"{userDetails.FirstName} {userDetails.LastName}", RoleName = _authenticatedUserService.RoleName, ActedUponOn = DateTime.Now, Status = checkMappedRequest.StatusId };
                // DenormalizationId is read before saving, so it holds the new request's unsaved
                // key. Adding the detail to the request's collection is what ties the two together
                // when Entity Framework inserts them.
                approvalDetail.Add(detail);
                checkMappedRequest.DenormalizationApprovalDetail = approvalDetail;

                // Adding the request also tracks the approval detail in its collection, so one
                // SaveChangesAsync inserts both.
                await _context.DenormalizationRequests.AddAsync(checkMappedRequest);
               await _context.SaveChangesAsync();

                // The success response carries the saved entity, including keys generated during
                // the save.
                response = ApplicationConstants.SuccessMessage(checkMappedRequest, $"Denormalization Request Created Successfully");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred while performing operation: ValidateDenormalizationRequest");
                // The caller gets only a generic message, and the exception details go to the log
                // alone.
                response = ApplicationConstants.FailureMessage<DenormalizationRequest>(null, $"Unable to validate denormalization request at this time");

            }

            // Success and caught failures both leave through here. The validation refusals above
            // return earlier and are never logged.
            return response;

        }

    }
}
