namespace CrossCutting.API.Http.Classes
{
    public class RequestBuilder
    {
        /// <summary>
        /// The default headers are added to each request that this builder creates.
        /// </summary>
        private DefaultHeadersProvider _defaultHeadersProvider;
    }
}
