/*
 * Maps five sets of ICMA reporting data on the ICMAReports connection string, each virtual so a
 * subclass or mock can replace it.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// ICMA's collection reports database.
    /// </summary>
    public class IcmaCollectionContext : DbContext
    {
        public IcmaCollectionContext(DbContextOptions<IcmaCollectionContext> options) : base(options)
        {
        }

        public virtual DbSet<CollectionReport> CollectionReports { get; set; }
        public virtual DbSet<CollectionRevenue> CollectionRevenue { get; set; }
        /// <summary>
        /// This is the same entity as ApplicationDbContext.VehicleIncomePaymentReports; the
        /// injected context decides which database is read.
        /// </summary>
        public virtual DbSet<VehicleIncomePaymentReport> VehicleIncomePaymentReports { get; set; }
        public virtual DbSet<Taxpayer> Taxpayers { get; set; }
        public virtual DbSet<CollectionAgency> CollectionAgency { get; set; }
    }
}
