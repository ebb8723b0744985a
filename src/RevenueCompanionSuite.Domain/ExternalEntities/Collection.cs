/*
 * Holds one payment row: its reference, payer, agency, revenue, bank, branch, channel, date and
 * amount, and the platform that used it.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities
{
    /// <summary>
    /// A payment row of the reconciliation database.
    /// </summary>
    public class Collection
    {
        public int Id { get; set; }
        public string PaymentRefNumber { get; set; }
        public string PayerId { get; set; }
        public string Payername { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string Branchcode { get; set; }
        public string Branchname { get; set; }
        public string Channel { get; set; }
        public DateTime? PaymentDate { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts elsewhere, so moving it to a decimal field needs an
        /// explicit cast.
        /// </summary>
        public double Amount { get; set; }
        public string UsedByPlatform { get; set; }
    }
}
