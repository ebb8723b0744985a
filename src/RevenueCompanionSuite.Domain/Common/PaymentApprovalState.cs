namespace RevenueCompanionSuite.Domain.Common
{
    /// <summary>
    /// Where a payment change stands for the workflow lists; a new change is Created.
    /// </summary>
    public enum PaymentApprovalState
    {
        Created,
        Verified,
        Rejected
    }
}
