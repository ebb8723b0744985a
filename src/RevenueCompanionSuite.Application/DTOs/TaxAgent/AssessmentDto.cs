namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// An assessment raised on an agent under a main agent.
    /// </summary>
    public class AssessmentDto
    {
        public string AgentUtin { get; set; }
        public string Reference { get; set; }
        public decimal Amount { get; set; }
    }
}
