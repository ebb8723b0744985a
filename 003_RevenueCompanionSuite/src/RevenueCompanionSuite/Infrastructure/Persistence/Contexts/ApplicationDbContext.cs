using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Security;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Entities.Setup;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Contexts
{
    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
        {
        }

        public DbSet<ApprovalRank> ApprovalRanking { get; set; }
        public DbSet<Bank> Bank { get; set; }
        public DbSet<AppModule> Module { get; set; }
        public DbSet<ModuleApprovalConfig> ModuleApprovalConfig { get; set; }
        public DbSet<UserMapping> UserMapping { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<Audit> Audit { get; set; }
        public DbSet<ApiKey> ApiKey { get; set; }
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
        public DbSet<RequestEtaxLog> RequestEtaxLog { get; set; }
    }
}
