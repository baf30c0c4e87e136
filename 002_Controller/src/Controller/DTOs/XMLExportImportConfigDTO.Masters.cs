using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The master-export settings the export screen saves and reloads: the masters to export and whether
    /// (and as on which date) closing balances, revenue accounts included, go with them.
    /// </summary>
    public partial class XMLExportImportConfigDTO
    {
        public List<MastDet2ExportDTO> MastDetail { get => _lstXMLMastDet2; set => _lstXMLMastDet2 = value; }
        public bool ExportMastersClosingBal { get; set; }
        public bool ExportRevenueAccounts { get; set; }
        public DateTime ExportDate { get; set; }
    }
}
