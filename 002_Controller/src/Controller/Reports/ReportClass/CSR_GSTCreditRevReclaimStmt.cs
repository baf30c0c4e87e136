/*
 * Turns each recordset line of a credit reversal and reclaim statement into a screen row, working
 * out how much reversed tax is still to be reclaimed. init must run with non-null options before
 * getSRRepData, because only then does reset create the totals arrays and the result list that
 * getSRRepData writes to. Each call reads the line kind and adds detail amounts to the running
 * totals. SectionLine then builds the row from the layout and SRC, and the last column is
 * overwritten with the line's own or the group's pending amount. Every returned row is also kept
 * in _resultList.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using Controller.DTOs;
using Domain;
using Heimdall;
using System;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class CSR_GSTCreditRevReclaimStmt: IScreenReport
    {
        private RepOptionsDTO _repOptions;
        private List<SRFieldInfoDTO> _fieldInfos;
        private List<SRRepDataDTO> _resultList;
        private string _fieldName;

        private Func<int, (string, bool)> voucherTypeProperties;
        private Func<string, string, bool> isPropertySet;
        private Action<string, string> updatePropertyInfoByRef;
        private Action updateFieldInfo;

        private string ml_groupName;
        private int ml_vchType;

        private long ml_recNo;
        /// <summary>
        /// Five slots each. Index 4 holds the to-reclaim sum, and indices 0 to 3 of _grandTotals
        /// take D1 to D4 of every detail line.
        /// </summary>
        private double[] _groupTotals,_grandTotals;
        
        private List<ReclaimEntry> _entries;
        internal class ReclaimEntry
        {
            private DateTime _date;
            private string _particulars;
            private double _taxableValue;
            private double _igst;
            private double _cgst;
            private double _sgst;
            private double _cess;
            private double _reversedIgst;
            private double _reversedCgst;
            private double _reversedSgst;
            private double _reversedCess;
            private double _reclaimedIgst;
            private double _reclaimedCgst;
            private double _reclaimedSgst;
            private double _reclaimedCess;
            private double _balanceIgst;
            private double _balanceCgst;
            private double _balanceSgst;
            private double _balanceCess;
            private bool _isGroupRow;
            private long _recNo;
        }

        public RepOptionsDTO RepOpt { get { return _repOptions; } set { _repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// Clearing _fieldInfos makes the next getFieldsInfo rebuild the layout. With null options
        /// the old totals and lists stay as they were.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { _repOptions = p_RepOpt; _fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return _repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a line: I2 line kind (heading, detail, group total), Date1 date,
        /// C1 particulars, D1 taxable value, D2 tax, D3 tax reversed, D4 tax reclaimed, L1 record
        /// no.
        /// </summary>
        private static readonly string[] SRC = { "Date1", "C1", "D1", "D2", "D3", "D4", null };

        /// <summary>
        /// Starts a run with fresh totals, an empty result list and an empty entry list.
        /// </summary>
        private void reset() { _groupTotals = new double[5]; _grandTotals = new double[5]; _resultList = new List<SRRepDataDTO>(); _entries = new List<ReclaimEntry>(); }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // The seven headings line up by position with SRC, whose null last slot is the
            // to-reclaim column filled in getSRRepData.
            return _fieldInfos ?? (_fieldInfos = SR.Layout("@Date", "Particulars", "#Taxable Value", "#Tax", "#Reversed", "#Reclaimed", "#To Reclaim"));
        }

        /// <summary>
        /// What is still to be reclaimed is what was reversed less what was reclaimed; group totals
        /// add up the details since the last group total, grand totals all of them.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            bool detail = SR.Lng(recordset, "I2") == SR.LINE_DETAIL;
            // Rounded to two places after subtracting: reversed 150.456 less reclaimed 100.123
            // gives 50.333, stored as 50.33. Heading and total lines compute it too but don't use
            // it.
            double toReclaim = Math.Round(SR.Dbl(recordset, "D3") - SR.Dbl(recordset, "D4"), 2);
            // Only detail lines add to the sums, so a total line's own D values never count twice.
            if (detail) { _groupTotals[4] += toReclaim; _grandTotals[4] += toReclaim; for (int i = 0; i < 4; i++) _grandTotals[i] += SR.Dbl(recordset, "D" + (i + 1)); }
            // Taken before _groupTotals is handed to SectionLine, so a total line shows the sum as
            // it stood when the line was read.
            double pending = _groupTotals[4];
            SRRepDataDTO row = SR.SectionLine(recordset, getFieldsInfo(), SRC, 2, _groupTotals);
            // Column 6 is the last layout column. Lines that are neither detail nor total keep
            // what SectionLine put there.
            if (detail) row.RepFields[6] = toReclaim;
            else if (row.SpecialEffects == SpecialEffectsConstants.SPECIAL_EFFECTS_TOTALS) row.RepFields[6] = Math.Round(pending, 2);
            // Holds the record number of the latest line read.
            ml_recNo = SR.Lng(recordset, "L1");
            _resultList.Add(row);
            return row;
        }
    }
}
