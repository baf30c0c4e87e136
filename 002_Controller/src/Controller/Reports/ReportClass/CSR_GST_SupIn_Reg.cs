using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report class that holds its options, field layout, mode and filter text between
    /// calls.
    /// </summary>
    public class CSR_GST_SupIn_Reg : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        int repMode;
        string filterText;
        /// <summary>
        /// The same highlight value appears in the outward-supply register, so both registers
        /// should change it together.
        /// </summary>
        const int highlightColor = 5592515;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an inward supply: Date1 date, C1 voucher no., C2 supplier, C3
        /// GSTIN, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, L1 voucher code.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3" }, SR.GstSources(1));

        void reset() { filterText = (repOptions.Text1 ?? "").Trim(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. No.", "Supplier", "GSTIN" }, SR.GST_HEADINGS)));
        }

        /// <summary>
        /// With a filter text only suppliers whose name or GSTIN holds it are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (filterText.Length > 0 && ((string)v[2]).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) < 0
                && ((string)v[3]).IndexOf(filterText, StringComparison.OrdinalIgnoreCase) < 0) return null;
            SR.GstTotal(v, 4);
            return SR.VchRow(recordset, "L1", v);
        }
	}
}
