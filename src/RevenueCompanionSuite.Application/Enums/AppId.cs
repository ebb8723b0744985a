namespace RevenueCompanionSuite.Application.Enums
{
    /// <summary>
    /// The application id sent with a request to the process-request service: credit notes post
    /// as MOP (appId 1, as payment splitting sends it), normalisation as NormalizeCredit (2).
    /// </summary>
    public enum AppId
    {
        MOP = 1,
        NormalizeCredit = 2
    }
}
