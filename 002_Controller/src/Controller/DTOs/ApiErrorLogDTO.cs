using System;
using Newtonsoft.Json;

namespace Controller.DTOs
{
    /// <summary>
    /// Serialised with fixed JSON names, so renaming a property keeps its wire name unchanged.
    /// </summary>
    public class ApiErrorLogDTO
    {
        [JsonProperty("Source")]
        public string Source { get; set; } // "Server" or "Client"

        [JsonProperty("Endpoint")]
        public string Endpoint { get; set; } // e.g. "/api/v1/cloud-sync/sync-master"

        [JsonProperty("HttpMethod")]
        public string HttpMethod { get; set; } // e.g. "GET", "POST", "PUT"

        /// <summary>
        /// Nullable so that client-side errors with no HTTP response can leave it empty.
        /// </summary>
        [JsonProperty("StatusCode")]
        public int? StatusCode { get; set; } // e.g. 400, 500

        [JsonProperty("ExceptionType")]
        public string ExceptionType { get; set; } // ex.GetType().FullName

        [JsonProperty("Message")]
        public string Message { get; set; } // ex.Message

        [JsonProperty("StackTrace")]
        public string StackTrace { get; set; } // ex.StackTrace

        [JsonProperty("Details")]
        public string Details { get; set; } // Json or ErrorInfoServer string or request body

        /// <summary>
        /// Nullable; set it in UTC so entries from server and client sort consistently.
        /// </summary>
        [JsonProperty("OccurredAt")]
        public DateTime? OccurredAt { get; set; } // DateTime.UtcNow
    }
}
