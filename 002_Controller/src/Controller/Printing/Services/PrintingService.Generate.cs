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
                Dictionary<string, string> data = voucherTags(invoice, titles.FirstOrDefault() ?? "");
                string outDir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(outDir)) Directory.CreateDirectory(outDir);

                if (outputType == PrintOutputType.Excel)
                    new ExcelRenderer { DocumentName = docName, CompanyName = data["COMPANY_NAME"] }.RenderToFile(data, path);
                else
                    writeStandardPdf(data, docName, path, titles);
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

        /// <summary>The voucher as the print module's tags: items (or, for an accounting voucher, its accounts) as
        /// ITEM_n_*, bill sundries as BS_n_*, and the header and totals.</summary>
        public static Dictionary<string, string> voucherTags(InvoiceDTO inv, string copyTitle)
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
            foreach (ItemDetail item in inv.ItemDets ?? new List<ItemDetail>())
            {
                n++;
                d["ITEM_" + n + "_SR_NO"] = n.ToString();
                d["ITEM_" + n + "_PRINT_NAME"] = item.ItemName ?? "";
                d["ITEM_" + n + "_QUANTITY"] = item.Qty.ToString("0.###", CultureInfo.InvariantCulture);
                d["ITEM_" + n + "_UNIT"] = item.UnitName ?? "";
                d["ITEM_" + n + "_PRICE"] = amt(item.Price);
                d["ITEM_" + n + "_AMOUNT"] = amt(item.Amt);
                itemTotal += item.Amt;
            }
            if (n == 0)
            {
                // An accounting voucher: its account rows stand in the body.
                foreach (AccDetail acc in inv.AccDets ?? new List<AccDetail>())
                {
                    n++;
                    d["ITEM_" + n + "_SR_NO"] = n.ToString();
                    d["ITEM_" + n + "_PRINT_NAME"] = acc.AccountName ?? "";
                    d["ITEM_" + n + "_AMOUNT"] = amt(acc.AmtMainCur);
                }
            }
            d["AMOUNT_SUB_TOTAL"] = amt(itemTotal);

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
        /// date and party, the body rows (S.N., description, qty, unit, price, amount; continued on new A4 pages),
        /// bill sundries, the grand total and the narration; once per copy title, each copy from a new page.</summary>
        public static void writeStandardPdf(Dictionary<string, string> d, string docName, string path, List<string> copyTitles)
        {
            ensureFonts();
            string copyTitle = "";
            string get(string key) => d.TryGetValue(key, out string v) ? v ?? "" : "";
            var title = new XFont("Arial", 14, XFontStyleEx.Bold);
            var bold = new XFont("Arial", 9, XFontStyleEx.Bold);
            var body = new XFont("Arial", 9, XFontStyleEx.Regular);
            const double left = 40, right = 555, line = 14;
            double[] colX = { left, left + 30, left + 280, left + 340, left + 390, left + 460, right }; // column edges
            string[] heads = { "S.N.", "Description", "Qty.", "Unit", "Price", "Amount" };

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
                    page.Width = XUnit.FromPoint(595);
                    page.Height = XUnit.FromPoint(842);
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
                    var rect = new XRect(colX[c] + 2, top + 1, colX[c + 1] - colX[c] - 4, line);
                    gr.DrawString(text ?? "", font, XBrushes.Black, rect, c >= 2 && c != 3 ? XStringFormats.TopRight : XStringFormats.TopLeft);
                }

                void ensureRoom(double need) { if (y + need > 800) newPage(); }

                foreach (string t in copyTitles == null || copyTitles.Count == 0 ? new List<string> { get("INVOICE_COPY_TYPE") } : copyTitles)
                {
                    copyTitle = t ?? "";
                    newPage();
                    for (int n = 1; d.ContainsKey("ITEM_" + n + "_PRINT_NAME"); n++)
                    {
                        ensureRoom(line);
                        string p = "ITEM_" + n + "_";
                        string[] cells = { get(p + "SR_NO"), get(p + "PRINT_NAME"), get(p + "QUANTITY"), get(p + "UNIT"), get(p + "PRICE"), get(p + "AMOUNT") };
                        for (int c = 0; c < cells.Length; c++) drawCell(g, cells[c], body, c, y);
                        y += line;
                    }
                    ensureRoom(line * 3);
                    g.DrawLine(XPens.Black, left, y, right, y);
                    y += 2;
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
                    if (get("NARRATION").Length > 0)
                    {
                        ensureRoom(line);
                        g.DrawString("Narration : " + get("NARRATION"), body, XBrushes.Black, left, y + 9);
                    }
                }
                g.Dispose();
                doc.Save(path);
            }
        }
    }
}
