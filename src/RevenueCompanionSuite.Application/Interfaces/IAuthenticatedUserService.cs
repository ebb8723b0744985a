namespace RevenueCompanionSuite.Application.Interfaces
{
    /// <summary>
    /// The signed-in user, read from the bearer token's claims.
    /// </summary>
    public interface IAuthenticatedUserService
    {
        string UserId { get; }
        string UserName { get; }
        string Name { get; }
        string Email { get; }
        string RoleName { get; }
        string RoleId { get; }
        string RankId { get; }
        string MerchantCode { get; }
        string Scheme { get; }
    }
}
