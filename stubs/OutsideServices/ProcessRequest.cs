// Process-request stand-in: POST /api/Reconciliation/process-request, the reconciliation
// service's path under ExternalLinks:ProcessRequestBaseUrl + ProcessRequestEndpointUrl, to which
// finally approved credit notes (and later payment normalisations and splits) are posted. It takes
// a request that carries who asked, who approved, the payer, the revenue and a positive amount,
// answering with the reference it gives it; one short of any of these is refused with the reason.
namespace OutsideServices
{
    public record ProcessRequestPayload(int AppId, int SourceId, string PlatFormName, string RequestedBy, string ApprovedBy,
        string PayerName, string RevenueCode, decimal? ProposedAmount);

    public static class ProcessRequest
    {
        public static void MapProcessRequest(this WebApplication app)
        {
            var processed = 0;
            app.MapPost("/api/Reconciliation/process-request", (ProcessRequestPayload request) =>
            {
                var missing = new (string Field, string Value)[]
                {
                    ("requestedBy", request.RequestedBy), ("approvedBy", request.ApprovedBy),
                    ("payerName", request.PayerName), ("revenueCode", request.RevenueCode)
                }.FirstOrDefault(f => string.IsNullOrWhiteSpace(f.Value)).Field;
                if (missing != null)
                    return Results.BadRequest(new { succeeded = false, statusCode = 400, message = $"{missing} is required" });
                if (!(request.ProposedAmount > 0))
                    return Results.BadRequest(new { succeeded = false, statusCode = 400, message = "proposedAmount must be greater than zero" });
                var reference = $"{request.PlatFormName ?? "APP" + request.AppId}-{Interlocked.Increment(ref processed):D6}";
                return Results.Ok(new
                {
                    succeeded = true, statusCode = 200, message = $"Request {reference} processed",
                    data = new { reference, request.AppId, request.SourceId, request.PayerName, request.RevenueCode, amount = request.ProposedAmount }
                });
            });
        }
    }
}
