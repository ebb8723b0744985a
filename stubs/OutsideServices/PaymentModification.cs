// Payment service and eTax stand-in for payment modification. It holds the payment records put in
// through POST /api/PaymentCollections/seed-payments. The payment service (ExternalLinks:
// PaymentServiceUrl) verifies the payment the "paymentRefNo" header names and applies an approved
// change to its record; eTax (ExternalLinks:EtaxUrl) issues a token for the form's UserName and
// Password and gives a payment's details by pPaymentReference.
namespace OutsideServices
{
    public record HeldPayment(string PaymentRefNumber, string PayerName, string PayerAddress, string AgencyCode, string AgencyName,
        string RevenueCode, string RevenueName, string PaymentPeriod, decimal Amount, string AssessmentNo, string PayerID, string PayerUtin);
    public record PaymentChange(string PaymentRefNumber, string PayerName, string PayerAddress, string AgencyName, string RevenueName,
        string RevenueCode, string AgencyCode, string PaymentPeriod);

    public static class PaymentModification
    {
        public static void MapPaymentModification(this WebApplication app)
        {
            var payments = new Dictionary<string, HeldPayment>();

            IResult Details(string reference)
            {
                lock (payments)
                    return payments.TryGetValue(reference ?? "", out var payment)
                        ? Results.Ok(new { succeeded = true, message = "Payment retrieved", data = payment })
                        : Results.NotFound(new { succeeded = false, message = $"No payment with reference {reference}", data = (object)null });
            }

            app.MapPost("/api/PaymentCollections/seed-payments", (List<HeldPayment> seed) =>
            {
                lock (payments)
                    foreach (var payment in seed) payments[payment.PaymentRefNumber] = payment;
                return Results.NoContent();
            });
            app.MapGet("/api/PaymentCollections/int/verify-payment-detail", (HttpRequest request) => Details(request.Headers["paymentRefNo"]));
            app.MapPost("/api/PaymentCollections/modify-payment-details", (PaymentChange change) =>
            {
                lock (payments)
                {
                    if (!payments.TryGetValue(change.PaymentRefNumber ?? "", out var payment))
                        return Results.BadRequest(new { succeeded = false, message = $"No payment with reference {change.PaymentRefNumber}" });
                    payments[payment.PaymentRefNumber] = payment with
                    {
                        PayerName = change.PayerName, PayerAddress = change.PayerAddress, AgencyName = change.AgencyName, AgencyCode = change.AgencyCode,
                        RevenueName = change.RevenueName, RevenueCode = change.RevenueCode, PaymentPeriod = change.PaymentPeriod
                    };
                    return Results.Ok(new { succeeded = true, message = $"Payment {payment.PaymentRefNumber} modified" });
                }
            });

            app.MapPost("/api/Etax/token", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                if (string.IsNullOrEmpty(form["UserName"]) || string.IsNullOrEmpty(form["Password"]))
                    return Results.BadRequest(new { error = "invalid_grant" });
                return Results.Ok(new { access_token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()), token_type = "bearer", userName = form["UserName"].ToString() });
            });
            app.MapGet("/api/Etax/GetPaymentDetails", (string pPaymentReference) => Details(pPaymentReference));
        }
    }
}
