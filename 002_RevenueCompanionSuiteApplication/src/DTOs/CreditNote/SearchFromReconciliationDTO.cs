namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A payment found in reconciliation (the high-net-worth grids name it only as their response
    /// type for the API description).
    /// </summary>
    public class SearchFromReconciliationDTO
    {
    }
}
