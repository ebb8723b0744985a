namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// A collection made by an agent under a main agent.
    /// </summary>
    public class CollectionReportDto
    {
        public string AgentUtin { get; set; }
        public string Reference { get; set; }
        public decimal Amount { get; set; }
    }
}
