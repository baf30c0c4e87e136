/*
 * Shows the GST summary of a composition dealer in sections, each line going through SectionLine
 * with one shared totals array. Amounts start in the second column, and the same offset is passed
 * to SectionLine for reading amounts and for totals. Without the details option, lines that
 * SectionLine leaves with effect 0 are dropped only after it has processed them. Those hidden
 * lines therefore still pass through it with the totals array. init with non-null options must
 * come first, since reset creates that array.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTSumamry_Composition : IScreenReport
    {
        private const int ColumnCount = 11;
        private const int AmountStartColumn = 2;
        /// <summary>
        /// Sets the size of the totals array at eight slots.
        /// </summary>
        private const int AmountColumnCount = 8;

        private const int Section1 = 1;
        private const int Section2 = 2;
        private const int Section3 = 3;
        private const int Section4 = 4;
        private const int Section5 = 5;
        private const int Section6 = 6;
        private bool _showDetails;

        private int _fromMonth;
        private int _toMonth;
        private bool _isQuarterly;

        private double _total01, _total02, _total03, _total04, _total05, _total06, _total07, _total08, _total09, _total10, _total11, _total12, _total13, _total14, _total15, _total16, _total17, _total18;
        private List<object> _rows;
        private RepOptionsDTO _repOptions;
        private int _numOfRecords;
        private List<SRFieldInfoDTO> _fieldInfos;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 section (1 to 6), I2 line kind (heading, detail,
        /// section total), C1 particulars, D1 to D5 turnover, IGST, CGST, SGST/UTGST and cess,
        /// D6 invoice value, D7 other amount, L1 number of vouchers, C2 remarks.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1), new[] { "D6", "D7", "L1", "C2" });
        private double[] _sectionTotals;

        private void reset()
        {
            _sectionTotals = new double[AmountColumnCount];
            _showDetails = _repOptions.FullDet;
            _numOfRecords = 0;
            // A quarter number above zero marks a quarterly run.
            _isQuarterly = _repOptions.QuarterNo > 0;
            _fromMonth = _repOptions.StartMonth;
            _toMonth = _repOptions.EndMonth;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout("Particulars", "#Turnover", "#IGST", "#CGST", "#SGST/UTGST", "#Cess", "#Total Tax", "#Invoice Value", "#Other Amount", "!Vouchers", "Remarks"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // AmountStartColumn - 1 gives index 1, the first amount column after the particulars.
            SRRepDataDTO row = SR.SectionLine(recordset, getFieldsInfo(), SRC, AmountStartColumn - 1, _sectionTotals, AmountStartColumn - 1);
            // Returning null hides the line. The check comes after SectionLine, so that call sees
            // the line the same way with or without details.
            if (row.SpecialEffects == 0 && !_showDetails) return null;
            // Counts only rows actually returned.
            _numOfRecords++;
            return row;
        }
    }
}
