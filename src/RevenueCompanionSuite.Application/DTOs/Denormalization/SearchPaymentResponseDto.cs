/*
 * One payment found by reference search, with payer, taxpayer, channel, bank, cheque, tax-office
 * and period details, its denormalization state, and a nested Data list of the same type for
 * multiple rows.
 */
using RevenueCompanionSuite.Application.Enums;

namespace RevenueCompanionSuite.Application.DTOs.Denormalization
{
    public class SearchPaymentResponseDto
    {
        public string PayerId { get; set; }

        public string PaymentRefNumber { get; set; }

        public string PayerName { get; set; }

        public string RevenueName { get; set; }

        public string BankName { get; set; }

        public string NormalizedBy { get; set; }

        /// <summary>
        /// NormalizedDate is text, unlike the DateTime? PaymentDate, so any date parsing happens
        /// wherever it is read.
        /// </summary>
        public string NormalizedDate { get; set; }

        public DateTime? PaymentDate { get; set; }

        /// <summary>
        /// Amount is a double while PaidAmount, PreviousPayment, TotalAmount and Total are decimal,
        /// so copying between them needs a conversion.
        /// </summary>
        public double Amount { get; set; }

        public string PaymentReference { get; set; }

        public string TaxpayerName { get; set; }

        public string TaxpayerType { get; set; }

        public string TaxpayerId { get; set; }

        public string TaxpayerAddress { get; set; }

        public string AssessmentNumber { get; set; }

        public string PaymentChannel { get; set; }

        public string PaymentMDA { get; set; }

        public string RevenueStream { get; set; }

        public string RevenuSource { get; set; }

        public string BatchCode { get; set; }

        public decimal PaidAmount { get; set; }

        public string Status { get; set; }

        public string PaymentStatus { get; set; }

        public int? PaymentYear { get; set; }

        public decimal PreviousPayment { get; set; }

        public string BankBranchCode { get; set; }

        public string BankerCheque { get; set; }

        public string SettlementType { get; set; }

        public string DepositorName { get; set; }

        public string DepositorAddress { get; set; }

        public string OwnerName { get; set; }

        public string SourceAccount { get; set; }

        public string SourceAccountName { get; set; }

        public string ChequeSerialNo { get; set; }

        public DateTime? ChequeDate { get; set; }

        public string ChequeBank { get; set; }

        public string ChequeBranch { get; set; }

        public string Payer { get; set; }

        public string PaymentLogId { get; set; }

        public DateTime? PaymentTransactionDate { get; set; }

        public decimal TotalAmount { get; set; }

        public string DenormalizationRequestId { get; set; }

        /// <summary>
        /// An enum, so an unset value is the enum's zero value.
        /// </summary>
        public RequestTypeEnum RequestType { get; set; }

        /// <summary>
        /// Nullable, unlike IsDenorma and Pending, so null stays distinct from false.
        /// </summary>
        public bool? Editable { get; set; }

        public bool IsDenorma { get; set; }

        public bool Pending { get; set; }

        public string TaxOfficeFlag { get; set; }

        public int RevenueID { get; set; }

        public int TaxOffice_ID { get; set; }

        public string TaxOffice_Name { get; set; }

        public int Period_ID { get; set; }

        public string Period_Name { get; set; }

        public string ParameterId { get; set; }

        public decimal Total { get; set; }

        /// <summary>
        /// Starts as an empty list, so Data is never null on a new instance and rows can be added
        /// directly; each row is itself a SearchPaymentResponseDto.
        /// </summary>
        public List<SearchPaymentResponseDto> Data { get; set; } = new List<SearchPaymentResponseDto>();
    }
}
