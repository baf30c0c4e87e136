using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Printing.Services;
using Domain.DTOs;
using Domain.Enums;
using Infrastructure.Repositories.EF;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Tests.Vouchers;
using Xunit;

namespace Tests.Printing
{
    /// <summary>Saved vouchers printed as the report options print them (PrintingService.generatePdf), read back as the PDF's text.</summary>
    [Collection("ContextFactory")]
    public class VoucherDocumentTests : VoucherTestData
    {
        private static readonly DateTime day = new DateTime(2025, 6, 10);
        private readonly PrintingService printing;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pd2-vchdoc-" + Guid.NewGuid().ToString("N"));

        public VoucherDocumentTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            printing = new PrintingService(new PrintRepository(db));
            db.master(10, 2, "Cash");
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(21, 6, "Ink");
            db.master(30, 11, "Main Store");
            db.master(31, 11, "Godown 2");
            Directory.CreateDirectory(dir);
        }

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(dir, true);
        }

        private (string Text, double Width, double Height) print(long vchCode, int repId, string format = "STANDARD")
        {
            var request = new PrintingRequestDTO { repId = (short)repId, formatName = format, vchRequest = new VchRequestDTO { vchCode = (int)vchCode }, outputFilePath = Path.Combine(dir, vchCode + "-" + repId + ".pdf") };
            bool notFound = false;
            string error = null;
            Assert.True(printing.generatePdf(ref request, PrintOutputType.Pdf, ref notFound, ref error), error);
            using (PdfDocument doc = PdfReader.Open(request.outputFilePath, PdfDocumentOpenMode.Import))
                return (string.Join("|", ContentReader.ReadContent(doc.Pages[0]).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ")
                    .SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value)), doc.Pages[0].Width.Point, doc.Pages[0].Height.Point);
        }

        [Fact]
        public void ATaxedSalePrintsItsTaxes_ItsAccountsVoucherItsPostings_AndAnA5FormatItsPageAndDesign()
        {
            var sale = new InvoiceDTO { VchType = 9, VchNo = "S-1", Date = day, MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            sale.ItemEntries.Add(new ItemDetail { ItemName = "Pen", UnitName = "Pcs", Qty = 10, Price = 50, Amt = 590, STPercent = 18, STAmount = 90 });
            sale.VchGstSumAcc = new VchGstSumDTO { ItemGstDet = new List<ItemGstDetDTO> { new ItemGstDetDTO { ItemSrNo = 1, TaxableAmt = 500, TaxPercent = 9, TaxPercent1 = 9, TaxAmt = 45, TaxAmt1 = 45 } } };
            long code = save(sale);

            string text = print(code, 1).Text;
            Assert.Contains("Taxable Value|500.00|CGST|45.00|SGST|45.00|Grand Total", text);

            string accounts = print(code, 701).Text;
            Assert.DoesNotContain("Pen", accounts);
            Assert.Contains("Ravi Traders|Dr|", accounts);
            Assert.Contains("Sales|Cr|", accounts);

            printing.saveStdConfigDTO(new StdConfigDTO { Terms1 = "Goods once sold are not taken back", BankDetails = "SBI 1234" }, 1, false);
            var a5 = print(code, 1, "A5 (Half Page)");
            Assert.Equal((420.0, 595.0), (Math.Round(a5.Width), Math.Round(a5.Height)));
            Assert.Contains("Goods once sold are not taken back", a5.Text);
            Assert.Contains("Bank Details : SBI 1234", a5.Text);
        }

        [Fact]
        public void AReceiptPrintsItsSides_AndAStockJournalItsConsumedAndProducedItems()
        {
            var receipt = new InvoiceDTO { VchType = 14, VchNo = "R-1", Date = day, MasterName1 = "Cash" };
            receipt.AccEntries.Add(new AccDetail { AccountName = "Cash", AmountType = 1, AmtMainCur = 300 });
            receipt.AccEntries.Add(new AccDetail { AccountName = "Ravi Traders", AmountType = 2, AmtMainCur = 300 });
            Assert.Contains("Cash|Dr|300.00|2|Ravi Traders|Cr|300.00", print(save(receipt), 3).Text);

            var journal = new InvoiceDTO { VchType = 8, VchNo = "J-1", Date = day, ConMCName = "Main Store" };
            journal.ItemEntries.Add(new ItemDetail { ItemName = "Pen", Qty = 5, Price = 10, Amt = 50, ItemMCName = "Main Store" });
            journal.ItemEntries1.Add(new ItemDetail { ItemName = "Ink", Qty = 2, Price = 25, Amt = 50, ItemMCName = "Godown 2" });
            string text = print(save(journal), 17).Text;
            Assert.Contains("Items Consumed|1|Ink [Godown 2]", text);
            Assert.Contains("Items Produced|1|Pen [Main Store]", text);
        }
    }
}
