using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Polly;
using Polly.Retry;

namespace CrossCutting.API.Http.Classes
{
    /// <summary>
    /// Retry rules of ApiClient: network failures, 408, 429 and 5xx answers are tried again up to
    /// RetryCount more times, waiting 0.5 s, 1 s, 2 s between attempts.
    /// </summary>
    public class PollyPolicies
    {
        public const int RetryCount = 3;

        public AsyncRetryPolicy<HttpResponseMessage> RetryPolicy { get; } =
            Policy.Handle<HttpRequestException>()
                .Or<SocketException>()
                .OrResult<HttpResponseMessage>(r => (int)r.StatusCode >= 500
                    || r.StatusCode == HttpStatusCode.RequestTimeout
                    || (int)r.StatusCode == 429)
                .WaitAndRetryAsync(RetryCount, attempt => TimeSpan.FromMilliseconds(250 * Math.Pow(2, attempt)));
    }
}
