/*
 * Exposes the Assessment table to EF Core on the AssessmentsConnection string; the set is virtual,
 * so a subclass or mock can override it.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.ExternalEntities;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The assessments database.
    /// </summary>
    public class AssessmentsContext : DbContext
    {
        public AssessmentsContext(DbContextOptions<AssessmentsContext> options) : base(options)
        {
        }

        public virtual DbSet<Assessment> Assessment { get; set; }
    }
}
