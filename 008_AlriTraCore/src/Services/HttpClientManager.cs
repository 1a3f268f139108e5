/*
 * Owns a single HttpClient, created once from the factory's named client and set up with base
 * address, timeout and a JSON Accept header. GetClient hands that same instance to every caller.
 * Bearer-token changes go into its default headers, so they apply to every later request.
 */
using System.Net.Http.Headers;
using Configurations;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services
{
    public class HttpClientManager : IHttpClientManager
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly HttpClient _httpClient;
        private readonly object _headerLock = new();

        public HttpClientManager(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
            _httpClient = ConfigureClient();
        }

        public HttpClient GetClient()
        {
            // Return per single instance
            return _httpClient;
        }

        public void UpdateAuthenticationHeaders(string token)
        {
            // Monitor locks are reentrant, so the nested lock that RemoveAuthenticationHeaders
            // takes on the same thread doesn't deadlock.
            lock (_headerLock)
            {
                RemoveAuthenticationHeaders();
                _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        public void RemoveAuthenticationHeaders()
        {
            lock (_headerLock)
            {
                _httpClient.DefaultRequestHeaders.Authorization = null;
            }
        }

        /// <summary>
        /// Configures the HttpClient with base address, timeout and default request headers.
        /// </summary>
        private HttpClient ConfigureClient()
        {
            var httpClient = _httpClientFactory.CreateClient("GL_Client");
            httpClient.BaseAddress = new Uri(ConfigurationManager.HttpClientSettings.BaseAddress);
            // TimeoutSeconds is whole seconds; a setting of 30 becomes a 30-second limit per
            // request.
            httpClient.Timeout = TimeSpan.FromSeconds(ConfigurationManager.HttpClientSettings.TimeoutSeconds);
            // Cleared first so that JSON is the only Accept type sent.
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            return httpClient;
        }
    }
}
