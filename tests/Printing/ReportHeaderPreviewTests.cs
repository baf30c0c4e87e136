// The report header screen's Preview (frmConfigPrintReportsViewModel.Preview) draws the header being entered, not yet
// saved, onto the format preview PDF that PrintPreviewPage shows.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.Printing.Services;
using Infrastructure.Repositories.EF;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Printing
{
    public class ReportHeaderPreviewTests
    {
        [Fact]
        public void PreviewShowsTheHeaderBeingEntered()
        {
            var print = new PrintingService(new PrintRepository(new InMemoryMasterDbContext()));
            print.saveReportHeader(0, 0, "", new Dictionary<string, string> { ["FirstPagePortrait"] = "Saved Header" });
            string path = Path.Combine(Path.GetTempPath(), "header-preview-" + System.Guid.NewGuid().ToString("N") + ".pdf");
            string err = "";
            Assert.True(print.generateFormatPreviewPdf(0, "", "", path, ref err, new Dictionary<string, string>
            {
                ["FirstPagePortrait"] = "Ravi Traders\r\nMG Road, Pune", ["LinesFirstPagePortrait"] = "3", ["ColorCode"] = "255"
            }), err);
            try
            {
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    var texts = ContentReader.ReadContent(doc.Pages[0]).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ")
                        .SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value).ToList();
                    Assert.Equal(new[] { "Ravi Traders", "MG Road, Pune" }, texts.Take(2));
                    Assert.DoesNotContain("Saved Header", texts);
                }
            }
            finally { File.Delete(path); }
        }
    }
}
