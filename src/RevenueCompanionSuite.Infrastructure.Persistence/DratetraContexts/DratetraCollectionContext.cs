/*
 * Maps collection reports and their normalisations on DratetraCollectionConnection;
 * CollectionReport is mapped by IcmaCollectionContext too, so the context injected decides which
 * database is read.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanionSuite.Infrastructure.Persistence.DratetraContexts
{
    /// <summary>
    /// The Dratetra collection database.
    /// </summary>
    public class DratetraCollectionContext : DbContext
    {
        public DratetraCollectionContext(DbContextOptions<DratetraCollectionContext> options) : base(options)
        {
        }

        public virtual DbSet<CollectionReport> CollectionReports { get; set; }
        public virtual DbSet<CollectionReportNormalisation> CollectionReportNormalisations { get; set; }
    }
}
