/*
 * Implements two lookups of the denormalization repository: one returns a denormalization request
 * with its approval trail, and the other finds payments by reference, gives each a status and
 * builds revenue, tax office and period lines from the payment parameters. SearchPayment reads
 * payment rows from the payment database with Dapper. It then uses the EF context to load the
 * matching denormalization requests, their parameters and their approvals. It also calls the
 * notification service's module configuration check to decide which parameters stay pending and
 * which amounts are taken off the total. Both methods log any exception and return default instead
 * of a response object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.SqlClient;
using System.Threading.Tasks;
using System.Linq;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Domain.Entities.Setting;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Application.Constants.Settings;
using Microsoft.AspNetCore.Identity;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using Dapper;
using RevenueCompanionSuite.Domain.Entities.Payments;
using RevenueCompanionSuite.Application.DTOs.Notification;
using Serilog;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{

    /// <summary>
    /// Provide Denormalization details Functionality
    /// </summary>
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        /// <summary>
        /// Projects the request whose id matches into a DTO, with its approval details sorted
        /// oldest first by CreatedOn; numeric status ids are cast to ApprovalStatusEnum and turned
        /// into names, so an id with no enum member prints as its number.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetAllApprovedRequest(string DenormalizationId)
        {
            try
            {
                var user = _authenticatedUserService.UserId;
                var createdBy = _indentitycontext.Users.FirstOrDefault(i => i.Id == user);
                string fullname = $"{createdBy.FirstName} {createdBy.LastName}";
                string roleName = _authenticatedUserService.RoleName;

                // EF translates the whole projection, including the nested Select over approval
                // details, and runs it when ToListAsync is awaited.
                var data = await (from s in _context.DenormalizationRequests
                                  where s.DenormalizationRequestId == DenormalizationId
                                  select new ApprovedDenormalizationDto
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
                                      .Select(t => new DenormalizationApprovalDetailsDto
                                      {
                                          Comment = t.Comment,
                                          RoleName = t.RoleName,
                                          FullName = t.CreatedBy,
                                          Status = ((ApprovalStatusEnum)t.Status).ToString(),
                                          CreatedDate = t.CreatedOn
                                      }).OrderBy(x => x.CreatedDate).ToList()
                                  }).ToListAsync();

                // When nothing matches, the empty list still goes back inside the failure response
                // with "No record found", so callers get an empty list rather than null data.
                if (data.Count() > 0)
                    return ApplicationConstants.SuccessMessage(data, "Denormalization details retrieved successfully");
                else
                    return ApplicationConstants.FailureMessage(data, "No record found");
            }
            catch (Exception Ex)
            {
                Log.Error(Ex, "Error occured while performing operation");
                // The default of Response<List<ApprovedDenormalizationDto>> is null, so callers
                // must handle a null response as well as a failure response.
                return default;
            }

        }

        /// <summary>
        /// Looks up every payment row with the given reference, marks each as denormalized or not,
        /// and returns a Total plus one line per payment parameter that is neither denormalized nor
        /// queued as pending.
        /// </summary>
        public async Task<Response<SearchPaymentResponseDto>> SearchPayment(string paymentRef)
        {
            try
            {
                var user = await _indentitycontext.Users.FirstOrDefaultAsync(i => i.Id == _authenticatedUserService.UserId);
                string fullname = $"{user.FirstName} {user.LastName}";
                string roleName = _authenticatedUserService.RoleName;

                // The same module id filters approvals by RequestType and tags the module
                // configuration check, so both look at the same virtual tax submodule.
                string moduleId = SubModulesLoad.VirtualTax;

                SearchPaymentResponseDto responseDto = new SearchPaymentResponseDto();

                // The LEFT JOIN keeps payments that have no PaymentDenormalization row. The INNER
                // JOIN drops payments whose PayerId has no taxpayer profile. Dapper binds
                // @paymentRef from the anonymous object's property of the same name.
                string sql = @"select Payer,
                            PaymentLogOverview.RevenueHead,
                            [PaymentReference],
                            [PaymentTransactionDate],
                            [TotalAmount],
                            [Status],
                            [PayerId],
                            [CreatedBy],
                            [CreatedByName],
                            [PaymentDate], [PaymentLogId]
                            from PaymentLogOverview
                            LEFT join [PaymentDenormalization] on 
                            [PaymentDenormalization].PaymentLogId  = [PaymentLogOverview].Setl_Id
                            inner join TaxpayerProfiles on TaxpayerProfiles.TaxpayerProfileId =[PaymentLogOverview].PayerId
                            where PaymentReference = @paymentRef";

                using SqlConnection con = new SqlConnection(DbConnectionString.GetPaymentConnectionString());
                // The connection stays open until the method ends because the per-payment
                // parameter queries in the final loop reuse it.
                con.Open();
                List<SearchPaymentResponseDto> Data = con.Query<SearchPaymentResponseDto>(sql, new { paymentRef }).ToList();
                if (Data.Count > 0)
                {

                    List<string> paymentReference = new List<string>();
                    foreach (var item in Data)
                    {
                        // References are trimmed so that matching them against stored request
                        // references ignores surrounding spaces.
                        paymentReference.Add(item.PaymentReference.Trim());
                    }

                    // Finds existing denormalization requests whose trimmed reference equals one
                    // of the payment references, skipping requests with a null or empty reference.
                    var denormaList = await _context.DenormalizationRequests.Where(a => paymentReference.Any(f => f == a.PaymentRefNumber.Trim() && !string.IsNullOrEmpty(a.PaymentRefNumber))).ToListAsync();
                    List<string> denormalizedList = new List<string>();
                    foreach (var item in denormaList)
                    {
                        denormalizedList.Add(item.PaymentRefNumber.Trim());
                    }

                    // These request ids select both the saved parameters and the approvals tied to
                    // those requests.
                    var denormaListIds = denormaList.Select(a => a.DenormalizationRequestId).ToList();

                    var denormalizationParamters = await _context.DenormalizationParameters.Where(i => denormaListIds.Any(u => u == i.DenormalizationId) == true).ToListAsync();
                    List<DenormalizationParameter> paramLists = new List<DenormalizationParameter>();


                    // ApprovalTracks are loaded eagerly with each approval, and only approvals of
                    // this module's request type are kept.
                    var existingApprovals = await _context.Approvals.Where(i => i.RequestType == moduleId && denormaListIds.Any(m => m == i.RequestId)).Include(i => i.ApprovalTracks).ToListAsync();

                    if (denormalizationParamters != null)
                    {
                        // totalAmount sums every payment row, and amount collects parameter
                        // amounts that are not held for approval; the response Total is their
                        // difference.
                        decimal amount = 0;
                        decimal totalAmount = 0;

                        //Loop through each payment..
                        foreach (var paymentItem in Data)
                        {
                            totalAmount += paymentItem.TotalAmount;

                            // A payment with a request is marked as an edit and shows a composed
                            // status; other payments are treated as new denormalizations.
                            var CheckDenorma = denormaList.FirstOrDefault(a => a.PaymentRefNumber == paymentItem.PaymentReference);
                            if (CheckDenorma != null)
                            {
                                paymentItem.RequestType = RequestTypeEnum.Edit;
                                paymentItem.DenormalizationRequestId = CheckDenorma.DenormalizationRequestId;

                                paymentItem.Editable = CheckDenorma.Editable;

                                var findApproval = existingApprovals.FirstOrDefault(i => i.RequestId == CheckDenorma.DenormalizationRequestId);
                                string statustext = "";
                                if (findApproval != null)
                                {
                                    // An approval linked to the request yields a saved or rejected
                                    // status depending on the request's approval status, and
                                    // without one the payment reads as already denormalized.
                                    statustext = CheckDenorma.DenormalizationApproval.Status == (int)ApprovalStatusEnum.Rejected ? "Denormalization Rejected" : "Denormalization Request Saved";
                                }
                                else
                                {
                                    statustext = "Payment Denormalized";
                                }


                                // Editable overrides the text chosen above. For example, an
                                // editable request with a rejected approval shows "Denormalized |
                                // Denormalization Rectification".
                                if (paymentItem.Editable == true)
                                {
                                    statustext = "Denormalization Rectification";
                                }
                                paymentItem.Status = "Denormalized | " + statustext;

                            }
                            else
                            {
                                paymentItem.RequestType = RequestTypeEnum.Denormalize;
                                paymentItem.Status = "Not Denormalized";
                                // Only the saved parameters whose PaymentLogId equals this
                                // payment's log id are considered for the pending and amount
                                // calculation.
                                var relatedParam = denormalizationParamters.Where(i => i.PaymentLogId == paymentItem.PaymentLogId).ToList();
                                if (relatedParam != null && relatedParam.Count > 0)
                                {
                                    foreach (var body in relatedParam)
                                    {

                                        if ((body.PaymentLogId != null || body.PaymentLogId != "") && (body.TotalAmount != null))
                                        {

                                            // A parameter and payment log pair already queued in
                                            // paramLists is skipped, so repeated rows neither add
                                            // a second pending entry nor trigger another module
                                            // check.
                                            if (paramLists.Any(a => a.ParameterId == body.ParameterId && a.PaymentLogId == body.PaymentLogId))
                                            {
                                                continue;

                                            }
                                            var Payload = new
                                            {
                                                DenormalizationId = body.DenormalizationId,
                                                User = fullname,
                                                RoleName = roleName
                                            };

                                            // The configuration check receives the request id, the
                                            // caller's full name and role as a JSON payload,
                                            // tagged with the submodule id.
                                            var modCall = new ApplicationRequestDto
                                            {
                                                ConfigurationName = "denormalizationCreationConfig",
                                                Module = "Payment Denormalization",
                                                Payload = Newtonsoft.Json.JsonConvert.SerializeObject(Payload),
                                                RequestTag = moduleId
                                            };

                                            var checkModuleStatus = await _notificationService.ModuleConfigurationCheck(modCall);
                                            // With no configuration data the parameter is queued
                                            // as pending. With the module disabled, or with an
                                            // operation type of "direct" in any letter case, its
                                            // amount is added to amount instead. Any other
                                            // operation type queues it as pending.
                                            if (checkModuleStatus.Data != null)
                                            {
                                                if (checkModuleStatus.Data.IsEnabled)
                                                {
                                                    if (checkModuleStatus.Data.OperationType.ToLower() != "direct")
                                                    {
                                                        paramLists.Add(body);
                                                    }
                                                    else
                                                    {
                                                        amount += body.TotalAmount;
                                                    }
                                                }
                                                else
                                                {
                                                    amount += body.TotalAmount;
                                                }
                                            }
                                            else
                                            {
                                                paramLists.Add(body);
                                            }

                                        }
                                    }
                                }

                                // Pending is false when this payment has at least one parameter in
                                // paramLists and true when it has none.
                                var checkPend = paramLists.Where(a => a.PaymentLogId == paymentItem.PaymentLogId).ToList();
                                if (checkPend.Count > 0)
                                {
                                    paymentItem.Pending = false;
                                }
                                else
                                {
                                    paymentItem.Pending = true;
                                }

                            }
                        }

                        // Example: payments of 500 and 300, plus one 100 parameter under a
                        // disabled module, give a Total of 800 - 100 = 700.
                        responseDto.Total = totalAmount - amount;


                        foreach (var Result in Data)
                        {
                            // Trimmed references are compared here, so IsDenorma marks every
                            // payment that has a request, whatever its status text.
                            var matchedRequest = denormaList.FirstOrDefault(a => a.PaymentRefNumber.Trim() == Result.PaymentReference.Trim());

                            if (matchedRequest != null)
                            {
                                Result.IsDenorma = true;

                            }
                            else
                            {
                                Result.IsDenorma = false;
                            }
                            // One parameter query runs per payment row, matching SETL_ID to the
                            // payment's log id on the already open connection.
                            string findPayallIdSql = $"Select * from RvPaymentParameter where SETL_ID = @paylogId";

                            var SearchPayParameterResponse = await con.QueryAsync<RevPaymentParameterView>(findPayallIdSql, new { paylogId = Result.PaymentLogId });

                            var PaymentLogData = new List<SearchPaymentResponseDto>();
                            // Sorting only changes the order of the queued parameters; whether a
                            // match is found below does not depend on it.
                            paramLists = paramLists.OrderBy(i => i.ParameterId).ToList();

                            foreach (var t in SearchPayParameterResponse.ToList())
                            {
                                // The check does not depend on the parameter row, so a payment
                                // with a denormalization request contributes no lines at all,
                                // while other payments are checked row by row.
                                if (!denormalizedList.Any(a => a == Result.PaymentReference.Trim()))
                                {


                                    // The key is RevenueID, TaxOffice_ID and Period_ID joined by
                                    // hyphens, for example revenue 12, office 3 and period 7 give
                                    // "12-3-7". It is matched with Contains against the queued
                                    // ParameterId of the same payment log.
                                    var checkParam = paramLists.FirstOrDefault(b => b.PaymentLogId == Result.PaymentLogId && b.ParameterId.Contains(t.RevenueID + "-" + t.TaxOffice_ID + "-" + t.Period_ID));
                                    if (checkParam == null)
                                    {
                                        // Rows with no queued parameter become lines flagged
                                        // TaxOfficeFlag "No", copying the payer, reference, status
                                        // and request fields from the parent payment and taking
                                        // the amount from the parameter row.
                                        PaymentLogData.Add(new SearchPaymentResponseDto
                                        {
                                            TaxOfficeFlag = "No",
                                            RevenueID = t.RevenueID,
                                            RevenueName = t.RevenueName,
                                            TaxOffice_ID = t.TaxOffice_ID,
                                            PaymentReference = Result.PaymentReference,
                                            PaymentTransactionDate = Result.PaymentDate,
                                            PayerName = Result.Payer,
                                            TaxOffice_Name = t.TaxOffice_Name,
                                            Period_ID = t.Period_ID,
                                            Period_Name = t.Period_Name,
                                            PaymentLogId = Result.PaymentLogId,
                                            ParameterId = t.RevenueID + "-" + t.TaxOffice_ID + "-" + t.Period_ID,
                                            TotalAmount = t.Amount,
                                            Status = Result.Status,
                                            DenormalizationRequestId = Result.DenormalizationRequestId,
                                            PayerId = Result.PayerId,
                                            RequestType = Result.RequestType,
                                            IsDenorma = Result.IsDenorma,
                                            Editable = Result.Editable
                                        });
                                    }
                                }

                            }

                            if (Data.Count > 0)
                            {
                                // Lines from every payment go into the single response list in the
                                // order of the payment rows.
                                responseDto.Data.AddRange(PaymentLogData);
                            }
                        }



                        if (Data.Count > 0)
                        {
                            // A success can still carry an empty Data list when every payment is
                            // denormalized or all its parameters are pending.
                            return ApplicationConstants.SuccessMessage(responseDto, "Records found");
                        }
                        else
                        {
                            return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "No record found");
                        }

                    }
                    else
                    {
                        // The failure carries null data, unlike GetAllApprovedRequest, which
                        // returns its empty list.
                        return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "No record found");
                    }
                }
                else
                {
                    // Reached when the payment query returns no rows for the reference, including
                    // payments dropped by the taxpayer profile join.
                    return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "No record found");
                }
            }
            catch (Exception Ex)
            {
                Log.Error(Ex, "Error occured while performing operation");
                // As in GetAllApprovedRequest, the error is only logged and the caller receives a
                // null response.
                return default;
            }
        }
    }
}
