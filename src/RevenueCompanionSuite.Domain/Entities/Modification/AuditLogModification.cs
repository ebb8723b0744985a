namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// An audit entry for an action on a request: who did it, in which role and rank, and the
    /// object acted on as JSON.
    /// </summary>
    public class AuditLogModification
    {
        public Guid Id { get; set; }
        public string Action { get; set; }
        public string ApplicationUserId { get; set; }
        public string ApplicationUserName { get; set; }
        public DateTimeOffset CreatedOn { get; set; }
        public string EntityObject { get; set; }
        public int RankId { get; set; }
        public string RoleName { get; set; }
        public string SourceModuleCode { get; set; }
        public string Status { get; set; }
    }
}
