using System;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Controller.Helpers
{
    public sealed partial class NpoiExcelReader : IDisposable
    {
        /// <summary>
        /// Workbook, sheet, evaluator and formatter are nullable and stay null until a workbook is
        /// opened.
        /// </summary>
        private IWorkbook? _wb;
        private ISheet? _sheet;
        private IFormulaEvaluator? _eval;
        private DataFormatter? _fmt;
        /// <summary>
        /// Marks that disposal has run, so a second Dispose can be told apart.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Opens an .xls or .xlsx workbook on its sheetNo-th sheet (1-based; a number beyond the
        /// last sheet leaves no sheet selected, see SheetCount).
        /// </summary>
        public void Open(string filePath, int sheetNo)
        {
            using (var fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                _wb = WorkbookFactory.Create(fs);
            }
            _eval = _wb.GetCreationHelper().CreateFormulaEvaluator();
            _fmt = new DataFormatter(System.Globalization.CultureInfo.InvariantCulture);
            _sheet = sheetNo >= 1 && sheetNo <= _wb.NumberOfSheets ? _wb.GetSheetAt(sheetNo - 1) : null;
        }

        public int SheetCount => _wb?.NumberOfSheets ?? 0;

        /// <summary>
        /// The number of columns of the sheet's widest row (0 when no sheet is selected).
        /// </summary>
        public int ColumnCount
        {
            get
            {
                int n = 0;
                for (int r = _sheet?.FirstRowNum ?? 0; _sheet != null && r <= _sheet.LastRowNum; r++)
                    n = Math.Max(n, (int)(_sheet.GetRow(r)?.LastCellNum ?? 0));
                return n;
            }
        }

        /// <summary>
        /// The shown text of a cell (1-based row and column), formulas evaluated; "" when empty.
        /// </summary>
        public string GetCell(int row, int col)
        {
            IRow r = _sheet?.GetRow(row - 1);
            ICell c = r?.GetCell(col - 1);
            if (c == null) return string.Empty;
            try
            {
                return (_fmt.FormatCellValue(c, _eval) ?? string.Empty).Trim();
            }
            catch
            {
                return (c.ToString() ?? string.Empty).Trim();
            }
        }

        /// <summary>
        /// The last row, from startRow down, before the first row whose columns 1..maxCol are all
        /// blank (startRow - 1 when startRow itself is blank).
        /// </summary>
        public int DetectEndRow(int startRow, int maxCol)
        {
            int row = startRow;
            int last = _sheet == null ? 0 : _sheet.LastRowNum + 1;
            while (row <= last && !rowIsBlank(row, maxCol))
                row++;
            return row - 1;
        }

        private bool rowIsBlank(int row, int maxCol)
        {
            for (int c = 1; c <= maxCol; c++)
                if (GetCell(row, c).Length > 0) return false;
            return true;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _wb?.Close();
            _wb = null;
            _sheet = null;
            _eval = null;
            _fmt = null;
        }
    }
}
