namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// What is posted to the split-payment service (ExternalLinks:SplitPaymentBaseUrl +
    /// SplitPaymentEndPoint) to tell collection of an approved split and its parts.
    /// </summary>
    public class NotifyCollectionRequest
    {
        public string paymentRefNumber { get; set; }
        public decimal amountPaid { get; set; }
        public string revenueCode { get; set; }
        public DateTime approvedOn { get; set; }
        public string approvedBy { get; set; }
        public List<PaymentSplittedChildrenDetail> paymentSplittedDetail { get; set; }
    }
}
