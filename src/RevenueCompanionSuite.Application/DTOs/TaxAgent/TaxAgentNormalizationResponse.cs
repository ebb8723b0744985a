namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// A payment normalisation of an agent under a main agent.
    /// </summary>
    public class TaxAgentNormalizationResponse
    {
        public string AgentUtin { get; set; }
        public string Reference { get; set; }
        public decimal Amount { get; set; }
    }
}
