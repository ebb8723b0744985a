using Microsoft.Extensions.Options;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Domain.Settings;

namespace RevenueCompanionSuite.Infrastructure.Shared.Services
{
    /// <summary>
    /// Asks the payment service (ExternalLinks:PaymentServiceUrl) about a terminal.
    /// </summary>
    public class ExternalApiService : IExternalApiService
    {
        private readonly IHttpClientHelperService _httpClientHelperService;
        private readonly ExternalLinks _externalLinks;

        public ExternalApiService(IHttpClientHelperService httpClientHelperService, IOptions<ExternalLinks> externalLinks)
        {
            _httpClientHelperService = httpClientHelperService;
            _externalLinks = externalLinks.Value;
        }

        public Task<ExternalApiResponse> GetTerminalStatusAsync(string terminalId) =>
            _httpClientHelperService.GetAsync<ExternalApiResponse>($"{_externalLinks.PaymentServiceUrl}PaymentCollections/terminal-status/{terminalId}");
    }
}
