using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using CrossCutting;
using CrossCutting.PrintModule.Excel_Printing;
using Xunit;

namespace Tests.CrossCutting
{
    public class PrintTests
    {
        [Fact]
        public void ExcelInvoiceIsWrittenAndReadsBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "cc-invoice-" + System.Guid.NewGuid() + ".xlsx");
            try
            {
                var data = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
                {
                    ["GSTIN"] = "27ABCDE1234F1Z5",
                    ["COMPANY_NAME"] = "Acme Traders",
                };
                new ExcelRenderer { DocumentName = "TAX INVOICE" }.RenderToFile(data, path);

                using (var wb = new XLWorkbook(path))
                {
                    var texts = wb.Worksheet("Invoice").CellsUsed().Select(c => c.GetString()).ToList();
                    Assert.Contains("GSTIN : 27ABCDE1234F1Z5", texts);
                    Assert.Contains(texts, t => t.Contains("Acme Traders"));
                }
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void PdfCheckCountsPagesAndCallsUnreadableFilesCorrupt()
        {
            string pdf = Path.Combine(Path.GetTempPath(), "cc-" + System.Guid.NewGuid() + ".pdf");
            string junk = pdf + ".junk.pdf";
            try
            {
                using (var doc = new PdfSharp.Pdf.PdfDocument())
                {
                    doc.AddPage();
                    doc.AddPage();
                    doc.Save(pdf);
                }
                File.WriteAllText(junk, "%PDF-1.4 this is not a pdf");

                var ok = FileValidator.InspectPdf(pdf);
                Assert.Equal(PdfCheckStatus.Ok, ok.Status);
                Assert.Equal(2, ok.PageCount);
                Assert.Equal(PdfCheckStatus.Corrupt, FileValidator.InspectPdf(junk).Status);
                Assert.Equal(-1, FileValidator.GetPdfPageCount(pdf + ".missing"));
            }
            finally { File.Delete(pdf); File.Delete(junk); }
        }
    }
}
