/*
 * Entity storing a revenue's two sets of revenue code and name, its economic code, and its IPSA
 * agency code, name and description.
 */
namespace RevenueCompanionSuite.Domain.Entities.AgentRevenue
{
    /// <summary>
    /// A revenue's IPSA details, linked by RevenueRequestId.
    /// </summary>
    public class IPSARequest
    {
        public long Id { get; set; }
        public string InterswitchRevenueCode { get; set; }
        public string InterswitchRevenueName { get; set; }
        public string EconomicCode { get; set; }
        public string IPSAAgencyCode { get; set; }
        public string IPSARevenueName { get; set; }
        public string IPSARevenueDescription { get; set; }
        /// <summary>
        /// Separate from the flag on the parent RevenueRequest; this class does not keep the two
        /// equal.
        /// </summary>
        public bool IsExternalParty { get; set; }
        public long RevenueRequestId { get; set; }
    }
}
