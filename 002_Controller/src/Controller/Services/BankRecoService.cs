using System;
using System.IO;
using Controller.Helpers;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// The client of the AI bank-reconciliation (matching) service, reached under the utility host ApiConfig gives
    /// (ApiServiceType.Util), like the AI scan: the vouchers of a statement are sent to it, a voucher created for
    /// a statement line is registered (its reply carries the service's key for it) and matched to the line.
    /// Each call answers the service's reply; ok is true when it says success, else error has its message.
    /// </summary>
    public class BankRecoService
    {
        public const string SyncVouchersPath = "bankreco/vouchers/sync";
        public const string AddVoucherPath = "bankreco/vouchers/add";
        public const string MatchVoucherPath = "bankreco/match";

        private readonly ApiClient _apiClient = new ApiClient();

        /// <summary>Sends the statement's vouchers: the file BankRecoExportService.WriteNdjsonGz wrote.</summary>
        public JObject SyncVouchers(string statementId, string filePath, ref string error, ref bool synced)
            => call(SyncVouchersPath, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["file_name"] = Path.GetFileName(filePath ?? ""),
                ["file"] = Convert.ToBase64String(File.ReadAllBytes(filePath))
            }, ref error, ref synced);

        /// <summary>Registers a voucher of the books (vchId, its code) with the statement; data.vch.vch_primary_key is its key.</summary>
        public JObject AddVoucher(string statementId, string vchId, string vchType, ref string error, ref bool synced)
            => call(AddVoucherPath, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["vch_id"] = vchId ?? "",
                ["vch_type"] = vchType ?? ""
            }, ref error, ref synced);

        /// <summary>Matches the voucher (the service's key) to the statement transaction; action names the change, e.g. "uncleared_to_cleared".</summary>
        public JObject MatchVoucher(string statementId, long txnId, long vchPrimaryKey, string action, ref string error, ref bool matched)
            => call(MatchVoucherPath, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["txn_id"] = txnId,
                ["vch_primary_key"] = vchPrimaryKey,
                ["action"] = action ?? ""
            }, ref error, ref matched);

        private JObject call(string path, JObject body, ref string error, ref bool ok)
        {
            ok = false;
            try
            {
                var response = _apiClient.PostAsync<string>(ApiConfig.getUrl(ApiServiceType.Util) + path, ApiServiceType.Util,
                    body.ToString(Newtonsoft.Json.Formatting.None)).GetAwaiter().GetResult();
                JObject reply = string.IsNullOrWhiteSpace(response?.body) ? null : JObject.Parse(response.body);
                ok = reply != null && (bool?)reply["success"] == true;
                if (!ok) error = (string)reply?["message"] ?? "The bank reconciliation service gave no answer.";
                return reply;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                CommonFnc.logErrorToFile("[BANKRECO] " + path, "statement_id=" + (string)body["statement_id"], ex);
                return null;
            }
        }
    }
}
