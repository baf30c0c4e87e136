using System;
using System.Threading.Tasks;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;

namespace Controller.Services
{
    /// <summary>
    /// Client of the BWS web service; its address comes from ApiConfig (ApiServiceType.BWS).
    /// </summary>
    public partial class BWSService
    {
        public BWSService()
        {
            _apiClient = new ApiClient();
        }

        /// <summary>
        /// The one shared client, created on first use.
        /// </summary>
        public static BWSService Instance
        {
            get
            {
                lock (s_lock)
                {
                    return s_instance ?? (s_instance = new BWSService());
                }
            }
        }

        /// <summary>
        /// True when the utility service answers its "my IP" page; any failure to reach it is false.
        /// </summary>
        public async Task<bool> isInternetAvailable()
        {
            try
            {
                var response = await _apiClient.GetAsync<string>(
                    ApiConfig.getUrl(ApiServiceType.Util) + UrlConstants.UTIL_GETMYIP_PATH, ApiServiceType.Util).ConfigureAwait(false);
                return !string.IsNullOrWhiteSpace(response?.body);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
