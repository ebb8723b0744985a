namespace RevenueCompanionSuite.Domain.Entities.Setting
{
    /// <summary>
    /// An approval record of a request of a sub-module (RequestType), with its tracks.
    /// </summary>
    public class Approval
    {
        public int Id { get; set; }
        public string RequestType { get; set; }
        public string RequestId { get; set; }
        public int Status { get; set; }
        public virtual ICollection<ApprovalTrack> ApprovalTracks { get; set; }
    }
}
