/*
 * Runs a multi-step approval workflow for requests to change a TCC's business type. It draws on an
 * external TCC service, EF Core contexts and a stored procedure. GetTCCDetail fetches the current
 * record from the service, and CreateTCCEditRecord saves the request as Pending when checkers are
 * configured or Submitted otherwise. ValidateTCC counts checkers until the request becomes
 * Submitted, and ApproveDisapproveTCC counts authorizers, posting the change to the external
 * service on the last approval. Each step adds a TCCApprovalDetail row, and the list methods read
 * TCC rows filtered by status and the caller's role.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System.Data;
using Dapper;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.DapperServices;
using Microsoft.Extensions.Logging;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Domain.Constants;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Methods act for the authenticated user: their id, role name and rank id come from
    /// IAuthenticatedUserService, and their display name comes from the identity Users table.
    /// </summary>
    public class TCCModRepository : ITCCModRepository
    {
        private readonly ILogger<string> _logger;
        private readonly IOptions<ConnectionStrings> myconnectionString;
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        private readonly ApplicationDbContext _context;
        private readonly IdentityContext _indentitycontext;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly IHttpClientHelperService _httpClientHelperService;
        public ExternalLinks ExternalLink { get; }
        private readonly IAuthenticatedUserService _authenticatedUserService;
        /// <summary>
        /// Captured once in the constructor, so it holds the user id that was current when this
        /// instance was built.
        /// </summary>
        private readonly string _caller;
        private readonly IAuditRepository _auditrepository;

        /// <summary>
        /// Supplies the Modification code used to find this module's approval configuration and its
        /// checker and authorizer counts.
        /// </summary>
        private ModuleCode _modulecode { get; }

        public TCCModRepository(IOptions<ConnectionStrings> myconnectionString, IDapper dapper, IMapper mapper,
                                    ApplicationDbContext context, IOptions<ModuleCode> modulecode, IcmaCollectionContext icmaCollectionContext,
                                    IHttpClientHelperService httpClientHelperService,
                                    IOptions<ExternalLinks> externalLink, ILogger<string> logger, IAuthenticatedUserService authenticatedUserService, IAuditRepository auditrepository, IdentityContext indetitycontext)
        {
            _logger = logger;
            this.myconnectionString = myconnectionString;
            _dapper = dapper;
            _mapper = mapper;
            _context = context;
            _icmaCollectionContext = icmaCollectionContext;
            _httpClientHelperService = httpClientHelperService;
            // Holds TCCServiceUrl, the base address that the external endpoint paths below are
            // appended to.
            ExternalLink = externalLink.Value;
            _authenticatedUserService = authenticatedUserService;
            _caller = _authenticatedUserService.UserId;
            _modulecode = modulecode.Value;
            _auditrepository = auditrepository;
            _indentitycontext = indetitycontext;
        }

        /// <summary>
        /// Checks that a new change request may be started for TCCNo and, if so, returns the
        /// external service's current details for it.
        /// </summary>
        public async Task<ExternalApiResponse> GetTCCDetail(string TCCNo)
        {
            try
            {
                ExternalApiResponse response = new ExternalApiResponse();

                // Joins each approval configuration to its module and takes the first whose module
                // code equals the Modification code. The result selector's first parameter is the
                // configuration row even though it is named m, so Code still comes from Module and
                // the counts from ModuleApprovalConfig.
                var moduleInfo = _context.ModuleApprovalConfig
                    .Join(_context.Module,
                        c => c.ModuleId,
                        m => m.ModuleId,
                        (m, c) => new
                        {
                            Code = c.Code,
                            ModuleId = m.ModuleId,
                            ModuleApprovalId = m.ModuleApprovalId,
                            NoOfAuthorizersRequired = m.NoOfAuthorizersRequired,
                            NoOfCheckersRequired = m.NoOfCheckersRequired,
                            IsApprovalSequence = m.IsApprovalSequence,
                        })
                    .FirstOrDefault(c => c.Code == _modulecode.Modification);

                // Without a configuration there are no checker or authorizer counts, so the caller
                // gets StatusId -1 instead of details.
                if (moduleInfo == null)
                {
                    response.StatusId = -1;
                    response.Succeeded = false;
                    response.Message = "Approval Setting not configured for this app module";
                    return response;
                }
                // A request counts as in flight while its status is anything other than Rejected
                // or Approved, such as Pending or Submitted. StatusId 99 tells the caller that one
                // already exists for this TCCNo.
                var exist = _context.TCC.Any(x => x.TCCNo == TCCNo && x.StatusId != (int)ApprovalStatusEnum.Rejected && x.StatusId != (int)ApprovalStatusEnum.Approved);
                if (exist)
                {
                    response.StatusId = 99;
                    response.Succeeded = false;
                    response.Message = "This request is already under process, kindly wait while the approval and authorization is completed";
                    return response;
                }
                // The external service decides whether the TCC exists and may be modified, and its
                // response object is returned as it comes back.
                var endpoint = $"{ExternalLink.TCCServiceUrl}Invoice/get-tcc-details?tccNo={TCCNo}";
                response = await _httpClientHelperService.GetAsync<ExternalApiResponse>(endpoint);
                // On failure the service's own message is replaced with fixed text naming the
                // TCCNo, while its StatusId and other fields are kept.
                if (!response.Succeeded)
                {
                    response.Message = $"TCC Details not found for : {TCCNo} or This type of TCC can not be modified, if otherwise, contact the administrator";
                }
                return response;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, the exception is logged and rethrown, so callers see
                // it as an exception rather than a failed response.
                Serilog.Log.Error(ex.Message, "An error has occured on TCC external service, SearchPayer");
                throw;
            }

        }
        /// <summary>
        /// Stores a change request built from the searched record and the edited record, plus an
        /// optional supporting document. Only BusinessType is compared, so a request carries at
        /// most that one changed field.
        /// </summary>
        public async Task<Response<string>> CreateTCCEditRecord(TCCDTO Tcc)
        {
            Response<string> response = new Response<string>();

            try
            {
                // Same configuration lookup as GetModuleId. The counts are copied onto the
                // request, so later approval steps compare against the values in force when it was
                // created.
                var moduleInfo = _context.ModuleApprovalConfig
                .Join(_context.Module,
                    c => c.ModuleId,
                    m => m.ModuleId,
                    (c, m) => new
                    {
                        Code = m.Code,
                        ModuleId = m.ModuleId,
                        ModuleApprovalId = c.ModuleApprovalId,
                        NoOfAuthorizersRequired = c.NoOfAuthorizersRequired,
                        NoOfCheckersRequired = c.NoOfCheckersRequired,
                        IsApprovalSequence = c.IsApprovalSequence,
                    })
                .FirstOrDefault(c => c.Code == _modulecode.Modification);

                if (moduleInfo == null)
                {
                    // Returns before any read of the TCC table or any write.
                    return ApplicationConstants.FailureMessage("Approval Setting not configured for this app module");
                }

                // Repeated here so that a call which did not go through GetTCCDetail is still
                // refused while another request for this TCCNo is in flight.
                var exist = _context.TCC.Any(x => x.TCCNo == Tcc.TCCNo && x.StatusId != (int)ApprovalStatusEnum.Rejected && x.StatusId != (int)ApprovalStatusEnum.Approved);
                if (exist)
                {
                    response.Succeeded = false;
                    response.Message = "This request is already under process, kindly wait while the approval and authorization is completed";
                    return response;
                }

                // The creator is stored as "First Last" text, and the initiator list filters later
                // match on this same string. If no user row matches _caller, reading person throws
                // and the catch returns the exception message.
                var person = _indentitycontext.Users.FirstOrDefault(i => _caller == i.Id);
                var tcc = new TCC();
                // ExpandoObject collects only the changed fields. System.Text.Json writes it as a
                // plain object, e.g. {"BusinessType":"Retail"}, which ApproveDisapproveTCC later
                // reads back as TCCPostDTO.
                dynamic Modified = new ExpandoObject();
                tcc.TCCNo = Tcc.TCCNo;
                // The pre-change record is kept as JSON so that old and new values can be shown
                // side by side.
                tcc.ExistingDetails = JsonSerializer.Serialize(Tcc.TCCSearchRecord);
                tcc.Reason = Tcc.Reason;
                tcc.PayerName = Tcc.TCCSearchRecord.PayerName;
                tcc.CreatedBy = $"{person.FirstName} {person.LastName}";
                // With NoOfCheckersRequired 2 the request starts Pending and must pass ValidateTCC
                // twice. With 0 it starts Submitted and goes straight to the authorizers.
                tcc.StatusId = (moduleInfo.NoOfCheckersRequired > 0) ? (int)ApprovalStatusEnum.Pending : (int)ApprovalStatusEnum.Submitted;
                tcc.NoOfAuthorizersRequired = moduleInfo.NoOfAuthorizersRequired;
                tcc.NoOfCheckersRequired = moduleInfo.NoOfCheckersRequired;
                var listUpdatedField = new List<string>();

                // Equals is exact and case-sensitive, so "Retail" against "retail" counts as a
                // change, while the stored new value is trimmed. A null edited BusinessType throws
                // and is reported through the catch.
                if (!Tcc.TCCEditRecord.BusinessType.Equals(Tcc.TCCSearchRecord.BusinessType)) { Modified.BusinessType = Tcc.TCCEditRecord.BusinessType.Trim(); listUpdatedField.Add("BusinessType"); }

                // Nothing is saved when no compared field differs.
                if (listUpdatedField.Count < 1)
                {
                    response.Succeeded = false;
                    response.Message = "No changes was made, kindly ensure you modified neccessary field to complete this action";
                    return response;
                }
                // Field names are joined with "+", so the single possible change yields
                // "BusinessType".
                tcc.ModifiedField = String.Join("+", listUpdatedField.ToArray());
                tcc.ModifiedDetails = JsonSerializer.Serialize(Modified);
                await _context.TCC.AddAsync(tcc);
                // The document is saved only after the request row, and only when that save wrote
                // at least one row. If it wrote none, the response is returned without Succeeded
                // being set to true.
                if (await _context.SaveChangesAsync() > 0)
                {

                    // A null Document object, as opposed to a null file, throws here after the
                    // request row is already saved. In that case the failure message does not mean
                    // nothing was stored.
                    if (Tcc.Document.DocumentFile != null)
                    {
                        // Links the document to the request by TCCId as it stands after the
                        // request row has been saved.
                        var payerDoc = new TCCDocument
                        {
                            TCCId = tcc.TCCId,
                            DocumentFile = Tcc.Document.DocumentFile,
                            DocumentName = Tcc.Document.DocumentName,
                            DocumentType = Tcc.Document.DocumentType
                        };
                        await _context.TCCDocument.AddAsync(payerDoc);
                        await _context.SaveChangesAsync();
                    }



                    response.Succeeded = true;
                    response.Message = "Record save successfully";
                }

            }
            catch (Exception ex)
            {
                // Errors are returned as the response message instead of being rethrown.
                Serilog.Log.Error(ex.Message, "An error has occured on CreatePayerModifyRecord");
                response.Succeeded = false;
                response.Message = ex.Message;

            }
            return response;
        }


        /// <summary>
        /// Returns every TCC request, whatever its status or creator.
        /// </summary>
        public async Task<Response<object>> GetTCCModifiedRecord()
        {
            Response<object> response = new Response<object>();

            try
            {
                // Loads the full rows, including the existing and modified JSON columns.
                var All = await _context.TCC.ToListAsync();
                response.Succeeded = true;
                response.Data = All;

            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, "An error has occured on GetTCCModifiedRecord");
                response.Succeeded = false;
                response.Message = ex.Message;
            }
            return response;
        }
        /// <summary>
        /// Gathers one request, its approval trail and its document into a dictionary keyed "tcc",
        /// "approvalDetails" and "document".
        /// </summary>
        public async Task<Response<object>> GetTCCModifiedRecordByTCCId(string TCCId)
        {
            Response<object> response = new Response<object>();

            try
            {
                var more = new Dictionary<string, object>();
                // Kept as a list even though TCCId names one request, so "tcc" is an empty list
                // when nothing matches.
                var TCC = await _context.TCC.AsQueryable().Where(x => x.TCCId.Equals(TCCId)).ToListAsync();
                var approvalDetails = await (from d in _context.TCCApprovalDetail
                                                where d.TCCId == TCCId
                                                select new
                                                {
                                                    TCCApprovalId = d.TCCApprovalId,
                                                    TCCId = d.TCCId,
                                                    Comment = d.Comment,
                                                    RoleName = d.RoleName,
                                                    fullName = d.CreatedBy,
                                                    CreatedOn = d.CreatedOn,
                                                    ActedUponOn = d.ActedUponOn

                                                }).ToListAsync();
                // Only the first document found for the request is returned.
                var document = await _context.TCCDocument.FirstOrDefaultAsync(x => x.TCCId.Equals(TCCId));

                // When there is no document, or no matching request, "document" is an empty string
                // rather than an entity, so clients cannot assume an object.
                if (TCC.Count > 0 && document != null)
                {
                    more.Add("tcc", TCC);
                    more.Add("approvalDetails", approvalDetails);
                    more.Add("document", document);
                }
                else
                {
                    more.Add("tcc", TCC);
                    more.Add("approvalDetails", approvalDetails);
                    more.Add("document", "");
                }
                // Success is reported even when the request was not found; callers must check the
                // "tcc" list.
                response.Succeeded = true;
                response.Data = more;
                response.Succeeded = true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, "An error has occured on GetTCCModifiedRecordByTccId");
                response.Succeeded = false;
                response.Message = ex.Message;
            }
            return response;

        }
        /// <summary>
        /// Lists requests from the stored procedure. For non-admins it narrows them to the ones the
        /// caller has not yet acted on.
        /// </summary>
        public async Task<Response<List<TCCListDTO>>> GetTCCList()
        {
            try
            {

                // Throws when no approval configuration exists, and the catch then returns null.
                int moduleId = GetModuleId();
                var parameters = new DynamicParameters();
                parameters.Add("@ActionType", (int)StoreProcedureAction.GET);
                parameters.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                parameters.Add("@UserId", _authenticatedUserService.UserId);
                // RankId must parse as an integer, otherwise int.Parse throws and the method
                // returns null.
                parameters.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));
                parameters.Add("@ModuleId", moduleId);
                // The first call, with ActionType GET, returns the candidate list for this role,
                // user, rank and module.
                var result = _dapper.GetAll<TCCListDTO>($"{AssignedConstants.Sp_TCCModification}", parameters, commandType: System.Data.CommandType.StoredProcedure);
                var filteredResult = new List<TCCListDTO>();
                foreach (var item in result)
                {
                    // One query per listed request checks whether the caller already has an
                    // approval detail on it.
                    var Existinapprovals = _context.TCCApprovalDetail.Where(x => x.TCCId.Equals(item.TCCId)).ToList();
                    bool HasApprovedBefore = false;
                    foreach (var items in Existinapprovals)
                    {
                        if (items.UserId == _authenticatedUserService.UserId)
                        {
                            HasApprovedBefore = true;
                        }
                    }
                    if (!HasApprovedBefore)
                    {
                        // Adding an existing name to the same DynamicParameters replaces its
                        // value. Each iteration therefore reuses the object, sending ActionType
                        // ACTIONED_GET with the current TCCId.
                        parameters.Add("@ActionType", (int)StoreProcedureAction.ACTIONED_GET);
                        parameters.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                        parameters.Add("@UserId", _authenticatedUserService.UserId);
                        parameters.Add("@TCCId", item.TCCId);
                        parameters.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));
                        parameters.Add("@ModuleId", moduleId);
                        var results = _dapper.Get<TCCListDTO>($"{AssignedConstants.Sp_TCCModification}", parameters, commandType: System.Data.CommandType.StoredProcedure);
                        filteredResult.Add(results);
                    }
                }
                // The admin test compares the role name with the enum name exactly, so case
                // matters. An admin receives the unfiltered GET list rather than filteredResult.
                var isAdmin = _authenticatedUserService.RoleName == Enum.GetName(typeof(Roles), Roles.Admin);
                return ApplicationConstants.SuccessMessage(isAdmin ? result : filteredResult, "List retrieved");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                // Callers get null rather than a Response on any error.
                return null;
            }

        }
        
        /// <summary>
        /// Records one authorizer's decision on a Submitted request. The final approval also pushes
        /// the new business name to the external service.
        /// </summary>
        public async Task<object> ApproveDisapproveTCC(TCCApprovalDTO model)
        {
            // The transaction wraps every write below. Early returns leave without committing, and
            // disposing an uncommitted EF Core transaction rolls it back.
            using var transaction = _context.Database.BeginTransaction();
            try
            {
                var pendingRequest = _context.TCC.Where(x => x.TCCId.Equals(model.TCCId));
                var TCC = await pendingRequest.FirstOrDefaultAsync();
                if (TCC == null)
                {
                    return ApplicationConstants.FailureMessage($"Invalid TCC id {model.TCCId} provided");
                }
                else
                {
                    // A request that is Approved or Rejected has finished its life cycle and takes
                    // no further decisions.
                    if (TCC.IsApproved.Equals(true) || TCC.StatusId.Equals((int)ApprovalStatusEnum.Rejected))
                    {
                        if (TCC.StatusId.Equals((int)ApprovalStatusEnum.Approved) || TCC.StatusId.Equals((int)ApprovalStatusEnum.Rejected))
                        {
                            return ApplicationConstants.AlreadyExistMessage("Approval can't be processed, The TCC authorization request has completed its approval life cycle");
                        }
                    }
                    // Pending means ValidateTCC has not yet recorded all required checkers.
                    if (TCC.StatusId.Equals((int)ApprovalStatusEnum.Pending))
                    {
                        return ApplicationConstants.FailureMessage("Approval can't be processed, The TCC modification request is still awaiting its checkers");
                    }

                    var logUserId = _authenticatedUserService.UserId;
                    var createdBy = _indentitycontext.Users.FirstOrDefault(i => logUserId == i.Id);
                    // Example: with NoOfAuthorizersRequired 2 and CountOfAuthorized 1, this is the
                    // final approval and the change is posted. With CountOfAuthorized 0 the call
                    // falls to the else branch and only increments the count. Any rejection also
                    // falls to the else branch, whatever the count.
                    if ((TCC.CountOfAuthorized + 1) == TCC.NoOfAuthorizersRequired && model.IsApproved)
                    {
                        // ModifiedDetails holds the JSON written by CreateTCCEditRecord, whose
                        // BusinessType property supplies the value to send.
                        TCCPostDTO modifiedDetails = JsonSerializer.Deserialize<TCCPostDTO>(TCC.ModifiedDetails);
                        ExternalTCCPost post = new ExternalTCCPost();
                        post.TccNo = TCC.TCCNo;
                        post.BusinessName = modifiedDetails.BusinessType;
                        // The external update is sent before any local write, and rolling back the
                        // transaction does not undo it.
                        var res = await _httpClientHelperService.PostAsync<ExternalTCCPost,ExternalApiResponse>(ExternalLink.TCCServiceUrl + "Invoice/update-tcc-businessName", post);
                        if (res.Succeeded)
                        {
                            // A missing remark defaults to "Approve" on the final approval only,
                            // since the else branch demands one.
                            var approval = new TCCApprovalDetail
                            {
                                Comment = (model.Remark == null) ? "Approve" : model.Remark,
                                RoleName = _authenticatedUserService.RoleName,
                                TCCId = model.TCCId,
                                ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                                CreatedOn = DateTime.Now,
                                ActedUponOn = DateTime.Now,
                                CreatedBy = $"{createdBy.FirstName} {createdBy.LastName}",
                                UserId = _authenticatedUserService.UserId
                            };
                            await _context.TCCApprovalDetail.AddAsync(approval);
                            if (await _context.SaveChangesAsync() > 0)
                            {
                                var counter = TCC.CountOfAuthorized + 1;
                                // Holds here because the branch was entered on the same test. It
                                // stamps the request Approved with the approval time and the final
                                // count.
                                if (counter == TCC.NoOfAuthorizersRequired)
                                {
                                    TCC.CountOfAuthorized = counter;
                                    TCC.StatusId = (int)ApprovalStatusEnum.Approved;
                                    TCC.DateApproved = DateTime.Now;
                                    TCC.IsApproved = model.IsApproved;
                                    _context.TCC.Update(TCC);
                                }
                                await _context.SaveChangesAsync();
                                // Only the final approval writes an audit entry, and it is written
                                // before the commit.
                                await _auditrepository.CreateAudit(_authenticatedUserService.UserId, $"Approved a TCC modification request with Id: {TCC.TCCId}");
                                await transaction.CommitAsync();
                                return ApplicationConstants.SuccessMessage("Approval was successfully performed");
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
                            // The generic overload carries BadRequestStatusCode when the external
                            // service does not report success.
                            return ApplicationConstants.FailureMessage<int>(ApplicationConstants.BadRequestStatusCode, "bad request");
                        }

                    }
                    else
                    {
                        // Intermediate approvals and all rejections need a remark, and this return
                        // happens before any write.
                        if (string.IsNullOrEmpty(model.Remark))
                        {
                            return ApplicationConstants.FailureMessage("Comment must be provided to complete this action");
                        }
                        var approval = new TCCApprovalDetail
                        {
                            Comment = model.Remark,
                            RoleName = _authenticatedUserService.RoleName,
                            TCCId = model.TCCId,
                            ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                            CreatedOn = DateTime.Now,
                            ActedUponOn = DateTime.Now,
                            CreatedBy = $"{createdBy.FirstName} {createdBy.LastName}",
                            UserId = _authenticatedUserService.UserId
                        };
                        await _context.TCCApprovalDetail.AddAsync(approval);
                        await _context.SaveChangesAsync();
                        // CountOfAuthorized also rises on a rejection; it is the Rejected status
                        // that ends the workflow.
                        TCC.CountOfAuthorized += 1;
                        // Approvals before the last leave StatusId unchanged, so the request stays
                        // open for the next authorizer.
                        if (!model.IsApproved)
                        {
                            TCC.IsApproved = false;
                            TCC.StatusId = (int)ApprovalStatusEnum.Rejected;
                        }
                        _context.TCC.Update(TCC);
                        await _context.SaveChangesAsync();
                        await transaction.CommitAsync();
                        return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                    }

                    
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, "An error has occured on TCCRepository, ApprovedTCCModification");
                // The failure carries status 500 and the exception text, and the uncommitted
                // transaction is rolled back when disposed.
                return ApplicationConstants.FailureMessage<int>(500, ex.Message);
            }
        }
        /// <summary>
        /// Records one checker's sign-off. When the count reaches NoOfCheckersRequired, the request
        /// moves to Submitted and becomes open to authorizers.
        /// </summary>
        public async Task<Response<string>> ValidateTCC(TCCValidatorDTO model)
        {
            try
            {
                var pendingPayer = _context.TCC.Where(x => x.TCCId.Equals(model.TCCId));
                var payer = await pendingPayer.FirstOrDefaultAsync();
                if (payer == null)
                {
                    return ApplicationConstants.FailureMessage("No request exist with this PayerId");
                }
                // Once enough checkers have signed, further calls report success without writing
                // anything.
                if (payer.CountOfChecked.Equals(payer.NoOfCheckersRequired))
                {
                    return ApplicationConstants.SuccessMessage("Number of required checker has been completed", null);
                }

                var logUserId = _authenticatedUserService.UserId;
                var createdBy = _indentitycontext.Users.FirstOrDefault(i => logUserId == i.Id);
                var approval = new TCCApprovalDetail
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                    Comment = model.Comment,
                    TCCId = model.TCCId,
                    UserId = _authenticatedUserService.UserId,
                    CreatedBy = $"{createdBy.FirstName} {createdBy.LastName}",
                    RoleName = _authenticatedUserService.RoleName,
                    ActedUponOn = DateTime.Now
                };
                await _context.TCCApprovalDetail.AddAsync(approval);
                var saved = await _context.SaveChangesAsync();
                if (saved > 0)
                {
                    // Example: NoOfCheckersRequired 2 and CountOfChecked 0 give counter 1, which
                    // only increments. The next call gives 2, setting CountOfChecked to 2 and
                    // StatusId to Submitted.
                    var counter = payer.CountOfChecked + 1;
                    if (counter.Equals(payer.NoOfCheckersRequired))
                    {
                        payer.CountOfChecked = counter;
                        payer.StatusId = (int)ApprovalStatusEnum.Submitted;
                        _context.TCC.Update(payer);
                    }
                    else if (payer.CountOfChecked < payer.NoOfCheckersRequired)
                    {
                        payer.CountOfChecked = counter;
                        _context.TCC.Update(payer);
                    }
                    // No transaction is opened here, so the detail row and the counter update are
                    // saved by two separate calls.
                    await _context.SaveChangesAsync();
                    return ApplicationConstants.SuccessMessage("Success", null);
                }
                return ApplicationConstants.FailureMessage("An error has occured");
            }
            catch (Exception ex)
            {
                // Any exception, including a missing user row or a non-numeric RankId, yields null
                // instead of a response.
                Serilog.Log.Error(ex, $"Error occured while performing operation: {nameof(ValidateTCC)} Endpoint");
                return null;
            }
        }

        /// <summary>
        /// The history for one request comes from the stored procedure's GET_HISTORY action, and
        /// errors return null.
        /// </summary>
        public async Task<List<TCCApprovalDetailDTO>> GetTCCApprovalDetails(string tccId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@ActionType", (int)StoreProcedureAction.GET_HISTORY);
                parameters.Add("@TCCId", tccId);
                return _dapper.GetAll<TCCApprovalDetailDTO>($"{AssignedConstants.Sp_TCCModification}", parameters, commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }

        }
        /// <summary>
        /// Initiators see every Pending request plus the Submitted ones they created, matched on
        /// the "First Last" name. Any other role sees all Pending and Submitted requests.
        /// </summary>
        public async Task<object> GetPendingTCCRequest()
        {
            try
            {
                var logUserId = _authenticatedUserService.UserId;
                var person = _indentitycontext.Users.FirstOrDefault(i => logUserId == i.Id);
                var fullName = $"{person.FirstName} {person.LastName}";
                var role = _authenticatedUserService.RoleName;
                IQueryable<Domain.Entities.Modification.TCC> filter;
                // Role comparison here ignores case, unlike the admin check in GetTCCList.
                if (role.ToLower() == "initiator")
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Pending || (t.StatusId == (int)ApprovalStatusEnum.Submitted && t.CreatedBy == fullName));
                }
                else
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Pending || (t.StatusId == (int)ApprovalStatusEnum.Submitted));
                }
                
                // status is the enum member name, e.g. "Pending".
                var result = await filter.Select(t => new
                {
                    TCCId = t.TCCId,
                    TCCNo = t.TCCNo,
                    ExistingDetails = t.ExistingDetails,
                    ModifiedDetails = t.ModifiedDetails,
                    ModifiedField = t.ModifiedField,
                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                    requestedBy = t.CreatedBy,
                    requestedOn = t.CreatedOn,

                }).ToListAsync();
                // An empty list still counts as success, with the message "No record found".
                return ApplicationConstants.SuccessMessage<object>(result, result.Count() > 0 ? "List retrieved" : "No record found");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }

        }
        /// <summary>
        /// Lists Approved requests, limited to the caller's own for initiators, each paired with
        /// its latest approval detail as approver and approval time.
        /// </summary>
        public async Task<object> GetApprovedTCCRequest()
        {
            try
            {
                var logUserId = _authenticatedUserService.UserId;
                var person = _indentitycontext.Users.FirstOrDefault(i => logUserId == i.Id);
                var fullName = $"{person.FirstName} {person.LastName}";
                var role = _authenticatedUserService.RoleName;
                IQueryable<Domain.Entities.Modification.TCC> filter;
                if (role.ToLower() == "initiator")
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved && t.CreatedBy == fullName);
                }
                else
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Approved);
                }
                
                // The inner join yields one row per approval detail, so an Approved request with
                // no detail is dropped.
                var queryData = from t in filter
                                join d in _context.TCCApprovalDetail on t.TCCId equals d.TCCId
                                select new
                                {
                                    TCCId = t.TCCId,
                                    TCCNo = t.TCCNo,
                                    ExistingDetails = t.ExistingDetails,
                                    ModifiedDetails = t.ModifiedDetails,
                                    ModifiedField = t.ModifiedField,
                                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                                    requestedBy = t.CreatedBy,
                                    dateRequested = t.CreatedOn,
                                    approvedOn = d.ActedUponOn,
                                    approvedBy = d.CreatedBy
                                };
                var resultData = await queryData.ToListAsync();
                // Example: details at 10:00 by A and 11:00 by B give one row, with approvedBy B
                // and approvedOn 11:00.
                var finalResult = resultData.GroupBy(x => x.TCCId).Select(y => y.OrderByDescending(d => d.approvedOn).First()).Distinct().ToList();
                return ApplicationConstants.SuccessMessage<object>(finalResult, finalResult.Count() > 0 ? "List retrieved" : "No record found");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }

        }
        /// <summary>
        /// Works like GetApprovedTCCRequest for Rejected requests and adds the request's Reason.
        /// </summary>
        public async Task<object> GetRejectedTCCRequest()
        {
            try
            {
                var logUserId = _authenticatedUserService.UserId;
                var person = _indentitycontext.Users.FirstOrDefault(i => logUserId == i.Id);
                var fullName = $"{person.FirstName} {person.LastName}";
                var role = _authenticatedUserService.RoleName;
                IQueryable<Domain.Entities.Modification.TCC> filter;
                if (role.ToLower() == "initiator")
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected && t.CreatedBy == fullName);
                }
                else
                {
                    filter = _context.TCC.Where(t => t.StatusId == (int)ApprovalStatusEnum.Rejected);
                }
                
                var queryData = from t in filter
                                join d in _context.TCCApprovalDetail on t.TCCId equals d.TCCId
                                select new
                                {
                                    TCCId = t.TCCId,
                                    TCCNo = t.TCCNo,
                                    ExistingDetails = t.ExistingDetails,
                                    ModifiedDetails = t.ModifiedDetails,
                                    ModifiedField = t.ModifiedField,
                                    status = ((ApprovalStatusEnum)t.StatusId).ToString(),
                                    requestedBy = t.CreatedBy,
                                    dateRequested = t.CreatedOn,
                                    Reason = t.Reason,
                                    disapprovedOn = d.ActedUponOn,
                                    disapprovedBy = d.CreatedBy
                                };
                var resultData = await queryData.ToListAsync();
                // disapprovedBy is whoever wrote the latest detail. ApproveDisapproveTCC accepts
                // no decisions after a rejection.
                var finalResult = resultData.GroupBy(x => x.TCCId).Select(y => y.OrderByDescending(d => d.disapprovedOn).First()).Distinct().ToList();
                return ApplicationConstants.SuccessMessage<object>(finalResult, finalResult.Count() > 0 ? "List retrieved" : "No record found");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error occured while performing operation");
                return null;
            }

        }

        /// <summary>
        /// Returns the module id of the Modification approval configuration. With no configuration,
        /// moduleInfo is null and reading ModuleId throws.
        /// </summary>
        private int GetModuleId()
        {
            var moduleInfo = _context.ModuleApprovalConfig
                    .Join(_context.Module,
                        c => c.ModuleId,
                        m => m.ModuleId,
                        (c, m) => new
                        {
                            Code = m.Code,
                            ModuleId = m.ModuleId,
                            ModuleApprovalId = c.ModuleApprovalId,
                            NoOfAuthorizersRequired = c.NoOfAuthorizersRequired,
                            NoOfCheckersRequired = c.NoOfCheckersRequired,
                            IsApprovalSequence = c.IsApprovalSequence,
                        })
                    .FirstOrDefault(c => c.Code == _modulecode.Modification);
            return moduleInfo.ModuleId;
        }
    }
}
