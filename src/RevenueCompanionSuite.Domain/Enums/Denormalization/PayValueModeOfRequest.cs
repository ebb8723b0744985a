namespace RevenueCompanionSuite.Domain.Enums.Denormalization
{
    /// <summary>
    /// The PayValue payment type of a denormalisation request, parsed from "_" + its PaymentType.
    /// </summary>
    public enum PayValueModeOfRequest
    {
    }
}
