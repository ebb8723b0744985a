/*
 * Entity for a revenue request under an agency. It records the source and destination agency, the
 * revenue, the merchant, the checker and authorizer counts needed and reached, audit stamps,
 * delete fields and its IPSA rows.
 */
namespace RevenueCompanionSuite.Domain.Entities.AgentRevenue
{
    /// <summary>
    /// A revenue creation (or transfer) request under an agency; IsApproved as on AgencyRequest.
    /// </summary>
    public class RevenueRequest
    {
        public long Id { get; set; }
        public string Mode { get; set; }
        public string AgencyName { get; set; }
        public string AgencyCode { get; set; }
        public string RevenueName { get; set; }
        public string RevenueCode { get; set; }
        /// <summary>
        /// The destination agency name and code have no default and stay null unless a caller sets
        /// them.
        /// </summary>
        public string DestinationAgencyName { get; set; }
        public string DestinationAgencyCode { get; set; }
        public bool IsExternalParty { get; set; }
        public string MerchantCode { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
        /// <summary>
        /// For example, NoOfAuthorizersRequired 1 with CountOfAuthorized 0 means one authorization
        /// is still owed.
        /// </summary>
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfAuthorized { get; set; }
        public int ModuleApprovalId { get; set; }
        public bool? IsApproved { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? LastUpdated { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// Defaults to false, not null, so a new request reads as not deleted without an explicit
        /// set.
        /// </summary>
        public bool? IsDeleted { get; set; } = false;
        public DateTime? DeletedOn { get; set; }
        public string DeletedBy { get; set; }
        /// <summary>
        /// A collection despite its singular name: each IPSARequest whose RevenueRequestId equals
        /// this Id.
        /// </summary>
        public ICollection<IPSARequest> IPSARequest { get; set; }
    }
}
