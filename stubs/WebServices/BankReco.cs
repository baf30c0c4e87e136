// The AI bank-reconciliation part of the web services stand-in (see Program.cs), the paths BankRecoService calls
// under the utility host. It keeps, per statement id, the vouchers the program sends and the matches it asks for;
// it reads no statement and makes no match of its own. Each answer is {success, message, data}.
//   POST /bankreco/vouchers/sync  {statement_id, file_name, file: base64 of the gzip'd JSON lines}: each voucher
//        (by vch_id) is kept, a new one given a vch_primary_key; data.count is how many were read.
//   POST /bankreco/vouchers/add   {statement_id, vch_id, vch_type}: the voucher is kept (given a key when new);
//        data.vch is the voucher with its vch_primary_key.
//   POST /bankreco/match          {statement_id, txn_id, vch_primary_key, action}: the transaction is matched to
//        that voucher of the statement; a key the statement does not hold is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    /// <summary>What the stand-in holds for one statement.</summary>
    class BankRecoStatement
    {
        /// <summary>The vouchers sent, by vch_id.</summary>
        public Dictionary<string, JObject> Vouchers = new Dictionary<string, JObject>();
        /// <summary>The matches asked for: txn_id -> vch_primary_key.</summary>
        public Dictionary<string, long> Matches = new Dictionary<string, long>();
    }

    static class BankReco
    {
        static JObject reply(bool success, string message, JToken data = null)
            => new JObject { ["success"] = success, ["message"] = message, ["data"] = data };

        static BankRecoStatement statement(string id)
        {
            if (!Program.State.BankReco.TryGetValue(id, out var s)) Program.State.BankReco[id] = s = new BankRecoStatement();
            return s;
        }

        /// <summary>Keeps the voucher (over what was kept for its vch_id) and gives it its key.</summary>
        static JObject keep(BankRecoStatement s, JObject vch)
        {
            string id = (string)vch["vch_id"] ?? "";
            long key = s.Vouchers.TryGetValue(id, out var old) ? (long?)old["vch_primary_key"] ?? Program.NextId() : Program.NextId();
            vch["vch_primary_key"] = key;
            s.Vouchers[id] = vch;
            return vch;
        }

        public static JObject Serve(string action, JObject req)
        {
            string id = ((string)req["statement_id"] ?? "").Trim();
            if (id.Length == 0) return reply(false, "No statement id given.");
            BankRecoStatement s = statement(id);
            switch (action)
            {
                case "vouchers/sync":
                    byte[] file;
                    try { file = Convert.FromBase64String((string)req["file"] ?? ""); }
                    catch (FormatException) { return reply(false, "The voucher file is not base64."); }
                    int count = 0;
                    using (var reader = new StreamReader(new GZipStream(new MemoryStream(file), CompressionMode.Decompress), Encoding.UTF8))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.Trim().Length == 0) continue;
                            JObject vch = Program.parse(line);
                            if (string.IsNullOrEmpty((string)vch["vch_id"])) continue;
                            keep(s, vch);
                            count++;
                        }
                    }
                    return reply(true, count + " voucher(s) taken.", new JObject { ["count"] = count });
                case "vouchers/add":
                    string vchId = ((string)req["vch_id"] ?? "").Trim();
                    if (vchId.Length == 0) return reply(false, "No voucher id given.");
                    JObject kept = s.Vouchers.TryGetValue(vchId, out var known) ? known : keep(s, new JObject { ["vch_id"] = vchId, ["vch_type"] = (string)req["vch_type"] ?? "" });
                    return reply(true, "Voucher " + vchId + " is on the statement.", new JObject { ["vch"] = kept });
                case "match":
                    long key = (long?)req["vch_primary_key"] ?? 0;
                    string txn = (string)req["txn_id"] ?? "";
                    if (!s.Vouchers.Values.Any(v => (long?)v["vch_primary_key"] == key))
                        return reply(false, "The statement holds no voucher " + key + ".");
                    s.Matches[txn] = key;
                    return reply(true, "Transaction " + txn + " matched.", new JObject { ["txn_id"] = txn, ["vch_primary_key"] = key, ["status"] = "cleared" });
                default:
                    return reply(false, "Not served by the stand-in: /bankreco/" + action);
            }
        }
    }
}
