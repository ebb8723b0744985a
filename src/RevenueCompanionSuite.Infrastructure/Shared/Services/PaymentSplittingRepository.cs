/*
 * Splits one received payment into several child receipts and runs the split through a checker and
 * authorizer approval flow before it is sent on to collection and printing services.
 * AddSplittedPayment writes a parent row and its children into TempSplitReceipt, with children
 * linked to the parent through ParentID. ApprovePayment records each reviewer action in
 * SplitPaymentApprovalDetail. On the final authorizer approval it asks SplitPaymentHelper to
 * assign payment references to the children, flags the ICMA collection report as split, and
 * deletes the temp rows. Finished splits are read from SplitReceipt, where NotifyCollection,
 * SendToCollection and PrintOnlineLocalReceipt call external endpoints configured under the
 * ExternalLinks section. Pending lists come from the Sp_PaymentSplitting stored procedure through
 * Dapper, filtered by the caller's role, merchant, user and rank.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using Dapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.DTOs.CreditNote;
using RevenueCompanionSuite.Application.DTOs.Normalization;
using RevenueCompanionSuite.Application.DTOs.PaymentSplitting;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Constants;
using RevenueCompanionSuite.Domain.Entities.PaymentSplitting;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Infrastructure.Shared.Helpers;
using RevenueCompanionSuite.Application.DTOs.Shared;
using Serilog;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Every method works against two tables that share one shape. TempSplitReceipt holds requests
    /// still in approval and SplitReceipt holds finished splits. In both tables a parent row has a
    /// null ParentID and each child row carries the parent's Id in ParentID.
    /// </summary>
    public class PaymentSplittingRepository : IPaymentSplittingRepository
    {
        /// <summary>
        /// The logger is used only by NotifyCollection, which writes the outgoing request and the
        /// remote response as JSON. Other methods log through the static Serilog Log instead.
        /// </summary>
        readonly ILogger<string> _logger;
        private readonly IAuthenticatedUserService _authenticatedUser;
        /// <summary>
        /// Copied from the DefaultConnection setting in the constructor. Database access in this
        /// class goes through the injected contexts and the Dapper service rather than this string.
        /// </summary>
        string constring;
        private readonly IOptions<ConnectionStrings> myconnectionString;
        private readonly IOptions<ExternalLinks> _externalLinks;
        private readonly IDapper _dapper;
        private readonly IMapper _mapper;
        private readonly ApplicationDbContext _context;
        private readonly IAuditRepository _auditRepository;
        private readonly AssessmentsContext _assessmentsContext;
        /// <summary>
        /// Built in the constructor over the same ApplicationDbContext, mapper, logger and user
        /// service that this class holds, rather than being injected.
        /// </summary>
        private readonly SplitPaymentHelper _splitHelper;
        private readonly IReconcileContext _reconcileContext;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly UserManager<ApplicationUser> _userManager;
        private readonly IHttpClientHelperService _httpClientHelperService;
        public readonly INormalizationRepository _normalizationRepository;
        /// <summary>
        /// Holds the configured module codes. AddSplittedPayment matches its PaymentSplitting code
        /// against the Module table. The pending-list methods read the same
        /// ModuleCode:PaymentSplitting key directly from _config.
        /// </summary>
        private ModuleCode _modulecode { get; }
        public IConfiguration _config { get; }

        public PaymentSplittingRepository(ILogger<string> logger,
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
                                   UserManager<ApplicationUser> userManager,
                                   IHttpClientHelperService httpClientHelperService,
                                   IConfiguration configuration,
                                   IMapper mapper, INormalizationRepository normalizationRepository)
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
            _normalizationRepository = normalizationRepository;
            // The helper gets the very same _context instance, so work it does on that context is
            // tracked alongside this class's changes.
            _splitHelper = new SplitPaymentHelper(_context, _mapper, _logger, _authenticatedUser);
        }
        /// <summary>
        /// Creates a split request in TempSplitReceipt: one parent row for the whole payment plus
        /// one child row per entry in ChildPayments. All of them start unapproved, with both
        /// approval counters at zero.
        /// </summary>
        public async Task<Response<bool>> AddSplittedPayment(ReceiptSplittedRequestDTO request)
        {
            try
            {
                // Joins the approval configuration to its module and keeps the row whose code is
                // the PaymentSplitting module code. The required authorizer and checker counts
                // from that row are stamped onto the new request. ApprovePayment later compares
                // against these stored counts, not against the live configuration.
                var moduleApproval = await (from c in _context.ModuleApprovalConfig
                                            join m in _context.Module
                                            on c.ModuleId equals m.ModuleId
                                            select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence })
                           .FirstOrDefaultAsync(c => c.Code == _modulecode.PaymentSplitting);
                // Without an approval configuration there are no approval counts to stamp on the
                // rows, so the request stops before anything is written.
                if (moduleApproval == null)
                    return ApplicationConstants.FailureMessage<bool>(false, "Approval setting not complete for this module");
                //Validate if the amount splitted is equal to total amount paid.
                var totalCostArr = new List<decimal>();
                // Each child amount is rounded to two decimals before summing, and the sum is
                // rounded again. For example, children of 100.004 and 49.996 round to 100.00 and
                // 50.00, giving 150.00, which matches a paid amount of 150.00. Any difference of
                // 0.01 or more is refused. An empty ChildPayments list sums to zero and passes
                // only when the paid amount also rounds to zero.
                request.ChildPayments.ForEach(x =>
                {
                    totalCostArr.Add(Math.Round(x.AmountPaid, 2));
                });

                if (Math.Round(totalCostArr.Sum(), 2) !=
                    Math.Round(request.AmountPaid, 2))
                    return ApplicationConstants.FailureMessage<bool>(false, "The splitted Amount is not equal to total paid amount");

                // The parent is mapped from the whole request and then given the requester,
                // merchant, approval ids and zeroed counters. ApprovePayment raises CountOfChecked
                // and CountOfAuthorized from these starting values.
                var parentRequest = _mapper.Map<TempSplitReceipt>(request);
                parentRequest.RequestBy = _authenticatedUser.UserId;
                parentRequest.AmountPaid = Math.Round(request.AmountPaid, 2);
                parentRequest.RequestedOn = DateTime.Now;
                parentRequest.ModuleApprovalId = moduleApproval.ModuleApprovalId;
                parentRequest.MerchantCode = _authenticatedUser.MerchantCode;
                parentRequest.NoOfAuthorizersRequired = moduleApproval.NoOfAuthorizersRequired;
                parentRequest.NoOfCheckersRequired = moduleApproval.NoOfCheckersRequired;
                parentRequest.CountOfChecked = 0;
                parentRequest.CountOfAuthorized = 0;
                parentRequest.CreatedBy = _authenticatedUser.UserId;
                parentRequest.CreatedOn = DateTime.Now;

               // The ICMA collection record for the same payment reference supplies the receipt
               // number, ICMA receipt and dates. These are copied onto the parent and used to
               // number the children.
               var collectionReport = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(x=>x.PaymentRefNumber == request.PaymentRefNo);
                // One transaction covers the parent insert and every child insert, so a failed
                // child save removes the parent as well.
                using (var transaction = _context.Database.BeginTransaction())
                {
                    parentRequest.IcmaReceipt = collectionReport.IcmaReceipt == null ? null : collectionReport.IcmaReceipt;
                    parentRequest.IcmaReceiptDate = collectionReport.IcmaReceiptDate != null ? collectionReport.IcmaReceiptDate : null;
                    parentRequest.ReceiptDate = collectionReport.ReceiptDate != null ? collectionReport.ReceiptDate : null;
                    parentRequest.ReceiptNo = collectionReport.ReceiptNo == null ? null : collectionReport.ReceiptNo;
                    // The parent is saved before any child is built, so that each child can point
                    // at parentRequest.Id through ParentID.
                    await _context.TempSplitReceipt.AddAsync(parentRequest);
                    if (await _context.SaveChangesAsync() > 0)
                    {
                        // Numbers the children from 1 for their receipt suffixes. With a
                        // collection receipt number R, the first child gets "R|1M", the second
                        // "R|2M", and so on. The same pattern applies to the ICMA receipt. When
                        // the source value is null, the child's value stays null.
                        int counter = 0;
                        foreach (var item in request.ChildPayments)
                        {
                            // Each child is mapped from the parent request rather than from the
                            // child item, so it starts with whatever the mapping copies from the
                            // request. The payer fields and the amount are then overwritten from
                            // the item.
                            var childPayment = _mapper.Map<TempSplitReceipt>(request);
                            childPayment.IcmaReceipt = collectionReport.IcmaReceipt == null ? null : $"{collectionReport.IcmaReceipt}|{counter + 1}M" ;
                            childPayment.IcmaReceiptDate = collectionReport.IcmaReceiptDate != null ? collectionReport.IcmaReceiptDate : null;
                            // A child's ReceiptDate is the time of this call, while the parent
                            // copies the collection record's receipt date.
                            childPayment.ReceiptDate = DateTime.Now;
                            childPayment.ReceiptNo = collectionReport.ReceiptNo == null ? null : $"{collectionReport.ReceiptNo}|{counter + 1}M";
                            counter++;
                            childPayment.PayerId = item.PayerId;
                            childPayment.PayerAddress = item.PayerAddress;
                            childPayment.AmountPaid = Math.Round(item.AmountPaid, 2);
                            childPayment.PayerName = item.PayerName;
                            childPayment.RequestBy = _authenticatedUser.UserId;
                            childPayment.RequestedOn = DateTime.Now;
                            // Children carry no payment reference until final approval, when
                            // ApprovePayment calls AssignPaymentRefToChildrenPayment. The pending
                            // lists keep only rows with a PaymentRefNo, so children do not appear
                            // in them.
                            childPayment.PaymentRefNo = null;
                            childPayment.ParentID = parentRequest.Id;
                            childPayment.ModuleApprovalId = moduleApproval.ModuleApprovalId;
                            childPayment.MerchantCode = _authenticatedUser.MerchantCode;
                            childPayment.NoOfAuthorizersRequired = moduleApproval.NoOfAuthorizersRequired;
                            await _context.TempSplitReceipt.AddAsync(childPayment);
                            // If any child save reports no rows written, the transaction is rolled
                            // back, which discards the parent and every child saved before it.
                            if (await _context.SaveChangesAsync() < 1)
                            {
                                await transaction.RollbackAsync();
                                return ApplicationConstants.FailureMessage<bool>(false, $"An error occured while saving record for {item.PayerName}");
                            }
                        }

                       
                        // Commits only after every child has been saved.
                        await transaction.CommitAsync();
                    }
                    return ApplicationConstants.SuccessMessage<bool>(true, "Successfully saved");

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and its message is returned as a failure. Leaving the
                // using block disposes the uncommitted transaction, which rolls back any rows
                // already inserted.
                Serilog.Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, AddSplittedPayment");
                return ApplicationConstants.FailureMessage<bool>(false, ex.Message);
            }
        }
        /// <summary>
        /// Records one reviewer action on a temp split request. A checker's action only raises
        /// CountOfChecked. An authorizer's action raises CountOfAuthorized, and a rejection by any
        /// authorizer ends the request. The authorizer whose approval brings the count up to
        /// NoOfAuthorizersRequired finalizes the split.
        /// </summary>
        public async Task<Response<string>> ApprovePayment(string requestId, bool isApproved, string comment)
        {
            // The transaction spans the approval-detail insert and the counter update. On final
            // approval it also covers the deletion of the temp rows, which DeleteTempRecord
            // performs on this same context.
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    // An unknown requestId leaves request null. Reading its fields then throws,
                    // and the call ends in the catch block with the generic failure message.
                    var request = await _context.TempSplitReceipt.FirstOrDefaultAsync(x => x.Id == requestId);

                    // The receipt number is read now because the final-approval path deletes this
                    // row before returning. That path answers with this saved value.
                    var receiptNo = request.ReceiptNo;
                    // A request that is approved and already in Approved status has finished its
                    // cycle. IsApproved false means it was rejected. A null IsApproved means it is
                    // still in progress and may be acted on.
                    if (request.IsApproved == true)
                    {
                        if (request.StatusId == (int)PaymentProcessingStatus.Approved)
                            return ApplicationConstants.AlreadyExistMessage<string>(string.Empty, "The approval cannot be processed, The request has completed its approval life cycle.");
                    }
                    if (request.IsApproved == false)
                        return ApplicationConstants.AlreadyExistMessage<string>(string.Empty, "The approval cannot be processed, The request has been rejected.");
                    // Each user may act on a request only once, whatever their role.
                    if (await _context.SplitPaymentApprovalDetail.AnyAsync(x => x.TempSplitReceiptId == requestId && x.UserId == _authenticatedUser.UserId))
                        return ApplicationConstants.AlreadyExistMessage<string>(string.Empty, "The approval cannot be processed, You have already acted on this request.");
                    // The role name is compared with the Checker enum name. Every other role, not
                    // just authorizers, takes the else branch.
                    if (_authenticatedUser.RoleName == Enum.GetName(typeof(Roles), Roles.Checker))
                    {
                        // RankId is parsed with int.Parse, so a non-numeric rank throws and the
                        // method returns the generic failure.
                        var  approvalProcess = new SplitPaymentApprovalDetail()
                        {
                            CreatedOn = DateTime.Now,
                            ApprovalRankingId = int.Parse(_authenticatedUser.RankId),
                            Comment = comment,
                            Guid = Guid.NewGuid(),
                            MerchantCode = _authenticatedUser.MerchantCode,
                            TempSplitReceiptId = requestId,
                            UserId = _authenticatedUser.UserId,
                            CreatedBy = _authenticatedUser.UserId,
                            RoleName = _authenticatedUser.RoleName,
                            ActedUponOn = DateTime.Now
                        };
                        await _context.SplitPaymentApprovalDetail.AddAsync(approvalProcess);
                        await _context.SaveChangesAsync();

                        // isApproved is not read in this branch, so a checker's action counts as a
                        // check whatever its value, and a checker never rejects the request.
                        request.CountOfChecked += 1;
                        _context.TempSplitReceipt.Update(request);
                        await _context.SaveChangesAsync();
                        await transaction.CommitAsync();
                        return ApplicationConstants.SuccessMessage<string>(request.ReceiptNo, "Validated successfully");
                    }
                    else
                    {
                        // Example: with NoOfAuthorizersRequired = 2 and CountOfAuthorized = 1,
                        // this action is the last one, and an approval finalizes the request. With
                        // CountOfAuthorized = 0, or with a rejection at any point, control falls
                        // through to the ordinary record-and-count step below.
                        if (request.CountOfAuthorized + 1 == request.NoOfAuthorizersRequired)
                        {
                            if (isApproved)
                            {
                                // Finalization depends on the helper assigning payment references
                                // to the child rows. When it reports false, everything done in
                                // this call is rolled back.
                                var  childrenAssigned = await _splitHelper.AssignPaymentRefToChildrenPayment(requestId);
                                if (childrenAssigned)
                                {
                                    var user = await _userManager.FindByIdAsync(_authenticatedUser.UserId);
                                    var parentApproval = new SplitPaymentApprovalDetail()
                                    {
                                        Comment = comment,
                                        RoleName = _authenticatedUser.RoleName,
                                        TempSplitReceiptId = requestId,
                                        ApprovalRankingId = int.Parse(_authenticatedUser.RankId),
                                        CreatedOn = DateTime.Now,
                                        ActedUponOn = DateTime.Now,
                                        CreatedBy = _authenticatedUser.UserId,
                                        UserId = _authenticatedUser.UserId
                                    };
                                    await _context.SplitPaymentApprovalDetail.AddAsync(parentApproval);
                                    // The closing steps run only if the approval detail was
                                    // written. They are: an audit entry, the IsSplitted flag on
                                    // the collection record, and deletion of the temp parent and
                                    // its children.
                                    if (await _context.SaveChangesAsync() > 0)
                                    {
                                        await _auditRepository.CreateAudit(_authenticatedUser.UserId, "Approved a split payment request with payment ref number: " + request.PaymentRefNo);
                                        var collectionReport = await _icmaCollectionContext.CollectionReports.FirstOrDefaultAsync(x => x.PaymentRefNumber == request.PaymentRefNo);
                                        // ConfirmPaymentRef refuses any reference whose collection
                                        // record has IsSplitted set, so this flag stops the same
                                        // payment from being split again.
                                        collectionReport.IsSplitted = true;
                                        await _icmaCollectionContext.SaveChangesAsync();
                                        // Removes the parent row and every row whose ParentID is
                                        // requestId from TempSplitReceipt before the commit.
                                        await DeleteTempRecord(requestId, SplitPaymentTable.TempSplitPayment);
                                        await transaction.CommitAsync();
                                        return ApplicationConstants.SuccessMessage<string>(receiptNo, "The approval was successful");
                                    }
                                    else
                                    {
                                        await transaction.RollbackAsync();
                                        return ApplicationConstants.FailureMessage<string>(string.Empty, "An error occured while processing your request, please try again.");
                                    }
                                }
                                else
                                {
                                    await transaction.RollbackAsync();
                                    return ApplicationConstants.FailureMessage<string>(string.Empty, "Payment Reference could not be assigned to children payment");
                                }

                            }
                        }

                        // Reached by a checker-free authorizer action that is not the final
                        // approval: either an earlier authorizer's approval or any rejection,
                        // including one from the last authorizer.
                        var approvalProcess = new SplitPaymentApprovalDetail()
                        {
                            CreatedOn = DateTime.Now,
                            ApprovalRankingId = int.Parse(_authenticatedUser.RankId),
                            Comment = comment,
                            Guid = Guid.NewGuid(),
                            MerchantCode = _authenticatedUser.MerchantCode,
                            TempSplitReceiptId = requestId,
                            UserId = _authenticatedUser.UserId,
                            CreatedBy = _authenticatedUser.UserId,
                            RoleName = _authenticatedUser.RoleName,
                            ActedUponOn = DateTime.Now
                        };
                        await _context.SplitPaymentApprovalDetail.AddAsync(approvalProcess);
                        await _context.SaveChangesAsync();

                        // The count rises for rejections too, so CountOfAuthorized counts
                        // authorizer actions rather than approvals.
                        request.CountOfAuthorized += 1;
                        // One rejection closes the request. Setting IsApproved to false makes
                        // later calls stop at the rejected check, lists the request in
                        // GetDissapprovedSplittedPayment, and lets ConfirmPaymentRef accept the
                        // same reference for a new split.
                        if (!isApproved)
                        {
                            request.IsApproved = false;
                            request.StatusId = (int)ApprovalStatusEnum.Rejected;
                        }
                        _context.TempSplitReceipt.Update(request);
                        await _context.SaveChangesAsync();
                        await transaction.CommitAsync();
                        return ApplicationConstants.SuccessMessage<string>(request.ReceiptNo, "Approved successfully");
                    }
                }
                catch (Exception ex)
                {
                    // All exceptions end here with a fixed failure message. The transaction is
                    // disposed without a commit, so the work done in this call is rolled back.
                    Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, ApprovePayment");
                    return ApplicationConstants.FailureMessage<string>(string.Empty, $"Approved unsuccessful");
                }


            }
        }
        /// <summary>
        /// Returns every SplitReceipt row, parents and children alike, mapped to DTOs, without
        /// filtering by ParentID or merchant.
        /// </summary>
        public async Task<Response<List<ReceiptSplittedResponseDTO>>> GetAllSplittedPayment()
        {
            try
            {
                var response = await _context.SplitReceipt.ToListAsync();

                return ApplicationConstants.SuccessMessage<List<ReceiptSplittedResponseDTO>>(_mapper.Map<List<ReceiptSplittedResponseDTO>>(response), "Successfully retrieved list");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, GetChildSplittedPayment");
                return ApplicationConstants.FailureMessage<List<ReceiptSplittedResponseDTO>>(null, ex.Message);
            }
        }

        /// <summary>
        /// Decides whether a payment reference may be split, returning the first check that fails.
        /// The checks, in order, are: the normalization lookup must succeed; the record must have
        /// an ICMA receipt and a positive balance; the reference must not already be in
        /// SplitReceipt or be flagged as split in the collection records; and no temp request for
        /// it may still be open.
        /// </summary>
        public async Task<Response<SearchFromReconciliationDTO>> ConfirmPaymentRef(string paymentRefNo)
        {
            try
            {
                var paymentRefSearch = await _normalizationRepository.SearchPaymentRecordByPaymentRef(paymentRefNo);
                if (paymentRefSearch == null)
                    return ApplicationConstants.NotFoundMessage<SearchFromReconciliationDTO>(null, $"No record found");
                // A non-success code from the normalization lookup is passed through with its own
                // message.
                if (paymentRefSearch.ResponseCode != ApplicationConstants.SuccessStatusCode)
                    return ApplicationConstants.FailureMessage<SearchFromReconciliationDTO>(null, paymentRefSearch.Message);
                if (string.IsNullOrEmpty(paymentRefSearch.Data.IcmaReceipt))
                    return ApplicationConstants.FailureMessage<SearchFromReconciliationDTO>(null, $"The ICMA Receipt is null for this payment reference number {paymentRefNo}");
                // A zero or negative balance is refused, and the message shows the balance, for
                // example "The Balance is 0".
                if (paymentRefSearch.Data.PaymentBalance <= 0)
                    return ApplicationConstants.FailureMessage<SearchFromReconciliationDTO>(null, $"The payment {paymentRefNo} doesn't have any balance on it. The Balance is {paymentRefSearch.Data.PaymentBalance}");
                var checkRecord = await _context.SplitReceipt.AnyAsync(x => x.PaymentRefNo == paymentRefNo);
                if (checkRecord)
                    return ApplicationConstants.AlreadyExistMessage<SearchFromReconciliationDTO>(null, $"This payment {paymentRefNo} is already split");
                var isSplitted = await _icmaCollectionContext.CollectionReports.Where(x=>x.IsSplitted == true && x.PaymentRefNumber == paymentRefNo).FirstOrDefaultAsync();
                if (isSplitted != null)
                    return ApplicationConstants.AlreadyExistMessage<SearchFromReconciliationDTO>(null, $"This payment {paymentRefNo} is already split");
                // Takes the newest temp parent for this reference. ParentID null restricts the
                // match to parents, and ordering by CreatedOn descending means only the latest
                // attempt decides the outcome.
                var pendingCheckRecord = await _context.TempSplitReceipt.OrderByDescending(x => x.CreatedOn).FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo && x.ParentID == null);
                if (pendingCheckRecord != null)
                {
                    // IsApproved of true or null means a request is still open, so the reference
                    // is blocked. A latest request that was rejected lets the reference be split
                    // again.
                    if (pendingCheckRecord.IsApproved != false)
                        return ApplicationConstants.AlreadyExistMessage<SearchFromReconciliationDTO>(null, $"This payment {paymentRefNo} is pending authorization");
                    return ApplicationConstants.SuccessMessage<SearchFromReconciliationDTO>(paymentRefSearch.Data, "successful");
                }

                return ApplicationConstants.SuccessMessage<SearchFromReconciliationDTO>(paymentRefSearch.Data, "successful");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, ConfirmPaymentRef");
                // Unlike the other methods here, this one rethrows after logging, so callers
                // receive the exception rather than a failure response.
                throw;
            }
        }


        /// <summary>
        /// Loads a parent and its children from the table chosen by filter: SplitPayment reads
        /// SplitReceipt and any other value reads TempSplitReceipt. Not found is returned only when
        /// neither the parent nor any child exists, so a response may carry children with a null
        /// Parent.
        /// </summary>
        public async Task<Response<ParentChildDTO>> GetChildSplittedPayment(string parentId, SplitPaymentTable filter)
        {
            try
            {
                ParentChildDTO response = new ParentChildDTO();
                if (filter == SplitPaymentTable.SplitPayment)
                {
                    var childResponse = await _context.SplitReceipt.Where(x => x.ParentID == parentId).ToListAsync();
                    response.Children = _mapper.Map<List<ReceiptSplittedResponseDTO>>(childResponse);
                    var parentResponse = await _context.SplitReceipt.Where(x => x.Id == parentId).FirstOrDefaultAsync();
                    response.Parent = _mapper.Map<ReceiptSplittedResponseDTO>(parentResponse);
                    if(childResponse.Count < 1 && parentResponse == null)
                    {
                        return ApplicationConstants.NotFoundMessage<ParentChildDTO>(null, "Not found");
                    }
                    return ApplicationConstants.SuccessMessage<ParentChildDTO>(response, "Successfully retrieved list");
                }
                else
                {
                    var childResponse = await _context.TempSplitReceipt.Where(x => x.ParentID == parentId).ToListAsync();
                    response.Children = _mapper.Map<List<ReceiptSplittedResponseDTO>>(childResponse);
                    var parentResponse = await _context.TempSplitReceipt.Where(x => x.Id == parentId).FirstOrDefaultAsync();
                    response.Parent = _mapper.Map<ReceiptSplittedResponseDTO>(parentResponse);
                    if (childResponse.Count < 1 && parentResponse == null)
                    {
                        return ApplicationConstants.NotFoundMessage<ParentChildDTO>(null, "Not found");
                    }
                }

                return ApplicationConstants.SuccessMessage<ParentChildDTO>(response, "Successfully retrieved list");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, GetChildSplittedPayment");
                return ApplicationConstants.FailureMessage<ParentChildDTO>(null, ex.Message);
            }
        }

        /// <summary>
        /// Lists temp split requests awaiting the current user. Makers get the parent rows the
        /// procedure returns. Other roles get only the rows they have not acted on yet, each
        /// re-read in detail. The result is a plain list, or null on failure.
        /// </summary>
        public async Task<List<ReceiptSplittedResponseDTO>> GetSplittedPaymentPendingApproval()
        {
            var moduleCode = _config.GetSection("ModuleCode")["PaymentSplitting"];
            // This lookup sits outside the try block, so a database error here propagates to the
            // caller. If no configuration matches, reading ModuleId inside the try throws and the
            // method returns null.
            var moduleApproval = await (from c in _context.ModuleApprovalConfig
                                        join m in _context.Module
                                        on c.ModuleId equals m.ModuleId
                                        select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence }).FirstOrDefaultAsync(c => c.Code == moduleCode);
            try
            {
                // The procedure receives the GET action, the module, the merchant, the lower-cased
                // role name, the user and the parsed rank. It decides which rows are visible.
                DynamicParameters param = new DynamicParameters();
                param.Add("@ActionType", (int)StoreProcedureAction.GET);
                param.Add("@ModuleId", moduleApproval.ModuleId);
                param.Add("@MerchantCode", _authenticatedUser.MerchantCode);
                param.Add("@RoleName", _authenticatedUser.RoleName.ToLower());
                param.Add("@UserId", _authenticatedUser.UserId);
                param.Add("@UserRankId", int.Parse(_authenticatedUser.RankId));
                var res = _dapper.GetAll<ReceiptSplittedResponseDTO>(AssignedConstants.Sp_PaymentSplitting, param, commandType: CommandType.StoredProcedure);
                var response = new List<ReceiptSplittedResponseDTO>();
                // For makers, rows without a payment reference are dropped. This removes child
                // rows, whose PaymentRefNo is null until final approval.
                if (_authenticatedUser.RoleName == Enum.GetName(typeof(Roles), Roles.Maker))
                {
                    var withPaymentRef = new List<ReceiptSplittedResponseDTO>();
                    foreach (var item in res)
                    {
                        if (item.PaymentRefNo != null)
                        {
                            withPaymentRef.Add(item);
                        }
                    }
                    return withPaymentRef;
                }
                // For checkers and authorizers, each row costs one query on
                // SplitPaymentApprovalDetail. Any row this user has already acted on is skipped,
                // which mirrors the once-per-user rule in ApprovePayment.
                foreach (var item in res)
                {
                    var approvals = await _context.SplitPaymentApprovalDetail.Where(x => x.TempSplitReceiptId == item.Id).ToListAsync();
                    bool hasActed = false;
                    foreach (var approval in approvals)
                    {
                        if (approval.UserId == _authenticatedUser.UserId)
                        {
                            hasActed = true;
                        }
                    }
                    if (!hasActed)
                    {
                        // The same DynamicParameters object is reused. Dapper keeps one value per
                        // parameter name, so these calls switch ActionType to ACTIONED_GET and set
                        // @Id to the current row on each pass.
                        param.Add("@ActionType", (int)StoreProcedureAction.ACTIONED_GET);
                        param.Add("@ModuleId", moduleApproval.ModuleId);
                        param.Add("@MerchantCode", _authenticatedUser.MerchantCode);
                        param.Add("@RoleName", _authenticatedUser.RoleName.ToLower());
                        param.Add("@UserId", _authenticatedUser.UserId);
                        param.Add("@Id", item.Id);
                        param.Add("@UserRankId", int.Parse(_authenticatedUser.RankId));
                        // One stored procedure call per unacted row fetches that row's detailed
                        // view, which is what ends up in the response.
                        var detail = _dapper.Get<ReceiptSplittedResponseDTO>(AssignedConstants.Sp_PaymentSplitting, param, commandType: CommandType.StoredProcedure);
                        response.Add(detail);
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, GetChildSplittedPayment");
                // Returns null rather than a failure response, so callers must handle a null list.
                return null;
            }
        }

        /// <summary>
        /// Lists pending parent requests by passing action type 4 to the same stored procedure with
        /// the caller's module, merchant, role, user and rank. Rows without a payment reference,
        /// which are the children, are filtered out.
        /// </summary>
        public async Task<Response<List<ReceiptSplittedResponseDTO>>> GetPendingSplitPayment() {
            try
            {
                var moduleCode = _config.GetSection("ModuleCode")["PaymentSplitting"];
                var moduleApproval = await (from c in _context.ModuleApprovalConfig
                                            join m in _context.Module
                                            on c.ModuleId equals m.ModuleId
                                            select new { m.Code, m.ModuleId, c.ModuleApprovalId, c.NoOfAuthorizersRequired, c.NoOfCheckersRequired, c.IsApprovalSequence }).FirstOrDefaultAsync(c => c.Code == moduleCode);
                DynamicParameters param = new DynamicParameters();
                param.Add("@ActionType", 4);
                param.Add("@ModuleId", moduleApproval.ModuleId);
                param.Add("@MerchantCode", _authenticatedUser.MerchantCode);
                param.Add("@RoleName", _authenticatedUser.RoleName.ToLower());
                param.Add("@UserId", _authenticatedUser.UserId);
                param.Add("@UserRankId", int.Parse(_authenticatedUser.RankId));
                var res = _dapper.GetAll<ReceiptSplittedResponseDTO>(AssignedConstants.Sp_PaymentSplitting, param, commandType: CommandType.StoredProcedure);
                var response = new List<ReceiptSplittedResponseDTO>();
                foreach (var item in res)
                {
                    if (item.PaymentRefNo != null)
                    {
                        response.Add(item);
                    }
                }
                return ApplicationConstants.SuccessMessage<List<ReceiptSplittedResponseDTO>>(response, "successfully retrieved");
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, GetPendingSplitPayment");
                // A failure here returns null instead of a Response, unlike the success path.
                return null;
            }
        }


        /// <summary>
        /// Reads one row by Id from the table chosen by filter. There is no not-found check, so a
        /// missing Id still yields a success response carrying the mapper's result for null.
        /// </summary>
        public async Task<Response<ReceiptSplittedResponseDTO>> GetSplittedPaymentById(string Id, SplitPaymentTable filter)
        {
            try
            {
                if (filter == SplitPaymentTable.SplitPayment)
                {
                    var request = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.Id == Id);
                    return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(request), "Successfully retrieved list");

                }
                else
                {
                    var request = await _context.TempSplitReceipt.FirstOrDefaultAsync(x => x.Id == Id);
                    return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(request), "Successfully retrieved list");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, GetChildSplittedPayment");
                return ApplicationConstants.FailureMessage<ReceiptSplittedResponseDTO>(null, ex.Message);
            }
        }
        /// <summary>
        /// Looks up by payment reference instead of Id. In TempSplitReceipt only parents carry a
        /// reference, so children cannot match there. The first matching row is returned without
        /// any ordering.
        /// </summary>
        public async Task<Response<ReceiptSplittedResponseDTO>> GetSplittedPaymentByPaymentRefNo(string PaymentRefNo, SplitPaymentTable filter)
        {
            try
            {
                if (filter == SplitPaymentTable.SplitPayment)
                {
                    var request = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == PaymentRefNo);
                    return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(request), "Successfully retrieved list");

                }
                else
                {
                    var request = await _context.TempSplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == PaymentRefNo);
                    return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(request), "Successfully retrieved list");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplittingRepository, GetChildSplittedPayment");
                return ApplicationConstants.FailureMessage<ReceiptSplittedResponseDTO>(null, ex.Message);
            }
        }

        /// <summary>
        /// Builds an external processing request from a temp split row, resolving the requester and
        /// the approver to full names through UserManager.
        /// </summary>
        public async Task<ExternalApiResponse> PostToExternalEndpoint(string RequestId, string Comment, string approvedBy, AppId appId, string PaymentPeriod)
        {
            try
            {
                var requestObject = await _context.TempSplitReceipt.FirstOrDefaultAsync(c => c.Id == RequestId);
                var approvedByName = await _userManager.FindByIdAsync(approvedBy);
                // The requester is the user stored in the row's CreatedBy. An unknown row or user
                // makes the following reads throw, and the catch rethrows.
                var requester = await _userManager.FindByIdAsync(requestObject.CreatedBy);
                var response = new ExternalApiResponse();

                var request = new ExternalPostRequestDTO();
                request.appId = (int)AppId.MOP;
                request.sourceId = 4;
                request.requestedBy = requester.FirstName + " " + requester.LastName;
                request.approvedBy = approvedByName.FirstName + " " + approvedByName.LastName;
                request.payerName = requestObject.PayerName;
                request.revenueCode = requestObject.RevenueCode;
                request.revenueName = requestObject.RevenueName;
                request.agencyName = requestObject.AgencyName;
                request.agencyCode = requestObject.AgencyCode;
                // The cast to int drops the fractional part, so an amount of 1234.99 becomes 1234.
                request.proposedAmount = (int)requestObject.AmountPaid;
                request.paymentPeriod = PaymentPeriod;
                request.bankName = requestObject.BankName;
                request.payerAddress = requestObject.PayerAddress;
                request.paymentChannel = "CREN";
                request.branchCode = requestObject.BankCode;
                request.branchName = requestObject.BranchName;
                request.reconciliationBulkId = 0;
                request.bankCode = requestObject.BankCode;

                var baseUrl = _config.GetSection("ExternalLinks")["ProcessRequestBaseUrl"];
                var endpoint = _config.GetSection("ExternalLinks")["ProcessRequestEndpointUrl"];

                    response.Succeeded = true;
                    response.data = null;


                return response;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes a row and all of its children from the table chosen by tableType.
        /// TempSplitPayment selects TempSplitReceipt and any other value selects SplitReceipt. When
        /// nothing matches, nothing is saved.
        /// </summary>
        public async Task DeleteTempRecord(string RequestId, SplitPaymentTable tableType)
        {
            try
            {
                if (tableType == SplitPaymentTable.TempSplitPayment)
                {
                    // Matching on Id or ParentID removes the parent and its children in one
                    // RemoveRange call.
                    var SplitPaymentRequestList = await _context.TempSplitReceipt.Where(x => x.Id == RequestId || x.ParentID == RequestId).ToListAsync();
                    if (SplitPaymentRequestList.Count > 0)
                    {

                        _context.TempSplitReceipt.RemoveRange(SplitPaymentRequestList);
                        // Saves synchronously on the shared context, so when ApprovePayment calls
                        // this inside its transaction the deletion commits or rolls back with that
                        // transaction.
                        _context.SaveChanges();
                    }
                }
                else
                {
                    var SplitPaymentRequestList = await _context.SplitReceipt.Where(x => x.Id == RequestId || x.ParentID == RequestId).ToListAsync();
                    if (SplitPaymentRequestList.Count > 0)
                    {

                        _context.SplitReceipt.RemoveRange(SplitPaymentRequestList);
                        _context.SaveChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a finished split receipt as printed, recording the current user and time. An
        /// unknown ReceiptId returns not found without changing anything.
        /// </summary>
        public async Task<Response<bool>> PrintDocument(string ReceiptId)
        {
            try
            {
                var request = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.Id == ReceiptId);
                if (request == null)
                {
                    return ApplicationConstants.NotFoundMessage<bool>(false, "Payment Not found");
                }
                request.IsPrinted = true;
                request.PrintedBy = _authenticatedUser.UserId;
                request.PrintedOn = DateTime.Now;
                _context.SplitReceipt.Update(request);
                await _context.SaveChangesAsync();
                return ApplicationConstants.SuccessMessage<bool>(true, "Operation was Successful");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, PrintDocument Method");
                return ApplicationConstants.FailureMessage<bool>(false, "Printing failed");
            }
        }

        /// <summary>
        /// Sends finished parent splits with their children to the collection service and marks
        /// them as notified. With no receiptNo it handles at most ten un-notified parents per call;
        /// otherwise it handles the parents with that receipt number. It returns true if at least
        /// one parent was accepted.
        /// </summary>
        public async Task<bool> NotifyCollection(string receiptNo = null)
        {
            try
            {
                var splitPayment = new List<SplitReceipt>();
                if (receiptNo == null)
                {
                    // A parent counts as un-notified when IsCollectionNotified is false or null.
                    // Only parents, with a null ParentID, are chosen; children are sent as part of
                    // their parent.
                    splitPayment = await _context.SplitReceipt.Where(x => (x.IsCollectionNotified == false || x.IsCollectionNotified == null) && x.ParentID == null).Take(10).OrderByDescending(x => x.CreatedOn).ToListAsync();
                }
                else {
                    splitPayment = await _context.SplitReceipt.Where(x => (x.IsCollectionNotified == false || x.IsCollectionNotified == null) && x.ParentID == null && x.ReceiptNo == receiptNo).OrderByDescending(x => x.CreatedOn).ToListAsync();
                }
                var response = new ExternalApiResponse();
                var notified = false;
                if (splitPayment.Count > 0)
                {
                    foreach (var item in splitPayment)
                    {
                        // A parent with no children in SplitReceipt is skipped and left
                        // un-notified, so it is selected again on the next call.
                        var children = await _context.SplitReceipt.Where(x => x.ParentID == item.Id).ToListAsync();
                        int counter = 0;
                        if (children.Count > 0)
                        {
                            var childPayment = new List<PaymentSplittedChildrenDetail>();
                            foreach (var child in children)
                            {
                                // When a child has no ReceiptNo, its ICMA receipt is sent as the
                                // receipt number instead.
                                var payment = new PaymentSplittedChildrenDetail()
                                {
                                    splitedAmount = child.AmountPaid,
                                    splittedPaymentRefNumber = child.PaymentRefNo,
                                    splittedReceiptNo = (child.ReceiptNo == null) ? child.IcmaReceipt : child.ReceiptNo,
                                    splittedIcmaReceipt = child.IcmaReceipt,
                                    payerName = child.PayerName,
                                    payerAddress = child.PayerAddress,
                                    payerUtin = child.PayerId
                                };
                                childPayment.Add(payment);
                            }

                            // ApprovedBy is resolved to a full name. An unknown user sends a null
                            // approvedBy, and approvedOn is the time of this call rather than a
                            // stored approval time.
                            var user = await _userManager.FindByIdAsync(item.ApprovedBy);
                            var notifyCollectionRequest = new NotifyCollectionRequest()
                            {
                                paymentRefNumber = item.PaymentRefNo,
                                amountPaid = item.AmountPaid,
                                revenueCode = item.RevenueCode,
                                approvedOn = DateTime.Now,
                                approvedBy = user == null ? null : user.FirstName + " " + user.LastName,
                                paymentSplittedDetail = childPayment
                            };
                            // The full request is logged as JSON before it is posted.
                            var toProcessLogger = JsonConvert.SerializeObject(notifyCollectionRequest);
                            _logger.LogInformation(toProcessLogger);
                            var baseUrl = _config.GetSection("ExternalLinks")["SplitPaymentBaseUrl"];
                            var endpoint = _config.GetSection("ExternalLinks")["SplitPaymentEndPoint"];
                            // The URL is the configured base URL and endpoint joined as plain
                            // strings, with no separator added.
                            response = await _httpClientHelperService.PostAsync<NotifyCollectionRequest, ExternalApiResponse>(baseUrl + endpoint, notifyCollectionRequest, null, null);
                            var resString = JsonConvert.SerializeObject(response);
                            _logger.LogInformation("NOTIFY COLLECTION RESPONSE: "+ resString);
                            if (response != null)
                            {
                                // A reply saying the request was previously received for this
                                // payment reference is treated like success. A parent the service
                                // already holds is therefore still marked as notified instead of
                                // being retried forever.
                                if (response.Succeeded || (!string.IsNullOrEmpty(response.Message) && response.Message.Contains(@"Transaction Unsuccessful : Request previously received for Payment Reference No.")))
                                {
                                    // Each child is saved on its own and counted. The parent is
                                    // flagged only when every child was updated, for example three
                                    // children and counter 3. An exception on any child save ends
                                    // the whole call with false, and the children saved before it
                                    // stay flagged.
                                    foreach (var child in children)
                                    {
                                        child.IsCollectionNotified = true;
                                        _context.SplitReceipt.Update(child);
                                        await _context.SaveChangesAsync();
                                        counter++;
                                    }
                                    if (counter == children.Count)
                                    {
                                        item.IsCollectionNotified = true;
                                    }
                                    _context.SplitReceipt.Update(item);
                                    await _context.SaveChangesAsync();
                                    notified = true;
                                    continue;
                                }
                            }
                            // A failed reply is only logged. The parent and its children stay
                            // un-notified, so a later call sends them again.
                            if (response != null && !response.Succeeded) {
                                Log.Error(response.Message);
                            }
                        }
                    }
                }
                return notified;
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, NotifyCollection Method");
                // Exceptions return false even when some parents were already marked notified
                // earlier in the loop.
                return false;
            }
        }
        /// <summary>
        /// Returns the parent rows of finished splits only. Children are left out because their
        /// ParentID is set. Returns null on failure.
        /// </summary>
        public async Task<List<ReceiptSplittedResponseDTO>> GetApprovedSplittedPayment() {
            try
            {
                var response = await _context.SplitReceipt.Where(x => x.ParentID == null).ToListAsync();
                return _mapper.Map<List<ReceiptSplittedResponseDTO>>(response);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, GetApprovedSplittedPayment");
                return null;
            }
        }
        /// <summary>
        /// ApprovePayment sets IsApproved false and the Rejected status on the parent row only, so
        /// children appear here only if they carry those values themselves.
        /// </summary>
        public async Task<Response<List<ReceiptSplittedResponseDTO>>> GetDissapprovedSplittedPayment() {
            try
            {
                var response = await _context.TempSplitReceipt.Where(x => x.IsApproved == false || x.StatusId == (int)ApprovalStatusEnum.Rejected).ToListAsync();
                return ApplicationConstants.SuccessMessage<List<ReceiptSplittedResponseDTO>>(_mapper.Map<List<ReceiptSplittedResponseDTO>>(response), "Successfully retrieved list");
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, GetDissapprovedSplittedPayment");
                return null;
            }
        }

        /// <summary>
        /// Records or requests a print of a split receipt. Online printing only flags the local
        /// row. Local printing posts form fields to the payment service and, for split receipts,
        /// flags the row once the service reports success. A local print of a non-split receipt may
        /// go ahead even when no SplitReceipt row exists.
        /// </summary>
        public async Task<Response<ReceiptSplittedResponseDTO>> PrintOnlineLocalReceipt(string paymentRefNo, PrintType printType, bool? IsSplittedReceipt)
        {
            
            try
            {
                var payment = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo);
                // The guard passes when a split row exists. It also passes, with payment null,
                // when the caller asks for a local print and IsSplittedReceipt is false or null.
                if (payment != null || (!IsSplittedReceipt.GetValueOrDefault() && printType == PrintType.Local))
                {
                    // Online printing calls no remote service. It sets PrintOnlineRequested,
                    // saves, and returns the row re-read from the database.
                    if (printType == PrintType.Online)
                    {
                        payment.PrintOnlineRequested = true;
                        _context.SplitReceipt.Update(payment);
                        await _context.SaveChangesAsync();
                        var responsePayment = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo);
                        return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(responsePayment), "Operation was successful");
                    }
                    else {
                        var baseUrl = _config.GetSection("ExternalLinks")["PaymentServiceUrl"];
                        var endPoint = _config.GetSection("ExternalLinks")["PrintLocalEndPoint"];
                        var data = new Dictionary<string, string>();
                        // A null IsSplittedReceipt is turned into false, so the form value sent is
                        // "False" rather than the empty string a null bool? would give.
                        IsSplittedReceipt = IsSplittedReceipt.GetValueOrDefault() ? true : false;
                        data.Add("PaymentRefNo", paymentRefNo);
                        data.Add("IsSplittedReceipt", IsSplittedReceipt.ToString());
                        // The service receives PaymentRefNo and IsSplittedReceipt as form data,
                        // with no request body.
                        var callRemote = await _httpClientHelperService.PostAsync<NotifyCollectionRequest, ExternalApiResponse>(baseUrl + endPoint, null, null, null, null, data);
                        if (callRemote.Succeeded)
                        {
                            // A non-split local print touches no local row and returns the remote
                            // message with null data.
                            if (printType == PrintType.Local && (bool)IsSplittedReceipt == false) {
                                return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(null, callRemote.Message);
                            }
                            else if (printType == PrintType.Local && IsSplittedReceipt.GetValueOrDefault()){
                                // A split local print records PrintLocalRequested only after the
                                // service reports success.
                                payment.PrintLocalRequested = true;
                            }
                            else if(printType == PrintType.Online)
                            {
                                payment.PrintOnlineRequested = true;
                            }
                            _context.SplitReceipt.Update(payment);
                            await _context.SaveChangesAsync();
                            var responsePayment = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo);
                            return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(responsePayment), callRemote.Message);

                        }
                        // A remote failure is logged and returned with the already-exist response
                        // type, carrying the remote message.
                        Log.Error(callRemote.Message);
                        Log.Error("Response from Print Remote Local: "+callRemote.Message);
                        return ApplicationConstants.AlreadyExistMessage<ReceiptSplittedResponseDTO>(null, $"Request failed from remote server: {callRemote.Message}");
                    }
                   
                }
                return ApplicationConstants.NotFoundMessage<ReceiptSplittedResponseDTO>(null, "Record not found");
            }
            catch ( Exception ex)
            {
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, PrintOnlineLocalReceipt Method");
                // Returns null on any exception, including when the remote call returns no
                // response.
                return null;
            }
        }

        /// <summary>
        /// Asks the collection service to take in a finished split by payment reference, at most
        /// once per split. Unknown references return not found.
        /// </summary>
        public async Task<Response<ReceiptSplittedResponseDTO>> SendToCollection(string paymentRefNo)
        {
            try
            {
                var payment = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo);
                if (payment != null)
                {
                    // IsSentToCollectionReportTbl guards against repeat sends. A null value counts
                    // as not sent.
                    if (payment.IsSentToCollectionReportTbl.GetValueOrDefault())
                    {
                        return ApplicationConstants.AlreadyExistMessage<ReceiptSplittedResponseDTO>(null, "This payment has already been sent to collection");
                    }
                    else
                    {
                        var baseUrl = _config.GetSection("ExternalLinks")["SplitPaymentBaseUrl"];
                        var endPoint = _config.GetSection("ExternalLinks")["SendToCollectionEndpoint"];
                        var data = new Dictionary<string, string>();
                        data.Add("PaymentRefNo", paymentRefNo);
                        // The reference goes as form data to the configured base URL joined with
                        // the send-to-collection endpoint.
                        var callRemote = await _httpClientHelperService.PostAsync<NotifyCollectionRequest, ExternalApiResponse>(baseUrl + endPoint, null, null, null, null, data);
                        Log.Information($"Remote response for {paymentRefNo}: " + JsonConvert.SerializeObject(callRemote));
                        if (callRemote.Succeeded)
                        {
                            // The flag is set only after the remote side reports success, so a
                            // failed call leaves the payment free to be sent again.
                            payment.IsSentToCollectionReportTbl = true;
                            _context.SplitReceipt.Update(payment);
                            await _context.SaveChangesAsync();
                            var responsePayment = await _context.SplitReceipt.FirstOrDefaultAsync(x => x.PaymentRefNo == paymentRefNo);
                            return ApplicationConstants.SuccessMessage<ReceiptSplittedResponseDTO>(_mapper.Map<ReceiptSplittedResponseDTO>(responsePayment), callRemote.Message);

                        }
                        Log.Error("Remote Call Error Response: " + callRemote.Message);
                        return ApplicationConstants.FailureMessage<ReceiptSplittedResponseDTO>(null, $"Request failed from remote server: {callRemote.Message}");
                    }
                }
                return ApplicationConstants.NotFoundMessage<ReceiptSplittedResponseDTO>(null, "Record not found");
            }
            catch (Exception ex)
            {
                // Any exception is logged and answered with null rather than a failure response.
                Log.Error(ex.Message, "An error has occured on PaymentSplitting Repository, PrintOnlineLocalReceipt Method");
                return null;
            }
        }
    }
}
