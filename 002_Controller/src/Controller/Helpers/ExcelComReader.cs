/*
 * Reads an Excel workbook through late-bound COM automation. Open starts a hidden Excel instance,
 * notes its process id and opens the file read-only. DetectEndRow and ReadAllToMemory then read
 * shown cell text from the chosen sheet into a MemoryExcelReader. Dispose closes the book unsaved,
 * quits, releases each COM reference and ends the process. Reads need Open first, because the
 * sheet is looked up through the workbook.
 */
using System;

namespace Controller.Helpers
{
    public sealed class ExcelComReader : IDisposable
    {
        private object _excelApp;

        private object _workbooks;

        private object _workbook;

        private bool _disposed;

        private int _excelProcessId;

        private string _filePath;

        /// <summary>
        /// Used as Excel's Worksheets index, which starts at 1, so sheetNo 1 is the first sheet.
        /// </summary>
        private int _sheetIndex;

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(int hWnd, out int procId);

        /// <summary>
        /// Opens the workbook in Excel (COM automation) on its sheetNo-th sheet.
        /// </summary>
        public void Open(string filePath, int sheetNo)
        {
            Type excelType = null;
            try
            {
                excelType = Type.GetTypeFromProgID("Excel.Application");
            }
            catch (NotImplementedException)
            {
            }
            if (excelType == null)
                throw new InvalidOperationException("Microsoft Excel is not available on this computer.");
            _filePath = filePath;
            _sheetIndex = sheetNo;
            dynamic app = Activator.CreateInstance(excelType);
            _excelApp = app;
            app.Visible = false;
            app.DisplayAlerts = false;
            try
            {
                // The process id comes from this instance's window handle, so Dispose can end
                // exactly the process Open started; any failure leaves 0.
                GetWindowThreadProcessId((int)app.Hwnd, out _excelProcessId);
            }
            catch
            {
                _excelProcessId = 0;
            }
            _workbooks = app.Workbooks;
            // UpdateLinks 0 leaves links unrefreshed, and ReadOnly true opens the book without
            // write access.
            _workbook = ((dynamic)_workbooks).Open(filePath, 0, true);
        }

        public int SheetCount => _workbook == null ? 0 : (int)((dynamic)_workbook).Worksheets.Count;

        /// <summary>
        /// Looked up on each use, so an index outside 1..SheetCount fails on the first read, not in
        /// Open.
        /// </summary>
        private dynamic sheet => ((dynamic)_workbook).Worksheets[_sheetIndex];

        private string cellText(dynamic ws, int row, int col)
        {
            // Text is the cell's formatted, shown value, so a too-narrow numeric column can give
            // "####".
            object v = ws.Cells[row, col].Text;
            return (v?.ToString() ?? string.Empty).Trim();
        }

        /// <summary>
        /// The last row, from startRow down, before the first row whose columns 1..maxCol are all
        /// blank, within the sheet's used range.
        /// </summary>
        public int DetectEndRow(int startRow, int maxCol)
        {
            dynamic ws = sheet;
            int lastUsed = (int)ws.UsedRange.Row + (int)ws.UsedRange.Rows.Count - 1;
            int row = startRow;
            while (row <= lastUsed)
            {
                bool blank = true;
                for (int c = 1; c <= maxCol && blank; c++)
                    blank = cellText(ws, row, c).Length == 0;
                if (blank) break;
                row++;
            }
            // E.g. startRow 2 with rows 2 to 5 filled and row 6 blank returns 5. A blank startRow
            // returns startRow - 1, and with no blank row up to lastUsed the result is lastUsed.
            return row - 1;
        }

        /// <summary>
        /// Copies rows startRow..endRow, columns 1..maxCol, as shown text into memory.
        /// </summary>
        public MemoryExcelReader ReadAllToMemory(int startRow, int endRow, int maxCol)
        {
            var mem = new MemoryExcelReader();
            dynamic ws = sheet;
            // Makes one COM call per cell, so 1000 rows by 20 columns means 20,000 calls; an
            // endRow below startRow gives an empty reader.
            for (int r = startRow; r <= endRow; r++)
                for (int c = 1; c <= maxCol; c++)
                    mem.SetCell(r, c, cellText(ws, r, c));
            return mem;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            try
            {
                // Close(false) discards changes. A failure in Close or Quit is swallowed so that
                // the releases and the kill below still run.
                if (_workbook != null) ((dynamic)_workbook).Close(false);
                if (_excelApp != null) ((dynamic)_excelApp).Quit();
            }
            catch
            {
            }
            // Releases the workbook, then Workbooks, then the application, so each reference goes
            // before the object that owns it.
            foreach (object o in new[] { _workbook, _workbooks, _excelApp })
            {
                if (o != null && System.Runtime.InteropServices.Marshal.IsComObject(o))
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(o);
            }
            _workbook = null;
            _workbooks = null;
            _excelApp = null;
            // Excel can linger after Quit; end the process this reader started.
            if (_excelProcessId != 0)
            {
                try
                {
                    System.Diagnostics.Process.GetProcessById(_excelProcessId).Kill();
                }
                catch
                {
                }
            }
        }
    }
}
