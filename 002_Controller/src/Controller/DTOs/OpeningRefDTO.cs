/*
 * One opening reference for an account, with optional reference and due dates, amounts and an
 * adjusted flag; drCr is a short here.
 */
using System;

namespace Controller.DTOs
{
	public partial class OpeningRefDTO
	{
		private int srNo;

		private short refType;

		private string refNo;

		private DateTime? refDate;

		private DateTime? dueDate;

		private double amount;

		private double balance;

		private double debitAmount;

		private double creditAmount;

		private int accountCode;

		private string remarks;

		private int refCode;

		private short drCr;

		private bool isAdjusted;
	}
}
