/*
 * Summarises on-account batches: for each batch its entries, amount, adjusted and unadjusted parts
 * and the adjusted percentage. Each line depends only on its own row.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_OnAccBatchSum : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a batch: C1 batch, L1 number of entries, D1 their amount, D2 the
        /// part adjusted.
        /// </summary>
        const string SRC_BATCH = "C1", SRC_COUNT = "L1", SRC_AMT = "D1", SRC_ADJ = "D2";

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Batch", "!Entries", "#Amount", "#Adjusted", "#Unadjusted", "%Adjusted %"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double amt = SR.Dbl(recordset, SRC_AMT), adj = SR.Dbl(recordset, SRC_ADJ);
            // Unadjusted is amount less adjusted; for example, 10,000 with 7,500 adjusted leaves
            // 2,500. Adjusted % is Percent of the adjusted part over the amount.
            return SR.Row(new List<object> { SR.Text(recordset, SRC_BATCH), SR.Lng(recordset, SRC_COUNT), amt, adj, Math.Round(amt - adj, 2), SR.Percent(adj, amt) });
        }
	}
}
