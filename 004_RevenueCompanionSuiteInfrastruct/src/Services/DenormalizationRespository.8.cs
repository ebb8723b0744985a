using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories.Setting;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using static Dapper.SqlMapper;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        /// <summary>
        /// Returns the payment details only when the approval setting exists, the payment is found,
        /// and one of the two backends validates it. Any exception is logged and turned into a
        /// generic failure, so callers never see the exception itself.
        /// </summary>
        public async Task<Response<SearchPaymentResponseDto>> SearchPaymentReference(string paymentRef)
        {
            try
            {
                // Takes the first approval config whose module code matches the denormalization
                // module. With no match, the search stops before any payment lookup.
                var ModuleApp = await (_context.ModuleApprovalConfig
                    .Join(_context.Module, c => c.ModuleId, m => m.ModuleId,
                    (c, m) => new { c, m })
                    .Where(x => x.m.Code == _modulecode.Denormalization))
                    .Select(x => x.c).FirstOrDefaultAsync();

                if (ModuleApp == null)
                    return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "Approval Setting not configured");
         
                // Payments missing either a payer id or a payer UTIN are treated as not found,
                // even when the reference exists.
                var payment = await _icmaCollectionContext.CollectionReports
                    .Where(x => x.PaymentRefNumber == paymentRef && x.PayerId != null && x.PayerUtin != null)
                    .Select(x => new SearchPaymentResponseDto()
                    {
                        PaymentRefNumber = x.PaymentRefNumber,
                        NormalizedDate = x.NormalisedDate.ToString(),
                        NormalizedBy = x.NormalisedBy,
                        RevenueName = x.RevenueName,
                        PayerName = x.PayerName,
                        PayerId = x.PayerId,
                        BankName = x.BankName,
                        PaymentDate = x.PaymentDate,
                        Amount = x.Amount
                    }).FirstOrDefaultAsync();

                if (payment == null)
                    return ApplicationConstants.NotFoundMessage<SearchPaymentResponseDto>(null, $"Payment ref {paymentRef} not found.");
                // This connection reads the server catalog, so a database is only validated
                // against when it actually exists on the server.
                using var dbConnection = new SqlConnection(_config.GetConnectionString("MasterConnection"));
                // 2. Get list of databases
                string query = "SELECT name FROM sys.databases";
                IEnumerable<string> dbList = await dbConnection.QueryAsync<string>(query);
                var databaseNames = dbList.ToList();
                // 3. Identify TaxSmart and PayValue environments based on ConnectionString database name
                var taxSmartDbName = GetDatabaseName("TaxSmartConnection");
                var payValueDbName = GetDatabaseName("PayValueConnection");
                // TaxSmart is tried first, but only when its configured database name is non-empty
                // and present on the server. Otherwise the search goes straight to PayValue.
                if (!string.IsNullOrEmpty(taxSmartDbName) && databaseNames.Contains(taxSmartDbName))
                {
                    var taxSmartResult = await ValidateTaxSmartNormalization(paymentRef);

                    if (taxSmartResult.Succeeded)
                        return ApplicationConstants.SuccessMessage(payment, "successful");

                    // The exact message "PayValue" from the TaxSmart check hands the search over
                    // to PayValue. Any other failure message is returned to the caller unchanged.
                    if (taxSmartResult.Message == "PayValue")
                        return await ValidatePayValueFlow(paymentRef, payValueDbName, databaseNames, payment);
                    else
                        return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, taxSmartResult.Message);
                }
                else
                {
                    return await ValidatePayValueFlow(paymentRef, payValueDbName, databaseNames, payment);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in SearchPaymentReference for ref: {PaymentRef}", paymentRef);
                return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "Internal server error");
            }
        }
    }
}
