/*
 * Describes one barcode paper layout: page and label sizes, labels across and down, the gaps
 * between them, the first row and column to print into, a status, and output file options.
 * Defaults make a new object a roll-paper sheet in New status, with every size, count and gap at
 * zero and a line spacing adjustment of 1.
 */
using Domain.Enums;

namespace Domain.DTOs
{
    public class BCPaperConfigDTO
    {
        public string FormName { get; set; } = string.Empty;
        /// <summary>
        /// Unit has no initializer, so it starts at the enum's zero value rather than at a chosen
        /// unit.
        /// </summary>
        public BCUnit Unit { get; set; }
        public BCPaperType PaperType { get; set; } = BCPaperType.Roll;
        public double PageHeight { get; set; } = 0;
        public double PageWidth { get; set; } = 0;
        public double LabelHeight { get; set; } = 0;
        public double LabelWidth { get; set; } = 0;
        public int LabelsAcross { get; set; } = 0;
        public int LabelsDown { get; set; } = 0;
        public double HorizontalGap { get; set; } = 0;
        public double VerticalGap { get; set; } = 0;
        public int StartRow { get; set; } = 0;
        public int StartColumn { get; set; } = 0;
        public BCSheetStatus Status { get; set; } = BCSheetStatus.New;
        public int LineSpacingAdjustment { get; set; } = 1;
        public bool KeepInSingleFile { get; set; } = false;
        public string OutputFileName { get; set; } = string.Empty;
        public int CreatePageAfterEveryNItems { get; set; }
        public int PrintFromSerialNo { get; set; }

        // The names the sheet and label screens use; all but the last five stand for the members above.
        public string SheetName { get => FormName; set => FormName = value; }
        public BCUnit DisplayUnit { get => Unit; set => Unit = value; }
        public BCSheetStatus SheetStatus { get => Status; set => Status = value; }
        /// <summary>
        /// The inch-named members neither copy nor convert: setting PaperHeightInches to 4 stores 4
        /// in PageHeight, whatever Unit says.
        /// </summary>
        public double PaperHeightInches { get => PageHeight; set => PageHeight = value; }
        public double PaperWidthInches { get => PageWidth; set => PageWidth = value; }
        public double HorizontalGapInches { get => HorizontalGap; set => HorizontalGap = value; }
        public double VerticalGapInches { get => VerticalGap; set => VerticalGap = value; }
        /// <summary>
        /// StickersPerRow and RowsOfStickers use the same storage as LabelsAcross and LabelsDown,
        /// so setting either name changes both.
        /// </summary>
        public int StickersPerRow { get => LabelsAcross; set => LabelsAcross = value; }
        public int RowsOfStickers { get => LabelsDown; set => LabelsDown = value; }
        public double LeftMarginInches { get; set; }
        public double TopMarginInches { get; set; }
        public int BarcodeType { get; set; }
        public string PrinterDriver { get; set; }
        public bool SetPrinterConfig { get; set; }
    }
}
