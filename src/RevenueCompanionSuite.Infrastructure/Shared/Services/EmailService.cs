/*
 * Builds one HTML message from the configured sender to a single recipient and sends it over a new
 * SMTP connection opened for that call alone.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Extensions.Options;
using MimeKit;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Domain.Settings;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Sends over SMTP to the server in MailSettings; a failure to send throws to the caller.
    /// </summary>
    public class EmailService : IEmailService
    {
        private readonly MailSettings _mailSettings;

        public EmailService(IOptions<MailSettings> mailSettings)
        {
            _mailSettings = mailSettings.Value;
        }

        public void SendEmail(string toEmail, string toName, string subject, string htmlBody)
        {
            var message = new MimeMessage();
            message.From.Add(new MailboxAddress(_mailSettings.DisplayName, _mailSettings.From));
            message.To.Add(new MailboxAddress(toName, toEmail));
            message.Subject = subject;
            // A BodyBuilder with only HtmlBody set gives a single text/html part, with no
            // plain-text alternative.
            message.Body = new BodyBuilder { HtmlBody = htmlBody }.ToMessageBody();
            // The client is disposed when the method exits, even if Connect or Send throws; on the
            // normal path Disconnect(true) sends QUIT first.
            using var client = new SmtpClient();
            client.Connect(_mailSettings.Host, _mailSettings.Port, SecureSocketOptions.None);
            client.Send(message);
            client.Disconnect(true);
        }
    }
}
