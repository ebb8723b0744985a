namespace RevenueCompanionSuite.Domain.Enums
{
    /// <summary>
    /// A denormalisation request's status; Pending and Approved are the StatusId numbers of
    /// ApprovalStatusEnum.
    /// </summary>
    public enum StatusEnum
    {
        Pending = 1,
        InProgress = 2,
        Approved = 4
    }
}
