/*
 * Lists items with the date of their last movement and the number of days they have stayed unmoved
 * up to the report's end date. The start and end dates are kept as ticks, taken from the options
 * by init and again by generateReport, and are rebuilt into dates on every row.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemUnmovedSum : IScreenReport
    {
        /// <summary>
        /// These are ticks of the options' StartDate and EndDate; 0 ticks stands for
        /// DateTime.MinValue.
        /// </summary>
        long startDate;
        long endDate;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

		/// <summary>
		/// Recordset columns of an item line: C1 item, C2 group, Date1 date of its last movement
		/// (empty when it never moved), D1/D2 closing quantity and value.
		/// </summary>
		const string SRC_ITEM = "C1", SRC_GROUP = "C2", SRC_LASTDATE = "Date1", SRC_QTY = "D1", SRC_VALUE = "D2";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            // Without options both dates fall back to 0 ticks.
            startDate = repOptions == null ? 0 : repOptions.StartDate.Ticks;
            endDate = repOptions == null ? 0 : repOptions.EndDate.Ticks;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            startDate = repOptions == null ? 0 : repOptions.StartDate.Ticks;
            endDate = repOptions == null ? 0 : repOptions.EndDate.Ticks;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Group", 1800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Last Movement", 1200, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
                ScreenReportData.Field(4, "Days Unmoved", 900, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_LONG),
                ScreenReportData.Field(5, "Cl. Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(6, "Cl. Value", 1300),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
			System.DateTime? last = ScreenReportData.Date(recordset, SRC_LASTDATE);
			// Both bounds are rebuilt from the stored ticks on every row.
			System.DateTime from = new System.DateTime(startDate), to = new System.DateTime(endDate);
			// Days run from the later of the last movement and the start date up to the end date.
			// For example, if the end is 100 days after the start and the item last moved 40 days
			// after the start, it shows 60. An item with no movement, or one that last moved
			// before the start, shows 100.
			long days = (long)(to.Date - (last.HasValue && last.Value > from ? last.Value.Date : from.Date)).TotalDays;
			// The last-movement date is shown as read, so a missing date stays blank.
			return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ITEM), ScreenReportData.Text(recordset, SRC_GROUP), last, days, ScreenReportData.Dbl(recordset, SRC_QTY), ScreenReportData.Dbl(recordset, SRC_VALUE) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
