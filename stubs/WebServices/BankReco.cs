// The AI bank-reconciliation part of the web services stand-in (see Program.cs), the paths BankRecoService calls
// under the utility host (each with its service code as SC, which the stand-in does not need). It reads the CSV
// statement it is sent, keeps it per statement id with its details, column mapping, the vouchers the program sends,
// the matches and the transactions saved as cleared, and pairs transactions with vouchers itself: same direction
// (a deposit with a receipt, a withdrawal with a payment), same amount, voucher date within WindowDays of the
// transaction's, nearest first, each voucher once. Each answer is {success, message, data}.
//   POST /bankreco/landing            totals and the statements whose details were saved (status "reconciled" once
//        every transaction was saved as cleared, else "in_progress").
//   POST /bankreco/statement/upload   {file_name, file: base64}: a CSV statement is read (the column row is the first
//        with three cells or more, one of them naming a date; the lines above it are its details) and kept as a
//        draft; data: draft_statement_id, file_type, ifsc_code (an IFSC in the details lines).
//   POST /bankreco/banks              the bank names of the statements kept.
//   POST /bankreco/statement/headers  {statement_id}: bank, branch, IFSC and account read from the details lines,
//        the period from the first and last transaction date.
//   POST /bankreco/statement/headers/save   {statement_id, bank_name, ..., bank_code}: the details kept as sent.
//   POST /bankreco/statement/draft    {statement_id}: the columns, the column taken for each field (the saved
//        mapping, else one guessed from the column names) and the first rows read with it.
//   POST /bankreco/statement/mapping  {statement_id, mappings}: the transactions are read with the mapping (a row
//        without a date or an amount is left out); matches and cleared marks start over.
//   POST /bankreco/vouchers/sync      {statement_id, file_name, file: base64 of the gzip'd JSON lines}: each voucher
//        (by vch_id) is kept, a new one given a vch_primary_key; data.count is how many were read.
//   POST /bankreco/vouchers/add       {statement_id, vch_id, vch_type}: the voucher is kept (given a key when new);
//        data.vch is the voucher with its vch_primary_key.
//   POST /bankreco/reconcile          {statement_id}: the unmatched transactions are paired; data: the counts.
//   POST /bankreco/txns               {statement_id}: the transactions, "cleared" with their matched voucher, else
//        "uncleared" with the first voucher suggested (same direction and amount, any date) if any.
//   POST /bankreco/vouchers/recommended {statement_id, txn_id}, /bankreco/vouchers/all {statement_id}: the vouchers
//        no transaction is matched to (suggested: of the transaction's direction and amount, nearest date first).
//   POST /bankreco/match              {statement_id, txn_id, vch_primary_key, action}: the transaction is matched to
//        that voucher of the statement (taken off any other); a key the statement does not hold is refused.
//   POST /bankreco/cleared            {statement_id, cleared: [{txn_id, vch_id}]}: kept as saved cleared, matched to
//        the voucher named.   POST /bankreco/unmatch {statement_id, txn_ids (none: all)}.
//   POST /bankreco/statement/delete   {statement_id}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    /// <summary>What the stand-in holds for one statement.</summary>
    class BankRecoStatement
    {
        /// <summary>The vouchers sent, by vch_id.</summary>
        public Dictionary<string, JObject> Vouchers = new Dictionary<string, JObject>();
        /// <summary>The matches: txn_id -> vch_primary_key.</summary>
        public Dictionary<string, long> Matches = new Dictionary<string, long>();
        /// <summary>The statement file: its name, the lines above its column row, the column row and the rows below.</summary>
        public string FileName = "";
        public List<List<string>> Top = new List<List<string>>();
        public List<string> Columns = new List<string>();
        public List<List<string>> Rows = new List<List<string>>();
        /// <summary>The details as saved; null until then.</summary>
        public JObject Details;
        /// <summary>The column mapping as saved ({field_name, field_key, possible}); null until then.</summary>
        public List<JObject> Mappings;
        /// <summary>The transactions read with the mapping: txn_id, transaction_date (yyyy-MM-dd), narration, ...</summary>
        public List<JObject> Txns = new List<JObject>();
        /// <summary>The transactions saved as cleared in the books.</summary>
        public HashSet<string> Cleared = new HashSet<string>();
    }

    static class BankReco
    {
        /// <summary>How many days a voucher's date may lie from the transaction's for the two to be paired.</summary>
        public const int WindowDays = 7;

        /// <summary>The statement fields: key, caption, words of a column name that suggest it (in this order).</summary>
        static readonly (string Key, string Name, string[] Words)[] fields =
        {
            ("value_date", "Value Date", new[] { "value" }),
            ("transaction_date", "Txn. Date", new[] { "date" }),
            ("chq_ref_no", "Chq./Ref. No.", new[] { "chq", "cheque", "ref" }),
            ("narration", "Narration", new[] { "narration", "description", "particular", "detail", "remark" }),
            ("deposit", "Deposit", new[] { "deposit", "credit" }),
            ("withdrawl", "Withdrawal", new[] { "withdraw", "debit" }),
            ("closing_balance", "Closing Balance", new[] { "balance" }),
        };

        static readonly string[] dateFormats =
        {
            "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy", "dd.MM.yyyy", "dd-MM-yy", "dd/MM/yy", "d/M/yy",
            "dd-MMM-yyyy", "d-MMM-yyyy", "dd-MMM-yy", "d-MMM-yy", "dd MMM yyyy", "d MMM yyyy", "yyyy-MM-dd"
        };

        static JObject reply(bool success, string message, JToken data = null)
            => new JObject { ["success"] = success, ["message"] = message, ["data"] = data };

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
            switch (action)
            {
                case "landing": return reply(true, "", landing());
                case "banks":
                    return reply(true, "", new JArray(Program.State.BankReco.Values.Select(bankName)
                        .Where(n => n.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(n => n)));
                case "statement/upload": return upload(req);
            }
            string id = ((string)req["statement_id"] ?? "").Trim();
            if (id.Length == 0) return reply(false, "No statement id given.");
            if (!Program.State.BankReco.TryGetValue(id, out BankRecoStatement s)) return reply(false, "No statement " + id + ".");
            switch (action)
            {
                case "statement/headers":
                    var dateCols = columnsOf(s, s.Mappings ?? guess(s));
                    var dates = s.Rows.Select(r => date(cell(r, dateCols, "transaction_date"))).Where(d => d.HasValue).ToList();
                    return reply(true, "", new JObject
                    {
                        ["bank_name"] = detail(s, "bank name", "bank"), ["branch_name"] = detail(s, "branch"),
                        ["ifsc_code"] = detail(s, "ifsc"), ["account_no"] = detail(s, "account no", "account number", "a/c no", "a/c"),
                        ["statement_name"] = Path.GetFileNameWithoutExtension(s.FileName),
                        ["start_date"] = dates.Count == 0 ? null : dates.Min().Value.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                        ["end_date"] = dates.Count == 0 ? null : dates.Max().Value.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture)
                    });
                case "statement/headers/save":
                    s.Details = req;
                    return reply(true, "Statement details saved.");
                case "statement/draft":
                    var mappings = s.Mappings ?? guess(s);
                    var cols = columnsOf(s, mappings);
                    return reply(true, "", new JObject
                    {
                        ["bank_columns"] = new JArray(s.Columns.Where(c => c.Length > 0)),
                        ["mappings"] = new JArray(mappings),
                        ["draft_txns"] = new JArray(s.Rows.Select(r => read(r, cols)).Where(t => (string)t["transaction_date"] != null).Take(10))
                    });
                case "statement/mapping":
                    var given = (req["mappings"] as JArray ?? new JArray()).OfType<JObject>().ToList();
                    var byKey = columnsOf(s, given);
                    foreach (string need in new[] { "transaction_date", "deposit", "withdrawl" })
                        if (!byKey.ContainsKey(need)) return reply(false, "The " + need + " field is not mapped to a column of the statement.");
                    s.Mappings = given;
                    s.Txns = s.Rows.Select(r => read(r, byKey)).Where(t => (string)t["transaction_date"] != null && amount(t) > 0).ToList();
                    foreach (var t in s.Txns) t["txn_id"] = Program.NextId();
                    s.Matches.Clear();
                    s.Cleared.Clear();
                    return reply(true, s.Txns.Count + " transaction(s) read.", new JObject { ["count"] = s.Txns.Count });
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
                case "reconcile":
                    var taken = new HashSet<long>(s.Matches.Values);
                    foreach (var t in s.Txns.OrderBy(t => (string)t["transaction_date"]).ThenBy(t => (long)t["txn_id"]))
                    {
                        if (s.Matches.ContainsKey((string)t["txn_id"])) continue;
                        var v = s.Vouchers.Values.Where(x => !taken.Contains(key(x)) && fits(t, x) && daysApart(t, x) <= WindowDays)
                            .OrderBy(x => daysApart(t, x)).ThenBy(key).FirstOrDefault();
                        if (v == null) continue;
                        s.Matches[(string)t["txn_id"]] = key(v);
                        taken.Add(key(v));
                    }
                    int cleared = s.Txns.Count(t => s.Matches.ContainsKey((string)t["txn_id"]));
                    return reply(true, cleared + " transaction(s) matched.", new JObject
                    {
                        ["total"] = s.Txns.Count, ["cleared"] = cleared, ["uncleared"] = s.Txns.Count - cleared,
                        ["uncleared_with_recom"] = s.Txns.Count(t => !s.Matches.ContainsKey((string)t["txn_id"]) && suggested(s, t).Any())
                    });
                case "txns":
                    return reply(true, "", new JObject
                    {
                        ["statement_id"] = id, ["partial_load"] = false,
                        ["total_deposit"] = s.Txns.Sum(t => (decimal?)t["deposit"] ?? 0), ["total_withdrawal"] = s.Txns.Sum(t => (decimal?)t["withdrawl"] ?? 0),
                        ["txns"] = new JArray(s.Txns.Select(t =>
                        {
                            bool matched = s.Matches.TryGetValue((string)t["txn_id"], out long k);
                            var o = new JObject(t);
                            o["status"] = matched ? "cleared" : "uncleared";
                            o["transaction_date"] = date((string)t["transaction_date"]).Value.ToString("dd-MMM-yy", CultureInfo.InvariantCulture);
                            o["matched_voucher"] = matched ? s.Vouchers.Values.FirstOrDefault(v => key(v) == k) : suggested(s, t).FirstOrDefault();
                            return o;
                        }))
                    });
                case "vouchers/recommended":
                    JObject txn = s.Txns.FirstOrDefault(t => (string)t["txn_id"] == (string)req["txn_id"]);
                    if (txn == null) return reply(false, "The statement holds no transaction " + (string)req["txn_id"] + ".");
                    return reply(true, "", new JArray(suggested(s, txn)));
                case "vouchers/all":
                    return reply(true, "", new JArray(unmatched(s).OrderBy(v => (string)v["vch_date"]).ThenBy(key)));
                case "match":
                    long vchKey = (long?)req["vch_primary_key"] ?? 0;
                    string txnId = (string)req["txn_id"] ?? "";
                    if (!s.Vouchers.Values.Any(v => key(v) == vchKey))
                        return reply(false, "The statement holds no voucher " + vchKey + ".");
                    match(s, txnId, vchKey);
                    return reply(true, "Transaction " + txnId + " matched.", new JObject { ["txn_id"] = txnId, ["vch_primary_key"] = vchKey, ["status"] = "cleared" });
                case "cleared":
                    int n = 0;
                    foreach (JObject c in (req["cleared"] as JArray ?? new JArray()).OfType<JObject>())
                    {
                        string t = (string)c["txn_id"] ?? "";
                        if (!s.Txns.Any(x => (string)x["txn_id"] == t)) continue;
                        s.Cleared.Add(t);
                        if (s.Vouchers.TryGetValue((string)c["vch_id"] ?? "", out var v)) match(s, t, key(v));
                        n++;
                    }
                    return reply(true, n + " transaction(s) saved as cleared.", new JObject { ["cleared"] = n, ["status"] = status(s) });
                case "unmatch":
                    var ids = (req["txn_ids"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                    foreach (var t in s.Txns.Select(x => (string)x["txn_id"]).Where(t => ids.Count == 0 || ids.Contains(t)))
                    {
                        s.Matches.Remove(t);
                        s.Cleared.Remove(t);
                    }
                    return reply(true, "Matches taken off.");
                case "statement/delete":
                    Program.State.BankReco.Remove(id);
                    return reply(true, "Statement " + id + " deleted.");
                default:
                    return reply(false, "Not served by the stand-in: /bankreco/" + action);
            }
        }

        /// <summary>Reads the uploaded CSV statement and keeps it under a new statement id.</summary>
        static JObject upload(JObject req)
        {
            string name = (string)req["file_name"] ?? "";
            if (!name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) return reply(false, "Only CSV statements are read here.");
            byte[] file;
            try { file = Convert.FromBase64String((string)req["file"] ?? ""); }
            catch (FormatException) { return reply(false, "The statement file is not base64."); }
            var rows = readCsv(new StreamReader(new MemoryStream(file), Encoding.UTF8, true).ReadToEnd());
            int head = rows.FindIndex(r => r.Count(c => c.Length > 0) >= 3 && r.Any(c => c.IndexOf("date", StringComparison.OrdinalIgnoreCase) >= 0));
            if (head < 0) return reply(false, "The statement has no column row naming a date.");
            var s = new BankRecoStatement { FileName = name, Top = rows.Take(head).ToList(), Columns = rows[head], Rows = rows.Skip(head + 1).ToList() };
            string id = Program.NextId().ToString(CultureInfo.InvariantCulture);
            Program.State.BankReco[id] = s;
            string ifsc = s.Top.SelectMany(r => r).Select(c => Regex.Match(c.ToUpperInvariant(), @"\b[A-Z]{4}0[A-Z0-9]{6}\b")).FirstOrDefault(m => m.Success)?.Value;
            return reply(true, "Statement read: " + s.Rows.Count + " row(s).", new JObject { ["draft_statement_id"] = id, ["file_type"] = "csv", ["ifsc_code"] = ifsc });
        }

        static JObject landing()
        {
            var saved = Program.State.BankReco.Where(p => p.Value.Details != null).ToList();
            decimal sum(Func<BankRecoStatement, JObject, bool> which, params string[] cols)
                => saved.Sum(p => p.Value.Txns.Where(t => which(p.Value, t)).Sum(t => cols.Sum(c => (decimal?)t[c] ?? 0)));
            var statements = saved.Select(p => new JObject
            {
                ["statement_id"] = p.Key, ["status"] = status(p.Value),
                ["start_date"] = p.Value.Details["start_date"], ["end_date"] = p.Value.Details["end_date"],
                ["bank_name"] = p.Value.Details["bank_name"], ["account_no"] = p.Value.Details["account_no"],
                ["statement_name"] = p.Value.Details["statement_name"], ["bank_code"] = p.Value.Details["bank_code"],
                ["uncleared_amount"] = p.Value.Txns.Where(t => !p.Value.Cleared.Contains((string)t["txn_id"])).Sum(amount),
                ["reconciled_amount"] = p.Value.Txns.Where(t => p.Value.Cleared.Contains((string)t["txn_id"])).Sum(amount)
            }).ToList();
            return new JObject
            {
                ["analytics"] = new JObject
                {
                    ["total_deposit"] = sum((s, t) => true, "deposit"), ["total_withdrawal"] = sum((s, t) => true, "withdrawl"),
                    ["reconciled_amount"] = sum((s, t) => s.Cleared.Contains((string)t["txn_id"]), "deposit", "withdrawl"),
                    ["uncleared_amount"] = sum((s, t) => !s.Cleared.Contains((string)t["txn_id"]), "deposit", "withdrawl")
                },
                ["statements"] = new JArray(statements),
                ["total_count"] = statements.Count,
                ["in_progress_count"] = statements.Count(x => (string)x["status"] != "reconciled"),
                ["completed_count"] = statements.Count(x => (string)x["status"] == "reconciled")
            };
        }

        static string status(BankRecoStatement s)
            => s.Txns.Count > 0 && s.Txns.All(t => s.Cleared.Contains((string)t["txn_id"])) ? "reconciled" : "in_progress";

        static string bankName(BankRecoStatement s) => ((string)s.Details?["bank_name"] ?? detail(s, "bank name", "bank")).Trim();

        /// <summary>The value of the first details line whose name holds one of the words ("Name: value" or "Name,value").</summary>
        static string detail(BankRecoStatement s, params string[] words)
        {
            foreach (string word in words)
                foreach (var row in s.Top)
                {
                    string first = row.Count > 0 ? row[0] : "";
                    int colon = first.IndexOf(':');
                    string name = colon >= 0 ? first.Substring(0, colon) : first;
                    if (name.IndexOf(word, StringComparison.OrdinalIgnoreCase) < 0) continue;
                    string value = colon >= 0 ? first.Substring(colon + 1) : "";
                    if (value.Trim().Length == 0) value = string.Join(" ", row.Skip(1).Where(c => c.Length > 0));
                    return value.Trim();
                }
            return "";
        }

        /// <summary>The mapping guessed from the column names: each field the first free column holding one of its words.</summary>
        static List<JObject> guess(BankRecoStatement s)
        {
            var used = new HashSet<int>();
            var result = new List<JObject>();
            foreach (var f in fields)
            {
                int col = -1;
                for (int i = 0; i < s.Columns.Count && col < 0; i++)
                    if (!used.Contains(i) && f.Words.Any(w => s.Columns[i].IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)) col = i;
                if (col >= 0) used.Add(col);
                result.Add(new JObject { ["field_name"] = f.Name, ["field_key"] = f.Key, ["possible"] = col >= 0 ? s.Columns[col] : null });
            }
            return result;
        }

        /// <summary>The column index of each field the mapping names a column of the statement for.</summary>
        static Dictionary<string, int> columnsOf(BankRecoStatement s, IEnumerable<JObject> mappings)
        {
            var result = new Dictionary<string, int>();
            foreach (var m in mappings)
            {
                int col = s.Columns.FindIndex(c => c.Length > 0 && string.Equals(c, ((string)m["possible"] ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
                if (col >= 0 && !string.IsNullOrEmpty((string)m["field_key"])) result[(string)m["field_key"]] = col;
            }
            return result;
        }

        static string cell(List<string> row, Dictionary<string, int> cols, string key)
            => cols.TryGetValue(key, out int c) && c < row.Count ? row[c] : "";

        /// <summary>One statement row read with the mapping (dates as yyyy-MM-dd, amounts as numbers, null when none).</summary>
        static JObject read(List<string> row, Dictionary<string, int> cols)
        {
            string day(string key) => date(cell(row, cols, key))?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            decimal? money(string key)
            {
                string t = new string(cell(row, cols, key).Where(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
                return decimal.TryParse(t, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal v) && v != 0 ? Math.Abs(v) : (decimal?)null;
            }
            return new JObject
            {
                ["transaction_date"] = day("transaction_date"), ["value_date"] = day("value_date"),
                ["narration"] = cell(row, cols, "narration"), ["chq_ref_no"] = cell(row, cols, "chq_ref_no"),
                ["deposit"] = money("deposit"), ["withdrawl"] = money("withdrawl"), ["closing_balance"] = money("closing_balance")
            };
        }

        static DateTime? date(string text)
            => DateTime.TryParseExact((text ?? "").Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : (DateTime?)null;

        static List<List<string>> readCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            void endRow()
            {
                row.Add(cell.ToString().Trim());
                cell.Clear();
                if (row.Any(c => c.Length > 0)) rows.Add(row);
                row = new List<string>();
            }
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString().Trim()); cell.Clear(); }
                else if (c == '\n') endRow();
                else if (c != '\r') cell.Append(c);
            }
            endRow();
            return rows;
        }

        static long key(JObject v) => (long?)v["vch_primary_key"] ?? 0;
        static decimal amount(JObject t) => ((decimal?)t["deposit"] ?? 0) + ((decimal?)t["withdrawl"] ?? 0);

        /// <summary>Same direction (a receipt for a deposit, a payment for a withdrawal) and same amount.</summary>
        static bool fits(JObject txn, JObject vch)
            => string.Equals((string)vch["vch_type"], ((decimal?)txn["deposit"] ?? 0) > 0 ? "receipt" : "payment", StringComparison.OrdinalIgnoreCase)
               && Math.Round((decimal?)vch["amount"] ?? -1, 2) == Math.Round(amount(txn), 2);

        static int daysApart(JObject txn, JObject vch)
            => date((string)vch["vch_date"]) is DateTime v && date((string)txn["transaction_date"]) is DateTime d ? Math.Abs((d - v).Days) : int.MaxValue;

        static IEnumerable<JObject> unmatched(BankRecoStatement s) => s.Vouchers.Values.Where(v => !s.Matches.ContainsValue(key(v)));

        static List<JObject> suggested(BankRecoStatement s, JObject txn)
            => unmatched(s).Where(v => fits(txn, v)).OrderBy(v => daysApart(txn, v)).ThenBy(key).ToList();

        /// <summary>Matches the transaction to the voucher, taking the voucher off any other transaction.</summary>
        static void match(BankRecoStatement s, string txnId, long vchKey)
        {
            foreach (var other in s.Matches.Where(m => m.Value == vchKey).Select(m => m.Key).ToList()) s.Matches.Remove(other);
            s.Matches[txnId] = vchKey;
        }
    }
}
