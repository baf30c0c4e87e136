using System;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Controller.Registry;
using Domain.Entities;
using Domain.Enums;
using Infrastructure.Repositories.EF;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Printing
{
    /// <summary>A saved voucher printed to a file as the report options do it (PrintingService.generatePdf over the repositories).</summary>
    [Collection("Controller.ServiceRegistry")]
    public class VoucherPrintTests
    {
        [Fact]
        public void ASavedVoucherIsWrittenAsPdfAndExcel_AndAMissingOneIsReported()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 20, MasterType = 6, Name = "Pen Blue" });
            db.Master1Set.Add(new Master1Entity { Code = 30, MasterType = 2, Name = "Ravi Traders" });
            db.Tran1Set.Add(new Tran1Entity { VchCode = 5, VchType = 9, VchNo = "S/5", Date = new DateTime(2026, 4, 5), MasterCode1 = 30, VchAmtBaseCur = 500 });
            db.Tran2Set.Add(new Tran2Entity { VchCode = 5, SrNo = 1, RecType = 2, MasterCode1 = 20, Value1 = -10, Value2 = 50, Value3 = -500 });
            ServiceRegistry.Register<IInvoiceRepository>(new InvoiceRepository(db));
            var printing = new PrintingService(new PrintRepository(db));
            string dir = Path.Combine(Path.GetTempPath(), "pd2-vchprint-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var request = new PrintingRequestDTO { repId = 1, vchRequest = new VchRequestDTO { vchCode = 5 }, outputFilePath = Path.Combine(dir, "S-5.pdf"), printTitle = "Original Copy" };
                bool formatNotFound = false;
                string error = null;
                Assert.True(printing.generatePdf(ref request, PrintOutputType.Pdf, ref formatNotFound, ref error), error);
                Assert.True(formatNotFound);
                using (PdfDocument doc = PdfReader.Open(request.outputFilePath, PdfDocumentOpenMode.Import))
                    Assert.Equal(1, doc.PageCount);

                request.outputFilePath = Path.Combine(dir, "S-5.xlsx");
                Assert.True(printing.generatePdf(ref request, PrintOutputType.Excel, ref formatNotFound, ref error), error);
                using (var wb = new XLWorkbook(request.outputFilePath))
                {
                    var texts = wb.Worksheet("Invoice").CellsUsed().Select(c => c.GetString()).ToList();
                    Assert.Contains(texts, t => t.Contains("Pen Blue"));
                    Assert.Contains(texts, t => t.Contains("Ravi Traders"));
                }

                request.vchRequest.vchCode = 99;
                Assert.False(printing.generatePdf(ref request, PrintOutputType.Pdf, ref formatNotFound, ref error));
                Assert.Contains("99", error);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
