using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report listing common GST mistakes, holding a record count.
    /// </summary>
    public class CSR_GST_CommonMistakes : IScreenReport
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
        /// Recordset columns of a voucher found with a mistake: C1 the mistake, Date1 date, C2
        /// voucher type, C3 voucher no., C4 party, C5 what is wrong in it, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = { "C1", "Date1", "C2", "C3", "C4", "C5" };
        private string _curMistake;

        private void reset() { _numOfRecords = 0; _curMistake = null; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Mistake", "@Date", "Vch. Type", "Vch. No.", "Party", "Details"));
        }

        /// <summary>
        /// Vouchers come grouped by mistake; the mistake is named on its first voucher.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if ((string)v[0] == _curMistake) v[0] = ""; else _curMistake = (string)v[0];
            _numOfRecords++;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
