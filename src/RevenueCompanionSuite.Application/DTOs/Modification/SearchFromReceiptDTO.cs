/*
 * Carries much the same payment fields as the reconciliation search, plus ReceiptNo and
 * ChannelCode, with BranchCode cased differently from that type's Branchcode.
 */
namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// A payment of the collection reports, found by its payment reference.
    /// </summary>
    public class SearchFromReceiptDTO
    {
        public string PaymentRefNumber { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string ChannelCode { get; set; }
        /// <summary>
        /// Amount is a double that reads 0 when unset, whereas PaymentDate may be null.
        /// </summary>
        public double Amount { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string ReceiptNo { get; set; }
    }
}
