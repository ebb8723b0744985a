namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    /// <summary>
    /// One step of an approval record.
    /// </summary>
    public class ApprovalTrack
    {
        public int Id { get; set; }
    }
}
