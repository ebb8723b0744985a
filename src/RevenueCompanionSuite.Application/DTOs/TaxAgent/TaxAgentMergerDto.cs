namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// Merges the agents in AgentUtins into the agent MergeToAgentUtin.
    /// </summary>
    public class TaxAgentMergerDto
    {
        public string MergeToAgentUtin { get; set; }
        public List<string> AgentUtins { get; set; }
        public string CreatedBy { get; set; }
    }
}
