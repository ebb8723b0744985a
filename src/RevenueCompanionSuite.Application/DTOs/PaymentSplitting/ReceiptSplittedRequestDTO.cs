/*
 * The top-level fields describe the payment being split, and ChildPayments lists its parts.
 * Nothing here checks that the children's AmountPaid values add up to the parent's.
 */
namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// A payment to split and its child payments, as AddPaymentSplitCommand carries them.
    /// </summary>
    public class ReceiptSplittedRequestDTO
    {
        public string PaymentRefNo { get; set; }
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public decimal AmountPaid { get; set; }
        public string PayerAddress { get; set; }
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// Address is a separate field from PayerAddress, and both are carried.
        /// </summary>
        public string Address { get; set; }
        public string ReceiptNo { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string BranchName { get; set; }
        public string BankName { get; set; }
        public string MerchantCode { get; set; }
        public string PaymentPeriod { get; set; }
        /// <summary>
        /// Null unless assigned. Each ChildPayment names the payer who receives that part and its
        /// amount.
        /// </summary>
        public List<ChildPayment> ChildPayments { get; set; }
    }
}
