namespace RevenueCompanionSuite.Application.DTOs.Shared
{
    /// <summary>
    /// The eTax sign-in, sent to its token route as form fields named for these properties.
    /// </summary>
    public class TokenRequest
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The eTax token route's reply; nothing of it is read.
    /// </summary>
    public class TokenResponse
    {
    }
}
