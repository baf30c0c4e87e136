using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the CMP-08 statement, holding options and field layout.
    /// </summary>
    public class CSR_GST_CPM08 : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line of the CMP-08 statement: I2 line kind (heading, detail,
        /// total), C1 description, D1 value, D2 to D5 IGST, CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1));
        private double[] totals;

        private void reset() { totals = new double[6]; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Description", "#Value", "#IGST", "#CGST", "#SGST/UTGST", "#Cess", "#Total Tax"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 1, totals, 1);
        }
    }
}
