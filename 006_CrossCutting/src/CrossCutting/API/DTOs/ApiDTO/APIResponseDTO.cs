/*
 * Generic container that pairs a response body of any type with its HTTP status code and a
 * string-to-string map of response headers.
 */
using System.Collections.Generic;
using System.Net;

namespace CrossCutting.API.DTOs.ApiDTO
{
    public class APIResponseDTO<T>
    {
        private T _data;
        private IDictionary<string, string> _headers;
        private HttpStatusCode _statusCode;

        public T body { get => _data; set => _data = value; }
        public IDictionary<string, string> responseHeaders { get => _headers; set => _headers = value; }
        public HttpStatusCode statusCode { get => _statusCode; set => _statusCode = value; }
    }
}
