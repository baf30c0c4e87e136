using System;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>The cloud-sync login service's current date and time (SC_CS_GET_SERVER_DATE).</summary>
        public class ServerDateResponse
        {
            public DateTime ServerDate { get; set; }
        }

        /// <summary>
        /// Reads the cloud-sync login service's date into serverDate. Data may be uploaded only when this computer's
        /// date is the server's date: false, with the text to show in errStr, when they differ or the service
        /// cannot be reached.
        /// </summary>
        public bool GetCSLoginServerDate(ref string errStr, ref DateTime serverDate)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_GET_SERVER_DATE };
                var response = Task.Run(() => ValidateClient.PostAsync<ServerDateResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null || r.ServerDate == DateTime.MinValue)
                {
                    errStr = "Server date could not be obtained from the Cloud Sync login service.";
                    return false;
                }
                serverDate = r.ServerDate;
                if (serverDate.Date != DateTime.Now.Date)
                {
                    errStr = "System date (" + DateTime.Now.ToString("dd-MM-yyyy") + ") does not match the server date (" +
                             serverDate.ToString("dd-MM-yyyy") + "). Please correct the system date.";
                    return false;
                }
                errStr = "";
                return true;
            }
            catch (Exception ex)
            {
                errStr = "Cloud Sync login service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
