using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTPurchaseRegister : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a purchase: Date1 date, C1 voucher no., C2 supplier's bill no.,
        /// Date2 bill date, C3 supplier, C4 GSTIN, D1 to D5 taxable value, IGST, CGST, SGST/UTGST
        /// and cess, D6 other charges, L1 voucher code.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "Date2", "C3", "C4" }, SR.GstSources(1), new[] { "D6", null });

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Vch. No.", "Bill No.", "@Bill Date", "Supplier", "GSTIN" }, SR.GST_HEADINGS, new[] { "#Other Charges", "#Invoice Value" })));
        }

        /// <summary>
        /// The invoice value is the taxable value with its tax and other charges.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 6);
            v[13] = Math.Round((double)v[6] + (double)v[11] + (double)v[12], 2);
            return SR.VchRow(recordset, "L1", v);
        }
    }
}
