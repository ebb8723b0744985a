using RevenueCompanionSuite.Application.DTOs.Notification;
using RevenueCompanionSuite.Application.Wrappers;

namespace RevenueCompanionSuite.Application.Interfaces
{
    /// <summary>
    /// The notification service's module configurations: whether a module's requests are enabled
    /// and whether they go through directly or wait for approval.
    /// </summary>
    public interface INotificationService
    {
        Task<Response<ModuleConfigurationResponseDto>> ModuleConfigurationCheck(ApplicationRequestDto request);
    }
}
