/*
 * Maps NormalisationRequests on the PaymentNormalisationConnection string; under PostgreSQL,
 * EnsurePostgreSqlSchema also runs the part of the stored-procedure script after the
 * normalisation-database marker through this context.
 */
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Domain.Entities.PaymentNormalisation;

namespace RevenueCompanion.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The payment normalisation database (where Sp_AutoReconcileNormalizedPayment runs too).
    /// </summary>
    public class PaymentNormalisationDataContext : DbContext
    {
        public PaymentNormalisationDataContext(DbContextOptions<PaymentNormalisationDataContext> options) : base(options)
        {
        }

        public virtual DbSet<NormalisationRequest> NormalisationRequests { get; set; }
    }
}
