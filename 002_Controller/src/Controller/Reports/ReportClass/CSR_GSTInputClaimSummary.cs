using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using Controller.DTOs;
using Domain;
using Heimdall;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report for the input credit claim summary, keeping running totals across all rows.
    /// </summary>
    public class CSR_GSTInputClaimSummary : IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        
        /// <summary>
        /// Holds the same four values as the named constants below, so a change here must be
        /// matched there.
        /// </summary>
        static readonly int[] gstType = new int[] { 3, 5, 6, 10 };
        private const int GstTypeA = 3;
        private const int GstTypeB = 5;
        private const int GstTypeC = 6;
        private const int GstTypeD = 10;

        /// <summary>
        /// Running totals for taxable value, each tax head, and the eligible, ineligible, reversed,
        /// claimed and balance amounts.
        /// </summary>
        private double _totalTaxable, _totalIgst, _totalCgst, _totalSgst, _totalCess, _totalEligible, _totalIneligible, _totalReversed, _totalClaimed, _totalBalance;
        private int _numOfRecords;

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I1 GST type of the purchases (3, 5, 6, 10), C1 particulars,
        /// D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, D6 eligible ITC, D7 ineligible,
        /// D8 reversed, D9 claimed.
        /// </summary>
        private static readonly string[] SRC = SR.Join(new[] { "C1" }, SR.GstSources(1), new[] { "D6", "D7", "D8", "D9", null });

        private void reset()
        {
            _totalTaxable = _totalIgst = _totalCgst = _totalSgst = _totalCess = _totalEligible = _totalIneligible = _totalReversed = _totalClaimed = _totalBalance = 0;
            _numOfRecords = 0;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return _fieldInfos ?? (_fieldInfos = SR.Layout(SR.Join(new[] { "Particulars" }, SR.GST_HEADINGS, new[] { "#Eligible", "#Ineligible", "#Reversed", "#Claimed", "#Balance" })));
        }

        /// <summary>
        /// Lines of the known GST types are summed; the balance to claim is the eligible ITC less
        /// what was reversed and claimed. A line of another type closes with the totals.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            if (Array.IndexOf(gstType, (int)SR.Lng(recordset, "I1")) < 0)
                return SR.Row(new List<object> { "Total", Math.Round(_totalTaxable, 2), Math.Round(_totalIgst, 2), Math.Round(_totalCgst, 2), Math.Round(_totalSgst, 2), Math.Round(_totalCess, 2),
                    SR.TaxTotal(_totalIgst, _totalCgst, _totalSgst, _totalCess), Math.Round(_totalEligible, 2), Math.Round(_totalIneligible, 2), Math.Round(_totalReversed, 2),
                    Math.Round(_totalClaimed, 2), Math.Round(_totalBalance, 2) }, SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS);
            SR.GstTotal(v, 1);
            double bal = Math.Round((double)v[7] - (double)v[9] - (double)v[10], 2);
            v[11] = bal;
            _totalTaxable += (double)v[1]; _totalIgst += (double)v[2]; _totalCgst += (double)v[3]; _totalSgst += (double)v[4]; _totalCess += (double)v[5];
            _totalEligible += (double)v[7]; _totalIneligible += (double)v[8]; _totalReversed += (double)v[9]; _totalClaimed += (double)v[10]; _totalBalance += bal;
            _numOfRecords++;
            return SR.Row(v);
        }
    }
}
