namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    /// <summary>
    /// Input for editing a pending or disapproved revenue: the creation fields plus its id.
    /// </summary>
    public class UpdateRevenueDto : CreateRevenueDto
    {
        public long RevenueId { get; set; }
    }
}
