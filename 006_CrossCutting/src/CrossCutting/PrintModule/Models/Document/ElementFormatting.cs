/*
 * Font and style flags for one document element. Every flag starts false, sizes start at zero and
 * the colour starts as black.
 */
namespace CrossCutting.PrintModule.Models.Document
{
    public class ElementFormatting
    {
        public string FontName { get; set; }
        public double FontSize { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public bool IsStrikeout { get; set; }
        /// <summary>
        /// IsCondensed and IsExpanded are independent flags; nothing here prevents both from being
        /// set.
        /// </summary>
        public bool IsCondensed { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsDoubleHeight { get; set; }
        public bool WordWrap { get; set; }
        public bool ShrinkToFit { get; set; }
        /// <summary>
        /// Colour is three 8-bit channels, each from 0 to 255; all zero, the default, is black.
        /// </summary>
        public byte ColorR { get; set; }
        public byte ColorG { get; set; }
        public byte ColorB { get; set; }
        /// <summary>Dot-matrix print modes: thick underline, 18 and 15 point fonts, double width, 12 cpi.</summary>
        public bool IsUnderlineThick { get; set; }
        public bool IsFont18 { get; set; }
        public bool IsFont15 { get; set; }
        public bool IsDoubleWidth { get; set; }
        public bool IsCpi12 { get; set; }
    }
}
