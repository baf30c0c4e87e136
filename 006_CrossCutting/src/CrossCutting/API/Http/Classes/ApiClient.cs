using System.Net.Http;
using System.Net.Sockets;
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
    }
}
