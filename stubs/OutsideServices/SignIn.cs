// Sign-in stand-in: POST /api/Account/token {"email": "..."} gives a bearer token for that user of
// the Identity database, signed with the program's JWTSettings and carrying the claims that
// IAuthenticatedUserService reads. No password is checked: sign-in itself is not rebuilt here.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Identity;
using Microsoft.IdentityModel.Tokens;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Persistence;

namespace OutsideServices
{
    public record TokenRequest(string Email);

    public static class SignIn
    {
        public static void AddServices(IServiceCollection services, IConfiguration configuration)
        {
            services.AddDbContext<IdentityContext>(options => options.UseDatabase(configuration, "IdentityConnection"));
            services.AddIdentityCore<ApplicationUser>().AddRoles<IdentityRole>().AddEntityFrameworkStores<IdentityContext>();
        }

        public static void MapSignIn(this WebApplication app)
        {
            app.MapPost("/api/Account/token", async (TokenRequest request, UserManager<ApplicationUser> users, IConfiguration configuration) =>
            {
                var user = await users.FindByEmailAsync(request.Email ?? "");
                if (user == null)
                    return Results.BadRequest(new { message = $"No user is registered with {request.Email}" });
                var claims = new List<Claim>
                {
                    new("uid", user.Id),
                    new(ClaimTypes.Name, user.UserName ?? user.Email),
                    new("name", $"{user.FirstName} {user.LastName}"),
                    new(ClaimTypes.Email, user.Email),
                    new("roleId", user.RoleId ?? ""),
                    new("rankId", user.RankId ?? ""),
                    new("merchantCode", user.MerchantCode ?? ""),
                    new("scheme", user.Scheme ?? "")
                };
                claims.AddRange((await users.GetRolesAsync(user)).Select(role => new Claim(ClaimTypes.Role, role)));
                var jwt = configuration.GetSection("JWTSettings");
                var token = new JwtSecurityToken(jwt["Issuer"], jwt["Audience"], claims,
                    expires: DateTime.UtcNow.AddMinutes(double.Parse(jwt["DurationInMinutes"])),
                    signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt["Key"])), SecurityAlgorithms.HmacSha256));
                return Results.Ok(new { token = new JwtSecurityTokenHandler().WriteToken(token) });
            });
        }
    }
}
