/*
 * Holds one request to normalise a payment: the merchant, payment reference, payer, revenue and
 * amount, who asked and when, and the approver's decision, comments and date.
 */
namespace RevenueCompanionSuite.Domain.Entities.PaymentNormalisation
{
    /// <summary>
    /// A request to normalise a payment, in the payment normalisation database.
    /// </summary>
    public class NormalisationRequest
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
        /// IsApproved is a nullable bool, so besides true and false it can hold null, the value a
        /// new object starts with.
        /// </summary>
        public bool? IsApproved { get; set; }
        public string ApprovedBy { get; set; }
        public string ApprovedComments { get; set; }
        public DateTime? ApprovedDate { get; set; }
    }
}
