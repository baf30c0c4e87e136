using System.Collections.Generic;

namespace CrossCutting.PrintModule.Models.Document
{
    public class DocumentLine
    {
        public int LineNumber { get; set; }
        public System.Collections.Generic.List<DocumentElement> Elements { get; set; }
        public bool IsBlankLine { get; set; }
        public double LineSpacing { get; set; }
        public System.Collections.Generic.List<VerticalLineInfo> VerticalLines { get; set; }
        public bool IsHeader { get; set; }
        public bool IsFooter { get; set; }
        public bool HasTopBorder { get; set; }
        public bool HasBottomBorder { get; set; }
        /// <summary>
        /// This marks lines that are printed again at the top of each new page.
        /// </summary>
        public bool RepeatOnEveryPage { get; set; }
        public bool IsPageBreak { get; set; }
        /// <summary>
        /// This asks to keep the line on the same page as the line after it.
        /// </summary>
        public bool KeepWithNext { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// When this is null, the line height comes from its content.
        /// </summary>
        public double? HeightInches { get; set; }
        /// <summary>True when the line is a rule across the whole width.</summary>
        public bool IsFullHorizontalLine { get; set; }
        /// <summary>Line height as a multiple of a normal line; 0 means normal.</summary>
        public double LineHeightMultiplier { get; set; }
    }
    public class VerticalLineInfo
    {
        public int Column { get; set; }
        /// <summary>
        /// This is the line's offset, measured in the document's own units.
        /// </summary>
        public double Position { get; set; }
        public Domain.Enums.LineMode Mode { get; set; }
        /// <summary>Character position on the line where the vertical line stands.</summary>
        public int CharacterPosition { get; set; }
    }
}
