/*
 * Agency creation payload. Its lower-case member names are the serialized names unless a naming
 * policy changes them, so renaming a member changes the wire format.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class ExternalCreateAgencyRequest
    {
        public string agencyCode { get; set; }

        public string agencyName { get; set; }

        public string mode { get; set; }

        public string shortName { get; set; }

        public bool isExternalParty { get; set; }
    }
}
