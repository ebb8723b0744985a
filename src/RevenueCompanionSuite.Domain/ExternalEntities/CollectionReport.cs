/*
 * Holds one collected payment with its payer, agency, revenue, bank and channel, the assessment
 * and receipts it ties to, and flags for platform use, reversal, splitting, date extension,
 * normalisation and deletion.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    /// <summary>
    /// A payment row of the collection reports (ICMA's, and the Dratetra collection database's).
    /// </summary>
    public class CollectionReport
    {
        public int Id { get; set; }
        public string PaymentRefNumber { get; set; }
        public string PayerId { get; set; }
        public string PayerUtin { get; set; }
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
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// A double, while Balance, PaymentBalance and AmountPaid are decimals, so arithmetic
        /// across them needs an explicit conversion.
        /// </summary>
        public double Amount { get; set; }
        public decimal Balance { get; set; }
        public decimal PaymentBalance { get; set; }
        /// <summary>
        /// AssessmentNo and AssessmentReferenceNumber are separate fields, and nothing here keeps
        /// them equal.
        /// </summary>
        public string AssessmentNo { get; set; }
        /// <summary>
        /// The ICMA receipt and the plain receipt each have their own number and date.
        /// </summary>
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string UsedByPlatform { get; set; }
        public string PlatformCode { get; set; }
        public bool IsPushedToPlatformOwner { get; set; }
        public bool IsUsed { get; set; }
        public bool IsReversed { get; set; }
        /// <summary>
        /// IsSplitted and IsDateExtended are nullable and may hold null, while IsUsed, IsReversed
        /// and IsDeleted are plain bools.
        /// </summary>
        public bool? IsSplitted { get; set; }
        public bool? IsDateExtended { get; set; }
        public string NormalisedBy { get; set; }
        public DateTime? NormalisedDate { get; set; }
        public bool IsDeleted { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        public string PaymentMethod { get; set; }
        public DateTime? DatePaid { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CurrencyCode { get; set; }
        public decimal AmountPaid { get; set; }
    }
}
