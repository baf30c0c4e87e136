using CrossCutting.API.DTOs.Headers;

namespace CrossCutting.API.Http.Classes
{
    public class DefaultHeadersProvider
    {
        /// <summary>
        /// This value is set once when the provider is built.
        /// </summary>
        private readonly string _headerSource;
    }
}
