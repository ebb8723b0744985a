namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A document kept with a payment change (the one sent with it, or a payment's CSV).
    /// </summary>
    public class PaymentDocument
    {
        public int PaymentDocumentId { get; set; }
        public string PaymentId { get; set; }
        public string PaymentRefNo { get; set; }
        public string DocumentName { get; set; }
        public string DocumentFile { get; set; }
        public string DocumentType { get; set; }
        public int DocumentTypeId { get; set; }
        public string Document { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
