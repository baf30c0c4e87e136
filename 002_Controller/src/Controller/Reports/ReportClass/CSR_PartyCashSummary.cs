using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report that keeps its options, mode and field layout.
    /// </summary>
    public class CSR_PartyCashSummary : IScreenReport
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
        /// Recordset columns of a party: C1 party, L1 cash receipts, D1 their total, D2 the most
        /// received in cash on one day.
        /// </summary>
        static readonly string[] SRC = { "C1", "L1", "D1", "D2", null };
        /// <summary>
        /// Cash of this much or more from one person on one day is not allowed (section 269ST).
        /// </summary>
        const double CASH_LIMIT = 200000;

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Party", "!Receipts", "#Cash Received", "%Highest in a Day", "Remarks"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool over = (double)v[3] >= CASH_LIMIT;
            v[4] = over ? "Cash limit exceeded" : "";
            return SR.Row(v, over ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
	}
}
