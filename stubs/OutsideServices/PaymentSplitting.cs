// Split-payment service and local printing stand-in for payment splitting. The split-payment
// service (ExternalLinks:SplitPaymentBaseUrl) takes an approved split the program notifies
// (SplitPaymentEndPoint) for a payment the payment service holds (PaymentModification.cs, seeded
// through POST /api/PaymentCollections/seed-payments): it refuses one whose parts do not add up to
// the payment's amount and one already received, and keeps the split's references; it sends a
// reference it keeps to collection once (SendToCollectionEndpoint). The payment service prints
// locally (PaymentServiceUrl + PrintLocalEndPoint) a payment it holds or, with IsSplittedReceipt
// True, a split reference it keeps. The reference comes in the "PaymentRefNo" header.
namespace OutsideServices
{
    public record SplitPart(decimal SplitedAmount, string SplittedPaymentRefNumber);
    public record SplitNotice(string PaymentRefNumber, List<SplitPart> PaymentSplittedDetail);

    public static class PaymentSplitting
    {
        public static void MapPaymentSplitting(this WebApplication app)
        {
            var splitReferences = new HashSet<string>();
            var notified = new HashSet<string>();
            var collected = new HashSet<string>();

            HeldPayment Held(string reference)
            {
                lock (PaymentModification.Payments)
                    return PaymentModification.Payments.GetValueOrDefault(reference ?? "");
            }
            IResult Reply(string message) => Results.Ok(new { succeeded = true, message });
            IResult Fail(string message) => Results.BadRequest(new { succeeded = false, message });

            app.MapPost("/api/SplitPayment/notify-collection", (SplitNotice notice) =>
            {
                var payment = Held(notice.PaymentRefNumber);
                if (payment == null)
                    return Fail($"No payment with reference {notice.PaymentRefNumber}");
                var total = notice.PaymentSplittedDetail?.Sum(p => p.SplitedAmount) ?? 0;
                if (total != payment.Amount)
                    return Fail($"The parts add up to {total}, not the {payment.Amount} paid");
                lock (notified)
                {
                    if (!notified.Add(payment.PaymentRefNumber))
                        return Fail($"Transaction Unsuccessful : Request previously received for Payment Reference No. {payment.PaymentRefNumber}");
                    splitReferences.Add(payment.PaymentRefNumber);
                    splitReferences.UnionWith(notice.PaymentSplittedDetail.Select(p => p.SplittedPaymentRefNumber));
                }
                return Reply($"Payment {payment.PaymentRefNumber} split into {notice.PaymentSplittedDetail.Count} parts");
            });
            app.MapPost("/api/SplitPayment/send-to-collection", (HttpRequest request) =>
            {
                string reference = request.Headers["PaymentRefNo"];
                lock (notified)
                {
                    if (!splitReferences.Contains(reference ?? ""))
                        return Fail($"No split payment with reference {reference}");
                    return collected.Add(reference) ? Reply($"Payment {reference} sent to collection") : Fail($"Payment {reference} is already in collection");
                }
            });
            app.MapPost("/api/PaymentCollections/print-local", (HttpRequest request) =>
            {
                string reference = request.Headers["PaymentRefNo"];
                bool split = string.Equals(request.Headers["IsSplittedReceipt"], "True", StringComparison.OrdinalIgnoreCase);
                bool known;
                lock (notified) known = split ? splitReferences.Contains(reference ?? "") : Held(reference) != null;
                return known ? Reply($"Receipt of payment {reference} sent to the local printer") : Fail($"No {(split ? "split " : "")}payment with reference {reference}");
            });
        }
    }
}
