using System;
using System.Collections.Generic;
using System.IO;
using Controller.Printing.Barcode_Printing.Services;
using Domain.Constants;
using Domain.DTOs;
using Domain.Enums;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Tests.Printing
{
    /// <summary>Barcode labels laid out on the label format's sheets (BarCodeService.writeLabels).</summary>
    public class LabelPdfTests
    {
        [Fact]
        public void LabelsFillTheSheetAfterTheSkippedPlaces_AndARollGivesOnePagePerLabel()
        {
            var format = new BCPrintFormatDTO { FormatName = "2x1" };
            format.PaperConfig = new BCPaperConfigDTO
            {
                PaperType = BCPaperType.CutSheet, Unit = BCUnit.Inch, LabelWidth = 2, LabelHeight = 1, LabelsAcross = 2, LabelsDown = 1,
            };
            format.LabelConfig = new BCLabelConfigDTO
            {
                Controls = new List<BCControlDTO>
                {
                    new BCControlDTO { Kind = BCControlKind.DataField, Tag = BCConstants.BC_DF_ITEM_NAME, WidthInches = 2, HeightInches = 0.3 },
                    new BCControlDTO { Kind = BCControlKind.Barcode, TopMarginInches = 0.4, WidthInches = 1.8, HeightInches = 0.5 },
                },
            };
            var labels = new List<(Func<int, string> value, string code)>();
            for (int i = 1; i <= 3; i++) { string n = "Item " + i; labels.Add((f => n, "ITM00" + i)); }
            string path = Path.Combine(Path.GetTempPath(), "pd2-labels-" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                // One skipped place and 3 labels fill 4 places: two sheets of 2 labels.
                BarCodeService.writeLabels(format, labels, 1, path);
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(2, doc.PageCount);
                    Assert.Equal(288, Math.Round(doc.Pages[0].Width.Point));
                }

                format.PaperConfig.PaperType = BCPaperType.ContinuousRoll;
                BarCodeService.writeLabels(format, labels, 1, path);
                using (PdfDocument doc = PdfReader.Open(path, PdfDocumentOpenMode.Import))
                {
                    Assert.Equal(3, doc.PageCount);
                    Assert.Equal(144, Math.Round(doc.Pages[0].Width.Point));
                }
            }
            finally { File.Delete(path); }
        }
    }
}
