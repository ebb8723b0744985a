namespace RevenueCompanionSuite.Application.DTOs.HighNetWorth
{
    /// <summary>
    /// A reply type whose ErrorMessage HttpClientHelperService fills in when a call throws.
    /// </summary>
    public interface IErrorResponse
    {
        string ErrorMessage { get; set; }
    }
}
