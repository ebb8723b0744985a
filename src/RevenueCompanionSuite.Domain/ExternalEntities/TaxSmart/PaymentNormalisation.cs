namespace RevenueCompanionSuite.Domain.ExternalEntities.TaxSmart
{
    /// <summary>
    /// TaxSmart's record of a normalised payment and how much of it has been used.
    /// </summary>
    public class PaymentNormalisation
    {
        public int Id { get; set; }
        public int PaymentId { get; set; }
        public string PaymentReferenceNumber { get; set; }
        public decimal AmountUsed { get; set; }
    }
}
