using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;


namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for GST expense details, holding its options and field layout.
    /// </summary>
    public class CSR_GSTExpenseDet : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an expense entry: Date1 date, C1 voucher type, C2 voucher no., C3
        /// expense account, C4 party, C5 GSTIN, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and
        /// cess, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3", "C4", "C5" }, SR.GstSources(1));

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. Type", "Vch. No.", "Expense", "Party", "GSTIN" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 6);
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
