using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    public partial class BWSService
    {
        /// <summary>
        /// Registers a demo user (mobile number, pincode, dealer code) with the BWS service (SC_SAVE_BUSY_USERS_DATA).
        /// Success, or the service's reason when it refuses or cannot be reached. It only records the user; it
        /// grants no licence.
        /// </summary>
        public async Task<(bool success, string error)> SaveDemoActivationData(string mobileNo, string pincode, string dealerCode)
        {
            try
            {
                var body = new
                {
                    SC = BWSConstants.SC_SAVE_BUSY_USERS_DATA, MobileNo = (mobileNo ?? "").Trim(), Pincode = (pincode ?? "").Trim(),
                    DealerCode = (dealerCode ?? "").Trim()
                };
                var response = await _apiClient.PostAsync<JObject>(ApiConfig.getUrl(ApiServiceType.BWS), ApiServiceType.BWS, body)
                    .ConfigureAwait(false);
                if (response == null || response.statusCode != HttpStatusCode.OK)
                    return (false, "BWS service did not answer.");
                if (response.body != null && response.body.Value<bool?>("Result") == false)
                    return (false, response.body.Value<string>("Message") ?? "");
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }
    }
}
