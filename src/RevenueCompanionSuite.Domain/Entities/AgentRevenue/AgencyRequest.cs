/*
 * Entity for a request to create an agency. It holds the agency's names and codes, its merchant,
 * the checker and authorizer counts it needs and has reached, audit stamps, delete fields and its
 * supporting documents.
 */
namespace RevenueCompanionSuite.Domain.Entities.AgentRevenue
{
    /// <summary>
    /// An agency creation request; IsApproved null means pending, false disapproved, true approved.
    /// </summary>
    public class AgencyRequest
    {
        public long Id { get; set; }
        public string Mode { get; set; }
        public string AgencyName { get; set; }
        public string ShortName { get; set; }
        public string AgencyCode { get; set; }
        public bool IsExternalParty { get; set; }
        public string MerchantCode { get; set; }
        /// <summary>
        /// Required and reached counts sit side by side, for example 2 checkers required with
        /// CountOfChecked 1 leaves one check still owed.
        /// </summary>
        public int NoOfCheckersRequired { get; set; }
        public int CountOfChecked { get; set; }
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
        /// Starts as false rather than null, so a new request reads as not deleted without being
        /// set.
        /// </summary>
        public bool? IsDeleted { get; set; } = false;
        public DateTime? DeletedOn { get; set; }
        public string DeletedBy { get; set; }
        /// <summary>
        /// Documents whose AgencyRequestId matches this Id; null on a new instance until assigned.
        /// </summary>
        public ICollection<AgencySupportingDocument> AgencySupportingDocuments { get; set; }
    }
}
