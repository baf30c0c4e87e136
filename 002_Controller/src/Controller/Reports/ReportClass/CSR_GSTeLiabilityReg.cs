using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	/// <summary>
	/// Screen report that keeps its rows and reaches the screen through the callbacks held below.
	/// </summary>
	public class CSR_GSTeLiabilityReg : IScreenReport
	{
		RepOptionsDTO repOptions;
		List<SRFieldInfoDTO> fieldInfos;
		List<SRRepDataDTO> repData;
		string reportTitle;
		/// <summary>
		/// Takes a row index and returns the row text with a flag; it is set from outside this
		/// class.
		/// </summary>
		Func<int, (string, bool)> getRowText;
		/// <summary>
		/// Takes two strings and returns whether the user agreed.
		/// </summary>
		Func<string, string, bool> confirm;
		Action<string, string> showMessage;
		/// <summary>
		/// Called to redraw the report after rows change.
		/// </summary>
		Action refresh;
		string gstin;
		int repMode;
		bool isDetailed;
		long flags;
		/// <summary>
		/// 32768 is the single bit 2^15, so AND it with flags to test just that bit.
		/// </summary>
		const long flagMask = 32768L;

		List<CSR_GSTeLiabilityReg.LiabilityRow> rows;

		/// <summary>
		/// One liability document row. The tax parts, payment, balance, interest and fee are kept
		/// as separate doubles.
		/// </summary>
		internal class LiabilityRow
		{
			DateTime date;
			string docNo;
			string partyName;
			string partyGstin;
			string stateCode;
			double taxableValue;
			double igst;
			double cgst;
			double sgst;
			double cess;
			double totalTax;
			double paidAmount;
			double balance;
			double interest;
			double lateFee;
			bool isPaid;
			bool isReversed;
			bool isSelected;
			long id;
		}

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of a liability document: Date1 date, C1 document no., C2 party, C3
        /// GSTIN, C4 state code, D1 to D5 taxable value, IGST, CGST, SGST/UTGST and cess, D6 paid,
        /// D7 interest, D8 late fee, L1 id, L2 flags.
        /// </summary>
        static readonly string[] SRC = SR.Join(new[] { "Date1", "C1", "C2", "C3", "C4" }, SR.GstSources(1), new[] { "D6", null, "D7", "D8" });

        void reset() { repData = new List<SRRepDataDTO>(); rows = new List<LiabilityRow>(); isDetailed = repOptions.FullDet; gstin = repOptions.Text2; reportTitle = repOptions.RepTitle; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            return fieldInfos ?? (fieldInfos = SR.Layout(SR.Join(new[] { "@Date", "Doc. No.", "Party", "GSTIN", "State" }, SR.GST_HEADINGS, new[] { "#Paid", "#Balance", "#Interest", "#Late Fee" })));
        }

        /// <summary>
        /// The balance is the tax less what was paid; a document flagged with the 2^15 bit
        /// (reversed) shows no balance. Without details paid documents are left out.
        /// </summary>
        public SRRepDataDTO getSRRepData(object recordset)
        {
            List<object> v = SR.Values(recordset, getFieldsInfo(), SRC);
            SR.GstTotal(v, 5);
            flags = SR.Lng(recordset, "L2");
            bool reversed = (flags & flagMask) != 0;
            double bal = reversed ? 0d : Math.Round((double)v[10] - (double)v[11], 2);
            if (bal <= 0 && !isDetailed) return null;
            v[12] = bal;
            SRRepDataDTO row = SR.Row(v, bal > 0 ? SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS : 0);
            repData.Add(row);
            return row;
        }
	}
}
