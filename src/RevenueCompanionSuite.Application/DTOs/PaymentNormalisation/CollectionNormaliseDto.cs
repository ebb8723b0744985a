namespace RevenueCompanionSuite.Application.DTOs.PaymentNormalisation
{
    /// <summary>
    /// The payer a pending normalisation request gives a payment, and who asked for it.
    /// </summary>
    public class CollectionNormaliseDto
    {
        public string PaymentRefNumber { get; set; }
        public string PayerUtin { get; set; }
        public string PayerName { get; set; }
        public string NormalisedBy { get; set; }
    }
}
