/*
 * Works out gross profit by item: quantity sold, sale value, cost, the profit in money and the
 * profit as a percentage of sales. The sale and cost totals add up across rows in fields, and init
 * and generateReport clear them before a run.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	public class CSR_ItemWiseGP : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        /// <summary>
        /// The sale value and cost summed over all rows so far.
        /// </summary>
        double totalSales;
		double totalCost;

		/// <summary>
		/// Recordset columns of an item line: C1 item, D1 quantity sold, D2 sale value, D3 cost of
		/// the goods sold.
		/// </summary>
		const string SRC_ITEM = "C1", SRC_QTY = "D1", SRC_SALES = "D2", SRC_COST = "D3";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
            totalSales = 0;
            totalCost = 0;
        }

        public bool generateReport()
        {
            if (repOptions == null) return false;
            // These are cleared again so that a second run does not add to the last one.
            totalSales = 0;
            totalCost = 0;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Amount(2, "Qty. Sold", 1100),
                ScreenReportData.Amount(3, "Sale Value", 1400),
                ScreenReportData.Amount(4, "Cost", 1400),
                ScreenReportData.Amount(5, "Gross Profit", 1400),
                ScreenReportData.Field(6, "GP %", 800, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            double sales = ScreenReportData.Dbl(recordset, SRC_SALES);
            double cost = ScreenReportData.Dbl(recordset, SRC_COST);
            // The totals add the unrounded amounts.
            totalSales += sales;
            totalCost += cost;
            // Gross profit is sales less cost, rounded to two places; for example, 2,000 less
            // 1,500 gives 500. GP % is Percent of that profit over the sale value.
            return ScreenReportData.Row(new List<object> { ScreenReportData.Text(recordset, SRC_ITEM), ScreenReportData.Dbl(recordset, SRC_QTY), sales, cost, System.Math.Round(sales - cost, 2), ScreenReportData.Percent(sales - cost, sales) });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
    }
}
