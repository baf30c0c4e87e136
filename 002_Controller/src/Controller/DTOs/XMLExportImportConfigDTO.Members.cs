using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The XMLExportImportConfigDTO members the program reads and sets.
    /// </summary>
    public partial class XMLExportImportConfigDTO
    {
        public int DateType { get; set; }
        public DateTime EndDate { get; set; }
        public bool ExportRelevantMaster { get; set; }
        public string FileName { get; set; }
        public DateTime StartDate { get; set; }
        public List<VchDet2ExportDTO> VchDetail { get; set; }
    }
}
