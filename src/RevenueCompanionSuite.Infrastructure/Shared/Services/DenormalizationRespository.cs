/*
 * Looks up a payment reference across several payment stores, writes a denormalization audit row
 * for it, and moves denormalization requests through creation, multi-checker validation and
 * export. SearchPaymentReference writes rows into a DenormalizationAudits table, and the other
 * methods read those rows back through DenormalizationAuditViews by payment reference.
 * CreateDenormalizationRequestAsync stores a request together with an AuditLogModification entry.
 * ValidateDenormalization records one approval per user and marks the request Approved once the
 * required checker count is reached. GetApprovedDenormalizationRequest then captures one approved
 * request and flags its audit row for export, using database names read from connection strings so
 * raw SQL can reach other databases through three-part names.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Npgsql;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Constants;
using RevenueCompanionSuite.Application.DTOs.Account;
using RevenueCompanionSuite.Application.DTOs.Denormalization;
using RevenueCompanionSuite.Application.Helpers;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Common;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.Enums;
using RevenueCompanionSuite.Domain.Enums.Denormalization;
using RevenueCompanionSuite.Domain.Settings;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence.DratetraContexts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    public partial class DenormalizationRespository : IDenormalizationRespository
    {
        private readonly ILogger<string> _logger;
        private readonly IMapper _mapper;
        private readonly IcmaCollectionContext _icmaCollectionContext;
        private readonly ApplicationDbContext _context;
        private readonly TaxsmartContext _taxsmartContext;
        private readonly PayValueContext _payValueContext;
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly IConfiguration _config;
        private readonly IdentityContext _indentitycontext;
        private readonly IAuthenticatedUserService _authenticatedUserService;
        /// <summary>
        /// Holds the unwrapped options value; its Module becomes the SourceModuleCode of each
        /// AuditLogModification written here.
        /// </summary>
        private readonly ModuleCode _modulecode;
        /// <summary>
        /// The caller's user id is read once, in the constructor. Every raw audit insert and every
        /// new request made through this instance uses it as CreatedBy. The audit logs instead read
        /// UserId again at call time.
        /// </summary>
        private readonly string _callerId;
        private readonly DratetraCollectionContext _dratetraCollectionContext;
        private readonly INotificationService _notificationService;

        /// <summary>
        /// Stores the injected contexts and services. The contexts span the application database,
        /// identity, the ICMA, PayValue and Taxsmart stores, and a further collection context.
        /// </summary>
        public DenormalizationRespository(ILogger<string> logger, IOptions<ConnectionStrings> connectionString, IMapper mapper, IcmaCollectionContext icmaCollectionContext, ApplicationDbContext context, TaxsmartContext taxsmartContext, PayValueContext payValueContext, IOptions<ModuleCode> modulecode, IHttpClientHelperService httpClientHelperService,
    IConfiguration config, IdentityContext indentitycontext, IAuthenticatedUserService authenticatedUserService, DratetraCollectionContext dratetraCollectionContext, INotificationService notificationService)
        {
            _logger = logger;
            _mapper = mapper;
            _icmaCollectionContext = icmaCollectionContext;
            _context = context;
            _taxsmartContext = taxsmartContext;
            _payValueContext = payValueContext;
            _httpClientHelperService = httpClientHelperService;
            _config = config;
            _indentitycontext = indentitycontext;
            _authenticatedUserService = authenticatedUserService;
            _callerId = _authenticatedUserService.UserId;
            _modulecode = modulecode.Value;
            _dratetraCollectionContext = dratetraCollectionContext;
            _notificationService = notificationService;
        }

        /// <summary>
        /// Resolves a reference by trying four sources in turn with ??= and then a Taxsmart join,
        /// and inserts an audit row into the ICMA or PayValue database. It returns the earliest
        /// stored audit row for the reference once the PayValue check passes. The DTO built from
        /// the sources is used only as the values for the audit insert.
        /// </summary>
        public async Task<Response<SearchPaymentResponseDto>> SearchPaymentReference(string paymentRef)
        {
            // Blank or whitespace references are rejected before any database is queried.
            if (string.IsNullOrWhiteSpace(paymentRef))
                return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "Current payment is not in conformity");

            // Either name is null when its connection string is missing or blank. Both names later
            // decide which database receives the audit row.
            var payvalueDb = GetDatabaseName("ECZPayValueConnection");
            var icmaDb = GetDatabaseName("ICMAReports");

            // Existence is checked against the application context, while the details are read
            // from the source contexts further down. One match in any of the three sets is enough
            // to go on. matchedPayment alone later selects the ICMA database as the audit target.
            var matchedPayment = _context.VehicleIncomePaymentReports.Any(t => t.MDA_Ref_No == paymentRef);
            var matchedPaymentPayvalue = _context.Receipts.Any(t => t.PaymentReference == paymentRef);

            var matchedpayLog = _context.PayValuePaymentReferenceLogs.Any(t => t.PaymentReference == paymentRef);

            // Only a reference found in none of the three sets ends the search here, with no
            // further queries or writes.
            if (!(matchedPayment || matchedpayLog || matchedPaymentPayvalue))
                return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, "No payment reference number found");

            // Lists the user databases on the server that hosts the ICMA context, skipping the
            // four system databases. Each insert below runs only if its target name is in this
            // list.
            var databases = await _icmaCollectionContext.Database.SqlQueryRaw<string>(@"
            SELECT name 
            FROM master.sys.databases 
            WHERE name NOT IN ('master', 'tempdb', 'model', 'msdb')").ToListAsync();

            // This is the primary source. TaxpayerType comes from a correlated subquery on TIN.
            // Status reflects Is_Remitted and PaymentStatus reflects Is_Verified, and both use the
            // Verified/Unverified wording.
            var result = await _icmaCollectionContext.VehicleIncomePaymentReports.Where(c => c.MDA_Ref_No == paymentRef)
                .Select(a => new SearchPaymentResponseDto
                {
                    PaymentReference = a.MDA_Ref_No,
                    TaxpayerName = a.Payer_Name,
                    TaxpayerType = _icmaCollectionContext.Taxpayers.Where(c => c.TIN == a.TIN).Select(a => a.TaxpayerCategoryName).FirstOrDefault(),
                    AssessmentNumber = a.Doc_No,
                    PaymentChannel = a.Collection_Channel,
                    PaymentMDA = a.MDA_Name,
                    RevenueStream = a.Revenue_Type,
                    RevenuSource = a.Revenue_Subtype,
                    PaymentDate = a.Payment_Date,
                    BatchCode = a.Batch_No,
                    PaidAmount = a.Amount_Paid,
                    Status = a.Is_Remitted ? "Verified" : "Unverified",
                    PaymentStatus = a.Is_Verified ? "Verified" : "Unverified",
                    TaxpayerId = a.TIN,
                    PaymentYear = a.Assmnt_Year,
                    PreviousPayment = a.Prev_Paid,
                    BankBranchCode = a.Bank_Branch,
                    BankerCheque = a.Payment_Type,
                    SettlementType = a.Is_Settled ? "Settled" : "Unsettled",
                    DepositorName = a.Depositor_Name,
                    OwnerName = a.Owner_Name,
                    DepositorAddress = a.Depositor_Address,
                    TaxpayerAddress = a.Payer_Address,
                    SourceAccount = a.Account_Code,
                    SourceAccountName = a.Account_Name,
                    ChequeSerialNo = a.Cheque_Serial,
                    ChequeDate = a.Cheque_Date,
                    ChequeBank = a.Cheque_Bank,
                    ChequeBranch = a.Cheque_Branch
                }).FirstOrDefaultAsync();

            // The fallback projections fill fields their source lacks with string.Empty, 0 or
            // null, so the DTO shape stays the same whatever the source. The receipts are read
            // first, so the ICMA taxpayer lookups below run as queries of their own context.
            result ??= _payValueContext.Receipts.Where(c => c.PaymentReference == paymentRef).ToList()
                .Select(a => new SearchPaymentResponseDto
                {
                    PaymentReference = a.PaymentReference,
                    TaxpayerName = a.PayerName,
                    TaxpayerType = _icmaCollectionContext.Taxpayers.Where(c => c.TIN == a.PayerId).Select(a => a.TaxpayerCategoryName).FirstOrDefault(),
                    AssessmentNumber = _payValueContext.Domestic_Assessments.Where(b => b.DomesticAssessmentId == a.DomesticAssessmentId).Select(a => a.AssessmentNo).FirstOrDefault(),
                    PaymentChannel = a.PaymentChannel,
                    PaymentMDA = a.MDA_Name,
                    RevenueStream = a.LGA_Name,
                    RevenuSource = _icmaCollectionContext.Taxpayers.Where(c => c.TIN == a.PayerId).Select(a => a.TaxpayerCategoryName).FirstOrDefault(),
                    PaymentDate = a.PaymentDate,
                    BatchCode = string.Empty,
                    PaidAmount = a.AmountPaid,
                    Status = a.IsConfirmed ? "Verified" : "Unverified",
                    PaymentStatus = a.IsConfirmed ? "Verified" : "Unverified",
                    TaxpayerId = a.PayerId,
                    PaymentYear = _payValueContext.Domestic_Assessments.Where(b => b.DomesticAssessmentId == a.DomesticAssessmentId).Select(a => a.AssessmentYear).FirstOrDefault(),
                    PreviousPayment = 0,
                    BankBranchCode = string.Empty,
                    BankerCheque = a.PaymentMethodId,
                    SettlementType = string.Empty,
                    DepositorName = string.Empty,
                    OwnerName = string.Empty,
                    DepositorAddress = string.Empty,
                    TaxpayerAddress = string.Empty,
                    SourceAccount = string.Empty,
                    SourceAccountName = string.Empty,
                    ChequeSerialNo = string.Empty,
                    ChequeDate = null,
                    ChequeBank = a.BankName,
                    ChequeBranch = a.BankBranchName
                }).FirstOrDefault();

            // This third source is the application's own Payments set, reached only when the ICMA
            // and PayValue receipt lookups both return null. It has no year or previous payment,
            // so those fields are null and 0.
            result ??= _context.Payments.Where(c => c.PaymentReference == paymentRef)
                .Select(a => new SearchPaymentResponseDto
                {
                    PaymentReference = a.PaymentReference,
                    TaxpayerName = a.BillName,
                    TaxpayerType = a.CustomerType,
                    AssessmentNumber = a.CustomCode1,
                    PaymentChannel = a.PaymentLogType,
                    PaymentMDA = string.Empty,
                    RevenueStream = string.Empty,
                    RevenuSource = a.Description,
                    PaymentDate = a.PaymentDate,
                    BatchCode = string.Empty,
                    PaidAmount = a.Amount,
                    Status = a.Status,
                    PaymentStatus = a.Status,
                    TaxpayerId = string.Empty,
                    PaymentYear = null,
                    PreviousPayment = 0,
                    BankBranchCode = string.Empty,
                    BankerCheque = string.Empty,
                    SettlementType = string.Empty,
                    DepositorName = a.BillName,
                    OwnerName = string.Empty,
                    DepositorAddress = a.BillAddress,
                    TaxpayerAddress = a.PayerAddress,
                    SourceAccount = a.GLCode,
                    SourceAccountName = a.Description,
                    ChequeSerialNo = string.Empty,
                    ChequeDate = null,
                    ChequeBank = a.BankName,
                    ChequeBranch = a.BankBranchName
                }).FirstOrDefault();

            // This fourth source is the PayValue reference log. Its channel is fixed to
            // "PayValue", Paid/Unpaid follows IsConfirmed, and TaxpayerType is the service item
            // name matched by ItemCode.
            result ??= _payValueContext.PayValuePaymentReferenceLogs.Where(c => c.PaymentReference == paymentRef)
                .Select(a => new SearchPaymentResponseDto
                {
                    PaymentReference = a.PaymentReference,
                    TaxpayerName = a.PayerName,
                    TaxpayerType = _payValueContext.PayValueServices.Where(c => c.ItemCode == a.ItemCode).Select(a => a.ItemName).FirstOrDefault(),
                    AssessmentNumber = string.Empty,
                    PaymentChannel = "PayValue",
                    PaymentMDA = string.Empty,
                    RevenueStream = string.Empty,
                    RevenuSource = string.Empty,
                    PaymentDate = a.DateCreated,
                    BatchCode = string.Empty,
                    PaidAmount = a.AmountToCollect,
                    Status = a.IsConfirmed ? "Paid" : "Unpaid",
                    PaymentStatus = a.IsConfirmed ? "Paid" : "Unpaid",
                    TaxpayerId = string.Empty,
                    PaymentYear = null,
                    PreviousPayment = 0,
                    BankBranchCode = string.Empty,
                    BankerCheque = string.Empty,
                    SettlementType = string.Empty,
                    DepositorName = a.PayerName,
                    OwnerName = string.Empty,
                    DepositorAddress = string.Empty,
                    TaxpayerAddress = a.PayerAddress,
                    SourceAccount = a.AccountCode,
                    SourceAccountName = a.AccountName,
                    ChequeSerialNo = string.Empty,
                    ChequeDate = null,
                    ChequeBank = string.Empty,
                    ChequeBranch = string.Empty
                }).FirstOrDefault();
            
            // This join runs on every call, even when an earlier source already filled result.
            // Each detail row is paired with its parent log where PaymentLogId equals the log's
            // Id.
            var taxsmartResult = await _taxsmartContext.PaymentLogDetails.Where(c => c.PaymentReference == paymentRef)
                .Join(_taxsmartContext.PaymentLogs,
                      details => details.PaymentLogId,
                      log => log.Id,
                      (details, log) => new
                      {
                          details.PaymentReference,
                          details.PaymentTitle,
                          details.UPN,
                          details.PaymentMethod,
                          details.AmountPaid,
                          log.TaxPayerName,
                          log.TaxOfficeName,
                          log.TaxEntityId,
                          log.CreatedAt,
                          log.Status,
                          details.Currency,
                          log.PhoneNumber,
                          log.Email
                      })
                .ToListAsync();
            if (taxsmartResult.Any())
            {
                // Only the first joined row can set result, and only when all four earlier lookups
                // returned null. The break stops the loop after that first row in every case.
                foreach (var a in taxsmartResult)
                {
                    // SourceAccount holds the currency code here, and SourceAccountName is its
                    // description, looked up in Eupglobalmasters by that code.
                    result ??= new SearchPaymentResponseDto
                    {
                        PaymentReference = a.PaymentReference,
                        TaxpayerName = a.TaxPayerName,
                        TaxpayerType = a.TaxOfficeName,
                        AssessmentNumber = a.PaymentReference,
                        PaymentChannel = a.PaymentMethod,
                        PaymentMDA = a.TaxOfficeName,
                        RevenueStream = a.PaymentTitle,
                        RevenuSource = a.UPN,
                        PaymentDate = a.CreatedAt,
                        BatchCode = string.Empty,
                        PaidAmount = a.AmountPaid,
                        Status = a.Status,
                        PaymentStatus = a.Status,
                        TaxpayerId = a.TaxEntityId,
                        PaymentYear = 0,
                        PreviousPayment = 0,
                        BankBranchCode = string.Empty,
                        BankerCheque = string.Empty,
                        SettlementType = string.Empty,
                        DepositorName = a.TaxPayerName,
                        OwnerName = a.TaxOfficeName,
                        DepositorAddress = string.Empty,
                        TaxpayerAddress = a.TaxOfficeName,
                        SourceAccount = a.Currency,
                        SourceAccountName = _taxsmartContext.Eupglobalmasters.Where(c => c.Code == a.Currency).Select(c => c.Description).FirstOrDefault(),
                        ChequeSerialNo = string.Empty,
                        ChequeDate = null,
                        ChequeBank = string.Empty,
                        ChequeBranch = string.Empty
                    };
                    break;
                }
            }

            // The ICMA target wins whenever the reference was found in
            // VehicleIncomePaymentReports, even if it also appeared in the PayValue sets. If that
            // database is not on the server, nothing is written and the PayValue branches are not
            // tried.
            if (icmaDb != null && (matchedPayment))
            {
                if (databases.Contains(icmaDb))
                {
                    // The doubled braces in this interpolated string leave literal {0}-style
                    // placeholders, which ExecuteSqlRawAsync sends as parameters. Only the
                    // database name is spliced into the bracketed identifier. NEWID() generates
                    // DenormalizationRequestId in SQL, so each search adds a further audit row.
                    await _context.Database.ExecuteSqlRawAsync(
                        $@"
                    INSERT INTO [{icmaDb}].dbo.DenormalizationAudits
                    (
                        Id, CollectionReportID, PaymentReference, TaxpayerName, TaxpayerAddress, TaxpayerType, PaymentMDA,
                        SourceAccountCode, SourceAccountName, RevenueStream, RevenueSource, PaymentDate, AmountPaid,TaxpayerId,
                        Status, BankBranchCode, CheckIssueDate, ChequeNo, BankerCheck, BatchCode, TransactionValueRatio, SettlementType, 
                        BankName,DepositorName,BankBranchName,BankAddress,PreviousPayment,PaymentYear,PaymentChannel,DenormalizationRequestId, CreatedBy,CreatedOn
                    )
                    VALUES
                    (
                    {{0}}, {{1}}, {{2}}, {{3}}, {{4}},
                    {{5}}, {{6}}, {{7}}, {{8}}, {{9}}, {{10}}, {{11}},
                    {{12}}, {{13}}, {{14}}, {{15}}, {{16}}, {{17}}, {{18}}, {{19}},
                    {{20}}, {{21}}, {{22}}, {{23}}, {{24}}, {{25}}, {{26}},
                    NEWID(), {{27}}, {{28}});
                    ",
                        result.PaymentReference, result.TaxpayerName, result.TaxpayerAddress, result.TaxpayerName, result.PaymentMDA,
                        result.SourceAccount, result.SourceAccountName, result.RevenueStream, result.RevenuSource, result.PaymentDate, result.PaidAmount, result.TaxpayerId,
                        "Previous Payment", result.BankBranchCode, result.DepositorAddress, result.ChequeSerialNo, result.BankerCheque, result.BatchCode, "", result.SettlementType,
                        result.ChequeBank, result.DepositorName, result.ChequeBranch, result.DepositorAddress, result.PreviousPayment, result.PaymentYear, result.PaymentChannel,
                        _callerId, DateTime.Now);
                }
            }
            else if (payvalueDb != null && (matchedPaymentPayvalue || matchedpayLog))
            {
                // This branch is reached when the reference matched a PayValue receipt or log
                // entry and was not found in VehicleIncomePaymentReports.
                if (databases.Contains(payvalueDb))
                {
                    await _context.Database.ExecuteSqlRawAsync($@"
                    INSERT INTO [{payvalueDb}].dbo.DenormalizationAudits
                    (
                        Id, CollectionReportID, PaymentReference, TaxpayerName, TaxpayerAddress, TaxpayerType, PaymentMDA,
                        SourceAccountCode, SourceAccountName, RevenueStream, RevenueSource, PaymentDate, AmountPaid,TaxpayerId,
                        Status, BankBranchCode, CheckIssueDate, ChequeNo, BankerCheck, BatchCode, TransactionValueRatio, SettlementType, 
                        BankName,DepositorName,BankBranchName,BankAddress,PreviousPayment,PaymentYear,PaymentChannel,DenormalizationRequestId, CreatedBy,CreatedOn
                    )
                    VALUES
                    (   
                    {{0}}, {{1}}, {{2}}, {{3}}, {{4}},
                    {{5}}, {{6}}, {{7}}, {{8}}, {{9}}, {{10}}, {{11}},
                    {{12}}, {{13}}, {{14}}, {{15}}, {{16}}, {{17}}, {{18}}, {{19}},
                    {{20}}, {{21}}, {{22}}, {{23}}, {{24}}, {{25}}, {{26}},
                    NEWID(), {{27}}, {{28}});
                    ",
                        result.PaymentReference, result.TaxpayerName, result.TaxpayerAddress, result.TaxpayerName, result.PaymentMDA,
                        result.SourceAccount, result.SourceAccountName, result.RevenueStream, result.RevenuSource, result.PaymentDate, result.PaidAmount, result.TaxpayerId,
                        "Previous  Payment", result.BankBranchCode, result.DepositorAddress, result.ChequeSerialNo, result.BankerCheque, result.BatchCode, "", result.SettlementType,
                        result.ChequeBank, result.DepositorName, result.BankBranchCode, result.DepositorAddress, result.PreviousPayment, result.PaymentYear, result.PaymentChannel,
                        _callerId, DateTime.Now);
                }
            }
            else
            {
                // All remaining cases land here, for example a null ICMA name with an ICMA match.
                // A null or absent PayValue name finds no entry in the list, so no row is written.
                if (databases.Contains(payvalueDb))
                {
                    await _context.Database.ExecuteSqlRawAsync(
                        $@"
                    INSERT INTO [{payvalueDb}].dbo.DenormalizationAudits
                    (
                        Id, CollectionReportID, PaymentReference, TaxpayerName, TaxpayerAddress, TaxpayerType, PaymentMDA,
                        SourceAccountCode, SourceAccountName, RevenueStream, RevenueSource, PaymentDate, AmountPaid,TaxpayerId,
                        Status, BankBranchCode, CheckIssueDate, ChequeNo, BankerCheck, BatchCode, TransactionValueRatio, SettlementType, 
                        BankName,DepositorName,BankBranchName,BankAddress,PreviousPayment,PaymentYear,PaymentChannel,DenormalizationRequestId, CreatedBy,CreatedOn
                    )
                    VALUES
                    (
                    {{0}}, {{1}}, {{2}}, {{3}}, {{4}},
                    {{5}}, {{6}}, {{7}}, {{8}}, {{9}}, {{10}}, {{11}},
                    {{12}}, {{13}}, {{14}}, {{15}}, {{16}}, {{17}}, {{18}}, {{19}},
                    {{20}}, {{21}}, {{22}}, {{23}}, {{24}}, {{25}}, {{26}},
                    NEWID(), {{27}}, {{28}});
                    ",
                        result.PaymentReference, result.TaxpayerName, result.TaxpayerAddress, result.TaxpayerName, result.PaymentMDA,
                        result.SourceAccount, result.SourceAccountName, result.RevenueStream, result.RevenuSource, result.PaymentDate, result.PaidAmount, result.TaxpayerId,
                        "Previous Payment", result.BankBranchCode, result.DepositorAddress, result.ChequeSerialNo, result.BankerCheque, result.BatchCode, "", result.SettlementType,
                        result.ChequeBank, result.DepositorName, result.ChequeBranch, result.DepositorAddress, result.PreviousPayment, result.PaymentYear, result.PaymentChannel,
                        _callerId, DateTime.Now);
                }
            }
            // Ordering by CreatedOn returns the oldest audit row for the reference. After repeated
            // searches, that is the first row inserted, not the one just added. The mapper yields
            // null data when no row exists.
            var collectionReport = _context.DenormalizationAuditViews.OrderBy(a => a.CreatedOn).FirstOrDefault(c => c.PaymentReference == paymentRef);
            // The final answer depends on the PayValue database check, whichever source supplied
            // the payment.
            return await ValidatePayValueFlow(paymentRef, payvalueDb, databases, _mapper.Map<SearchPaymentResponseDto>(collectionReport));
        }

        /// <summary>
        /// Returns the database name from a named connection string, or null when the string is
        /// missing or blank. For example, a SQL Server string containing "Initial Catalog=Reports"
        /// yields "Reports".
        /// </summary>
        private string? GetDatabaseName(string connectionName)
        {
            var connectionString = _config.GetConnectionString(connectionName);
            if (string.IsNullOrWhiteSpace(connectionString)) return null;
            // PostgreSQL strings are parsed with Npgsql's builder, and its Database keyword gives
            // the name. Any other configuration is parsed as a SQL Server string.
            if (_config.UsesPostgreSql()) return new NpgsqlConnectionStringBuilder(connectionString).Database;
            var builder = new SqlConnectionStringBuilder(connectionString);
            return builder.InitialCatalog; // This is the database name
        }

        /// <summary>
        /// Gates the search result on the PayValue database being present on the server and on
        /// ValidatePayValueNormalization succeeding for the reference.
        /// </summary>
        private async Task<Response<SearchPaymentResponseDto>> ValidatePayValueFlow(string paymentRef, string payvalueDb, List<string> databases, SearchPaymentResponseDto? collectionReport)
        {
            if (databases.Contains(payvalueDb))
            {
                var response = await ValidatePayValueNormalization(paymentRef);
                // On success the audit-view DTO is returned as data. On failure the data is null
                // and the message comes from the normalization check.
                return response.Succeeded
                    ? ApplicationConstants.SuccessMessage<SearchPaymentResponseDto>(collectionReport, "successful")
                    : ApplicationConstants.FailureMessage<SearchPaymentResponseDto>(null, response.Message);
            }
            // This is reached when the PayValue name is null or not among the listed databases. In
            // that case the normalization check is never run.
            return ApplicationConstants.FailureMessage<SearchPaymentResponseDto>( null,"Database not found contact admin");
        }

        /// <summary>
        /// Builds a new request from the DTO and an audit log entry, and saves both in one
        /// SaveChangesAsync call. Any exception, including an unknown role name or a missing user,
        /// is logged and the method returns null instead of a Response.
        /// </summary>
        public async Task<Response<DenormalizationRequest>> CreateDenormalizationRequestAsync(DenormalizationRequestDto requestDto )
        {
            try
            {
                string payvalueDb = GetDatabaseName("ECZPayValueConnection");
                // The caller's role name must name an ApprovalRankingEnum member, compared
                // case-insensitively. Otherwise Enum.Parse throws and the catch below handles it.
                int paymentRankingId = (int)Enum.Parse(typeof(ApprovalRankingEnum), _authenticatedUserService.RoleName, ignoreCase: true);
                // An explicit RankId on the caller takes precedence. The ranking enum value parsed
                // from the role name is used only when RankId is null.
                int ranking = _authenticatedUserService.RankId == null ? paymentRankingId : Convert.ToInt32(_authenticatedUserService.RankId);
                PayValueModeOfRequest PayValueModeOfRequestId;
                // PaymentType gets an underscore prefix before parsing. When parsing fails,
                // TryParse leaves the enum's default (zero) value and raises no error.
                Enum.TryParse<PayValueModeOfRequest>($"_{requestDto.PaymentType}", true, out PayValueModeOfRequestId);


                ModeOfRequest ModeOfRequestId;
                Enum.TryParse<ModeOfRequest>($"_{requestDto.PaymentType}", true, out ModeOfRequestId);

                // The "N" format gives 32 hex digits without hyphens. The first 12 are
                // upper-cased, so 3f2504e04f8911d39a0c0305e82c3301 becomes 3F2504E04F89.
                var requestNumber = Guid.NewGuid().ToString("N")[..12].ToUpper();
                var denormalizationRequest = new DenormalizationRequest
                {
                    
                    
                    StatusId = (int)StatusEnum.InProgress,
                    DenormalizationRequestNumber = requestNumber,
                    CreatedBy = _callerId,
                    DenormalizationRequestId = Guid.NewGuid().ToString(),
                    ModeOfRequest = ModeOfRequestId,
                    PayValueModeOfRequest = PayValueModeOfRequestId,
                    PaymentReference = requestDto.PaymentReference,
                    PayValuePaymentReference = requestDto.PayValuePaymentReference,
                    PaymentType = requestDto.PaymentType,
                    NumberOfValidator = requestDto.NumberOfValidator,
                    AmountPaid = requestDto.AmountPaid,
                    ApprovalStatus = ApprovalState.Pending,
                    Status = StatusEnum.InProgress,
                    RequestedBalanceDays = requestDto.RequestedBalanceDays
                };

                // AddAsync only starts tracking the entity. The request and the audit log reach
                // the database together at the SaveChangesAsync below.
                await _context.DenormalizationRequests.AddAsync(denormalizationRequest);
                // Snapshots the first audit row for the reference into the log as JSON. If no row
                // exists, the serialized value is the JSON literal null.
                var audit = await _context.DenormalizationAuditViews.FirstOrDefaultAsync(c => c.PaymentReference == requestDto.PaymentReference);
                string id = _authenticatedUserService.UserId;
                var applicationUser = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);
                var name = applicationUser.FirstName + " " + applicationUser.LastName;
                var auditlog = new AuditLogModification
                {
                    Id = Guid.NewGuid(),
                    Action = "Request for denormalisation",
                    ApplicationUserId = id,
                    ApplicationUserName = name,
                    CreatedOn = DateTimeOffset.Now,
                    EntityObject = JsonSerializer.Serialize(audit),
                    RankId = ranking,
                    RoleName = _authenticatedUserService.RoleName,
                    SourceModuleCode = _modulecode.Module,
                    Status = StatusEnum.InProgress.ToString()
                };
                await _context.AuditLogModifications.AddAsync(auditlog);

                // SaveChangesAsync returns the number of rows written. Any positive count,
                // normally two here, counts as success.
                var result = await _context.SaveChangesAsync();

                return result > 0
                    ? ApplicationConstants.SuccessMessage(denormalizationRequest, "Request submitted successfully")
                    : ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "Failed to submit denormalization request.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
            }
            // Only the exception path reaches this line, because the try block returns in every
            // other case.
            return null;
        }

        /// <summary>
        /// Returns the pending requests visible to the caller's role. Initiators get all of them,
        /// validators get those they have not yet signed, and any other role gets null data.
        /// </summary>
        public async Task<object> GetPendingDenormalizationRequest()
        {
            try
            {
                string id = _authenticatedUserService.UserId;
                var applicationUser = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);
                var name = applicationUser.FirstName + " " + applicationUser.LastName;
                var role = _authenticatedUserService.RoleName;

                // Role names are compared after lower-casing, so "Initiator" and "INITIATOR" both
                // match.
                if (role.ToLower() == "initiator")
                {
                    // Approval details are loaded with each request so the client can see who has
                    // already signed.
                    List<DenormalizationRequest> pendingView = await _context.DenormalizationRequests
                        .Where(r => r.StatusId == (int)StatusEnum.Pending).Include(r => r.DenormalizationApprovalDetail)
                        .ToListAsync();
                    return ApplicationConstants.SuccessMessage<object>(pendingView, pendingView.Count() > 0 ? "List retrieved" : "No record found");
                }

                // This probe only checks whether any pending request exists. If none does,
                // validators and other roles get the same "No record found" reply.
                var pendingReport = await _context.DenormalizationRequests
                       .Where(t => t.StatusId == (int)StatusEnum.Pending)
                       .FirstOrDefaultAsync();

                if (pendingReport == null)
                {
                    return ApplicationConstants.SuccessMessage<object>(null, "No record found");
                }

                if (role.ToLower() == "validator")
                {
                    // Validators see the pending requests they have not signed yet.
                    List<DenormalizationRequest> validatorView = await _context.DenormalizationRequests
                           .Where(r => (r.StatusId == (int)StatusEnum.Pending && !r.DenormalizationApprovalDetail.Any(d => d.UserId == applicationUser.Id)))
                           .Include(r => r.DenormalizationApprovalDetail).ToListAsync();
                    return ApplicationConstants.SuccessMessage<object>(validatorView, validatorView.Count() > 0 ? "List retrieved" : "No record found");
                }
                // Roles other than initiator and validator always end here, with null data.
                return ApplicationConstants.SuccessMessage<object>(null, "No record found");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
                // On failure, 500 is passed as the first argument of FailureMessage and the
                // exception text becomes the message.
                return ApplicationConstants.FailureMessage<object>(500, ex.Message);
            }
        }

        /// <summary>
        /// Lists all pending and approved requests, whatever the caller's role. The user lookup
        /// throws inside the try when the caller has no identity record.
        /// </summary>
        public async Task<object> GetPendingDenormalizationReport()
        {
            try
            {
                string id = _authenticatedUserService.UserId;
                var applicationUser = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);
                var name = applicationUser.FirstName + " " + applicationUser.LastName;
                var role = _authenticatedUserService.RoleName;
                // This filtered include sorts each request's approval details oldest first.
                List<DenormalizationRequest> requests = await _context.DenormalizationRequests
                       .Where(r => r.StatusId == (int)StatusEnum.Pending || r.StatusId == (int)StatusEnum.Approved).Include(r => r.DenormalizationApprovalDetail.
                       OrderBy(x => x.CreatedOn)).ToListAsync();
                return ApplicationConstants.SuccessMessage<object>(requests, requests.Count() > 0 ? "List retrieved" : "No record found");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation");
                return ApplicationConstants.FailureMessage<object>(500, ex.Message);
            }
        }

        /// <summary>
        /// Returns the request with the given id, paired with the earliest audit row for its
        /// payment reference, as a one-element list.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetDenormalizationById(string DenormalizationId)
        {
            // A blank id falls back to the Id of the oldest audit view row. That value is then
            // matched against DenormalizationRequestId.
            if (string.IsNullOrWhiteSpace(DenormalizationId))
                DenormalizationId = _context.DenormalizationAuditViews.OrderBy(a => a.CreatedOn).Select(a => a.Id).FirstOrDefault();
            string id = _authenticatedUserService.UserId;
            var user = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);
            var role = _authenticatedUserService.RoleName;
            var result = await _context.DenormalizationRequests.Where(a => a.DenormalizationRequestId == DenormalizationId).FirstOrDefaultAsync();
            if (result == null)
            {
                // An unknown id returns failure with null data, and no audit lookup is made.
                return ApplicationConstants.FailureMessage<List<ApprovedDenormalizationDto>>(null, "No request exist with this PaymentId");
            }
            // The audit row is the earliest one for the request's payment reference. It may be
            // null when no search has been recorded.
            var collectionId = _context.DenormalizationAuditViews.OrderBy(a => a.CreatedOn).Where(a => a.PaymentReference == result.PaymentReference).FirstOrDefault();
            var finalResult = new List<ApprovedDenormalizationDto>();
            // Both branches add the same pairing, so the list always holds one entry and the
            // message is always "List retrieved".
            if (result.StatusId == (int)StatusEnum.Approved)
            {
                var approvedResult = await _context.DenormalizationApprovalDetails.FirstOrDefaultAsync(e => e.DenormalizationId == DenormalizationId);
                finalResult.Add(new ApprovedDenormalizationDto
                {
                    DenormalizationRequest = result,
                    DenormalizationAudit = collectionId
                });
            }
            else
            {
                finalResult.Add(new ApprovedDenormalizationDto
                {
                    DenormalizationRequest = result,
                    DenormalizationAudit =  collectionId
                });
            }

            return ApplicationConstants.SuccessMessage<List<ApprovedDenormalizationDto>>(finalResult, finalResult.Count() > 0 ? "List retrieved" : "No record found");
        }

        /// <summary>
        /// Captures one approved request at the ICMAAuditor ranking that is not yet captured. It
        /// flags that request's audit rows for export and records the extraction in the audit log.
        /// </summary>
        public async Task<Response<ApprovedDenormalizationDto>> GetApprovedDenormalizationRequest()
        {
            // The ranking value is looked up from the enum by its name at runtime, ignoring case.
            int icmaAuditorApprovalId = (int)Enum.Parse(typeof(ApprovalRankingEnum), "ICMAAuditor", ignoreCase: true);

            // Each call takes the first match only. Because it then sets IsCaptured, later calls
            // move on to the next uncaptured request.
            var pendingDenormalization = await _context.DenormalizationRequests
                .Where(p => p.ApprovalStatus == ApprovalState.Approved
                    && p.RankingId == icmaAuditorApprovalId
                    && p.IsCaptured == false)
                .FirstOrDefaultAsync();

            if (pendingDenormalization == null)
            {
                return ApplicationConstants.FailureMessage<ApprovedDenormalizationDto>(null, "No pending denormalization exist");
            }

            // The RevenueAccountant approvals for this request are returned in the response
            // alongside the request and its audit row.
            List<DenormalizationApprovalDetail> revenueAccountantValidation = await _context.DenormalizationApprovalDetails
                .Where(x => x.DenormalizationId == pendingDenormalization.DenormalizationRequestId && x.ApprovalRankingId == (int)ApprovalRankingEnum.RevenueAccountant)
                .ToListAsync();

            var audit = await _context.DenormalizationAuditViews.FirstOrDefaultAsync(c => c.PaymentReference == pendingDenormalization.PaymentReference);
            // The request's mode selects the database whose audit rows are flagged. Modes other
            // than MDA and Bank skip the flagging, but the request is still marked captured.
            if (pendingDenormalization.ModeOfRequest == ModeOfRequest.MDA)
            {

                string icmaDb = GetDatabaseName("ICMAReports");
                // Only the database name is interpolated into the SQL. The payment reference goes
                // in as the {0} parameter, left by the doubled braces.
                string sql = $"UPDATE [{icmaDb}].[Collections].[DenormalizationAudits] SET IsExported = 1, SALAPSForStamping = 1 WHERE PaymentReference = {{0}}";

                // Execute the update for this request's payment reference
                await _context.Database.ExecuteSqlRawAsync(sql, pendingDenormalization.PaymentReference);
            }
            else if (pendingDenormalization.ModeOfRequest ==  ModeOfRequest.Bank)
            {

                string payvalueDb = GetDatabaseName("ECZPayValueConnection");
                string sql = $"UPDATE [{payvalueDb}].[Collections].[DenormalizationAudits] SET IsExported = 1, SALAPSForStamping = 1 WHERE PaymentReference = {{0}}";
                // Execute the update for this request's payment reference
                await _context.Database.ExecuteSqlRawAsync(sql, pendingDenormalization.PaymentReference);
            }

            // These tracked changes are saved with the audit log at the single SaveChangesAsync
            // below. The raw UPDATE above ran at once, ahead of that save.
            pendingDenormalization.IsCaptured = true;
            pendingDenormalization.ExtractedOn = DateTimeOffset.Now;
            _context.DenormalizationRequests.Update(pendingDenormalization);

            string id = _authenticatedUserService.UserId;
            var applicationUser = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);
            var name = applicationUser.FirstName + " " + applicationUser.LastName;
            // Convert.ToInt32 turns a null RankId into 0, so the entry still saves for callers
            // without a rank.
            var auditlog = new AuditLogModification
            {
                Id = Guid.NewGuid(),
                Action = "Extraction of approved denormalisation",
                ApplicationUserId = id,
                ApplicationUserName = name,
                CreatedOn = DateTimeOffset.Now,
                EntityObject = JsonSerializer.Serialize(audit),
                RankId = Convert.ToInt32(_authenticatedUserService.RankId),
                RoleName = _authenticatedUserService.RoleName,
                SourceModuleCode = _modulecode.Module,
                Status = StatusEnum.InProgress.ToString()
            };
            await _context.AuditLogModifications.AddAsync(auditlog);
            var finalResponse = new ApprovedDenormalizationDto()
            {
                DenormalizationApprovalDetails= revenueAccountantValidation,
                DenormalizationRequest = pendingDenormalization,
                DenormalizationAudit = audit
            };

            // A positive row count means the capture flag and the log entry were written.
            var result = await _context.SaveChangesAsync();

            if (result > 0)
            {
                return ApplicationConstants.SuccessMessage(finalResponse, "Denormalization has been successfully collected by ICMA Auditor.");
            }
            else
            {
                // A save that writes no rows still goes through SuccessMessage, with null data and
                // the failure text.
                return ApplicationConstants.SuccessMessage<ApprovedDenormalizationDto>(null, "Failed To Update Record");
            }
        }

        /// <summary>
        /// Lists every approved request, each paired with the first audit row found for its payment
        /// reference, regardless of capture state.
        /// </summary>
        public async Task<Response<List<ApprovedDenormalizationDto>>> GetApprovedDenormalizationReport()
        {
            // The audit row comes from a correlated subquery per request. It is null when the
            // reference has no audit row.
            var approvedDenormalizations = _context.DenormalizationRequests
                .Where(p => p.ApprovalStatus == ApprovalState.Approved)
                            .Select(a => new ApprovedDenormalizationDto
                            {
                                DenormalizationRequest =a,
                                DenormalizationAudit = _context.DenormalizationAuditViews.FirstOrDefault(c => c.PaymentReference == a.PaymentReference),
                            }).ToList();

            // Copies each pairing into a fresh DTO with the same two members.
            var finalResponse = approvedDenormalizations
                .Select(p => new ApprovedDenormalizationDto
                {
                    DenormalizationRequest = p.DenormalizationRequest,
                    DenormalizationAudit = p.DenormalizationAudit
                }).ToList();

            var result = await _context.SaveChangesAsync();

            // An empty list returns null data with "No record found" rather than an empty list.
            if (finalResponse.Count > 0)
            {
                return ApplicationConstants.SuccessMessage(finalResponse,"Denormalization has been successfully collected by ICMA Auditor.");
            }
            else
            {
                return ApplicationConstants.SuccessMessage<List<ApprovedDenormalizationDto>>(null ,"No record found");
            }
        }

        /// <summary>
        /// Records the caller's approval of a request once per user. When the count of checks
        /// reaches NoOfCheckersRequired, the request becomes Approved. Exceptions are logged and
        /// the method returns null.
        /// </summary>
        public async Task<Response<DenormalizationRequest>> ValidateDenormalization (DenormalizationValidatorDto model)
        {
            try
            {
                var result = _context.DenormalizationRequests.Where(x => x.DenormalizationRequestId.Equals(model.DenormalizationId));
                DenormalizationRequest? denormalization = await result.FirstOrDefaultAsync();
                if (denormalization == null)
                {
                    return ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "No request exist with this PaymentId");
                }
                // The check is exact equality. A request with all required checks done returns
                // success with null data and adds no approval.
                if (denormalization.CountOfChecked.Equals(denormalization.NoOfCheckersRequired))
                {
                    return ApplicationConstants.SuccessMessage<DenormalizationRequest>(null, "Number of required checker has been completed");
                }
                var id = _authenticatedUserService.UserId;
                var createdBy = _indentitycontext.Users.FirstOrDefault(i => id == i.Id);

                // Rejects a second approval by the same user on the same request. The detail table
                // serves as the record of who has signed.
                var validatouser = _context.DenormalizationApprovalDetails.Where(x => x.UserId.Equals(createdBy.Id) && x.DenormalizationId.Equals(model.DenormalizationId));
                 if (await validatouser.FirstOrDefaultAsync() != null)
                {
                    return ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "You submitted your validation, can not validate twice");
                }

                // Each detail stores the caller's rank, role, comment and full name. Its status is
                // always Approved.
                DenormalizationApprovalDetail approvalDetail = new()
                {
                    CreatedOn = DateTime.Now,
                    ApprovalRankingId = Convert.ToInt32(_authenticatedUserService.RankId),
                    Comment = model.Comment,
                    DenormalizationId = model.DenormalizationId,
                    UserId = _authenticatedUserService.UserId,
                    CreatedBy = createdBy.FirstName + " " + createdBy.LastName,
                    RoleName = _authenticatedUserService.RoleName,
                    ActedUponOn = DateTime.Now,
                    Status = (int)StatusEnum.Approved
                };

                await _context.DenormalizationApprovalDetails.AddAsync(approvalDetail);

                // The approval detail is saved first, and the counter update is saved separately
                // after it. If the second save fails, the detail stays recorded.
                if (await _context.SaveChangesAsync() > 0)
                {
                    // For example, with 3 checkers required and a count of 2, the new count is 3,
                    // which equals the requirement, so the request turns Approved.
                    var countOfChecked = denormalization.CountOfChecked + 1;
                    if (countOfChecked.Equals(denormalization.NoOfCheckersRequired))
                    {
                        denormalization.CountOfChecked = countOfChecked;
                        denormalization.StatusId = (int)StatusEnum.Approved;
                        _context.DenormalizationRequests.Update(denormalization);

                    }
                    else if (denormalization.CountOfChecked < denormalization.NoOfCheckersRequired)
                    {
                        denormalization.CountOfChecked = countOfChecked;
                        _context.DenormalizationRequests.Update(denormalization);

                    }

                    // This second save persists the counter, and the status when it changed.
                    await _context.SaveChangesAsync();
                    return ApplicationConstants.SuccessMessage(denormalization, "Validation Submitted Successfully");
                }
                else
                {
                    return ApplicationConstants.FailureMessage<DenormalizationRequest>(null, "An error has occured");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error occured while performing operation: ValidateDenormilization Endpoint");
            }
            // Only the exception path reaches this line, because every path through the try block
            // returns.
            return null;
        }
    }
}
