using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for a GSTR-1 table opened on entry, holding a record count.
    /// </summary>
    public class CSR_GSTR1_Table12_OnEnter:IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an HSN line: C1 HSN code, C2 description, C3 unit (UQC), D10
        /// quantity, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2", "C3", "D10", null }, SR.GstSources(1));

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "HSN", "Description", "UQC", "%Quantity", "#Total Value" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// The total value of an HSN line is its taxable value with all its tax.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(vals, 5);
            vals[4] = Math.Round((double)vals[5] + (double)vals[10], 2);
            _numOfRecords++;
            return SR.Row(vals);
        }
    }
}
