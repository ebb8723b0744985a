namespace RevenueCompanionSuite.Domain.Common
{
    /// <summary>
    /// The kind of a kept document (PaymentDocument.DocumentTypeId).
    /// </summary>
    public enum DocumentType
    {
        CSV = 1
    }
}
