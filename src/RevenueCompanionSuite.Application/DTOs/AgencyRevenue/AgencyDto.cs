/*
 * Agency view model that adds identity, approval state and attached supporting-document entities
 * to the members inherited from UpdateAgencyDto.
 */
using RevenueCompanionSuite.Domain.Entities.AgentRevenue;

namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class AgencyDto : UpdateAgencyDto
    {
        public long Id { get; set; }

        /// <summary>
        /// Mode is a plain string here, while CreateAgencyDto uses the AgencyRevenueCreationMode
        /// enum, so mapping between the two needs a conversion.
        /// </summary>
        public string Mode { get; set; }

        public string AgencyName { get; set; }

        public string ShortName { get; set; }

        public string AgencyCode { get; set; }

        public bool IsExternalParty { get; set; }

        public string MerchantCode { get; set; }

        public bool? IsApproved { get; set; }

        public DateTime? ApprovalDate { get; set; }

        public ICollection<AgencySupportingDocument> AgencySupportingDocuments { get; set; }
    }
}
