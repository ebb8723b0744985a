/*
 * Manages assessment normalization requests, each tying a payment reference to an assessment
 * reference and an amount used, and also provides lookups in the assessment, reconciliation and
 * collection databases, payment normalisation listings and user revenue assignments.
 * AddNormalizationRequest stores a request in PendingValidation and copies its checker and
 * authorizer counts from the module approval config. ValidateNormalizationRequest counts checkers
 * and moves the request to PendingAuthorisation. ApproveNormalizationRequest counts authorizers;
 * on the final approval it posts to an external endpoint and then marks the matching collection
 * rows with the assessment's platform. SearchByPaymentRef and GetAssessmentInfoByAssessmentRef
 * refuse a reference while another request on it is undecided (IsApproved null), and many failures
 * are logged and returned as null, false or an empty list rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.DTOs.PaymentNormalisation;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Constants;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Assessment;
using RevenueCompanionSuite.Domain.Entities.PaymentNormalisation;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Serilog;
using System.Data;
using RevenueCompanionSuite.Application.Constants;
using Microsoft.AspNetCore.WebUtilities;
using Assessment = RevenueCompanionSuite.Domain.ExternalEntities.Assessment;
using System.Xml.Serialization;
using RevenueCompanionSuite.Infrastructure.Shared.Helpers;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Each method runs its own queries through the injected contexts, and the current user's id,
    /// merchant code, role and rank come from _authenticatedUser. Apart from the fields set in the
    /// constructor, the class keeps no state between calls, so calls affect each other only through
    /// what they save to the databases.
    /// </summary>
    public class NormalizationRepository : INormalizationRepository
    {
        /// <summary>
        /// Handed only to CheckValidation; error logging elsewhere in the class goes through the
        /// static Serilog Log instead.
        /// </summary>
        private readonly ILogger<string> _logger;

        private readonly IAuthenticatedUserService _authenticatedUser;
        private string constring;
        /// <summary>
        /// Read for the APICredentials YearChecker value and for the ExternalLinks base and
        /// endpoint URLs of the external post.
        /// </summary>
        public IConfiguration _config { get; }
        private readonly IOptions<ConnectionStrings> myconnectionString;
        private readonly IOptions<ExternalLinks> _externalLinks;
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        /// <summary>
        /// The assessment, reconciliation and collection contexts are separate databases from
        /// _context, and each is saved by its own SaveChangesAsync call.
        /// </summary>
        private readonly AssessmentsContext _assessmentsContext;
        private readonly IReconcileContext _reconcileContext;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly UserManager<Infrastructure.Identity.Models.ApplicationUser> _userManager;
        private readonly IHttpClientHelperService _httpClientHelperService;
        /// <summary>
        /// Holds NormalizationRequest, ApprovalDetail, ModuleApprovalConfig, Module and
        /// UserRevenue. It is the context whose database gets the explicit transaction in
        /// ApproveNormalizationRequest.
        /// </summary>
        private readonly ApplicationDbContext _context;
        private readonly IAuditRepository _auditRepository;
        /// <summary>
        /// Source of the payment normalisation requests read in the region below, separate from the
        /// assessment NormalizationRequest table in _context.
        /// </summary>
        private readonly PaymentNormalisationDataContext _paymentNormalisationDataContext;
        /// <summary>
        /// Unwrapped once in the constructor. It supplies the Normalization module code,
        /// NormalizationModuleId, the MerchantCode used by the payment normalisation queries and
        /// the PaymentNormalisationsConnection for the auto-reconcile procedure.
        /// </summary>
        private readonly ModuleCode _modulecode;
        public NormalizationRepository(
            ILogger<string> logger,
            IAuthenticatedUserService authenticatedUser,
            IOptions<ConnectionStrings> connectionString,
            IOptions<ExternalLinks> externalLinks,
            IDapper dapper,
            IOptions<ModuleCode> modulecode,           
            ApplicationDbContext context,
            IAuditRepository auditRepository,
            AssessmentsContext assessmentsContext,
            IReconcileContext reconcileContext,
            IcmaCollectionContext icmaCollectionContext,
            UserManager<Infrastructure.Identity.Models.ApplicationUser> userManager,
            IHttpClientHelperService httpClientHelperService,
            IConfiguration configuration,
            IMapper mapper,
            PaymentNormalisationDataContext paymentNormalisationDataContext)
        {
            _logger = logger;
            _authenticatedUser = authenticatedUser;
            myconnectionString = connectionString;
            _externalLinks = externalLinks;
            _dapper = dapper;
            _context = context;
            _auditRepository = auditRepository;
            _assessmentsContext = assessmentsContext;
            _reconcileContext = reconcileContext;
            _userManager = userManager;
            _httpClientHelperService = httpClientHelperService;
            _icmaCollectionContext = icmaCollectionContext;
            constring = myconnectionString.Value.DefaultConnection;
            _config = configuration;
            _mapper = mapper;
            _modulecode = modulecode.Value;
            _paymentNormalisationDataContext = paymentNormalisationDataContext;
        }


        /// <summary>
        /// Creates a pending request only when an approval config exists for the module whose Code
        /// equals _modulecode.Normalization. Returns true when such a config was found and every
        /// step ran; returns false when no config matched or any step threw.
        /// </summary>
        public async Task<bool> AddNormalizationRequest(CreateNormalizationRequestDTO request)
        {
            try
            {
                // Joins each approval config to its module and takes the first row whose module
                // code matches, so if that module has several configs only one of them is used.
                var getConfig = await (from c in _context.ModuleApprovalConfig
                                 join m in _context.Module
                                 on c.ModuleId equals m.ModuleId
                                 select new
                                 {
                                     m.Code,
                                     m.ModuleId,
                                     c.ModuleApprovalId,
                                     c.NoOfAuthorizersRequired,
                                     c.NoOfCheckersRequired,
                                     c.IsApprovalSequence
                                 }).FirstOrDefaultAsync(c => c.Code == _modulecode.Normalization);

                // Without a config nothing is stored, and the method falls through to return
                // false.
                if (getConfig != null)
                {
                    
                    // The new request starts with both counts at zero and IsApproved null, which
                    // the searches below read as awaiting approval. The required checker and
                    // authorizer numbers are copied from the config, so later config changes leave
                    // existing requests as they were. CreditNoteRequestTypeId 1 is what makes
                    // ApproveNormalizationRequest update the collection rows on final approval.
                    var normalizationRequest = new NormalizationRequest
                    {
                        ActualAmount = request.ActualAmount,
                        AmountUsed = request.AmountUsed,
                        CountOfAuthorized = 0,
                        CountOfChecked = 0,
                        ModuleApprovalId = getConfig.ModuleApprovalId,                        
                        Balance = request.Balance,
                        CreatedBy = _authenticatedUser.UserId,
                        CreatedOn = DateTime.Now,
                        DateRequested = request.DateRequested,
                        IsApproved = null,
                        MerchantCode = _authenticatedUser.MerchantCode,
                        NoOfAuthorizersRequired = getConfig.NoOfAuthorizersRequired,
                        NoOfCheckersRequired = getConfig.NoOfCheckersRequired,
                        PaymentReferenceNumber = request.PaymentReferenceNumber,
                        RequestedById = _authenticatedUser.UserId,
                        RequestedByEmail = _authenticatedUser.Email,
                        RequestedByName = _authenticatedUser.Name,
                        AssessmentReferenceNumber = request.AssessmentReferenceNumber,
                        CreditNoteRequestTypeId = 1,
                        StatusId = (int)CreditNoteStatusConstant.PendingValidation,
                        IsApprovalSequence = getConfig.IsApprovalSequence,
                        PaymentPeriod = request.PaymentPeriod
                    };

                    await _context.NormalizationRequest.AddAsync(normalizationRequest);
                    // The request is saved before the audit and the collection updates, so if a
                    // later step throws, the request stays stored while the method returns false.
                    await _context.SaveChangesAsync();

                    await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Created a new credit note request with PaymentRef number {request.PaymentReferenceNumber}");

                    // updating the used_by_platform field for reconciliation.
                    if (request.TransType == "1")
                    {
                        // Matches the payment reference with plain equality, unlike the lowercased
                        // comparison used in the searches, and updates only the first matching
                        // row; a missing row is skipped.
                        var Collection = await _reconcileContext.Collection.FirstOrDefaultAsync(c => c.PaymentRefNumber == request.PaymentReferenceNumber);
                        if (Collection != null)
                        {
                            Collection.UsedByPlatform = "Yes";
                            _reconcileContext.Collection.Update(Collection);
                            await _reconcileContext.SaveChangesAsync();
                        }

                        // The same marking is made in the collection reports database, saved
                        // through its own context.
                        var CollectionReport = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(c => c.PaymentRefNumber == request.PaymentReferenceNumber);
                        if (CollectionReport != null)
                        {
                            CollectionReport.UsedByPlatform = "Yes";
                            _icmaCollectionContext.CollectionReports.Update(CollectionReport);
                            await _icmaCollectionContext.SaveChangesAsync();
                        }
                    }
                }

                return getConfig != null;
            }
            catch (Exception ex)
            {
                // Any exception is swallowed here and reaches the caller only as false.
                Log.Error(ex.Message, "An error has occured on CreditNoteRepository, AddCreditNoteRequest");
                return false;
            }
        }

        /// <summary>
        /// Records one authorizer's decision. When this decision is the last authorization required
        /// and it approves, the request is first posted to the external endpoint, and the approval
        /// is written only if that call succeeds. Any other decision, including a rejection by the
        /// last authorizer, takes the shared path below, which adds an ApprovalDetail and raises
        /// CountOfAuthorized.
        /// </summary>
        public async Task<RepositoryResponseDTO<bool>> ApproveNormalizationRequest(int NormalizationRequestId, bool isApproved, string comment, string paymentperiod)
        {
            // The transaction is opened on _context's database. If the method exits without
            // CommitAsync, as on an exception, the transaction is disposed uncommitted and its
            // writes are rolled back.
            using var transaction = _context.Database.BeginTransaction();
            try
            {
                // Loads the request as an instance tracked by _context, so the changes below are
                // saved by updating that same instance.
                var request = await GetCreditNoteRequestById(NormalizationRequestId);

                // A request that is already Approved, or was rejected (IsApproved false), is
                // refused. Only requests with IsApproved null, or IsApproved true without the
                // Approved status, go on.
                if ((request.IsApproved == true && request.StatusId == (int)CreditNoteStatusConstant.Approved) || request.IsApproved == false)
                {
                    return GetApprovalResponse((int)HttpStatusCode.BadRequest, "The approval cannot be processed, The credit note request has completed its approval life cycle.", false);
                }

                // True only for the last authorizer. With NoOfAuthorizersRequired 2, a request at
                // CountOfAuthorized 1 gives 1 + 1 == 2 and enters here, while one at 0 gives 1 and
                // takes the shared path below.
                if(request.CountOfAuthorized + 1 == request.NoOfAuthorizersRequired) { 
                
                    // A rejection by the last authorizer skips the external post and falls through
                    // to the shared path, which marks the request Rejected.
                    if(isApproved) { 
                    //post to elvelix
                        var response = await PostToExternalEndpoint(NormalizationRequestId, comment, _authenticatedUser.UserId, AppId.NormalizeCredit, paymentperiod);
                        // A failed external call ends at the rollback further down, and the
                        // external message is returned as a BadRequest.
                        if (response.Succeeded) {

                                var getUser = await _userManager.FindByIdAsync(_authenticatedUser.UserId);
                                // RankId must parse as an integer; a non-numeric rank throws into
                                // the catch and returns a 500.
                                var approvalDetail = new ApprovalDetail
                                {
                                    Comment = comment,                                  
                                    RoleName = _authenticatedUser.RoleName,
                                    NormalizationRequestId = NormalizationRequestId,
                                    ApprovalRankingId = Int32.Parse(_authenticatedUser.RankId),
                                    CreatedOn = DateTime.Now,
                                    ActedUponOn = DateTime.Now,
                                    CreatedBy = _authenticatedUser.UserId,
                                    UserId = _authenticatedUser.UserId
                                };

                            await _context.ApprovalDetail.AddAsync(approvalDetail);
                            // The request is marked only when the ApprovalDetail row was written;
                            // otherwise the transaction is rolled back below.
                            if (await _context.SaveChangesAsync() > 0)
                            {
                                var countOfAuthorized = request.CountOfAuthorized + 1;

                                //we are checking if this approval is the final approval needed, if so we change the Statusid to Approved
                                if (countOfAuthorized == request.NoOfAuthorizersRequired)
                                {
                                    // On this path the outer check has already made
                                    // countOfAuthorized equal to NoOfAuthorizersRequired, so the
                                    // request is always moved to Approved, with DateApproved set
                                    // and IsApproved true.
                                    request.CountOfAuthorized = countOfAuthorized;
                                    //if the Count of checks matches the no of approvers required we then mark it as approved.
                                    request.StatusId = (int)CreditNoteStatusConstant.Approved;
                                    request.DateApproved = DateTime.Now;
                                    request.IsApproved = isApproved;
                                    _context.NormalizationRequest.Update(request);

                                }
                        
                        // Saves the status change before any collection row is touched.
                        await _context.SaveChangesAsync();

                        // Every request created by AddNormalizationRequest has type 1, so those
                        // requests update the collection rows here.
                        if (request.CreditNoteRequestTypeId == 1)
                        {
                            // The assessment supplies the platform code and agent UTIN written
                            // onto the payment records.
                            var assessment = await _assessmentsContext.Assessment.FirstOrDefaultAsync(c => c.AssessmentRefNo == request.AssessmentReferenceNumber);

                            //update the collectionreport table
                            var Collection = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(c => c.PaymentRefNumber == request.PaymentReferenceNumber);
                            if (Collection != null)
                            {
                                // The collection report takes the assessment's platform and UTIN
                                // and has the request's AmountUsed subtracted from its Balance: a
                                // Balance of 50,000 with AmountUsed 20,000 leaves 30,000.
                                // IsPushedToPlatformOwner is set to true.
                                Collection.UsedByPlatform = assessment.Platformcode;
                                Collection.Balance = Collection.Balance - (decimal)request.AmountUsed;
                                Collection.PayerUtin = assessment.AgentUtin;
                                Collection.PlatformCode = assessment.Platformcode;
                                Collection.IsPushedToPlatformOwner = true;
                                await _icmaCollectionContext.SaveChangesAsync();
                            }

                            //update the reconcile table
                            var Collectionrec = await _reconcileContext.Collection.Where(c => c.PaymentRefNumber.ToLower() == request.PaymentReferenceNumber.ToLower().Trim()).FirstOrDefaultAsync();
                            if (Collectionrec != null)
                            {
                                Collectionrec.UsedByPlatform = assessment.Platformcode;
                                await _reconcileContext.SaveChangesAsync();
                            }
                        }

                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, $"Approved a credit note request with payment ref number: {request.PaymentReferenceNumber}");

                        // Commits only after the status change, the collection updates and the
                        // audit have all gone through.
                        await transaction.CommitAsync();
                        return GetApprovalResponse((int)HttpStatusCode.OK, "Approved successfully.", true, true);
                     }

                    // Reached when saving the ApprovalDetail wrote no rows.
                    await transaction.RollbackAsync();
                    return GetApprovalResponse((int)HttpStatusCode.BadRequest, "An error occured while processing your request, please try again.", false);
                  }

                        // Reached when the external post did not succeed; its own message is
                        // passed back to the caller.
                        await transaction.RollbackAsync();
                        return GetApprovalResponse((int)HttpStatusCode.BadRequest, response.Message, false);
                    }
                }

                // Shared path for every decision that is not a successful final approval, meaning
                // non-final approvals and all rejections.
                var approvalDetails = new ApprovalDetail
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = Int32.Parse(_authenticatedUser.RankId),
                    Comment = comment,
                    Guid = Guid.NewGuid(),
                    MerchantCode = _authenticatedUser.MerchantCode,
                    NormalizationRequestId = NormalizationRequestId,
                    UserId = _authenticatedUser.UserId,
                    CreatedBy = _authenticatedUser.UserId,
                    RoleName = _authenticatedUser.RoleName,
                    ActedUponOn = DateTime.Now
                };

                await _context.ApprovalDetail.AddAsync(approvalDetails);
                await _context.SaveChangesAsync();

                // The count rises for rejections too, so CountOfAuthorized counts decisions, not
                // only approvals.
                request.CountOfAuthorized += 1;

                // A rejection closes the request; the guard at the top then refuses any later
                // decision on it.
                if (!isApproved)
                {
                    request.IsApproved = false;
                    request.StatusId = (int)CreditNoteStatusConstant.Rejected;
                }

                // A non-final approval keeps the current StatusId; only the count changes.
                _context.NormalizationRequest.Update(request);
                await _context.SaveChangesAsync();

                await transaction.CommitAsync();
                // The same success message is returned for rejections.
                return GetApprovalResponse((int)HttpStatusCode.OK, "Approved successfully.", true, true);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on CreditNoteRepository, ApprovedCreditNotRequest");
                // Any exception, including a failed RankId parse, is answered with a 500 that
                // carries the exception message.
                return GetApprovalResponse((int)HttpStatusCode.InternalServerError, ex.Message, false);
            }
        }

        /// <summary>
        /// Rejection goes through the same method with isApproved false, so it never reaches the
        /// external post and no payment period is passed.
        /// </summary>
        public Task<RepositoryResponseDTO<bool>> DisApproveNormalizationRequest(int NormalizationRequestId, string comment)
        {
            return ApproveNormalizationRequest(NormalizationRequestId, false, comment, null);
        }

        /// <summary>
        /// Returns the assessment only if it exists, passes AssessmentPaymentCheck for the payment
        /// and has no other undecided request. excludedRequestId lets a request's own detail view
        /// skip itself in that last check.
        /// </summary>
        public async Task<Response<SearchFromAssessmentDTO>> GetAssessmentInfoByAssessmentRef(string assessmentRef, string paymentRefNo, int excludedRequestId = 0)
        {
            try
            {
                try
                {
                    // Projects the first assessment with this reference into the search DTO; if
                    // there is no such row, the result is null.
                    var assessment = await _assessmentsContext.Assessment.Where(c => c.AssessmentRefNo == assessmentRef).Select(c => new SearchFromAssessmentDTO
                    {
                        PayerName = c.PayerName,
                        AssessmentRefNo = c.AssessmentRefNo,
                        AgentUtin = c.AgentUtin,
                        Platformcode = c.Platformcode,
                        TotalAmount = c.TotalAmount,
                        Address = c.Address,
                        AgencyCode = c.AgencyCode,
                        AgencyName = c.AgencyName,
                        AmountPaid = c.AmountPaid,
                        AssessmentApprovedBy = c.AssessmentApprovedBy,
                        AssessmentBalance = c.AssessmentBalance,
                        AssessmentCreatedBy = c.AssessmentCreatedBy,
                        AssessmentCreatedDate = c.AssessmentCreatedDate,
                        AssessmentDateApproved = c.AssessmentDateApproved,
                        AssessmentId = c.AssessmentId,
                        DateCreated = c.DateCreated,
                        DatePushtoElvelix = c.DatePushtoElvelix,
                        DateReversed = c.DateReversed,
                        IsReversed = c.IsReversed,
                        Location = c.Location,
                        MerchantCode = c.MerchantCode,
                        RevenueCode = c.RevenueCode,
                        RevenueName = c.RevenueName,
                        TaxYear = c.TaxYear

                    }).FirstOrDefaultAsync();

                    // A missing assessment returns the NotFound message before any payment check
                    // runs.
                    if (assessment == null)
                        return ApplicationConstants.NotFoundMessage<SearchFromAssessmentDTO>(null, "No Assessment Reference Number found");

                    // CheckValidation is built for each call over the reconciliation, collection
                    // and assessment contexts and decides whether the payment may be used for this
                    // assessment. On failure, its message is passed back.
                    var checkValidation = new CheckValidation(_reconcileContext, _icmaCollectionContext, _assessmentsContext, _logger);
                    // YearChecker comes from the APICredentials section. A missing or non-integer
                    // value makes int.Parse throw, and the outer catch then returns null.
                    var yearChecker = int.Parse(_config.GetSection("APICredentials")["YearChecker"]);
                    var result = await checkValidation.AssessmentPaymentCheck(paymentRefNo, assessment.AssessmentRefNo, yearChecker);
                    if (!result.Succeeded)
                    {
                        return ApplicationConstants.FailureMessage<SearchFromAssessmentDTO>(null, result.Message);
                    }

                    // Loads every request on this assessment reference. Any request with
                    // IsApproved null, other than excludedRequestId, blocks the lookup; approved
                    // or rejected ones do not.
                    var getNormalizations = await _context.NormalizationRequest.Where(c => c.AssessmentReferenceNumber == assessmentRef).ToListAsync();
                    if (getNormalizations.Any(c => c.IsApproved == null && c.NormalizationRequestId != excludedRequestId))
                    {
                        return ApplicationConstants.FailureMessage<SearchFromAssessmentDTO>(null, "One or more occurence of the Assessment no is awaiting approval, please contact the approving officer");
                    }

                    return ApplicationConstants.SuccessMessage(assessment, "Record Retrieved");
                }
                catch (NullReferenceException ex)
                {
                    Log.Error(ex.Message, $"No assesment was found for {assessmentRef}, CreditNoteRequestRepository,GetAssessmentInfoByAssessmentRef");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured");
                return null;
            }
        }

        /// <summary>
        /// Lists the requests raised by one user, newest request date first; any failure gives an
        /// empty list.
        /// </summary>
        public async Task<List<NormalizationRequestDTO>> GetNormalizationRequestListByUserId(string userId)
        {
            try
            {
                return await _context.NormalizationRequest.Where(c => c.RequestedById == userId)
                        .OrderByDescending(c => c.DateRequested)
                        .Select(c => new NormalizationRequestDTO
                        {
                            ActualAmount = c.ActualAmount,
                            AmountUsed = c.AmountUsed,
                            CountOfChecked = c.CountOfChecked,
                            CountOfAuthorized = c.CountOfAuthorized,
                            ModuleApprovalId = c.ModuleApprovalId,
                            DateRequested = c.DateRequested,
                            Balance = c.Balance,
                            NormalizationRequestId = c.NormalizationRequestId,
                            DateApproved = c.DateApproved,
                            IsApproved = c.IsApproved,
                            MerchantCode = c.MerchantCode,
                            NoOfAuthorizersRequired = c.NoOfAuthorizersRequired,
                            NoOfCheckersRequired = c.NoOfCheckersRequired,
                            PaymentReferenceNumber = c.PaymentReferenceNumber,
                            RequestedBy = c.RequestedByName,
                            AssessmentReferenceNumber = c.AssessmentReferenceNumber,
                            IsApprovalSequence = c.IsApprovalSequence
                        }).ToListAsync();
            }
            catch (Exception)
            {
                return new List<NormalizationRequestDTO>();
            }
        }

        /// <summary>
        /// Gathers a request together with its approvals and the assessment and payment lookups
        /// shown beside it.
        /// </summary>
        public async Task<NormalizationDetail> GetNormalizationRequestDetailsByCreditRequestId(int creditRequestId)
        {
            try
            {
                // ActedUponOn is filled from CreatedOn here, not from the stored ActedUponOn.
                var getNormalizationApprovalList = await _context.ApprovalDetail.Where(c => c.NormalizationRequestId == creditRequestId).Include(x => x.NormalizationRequest).Select(c => new NormalizationRequestApprovalDetailDTO
                {
                    ApproverUserId = c.UserId,
                    Comment = c.Comment,
                    NormalizationRequestId = c.NormalizationRequestId,
                    ApprovalDetailId = c.ApprovalDetailId,
                    ActedUponOn = Convert.ToDateTime(c.CreatedOn)
                }).ToListAsync();

                // An unknown id gives null here; the property reads below then throw into the
                // catch, which returns null for the whole detail.
                var getNormalizationRequest = await GetCreditNoteRequestById(creditRequestId);

                // The request's own id is passed as the exclusion, so its own undecided state does
                // not make these lookups fail; other undecided requests on the same references
                // still do.
                var SearchFromAssessmentList = await GetAssessmentInfoByAssessmentRef(getNormalizationRequest.AssessmentReferenceNumber, getNormalizationRequest.PaymentReferenceNumber, creditRequestId);

                var SearchFromReconciliationList = await SearchByPaymentRef(getNormalizationRequest.PaymentReferenceNumber, creditRequestId);

                // Only the Data of each lookup is kept, so a failed lookup leaves that part null.
                // A null response from either lookup makes .Data throw, and the method then
                // returns null.
                return new NormalizationDetail()
                {
                    NormalizationRequest = getNormalizationRequest,
                    ApprovalDetails = getNormalizationApprovalList,
                    SearchFromAssessmentDTO = SearchFromAssessmentList.Data,
                    SearchFromReconciliationDTO = SearchFromReconciliationList.Data
                };
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured in CreditNoteRepository, GetCreditNoteDetail");
                return null;
            }
        }

        /// <summary>
        /// Returns every request, of any status and merchant, on which the given user has recorded
        /// no ApprovalDetail, ordered by DateApproved descending. There is no catch, so database
        /// errors reach the caller.
        /// </summary>
        public async Task<List<NormalizationRequestDTO>> GetNormalizationRequestsNotAttendedToByUser(string userId)
        {
            return await _context.NormalizationRequest
                             .Where(c => !_context.ApprovalDetail.Any(a => a.NormalizationRequestId == c.NormalizationRequestId && a.UserId == userId))
                             .Select(c => new NormalizationRequestDTO
                             {
                                 ActualAmount = c.ActualAmount,
                                 AmountUsed = c.AmountUsed,
                                 CountOfChecked = c.CountOfChecked,
                                 CountOfAuthorized = c.CountOfAuthorized,
                                 ModuleApprovalId = c.ModuleApprovalId,
                                 DateRequested = c.DateRequested,
                                 Balance = c.Balance,
                                 NormalizationRequestId = c.NormalizationRequestId,
                                 DateApproved = c.DateApproved,
                                 IsApproved = c.IsApproved,
                                 MerchantCode = c.MerchantCode,
                                 NoOfAuthorizersRequired = c.NoOfAuthorizersRequired,
                                 NoOfCheckersRequired = c.NoOfCheckersRequired,
                                 PaymentReferenceNumber = c.PaymentReferenceNumber,
                                 RequestedBy = c.RequestedByName,
                                 AssessmentReferenceNumber = c.AssessmentReferenceNumber,
                                 IsApprovalSequence = c.IsApprovalSequence
                             })
                             .OrderByDescending(c => c.DateApproved)
                             .ToListAsync();
        }


        /// <summary>
        /// Checks whether a payment reference can still be used for a normalization request and
        /// returns its details with the remaining balance. The reconciliation Collection is tried
        /// first; the collection reports are consulted only when it has no row.
        /// </summary>
        public async Task<RepositoryResponseDTO<SearchFromReconciliationDTO>> SearchByPaymentRef(string paymentRef, int excludedRequestId = 0)
        {
            try
            {
                // Case-insensitive match: both sides are lowercased and the argument is trimmed.
                var reconciliationInfo = await _reconcileContext.Collection.Where(c => c.PaymentRefNumber.ToLower() == paymentRef.ToLower().Trim()).FirstOrDefaultAsync();
                if (reconciliationInfo is null)
                {
                    // Reversed reports are ignored, and this lookup uses plain equality without
                    // trimming.
                    var collectionRevenueInfo = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(c => c.PaymentRefNumber == paymentRef && c.IsReversed == false);
                    if (collectionRevenueInfo is null)
                    {
                        return GetResponse((int)HttpStatusCode.NotFound, "No record found for payment ref number specified", false);
                    }

                    // A report without a PayerUtin has not been normalized yet and cannot be used.
                    if (collectionRevenueInfo is not null && String.IsNullOrEmpty(collectionRevenueInfo.PayerUtin))
                        return GetResponse((int)HttpStatusCode.BadRequest, "This payment is yet to be normalized, kindly Normalize and try again", false);


                    if (!string.IsNullOrEmpty(collectionRevenueInfo.AssessmentNo))
                    {
                        // A report tied to an assessment number with a negative PaymentBalance is
                        // answered NotFound, with a message naming that assessment.
                        if (collectionRevenueInfo.PaymentBalance < 0)
                            return GetResponse((int)HttpStatusCode.NotFound, "This payment was made with assessment ref no. " + collectionRevenueInfo.AssessmentNo, false);
                    }

                    // Any undecided request on this payment, other than excludedRequestId, blocks
                    // it.
                    var getNormalization = await _context.NormalizationRequest.Where(c => c.PaymentReferenceNumber == paymentRef).ToListAsync();
                    if (getNormalization.Any(c => c.IsApproved == null && c.NormalizationRequestId != excludedRequestId))
                    {
                        return GetResponse((int)HttpStatusCode.BadRequest, "One or more occurence of the payment ref no is awaiting approval in Assessment Normalization, please contact the approving officer", false);
                    }

                    
                    // The payment is usable only while PaymentBalance is above zero. The DTO then
                    // carries Amount as Balance and the actual remainder in PaymentBalance, and
                    // BranchName fills both branch fields.
                    if (collectionRevenueInfo.PaymentBalance > 0)
                        return GetResponse((int)HttpStatusCode.OK, "Record found", true, new SearchFromReconciliationDTO
                        {
                            AgencyCode = collectionRevenueInfo.AgencyCode,
                            RevenueName = collectionRevenueInfo.RevenueName,
                            BankName = collectionRevenueInfo.BankName,
                            Branchname = collectionRevenueInfo.BranchName,
                            RevenueCode = collectionRevenueInfo.RevenueCode,
                            Payername = collectionRevenueInfo.PayerName,
                            PaymentDate = collectionRevenueInfo.PaymentDate,
                            PaymentRefNumber = collectionRevenueInfo.PaymentRefNumber,
                            Amount = collectionRevenueInfo.Amount,
                            AgencyName = collectionRevenueInfo.AgencyName,
                            BankCode = collectionRevenueInfo.BankCode,
                            Branchcode = collectionRevenueInfo.BranchName,
                            Channel = collectionRevenueInfo.ChannelCode,
                            UsedByPlatform = collectionRevenueInfo.IsUsed.ToString(),
                            Balance = collectionRevenueInfo.Amount,
                            IcmaReceipt = collectionRevenueInfo.IcmaReceipt,
                            PaymentBalance = collectionRevenueInfo.PaymentBalance,
                            PayerAddress = collectionRevenueInfo.PayerAddress,
                            PayerId = collectionRevenueInfo.PayerId,
                            PayerUtin = collectionRevenueInfo?.PayerUtin
                        });

                    // A PaymentBalance of zero, or a negative one on a report with no assessment
                    // number, ends here.
                    return GetResponse((int)HttpStatusCode.BadRequest, "This record has been fully utilized", false);
                }

                // A reconciliation row already marked with a platform is checked against the
                // requests made on it; an unmarked row is returned in full at the end.
                if (reconciliationInfo.UsedByPlatform != null)
                {
                    // Rejected requests are dropped, and the condition keeps both approved and
                    // undecided ones. Among those kept, an undecided one other than
                    // excludedRequestId blocks the payment.
                    var getnormalization = await _context.NormalizationRequest.Where(c => c.PaymentReferenceNumber == paymentRef && c.IsApproved != false).ToListAsync();
                    if (getnormalization.Any(c => c.IsApproved == null && c.NormalizationRequestId != excludedRequestId))
                    {
                        return GetResponse((int)HttpStatusCode.BadRequest, "One or more occurence of the payment ref no is awaiting approval, please contact the approving officer", false);
                    }

                    // The remaining balance is Amount minus the AmountUsed of the kept requests.
                    // An Amount of 100,000 with 60,000 already used returns Balance 40,000, while
                    // used amounts reaching 100,000 count as fully utilized. With no kept requests
                    // the sum is zero and the full amount is returned.
                    if (reconciliationInfo.Amount > getnormalization.Sum(c => c.AmountUsed))
                        return GetResponse((int)HttpStatusCode.OK, "Record found", true, new SearchFromReconciliationDTO
                        {
                            AgencyCode = reconciliationInfo.AgencyCode,
                            RevenueName = reconciliationInfo.RevenueName,
                            BankName = reconciliationInfo.BankName,
                            Branchname = reconciliationInfo.Branchname,
                            RevenueCode = reconciliationInfo.RevenueCode,
                            Payername = reconciliationInfo.Payername,
                            PaymentDate = reconciliationInfo.PaymentDate,
                            PaymentRefNumber = reconciliationInfo.PaymentRefNumber,
                            Amount = reconciliationInfo.Amount,
                            Balance = reconciliationInfo.Amount - getnormalization.Sum(c => c.AmountUsed),
                            AgencyName = reconciliationInfo.AgencyName,
                            BankCode = reconciliationInfo.BankCode,
                            Branchcode = reconciliationInfo.Branchcode,
                            Channel = reconciliationInfo.Channel,
                            UsedByPlatform = reconciliationInfo.UsedByPlatform,
                        });

                    return GetResponse((int)HttpStatusCode.BadRequest, "This record has been fully utilized", false);
                }


                // UsedByPlatform is null here, so no request check is made and the whole Amount is
                // offered as the balance.
                return GetResponse((int)HttpStatusCode.OK, "Record found", true, new SearchFromReconciliationDTO
                {
                    AgencyCode = reconciliationInfo.AgencyCode,
                    RevenueName = reconciliationInfo.RevenueName,
                    BankName = reconciliationInfo.BankName,
                    Branchname = reconciliationInfo.Branchname,
                    RevenueCode = reconciliationInfo.RevenueCode,
                    Payername = reconciliationInfo.Payername,
                    PaymentDate = reconciliationInfo.PaymentDate,
                    PaymentRefNumber = reconciliationInfo.PaymentRefNumber,
                    Amount = reconciliationInfo.Amount,
                    AgencyName = reconciliationInfo.AgencyName,
                    BankCode = reconciliationInfo.BankCode,
                    Branchcode = reconciliationInfo.Branchcode,
                    Channel = reconciliationInfo.Channel,
                    UsedByPlatform = reconciliationInfo.UsedByPlatform,
                    Balance = reconciliationInfo.Amount
                });
            }
            catch (Exception ex)
            {
                // Errors give null rather than a response object.
                Log.Error(ex.Message, "An error has occured in CreditNoteRepository, GetReconciliationInfoByPaymentRef");
                return null;
            }
        }


        /// <summary>
        /// Looks a payment up in the collection reports only, accepting it when it is normalized
        /// but not yet tied to an assessment.
        /// </summary>
        public async Task<RepositoryResponseDTO<SearchFromReconciliationDTO>> SearchPaymentRecordByPaymentRef(string paymentRef)
        {
            try
            {
                // string.Equals inside the query becomes a plain equality comparison in the
                // database.
                var getPayment = await _icmaCollectionContext.CollectionReports
                    .FirstOrDefaultAsync(c => string.Equals(c.PaymentRefNumber, paymentRef));

                if (getPayment is not null)
                {
                    // The checks run in order: reversed, then missing PayerUtin, then an existing
                    // AssessmentNo. Each is answered BadRequest with the reason.
                    if (getPayment.IsReversed)
                        return GetResponse((int)HttpStatusCode.BadRequest, $"This payment {paymentRef} has been reversed, if otherwise, kindly contact admin.", false);

                    if (string.IsNullOrEmpty(getPayment.PayerUtin))
                    {
                        return GetResponse((int)HttpStatusCode.BadRequest, $"This payment {paymentRef} has not been normalized, kindly normalize the payment and try again.", false);
                    }

                    if (!string.IsNullOrEmpty(getPayment.AssessmentNo))
                        return GetResponse((int)HttpStatusCode.BadRequest, $"This payment {paymentRef} already has an assessment ref no. {getPayment.AssessmentNo}.", false);

                    // Balance is the full Amount, and PaymentBalance carries the report's own
                    // remainder.
                    return GetResponse((int)HttpStatusCode.OK, "Record found", true, new SearchFromReconciliationDTO
                    {
                        AgencyCode = getPayment.AgencyCode,
                        RevenueName = getPayment.RevenueName,
                        BankName = getPayment.BankName,
                        Branchname = getPayment.BranchName,
                        RevenueCode = getPayment.RevenueCode,
                        Payername = getPayment.PayerName,
                        PaymentDate = getPayment.PaymentDate,
                        PaymentRefNumber = getPayment.PaymentRefNumber,
                        Amount = getPayment.Amount,
                        AgencyName = getPayment.AgencyName,
                        BankCode = getPayment.BankCode,
                        Branchcode = getPayment.BranchName,
                        Channel = getPayment.ChannelCode,
                        UsedByPlatform = getPayment.IsUsed.ToString(),
                        Balance = getPayment.Amount,
                        IcmaReceipt = getPayment.IcmaReceipt,
                        PaymentBalance = getPayment.PaymentBalance,
                        PayerAddress = getPayment.PayerAddress,
                        PayerId = getPayment.PayerId,
                        PayerUtin = getPayment?.PayerUtin
                    });
                }
                // No report with this reference gives NotFound; exceptions give null.
                return GetResponse((int)HttpStatusCode.NotFound, "Record not found", false);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured in SearchPaymentRecordByPaymentRef");
                return null;
            }
        }


        /// <summary>
        /// Wraps a search result with its HTTP-style code; the defaults describe a failure with no
        /// data.
        /// </summary>
        private RepositoryResponseDTO<SearchFromReconciliationDTO> GetResponse(int responseCode = 0, string message = "", bool succeeded = false, SearchFromReconciliationDTO model = null)
        {
            return new RepositoryResponseDTO<SearchFromReconciliationDTO> { ResponseCode = responseCode, Message = message, Succeeded = succeeded, Data = model };
        }

        /// <summary>
        /// Same wrapper for approval results, where Data mirrors success.
        /// </summary>
        private RepositoryResponseDTO<bool> GetApprovalResponse(int responseCode = 0, string message = "", bool succeeded = false, bool model = false)
        {
            return new RepositoryResponseDTO<bool> { ResponseCode = responseCode, Message = message, Succeeded = succeeded, Data = model };
        }

        /// <summary>
        /// Returns the request with its ApprovalDetail rows, tracked by _context so callers can
        /// change and save it; a missing request or any error gives null.
        /// </summary>
        public async Task<NormalizationRequest> GetCreditNoteRequestById(int id)
        {
            try
            {
                return await _context.NormalizationRequest.Where(c => c.NormalizationRequestId == id).Include(x => x.ApprovalDetail).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on CreditNoteRequestRepository, GetCreditNoteRequestById");
                return null;
            }
        }

        /// <summary>
        /// Lists requests for the current user's role and merchant through the Sp_Normalization
        /// procedure. With a status filter, rows are kept by their Status text; without one, each
        /// row the user has not yet acted on is fetched again with ACTIONED_GET.
        /// </summary>
        public async Task<List<NormalizationDTO>> GetNormalizationRequestList(int? statusId)
        {
            try
            {
                string statusConfirmation = string.Empty;
                // A null or non-positive statusId means no filter. The value is dynamic, so the
                // switch and comparisons below bind at run time, and null matches no case.
                dynamic statusId_sp = (statusId is null || statusId <= 0) ? null : statusId.Value;

                // Maps the status id to the Status text that the procedure rows are matched
                // against. An unrecognised id gives Undefined, which then only matches rows whose
                // Status reads Undefined.
                switch (statusId_sp)
                {
                    case (int)CreditNoteStatusConstant.PendingValidation:
                        statusConfirmation = AssignedConstants.PendingValidation;
                        break;
                    case (int)CreditNoteStatusConstant.PendingAuthorisation:
                        statusConfirmation = AssignedConstants.PendingAuthorization;
                        break;
                    case (int)CreditNoteStatusConstant.Authorized:
                        statusConfirmation = AssignedConstants.Authorized;
                        break;
                    case (int)CreditNoteStatusConstant.Approved:
                        statusConfirmation = AssignedConstants.Approved;
                        break;
                    case (int)CreditNoteStatusConstant.Rejected:
                        statusConfirmation = AssignedConstants.Rejected;
                        break;
                    default:
                        statusConfirmation = "Undefined";
                        break;
                }

                // The GET call passes the module, merchant, lowercased role name, user id and
                // parsed rank; a non-numeric RankId throws and the method returns null.
                DynamicParameters param = new DynamicParameters();
                param.Add("@ActionType", (int)StoreProcedureAction.GET);
                param.Add("@ModuleId", _modulecode.NormalizationModuleId);
                param.Add("@MerchantCode", _authenticatedUser.MerchantCode);
                param.Add("@RoleName", _authenticatedUser.RoleName.ToLower());
                param.Add("@UserId", _authenticatedUser.UserId);
                // Rejected is sent as null, so the procedure returns rows of every status and the
                // Rejected text match below does the filtering. Other statuses are passed through
                // unchanged.
                param.Add("@StatusId", (statusId_sp == (int)CreditNoteStatusConstant.Rejected) ? null : statusId_sp);
                param.Add("@UserRankId", (Int32.Parse(_authenticatedUser.RankId)));

                var response = _dapper.GetAll<NormalizationDTO>(AssignedConstants.Sp_Normalization, param, commandType: CommandType.StoredProcedure);

                // Collects the rows returned to non-admin users.
                HashSet<NormalizationDTO> result = new HashSet<NormalizationDTO>();

                foreach (var item in response)
                {
                    // With a filter, rows are matched on their trimmed, lowercased Status text,
                    // and nothing else is checked for them.
                    if (statusId_sp != null)
                    {
                        if (item.Status.ToLower().Trim() == statusConfirmation.ToLower().Trim())
                        {
                            result.Add(item);
                        }

                        continue;
                    }


                    // Without a filter, each row costs one query for its approvals, plus one more
                    // procedure call when the user has not acted on it.
                    var approvals = await _context.ApprovalDetail.Where(x => x.NormalizationRequestId == item.NormalizationRequestId).ToListAsync();

                    bool isUserExists = false;
                    foreach (var approval in approvals)
                    {
                        if (approval.UserId == _authenticatedUser.UserId)
                        {
                            isUserExists = true;
                        }
                    }

                    // Rows the current user has already acted on are left out.
                    if (!isUserExists)
                    {
                        param = new DynamicParameters();

                        param.Add("@ActionType", (int)StoreProcedureAction.ACTIONED_GET);
                        param.Add("@ModuleId", _modulecode.NormalizationModuleId);
                        param.Add("@MerchantCode", _authenticatedUser.MerchantCode);
                        param.Add("@RoleName", _authenticatedUser.RoleName.ToLower());
                        param.Add("@UserId", _authenticatedUser.UserId);

                        // pass the normalization request id that has been used to fetch the data above, so we can get normalizationDTO of that particular Id. 
                        param.Add("@NormalizationRequestId", item.NormalizationRequestId);
                        param.Add("@UserRankId", (Int32.Parse(_authenticatedUser.RankId)));

                        // statusId_sp is null on this path, so @StatusId is sent as null.
                        param.Add("@StatusId", statusId_sp);

                        // The single row returned for this request id is added in place of the row
                        // from the first call.
                        var data = _dapper.Get<NormalizationDTO>(AssignedConstants.Sp_Normalization, param, commandType: CommandType.StoredProcedure);

                        result.Add(data);
                    }

                }
                // Admin users get every row of the first call, unfiltered even when a status was
                // asked for. The role is compared with exact case, unlike the lowercased value
                // sent to the procedure.
                return _authenticatedUser.RoleName == Enum.GetName(typeof(Roles), Roles.Admin) ? response : result.ToList();

            }
            catch (Exception ex)
            {
                // Errors give null.
                Log.Error(ex, "Error occured while performing operation");
                return null;
            }
        }

        /// <summary>
        /// Records one checker's validation of a request. Each call adds an ApprovalDetail, and
        /// when CountOfChecked reaches NoOfCheckersRequired the request moves to
        /// PendingAuthorisation.
        /// </summary>
        public async Task<Response<string>> ValidateNormalizationRequest(string Comment,int NormalisationRequestId)
        {
            try
            {
                // Comment must be non-empty and the id positive before the request is looked up,
                // and each failure returns its own message.
                if (String.IsNullOrEmpty(Comment))
                {
                    return (ApplicationConstants.FailureMessage("Comment is required"));
                }

                if (NormalisationRequestId < 1)
                {
                    return (ApplicationConstants.FailureMessage("NormalisationRequestId is required"));
                }

                var normalization = await _context.NormalizationRequest.Where(x => x.NormalizationRequestId == NormalisationRequestId).FirstOrDefaultAsync();
                if (normalization is null)
                {
                    return (ApplicationConstants.FailureMessage("No request exist with this NormalisationRequestId"));
                }
                var approvalDetails = new ApprovalDetail
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = Int32.Parse(_authenticatedUser.RankId),
                    Comment = Comment,
                    Guid = Guid.NewGuid(),
                    MerchantCode = _authenticatedUser.MerchantCode,
                    NormalizationRequestId = NormalisationRequestId,
                    UserId = _authenticatedUser.UserId,
                    CreatedBy = _authenticatedUser.UserId,
                    RoleName = _authenticatedUser.RoleName,
                    ActedUponOn = DateTime.Now
                };

                await _context.ApprovalDetail.AddAsync(approvalDetails);

                // The count is only touched when the ApprovalDetail row was saved.
                if (await _context.SaveChangesAsync() > 0)
                {
                    var countofChecked = normalization.CountOfChecked + 1;

                    // Example: with NoOfCheckersRequired 2, the first check takes CountOfChecked
                    // from 0 to 1 and leaves the status unchanged; the second takes it to 2 and
                    // sets PendingAuthorisation.
                    if (countofChecked == normalization.NoOfCheckersRequired)
                    {
                        normalization.CountOfChecked = countofChecked;
                        normalization.StatusId = (int)CreditNoteStatusConstant.PendingAuthorisation;
                        _context.NormalizationRequest.Update(normalization);
                    }
                    else if( normalization.CountOfChecked < normalization.NoOfCheckersRequired)
                    {
                        // Still short of the required number, so the count rises and the status
                        // stays. Once the count is at or above the requirement neither branch
                        // runs, so later checks add an ApprovalDetail but change nothing else.
                        normalization.CountOfChecked = countofChecked;                    
                        _context.NormalizationRequest.Update(normalization);
                    }

                    // Success is reported once the ApprovalDetail was stored, whatever this save
                    // returns.
                    await _context.SaveChangesAsync();

                    return (ApplicationConstants.SuccessMessage("Success"));
                }

                // Reached when saving the ApprovalDetail wrote no rows.
                return (ApplicationConstants.FailureMessage("An error has occured"));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation: ValidateNormalizationReques");
                // Exceptions give null instead of a Response.
                return null;
            }
        }

        /// <summary>
        /// Returns an assessment and the payment record for a pair of references. The
        /// reconciliation Collection is taken first, and the unreversed collection report only when
        /// there is no such row.
        /// </summary>
        public async Task<Response<AssessmentCollectionDTO>> GetAssessmentAndCollection(string PaymentRefNo, string AssessmentRefNo)
        {
            if (string.IsNullOrEmpty(PaymentRefNo))
            {
                return (ApplicationConstants.FailureMessage<AssessmentCollectionDTO>(null, "Payment Reference No is required"));
            }
            if (string.IsNullOrEmpty(AssessmentRefNo))
            {
                return (ApplicationConstants.FailureMessage<AssessmentCollectionDTO>(null, "Assessment Reference No is required"));
            }

            Collection Collection = new Collection();
            CollectionReport CollectionsReport = new CollectionReport();

            // A missing assessment leaves Assessment null, and the method still reports success.
            var Assessment = await _assessmentsContext.Assessment.Where(c => c.AssessmentRefNo == AssessmentRefNo).Select(c => new SearchFromAssessmentDTO
            {
                PayerName = c.PayerName,
                AssessmentRefNo = c.AssessmentRefNo,
                AgentUtin = c.AgentUtin,
                Platformcode = c.Platformcode,
                TotalAmount = c.TotalAmount,
                Address = c.Address,
                AgencyCode = c.AgencyCode,
                AgencyName = c.AgencyName,
                AmountPaid = c.AmountPaid,
                AssessmentApprovedBy = c.AssessmentApprovedBy,
                AssessmentBalance = c.AssessmentBalance,
                AssessmentCreatedBy = c.AssessmentCreatedBy,
                AssessmentCreatedDate = c.AssessmentCreatedDate,
                AssessmentDateApproved = c.AssessmentDateApproved,
                AssessmentId = c.AssessmentId,
                DateCreated = c.DateCreated,
                DatePushtoElvelix = c.DatePushtoElvelix,
                DateReversed = c.DateReversed,
                IsReversed = c.IsReversed,
                Location = c.Location,
                MerchantCode = c.MerchantCode,
                RevenueCode = c.RevenueCode,
                RevenueName = c.RevenueName,
                TaxYear = c.TaxYear

            }).FirstOrDefaultAsync();

            // Case-insensitive, trimmed match, as in SearchByPaymentRef.
            Collection = await _reconcileContext.Collection.Where(c => c.PaymentRefNumber.ToLower() == PaymentRefNo.ToLower().Trim()).FirstOrDefaultAsync();
            if (Collection is null)
            {
                // Queried only when the reconciliation has no row; a missing report leaves
                // CollectionsReport null.
                CollectionsReport = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(c => c.PaymentRefNumber == PaymentRefNo && c.IsReversed == false);
            }

            var response = new AssessmentCollectionDTO
            {
                Assessment = Assessment
            };

            // Collection holds whichever record was found. When neither exists it is null, and
            // success is still returned.
            if (Collection is null)
            {
                response.Collection = CollectionsReport;
            }
            else
            {
                response.Collection = Collection;
            }

            return (ApplicationConstants.SuccessMessage(response, "Retrieved successfully"));

        }

        /// <summary>
        /// Returns a request mapped through AutoMapper, with each approval detail given the
        /// approver's full name and a status name.
        /// </summary>
        public async Task<SingleNormalizationResponseDTO> GetNormalizationRequestById(int id)
        {
            try
            {
                // Loads the request together with its ApprovalDetail rows so that the mapped DTO
                // carries them.
                var result = await _context.NormalizationRequest.Where(c => c.NormalizationRequestId == id).Include(x => x.ApprovalDetail).FirstOrDefaultAsync();
                var response = _mapper.Map<SingleNormalizationResponseDTO>(result);

                foreach(var item in response.ApprovalDetail)
                {
                    // One user lookup is made per approval. An approver who cannot be found makes
                    // the name read throw, and the catch then returns null for the whole request.
                    var user = await _userManager.FindByIdAsync(item.UserId);

                    item.FullName = user.FirstName + " " + user.LastName;
                    // A StatusId of 0 gives a null Status; any other value is named from
                    // ApprovalStatusEnum.
                    item.Status = item.StatusId != 0 ? Enum.GetName(typeof(ApprovalStatusEnum), item.StatusId) : null;
                }

                return response;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on CreditNoteRequestRepository, GetCreditNoteRequestById");
                return null;
            }
        }

        /// <summary>
        /// Sends the final approval of a request to the external endpoint and returns its response.
        /// There is no catch, so a missing request, user, assessment or collection report throws to
        /// the caller.
        /// </summary>
        public async Task<ExternalApiResponse> PostToExternalEndpoint(int NormalizationRequestId, string Comment, string approvedBy, AppId appId, string PaymentPeriod)
        {            

                // The request is read again from _context by id, and the two user lookups supply
                // the requester's and the approver's names.
                var requestObject = await _context.NormalizationRequest.Where(c => c.NormalizationRequestId == NormalizationRequestId).FirstOrDefaultAsync();
                var approvedByName = await _userManager.FindByIdAsync(approvedBy);
                var requester = await _userManager.FindByIdAsync(requestObject.CreatedBy);

                var assessment = await _assessmentsContext.Assessment.FirstOrDefaultAsync(c => c.AssessmentRefNo == requestObject.AssessmentReferenceNumber);
              
                // The collection report supplies the bank, branch, channel and payer address
                // fields.
                var extCollection = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(c => c.PaymentRefNumber == requestObject.PaymentReferenceNumber);
                

                // appId and sourceId are both AppId.NormalizeCredit, and paymentPeriod and
                // proposedAmount come from the stored request.
                var request = new ExternalPostRequestDTO
                {
                    platFormName = assessment.Platformcode,
                    appId = (int)AppId.NormalizeCredit,
                    assessmentNo = assessment.AssessmentRefNo,
                    proposedAmount = (decimal?)requestObject.AmountUsed,
                    year = assessment.TaxYear,
                    sourceId = (int)AppId.NormalizeCredit,
                    requestedBy = $"{requester.FirstName} {requester.LastName}",
                    approvedBy = $"{approvedByName.FirstName} {approvedByName.LastName}",
                    paymentRefNumber = requestObject.PaymentReferenceNumber,
                    payerName = assessment.PayerName,
                    payerUtin = assessment.AgentUtin,
                    revenueCode = assessment.RevenueCode,
                    revenueName = assessment.RevenueName,
                    agencyCode = assessment.AgencyCode,
                    agencyName = assessment.AgencyName,
                    paymentPeriod = requestObject.PaymentPeriod,
                    payerAddress = extCollection.PayerAddress,
                    bankCode = extCollection.BankCode,
                    bankName = extCollection.BankName,
                    branchCode = extCollection.BranchCode,
                    branchName = extCollection.BranchName,
                    paymentChannel = extCollection.ChannelCode
                };

                // The URL is the base and endpoint values from the ExternalLinks configuration
                // joined as plain strings, so any slash between them has to be in the configured
                // values.
                var externalBaseUrl = _config.GetSection("ExternalLinks")["ProcessRequestBaseUrl"];
                var externalUrl = _config.GetSection("ExternalLinks")["ProcessRequestEndpointUrl"];

                return await _httpClientHelperService.PostAsync<ExternalPostRequestDTO, ExternalApiResponse>(externalBaseUrl + externalUrl, request, "", "", "");
        }

        #region start of normalise payment

        /// <summary>
        /// Lists undecided payment normalisation requests for the configured merchant, newest
        /// first; errors give an empty list.
        /// </summary>
        public async Task<List<NormalisationRequestDto>> GetPendingNormalizationRequestList()
        {
            try
            {
                return await _paymentNormalisationDataContext.NormalisationRequests
                        .Where(a => a.MerchantCode == _modulecode.MerchantCode && a.IsApproved == null)
                        .OrderByDescending(c => c.RequestedDate)
                        .Select(x => new NormalisationRequestDto()
                        {
                            MerchantCode = x.MerchantCode,
                            NormalisationRequestId = x.NormalisationRequestId,
                            PayerUtin = x.PayerUtin,
                            PayerName = x.PayerName,
                            PaymentRefNumber = x.PaymentRefNumber,
                            PayerType = x.PayerType,
                            PaymentName = x.PaymentName,
                            PaymentAmount = x.PaymentAmount,
                            PaymentDate = x.PaymentDate,
                            RevenueCode = x.RevenueCode,
                            RevenueName = x.RevenueName,
                            RequestedBy = x.RequestedBy,
                            RequestedDate = x.RequestedDate,
                            TransactionId = x.TransactionId,
                            IsApproved = x.IsApproved,
                            ApprovedBy = x.ApprovedBy,
                            ApprovedComments = x.ApprovedComments,
                            ApprovedDate = x.ApprovedDate
                        })
                        .ToListAsync();
            }
            catch (Exception)
            {
                return new List<NormalisationRequestDto>();
            }
        }

        /// <summary>
        /// Runs the auto-reconcile procedure, then lists the undecided requests for Tcc payers of
        /// the configured merchant, newest first.
        /// </summary>
        public async Task<List<NormalisationRequestDto>> GetNormalisationRequestForApprovalForAGPayers()
        {
            try
            {
                // Runs to completion before the query starts. If it throws, the list is not read
                // and an empty list is returned.
                AutoReconcileNormalizedPayment();

                return await _paymentNormalisationDataContext.NormalisationRequests
                        .Where(a => a.MerchantCode == _modulecode.MerchantCode
                        && a.IsApproved == null &&
                        a.PayerType == (int)PayerType.Tcc)
                        .OrderByDescending(c => c.RequestedDate)
                        .Select(x => new NormalisationRequestDto()
                        {
                            MerchantCode = x.MerchantCode,
                            NormalisationRequestId = x.NormalisationRequestId,
                            PayerUtin = x.PayerUtin,
                            PayerName = x.PayerName,
                            PaymentRefNumber = x.PaymentRefNumber,
                            PayerType = x.PayerType,
                            PaymentName = x.PaymentName,
                            PaymentAmount = x.PaymentAmount,
                            PaymentDate = x.PaymentDate,
                            RevenueCode = x.RevenueCode,
                            RevenueName = x.RevenueName,
                            RequestedBy = x.RequestedBy,
                            RequestedDate = x.RequestedDate,
                            TransactionId = x.TransactionId,
                            IsApproved = x.IsApproved,
                            ApprovedBy = x.ApprovedBy,
                            ApprovedComments = x.ApprovedComments,
                            ApprovedDate = x.ApprovedDate
                        })
                        .ToListAsync();
            }
            catch (Exception)
            {
                return new List<NormalisationRequestDto>();
            }
        }


        /// <summary>
        /// Same listing for Utin payers, without the auto-reconcile step.
        /// </summary>
        public async Task<List<NormalisationRequestDto>> GetNormalisationRequestForApprovalForDAPayers()
        {
            try
            {
                return await _paymentNormalisationDataContext.NormalisationRequests
                        .Where(a => a.MerchantCode == _modulecode.MerchantCode
                        && a.IsApproved == null &&
                        a.PayerType == (int)PayerType.Utin)
                        .OrderByDescending(c => c.RequestedDate)
                        .Select(x => new NormalisationRequestDto()
                        {
                            MerchantCode = x.MerchantCode,
                            NormalisationRequestId = x.NormalisationRequestId,
                            PayerUtin = x.PayerUtin,
                            PayerName = x.PayerName,
                            PaymentRefNumber = x.PaymentRefNumber,
                            PayerType = x.PayerType,
                            PaymentName = x.PaymentName,
                            PaymentAmount = x.PaymentAmount,
                            PaymentDate = x.PaymentDate,
                            RevenueCode = x.RevenueCode,
                            RevenueName = x.RevenueName,
                            RequestedBy = x.RequestedBy,
                            RequestedDate = x.RequestedDate,
                            TransactionId = x.TransactionId,
                            IsApproved = x.IsApproved,
                            ApprovedBy = x.ApprovedBy,
                            ApprovedComments = x.ApprovedComments,
                            ApprovedDate = x.ApprovedDate
                        })
                        .ToListAsync();
            }
            catch (Exception)
            {
                return new List<NormalisationRequestDto>();
            }
        }

        #endregion

        /// <summary>
        /// Replaces a user's revenue codes with those in the request. The old rows are deleted and
        /// saved first, then the new ones are added and saved, so a failure between the two saves
        /// leaves the user with no codes.
        /// </summary>
        public async Task<Response<string>> UpdateUserRevenueAsync(UpdateUserRevenueDto request)
        {
            var response = new Response<string>();

            // An empty UserId or an empty RevenueCode list is refused, so this method cannot be
            // used to clear a user's codes.
            if (!string.IsNullOrWhiteSpace(request.UserId) && request.RevenueCode.Any())
            {
                var getUser = await _userManager.FindByIdAsync(request.UserId);

                if (getUser is null)
                {
                    response.Message = "User not found";
                    return response;
                }

                // Every existing row for the user is loaded so that all of them can be removed.
                var userRevenues = await _context.UserRevenue.Where(x => x.UserId == request.UserId).ToListAsync();

                //clear all existing revenues
                if (userRevenues.Any())
                {
                     _context.UserRevenue.RemoveRange(userRevenues);
                    await _context.SaveChangesAsync();
                }

                //add new user revenues
                var newRevenues = request.RevenueCode.Select(x => new UserRevenue
                {
                    UserId = request.UserId,
                    RevenueCode = x,
                    CreatedBy = _authenticatedUser != null ? _authenticatedUser.UserName : "",
                    CreatedDate = DateTime.Now
                }).ToList();

                // Each requested code becomes one new row, duplicates included, stamped with the
                // acting user's name or an empty string when no authenticated user is available.
                await _context.UserRevenue.AddRangeAsync(newRevenues);

                var result = await _context.SaveChangesAsync();

                // Succeeded reflects whether the final save wrote any rows.
                response.Succeeded = result > 0;
                response.Message = result > 0 ? "Record updated successfully" : "Update failed";
            }
            else
            {
                response.Message = "Provide a valid object to complete your request";
            }

            return response;
        }

        /// <summary>
        /// Returns the revenue codes assigned to a user together with their names, which are taken
        /// from the collection database.
        /// </summary>
        public async Task<Response<List<UserRevenueResponseDto>>> GetUserRevenueAsync(string userId)
        {
            var response = new Response<List<UserRevenueResponseDto>>();

            if (!string.IsNullOrWhiteSpace(userId))
            {
                var getUser = await _userManager.FindByIdAsync(userId);

                if (getUser is null)
                {
                    response.Message = "User not found";
                    return response;
                }

                // Codes come from _context and names from CollectionRevenue, matched with
                // Contains, so a code with no CollectionRevenue row is dropped.
                var userRevenue = await _context.UserRevenue.Where(x => x.UserId == userId)
                    .Select(x => x.RevenueCode)
                    .ToListAsync();

                var revList = new List<UserRevenueResponseDto>();

                if (userRevenue.Any())
                {
                    revList = await _icmaCollectionContext.CollectionRevenue
                        .Where(x => userRevenue.Contains(x.RevenueCode))
                        .Select(rev => new UserRevenueResponseDto
                        {
                            RevenueCode = rev.RevenueCode,
                            RevenueName = rev.RevenueName
                        }).ToListAsync();
                }

                // A user with no matching revenues gets Succeeded false and an empty list, with no
                // message set.
                response.Succeeded = revList.Any();
                response.Data = revList;
            }
            else
            {
                response.Message = "User id can not be null or empty";
            }

            return response;
        }

        /// <summary>
        /// Maps the still-undecided requests among the given ids to normalise DTOs, using
        /// RequestedBy as NormalisedBy. Ids already decided or not found are left out, and no
        /// merchant filter applies.
        /// </summary>
        public List<CollectionNormaliseDto> GetNormalisationRequestForApproval(List<long> requestIds)
        {
            return _paymentNormalisationDataContext.NormalisationRequests
                .Where(x => x.IsApproved == null && requestIds.Contains(x.NormalisationRequestId)).Select(x => new CollectionNormaliseDto()
                {
                    PaymentRefNumber = x.PaymentRefNumber,
                    PayerUtin = x.PayerUtin,
                    PayerName = x.PayerName,
                    NormalisedBy = x.RequestedBy
                }).ToList();
        }

        /// <summary>
        /// Runs Sp_AutoReconcileNormalizedPayment for the configured merchant on the
        /// PaymentNormalisationsConnection. It returns nothing, and its exceptions go to the
        /// caller.
        /// </summary>
        private void AutoReconcileNormalizedPayment()
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@MerchantCode", _modulecode.MerchantCode);
            _dapper.Execute(AssignedConstants.Sp_AutoReconcileNormalizedPayment, param, commandType: CommandType.StoredProcedure, _modulecode.PaymentNormalisationsConnection);
        }
    }
}
