/*
 * One sale or purchase voucher line, told apart by isSale, with quantity, price, amount and tax
 * held as decimal.
 */
using System;

namespace Controller.DTOs
{
	public partial class OrgSalePurcDetDTO
	{
		private string voucherNo;

		private DateTime voucherDate;

		private decimal quantity;

		private decimal price;

		private decimal amount;

		private decimal taxAmount;

		private int voucherType;

		private bool isSale;

		private int accountCode;
	}
}
