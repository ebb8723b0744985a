/*
 * Registers Identity, the settings sections and the application services, mostly as transient. It
 * depends on the persistence layer: UseDatabase supplies the identity provider, and
 * AuditRepository needs the ApplicationDbContext that AddPersistenceInfrastructure registers. Both
 * methods must therefore be called at startup, in either order, since the container resolves
 * services only when they are asked for.
 */
using CreditNote.Infrastructure.Persistence.Repositories;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RevenueCompanion.Infrastructure.Shared.Services;
using RevenueCompanionSuite.Application.Constants.Settings;
using RevenueCompanionSuite.Application.DapperServices;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Infrastructure.Identity.Contexts;
using RevenueCompanionSuite.Infrastructure.Identity.Models;
using RevenueCompanionSuite.Infrastructure.Identity.Services;
using RevenueCompanionSuite.Infrastructure.Persistence;
using RevenueCompanionSuite.Infrastructure.Shared.Services;
using RevenueCompanionSuite.Domain.Settings;

namespace RevenueCompanionSuite.Infrastructure
{
    public static class ServiceRegistration
    {
        public static void AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
        {
            // Goes through UseDatabase, so identity data follows the same DatabaseProvider setting
            // as the other contexts.
            services.AddDbContext<IdentityContext>(options => options.UseDatabase(configuration, "IdentityConnection"));
            // AddIdentityCore registers the user manager without sign-in or cookie handling; roles
            // use IdentityRole, and both are stored through IdentityContext.
            services.AddIdentityCore<ApplicationUser>().AddRoles<IdentityRole>().AddEntityFrameworkStores<IdentityContext>();
            services.AddTransient<IDateTimeService, DateTimeService>();
            services.AddTransient<IHttpClientHelperService, HttpClientHelperService>();
            services.AddTransient<IModuleRepository, ModuleRepository>();
            // Configure binds a section to IOptions<T>; keys missing from the section leave the
            // property at its default, null or zero.
            services.Configure<ConnectionStrings>(configuration.GetSection("ConnectionStrings"));
            services.Configure<ModuleCode>(configuration.GetSection("ModuleCode"));
            services.Configure<ExternalLinks>(configuration.GetSection("ExternalLinks"));
            services.AddTransient<IDapper, DapperService>();
            // Transient, but its ApplicationDbContext comes from the request scope, so it shares
            // the context that other services in that request use.
            services.AddTransient<IAuditRepository, AuditRepository>();
            services.AddTransient<IAccountService, AccountService>();
            services.AddTransient<ITaxAgentRepository, TaxAgentRepository>();
            services.AddTransient<IEncryptionService, EncryptionService>();
            services.AddTransient<IHighNetWorth, HighNetWorthService>();
            services.Configure<MailSettings>(configuration.GetSection("MailSettings"));
            services.AddTransient<IEmailService, EmailService>();
            services.AddTransient<IAgencyRevenueRepository, AgencyRevenueRepository>();
            services.AddTransient<ICreditNoteRepository, CreditNoteRepository>();
            services.AddTransient<INotificationService, NotificationService>();
            services.AddTransient<IDenormalizationRespository, DenormalizationRespository>();
            // A static value set once at registration from PaymentConnection; it is read outside
            // the container and is not refreshed if configuration changes later.
            DbConnectionString.PaymentConnectionString = configuration.GetConnectionString("PaymentConnection");
            services.AddTransient<ITCCModRepository, TCCModRepository>();
            services.AddTransient<IPayerModRespository, PayerModRespository>();
            services.AddTransient<IPaymentModRepository, PaymentModRepository>();
            services.AddTransient<INormalizationRepository, NormalizationRepository>();
            services.AddTransient<IPaymentSplittingRepository, PaymentSplittingRepository>();
        }
    }
}
