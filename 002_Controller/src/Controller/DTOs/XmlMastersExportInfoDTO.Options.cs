using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The options the master-data export screen fills: the masters chosen (MasterDetCol), the entry-date
    /// filter, the details to take with them, and the closing balances (as on ExportDate) with the profit and
    /// loss figures the screen computes for them.
    /// </summary>
    public partial class XmlMastersExportInfoDTO
    {
        public List<XmlMastDetDTO> MasterDetCol { get => _mstDetLst ?? (_mstDetLst = new List<XmlMastDetDTO>()); set => _mstDetLst = value; }
        public bool EntryDateSelected { get; set; }
        public DateTime StartDate { get => _mstExpFrDt; set => _mstExpFrDt = value; }
        public DateTime EndDate { get => _mstExpToDt; set => _mstExpToDt = value; }
        public bool IncludeMastersCreated { get; set; }
        public bool IncludeMastersModified { get; set; }
        public bool ExportBatch { get; set; }
        public bool ExportBills { get; set; }
        public bool ExportMRP { get; set; }
        public bool ExportParam { get; set; }
        public bool ExportSerialNo { get; set; }
        public bool ExportUnclearedEntries { get; set; }
        public bool ExportMastersClosingBal { get; set; }
        public bool ExportRevenueAccounts { get; set; }
        public DateTime ExportDate { get => _mstAsOnDt; set => _mstAsOnDt = value; }
        public bool PLReportRan { get; set; }
        public Dictionary<long, double> ClosingStockByAcc { get; set; }
        public double NettProfitLoss { get; set; }
    }
}
