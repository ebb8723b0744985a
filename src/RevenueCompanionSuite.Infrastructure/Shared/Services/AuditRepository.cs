/*
 * Adds audit rows and eTax request logs and updates the latter, each call saving its change at
 * once.
 */
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Domain.Entities.Modification;
using RevenueCompanionSuite.Domain.Entities.Setting;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Writes the audit trail on the request's ApplicationDbContext, so a caller's open
    /// transaction takes the row in with its own.
    /// </summary>
    public class AuditRepository : IAuditRepository
    {
        private readonly ApplicationDbContext _context;

        public AuditRepository(ApplicationDbContext context)
        {
            _context = context;
        }

        public async Task CreateAudit(string userId, string description)
        {
            // CreatedOn takes the server's local time from DateTime.Now, not UTC.
            await _context.Audit.AddAsync(new Audit { UserId = userId, Description = description, CreatedOn = DateTime.Now });
            await _context.SaveChangesAsync();
        }

        public async Task<RequestEtaxLog> CreateEtaxLog(RequestEtaxLog log)
        {
            await _context.RequestEtaxLog.AddAsync(log);
            await _context.SaveChangesAsync();
            // The same instance comes back after saving, so values the database generated, such as
            // a key, are on it for UpdateEtaxLog.
            return log;
        }

        public async Task UpdateEtaxLog(RequestEtaxLog log)
        {
            // Update attaches an untracked log and marks all its properties modified, so every
            // column is written.
            _context.RequestEtaxLog.Update(log);
            await _context.SaveChangesAsync();
        }
    }
}
