/*
 * Turns IMS invoice rows into a screen report, one line per invoice: supplier, GSTIN, document
 * number and date, taxable and tax amounts rounded to two places, the action as text, and remarks.
 * Both init and generateReport clear the running totals and the accepted and rejected counters, so
 * each run starts from zero. getSRRepData calls init itself when the totals were never set up.
 * getFieldsInfo builds the eight-column layout once and caches it, and getColumns derives the grid
 * columns from that layout. GetIMStatusVal2Str is static, so other code can turn an action code
 * into display text without an instance.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_IMS : IScreenReport
    {
        const int amountDecimals = 2;
        const int maxLevels = 15;
        const long redColor = 255L;
        const long orangeColor = 33023L;
        const string actionAccepted = "A";
        const string actionPending = "P";
        const string actionRejected = "R";
        const string actionNone = "N";
        /// <summary>
        /// The column ids 1 to 8 are also the indexes into totals and subTotals, which is why those
        /// arrays get colRemarks + 1 slots.
        /// </summary>
        const int colSupplier = 1;
        const int colGstin = 2;
        const int colDocNo = 3;
        const int colDocDate = 4;
        const int colTaxable = 5;
        const int colTax = 6;
        const int colAction = 7;
        const int colRemarks = 8;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showDetails;
        bool showSummary;
        int acceptedCount;
        int rejectedCount;
		double[] totals;
		double[] subTotals;
		string filterText;

		/// <summary>
		/// Recordset columns of an IMS invoice row; C4 holds the action code (A, P, R or N).
		/// </summary>
		const string SRC_SUPPLIER = "C1", SRC_GSTIN = "C2", SRC_DOCNO = "C3", SRC_DOCDATE = "Date1",
			SRC_TAXABLE = "D1", SRC_TAX = "D2", SRC_ACTION = "C4", SRC_REMARKS = "C5";

		public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
		public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

		/// <summary>
		/// Display text of an IMS action code; an unknown code is shown as it is.
		/// </summary>
		public static string GetIMStatusVal2Str(string code)
		{
			// A null code becomes empty, and the code is trimmed and upper-cased before matching,
			// so " a " maps to Accepted. An unknown code comes back as passed in, untrimmed, and
			// null stays null.
			switch ((code ?? "").Trim().ToUpperInvariant())
			{
				case actionAccepted: return "Accepted";
				case actionPending: return "Pending";
				case actionRejected: return "Rejected";
				case actionNone: return "No Action";
				default: return code;
			}
		}

		public void init(RepOptionsDTO p_RepOpt)
		{
			repOptions = p_RepOpt;
			fieldInfos = null;
			// The arrays are indexed directly by colTaxable and colTax.
			totals = new double[colRemarks + 1];
			subTotals = new double[colRemarks + 1];
			acceptedCount = 0;
			rejectedCount = 0;
		}

		public bool generateReport()
		{
			if (repOptions == null) return false;
			// These are cleared again here so that a second run on the same instance does not add
			// to the previous run's totals and counts.
			totals = new double[colRemarks + 1];
			subTotals = new double[colRemarks + 1];
			acceptedCount = 0;
			rejectedCount = 0;
			return true;
		}

		public List<SRFieldInfoDTO> getFieldsInfo()
		{
			// The layout is cached. init sets fieldInfos to null to force a rebuild.
			if (fieldInfos != null) return fieldInfos;
			fieldInfos = new List<SRFieldInfoDTO>
			{
				ScreenReportData.Field(colSupplier, "Supplier", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(colGstin, "GSTIN", 1600, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(colDocNo, "Doc. No.", 1200, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(colDocDate, "Doc. Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
				ScreenReportData.Amount(colTaxable, "Taxable Amt.", 1400),
				ScreenReportData.Amount(colTax, "Tax Amt.", 1300),
				ScreenReportData.Field(colAction, "Action", 1000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(colRemarks, "Remarks", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
			};
			return fieldInfos;
		}

		/// <summary>
		/// One invoice row with amounts rounded to amountDecimals; the taxable and tax amounts are
		/// added to the running totals, and accepted and rejected invoices are counted.
		/// </summary>
		public SRRepDataDTO getSRRepData(object recordset)
		{
			// This covers a row that arrives before any init. Calling init here also clears
			// fieldInfos and both counters.
			if (totals == null) init(repOptions);
			// The counters below compare this code exactly with "A" and "R", while
			// GetIMStatusVal2Str trims and upper-cases it first.
			string action = ScreenReportData.Code(recordset, SRC_ACTION);
			// Each amount is rounded before it is added, so the totals are sums of rounded
			// figures. For example, two rows of 10.333 add 10.33 twice, giving 20.66 rather than
			// 20.67.
			double taxable = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_TAXABLE), amountDecimals);
			double tax = System.Math.Round(ScreenReportData.Dbl(recordset, SRC_TAX), amountDecimals);
			totals[colTaxable] += taxable;
			totals[colTax] += tax;
			if (action == actionAccepted) acceptedCount++;
			else if (action == actionRejected) rejectedCount++;
			// The eight values must stay in the order of the fields built in getFieldsInfo.
			return ScreenReportData.Row(new List<object>
			{
				ScreenReportData.Text(recordset, SRC_SUPPLIER),
				ScreenReportData.Text(recordset, SRC_GSTIN),
				ScreenReportData.Text(recordset, SRC_DOCNO),
				ScreenReportData.Date(recordset, SRC_DOCDATE),
				taxable,
				tax,
				GetIMStatusVal2Str(action),
				ScreenReportData.Text(recordset, SRC_REMARKS),
			});
		}

		public List<ReportColumnInfo> getColumns()
		{
			return ScreenReportData.Columns(getFieldsInfo());
		}

	}
}
