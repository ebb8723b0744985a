namespace RevenueCompanionSuite.Domain.Common
{
    public static class Utilities
    {
        /// <summary>
        /// The StatusId a new request starts with.
        /// </summary>
        public static class StatusList
        {
            public const int Initiated = 1;
        }
    }
}
