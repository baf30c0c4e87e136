using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;
using Controller.Services;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// On-account batch report that uses TranServices, which is set once because the field is
    /// readonly.
    /// </summary>
    public class CSR_OnAccBatch : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        readonly TranServices tranServices;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an on-account entry of a batch: C1 batch, Date1 date, C2 voucher
        /// no., C3 party, D1 amount, D2 amount adjusted, L1 voucher code.
        /// </summary>
        const string SRC_BATCH = "C1", SRC_AMT = "D1", SRC_ADJ = "D2", SRC_VCHCODE = "L1";
        static readonly string[] SRC = { "C1", "Date1", "C2", "C3" };
        string curBatch;
        double batchPending;

        void reset() { curBatch = null; batchPending = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Batch", "@Date", "Vch. No.", "Party", "#Amount", "#Adjusted", "#Unadjusted", "%Batch Unadjusted"));
        }

        /// <summary>
        /// The batch is named on its first entry; its unadjusted amount runs over its entries.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            string batch = SR.Text(recordset, SRC_BATCH);
            if (batch == curBatch) vals[0] = "";
            else { curBatch = batch; batchPending = 0; }
            double amt = SR.Dbl(recordset, SRC_AMT), adj = SR.Dbl(recordset, SRC_ADJ), pending = Math.Round(amt - adj, 2);
            batchPending = Math.Round(batchPending + pending, 2);
            vals[4] = amt; vals[5] = adj; vals[6] = pending; vals[7] = batchPending;
            return SR.VchRow(recordset, SRC_VCHCODE, vals);
        }
	}
}
