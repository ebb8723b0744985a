/*
 * Uses a long id and a decimal PaymentAmount, unlike the int ids and double amounts of the
 * credit-note normalisation types. The two cannot be mapped field for field without conversion.
 */
namespace RevenueCompanionSuite.Application.DTOs.PaymentNormalisation
{
    /// <summary>
    /// A request of the payment normalisation database, as the approval lists show it.
    /// </summary>
    public class NormalisationRequestDto
    {
        public long NormalisationRequestId { get; set; }
        public string MerchantCode { get; set; }
        public string PaymentRefNumber { get; set; }
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public int PayerType { get; set; }
        public string PaymentName { get; set; }
        public decimal PaymentAmount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string TransactionId { get; set; }
        public string RequestedBy { get; set; }
        public DateTime RequestedDate { get; set; }
        /// <summary>
        /// IsApproved and the approval fields after it are nullable or reference types and may all
        /// be unset. RequestedDate is a non-nullable DateTime and is never null.
        /// </summary>
        public bool? IsApproved { get; set; }
        public string ApprovedBy { get; set; }
        public string ApprovedComments { get; set; }
        public DateTime? ApprovedDate { get; set; }
    }
}
