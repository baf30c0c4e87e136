using System.Collections.Generic;
using System.Text;
using CrossCutting.PrintModule.Models.Document;
using Domain.Enums;

namespace CrossCutting.PrintModule.DOSPrinting
{
    public class DosPrinterRenderer
    {
        private const byte Esc = 0x1B;
        private const byte Cr = 0x0D;
        private const byte Lf = 0x0A;
        /// <summary>
        /// The control codes here are single bytes written straight into the output stream, so they
        /// must go through as raw bytes and not through a text encoding.
        /// </summary>
        private const byte FormFeed = 0x0C; // form feed
        /// <summary>
        /// The labels on these two constants are swapped relative to their names: 0x0F (SI) turns
        /// condensed mode on and 0x12 (DC2) cancels it.
        /// </summary>
        private const byte Shift = 0x0F;    // SI: condensed mode on
        private const byte CondensedMode = 0x12; // DC2: cancel condensed mode
        private static readonly byte[] BoldOff;
        private static readonly byte[] UnderlineOn;
        private static readonly byte[] UnderlineOff;
        private static readonly byte[] InitPrinter = new byte[] { 0x1B, 0x40 };       // ESC @ Initialize
        private static readonly byte[] Pitch12 = new byte[] { 0x1B, 0x4D };       // ESC M 12-pitch
        private static readonly byte[] Pitch10 = new byte[] { 0x1B, 0x50 };       // ESC P 10-pitch
        private static readonly byte[] DraftQuality = new byte[] { 0x1B, 0x78, 0x00 }; // ESC x 0 Draft
        /// <summary>
        /// ESC C 0 n sets the page length in inches, so the last byte 3 gives a 3 inch form.
        /// </summary>
        private static readonly byte[] PageLength3Inch = new byte[] { 0x1B, 0x43, 0x00, 0x03 }; // ESC C 0 3 inch

        private static readonly byte[] LeftJustify = new byte[] { 0x1B, 0x61, 0x00 }; // ESC a 0 left justified
        /// <summary>
        /// Tab stops are given as column numbers and the list ends with a 0 byte, here 14 and 28.
        /// </summary>
        private static readonly byte[] TabStops = new byte[] { 0x1B, 0x44, 0x0E, 0x1C, 0x28, 0x00 }; // ESC D 14 28 0
        private static readonly byte[] LineSpacing8 = new byte[] { 0x1B, 0x30 };       // ESC 0 1/8" spacing
        private static readonly byte[] LineSpacing6 = new byte[] { 0x1B, 0x32 };       // ESC 2 1/6" spacing
        /// <summary>
        /// The third byte is n in n/216 inch, so 36 gives 36/216 = 1/6 inch, the same pitch as ESC
        /// 2 set through the variable-spacing command.
        /// </summary>
        private static readonly byte[] LineSpacing36 = new byte[] { 0x1B, 0x33, 36 };   // ESC 3 n = n/216" spacing
        private static readonly byte[] BoldOn = new byte[] { 0x1B, 0x45 };       // ESC E Bold on

        private const char BoxHorizontal = '─';
        private const char BoxVertical = '│';
        private const char BoxTopLeft = '┌';
        private const char BoxTopRight = '┐';
        private const char BoxBottomLeft = '└';
        private const char BoxBottomRight = '┘';
        private const char BoxTeeLeft = '├';
        private const char BoxTeeRight = '┤';
        private const char BoxTeeTop = '┬';
        private const char BoxTeeBottom = '┴';
        private const char BoxCross = '┼';
        private const char AsciiHorizontal = '-';
        private const char AsciiVertical = '|';
        private const char AsciiCross = '+';

        private int _pageWidthChars;
        private int _pageLengthLines;
        private int _leftMargin;
        private int _topMargin;
        private int _lineCount;
        private int _pageNumber;
        private string _printerName;
        private bool _isCondensed;
        private System.Text.Encoding _encoding;
        private bool _applyTabFieldShortening;
        private int _charsPerInch;
        private System.Text.StringBuilder _textBuffer;
        private System.Collections.Generic.List<byte> _outputBuffer;
        /// <summary>
        /// This counts characters already sent on the current line and goes back to zero at each
        /// carriage return.
        /// </summary>
        private int _currentColumn;  // Chars emitted on current line (for C0 column reset)
        /// <summary>
        /// This is counted in 1/6 inch line units, so 6 units equal one inch of paper.
        /// </summary>
        private int _currentY;  // Current Y in LPI units (1/6"), for ESC y absolute positioning
        private bool _boldActive; // bold active
        private bool _expandedActive; // expanded-1 active
        private bool _underlineActive; // underline active
        private bool _ejectOnDispose; // paper eject on Dispose
        private bool _isReportDescriptor; // Report descriptor flag
        /// <summary>
        /// Each column index is kept once here, so adding the same column twice has no further
        /// effect.
        /// </summary>
        private System.Collections.Generic.HashSet<int> _usedColumns;
        private System.Collections.Generic.List<int> _tabStops;
        /// <summary>
        /// Optional TAB field shortening when characters in the cut region
        /// are all blank and the difference is &gt;= 2.
        /// </summary>
        public bool ApplyTabFieldShortening { get { return this._applyTabFieldShortening; } set { this._applyTabFieldShortening = value; } }
        /// <summary>
        /// Toggles emission of the paper-skip + page-eject + paper-advance bytes on Dispose.
        /// </summary>
        public bool EjectOnDispose { get { return this._ejectOnDispose; } set { this._ejectOnDispose = value; } }
        /// <summary>
        /// Advertised tab stops recorded on the renderer.
        /// Read-only view; callers should not mutate.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<int> RecordedTabStops { get { return this._tabStops; } }
    }
}
