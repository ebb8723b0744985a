namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// Base URLs of the outside services (settings section "ExternalLinks"); each ends with a slash.
    /// </summary>
    public class ExternalLinks
    {
        public string PayerServiceUrl { get; set; }
    }
}
