using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    /// <summary>
    /// Input for editing a pending or disapproved agency and its supporting documents.
    /// </summary>
    public class UpdateAgencyDto
    {
        public long AgencyId { get; set; }

        public AgencyRevenueCreationMode Mode { get; set; }

        public string AgencyName { get; set; }

        public string ShortName { get; set; }

        public string AgencyCode { get; set; }

        public bool IsExternalParty { get; set; }

        public List<AgencySupportingDocumentUpdate> AgencySupportingDocumentUpdate { get; set; }
    }
}
