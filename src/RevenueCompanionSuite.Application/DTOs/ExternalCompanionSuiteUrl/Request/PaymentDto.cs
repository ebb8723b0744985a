/*
 * Holds one payment as the payment service returns it, its property names kept in that service's
 * lower camel case.
 */
namespace RevenueCompanionSuite.Application.DTOs.ExternalCompanionSuiteUrl.Request
{
    /// <summary>
    /// A payment as the payment service's "item" holds it.
    /// </summary>
    public class PaymentDto
    {
        public string paymentID { get; set; }
        public string assessmentNo { get; set; }
        public int? paymentMethodID { get; set; }
        public string paymentMethod { get; set; }
        public decimal paymentAmount { get; set; }
        /// <summary>
        /// Nullable, unlike createdAt, so a payment without a date binds as null rather than as
        /// DateTime's default.
        /// </summary>
        public DateTime? paymentDate { get; set; }
        public DateTime createdAt { get; set; }
        public string revenueHead { get; set; }
        public string revenueSubHead { get; set; }
        public string hsCode { get; set; }
        public string csv { get; set; }
    }
}
