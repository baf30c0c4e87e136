using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ImportVchResultDTO members the program reads and sets.
    /// </summary>
    public partial class ImportVchResultDTO
    {
        public string ErrorLogPath { get; set; }
        public string FatalError { get; set; }
        public bool IsClean { get; set; }
        public int RowsFailed { get; set; }
        public int RowsRead { get; set; }
        public int VouchersAdded { get; set; }
        public int VouchersOverwritten { get; set; }
    }
}
