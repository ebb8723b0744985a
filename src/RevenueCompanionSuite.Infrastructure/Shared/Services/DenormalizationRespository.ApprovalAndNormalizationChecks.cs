/*
 * Handles an authorizer's vote on a denormalization request and holds two read-only checks on the
 * TaxSmart and PayValue stores that decide whether a payment may be reversed. The vote path loads
 * the request from the main context and checks its status, the current user's role and any earlier
 * vote by that user, all taken from the authenticated user service. It then stores a
 * DenormalizationApprovalDetail row and moves the request's count and status. On the vote that
 * reaches the required count it calls DenormalizationAsync and keeps the approval only if that
 * succeeds. The two validators return a Response<string> whose Succeeded and Message carry the
 * outcome, and they turn exceptions into a generic failure.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Enums;
using Enums = RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.ExternalEntities.PayValue;
using RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        /// <summary>
        /// Records one authorizer's approval or rejection of a denormalization request. Once the
        /// approvals reach NoOfAuthorizersRequired, the reversal runs and, when it succeeds, the
        /// request is closed as Approved. Every outcome, including a failure, comes back as a
        /// response object and is never thrown.
        /// </summary>
        public async Task<dynamic> ApproveDenormalization(DenormalizationApprovalDTO model)
        {
            try
            {
                // The first request whose id matches is used, and every later step reads and
                // updates this tracked entity.
                var payment = await _context.DenormalizationRequests.Where(x => x.DenormalizationRequestId.Equals(model.DenormalizationId)).FirstOrDefaultAsync();
                if (payment == null)
                {
                    return ApplicationConstants.FailureMessage("Invalid DenormalizationId id " + model.DenormalizationId + " provided");
                }
                // A request is turned away here only when it is both flagged approved and in
                // Approved status; the IsApproved flag alone does not block a vote.
                if (payment.IsApproved.Equals(true)) { 
                    if (payment.StatusId.Equals((int)Enums.ApprovalStatus.Approved)) { return ApplicationConstants.AlreadyExistMessage("Approval can't be processed, The denormalization authorization request has completed its approval life cycle"); } }
                if (payment.StatusId.Equals((int)Enums.ApprovalStatus.Rejected))
                {
                    return ApplicationConstants.FailureMessage("Approval can't be processed, The denormalization authorization request has been rejected");
                }


                var user = _authenticatedUserService.UserId;
                // The matching identity user supplies the first and last name written to CreatedBy
                // on the detail row.
                ApplicationUser createdBy = _indentitycontext.Users.FirstOrDefault(i => user == i.Id);

                var authorizerRole = _authenticatedUserService.RoleName;
                // The role is lowered before comparing, so "Authorizer" or "AUTHORIZER" passes and
                // any other role is refused before anything is written.
                if (authorizerRole.ToLower() != "authorizer")
                {
                    return ApplicationConstants.FailureMessage("You do not have permission to approve denormalization");
                }
                // Each user gets one vote per request: any earlier detail row for this user and
                // request ends the call, whether that vote approved or rejected.
                var hasActed = await _context.DenormalizationApprovalDetails
                    .AnyAsync(x => x.DenormalizationId == model.DenormalizationId && x.UserId == user);
                if (hasActed)
                {
                    return ApplicationConstants.AlreadyExistMessage("You have already acted on this denormalization authorization request");
                }
                // Example: with NoOfAuthorizersRequired 3 and CountOfAuthorized 1, 1 + 1 = 2 is
                // not 3, so the vote takes the general path below and the count becomes 2. The
                // next authorizer gets 2 + 1 = 3, so that vote is final.
                var isFinalApproval = payment.CountOfAuthorized + 1 == payment.NoOfAuthorizersRequired;
                if (isFinalApproval && model.IsApproved)
                {
                    var denormalizationApprovalDetail = new DenormalizationApprovalDetail()
                    {
                        Comment = model.Remark == null ? "Approve" : model.Remark,
                        RoleName = _authenticatedUserService.RoleName,
                        DenormalizationId = model.DenormalizationId,
                        ApprovalRankingId = Convert.ToInt32(_authenticatedUserService.RankId),
                        CreatedOn = DateTime.Now,
                        ActedUponOn = DateTime.Now,
                        CreatedBy = createdBy.FirstName + " " + createdBy.LastName,
                        UserId = _authenticatedUserService.UserId,
                        Status = ((int)Enums.ApprovalStatus.Approved)
                    };
                    await _context.DenormalizationApprovalDetails.AddAsync(denormalizationApprovalDetail);
                    // The vote row is saved on its own first. A result above zero shows it was
                    // stored before the request is touched; if nothing was written, the request is
                    // left as is and success is still reported below.
                    if (await _context.SaveChangesAsync() > 0)
                    {
                        var count = payment.CountOfAuthorized + 1;
                        // This repeats the check that set isFinalApproval, so it holds whenever
                        // this branch is reached.
                        if (count == payment.NoOfAuthorizersRequired)// this shows that the approval authorizers has completed denormalization
                        {
                            payment.CountOfAuthorized = count;
                            payment.StatusId = (int)Enums.ApprovalStatus.Approved;
                            payment.DateApproved = DateTime.Now;
                            payment.IsApproved = model.IsApproved;
                            // The request is marked Approved before the reversal runs, and is
                            // saved so only when the reversal succeeds.
                            _context.DenormalizationRequests.Update(payment);

                            // Perform the actual denormalization
                            var res = await DenormalizationAsync(payment.PaymentRefNumber);
                            // Only on success does the second save run, and it writes the pending
                            // update to the request: the count, Approved status, date and flag.
                            if (res.Succeeded)
                            {
                                // Make a record denormalization
                                await _context.SaveChangesAsync();
                                return ApplicationConstants.SuccessMessage("Denormalization Approval has been done and denormalization successfully");
                            }
                            // A failed reversal leaves the request open and withdraws this
                            // approval, so the approval and its reversal can be tried again.
                            _context.Entry(payment).State = EntityState.Unchanged;
                            // Setting the request to Unchanged discards its tracked edits, so the
                            // next save writes only the deletion of the vote row stored earlier.
                            _context.DenormalizationApprovalDetails.Remove(denormalizationApprovalDetail);
                            await _context.SaveChangesAsync();
                            return ApplicationConstants.FailureMessage(res.Message);
                        }
                        // Reached only if the count check above does not hold.
                        await _context.SaveChangesAsync();
                    }
                    return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                }
                //// Return failure when user refuses and no comment is provided
                if (string.IsNullOrEmpty(model.Remark))
                {
                    // Every rejection and every approval that is not the final one reaches this
                    // check, so an intermediate approval needs a remark too. A null or empty
                    // remark stops here before anything is written.
                    return ApplicationConstants.FailureMessage("Comment must be provided to complete this action");
                }
                // check if user is rejecting and add comment and status
                var denormalizationApprovalDetailRej = new DenormalizationApprovalDetail()
                {
                    Comment = model.Remark,
                    RoleName = _authenticatedUserService.RoleName,
                    DenormalizationId = model.DenormalizationId,
                    ApprovalRankingId = Convert.ToInt32(_authenticatedUserService.RankId),
                    CreatedOn = DateTime.Now,
                    ActedUponOn = DateTime.Now,
                    CreatedBy = createdBy.FirstName + " " + createdBy.LastName,
                    UserId = _authenticatedUserService.UserId,
                    Status = model.IsApproved ? ((int)Enums.ApprovalStatus.Approved) : ((int)Enums.ApprovalStatus.Rejected)
                };
                // On this path the vote row and the request update are saved by two separate
                // SaveChangesAsync calls, so the vote stays stored even if the later update
                // throws.
                await _context.DenormalizationApprovalDetails.AddAsync(denormalizationApprovalDetailRej);

                // push to the table
                await _context.SaveChangesAsync();

                // Update the Authorised Counter
                var authoriserscount = payment.CountOfAuthorized + 1;

                // A rejection still counts as an authorizer action and raises CountOfAuthorized
                // like an approval. It moves the request to Rejected, which the status check above
                // then uses to refuse every later vote. Example: count 1 becomes 2,
                // RejectedCounter goes up by one, and RejectedBy holds the user id.
                if (model.IsApproved == false)
                {
                    payment.IsApproved = false;
                    payment.CountOfAuthorized = authoriserscount;
                    payment.StatusId = (int)Enums.ApprovalStatus.Rejected;

                    payment.RejectedCounter = payment.RejectedCounter + 1;
                    payment.RejectedBy = _authenticatedUserService.UserId;
                }
                else
                {
                    // An intermediate approval only raises the count; the status and IsApproved
                    // stay as they were.
                    payment.CountOfAuthorized = authoriserscount;
                }

                _context.DenormalizationRequests.Update(payment);
                await _context.SaveChangesAsync();

                return ApplicationConstants.SuccessMessage("Approval was successfully performed");
            }
            catch (Exception ex)
            {
                // Every exception in the method ends here, including those from
                // DenormalizationAsync or a save. Its message is logged through the static Serilog
                // logger and returned as a failure carrying status 500 instead of being rethrown.
                Serilog.Log.Error(ex.Message, "An error has occured on DenormalizationRepository");
                return ApplicationConstants.FailureMessage<int>((int)HttpStatusCode.InternalServerError, ex.Message);
            }
        }

        /// <summary>
        /// Succeeds only when a normalisation row exists and either its AmountUsed is zero or less,
        /// or no assessment log or certificate payment detail links the payment to a certificate.
        /// Once a certificate detail is found, every branch below fails. Each lookup takes the
        /// first matching row.
        /// </summary>
        private async Task<Response<string>> ValidateTaxSmartNormalization(string paymentRefno)
        {
            var response = new Response<string>();


            try
            {
                // 1. Find the payment normalization
                var normalisation = await _taxsmartContext.PaymentNormalisation
                    .Where(x => x.PaymentReferenceNumber == paymentRefno)
                    .FirstOrDefaultAsync();

                if (normalisation == null)
                {
                    response.Succeeded = false;
                    // The bare "PayValue" text differs from every other message in this method, so
                    // a missing TaxSmart record can be told apart from a blocked reversal.
                    response.Message = "PayValue";

                    return response;
                }

                // 2. If any amount has been used, do extra TCC checks
                if (normalisation.AmountUsed > 0)
                {
                    // The lookups chain PaymentId to assessment log, AssessmentId to certificate
                    // payment details, and TccNo to certificate. A missing log or detail row falls
                    // through to the success result.
                    var assessmentLog = await _taxsmartContext.TaxPaymentAssessmentLogs
                        .AsNoTracking()
                        .Where(x => x.PaymentId == normalisation.PaymentId)
                        .FirstOrDefaultAsync();

                    if (assessmentLog != null)
                    {
                        var taxCertDetails = await _taxsmartContext.TaxCertificatePaymentDetails
                            .AsNoTracking()
                            .Where(x => x.AssessmentId == assessmentLog.AssessmentId)
                            .FirstOrDefaultAsync();

                        if (taxCertDetails != null)
                        {
                            // Check if TCC is deleted
                            var taxCert = await _taxsmartContext.TaxCertificates
                                .AsNoTracking()
                                .Where(x => x.TccNo == taxCertDetails.TccNo)
                                .FirstOrDefaultAsync();

                            // The deleted flag only chooses the failure message. The deleted
                            // branch reads the TCC application and the assessment just to pick
                            // among three messages, and all three fail.
                            if (taxCert.IsDeleted)
                            {
                                var tccApplication = await _taxsmartContext.TccApplications
                                    .AsNoTracking()
                                    .Where(x => x.TccNo == taxCertDetails.TccNo)
                                    .FirstOrDefaultAsync();

                                if (tccApplication != null && tccApplication.IsValid)
                                {
                                    response.Succeeded = false;
                                    response.Message = "This Payment has been used, reversal status is invalide for TccApplications. please contact admin";
                                    return response;
                                }

                                var assessment = await _taxsmartContext.Assessments
                                    .AsNoTracking()
                                    .Where(x => x.AssessmentId == assessmentLog.AssessmentId)
                                    .FirstOrDefaultAsync();

                                if (assessment != null && assessment.IsValid && !assessment.IsDeleted)
                                {
                                    response.Succeeded = false;
                                    response.Message = "This Payment has been used, reversal status is invalide for Assessments. please contact admin";
                                    return response;
                                }

                                // Reached when neither the TCC application nor the assessment is
                                // still valid; the result is still a failure, differing only in
                                // its message.
                                response.Succeeded = false;
                                response.Message = "This Payment has been used, reversal status is valide. please contact admin";
                                return response;
                            }

                            // The certificate is not deleted, so the used payment blocks the
                            // reversal.
                            response.Succeeded = false;
                            response.Message = "This Payment has been used, but reversal status is invalide. please contact admin";
                            return response;
                        }
                    }
                }

                // If we got this far, everything looks OK
                response.Succeeded = true;
                // Reached when AmountUsed is zero or less, or when the chain from payment to
                // certificate breaks before a certificate detail is found.
                response.Message = "All checks passed. Proceed to create denormalization request.";
                return response;
            }
            catch (Exception ex)
            {
                // The exception is logged with empty message text. The caller sees only the
                // generic message below, never the exception's own text.
                _logger.LogError(ex, "");
                response.Succeeded = false;
                response.Message = "An unexpected error occurred while validating normalization.";
                return response;
            }
        }

        /// <summary>
        /// Succeeds only when a deposit whose PaymentRefNumber equals the given value exists and
        /// the bill whose BaseNumber equals that deposit's AssessmentRefNumber is flagged reversed.
        /// No lookup here is tracked.
        /// </summary>
        private async Task<Response<string>> ValidatePayValueNormalization(string taxPayerReferenceNumber)
        {
            var response = new Response<string>();

            try
            {
                // 1. Find the DepositOnConsent
                var deposit = await _payValueContext.DepositOnConsents
                    .AsNoTracking()
                    .Where(x => x.PaymentRefNumber == taxPayerReferenceNumber)
                    .FirstOrDefaultAsync();

                if (deposit != null)
                {
                    // 2. Get associated BillInfo
                    var bill = await _payValueContext.BillInfo
                        .AsNoTracking()
                        .Where(x => x.BaseNumber == deposit.AssessmentRefNumber)
                        .FirstOrDefaultAsync();

                    // IsReversed is nullable, and a null value counts as not reversed through the
                    // ?? false fallback.
                    if (bill != null)
                    {
                        // If bill has been reversed
                        if (bill.IsReversed ?? false)
                        {
                            response.Succeeded = true;
                            response.Message = "All checks passed. Proceed to create denormalization request";
                            return response;
                        }
                    }

                    // If we get here, bill is not found or not reversed
                    response.Succeeded = false;
                    // Covers both a missing bill and a bill that exists but is not reversed; both
                    // give the same failure.
                    response.Message = "This payment has already been applied to an assessment and has not been reversed";
                    return response;
                }

                // If deposit is null
                response.Succeeded = false;
                // No deposit matches the reference, so there is no PayValue record to check.
                response.Message = "There is no recrd on taxsmart and payvalue associated with the refno";
                return response;
            }
            catch (Exception ex)
            {
                // As in the TaxSmart check, the exception is logged with empty text and replaced
                // by the same generic failure message.
                _logger.LogError(ex, "");
                response.Succeeded = false;
                response.Message = "An unexpected error occurred while validating normalization.";
                return response;
            }
        }
    }
}
