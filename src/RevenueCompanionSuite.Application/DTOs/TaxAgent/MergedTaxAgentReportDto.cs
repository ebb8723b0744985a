namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// One agent merged into another, and who merged it when.
    /// </summary>
    public class MergedTaxAgentReportDto
    {
        public string AgentUtin { get; set; }
        public string MergeToAgentUtin { get; set; }
        public string CreatedBy { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
