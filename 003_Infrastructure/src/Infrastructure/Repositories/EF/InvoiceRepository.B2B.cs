using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Infrastructure.Repositories.EF
{
    public partial class InvoiceRepository
    {
        /// <summary>EntryType of a GSTR-2A file among the GST return files (GSTRepository.Returns.cs).</summary>
        private const short GSTR2A_FILE = 135;

        /// <summary>
        /// The original invoice of a debit/credit note on a purchase that the books lack: the party's
        /// (by its GSTIN) invoice invoiceNo in the B2B part of a GSTR-2A file downloaded or saved, the
        /// latest file first; invoiceDate gets its date. The file's invoices carry no HSN/SAC or unit, so
        /// hsnCode and unitName stay as given, and no series, so seriesName picks nothing.
        /// </summary>
        public bool purchaseVchnoExistInB2b(string seriesName, long partyCode, string invoiceNo, ref string hsnCode, ref string unitName, ref DateTime invoiceDate)
        {
            string gstin = (new AccountRepository(oDbcontext).getGSTINForPartyCode(partyCode) ?? "").Trim(), key = (invoiceNo ?? "").Trim();
            if (gstin.Length == 0 || key.Length == 0) return false;
            bool same(JToken value, string wanted) => string.Equals(((string)value ?? "").Trim(), wanted, StringComparison.OrdinalIgnoreCase);
            foreach (string file in oDbcontext.GSTR2AInfoSet.Where(f => f.EntryType == GSTR2A_FILE).OrderByDescending(f => f.CreatedOn).Select(f => f.DestRef).ToList())
            {
                JObject data;
                try { data = JObject.Parse(file ?? ""); }
                catch (JsonReaderException) { continue; }
                var found = (data["b2b"] as JArray ?? new JArray()).Where(p => same(p["ctin"], gstin))
                    .SelectMany(p => p["inv"] as JArray ?? new JArray()).FirstOrDefault(i => same(i["inum"], key));
                if (found == null) continue;
                DateTime.TryParseExact((string)found["idt"], "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out invoiceDate);
                return true;
            }
            return false;
        }
    }
}
