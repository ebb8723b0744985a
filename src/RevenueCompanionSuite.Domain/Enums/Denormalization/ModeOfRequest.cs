namespace RevenueCompanionSuite.Domain.Enums.Denormalization
{
    /// <summary>
    /// Where a denormalisation request comes from: an MDA's collection (ICMA) or a bank's
    /// (PayValue). 0, what a failed parse leaves, is neither.
    /// </summary>
    public enum ModeOfRequest
    {
        MDA = 1,
        Bank = 2
    }
}
