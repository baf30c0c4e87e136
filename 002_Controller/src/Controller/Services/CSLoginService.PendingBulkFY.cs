using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using CrossCutting.Configuration;

namespace Controller.Services
{
    public partial class CSLoginService
    {
        /// <summary>
        /// The cloud-sync login service's answer to SC_CS_GET_PENDING_BULK_FY_LIST: the financial years (their start
        /// dates) of a BDEP ID whose bulk upload is still pending, each with its upload status.
        /// </summary>
        public class PendingBulkFYResponse
        {
            public bool Found { get; set; }
            public string Message { get; set; }
            public List<DateTime> FYList { get; set; }
            public List<int> StatusList { get; set; }
        }

        /// <summary>
        /// Asks the cloud-sync login service which financial years of bdepId (for csUser; blank = any) still wait
        /// for their bulk upload. True with the years and their statuses filled in; false when the server keeps no
        /// record or cannot be reached, with the reason in errMsg.
        /// </summary>
        public bool GetPendingBulkFYList(string bdepId, string csUser, ref List<DateTime> pendingFYCol,
            ref List<int> pendingFYStatusCol, ref string errMsg)
        {
            try
            {
                var body = new { SC = BDEPConstants.SC_CS_GET_PENDING_BULK_FY_LIST, BDEPID = bdepId, CSUser = csUser ?? "" };
                var response = Task.Run(() => ValidateClient.PostAsync<PendingBulkFYResponse>(
                    ApiConfig.getUrl(ApiServiceType.CSLogin), ApiServiceType.CSLogin, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    errMsg = "Cloud Sync login service did not answer.";
                    return false;
                }
                if (!r.Found)
                {
                    errMsg = r.Message ?? "";
                    return false;
                }
                pendingFYCol = r.FYList ?? new List<DateTime>();
                pendingFYStatusCol = r.StatusList ?? new List<int>();
                errMsg = r.Message ?? "";
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "Cloud Sync login service could not be reached: " + ex.Message;
                return false;
            }
        }
    }
}
