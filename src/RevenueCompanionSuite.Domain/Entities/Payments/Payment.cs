namespace RevenueCompanionSuite.Domain.Entities.Payments
{
    /// <summary>
    /// A payment log of the payment gateway: the bill it paid, the payer and the bank.
    /// </summary>
    public class Payment
    {
        public int Id { get; set; }
        public string PaymentReference { get; set; }
        public string BillName { get; set; }
        public string BillAddress { get; set; }
        public string PayerAddress { get; set; }
        public string CustomerType { get; set; }
        public string CustomCode1 { get; set; }
        public string PaymentLogType { get; set; }
        public string Description { get; set; }
        public string GLCode { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public string Status { get; set; }
        public string BankName { get; set; }
        public string BankBranchName { get; set; }
    }
}
