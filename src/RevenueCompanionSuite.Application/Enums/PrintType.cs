namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// Where a split receipt is printed: online, or by the payment service's local printing.
    /// </summary>
    public enum PrintType
    {
        Online,
        Local
    }
}
