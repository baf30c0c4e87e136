using Domain.Enums;

namespace CrossCutting.PrintModule.Models.Document
{
    public class DocumentElement
    {
        public DocumentElementType ElementType { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// This is the number of columns the element spans on its line.
        /// </summary>
        public int ColumnSpan { get; set; }
        public TextAlignment Alignment { get; set; }
        public ElementFormatting Formatting { get; set; }
        public string ImagePath { get; set; }
        /// <summary>
        /// These positions are relative to the line the element sits on.
        /// </summary>
        public double PositionX { get; set; }
        public double PositionY { get; set; }
        public bool WrapText { get; set; }
        public bool IsDynamic { get; set; }
        public double Width { get; set; }
        public double Padding { get; set; }
        /// <summary>
        /// TSPL: Optional explicit element height in inches (overrides font sizing for barcode, QR, images).
        /// When non-zero, TSPL auto-fit uses this as a hard cap alongside width.
        /// </summary>
        public double? Height { get; set; }
        /// <summary>
        /// TSPL: Marks this element's height as explicitly user-set (true) vs. auto-calculated (false).
        /// Used in TSPL mode to distinguish manual height (both axes locked) from auto-fit (one axis locked).
        /// </summary>
        public bool HasHeight { get; set; }
        /// <summary>Width of the element in character positions of its line.</summary>
        public int WidthInCharacters { get; set; }
        /// <summary>True when the text is a piece of a horizontal rule.</summary>
        public bool IsHorLineSegment { get; set; }
    }
    public enum DocumentElementType
    {
        /// <summary>
        /// Each element takes one of these kinds, so adding a kind means handling it in every
        /// renderer.
        /// </summary>
        Text, BlankSpace, Image, QrCode, Barcode, VerticalLine,
        HorizontalLine, MarkerLine, TaxSummaryTable
    }
}
