using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// GSTR-2 matching summary over a range of months for one GSTIN, with a details switch.
    /// </summary>
    public class CSR_GSTR2_MatchingSum : IScreenReport
    {
        private int _fromMonth;
        private int _toMonth;
        private bool _showDetails;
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
        /// Recordset columns of a month: C1 month, L1 invoices in the books, D1 their tax, L2
        /// invoices on the portal, D2 their tax, L3 invoices matched, L4 mismatched.
        /// </summary>
        private static readonly string[] SRC = { "C1", "L1", "D1", "L2", "D2", "L3", "L4" };

        private void reset() { _showDetails = _repOptions.FullDet; _fromMonth = _repOptions.StartMonth; _toMonth = _repOptions.EndMonth; _gstin = _repOptions.Text2; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Month", "!Books", "#Tax (Books)", "!Portal", "#Tax (Portal)", "!Matched", "!Mismatch", "!Only in Books", "!Only on Portal", "#Tax Diff."));
        }

        /// <summary>
        /// Invoices neither matched nor mismatched are missing on the other side.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            long books = (long)v[1], portal = (long)v[3], paired = (long)v[5] + (long)v[6];
            v[7] = Math.Max(0, books - paired);
            v[8] = Math.Max(0, portal - paired);
            v[9] = Math.Round((double)v[2] - (double)v[4], 2);
            return SR.Row(v);
        }
    }
}
