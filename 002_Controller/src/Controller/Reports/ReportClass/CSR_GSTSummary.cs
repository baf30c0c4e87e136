/*
 * Builds the GST summary in sections, one screen row per recordset line, through SectionLine with
 * a single totals array shared across all lines. On each call SectionLine builds the row from the
 * layout and SRC, with amounts starting at index 1. The line's section number is then recorded,
 * and plain lines are dropped when the details option is off. Headings and total lines always
 * show, so the summary keeps its shape without details. reset creates the totals array and runs
 * from init only when options are given, so getSRRepData can't run before it.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTSummary : IScreenReport
    {
        private const int ColumnCount = 11;
        private const int AmountStartColumn = 2;
        /// <summary>
        /// Eight slots for the totals array created in reset.
        /// </summary>
        private const int AmountColumnCount = 8;

        private const int Section1 = 1;
        private const int Section2 = 2;
        private const int Section3 = 3;
        private const int Section4 = 4;
        private const int Section5 = 5;
        private const int Section6 = 6;
        private const int Section7 = 7;
        private const int Section8 = 8;
        private const int Section9 = 9;
        private const int Section10 = 10;
        private const int Section11 = 11;
        private bool _showDetails;
        private int _fromMonth;
        private bool _isQuarterly;
        private int _toMonth;
        /// <summary>
        /// Section number of the latest line read, whether shown or not.
        /// </summary>
        private long _recNo;

        private double _total01, _total02, _total03, _total04, _total05, _total06, _total07, _total08, _total09, _total10, _total11, _total12, _total13, _total14, _total15, _total16, _total17, _total18, _total19, _total20, _total21, _total22, _total23, _total24, _total25, _total26, _total27, _total28, _total29, _total30, _total31, _total32, _total33, _total34, _total35, _total36, _total37, _total38, _total39, _total40, _total41, _total42, _total43, _total44, _total45, _total46, _total47, _total48, _total49, _total50, _total51;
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
        /// Recordset columns of a line: I1 section (1 to 11), I2 line kind (heading, detail,
        /// section total), C1 particulars, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess,
        /// D6 invoice value, D7 other amount, L1 number of vouchers, C2 remarks.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1), new[] { "D6", "D7", "L1", "C2" });
        private double[] _sectionTotals;

        private void reset()
        {
            // A new array per run, so totals don't carry from one run to the next.
            _sectionTotals = new double[AmountColumnCount];
            _showDetails = _repOptions.FullDet;
            _numOfRecords = 0;
            // Any quarter number above zero counts as quarterly.
            _isQuarterly = _repOptions.QuarterNo > 0;
            _fromMonth = _repOptions.StartMonth;
            _toMonth = _repOptions.EndMonth;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // Particulars come first, then the GST headings, then invoice value, other amount,
            // voucher count and remarks, matching SRC by position.
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Particulars" }, SR.GST_HEADINGS, new[] { "#Invoice Value", "#Other Amount", "!Vouchers", "Remarks" })));
        }

        /// <summary>
        /// Details add to their section's totals, shown on the section's total line; without the
        /// details option only headings and totals are shown.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Index 1 serves as both the amount start and the totals start, since column 0 holds
            // the particulars.
            SRRepDataDTO row = SR.SectionLine(recordset, getFieldsInfo(), SRC, AmountStartColumn - 1, _sectionTotals, AmountStartColumn - 1);
            // Taken before the filter below, so it follows every line, including those not shown.
            _recNo = SR.Lng(recordset, "I1");
            // Effect 0 is a plain detail line; without details it is left out by returning null.
            if (row.SpecialEffects == 0 && !_showDetails) return null;
            _numOfRecords++;
            return row;
        }
    }
}
