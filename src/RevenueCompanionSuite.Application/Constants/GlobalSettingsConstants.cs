namespace RevenueCompanionSuite.Application.Constants
{
    /// <summary>
    /// The eTax routes (under ExternalLinks:EtaxUrl), the application types its log records, and
    /// the names of the ExternalApiResponse properties its log keeps.
    /// </summary>
    public static class GlobalSettingsConstants
    {
        public const string TokenRoute = "token";
        public const string GetPaymentDetailsRoute = "GetPaymentDetails?";
        public const string Application_Interactive = "Interactive";
        public const string Application_Service = "Service";
        public const string ResponseCode_DisplayMessage = "Message";
        public const string Response = "Data";
    }
}
