using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Security;
using RevenueCompanionSuite.Domain.Entities.Setting;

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
        public DbSet<ApprovalStatus> ApprovalStatus { get; set; }
        public DbSet<Payer> Payer { get; set; }
        public DbSet<PayerApprovalDetail> PayerApprovalDetail { get; set; }
        public DbSet<PayerDocument> PayerDocument { get; set; }
    }
}
