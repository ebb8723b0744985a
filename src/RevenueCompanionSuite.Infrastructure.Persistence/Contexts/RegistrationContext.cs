using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The registration database; vwPayerInfo is a view there, so it has no key.
    /// </summary>
    public class RegistrationContext : DbContext
    {
        public RegistrationContext(DbContextOptions<RegistrationContext> options) : base(options)
        {
        }

        public virtual DbSet<VwPayerInfo> vwPayerInfo { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<VwPayerInfo>().HasNoKey();
        }
    }
}
