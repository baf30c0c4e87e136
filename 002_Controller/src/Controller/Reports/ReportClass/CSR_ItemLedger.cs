/*
 * Builds a stock ledger for one item. An opening row sets the opening stock, and each later row
 * adds its receipts and issues, so every line shows the running closing quantity and value. The
 * cumulative receipt and issue figures live in fields, so init and generateReport clear them
 * before a run, and the rows must come opening first, then movements in order. Movement lines
 * carry their voucher code, so a line can be opened from the report.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemLedger : IScreenReport
    {
        string itemName;
		string unitName;
		double openingQty;
		double openingValue;
		double receiptQty;
		double receiptValue;
		double issueQty;
		double issueValue;
		int qtyDecimals;
		int valueDecimals;
		RepOptionsDTO repOptions;
		int repMode;
        List<SRFieldInfoDTO> fieldInfos;

		/// <summary>
		/// Recordset columns of an item ledger row. I1 = 0 marks the opening balance row; D1/D2
		/// are the quantity and value received, D3/D4 the quantity and value issued.
		/// </summary>
		const string SRC_ROWTYPE = "I1", SRC_DATE = "Date1", SRC_VCHTYPE = "C1", SRC_VCHNO = "C2", SRC_PARTICULARS = "C3",
			SRC_RCPTQTY = "D1", SRC_RCPTVAL = "D2", SRC_ISSQTY = "D3", SRC_ISSVAL = "D4", SRC_VCHCODE = "L1";
		/// <summary>
		/// This is the value of I1 that marks the opening-balance row.
		/// </summary>
		const int ROW_OPENING = 0;

		public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
		public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

		public void init(RepOptionsDTO p_RepOpt)
		{
			repOptions = p_RepOpt;
			// The item name comes from MasterName1, and is empty when no options are given.
			itemName = p_RepOpt == null ? "" : p_RepOpt.MasterName1;
			// Quantity and value are both kept to two decimal places.
			qtyDecimals = 2;
			valueDecimals = 2;
			fieldInfos = null;
			resetTotals();
		}

		void resetTotals()
		{
			// The opening figures are cleared too, so a report with no opening row closes from a
			// zero opening.
			openingQty = openingValue = receiptQty = receiptValue = issueQty = issueValue = 0;
		}

		public bool generateReport()
		{
			if (repOptions == null) return false;
			resetTotals();
			return true;
		}

		public List<SRFieldInfoDTO> getFieldsInfo()
		{
			if (fieldInfos != null) return fieldInfos;
			// The added fields are numbered from 4, after the fields that VoucherFields returns.
			// The row values put date, voucher type and number ahead of Particulars to line up
			// with them.
			fieldInfos = new List<SRFieldInfoDTO>(ScreenReportData.VoucherFields())
			{
				ScreenReportData.Field(4, "Particulars", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Amount(5, "Rcpt. Qty.", 1200),
				ScreenReportData.Amount(6, "Rcpt. Value", 1300),
				ScreenReportData.Amount(7, "Issue Qty.", 1200),
				ScreenReportData.Amount(8, "Issue Value", 1300),
				ScreenReportData.Field(9, "Closing Qty.", 1200, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
				ScreenReportData.Field(10, "Closing Value", 1300, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
			};
			return fieldInfos;
		}

		/// <summary>
		/// The opening row sets the opening stock; every other row adds its receipt and issue to
		/// the running figures, and the closing columns show opening + receipts - issues.
		/// </summary>
		public SRRepDataDTO getSRRepData(object recordset)
		{
			bool opening = ScreenReportData.Lng(recordset, SRC_ROWTYPE) == ROW_OPENING;
			// These stay zero on the opening line, so its movement columns show 0.
			double rQty = 0, rVal = 0, iQty = 0, iVal = 0;
			if (opening)
			{
				// The opening stock is the opening row's receipts less its issues. For example, D1
				// of 120 and D3 of 20 give an opening quantity of 100.
				openingQty = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_RCPTQTY) - ScreenReportData.Dbl(recordset, SRC_ISSQTY), qtyDecimals);
				openingValue = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_RCPTVAL) - ScreenReportData.Dbl(recordset, SRC_ISSVAL), valueDecimals);
			}
			else
			{
				// Each movement is rounded before it is added, so the running totals are sums of
				// rounded figures.
				rQty = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_RCPTQTY), qtyDecimals);
				rVal = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_RCPTVAL), valueDecimals);
				iQty = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_ISSQTY), qtyDecimals);
				iVal = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_ISSVAL), valueDecimals);
				receiptQty += rQty;
				receiptValue += rVal;
				issueQty += iQty;
				issueValue += iVal;
			}
			// Closing is opening plus all receipts so far less all issues so far. For example, an
			// opening of 100 with receipts of 50 and issues of 30 so far gives 120.
			SRRepDataDTO row = ScreenReportData.Row(new List<object>
			{
				opening ? (object)null : ScreenReportData.Date(recordset, SRC_DATE),
				opening ? "" : ScreenReportData.Text(recordset, SRC_VCHTYPE),
				opening ? "" : ScreenReportData.Text(recordset, SRC_VCHNO),
				opening ? "Opening" : ScreenReportData.Text(recordset, SRC_PARTICULARS),
				rQty, rVal, iQty, iVal,
				System.Math.Round(openingQty + receiptQty - issueQty, qtyDecimals),
				System.Math.Round(openingValue + receiptValue - issueValue, valueDecimals),
			}, opening ? SpecialEffectsConstants.SPECIAL_EFFECTS_STATIC_DETAILS : 0);
			// Only movement lines get a voucher code to drill into; the opening line has no
			// voucher.
			if (!opening)
				row.OnEnterInfo = new SROnEnterInfoDTO { VchCode = ScreenReportData.Lng(recordset, SRC_VCHCODE) };
			return row;
		}

		public List<ReportColumnInfo> getColumns()
		{
			return ScreenReportData.Columns(getFieldsInfo());
		}
	}
}
