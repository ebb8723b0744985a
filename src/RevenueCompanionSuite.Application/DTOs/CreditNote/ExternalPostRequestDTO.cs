/*
 * The property names are written as they stand into the posted body, so renaming one changes the
 * field the service receives. proposedAmount and paymentDate are nullable and can stay unset,
 * while the int fields fall back to 0 when not assigned.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// What credit notes, payment normalisation and payment splitting post to the process-request
    /// service (ExternalLinks:ProcessRequestBaseUrl + ProcessRequestEndpointUrl) once a request is
    /// finally approved.
    /// </summary>
    public class ExternalPostRequestDTO
    {
        /// <summary>
        /// appId and sourceId are plain ints, so an unset value goes out as 0.
        /// </summary>
        public int appId { get; set; }
        public int sourceId { get; set; }
        public string platFormName { get; set; }
        public string requestedBy { get; set; }
        public string approvedBy { get; set; }
        public string payerName { get; set; }
        public string payerUtin { get; set; }
        public string payerAddress { get; set; }
        public string revenueCode { get; set; }
        public string revenueName { get; set; }
        public string agencyCode { get; set; }
        public string agencyName { get; set; }
        public decimal? proposedAmount { get; set; }
        public string paymentPeriod { get; set; }
        public string year { get; set; }
        public string assessmentNo { get; set; }
        public string paymentRefNumber { get; set; }
        public DateTime? paymentDate { get; set; }
        public string paymentChannel { get; set; }
        public string bankCode { get; set; }
        public string bankName { get; set; }
        public string branchCode { get; set; }
        public string branchName { get; set; }
        /// <summary>
        /// Plain int: 0 when no reconciliation bulk is assigned.
        /// </summary>
        public int reconciliationBulkId { get; set; }
    }
}
