using System;

namespace Controller.Helpers
{
    /// <summary>
    /// Holds COM objects for one open workbook. _disposed makes repeated Dispose calls detectable.
    /// </summary>
    public sealed class ExcelComReader : IDisposable
    {
        private object _excelApp;

        private object _workbooks;

        private object _workbook;

        private bool _disposed;

        private int _excelProcessId;

        private string _filePath;

        private int _sheetIndex;

        /// <summary>
        /// Returns the thread id and writes the owning process id to procId.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(int hWnd, out int procId);
    }
}
