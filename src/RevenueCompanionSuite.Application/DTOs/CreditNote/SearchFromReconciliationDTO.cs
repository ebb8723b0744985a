/*
 * Balance (double) and PaymentBalance (decimal) are separate fields, and nothing here reconciles
 * them.
 */
namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// A payment found in reconciliation (the high-net-worth grids name it only as their response
    /// type for the API description).
    /// </summary>
    public class SearchFromReconciliationDTO
    {
        public string PaymentRefNumber { get; set; }
        public string PayerId { get; set; }
        public string PayerUtin { get; set; }
        /// <summary>
        /// Payername, Branchcode and Branchname are cased differently from PayerName and BranchCode
        /// elsewhere. Any mapping by name must use these exact spellings.
        /// </summary>
        public string Payername { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string Branchcode { get; set; }
        public string Branchname { get; set; }
        public string Channel { get; set; }
        /// <summary>
        /// PaymentDate is nullable while Amount is not, so a row with no amount reads as 0.
        /// </summary>
        public DateTime? PaymentDate { get; set; }
        public double Amount { get; set; }
        public double Balance { get; set; }
        public decimal PaymentBalance { get; set; }
        public string UsedByPlatform { get; set; }
        public string IcmaReceipt { get; set; }
    }
}
