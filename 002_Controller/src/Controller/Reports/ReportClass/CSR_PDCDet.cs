/*
 * Lists post-dated cheques, placing each amount in the Issued or the Receipt column by its type.
 * init fixes repMode from the options' PrintInstDet, and both the layout and every row branch on
 * it: mode 1 shows instrument type and number, mode 0 the short narration, each followed by two
 * narrations. getSRRepData must follow the same branches as getFieldsInfo so that the values line
 * up with the columns. Each line can be opened by its voucher code.
 */
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
	public class CSR_PDCDet : IScreenReport
	{
		RepOptionsDTO repOptions;
		int repMode;
		List<SRFieldInfoDTO> fieldInfos;

		/// <summary>
		/// Recordset columns of a PDC row: I1 is 1 for a cheque issued and 2 for one received;
		/// C10 (bank name) is read by the caller straight from the recordset.
		/// </summary>
		const string SRC_DATE = "Date1", SRC_TYPE = "I1", SRC_VCHNO = "C2", SRC_ACCOUNT = "C3", SRC_AMOUNT = "D1",
			SRC_INSTTYPE = "C4", SRC_INSTNO = "C5", SRC_SHORTNAR = "C6", SRC_NAR1 = "C7", SRC_NAR2 = "C8", SRC_VCHCODE = "L1";
		/// <summary>
		/// Only I1 == 1 counts as issued; any other value, 2 included, goes to the Receipt column.
		/// </summary>
		const int PDC_ISSUED = 1;

		public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
		public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }

		/// <summary>
		/// repMode 1 prints the instrument type and number before the narrations; 0 prints the
		/// short narration instead.
		/// </summary>
		public void init(RepOptionsDTO p_RepOpt)
		{
			repOptions = p_RepOpt;
			// repMode is fixed here, and the cached layout depends on it, so a later change to
			// PrintInstDet takes effect only through a new init.
			repMode = p_RepOpt != null && p_RepOpt.PrintInstDet ? 1 : 0;
			fieldInfos = null;
		}

		public bool generateReport()
		{
			return repOptions != null;
		}

		public List<SRFieldInfoDTO> getFieldsInfo()
		{
			if (fieldInfos != null) return fieldInfos;
			fieldInfos = new List<SRFieldInfoDTO>
			{
				ScreenReportData.Field(1, "PDC Date", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_DATE),
				ScreenReportData.Field(2, "Type", 700, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(3, "Vch. No.", 1100, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Field(4, "Account", 2500, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT),
				ScreenReportData.Amount(5, "PDC Issued", 1300),
				ScreenReportData.Amount(6, "PDC Receipt", 1300),
			};
			// A running id keeps the field ids consecutive in both modes. Mode 1 gives ids 7 and 8
			// to the instrument and 9 and 10 to the narrations; mode 0 gives 7 to the short
			// narration and 8 and 9 to the narrations.
			int id = 7;
			if (repMode == 1)
			{
				fieldInfos.Add(ScreenReportData.Field(id++, "Inst. Type", 1000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT));
				fieldInfos.Add(ScreenReportData.Field(id++, "Inst. No.", 1200, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT));
			}
			else
				fieldInfos.Add(ScreenReportData.Field(id++, "Short Narration", 2000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT));
			fieldInfos.Add(ScreenReportData.Field(id++, "Narration 1", 2000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT));
			fieldInfos.Add(ScreenReportData.Field(id, "Narration 2", 2000, ScreenReportData.ALIGN_LEFT, ScreenReportData.TYPE_TEXT));
			return fieldInfos;
		}

		/// <summary>
		/// One PDC row: the amount goes to the Issued or the Receipt column by the cheque's type.
		/// </summary>
		public SRRepDataDTO getSRRepData(object recordset)
		{
			bool issued = ScreenReportData.Lng(recordset, SRC_TYPE) == PDC_ISSUED;
			double amt = ScreenReportData.Dbl(recordset, SRC_AMOUNT);
			// The amount goes to one of the two amount columns and the other gets 0.
			List<object> vals = new List<object>
			{
				ScreenReportData.Date(recordset, SRC_DATE),
				issued ? "Issued" : "Rcpt",
				ScreenReportData.Text(recordset, SRC_VCHNO),
				ScreenReportData.Text(recordset, SRC_ACCOUNT),
				issued ? amt : 0d,
				issued ? 0d : amt,
			};
			// This must mirror the branch in getFieldsInfo, or the values would shift against the
			// columns.
			if (repMode == 1)
			{
				vals.Add(ScreenReportData.Text(recordset, SRC_INSTTYPE));
				vals.Add(ScreenReportData.Text(recordset, SRC_INSTNO));
			}
			else
				vals.Add(ScreenReportData.Text(recordset, SRC_SHORTNAR));
			vals.Add(ScreenReportData.Text(recordset, SRC_NAR1));
			vals.Add(ScreenReportData.Text(recordset, SRC_NAR2));
			return ScreenReportData.VchRow(recordset, SRC_VCHCODE, vals);
		}

		public List<ReportColumnInfo> getColumns()
		{
			return ScreenReportData.Columns(getFieldsInfo());
		}
	}
}
