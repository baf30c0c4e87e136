using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Item summary report laid out across columns.
    /// </summary>
    public class CSR_ItemSumHorizontal : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an item: C1 item, D1 opening quantity, then D2 to D13 its net
        /// movement (receipts less issues) in each month of the period in order.
        /// </summary>
        const string SRC_ITEM = "C1", SRC_OPEN = "D1";
        const int MONTHS = 12;

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            DateTime start = repOptions != null && repOptions.StartDate != DateTime.MinValue ? repOptions.StartDate : new DateTime(DateTime.Today.Year, 4, 1);
            fieldInfos = SR.Layout("Item", "%Opening");
            for (int m = 0; m < MONTHS; m++)
                fieldInfos.Add(SR.RateCol(3 + m, start.AddMonths(m).ToString("MMM-yy", System.Globalization.CultureInfo.InvariantCulture), 1000));
            return fieldInfos;
        }

        /// <summary>
        /// Each month shows the closing quantity at its end: the opening carried through the net
        /// movements of the months so far.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            double bal = SR.Dbl(recordset, SRC_OPEN);
            List<object> vals = new List<object> { SR.Text(recordset, SRC_ITEM), bal };
            for (int m = 0; m < MONTHS; m++)
            {
                bal = Math.Round(bal + SR.Dbl(recordset, "D" + (m + 2)), 3);
                vals.Add(bal);
            }
            return SR.Row(vals);
        }
	}
}
