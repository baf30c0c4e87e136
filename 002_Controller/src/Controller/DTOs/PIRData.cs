/*
 * One dated stock movement for an item at a material centre, with issued and received quantities,
 * price, rate, amount and balances.
 */
using System;

namespace Controller.DTOs
{
	public partial class PIRData
	{
		private double quantity;

		private DateTime date;

		private double price;

		private double amount;

		private double balanceQuantity;

		private double balanceAmount;

		private double issuedQuantity;

		private double receivedQuantity;

		private string voucherNo;

		private string voucherType;

		private double rate;

		private long itemCode;

		private long materialCentreCode;
	}
}
