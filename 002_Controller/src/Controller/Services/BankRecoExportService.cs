using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Controller.DTOs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// Writes the vouchers the AI bank reconciliation sends to its service (BankRecoService.SyncVouchers): one JSON
    /// object per line (the service's field names), gzip-compressed, in a file under the temp folder.
    /// </summary>
    public static class BankRecoExportService
    {
        /// <summary>Writes the entries and gives the file's path.</summary>
        public static string WriteNdjsonGz(IEnumerable<UnreconciledEntryDTO> entries, string bankName)
        {
            string folder = Path.Combine(Path.GetTempPath(), "BankReco");
            Directory.CreateDirectory(folder);
            string safeBank = new string((bankName ?? "").Where(char.IsLetterOrDigit).ToArray());
            string path = Path.Combine(folder, (safeBank.Length == 0 ? "bank" : safeBank) + "_"
                + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".ndjson.gz");
            using (var file = File.Create(path))
            using (var gz = new GZipStream(file, CompressionMode.Compress))
            using (var writer = new StreamWriter(gz, new UTF8Encoding(false)))
            {
                foreach (var e in entries ?? Enumerable.Empty<UnreconciledEntryDTO>())
                {
                    if (e == null) continue;
                    var line = new JObject
                    {
                        ["vch_id"] = e.VchId.ToString(CultureInfo.InvariantCulture),
                        ["vch_type"] = e.VchType ?? "",
                        ["vch_type_name"] = e.VchTypeName ?? "",
                        ["vch_date"] = e.VchDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                        ["party_name"] = e.PartyName ?? "",
                        ["reference_no"] = e.ReferenceNo ?? "",
                        ["amount"] = Math.Round(Math.Abs(e.Amount), 2),
                        ["narration"] = e.Narration ?? "",
                        ["bank_name"] = bankName ?? ""
                    };
                    writer.WriteLine(line.ToString(Formatting.None));
                }
            }
            return path;
        }
    }
}
