namespace RevenueCompanionSuite.Domain.Entities.TaxAgent
{
    /// <summary>
    /// A branch agent mapped to a main agent.
    /// </summary>
    public class ViewTaxAgent
    {
        public string TaxAgentTIN { get; set; }
    }
}
