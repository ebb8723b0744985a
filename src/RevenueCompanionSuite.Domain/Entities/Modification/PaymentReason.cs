namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A reason a payment is modified for.
    /// </summary>
    public class PaymentReason
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
