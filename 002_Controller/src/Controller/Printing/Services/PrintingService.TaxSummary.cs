using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json.Linq;

namespace Controller.Printing.Services
{
    // The tax summary of a printed voucher: the tax summary print configuration (Config_GSTSum) keeps each column's width
    // and caption ("HsnLength"/"HsnCaption", ... as the screen names them), and the summary is the fixed-width text the print
    // module's renderers read under the TAX_SUMMARY_* tags.
    public partial class PrintingService
    {
        public string loadTaxSummaryConfig() => printRepository.getTaxSummaryConfigJson();

        public void saveTaxSummaryConfig(string json) => printRepository.saveTaxSummaryConfigJson(json);

        /// <summary>
        /// Adds the voucher's GST summary as its tax summary tag: a caption line, one line per HSN (when the HSN column
        /// is shown) and rate, and a total line, in the columns the configuration gives a width (HSN, GST rate, main and
        /// alternate quantity with their UQC, taxable amount, CGST and SGST rate and amount, or IGST's on a voucher taxed
        /// as IGST, cess, additional cess), each cut or padded to its width. Nothing without a configured column or GST summary.
        /// </summary>
        public static void addTaxSummary(Dictionary<string, string> d, InvoiceDTO inv, string configJson)
        {
            List<ItemGstDetDTO> gst = inv.VchGstSumAcc?.ItemGstDet ?? new List<ItemGstDetDTO>();
            if (string.IsNullOrWhiteSpace(configJson) || gst.Count == 0) return;
            JObject cfg = JObject.Parse(configJson);
            string[] taxCols = gst.All(g => g.TaxAmt1 == 0) ? new[] { "IgstRate", "IgstAmt" } : new[] { "CgstRate", "CgstAmt", "SgstRate", "SgstAmt" };
            var cols = new[] { "Hsn", "GstRate", "MainQty", "MainUqc", "AltQty", "AltUqc", "TaxableAmt" }.Concat(taxCols).Concat(new[] { "Cess", "AddCess" })
                .Select(n => (Name: n, Width: (int?)cfg[n + "Length"] ?? 0)).Where(c => c.Width > 0).ToList();
            if (cols.Count == 0) return;
            bool hsn = cols[0].Name == "Hsn";
            string line(Func<string, string> cell) => string.Join(" ", cols.Select(c =>
            {
                string v = cell(c.Name) ?? "";
                v = v.Length > c.Width ? v.Substring(0, c.Width) : v;
                return c.Name == "Hsn" || c.Name.EndsWith("Uqc") ? v.PadRight(c.Width) : v.PadLeft(c.Width);
            }).ToArray()).TrimEnd();
            string value(string name, List<ItemGstDetDTO> rows, bool total)
            {
                string sum(Func<ItemGstDetDTO, double> f) => rows.Sum(f).ToString(name.EndsWith("Qty") ? "0.###" : "0.00", CultureInfo.InvariantCulture);
                string rate(double r) => total ? "" : r.ToString("0.##", CultureInfo.InvariantCulture) + "%";
                ItemGstDetDTO first = rows[0];
                switch (name)
                {
                    case "Hsn": return total ? "Total" : first.HSNCode;
                    case "GstRate": return rate(first.TaxPercent + first.TaxPercent1);
                    case "MainQty": return sum(g => g.ItemMainQty);
                    case "MainUqc": return total ? "" : first.tmpMainUQC ?? first.UnitName;
                    case "AltQty": return sum(g => g.ItemAltQty);
                    case "AltUqc": return total ? "" : first.tmpAltUQC;
                    case "TaxableAmt": return sum(g => g.TaxableAmt);
                    case "CgstRate": case "IgstRate": return rate(first.TaxPercent);
                    case "SgstRate": return rate(first.TaxPercent1);
                    case "CgstAmt": case "IgstAmt": return sum(g => g.TaxAmt);
                    case "SgstAmt": return sum(g => g.TaxAmt1);
                    case "Cess": return sum(g => g.SchgAmt);
                    default: return sum(g => g.AddSchgAmt);
                }
            }
            var lines = new List<string> { line(n => (string)cfg[n + "Caption"]) };
            foreach (var grp in gst.GroupBy(g => (hsn ? g.HSNCode ?? "" : "", g.TaxPercent + g.TaxPercent1)))
                lines.Add(line(n => value(n, grp.ToList(), false)));
            lines.Add(line(n => value(n, gst, true)));
            d[hsn ? "TAX_SUMMARY_WITH_HSN" : cols.Any(c => c.Name == "MainQty") ? "TAX_SUMMARY_WITH_MAINQTY" : "TAX_SUMMARY_WITHOUT_HSN"] = string.Join("\n", lines);
        }
    }
}
