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
    }
}
