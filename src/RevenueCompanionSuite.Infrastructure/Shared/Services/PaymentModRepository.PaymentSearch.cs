/*
 * Decides whether a payment, identified by its reference number, may be modified, using both the
 * local Payment table and an external payment-collection service. SearchPayment first requires an
 * approval configuration for the modification module, then rejects references that already have a
 * local row in a status other than Authorized or Rejected. It then calls the external
 * verify-payment-detail endpoint and refuses payments tied to an assessment or normalised to a
 * payer. SearchCsvPayment runs the same local and external checks without the approval lookup, and
 * on success stores the payment, its item and its CSV document locally. Both methods log any
 * exception and rethrow it.
 */
using Dapper;
using RevenueCompanionSuite.Application.DTOs.Shared;
using Microsoft.EntityFrameworkCore; 
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using RevenueCompanionSuite.Application.DTOs.ExternalCompanionSuiteUrl.Request;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        /// <summary>
        /// Only reads data, writing nothing locally; the external service's data is returned in
        /// response.data only when every check passes.
        /// </summary>
        public async Task<ExternalApiResponse> SearchPayment(string paymentRefNo)
        {  
            try
            {
                // If it is approval is enabled, check approval config is enabled
                ExternalApiResponse response = new();
                // Joins each approval config to its module and takes the first row whose module
                // Code equals _modulecode.Modification.
                var moduleApprovalSetting = await (from c in _context.ModuleApprovalConfig
                                                   join m in _context.Module
                                                   on c.ModuleId equals m.ModuleId
                                                   select new
                                                   {
                                                       m.Code,
                                                       m.ModuleId,
                                                       c.ModuleApprovalId,
                                                       c.NoOfAuthorizersRequired,
                                                       c.NoOfCheckersRequired,
                                                       c.IsApprovalSequence,
                                                   }).FirstOrDefaultAsync(c => c.Code.Equals(_modulecode.Modification));

                // Without an approval config the search stops here with status CONTUNUE and
                // Succeeded false, before any payment lookup or external call.
                if (moduleApprovalSetting == null)
                {
                    response.StatusId = (int)StatusCodes.CONTUNUE;
                    response.Succeeded = false;
                    response.Message = "Approval Setting not configured for this app module";
                    return response;
                }

                // A local row blocks modification unless its status is Authorized or
                // Rejected; any other status, including pending ones, counts as a
                // request still in process. This runs synchronously with Any rather than AnyAsync.
                var paymentcheck = _context.Payment.Any(x => x.PaymentRefNo == paymentRefNo && (x.StatusId != (int)ApprovalStatus.Authorized && x.StatusId != (int)ApprovalStatus.Rejected));
                // Business refusals such as this one use SYSTEM_ERROR, so callers must read
                // Succeeded and Message rather than the status alone to tell them from real
                // failures.
                if (paymentcheck)
                {
                    response.StatusId = (int)StatusCodes.SYSTEM_ERROR;
                    response.Succeeded = false;
                    response.Message = $"This request is already under process, kindly wait while the approval and authorization is completed";
                    return response;
                }

                // The reference number goes to GetAsync as its third argument, and the URL is
                // built from ExternalLink.PaymentServiceUrl; a null result is treated as a failed
                // call further down.
                var searchResult = await _httpClientHelperService.GetAsync<ExternalApiResponse>($"{ExternalLink.PaymentServiceUrl}PaymentCollections/int/verify-payment-detail", null, paymentRefNo);
                if (searchResult != null)
                {
                    if (searchResult.data != null)
                    {
                        // The assessment check comes before the payer check, so a payment carrying
                        // both an assessment number and a payer ID is reported as assessment-paid.
                        if (searchResult.data["assessmentNo"] != null)
                        {
                            response.StatusId = (int)StatusCodes.SYSTEM_ERROR;
                            response.Succeeded = false;
                            response.Message = $"This payment {paymentRefNo} can not be modified, it was paid using Assessment Reference {searchResult.data["assessmentNo"]}, kindly contact the administrator.";
                            return response;
                        }
                        else if (searchResult.data["payerID"] != null || searchResult.data["payerUtin"] != null)
                        {
                            // payerUtin wins over payerID. For example, if payerUtin is null and
                            // payerID is set, the message shows the payerID value.
                            var payerVal = searchResult.data["payerUtin"] != null ? searchResult.data["payerUtin"] : searchResult.data["payerID"];
                            response.StatusId = (int)StatusCodes.SYSTEM_ERROR;
                            response.Succeeded = false;
                            response.Message = $"This payment {paymentRefNo} can not be modified, it has  been Normalised to a payer with  Payer ID {payerVal}, kindly request for de-normalisation and try again.";
                            return response;
                        }

                        // Reached only when the payment has neither an assessment number nor any
                        // payer identifier.
                        response.StatusId = (int)StatusCodes.SUCCESS;
                        response.Succeeded = true;
                        response.data = searchResult.data;
                        response.Message = $"Record retrieved";
                    }
                    else
                    { 
                        // A response that arrives but carries no data is reported as not found,
                        // unlike a null response, which is reported as a validation failure.
                        response.StatusId = (int)StatusCodes.SYSTEM_ERROR;
                        response.Succeeded = false;
                        response.Message = $"Record not found for - {paymentRefNo}";
                    } 
                }
                else
                { 
                    response.StatusId = (int)StatusCodes.SYSTEM_ERROR;
                    response.Succeeded = false;
                    response.Message = $"System failed to validate payment - {paymentRefNo}, kindly try again later ";
                } 
                return response;
            }
            catch (Exception ex)
            {
                // The exception message is logged through Serilog, and the bare throw keeps the
                // original stack trace for the caller.
                Log.Error(ex.Message, "An error has occurred on payment external service, SearchPayment");
                throw;
            }
        }

        /// <summary>
        /// Unlike SearchPayment, this skips the approval-config lookup, calls the service through
        /// ExternalLink.PaymentLink, and on success writes the payment locally instead of returning
        /// the service data.
        /// </summary>
        public async Task<Response<object>> SearchCsvPayment(string paymentId)
        {
            try
            {
                // This is the same in-process check as in SearchPayment: any local row for this
                // reference whose status is neither Authorized nor Rejected blocks the import.
                var paymentcheck = _context.Payment.Any(x => x.PaymentRefNo == paymentId && (x.StatusId != (int)ApprovalStatus.Authorized && x.StatusId != (int)ApprovalStatus.Rejected));
                if (paymentcheck)
                {
                    return new Response<object>()
                    {
                        StatusId = (int)StatusCodes.SYSTEM_ERROR,
                        Succeeded = false,
                        Message = $"This request is already under process, kindly wait while the approval and authorization is completed",
                    };
                }

                var searchResult = await _httpClientHelperService.GetAsync<ExternalApiResponse>($"{ExternalLink.PaymentLink}PaymentCollections/int/verify-payment-detail", null, paymentId);
                if (searchResult != null)
                {
                    if (searchResult.data != null)
                    { 

                        PaymentDto paymentModel = null;
                        // The refusal rules and their order match SearchPayment, so a payment tied
                        // to an assessment or a payer is never written locally.
                        if (searchResult.data["assessmentNo"] != null)
                        {
                            return new Response<object>()
                            {
                                StatusId = (int)StatusCodes.SYSTEM_ERROR,
                                Succeeded = false,
                                Message = $"This payment {paymentId} can not be modified, it was paid using Assessment Reference {searchResult.data["assessmentNo"]}, kindly contact the administrator."
                            };
                        }
                        else if (searchResult.data["payerID"] != null || searchResult.data["payerUtin"] != null)
                        {
                            var payerVal = searchResult.data["payerUtin"] != null ? searchResult.data["payerUtin"] : searchResult.data["payerID"];
                            return new Response<object>()
                            {
                                StatusId = (int)StatusCodes.SYSTEM_ERROR,
                                Succeeded = false,
                                Message = $"This payment {paymentId} can not be modified, it has  been Normalised to a payer with  Payer ID {payerVal}, kindly request for de-normalisation and try again."
                            };
                        }
                        else
                        {
                            // The payment itself is read from the "item" field of the response
                            // data, turned into a string and deserialized into PaymentDto.
                            paymentModel = searchResult.data["item"].ToString().JsonDeserialize<PaymentDto>();
                        }

                        // One Payment row is built with PaymentMethod fixed to "CSV" and
                        // ModificationTypeId set to PaymentModification; a missing paymentDate
                        // falls back to the current local time.
                        List<Payment> payments = new List<Payment>()
                        {
                            new Payment()
                            {
                                PaymentRefNo = paymentModel.paymentID,
                                AssessmentRefNo = paymentModel.assessmentNo,
                                PaymentMethodID = paymentModel.paymentMethodID,
                                PaymentMethod = "CSV",
                                PaymentAmount = paymentModel.paymentAmount,
                                PaymentDate = paymentModel.paymentDate.HasValue ? paymentModel.paymentDate.Value : DateTime.Now,
                                CreatedOn = paymentModel.createdAt,
                                PayerPayloadId = null,
                                ModificationTypeId = (int)ModificationType.PaymentModification
                            }
                        };

                        // The item row repeats the date fallback on its own. When paymentDate is
                        // null, each row takes a separate DateTime.Now reading, so the two times
                        // can differ slightly.
                        var paymentItems = new[]
                        {
                            new { paymentModel.paymentID, paymentModel.revenueHead, paymentModel.revenueSubHead, paymentModel.hsCode, paymentModel.paymentMethod, paymentDate = paymentModel.paymentDate.HasValue ? paymentModel.paymentDate.Value : DateTime.Now, createdAt = paymentModel.createdAt }
                        }.ToList();

                        // These inserts go through Dapper rather than the EF context, so they are
                        // executed here and are not part of the SaveChangesAsync call below. The
                        // payment row is inserted before its item row.
                        await _dapper.ExecuteBulkInsert(payments, "Tbl_Payment", "PaymentId", true);
                        await _dapper.ExecuteBulkInsert(paymentItems, "Tbl_PaymentItems", "PaymentItemId", true);

                        // Any existing CSV document for this reference is fetched before the new
                        // one is added.
                        var doc = await _context.PaymentDocument.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentId && x.DocumentTypeId == (int)DocumentType.CSV);
                        PaymentDocument document = new()
                        {
                            PaymentRefNo = paymentId,
                            DocumentTypeId = (int)Domain.Common.DocumentType.CSV,
                            Document = paymentModel.csv,
                            CreatedOn = DateTime.Now
                        };

                        // Adding the new document and removing the old one are both tracked and
                        // committed by the same SaveChangesAsync, so the stored CSV is replaced
                        // rather than duplicated.
                        await _context.PaymentDocument.AddAsync(document);
                        if (doc != null)
                        {
                            _context.PaymentDocument.Remove(doc);
                        }
                        await _context.SaveChangesAsync();
                    }
                }
                // Success depends only on the response having data. A null service response
                // therefore also yields "Record not found" here, whereas SearchPayment reports it
                // as a validation failure.
                return searchResult?.data != null ? (new Response<object>()
                {
                    StatusId = (int)StatusCodes.SUCCESS,
                    Succeeded = true,
                    Message = $"Record retrieved",
                }) : (new Response<object>()
                {
                    StatusId = (int)StatusCodes.SYSTEM_ERROR,
                    Succeeded = false,
                    Message = $"Record not found for - {paymentId}"
                });
            }
            catch (Exception ex)
            {
                // The exception message is logged and the exception rethrown unchanged, so a
                // failure after the bulk inserts reaches the caller as an exception rather than an
                // unsuccessful response.
                Log.Error(ex.Message, "An error has occurred on payment service, GetPaymentBy Id");
                throw;
            }
        }
    }
}
