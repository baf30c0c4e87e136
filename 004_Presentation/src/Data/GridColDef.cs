/*
 * Holds the display and editing settings for one grid column. The parameterized constructor sets
 * the name, width, box type and record type, and right-aligns box type 1; the parameterless one
 * keeps the property defaults (width 100, two decimals, empty fixed list).
 */
using System.Collections.Generic;
using System.Windows;

namespace Presentation.Data
{
    public class GridColDef
    {
        public string Name { get; set; }
        public string Hint { get; set; }
        public double Width { get; set; } = 100.00;
        public string EditorType { get; set; } = "QuaraNex";
        public bool HasList { get; set; }
        public int BoxType { get; set; }     // 1=Right-align
        public int MaxChar { get; set; }
        public int MasterType { get; set; }
        public int MaxElmt { get; set; }
        public bool ShowListAtStartup { get; set; }
        public bool ShowAllMasters { get; set; }
        public int RecType { get; set; }
        public bool AllowNegative { get; set; }
        public int MaxDecimal { get; set; } = 2;
        public TextAlignment Alignment { get; set; }
        public bool SupportsHighlight { get; set; }
        public bool IsReadOnly { get; set; }
        public int FieldType { get; set; }
        public string DefaultListValue { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add items without checking for null.
        /// </summary>
        public List<string> FixedListItems { get; set; } = new List<string>();

        /// <summary>
        /// Alignment is set only here and only for boxType 1; any other value leaves it at
        /// TextAlignment.Left, the enum's default.
        /// </summary>
        public GridColDef(string name, double width = 100.00, int boxType = 0, int recType = 0)
        {
            this.Name = name;
            this.Width = width;
            this.BoxType = boxType;
            this.RecType = recType;

            // Right align columns of box type 1
            if (boxType == 1)
            {
                this.Alignment = TextAlignment.Right;
            }
        }

        /// <summary>
        /// BoxType set later through its property does not change Alignment, which stays Left until
        /// assigned directly.
        /// </summary>
        public GridColDef()
        {
        }
    }
}
