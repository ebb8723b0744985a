/*
 * Forwards a module-configuration check by posting the request DTO to the notification service at
 * a URL built from configuration, and returns whatever response the HTTP helper produces.
 */
using Microsoft.Extensions.Configuration;
using RevenueCompanionSuite.Application.DTOs.Notification;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Asks the notification service (ExternalLinks:NotificationServiceUrl) for a module's
    /// configuration; no answer gives null.
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly IConfiguration _config;

        public NotificationService(IHttpClientHelperService httpClientHelperService, IConfiguration config)
        {
            _httpClientHelperService = httpClientHelperService;
            _config = config;
        }

        public Task<Response<ModuleConfigurationResponseDto>> ModuleConfigurationCheck(ApplicationRequestDto request)
        {
            // The path is appended directly, so the configured value must end with a slash: a
            // value ending in api/ gives .../api/Notification/module-configuration-check. If the
            // key is missing, baseUrl is null and only the bare path is posted to.
            var baseUrl = _config.GetSection("ExternalLinks")["NotificationServiceUrl"];
            return _httpClientHelperService.PostAsync<ApplicationRequestDto, Response<ModuleConfigurationResponseDto>>(baseUrl + "Notification/module-configuration-check", request);
        }
    }
}
