namespace RevenueCompanionSuite.Domain.Constants
{
    /// <summary>
    /// A credit note's StatusId: 1 new (waiting for its checkers), 2 checked, 3 pending (a
    /// resubmission that needs no checker waits for its authorizers), 4 approved by the last
    /// authorizer, 5 rejected. Completed is the approved state read as the end of the approval
    /// life cycle, so it shares the number.
    /// </summary>
    public enum Status
    {
        New = 1,
        Checked = 2,
        Pending = 3,
        Approved = 4,
        Completed = 4,
        Rejected = 5
    }
}
