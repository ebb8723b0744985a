/*
 * Response shape for an agency request: the progress counters of AgencyRequestDto plus
 * MerchantCode and an approval flag, without the audit and deletion fields.
 */
namespace RevenueCompanionSuite.Application.DTOs.AgencyRevenue
{
    public class AgencyResponseDto
    {
        public long Id { get; set; }

        public string Mode { get; set; }

        public string AgencyName { get; set; }

        public string AgencyCode { get; set; }

        public bool IsExternalParty { get; set; }

        public int NoOfCheckersRequired { get; set; }

        public int CountOfChecked { get; set; }

        public int NoOfAuthorizersRequired { get; set; }

        public int CountOfAuthorized { get; set; }

        public int ModuleApprovalId { get; set; }

        public string MerchantCode { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? IsApproved { get; set; }
    }
}
