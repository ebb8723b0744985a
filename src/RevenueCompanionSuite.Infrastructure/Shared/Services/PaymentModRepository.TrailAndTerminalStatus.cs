/*
 * Serves approved payment modification requests and checks a payment's terminal against an
 * external status service. The trail query joins approved payments with their approval detail
 * rows, narrows them to the caller's own requests for initiators, and keeps one row per payment.
 * The detail lookup passes action type 3 and a payment id to the shared payment modification
 * stored procedure through the Dapper wrapper. Terminal validation finds the terminal request
 * linked to a payment reference and asks the external API for that terminal's status and payment
 * counts, then lets ValidateStatusAndPayments turn them into a pass or fail response.
 */
using Dapper;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        /// <summary>
        /// Returns a success wrapper whose data is one row per approved payment, with the
        /// requester, request date and the approver and time of one approval detail. Any exception
        /// is logged and null is returned instead of a failure wrapper, so callers must handle
        /// null.
        /// </summary>
        public async Task<object> GetPaymentPendingTrailRequestsAysnc()
        {
            try
            {
                var user = _authenticatedUserService.UserId;
                // If no identity user has the authenticated id, currentUser is null and reading
                // its name throws, which ends in the catch and a null result.
                var currentUser = _indentitycontext.Users.FirstOrDefault(i => user == i.Id);

                // The initiator filter compares this "First Last" string with Payment.CreatedBy,
                // so only requests stored under exactly that name are matched.
                var fullName = currentUser.FirstName + " " + currentUser.LastName;
                var roleName = _authenticatedUserService.RoleName;


                // The role comparison ignores case. Every role other than initiator falls through
                // to the view of all approved requests.
                if (roleName.ToLower() == "initiator")
                {
                    var payment = _context.Payment.Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved && t.CreatedBy == fullName);

                    // The inner join yields one row per approval detail, so a payment with two
                    // approval detail rows produces two rows here, and payments with no detail
                    // rows are dropped.
                    var approvals = await payment.Join(_context.PaymentApprovalDetail, t => t.PaymentId, d => d.PaymentId, (t, d) => new
                    {
                        t.PaymentId,
                        t.PaymentRefNo,
                        t.ExistingDetails,
                        t.ModifiedDetails,
                        t.ModifiedField,
                        status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                        requestedBy = t.CreatedBy,
                        dateRequested = t.CreatedOn,
                        approvedOn = d.ActedUponOn,
                        approvedBy = d.CreatedBy
                    }).Distinct().ToListAsync();

                    // Grouping by PaymentId keeps the first joined row per payment, so only one
                    // approver is reported for each payment; with no ordering, which one is not
                    // fixed. The message is chosen from the count of joined rows, which is zero
                    // exactly when the grouped list is empty.
                    return ApplicationConstants.SuccessMessage<object>(approvals.GroupBy(x => x.PaymentId)
                    .Select(y => y.First())
                     .Distinct().ToList(), approvals.Count > 0 ? "List retrieved" : "No record found");

                }

                // Non-initiator roles get every approved payment, without a filter on the
                // requester.
                var paymentAdmin = _context.Payment.Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved);


                var adminApprovals = await paymentAdmin.Join(_context.PaymentApprovalDetail, t => t.PaymentId, d => d.PaymentId, (t, d) => new
                {
                    t.PaymentId,
                    t.PaymentRefNo,
                    t.ExistingDetails,
                    t.ModifiedDetails,
                    t.ModifiedField,
                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                    requestedBy = t.CreatedBy,
                    dateRequested = t.CreatedOn,
                    approvedOn = d.ActedUponOn,
                    approvedBy = d.CreatedBy
                }).ToListAsync();

                // Same reduction as the initiator branch: one row per PaymentId, taken from the
                // first joined row.
                var result = adminApprovals.GroupBy(x => x.PaymentId).Select(y => y.First()).Distinct().ToList();

                return ApplicationConstants.SuccessMessage<object>(result, result.Count > 0 ? "List retrieved" : "No record found");

            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
                return null;
            }
        }
        /// <summary>
        /// Returns the rows produced by the stored procedure for this payment id, or null after
        /// logging if the call throws. No await is used, so the list is produced synchronously and
        /// wrapped in a completed task.
        /// </summary>
        public async Task<List<PaymentApprovalDetailDTO>> GetPaymentPendingRequestDetailAysnc(string paymentId)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@ActionType", 3);
                parameters.Add("@PaymentId", paymentId);
                return _dapper.GetAll<PaymentApprovalDetailDTO>(AssignedConstants.Sp_PaymentModification, parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
                return null;
            }
        }
        /// <summary>
        /// Finds the payment's verification terminal, fetches its status from the external API and
        /// turns the reply into an ExternalApiResponse. Every failure path, including exceptions,
        /// returns a response with Success false rather than throwing.
        /// </summary>
        public async Task<ExternalApiResponse> ValidatePaymentAgainstTerminalStatusAsync(string paymentRefNo)
        {
            try
            {
                // 1. Get verification record
                var verification = await (from pr in _context.Payment
                                          join tr in _context.TerminalRequest
                                              on (Guid?)pr.VerificationId equals tr.Id
                                          where pr.PaymentRefNo == paymentRefNo
                                          select new
                                          {
                                              // Casting VerificationId to Guid? lets the join
                                              // compare it with the terminal request Id, and
                                              // payments whose VerificationId matches no terminal
                                              // request are left out. If several rows match, only
                                              // the first is used.
                                              tr.TerminalID,
                                              tr.RequestID,
                                              tr.CreatedOn
                                          }).FirstOrDefaultAsync();

                // Null here means either no payment has this reference or its verification id has
                // no terminal request.
                if (verification == null)
                {
                    return new ExternalApiResponse
                    {
                        Success = false,
                        Message = $"No verification record found for PaymentRefNo: {paymentRefNo}"
                    };
                }

                // 2. Only proceed IF CreatedOn is after a specific date
                var cutoffDate = verification.CreatedOn.Date;
                if (verification.CreatedOn.Date < cutoffDate)
                {
                    return new ExternalApiResponse
                    {
                        Success = true,
                        Message = "Validation skipped - record predates cutoff date",
                        Data = new { CutoffDate = cutoffDate, RecordDate = verification.CreatedOn }
                    };
                }
                // 3. Get terminal status
                var terminalStatus = await _externalApiService.GetTerminalStatusAsync(verification.TerminalID);

                // A failed status call is passed back unchanged, so the caller sees the API's own
                // message and data.
                if (!terminalStatus.Success)
                {
                    return terminalStatus;
                }

                // 4. Parse response data
                dynamic statusData = terminalStatus.Data;

                // Data is read dynamically, so both the wrapper's Data and the nested Data status
                // value must be present before the fields below are read.
                if (statusData == null || statusData.Data == null)
                {
                    return new ExternalApiResponse
                    {
                        Success = false,
                        Message = "Empty response from terminal status API"
                    };
                }

                // These dynamic reads convert at runtime; a missing member or a value that cannot
                // convert throws and lands in the general catch as "Unexpected error validating
                // payment".
                string terminalStatusValue = statusData.Data;
                int paymentCount = statusData.Count;
                int todaysPaymentsCount = statusData.TodaysPayments;
                int yesterdayPaymentsCount = statusData.YesterdayPayments;


                // 5. Validate based on terminal status and payment count
                return ValidateStatusAndPayments(
                    terminalStatusValue,
                    paymentCount,
                    todaysPaymentsCount,
                    yesterdayPaymentsCount,
                    verification.TerminalID,
                    verification.RequestID);
            }
            catch (HttpRequestException httpEx)
            {
                // Connection errors from the status call are reported separately, with the
                // exception text in Data. This catch must stay before the general one to take
                // effect.
                return new ExternalApiResponse
                {
                    Success = false,
                    Message = "Failed to connect to terminal status API",
                    Data = httpEx.Message
                };
            }
            catch (Exception ex)
            {
                return new ExternalApiResponse
                {
                    Success = false,
                    Message = "Unexpected error validating payment",
                    Data = ex.Message
                };
            }
        }
        /// <summary>
        /// Decides the outcome from the status string, compared case-sensitively with the
        /// TerminalStatus constants, and the counts. Inactive terminals always fail, and any status
        /// that matches no constant fails with every input echoed in Data.
        /// </summary>
        private ExternalApiResponse ValidateStatusAndPayments(
             string terminalStatus,
             int paymentCount,
             int todaysPaymentsCount,
             int yesterdayPaymentsCount,
             string? terminalId,
             string? requestId)
        {
            // CASE 1: TERMINAL_INACTIVE
            if (terminalStatus == TerminalStatus.TERMINAL_INACTIVE)
            {
                return new ExternalApiResponse
                {
                    Success = false,
                    Message = $"Terminal fund validation not supported for {TerminalStatus.TERMINAL_INACTIVE}, Terminal ID: {terminalId}, Request ID: {requestId}"
                };
            }

            // CASE 2: TERMINAL_ACTIVE
            if (terminalStatus == TerminalStatus.TERMINAL_ACTIVE)
            {
                // Switch cases are tried in order, so the guarded case must stay ahead of the
                // plain ">= 3" case. For example, a count of 5 with 0 payments yesterday fails, 5
                // with 2 yesterday succeeds, and 2 fails whatever yesterday holds.
                switch (paymentCount)
                {
                    case < 3:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"Insufficient terminal history for {TerminalStatus.TERMINAL_ACTIVE}: {paymentCount} of 3 required yesterday)"
                        };

                    case >= 3 when yesterdayPaymentsCount <= 0:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"{TerminalStatus.TERMINAL_ACTIVE} terminal did not receive any payments yesterday"
                        };

                    case >= 3:
                        return new ExternalApiResponse
                        {
                            Success = true,
                            Message = $"{TerminalStatus.TERMINAL_ACTIVE} terminal meets minimum requirements ({paymentCount} payments history, {yesterdayPaymentsCount} yesterday)"
                        };
                    default:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"Unhandled case for {TerminalStatus.TERMINAL_ACTIVE}, Terminal ID: {terminalId}, Request ID: {requestId}"
                        };
                }
            }

            // CASE 3: TERMINAL_NEW
            if (terminalStatus == TerminalStatus.TERMINAL_NEW)
            {
                // For a new terminal, a count of 0 fails, 1 or 2 succeeds and quotes today's
                // count, and 3 or more returns Success false.
                switch (paymentCount)
                {
                    case 0:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"{TerminalStatus.TERMINAL_NEW} terminal has no payments and cannot be adjusted"
                        };

                    case < 3:
                        return new ExternalApiResponse
                        {
                            Success = true,
                            Message = $"{TerminalStatus.TERMINAL_NEW} terminal meets minimum requirements ({paymentCount} payments, {todaysPaymentsCount} today)"
                        };
                    // Success is false here even though the message says the transactions were
                    // aggregated, so callers that check Success treat three or more payments on a
                    // new terminal as not passing.
                    case >= 3:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"{TerminalStatus.TERMINAL_NEW} terminal transactions aggregated successfully ({paymentCount} payments)"
                        };
                    default:
                        return new ExternalApiResponse
                        {
                            Success = false,
                            Message = $"Unhandled case for {TerminalStatus.TERMINAL_NEW}, Terminal ID: {terminalId}, Request ID: {requestId}"
                        };
                }
            }

            // Default case for unhandled statuses
            return new ExternalApiResponse
            {
                Success = false,
                Message = $"Unhandled terminal status: {terminalStatus} (Type: {terminalStatus.GetType()})",
                Data = new
                {
                    Status = terminalStatus,
                    PaymentCount = paymentCount,
                    TodaysPayments = todaysPaymentsCount,
                    YesterdayPayments = yesterdayPaymentsCount,
                    TerminalId = terminalId,
                    RequestId = requestId
                }
            };
        }
    }

}
