namespace RevenueCompanionSuite.Domain.Entities.PaymentDenormalization
{
    /// <summary>
    /// A revenue, tax office and period line of a payment log under a denormalisation request.
    /// </summary>
    public class DenormalizationParameter
    {
        public int Id { get; set; }
        public string DenormalizationId { get; set; }
        public string PaymentLogId { get; set; }
        public string ParameterId { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
