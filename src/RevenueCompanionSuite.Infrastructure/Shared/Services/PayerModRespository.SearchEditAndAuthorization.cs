/*
 * Handles payer modification requests: looking up a payer by UTIN locally or through the external
 * payer service, storing an edit request that keeps the existing and modified details as text,
 * listing open requests for the current user, and recording authorizations. CreatePayerEditRecord
 * creates a request, GetPayerList shows it to reviewers, and ApproveDisapprovePayer moves it along
 * by counting authorizations on the Payer row and writing one PayerApprovalDetail per action.
 * GetPayerList reads those detail rows to hide requests the current user already acted on. On the
 * final approving authorization, the merged details are posted to the external payer service
 * before local status changes are saved and committed.
 */
using Dapper;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using System.Text.RegularExpressions;
using AutoMapper;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.Modification;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class PayerModRespository : IPayerModRespository
    {
        private readonly ILogger<string> _logger;
        /// <summary>
        /// Default connection string, read once from the options in the constructor.
        /// </summary>
        private string constring;
        private readonly IOptions<ConnectionStrings> myconnectionString;
        private readonly IAuthenticatedUserService _authenticatedUser;
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        private readonly ApplicationDbContext _context;
        private readonly IdentityContext _indentitycontext;
        private readonly RegistrationContext _registrationContext;
        private readonly IHttpClientHelperService _httpClientHelperService;
        /// <summary>
        /// External service base addresses. PayerServiceUrl is joined directly to each route below
        /// with no separator added, so it must carry its own trailing slash.
        /// </summary>
        public ExternalLinks ExternalLink { get; }

        private readonly IAuthenticatedUserService _authenticatedUserService;
        /// <summary>
        /// User id captured once at construction, so it reflects the user of the scope this
        /// repository was created in.
        /// </summary>
        private readonly string _caller;

        private ModuleCode _modulecode { get; }
        private readonly IAuditRepository _auditrepository;

        /// <summary>
        /// Takes every dependency from injection and reads option values once. The same
        /// user-service type arrives twice, and the methods shown read from
        /// authenticatedUserService.
        /// </summary>
        public PayerModRespository(ILogger<string> logger, IOptions<ConnectionStrings> connectionString, IMapper mapper, IDapper dapper, ApplicationDbContext context, IOptions<ModuleCode> modulecode, RegistrationContext registrationContext, IHttpClientHelperService httpClientHelperService, IOptions<ExternalLinks> externalLink, IAuthenticatedUserService authenticatedUser, IAuthenticatedUserService authenticatedUserService, IAuditRepository auditrepository, IdentityContext indentitycontext)
        {
            _logger = logger;
            myconnectionString = connectionString;
            _mapper = mapper;
            _dapper = dapper;
            _context = context;
            _registrationContext = registrationContext;
            constring = myconnectionString.Value.DefaultConnection;
            _httpClientHelperService = httpClientHelperService;
            ExternalLink = externalLink.Value;
            _authenticatedUser = authenticatedUser;
            _authenticatedUserService = authenticatedUserService;
            _caller = _authenticatedUserService.UserId;
            _modulecode = modulecode.Value;
            _auditrepository = auditrepository;
            _indentitycontext = indentitycontext;
        }

        /// <summary>
        /// Looks up the payer view by exact UTIN in the registration database and maps the first
        /// row to SearchPayerDTO. A missing row gives a not-found response with null data; any
        /// exception is logged and rethrown.
        /// </summary>
        public async Task<Response<SearchPayerDTO>> SearchPayer(string utin)
        {
            try
            {
                var record = await _registrationContext.vwPayerInfo.Where(x => x.UTIN == utin).FirstOrDefaultAsync();
                if (record == null)
                {
                    return ApplicationConstants.NotFoundMessage<SearchPayerDTO>(null, "Record Not Found for searched UTIN");
                }
                return ApplicationConstants.SuccessMessage(_mapper.Map<SearchPayerDTO>(record), "successful");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occurred on PayerModRespository, SearchPayer");
                throw;
            }

        }
        /// <summary>
        /// Fetches payer details from the external payer service, placing the UTIN into the query
        /// string as given. Any exception becomes an unsuccessful response with status 500 and the
        /// exception message, so this method does not throw.
        /// </summary>
        public async Task<ExternalApiResponse> GetPayerDetailByUtin(string utin)
        {
            ExternalApiResponse apiResponse = new ExternalApiResponse();
            try
            {
                apiResponse = await _httpClientHelperService.GetAsync<SearchPayerDTO, ExternalApiResponse>($"{ExternalLink.PayerServiceUrl}PayerRegistration/fetch-payer-detail?utin={utin}");
            }
            catch (Exception ex)
            {
                apiResponse = new ExternalApiResponse()
                {
                    Data = null,
                    Message = ex.Message,
                    Succeeded = false,
                    StatusCode = 500
                };
            }

            return apiResponse;
        }
        /// <summary>
        /// Validates an edit request and stores it as a new Payer row holding both the existing and
        /// modified details as text. Validation failures return status 402 messages; any exception
        /// returns status 500 with its message.
        /// </summary>
        public async Task<Response<string>> CreatePayerEditRecord(PayerDTO payer)
        {
            try
            {
                if (payer == null)
                {
                    return ApplicationConstants.FailureMessage<string>(402, "No record provided");
                }
                if (payer.PayerId == null)
                {
                    return ApplicationConstants.FailureMessage<string>(402, "PayerId required");
                }

                // Finds an earlier request on the same external payer that is neither approved nor
                // rejected, meaning it is still pending. Only one open request is allowed, but
                // this check is applied after the field validations below.
                var data = await _context.Payer.Where(x => x.ExternalPayerId == payer.PayerId && x.StatusId != (int)StatusCode.Approved && x.StatusId != (int)StatusCode.Rejected).OrderByDescending(x => x.ExternalPayerId).FirstOrDefaultAsync();

                // A branch id of zero is stored as null, so the serialized existing details carry
                // no branch instead of branch 0.
                if (payer.ExistingData.BankBranchId == 0)
                {
                    payer.ExistingData.BankBranchId = null;
                }

                //validations 
                if (!payer.ExistingData.RevenueOffice.Equals(payer.ModifiedData.RevenueOffice) && payer.ModifiedData.RevenueOffice != null)
                {
                    return ApplicationConstants.FailureMessage<string>(402, "Revenue Office cannot be changed");
                }
                if (!payer.ExistingData.JtbTin.Equals(payer.ModifiedData.JtbTin) && payer.ModifiedData.JtbTin != null)
                {
                    return ApplicationConstants.FailureMessage<string>(402, "JTB Tin cannot be changed");
                }

                if (data != null)
                {
                    return ApplicationConstants.FailureMessage<string>(402, "You must Approve a request before creating a new one.");
                }

                // Individuals have no parent flag. The literal text null is stored, and
                // ApproveDisapprovePayer maps it back to false before converting it to a boolean.
                if (payer.PayerType == "Ind")
                {
                    payer.ModifiedData.IsParent = "null";
                }

                // Status, approval flag and required checker and authorizer counts come from the
                // caller. ApproveDisapprovePayer parses both detail strings with JsonSerializer,
                // so each ToString must yield JSON matching PayerEditRecord and PayerRecord.
                var payerRecord = new Payer
                {
                    PayerType = payer.PayerType,
                    PayerUtin = payer.PayerUtin,
                    StatusId = payer.StatusId,
                    IsApproved = payer.IsApproved,
                    NoOfCheckersRequired = payer.NoOfCheckersRequired,
                    NoOfAuthorizersRequired = payer.NoOfAuthorizersRequired,
                    ModifiedDetails = payer.ModifiedData.ToString(),
                    ExistingDetails = payer.ExistingData.ToString(),
                    ActionType = payer.ActionType,
                    ExternalPayerId = payer.PayerId
                };

                await _context.Payer.AddAsync(payerRecord);
                await _context.SaveChangesAsync();
                // The id is read after SaveChangesAsync, once the database has assigned it.
                return ApplicationConstants.SuccessMessage(payerRecord.Id.ToString());

            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on PayerRepository, CreatePayerEditRecord");
                return ApplicationConstants.FailureMessage<string>(500, e.Message);
            }

        }

        private bool IsValidEmail(string email)
        {
            string pattern = @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,}$";
            return Regex.IsMatch(email, pattern);
        }

        /// <summary>
        /// Returns every stored Payer row, unfiltered. A failure is logged and reported as
        /// unsuccessful with the exception message rather than thrown.
        /// </summary>
        public async Task<Response<object>> GetPayerModifiedRecord()
        {
            var response = new Response<object>();

            try
            {
                var records = await _context.Payer.ToListAsync();
                response.Succeeded = true;
                response.Data = records;
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on GetPayerModifiedRecord");
                response.Succeeded = false;
                response.Message = e.Message;
            }
            return response;
        }
        /// <summary>
        /// Returns the first Payer row with this PayerId, queried synchronously. When none matches,
        /// the response still succeeds with null data.
        /// </summary>
        public async Task<Response<object>> GetPayerModifiedRecordByPayerId(string payerId)
        {
            var response = new Response<object>();
            try
            {
                var payer = _context.Payer.Where(x => x.PayerId == payerId).FirstOrDefault();
                response.Succeeded = true;
                response.Data = payer;
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on GetPayerModifiedRecordByPayerId");
                response.Succeeded = false;
                response.Message = e.Message;
            }
            return response;
        }

        /// <summary>
        /// Works in two passes over the stored procedure. Action type 1 returns candidates for the
        /// user's role, id, rank and module. Each candidate the user has not yet acted on is then
        /// fetched again with action type 2 and collected. Admins get the first-pass list
        /// unchanged; everyone else gets the filtered one.
        /// </summary>
        public async Task<Response<List<PayerListDTO>>> GetPayerList()
        {
            try
            {

                int ModuleId = GetModuleId();
                var param = new DynamicParameters();

                param.Add("@ActionType", 1);
                // The role name is lower-cased for the procedure, while the admin test below uses
                // it as stored. RankId must parse as an integer, or int.Parse throws and the catch
                // returns status 500.
                param.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                param.Add("@UserId", _authenticatedUserService.UserId);
                param.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));
                param.Add("@ModuleId", ModuleId);

                var response = _dapper.GetAll<PayerListDTO>(AssignedConstants.Sp_PayerModification,
                      param,
                      commandType: CommandType.StoredProcedure);

                var result = new List<PayerListDTO>();
                foreach (var item in response)
                {
                    // One query per candidate, reading every authorization already recorded for
                    // that payer.
                    var approvalDetails = await _context.PayerApprovalDetail
                   .Where(x => x.PayerId.Equals(item.PayerId))
                   .ToListAsync();

                    // The user has acted when any detail carries their user id, and such
                    // candidates are left out. ToListAsync returns an empty list, not null, when
                    // there are no details.
                    var hasAuthorized = false;
                    if (approvalDetails != null)
                    {
                        foreach (var detail in approvalDetails)
                        {
                            if (detail.UserId == _authenticatedUserService.UserId)
                            {
                                hasAuthorized = true;
                            }
                        }
                    }

                    if (hasAuthorized == false)
                    {
                        // DynamicParameters replaces a value added again under the same name. The
                        // shared set therefore switches to action type 2 and carries this
                        // candidate's PayerId, overwriting the previous one.
                        param.Add("@ActionType", 2);
                        param.Add("@RoleName", _authenticatedUserService.RoleName.ToLower());
                        param.Add("@UserId", _authenticatedUserService.UserId);
                        param.Add("@PayerId", item.PayerId);
                        param.Add("@UserRankId", int.Parse(_authenticatedUserService.RankId));
                        param.Add("@ModuleId", ModuleId);

                        var records = _dapper.Get<PayerListDTO>(AssignedConstants.Sp_PayerModification,
                              param,
                              commandType: CommandType.StoredProcedure);

                        result.Add(records);
                    }
                }

                // A case-sensitive match against the Admin name of Roles. For admins, the
                // per-candidate lookups above still run, but their result is discarded.
                if (_authenticatedUserService.RoleName == Enum.GetName(typeof(Roles), Roles.Admin)) { 
                    return ApplicationConstants.SuccessMessage(response, "List retrieved");
                }
                    
                return ApplicationConstants.SuccessMessage(result, "List retrieved");
            }
            catch (Exception errors)
            {
                Log.Error(errors, "Error occurred while performing operation");
                return ApplicationConstants.FailureMessage<List<PayerListDTO>>(500, errors.Message);
            }

        }


        /// <summary>
        /// Records one authorization inside a database transaction, once all required checkers are
        /// recorded. An approval that brings the authorized count to the required number merges the
        /// edits over the existing details and posts them to the external service; only if that
        /// succeeds is the request stored as approved. Any other action needs a remark, is stored,
        /// raises the count, and rejects the request if it is a disapproval.
        /// </summary>
        public async Task<object> ApproveDisapprovePayer(PayerApprovalDTO model)
        {
            using (IDbContextTransaction transaction = _context.Database.BeginTransaction())
            {
                try
                {

                    // Any return before a commit leaves the transaction uncommitted, and disposing
                    // it at the end of the using block discards it.
                    var payer = await _context.Payer.Where(x => x.PayerId.Equals(model.PayerId)).FirstOrDefaultAsync();
                    if (payer == null)
                    {
                        return ApplicationConstants.FailureMessage("Invalid payer id " + model.PayerId + " provided");
                    }
                    
                    // Example: with two checkers required and one recorded, authorization is
                    // refused until the second check is stored.
                    if (payer.NoOfCheckersRequired != payer.CountOfChecked)
                    {
                        return ApplicationConstants.AlreadyExistMessage("You can't authorize this request, it has to be validated first!");
                    }
                    // A request is treated as finished only when its status is already Approved or
                    // Rejected. The outer test lets it in when IsApproved is set or the status is
                    // Rejected; the inner test then requires one of those two statuses.
                    if (payer.IsApproved.Equals(true) || payer.StatusId.Equals((int)StatusCode.Rejected))
                    {
                        if (payer.StatusId.Equals((int)StatusCode.Approved) || payer.StatusId.Equals((int)StatusCode.Rejected))
                        {
                            return ApplicationConstants.AlreadyExistMessage("Approval can't be processed, The Payer authorization request has completed its approval life cycle");
                        }
                    }
                    var userId = _authenticatedUserService.UserId;
                    ApplicationUser createdBy = _indentitycontext.Users.FirstOrDefault(i => userId == i.Id);

                    // Example: with two authorizers required and one recorded, an approval gives 1
                    // + 1 = 2 and enters here; with none recorded it goes to the else branch. A
                    // disapproval always takes the else branch.
                    if (payer.CountOfAuthorized + 1 == payer.NoOfAuthorizersRequired && model.IsApproved)
                    {
                        ExternalPayerDTO updatePayerInfo = new ExternalPayerDTO();
                        ExternalPayerAgentDTO updateAgentInfo = new ExternalPayerAgentDTO();

                        var EditNotApprovedData = JsonSerializer.Deserialize<PayerEditRecord>(payer.ModifiedDetails);
                        var OldApprovedData = JsonSerializer.Deserialize<PayerRecord>(payer.ExistingDetails);

                        // Replaces the literal null stored for individuals so that
                        // Convert.ToBoolean on IsParent below gets a parsable value.
                        if (OldApprovedData.IsParent == "null")
                        {
                            OldApprovedData.IsParent = "false";
                        }

                        ExternalApiResponse apiResponse = new ExternalApiResponse();

                        // Text fields take the edited value when it is not null and the existing
                        // one otherwise. Numeric ids treat zero as unchanged, and the UTIN always
                        // comes from the stored request.
                        if (payer.PayerType.Equals("Ind"))
                        {
                            updatePayerInfo.FirstName = EditNotApprovedData.FirstName != null ? EditNotApprovedData.FirstName : OldApprovedData.FirstName;
                            updatePayerInfo.Surname = EditNotApprovedData.Surname != null ? EditNotApprovedData.Surname : OldApprovedData.Surname;
                            updatePayerInfo.OtherName = EditNotApprovedData.OtherName != null ? EditNotApprovedData.OtherName : OldApprovedData.OtherName;
                            updatePayerInfo.Address = EditNotApprovedData.Address != null ? EditNotApprovedData.Address : OldApprovedData.Address;
                            updatePayerInfo.Email = EditNotApprovedData.Email != null ? EditNotApprovedData.Email : OldApprovedData.Email;
                            updatePayerInfo.Utin = payer.PayerUtin;
                            updatePayerInfo.CourtesyTitle = EditNotApprovedData.CourtesyTitle != null ? EditNotApprovedData.CourtesyTitle : OldApprovedData.CourtesyTitle;
                            updatePayerInfo.RevenueOfficeID = EditNotApprovedData.RevenueOfficeID != 0 ? Convert.ToString(EditNotApprovedData.RevenueOfficeID) : OldApprovedData.RevenueOfficeID;
                            // Uses the edited business type when it differs from the existing one,
                            // otherwise the existing one, converted to int either way.
                            updatePayerInfo.BusinessTypeId = EditNotApprovedData.BusinessTypeId != OldApprovedData.BusinessTypeId ? Convert.ToInt32(EditNotApprovedData.BusinessTypeId) : Convert.ToInt32(OldApprovedData.BusinessTypeId);
                            updatePayerInfo.LgaId = EditNotApprovedData.LgaId != 0 ? EditNotApprovedData.LgaId : OldApprovedData.LgaId;
                            updatePayerInfo.TownId = EditNotApprovedData.TownId != 0 ? EditNotApprovedData.TownId : Convert.ToInt32(OldApprovedData.TownId);
                            updatePayerInfo.PhoneNumber = EditNotApprovedData.TelephoneNumber != null ? EditNotApprovedData.TelephoneNumber : OldApprovedData.TelephoneNumber;
                            updatePayerInfo.JTBTin = EditNotApprovedData.JtbTin != null ? EditNotApprovedData.JtbTin : OldApprovedData.JtbTin;

                            apiResponse = await _httpClientHelperService.PostAsync<ExternalPayerDTO, ExternalApiResponse>(ExternalLink.PayerServiceUrl + "PayerRegistration/update-payer-details", updatePayerInfo);
                        }
                        else
                        {
                            updateAgentInfo.CompanyName = EditNotApprovedData.PayerName != null ? EditNotApprovedData.PayerName : OldApprovedData.PayerName;
                            updateAgentInfo.PayerUtin = payer.PayerUtin;
                            updateAgentInfo.CompanyAddress = EditNotApprovedData.Address != null ? EditNotApprovedData.Address : OldApprovedData.Address;
                            // The CAC registration number is always the existing value.
                            updateAgentInfo.CacRegNumber = OldApprovedData.CacNumber;
                            updateAgentInfo.ContactPhoneNo = EditNotApprovedData.TelephoneNumber != null ? EditNotApprovedData.TelephoneNumber : OldApprovedData.TelephoneNumber;
                            updateAgentInfo.RevenueOfficeID = EditNotApprovedData.RevenueOfficeID != 0 ? Convert.ToString(EditNotApprovedData.RevenueOfficeID) : OldApprovedData.RevenueOfficeID;
                            updateAgentInfo.ContactName = EditNotApprovedData.ContactName != null ? EditNotApprovedData.ContactName : OldApprovedData.ContactName;
                            updateAgentInfo.ContactEmail = EditNotApprovedData.ContactPersonEmail != null ? EditNotApprovedData.ContactPersonEmail : OldApprovedData.ContactPersonEmail;
                            updateAgentInfo.IsParent = EditNotApprovedData.IsParent != Convert.ToBoolean(OldApprovedData.IsParent) ? EditNotApprovedData.IsParent : Convert.ToBoolean(OldApprovedData.IsParent);
                            updateAgentInfo.BusinessTypeId = EditNotApprovedData.BusinessTypeId != OldApprovedData.BusinessTypeId ? Convert.ToInt32(EditNotApprovedData.BusinessTypeId) : Convert.ToInt32(OldApprovedData.BusinessTypeId);
                            updateAgentInfo.OperationalLgaId = EditNotApprovedData.LgaId != 0 ? EditNotApprovedData.LgaId : OldApprovedData.LgaId;
                            updateAgentInfo.TownId = EditNotApprovedData.TownId != 0 ? EditNotApprovedData.TownId : Convert.ToInt32(OldApprovedData.TownId);
                            updateAgentInfo.JTBTIN = EditNotApprovedData.JtbTin != null ? EditNotApprovedData.JtbTin : OldApprovedData.JtbTin;
                            apiResponse = await _httpClientHelperService.PostAsync<ExternalPayerAgentDTO, ExternalApiResponse>(ExternalLink.PayerServiceUrl + "PayerRegistration/update-agent-details", updateAgentInfo);

                        }

                        // The external update is not part of the database transaction, so a
                        // rollback after this point cannot undo it.
                        if (apiResponse.Succeeded)
                        {
                            // A missing remark is recorded as Approve here, whereas the other
                            // branch requires a remark.
                            var payerPayerApprovalDetail = new PayerApprovalDetail()
                            {
                                Comment = model.Remark == null ? "Approve" : model.Remark,
                                RoleName = _authenticatedUserService.RoleName,
                                PayerId = model.PayerId,
                                ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                                CreatedOn = DateTime.Now,
                                ActedUponOn = DateTime.Now,
                                CreatedBy = createdBy.FirstName + " " + createdBy.LastName,
                                UserId = _authenticatedUserService.UserId
                            };

                            await _context.PayerApprovalDetail.AddAsync(payerPayerApprovalDetail);

                            var writeRequest = await _context.SaveChangesAsync();

                            // SaveChangesAsync returns the number of rows written. Zero means the
                            // approval detail was not stored, so the transaction is rolled back.
                            if (writeRequest > 0)
                            {
                                var count = payer.CountOfAuthorized + 1;

                                // Repeats the condition that opened this branch, since payer has
                                // not changed in between, so the counters and status are set here.
                                if (count == payer.NoOfAuthorizersRequired)
                                {
                                    payer.CountOfAuthorized = count;
                                    payer.StatusId = (int)StatusCode.Approved;
                                    payer.DateApproved = DateTime.Now;
                                    payer.IsApproved = model.IsApproved;

                                    _context.Payer.Update(payer);
                                }

                                await _context.SaveChangesAsync();

                                // The audit entry is written before the commit, so a failure here
                                // leaves the transaction uncommitted.
                                await _auditrepository.CreateAudit(_authenticatedUserService.UserId, "Approved a payer modification request with Id: " + payer.PayerId);
                                await transaction.CommitAsync();

                                return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                            }
                            else
                            {
                                await transaction.RollbackAsync();
                                return ApplicationConstants.FailureMessage("An error occurred while processing your request, please try again.");
                            }
                        }
                        else
                        {
                            await transaction.RollbackAsync();
                            // Passes the external service's message back with the bad request
                            // status.
                            return ApplicationConstants.FailureMessage<int>(ApplicationConstants.BadRequestStatusCode, apiResponse.Message);
                        }
                    }
                    else
                    {
                        // Every intermediate approval and every disapproval needs a non-empty
                        // remark.
                        if (String.IsNullOrEmpty(model.Remark)) { 
                            return ApplicationConstants.FailureMessage("Comment must be provided to complete this action");
                        }

                        var payerPayerApprovalDetail = new PayerApprovalDetail()
                        {
                            Comment = model.Remark,
                            RoleName = _authenticatedUserService.RoleName,
                            PayerId = model.PayerId,
                            ApprovalRankingId = int.Parse(_authenticatedUserService.RankId),
                            CreatedOn = DateTime.Now,
                            ActedUponOn = DateTime.Now,
                            CreatedBy = createdBy.FirstName + " " + createdBy.LastName,
                            UserId = _authenticatedUserService.UserId
                        };

                        await _context.PayerApprovalDetail.AddAsync(payerPayerApprovalDetail);
                        await _context.SaveChangesAsync();


                        // The count rises for disapprovals too. Only a disapproval sets Rejected,
                        // which the finished-request check above then recognises.
                        var count = payer.CountOfAuthorized + 1;
                        payer.CountOfAuthorized = count;
                        if (!model.IsApproved)
                        {
                            payer.IsApproved = false;
                            payer.StatusId = (int)StatusCode.Rejected;
                        }

                        _context.Payer.Update(payer);
                        await _context.SaveChangesAsync();

                        await transaction.CommitAsync();

                        return ApplicationConstants.SuccessMessage("Approval was successfully performed");
                    }
                }
                catch (Exception e)
                {
                    // The transaction is not committed on this path, so the using block discards
                    // any uncommitted work before the 500 response is returned.
                    Log.Error(e.Message, "An error has occurred on PayerRepository, ApprovedPayerModification");
                    return ApplicationConstants.FailureMessage<int>(500, e.Message);
                }
            }
        }

    }
}
