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
    public class CSR_InvalidTaxRateAccVch : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a tax line of an accounting voucher: Date1 date, C1 voucher type,
        /// C2 voucher no., C3 account, D1 taxable value, D2 tax charged, D3 rate of the tax
        /// account, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = { "Date1", "C1", "C2", "C3", "D1", "D2", "D3", null, null };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout("@Date", "Vch. Type", "Vch. No.", "Account", "#Taxable Value", "#Tax", "%Rate", "%Applied Rate", "Remarks"));
        }

        /// <summary>
        /// The applied rate is the tax as a percentage of the taxable value; it is invalid when it
        /// differs from the account's rate by more than 0.05.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double applied = SR.Percent((double)v[5], (double)v[4]);
            bool valid = Math.Abs(applied - (double)v[6]) <= 0.05;
            v[7] = applied;
            v[8] = valid ? "" : "Invalid tax rate";
            return SR.VchRow(recordset, "L1", v, valid ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
        }
	}
}
