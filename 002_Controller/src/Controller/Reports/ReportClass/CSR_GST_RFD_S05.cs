using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Refund statement report, holding a record count.
    /// </summary>
    public class CSR_GST_RFD_S05 : IScreenReport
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
        /// Recordset columns of a supply with payment of tax: C1 GSTIN of the recipient, C2
        /// invoice no., Date1 invoice date, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2", "Date1" }, SR.GstSources(1));

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Recipient GSTIN", "Invoice No.", "@Date" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> vals = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(vals, 3);
            _numOfRecords++;
            return SR.Row(vals);
        }
    }
}
