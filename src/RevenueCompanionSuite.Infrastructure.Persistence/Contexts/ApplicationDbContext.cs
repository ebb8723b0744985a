/*
 * The program's own database as EF Core sees it: each DbSet below maps one entity type, and by EF
 * Core convention the property name becomes the table name unless an entity's own attributes say
 * otherwise. The options come from AddPersistenceInfrastructure on the DefaultConnection string.
 * GenericRepositoryAsync reaches any of these sets through Set<T>(), AuditRepository writes Audit
 * and RequestEtaxLog, and under PostgreSQL EnsurePostgreSqlSchema runs the stored-procedure script
 * on this database.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Security;
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;
using RevenueCompanionSuite.Domain.Entities.AgentRevenue;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Entities.Setup;
using RevenueCompanionSuite.Domain.Entities.Assessment;
using RevenueCompanionSuite.Domain.Entities.PaymentDenormalization;
using RevenueCompanionSuite.Domain.Entities.PaymentSplitting;
using RevenueCompanionSuite.Domain.ExternalEntities;
using RevenueCompanionSuite.Domain.ExternalEntities.PayValue;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Contexts
{
    public class ApplicationDbContext : DbContext
    {
        /// <summary>
        /// The options carry the provider and connection chosen by UseDatabase, so this class holds
        /// no connection details and works on SQL Server or PostgreSQL alike.
        /// </summary>
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        /// <summary>
        /// Property names need not match type names: by convention ApprovalRank is stored in a
        /// table ApprovalRanking and CreditNoteRequest in CreditNote, which matters when writing
        /// raw SQL against these tables.
        /// </summary>
        public DbSet<ApprovalRank> ApprovalRanking { get; set; }
        public DbSet<Bank> Bank { get; set; }
        public DbSet<AppModule> Module { get; set; }
        public DbSet<ModuleApprovalConfig> ModuleApprovalConfig { get; set; }
        public DbSet<UserMapping> UserMapping { get; set; }
        public DbSet<Product> Products { get; set; }
        /// <summary>
        /// AuditRepository adds one row here per CreateAudit call and saves it at once.
        /// </summary>
        public DbSet<Audit> Audit { get; set; }
        public DbSet<ApiKey> ApiKey { get; set; }
        public DbSet<HighNetworthRequest> HighNetworthRequest { get; set; }
        public DbSet<HighNetworthApprovalDetails> HighNetworthApprovalDetails { get; set; }
        public DbSet<AgencyRequest> AgencyRequest { get; set; }
        public DbSet<AgencySupportingDocument> AgencySupportingDocument { get; set; }
        public DbSet<RevenueRequest> RevenueRequest { get; set; }
        public DbSet<IPSARequest> IPSARequest { get; set; }
        public DbSet<CreditNoteRequest> CreditNote { get; set; }
        public DbSet<CreditNoteApprovalDetail> CreditNoteApprovalDetail { get; set; }
        public DbSet<Document> Document { get; set; }
        public DbSet<DenormalizationRequest> DenormalizationRequests { get; set; }
        public DbSet<DenormalizationApprovalDetail> DenormalizationApprovalDetails { get; set; }
        public DbSet<DenormalizationAuditView> DenormalizationAuditViews { get; set; }
        public DbSet<DenormalizationParameter> DenormalizationParameters { get; set; }
        public DbSet<Approval> Approvals { get; set; }
        public DbSet<AuditLogModification> AuditLogModifications { get; set; }
        /// <summary>
        /// Also mapped in IcmaCollectionContext; through this set the rows come from the
        /// DefaultConnection database, not from ICMA's.
        /// </summary>
        public DbSet<VehicleIncomePaymentReport> VehicleIncomePaymentReports { get; set; }
        public DbSet<Receipt> Receipts { get; set; }
        public DbSet<PayValuePaymentReferenceLog> PayValuePaymentReferenceLogs { get; set; }
        /// <summary>
        /// Two payment sets exist: this one uses the fully qualified
        /// Domain.Entities.Payments.Payment, while the Payment set further down uses the Payment
        /// type resolved from the imported namespaces, which is a different class.
        /// </summary>
        public DbSet<Domain.Entities.Payments.Payment> Payments { get; set; }
        public DbSet<NormalizationRequest> NormalizationRequest { get; set; }
        public DbSet<TCC> TCC { get; set; }
        public DbSet<TCCApprovalDetail> TCCApprovalDetail { get; set; }
        public DbSet<TCCDocument> TCCDocument { get; set; }
        public DbSet<ApprovalStatus> ApprovalStatus { get; set; }
        public DbSet<Payer> Payer { get; set; }
        public DbSet<PayerApprovalDetail> PayerApprovalDetail { get; set; }
        public DbSet<PayerDocument> PayerDocument { get; set; }
        public DbSet<ModificationType> ModificationType { get; set; }
        public DbSet<ModificationRequestType> ModificationRequestType { get; set; }
        public DbSet<PaymentReason> PaymentReason { get; set; }
        public DbSet<RequestEntity> RequestEntity { get; set; }
        public DbSet<RequestEntityType> RequestEntityType { get; set; }
        public DbSet<TerminalRequest> TerminalRequest { get; set; }
        public DbSet<CentralBankModifierStaging> CentralBankModifierStaging { get; set; }
        public DbSet<Payment> Payment { get; set; }
        public DbSet<PaymentApprovalDetail> PaymentApprovalDetail { get; set; }
        public DbSet<PaymentDocument> PaymentDocument { get; set; }
        /// <summary>
        /// AuditRepository adds rows here with CreateEtaxLog and later saves changes to them with
        /// UpdateEtaxLog.
        /// </summary>
        public DbSet<RequestEtaxLog> RequestEtaxLog { get; set; }
        public DbSet<ApprovalDetail> ApprovalDetail { get; set; }
        public DbSet<UserRevenue> UserRevenue { get; set; }
        public DbSet<TempSplitReceipt> TempSplitReceipt { get; set; }
        public DbSet<SplitReceipt> SplitReceipt { get; set; }
        public DbSet<SplitPaymentApprovalDetail> SplitPaymentApprovalDetail { get; set; }
    }
}
