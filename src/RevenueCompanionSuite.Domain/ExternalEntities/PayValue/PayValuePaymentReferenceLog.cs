/*
 * Logs a payment reference against an item code, with payer, amount to collect, account, creation
 * date and a confirmed flag; ItemCode matches PayValueService's key.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class PayValuePaymentReferenceLog
    {
        public int Id { get; set; }
        public string PaymentReference { get; set; }
        public string ItemCode { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public decimal AmountToCollect { get; set; }
        public bool IsConfirmed { get; set; }
        public string AccountCode { get; set; }
        public string AccountName { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
