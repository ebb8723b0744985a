using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Claims;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    /// <summary>
    /// The program as it joins itself, on PostgreSQL databases of its own (dropped at the start of
    /// each run), with the stand-in app for sign-in and the outside services on a free port.
    /// </summary>
    public class ProgramFixture : WebApplicationFactory<WebApi.Program>, IAsyncLifetime
    {
        public Dictionary<string, string> Settings { get; } = new();
        private WebApplication _outside;
        private HttpClient _outsideClient;

        public ProgramFixture()
        {
            // Npgsql reads these once, at its first use; the fixture uses it (below) before the
            // program's AddPersistenceInfrastructure sets them, so they are set here first.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
            var appsettings = new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
            var prefix = Environment.GetEnvironmentVariable("RCS_TEST_DB_PREFIX") ?? "rcs_test";
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            // The stand-in's mail server takes another free port.
            var mail = new TcpListener(System.Net.IPAddress.Loopback, 0);
            mail.Start();
            Settings["MailSettings:Port"] = ((System.Net.IPEndPoint)mail.LocalEndpoint).Port.ToString();
            mail.Stop();
            listener.Stop();
            foreach (var (key, value) in appsettings.AsEnumerable().Where(kv => kv.Value != null))
            {
                if (value.Contains("127.0.0.1:5100")) Settings[key] = value.Replace("127.0.0.1:5100", $"127.0.0.1:{port}");
                if (key.StartsWith("ConnectionStrings:")) Settings[key] = value.Replace("Database=rcs_", $"Database={prefix}_");
            }
        }

        protected override void ConfigureWebHost(Microsoft.AspNetCore.Hosting.IWebHostBuilder builder)
        {
            builder.ConfigureAppConfiguration((_, configuration) => configuration.AddInMemoryCollection(Settings));
        }

        public async Task InitializeAsync()
        {
            foreach (var connection in Settings.Where(kv => kv.Key.StartsWith("ConnectionStrings:")).Select(kv => new NpgsqlConnectionStringBuilder(kv.Value)))
            {
                var database = connection.Database;
                connection.Database = "postgres";
                await using var db = new NpgsqlConnection(connection.ConnectionString);
                await db.OpenAsync();
                await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", db).ExecuteNonQueryAsync();
            }
            _ = Services;
            _outside = OutsideServices.Program.Build(Settings.Select(kv => $"--{kv.Key}={kv.Value}").ToArray());
            await _outside.StartAsync();
            _outsideClient = new HttpClient { BaseAddress = new Uri(Settings["OutsideServices:Url"]) };
        }

        async Task IAsyncLifetime.DisposeAsync()
        {
            await _outside.StopAsync();
            await base.DisposeAsync();
        }

        /// <summary>
        /// Works on one of the program's databases (the application's or a host's) through its
        /// context, then saves.
        /// </summary>
        public async Task<T> In<TContext, T>(Func<TContext, Task<T>> work)
        {
            using var scope = Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<TContext>();
            var result = await work(db);
            await ((Microsoft.EntityFrameworkCore.DbContext)(object)db).SaveChangesAsync();
            return result;
        }

        /// <summary>
        /// Puts a user into the Identity database, in the given role, and returns its id.
        /// </summary>
        public async Task<string> AddUser(string email, string role = null, string rankId = "1", string merchantCode = "M001")
        {
            using var scope = Services.CreateScope();
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            var user = await users.FindByEmailAsync(email);
            if (user != null) return user.Id;
            string roleId = null;
            if (role != null)
            {
                var roles = scope.ServiceProvider.GetRequiredService<RoleManager<IdentityRole>>();
                if (!await roles.RoleExistsAsync(role)) await roles.CreateAsync(new IdentityRole(role));
                roleId = (await roles.FindByNameAsync(role)).Id;
            }
            user = new ApplicationUser { UserName = email, Email = email, FirstName = email.Split('@')[0], LastName = "Tester", RoleId = roleId, RankId = rankId, MerchantCode = merchantCode };
            var created = await users.CreateAsync(user);
            Assert.True(created.Succeeded, string.Join(", ", created.Errors.Select(e => e.Description)));
            if (role != null) await users.AddToRoleAsync(user, role);
            return user.Id;
        }

        /// <summary>
        /// A token from the sign-in stand-in, as a user would get it.
        /// </summary>
        public async Task<string> Token(string email)
        {
            var reply = await _outsideClient.PostAsJsonAsync("/api/Account/token", new { email });
            reply.EnsureSuccessStatusCode();
            return (await reply.Content.ReadFromJsonAsync<Dictionary<string, string>>())["token"];
        }

        public async Task<HttpClient> SignedInClient(string email, string role = null)
        {
            await AddUser(email, role);
            var client = CreateClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await Token(email));
            return client;
        }

        /// <summary>
        /// Sends a request through the program's IMediator, as the program does, with the signed-in
        /// user's token claims on the request's HttpContext.
        /// </summary>
        public async Task<TResponse> Send<TResponse>(IRequest<TResponse> request, string email, string role = null)
        {
            await AddUser(email, role);
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(await Token(email)).Claims;
            using var scope = Services.CreateScope();
            scope.ServiceProvider.GetRequiredService<Microsoft.AspNetCore.Http.IHttpContextAccessor>().HttpContext =
                new Microsoft.AspNetCore.Http.DefaultHttpContext
                {
                    RequestServices = scope.ServiceProvider,
                    User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Bearer", ClaimTypes.Name, ClaimTypes.Role))
                };
            return await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
