/*
 * Registered under IReconcileContext on ReconcileConnection, so repositories see only Collection
 * and SaveChangesAsync, which DbContext already implements.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    public class ReconcileContext : DbContext, IReconcileContext
    {
        public ReconcileContext(DbContextOptions<ReconcileContext> options) : base(options)
        {
        }

        public virtual DbSet<Collection> Collection { get; set; }
    }
}
