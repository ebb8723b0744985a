namespace RevenueCompanionSuite.Domain.Entities.Modification
{
    /// <summary>
    /// A staged change to a central bank account record, waiting for its approval.
    /// </summary>
    public class CentralBankModifierStaging
    {
        public int Id { get; set; }
        public string ExistingDetails { get; set; }
        public string ModifiedDetails { get; set; }
        public string ModifiedField { get; set; }
        public string BankCode { get; set; }
        public string Reason { get; set; }
        public string CreatedBy { get; set; }
    }
}
