namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// A high-net-worth request is New (no proposed income) or an Edit of an existing flag; TaxSmart
    /// takes them as 1 and 2.
    /// </summary>
    public enum HNIRequestType
    {
        New = 1,
        Edit = 2
    }
}
