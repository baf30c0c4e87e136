using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report that keeps only its options and field layout.
    /// </summary>
    public class CSR_GST_eWayBillAudit : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a goods voucher: Date1 date, C1 voucher type, C2 voucher no., C3
        /// party, D1 invoice value, C4 e-way bill no., L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "C4", null };
        /// <summary>
        /// Consignments above this value need an e-way bill.
        /// </summary>
        const double EWB_LIMIT = 50000;

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Party", "#Value", "E-Way Bill No.", "Remarks"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            bool hasEwb = ((string)v[5]).Trim() != "";
            bool needed = (double)v[4] > EWB_LIMIT;
            v[6] = hasEwb ? (needed ? "OK" : "Generated below limit") : needed ? "E-Way Bill missing" : "Not required";
            return SR.VchRow(recordset, "L1", v, needed && !hasEwb ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
	}
}
