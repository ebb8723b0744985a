namespace RevenueCompanionSuite.Application.Constants.Settings
{
    /// <summary>
    /// The payment database's connection string (ConnectionStrings:PaymentConnection), set at start.
    /// </summary>
    public static class DbConnectionString
    {
        public static string PaymentConnectionString { get; set; }

        public static string GetPaymentConnectionString() => PaymentConnectionString;
    }
}
