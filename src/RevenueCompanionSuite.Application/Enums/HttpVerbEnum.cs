namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// The HTTP method an outside call is made with.
    /// </summary>
    public enum HttpVerbEnum
    {
        GET
    }
}
