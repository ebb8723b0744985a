/*
 * Input for requesting denormalization of a payment: its references, payment type, validator
 * count, amount paid and an optional number of balance days.
 */
namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class DenormalizationRequestDto
    {
        public string PaymentRefNumber { get; set; }

        public string ReasonForDenormilisation { get; set; }

        public string PaymentReference { get; set; }

        public string PayValuePaymentReference { get; set; }

        public string PaymentType { get; set; }

        public int NumberOfValidator { get; set; }

        public decimal AmountPaid { get; set; }

        /// <summary>
        /// Nullable, so null means the value was not supplied rather than zero days.
        /// </summary>
        public int? RequestedBalanceDays { get; set; }
    }
}
