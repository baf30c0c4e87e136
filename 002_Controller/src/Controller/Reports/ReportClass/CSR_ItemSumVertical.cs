/*
 * Shows one stock summary line per item: group, opening quantity and value, receipts, issues, a
 * closing quantity worked out here, and a closing value taken straight from the recordset. The
 * item fields are overwritten on each row and hold only the latest row, so nothing accumulates
 * between lines.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_ItemSumVertical : IScreenReport
    {
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
		/// <summary>
		/// These hold only the current row's figures and are overwritten by each call to
		/// getSRRepData.
		/// </summary>
		string groupName;
		string itemName;
		double openingQty;
		double openingValue;
		double receiptQty;
		double issueQty;
		double closingQty;
		double closingValue;
		bool showZero;

		/// <summary>
		/// Recordset columns of an item line: C1 item, C2 group, D1/D2 opening quantity and value,
		/// D3 quantity received, D4 quantity issued, D5 closing value (the engine values the stock).
		/// </summary>
		const string SRC_ITEM = "C1", SRC_GROUP = "C2", SRC_OPQTY = "D1", SRC_OPVAL = "D2", SRC_RCPTQTY = "D3", SRC_ISSQTY = "D4", SRC_CLVAL = "D5";

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

        public void init(RepOptionsDTO p_RepOpt)
        {
            repOptions = p_RepOpt;
            fieldInfos = null;
        }

        public bool generateReport()
        {
            // No state needs clearing, because each row overwrites every figure it uses.
            if (repOptions == null) return false;
            return true;
        }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            if (fieldInfos != null) return fieldInfos;
            // Quantities use plain double fields, and opening and closing values use Amount
            // fields.
            fieldInfos = new List<SRFieldInfoDTO>
            {
                ScreenReportData.Field(1, "Item", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(2, "Group", 1800, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
                ScreenReportData.Field(3, "Op. Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(4, "Op. Value", 1300),
                ScreenReportData.Field(5, "Rcpt. Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(6, "Issue Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Field(7, "Cl. Qty.", 1100, ScreenReportData.ALIGN_RIGHT, ScreenReportData.TYPE_DOUBLE),
                ScreenReportData.Amount(8, "Cl. Value", 1300),
            };
            return fieldInfos;
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
			itemName = ScreenReportData.Text(recordset, SRC_ITEM);
			groupName = ScreenReportData.Text(recordset, SRC_GROUP);
			openingQty = ScreenReportData.Dbl(recordset, SRC_OPQTY);
			openingValue = ScreenReportData.Dbl(recordset, SRC_OPVAL);
			receiptQty = ScreenReportData.Dbl(recordset, SRC_RCPTQTY);
			issueQty = ScreenReportData.Dbl(recordset, SRC_ISSQTY);
			// The closing quantity is opening plus receipts less issues, rounded to four places.
			// For example, 100 + 40 - 25.5 gives 114.5.
			closingQty = System.Math.Round(openingQty + receiptQty - issueQty, 4);
			// The closing value is taken as supplied rather than derived, so it need not equal the
			// opening value plus any movement value.
			closingValue = ScreenReportData.Dbl(recordset, SRC_CLVAL);
			return ScreenReportData.Row(new List<object> { itemName, groupName, openingQty, openingValue, receiptQty, issueQty, closingQty, closingValue });
        }

        public List<ReportColumnInfo> getColumns()
        {
            return ScreenReportData.Columns(getFieldsInfo());
        }
	}
}
