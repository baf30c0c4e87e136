using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Refund statement with two sections.
    /// </summary>
    public class CSR_GST_RFD_S01A:IScreenReport
    {
        private const int FirstSection = 1;
        private const int SecondSection = 2;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line of the refund statement: I1 section (1 the refund claimed,
        /// 2 the invoices it rests on), I2 line kind (heading, detail, section total), C1 GSTIN or
        /// particulars, C2 invoice no., Date1 invoice date, D1 to D5 taxable value, IGST, CGST,
        /// SGST/UTGST and cess.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1", "C2", "Date1" }, SR.GstSources(1));
        private double[] _secTot;

        private void reset() { _numOfRecords = 0; _secTot = new double[6]; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "GSTIN / Particulars", "Invoice No.", "@Date" }, SR.GST_HEADINGS)));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            int section = (int)SR.Lng(recordset, "I1");
            if (section != FirstSection && section != SecondSection) return null;
            _numOfRecords++;
            return SR.SectionLine(recordset, getFieldsInfo(), SRC, 3, _secTot, 3);
        }
    }
}
