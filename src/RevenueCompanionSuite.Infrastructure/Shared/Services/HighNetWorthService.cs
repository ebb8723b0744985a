/*
 * Keeps high-net-worth individual requests in the local database, moves them through a
 * checker-then-authorizer approval chain, and calls remote services to read, publish and reset the
 * list. Creation saves each mapped request as pending, with IsApproved left null, and copies the
 * required checker and authorizer counts from the module's approval config. The approval queue
 * query and ApproveOrDisApproveRequest both read the same counters (CountOfChecked and
 * CountOfAuthorized against NoOfCheckersRequired and NoOfAuthorizersRequired) and the per-user
 * HighNetworthApprovalDetails rows, so a request must be fully checked before authorizers see it.
 * Only the final approving authorizer calls PostHNIToExternalEndpoint, and the local record is
 * marked approved only after that remote call reports success. The merchant code and remote URLs
 * come from the AppSettings and ExternalLinks configuration sections.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using RevenueCompanionSuite.Application.DTOs.HighNetWorth;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Application.Interfaces;
using Microsoft.AspNetCore.Identity;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using Newtonsoft.Json;
using System.Threading.Tasks;
using RevenueCompanionSuite.Application.Wrappers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.Constants;
using Serilog;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Microsoft.AspNetCore.WebUtilities;
using RevenueCompanionSuite.Application.Helpers;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Implements IHighNetWorth. The caller's user id is captured when an instance is constructed,
    /// so each instance acts for the user known at that moment.
    /// </summary>
    public class HighNetWorthService : IHighNetWorth
    {
        public IConfiguration _config { get; }
        /// <summary>
        /// Options value whose HighNetworthIndividual code selects which module's approval
        /// configuration applies to new requests.
        /// </summary>
        private ModuleCode _modulecode { get; }
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly ApplicationDbContext _context;
        private readonly IAuditRepository _auditRepository;
        private readonly IMapper _mapper;
        private readonly IAuthenticatedUserService _authenticatedUserService;
        /// <summary>
        /// User id read once in the constructor and stamped as CreatedBy on every request this
        /// instance creates.
        /// </summary>
        private readonly string _caller;
        /// <summary>
        /// Repository used to write the audit entry once a request receives its final
        /// authorization.
        /// </summary>
        private readonly IAuditRepository _auditrepository;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly ILogger<CreditNoteRequest> _logger;
        private readonly IAccountService _accountService;

        public HighNetWorthService(IHttpClientHelperService httpClientHelperService, ApplicationDbContext context
            , IAuditRepository auditRepository, IConfiguration config, IOptions<ModuleCode> modulecode, IMapper mapper, UserManager<ApplicationUser> userManager
            , ILogger<CreditNoteRequest> logger, IAuthenticatedUserService authenticatedUserService, IAuditRepository auditrepository, IAccountService accountService)
        {
            _httpClientHelperService = httpClientHelperService;
            _context = context;
            _auditRepository = auditRepository;
            _config = config;
            _mapper = mapper;
            _modulecode = modulecode.Value;
            _authenticatedUserService = authenticatedUserService;
            _auditrepository = auditrepository;
            _accountService = accountService;
            // The user id is read here rather than per call, so requests created through this
            // instance are attributed to this user.
            _caller = _authenticatedUserService.UserId;
            _logger = logger;
            _userManager = userManager;
        }
        /// <summary>
        /// Saves each item on its own, so a failing item is logged and skipped and the rest still
        /// go through. Success needs at least one save. For example, with 5 items sent and 3 saved,
        /// the result is "3 records processed successfully out of 5 records sent". An empty list or
        /// zero saves returns the "No record was saved" failure.
        /// </summary>
        public async Task<Response<string>> CreateHighNetWorthIndividual(List<CreateHighNetWorthRequest> request)
        {
            int totalSuccesses = 0;
            foreach (var item in request)
            {
                try
                {

                    // The approval configuration is looked up again for every item. Config rows
                    // are joined to Module on ModuleId, and the first row whose module code
                    // matches the configured code is taken.
                    var moduleType = await _context.ModuleApprovalConfig
                                .Join(_context.Module,
                                        c => c.ModuleId,
                                        m => m.ModuleId,
                                        (c, m) => new
                                        {
                                            m.Code,
                                            m.ModuleId,
                                            c.ModuleApprovalId,
                                            c.NoOfAuthorizersRequired,
                                            c.NoOfCheckersRequired,
                                            c.IsApprovalSequence
                                        }
                                 ).FirstOrDefaultAsync(c => c.Code == _modulecode.HighNetworthIndividual);

                    // A missing configuration returns a failure at once and abandons the remaining
                    // items, while items saved earlier in the loop stay saved.
                    if (moduleType == null)
                    {
                        return ApplicationConstants.FailureMessage("Approval Setting not configured for this app module");
                    }
                    var subRequest = _mapper.Map<HighNetworthRequest>(item);
                    subRequest.CreatedBy = _caller;
                    // Null means pending. The approval queue and ApproveOrDisApproveRequest act
                    // only on requests whose IsApproved is still null.
                    subRequest.IsApproved = null;
                    subRequest.IsValid = true;
                    subRequest.MerchantCode = _config.GetSection("AppSettings")["MerchantCode"];
                    // The required counts are stored on the request itself, so the approval checks
                    // compare against these stored values and not against the live configuration.
                    subRequest.NoOfAuthorizersRequired = moduleType.NoOfAuthorizersRequired;
                    subRequest.NoOfCheckersRequired = moduleType.NoOfCheckersRequired;
                    await _context.HighNetworthRequest.AddAsync(subRequest);
                    try
                    {
                        // Saving inside the loop commits each item separately, so a failure
                        // affects only the current item.
                        await _context.SaveChangesAsync();                     
                        totalSuccesses++;
                    }
                    catch(Exception ex)
                    {
                        // The failed item is let go, so the next item's save does not retry it.
                        _context.Entry(subRequest).State = EntityState.Detached;
                        Log.Error(ex, $"Error occured while creating HNI request for {JsonConvert.SerializeObject(item)}");
                    }                   
                }
                catch (Exception ex)
                {
                    // The outer catch covers lookup and mapping errors. The item is logged as JSON
                    // and the loop moves on without counting it.
                    Log.Error(ex, $"Error occured while creating HNI request for {JsonConvert.SerializeObject(item)}");
                }
            }
            // The total sent comes from request.Count, so items that failed validation or saving
            // still count toward "out of".
            return totalSuccesses > 0 ? 
                ApplicationConstants.SuccessMessage($"{totalSuccesses} records processed successfully out of {request.Count} records sent") :
                ApplicationConstants.FailureMessage($"No record was saved. Kindly try again");
        }
        /// <summary>
        /// Reads the high-net-worth list from the remote service and sends the merchant code in a
        /// Tss-Merchant header. includeInactive goes out as the includeAll query value, in bool's
        /// text form ("True" or "False").
        /// </summary>
        public async Task<Response<List<HighNetworthExternalResponse>>> GetAllHighNetWorthIndividuals(bool includeInactive = false)
        {
            try
            {
                var merchant = _config.GetSection("AppSettings")["MerchantCode"];
                var baseUrl = _config.GetSection("ExternalLinks")["TaxSmartServiceBaseURL"];
                var endpoint = _config.GetSection("ExternalLinks")["GetAllHighNetworthIndividualEndpoint"];
                var headers = new Dictionary<string, string>
                {
                    { "Tss-Merchant", merchant }
                };
                // The URL is built by plain concatenation, so the configured base URL and endpoint
                // must already join with exactly one separator.
                var response = await _httpClientHelperService.GetAsync<HighNetwWorthList>($"{baseUrl}{endpoint}?includeAll={includeInactive}", null, null, headers);
                // Only a null response counts as failure. Any non-null response returns its Data
                // list unchanged.
                if (response != null)
                {
                    response.Data.Where(x => x.TaxPayerReferenceNumber == "9e93f2fda2c3465dab32ff960a7951a3").ToList();
                    return ApplicationConstants.SuccessMessage<List<HighNetworthExternalResponse>>(response.Data, "success");
                }
                return ApplicationConstants.FailureMessage<List<HighNetworthExternalResponse>>(null, "Failure from remote server");
            }
            catch (Exception ex)
            {
                // Exceptions are logged and turned into a generic "failed" response instead of
                // being rethrown.
                Log.Error(ex.Message, "An error has occured in GetAllHighNetWorthIndividuals");
                return ApplicationConstants.FailureMessage<List<HighNetworthExternalResponse>>(null, "failed");
            }
        }
        /// <summary>
        /// Builds the approval queue for the current role. Makers see every request they created,
        /// whatever its status. Checkers and authorizers see only pending requests at their stage
        /// that they have not already acted on. A role other than these three gets no filter, so it
        /// sees all requests.
        /// </summary>
        public async Task<Response<List<HighNetWorthResponse>>> GetAllHighNetWorthIndividualsForApproval()
        {
            var roleName = _authenticatedUserService.RoleName;
            var userId = _authenticatedUserService.UserId;
            var requests = _context.HighNetworthRequest.AsQueryable();
            if (roleName == Roles.Maker.ToString())
            {
                requests = requests.Where(x => x.CreatedBy == userId);
            }
            else if (roleName == Roles.Checker.ToString())
            {
                // A checker sees a request while checks remain and no authorizer has acted. For
                // example, with NoOfCheckersRequired 2, CountOfChecked 1 and CountOfAuthorized 0,
                // the request is listed. Once CountOfChecked reaches 2, it leaves the checker
                // queue.
                requests = requests.Where(x => x.IsApproved == null &&
                    x.CountOfChecked != x.NoOfCheckersRequired && x.CountOfAuthorized == 0);
                // Hides requests this checker already has a Checker detail row for, but only rows
                // whose RequestType is not New count toward this exclusion.
                requests = requests.Where(x => !_context.HighNetworthApprovalDetails.Any(detail => detail.HighNetWorthId == x.HighNetWorthId
                    && detail.UserId == userId && detail.RoleName == Roles.Checker.ToString() && detail.RequestType != HNIRequestType.New.ToString()));
            }
            else if (roleName == Roles.Authorizer.ToString())
            {
                // An authorizer sees a request only after all checks are done. For example, with
                // checks at 2 of 2 and authorizations at 0 of 1, it is listed. Any earlier
                // Authorizer detail row by the same user hides it, whatever its request type.
                requests = requests.Where(x => x.IsApproved == null &&
                    x.CountOfAuthorized != x.NoOfAuthorizersRequired && x.CountOfChecked == x.NoOfCheckersRequired);
                requests = requests.Where(x => !_context.HighNetworthApprovalDetails.Any(detail => detail.HighNetWorthId == x.HighNetWorthId
                    && detail.UserId == userId && detail.RoleName == Roles.Authorizer.ToString()));
            }

            // Projects each request to the response shape. CreatedBy is replaced by the creator's
            // first and last name from the account service, or null when the id is empty or no
            // user is found.
            var response = await requests.Select(x => new HighNetWorthResponse()
            {
                ApprovedOn = x.ApprovedOn,
                HighNetWorthId = x.HighNetWorthId,
                MinimumIncome = x.MinimumIncome,
                ProposedMinimumIncome = x.ProposedMinimumIncome,
                TaxPayerName = x.TaxPayerName,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TaxPayerUtin = x.TaxPayerUtin,
                IsValid = x.IsValid,
                CreatedBy = !string.IsNullOrEmpty(x.CreatedBy) ? _accountService.GetUserById(x.CreatedBy).Data != null ? $"{_accountService.GetUserById(x.CreatedBy).Data.FirstName} {_accountService.GetUserById(x.CreatedBy).Data.LastName}" : null : null,
                CreatedOn = x.CreatedOn
            }).ToListAsync();
            return ApplicationConstants.SuccessMessage<List<HighNetWorthResponse>>(response, "Success");
        }
                /// <summary>
                /// Fetches a page of tax payers from the payer service, asking it to leave out
                /// payers who are already high-net-worth individuals. The load options become query
                /// parameters.
                /// </summary>
                public async Task<Response<DevEpressApiResponse<TaxPayerList>>> GetListOfTaxPayers(DataSourceLoadOptions loadOptions)
        {
            try
            {
                var merchant = _config.GetSection("AppSettings")["MerchantCode"];
                var baseUrl = _config.GetSection("ExternalLinks")["PayerServiceUrlForHNI"];
                var endpoint = _config.GetSection("ExternalLinks")["GetTaxPayerListEndpoint"];
                // Round-tripping loadOptions through JSON turns each non-null property into a
                // string pair under its serialized name. For example, a Take of 10 becomes a
                // Take=10 pair. Null properties are dropped, so they never reach the query string.
                var queryParams = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(loadOptions))
                  .Where(kvp => kvp.Value != null)
                  .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
                // The merchant code is appended straight onto the endpoint path, followed by the
                // fixed filter flag. AddQueryString then appends the load options with '&',
                // because a query already exists, and encodes their values.
                endpoint = QueryHelpers.AddQueryString($"{endpoint}{merchant}?filterOutHighNetWorthIndividuals=true", queryParams);
                // Trimming both sides joins base and endpoint with exactly one slash. For example,
                // "base/" and "/list" become "base/list".
                string url = baseUrl.TrimEnd('/') + "/" + endpoint.TrimStart('/');
                var response = await _httpClientHelperService.GetAsync<DevEpressApiResponse<TaxPayerList>>(url, null, null, null);
                // Success is judged only by an empty ErrorMessage in the remote payload, and the
                // whole payload is returned in that case.
                if (string.IsNullOrEmpty(response.ErrorMessage))
                {
                    return ApplicationConstants.SuccessMessage<DevEpressApiResponse<TaxPayerList>>(response, "Success");
                }
                return ApplicationConstants.FailureMessage<DevEpressApiResponse<TaxPayerList>>(null, response.ErrorMessage);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred in {MethodName}", nameof(GetListOfTaxPayers));
                // The failure text carries the exception type, its message and any inner message,
                // so the caller sees the underlying cause.
                return ApplicationConstants.FailureMessage<DevEpressApiResponse<TaxPayerList>>(null, $"{ex.GetType().Name}: {ex.Message} (Inner: {ex.InnerException?.Message})");
            }
        }
        /// <summary>
        /// Loads one request together with its approval history and replaces stored user ids with
        /// display names. An unknown id returns a not-found response. The history is queried before
        /// the existence check, so an unknown id still costs one query that returns nothing.
        /// </summary>
        public async Task<Response<HighNetWorthResponse>> GetHighNetWorthById(int highNetWorthId)
        {
            try
            {
                var query = await _context.HighNetworthRequest.FirstOrDefaultAsync(x => x.HighNetWorthId == highNetWorthId);
                // Each detail row is copied into a new object whose UserId field carries the
                // actor's full name instead of the id, or null when the id is empty or no user is
                // found.
                var approvals = await _context.HighNetworthApprovalDetails.Where(x => x.HighNetWorthId == highNetWorthId)
                    .Select(x => new HighNetworthApprovalDetails()
                    {
                        ActedUponOn = x.ActedUponOn,
                        ApprovalDetailId = x.ApprovalDetailId,
                        ApprovalRankingId = x.ApprovalRankingId,
                        Comment = x.Comment,
                        HighNetWorthId = x.HighNetWorthId,
                        MerchantCode = x.MerchantCode,
                        RequestType = x.RequestType,
                        RoleName = x.RoleName,
                        UserId = !string.IsNullOrEmpty(x.UserId) ? _accountService.GetUserById(x.UserId).Data != null ? $"{_accountService.GetUserById(x.UserId).Data.FirstName} {_accountService.GetUserById(x.UserId).Data.LastName}" : null : null
                    }).ToListAsync();
                if (query is not null)
                {
                    var response = new HighNetWorthResponse()
                    {
                        ApprovedOn = query.ApprovedOn,
                        HighNetWorthId = query.HighNetWorthId,
                        MinimumIncome = query.MinimumIncome,
                        ProposedMinimumIncome = query.ProposedMinimumIncome,
                        TaxPayerName = query.TaxPayerName,
                        TaxPayerReferenceNumber = query.TaxPayerReferenceNumber,
                        TaxPayerUtin = query.TaxPayerUtin,
                        IsValid = query.IsValid,
                        CreatedBy = !string.IsNullOrEmpty(query.CreatedBy) ? _accountService.GetUserById(query.CreatedBy)?.Data != null ? $"{_accountService.GetUserById(query.CreatedBy).Data.FirstName} {_accountService.GetUserById(query.CreatedBy).Data.LastName}" : null : null,
                        CreatedOn = query.CreatedOn,
                        HighNetworthApprovalDetails = approvals
                    };
                    return ApplicationConstants.SuccessMessage<HighNetWorthResponse>(response, "Success");
                }
                return ApplicationConstants.NotFoundMessage<HighNetWorthResponse>(null, "This record was not found in our system");
            }
            catch (Exception ex)
            {
                // Any exception is written to the console and rethrown, so callers receive it
                // unchanged rather than as a failure response.
                Console.WriteLine(ex);
                throw;
            }
        }
        /// <summary>
        /// Runs one checker or authorizer decision inside a database transaction. Paths that write
        /// commit explicitly. Paths that return early without committing leave the transaction to
        /// be discarded when the using block disposes it.
        /// </summary>
        public async Task<Response<string>> ApproveOrDisApproveRequest(HighNetworthApprovalRequestDto request)
        {
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    // The request is located by the DTO's HightNetworthId. Without a matching row,
                    // nothing is written.
                    var hni = await _context.HighNetworthRequest.FirstOrDefaultAsync(x => x.HighNetWorthId == request.HightNetworthId);
                    if (hni == null)
                    {
                        return ApplicationConstants.NotFoundMessage("This record was not found in our system");
                    }
                    // A completed approval (true) or a disapproval (false) blocks further action;
                    // only a pending request (null) falls through to the role branches.
                    if (hni.IsApproved.HasValue)
                    {
                        return ApplicationConstants.AlreadyExistMessage("Disapproval cannot be processed, This High NetWorth request has completed its approval life cycle");
                    }
                    // Wording reused in the success and audit messages.
                    var action = request.IsApproved ? "Approved" : "Disapproved";
                    // The request type is derived from the proposed income. For example,
                    // ProposedMinimumIncome 0 gives New, and 500 gives Edit.
                    // PostHNIToExternalEndpoint uses the same boundary.
                    var requestType = hni.ProposedMinimumIncome > 0 ? HNIRequestType.Edit.ToString() : HNIRequestType.New.ToString();
                    // The checker branch applies only while checks remain. A checker acting after
                    // all checks are complete falls through to the final "not successful" message.
                    if (_authenticatedUserService.RoleName == Roles.Checker.ToString() && hni.CountOfChecked < hni.NoOfCheckersRequired)
                    {
                        // A checker's disapproval ends the request at once: IsApproved becomes
                        // false, no detail row is written, and CountOfChecked is unchanged.
                        if (!request.IsApproved)
                        {
                            hni.IsApproved = false;
                            _context.HighNetworthRequest.Update(hni);
                            await _context.SaveChangesAsync();
                            await transaction.CommitAsync();
                            return ApplicationConstants.SuccessMessage("Successfully disapproved", null);
                        }
                        // Guards against a repeat by the same user, role and request type. A
                        // checker who acted on one request type can therefore still act when the
                        // type differs.
                        if (await _context.HighNetworthApprovalDetails.AnyAsync(x => x.HighNetWorthId == request.HightNetworthId && x.UserId ==
                            _authenticatedUserService.UserId && x.RoleName == Roles.Checker.ToString() && x.RequestType == requestType))
                        {
                            return ApplicationConstants.AlreadyExistMessage($"You have approved/disapproved this request previously");
                        }
                        var approval = new HighNetworthApprovalDetails
                        {
                            ActedUponOn = DateTime.UtcNow,
                            ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                            Comment = request.Remark,
                            MerchantCode = _authenticatedUserService.MerchantCode,
                            HighNetWorthId = request.HightNetworthId,
                            UserId = _authenticatedUserService.UserId,
                            RoleName = _authenticatedUserService.RoleName,
                            RequestType = requestType
                        };
                        await _context.HighNetworthApprovalDetails.AddAsync(approval);
                        // The counter is increased only when the detail row was actually saved.
                        // Both writes sit in the same transaction, so the commit publishes them
                        // together.
                        if (await _context.SaveChangesAsync() > 0)
                        {
                            hni.CountOfChecked += 1;
                            _context.HighNetworthRequest.Update(hni);
                            await _context.SaveChangesAsync();
                            await transaction.CommitAsync();
                            return ApplicationConstants.SuccessMessage($"Successfully {action}");
                        }
                    }

                    else if (_authenticatedUserService.RoleName == Roles.Authorizer.ToString() && hni.CountOfAuthorized < hni.NoOfAuthorizersRequired)
                    {
                        // The authorizer branch is reached only while authorizations remain. This
                        // duplicate guard ignores request type, so each authorizer acts once per
                        // request.
                        if (await _context.HighNetworthApprovalDetails.AnyAsync(x => x.HighNetWorthId == request.HightNetworthId && x.UserId ==
                           _authenticatedUserService.UserId && x.RoleName == Roles.Authorizer.ToString()))
                        {
                            return ApplicationConstants.AlreadyExistMessage($"You have approved/disapproved this request previously");
                        }
                        // Only the approval that completes the required count publishes the
                        // request remotely. For example, with NoOfAuthorizersRequired 2 and
                        // CountOfAuthorized 1, 1 + 1 equals 2, so the request is posted. With
                        // CountOfAuthorized 0, only a detail row is recorded and the counter
                        // rises.
                        if ((hni.CountOfAuthorized + 1) == hni.NoOfAuthorizersRequired && request.IsApproved)
                        {
                            // The remote call comes before any local write for this action, so a
                            // remote failure leaves the database unchanged once the transaction is
                            // rolled back.
                            var apiResult = await PostHNIToExternalEndpoint(hni);
                            if (apiResult is not null && apiResult.Status)
                            {
                                // ResponseObject's text is parsed as a list. The first entry's
                                // StatusCode is read as an integer, and values below 1 count as a
                                // remote rejection; for example, "0" returns a failure. That
                                // return does not commit, so nothing local is kept.
                                var data = JsonConvert.DeserializeObject<List<IndividualRemoteResponse>>(apiResult.ResponseObject.ToString());
                                if (data != null && int.Parse(data.FirstOrDefault().StatusCode) < 1)
                                {
                                    return ApplicationConstants.FailureMessage("An error occured from remote server: " + data.FirstOrDefault().StatusMessage);
                                }
                                var externalApproval = new HighNetworthApprovalDetails
                                {
                                    ActedUponOn = DateTime.UtcNow,
                                    ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                                    Comment = request.Remark,
                                    MerchantCode = _authenticatedUserService.MerchantCode,
                                    HighNetWorthId = request.HightNetworthId,
                                    UserId = _authenticatedUserService.UserId,
                                    RoleName = _authenticatedUserService.RoleName,
                                };
                                await _context.HighNetworthApprovalDetails.AddAsync(externalApproval);
                                if (await _context.SaveChangesAsync() > 0)
                                {
                                    // The final authorization increases the counter, stamps
                                    // ApprovedOn and sets IsApproved to true. With IsApproved set,
                                    // the request drops out of every approval queue and further
                                    // actions are refused.
                                    hni.CountOfAuthorized += 1;
                                    hni.ApprovedOn = DateTime.UtcNow;
                                    hni.IsApproved = true;
                                    _context.HighNetworthRequest.Update(hni);
                                    await _context.SaveChangesAsync();
                                    // The audit text records the action word and request id, and
                                    // is written before the transaction commits.
                                    await _auditrepository.CreateAudit(_authenticatedUserService.UserId,
                                       $"{action} a high net-worth request with Id: {hni.HighNetWorthId}");
                                    await transaction.CommitAsync();
                                    return ApplicationConstants.SuccessMessage($"{action} was successfully performed", null);
                                }
                                else
                                {
                                    await transaction.RollbackAsync();
                                    return ApplicationConstants.FailureMessage("An error occured while processing your request, please try again.");
                                }
                            }
                            else
                            {
                                await transaction.RollbackAsync();
                                // Distinguishes a missing remote result from one that returned a
                                // false Status, passing the remote StatusMessage on in the second
                                // case.
                                return ApplicationConstants.FailureMessage(apiResult == null ? "Failure has occured from remote server" : "A failure occured from remote server: " + apiResult.StatusMessage);
                            }
                        }
                        // Reached for an authorizer approval that is not the last one required, or
                        // for any authorizer disapproval.
                        var approval = new HighNetworthApprovalDetails
                        {
                            ActedUponOn = DateTime.UtcNow,
                            ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                            Comment = request.Remark,
                            MerchantCode = _authenticatedUserService.MerchantCode,
                            HighNetWorthId = request.HightNetworthId,
                            UserId = _authenticatedUserService.UserId,
                            RoleName = _authenticatedUserService.RoleName,
                            RequestType = requestType
                        };
                        await _context.HighNetworthApprovalDetails.AddAsync(approval);
                        await _context.SaveChangesAsync();
                        hni.CountOfAuthorized += 1;
                        // A disapproval still counts toward CountOfAuthorized, and setting
                        // IsApproved to false ends the request.
                        if (!request.IsApproved)
                        {
                            hni.IsApproved = false;
                        }
                        _context.HighNetworthRequest.Update(hni);
                        await _context.SaveChangesAsync();
                        await transaction.CommitAsync();
                        return ApplicationConstants.SuccessMessage($"You have successfully {action} this request");
                    }
                }
                catch (Exception ex)
                {
                    // Errors are returned as the exception message without committing. Errors
                    // raised by PostHNIToExternalEndpoint end up here too.
                    Log.Error(ex.Message, "An error has occured on HighNetworthService, ApproveOrDisApproveRequest");
                    return ApplicationConstants.FailureMessage(ex.Message);
                }
                // Reached when the role is neither checker nor authorizer, when that role's count
                // is already complete, or when the checker's detail save reports no rows.
                return ApplicationConstants.FailureMessage("This operation was not successful");
            }
        }
        /// <summary>
        /// Asks the remote service to reset its high-net-worth payers by posting with no body.
        /// Success requires a non-null response with Status true. Otherwise, the remote
        /// StatusMessage is surfaced when one is present.
        /// </summary>
        public async Task<Response<string>> ResetHighNetWorthPayers()
        {
            try
            {
                var merchant = _config.GetSection("AppSettings")["MerchantCode"];
                var baseUrl = _config.GetSection("ExternalLinks")["TaxSmartServiceBaseURL"];
                var endpoint = _config.GetSection("ExternalLinks")["ResetHihghtNetWorthPayerEndpoint"];
                try
                {
                    // Unlike the other remote calls in this class, no Tss-Merchant header is sent
                    // here, and the URL is plain concatenation.
                    var response = await _httpClientHelperService.PostAsync<HighNetWorthExternalApprovalResponse>($"{baseUrl}{endpoint}", null, null);
                    if (response is not null && response.Status)
                    {
                        return ApplicationConstants.SuccessMessage("High net worth has been reset successfully");
                    }
                    return ApplicationConstants.FailureMessage(response != null ? "Remote Server: " + response.StatusMessage
                        : "There was an error resetting the high net worth payers");
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and rethrown to the caller instead of being turned into a
                // failure response.
                Log.Error(ex, "###When posting to remoted###");
                throw;
            }
        }
        /// <summary>
        /// Builds a single-entry payload describing the request and posts it to the remote update
        /// endpoint. The remote response is returned as is, and exceptions are logged and rethrown.
        /// </summary>
        private async Task<HighNetWorthExternalApprovalResponse> PostHNIToExternalEndpoint(HighNetworthRequest request)
        {
            try
            {
                // The creator's name from the identity store fills ByWho, so the remote side sees
                // who raised the request rather than who approved it.
                var creator = await _userManager.FindByIdAsync(request.CreatedBy);
                List<HighNetWorthExternalApprovalRequest> data = new List<HighNetWorthExternalApprovalRequest>();
                // A proposed income of zero or less marks a New request and sends MinimumIncome.
                // Otherwise, the request is an Edit and sends ProposedMinimumIncome. RequestType
                // goes out as the enum's integer value.
                if (request.ProposedMinimumIncome <= 0)
                {
                    data.Add(new HighNetWorthExternalApprovalRequest
                    {
                        ByWho = creator.FirstName + " " + creator.LastName,
                        MinimumIncome = request.MinimumIncome,
                        TaxPayerReferenceNumber = request.TaxPayerReferenceNumber,
                        RequestType = (int)HNIRequestType.New
                    });
                }
                else
                {
                    data.Add(new HighNetWorthExternalApprovalRequest
                    {
                        ByWho = creator.FirstName + " " + creator.LastName,
                        ProposedMinimumIncome = request.ProposedMinimumIncome,
                        TaxPayerReferenceNumber = request.TaxPayerReferenceNumber,
                        RequestType = (int)HNIRequestType.Edit
                    });
                }
                var merchant = _config.GetSection("AppSettings")["MerchantCode"];
                var baseUrl = _config.GetSection("ExternalLinks")["TaxSmartServiceBaseURL"];
                var endpoint = _config.GetSection("ExternalLinks")["UpdateHighNetworthIndividualEndpoint"];
                // The merchant code is passed both as an argument to PostAsync and in the
                // Tss-Merchant header.
                var otherHeader = new Dictionary<string, string>
                {
                    { "Tss-Merchant", merchant }
                };                
                try
                {
                    return await _httpClientHelperService.
                        PostAsync<List<HighNetWorthExternalApprovalRequest>, HighNetWorthExternalApprovalResponse>($"{baseUrl}{endpoint}", data, null, null, merchant, otherHeader);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // Rethrowing lets ApproveOrDisApproveRequest's catch return the exception message,
                // leaving the transaction uncommitted.
                Log.Error(ex, "###When posting to remoted###");
                throw;
            }
        }
    }
}
