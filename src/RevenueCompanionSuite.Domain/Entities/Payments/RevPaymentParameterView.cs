namespace RevenueCompanionSuite.Domain.Entities.Payments
{
    /// <summary>
    /// A row of RvPaymentParameter: the revenue, tax office and period lines of a payment
    /// (SETL_ID) and their amounts.
    /// </summary>
    public class RevPaymentParameterView
    {
        public int RevenueID { get; set; }
        public string RevenueName { get; set; }
        public int TaxOffice_ID { get; set; }
        public string TaxOffice_Name { get; set; }
        public int Period_ID { get; set; }
        public string Period_Name { get; set; }
        public decimal Amount { get; set; }
    }
}
