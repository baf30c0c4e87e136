using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using CrossCutting.PrintModule.Excel_Printing;
using Domain.DTOs;
using Domain.Enums;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Snippets.Font;
using PdfSharp.Pdf;

namespace Controller.Printing.Services
{
    // Printing a voucher to a file (the report options' e-mail / PDF / Excel outputs, the Google Drive uploads):
    // the voucher is read through the invoice service, laid out as the print module's tag/value data (the tags
    // the Excel renderer reads: COMPANY_NAME, VCH/BILL_NO, ITEM_n_PRINT_NAME, AMOUNT_GRAND_TOTAL, ...) and written
    // as an Excel workbook (ExcelRenderer) or as a PDF in the standard layout (PDFsharp).
    public partial class PrintingService
    {
        /// <summary>
        /// Writes the voucher of the request to request.outputFilePath: an .xlsx for PrintOutputType.Excel, a PDF
        /// otherwise. The copy title printed is request.printTitle, else the copy title of request.copyTitleDTO for
        /// titleForNoOfCopies. formatFlagNotFound tells that the report has no print format saved (the standard
        /// layout is used). False with the reason in errorMsg when the voucher cannot be read or written.
        /// </summary>
        public bool generatePdf(ref PrintingRequestDTO request, PrintOutputType outputType, ref bool formatFlagNotFound, ref string errorMsg)
        {
            var titles = new List<string>();
            CopyTitleDTO copies = request.copyTitleDTO;
            if (copies != null && copies.noOfCopies > 1)
            {
                // Several copies in one document: each copy its own title (copy 1, 2, ...), or the one title
                // chosen for all copies (titleForNoOfCopies).
                for (int i = 1; i <= copies.noOfCopies; i++)
                    titles.Add(copyTitleOf(copies, copies.titleForNoOfCopies > 0 ? copies.titleForNoOfCopies : i));
            }
            else
                titles.Add(!string.IsNullOrEmpty(request.printTitle) ? request.printTitle : copyTitleOf(copies, request.titleForNoOfCopies));
            return generate(request, outputType, titles, request.outputFilePath, ref formatFlagNotFound, ref errorMsg);
        }

        /// <summary>
        /// Writes one PDF per copy title, each copy beside request.outputFilePath as "&lt;name&gt;_copyNN.pdf"
        /// (numbered from 01 in the given order), for combinePdf to merge in that order.
        /// </summary>
        public bool generatePdfForCopies(ref PrintingRequestDTO request, PrintOutputType outputType, ref bool formatFlagNotFound, ref string errorMsg, List<string> copyTitles)
        {
            string dir = Path.GetDirectoryName(request.outputFilePath) ?? "";
            string name = Path.GetFileNameWithoutExtension(request.outputFilePath);
            var titles = copyTitles != null && copyTitles.Count > 0 ? copyTitles : new List<string> { request.printTitle ?? "" };
            for (int i = 0; i < titles.Count; i++)
            {
                string path = Path.Combine(dir, name + "_copy" + (i + 1).ToString("00") + ".pdf");
                if (!generate(request, PrintOutputType.Pdf, new List<string> { titles[i] }, path, ref formatFlagNotFound, ref errorMsg))
                    return false;
            }
            return true;
        }

        private static string copyTitleOf(CopyTitleDTO titles, int copyNo)
        {
            if (titles == null) return "";
            switch (copyNo)
            {
                case 1: return string.IsNullOrEmpty(titles.title1) ? "Original Copy" : titles.title1;
                case 2: return string.IsNullOrEmpty(titles.title2) ? "Duplicate Copy" : titles.title2;
                case 3: return string.IsNullOrEmpty(titles.title3) ? "Triplicate Copy" : titles.title3;
                case 4: return string.IsNullOrEmpty(titles.title4) ? "Quadruplicate Copy" : titles.title4;
                default: return copyNo >= 5 ? (string.IsNullOrEmpty(titles.title5) ? "Extra Copy" : titles.title5) : "";
            }
        }

        private bool generate(PrintingRequestDTO request, PrintOutputType outputType, List<string> titles, string path,
            ref bool formatFlagNotFound, ref string errorMsg)
        {
            try
            {
                long vchCode = request.vchRequest?.vchCode ?? request.VchRequestDTO?.vchCode ?? 0;
                if (vchCode == 0) { errorMsg = "No voucher to print."; return false; }
                if (string.IsNullOrWhiteSpace(path)) { errorMsg = "No output file given."; return false; }

                int vchType = printRepository.getVchtypeFromVchCode((int)vchCode);
                InvoiceDTO invoice = new InvoiceService().getInvoiceByCode(vchCode, vchType);
                if (invoice == null) { errorMsg = "Voucher " + vchCode + " was not found."; return false; }
                formatFlagNotFound = !printRepository.checkIfStdFormatExisits(request.repId);

                string docName = CommonFnc.vchType2FullName(invoice.VchType == 0 ? vchType : invoice.VchType);
                bool ignored = false;
                StdConfigDTO design = loadStdConfigDTO(request.repId, ref ignored, false);
                int.TryParse(Convert.ToString((request.vchRequest ?? request.VchRequestDTO)?.sortOrderForAccEntries), out int accSortOrder);
                Dictionary<string, string> data = voucherTags(invoice, titles.FirstOrDefault() ?? "", CommonFnc.checkFaVchByRepId(request.repId), accSortOrder);
                if (design.ShowTaxSummary) addTaxSummary(data, invoice, loadTaxSummaryConfig());
                string outDir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(outDir)) Directory.CreateDirectory(outDir);

                if (outputType == PrintOutputType.Excel)
                    new ExcelRenderer { DocumentName = docName, CompanyName = data["COMPANY_NAME"] }.RenderToFile(data, path);
                else
                    writeStandardPdf(data, docName, path, titles, design, request.formatName);
                errorMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                CommonFnc.logErrorToFile("PrintingService.generatePdf", ex.Message, ex);
                return false;
            }
        }

        private static readonly object fontLock = new object();

        /// <summary>
        /// PDFsharp's fonts: the installed Windows fonts under Windows, and the fonts PDFsharp ships (Segoe WP) for a
        /// family that cannot be found there (or anywhere, off Windows).
        /// </summary>
        public static void ensureFonts()
        {
            lock (fontLock)
            {
                if (GlobalFontSettings.FontResolver != null || GlobalFontSettings.FallbackFontResolver != null) return;
                try
                {
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT) GlobalFontSettings.UseWindowsFontsUnderWindows = true;
                }
                catch (InvalidOperationException)
                {
                    // PDFsharp refuses the switch once it has resolved a font; the fonts it found then stay in use.
                }
                GlobalFontSettings.FallbackFontResolver = new FailsafeFontResolver();
            }
        }

        private static string amt(double value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>The voucher as the print module's tags: items (or, for an accounting voucher or the accounts
        /// voucher of an invoice, accountsVoucher, its accounts with Dr/Cr, debits first for accSortOrder 1 and
        /// credits first for 2) as ITEM_n_*, a stock journal's consumed items as CONSUMED_n_*, the taxable value and
        /// taxes as AMOUNT_TAXABLE and TAX_n_*, bill sundries as BS_n_*, and the header and totals.</summary>
        public static Dictionary<string, string> voucherTags(InvoiceDTO inv, string copyTitle, bool accountsVoucher = false, int accSortOrder = 0)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["COMPANY_NAME"] = CompSettings.CompanyName ?? "",
                ["COMPANY_PRINT_NAME"] = string.IsNullOrEmpty(CompSettings.CompanyPrintName) ? CompSettings.CompanyName ?? "" : CompSettings.CompanyPrintName,
                ["VCH/BILL_NO"] = inv.VchNo ?? "",
                ["VCH/BILL_DATE"] = inv.Date == DateTime.MinValue ? "" : inv.Date.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture),
                ["PARTY_NAME"] = inv.PartyName ?? "",
                ["INVOICE_COPY_TYPE"] = copyTitle ?? "",
                ["NARRATION"] = inv.Narration ?? "",
            };

            int n = 0;
            double itemTotal = 0;
            var items = inv.ItemDets ?? new List<ItemDetail>();
            var consumed = (inv.ItemEntries1 ?? new List<object>()).OfType<ItemDetail>().ToList();
            void itemRow(string prefix, int no, ItemDetail item)
            {
                d[prefix + no + "_SR_NO"] = no.ToString();
                d[prefix + no + "_PRINT_NAME"] = (item.ItemName ?? "") + (consumed.Count > 0 && !string.IsNullOrEmpty(item.ItemMCName) ? " [" + item.ItemMCName + "]" : "");
                d[prefix + no + "_QUANTITY"] = item.Qty.ToString("0.###", CultureInfo.InvariantCulture);
                d[prefix + no + "_UNIT"] = item.UnitName ?? "";
                d[prefix + no + "_PRICE"] = amt(item.Price);
                d[prefix + no + "_AMOUNT"] = amt(item.Amt);
            }
            if (!accountsVoucher || items.Count == 0)
            {
                foreach (ItemDetail item in items)
                {
                    itemRow("ITEM_", ++n, item);
                    itemTotal += item.Amt;
                }
                for (int c = 0; c < consumed.Count; c++) itemRow("CONSUMED_", c + 1, consumed[c]);
            }
            if (n == 0)
            {
                // An accounting voucher (or the accounts voucher of an invoice): its account rows stand in the body.
                d["BODY_ACCOUNTS"] = "1";
                var accs = (inv.AccDets ?? new List<AccDetail>()).ToList();
                if (accSortOrder == 1 || accSortOrder == 2)
                    accs = accs.OrderBy(a => a.AmountType == (accSortOrder == 1 ? VoucherConstants.DEBIT : VoucherConstants.CREDIT) ? 0 : 1).ToList();
                foreach (AccDetail acc in accs)
                {
                    n++;
                    d["ITEM_" + n + "_SR_NO"] = n.ToString();
                    d["ITEM_" + n + "_PRINT_NAME"] = acc.AccountName ?? "";
                    d["ITEM_" + n + "_UNIT"] = acc.AmountType == VoucherConstants.DEBIT ? "Dr" : acc.AmountType == VoucherConstants.CREDIT ? "Cr" : "";
                    d["ITEM_" + n + "_AMOUNT"] = amt(acc.AmtMainCur);
                }
            }
            d["AMOUNT_SUB_TOTAL"] = amt(itemTotal);

            if (d.ContainsKey("BODY_ACCOUNTS")) { d["AMOUNT_GRAND_TOTAL"] = amt(inv.NetAmt); return d; }
            // The taxable value and each tax: from the voucher's GST summary, else from its lines' tax.
            var gst = inv.VchGstSumAcc?.ItemGstDet ?? new List<ItemGstDetDTO>();
            var taxes = new List<(string Name, double Amount)>();
            double taxable;
            if (gst.Count > 0)
            {
                taxable = gst.Sum(g => g.TaxableAmt);
                double tax = gst.Sum(g => g.TaxAmt), tax1 = gst.Sum(g => g.TaxAmt1);
                if (tax1 != 0) { taxes.Add(("CGST", tax)); taxes.Add(("SGST", tax1)); }
                else taxes.Add(("IGST", tax));
            }
            else
            {
                taxable = items.Sum(i => i.Amt - i.STAmount);
                taxes.Add(("Tax", items.Sum(i => i.STAmount)));
            }
            if (taxes.Any(t => t.Amount != 0))
            {
                d["AMOUNT_TAXABLE"] = amt(taxable);
                int t = 0;
                foreach (var tax in taxes.Where(x => x.Amount != 0))
                {
                    t++;
                    d["TAX_" + t + "_NAME"] = tax.Name;
                    d["TAX_" + t + "_AMOUNT"] = amt(tax.Amount);
                }
            }

            int b = 0;
            foreach (BSDetail bs in inv.BSDetails ?? new List<BSDetail>())
            {
                b++;
                d["BS_" + b + "_NAME"] = bs.BSName ?? "";
                d["BS_" + b + "_AMOUNT"] = amt(bs.Amt);
            }
            d["AMOUNT_GRAND_TOTAL"] = amt(inv.NetAmt);
            return d;
        }

        /// <summary>The standard PDF layout of the voucher tags: company and document name, copy title, number,
        /// date and party, the body rows (S.N., description, qty, unit, price, amount, as the design's body layout sets them; an accounts body: account,
        /// Dr/Cr, amount; a stock journal's consumed items before its produced ones; continued on new pages), the
        /// taxable value and taxes, bill sundries, the grand total, the tax summary, the narration and the document design's
        /// declarations, terms, bank details, footer and signatory; once per copy title, each copy from a new page.
        /// The page is the format's (formatName): A5 for "A5 (Half Page)", 3 or 4 inches wide for the slips, else A4.</summary>
        public static void writeStandardPdf(Dictionary<string, string> d, string docName, string path, List<string> copyTitles, StdConfigDTO design = null, string formatName = null)
        {
            ensureFonts();
            string copyTitle = "";
            string get(string key) => d.TryGetValue(key, out string v) ? v ?? "" : "";
            string format = formatName ?? "";
            bool slip = format.IndexOf("3 inch", StringComparison.OrdinalIgnoreCase) >= 0 || format.IndexOf("4 inch", StringComparison.OrdinalIgnoreCase) >= 0;
            double pageW = format.IndexOf("A5", StringComparison.OrdinalIgnoreCase) >= 0 ? 420 : !slip ? 595 : format.IndexOf("3 inch", StringComparison.OrdinalIgnoreCase) >= 0 ? 216 : 288;
            double pageH = pageW == 420 ? 595 : 842;
            var title = new XFont("Arial", slip ? 10 : 14, XFontStyleEx.Bold);
            var bold = new XFont("Arial", slip ? 6 : 9, XFontStyleEx.Bold);
            var body = new XFont("Arial", slip ? 6 : 9, XFontStyleEx.Regular);
            var mono = new XFont("Courier New", slip ? 5 : 7, XFontStyleEx.Regular);
            double left = slip ? 8 : pageW == 420 ? 25 : 40, right = pageW - left, line = slip ? 10 : 14, bottom = pageH - 42;
            bool accounts = get("BODY_ACCOUNTS") == "1";
            string[] heads = accounts ? new[] { "S.N.", "Account", "", "Dr/Cr", "", "Amount" } : new[] { "S.N.", "Description", "Qty.", "Unit", "Price", "Amount" };
            int[] widths = { 30, 250, 60, 50, 70, 55 };
            // An item body takes the widths and captions of the design's body layout (Config_StdDoc3), a 0 width hiding its column.
            InvoiceCompInfoDTO layout = accounts ? null : design?.InvoiceCompInfo;
            if (layout != null && layout.SNLen + layout.ItemPrintNameLen + layout.ItemLen + layout.QtyLen + layout.UnitLen + layout.PriceLen + layout.AmountLen > 0)
            {
                bool printName = layout.ItemPrintNameLen > 0;
                widths = new[] { layout.SNLen, printName ? layout.ItemPrintNameLen : layout.ItemLen, layout.QtyLen, layout.UnitLen, layout.PriceLen, layout.AmountLen };
                heads = new[] { layout.SNStr, printName ? layout.ItemPrintNameStr : layout.ItemStr, layout.QtyStr, layout.UnitStr, layout.PriceStr, layout.AmountStr };
            }
            double total = widths.Sum(), edge = 0;
            double[] colX = new[] { 0.0 }.Concat(widths.Select(w => edge += w)).Select(x => left + x * (right - left) / total).ToArray(); // column edges

            using (var doc = new PdfDocument())
            {
                doc.Info.Title = docName;
                PdfPage page = null;
                XGraphics g = null;
                double y = 0;

                void newPage()
                {
                    g?.Dispose();
                    page = doc.AddPage();
                    page.Width = XUnit.FromPoint(pageW);
                    page.Height = XUnit.FromPoint(pageH);
                    g = XGraphics.FromPdfPage(page);
                    y = 40;
                    g.DrawString(get("COMPANY_PRINT_NAME"), title, XBrushes.Black, new XRect(left, y, right - left, 18), XStringFormats.TopCenter);
                    y += 20;
                    g.DrawString(docName + (copyTitle.Length > 0 ? "  (" + copyTitle + ")" : ""), bold, XBrushes.Black,
                        new XRect(left, y, right - left, line), XStringFormats.TopCenter);
                    y += line + 6;
                    g.DrawString("No. : " + get("VCH/BILL_NO"), body, XBrushes.Black, left, y + 9);
                    g.DrawString("Date : " + get("VCH/BILL_DATE"), body, XBrushes.Black, new XRect(left, y, right - left, line), XStringFormats.TopRight);
                    y += line;
                    if (get("PARTY_NAME").Length > 0) { g.DrawString("Party : " + get("PARTY_NAME"), body, XBrushes.Black, left, y + 9); y += line; }
                    y += 4;
                    g.DrawLine(XPens.Black, left, y, right, y);
                    for (int c = 0; c < heads.Length; c++) drawCell(g, heads[c], bold, c, y);
                    y += line;
                    g.DrawLine(XPens.Black, left, y, right, y);
                    y += 2;
                }

                void drawCell(XGraphics gr, string text, XFont font, int c, double top)
                {
                    if (colX[c + 1] - colX[c] < 1) return;
                    var rect = new XRect(colX[c] + 2, top + 1, colX[c + 1] - colX[c] - 4, line);
                    gr.DrawString(text ?? "", font, XBrushes.Black, rect, c >= 2 && c != 3 ? XStringFormats.TopRight : XStringFormats.TopLeft);
                }

                void ensureRoom(double need) { if (y + need > bottom) newPage(); }

                void bodyRows(string prefix, string heading)
                {
                    if (!d.ContainsKey(prefix + "1_PRINT_NAME")) return;
                    if (heading != null) { ensureRoom(line); drawCell(g, heading, bold, 1, y); y += line; }
                    for (int n = 1; d.ContainsKey(prefix + n + "_PRINT_NAME"); n++)
                    {
                        ensureRoom(line);
                        string p = prefix + n + "_";
                        string[] cells = { get(p + "SR_NO"), get(p + "PRINT_NAME"), get(p + "QUANTITY"), get(p + "UNIT"), get(p + "PRICE"), get(p + "AMOUNT") };
                        for (int c = 0; c < cells.Length; c++) drawCell(g, cells[c], body, c, y);
                        y += line;
                    }
                }

                void text(string value, XFont font)
                {
                    if (string.IsNullOrWhiteSpace(value)) return;
                    ensureRoom(line);
                    g.DrawString(value, font, XBrushes.Black, new XRect(left, y, right - left, line), XStringFormats.TopLeft);
                    y += line;
                }

                foreach (string t in copyTitles == null || copyTitles.Count == 0 ? new List<string> { get("INVOICE_COPY_TYPE") } : copyTitles)
                {
                    copyTitle = t ?? "";
                    newPage();
                    bool journal = d.ContainsKey("CONSUMED_1_PRINT_NAME");
                    bodyRows("CONSUMED_", "Items Consumed");
                    bodyRows("ITEM_", journal ? "Items Produced" : null);
                    ensureRoom(line * 3);
                    g.DrawLine(XPens.Black, left, y, right, y);
                    y += 2;
                    if (d.ContainsKey("AMOUNT_TAXABLE"))
                    {
                        ensureRoom(line);
                        drawCell(g, "Taxable Value", body, 1, y);
                        drawCell(g, get("AMOUNT_TAXABLE"), body, 5, y);
                        y += line;
                    }
                    for (int x = 1; d.ContainsKey("TAX_" + x + "_NAME"); x++)
                    {
                        ensureRoom(line);
                        drawCell(g, get("TAX_" + x + "_NAME"), body, 1, y);
                        drawCell(g, get("TAX_" + x + "_AMOUNT"), body, 5, y);
                        y += line;
                    }
                    for (int b = 1; d.ContainsKey("BS_" + b + "_NAME"); b++)
                    {
                        ensureRoom(line);
                        drawCell(g, get("BS_" + b + "_NAME"), body, 1, y);
                        drawCell(g, get("BS_" + b + "_AMOUNT"), body, 5, y);
                        y += line;
                    }
                    ensureRoom(line * 2);
                    drawCell(g, "Grand Total", bold, 1, y);
                    drawCell(g, get("AMOUNT_GRAND_TOTAL"), bold, 5, y);
                    y += line;
                    g.DrawLine(XPens.Black, left, y, right, y);
                    y += 6;
                    foreach (string summaryLine in (get("TAX_SUMMARY_WITH_HSN") + get("TAX_SUMMARY_WITH_MAINQTY") + get("TAX_SUMMARY_WITHOUT_HSN")).Split('\n'))
                        text(summaryLine, mono);
                    if (get("NARRATION").Length > 0) text("Narration : " + get("NARRATION"), body);
                    if (design == null) continue;
                    text(design.Declaration1, body);
                    text(design.Declaration2, body);
                    var terms = new[] { design.Terms1, design.Terms2, design.Terms3, design.Terms4, design.Terms5 }.Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                    if (terms.Count > 0) text("Terms & Conditions", bold);
                    foreach (string term in terms) text(term, body);
                    if (!string.IsNullOrWhiteSpace(design.BankDetails)) text("Bank Details : " + design.BankDetails, body);
                    text(design.Footer, body);
                    if (!string.IsNullOrWhiteSpace(design.SignatoryFor))
                    {
                        y += line;
                        ensureRoom(line * 3);
                        g.DrawString("for " + design.SignatoryFor, bold, XBrushes.Black, new XRect(left, y, right - left, line), XStringFormats.TopRight);
                        y += line * 2;
                        g.DrawString("Authorised Signatory", body, XBrushes.Black, new XRect(left, y, right - left, line), XStringFormats.TopRight);
                        y += line;
                    }
                }
                g.Dispose();
                doc.Save(path);
            }
        }
    }
}
