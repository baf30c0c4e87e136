using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CrossCutting.API.DTOs.ApiDTO;
using Newtonsoft.Json;

namespace CrossCutting.API.Http.Classes
{
    /// <summary>
    /// Turns an HTTP answer into an APIResponseDTO: the headers (one value per name), the status code,
    /// and the body as text (T = string) or read from JSON. An answer that is not a success throws.
    /// </summary>
    public class ResponseHandler
    {
        public async Task<APIResponseDTO<T>> HandleAsync<T>(HttpResponseMessage response)
        {
            string text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {text}");

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var h in response.Headers)
                headers[h.Key] = string.Join(",", h.Value);
            if (response.Content != null)
                foreach (var h in response.Content.Headers)
                    headers[h.Key] = string.Join(",", h.Value);

            T body = typeof(T) == typeof(string)
                ? (T)(object)text
                : string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);

            return new APIResponseDTO<T> { body = body, responseHeaders = headers, statusCode = response.StatusCode };
        }
    }
}
