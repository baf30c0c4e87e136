using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>What the cloud-sync login service answers when asked whether a cloud-sync user is online.</summary>
        public class XmppUserOnlineResponse
        {
            public bool Online { get; set; }
        }

        /// <summary>
        /// Asks the cloud-sync login service (service code SC_CS_CHECK_XMPP_USER_ONLINE) whether the application
        /// server of the cloud-sync user uid is online on its XMPP link; false when it is not or the service
        /// cannot be reached.
        /// </summary>
        public async Task<bool> IsXmppUserOnlineAsync(long uid)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_CHECK_XMPP_USER_ONLINE, UID = uid };
                var response = await ValidateClient.PostAsync<XmppUserOnlineResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body).ConfigureAwait(false);
                return response != null && response.statusCode == HttpStatusCode.OK && response.body != null && response.body.Online;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
