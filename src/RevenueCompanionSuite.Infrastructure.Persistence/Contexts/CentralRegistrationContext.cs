using Microsoft.EntityFrameworkCore;

namespace RevenueCompanionSuite.Infrastructure.Persistence.Contexts
{
    /// <summary>
    /// The central registration system's database (a host database).
    /// </summary>
    public class CentralRegistrationContext : DbContext
    {
        public CentralRegistrationContext(DbContextOptions<CentralRegistrationContext> options) : base(options)
        {
        }
    }
}
