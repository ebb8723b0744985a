namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    /// <summary>
    /// Payment found by reference number, with who normalized it and when.
    /// </summary>
    public class SearchPaymentResponseDto
    {
        public string PayerId { get; set; }

        public string PaymentRefNumber { get; set; }

        public string PayerName { get; set; }

        public string RevenueName { get; set; }

        public string BankName { get; set; }

        public string NormalizedBy { get; set; }

        /// <summary>
        /// Held as text, not DateTime, so any formatting is fixed by whoever fills it.
        /// </summary>
        public string NormalizedDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Double, unlike the decimal amounts on credit notes, so totals here can carry binary
        /// rounding error.
        /// </summary>
        public double Amount { get; set; }
    }
}
