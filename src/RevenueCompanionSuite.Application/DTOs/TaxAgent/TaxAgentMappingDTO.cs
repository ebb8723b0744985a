namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// Links a branch agent to its main agent.
    /// </summary>
    public class TaxAgentMappingDTO
    {
        public string MainTaxAgentTIN { get; set; }
        public string BranchTaxAgentTIN { get; set; }
    }
}
