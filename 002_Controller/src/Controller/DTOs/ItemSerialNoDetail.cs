/*
 * Carries the same serial-number fields as ItemSerialNoDataDTO, but every code and srNo is an int
 * and status is an int rather than a short. ItemSerialNoInput keeps its current and previous
 * serial rows as lists of this type.
 */
using System;

namespace Controller.DTOs
{
    public partial class ItemSerialNoDetail
    {
		private DateTime vchDate;

		private int vchType;

		private int vchCode;

		private int itemCode;

		private string serialNo;

		private int mcCode;

		private string vchNo;

		private int partyCode;

		private int srNo;

		private double qty;

		private double price;

		private double amount;

		private double mrp;

		private double salePrice;

		private double purchasePrice;

		private int status;

		private DateTime refDate;

		private string refNo;

		private Descriptions descriptions;

		private int refCode;

		private int accCode;

		private int batchCode;

		private double discount;

		private double tax;

		private DateTime expiryDate;

		private double netAmount;
	}
}
