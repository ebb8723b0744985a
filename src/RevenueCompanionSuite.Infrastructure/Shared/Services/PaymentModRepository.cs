/*
 * Looks up collection receipts, revenue lines and agencies in a collection database, and reads
 * modification types and reasons from the application database. It fetches payment details from an
 * external e-tax service, recording each call in an audit log, and it stores new payment
 * modification requests. It also lists the payments that are waiting on the current user. Settings
 * and the current user's id are read once in the constructor; each method otherwise works on its
 * own. Every method except GetPaymentList logs an error and rethrows it; GetPaymentList returns a
 * failure response instead.
 */
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using Serilog;
using RevenueCompanionSuite.Application.Enums;
using AutoMapper;
using Dapper;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PaymentModRepository : IPaymentModRepository
    {
        private readonly ILogger<string> _logger;
        /// <summary>
        /// Set from the DefaultConnection entry of the bound ConnectionStrings options when the
        /// repository is built.
        /// </summary>
        private string constring;
        private readonly IOptions<ConnectionStrings> myconnectionString;
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        private readonly ApplicationDbContext _context;
        private readonly IdentityContext _indentitycontext;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly IAuthenticatedUserService _authenticatedUserService;
        private readonly IAuditRepository _auditrepository;
        private readonly IExternalApiService _externalApiService;
        /// <summary>
        /// Snapshot of the authenticated user's id, taken once in the constructor.
        /// </summary>
        private readonly string _caller;
        private ModuleCode _modulecode { get; }
        /// <summary>
        /// Holds the e-tax user name and password that GetPaymentDetail sends to obtain a token.
        /// </summary>
        public ExternalLinks ExternalLink { get; }
        /// <summary>
        /// Each IOptions wrapper is unwrapped here, so settings that change later are not seen by
        /// this instance.
        /// </summary>
        public PaymentModRepository(ILogger<string> logger, IOptions<ConnectionStrings> connectionString, IMapper mapper, IDapper dapper, ApplicationDbContext context
           , IOptions<ModuleCode> modulecode, IcmaCollectionContext icmaCollectionContext, IOptions<ExternalLinks> externalLinks, IHttpClientHelperService httpClientHelperService,
           IAuthenticatedUserService authenticatedUserService, IAuditRepository auditrepository, IdentityContext indentitycontext)
        {
            _logger = logger;
            myconnectionString = connectionString;
            _mapper = mapper;
            _dapper = dapper;
            _context = context;
            _icmaCollectionContext = icmaCollectionContext;
            constring = myconnectionString.Value.DefaultConnection;
            ExternalLink = externalLinks.Value;
            _httpClientHelperService = httpClientHelperService;
            _authenticatedUserService = authenticatedUserService;
            // UserId is read at construction, so this value stays fixed for the life of the
            // instance.
            _caller = _authenticatedUserService.UserId;
            _modulecode = modulecode.Value;
            _auditrepository = auditrepository;
            _indentitycontext = indentitycontext;

        }

        /// <summary>
        /// Returns the first collection report whose PaymentRefNumber equals the reference exactly;
        /// the reference is not trimmed, so surrounding spaces prevent a match.
        /// </summary>
        public async Task<Response<SearchFromReceiptDTO>> SearchReceipt(string paymentRefNo)
        {
            try
            {
                var model = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(x => x.PaymentRefNumber == paymentRefNo);

                // A missing receipt gives a not-found response with null data rather than an
                // exception.
                if (model == null)
                    return ApplicationConstants.NotFoundMessage<SearchFromReceiptDTO>(null, "Record Not Found for recepit no");
                return ApplicationConstants.SuccessMessage(_mapper.Map<SearchFromReceiptDTO>(model), "successful");
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occured on ReceiptModRepository, SearchReceipt");
                // A bare throw rethrows the exception with its original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Loads the whole CollectionRevenue table and maps every row; an empty table maps to an
        /// empty list inside a success response.
        /// </summary>
        public async Task<Response<List<GetRevenueDTO>>> GetAllRevenue()
        {
            try
            {
                var revenueList = new List<GetRevenueDTO>();
                var model = await _icmaCollectionContext.CollectionRevenue.ToListAsync();

                if (model.Count < 0)
                    return ApplicationConstants.NotFoundMessage<List<GetRevenueDTO>>(revenueList, "Record Not Found for recepit no");
                revenueList = _mapper.Map<List<GetRevenueDTO>>(model);
                return ApplicationConstants.SuccessMessage(revenueList, "successful");
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occured on ReceiptModRepository, SearchReceipt");
                throw;
            }
        }

        /// <summary>
        /// Returns a single agency, the first whose AgencyId matches, rather than a list.
        /// </summary>
        public async Task<Response<GetAgencyDTO>> GetAllAgencyid(int agencyId)
        {
            try
            {
                var model = await _icmaCollectionContext.CollectionAgency.FirstOrDefaultAsync(x => x.AgencyId == agencyId);

                // An unknown agency id gives a not-found response with null data.
                if (model == null)
                    return ApplicationConstants.NotFoundMessage<GetAgencyDTO>(null, "Record Not Found for agency");
                return ApplicationConstants.SuccessMessage(_mapper.Map<GetAgencyDTO>(model), "successful");
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occured on ReceiptModRepository, GetAllAgencyid");
                throw;
            }
        }

        /// <summary>
        /// Reads every modification type without a filter; an empty table yields an empty list with
        /// a success message.
        /// </summary>
        public async Task<Response<List<ModificationTypeDTO>>> GetModificationType()
        {
            try
            {
                var mst = await _context.ModificationType.ToArrayAsync();

                return ApplicationConstants.SuccessMessage(_mapper.Map<List<ModificationTypeDTO>>(mst), "successful");
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occured on ReceiptModRepository, SearchReceipt");
                throw;
            }
        }

        public async Task<Response<List<ModificationRequestTypeDTO>>> GetModificationRequestTypeByTypeCode(string typeCode)
        {
            try
            {
                // EF Core translates the predicate to SQL, so the database's own string comparison
                // decides which type codes match.
                var mst = await _context.ModificationRequestType.Where(x => typeCode.Equals(x.TypeCode)).ToArrayAsync();

                return ApplicationConstants.SuccessMessage(_mapper.Map<List<ModificationRequestTypeDTO>>(mst), "successful");
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occured on GetModificationRequestTypeByTypeCode");
                throw;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: request a token, create an audit log row, call the payment
        /// route, then update the log row with the outcome.
        /// </summary>
        public async Task<RevenueCompanionSuite.Application.DTOs.Shared.ExternalApiResponse> GetPaymentDetail(string paymentRefNo)
        {
            try
            {
                var tokenRequest = new TokenRequest { UserName = ExternalLink.EtaxUserName, Password = ExternalLink.EtaxPassword };
                // Reflection turns each public, declared instance property of TokenRequest into a
                // name-to-string pair, so UserName and Password become the request parameters; a
                // null property value throws on ToString.
                var parameters = tokenRequest.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly).ToDictionary(p => p.Name, p => (p.GetValue(tokenRequest, null)).ToString());

                var tokenResponse = await _httpClientHelperService.SendRequest<TokenResponse>(GlobalSettingsConstants.TokenRoute, parameters);

                // Any user id other than the literal ServiceAccount is logged as an interactive
                // request; the user id itself is stored as the request message.
                var LogRequest = new RequestEtaxLog
                {
                    ApplicationType = _authenticatedUserService.UserId != "ServiceAccount" ? GlobalSettingsConstants.Application_Interactive : GlobalSettingsConstants.Application_Service,
                    PaymentReference = paymentRefNo.Trim(),
                    RequestMessage = _authenticatedUserService.UserId
                };

                // The log row is created before the external call, so if that call throws, the row
                // stays without a status update.
                var logResponse = await _auditrepository.CreateEtaxLog(LogRequest);

                // The trimmed reference is appended to the route as the pPaymentReference query
                // value without URL encoding.
                var getPayment = await _httpClientHelperService.SendEtaxGet(GlobalSettingsConstants.GetPaymentDetailsRoute + $"pPaymentReference={paymentRefNo.Trim()}");

                // Null Data is recorded as status 1, with the description read by reflection from
                // the property named by the constant; if no such property exists, GetProperty
                // returns null and the call throws.
                if (getPayment.Data == null)
                {
                    logResponse.RequestStatus = 1;
                    logResponse.Description = getPayment.GetType().GetProperty(GlobalSettingsConstants.ResponseCode_DisplayMessage).GetValue(getPayment)?.ToString();
                    await _auditrepository.UpdateEtaxLog(logResponse);
                }
                else
                {
                    // A non-null Data is recorded as status 2, with the response text copied into
                    // ResponseMessage.
                    logResponse.RequestStatus = 2;
                    logResponse.ResponseMessage = getPayment.GetType().GetProperty(GlobalSettingsConstants.Response).GetValue(getPayment)?.ToString();
                    await _auditrepository.UpdateEtaxLog(logResponse);

                }

                // The raw response is returned in both cases, so callers must check Data
                // themselves.
                return getPayment;

            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on GetPaymentDetail");
                throw;
            }
        }

        /// <summary>
        /// Builds a Payment and a RequestEntity that share one public id and writes both with a
        /// single SaveChangesAsync.
        /// </summary>
        public async Task<Response<string>> CreatePaymentEditRecord(PaymentDTO payment)
        {
            try
            {
                // The id joins the module id, the literal PM, the current local year and the
                // result of GenerateRandomNumber(10), separated by hyphens.
                var publicid = $"{GetModuleId()}-PM-{DateTime.Now.Year}-{(UniqueID.GenerateRandomNumber(10))}";
                // If no reason or officer matches, the value is null, and reading its fields below
                // throws a NullReferenceException, which is logged and rethrown.
                var reason = _context.PaymentReason.Where(x=>x.Id == payment.ReasonId).FirstOrDefault();

                var user = _indentitycontext.Users.Where(x => x.Id == payment.OfficerUserId).FirstOrDefault();
                // Text fields are trimmed and the payer name is upper-cased; the narration is the
                // reason name, a space, then the trimmed description, so the reason Wrong amount
                // with the description " typo " gives "Wrong amount typo".
                var paymentValues = new Payment
                {
                    ReceiptNo = payment.ReceiptNo.Trim(),
                    Amount = payment.Amount,
                    Narration = $"{reason.Name} {payment.ReasonDescription.Trim()}",
                    PayerId = payment.PayerId,
                    PayerName = $"{payment.PayerName.Trim()}".ToUpper(),
                    Location = payment.Location.Trim(),
                    VATRate = payment.VATRate,
                    PaymentDate = Convert.ToDateTime(payment.PaymentDate),
                    ModificationReasonId = payment.ReasonId,
                    PublicId =publicid,
                    Organization = payment.Organization,
                    OfficerTitle = user.Title,
                    OfficerFullName = $"{user.FirstName} {user.LastName}",
                    OfficerDepartment = user.DepartmentName,
                    StatusId = Utilities.StatusList.Initiated,
                    IsDeleted = false,
                    CreatedBy = _authenticatedUserService.UserId,
                    Created = DateTime.Now,
                    LastModifiedBy = _authenticatedUserService.UserId,
                    LastModified = DateTime.Now
                };

                // AddAsync only starts tracking the entity; nothing reaches the database until
                // SaveChangesAsync.
                await _context.Payment.AddAsync(paymentValues);

                var paytax = new GetTaxType();

                // Each tax line's trimmed code is matched to its tax type id; an unknown code
                // makes FirstOrDefault return null and the access to TaxTypeId throws.
                foreach (var taxLine in payment.ModificationTaxLines)
                {
                    var id = paytax.Where(x => x.TaxCode.Equals(taxLine.TaxCode.Trim())).FirstOrDefault().TaxTypeId;
                    // The tax lines are changed in place before serialization, so the stored JSON
                    // carries the resolved ids.
                    taxLine.TaxTypeId = id;
                }
                // The entity type is the first whose lower-cased name contains "epayment"; if none
                // exists, reading Id throws.
                var elevelid = _context.RequestEntityType.Where(x => x.Name.ToLower().Contains("epayment")).FirstOrDefault().Id;
                var requestEntity = new RequestEntity
                {
                    EntityId = publicid,
                    AssesedTaxIDs = JsonConvert.SerializeObject(payment.ModificationTaxLines),
                    EntityTypeId = elevelid,
                };

                // The request entity points to the payment through the public id string, not
                // through a foreign key value.
                await _context.RequestEntity.AddAsync(requestEntity);

                // EF Core runs both inserts in one transaction by default, so a failure stores
                // neither row.
                await _context.SaveChangesAsync();

                return ApplicationConstants.SuccessMessage($"You have successfully Created a new Payment reference {publicid} with now do make next steps.", "successful");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on CreatePaymentEditRecord");
                throw;
            }
        } 

        /// <summary>
        /// Calls the stored procedure once with ActionType 1 to get candidates, drops payments the
        /// user already appears on, and fetches each remaining payment again with ActionType 2.
        /// </summary>
        public async Task<Response<List<PaymentListDTO>>> GetPaymentList()
        {
            try
            {
                var moduleId = GetModuleId();

                // The same DynamicParameters instance is reused inside the loop; Add with an
                // existing name replaces its value, so ActionType becomes 2 and PaymentId changes
                // on each pass.
                DynamicParameters parameters = new DynamicParameters();
                parameters.Add("@ActionType", 1);
                // RoleName is lower-cased before it is sent; a null RoleName throws and ends in
                // the failure response below.
                parameters.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());            

                parameters.Add("@UserId", _authenticatedUserService.UserId);

                // RankId must parse as an int. Otherwise the FormatException is caught below and
                // a failure response is returned.
                parameters.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));

                parameters.Add("@ModuleId", moduleId);


                var response = _dapper.GetAll<PaymentListDTO>(AssignedConstants.Sp_PaymentModification, parameters, commandType: CommandType.StoredProcedure);
                var result = new List<PaymentListDTO>();
                foreach (var item in response)
                {
                    // Approval details are queried separately for each listed payment.
                    var approvalDetails = await _context.PaymentApprovalDetail
                        .Where(x => x.PaymentId == item.PaymentId)
                        .ToListAsync();
                    var processExist = false;
                    // processExist becomes true if any approval row belongs to the current user;
                    // the loop still visits every row.
                    foreach (var val in approvalDetails)
                    {
                        if (val.UserId == _authenticatedUserService.UserId)
                        {
                            processExist = true;
                        }
                    }

                    // Only payments the current user has no approval row on are fetched again and
                    // added.
                    if (!processExist)
                    {
                        parameters.Add("@ActionType", 2);
                        parameters.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                        parameters.Add("@UserId", _authenticatedUserService.UserId);


                        parameters.Add("@PaymentId", item.PaymentId);

                        parameters.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));

                        parameters.Add("@ModuleId", moduleId);

                        // Get is synchronous here, and its result is added to the list as
                        // returned.
                        var paymentRecord = _dapper.Get<PaymentListDTO>(AssignedConstants.Sp_PaymentModification, parameters, commandType: CommandType.StoredProcedure);
                        result.Add(paymentRecord);
                    }
                }

                // The response holds the payments the current user has not already acted on.
                return ApplicationConstants.SuccessMessage(result, "List retrieved");
            }
            catch (Exception e)
            {
                Log.Error(e, "Error occured while performing operation");
                // Errors here are logged and returned as a failure response, not rethrown.
                return ApplicationConstants.FailureMessage<List<PaymentListDTO>>(500, "An error occured while processing your request, please try again.");
            }
        }


    }
}
