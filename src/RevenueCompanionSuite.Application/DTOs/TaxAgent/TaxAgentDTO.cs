namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// A main or branch tax agent as the payer registration service lists it.
    /// </summary>
    public class TaxAgentDTO
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentTIN { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
