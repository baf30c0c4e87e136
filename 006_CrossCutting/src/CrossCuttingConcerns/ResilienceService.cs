using Polly;
using Polly.Extensions.Http;
using System;
using System.Net;
using System.Net.Http;

namespace CrossCuttingConcerns
{
    /// <summary>
    /// Builds Polly policies for HttpClient calls; each call returns a new policy instance, so
    /// circuit state is shared only by callers that reuse the same instance.
    /// </summary>
    public static class ResilienceService
    {
        /// <summary>
        /// Retries requests up to 3 times with exponential backoff.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> GetRetryPolicy()
        {
            // The delay is 2^attempt seconds, so the three retries wait 2, 4 and 8 seconds, 14
            // seconds in total before the last failure surfaces.
            return HttpPolicyExtensions
                .HandleTransientHttpError() // Retries on network failures (timeouts, 5xx, 408)
                .OrResult(res => res.StatusCode == System.Net.HttpStatusCode.TooManyRequests) // Handle 429 responses separately
                .WaitAndRetryAsync(3, retryAttempt =>
                    TimeSpan.FromSeconds(Math.Pow(2, retryAttempt))); // 2s, 4s, 8s delay
        }

        /// <summary>
        /// Stops sending requests for 10 seconds after 2 consecutive failures.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> GetCircuitBreakerPolicy()
        {
            // The breaker counts only transient errors (5xx, 408, network faults), not 429, so
            // throttling responses never open the circuit.
            return HttpPolicyExtensions
                .HandleTransientHttpError()
                .CircuitBreakerAsync(2, TimeSpan.FromSeconds(10)); // Break after 2 failures, recover in 10s
        }

        /// <summary>
        /// Combines Retry and Circuit Breaker Policies.
        /// </summary>
        public static IAsyncPolicy<HttpResponseMessage> GetCombinedPolicy()
        {
            // Retry is the outer policy, so every retry attempt passes through the breaker; once
            // it opens, the remaining retries fail fast with BrokenCircuitException.
            return GetRetryPolicy().WrapAsync(GetCircuitBreakerPolicy());
        }
    }
}
