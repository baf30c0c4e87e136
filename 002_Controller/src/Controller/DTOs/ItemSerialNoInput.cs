/*
 * Gathers what serial-number entry needs for one voucher row. It holds item, mc, party and unit
 * names and codes, the voucher's identity, an inward flag and price figures. It also holds
 * auto-numbering settings (start number, digit count, optional prefix and frequency) and flags for
 * duplicates, read-only and price display. serialNoDetails and prevSerialNoDetails are separate
 * ItemSerialNoDetail lists, so a current set can be kept beside an earlier one.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ItemSerialNoInput
    {
		private string itemName;

		private string mcName;

		private string partyName;

		private string vchNo;

		private bool isInward;

		private string seriesName;

		private int vchType;

		private DateTime vchDate;

		private int itemCode;

		private string unitName;

		private int mcCode;

		private bool autoNumber;

		private int startNo;

		private int noOfDigits;

		private bool usePrefix;

		private string prefix;

		private int vchCode;

		private int partyCode;

		private double qty;

		private double price;

		private double amount;

		private int rowNo;

		private double mrp;

		private List<ItemSerialNoDetail> serialNoDetails;

		private List<ItemSerialNoDetail> prevSerialNoDetails;

		private double salePrice;

		private double purchasePrice;

		private bool allowDuplicate;

		private bool isReadOnly;

		private bool showPrice;

		/// <summary>
		/// Holds an int; ItemSrNoAutoNumFreq defines 0 to 3 for none, daily, monthly and yearly.
		/// </summary>
		private int autoNumFreq;

		private bool isModified;

		private int accCode;

		private int batchCode;

		private int refCode;

		private int stockTransferType;

		private int formMode;
	}
}
