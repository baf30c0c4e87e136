using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report that groups figures down to at most maxLevels levels.
    /// </summary>
    public class CSR_GrpMonthlySumDet : IScreenReport
    {
        /// <summary>
        /// The same depth limit appears in the IMS and profit and loss reports.
        /// </summary>
        const int maxLevels = 15;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a group or account: I1 its level (0 the group asked for), C1 name,
        /// D1 to D12 its net amount in each month of the period in order.
        /// </summary>
        const int MONTHS = 12;

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            DateTime start = repOptions != null && repOptions.StartDate != DateTime.MinValue ? repOptions.StartDate : new DateTime(DateTime.Today.Year, 4, 1);
            fieldInfos = SR.Layout("Particulars");
            for (int m = 0; m < MONTHS; m++)
                fieldInfos.Add(SR.RateCol(2 + m, start.AddMonths(m).ToString("MMM-yy", System.Globalization.CultureInfo.InvariantCulture), 1100));
            fieldInfos.Add(SR.RateCol(2 + MONTHS, "Total", 1300));
            return fieldInfos;
        }

        /// <summary>
        /// Names are indented by level (no deeper than maxLevels); the total adds up the months.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            int level = Math.Min(maxLevels, Math.Max(0, (int)SR.Lng(recordset, "I1")));
            List<object> v = new List<object> { new string(' ', level * 2) + SR.Text(recordset, "C1") };
            double total = 0;
            for (int m = 1; m <= MONTHS; m++)
            {
                double amt = SR.Dbl(recordset, "D" + m);
                total += amt;
                v.Add(amt);
            }
            v.Add(Math.Round(total, 2));
            repMode = level;
            return SR.Row(v, level == 0 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
        }
	}
}
