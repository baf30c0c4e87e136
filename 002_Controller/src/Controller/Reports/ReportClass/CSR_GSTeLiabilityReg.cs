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
	}
}
