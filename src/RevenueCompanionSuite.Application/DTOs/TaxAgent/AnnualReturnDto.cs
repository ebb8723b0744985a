namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// An annual return filed by an agent under a main agent.
    /// </summary>
    public class AnnualReturnDto
    {
        public string AgentUtin { get; set; }
        public int Year { get; set; }
        public decimal Amount { get; set; }
    }
}
