namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// A request's StatusId as the approval flow writes it: 1 new, 2 checked, 4 approved by the
    /// last authorizer, 5 rejected. The name is what the lists show for the number.
    /// </summary>
    public enum ApprovalStatusEnum
    {
        Pending = 1,
        Submitted = 2,
        Modified = 3,
        Approved = 4,
        Rejected = 5
    }
}
