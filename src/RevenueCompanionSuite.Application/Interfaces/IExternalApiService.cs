using RevenueCompanionSuite.Application.DTOs.Shared;

namespace RevenueCompanionSuite.Application.Interfaces
{
    public interface IExternalApiService
    {
        /// <summary>
        /// The terminal's status and payment counts, from the payment service.
        /// </summary>
        Task<ExternalApiResponse> GetTerminalStatusAsync(string terminalId);
    }
}
