/*
 * Input for creating an agency, with its mode as an enum and any supporting documents as
 * AgencyDocumentDto items.
 */
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class CreateAgencyDto
    {
        public AgencyRevenueCreationMode Mode { get; set; }

        public string AgencyName { get; set; }

        public string ShortName { get; set; }

        public string AgencyCode { get; set; }

        public bool IsExternalParty { get; set; }

        /// <summary>
        /// Not initialised, so it is null unless the caller sends documents.
        /// </summary>
        public List<AgencyDocumentDto> AgencySupportingDocuments { get; set; }
    }
}
