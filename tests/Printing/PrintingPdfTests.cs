using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.DTOs;
using Controller.Printing.Services;
using Domain.DTOs;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Tests.Printing
{
    /// <summary>The report options' document output: the voucher laid out as print tags, the standard PDF layout,
    /// merging the copies and the digital-signature step.</summary>
    public class PrintingPdfTests
    {
        private static string newDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "pd2-print-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static void blankPdf(string path, double width)
        {
            using (var doc = new PdfDocument())
            {
                PdfPage page = doc.AddPage();
                page.Width = PdfSharp.Drawing.XUnit.FromPoint(width);
                doc.Save(path);
            }
        }

        [Fact]
        public void CombinePdf_MergesTheCopiesInNameOrderIntoTheTargetOnly()
        {
            string dir = newDir();
            try
            {
                blankPdf(Path.Combine(dir, "inv_copy02.pdf"), 200);
                blankPdf(Path.Combine(dir, "inv_copy01.pdf"), 100);
                blankPdf(Path.Combine(dir, "combined.pdf"), 300); // an earlier result: replaced, not merged

                PrintingService.combinePdf(dir, "combined.pdf");

                using (PdfDocument merged = PdfReader.Open(Path.Combine(dir, "combined.pdf"), PdfDocumentOpenMode.Import))
                    Assert.Equal(new[] { 100.0, 200.0 }, merged.Pages.Cast<PdfPage>().Select(p => Math.Round(p.Width.Point)).ToArray());
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void VoucherTags_ItemsFormTheBody_AndAnAccountingVoucherPrintsItsAccounts()
        {
            var sale = new InvoiceDTO { VchNo = "S/12", Date = new DateTime(2026, 4, 5), PartyName = "Ravi Traders", NetAmt = 590 };
            sale.ItemDets.Add(new ItemDetail { ItemName = "Pen", Qty = 10, UnitName = "Pcs", Price = 50, Amt = 500 });
            sale.AccDets.Add(new AccDetail { AccountName = "Sales", AmtMainCur = 500 });
            sale.BSDetails.Add(new BSDetail { BSName = "GST", Amt = 90 });
            var tags = PrintingService.voucherTags(sale, "Original Copy");
            Assert.Equal("Pen", tags["ITEM_1_PRINT_NAME"]);
            Assert.False(tags.ContainsKey("ITEM_2_PRINT_NAME"));
            Assert.Equal("05-04-2026", tags["VCH/BILL_DATE"]);
            Assert.Equal("500.00", tags["AMOUNT_SUB_TOTAL"]);
            Assert.Equal("GST", tags["BS_1_NAME"]);
            Assert.Equal("590.00", tags["AMOUNT_GRAND_TOTAL"]);

            var receipt = new InvoiceDTO { VchNo = "R/3", NetAmt = 1000 };
            receipt.AccDets.Add(new AccDetail { AccountName = "Cash", AmtMainCur = 1000 });
            receipt.AccDets.Add(new AccDetail { AccountName = "Ravi Traders", AmtMainCur = -1000 });
            var rTags = PrintingService.voucherTags(receipt, "");
            Assert.Equal("Cash", rTags["ITEM_1_PRINT_NAME"]);
            Assert.Equal("-1000.00", rTags["ITEM_2_AMOUNT"]);
        }

        [Fact]
        public void StandardPdf_PrintsEachCopyFromANewPageAndContinuesLongBodies()
        {
            string dir = newDir();
            try
            {
                var inv = new InvoiceDTO { VchNo = "S/1", NetAmt = 80 };
                for (int i = 1; i <= 80; i++) inv.ItemDets.Add(new ItemDetail { ItemName = "Item " + i, Qty = 1, Price = 1, Amt = 1 });
                var tags = PrintingService.voucherTags(inv, "");
                string path = Path.Combine(dir, "sale.pdf");

                PrintingService.writeStandardPdf(tags, "Sales", path, new List<string> { "Original Copy", "Duplicate Copy" });

                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.True(doc.PageCount >= 4, "80 rows need two A4 pages per copy, two copies: " + doc.PageCount);
                    Assert.Equal(0, doc.PageCount % 2);
                }
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void SignPdf_LeavesTheFileAloneUnlessAsked_AndNamesAMissingCertificate()
        {
            string dir = newDir();
            try
            {
                string path = Path.Combine(dir, "doc.pdf");
                blankPdf(path, 100);
                byte[] before = File.ReadAllBytes(path);

                PrintingService.SignPdfIfRequested(path, new DSCRequestDTO { printDSC = false, dscCertName = "Nobody" });
                PrintingService.SignPdfIfRequested(path, null);
                Assert.Equal(before, File.ReadAllBytes(path));

                string name = "No Such DSC " + Guid.NewGuid();
                var ex = Assert.Throws<InvalidOperationException>(() =>
                    PrintingService.SignPdfIfRequested(path, new DSCRequestDTO { printDSC = true, dscCertName = name }));
                Assert.Contains(name, ex.Message);
                Assert.Equal(before, File.ReadAllBytes(path));
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
