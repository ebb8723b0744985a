namespace RevenueCompanionSuite.Application.Constants
{
    /// <summary>
    /// A terminal's status as the terminal status service names it.
    /// </summary>
    public static class TerminalStatus
    {
        public const string TERMINAL_INACTIVE = "TERMINAL_INACTIVE";
        public const string TERMINAL_ACTIVE = "TERMINAL_ACTIVE";
        public const string TERMINAL_NEW = "TERMINAL_NEW";
    }
}
