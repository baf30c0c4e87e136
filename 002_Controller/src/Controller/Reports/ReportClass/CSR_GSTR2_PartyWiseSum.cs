/*
 * Compares each party's purchases as booked with what GSTR-2 shows: both taxable values and taxes,
 * the tax difference and a status. Running totals of the five amounts are kept in _totals. init
 * and generateReport both recreate that array, so each run starts from zero, and getSRRepData
 * creates it if neither has run. The status first checks whether either side is empty, then
 * compares amounts against a one-rupee tolerance.
 */
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTR2_PartyWiseSum:IScreenReport
    {
        private const long ErrorColor = 255L;
        private const long MismatchColor = 7697919L;

        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private int _fromMonth;
        private int _toMonth;
        private string _fromPeriod;
        private string _toPeriod;
        private bool _showDetails;
        private bool _showMismatchOnly;
        /// <summary>
        /// Six slots, of which getSRRepData fills indices 0 to 4 in this order: books taxable,
        /// books tax, GSTR-2 taxable, GSTR-2 tax, difference.
        /// </summary>
        private double[] _totals;

        /// <summary>
        /// Recordset columns of a party line: C1 party, C2 GSTIN, D1/D2 taxable value and tax as in
        /// the books, D3/D4 as in GSTR-2.
        /// </summary>
        private const string SRC_PARTY = "C1", SRC_GSTIN = "C2", SRC_BOOKTAXABLE = "D1", SRC_BOOKTAX = "D2", SRC_RTNTAXABLE = "D3", SRC_RTNTAX = "D4";
        /// <summary>
        /// Inclusive, so a gap of exactly 1.00 still counts as matched.
        /// </summary>
        private const double Tolerance = 1.0;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            _repOptions = p_RepOpt;
            _fieldInfos = null;
            _totals = new double[6];
        }

        public bool generateReport()
        {
            if (_repOptions == null) return false;
            // Fresh totals for each run, so a second run on the same instance doesn't add onto the
            // first.
            _totals = new double[6];
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (_fieldInfos != null) return _fieldInfos;
            _fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "GSTIN", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(3, "Taxable (Books)", 1400),
                ScreenReportData.Amount(4, "Tax (Books)", 1300),
                ScreenReportData.Amount(5, "Taxable (GSTR-2)", 1400),
                ScreenReportData.Amount(6, "Tax (GSTR-2)", 1300),
                ScreenReportData.Amount(7, "Tax Difference", 1300),
                ScreenReportData.Field(8, "Status", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
            };
            return _fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Guards against a call made before init or generateReport.
            if (_totals == null) _totals = new double[6];
            double bTaxable = ScreenReportData.Dbl(recordset, SRC_BOOKTAXABLE), bTax = ScreenReportData.Dbl(recordset, SRC_BOOKTAX);
            double rTaxable = ScreenReportData.Dbl(recordset, SRC_RTNTAXABLE), rTax = ScreenReportData.Dbl(recordset, SRC_RTNTAX);
            // Books tax less GSTR-2 tax. Only this difference is rounded; the taxable gap compared
            // below isn't.
            double diff = System.Math.Round(bTax - rTax, 2);
            double[] vals = { bTaxable, bTax, rTaxable, rTax, diff };
            for (int i = 0; i < vals.Length; i++) _totals[i] += vals[i];
            // The GSTR-2 side is tested first, so a party with zeros on both sides reads Not in
            // GSTR-2. Books of 10000 / 1800 against 10000 / 1799 give a difference of 1.00, within
            // tolerance, so Matched. Against 10000 / 1795 the difference is 5.00, giving Mismatch.
            string status = rTaxable == 0 && rTax == 0 ? "Not in GSTR-2"
                : bTaxable == 0 && bTax == 0 ? "Not in Books"
                : System.Math.Abs(diff) <= Tolerance && System.Math.Abs(bTaxable - rTaxable) <= Tolerance ? "Matched" : "Mismatch";
            // Cells follow the eight layout columns in order.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_PARTY), ScreenReportData.Text(recordset, SRC_GSTIN), bTaxable, bTax, rTaxable, rTax, diff, status });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }


    }
}
