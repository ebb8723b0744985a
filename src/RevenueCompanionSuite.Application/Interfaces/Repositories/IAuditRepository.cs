using RevenueCompanionSuite.Domain.Entities.Modification;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    public interface IAuditRepository
    {
        /// <summary>
        /// Records what a user did.
        /// </summary>
        Task CreateAudit(string userId, string description);
        /// <summary>
        /// Records an eTax look-up and gives the stored entry back; UpdateEtaxLog stores its outcome.
        /// </summary>
        Task<RequestEtaxLog> CreateEtaxLog(RequestEtaxLog log);
        Task UpdateEtaxLog(RequestEtaxLog log);
    }
}
