using System;
using System.IO;

namespace Controller.Helpers
{
    /// <summary>
    /// Owns the StreamWriter. Dispose it to flush and close the file.
    /// </summary>
    public sealed class ImportErrorLogger : IDisposable
    {
        private StreamWriter _sw;

        private string ERR_FILE;

        private int _failureCount;

        private int _successCount;

        private bool _disposed;

        private readonly string _reportsPath;

        private readonly string _moduleHeader;

        public ImportErrorLogger() : this("ImportLog", " List Of Errors Encountered During Import ")
        {
        }

        /// <summary>
        /// A log named after the module, in the Reports folder beside the program, headed by
        /// moduleHeader.
        /// </summary>
        public ImportErrorLogger(string moduleName, string moduleHeader)
        {
            _reportsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports");
            _moduleHeader = moduleHeader ?? string.Empty;
            ERR_FILE = Path.Combine(_reportsPath, (moduleName ?? "ImportLog") + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".txt");
        }

        public string FilePath => ERR_FILE;

        /// <summary>
        /// Starts the log file with its header.
        /// </summary>
        public void Begin()
        {
            Directory.CreateDirectory(_reportsPath);
            _sw = new StreamWriter(ERR_FILE, false);
            _sw.WriteLine(_moduleHeader.Trim());
            _sw.WriteLine(new string('-', Math.Max(10, _moduleHeader.Trim().Length)));
        }

        /// <summary>
        /// Writes one error line.
        /// </summary>
        public void WriteLine(string message)
        {
            if (_sw == null) Begin();
            _sw.WriteLine(message);
            _failureCount++;
        }

        /// <summary>
        /// Counts a row that went through, for the summary of an import.
        /// </summary>
        public void RecordSuccess()
        {
            _successCount++;
        }

        /// <summary>
        /// Closes the log; an import (bimport) gets a summary line. Returns whether any error was
        /// written; a log without errors is deleted.
        /// </summary>
        public bool End(bool bimport = false)
        {
            if (_sw != null)
            {
                if (bimport)
                    _sw.WriteLine("Errors: " + _failureCount + "  Imported: " + _successCount);
                _sw.Dispose();
                _sw = null;
            }
            bool hasErrors = _failureCount > 0;
            if (!hasErrors)
            {
                try
                {
                    if (File.Exists(ERR_FILE)) File.Delete(ERR_FILE);
                }
                catch
                {
                }
            }
            return hasErrors;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _sw?.Dispose();
            _sw = null;
        }
    }
}
