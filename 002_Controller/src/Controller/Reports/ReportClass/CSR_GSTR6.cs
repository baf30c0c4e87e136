using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;
namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the GSTR-6 return, holding a record count.
    /// </summary>
    public class CSR_GSTR6:IScreenReport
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
        /// Recordset columns of a line of the ISD return: I2 line kind (heading, detail, section
        /// total), C1 particulars (recipient or supplier), C2 GSTIN, D1 to D5 taxable value, IGST,
        /// CGST, SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2" }, SR.GstSources(1));
        private double[] _secTot;

        private void reset() { _numOfRecords = 0; _secTot = new double[6]; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Particulars", "GSTIN" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            _numOfRecords++;
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 2, _secTot, 2);
        }
    }
}
