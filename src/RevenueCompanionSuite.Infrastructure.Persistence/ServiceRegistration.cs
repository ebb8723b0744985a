/*
 * Chooses the database provider from configuration and registers the program's EF Core contexts
 * and repositories on it. UsesPostgreSql reads the setting, UseDatabase applies the chosen
 * provider to a named connection string, and AddPersistenceInfrastructure calls it once per
 * context. EnsurePostgreSqlSchema resolves contexts from a built service provider, so it can only
 * run after registration: it creates the tables and stored procedures PostgreSQL needs and does
 * nothing on SQL Server.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RevenueCompanion.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using RevenueCompanionSuite.Infrastructure.Persistence.DratetraContexts;
using RevenueCompanionSuite.Infrastructure.Persistence.Repositories;

namespace RevenueCompanionSuite.Infrastructure.Persistence
{
    public static class ServiceRegistration
    {
        /// <summary>
        /// "DatabaseProvider": "PostgreSQL" puts every context on PostgreSQL, which stands in for
        /// SQL Server on machines that have none; otherwise SQL Server is used.
        /// </summary>
        public static bool UsesPostgreSql(this IConfiguration configuration) =>
            string.Equals(configuration["DatabaseProvider"], "PostgreSQL", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Shared by every context here and by IdentityContext, so one setting switches all of
        /// them; the connection string is looked up by name under ConnectionStrings.
        /// </summary>
        public static DbContextOptionsBuilder UseDatabase(this DbContextOptionsBuilder options, IConfiguration configuration, string connectionName)
        {
            var connectionString = configuration.GetConnectionString(connectionName);
            return configuration.UsesPostgreSql() ? options.UseNpgsql(connectionString) : options.UseSqlServer(connectionString);
        }

        public static void AddPersistenceInfrastructure(this IServiceCollection services, IConfiguration configuration)
        {
            if (configuration.UsesPostgreSql())
            {
                // These are set before any context is used: legacy timestamps keep DateTime mapped
                // to timestamp without time zone, and compat mode lets CommandType.StoredProcedure
                // call functions.
                AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
                AppContext.SetSwitch("Npgsql.EnableStoredProcedureCompatMode", true);
            }
            // AddDbContext registers each context as scoped, so a request shares one instance per
            // context, and each context has its own named connection.
            services.AddDbContext<ApplicationDbContext>(options => options.UseDatabase(configuration, "DefaultConnection"));
            services.AddDbContext<TaxsmartContext>(options => options.UseDatabase(configuration, "TaxSmartConnection"));
            services.AddDbContext<PayValueContext>(options => options.UseDatabase(configuration, "ECZPayValueConnection"));
            services.AddDbContext<IcmaCollectionContext>(options => options.UseDatabase(configuration, "ICMAReports"));
            services.AddDbContext<AssessmentsContext>(options => options.UseDatabase(configuration, "AssessmentsConnection"));
            // Registered under the interface, so consumers ask for IReconcileContext rather than
            // for the class.
            services.AddDbContext<IReconcileContext, ReconcileContext>(options => options.UseDatabase(configuration, "ReconcileConnection"));
            services.AddDbContext<PaymentNormalisationDataContext>(options => options.UseDatabase(configuration, "PaymentNormalisationConnection"));
            services.AddDbContext<RegistrationContext>(options => options.UseDatabase(configuration, "RegistrationConnection"));
            services.AddDbContext<DratetraCollectionContext>(options => options.UseDatabase(configuration, "DratetraCollectionConnection"));
            // Open generic: any IGenericRepositoryAsync<X> resolves to GenericRepositoryAsync<X>,
            // which only works when ApplicationDbContext maps X.
            services.AddTransient(typeof(IGenericRepositoryAsync<>), typeof(GenericRepositoryAsync<>));
            services.AddTransient<GetModuleApprovalConfig>();
            services.AddTransient<IProductRepositoryAsync, ProductRepositoryAsync>();
        }

        /// <summary>
        /// With PostgreSQL, creates each context's tables and then runs the stored-procedure script
        /// that ships beside this class.
        /// </summary>
        public static void EnsurePostgreSqlSchema(this IServiceProvider services, IConfiguration configuration, params Type[] contextTypes)
        {
            if (!configuration.UsesPostgreSql()) return;
            using var scope = services.CreateScope();
            foreach (var contextType in contextTypes)
                ((DbContext)scope.ServiceProvider.GetRequiredService(contextType)).Database.EnsureCreated();
            var assembly = typeof(ServiceRegistration).Assembly;
            // Single throws unless exactly one embedded resource name ends with
            // StoredProcedures.sql.
            var script = assembly.GetManifestResourceNames().Single(n => n.EndsWith("StoredProcedures.sql"));
            using var reader = new StreamReader(assembly.GetManifestResourceStream(script));
            var sql = reader.ReadToEnd();
            // The whole script runs first on the DefaultConnection database.
            scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().Database.ExecuteSqlRaw(sql);
            // Sp_AutoReconcileNormalizedPayment runs on the payment normalisation database, so the
            // script's part between the two lines naming that database runs there too.
            scope.ServiceProvider.GetRequiredService<PaymentNormalisationDataContext>().Database.ExecuteSqlRaw(sql.Split("-- On the payment normalisation database:")[1]);
        }
    }
}
