using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Controller.Printing.Barcode_Printing.Services;
using Controller.Printing.DTOs;
using Domain.Constants;
using Domain.DTOs;
using Domain.Enums;
using Infrastructure.Initializer;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.IO;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    /// <summary>
    /// Barcode labels as the screens print them: the print options' copies, a sheet saved in millimetres on the
    /// sheet screen, the label designer's settings and the number-encoding codes kept on their screen.
    /// </summary>
    [Collection("Controller.ServiceRegistry")]
    public class BarcodeLabelPrintingTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        private static object call<T>(T target, string method, params object[] args) => typeof(T).GetMethod(method, Private).Invoke(target, args);

        private static T screen<T>() => (T)FormatterServices.GetUninitializedObject(typeof(T));

        private static BarCodeService serviceOver(InMemoryMasterDbContext db)
        {
            InfrastructureInitializer.RegisterRepositories(db);
            return new BarCodeService();
        }

        private static BCPrintFormatDTO format(string name, params BCControlDTO[] controls) => new BCPrintFormatDTO
        {
            FormatName = name,
            PaperConfig = new BCPaperConfigDTO { PaperType = BCPaperType.ContinuousRoll },
            LabelConfig = new BCLabelConfigDTO { LabelWidthInches = 2, LabelHeightInches = 1, Controls = controls.ToList() },
        };

        private static string print(BarCodeService svc, string formatName, double mrp = 0, int qty = 1)
        {
            string path = Path.Combine(Path.GetTempPath(), "bc-" + Guid.NewGuid().ToString("N") + ".pdf");
            var rows = new List<BCDataDTO> { new BCDataDTO { ItemName = "Pen", BarCode = "PEN01", MRP = mrp, barcodeQty = qty } };
            return svc.generateLabelPdf(new BCPrintRequestDTO { FormatName = formatName, FilePath = path, BCDataDtoList = rows }, true);
        }

        [Fact]
        public void PrintOptionsCopies_MultiplyEachRowOnce()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());
            Assert.True(svc.saveFormat(format("Roll", new BCControlDTO { Kind = BCControlKind.Barcode, WidthInches = 1.8, HeightInches = 0.5 }), 1, null, out _));
            var rows = new List<BCDataDTO> { new BCDataDTO { ItemName = "Pen", BarCode = "PEN01", barcodeQty = 4 } };

            // As the print options' Print/Preview/Export build the labels: 3 copies of a row of 4.
            var options = screen<RepoptionViewModel>();
            typeof(RepoptionViewModel).GetField("_bcPrintRequest", Private).SetValue(options, new BCPrintRequestDTO { FormatName = "Roll", BCDataDtoList = rows });
            typeof(RepoptionViewModel).GetField("orgList", Private).SetValue(options, rows);
            string path = (string)call(options, "getBarcodePdfOutputPath", new PrintingSectionViewModel { NoOfCopies = 3, BarcodeFormat = "Roll" }, false);
            try
            {
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                    Assert.Equal(12, doc.PageCount);   // a roll: one page a label
                Assert.Equal(4, rows[0].barcodeQty);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void SelectedItemsCopies_DoNotCompoundOnTheNextPrint()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());
            Assert.True(svc.saveFormat(format("Roll", new BCControlDTO { Kind = BCControlKind.Barcode, WidthInches = 1.8, HeightInches = 0.5 }), 1, null, out _));
            var picked = new List<BCItemDetDTO> { new BCItemDetDTO { itemCode = 7, Item_Name = "Pen", BarCode = "PEN01", barcodeQty = 4 } };
            var section = new PrintingSectionViewModel { NoOfCopies = 3, BarcodeFormat = "Roll", ItemRange = "Selected Items", ConfiguredSelectedItems = picked };

            // Master mode, Selected Items: the same options printed twice, 3 copies of an item picked 4 times.
            var options = screen<RepoptionViewModel>();
            typeof(RepoptionViewModel).GetField("_bcPrintRequest", Private).SetValue(options, new BCPrintRequestDTO { FormatName = "Roll" });
            typeof(RepoptionViewModel).GetField("orgList", Private).SetValue(options, new List<BCDataDTO>());
            typeof(RepoptionViewModel).GetField("_masterModeForBCPrinting", Private).SetValue(options, true);
            for (int run = 0; run < 2; run++)
            {
                string path = (string)call(options, "getBarcodePdfOutputPath", section, false);
                try
                {
                    using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                        Assert.Equal(12, doc.PageCount);
                    Assert.Equal(4, picked[0].barcodeQty);
                }
                finally { File.Delete(path); }
            }
        }

        [Fact]
        public void ASheetSetInMillimetres_PrintsOnAnA4Page()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());
            var sheet = screen<FrmBCSheetViewModel>();
            sheet.FormatName = "A4 mm";
            sheet.SelectScaleMode = "Millimeter";
            sheet.SelectPaperType = "Cut Sheet";
            (sheet.NoOfLabelsInOneRow, sheet.NoOfRowsInOnePage) = ("2", "2");
            (sheet.LabelWidth, sheet.LabelHeight, sheet.TopMarginPage, sheet.LeftMarginPage) = ("90", "50", "10", "10");
            (sheet.HorizontalGapBetweenLabels, sheet.VerticalGapBetweenLabels) = ("5", "5");
            var design = (BCPrintFormatDTO)call(sheet, "buildDtoFromForm");
            design.LabelConfig.Controls = new List<BCControlDTO> { new BCControlDTO { Kind = BCControlKind.DataField, Tag = BCConstants.BC_DF_ITEM_NAME, WidthInches = 3, HeightInches = 0.3 } };
            Assert.True(svc.saveFormat(design, 2, "A4 mm", out _));

            string path = print(svc, "A4 mm", qty: 5);
            try
            {
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(2, doc.PageCount);   // 4 labels a sheet
                    Assert.Equal((595, 842), ((int)Math.Round(doc.Pages[0].Width.Point), (int)Math.Round(doc.Pages[0].Height.Point)));
                }
            }
            finally { File.Delete(path); }
        }

        private static List<string> pageTexts(string path)
        {
            using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                return ContentReader.ReadContent(doc.Pages[0]).OfType<COperator>().Where(o => o.OpCode.Name == "Tj" || o.OpCode.Name == "TJ")
                    .SelectMany(o => o.Operands.OfType<CString>()).Select(s => s.Value).ToList();
        }

        private static byte[] pageContent(string path)
        {
            using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                return doc.Pages[0].Contents.CreateSingleContent().Stream.UnfilteredValue;
        }

        [Fact]
        public void TheSavedDesignAndEncodingCodesArePrinted()
        {
            var svc = serviceOver(new InMemoryMasterDbContext());

            // The number-encoding screen keeps its codes and shows them again when reopened.
            var codes = screen<FrmBCEncodeNumConfigViewModel>();
            (codes.Code0, codes.Code1, codes.Code2, codes.Code3, codes.Code4) = ("K", "L", "M", "N", "P");
            (codes.Code5, codes.Code6, codes.Code7, codes.Code8, codes.Code9, codes.CodeDecimal) = ("Q", "R", "S", "T", "U", "/");
            call(codes, "saveCodes");
            var reopened = screen<FrmBCEncodeNumConfigViewModel>();
            call(reopened, "loadCodes");
            Assert.Equal(("K", "U", "/"), (reopened.Code0, reopened.Code9, reopened.CodeDecimal));

            string image = Path.Combine(Path.GetTempPath(), "bc-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(image, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg=="));
            BCControlDTO[] controls(bool turned) => new[]
            {
                new BCControlDTO { Kind = BCControlKind.Image, ImagePath = image, WidthInches = 1, HeightInches = 0.4, ApplyRotation = turned, RotationDegrees = 90,
                    ImageStretch = turned ? BCImageStretch.Uniform : BCImageStretch.Fill },
                new BCControlDTO { Kind = BCControlKind.DataField, Tag = BCConstants.BC_DF_MRP, TopMarginInches = 0.5, WidthInches = 1.5, HeightInches = 0.3, IsEncodingApplied = turned },
            };
            svc.saveFormat(format("Plain", controls(false)), 1, null, out _);
            svc.saveFormat(format("Turned", controls(true)), 1, null, out _);
            string plain = print(svc, "Plain", 12.5), turnedPdf = print(svc, "Turned", 12.5);
            try
            {
                Assert.NotEqual(pageContent(plain), pageContent(turnedPdf));
                Assert.Equal(new[] { "12.50" }, pageTexts(plain));
                Assert.Equal(new[] { "LM/QK" }, pageTexts(turnedPdf));
            }
            finally { File.Delete(plain); File.Delete(turnedPdf); File.Delete(image); }
        }
    }
}
