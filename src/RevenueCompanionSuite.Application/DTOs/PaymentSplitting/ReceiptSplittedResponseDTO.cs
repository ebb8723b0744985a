namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// A split payment, parent (ParentID null) or child, approved or awaiting approval.
    /// </summary>
    public class ReceiptSplittedResponseDTO
    {
        public string Id { get; set; }
        public string ParentID { get; set; }
        public string PaymentRefNo { get; set; }
        public string ReceiptNo { get; set; }
        public string IcmaReceipt { get; set; }
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public decimal AmountPaid { get; set; }
        public string RevenueCode { get; set; }
        public int StatusId { get; set; }
    }
}
