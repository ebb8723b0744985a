namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    public interface IAuditRepository
    {
        /// <summary>
        /// Records what a user did.
        /// </summary>
        Task CreateAudit(string userId, string description);
    }
}
