/*
 * Tracks agency and revenue requests from creation to a single approve-or-disapprove decision,
 * storing everything through one Entity Framework context. Create methods copy the approval
 * settings of the configured module onto a new request, save it with IsApproved unset, email a
 * configured super-admin address and write an audit line. Update, soft-delete and restore methods
 * change a row while it is not approved. ApproveRevenueAgency is the only method here that sets
 * IsApproved: it registers a pending request with the remote split-payment service, then marks it
 * approved locally. Supporting documents and IPSA details are child rows, written in the same
 * transaction as their parent.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.AgencyRevenue;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Exceptions;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.AgentRevenue;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Newtonsoft.Json;
using Serilog;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System.Security.Cryptography;
using IPSRequest = RevenueCompanionSuite.Domain.Entities.AgentRevenue.IPSARequest;


namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Most mutating methods follow the same shape: load by id, check the approval state, change
    /// fields, save, and turn the row count from SaveChangesAsync into a success or failure
    /// response. The create, update, delete and restore methods also catch exceptions, log them and
    /// return a failure response.
    /// </summary>
    public class AgencyRevenueRepository : IAgencyRevenueRepository
    {
        /// <summary>
        /// Every query and save in this class uses this context. Transactions are opened on its
        /// Database property, so each SaveChangesAsync call inside one of the using blocks below
        /// joins that transaction until it is committed or rolled back.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private readonly IDapper _dapper;
        /// <summary>
        /// Supplies the current user's id, which is stored as CreatedBy, UpdatedBy or DeletedBy and
        /// passed as the actor of every audit entry.
        /// </summary>
        private readonly IAuthenticatedUserService _authenticatedUser;
        /// <summary>
        /// Used only by ApproveRevenueAgency to post agencies and revenues to the split-payment
        /// service. A null result from PostAsync is reported as the remote server giving no
        /// response.
        /// </summary>
        private readonly IHttpClientHelperService _httpClientHelperService;
        /// <summary>
        /// Used only by the two list methods, to turn each stored CreatedBy user id into a display
        /// name.
        /// </summary>
        private readonly IAccountService _accountService;
        /// <summary>
        /// Sends the approval notice when a new agency or revenue is created. Revenue transfers,
        /// updates, deletes and approval decisions send no email.
        /// </summary>
        private readonly IEmailService _emailService;
        /// <summary>
        /// Receives a text audit line after each successful create, update, delete, restore or
        /// approval decision. Document deletion writes no audit line.
        /// </summary>
        private readonly IAuditRepository _auditRepository;

        /// <summary>
        /// AgencyCreation and RevenueCreation pick the module approval row for each kind of
        /// request, and MerchantCode is stamped onto every new agency and revenue.
        /// </summary>
        private ModuleCode _modulecode { get; set; }

        /// <summary>
        /// Read for the super-admin address under APICredentials, and for the split-payment base
        /// URL and endpoint paths under ExternalLinks.
        /// </summary>
        public IConfiguration _config { get; }


        /// <summary>
        /// Only stores the injected services. The options value is read once here and kept for the
        /// life of this instance.
        /// </summary>
        public AgencyRevenueRepository(IOptions<ModuleCode> modulecode, ApplicationDbContext context, IAuthenticatedUserService authenticatedUser,
            IDapper dapper, IConfiguration configuration, IHttpClientHelperService httpClientHelperService, IAccountService accountService,
            IEmailService emailService, IAuditRepository auditRepository)
        {
            _modulecode = modulecode.Value;
            _context = context;
            _authenticatedUser = authenticatedUser;
            _dapper = dapper;
            _config = configuration;
            _httpClientHelperService = httpClientHelperService;
            _accountService = accountService;
            _emailService = emailService;
            _auditRepository = auditRepository;
        }

        #region Agency
        /// <summary>
        /// Every outcome is a response object rather than an exception: a missing module setup, an
        /// insert that writes no rows, or a thrown exception all give a failure response. Success
        /// is returned only after the commit and the audit entry.
        /// </summary>
        public async Task<Response<string>> CreateAgency(CreateAgencyDto request)
        {
            try
            {


                // The module code from configuration picks which approval setup applies; without a
                // matching ModuleApprovalConfig row the agency cannot be created at all.
                var moduleApproval = await _context.ModuleApprovalConfig
                    .Join(_context.Module,
                        c => c.ModuleId,
                        m => m.ModuleId,
                        (c, m) => new { m.Code, c.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence })
                    .FirstOrDefaultAsync(c => c.Code == _modulecode.AgencyCreation);

                if (moduleApproval == null)
                {
                    return ApplicationConstants.FailureMessage("Kindly complete module setup for the agency registration");
                }

                // New agencies start with IsApproved unset, which the listing and approval methods
                // treat as pending; both approval counters start at zero.
                AgencyRequest agencyRequest = new AgencyRequest()
                {
                    AgencyName = request.AgencyName,
                    AgencyCode = request.AgencyCode,
                    NoOfAuthorizersRequired = moduleApproval.NoOfAuthorizersRequired,
                    NoOfCheckersRequired = moduleApproval.NoOfCheckersRequired,
                    CreatedBy = _authenticatedUser.UserId,
                    ModuleApprovalId = moduleApproval.ModuleApprovalId,
                    CreatedOn = DateTime.Now,
                    IsExternalParty = request.IsExternalParty,
                    Mode = request.Mode.ToString(),
                    MerchantCode = _modulecode.MerchantCode,
                    CountOfAuthorized = 0,
                    CountOfChecked = 0,
                    ShortName = request.ShortName,

                };
                // The recipient is read from configuration on every call; it does not come from
                // the module approval setup found above.
                string registrarEmail = _config.GetSection("APICredentials")["SuperAdminEmail"];
                // The notice is a fixed HTML body that names no agency, so the admin has to open
                // the application to see which request is pending.
                string emailBody = "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n</head>\r\n<body>\r\n\r\n<p>Dear Admin,</p>\r\n\r\n<p>Kindly login to Revenue Companion Suite to approve the pending agency.</p>\r\n\r\nWarm Regards\r\n\r\n</body>\r\n</html>\r\n";
                // The agency row and its documents are saved in one transaction so that a failed
                // document insert rolls back the agency as well.
                using (var trans = _context.Database.BeginTransaction())
                {
                    // AddAsync only starts tracking the row. Nothing reaches the database until
                    // the following SaveChangesAsync, which also fills in agencyRequest.Id.
                    await _context.AgencyRequest.AddAsync(agencyRequest);
                    // SaveChangesAsync returns the number of rows written; zero is treated as a
                    // failed insert.
                    if (await _context.SaveChangesAsync() > 0)
                    {
                        // This dereferences AgencySupportingDocuments without a null check, so a
                        // null list ends in the catch block with the generic error message.
                        if (request.AgencySupportingDocuments.Count > 0)
                        {
                            // The documents are collected first so that they can be added and
                            // saved as one batch with a single SaveChangesAsync.
                            List<AgencySupportingDocument> documents = new List<AgencySupportingDocument>();
                           
                            foreach (var item in request.AgencySupportingDocuments)
                            {
                                // agencyRequest.Id is set by the previous SaveChangesAsync, so the
                                // documents can only be linked after the agency has been saved.
                                AgencySupportingDocument supportingDocument = new AgencySupportingDocument()
                                {
                                    AgencyRequestId = agencyRequest.Id,
                                    Document = item.Document,
                                    Name = item.Name,
                                    Type = item.Type
                                };
                                documents.Add(supportingDocument);
                            }
                            if (documents.Count > 0)
                            {
                                // AddRangeAsync tracks every document, and one save then writes
                                // them all. If that save reports zero rows it is treated as a
                                // failure, and the agency insert is undone as well.
                                await _context.AgencySupportingDocument.AddRangeAsync(documents);
                                if (await _context.SaveChangesAsync() > 0)
                                {
                                    // The email is sent before the commit, so the admin can be
                                    // notified about an agency whose commit then fails.
                                    _emailService.SendEmail(registrarEmail, "Super Admin", "Agency Approval", emailBody);
                                    trans.Commit();
                                    // The whole request, including document contents, is
                                    // serialized into the audit text.
                                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Created new agency: " + JsonConvert.SerializeObject(request));
                                    return ApplicationConstants.SuccessMessage("Agency was created succssfully");
                                }
                                else
                                {
                                    // Rolling back here also discards the agency row that was
                                    // saved earlier in this same transaction.
                                    trans.Rollback();
                                    return ApplicationConstants.FailureMessage("Agency could not be created");
                                }
                            }
                            else
                            {
                                // This takes the same success steps as the document branch above:
                                // notify, commit, then write the audit entry.
                                _emailService.SendEmail(registrarEmail, "Super Admin", "Agency Approval", emailBody);
                                trans.Commit();
                                await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Created new agency: " + JsonConvert.SerializeObject(request));
                                return ApplicationConstants.SuccessMessage("Agency was created succssfully");
                            }
                        }
                        else
                        {
                            // With an empty document list, the agency row alone is committed.
                            _emailService.SendEmail(registrarEmail, "Super Admin", "Agency Approval", emailBody);
                            trans.Commit();
                            await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Created new agency: " + JsonConvert.SerializeObject(request));
                            return ApplicationConstants.SuccessMessage("Agency was created succssfully");
                        }
                    }
                    else
                    {
                        // This rollback is reached when the agency insert itself reports zero rows
                        // written.
                        trans.Rollback();
                        return ApplicationConstants.FailureMessage("Agency could not be created");
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the stack trace is not passed to Serilog.
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Create Agency");
                // Callers get a fixed failure text; the exception detail goes only to the log.
                return ApplicationConstants.FailureMessage("An error occurred while saving the agency");
            }
        }

        /// <summary>
        /// An unknown id gets a not-found response and an approved agency gets a failure response.
        /// Otherwise the row is flagged as deleted, and the reply depends on whether
        /// SaveChangesAsync reports a written row.
        /// </summary>
        public async Task<Response<string>> DeleteAgency(long agencyId)
        {
            try
            {
                // An unknown id gives null here, and both checks below rely on that.
                var agency = await _context.AgencyRequest.FirstOrDefaultAsync(x => x.Id == agencyId);

                // Approved agencies cannot be soft-deleted from here; pending and disapproved ones
                // can.
                if (agency != null && agency.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.FailureMessage("The agency was has been approved and cannot be deleted, contact admin to delete");
                }
                if (agency != null)
                {
                    // This is a soft delete: the row stays in the table and only the flag and
                    // deletion stamps change.
                    agency.IsDeleted = true;
                    agency.DeletedOn = DateTime.Now;
                    agency.DeletedBy = _authenticatedUser.UserId;

                    // Update puts the already-tracked entity into the Modified state, so all of
                    // its columns go into the UPDATE, not only the three changed above.
                    _context.AgencyRequest.Update(agency);

                    // Zero rows written is reported as a failure rather than as not found.
                    if (await _context.SaveChangesAsync() > 0)
                    {
                        // The audit text identifies the agency by its name, not by its id.
                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Deleted an agency: " + agency.AgencyName);
                        return ApplicationConstants.SuccessMessage("Agency was deleted successfully");
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage("Agency was deletion was unsuccessful");
                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The agency was not found");
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Delete Agency");
                return ApplicationConstants.FailureMessage("An error occurred while deleting the agency");
            }
        }

        /// <summary>
        /// Reverses DeleteAgency by clearing IsDeleted. There is no check that the agency was
        /// deleted first, so restoring an unapproved agency that was never deleted still saves the
        /// row and overwrites the deletion stamps.
        /// </summary>
        public async Task<Response<string>> RestoreAgency(long agencyId)
        {
            try
            {
                // Soft-deleted rows are found like any other, because the lookup does not filter
                // on IsDeleted.
                var agency = await _context.AgencyRequest.FirstOrDefaultAsync(x => x.Id == agencyId);

                // Restoring follows the same rule as deleting, so an approved agency can be
                // neither deleted nor restored.
                if (agency != null && agency.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.FailureMessage("The agency was has been approved and cannot be Restored");
                }
                if (agency != null)
                {
                    agency.IsDeleted = false;
                    // The deletion stamps are overwritten on restore, so DeletedOn and DeletedBy
                    // here record the restore time and user rather than being cleared.
                    agency.DeletedOn = DateTime.Now;
                    agency.DeletedBy = _authenticatedUser.UserId;

                    _context.AgencyRequest.Update(agency);

                    if (await _context.SaveChangesAsync() > 0)
                    {
                        // The audit entry uses the agency name, as in DeleteAgency.
                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Restored an agency: " + agency.AgencyName);
                        return ApplicationConstants.SuccessMessage("Agency was deleted successfully");
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage("Agency restore was unsuccessful");
                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The agency was not found");
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Restore Agency");
                return ApplicationConstants.FailureMessage("An error occurred while restoring the agency");
            }
        }

        /// <summary>
        /// Overwrites the editable agency fields and merges supporting documents in one
        /// transaction. The agency row is saved first; then the documents are updated or inserted
        /// and saved together. The commit happens only when each save that runs reports rows. A
        /// null or empty document list commits the agency change alone. Documents left out of the
        /// list are untouched, so this method never removes a document.
        /// </summary>
        public async Task<Response<string>> UpdateAgency(UpdateAgencyDto request)
        {
            try
            {
                // Like the other lookups here, this finds soft-deleted agencies too, so a deleted
                // pending agency can still be edited.
                var agency = await _context.AgencyRequest.FirstOrDefaultAsync(x => x.Id == request.AgencyId);

                // Editing is blocked only for approved agencies; disapproved ones can still be
                // edited, although approval will keep rejecting them because IsApproved stays
                // false.
                if (agency != null && agency.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.FailureMessage("The agency was has been approved and cannot be edited");
                }
                if (agency != null)
                {
                    // CreatedBy, MerchantCode, the approval counters and IsApproved are not
                    // touched here, so a disapproved agency stays disapproved after an edit.
                    agency.UpdatedBy = _authenticatedUser.UserId;
                    agency.LastUpdated = DateTime.Now;
                    agency.IsExternalParty = request.IsExternalParty;
                    agency.AgencyName = request.AgencyName;
                    agency.AgencyCode = request.AgencyCode;
                    // Mode is stored as the enum name string, and ApproveRevenueAgency compares it
                    // against GenerateCodeOnInternalSystem by that name.
                    agency.Mode = request.Mode.ToString();
                    agency.ShortName = request.ShortName;
                    // The field changes above are only tracked in memory. The first save inside
                    // this transaction is the first write to the database.
                    using (var trans = _context.Database.BeginTransaction())
                    {
                        _context.AgencyRequest.Update(agency);

                        if (await _context.SaveChangesAsync() > 0)
                        {

                            // Each entry either updates an existing document, matched by both its
                            // own id and the agency id it carries, or is inserted as a new
                            // document under request.AgencyId.
                            if (request.AgencySupportingDocumentUpdate!=null && request.AgencySupportingDocumentUpdate.Count > 0)
                            {
                                List<AgencySupportingDocument> documents= new List<AgencySupportingDocument>();
                                foreach (AgencySupportingDocumentUpdate docItem in request.AgencySupportingDocumentUpdate)
                                {
                                    // The match needs both the document id and the AgencyId sent
                                    // with that item. For example, an item that carries document 5
                                    // but names a different agency than the one document 5 belongs
                                    // to finds no match, and it is inserted as a new document
                                    // instead.
                                    var agencyDocument = await _context.AgencySupportingDocument
                                        .FirstOrDefaultAsync(x => x.Id == docItem.DocumentId && x.AgencyRequestId == docItem.AgencyId);
                                    if(agencyDocument!=null)
                                    {
                                        agencyDocument.Document = docItem.Document;
                                        agencyDocument.Name = docItem.Name;
                                        agencyDocument.Type = docItem.Type;
                                        _context.AgencySupportingDocument.Update(agencyDocument);
                                    }
                                    else
                                    {
                                        // New documents are linked to request.AgencyId, not to
                                        // docItem.AgencyId, so they always land under the agency
                                        // being edited whatever AgencyId the item carries.
                                        AgencySupportingDocument document = new AgencySupportingDocument()
                                        {
                                            AgencyRequestId = request.AgencyId,
                                            Document=docItem.Document,
                                            Name=docItem.Name,
                                            Type=docItem.Type
                                        };
                                        documents.Add(document);
                                    }
                                }
                                // An empty list is allowed here; updated documents are already
                                // tracked, so this single save writes both the updates and the
                                // inserts.
                                await _context.AgencySupportingDocument.AddRangeAsync(documents);
                                // If every supplied document is identical to what is stored, this
                                // save writes nothing and the whole update, including the agency
                                // fields, is rolled back.
                                if( await _context.SaveChangesAsync() > 0)
                                {
                                    // The commit makes the agency update and every document change
                                    // durable together.
                                    trans.Commit();
                                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Updated agency: " + JsonConvert.SerializeObject(request));
                                    return ApplicationConstants.SuccessMessage("Agency was updated successfully");
                                }
                                else
                                {
                                    trans.Rollback();
                                    return ApplicationConstants.FailureMessage("Agency could not be updated");
                                }
                            }
                            else
                            { 
                                // With no document list, the result of the first save alone
                                // decides the outcome.
                                trans.Commit();
                                await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Updated agency: " + JsonConvert.SerializeObject(request));
                                return ApplicationConstants.SuccessMessage("Agency was updated successfully");
                            }
                           
                        }
                        else
                        {
                            // This rollback runs when the agency row save reports no rows; no
                            // document has been touched at this point.
                            trans.Rollback();
                            return ApplicationConstants.FailureMessage("Agency could not be updated");
                        }

                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The agency was not found");
                }
            }
            catch (Exception e)
            {
                // Errors from either save or from the document lookups end here, with the
                // transaction disposed without a commit.
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Update Agency");
                return ApplicationConstants.FailureMessage("An error occurred while updating the agency");
            }
        }

        /// <summary>
        /// The document projection leaves out the Document content, so this result carries only
        /// document metadata; fetch a single document by id to get its content.
        /// </summary>
        public async Task<Response<AgencyRequest>> GetAgencyById(long agencyId)
        {
            // Only the listed columns are copied into a new AgencyRequest. Creation, deletion and
            // approval-counter fields come back with their default values, and an unknown id gives
            // a success response with null data.
            var agencyReturn = await _context.AgencyRequest.Include(x => x.AgencySupportingDocuments)
                .Where(x => x.Id == agencyId)
                .Select(x => new AgencyRequest()
                {
                    Id = x.Id,
                    Mode = x.Mode,
                    AgencyCode = x.AgencyCode,
                    AgencyName = x.AgencyName,
                    ShortName = x.ShortName,
                    IsExternalParty = x.IsExternalParty,
                    MerchantCode = x.MerchantCode,
                    IsApproved = x.IsApproved,
                    ApprovalDate = x.ApprovalDate,
                    AgencySupportingDocuments = _context.AgencySupportingDocument
                        .Where(d => d.AgencyRequestId == x.Id)
                        .Select(doc => new AgencySupportingDocument()
                        {
                            Id = doc.Id,
                            Name = doc.Name,
                            Type = doc.Type,
                            AgencyRequestId = doc.AgencyRequestId
                        }).ToList()
                })
                .FirstOrDefaultAsync();

            // A success response is returned whether or not a row matched.
            return ApplicationConstants.SuccessMessage(agencyReturn, "success");
        }

        /// <summary>
        /// Pending, disapproved and approved map to IsApproved being null, false and true.
        /// Soft-deleted agencies are included in every case, with IsDeleted returned so callers can
        /// filter them.
        /// </summary>
        public async Task<Response<List<AgencyRequest>>> GetAllAgency(AgencyRevenueStatus? status = AgencyRevenueStatus.All)
        {
            // status defaults to All, and a null status also returns every row. An enum value
            // outside the four handled cases leaves this list empty, so the caller gets a success
            // response with no items.
            List<AgencyRequest> list = new List<AgencyRequest>();

            if (status != null)
            {
                switch (status)
                {
                    case AgencyRevenueStatus.Pending:
                        list = await _context.AgencyRequest.Where(x => x.IsApproved == null).ToListAsync();
                        break;
                    case AgencyRevenueStatus.Disapproved:
                        list = await _context.AgencyRequest.Where(x => x.IsApproved == false).ToListAsync();
                        break;
                    case AgencyRevenueStatus.Approved:
                        list = await _context.AgencyRequest.Where(x => x.IsApproved == true).ToListAsync();
                        break;
                    case AgencyRevenueStatus.All:
                        list = await _context.AgencyRequest.ToListAsync();
                        break;
                }
            }
            else
            {
                list = await _context.AgencyRequest.ToListAsync();
            }

            // The mapping runs in memory after the query. CreatedBy is replaced with the creator's
            // first and last name joined by a space, each looked up through the account service
            // for each row.
            var result = list.Select(x => new AgencyRequest()
            {
                AgencyCode = x.AgencyCode,
                AgencyName = x.AgencyName,
                CreatedOn = x.CreatedOn,
                CreatedBy = _accountService.GetUserById(x.CreatedBy).Data.FirstName + " " + _accountService.GetUserById(x.CreatedBy).Data.LastName,
                Id = x.Id,
                IsApproved = x.IsApproved,
                IsExternalParty = x.IsExternalParty,
                Mode = x.Mode,
                IsDeleted = x.IsDeleted,
                DeletedBy = x.DeletedBy,
                DeletedOn = x.DeletedOn
            }).ToList();



            // The list is returned as a success even when it is empty.
            return ApplicationConstants.SuccessMessage(result, "success");
        }
        #endregion

        #region Revenue

        /// <summary>
        /// Does one of two jobs, chosen by DestinationAgencyCode. With a non-empty value, an
        /// existing revenue with the given RevenueCode is sent back to pending as a transfer
        /// request. With a null or empty value, a new pending revenue is created, with an optional
        /// IPSA row, inside a transaction. Only the create path sends an email.
        /// </summary>
        public async Task<Response<string>> CreateRevenue(CreateRevenueDto request)
        {
            try
            {
                if (!string.IsNullOrEmpty(request.DestinationAgencyCode))
                {
                    // A non-empty DestinationAgencyCode turns this call into a transfer request on
                    // an existing revenue, matched by RevenueCode; no new revenue row is created
                    // on this path.
                    var revenueToTransfer = await _context.RevenueRequest.FirstOrDefaultAsync(r => r.RevenueCode == request.RevenueCode);
                    // FirstOrDefaultAsync takes one match, so if several revenues share a
                    // RevenueCode only one of them is marked for transfer.
                    if (revenueToTransfer != null)
                    {
                        // Clearing ApprovalDate and IsApproved puts the revenue back into the
                        // pending state, so the approval method will accept it again; an approved
                        // or disapproved revenue would otherwise be rejected there.
                        revenueToTransfer.ApprovalDate = null;
                        revenueToTransfer.IsApproved = null;
                        // The destination is stored now, but the owning agency fields stay as they
                        // are until approval copies the destination over them.
                        revenueToTransfer.DestinationAgencyCode = request.DestinationAgencyCode;
                        revenueToTransfer.DestinationAgencyName = request.DestinationAgencyName;
                        // Only UpdatedBy is stamped on this path; LastUpdated is left unchanged.
                        revenueToTransfer.UpdatedBy = _authenticatedUser.UserId;

                        _context.RevenueRequest.Update(revenueToTransfer);
                        if (await _context.SaveChangesAsync() > 0)
                        {
                            // The audit entry is written only after the transfer save reports a
                            // row.
                            await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Requested Revenue Transfer: " + JsonConvert.SerializeObject(request));
                            return ApplicationConstants.SuccessMessage("Revenue transfer request was successful");
                        }
                        else
                        {
                            return ApplicationConstants.FailureMessage("Revenue transfer request was not successful");
                        }
                    }
                    else
                    {
                        // The not-found response covers only the RevenueCode lookup; a create path
                        // is not attempted as a fallback.
                        return ApplicationConstants.NotFoundMessage("The revenue you are trying to transfer does not exist");
                    }
                }
                // The approval settings are copied onto the new revenue at creation time, so later
                // changes to the module setup do not affect requests already saved.
                var moduleApproval = await _context.ModuleApprovalConfig
                    .Join(_context.Module,
                        c => c.ModuleId,
                        m => m.ModuleId,
                        (c, m) => new { m.Code, c.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence })
                    .FirstOrDefaultAsync(c => c.Code == _modulecode.RevenueCreation);

                if (moduleApproval == null)
                {
                    return ApplicationConstants.FailureMessage("Kindly complete module setup for the agency registration");
                }
                // Both approval counters start at zero. This point is reached only with
                // DestinationAgencyCode null or empty, so the destination fields copied below are
                // null or empty as well.
                RevenueRequest revenue = new RevenueRequest()
                {
                    AgencyName = request.AgencyName,
                    RevenueCode = request.RevenueCode,
                    RevenueName = request.RevenueName,
                    NoOfAuthorizersRequired = moduleApproval.NoOfAuthorizersRequired,
                    NoOfCheckersRequired = moduleApproval.NoOfCheckersRequired,
                    CreatedBy = _authenticatedUser.UserId,
                    ModuleApprovalId = moduleApproval.ModuleApprovalId,
                    CreatedOn = DateTime.Now,
                    IsExternalParty = request.IsExternalParty,
                    Mode = request.Mode.ToString(),
                    MerchantCode = _modulecode.MerchantCode,
                    CountOfAuthorized = 0,
                    CountOfChecked = 0,
                    AgencyCode = request.AgencyCode,
                    DestinationAgencyCode = request.DestinationAgencyCode,
                    DestinationAgencyName = request.DestinationAgencyName
                };
                // As for agencies, the recipient is read from configuration on each call.
                string registrarEmail = _config.GetSection("APICredentials")["SuperAdminEmail"];
                // A fixed HTML body that names no revenue, sent to the configured admin address.
                string emailBody = "<!DOCTYPE html>\r\n<html>\r\n<head>\r\n</head>\r\n<body>\r\n\r\n<p>Dear Admin,</p>\r\n\r\n<p>Kindly login to Revenue Companion Suite to approve the pending Revenue.</p>\r\n\r\nWarm Regards\r\n\r\n</body>\r\n</html>\r\n";
                using (var trans = _context.Database.BeginTransaction())
                {
                    // The revenue row is only tracked until the save below, which also gives
                    // revenue.Id its value.
                    await _context.RevenueRequest.AddAsync(revenue);
                    // An insert that reports zero rows rolls back and returns the generic failure
                    // text.
                    if (await _context.SaveChangesAsync() > 0)
                    {
                        // The IPSA details are optional; when present they are saved as a separate
                        // row inside the same transaction, so a failure here rolls back the
                        // revenue row too.
                        if (request.IPSA != null)
                        {
                            // revenue.Id is only populated after the first SaveChangesAsync, which
                            // is why the IPSA row is built after that save rather than alongside
                            // the revenue.
                            IPSRequest iPSARequest = new IPSRequest()
                            {
                                InterswitchRevenueCode = request.IPSA.InterswitchRevenueCode,
                                InterswitchRevenueName = request.IPSA.InterswitchRevenueName,
                                EconomicCode = request.IPSA.EconomicCode,
                                IPSAAgencyCode = request.IPSA.IPSAAgencyCode,
                                IPSARevenueName = request.IPSA.IPSARevenueName,
                                IPSARevenueDescription = request.IPSA.IPSARevenueDescription,
                                IsExternalParty = request.IPSA.IsExternalParty,
                                RevenueRequestId = revenue.Id



                            };
                            // The IPSA row is linked to the new revenue through RevenueRequestId,
                            // so there is one such row per revenue on this path.
                            await _context.IPSARequest.AddAsync(iPSARequest);
                            if (await _context.SaveChangesAsync() > 0)
                            {
                                // The notice email goes out before the commit, so a commit failure
                                // after this point still leaves the admin with an email about a
                                // revenue that was never stored.
                                _emailService.SendEmail(registrarEmail, "Super Admin", "Revenue Approval", emailBody);
                                trans.Commit();
                                // The audit entry is written after the commit and outside the
                                // transaction, so a failure here lands in the catch block and
                                // reports an error even though the revenue is already saved.
                                await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Created new Revenue: " + JsonConvert.SerializeObject(request));
                                return ApplicationConstants.SuccessMessage("Revenue was created successfully");
                            }
                            else
                            {
                                // Rolling back here also removes the revenue row inserted earlier
                                // in this transaction.
                                trans.Rollback();
                                return ApplicationConstants.FailureMessage("Revenue could not be created");
                            }
                        }
                        else
                        {
                            // Without IPSA details, the revenue is committed alone, after the same
                            // email as the IPSA branch.
                            _emailService.SendEmail(registrarEmail, "Super Admin", "Revenue Approval", emailBody);
                            trans.Commit();
                            await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Created new Revenue: " + JsonConvert.SerializeObject(request));
                            return ApplicationConstants.SuccessMessage("Revenue was created successfully");
                        }

                    }
                    else
                    {
                        // Reached when the revenue insert itself reports zero rows written.
                        trans.Rollback();
                        return ApplicationConstants.FailureMessage("Revenue could not be created");
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the lookup, the saves, the email call or the audit all end here
                // with one fixed message.
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Create Revenue");
                return ApplicationConstants.FailureMessage("An error occurred while saving the Revenue");
            }
        }

        /// <summary>
        /// Only approved revenues are protected; pending or disapproved ones can be soft-deleted.
        /// </summary>
        public async Task<Response<string>> DeleteRevenue(long id)
        {
            try
            {
                // Soft-deleted revenues are found too, so deleting one again just refreshes its
                // deletion stamps.
                var revenue = await _context.RevenueRequest.FirstOrDefaultAsync(x => x.Id == id);

                if (revenue != null)
                {
                    if (revenue.IsApproved.GetValueOrDefault())
                    {
                        // An approved revenue gets the already-exists response type here, while
                        // DeleteAgency returns a plain failure for the same case.
                        return ApplicationConstants.AlreadyExistMessage("The revenue has already been approved. Contact admin to delete");
                    }
                    revenue.IsDeleted = true;
                    revenue.DeletedOn = DateTime.Now;
                    revenue.DeletedBy = _authenticatedUser.UserId;

                    // As with agencies, this is a soft delete: the row stays and only the flag and
                    // stamps change.
                    _context.RevenueRequest.Update(revenue);

                    if (await _context.SaveChangesAsync() > 0)
                    {
                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, "DELETED Revenue with ID: " + revenue.RevenueName);
                        return ApplicationConstants.SuccessMessage("Revenue was deleted successfully");
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage("Revenue was deletion was unsuccessful");
                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The revenue was not found");
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Delete Revenue");
                return ApplicationConstants.FailureMessage("An error occurred while deleting the revenue");
            }
        }

        /// <summary>
        /// Unlike RestoreAgency there is no approval check here, and the deletion stamps are left
        /// in place; only the update stamps change.
        /// </summary>
        public async Task<Response<string>> RestoreRevenue(long id)
        {
            try
            {
                // The lookup ignores IsDeleted, so restoring a revenue that is not deleted still
                // saves and stamps it.
                var revenue = await _context.RevenueRequest.FirstOrDefaultAsync(x => x.Id == id);
                if (revenue != null)
                {
                    revenue.IsDeleted = false;
                    revenue.LastUpdated = DateTime.Now;
                    // Because the deletion stamps stay in place, DeletedOn and DeletedBy keep
                    // showing the last deletion after a restore.
                    revenue.UpdatedBy = _authenticatedUser.UserId;

                    _context.RevenueRequest.Update(revenue);

                    if (await _context.SaveChangesAsync() > 0)
                    {
                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, "RESTORED Revenue with ID: " + revenue.RevenueName);
                        return ApplicationConstants.SuccessMessage("Revenue was restored successfully");
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage("Revenue was restore was unsuccessful");
                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The revenue was not found");
                }
            }
            catch (Exception e)
            {
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Restore Revenue");
                return ApplicationConstants.FailureMessage("An error occurred while deleting the revenue");
            }
        }

        /// <summary>
        /// Follows the same two-stage shape as UpdateAgency. The revenue row is saved first; then
        /// the optional IPSA details are updated or inserted and saved, and the transaction commits
        /// only if each save that runs reports rows. With IPSA null the revenue change is committed
        /// alone, and an existing IPSA row is never removed here.
        /// </summary>
        public async Task<Response<string>> UpdateRevenue(UpdateRevenueDto request)
        {
            try
            {
                // The lookup ignores IsDeleted, so soft-deleted revenues can be edited as long as
                // they are not approved.
                var revenue = await _context.RevenueRequest.FirstOrDefaultAsync(x => x.Id == request.RevenueId);
                // The same edit rule as agencies applies: approved revenues are frozen and all
                // other states can be edited.
                if (revenue != null && revenue.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.FailureMessage("The Revenue was has been approved and cannot be edited");
                }

                if (revenue != null)
                {
                    revenue.UpdatedBy = _authenticatedUser.UserId;
                    revenue.LastUpdated = DateTime.Now;
                    revenue.IsExternalParty = request.IsExternalParty;
                    revenue.AgencyName = request.AgencyName;
                    revenue.AgencyCode = request.AgencyCode;
                    // Mode is stored by enum name, matching the string comparison made during
                    // approval.
                    revenue.Mode = request.Mode.ToString();
                    // RevenueCode can be changed here, and the transfer path in CreateRevenue
                    // looks revenues up by this code.
                    revenue.RevenueCode = request.RevenueCode;
                    revenue.RevenueName = request.RevenueName;
                    // Unlike the transfer path in CreateRevenue, this keeps IsApproved as it is,
                    // so a disapproved revenue edited here is still rejected by
                    // ApproveRevenueAgency. A non-empty destination set here is copied onto
                    // AgencyCode and AgencyName at approval.
                    revenue.DestinationAgencyCode = request.DestinationAgencyCode;
                    revenue.DestinationAgencyName = request.DestinationAgencyName;
                    // The field changes above are tracked in memory only; the first save inside
                    // this transaction writes them.
                    using (var trans = _context.Database.BeginTransaction())
                    {
                        _context.RevenueRequest.Update(revenue);

                        if (await _context.SaveChangesAsync() > 0)
                        {
                            if (request.IPSA != null)
                            {
                                // There is at most one IPSA row per revenue as used here; it is
                                // updated if one exists and created otherwise.
                                var ipsa = await _context.IPSARequest.FirstOrDefaultAsync(x => x.RevenueRequestId == request.RevenueId);
                                // An existing IPSA row is found by RevenueRequestId and
                                // overwritten in place; otherwise a new one is added below.
                                if (ipsa != null)
                                {
                                    ipsa.InterswitchRevenueCode = request.IPSA.InterswitchRevenueCode;
                                    ipsa.InterswitchRevenueName = request.IPSA.InterswitchRevenueName;
                                    ipsa.EconomicCode = request.IPSA.EconomicCode;
                                    ipsa.IPSAAgencyCode = request.IPSA.IPSAAgencyCode;
                                    ipsa.IPSARevenueName = request.IPSA.IPSARevenueName;
                                    ipsa.IPSARevenueDescription = request.IPSA.IPSARevenueDescription;
                                    ipsa.IsExternalParty = request.IPSA.IsExternalParty;
                                    _context.IPSARequest.Update(ipsa);

                                }
                                else
                                {

                                    // The new row is linked through revenue.Id, which equals
                                    // request.RevenueId because the revenue was looked up by that
                                    // id.
                                    IPSARequest iPSA = new IPSARequest()
                                    {
                                        InterswitchRevenueCode = request.IPSA.InterswitchRevenueCode,
                                        InterswitchRevenueName = request.IPSA.InterswitchRevenueName,
                                        EconomicCode = request.IPSA.EconomicCode,
                                        IPSAAgencyCode = request.IPSA.IPSAAgencyCode,
                                        IPSARevenueName = request.IPSA.IPSARevenueName,
                                        IPSARevenueDescription = request.IPSA.IPSARevenueDescription,
                                        IsExternalParty = request.IPSA.IsExternalParty,
                                        RevenueRequestId = revenue.Id
                                    };

                                    await _context.IPSARequest.AddAsync(iPSA);

                                }

                                // As with agency documents, a save that changes no rows rolls back
                                // the revenue field changes as well.
                                if (await _context.SaveChangesAsync() > 0)
                                {
                                    // The commit makes the revenue change and the IPSA change
                                    // durable together.
                                    trans.Commit();
                                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, "UPDATED Revenue: " + JsonConvert.SerializeObject(request));
                                    return ApplicationConstants.SuccessMessage("Revenue was updated successfully");
                                }
                                else
                                {
                                    trans.Rollback();
                                    return ApplicationConstants.FailureMessage("Revenue could not be updated");
                                }



                            }
                            else
                            {
                                // With no IPSA details, the result of the first save alone decides
                                // the outcome.
                                trans.Commit();
                                await _auditRepository.CreateAudit(_authenticatedUser.UserId, "UPDATED Revenue: " + JsonConvert.SerializeObject(request));
                                return ApplicationConstants.SuccessMessage("Revenue was updated successfully");
                            }
                        }
                        else
                        {
                            // Reached when the revenue row save reports no rows; no IPSA change
                            // has been made at this point.
                            trans.Rollback();
                            return ApplicationConstants.FailureMessage("Revenue could not be updated");
                        }

                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The Revenue was not found");
                }
            }
            catch (Exception e)
            {
                // Lookup or save errors end here, and the transaction is disposed without a
                // commit.
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, Update Revenue");
                return ApplicationConstants.FailureMessage("An error occurred while updating the Revenue");
            }
        }

        public async Task<Response<RevenueRequest>> GetRevenueById(long id)
        {
            // Soft-deleted revenues are still returned, and a missing id yields a success response
            // with null data.
            var revenue = await _context.RevenueRequest.Include(x => x.IPSARequest).FirstOrDefaultAsync(x => x.Id == id);


            // The IPSA row is loaded through Include, so the caller gets it together with the
            // revenue.
            return ApplicationConstants.SuccessMessage(revenue, "success");
        }

        /// <summary>
        /// The same status mapping as GetAllAgency applies, and soft-deleted revenues are always
        /// included.
        /// </summary>
        public async Task<Response<List<RevenueRequest>>> GetAllRevenue(AgencyRevenueStatus? status = AgencyRevenueStatus.All)
        {
            // As in GetAllAgency, a status outside the four handled cases leaves this list empty,
            // while null or All return every row.
            List<RevenueRequest> list = new List<RevenueRequest>();
            if (status != null)
            {

                switch (status)
                {
                    case AgencyRevenueStatus.Pending:
                        list = await _context.RevenueRequest.Where(x => x.IsApproved == null).ToListAsync();
                        break;
                    case AgencyRevenueStatus.Disapproved:
                        list = await _context.RevenueRequest.Where(x => x.IsApproved == false).ToListAsync();
                        break;
                    case AgencyRevenueStatus.Approved:
                        list = await _context.RevenueRequest.Where(x => x.IsApproved == true).ToListAsync();
                        break;
                    case AgencyRevenueStatus.All:
                        list = await _context.RevenueRequest.ToListAsync();
                        break;
                }
            }

            else

            {
                list = await _context.RevenueRequest.ToListAsync();
            }



            // The mapping runs in memory. Each CreatedBy id is replaced with the creator's full
            // name from the account service, and the destination fields are included so pending
            // transfers can be seen.
            var result = list.Select(x => new RevenueRequest()
            {
                AgencyCode = x.AgencyCode,
                AgencyName = x.AgencyName,
                CreatedOn = x.CreatedOn,
                CreatedBy = _accountService.GetUserById(x.CreatedBy).Data.FirstName + " " + _accountService.GetUserById(x.CreatedBy).Data.LastName,
                Id = x.Id,
                IsApproved = x.IsApproved,
                IsExternalParty = x.IsExternalParty,
                Mode = x.Mode,
                RevenueName = x.RevenueName,
                RevenueCode = x.RevenueCode,
                IsDeleted = x.IsDeleted,
                DeletedBy = x.DeletedBy,
                DeletedOn = x.DeletedOn,
                DestinationAgencyName = x.DestinationAgencyName,
                DestinationAgencyCode = x.DestinationAgencyCode
            }).ToList();

            // An empty result is still returned as a success.
            return ApplicationConstants.SuccessMessage(result, "success");
        }

        #endregion


        #region  SuperAdmin Approval

        /// <summary>
        /// Approval is a one-time decision: only requests with IsApproved still null are accepted,
        /// so approved and disapproved rows are both rejected.
        /// </summary>
        public async Task<Response<string>> ApproveRevenueAgency(RevenueCompanionSuite.Application.Enums.ApprovalType approvalType, long id, bool isApproved)
        {
            // An enum's ToString never returns an empty string, so this check never fails; unknown
            // values fall through to the final failure return.
            if (string.IsNullOrEmpty(approvalType.ToString()))
            {
                return ApplicationConstants.FailureMessage("Kindly select an approval type");
            }
            // Agency and Revenue each have a branch that always returns. Any other ApprovalType
            // value falls through to the invalid-type failure at the end.
            if (approvalType == RevenueCompanionSuite.Application.Enums.ApprovalType.Agency)
            {
                // The lookup does not filter on IsDeleted, so a soft-deleted pending agency can
                // still be approved.
                var exist = await _context.AgencyRequest.FirstOrDefaultAsync(x => x.Id == id);
                if (exist == null)
                {
                    return ApplicationConstants.NotFoundMessage("The agency was not found");

                }
                // GetValueOrDefault turns null into false, so this check catches only true. The
                // next check catches false, which leaves null as the only state that goes on.
                if (exist.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.AlreadyExistMessage("The agency already been approved");
                }
                if (exist.IsApproved == false)
                {
                    return ApplicationConstants.AlreadyExistMessage("The agency already been disapproved");
                }
                // The split-payment service is called before anything is saved locally, so a
                // remote failure leaves the request pending and it can be approved again.
                if (isApproved)
                {
                    // Only the identifying fields are sent. Documents, merchant code and approval
                    // counters stay in the local database.
                    ExternalCreateAgencyRequest agencyCreation = new()
                    {
                        agencyCode = exist.AgencyCode,
                        agencyName = exist.AgencyName,
                        mode = exist.Mode,
                        isExternalParty = exist.IsExternalParty,
                        shortName = exist.ShortName
                    };


                    // The URL is built by plain concatenation, so the configured base URL and
                    // endpoint must together form a valid address, including the separator between
                    // them.
                    string splitPaymentbaseUrl = _config.GetSection("ExternalLinks")["SplitPaymentBaseUrl"];
                    string createAgencyEndpoint = _config.GetSection("ExternalLinks")["CreateAgencyEndpoint"];
                    // The response type here carries a string message. For agencies, the generated
                    // code is read from message rather than from data.
                    var response = await _httpClientHelperService.PostAsync<ExternalCreateAgencyRequest, ExternalResponse<string>>(splitPaymentbaseUrl + createAgencyEndpoint, agencyCreation);
                    if (response != null)
                    {


                        // A reply with succeeded false passes its message back to the caller and
                        // leaves the agency pending, so it can be approved again.
                        if (response.succeeded)
                        {
                            exist.IsApproved = true;
                            // In internal-generation mode the code comes from the remote service:
                            // the agency code returned in message replaces the requested one.
                            if (exist.Mode == AgencyRevenueCreationMode.GenerateCodeOnInternalSystem.ToString())
                            {
                                exist.AgencyCode = response.message;
                            }
                            // ApprovalDate records the time of the decision, for both approval and
                            // disapproval.
                            exist.ApprovalDate = DateTime.Now;
                            _context.AgencyRequest.Update(exist);
                            // The local save runs after the remote registration succeeds; if this
                            // save throws, nothing catches it, and the agency stays pending
                            // locally although it is already registered remotely.
                            await _context.SaveChangesAsync();
                            await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Approved Agency with ID: {id}");
                            // The success text does not include the agency code, even when a new
                            // code was taken from the reply.
                            return ApplicationConstants.SuccessMessage("The agency was approved successfully");
                        }
                        else
                        {
                            return ApplicationConstants.FailureMessage(response.message);
                        }
                    }
                    else
                    {
                        // No local change has been made when this is returned.
                        return ApplicationConstants.FailureMessage("The remote server returned with no response");
                    }

                }
                else
                {
                    // Disapproval makes no remote call and only stores false. After that the
                    // agency can still be edited or deleted, but it can never be approved again.
                    exist.IsApproved = false;
                    exist.ApprovalDate = DateTime.Now;
                    _context.AgencyRequest.Update(exist);
                    // The row count from this save is not checked; the success response follows
                    // regardless.
                    await _context.SaveChangesAsync();
                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Disapproved Agency with ID: {id}");
                    return ApplicationConstants.SuccessMessage("The agency was disapproved successfully");
                }
            }
            if (approvalType == RevenueCompanionSuite.Application.Enums.ApprovalType.Revenue)
            {
                // As with agencies, soft-deleted revenues are not filtered out here.
                var exist = await _context.RevenueRequest.FirstOrDefaultAsync(x => x.Id == id);

                if (exist == null)
                {
                    return ApplicationConstants.NotFoundMessage("The revenue was not found");
                }
                // The same three-way check as for agencies: only a revenue with IsApproved null
                // passes.
                if (exist.IsApproved.GetValueOrDefault())
                {
                    return ApplicationConstants.AlreadyExistMessage("The revenue already been approved");
                }
                if (exist.IsApproved == false)
                {
                    return ApplicationConstants.AlreadyExistMessage("The revenue already been disapproved");
                }
                if (isApproved)
                {

                    // When no transfer is requested, the destination sent to the service falls
                    // back to the revenue's own agency code.
                    var revenueCreation = new ExternalCreateRevenueRequest()
                    {
                        agencyCode = exist.AgencyCode,
                        revenueCode = exist.RevenueCode,
                        revenueName = exist.RevenueName,
                        mode = exist.Mode,
                        isExternalParty = exist.IsExternalParty,
                        DestinationAgencyCode = exist.DestinationAgencyCode ?? exist.AgencyCode,
                        
                    };
                    // The base URL is shared with agency approval; only the endpoint key differs.
                    string splitPaymentbaseUrl = _config.GetSection("ExternalLinks")["SplitPaymentBaseUrl"];
                    string createRevenueEndpoint = _config.GetSection("ExternalLinks")["CreateRevenueEndpoint"];
                    // This prints the outgoing payload to the console, outside the Serilog
                    // pipeline.
                    Console.WriteLine(JsonConvert.SerializeObject(revenueCreation, Formatting.Indented));
                    // The revenue reply carries structured data, from which revenueCode is read
                    // below.
                    var response = await _httpClientHelperService.PostAsync<ExternalCreateRevenueRequest, ExternalResponse<ExternalCreateRevenueData>>(splitPaymentbaseUrl + createRevenueEndpoint, revenueCreation);

                    if (response != null)
                    {
                        // A reply with succeeded false leaves the revenue pending, and the remote
                        // message is passed back to the caller.
                        if (response.succeeded)
                        {
                            exist.IsApproved = true;
                            // Mode is compared as a string against the enum name, which is how
                            // CreateRevenue and UpdateRevenue store it.
                            if (exist.Mode == AgencyRevenueCreationMode.GenerateCodeOnInternalSystem.ToString())
                            {
                                // In this mode the generated code from the response data replaces
                                // RevenueCode; data is also read for the success message, so a
                                // success response with null data throws here.
                                exist.RevenueCode = response.data.revenueCode;     
                            }
                            exist.ApprovalDate = DateTime.Now;

                            // On a transfer the destination agency becomes the revenue's owning
                            // agency once the approval succeeds, and the destination fields are
                            // kept as they are.
                            if (!string.IsNullOrEmpty(exist.DestinationAgencyCode))
                            {
                                // For example, a revenue owned by agency A with destination B ends
                                // up with both AgencyCode and DestinationAgencyCode set to B.
                                exist.AgencyCode = exist.DestinationAgencyCode;
                                exist.AgencyName = exist.DestinationAgencyName;
                            }
                            _context.RevenueRequest.Update(exist);
                            // As in the agency branch, the result of this save is not checked
                            // after the remote call has succeeded.
                            await _context.SaveChangesAsync();
                            await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Approved Revenue with ID: {id}");
                            // The message reads data.revenueCode in every mode, including when the
                            // revenue kept the code it was requested with.
                            return ApplicationConstants.SuccessMessage("Revenue approved successfully. Generated code: "+response.data.revenueCode); // Return generated revenue code in the response
                        }
                        else
                        {
                            return ApplicationConstants.FailureMessage(response.message);
                        }
                    }
                    else
                    {
                        // The revenue stays pending when the remote call gives no response.
                        return ApplicationConstants.FailureMessage("The remote server returned with no response");
                    }
                }
                else
                {
                    // As for agencies, disapproval is local and blocks any later approval. The
                    // transfer path of CreateRevenue is the one way to reopen it, because it
                    // clears IsApproved back to null.
                    exist.IsApproved = false;
                    exist.ApprovalDate = DateTime.Now;
                    _context.RevenueRequest.Update(exist);
                    await _context.SaveChangesAsync();
                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Disapproved Revenue with ID: {id}");
                    return ApplicationConstants.SuccessMessage("The agency was disapproved successfully");
                }
            }

            // Reached for any ApprovalType value other than Agency and Revenue.
            return ApplicationConstants.FailureMessage("An invalid approval type was selected");

        }

        #endregion

        #region SupportingDocumentOps
       
        /// <summary>
        /// This is a hard delete with no approval check and no audit entry, unlike the soft deletes
        /// used for agencies and revenues.
        /// </summary>
        public async Task<Response<string>> DeleteAgencyDocument(long id)
        {
            try
            {
                // The document is found by its own id alone, whatever agency it belongs to or
                // whatever state that agency is in.
                var doc = await _context.AgencySupportingDocument.FirstOrDefaultAsync(x => x.Id == id);
                if(doc != null)
                {
                    // Remove deletes the row outright. A later UpdateAgency entry carrying this
                    // document id therefore finds no match and inserts a new document instead.
                    _context.AgencySupportingDocument.Remove(doc);
                    if(await _context.SaveChangesAsync() > 0)
                    {
                        return ApplicationConstants.SuccessMessage("The document has been deleted");
                    }
                    else
                    {
                        return ApplicationConstants.FailureMessage("The document was not deleted"); 
                    }
                }
                else
                {
                    return ApplicationConstants.NotFoundMessage("The document was not found");
                }

            }
            catch (Exception e)

            {
                // As elsewhere, only the exception message is logged before the fixed failure text
                // is returned.
                Log.Error(e.Message, "An error has occurred on AgencyRevenueRepo, DeleteAgencyDocument");
                return ApplicationConstants.FailureMessage("An error occurred while deleting the document");
            }
        }

        /// <summary>
        /// Returns the full row, including the Document content that GetAgencyById leaves out.
        /// </summary>
        public async Task<Response<AgencySupportingDocument>> GetAgencyDocumentById(long id)
        {
            var document = await _context.AgencySupportingDocument.FirstOrDefaultAsync(x=>x.Id == id);
            if(document == null)
            {
                // An unknown id gets a not-found response with null data, unlike GetAgencyById,
                // which returns a success response with null data.
                return ApplicationConstants.NotFoundMessage<AgencySupportingDocument>(null, "Document not found");
            }
            return ApplicationConstants.SuccessMessage(document, "Success");
        }
        #endregion
    }
}
