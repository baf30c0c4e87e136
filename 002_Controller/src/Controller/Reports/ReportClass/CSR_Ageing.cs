/*
 * Ages pending bills, one row per bill: party, bill number, date, age in days, and the pending
 * amount placed in one ageing slab column. generateReport loads the slab limits and clears the
 * field list so the columns match them; until then the defaults apply. Each row is worked out from
 * its own record alone.
 */
using System.Collections.Generic;
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Controller.Services;
using Heimdall.DBContext;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_Ageing : IScreenReport
    {
        private int[] timePeriods;
        private bool naviAppr;
        private readonly TranServices tranService;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a pending bill: C1 party, C2 bill number, Date1 bill date, D1 amount
        /// pending.
        /// </summary>
        private const string SRC_PARTY = "C1", SRC_BILLNO = "C2", SRC_BILLDATE = "Date1", SRC_AMOUNT = "D1";
        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rO = p_RepOpt;
            srFields = null;
            timePeriods = null;
        }

        /// <summary>
        /// The slab limits come from the engine's ageing settings.
        /// </summary>
        public bool generateReport()
        {
            if (rO == null) return false;
            timePeriods = ScreenReportData.AgeingSlabs();
            // Columns built before the limits were loaded are dropped, so the slab headers follow
            // the new limits.
            srFields = null;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            int[] limits = timePeriods ?? ScreenReportData.DEFAULT_AGEING_SLABS;
            srFields = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Bill No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Bill Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(4, "Days", 700, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG),
            };
            // Slab columns start at field 5, after the four bill columns.
            srFields.AddRange(ScreenReportData.AgeingSlabFields(5, limits));
            return srFields;
        }

        /// <summary>
        /// The bill's age in days up to the report date (RepDate, else EndDate) puts its pending
        /// amount in the first slab whose limit it does not pass, or in the last column.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int[] limits = timePeriods ?? ScreenReportData.DEFAULT_AGEING_SLABS;
            // A report date left at MinValue counts as unset, so the period end is used.
            System.DateTime asOn = rO.RepDate != System.DateTime.MinValue ? rO.RepDate : rO.EndDate;
            System.DateTime? billDate = ScreenReportData.Date(recordset, SRC_BILLDATE);
            // A bill without a date gets age 0 and lands in the first slab; the time of day is
            // ignored.
            long days = billDate.HasValue ? (long)(asOn.Date - billDate.Value.Date).TotalDays : 0;
            double amount = ScreenReportData.Dbl(recordset, SRC_AMOUNT);
            List<object> vals = new List<object> { ScreenReportData.Text(recordset, SRC_PARTY), ScreenReportData.Text(recordset, SRC_BILLNO), billDate, days };
            int slab = 0;
            while (slab < limits.Length && days > limits[slab]) slab++;
            // There are limits.Length + 1 columns, with the amount in exactly one and 0 in the
            // rest.
            for (int i = 0; i <= limits.Length; i++) vals.Add(i == slab ? amount : 0d);
            return ScreenReportData.Row(vals);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
