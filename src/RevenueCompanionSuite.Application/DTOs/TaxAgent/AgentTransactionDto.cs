namespace RevenueCompanionSuite.Application.DTOs.TaxAgent
{
    /// <summary>
    /// One agent's line in a summary under a main agent: how many records and their total.
    /// </summary>
    public class AgentTransactionDto
    {
        public string AgentUtin { get; set; }
        public int TransactionCount { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
