namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// A payer request's StatusId as its lists test it: 1 waiting for its checkers, 2 checked and
    /// waiting for its authorizers, 4 approved, 5 rejected.
    /// </summary>
    public enum StatusCode
    {
        Pending = 1,
        Accepted = 2,
        Approved = 4,
        Rejected = 5
    }
}
