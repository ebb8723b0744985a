/*
 * Money fields are decimal and the audit dates are nullable, so a missing date comes through as
 * null rather than DateTime.MinValue.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// An assessment found in the assessments database.
    /// </summary>
    public class SearchFromAssessmentDTO
    {
        public int AssessmentId { get; set; }
        public string AssessmentRefNo { get; set; }
        public string PayerName { get; set; }
        public string AgentUtin { get; set; }
        public string Address { get; set; }
        public string Platformcode { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string MerchantCode { get; set; }
        public string Location { get; set; }
        public string TaxYear { get; set; }
        /// <summary>
        /// TotalAmount, AmountPaid and AssessmentBalance are independent fields. This type does not
        /// compute the balance from the other two, so any relation between them depends on whoever
        /// fills it.
        /// </summary>
        public decimal TotalAmount { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AssessmentBalance { get; set; }
        public string AssessmentCreatedBy { get; set; }
        public DateTime? AssessmentCreatedDate { get; set; }
        public string AssessmentApprovedBy { get; set; }
        public DateTime? AssessmentDateApproved { get; set; }
        public DateTime? DateCreated { get; set; }
        public DateTime? DatePushtoElvelix { get; set; }
        /// <summary>
        /// The nullable flag pairs with its own nullable date, so an assessment with no reversal
        /// data has both null.
        /// </summary>
        public bool? IsReversed { get; set; }
        public DateTime? DateReversed { get; set; }
    }
}
