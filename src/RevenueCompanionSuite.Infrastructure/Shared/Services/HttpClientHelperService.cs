/*
 * Wraps outgoing JSON HTTP calls for the application's services. Each public method gets a fresh
 * client from CreateHttpClient on the one static handler, serializes any body with Newtonsoft,
 * sends, and deserializes the reply. The POST and PUT methods wrap the send in a Polly retry
 * policy. The methods differ in how they handle failure: some return default, some deserialize the
 * error body as the reply type, some turn an exception into an IErrorResponse object, and some let
 * exceptions reach the caller. The two eTax methods prefix the ExternalLinks EtaxUrl read at
 * construction.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Polly;
using RevenueCompanionSuite.Application.DTOs.HighNetWorth;
using RevenueCompanionSuite.Application.DTOs.Shared;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Domain.Settings;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;

namespace RevenueCompanion.Infrastructure.Shared.Services
{
    /// <summary>
    /// Each call builds a new HttpClient through CreateHttpClient, so headers set on
    /// DefaultRequestHeaders in one call never carry over into another; all of them share one
    /// handler, whose pooled connections are reused.
    /// </summary>
    public class HttpClientHelperService : IHttpClientHelperService
    {
        /// <summary>
        /// Sends a GET with an optional Bearer token, and param as the browserUrl header. On
        /// success, and on 403, 401, 404 or 400, the body is read as T; any other status gives
        /// default(T). An exception becomes an error object when T implements IErrorResponse.
        /// </summary>
        public async Task<T> GetAsync<T>(string uri, string authToken, string param, Dictionary<string, string> keyValuePair = null)
        {
            try
            {
                HttpClient client = CreateHttpClient(authToken, param);
                // Five minutes instead of HttpClient's 100-second default; only this method sets
                // it, so every other call keeps the default.
                client.Timeout = TimeSpan.FromMinutes(5);
                // For the verify-payment-detail route, param goes out twice: as browserUrl from
                // CreateHttpClient and as paymentRefNo. A null param skips both headers; an empty
                // one skips browserUrl but still adds an empty paymentRefNo.
                if (param != null && uri.Contains("PaymentCollections/int/verify-payment-detail"))
                {
                    client.DefaultRequestHeaders.Add("paymentRefNo", param);
                }

                if (keyValuePair!=null&&keyValuePair.Count>0)
                {
                    // Extra headers go on this client only. A name HttpClient rejects as a request
                    // header, such as Content-Type, throws here, and the catch below turns that
                    // into the error result.
                    foreach (var keyValue in keyValuePair)
                    {
                        client.DefaultRequestHeaders.Add(keyValue.Key, keyValue.Value);
                    }
                }
                string result = string.Empty;
                HttpResponseMessage httpResponseMessage = await client.GetAsync(uri);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return JsonConvert.DeserializeObject<T>(result);
                }

                // The bodies of these four statuses are deserialized into T exactly as on success;
                // any other failure, for example 500, falls through to default(T).
                if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden || httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized || httpResponseMessage.StatusCode == HttpStatusCode.NotFound || httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return JsonConvert.DeserializeObject<T>(result);
                }

                return default(T);
            }
            catch (Exception ex)
            {
                // Activator.CreateInstance needs a public parameterless constructor on T; without
                // one it throws from inside this catch, out to the caller. The message reads like
                // "TaskCanceledException: ... (Inner: ...)", with an empty Inner part when there
                // is no inner exception.
                if (typeof(IErrorResponse).IsAssignableFrom(typeof(T)))
                {
                    T errorResponse = Activator.CreateInstance<T>();
                    // Using the Reflection (System.Reflection.PropertyInfo)
                    PropertyInfo errorProp = typeof(T).GetProperty("ErrorMessage");
                    // A T that implements IErrorResponse but has no ErrorMessage property comes
                    // back as a blank instance.
                    if (errorProp != null)
                    {
                        errorProp.SetValue(errorResponse, $"{ex.GetType().Name}: {ex.Message} (Inner: {ex.InnerException?.Message})");
                    }
                    return errorResponse;
                }
                return default(T);
            }
        }
        /// <summary>
        /// The request body and the reply share type T. A non-success status or any exception
        /// returns default(T); an exception is logged.
        /// </summary>
        public async Task<T> PostAsync<T>(string uri, T data, string authToken = "")
        {
            try
            {
                HttpClient httpClient = CreateHttpClient(authToken);
                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                string result = string.Empty;
                // Up to five retries after the first attempt, only when the send throws
                // WebException, waiting 2^n seconds: 2, 4, 8, 16 and 32, so 62 seconds of waiting
                // in all. Any other exception goes straight to the catch.
                var retryPolicy = Policy
                    .Handle<WebException>(ex => true)
                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));

                HttpResponseMessage httpResponseMessage = await retryPolicy.ExecuteAsync(async () =>
                {
                    return await httpClient.PostAsync(uri, content);
                });
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return JsonConvert.DeserializeObject<T>(result);
                }
                return default;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Post to {Uri} failed", uri);
                return default;
            }
        }
        /// <summary>
        /// Request and reply have separate types. SecretKey and MerchantCode are added as content
        /// headers only when both are non-empty; extra key/value pairs also go on the content
        /// rather than on the client.
        /// </summary>
        public async Task<TR> PostAsync<T, TR>(string uri, T data, string authToken = "", string SecretKey = "", string MerchantCode = "", Dictionary<string, string> keyValuePair = null)
        {
            try
            {
                HttpClient httpClient =  CreateHttpClient(authToken);
                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                if (!string.IsNullOrEmpty(SecretKey) && !string.IsNullOrEmpty(MerchantCode))
                {
                    content.Headers.Add("SecretKey", SecretKey);
                    content.Headers.Add("MerchantCode", MerchantCode);
                }
                if (keyValuePair != null && keyValuePair.Count > 0)
                {
                    foreach (var keyValue in keyValuePair)
                    {
                        content.Headers.Add(keyValue.Key, keyValue.Value);
                    }
                }
                string result = string.Empty;
                var retryPolicy = Policy
                    .Handle<WebException>(ex => true)
                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
                HttpResponseMessage httpResponseMessage = await retryPolicy.ExecuteAsync(async () =>
                {
                    return await httpClient.PostAsync(uri, content);
                });
                // The body is read before the status check, and all three branches below
                // deserialize it the same way, so every status, 500 included, is returned as TR. A
                // body that is not valid JSON for TR throws and lands in the catch.
                result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TR>(result);
                }
                else if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden || httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    return JsonConvert.DeserializeObject<TR>(result);
                }

                return JsonConvert.DeserializeObject<TR>(result);
            }
            catch (Exception ex)
            {
                // Builds the same error object as GetAsync<T>, here for TR, with the same
                // parameterless-constructor requirement.
                if (typeof(IErrorResponse).IsAssignableFrom(typeof(TR)))
                {
                    TR errorResponse = Activator.CreateInstance<TR>();
                    // Using the Reflection (System.Reflection.PropertyInfo)
                    PropertyInfo errorProp = typeof(TR).GetProperty("ErrorMessage");
                    if (errorProp != null)
                    {
                        errorProp.SetValue(errorResponse, $"{ex.GetType().Name}: {ex.Message} (Inner: {ex.InnerException?.Message})");
                    }
                    return errorResponse;
                }
                return default;
            }
        }

        /// <summary>
        /// Same status and retry rules as PostAsync&lt;T&gt;: a non-success status or an exception
        /// returns default(T); an exception is logged.
        /// </summary>
        public async Task<T> PutAsync<T>(string uri, T data, string authToken = "")
        {
            try
            {
                HttpClient httpClient = CreateHttpClient(authToken);
                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                string result = string.Empty;
                var retryPolicy = Policy
                    .Handle<WebException>(ex => true)
                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
                HttpResponseMessage httpResponseMessage = await retryPolicy.ExecuteAsync(async () =>
                {
                    return await httpClient.PutAsync(uri, content);
                });
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return JsonConvert.DeserializeObject<T>(result);
                }
                return default;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Put to {Uri} failed", uri);
                return default;
            }
        }
        /// <summary>
        /// Reply handling matches PostAsync&lt;T, TR&gt;, but there are no extra headers, and an
        /// exception returns default(TR) with no logging and no error object.
        /// </summary>
        public async Task<TR> PutAsync<T, TR>(string uri, T data, string authToken = "")
        {
            try
            {
                HttpClient httpClient =  CreateHttpClient(authToken);
                var content = new StringContent(JsonConvert.SerializeObject(data));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                string result = string.Empty;
                var retryPolicy = Policy
                    .Handle<WebException>(ex => true)
                    .WaitAndRetryAsync(5, retryAttempt => TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)));
                HttpResponseMessage httpResponseMessage = await retryPolicy.ExecuteAsync(async () =>
                {
                    return await httpClient.PutAsync(uri, content);
                });
                result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<TR>(result);
                }
                else if (httpResponseMessage.StatusCode == HttpStatusCode.Forbidden || httpResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    return JsonConvert.DeserializeObject<TR>(result);
                }
                
                return JsonConvert.DeserializeObject<TR>(result);
            }
            catch (Exception)
            {
                return default;
            }
        }
        /// <summary>
        /// The reply status and body are ignored, and nothing is caught, so only an exception from
        /// the send tells the caller that the delete failed.
        /// </summary>
        public async Task DeleteAsync(string uri, string authToken = "")
        {
            HttpClient httpClient =  CreateHttpClient(authToken);
            await httpClient.DeleteAsync(uri);
        }

        /// <summary>
        /// One handler serves every client this class creates; being static, it outlives instances.
        /// UseCookies false keeps cookies from one call out of the next. The two-minute connection
        /// lifetime makes pooled connections reopen, so DNS changes are picked up.
        /// </summary>
        private static readonly SocketsHttpHandler httpClientHandler = new SocketsHttpHandler { UseCookies = false, PooledConnectionLifetime = TimeSpan.FromMinutes(2) };

        private HttpClient CreateHttpClient(string authToken = "", string param = "")
        {
            // disposeHandler false: disposing one client would otherwise dispose the shared
            // handler and break every later call.
            HttpClient client = new HttpClient(httpClientHandler, disposeHandler: false);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(authToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
            }
            if (!string.IsNullOrEmpty(param))
            {
                client.DefaultRequestHeaders.Add("browserUrl", param);
            }
            return client;
        }

        /// <summary>
        /// T names the payload the reply carries. The reply body is read as TR for every status,
        /// as in PostAsync&lt;T, TR&gt;; a failed call throws to the caller.
        /// </summary>
        public async Task<TR> GetAsync<T, TR>(string uri, string authToken = "")
        {
            HttpClient httpClient = CreateHttpClient(authToken);
            // No timeout is set, so HttpClient's 100-second default applies, unlike GetAsync<T>.
            HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(uri);
            string result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
            return JsonConvert.DeserializeObject<TR>(result);
        }

        private readonly ExternalLinks _externalLinks;
        private readonly ILogger<HttpClientHelperService> _logger;

        public HttpClientHelperService(IOptions<ExternalLinks> externalLinks, ILogger<HttpClientHelperService> logger)
        {
            // The options value is read once here; later changes to ExternalLinks do not reach
            // this instance.
            _externalLinks = externalLinks.Value;
            _logger = logger;
        }

        /// <summary>
        /// Posts the parameters as form fields to an eTax route (under ExternalLinks:EtaxUrl). A
        /// non-success status or any exception returns default(T), as in PostAsync&lt;T&gt;.
        /// </summary>
        public async Task<T> SendRequest<T>(string route, Dictionary<string, string> parameters)
        {
            try
            {
                HttpClient httpClient = CreateHttpClient();
                // The URL is EtaxUrl and route joined as they are, so route must supply any slash
                // that EtaxUrl lacks. A null parameters dictionary throws in FormUrlEncodedContent
                // and ends in default(T).
                HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(_externalLinks.EtaxUrl + route, new FormUrlEncodedContent(parameters));
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    string result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                    return JsonConvert.DeserializeObject<T>(result);
                }
                return default;
            }
            catch (Exception)
            {
                return default;
            }
        }

        /// <summary>
        /// Gets an eTax route (under ExternalLinks:EtaxUrl). The reply body is read for every
        /// status, as in PutAsync&lt;T, TR&gt;; any exception returns null.
        /// </summary>
        public async Task<ExternalApiResponse> SendEtaxGet(string route)
        {
            try
            {
                HttpClient httpClient = CreateHttpClient();
                // The URL is built by the same plain joining of EtaxUrl and route as in
                // SendRequest.
                HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(_externalLinks.EtaxUrl + route);
                string result = await httpResponseMessage.Content.ReadAsStringAsync().ConfigureAwait(continueOnCapturedContext: false);
                // An error body whose fields only partly match ExternalApiResponse still
                // deserializes, filling just the matching properties.
                return JsonConvert.DeserializeObject<ExternalApiResponse>(result);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }
}
