using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>What the user chose when a row fails during an import.</summary>
    public enum ErrorChoice { Skip, SkipAll, AbortImport }

    /// <summary>What the engine tells the user about a failed row.</summary>
    public class ErrorPromptContext
    {
        public int RowNo { get; set; }
        public string VchTypeName { get; set; }
        public string VchSeriesName { get; set; }
        public string VchNo { get; set; }
        public DateTime VchDate { get; set; }
        public string ErrorMessage { get; set; }
    }

    public partial class ImportVchEngine
    {
    }
}
