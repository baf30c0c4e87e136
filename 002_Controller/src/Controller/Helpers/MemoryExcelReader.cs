using System;
using System.Collections.Generic;
using System.IO.Compression;

namespace Controller.Helpers
{
    public sealed partial class MemoryExcelReader : IDisposable
    {
        /// <summary>
        /// Sheets keyed by index, each a map of cell keys to text, held fully in memory.
        /// </summary>
        private readonly Dictionary<int, Dictionary<int, string>> sheets;

        /// <summary>
        /// Columns per row in a cell key: key = row * MaxColumns + column.
        /// </summary>
        private const int MaxColumns = 16384;

        private int currentSheet = 1;

        public MemoryExcelReader()
        {
            sheets = new Dictionary<int, Dictionary<int, string>>();
        }

        /// <summary>
        /// Stores the text of a cell (1-based row and column) of a sheet.
        /// </summary>
        public void SetCell(int sheet, int row, int col, string text)
        {
            if (!sheets.TryGetValue(sheet, out Dictionary<int, string> cells))
            {
                cells = new Dictionary<int, string>();
                sheets[sheet] = cells;
            }
            cells[row * MaxColumns + col] = text ?? string.Empty;
        }

        public void SetCell(int row, int col, string text) => SetCell(currentSheet, row, col, text);

        /// <summary>
        /// The sheet GetCell reads (1-based).
        /// </summary>
        public int SheetIndex { get { return currentSheet; } set { currentSheet = value; } }

        public int SheetCount => sheets.Count;

        /// <summary>
        /// The text of a cell of the current sheet; "" for a cell never set.
        /// </summary>
        public string GetCell(int row, int col)
        {
            if (sheets.TryGetValue(currentSheet, out Dictionary<int, string> cells)
                && cells.TryGetValue(row * MaxColumns + col, out string text))
                return text;
            return string.Empty;
        }

        public void Dispose()
        {
            sheets.Clear();
        }
    }
}
