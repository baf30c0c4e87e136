/*
 * Holds the state of one print job in this part of a partial class. That state covers the invoice
 * being printed, the standard configuration, the script in use, the current copy number, the text
 * built so far, and flags for preparation and cancellation. The print repository is set once and
 * kept read-only. The six serial number details and all the regular expressions are static, so
 * every instance shares them. Constants fix the indents, the narrow and wide page widths in
 * columns and the gap between columns, and two nested classes group layout options and per-page
 * values.
 */
using System.Collections.Generic;
using Domain.Entities;
using Controller.Interfaces;
using Domain.Enums;
using System.Text.RegularExpressions;
using Domain.Enums.Constants;
using Controller.Services;
using Domain.DTOs;
using Controller.DTOs;
using Controller.Printing.Services;

namespace Controller.Printing.Services
{
    public partial class PrintingService 
    {
        private InvoiceDTO invoiceData;
        private bool isPrepared;
        private string currentScript;
        private StdConfigDTO stdConfig;
        private int currentCopy;
        private string outputText;
        private readonly IPrintRepository printRepository;
        private bool isCancelled;
        /// <summary>
        /// Static, unlike the fields above: a value stored through one instance is seen by every
        /// other instance.
        /// </summary>
        private static ItemSerialNoPrintDetDTO serialNoDet1;
        private static ItemSerialNoPrintDetDTO serialNoDet2;
        private static ItemSerialNoPrintDetDTO serialNoDet3;
        private static ItemSerialNoPrintDetDTO serialNoDet4;
        private static ItemSerialNoPrintDetDTO serialNoDet5;
        private static ItemSerialNoPrintDetDTO serialNoDet6;
        /// <summary>
        /// INDENT is 4 spaces and WIDE_INDENT is 15 spaces.
        /// </summary>
        private const string INDENT = "    ";
        private const string WIDE_INDENT = "               ";
        private static readonly Regex scriptPattern1;
        private static readonly Regex scriptPattern2;
        private const int SMALL_COL_WIDTH = 12;
        private static readonly Regex scriptPattern3;
        private static readonly Regex scriptPattern4;
        private static readonly Regex scriptPattern5;
        private static readonly Regex scriptPattern6;
        private static readonly Regex scriptPattern7;
        private static readonly Regex scriptPattern8;
        private static readonly Regex scriptPattern9;
        private static readonly Regex scriptPattern10;
        private static readonly Regex scriptPattern11;
        /// <summary>
        /// Page widths in character columns: 94 for the narrow page and 134 for the wide one.
        /// </summary>
        private const int NARROW_PAGE_COLS = 94;
        private const int WIDE_PAGE_COLS = 134;
        private const int COL_GAP = 3;
        private static readonly Regex scriptPattern12;
        private static readonly Regex scriptPattern13;
        private static readonly Regex scriptPattern14;
        private static readonly Regex scriptPattern15;
        private static readonly Regex scriptPattern16;

        private class PrintLayoutOptions
        {
            public int width;
            public int height;
            public bool showHeader;
            public string header;
            public string footer;
            public double fontSize;
            public string fontName;
            public bool showTotals;
            public bool showBorders;
        }

        private class PageContext
        {
            public PaperFormat paperFormat;
            /// <summary>
            /// Maps a key to a list of strings, while fieldValues maps a key to a single string.
            /// </summary>
            public Dictionary<string, List<string>> ColumnValues;
            public Dictionary<string, string> fieldValues;
            public PageSettingsDTO pageSettings;
        }
    }
}
