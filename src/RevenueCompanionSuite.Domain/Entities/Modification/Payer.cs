/*
 * Entity for a payer modification request. It holds the existing and modified details of the named
 * field, the reason, and the payer's identity, name and business fields. It also records the
 * assigned checker and authorizer, status and counts, and a rejection comment and audit stamps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A request to change a payer's registration details, with its approval progress.
    /// PayerId is generated for a new row.
    /// </summary>
    public class Payer
    {
        /// <summary>
        /// PayerId, a string, is the key; the int Id below is a separate column, not the key.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string PayerId { get; set; }
        public int Id { get; set; }
        public string ExternalPayerId { get; set; }
        public string PayerUtin { get; set; }
        public string PayerType { get; set; }
        public string PayerName { get; set; }
        public string ExistingDetails { get; set; }
        public string ModifiedDetails { get; set; }
        public string ModifiedField { get; set; }
        public string Reason { get; set; }
        public int ActionType { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// A plain bool, unlike the nullable IsApproved on other requests, so false is also its
        /// value before any decision.
        /// </summary>
        public bool IsApproved { get; set; }
        public int ApprovalRankingId { get; set; }
        /// <summary>
        /// For example, NoOfCheckersRequired 1 with CountOfChecked 1 means no check is still owed.
        /// </summary>
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        public int CountOfChecked { get; set; }
        public int CountOfAuthorized { get; set; }
        public string AssignedTo { get; set; }
        public string AuthorizerAssignedTo { get; set; }
        public string IdentificationNumber { get; set; }
        public string Email { get; set; }
        public string BusinessName { get; set; }
        public string IndustryName { get; set; }
        /// <summary>
        /// An int with no default, so an unset year reads 0.
        /// </summary>
        public int Year { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsSelectedAssessment { get; set; }
        public string RejectionComment { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// CreatedOn is non-nullable, so an unset value is DateTime.MinValue, while ModifiedOn and
        /// DateApproved stay null until set.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public DateTime? DateApproved { get; set; }
    }
}
