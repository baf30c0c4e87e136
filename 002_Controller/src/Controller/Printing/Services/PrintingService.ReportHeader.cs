using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PdfSharp.Drawing;

namespace Controller.Printing.Services
{
    // The header or footer section of a report format as the report header screen enters it (field name -> value).
    public partial class PrintingService
    {
        private static string reportHeaderKey(int repSubId, string formatName) => (formatName ?? "").Trim().ToUpperInvariant() + "|" + repSubId;

        private Dictionary<string, Dictionary<string, string>> reportHeaders(int repId)
        {
            string json = printRepository.getReportHeaderJson(repId);
            return (string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json))
                ?? new Dictionary<string, Dictionary<string, string>>();
        }

        /// <summary>The saved section (repSubId) of the report's format; empty when none is saved.</summary>
        public Dictionary<string, string> loadReportHeader(int repId, int repSubId, string formatName)
            => reportHeaders(repId).TryGetValue(reportHeaderKey(repSubId, formatName), out var values) ? values : new Dictionary<string, string>();

        /// <summary>
        /// The report header as the report header screen saves it for the reports (report 0): the text lines of a first
        /// or continued page, portrait or landscape, at most the lines set for that page; colorCode its colour (red in
        /// the low byte, then green and blue).
        /// </summary>
        public List<string> reportHeaderLines(bool firstPage, bool landscape, out int colorCode)
            => reportHeaderLines(loadReportHeader(0, 0, ""), firstPage, landscape, out colorCode);

        /// <summary>The text lines and colour of a page of a header given by the report header screen's values (saved or being entered).</summary>
        private static List<string> reportHeaderLines(Dictionary<string, string> saved, bool firstPage, bool landscape, out int colorCode)
        {
            string page = (firstPage ? "FirstPage" : "ContinuousPage") + (landscape ? "Landscape" : "Portrait");
            colorCode = saved.TryGetValue("ColorCode", out string colour) && int.TryParse(colour, out int code) ? code : 0;
            int count = saved.TryGetValue("Lines" + page, out string lines) && int.TryParse(lines, out int n) ? n : int.MaxValue;
            string text = saved.TryGetValue(page, out string t) ? (t ?? "").TrimEnd() : "";
            return text.Length == 0 ? new List<string>() : text.Replace("\r\n", "\n").Split('\n').Take(count).ToList();
        }

        /// <summary>
        /// Draws the report header lines of the page (the saved header's, or header's when given) centred across width
        /// from y down; gives the y below them.
        /// </summary>
        public double drawReportHeader(XGraphics gfx, XFont font, double x, double y, double width, bool firstPage, bool landscape, Dictionary<string, string> header = null)
        {
            List<string> lines = reportHeaderLines(header ?? loadReportHeader(0, 0, ""), firstPage, landscape, out int colorCode);
            var brush = new XSolidBrush(XColor.FromArgb(colorCode & 0xFF, colorCode >> 8 & 0xFF, colorCode >> 16 & 0xFF));
            foreach (string line in lines)
            {
                gfx.DrawString(line, font, brush, new XRect(x, y, width, font.Height), XStringFormats.TopCenter);
                y += font.Height;
            }
            return y;
        }

        public void saveReportHeader(int repId, int repSubId, string formatName, Dictionary<string, string> values)
        {
            var all = reportHeaders(repId);
            all[reportHeaderKey(repSubId, formatName)] = values ?? new Dictionary<string, string>();
            printRepository.saveReportHeaderJson(repId, JsonConvert.SerializeObject(all));
        }
    }
}
