using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities;
using RevenueCompanionSuite.Domain.Entities.Security;
using RevenueCompanionSuite.Domain.Entities.HighNetWorth;
using RevenueCompanionSuite.Domain.Entities.AgentRevenue;
using RevenueCompanionSuite.Domain.Entities.CreditNoteEntities;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Domain.Entities.Assessment;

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
        public DbSet<HighNetworthRequest> HighNetworthRequest { get; set; }
        public DbSet<HighNetworthApprovalDetails> HighNetworthApprovalDetails { get; set; }
        public DbSet<AgencyRequest> AgencyRequest { get; set; }
        public DbSet<AgencySupportingDocument> AgencySupportingDocument { get; set; }
        public DbSet<RevenueRequest> RevenueRequest { get; set; }
        public DbSet<IPSARequest> IPSARequest { get; set; }
        public DbSet<CreditNoteRequest> CreditNote { get; set; }
        public DbSet<CreditNoteApprovalDetail> CreditNoteApprovalDetail { get; set; }
        public DbSet<Document> Document { get; set; }
        public DbSet<NormalizationRequest> NormalizationRequest { get; set; }
        public DbSet<ApprovalDetail> ApprovalDetail { get; set; }
        public DbSet<UserRevenue> UserRevenue { get; set; }
    }
}
