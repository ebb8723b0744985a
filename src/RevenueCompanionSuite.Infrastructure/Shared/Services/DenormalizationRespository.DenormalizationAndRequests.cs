/*
 * Undoes a payment's normalisation and keeps the requests that ask for it. DenormalizationAsync
 * finds the collection report by payment reference and clears its payer fields. It then removes
 * the matching normalisation row and normalization request, and saves the collection context and
 * then the main context before committing the transaction opened on the collection context. The
 * request methods read and write the main context, and the payment listing reads reports whose
 * payer is now empty. Every method catches exceptions, logs them and returns a failure response
 * rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Assessment;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.Enums;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence.DratetraContexts;
using Serilog;
using RevenueCompanionSuite.Application.DTOs.Denormalization;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
     public async Task<Response<string>> DenormalizationAsync(string paymentRefno)
{
    // The transaction is opened on the collection context alone, and it is committed only after
    // both contexts have saved.
    var transaction = await _dratetraCollectionContext.Database.BeginTransactionAsync();
    try
    {
        // Clear CollectionReports
        var report = await _dratetraCollectionContext.CollectionReports
            .FirstOrDefaultAsync(x => x.PaymentRefNumber == paymentRefno);

        // A missing report ends the call before any save, so nothing is written and the
        // uncommitted transaction is just disposed.
        if (report != null)
        {
            // Clearing PayerId is what makes the report appear in GetAllDenormalizedPaymentAsync,
            // which filters on PayerId == null.
            report.NormalisedBy = null;
            report.NormalisedDate = null;
            report.PayerId = null;
            report.PayerUtin = null;
        }
        else
        {
            return ApplicationConstants.FailureMessage("Collection report not found");
        }

        // Remove CollectionReportNormalisation
        var normalisation = await _dratetraCollectionContext.CollectionReportNormalisations
            .FirstOrDefaultAsync(x => x.PaymentRefNumber == paymentRefno);
        // A missing normalisation row or request is not an error; the report is still cleared and
        // saved.
        if (normalisation != null)
        {
            _dratetraCollectionContext.CollectionReportNormalisations.Remove(normalisation);
        }

        // Remove NormalizationRequest
        var normalizationRequest = await _context.NormalizationRequest
            .FirstOrDefaultAsync(x => x.PaymentReferenceNumber == paymentRefno);
        if (normalizationRequest != null)
        {
            _context.NormalizationRequest.Remove(normalizationRequest);
        }

        // The collection context saves first. If the main context's save then throws, the catch
        // rolls back the collection changes, because the commit below has not yet run.
        await _dratetraCollectionContext.SaveChangesAsync();
        await _context.SaveChangesAsync();

        await transaction.CommitAsync();

        // A success carries no data, only the message.
        return ApplicationConstants.SuccessMessage<string>(null, "Payment Approved and Denormalize Successfully");
    }
    catch (Exception ex)
    {
        // Rollback only covers work done through the collection context's transaction.
        await transaction.RollbackAsync();

        Log.Error(ex, "Error occurred while performing operation: DenormalizationAsync");

        return ApplicationConstants.FailureMessage("Unable to validate denormalization request at this time");
    }
    finally
    {
        // Runs on every exit path, including the early not-found return and the committed success.
        if (transaction != null)
        {
            await transaction.DisposeAsync();
        }
    }
}

        public async Task<Response<Domain.Entities.PaymentDenormalization.DenormalizationRequest>> CreateDenormalizationRequestAsync(
            Domain.Entities.PaymentDenormalization.DenormalizationRequest request)
        {
            try
            {
                // Check if the request already exists
                var existingRequest = await _context.DenormalizationRequests
                    .Where(x => x.PaymentRefNumber == request.PaymentRefNumber && !x.IsDeleted)
                    .FirstOrDefaultAsync();

                // Only undeleted requests count as duplicates. A soft-deleted request for the same
                // reference does not block a new one, so a reference can have several rows with
                // only one live.
                if (existingRequest != null)
                {
                    return ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "Request already exists");
                }

                // Add and save new request
                await _context.DenormalizationRequests.AddAsync(request);
                // The request entity is stored as passed in; no fields are set here.
                await _context.SaveChangesAsync();

                // The returned entity is the same instance that was saved, so it holds any
                // store-generated keys.
                return ApplicationConstants.SuccessMessage(request, "Request Created Successfully");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred while performing operation: Create Denormalization Request");

                return ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "Unable to create Denormalization Request at this time");
            }
        }

        public async Task<Response<List<Domain.Entities.PaymentDenormalization.DenormalizationRequest>>> GetAllDenormalizationRequestAsync()
        {
            try
            {
                // AsNoTracking means changing the returned entities and saving will not update
                // them.
                var requests = await _context.DenormalizationRequests
                    .Where(x => !x.IsDeleted)
                    .AsNoTracking()
                    .ToListAsync();

                // An empty table comes back as a failure, so callers must treat "No requests
                // found" as an empty list rather than an error.
                if (requests == null || requests.Count == 0)
                {
                    return ApplicationConstants.FailureMessage<List<DenormalizationRequest>>(null, "No requests found");
                }

                return ApplicationConstants.SuccessMessage(requests);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred while performing operation: Get all denormalization requests");
                return ApplicationConstants.FailureMessage<List<DenormalizationRequest>>(null, "Unable to validate denormalization request at this time");
            }
        }

        /// <summary>
        /// Lists undeleted collection reports whose payer has been cleared, as payment summaries;
        /// an empty result is returned as a failure.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetAllDenormalizedPaymentAsync()
        {
            try
            {
                // The projection runs in the query, so only these columns are read. Any undeleted
                // report with no payer matches, whether DenormalizationAsync cleared it or it
                // never had one.
                var result = await _dratetraCollectionContext
                    .CollectionReports
                    .Where(x => !x.IsDeleted && x.PayerId == null)
                    .AsNoTracking()
                    .Select(x => new ApprovedDenormalizationDto
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        AssessmentReferenceNumber = x.AssessmentReferenceNumber,
                        AgencyCode = x.AgencyCode,
                        PaymentMethod = x.PaymentMethod,
                        DatePaid = x.DatePaid,
                        CreatedOn = x.CreatedOn,
                        CurrencyCode = x.CurrencyCode,
                        AmountPaid = x.AmountPaid
                    })
                    .ToListAsync();

                // As with the request list, zero matches are reported as a failure rather than an
                // empty success.
                return result == null || result.Count == 0
                    ? ApplicationConstants.FailureMessage<List<ApprovedDenormalizationDto>>(null, "No Records Found")
                    : ApplicationConstants.SuccessMessage(result);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occurred while fetching denormalized payments.");
                return ApplicationConstants.FailureMessage<List<ApprovedDenormalizationDto>>(null, "Unable to retrieve denormalized payments at this time.");
            }
        }


    }
}
