namespace RevenueCompanionSuite.Application.DTOs.CreditNote
{
    /// <summary>
    /// Input for raising a credit note: payer, revenue, payment, bank and agency details, an
    /// optional link to a previous note and the attached documents.
    /// </summary>
    public class CreditNoteRequestDTO
    {
        public string PayerName { get; set; }

        public string RevenueCode { get; set; }

        public string RevenueName { get; set; }

        public DateTime? PaymentDate { get; set; }

        public string BankName { get; set; }

        public string PaymentPeriod { get; set; }

        public string BankBranch { get; set; }

        public string BranchCode { get; set; }

        public string Purpose { get; set; }

        public string CreditDocumentSource { get; set; }

        public string Agency { get; set; }

        /// <summary>
        /// Nullable, so an omitted amount is null rather than zero.
        /// </summary>
        public decimal? Amount { get; set; }

        public string AgencyCode { get; set; }

        public string PayerAddress { get; set; }

        public string PreviousCreditNoteId { get; set; }

        public string InitiatorComment { get; set; }

        public string BankCode { get; set; }

        /// <summary>
        /// Starts as false rather than null, so callers that omit it send a non-rejected request.
        /// </summary>
        public bool? IsRejectedCreditNote { get; set; } = false;

        /// <summary>
        /// Not initialised, so it stays null unless documents are supplied.
        /// </summary>
        public List<DocumentRequestDTO> Documents { get; set; }
    }
}
