namespace RevenueCompanionSuite.Application.DTOs.Modification
{
    /// <summary>
    /// A change to a central bank account record: the record as it stands and as changed.
    /// </summary>
    public class ModifyStagingRecordDTO
    {
        public CentralBankRecord ExistingRecord { get; set; }
        public CentralBankRecord ModifyRecord { get; set; }
    }

    public class CentralBankRecord
    {
        public string RevenueName { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public string Reason { get; set; }
    }
}
