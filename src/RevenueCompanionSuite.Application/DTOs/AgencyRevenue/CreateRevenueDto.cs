using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    /// <summary>
    /// Input for creating a revenue under an agency; with DestinationAgencyCode set it asks to
    /// transfer the existing revenue with RevenueCode to that agency instead.
    /// </summary>
    public class CreateRevenueDto
    {
        public AgencyRevenueCreationMode Mode { get; set; }

        public string AgencyName { get; set; }

        public string AgencyCode { get; set; }

        public string RevenueName { get; set; }

        public string RevenueCode { get; set; }

        public bool IsExternalParty { get; set; }

        public string DestinationAgencyName { get; set; }

        public string DestinationAgencyCode { get; set; }

        public CreateIPSADto IPSA { get; set; }
    }
}
