using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.BankReco;
using Controller.Constants;
using Controller.Helpers;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// The client of the AI bank-reconciliation (matching) service, reached under the utility host ApiConfig gives
    /// (ApiServiceType.Util), like the AI scan; each call names its service code (BWSConstants.SC_BANK_RECO_*) as SC.
    /// A statement file is uploaded and read (its header details, columns and rows), its column mapping saved, the
    /// vouchers of its bank account sent to it and paired with its transactions; a voucher created for a statement
    /// line is registered (its reply carries the service's key for it) and matched to the line; the transactions
    /// saved as cleared in the books are reported back.
    /// Each call answers the service's reply (or its data); ok is true when it says success, else error has its message.
    /// </summary>
    public class BankRecoService
    {
        public const string SyncVouchersPath = "bankreco/vouchers/sync";
        public const string AddVoucherPath = "bankreco/vouchers/add";
        public const string MatchVoucherPath = "bankreco/match";
        public const string LandingPath = "bankreco/landing";
        public const string UploadPath = "bankreco/statement/upload";
        public const string BankNamesPath = "bankreco/banks";
        public const string BankHeadersPath = "bankreco/statement/headers";
        public const string SaveBankHeadersPath = "bankreco/statement/headers/save";
        public const string DraftTxnPath = "bankreco/statement/draft";
        public const string SaveMappingPath = "bankreco/statement/mapping";
        public const string ReconcilePath = "bankreco/reconcile";
        public const string ListTxnsPath = "bankreco/txns";
        public const string RecommendedVouchersPath = "bankreco/vouchers/recommended";
        public const string AllVouchersPath = "bankreco/vouchers/all";
        public const string SaveClearedPath = "bankreco/cleared";
        public const string UnmatchPath = "bankreco/unmatch";
        public const string DeleteStatementPath = "bankreco/statement/delete";

        private readonly ApiClient _apiClient = new ApiClient();

        /// <summary>Sends the statement's vouchers: the file BankRecoExportService.WriteNdjsonGz wrote.</summary>
        public JObject SyncVouchers(string statementId, string filePath, ref string error, ref bool synced)
            => call(SyncVouchersPath, BWSConstants.SC_BANK_RECO_SYNC_VOUCHERS, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["file_name"] = Path.GetFileName(filePath ?? ""),
                ["file"] = Convert.ToBase64String(File.ReadAllBytes(filePath))
            }, ref error, ref synced);

        /// <summary>Registers a voucher of the books (vchId, its code) with the statement; data.vch.vch_primary_key is its key.</summary>
        public JObject AddVoucher(string statementId, string vchId, string vchType, ref string error, ref bool synced)
            => call(AddVoucherPath, BWSConstants.SC_BANK_RECO_ADD_VOUCHER, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["vch_id"] = vchId ?? "",
                ["vch_type"] = vchType ?? ""
            }, ref error, ref synced);

        /// <summary>Matches the voucher (the service's key) to the statement transaction; action names the change, e.g. "uncleared_to_cleared".</summary>
        public JObject MatchVoucher(string statementId, long txnId, long vchPrimaryKey, string action, ref string error, ref bool matched)
            => call(MatchVoucherPath, BWSConstants.SC_BANK_RECO_MATCH_VOUCHER, new JObject
            {
                ["statement_id"] = statementId ?? "",
                ["txn_id"] = txnId,
                ["vch_primary_key"] = vchPrimaryKey,
                ["action"] = action ?? ""
            }, ref error, ref matched);

        /// <summary>The landing page: totals and the statements, in progress and reconciled.</summary>
        public LandingResult Landing(ref string error, ref bool ok)
            => data<LandingResult>(LandingPath, BWSConstants.SC_BANK_RECO_LANDING, new JObject(), ref error, ref ok);

        /// <summary>Uploads the statement file: the service reads it and keeps it as a draft (draft_statement_id).</summary>
        public ExtractIfscResult UploadStatement(string filePath, ref string error, ref bool ok)
            => data<ExtractIfscResult>(UploadPath, BWSConstants.SC_BANK_RECO_EXTRACT_IFSC, new JObject
            {
                ["file_name"] = Path.GetFileName(filePath ?? ""),
                ["file"] = Convert.ToBase64String(File.ReadAllBytes(filePath))
            }, ref error, ref ok);

        /// <summary>The bank names the service offers for a statement.</summary>
        public List<string> BankNames(ref string error, ref bool ok)
            => data<List<string>>(BankNamesPath, BWSConstants.SC_BANK_RECO_BANK_NAMES, new JObject(), ref error, ref ok);

        /// <summary>The header details (bank, branch, account, period) read from the statement.</summary>
        public BankHeadersResult BankHeaders(string statementId, ref string error, ref bool ok)
            => data<BankHeadersResult>(BankHeadersPath, BWSConstants.SC_BANK_RECO_BANK_HEADERS, statement(statementId), ref error, ref ok);

        /// <summary>Saves the statement's details as the user confirmed them, with the bank account of the books it is for.</summary>
        public JObject SaveBankHeaders(string statementId, BankHeadersResult headers, int bankCode, ref string error, ref bool ok)
        {
            JObject body = JObject.FromObject(headers ?? new BankHeadersResult());
            body["statement_id"] = statementId ?? "";
            body["bank_code"] = bankCode;
            return call(SaveBankHeadersPath, BWSConstants.SC_BANK_RECO_SAVE_BANK_HEADERS, body, ref error, ref ok);
        }

        /// <summary>The statement's columns, the column suggested for each field and its first rows.</summary>
        public DraftTxnResult DraftTxns(string statementId, ref string error, ref bool ok)
            => data<DraftTxnResult>(DraftTxnPath, BWSConstants.SC_BANK_RECO_DRAFT_TXN, statement(statementId), ref error, ref ok);

        /// <summary>Saves the column of each field; the service reads the statement's transactions with it.</summary>
        public JObject SaveMapping(string statementId, List<DraftTxnMapping> mappings, ref string error, ref bool ok)
        {
            JObject body = statement(statementId);
            body["mappings"] = JArray.FromObject(mappings ?? new List<DraftTxnMapping>());
            return call(SaveMappingPath, BWSConstants.SC_BANK_RECO_SAVE_MAPPING, body, ref error, ref ok);
        }

        /// <summary>Pairs the statement's transactions with the vouchers sent to it; the counts.</summary>
        public ReconcileResult Reconcile(string statementId, ref string error, ref bool ok)
            => data<ReconcileResult>(ReconcilePath, BWSConstants.SC_BANK_RECO_RECONCILE, statement(statementId), ref error, ref ok);

        /// <summary>The statement's transactions, each with its matched (or suggested) voucher.</summary>
        public TxnListResult ListTxns(string statementId, ref string error, ref bool ok)
            => data<TxnListResult>(ListTxnsPath, BWSConstants.SC_BANK_RECO_LIST_TXNS, statement(statementId), ref error, ref ok);

        /// <summary>The unmatched vouchers the service suggests for the transaction.</summary>
        public List<MatchedVoucher> RecommendedVouchers(string statementId, long txnId, ref string error, ref bool ok)
        {
            JObject body = statement(statementId);
            body["txn_id"] = txnId;
            return data<List<MatchedVoucher>>(RecommendedVouchersPath, BWSConstants.SC_BANK_RECO_RECOMMENDED_VOUCHERS, body, ref error, ref ok);
        }

        /// <summary>Every voucher of the statement no transaction is matched to.</summary>
        public List<MatchedVoucher> AllVouchers(string statementId, ref string error, ref bool ok)
            => data<List<MatchedVoucher>>(AllVouchersPath, BWSConstants.SC_BANK_RECO_ALL_VOUCHERS, statement(statementId), ref error, ref ok);

        /// <summary>Reports the transactions saved as cleared in the books, each with the voucher (its code) it cleared.</summary>
        public JObject SaveCleared(string statementId, IEnumerable<(long TxnId, long VchCode)> cleared, ref string error, ref bool ok)
        {
            JObject body = statement(statementId);
            body["cleared"] = new JArray((cleared ?? Enumerable.Empty<(long, long)>())
                .Select(c => new JObject { ["txn_id"] = c.TxnId, ["vch_id"] = c.VchCode.ToString() }));
            return call(SaveClearedPath, BWSConstants.SC_BANK_RECO_SAVE_CLEARED, body, ref error, ref ok);
        }

        /// <summary>Takes the matches (and cleared marks) off the transactions.</summary>
        public JObject Unmatch(string statementId, IEnumerable<long> txnIds, ref string error, ref bool ok)
        {
            JObject body = statement(statementId);
            body["txn_ids"] = new JArray((txnIds ?? Enumerable.Empty<long>()).Cast<object>().ToArray());
            return call(UnmatchPath, BWSConstants.SC_BANK_RECO_UNMATCH_ALL, body, ref error, ref ok);
        }

        public JObject DeleteStatement(string statementId, ref string error, ref bool ok)
            => call(DeleteStatementPath, BWSConstants.SC_BANK_RECO_DELETE_STATEMENT, statement(statementId), ref error, ref ok);

        private static JObject statement(string statementId) => new JObject { ["statement_id"] = statementId ?? "" };

        /// <summary>The reply's data as T; null when the call failed.</summary>
        private T data<T>(string path, int sc, JObject body, ref string error, ref bool ok) where T : class
        {
            JObject reply = call(path, sc, body, ref error, ref ok);
            return ok ? reply["data"]?.ToObject<T>() : null;
        }

        private JObject call(string path, int sc, JObject body, ref string error, ref bool ok)
        {
            ok = false;
            try
            {
                var response = _apiClient.PostAsync<string>(ApiConfig.getUrl(ApiServiceType.Util) + path, ApiServiceType.Util,
                    body.ToString(Newtonsoft.Json.Formatting.None), new { SC = sc }).GetAwaiter().GetResult();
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
