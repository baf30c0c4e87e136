using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;




namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for tax on advances, holding options and field layout.
    /// </summary>
    public class CSR_GSTTaxOnAdvance : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an advance: Date1 date, C1 voucher no., C2 party, D1 amount
        /// received (tax included), D2 tax rate, I1 = 1 when the supply is inter-state, L1 voucher
        /// code.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "C2", "D1", "D2" };

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("@Date", "Vch. No.", "Party", "#Advance", "%Rate", "#Taxable Value", "#IGST", "#CGST", "#SGST/UTGST", "#Total Tax"));
        }

        /// <summary>
        /// The advance includes the tax: taxable value = advance x 100 / (100 + rate); the tax is
        /// IGST on an inter-state supply, else half CGST and half SGST.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            double amt = (double)v[3], rate = (double)v[4];
            double taxable = Math.Round(amt * 100 / (100 + rate), 2), tax = Math.Round(amt - taxable, 2);
            bool inter = SR.Lng(recordset, "I1") == 1;
            double half = Math.Round(tax / 2, 2);
            v[5] = taxable; v[6] = inter ? tax : 0d; v[7] = inter ? 0d : half; v[8] = inter ? 0d : Math.Round(tax - half, 2); v[9] = tax;
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
