using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class BDEPService
    {
        /// <summary>
        /// Signs in to the BDEP service with a BDEP ID and password (service code SC_BDEP_CHECK_LOGIN);
        /// on success the service's record of the ID comes back in matchedDTO. False with the reason
        /// otherwise, also when the service can not be reached.
        /// </summary>
        public bool CheckBDEPLogin(string bdepId, string password, out string msg, out BDEPConfigDTO matchedDTO)
        {
            msg = "";
            matchedDTO = null;
            if (string.IsNullOrWhiteSpace(bdepId))
            {
                msg = "Please specify BDEP ID.";
                return false;
            }
            try
            {
                var body = new { SC = BDEPConstants.SC_BDEP_CHECK_LOGIN, BDEPID = bdepId.Trim(), Pwd = password ?? "" };
                var response = Task.Run(() => _client.PostAsync<BDEPConfigDTO>(
                    ApiConfig.getUrl(ApiServiceType.BDEP), ApiServiceType.BDEP, body)).GetAwaiter().GetResult();
                if (response == null || response.statusCode != HttpStatusCode.OK || response.body == null
                    || !string.Equals((response.body.BDEPID ?? "").Trim(), bdepId.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    msg = "Invalid BDEP ID or Password.";
                    return false;
                }
                matchedDTO = response.body;
                return true;
            }
            catch (Exception ex)
            {
                msg = "BDEP service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
