/*
 * Exposes the payment-side tables, such as bills, deposits, rebates, reversals, transactions,
 * receipts, assessments, services and reference logs, as Entity Framework Core sets for querying
 * and saving through one context. Table names, keys and relations all come from EF Core
 * conventions, because the model-building hook adds no configuration.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities.PayValue;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts{
    public class PayValueContext : DbContext
    {
        /// <summary>
        /// The options carry the provider and connection settings; this constructor passes none,
        /// and the class does not override OnConfiguring, so a context built this way has no
        /// database set up by this class.
        /// </summary>
        public PayValueContext()
        {

        }

        public PayValueContext(DbContextOptions<PayValueContext> options) : base(options)
        {

        }
        public virtual DbSet<BillInfo> BillInfo { get; set; }
        public virtual DbSet<BillDetails> BillDetails { get; set; }
        public virtual DbSet<DepositOnConsent> DepositOnConsents { get; set; }
        public virtual DbSet<BillAdditionalInfo> BillAdditionalInfo { get; set; }
        public virtual DbSet<RebateRequest> RebateRequests { get; set; }
        public virtual DbSet<RebateRequestDetail> RebateRequestDetails { get; set; }
        public virtual DbSet<ReversalRequest> ReversalRequests { get; set; }
        public virtual DbSet<Transaction> Transaction { get; set; }
        public DbSet<AssessmentMergerRequest> AssessmentMergerRequest { get; set; }
        public DbSet<AssessmentMergerBillDetails> AssessmentMergerBillDetails { get; set; }
        public virtual DbSet<Receipt> Receipts { get; set; }
        public virtual DbSet<DomesticAssessment> Domestic_Assessments { get; set; }
        public virtual DbSet<PayValuePaymentReferenceLog> PayValuePaymentReferenceLogs { get; set; }
        public virtual DbSet<PayValueService> PayValueServices { get; set; }
        
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
        }
    }
}
