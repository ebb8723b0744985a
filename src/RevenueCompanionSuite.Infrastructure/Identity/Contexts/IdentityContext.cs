/*
 * Identity's EF Core store for ApplicationUser with the standard user and role tables, registered
 * on IdentityConnection by Infrastructure's ServiceRegistration.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using RevenueCompanionSuite.Infrastructure.Identity.Models;

namespace RevenueCompanionSuite.Infrastructure.Identity.Contexts
{
    public class IdentityContext : IdentityDbContext<ApplicationUser>
    {
        public IdentityContext(DbContextOptions<IdentityContext> options) : base(options)
        {
        }
    }
}
