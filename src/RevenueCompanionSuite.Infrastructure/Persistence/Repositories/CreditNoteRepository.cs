/*
 * Stores credit note requests and moves them through a checker-then-authorizer approval flow,
 * using Entity Framework for writes and Dapper stored procedures for list, history and dashboard
 * reads. CreateCreditNote sets each request's required checker and authorizer counts from the
 * module approval configuration. ValidateCreditNoteRequest records checker comments and counts
 * them toward the Checked status, and ApproveDisapproveCreditNote counts authorizer actions. When
 * the last authorizer approves, PostToExternalEndpoint runs, and the local approval is saved only
 * if that remote post succeeds. Each action is stored as a CreditNoteApprovalDetail row for the
 * acting user; GetList uses these rows to hide requests the caller has already acted on, and
 * GetApprovalDetails reads them back as history.
 */
using AutoMapper;
using Dapper;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Filters;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Constants;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Path = System.IO.Path;

namespace CreditNote.Infrastructure.Persistence.Repositories
{
    /// <summary>
    /// Many operations read the current user's id, role, rank and merchant code from
    /// IAuthenticatedUserService, so an instance works for the user it was built for.
    /// </summary>
    public class CreditNoteRepository : ICreditNoteRepository
    {
        private readonly IGenericRepositoryAsync<CreditNoteRequest> _genericRepository;
        private readonly ApplicationDbContext _context;
        private readonly IMapper _mapper;
        private readonly IDapper _dapper;
        private readonly IAuditRepository _auditrepository;
        private readonly IAuthenticatedUserService _authenticatedUserService;
        /// <summary>
        /// User id of the authenticated caller, read once when the repository is built.
        /// CreateCreditNote stamps it as CreatedBy and GetDashboardStatistics passes it as UserId,
        /// while other methods read UserId from the service directly.
        /// </summary>
        private readonly string _caller;
        /// <summary>
        /// Module settings from options: CreditNote selects the approval configuration row by
        /// module code, and CreditNoteModuleId is passed to the list stored procedure.
        /// </summary>
        private ModuleCode _modulecode { get; }
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly UserManager<ApplicationUser> _userManager;
        public IConfiguration _config { get; }
        private readonly ILogger<CreditNoteRequest> _logger;

        public CreditNoteRepository(IGenericRepositoryAsync<CreditNoteRequest> genericRepositoryAsync, IMapper mapper, IDapper dapper,
            IOptions<ModuleCode> modulecode, IAuditRepository repository, IAuthenticatedUserService authenticatedUserService,
            ApplicationDbContext context, IConfiguration configuration, IHttpClientHelperService httpClientHelperService,
            UserManager<ApplicationUser> userManager, ILogger<CreditNoteRequest> logger)
        {
            _userManager = userManager;
            _genericRepository = genericRepositoryAsync;
            _logger = logger;
            _mapper = mapper;
            _dapper = dapper;
            _context = context;
            _auditrepository = repository;
            _authenticatedUserService = authenticatedUserService;
            _caller = _authenticatedUserService.UserId;
            _modulecode = modulecode.Value;
            _config = configuration;
            _httpClientHelperService = httpClientHelperService;
        }

        /// <summary>
        /// Records one authorizer's approve or disapprove action on a credit note inside a single
        /// database transaction. A request whose IsApproved is set and whose status is Completed or
        /// Rejected is refused. If this action would make the authorizer count reach the required
        /// number and it is an approval, the remote reconciliation post runs first, and local
        /// records change only if it succeeds. Any other action adds an approval detail and
        /// increments the count.
        /// </summary>
        public async Task<object> ApproveDisapproveCreditNote(ApprovalDTO requestPayload)
        {
            // Each path either commits explicitly or leaves through a rollback or an exception;
            // disposing an uncommitted transaction at the end of the using block discards its
            // changes.
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    CreditNoteRequest creditnote = await _context.CreditNote.Where(x => x.CreditNoteId == requestPayload.CreditNoteId).FirstOrDefaultAsync();

                    // Only a request whose IsApproved has already been set is checked for a
                    // finished life cycle; while IsApproved is null, the status is not examined
                    // here.
                    if (creditnote.IsApproved != null)
                    {
                        if (creditnote.StatusId == (int)Status.Completed || creditnote.StatusId == (int)Status.Rejected)
                        {
                            return ApplicationConstants.AlreadyExistMessage("Disapproval cannot be processed, The credit note request has completed its approval life cycle");
                        }
                    }

                    // Final-approval test, e.g. NoOfAuthorizersRequired 3 and CountOfAuthorized 2:
                    // 2 + 1 == 3 with IsApproved true takes this branch. The same counts with
                    // IsApproved false skip it and fall through to the generic path, which records
                    // a rejection.
                    if (creditnote.CountOfAuthorized + 1 == creditnote.NoOfAuthorizersRequired && requestPayload.IsApproved == true)
                    {
                        // invoke remote reconcilation post payment backend
                        var apiResult = await  PostToExternalEndpoint(requestPayload.CreditNoteId, requestPayload.Remark, _authenticatedUserService.UserId, AppId.MOP, creditnote.PaymentPeriod);

                        // The remote post happens before any local write in this branch, so the
                        // rollbacks below only undo local changes. A failed post returns its
                        // message with the bad-request status code, and no approval detail is
                        // saved.
                        if (apiResult.Succeeded)
                        {
                            var user = await _userManager.FindByIdAsync(_authenticatedUserService.UserId);
                            // RankId must parse as an integer; a non-numeric rank throws, and the
                            // catch below returns a 500 failure.
                            CreditNoteApprovalDetail approvaldetail = new()
                            {
                                Comment = requestPayload.Remark,
                                RoleName = _authenticatedUserService.RoleName,
                                CreditNoteId = requestPayload.CreditNoteId,
                                ApprovalRankingId = int.Parse(_authenticatedUserService.RankId)
                            };
                            approvaldetail.CreatedOn = DateTime.Now;
                            approvaldetail.ActedUponOn = DateTime.Now;
                            approvaldetail.CreatedBy = _authenticatedUserService.UserId;
                            approvaldetail.UserId = _authenticatedUserService.UserId;
                            await _context.CreditNoteApprovalDetail.AddAsync(approvaldetail);

                            // The approval detail must save before the credit note is moved to
                            // Approved; if that save reports no rows, the transaction is rolled
                            // back and a generic failure is returned.
                            if (await _context.SaveChangesAsync() > 0)
                            {
                                var approval = creditnote.CountOfAuthorized + 1;
                                // This recomputes the count the outer branch already tested, so
                                // here the request is marked Approved, DateApproved is stamped and
                                // the approval flag is copied from the payload.
                                if (approval == creditnote.NoOfAuthorizersRequired)
                                {
                                    creditnote.CountOfAuthorized = approval;
                                    creditnote.StatusId = (int)Status.Approved;
                                    creditnote.DateApproved = DateTime.Now;
                                    creditnote.IsApproved = requestPayload.IsApproved;
                                    _context.CreditNote.Update(creditnote);
                                }

                                await _context.SaveChangesAsync();

                                // The audit entry is written before commit; if CreateAudit throws,
                                // the catch returns a 500 failure and the uncommitted approval
                                // changes are discarded on dispose.
                                await _auditrepository.CreateAudit(_authenticatedUserService.UserId, $"Approved a credit note request with Id: {creditnote.CreditNoteId}");
                                await transaction.CommitAsync();
                                return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                            }


                            await transaction.RollbackAsync();
                            return ApplicationConstants.FailureMessage("An error occured while processing your request, please try again.");
                        }
                        
                        await transaction.RollbackAsync();
                        return ApplicationConstants.FailureMessage<int>(ApplicationConstants.BadRequestStatusCode, apiResult.Message);
                    }

                    // Generic path for non-final approvals and for every disapproval: the detail
                    // row is saved first, then the credit note's counter and status.
                    CreditNoteApprovalDetail create = new()
                    {
                        Comment = requestPayload.Remark,
                        RoleName = _authenticatedUserService.RoleName,
                        CreditNoteId = requestPayload.CreditNoteId,
                        ApprovalRankingId = int.Parse(_authenticatedUserService.RankId)
                    };
                    create.CreatedOn = DateTime.Now;
                    create.ActedUponOn = DateTime.Now;
                    create.CreatedBy = _authenticatedUserService.UserId;
                    create.UserId = _authenticatedUserService.UserId;

                    await _context.CreditNoteApprovalDetail.AddAsync(create);
                    await _context.SaveChangesAsync();

                    // A disapproval increments CountOfAuthorized too, e.g. 1 of 3 becomes 2 of 3
                    // with status Rejected. An approval that is not the last, e.g. 0 of 3, becomes
                    // 1 of 3 with the status unchanged.
                    creditnote.CountOfAuthorized += 1;

                    if (requestPayload.IsApproved == false)
                    {
                        creditnote.IsApproved = false;
                        creditnote.StatusId = (int)Status.Rejected;
                    }
                    _context.CreditNote.Update(creditnote);
                    await _context.SaveChangesAsync();

                    await transaction.CommitAsync();
                    return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                }
                catch (Exception ex)
                {
                    // Any exception, including one rethrown by PostToExternalEndpoint, ends here
                    // without a commit, and the caller receives a 500 failure carrying the
                    // exception message.
                    Serilog.Log.Error(ex.Message, $"An error has occured on {nameof(CreditNoteRepository)}, ApprovedCreditNotRequest");
                    return ApplicationConstants.FailureMessage<int>(500, ex.Message);
                }
            }
        }

        /// <summary>
        /// Creates a credit note request for the caller's merchant, either new or as a resubmission
        /// of a rejected one. The required checker and authorizer counts are copied from the
        /// module's approval configuration. Attached documents are written in the same SaveChanges
        /// as the request, and nothing is saved when no configuration matches the credit note
        /// module code.
        /// </summary>
        public async Task<object> CreateCreditNote(CreditNoteRequestDTO request)
        {
           
            try
            {
                // Joins approval configuration to modules and keeps the first row whose module
                // code equals _modulecode.CreditNote; below, only its two required counts are
                // used.
                var parameter = await _context.ModuleApprovalConfig.Join(_context.Module, c => c.ModuleId, m => m.ModuleId, (c, m) => new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence })
                    .Where(c => c.Code == _modulecode.CreditNote)
                    .FirstOrDefaultAsync();
                if (parameter == null)
              
                    return ApplicationConstants.FailureMessage($"Approval Setting not configured for this app module");

                // A resubmission creates a new row instead of reopening the old one, and links it
                // back to the previous and original requests.
                if (request.IsRejectedCreditNote == true)
                {
                    var creditNoteRecord = await _context.CreditNote.Where(x => x.CreditNoteId == request.PreviousCreditNoteId).FirstOrDefaultAsync();

                    var resubmittedRequest = _mapper.Map<CreditNoteRequest>(request);
                    // Counters and the approval flag start fresh whatever the mapped request
                    // carried; the required counts are then overwritten from configuration.
                    resubmittedRequest.NoOfCheckersRequired = 0;
                    resubmittedRequest.CountOfChecked = 0;                    
                    
                    resubmittedRequest.NoOfAuthorizersRequired = 0;
                    resubmittedRequest.CountOfAuthorized = 0;
                    resubmittedRequest.IsApproved = null;
                    resubmittedRequest.MerchantCode = _authenticatedUserService.MerchantCode;
                    resubmittedRequest.NoOfAuthorizersRequired = parameter.NoOfAuthorizersRequired;
                    resubmittedRequest.NoOfCheckersRequired = parameter.NoOfCheckersRequired;
                    // With no checkers configured, the request skips the checker stage and starts
                    // as Pending; otherwise it starts as New. For example, NoOfCheckersRequired 0
                    // gives Pending and 2 gives New.
                    resubmittedRequest.StatusId = parameter.NoOfCheckersRequired < 1 ? (int)Status.Pending : (int)Status.New;
                    resubmittedRequest.CreatedBy = _caller;
                    // If the previous id matches no row, the resubmission is saved without the
                    // origin, previous-link and reject-counter values set below.
                    if(creditNoteRecord != null)
                    {
                        // Origin always points at the first request in a resubmission chain: a
                        // previous request with no origin is itself the origin, otherwise its
                        // origin is inherited. RejectCounter grows by one per resubmission, e.g. a
                        // null previous counter gives 1 and a previous 2 gives 3.
                        if (creditNoteRecord.OriginCreditNoteId == null)
                        {
                            resubmittedRequest.OriginCreditNoteId = request.PreviousCreditNoteId;
                            resubmittedRequest.PreviousCreditNoteId = request.PreviousCreditNoteId;
                            resubmittedRequest.RejectCounter = creditNoteRecord.RejectCounter == null ? 1 : creditNoteRecord.RejectCounter + 1;
                        }
                        else if (creditNoteRecord.OriginCreditNoteId!= null)
                        {
                            resubmittedRequest.OriginCreditNoteId = creditNoteRecord.OriginCreditNoteId;
                            resubmittedRequest.PreviousCreditNoteId = request.PreviousCreditNoteId;
                            resubmittedRequest.RejectCounter = creditNoteRecord.RejectCounter == null ? 1 : creditNoteRecord.RejectCounter + 1;
                        }
                    }
                   

                    // Each document copies resubmittedRequest.CreditNoteId as it stands before
                    // saving; the documents and the request are written in the single SaveChanges
                    // below.
                    if (request.Documents != null && request.Documents.Count > 0)
                    {
                        foreach (var document in request.Documents)
                        {
                            var file = new Document()
                            {
                                CreditNoteId = resubmittedRequest.CreditNoteId,
                                DocumentDescription = document.DocumentDescription,
                                DocumentFile = document.DocumentFile,
                                DocumentName = document.DocumentName,
                                DocumentType = document.DocumentType,
                            };

                            await _context.Document.AddAsync(file);
                        }
                    }
                    await _context.CreditNote.AddAsync(resubmittedRequest);

                    // Success requires at least one written row; a save that writes nothing
                    // reports failure.
                    if(await _context.SaveChangesAsync()>0)
                        return ApplicationConstants.SuccessMessage("Credit note created successfully");
                    return ApplicationConstants.FailureMessage($"An error occured while saving credit note");
                }
                else
                {
                    // A first submission always starts as New, even when no checkers are
                    // configured, unlike the resubmission branch; its counters are left as mapped.
                    var newRequest = _mapper.Map<CreditNoteRequest>(request);
                    newRequest.CreatedBy = _caller;
                    newRequest.StatusId = (int)Status.New;
                    newRequest.CreatedBy = _caller;
                    newRequest.IsApproved = null;
                    newRequest.MerchantCode = _authenticatedUserService.MerchantCode;
                    newRequest.NoOfAuthorizersRequired = parameter.NoOfAuthorizersRequired;
                    newRequest.NoOfCheckersRequired = parameter.NoOfCheckersRequired;

                    await _context.CreditNote.AddAsync(newRequest);
                    if (request.Documents != null && request.Documents.Count > 0)
                    {
                        foreach (var document in request.Documents)
                        {
                            var file = new Document()
                            {
                                CreditNoteId = newRequest.CreditNoteId,
                                DocumentDescription = document.DocumentDescription,
                                DocumentFile = document.DocumentFile,
                                DocumentName = document.DocumentName,
                                DocumentType = document.DocumentType,
                            };

                            await _context.Document.AddAsync(file);
                        }
                    }
                    // Save errors for a new request are logged and mapped to the same failure
                    // message the outer handler uses.
                    try
                        {
                        await _context.SaveChangesAsync();

                        return ApplicationConstants.SuccessMessage("Credit note created successfully");
                    }
                    catch (Exception ex)
                    {
                        Serilog.Log.Error(ex,"Error occured while creating Credit Note");
                        return ApplicationConstants.FailureMessage($"An error occured while saving credit note");
                    }
                }
              
               
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while creating Credit Note");
                return ApplicationConstants.FailureMessage($"An error occured while saving credit note");
            }
        }
        /// <summary>
        /// Reads dashboard figures from the dashboard stored procedure for the caller captured at
        /// construction and the given role, passing the Rejected status as a parameter. The Dapper
        /// call is synchronous, and any exception yields a failure response.
        /// </summary>
        public async Task<object> GetDashboardStatistics(Roles RoleId)
        {
            try
            {
                DynamicParameters filter = new DynamicParameters();

                filter.Add("StatusId", Status.Rejected);
                filter.Add("UserId", _caller);
                filter.Add("RoleId", (int)RoleId);

                var statistics = _dapper.Get<DashboardStatistic>(AssignedConstants.Sp_Dashboard, filter, commandType: CommandType.StoredProcedure);
                return ApplicationConstants.SuccessMessage(statistics, "An error occured while dashboard statistics");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while getting dashboard statistics");
                return ApplicationConstants.FailureMessage("An error occured while dashboard statistics");
            }
        }
        /// <summary>
        /// Returns every document attached to the credit note, mapped to response DTOs; an id with
        /// no documents yields a success with an empty list.
        /// </summary>
        public async Task<object> GetDocumentByCreditNoteId(string CreditNoteId)
        {
            try
            {
                var documents = await _context.Document.Where(x => x.CreditNoteId == CreditNoteId).ToListAsync();
               
                return ApplicationConstants.SuccessMessage(_mapper.Map<List<DocumentResponseDTO>>(documents), $"Document Retrieved successfully");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while getting documents");
                return ApplicationConstants.FailureMessage($"An error occured while getting documents");
            }
        }
        /// <summary>
        /// Records one checker's comment on a credit note and advances its checked count. Both
        /// arguments are required, and an unknown id returns a failure. The detail row and the
        /// counter are saved by two separate SaveChanges calls with no surrounding transaction.
        /// </summary>
        public async Task<Response<string>> ValidateCreditNoteRequest(string Comment, string CreditNoteRequestId)
        {
            try
            {
                if (string.IsNullOrEmpty(Comment))
                {
                    return ApplicationConstants.FailureMessage($"Comment is required");
                }

                if (string.IsNullOrEmpty(CreditNoteRequestId))
                {
                    return ApplicationConstants.FailureMessage($"NormalisationRequestId is required");
                }
                var creditnote = await _context.CreditNote.Where(x => x.CreditNoteId == CreditNoteRequestId).FirstOrDefaultAsync();
                if (creditnote == null)
                {
                    return ApplicationConstants.FailureMessage($"No request exist with this NormalisationRequestId");
                }


                // Each check is stored as its own approval detail, with a fresh Guid and the
                // caller's rank, merchant and role.
                CreditNoteApprovalDetail request = new()
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                    Comment = Comment,
                    Guid = Guid.NewGuid(),
                    MerchantCode = _authenticatedUserService.MerchantCode,
                    CreditNoteId = CreditNoteRequestId,
                    UserId = _authenticatedUserService.UserId,
                    CreatedBy = _authenticatedUserService.UserId,
                    RoleName = _authenticatedUserService.RoleName,
                    ActedUponOn = DateTime.Now,
                };

                await _context.CreditNoteApprovalDetail.AddAsync(request);
                if (await _context.SaveChangesAsync() > 0)
                {
                    // With NoOfCheckersRequired 2, count 0 becomes 1 and the status is kept, while
                    // count 1 becomes 2 and the status becomes Checked. A request already at 2 of
                    // 2 keeps its count and status, though the comment row above is still saved.
                    var counter = creditnote.CountOfChecked + 1;
                    if (counter == creditnote.NoOfCheckersRequired)
                    {
                        creditnote.CountOfChecked = counter;
                        creditnote.StatusId = (int)Status.Checked;
                        _context.CreditNote.Update(creditnote);
                    }
                    else if (creditnote.CountOfChecked < creditnote.NoOfCheckersRequired)
                    {
                        creditnote.CountOfChecked = counter;
                        _context.CreditNote.Update(creditnote);
                    }

                    await _context.SaveChangesAsync();
                    return ApplicationConstants.SuccessMessage("Success");
                }

                return ApplicationConstants.FailureMessage("An error has occured");
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged, and the caller gets null instead of a response object.
                Serilog.Log.Error(ex, "Error occured while performing operation: ValidateCreditNoteRequest Endpoint");
                return null;
            }
        }
        /// <summary>
        /// Lists credit notes for the caller through the credit note stored procedure. Merchants
        /// get the GET result as it is. Every other role gets, for each listed item it has not yet
        /// acted on, the row returned by a second ACTIONED_GET call, so items that already have an
        /// approval detail from this user drop out.
        /// </summary>
        public async Task<Response<List<CreditNoteResponseDTO>>> GetList(bool IsDeletedFilter = false)
        {
            try
            {
                DynamicParameters filter = new DynamicParameters();

                // Parameters are keyed by name, and this DynamicParameters instance is reused in
                // the loop below. Later Add calls replace these values, while @IsDeletedFilter and
                // @MainTable keep the values set here.
                filter.Add("@ActionType", (int)StoreProcedureAction.GET);
                filter.Add("@ModuleId", _modulecode.CreditNoteModuleId);
                filter.Add("@MerchantCode", _authenticatedUserService.MerchantCode);
                filter.Add("@IsDeletedFilter", IsDeletedFilter);
                filter.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                filter.Add("@UserId", _authenticatedUserService.UserId);
                filter.Add("@MainTable", AssignedConstants.CreditNote);
                filter.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));

                var query = _dapper.GetAll<CreditNoteResponseDTO>(AssignedConstants.Sp_CreditNote, param: filter,
                               commandType: CommandType.StoredProcedure);

                var filteredResult = new List<CreditNoteResponseDTO>();

                // Each listed item costs one approval-detail query, even for merchants. For
                // example, three items where the user acted on the second produce two ACTIONED_GET
                // calls and two entries in filteredResult.
                foreach (var item in query)
                {
                    var previousApprovalDetails = await _context.CreditNoteApprovalDetail.Where(x => x.CreditNoteId == item.CreditNoteId).ToListAsync();

                    var hasUserMadeAction = previousApprovalDetails.Any(r => r.UserId == _authenticatedUserService.UserId);

                    if (!hasUserMadeAction)
                    {
                        filter.Add("@ActionType", (int)StoreProcedureAction.ACTIONED_GET);
                        filter.Add("@ModuleId", _modulecode.CreditNoteModuleId);
                        filter.Add("@MerchantCode", _authenticatedUserService.MerchantCode);
                        filter.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                        filter.Add("@UserId", _authenticatedUserService.UserId);
                        filter.Add("@CreditNoteRequestId", item.CreditNoteId);
                        filter.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));

                        var credinote = _dapper.Get<CreditNoteResponseDTO>(AssignedConstants.Sp_CreditNote, param: filter, commandType: CommandType.StoredProcedure);

                        filteredResult.Add(credinote);
                    }
                    
                }

                // The role name is compared exactly with the Roles.MERCHANT enum name, while the
                // stored procedure received the role name in lower case.
                if(_authenticatedUserService.RoleName == Enum.GetName(typeof(Roles), Roles.MERCHANT))
                    return ApplicationConstants.SuccessMessage(query,"List retrieved");


                return ApplicationConstants.SuccessMessage(filteredResult, "List retrieved");

            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }
        }
        /// <summary>
        /// Returns the approval history rows for one credit note from the GET_HISTORY action of the
        /// credit note stored procedure, or null if the call throws.
        /// </summary>
        public async Task<List<CreditNoteApprovalDetailDTO>> GetApprovalDetails(string CreditNote)
        {
            try
            {
                DynamicParameters filter = new();
                filter.Add("@ActionType", (int)StoreProcedureAction.GET_HISTORY);
                filter.Add("@CreditNoteRequestId", CreditNote);

                return _dapper.GetAll<CreditNoteApprovalDetailDTO>(AssignedConstants.Sp_CreditNote, param: filter,
                                commandType: CommandType.StoredProcedure);
            }
            catch(Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }
        }

        /// <summary>
        /// Builds the reconciliation payload from the stored credit note and from the requester's
        /// and approver's user records. It then posts the payload to the URL formed from the
        /// ExternalLinks configuration entries. The response goes back to
        /// ApproveDisapproveCreditNote, which only proceeds locally when the response reports
        /// success.
        /// </summary>
        public async Task<ExternalApiResponse> PostToExternalEndpoint(string CreditNoteRequestId, string Comment, string approvedBy, AppId appId, string PaymentPeriod)
        {
            try
            {
                 var requestObject = await _context.CreditNote.FirstOrDefaultAsync(c => c.CreditNoteId == CreditNoteRequestId);

                // The requester is the user in the credit note's CreatedBy field; each name is
                // sent as first and last name joined by a space.
                var approvedByName = await _userManager.FindByIdAsync(approvedBy);
                var requestBy = await _userManager.FindByIdAsync(requestObject.CreatedBy);

                // remote payload
                ExternalPostRequestDTO remoteObject = new()
                {
                    appId = (int)AppId.MOP,
                    platFormName = "CREN",
                    sourceId = 4,
                    requestedBy = requestBy.FirstName + " " + requestBy.LastName,
                    approvedBy = approvedByName.FirstName + " " + approvedByName.LastName,
                    payerName = requestObject.PayerName,
                    revenueCode = requestObject.RevenueCode,
                    revenueName = requestObject.RevenueName,
                    agencyName = requestObject.Agency,
                    agencyCode = requestObject.AgencyCode,
                    proposedAmount = requestObject.Amount,
                    paymentPeriod = PaymentPeriod,
                    bankName = requestObject.BankName,
                    payerAddress = requestObject.PayerAddress,
                    paymentChannel = "CREN",
                    branchCode = requestObject.BranchCode,
                    branchName = requestObject.BankBranch,
                    reconciliationBulkId = 0,
                    bankCode = requestObject.BankCode,
                    paymentDate = requestObject.PaymentDate,
                };

                // The payload is logged as JSON before sending; the outer SerializeObject turns
                // the combined text into a quoted JSON string literal.
                _logger.LogInformation(JsonConvert.SerializeObject("Remote Endpoint Payload: " + JsonConvert.SerializeObject(remoteObject)));

                //get from appsettings
                var baseUrl = _config.GetSection("ExternalLinks")["ProcessRequestBaseUrl"];
                // ProcessRequestBaseUrl and ProcessRequestEndpointUrl are joined with no
                // separator, so one of the two configured values must supply the slash.
                var endpointUrl = _config.GetSection("ExternalLinks")["ProcessRequestEndpointUrl"];

                try
                {
                    // Only the URL and the payload are passed; the four trailing arguments are
                    // null.
                    return await _httpClientHelperService.PostAsync<ExternalPostRequestDTO, ExternalApiResponse>(baseUrl + endpointUrl, remoteObject, null, null, null, null);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so ApproveDisapproveCreditNote's handler turns
                // them into a 500 failure and its transaction is discarded.
                Serilog.Log.Error(ex, $"###When posting to remoted###");
                throw;
            }
        }

    }
}
