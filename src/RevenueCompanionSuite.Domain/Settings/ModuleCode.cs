namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// The modules' codes (as Setting.Module holds them) and ids, the merchant code, and the name
    /// of the connection string the auto-reconciliation runs on (settings section "ModuleCode").
    /// </summary>
    public class ModuleCode
    {
        public string CreditNote { get; set; }
        public int CreditNoteModuleId { get; set; }
        public string Normalization { get; set; }
        public int NormalizationModuleId { get; set; }
        public string Modification { get; set; }
        public string AgencyCreation { get; set; }
        public string RevenueCreation { get; set; }
        public string HighNetworthIndividual { get; set; }
        public string PaymentSplitting { get; set; }
        public string Denormalization { get; set; }
        public string Module { get; set; }
        public string MerchantCode { get; set; }
        public string PaymentNormalisationsConnection { get; set; }
    }
}
