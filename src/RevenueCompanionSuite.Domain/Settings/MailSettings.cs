namespace RevenueCompanionSuite.Domain.Settings
{
    /// <summary>
    /// The mail server the program sends through (settings section "MailSettings").
    /// </summary>
    public class MailSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string From { get; set; }
        public string DisplayName { get; set; }
    }
}
