/*
 * Builds a first-in-first-out ageing of party bills, one row per bill, from records ordered by
 * party with the oldest bills first. The first row of each party loads its total unadjusted
 * receipts into credit. Each bill then uses up that credit, and the unsettled part goes into the
 * slab for the bill's age. Call init, then generateReport to load the slab limits and reset state,
 * then getSRRepData for each record in order.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AccAgeingFIFO : IScreenReport
    {
        private int[] timePeriods;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { rO = p_RepOpt; srFields = null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a bill, oldest first within each party: C1 party, C2 bill no.,
        /// Date1 bill date, D1 bill amount, D2 the party's total unadjusted receipts.
        /// </summary>
        private const string SRC_PARTY = "C1", SRC_BILLNO = "C2", SRC_DATE = "Date1", SRC_AMT = "D1", SRC_PARTYRECD = "D2";
        private string curParty;
        private double credit;

        public bool generateReport()
        {
            if (rO == null) return false;
            timePeriods = SR.AgeingSlabs();
            srFields = null;
            curParty = null;
            credit = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            srFields = SR.Layout("Party", "Bill No.", "@Date", "!Days", "#Pending");
            // Slab columns start at field 6; until generateReport runs, the default limits are
            // used.
            srFields.AddRange(SR.AgeingSlabFields(6, timePeriods ?? SR.DEFAULT_AGEING_SLABS));
            return srFields;
        }

        /// <summary>
        /// The party's receipts settle its oldest bills first; what stays pending of the bill goes
        /// into the slab of its age.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int[] limits = timePeriods ?? SR.DEFAULT_AGEING_SLABS;
            string party = SR.Text(recordset, SRC_PARTY);
            // A new party is recognised only by a change of name from the previous row.
            bool newParty = party != curParty;
            if (newParty) { curParty = party; credit = SR.Dbl(recordset, SRC_PARTYRECD); }
            double amt = SR.Dbl(recordset, SRC_AMT);
            // Example: credit 150 against bills of 100 and 80 settles 100, then 50, leaving 30
            // pending on the second bill.
            double adjusted = Math.Min(amt, Math.Max(0, credit));
            credit = Math.Round(credit - adjusted, 2);
            double pending = Math.Round(amt - adjusted, 2);
            DateTime? date = SR.Date(recordset, SRC_DATE);
            long days = SR.Days(SR.AsOn(rO), date);
            List<object> vals = new List<object> { newParty ? party : "", SR.Text(recordset, SRC_BILLNO), date, days, pending };
            int slab = SR.Slab(limits, days);
            // There is one column more than there are limits; the last column takes ages beyond
            // the highest limit.
            for (int i = 0; i <= limits.Length; i++) vals.Add(i == slab ? pending : 0d);
            return SR.Row(vals);
        }
    }
}
