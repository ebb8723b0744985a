namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// The same StatusId numbers as ApprovalStatusEnum, under the names the payment-modification
    /// and denormalisation code sets and tests them by: a request waiting for its checkers is 1,
    /// one waiting for its authorizers 2, an authorized one 4, a rejected one 5.
    /// </summary>
    public enum ApprovalStatus
    {
        Pending = 1,
        Treatmentinprogress = 1,
        Checked = 2,
        Authorisationinprogress = 2,
        WaitingAuthorization = 3,
        Authorized = 4,
        Approved = 4,
        Rejected = 5
    }
}
