/*
 * Runs the approval workflow for payment modification requests stored in the Payment table. Each
 * request carries checker and authorizer counters plus JSON snapshots of its existing and modified
 * details. Checkers act through ValidatePayment, which records an approval detail and advances
 * CountOfChecked until NoOfCheckersRequired is met. Authorizers act through
 * ApproveDisapprovePayment, which first asks the external payment service whether the payment is
 * tied to an assessment or a payer. On the final required approval it posts the merged details to
 * that service and then marks the payment approved inside a database transaction. The remaining
 * queries read back the recorded details and list pending, approved or rejected requests by
 * counters, state or status.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Account;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Constants;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setup;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using static Microsoft.EntityFrameworkCore.DbLoggerCategory;
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        #region For WebIntegration

        /// <summary>
        /// Callers get a failure message for an unknown id, a request that has finished its cycle,
        /// a lookup the service cannot answer or that finds a linked assessment or payer, a missing
        /// remark on a non-final action, or an exception. The final approval branch runs only when
        /// model.IsApproved is true and this action brings CountOfAuthorized up to
        /// NoOfAuthorizersRequired. Every other call, whether approving or rejecting, goes through
        /// the rejection region.
        /// </summary>
        public async Task<object> ApproveDisapprovePayment(PaymentApprovalDTO model)
        {
            // Each path's saves run inside this transaction and only CommitAsync makes them
            // permanent. Leaving the using block without a commit disposes the transaction, and EF
            // Core then rolls back any uncommitted work.
            using(IDbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    // FirstOrDefaultAsync yields null when no payment matches, and that case is
                    // answered before any external call is made.
                    var payment = await _context.Payment.Where(x => x.PaymentId.Equals(model.PaymentId)).FirstOrDefaultAsync();

                    if (payment is null)
                        return ApplicationConstants.FailureMessage($"Invalid payment id {model.PaymentId} provided");
                    // StatusId 4 with IsApproved set is the completed state written by the final
                    // approval below, and StatusId 5 the rejected state written by a rejection.
                    if ((payment.IsApproved == true && payment.StatusId == (int)ApprovalStatus.Approved) || payment.StatusId == (int)ApprovalStatus.Rejected)
                    {
                        return ApplicationConstants.AlreadyExistMessage("Approval can't be processed, The payment authorization request has completed its approval life cycle");
                    }

                    // The verify call is keyed by the payment reference number. A null result is
                    // treated as the service being unavailable and ends the call before anything
                    // is written.
                    var result = await _httpClientHelperService.GetAsync<ExternalApiResponse>(
                                ExternalLink.PaymentServiceUrl + "PaymentCollections/int/verify-payment-detail", null, payment.PaymentRefNo, null);

                    if (result is not null)
                    {
                        // When the service answers with no data, neither check below applies and
                        // processing continues to the authorizer step.
                        if (result.data is not null)
                        {
                            // This check runs first, so a payment with both an assessment number
                            // and a payer is reported as assessment-linked.
                            if ((string)result.data["assessmentNo"] is not null)
                            {
                                return ApplicationConstants.FailureMessage(
                                    $"This payment {payment.PaymentRefNo} can not be modified, it was paid using Assessment Reference {result.data["assessmentNo"]}, kindly contact the administrator.");
                            }
                            // If both payerUtin and payerID are present, payerUtin is the one
                            // shown in the message.
                            if (((string)result.data["payerID"] is not null) || ((string)result.data["payerUtin"] is not null))
                            {
                                // get ObjectUniqueReference
                                var UniqueReference = (string)result.data["payerUtin"] is not null ? result.data["payerUtin"] : result.data["payerID"];

                                return ApplicationConstants.FailureMessage(
                                    $"This payment {payment.PaymentRefNo} can not be modified, it has  been Normalised to a payer with  Payer ID {UniqueReference}, kindly request for de-normalisation and try again.");
                            }
                        }
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage($"System failed to validate payment - " + payment.PaymentRefNo + ", kindly try again later " );
                    }

                        var userId = _authenticatedUserService.UserId;

                    // The user row is read synchronously from the identity context. Only its first
                    // and last names are used, joined by a space, as the CreatedBy text on the
                    // detail row.
                    var createdBy = _indentitycontext.Users.FirstOrDefault(i => userId == i.Id);

                    // Example: with NoOfAuthorizersRequired 2 and CountOfAuthorized 1, an
                    // approving call takes this branch. With CountOfAuthorized 0 it falls through
                    // to the rejection region, which counts the approval but leaves the status
                    // unchanged.
                    if ((payment.CountOfAuthorized + 1 == payment.NoOfAuthorizersRequired) && model.IsApproved)
                    {

                        // ExistingDetails holds the original payment as JSON. It supplies each
                        // field the modification leaves null, and it always supplies Amount.
                        var existingPayment = JsonSerializer.Deserialize<PaymentRecord>(payment.ExistingDetails);

                        Revenue modifiedRevenuDetails = new Revenue();
                        // ModifiedDetails is parsed twice: with Newtonsoft to pull the nested
                        // Revenue object, and with System.Text.Json below for the top-level payer
                        // and period fields. Without a Revenue key the new Revenue instance is
                        // kept, so the existing values fill whichever of its agency and revenue
                        // fields are null.
                        var modifiedPayment = Newtonsoft.Json.Linq.JObject.Parse(payment.ModifiedDetails);
                        if (modifiedPayment.ContainsKey("Revenue"))
                        {
                            modifiedRevenuDetails = JsonSerializer.Deserialize<Revenue>(Convert.ToString(modifiedPayment["Revenue"]));
                        }

                        var modificationData = JsonSerializer.Deserialize<PaymentEditRecordDTO>(payment.ModifiedDetails);

                        //Create modifiedPayment instance and forward to web integration endpoint
                        var integratePaymentModification = new ModifiedPaymentDTO()
                        {
                            PaymentRefNumber = payment.PaymentRefNo,
                            PayerName = modificationData.PayerName == null ? existingPayment.PayerName : modificationData.PayerName,
                            PayerAddress = modificationData.PayerAddress == null ? existingPayment.PayerAddress : modificationData.PayerAddress,
                            AgencyName = modifiedRevenuDetails.AgencyName == null ? existingPayment.AgencyName : modifiedRevenuDetails.AgencyName,
                            RevenueName = modifiedRevenuDetails.RevenueName == null ? existingPayment.RevenueName : modifiedRevenuDetails.RevenueName,
                            AgencyCode = modifiedRevenuDetails.AgencyCode == null ? existingPayment.AgencyCode : modifiedRevenuDetails.AgencyCode,
                            RevenueCode = modifiedRevenuDetails.RevenueCode == null ? existingPayment.RevenueCode : modifiedRevenuDetails.RevenueCode,
                            PaymentPeriod = modificationData.PaymentPeriod == null ? existingPayment.PaymentPeriod : modificationData.PaymentPeriod,
                            Amount = existingPayment.Amount
                        };

                        // The modification is sent to the external service before anything is
                        // written locally. The local detail row and status change follow only if
                        // the service reports success.
                        var apiResponse = await _httpClientHelperService.PostAsync<ModifiedPaymentDTO, ExternalApiResponse>(
                            ExternalLink.PaymentServiceUrl + "PaymentCollections/modify-payment-details", 
                            integratePaymentModification,null,null, null, null);

                        if (apiResponse is not null && apiResponse.Succeeded)
                        {
                            //Create log ====
                            var paymentApprovalDetail = new PaymentApprovalDetail
                            {
                                Comment = model.Remark == null ? "Approve" : model.Remark,
                                RoleName = _authenticatedUserService.RoleName,
                                PaymentId = model.PaymentId,
                                ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                                CreatedOn = DateTime.Now,
                                ActedUponOn = DateTime.Now,
                                CreatedBy = (createdBy.FirstName + " " + createdBy.LastName),
                                UserId = _authenticatedUserService.UserId,
                            };
                            await _context.PaymentApprovalDetail.AddAsync(paymentApprovalDetail);
                            // The payment is updated only after the detail row is saved. The
                            // counter check below repeats the one that led into this branch, so it
                            // holds here and the payment is marked approved.
                            if (await _context.SaveChangesAsync() > 0)
                            {
                                // Update on the payment table
                                int approvedCounter = payment.CountOfAuthorized + 1;
                                if (approvedCounter == payment.NoOfAuthorizersRequired)
                                {
                                    payment.CountOfAuthorized = approvedCounter;
                                    payment.StatusId = (int)ApprovalStatus.Approved;
                                    payment.DateApproved = DateTime.Now;
                                    // model.IsApproved is true on this path, so the payment is
                                    // stored as approved.
                                    payment.IsApproved = model.IsApproved;
                                    _context.Payment.Update(payment);
                                }
                                await _context.SaveChangesAsync();
                                // The audit entry is written after both saves and before the
                                // commit.
                                await _auditrepository.CreateAudit(_authenticatedUserService.UserId, $"Approved a payment modification request with Id: {payment.PaymentId}");
                                await transaction.CommitAsync();
                                return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                            }
                            // Reached when saving the detail row reports no rows. By this point
                            // the external service has already accepted the modification.
                            await transaction.RollbackAsync();
                            return ApplicationConstants.FailureMessage("An error occured while processing your request, please try again.");

                        }

                        // A failed or null service response rolls back and returns the service's
                        // message, or "bad request" when it has none, with the bad-request status
                        // code.
                        var resultMessage = apiResponse is not null && !string.IsNullOrEmpty(apiResponse.Message) ? apiResponse.Message : "bad request";
                        await transaction.RollbackAsync();
                        return ApplicationConstants.FailureMessage<int>(ApplicationConstants.BadRequestStatusCode, resultMessage);
                    }

                    #region Rejection
                    // A remark is required for every action that reaches this region, including
                    // intermediate approvals. The check runs before any write.
                    if (string.IsNullOrEmpty(model.Remark)) return ApplicationConstants.FailureMessage("Comment must be provided to complete this action");

                    var paymentApprovalDetail2 = new PaymentApprovalDetail
                    {
                        Comment = model.Remark,
                        RoleName = _authenticatedUserService.RoleName,
                        PaymentId = model.PaymentId,
                        ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                        CreatedOn = DateTime.Now,
                        ActedUponOn = DateTime.Now,
                        CreatedBy = (createdBy.FirstName + " " + createdBy.LastName),
                        UserId = _authenticatedUserService.UserId,
                    };
                    await _context.PaymentApprovalDetail.AddAsync(paymentApprovalDetail2);
                    // The detail row is saved first. The counter and status change follow in a
                    // second save inside the same transaction.
                    await _context.SaveChangesAsync();
                    // Every authorizer action on this path is counted, so a later approval can
                    // reach the required number. The status stays as it is unless this rejects.
                    int rejApprovedCounter = payment.CountOfAuthorized + 1;
                    payment.CountOfAuthorized = rejApprovedCounter;
                    if (!model.IsApproved)
                    {
                        // A rejection still counts as an authorizer action. StatusId 5 and the
                        // Rejected approval state mark the request as rejected, and the rejecting
                        // user is stored.
                        payment.IsApproved = false;
                        payment.StatusId = (int)ApprovalStatus.Rejected;
                        payment.PaymentApprovalState = PaymentApprovalState.Rejected;
                        // The pending queries exclude requests whose RejectedCounter equals 1.
                        payment.RejectedCounter = payment.RejectedCounter + 1;
                        payment.RejectedBy = _authenticatedUserService.UserId;
                    }
                    // Update runs for both outcomes, so an intermediate approval persists only the
                    // higher CountOfAuthorized.
                    _context.Payment.Update(payment);
                    await _context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                }
                #endregion

                catch (Exception ex)
                {
                    // The exception message is also returned to the caller with status 500.
                    Log.Error(ex.Message, "An error has occured on PaymentRepository, ApprovedPaymentModification" );
                    return ApplicationConstants.FailureMessage<int>(500, ex.Message);
                }
            }
        }

        /// <summary>
        /// Records one checker action and advances CountOfChecked. Once the count equals
        /// NoOfCheckersRequired, further calls succeed without writing anything. Example: with two
        /// checkers required, the first call moves the count from 0 to 1 and leaves the status
        /// alone, and the second moves it to 2 and sets StatusId to Checked. No transaction is
        /// used, so the detail row and the counter update are saved independently.
        /// </summary>
        public async Task<Response<string>> ValidatePayment(PaymentValidatorDTO model)
        {
            try
            {
                var payment = await _context.Payment.Where(x => x.PaymentId.Equals(model.PaymentId)).FirstOrDefaultAsync();
                if (payment is null)
                    return ApplicationConstants.FailureMessage($"No request exist with this PaymentId");
                if (payment.CountOfChecked.Equals(payment.NoOfCheckersRequired))
                    return ApplicationConstants.SuccessMessage($"Number of required checker has been completed");

                var userId = _authenticatedUserService.UserId;

                var createdBy = _indentitycontext.Users.FirstOrDefault(i => userId == i.Id);
                // The comment is stored as given and is not required, unlike a non-final
                // authorizer action.
                var paymentApprovalDetail = new PaymentApprovalDetail
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                    Comment = model.Comment,
                    PaymentId = model.PaymentId,
                    UserId = _authenticatedUserService.UserId,
                    CreatedBy = (createdBy.FirstName + " " + createdBy.LastName),
                    RoleName = _authenticatedUserService.RoleName,
                    ActedUponOn = DateTime.Now
                };
                await _context.PaymentApprovalDetail.AddAsync(paymentApprovalDetail);
                if (await _context.SaveChangesAsync() > 0)
                {
                    int checkedCounter = payment.CountOfChecked + 1;
                    if (checkedCounter.Equals(payment.NoOfCheckersRequired))
                    {
                        payment.CountOfChecked = checkedCounter;
                        payment.StatusId = (int)ApprovalStatus.Checked;
                        _context.Payment.Update(payment);
                    }
                    else if (payment.CountOfChecked < payment.NoOfCheckersRequired)
                    {
                        payment.CountOfChecked = checkedCounter;
                        _context.Payment.Update(payment);
                    }
                    await _context.SaveChangesAsync();
                    return ApplicationConstants.SuccessMessage("Success");
                }
                return ApplicationConstants.FailureMessage($"An error has occured");
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error occured while performing operation: ValidatePayment Endpoint");
                // On any exception callers receive a failure response.
                return ApplicationConstants.FailureMessage<string>(500, "An error occured while processing your request, please try again.");
            }
        }

        #endregion

        /// <summary>
        /// Maps every approval detail row for the payment id, in the order the query returns them.
        /// CreatedBy fills both CreatedBy and Fullname, and RoleName fills both RoleName and Title.
        /// An id with no rows yields an empty list.
        /// </summary>
        public async Task<List<PaymentApprovalDetailDTO>> GetPaymentApprovalDetails(string paymentId)
        {
            var data = await _context.PaymentApprovalDetail
                .Where(a => a.PaymentId == paymentId).ToListAsync();

            List<PaymentApprovalDetailDTO> paymentApprovalDetailsList = new List<PaymentApprovalDetailDTO>();


            foreach(var item in data)
            {
                PaymentApprovalDetailDTO paymentApprovalDetail = new PaymentApprovalDetailDTO()
                {
                    Comment = item.Comment,
                    CreatedBy = item.CreatedBy,
                    CreatedOn = item.CreatedOn,
                    Fullname =  item.CreatedBy,
                    RoleName = item.RoleName,
                    Title = item.RoleName
                };

                paymentApprovalDetailsList.Add(paymentApprovalDetail);

            }

            return paymentApprovalDetailsList;
        }

        #region Workflow

        public async Task<object> GetPendingPaymentRequest()
        {
            // Scheme is split on commas and its fifth element selects the role. A Scheme with
            // fewer than five parts throws, and a role matching no case gets "No record found".
            var paramRoleId = _authenticatedUserService.Scheme.Split(',');
            switch (paramRoleId[4])
            {
                case WorkflowConstant.Signatory:
                    {
                        // Signatories see requests still in the Created state that no authorizer
                        // has acted on, excluding those with RejectedCounter 1.
                        var result = await _context.Payment.Where(x => x.CountOfAuthorized.Equals(0) && x.PaymentApprovalState.Equals(PaymentApprovalState.Created) && !x.RejectedCounter.Equals(1)).ToListAsync();
                        return ApplicationConstants.SuccessMessage($"{result.Count} pending payment(s) record(s) pulled successfully", result);
                    }
                case WorkflowConstant.Controller:
                    {
                        // Controllers take the first of two checks and Validators the second. Both
                        // queries apply only to requests needing exactly two checkers, and
                        // CountOfChecked 0 or 1 decides which role sees a request.
                        var result = await _context.Payment.Where(x => x.CountOfChecked.Equals(0) && x.NoOfCheckersRequired.Equals(2)
                                            && x.PaymentApprovalState.Equals(PaymentApprovalState.Created) && !x.RejectedCounter.Equals(1)).ToListAsync();
                        return ApplicationConstants.SuccessMessage($"{result.Count} pending payment(s) record(s) pulled successfully", result);
                    }
                case WorkflowConstant.Validator:
                    {
                        var result = await _context.Payment.Where(x => x.CountOfChecked.Equals(1) && x.NoOfCheckersRequired.Equals(2)
                                            && x.PaymentApprovalState.Equals(PaymentApprovalState.Created) && !x.RejectedCounter.Equals(1)).ToListAsync();
                        return ApplicationConstants.SuccessMessage($"{result.Count} pending payment(s) record(s) pulled successfully", result);
                    }
                case WorkflowConstant.SuperAdmin:
                    {
                        // SuperAdmin sees every request with the Pending status, regardless of
                        // counters, state or rejections.
                        var result = await _context.Payment.Where(x => x.StatusId == (int)ApprovalStatus.Pending).ToListAsync();
                        return ApplicationConstants.SuccessMessage($"{result.Count} pending payment(s) record(s) pulled successfully", result);
                    }
            }
            return ApplicationConstants.FailureMessage("No record found");
        }

        public async Task<object> GetApprovedPaymentRequest()
        {
           
                // && binds tighter than ||, so this matches requests with one authorization in the
                // Verified state, or any request whose StatusId is Approved whatever its counters.
                var result = await _context.Payment.Where(x => x.CountOfAuthorized.Equals(1) && x.PaymentApprovalState.Equals(PaymentApprovalState.Verified) || x.StatusId == (int)ApprovalStatus.Approved).ToListAsync();
                return ApplicationConstants.SuccessMessage($"{result.Count} pending payment(s) record(s) pulled successfully", result);
        }

        public async Task<object> GetRejectedPaymentRequest()
        {
            // The list is selected by approval state only. Rejections in the approval method set
            // this state along with StatusId 5.
            var result = await _context.Payment.Where(x => x.PaymentApprovalState == PaymentApprovalState.Rejected).ToListAsync();
            return ApplicationConstants.SuccessMessage($"{result.Count} pending payment rejected record(s) pulled successfully", result);
        }


        #endregion

    }
}
