namespace RevenueCompanionSuite.Application.DTOs.PaymentSplitting
{
    /// <summary>
    /// One part of a split payment: the payer it goes to and the amount.
    /// </summary>
    public class ChildPayment
    {
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public decimal AmountPaid { get; set; }
    }
}
