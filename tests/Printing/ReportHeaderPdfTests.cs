// The report header saved by the report header screen (frmConfigPrintReports, its field names) heads the report
// grid's PDF pages as ReportGridView.writePdf draws them: the first page's lines (no more than its line count), then
// the continued pages' lines.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Printing.Services;
using Infrastructure.Repositories.EF;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Printing
{
    public class ReportHeaderPdfTests
    {
        [Fact]
        public void ReportPdfPagesCarryTheSavedHeaderLines()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            print.saveReportHeader(0, 0, "", new Dictionary<string, string>
            {
                ["FirstPageLandscape"] = "Ravi Traders\r\nMG Road, Pune\r\nGSTIN 27AAAPL1234C1Z5\r\nPhone 2020", ["LinesFirstPageLandscape"] = "3",
                ["ContinuousPageLandscape"] = "Ravi Traders (contd.)", ["LinesContinuousPageLandscape"] = "1",
                ["FirstPagePortrait"] = "Portrait only", ["ColorCode"] = "255"
            });

            string path = Path.Combine(Path.GetTempPath(), "report-header-" + System.Guid.NewGuid().ToString("N") + ".pdf");
            PrintingService.ensureFonts();
            using (var doc = new PdfDocument())
            {
                var font = new XFont("Arial", 8, XFontStyleEx.Regular);
                for (int n = 0; n < 2; n++)
                {
                    PdfPage page = doc.AddPage();
                    page.Orientation = PdfSharp.PageOrientation.Landscape;
                    using (XGraphics gfx = XGraphics.FromPdfPage(page))
                        Assert.True(print.drawReportHeader(gfx, font, 20, 20, page.Width.Point - 40, doc.PageCount == 1, true) > 20);
                }
                doc.Save(path);
            }
            try
            {
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    List<string> texts(int page) => ContentReader.ReadContent(doc.Pages[page]).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ")
                        .SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value).ToList();
                    Assert.Equal(new[] { "Ravi Traders", "MG Road, Pune", "GSTIN 27AAAPL1234C1Z5" }, texts(0));
                    Assert.Equal(new[] { "Ravi Traders (contd.)" }, texts(1));
                }
            }
            finally { File.Delete(path); }
        }
    }
}
