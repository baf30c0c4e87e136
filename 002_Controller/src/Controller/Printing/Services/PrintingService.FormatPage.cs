using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Domain.Entities;
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Controller.Printing.Services
{
    // One print format's own page (a format of the register, import and letter format screen): its page setup, kept
    // in the format's page-settings record (the record createNewPRFormat adds with the format, the values as JSON in
    // its ScriptLine), and a preview of the format.
    public partial class PrintingService
    {
        /// <summary>The saved page setup of the report's format; empty when none is saved.</summary>
        public Dictionary<string, string> loadPageSetup(int repId, string formatName)
        {
            string json = printRepository.getPageSettings((short)repId, formatName)?.ScriptLine;
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(json)) ?? new Dictionary<string, string>();
        }

        /// <summary>Keeps the page setup in the format's page-settings record (added when the format has none); false for a blank name.</summary>
        public bool savePageSetup(int repId, string formatName, Dictionary<string, string> values)
        {
            PrinterRepsEntity stored = printRepository.getPageSettings((short)repId, formatName);
            PrinterRepsEntity record = stored ?? new PrinterRepsEntity { ReportId = (short)repId, ReportName = (formatName ?? "").Trim() };
            record.ScriptLine = JsonConvert.SerializeObject(values ?? new Dictionary<string, string>());
            return printRepository.savePageSettings(record, stored == null);
        }

        /// <summary>
        /// Writes a preview of the report's format to path (an A4 PDF): the report header lines the reports print,
        /// the title, and the format's columns (its report lines, each as wide as its saved width) over an empty body.
        /// header, when given, is drawn in place of the saved header (a header being entered on the report header screen).
        /// False with the reason in errorMsg when it cannot be written.
        /// </summary>
        public bool generateFormatPreviewPdf(int repId, string formatName, string title, string path, ref string errorMsg, Dictionary<string, string> header = null)
        {
            try
            {
                ensureFonts();
                List<PrinterRepsEntity> columns = printRepository.readPrFormat(repId, 0, formatName, false);
                double total = columns.Sum(c => (double)Math.Max(1, (int)(c.Setting01 ?? 10)));
                var heading = new XFont("Arial", 14, XFontStyleEx.Bold);
                var body = new XFont("Arial", 9, XFontStyleEx.Regular);
                double left = 40, width = 515, row = 16;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                using (var doc = new PdfDocument())
                {
                    doc.Info.Title = title;
                    PdfPage page = doc.AddPage();
                    page.Width = XUnit.FromPoint(595);
                    page.Height = XUnit.FromPoint(842);
                    using (XGraphics g = XGraphics.FromPdfPage(page))
                    {
                        double y = drawReportHeader(g, body, left, 40, width, true, false, header);
                        g.DrawString(title ?? "", heading, XBrushes.Black, new XRect(left, y, width, 18), XStringFormats.TopCenter);
                        y += 26;
                        double x = left;
                        foreach (PrinterRepsEntity c in columns)
                        {
                            double w = width * Math.Max(1, (int)(c.Setting01 ?? 10)) / total;
                            g.DrawRectangle(XPens.Black, x, y, w, row);
                            g.DrawString(c.ScriptLine ?? "", body, XBrushes.Black, new XRect(x + 2, y, w - 4, row), XStringFormats.CenterLeft);
                            x += w;
                        }
                        if (columns.Count > 0) g.DrawRectangle(XPens.Black, left, y + row, width, 842 - 60 - y - row);
                    }
                    doc.Save(path);
                }
                errorMsg = "";
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
        }
    }
}
