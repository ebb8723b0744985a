namespace RevenueCompanionSuite.Application.Constants
{
    /// <summary>
    /// Response messages shared by the lookups.
    /// </summary>
    public static class ApplicationMessages
    {
        public const string NoRecordFound = "No record found";
        public const string RequestFound = "Request found";
    }
}
