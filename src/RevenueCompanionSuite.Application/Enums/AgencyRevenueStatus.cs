namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// Which agency or revenue requests a list shows: IsApproved null, false, true, or any.
    /// </summary>
    public enum AgencyRevenueStatus
    {
        Pending,
        Disapproved,
        Approved,
        All
    }
}
