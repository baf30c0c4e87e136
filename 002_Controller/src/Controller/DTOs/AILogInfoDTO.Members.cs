using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The AILogInfoDTO members the program reads and sets.
    /// </summary>
    public partial class AILogInfoDTO
    {
        public string CreatedBy { get; set; }
        public string DocType { get; set; }
        public string ErrorMessage { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int LogID { get; set; }
        public string PartyName { get; set; }
        public DateTime ScanDateTime { get; set; }
        public int Status { get; set; }
        public string VchNo { get; set; }
    }
}
