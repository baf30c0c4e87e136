using System;
using System.Net;
using CrossCutting.Configuration;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// Today's date and time as the web service host (UWS, address from ApiConfig) gives it in
        /// the Date header of its answer, in local time; the machine's clock cannot move it. When
        /// the host cannot be reached the date stays as passed in (false).
        /// </summary>
        public bool GetServerDateFromUWS(ref DateTime serverDate)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(ApiConfig.getUrl(ApiServiceType.UWS));
                request.Method = "HEAD";
                request.Timeout = 10000;
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse errorResponse)
                {
                    // An error status still carries the host's Date header.
                    response = errorResponse;
                }
                using (response)
                {
                    string header = response.Headers[HttpResponseHeader.Date];
                    if (string.IsNullOrEmpty(header) || !DateTime.TryParse(header, System.Globalization.CultureInfo.InvariantCulture,
                            System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out DateTime utc))
                        return false;
                    serverDate = DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
