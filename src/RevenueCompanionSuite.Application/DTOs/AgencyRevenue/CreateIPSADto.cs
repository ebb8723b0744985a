/*
 * Input that pairs an Interswitch revenue code and name with an IPSA agency code, revenue name and
 * description, plus an economic code.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class CreateIPSADto
    {
        public string InterswitchRevenueCode { get; set; }

        public string InterswitchRevenueName { get; set; }

        public string EconomicCode { get; set; }

        public string IPSAAgencyCode { get; set; }

        public string IPSARevenueName { get; set; }

        public string IPSARevenueDescription { get; set; }

        public bool IsExternalParty { get; set; }
    }
}
