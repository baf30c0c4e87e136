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
    /// <summary>
    /// What the body configuration (Config_StdDoc3) and the tax summary print configuration (Config_GSTSum) save through
    /// PrintingService comes back when they open again and reaches the printed voucher (PrintingService.generatePdf).
    /// </summary>
    [Collection("ContextFactory")]
    public class DesignSettingsSavesTests : VoucherTestData
    {
        private readonly PrintingService printing;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "pd2-design-" + Guid.NewGuid().ToString("N"));
        private readonly long sale;

        public DesignSettingsSavesTests()
        {
            register<IInvoiceRepository>(new InvoiceRepository(db));
            register<IMasterServiceRepository>(new MasterServiceRepository(db));
            printing = new PrintingService(new PrintRepository(db));
            db.master(11, 2, "Ravi Traders", 116);
            db.master(12, 2, "Sales");
            db.master(20, 6, "Pen");
            db.master(30, 11, "Main Store");
            Directory.CreateDirectory(dir);
            var dto = new InvoiceDTO { VchType = 9, VchNo = "S-1", Date = new DateTime(2025, 6, 10), MasterName1 = "Ravi Traders", MasterName2 = "Sales", ConMCName = "Main Store" };
            dto.ItemEntries.Add(new ItemDetail { ItemName = "Pen", UnitName = "Pcs", Qty = 10, Price = 50, Amt = 590, STPercent = 18, STAmount = 90 });
            dto.VchGstSumAcc = new VchGstSumDTO { ItemGstDet = new List<ItemGstDetDTO> { new ItemGstDetDTO { ItemSrNo = 1, HSNCode = "9608", ItemMainQty = 10, TaxableAmt = 500, TaxPercent = 9, TaxPercent1 = 9, TaxAmt = 45, TaxAmt1 = 45 } } };
            sale = save(dto);
        }

        public override void Dispose()
        {
            base.Dispose();
            Directory.Delete(dir, true);
        }

        private string printedText()
        {
            var request = new PrintingRequestDTO { repId = 1, formatName = "STANDARD", vchRequest = new VchRequestDTO { vchCode = (int)sale }, outputFilePath = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".pdf") };
            bool notFound = false;
            string error = null;
            Assert.True(printing.generatePdf(ref request, PrintOutputType.Pdf, ref notFound, ref error), error);
            using (PdfDocument doc = PdfReader.Open(request.outputFilePath, PdfDocumentOpenMode.Import))
                return string.Join("|", ContentReader.ReadContent(doc.Pages[0]).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ")
                    .SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value));
        }

        [Fact]
        public void TheBodyLayoutIsKeptWithTheDesign_AndTheBodyPrintsItsCaptions()
        {
            bool notFound = false;
            StdConfigDTO design = printing.loadStdConfigDTO(1, ref notFound, false);
            design.InvoiceCompInfo = new InvoiceCompInfoDTO { SNLen = 4, SNStr = "No.", ItemPrintNameLen = 50, ItemPrintNameStr = "Particulars", QtyLen = 10, QtyStr = "Quantity", PriceLen = 10, PriceStr = "Rate", AmountLen = 16, AmountStr = "Value", UnitStr = "Unit", TotalLen = 90 };
            printing.saveStdConfigDTO(design, 1, false);

            Assert.Equal("Particulars", printing.loadStdConfigDTO(1, ref notFound, false).InvoiceCompInfo.ItemPrintNameStr);
            string text = printedText();
            Assert.Contains("No.|Particulars|Quantity|Rate|Value|1|Pen|10|50.00|590.00", text);
            Assert.DoesNotContain("Pcs", text);
        }

        [Fact]
        public void TheTaxSummaryColumnsAreKept_AndTheVoucherPrintsItsSummaryWhenTheDesignAsks()
        {
            printing.saveTaxSummaryConfig("{\"HsnLength\":8,\"HsnCaption\":\"HSN/SAC\",\"GstRateLength\":6,\"GstRateCaption\":\"Rate\",\"TaxableAmtLength\":10,\"TaxableAmtCaption\":\"Taxable\","
                + "\"CgstAmtLength\":8,\"CgstAmtCaption\":\"CGST\",\"SgstAmtLength\":8,\"SgstAmtCaption\":\"SGST\",\"IgstAmtLength\":8,\"IgstAmtCaption\":\"IGST\"}");
            Assert.Contains("\"HsnCaption\":\"HSN/SAC\"", printing.loadTaxSummaryConfig());
            Assert.DoesNotContain("9608", printedText());

            printing.saveStdConfigDTO(new StdConfigDTO { ShowTaxSummary = true }, 1, false);
            string text = printedText();
            Assert.Contains("HSN/SAC    Rate    Taxable     CGST     SGST", text);
            Assert.Contains("9608        18%     500.00    45.00    45.00", text);
            Assert.Contains("Total               500.00    45.00    45.00", text);
            Assert.DoesNotContain("IGST", text);
        }
    }
}
