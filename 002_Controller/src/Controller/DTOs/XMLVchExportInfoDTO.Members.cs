using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The XMLVchExportInfoDTO members the program reads and sets.
    /// </summary>
    public partial class XMLVchExportInfoDTO
    {
        public bool AbortRequested { get; set; }
        public DateTime EndDate { get; set; }
        public bool EntryDateSelected { get; set; }
        public string ErrorLogPath { get; set; }
        public bool ExportMastersAlso { get; set; }
        public string FileName { get; set; }
        public bool IncludeVchsCreated { get; set; }
        public bool IncludeVchsModified { get; set; }
        /// <summary>Called as records are exported: (total, done, detail text).</summary>
        public Action<int, int, string> ProgressReport { get; set; }
        public int RecordErrorCount { get; set; }
        /// <summary>Asked for each record that fails: the message; returns the option chosen (1 skip, 2 skip all, 3 abort).</summary>
        public Func<string, int> RecordErrorPrompt { get; set; }
        public DateTime StartDate { get; set; }
        public long StkTfrMCCode { get; set; }
        public int StkTfrMasterRange { get; set; }
        public List<XMLVchDetDTO> VchDetCol { get; set; }
    }
}
