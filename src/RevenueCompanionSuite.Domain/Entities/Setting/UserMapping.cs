/*
 * Pairs an initiator with a supervisor user, with flags for whether the supervisor also authorizes
 * or validates.
 */
namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    public class UserMapping
    {
        public int Id { get; set; }
        public string InitiatorUserId { get; set; }
        public string SupervisorUserId { get; set; }
        public bool IsSupervisorAnAuthorizer { get; set; }
        public bool IsSupervisorAValidator { get; set; }
    }
}
