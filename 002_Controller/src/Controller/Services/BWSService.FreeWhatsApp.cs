using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class BWSService
    {
        /// <summary>
        /// The free WhatsApp API the BWS service offers (service code SC_GET_FREE_WHATSAPP_API) as an SMS API
        /// configuration; null when the service gives none or can not be reached.
        /// </summary>
        public async Task<SmsApiDTO> getFreeWhatsAppAPIDet()
        {
            try
            {
                var response = await _apiClient.PostAsync<SmsApiDTO>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS,
                    new { SC = BWSConstants.SC_GET_FREE_WHATSAPP_API }).ConfigureAwait(false);
                return response != null && response.statusCode == HttpStatusCode.OK ? response.body : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
