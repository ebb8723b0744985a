/*
 * Holds one receipt of a paid payment: its reference, payer, the assessment it ties to through
 * DomesticAssessmentId, channel, method, MDA and LGA names, bank and branch, date, amount and a
 * confirmed flag.
 */
namespace RevenueCompanionSuite.Domain.ExternalEntities.PayValue
{
    public class Receipt
    {
        public int Id { get; set; }
        public string PaymentReference { get; set; }
        public string PayerId { get; set; }
        public string PayerName { get; set; }
        public int DomesticAssessmentId { get; set; }
        public string PaymentChannel { get; set; }
        public string PaymentMethodId { get; set; }
        public string MDA_Name { get; set; }
        public string LGA_Name { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal AmountPaid { get; set; }
        public bool IsConfirmed { get; set; }
        public string BankName { get; set; }
        public string BankBranchName { get; set; }
    }
}
