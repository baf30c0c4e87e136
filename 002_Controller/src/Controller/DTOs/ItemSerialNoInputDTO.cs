/*
 * Holds the same fields as ItemSerialNoInput except showPrice. Here the item, party, account,
 * batch, reference and voucher codes are long, and mcCode stays an int. The current and previous
 * serial rows are lists of ItemSerialNoDataDTO rather than ItemSerialNoDetail, so moving data
 * between the two classes needs each code widened or narrowed.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ItemSerialNoInputDTO
    {
		private string itemName;

		private string mcName;

		private string partyName;

		private string vchNo;

		private string seriesName;

		private bool isInward;

		private int vchType;

		private DateTime vchDate;

		private int mcCode;

		private string unitName;

		private int rowNo;

		private bool autoNumber;

		private int startNo;

		private int noOfDigits;

		private bool usePrefix;

		private string prefix;

		private long vchCode;

		private int stockTransferType;

		private double qty;

		private double price;

		private double amount;

		private int formMode;

		private double mrp;

		/// <summary>
		/// Kept apart from prevSerialNoData, so the earlier rows survive while this list is edited.
		/// </summary>
		private List<ItemSerialNoDataDTO> serialNoData;

		private List<ItemSerialNoDataDTO> prevSerialNoData;

		private double salePrice;

		private double purchasePrice;

		private bool allowDuplicate;

		private bool isReadOnly;

		private bool isModified;

		private int autoNumFreq;

		private long itemCode;

		private long partyCode;

		private long accCode;

		private long batchCode;

		private long refCode;
	}
}
