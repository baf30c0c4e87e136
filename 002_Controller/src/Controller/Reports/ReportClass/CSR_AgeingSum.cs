/*
 * Summarises ageing by party: the party, its pending amount in each slab (read from D1 upward),
 * and the total across slabs. The slab count comes from the limits loaded by generateReport, or
 * from the defaults before then. That count fixes both the columns and how many D fields each row
 * reads.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using Domain.Enums;
using Domain.Entities;
using Domain.DTOs;
using Controller.Services;
using Controller.Helpers;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Domain.Inx.Wheat.Extensions;
using Heimdall.DBContext;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Reports.ReportClass
{
    public class CSR_AgeingSum : IScreenReport
    {
        private int[] timePeriods;
        private bool hasAllBuckets;
        private RepOptionsDTO rO;
        private int recGrp;
        private List<SRFieldInfoDTO> srFields;

        /// <summary>
        /// Recordset columns of a party: C1 party, then D1, D2, ... its pending amount in each
        /// ageing slab in order, the last one above the last slab.
        /// </summary>
        private const string SRC_PARTY = "C1";

        public RepOptionsDTO RepOpt { get { return rO; } set { rO = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            rO = p_RepOpt;
            srFields = null;
            timePeriods = null;
        }

        public bool generateReport()
        {
            if (rO == null) return false;
            timePeriods = ScreenReportData.AgeingSlabs();
            // True when the loaded slabs are as many as the default slabs.
            hasAllBuckets = timePeriods.Length == ScreenReportData.DEFAULT_AGEING_SLABS.Length;
            // Dropped so the columns are rebuilt for the new slab count.
            srFields = null;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (srFields != null) return srFields;
            int[] limits = timePeriods ?? ScreenReportData.DEFAULT_AGEING_SLABS;
            srFields = new List<SRFieldInfoDTO> { ScreenReportData.Field(1, "Party", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT) };
            srFields.AddRange(ScreenReportData.AgeingSlabFields(2, limits));
            // Total is numbered right after the slab columns, which start at 2.
            srFields.Add(ScreenReportData.Amount(3 + limits.Length, "Total", 1400));
            return srFields;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // One more than the limits, since the last column takes ages above the last limit; 4
            // limits read D1 to D5.
            int slabs = (timePeriods ?? ScreenReportData.DEFAULT_AGEING_SLABS).Length + 1;
            List<object> vals = new List<object> { ScreenReportData.Text(recordset, SRC_PARTY) };
            double total = 0;
            for (int i = 1; i <= slabs; i++)
            {
                double amt = ScreenReportData.Dbl(recordset, "D" + i);
                total += amt;
                vals.Add(amt);
            }
            // The sum is rounded once at the end, so 0.1 and 0.2 show a total of 0.3.
            vals.Add(System.Math.Round(total, 2));
            return ScreenReportData.Row(vals);
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
