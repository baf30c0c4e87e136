/*
 * Holds one serial-number record for a voucher line: the voucher's date, type, number and code,
 * item, mc and party codes, price figures, reference voucher, batch, expiry and net amount. Item,
 * voucher, reference, account and batch codes and srNo are long here, while ItemSerialNoDetail
 * holds them as int.
 */
using System;

namespace Controller.DTOs
{
    public partial class ItemSerialNoDataDTO
    {
		private DateTime vchDate;

		private int vchType;

		private string vchNo;

		private long vchCode;

		private long itemCode;

		private string serialNo;

		private int mcCode;

		private int partyCode;

		private double qty;

		private double price;

		private double amount;

		private double mrp;

		private double salePrice;

		private double purchasePrice;

		/// <summary>
		/// status is a short here but an int in ItemSerialNoDetail.
		/// </summary>
		private short status;

		private Descriptions descriptions;

		private long refCode;

		private DateTime refDate;

		private string refNo;

		private long accCode;

		private long batchCode;

		private long srNo;

		private double discount;

		private double tax;

		private DateTime expiryDate;

		private double netAmount;
	}
}
