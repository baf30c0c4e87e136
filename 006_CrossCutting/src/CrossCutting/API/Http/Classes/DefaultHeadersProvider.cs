/*
 * Builds the headers for each outgoing request: a Source header fixed at construction, plus each
 * BusyHeaderStore value that is non-empty, read fresh on every call.
 */
using System.Collections.Generic;
using CrossCutting.API.DTOs.Headers;

namespace CrossCutting.API.Http.Classes
{
    public class DefaultHeadersProvider
    {
        private readonly string _headerSource;

        public DefaultHeadersProvider(string headerSource = "SYTERIA")
        {
            _headerSource = headerSource;
        }

        /// <summary>The source header plus the process-wide values of BusyHeaderStore that are set.</summary>
        public IDictionary<string, string> GetHeaders()
        {
            // A new dictionary is built on each call, so the next request sees any later
            // BusyHeaderStore change; Source is always present.
            var headers = new Dictionary<string, string> { ["Source"] = _headerSource };
            if (!string.IsNullOrEmpty(BusyHeaderStore.Environment)) headers["Environment"] = BusyHeaderStore.Environment;
            if (!string.IsNullOrEmpty(BusyHeaderStore.CompanyCode)) headers["CompanyCode"] = BusyHeaderStore.CompanyCode;
            if (!string.IsNullOrEmpty(BusyHeaderStore.DatabaseDsn)) headers["DatabaseDsn"] = BusyHeaderStore.DatabaseDsn;
            return headers;
        }
    }
}
