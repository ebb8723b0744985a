/*
 * StatusId and Status are two separate fields, and nothing in this type keeps them consistent.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A payment normalisation request as its lists show it.
    /// </summary>
    public class NormalizationDTO
    {
        public int NormalizationRequestId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        /// <summary>
        /// Amounts are double here, unlike the decimal amounts of the assessment search.
        /// </summary>
        public double ActualAmount { get; set; }
        public double AmountUsed { get; set; }
        public double Balance { get; set; }
        public string RequestedBy { get; set; }
        public DateTime DateRequested { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
    }
}
