/*
 * Registers the application, persistence and infrastructure layers, the current-user service,
 * Newtonsoft-based controllers, API versioning and JWT bearer authentication read from
 * JWTSettings. At startup, Configure first runs the PostgreSQL schema setup for the listed
 * database contexts. It then adds routing, authentication, authorization and controller endpoints,
 * in that order.
 */
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Infrastructure;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence.DratetraContexts;
using RevenueCompanionSuite.WebApi.Services;

namespace RevenueCompanionSuite.WebApi
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddApplicationLayer();
            services.AddPersistenceInfrastructure(Configuration);
            services.AddInfrastructure(Configuration);
            services.AddHttpContextAccessor();
            // Scoped so each request gets an instance holding its own user; a singleton would keep
            // the first request's principal.
            services.AddScoped<IAuthenticatedUserService, AuthenticatedUserService>();
            services.AddControllers().AddNewtonsoftJson(options =>
                options.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore);
            services.AddApiVersioning(options =>
            {
                options.DefaultApiVersion = new ApiVersion(1, 0);
                // A request that names no version is treated as 1.0. ReportApiVersions adds the
                // supported versions to response headers.
                options.AssumeDefaultVersionWhenUnspecified = true;
                options.ReportApiVersions = true;
            }).AddMvc();
            var jwt = Configuration.GetSection("JWTSettings");
            services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(options =>
            {
                // Keeps claim names as issued (uid, roleId, merchantCode and the rest) instead of
                // mapping short names to ClaimTypes URIs; AuthenticatedUserService reads them by
                // these names.
                options.MapInboundClaims = false;
                // A zero ClockSkew rejects a token as soon as exp passes, with no default grace
                // period. The signing key is the UTF-8 bytes of JWTSettings:Key, and a missing key
                // makes GetBytes throw when the bearer options are built. The role and name claim
                // types point IsInRole and Identity.Name at the ClaimTypes URIs.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    ValidateIssuer = true,
                    ValidateAudience = true,
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.Zero,
                    ValidIssuer = jwt["Issuer"],
                    ValidAudience = jwt["Audience"],
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwt["Key"])),
                    RoleClaimType = System.Security.Claims.ClaimTypes.Role,
                    NameClaimType = System.Security.Claims.ClaimTypes.Name
                };
            });
        }

        public void Configure(IApplicationBuilder app)
        {
            // Runs on the root service provider during Configure, before any middleware is added.
            app.ApplicationServices.EnsurePostgreSqlSchema(Configuration, typeof(ApplicationDbContext), typeof(IdentityContext),
                typeof(TaxsmartContext), typeof(PayValueContext), typeof(IcmaCollectionContext), typeof(AssessmentsContext), typeof(IReconcileContext),
                typeof(PaymentNormalisationDataContext), typeof(RegistrationContext), typeof(DratetraCollectionContext));
            app.UseRouting();
            // Must come after UseRouting and before UseAuthorization, so the user is set before
            // endpoint authorization checks run.
            app.UseAuthentication();
            app.UseAuthorization();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
