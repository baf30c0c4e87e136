/*
 * One opening detail line with serial number, reference, voucher number, amount, account, an
 * optional due date, credit days and a string debit/credit marker.
 */
using System;
using Controller.Constants;

namespace Controller.DTOs
{
	public partial class OpDetailDTO
	{
		private int srNo;

		private string refName;

		private string voucherNo;

		private string remarks;

		private double amount;

		private int accountCode;

		private string accountName;

		private DateTime? dueDate;

		private int creditDays;

		private string drCr;
	}
}
