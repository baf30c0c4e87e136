using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report laid out over a fixed number of columns.
    /// </summary>
    public class CSR_GST_TDSTCSDet : IScreenReport
    {
        const int columnCount = 11;
        /// <summary>
        /// The key columns are counted within columnCount, so 3 of the 11 leave 8 other columns.
        /// </summary>
        const int keyColumnCount = 3;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a TDS/TCS credit: C1 deductor's GSTIN, C2 deductor, C3 month, D1
        /// amount paid (or net supplies), D2 IGST, D3 CGST, D4 SGST/UTGST, C4 status, Date1 date
        /// accepted, C5 remarks.
        /// </summary>
        static readonly string[] SRC = { "C1", "C2", "C3", "D1", "D2", "D3", "D4", null, "C4", "Date1", "C5" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("GSTIN", "Deductor", "Month", "#Amount", "#IGST", "#CGST", "#SGST/UTGST", "#Total Credit", "Status", "@Accepted On", "Remarks"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            v[keyColumnCount + 4] = Math.Round((double)v[4] + (double)v[5] + (double)v[6], 2);
            return SR.Row(v);
        }
	}
}
