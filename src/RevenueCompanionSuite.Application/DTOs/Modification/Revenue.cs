/*
 * A revenue line identified by its revenue code, together with its agency's code and name.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class Revenue
    {
#nullable disable 
        public string RevenueCode { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
    }
}
