namespace RevenueCompanionSuite.Domain.Common
{
    /// <summary>
    /// The StatusId an answer built for an outside look-up carries.
    /// </summary>
    public enum StatusCodes
    {
        CONTUNUE = 100,
        SUCCESS = 200,
        SYSTEM_ERROR = 500
    }
}
