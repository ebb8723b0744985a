/*
 * Contract for calling outside HTTP services. It offers typed GET and POST with an optional auth
 * token and an optional dictionary of extra values, a sender for a route and its parameters, and a
 * GET to eTax that returns the raw ExternalApiResponse.
 */
using RevenueCompanionSuite.Application.DTOs.Shared;

namespace RevenueCompanionSuite.Application.Interfaces.Repositories
{
    public interface IHttpClientHelperService
    {
        Task<T> GetAsync<T>(string uri, string authToken = null, string param = null, Dictionary<string, string> keyValuePair = null);
        Task<T> PostAsync<T>(string uri, T data, string authToken = "");
        /// <summary>
        /// This overload posts a T and reads the answer as TR; SecretKey and MerchantCode default
        /// to empty.
        /// </summary>
        Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "", string SecretKey = "", string MerchantCode = "", Dictionary<string, string> keyValuePair = null);
        Task<TR> GetAsync<T, TR>(string uri, string authToken = "");
        Task<T> SendRequest<T>(string route, Dictionary<string, string> parameters);
        Task<ExternalApiResponse> SendEtaxGet(string route);
    }
}
