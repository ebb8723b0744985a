namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IEmailService
    {
        /// <summary>
        /// Sends an HTML mail to one recipient through the mail server in the settings.
        /// </summary>
        void SendEmail(string toEmail, string toName, string subject, string htmlBody);
    }
}
