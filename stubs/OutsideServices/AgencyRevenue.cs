// Split-payment and mail-server stand-in for the agency-and-revenue part. The split-payment
// service's create-agency and create-revenue paths (ExternalLinks:SplitPaymentBaseUrl plus
// CreateAgencyEndpoint / CreateRevenueEndpoint) keep the agencies and revenues the program creates
// on approval, generate codes in GenerateCodeOnInternalSystem mode, and refuse a taken agency
// code or an unknown agency. The mail server is a minimal SMTP receiver on MailSettings:Host/Port
// that keeps every message it is sent; GET /api/Mail/messages?to= reads that mailbox.
using System.Net;
using System.Net.Sockets;
using System.Text;
using MimeKit;

namespace OutsideServices
{
    public record SplitPaymentAgency(string AgencyCode, string AgencyName, string Mode);
    public record SplitPaymentRevenue(string RevenueCode, string RevenueName, string AgencyCode, string DestinationAgencyCode, string Mode);

    public static class AgencyRevenue
    {
        private const string Generate = "GenerateCodeOnInternalSystem";

        public static void MapAgencyRevenue(this WebApplication app)
        {
            var agencies = new Dictionary<string, string>();
            var agencyOfRevenue = new Dictionary<string, string>();

            IResult Reply(object data, string message) => Results.Ok(new { succeeded = true, message, data });
            IResult Fail(string message) => Results.BadRequest(new { succeeded = false, message });
            string NewCode(string prefix, int n, IReadOnlyDictionary<string, string> taken)
            {
                string code;
                do code = $"{prefix}{++n:D4}"; while (taken.ContainsKey(code));
                return code;
            }

            // The agency's code is the one sent, or a new one in GenerateCodeOnInternalSystem mode;
            // the reply's message carries it.
            app.MapPost("/api/SplitPayment/create-agency", (SplitPaymentAgency agency) =>
            {
                lock (agencies)
                {
                    var code = agency.Mode == Generate ? NewCode("AG", agencies.Count, agencies) : agency.AgencyCode;
                    if (string.IsNullOrEmpty(code)) return Fail("agencyCode is required");
                    if (agencies.ContainsKey(code)) return Fail($"Agency {code} already exists");
                    agencies[code] = agency.AgencyName;
                    return Reply(code, code);
                }
            });

            // A revenue goes under the destination agency, which must exist here. A revenue code the
            // service already holds is moved there (a transfer); a new one takes the code sent, or
            // a generated one in GenerateCodeOnInternalSystem mode.
            app.MapPost("/api/SplitPayment/create-revenue", (SplitPaymentRevenue revenue) =>
            {
                lock (agencies)
                {
                    var agency = revenue.DestinationAgencyCode;
                    if (!agencies.ContainsKey(agency ?? "")) return Fail($"Agency {agency} does not exist");
                    var transfer = agencyOfRevenue.ContainsKey(revenue.RevenueCode ?? "");
                    var code = !transfer && revenue.Mode == Generate ? NewCode(agency + "-", agencyOfRevenue.Count, agencyOfRevenue) : revenue.RevenueCode;
                    if (string.IsNullOrEmpty(code)) return Fail("revenueCode is required");
                    agencyOfRevenue[code] = agency;
                    return Reply(new { revenueCode = code, revenueName = revenue.RevenueName },
                        transfer ? $"Revenue {code} moved to {agency}" : $"Revenue {code} created under {agency}");
                }
            });

            var mailbox = new List<MimeMessage>();
            app.MapGet("/api/Mail/messages", (string to) =>
            {
                lock (mailbox)
                    return Results.Ok(mailbox.Where(m => m.To.Mailboxes.Any(a => a.Address == to))
                        .Select(m => new { from = m.From.Mailboxes.First().Address, subject = m.Subject, htmlBody = m.HtmlBody }).ToList());
            });

            var smtp = new TcpListener(IPAddress.Parse(app.Configuration["MailSettings:Host"]), int.Parse(app.Configuration["MailSettings:Port"]));
            app.Lifetime.ApplicationStarted.Register(() =>
            {
                smtp.Start();
                _ = Task.Run(async () =>
                {
                    try
                    {
                        while (true) _ = Receive(await smtp.AcceptTcpClientAsync(), mailbox);
                    }
                    catch (Exception) when (app.Lifetime.ApplicationStopping.IsCancellationRequested)
                    {
                    }
                });
            });
            app.Lifetime.ApplicationStopping.Register(smtp.Stop);
        }

        /// <summary>
        /// One SMTP session: every command is accepted; DATA is read up to the lone dot and kept.
        /// </summary>
        private static async Task Receive(TcpClient client, List<MimeMessage> mailbox)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.Latin1);
                var writer = new StreamWriter(stream, Encoding.Latin1) { AutoFlush = true, NewLine = "\r\n" };
                await writer.WriteLineAsync("220 stand-in mail server");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var command = line.Split(' ')[0].ToUpperInvariant();
                    if (command == "QUIT")
                    {
                        await writer.WriteLineAsync("221 Bye");
                        return;
                    }
                    if (command != "DATA")
                    {
                        await writer.WriteLineAsync("250 OK");
                        continue;
                    }
                    await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                    var data = new StringBuilder();
                    while ((line = await reader.ReadLineAsync()) != null && line != ".")
                        data.Append(line.StartsWith('.') ? line[1..] : line).Append("\r\n");
                    var message = MimeMessage.Load(new MemoryStream(Encoding.Latin1.GetBytes(data.ToString())));
                    lock (mailbox) mailbox.Add(message);
                    await writer.WriteLineAsync("250 OK");
                }
            }
        }
    }
}
