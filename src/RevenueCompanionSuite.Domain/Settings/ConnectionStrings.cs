namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// Settings section "ConnectionStrings".
    /// </summary>
    public class ConnectionStrings
    {
        public string DefaultConnection { get; set; }
    }
}
