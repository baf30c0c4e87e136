using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using CrossCutting.API.DTOs.BWS;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class BWSService
    {
        /// <summary>
        /// Where the dashboard downloads the Tally / Marg migration tools from (SC_GET_TALLY_MARG_DOWNLOAD_DET);
        /// null when the service gives nothing or can not be reached (the dashboard then uses its own defaults).
        /// </summary>
        public async Task<TallyMargDownloadDTO> getTallyMargDownloadDet()
        {
            try
            {
                var response = await _apiClient.PostAsync<TallyMargDownloadDTO>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS,
                    new { SC = BWSConstants.SC_GET_TALLY_MARG_DOWNLOAD_DET }).ConfigureAwait(false);
                return response != null && response.statusCode == HttpStatusCode.OK ? response.body : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The dashboard's help video links (SC_GET_HELP_VIDEO_LINK; demoVideoLink is the demo video);
        /// null when the service gives nothing or can not be reached.
        /// </summary>
        public async Task<BWSResponseBodyDTO> getVideoLinksForDashboard()
        {
            try
            {
                var response = await _apiClient.PostAsync<BWSResponseBodyDTO>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS,
                    new { SC = BWSConstants.SC_GET_HELP_VIDEO_LINK }).ConfigureAwait(false);
                return response != null && response.statusCode == HttpStatusCode.OK ? response.body : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
