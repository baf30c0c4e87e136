using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using CrossCutting.API.DTOs.ApiDTO;
using CrossCutting.Configuration;
using Polly.Retry;

namespace CrossCutting.API.Http.Classes
{
    public class ApiClient
    {
        /// <summary>
        /// Requests are sent through one HttpClient that the instance keeps.
        /// </summary>
        private System.Net.Http.HttpClient _httpClient;
        private RequestBuilder _requestBuilder;
        private ResponseHandler _responseHandler;
        private PollyPolicies _pollyPolicies;

        public ApiClient() : this(new DefaultHeadersProvider())
        {
        }

        public ApiClient(DefaultHeadersProvider headersProvider)
        {
            _httpClient = new System.Net.Http.HttpClient { Timeout = TimeSpan.FromSeconds(100) };
            _requestBuilder = new RequestBuilder(headersProvider);
            _responseHandler = new ResponseHandler();
            _pollyPolicies = new PollyPolicies();
        }

        /// <summary>GET url with the public properties of <paramref name="parameters"/> as the query string.</summary>
        public Task<APIResponseDTO<T>> GetAsync<T>(string url, ApiServiceType serviceType, object parameters = null)
            => SendAsync<T>(() => _requestBuilder.Build(HttpMethod.Get, url, parameters, null));

        /// <summary>POST <paramref name="body"/> as JSON (a string is sent as it is).</summary>
        public Task<APIResponseDTO<T>> PostAsync<T>(string url, ApiServiceType serviceType, object body, object parameters = null)
            => SendAsync<T>(() => _requestBuilder.Build(HttpMethod.Post, url, parameters, body));

        private async Task<APIResponseDTO<T>> SendAsync<T>(Func<HttpRequestMessage> buildRequest)
        {
            // A request message can be sent only once, so every attempt builds a new one.
            AsyncRetryPolicy<HttpResponseMessage> retry = _pollyPolicies.RetryPolicy;
            HttpResponseMessage response = await retry.ExecuteAsync(() => _httpClient.SendAsync(buildRequest())).ConfigureAwait(false);
            using (response)
            {
                return await _responseHandler.HandleAsync<T>(response).ConfigureAwait(false);
            }
        }
    }
}
