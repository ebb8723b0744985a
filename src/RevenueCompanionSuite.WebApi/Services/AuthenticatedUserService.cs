/*
 * Exposes claims of the current request's user as strings; each is null when the claim is absent
 * or there is no HTTP context.
 */
using System.Security.Claims;
using RevenueCompanionSuite.Application.Interfaces;

namespace RevenueCompanionSuite.WebApi.Services
{
    /// <summary>
    /// Reads the signed-in user from the bearer token's claims on the current request.
    /// </summary>
    public class AuthenticatedUserService : IAuthenticatedUserService
    {
        private readonly ClaimsPrincipal _user;

        public AuthenticatedUserService(IHttpContextAccessor httpContextAccessor)
        {
            // The principal is captured once at construction, which is why the service is
            // registered as scoped: each instance reads one request's user.
            _user = httpContextAccessor.HttpContext?.User;
        }

        private string Claim(string type) => _user?.FindFirstValue(type);

        /// <summary>
        /// Short names such as uid are read exactly as issued because Startup turns off inbound
        /// claim mapping. The ClaimTypes properties need the token to carry those full URIs as
        /// claim types.
        /// </summary>
        public string UserId => Claim("uid");
        public string UserName => Claim(ClaimTypes.Name);
        public string Name => Claim("name");
        public string Email => Claim(ClaimTypes.Email);
        public string RoleName => Claim(ClaimTypes.Role);
        public string RoleId => Claim("roleId");
        public string RankId => Claim("rankId");
        public string MerchantCode => Claim("merchantCode");
        public string Scheme => Claim("scheme");
    }
}
