namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// One part of an approved split, as the notify-collection request lists it.
    /// </summary>
    public class PaymentSplittedChildrenDetail
    {
        public decimal splitedAmount { get; set; }
        public string splittedPaymentRefNumber { get; set; }
        public string splittedReceiptNo { get; set; }
        public string splittedIcmaReceipt { get; set; }
        public string payerName { get; set; }
        public string payerAddress { get; set; }
        public string payerUtin { get; set; }
    }
}
