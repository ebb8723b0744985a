namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// A revenue head of the collection reports.
    /// </summary>
    public class GetRevenueDTO
    {
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
    }
}
