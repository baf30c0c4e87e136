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
        public object ProgressReport { get; set; }
        public int RecordErrorCount { get; set; }
        public object RecordErrorPrompt { get; set; }
        public DateTime StartDate { get; set; }
        public long StkTfrMCCode { get; set; }
        public int StkTfrMasterRange { get; set; }
        public List<XMLVchDetDTO> VchDetCol { get; set; }
    }
}
