// TaxSmart's high-net-worth register and the payer service's taxpayer list, as HighNetWorthService
// calls them: GET/POST api/TaxSmart/... (ExternalLinks:TaxSmartServiceBaseURL) and
// GET api/PayerRegistration/get-taxpayer-list/{merchant} (ExternalLinks:PayerServiceUrlForHNI). It
// holds the taxpayers and register entries put in through POST api/PayerRegistration/seed-taxpayers
// and POST api/TaxSmart/seed-high-net-worth-individuals, and the flags and edits the program sends;
// the taxpayer list applies the grid's load options it is sent with the DevExtreme stand-in.
using DevExtreme.AspNet.Data;
using Newtonsoft.Json;

namespace OutsideServices
{
    public record Taxpayer(string MerchantCode, string PayerUtin, string TaxPayerReferenceNumber, string PayerName);
    public record HniUpdate(string TaxPayerReferenceNumber, string ByWho, decimal MinimumIncome, int RequestType, decimal ProposedMinimumIncome);
    public record HniOutcome(string TaxPayerReferenceNumber, string StatusCode, string StatusMessage);

    public class HniEntry
    {
        public int HighNetWorthId { get; set; }
        public string MerchantCode { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxPayerUtin { get; set; }
        public string TaxPayerName { get; set; }
        public decimal MinimumIncome { get; set; }
        public decimal? ProposedMinimumIncome { get; set; }
        public bool IsValid { get; set; } = true;
        public DateTime DateCreated { get; set; }
        public string CreateBy { get; set; }
    }

    public static class HighNetWorth
    {
        public static void MapHighNetWorth(this WebApplication app)
        {
            var taxpayers = new List<Taxpayer>();
            var register = new List<HniEntry>();
            object Reply(bool status, string message, object outcomes = null) => new
            {
                Status = status,
                StatusMessage = message,
                ResponseObject = outcomes == null ? null : JsonConvert.SerializeObject(outcomes)
            };

            app.MapPost("/api/PayerRegistration/seed-taxpayers", (List<Taxpayer> seed) =>
            {
                lock (register) taxpayers.AddRange(seed);
                return Results.NoContent();
            });
            app.MapPost("/api/TaxSmart/seed-high-net-worth-individuals", (List<HniEntry> seed) =>
            {
                lock (register)
                    foreach (var entry in seed)
                    {
                        entry.HighNetWorthId = register.Count + 1;
                        register.Add(entry);
                    }
                return Results.NoContent();
            });

            // The merchant's register; inactive (reset) entries only when includeAll is true.
            app.MapGet("/api/TaxSmart/high-net-worth-individuals", (HttpRequest request, bool includeAll = false) =>
            {
                var merchant = request.Headers["Tss-Merchant"].ToString();
                lock (register)
                    return Results.Ok(new { Data = register.Where(e => e.MerchantCode == merchant && (includeAll || e.IsValid)).ToList() });
            });

            // Type 1 flags a known taxpayer at MinimumIncome, type 2 moves an active flag to
            // ProposedMinimumIncome; each item's outcome has StatusCode 1, or 0 when refused.
            app.MapPost("/api/TaxSmart/update-high-net-worth-individuals", (HttpRequest request, List<HniUpdate> updates) =>
            {
                var merchant = request.Headers["Tss-Merchant"].ToString();
                lock (register)
                {
                    var outcomes = updates.Select(u =>
                    {
                        var active = register.FirstOrDefault(e => e.MerchantCode == merchant && e.IsValid && e.TaxPayerReferenceNumber == u.TaxPayerReferenceNumber);
                        if (u.RequestType == 2)
                        {
                            if (active == null) return new HniOutcome(u.TaxPayerReferenceNumber, "0", "Taxpayer is not on the high net worth register");
                            active.MinimumIncome = u.ProposedMinimumIncome;
                            active.ProposedMinimumIncome = u.ProposedMinimumIncome;
                            return new HniOutcome(u.TaxPayerReferenceNumber, "1", "Minimum income updated");
                        }
                        var payer = taxpayers.FirstOrDefault(t => t.MerchantCode == merchant && t.TaxPayerReferenceNumber == u.TaxPayerReferenceNumber);
                        if (payer == null) return new HniOutcome(u.TaxPayerReferenceNumber, "0", "Taxpayer not found");
                        if (active != null) return new HniOutcome(u.TaxPayerReferenceNumber, "0", "Taxpayer is already on the high net worth register");
                        register.Add(new HniEntry
                        {
                            HighNetWorthId = register.Count + 1, MerchantCode = merchant, TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber,
                            TaxPayerUtin = payer.PayerUtin, TaxPayerName = payer.PayerName, MinimumIncome = u.MinimumIncome, DateCreated = DateTime.Now, CreateBy = u.ByWho
                        });
                        return new HniOutcome(u.TaxPayerReferenceNumber, "1", "Taxpayer flagged as high net worth");
                    }).ToList();
                    return Results.Ok(Reply(true, $"{outcomes.Count(o => o.StatusCode == "1")} of {outcomes.Count} processed", outcomes));
                }
            });

            // Unflags every active entry.
            app.MapPost("/api/TaxSmart/reset-high-net-worth-individuals", () =>
            {
                lock (register)
                {
                    var active = register.Where(e => e.IsValid).ToList();
                    if (active.Count == 0) return Results.Ok(Reply(false, "There is no high net worth payer to reset"));
                    active.ForEach(e => e.IsValid = false);
                    return Results.Ok(Reply(true, $"{active.Count} high net worth payers reset"));
                }
            });

            // The merchant's taxpayers (less those on its active register when asked), loaded by the
            // grid's options as the program sends them in the query.
            app.MapGet("/api/PayerRegistration/get-taxpayer-list/{merchant}", (HttpRequest request, string merchant, bool filterOutHighNetWorthIndividuals = false) =>
            {
                var options = new DataSourceLoadOptionsBase();
                DataSourceLoadOptionsParser.Parse(options, key => request.Query[key].FirstOrDefault());
                lock (register)
                {
                    var flagged = register.Where(e => e.MerchantCode == merchant && e.IsValid).Select(e => e.TaxPayerReferenceNumber).ToHashSet();
                    var rows = taxpayers.Where(t => t.MerchantCode == merchant && !(filterOutHighNetWorthIndividuals && flagged.Contains(t.TaxPayerReferenceNumber))).ToList();
                    return Results.Ok(DataSourceLoader.Load(rows, options));
                }
            });
        }
    }
}
