/*
 * Turns a method, a URL, an optional query object and an optional body into an HttpRequestMessage,
 * and ApiClient calls Build once per retry attempt. Headers come from DefaultHeadersProvider, the
 * query from the object's public properties, and the body is sent as UTF-8 JSON.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace CrossCutting.API.Http.Classes
{
    public class RequestBuilder
    {
        private DefaultHeadersProvider _defaultHeadersProvider;

        public RequestBuilder(DefaultHeadersProvider defaultHeadersProvider)
        {
            _defaultHeadersProvider = defaultHeadersProvider;
        }

        public HttpRequestMessage Build(HttpMethod method, string url, object parameters, object body)
        {
            var request = new HttpRequestMessage(method, AppendQuery(url, parameters));
            // TryAddWithoutValidation skips header format checks, so values from BusyHeaderStore
            // go out as they are.
            foreach (var header in _defaultHeadersProvider.GetHeaders())
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            if (body != null)
            {
                // A string body is treated as ready-made JSON; any other object goes through
                // Newtonsoft serialization.
                string json = body as string ?? JsonConvert.SerializeObject(body);
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
            return request;
        }

        /// <summary>
        /// Adds the public properties of <paramref name="parameters"/> as name=value pairs. Most service
        /// URLs already end in "?", so the pairs are joined straight on; otherwise "?" or "&amp;" goes first.
        /// </summary>
        private static string AppendQuery(string url, object parameters)
        {
            if (parameters == null) return url;
            var pairs = new List<string>();
            // A null property value becomes an empty value; for example, new { page = 2, q =
            // (string)null } yields page=2&q=.
            foreach (var p in parameters.GetType().GetProperties())
                pairs.Add(HttpUtility.UrlEncode(p.Name) + "=" + HttpUtility.UrlEncode(p.GetValue(parameters)?.ToString() ?? string.Empty));
            if (pairs.Count == 0) return url;
            // A URL ending in ? or & gets nothing added, and one with ? elsewhere gets &. Any
            // other URL gets ?, as BDEP_PROD does, since it has no trailing ?.
            string joiner = url.EndsWith("?") || url.EndsWith("&") ? string.Empty : url.Contains("?") ? "&" : "?";
            return url + joiner + string.Join("&", pairs);
        }
    }
}
