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
    public class CSR_PartyCashRecdAgnstBill : IScreenReport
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
        /// Recordset columns of a cash receipt against a bill: C1 party, C2 bill no., Date1 bill
        /// date, D1 bill amount, Date2 date received, D2 cash received, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "Date1", "D1", "Date2", "D2", null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("Party", "Bill No.", "@Bill Date", "#Bill Amount", "@Received On", "#Cash Received", "!Days Taken"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[6] = v[4] == null ? 0L : SR.Days((DateTime)v[4], (DateTime?)v[2]);
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
