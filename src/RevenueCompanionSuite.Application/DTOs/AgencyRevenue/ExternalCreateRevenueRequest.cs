/*
 * Revenue creation payload that combines revenue code and name with agency codes, mode and the
 * external-party flag; only DestinationAgencyCode uses Pascal case.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class ExternalCreateRevenueRequest
    {
        public string revenueCode { get; set; }

        public string revenueName { get; set; }

        public string DestinationAgencyCode { get; set; }

        public string agencyCode { get; set; }

        public string mode { get; set; }

        public bool isExternalParty { get; set; }
    }
}
