/*
 * Lists consumption by item: for each item consumed, its unit, the quantity, the value and the
 * average rate per unit. Each line depends only on its own recordset row, and getFieldsInfo caches
 * the five-column layout until init clears it.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemConSum : IScreenReport
    {
        long itemId;
        bool showValue;
        bool showZero;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;

        /// <summary>
        /// Recordset columns of a consumption line: C1 item consumed, C2 unit, D1 quantity
        /// consumed, D2 its value.
        /// </summary>
        const string SRC_ITEM = "C1", SRC_UNIT = "C2", SRC_QTY = "D1", SRC_VALUE = "D2";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
        }

        public bool generateReport()
        {
            return repOptions != null;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // The layout is built once and reused until init sets fieldInfos back to null.
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Unit", 800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(3, "Qty. Consumed", 1300),
                ScreenReportData.Amount(4, "Value", 1400),
                ScreenReportData.Field(5, "Avg. Rate", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Both figures are used as read, without rounding.
            double qty = ScreenReportData.Dbl(recordset, SRC_QTY), value = ScreenReportData.Dbl(recordset, SRC_VALUE);
            // The average rate is value / quantity, rounded to two places. For example, 1,250 for
            // 40 units gives 31.25. A zero quantity gives 0 instead of dividing, which would yield
            // infinity or NaN for doubles. A negative quantity or value passes its sign into the
            // rate.
            return ScreenReportData.Row(new List<object>
            {
                ScreenReportData.Text(recordset, SRC_ITEM), ScreenReportData.Text(recordset, SRC_UNIT), qty, value, qty == 0 ? 0d : System.Math.Round(value / qty, 2)
            });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }

	}
}
