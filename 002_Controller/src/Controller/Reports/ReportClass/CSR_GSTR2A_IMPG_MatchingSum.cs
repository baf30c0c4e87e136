/*
 * Compares bills of entry for imported goods month by month between the books and GSTR-2A, both by
 * count and by IGST. getSRRepData maps the five source columns, then fills in the difference and a
 * status. A month matches only when both counts agree and the IGST gap is under one rupee. reset
 * copies the month range and GSTIN from the options when init receives them.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTR2A_IMPG_MatchingSum : IScreenReport
    {
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private string _gstin;
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a month: C1 month, L1 bills of entry in the books, D1 their IGST,
        /// L2 bills of entry in GSTR-2A, D2 their IGST.
        /// </summary>
        private static readonly string[] SRC = { "C1", "L1", "D1", "L2", "D2" };

        private void reset() { _fromMonth = _repOptions.StartMonth; _toMonth = _repOptions.EndMonth; _gstin = _repOptions.Text2; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Month", "!BOE (Books)", "#IGST (Books)", "!BOE (2A)", "#IGST (2A)", "#Difference", "Status"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            // Books less 2A, rounded to two places.
            double diff = Math.Round((double)v[2] - (double)v[4], 2);
            v[5] = diff;
            // The long casts need Values to hand back longs for the count columns. For example, 12
            // and 12 bills with IGST of 5000.40 and 5000.00 give a difference of 0.40 and Matched.
            // 12 and 11 bills give Mismatch whatever the IGST.
            v[6] = (long)v[1] == (long)v[3] && Math.Abs(diff) < 1 ? "Matched" : "Mismatch";
            return SR.Row(v);
        }
    }
}
