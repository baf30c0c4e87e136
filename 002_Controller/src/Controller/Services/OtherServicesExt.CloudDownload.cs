using System;
using System.IO;
using System.Net;
using Controller.Constants;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>
        /// Fetches from the company's cloud-sync service (serviceURL) the vouchers entered on the mobile app that
        /// are waiting to be taken into the company (service code SC_GET_VOUCHERS). True with the service's JSON in
        /// jsonStr when it answers with data; false when nothing is pending or the request fails (reason in errStr).
        /// </summary>
        public static bool GetClodSyncVchJSON(string uid, string serviceURL, ref string jsonStr, ref string errStr) =>
            getCloudSyncJSON(CloudSyncConstants.SC_GET_VOUCHERS, uid, serviceURL, ref jsonStr, ref errStr);

        /// <summary>As GetClodSyncVchJSON, for the masters created on the mobile app (service code SC_GET_MASTERS).</summary>
        public static bool GetClodSyncmasterJSON(string uid, string serviceURL, ref string jsonStr, ref string errStr) =>
            getCloudSyncJSON(CloudSyncConstants.SC_GET_MASTERS, uid, serviceURL, ref jsonStr, ref errStr);

        private static bool getCloudSyncJSON(int sc, string uid, string serviceURL, ref string jsonStr, ref string errStr)
        {
            jsonStr = "";
            errStr = "";
            if (string.IsNullOrWhiteSpace(serviceURL))
            {
                errStr = "Cloud sync service URL is not available.";
                return false;
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(serviceURL);
                request.Method = "GET";
                request.Headers.Add("SC", sc.ToString());
                request.Headers.Add("UID", uid ?? "");
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    string result = reader.ReadToEnd();
                    // "F" is the service's answer for nothing pending.
                    if (string.IsNullOrWhiteSpace(result) || result.Trim() == "F") return false;
                    jsonStr = result;
                    return true;
                }
            }
            catch (WebException ex)
            {
                errStr = ex.Message;
                return false;
            }
        }
    }
}
