namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A payment normalisation request as its lists show it.
    /// </summary>
    public class NormalizationDTO
    {
    }
}
