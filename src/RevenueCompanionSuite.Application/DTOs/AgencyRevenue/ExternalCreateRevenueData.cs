/*
 * Revenue code and name pair, with the lower-case member names kept as written.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class ExternalCreateRevenueData
    {
        public string revenueCode { get; set; }

        public string revenueName { get; set; }
    }
}
