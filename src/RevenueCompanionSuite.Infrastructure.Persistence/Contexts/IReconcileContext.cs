using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The reconciliation database, as the repositories use it.
    /// </summary>
    public interface IReconcileContext
    {
        DbSet<Collection> Collection { get; set; }
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
