// TCC service stand-in for the TCC-modification part: the Invoice paths that TCCModRepository calls
// under ExternalLinks:TCCServiceUrl. It holds the tax clearance certificates put in through
// POST /api/Invoice/seed-tcc, looks one up by its number, and changes its business name when the
// program posts an approved change.
namespace OutsideServices
{
    public class TaxClearanceCertificate
    {
        public string TccNo { get; set; }
        public string PayerName { get; set; }
        public string BusinessName { get; set; }
    }

    public record TccBusinessNameUpdate(string TccNo, string BusinessName);

    public static class TCCModification
    {
        public static void MapTCCModification(this WebApplication app)
        {
            var certificates = new List<TaxClearanceCertificate>();
            var api = app.MapGroup("/api/Invoice");

            TaxClearanceCertificate Find(string tccNo) => certificates.FirstOrDefault(c => c.TccNo == tccNo);
            IResult NotFound(string tccNo) => Results.NotFound(new { succeeded = false, message = $"No tax clearance certificate {tccNo}" });

            api.MapPost("seed-tcc", (List<TaxClearanceCertificate> seed) =>
            {
                lock (certificates) certificates.AddRange(seed);
                return Results.NoContent();
            });
            api.MapGet("get-tcc-details", (string tccNo) =>
            {
                lock (certificates)
                {
                    var certificate = Find(tccNo);
                    return certificate == null ? NotFound(tccNo)
                        : Results.Ok(new { succeeded = true, data = new { certificate.TccNo, certificate.PayerName, certificate.BusinessName } });
                }
            });
            api.MapPost("update-tcc-businessName", (TccBusinessNameUpdate update) =>
            {
                lock (certificates)
                {
                    var certificate = Find(update.TccNo);
                    if (certificate == null) return NotFound(update.TccNo);
                    certificate.BusinessName = update.BusinessName;
                    return Results.Ok(new { succeeded = true, message = $"Business name of {update.TccNo} updated" });
                }
            });
        }
    }
}
