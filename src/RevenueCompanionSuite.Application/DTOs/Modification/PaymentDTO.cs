/*
 * Payment modification data split across three classes. PaymentDTO gathers one modification
 * request with payment, payer and tax-line details. PaymentRecord holds a payment as found.
 * PaymentEditRecord holds the editable subset. PaymentDTO links to the other two through
 * PaymentSearchRecord and PaymentEditRecord.
 */
using System.ComponentModel.DataAnnotations;

namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    public class PaymentDTO
    {
        /// <summary>
        /// PaymentRefNo is the only member of PaymentDTO marked [Required].
        /// </summary>
        [Required]
        public string PaymentRefNo { get; set; }
        public PaymentRecord? PaymentSearchRecord { get; set; }
        public PaymentEditRecord? PaymentEditRecord { get; set; }
        public UploadDocument? Document { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
        public string ReceiptNo { get; set; }
        /// <summary>
        /// Amount is a decimal here but a float in PaymentRecord, so copying between them needs a
        /// cast. A float keeps about seven significant digits, so 12345678.91 comes back as
        /// 12345679.
        /// </summary>
        public decimal Amount { get; set; }
        public int ReasonId { get; set; }
        public string ReasonDescription { get; set; }
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public string Location { get; set; }
        public decimal VATRate { get; set; }
        public string PaymentDate { get; set; }
        public string Organization { get; set; }
        public string OfficerUserId { get; set; }
        /// <summary>
        /// This list has no initializer and stays null until set.
        /// </summary>
        public List<ModificationTaxLine> ModificationTaxLines { get; set; }
    }

    public class PaymentRecord
    {
#nullable disable 
        /// <summary>
        /// The #nullable disable above applies from here to the end of the file. PayerName is the
        /// only [Required] member of PaymentRecord.
        /// </summary>
        [Required]
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
        public string PaymentPeriod { get; set; }
        public float Amount { get; set; }
        public string PayamentDate { get; set; }
        public string ReceiptNo { get; set; }
        public string BankName { get; set; }
        public string BankCode { get; set; }
        public string BranchName { get; set; }
        public string BranchCode { get; set; }
        public string PaymentMethodName { get; set; }
        public string ChannelCode { get; set; }
        public string AgencyCode { get; set; }
        public string RevenueCode { get; set; }
    }
    
    /// <summary>
    /// Editable subset of a payment. Next to the agency code and name, it adds AgencyId as a
    /// string.
    /// </summary>
    public class PaymentEditRecord
    {
#nullable disable 
        [Required]
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string AgencyName { get; set; }
        public string RevenueName { get; set; }
        public string RevenueCode { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyId { get; set; }
        public string PaymentPeriod { get; set; }
    }
}
