using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report whose showDetails option switches between detail and summary rows.
    /// </summary>
    public class CSR_GST_eWayBill : IScreenReport
    {
        bool showDetails;
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a voucher: Date1 date, C1 voucher no., C2 party, D1 value, C3
        /// e-way bill no., Date2 its date, Date3 valid up to, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "C3", "Date2", "Date3", null };

        void reset() { showDetails = repOptions.FullDet; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. No.", "Party", "#Value", "E-Way Bill No.", "@EWB Date", "@Valid Upto", "Status"));
        }

        /// <summary>
        /// Status on the report date: not generated, valid or expired. Without details only the
        /// bills that need attention (not generated or expired) are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            DateTime? upto = (DateTime?)v[6];
            string status = ((string)v[4]).Trim() == "" ? "Not Generated" : upto.HasValue && upto.Value.Date < SR.AsOn(repOptions).Date ? "Expired" : "Valid";
            if (!showDetails && status == "Valid") return null;
            v[7] = status;
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
