namespace RevenueCompanionSuite.Domain.Entities.PaymentSplitting
{
    /// <summary>
    /// The StatusId an approved split receipt is given (the approval flow's 4).
    /// </summary>
    public enum PaymentProcessingStatus
    {
        Approved = 4
    }
}
