namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// The outside services (settings section "ExternalLinks"): base URLs, each ending with a
    /// slash, and the eTax sign-in.
    /// </summary>
    public class ExternalLinks
    {
        public string PayerServiceUrl { get; set; }
        public string PaymentServiceUrl { get; set; }
        public string PaymentLink { get; set; }
        public string TCCServiceUrl { get; set; }
        public string EtaxUserName { get; set; }
        public string EtaxPassword { get; set; }
        public string ValidateIRN { get; set; }
        public string EtaxUrl { get; set; }
    }
}
