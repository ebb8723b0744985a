namespace RevenueCompanionSuite.Domain.Common
{
    /// <summary>
    /// Where a denormalisation request stands in its approval.
    /// </summary>
    public enum ApprovalState
    {
        Pending,
        Approved
    }
}
