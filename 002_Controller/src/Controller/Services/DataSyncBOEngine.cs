using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;

namespace Controller.Services
{
    /// <summary>
    /// The branch office's side of the data-sync exchange with its head office: every call posts one request
    /// (service code from DataSyncConstants, the company / branch codes and the sync user from the branch's
    /// CentralServerConfigDTO) through the web-service client to the head office's data-sync service, whose
    /// address is the central server setting (CentralSvrIP, or a full http address in WebIIS).
    /// </summary>
    public class DataSyncBOEngine
    {
        /// <summary>One exchange: what the branch posts.</summary>
        public class SyncRequest
        {
            public int SC { get; set; }
            public string CompanyCode { get; set; }
            public string BranchCode { get; set; }
            public string UserName { get; set; }
            public string Password { get; set; }
            public List<SyncRecordDTO> Records { get; set; }
            public List<string> Uids { get; set; }
        }

        /// <summary>One exchange: what the head office answers.</summary>
        public class SyncReply
        {
            public bool Ok { get; set; }
            public string Message { get; set; }
            public List<SyncRecordDTO> Records { get; set; }
            public Dictionary<int, int> MasterCounts { get; set; }
            public Dictionary<int, VoucherSyncCountDTO> VoucherCounts { get; set; }
            public List<RejectedRowDTO> Rejected { get; set; }
            public HOCompConfigDTO Config { get; set; }
            public HOConfigCreationDataDTO CreationData { get; set; }
        }

        private static readonly ApiClient client = new ApiClient();

        /// <summary>The head office's data-sync service address from the branch's central server setting.</summary>
        public static string ServerUrl(CentralServerConfigDTO cfg)
        {
            if (cfg == null) return null;
            if (!string.IsNullOrWhiteSpace(cfg.WebIIS) && cfg.WebIIS.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return cfg.WebIIS.Trim();
            if (string.IsNullOrWhiteSpace(cfg.CentralSvrIP)) return null;
            return "http://" + cfg.CentralSvrIP.Trim().TrimEnd('/') + "/" + (string.IsNullOrWhiteSpace(cfg.WebService) ? "DataSync" : cfg.WebService.Trim());
        }

        /// <summary>
        /// Posts one request; null (with the reason in err) when the service cannot be reached, does not answer
        /// or refuses.
        /// </summary>
        public SyncReply Call(CentralServerConfigDTO cfg, int sc, out string err, List<SyncRecordDTO> records = null, List<string> uids = null)
        {
            err = "";
            string url = ServerUrl(cfg);
            if (url == null) { err = "Head Office server is not configured."; return null; }
            var body = new SyncRequest
            {
                SC = sc, CompanyCode = cfg.CompanyCode, BranchCode = cfg.BranchCode,
                UserName = cfg.SvrUserName ?? cfg.UserName, Password = cfg.SvrPassword, Records = records, Uids = uids
            };
            try
            {
                var response = Task.Run(() => client.PostAsync<SyncReply>(url, ApiServiceType.BWS, body)).GetAwaiter().GetResult();
                var r = response?.body;
                if (response == null || response.statusCode != HttpStatusCode.OK || r == null)
                {
                    err = "Head Office did not answer.";
                    return null;
                }
                if (!r.Ok)
                {
                    err = string.IsNullOrWhiteSpace(r.Message) ? "Head Office refused the request." : r.Message;
                    return null;
                }
                return r;
            }
            catch (Exception ex)
            {
                err = "Head Office could not be reached: " + ex.Message;
                return null;
            }
        }

        public bool CheckSyncServerConnection(CentralServerConfigDTO cfg, out string message, Action<string, double> progress = null)
        {
            progress?.Invoke("Connecting to Head Office...", 0);
            bool ok = Call(cfg, DataSyncConstants.SC_DS_HANDSHAKE, out message) != null;
            progress?.Invoke(ok ? "Connected." : message, 100);
            return ok;
        }

        /// <summary>
        /// Connection check before the sync configuration is saved. saveErrorFile is set when the head office
        /// reports rejected rows for this branch (the caller then reloads the company).
        /// </summary>
        public bool HandShaking(CentralServerConfigDTO cfg, ref string message, ref bool saveErrorFile, Action<string, double> progress = null)
        {
            if (!CheckSyncServerConnection(cfg, out string err, progress)) { message = err; return false; }
            var counts = Call(cfg, DataSyncConstants.SC_DS_GET_RECEIVE_COUNTS, out err);
            if (counts == null) { message = err; return false; }
            if ((counts.Rejected?.Count ?? 0) > 0)
            {
                saveErrorFile = true;
                message = counts.Rejected.Count + " record(s) were rejected by Head Office.";
            }
            return true;
        }

        /// <summary>The head office company's configuration; null with the reason when it cannot be had.</summary>
        public HOCompConfigDTO LoadHOConfig(CentralServerConfigDTO cfg, out string message)
        {
            var r = Call(cfg, DataSyncConstants.SC_DS_GET_HO_CONFIG, out message);
            if (r != null && r.Config == null) message = "Head Office sent no configuration.";
            return r?.Config;
        }

        /// <summary>
        /// What the branch creates from the head office (its branch settings, material centres, voucher series);
        /// false with the reason when the head office cannot give it.
        /// </summary>
        public bool LoadHOCreationData(CentralServerConfigDTO cfg, out HOConfigCreationDataDTO data, out string message)
        {
            data = Call(cfg, DataSyncConstants.SC_DS_GET_CREATION_DATA, out message)?.CreationData;
            if (data == null)
            {
                if (string.IsNullOrEmpty(message)) message = "Head Office sent no configuration to create.";
                return false;
            }
            if (data.Masters == null) data.Masters = new List<MCMastDTO>();
            if (data.Vouchers == null) data.Vouchers = new List<HOVchSeriesCreateDTO>();
            return true;
        }

        public bool DeleteRejectedOnHO(CentralServerConfigDTO cfg, List<string> uids, out string message)
        {
            message = "";
            if (uids == null || uids.Count == 0) return true;
            return Call(cfg, DataSyncConstants.SC_DS_DELETE_REJECTED, out message, uids: uids) != null;
        }

        /// <summary>
        /// Voucher series check before a sync: vouchers still without a number cannot be matched at the head
        /// office; the user is asked whether to go on. False with an empty message when the user says no.
        /// </summary>
        public bool ValidateVchSeriesConfig(CentralServerConfigDTO cfg, Func<string, string, bool> askYesNo, out string message)
        {
            message = "";
            var repo = ServiceRegistry.Resolve<IDataSyncBOCountRepository>();
            int unnumbered = repo.GetSendVoucherCandidates(0).Count(v => string.IsNullOrWhiteSpace(v.VoucherNo));
            if (unnumbered == 0) return true;
            return askYesNo == null
                || askYesNo(unnumbered + " voucher(s) have no voucher number and will be sent without one. Continue ?", "Voucher Series");
        }
    }
}
