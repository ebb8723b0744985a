/*
 * Holds splits still awaiting approval, one row per parent or child payment, with the module
 * approval config, the required and completed checker and authorizer counts, and the status used
 * while approval runs. Unlike SplitReceipt it has no Table attribute, so its table name comes from
 * the context's mapping.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RevenueCompanionSuite.Domain.Entities.PaymentSplitting
{
    /// <summary>
    /// A split awaiting approval: the parent payment (ParentID null) and its child payments, which
    /// name the parent's Id in ParentID. Approved, they are copied to SplitReceipt and removed here.
    /// </summary>
    public class TempSplitReceipt
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public string Id { get; set; }
        /// <summary>
        /// A parent row, e.g. Id "A", has a null ParentID; each of its children stores "A" here,
        /// along with its own PaymentRefNo and AmountPaid.
        /// </summary>
        public string ParentID { get; set; }
        public string PaymentRefNo { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime? ReceiptDate { get; set; }
        public string IcmaReceipt { get; set; }
        public DateTime? IcmaReceiptDate { get; set; }
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public decimal AmountPaid { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string MerchantCode { get; set; }
        public int ModuleApprovalId { get; set; }
        public int NoOfCheckersRequired { get; set; }
        public int NoOfAuthorizersRequired { get; set; }
        /// <summary>
        /// Both completed counts start at 0 on a new object.
        /// </summary>
        public int CountOfChecked { get; set; }
        public int CountOfAuthorized { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// Nullable, so besides true and false this holds null until a value is set.
        /// </summary>
        public bool? IsApproved { get; set; }
        public string RequestBy { get; set; }
        public DateTime? RequestedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? CreatedOn { get; set; }
    }
}
