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
    public class CSR_GST_RFD_S04 : IScreenReport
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
        /// Recordset columns of an export (or SEZ) invoice without payment of tax: C1 invoice no.,
        /// Date1 invoice date, C2 shipping bill (or endorsement) no., Date2 its date, D1 invoice
        /// value, D2 turnover of zero-rated supply.
        /// </summary>
        private static readonly string[] SRC = { "C1", "Date1", "C2", "Date2", "D1", "D2" };

        private void reset() { _numOfRecords = 0; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Invoice No.", "@Invoice Date", "Shipping Bill No.", "@Shipping Bill Date", "#Invoice Value", "#Zero-rated Turnover"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            _numOfRecords++;
            return SR.Row(SR.Values(recordset, getFieldsInfo(), SRC));
        }
    }
}
