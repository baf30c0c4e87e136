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
    }
}
