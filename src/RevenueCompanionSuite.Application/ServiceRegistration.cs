/*
 * Registers the application layer by scanning its own assembly for AutoMapper profiles and MediatR
 * handlers, so any added there are picked up.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

namespace RevenueCompanionSuite.Application
{
    public static class ServiceRegistration
    {
        public static void AddApplicationLayer(this IServiceCollection services)
        {
            services.AddAutoMapper(cfg => { }, Assembly.GetExecutingAssembly());
            services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(Assembly.GetExecutingAssembly()));
        }
    }
}
