namespace RevenueCompanionSuite.Domain.Common
{
    /// <summary>
    /// What a payment row was put in for (Payment.ModificationTypeId).
    /// </summary>
    public enum ModificationType
    {
        PaymentModification = 1
    }
}
