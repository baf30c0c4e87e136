/*
 * Carries the input for one item's parameter-wise stock entry: item, voucher, account and material
 * centre details, quantities and prices in main and alternate units, row flags, up to three
 * parameter captions and values, and lists of parameter stock details. No logic here relates one
 * field to another, so whatever fills the object must keep quantities, amounts and flags
 * consistent.
 */
using System.Collections.Generic;
using Controller.Constants;

namespace Controller.DTOs
{
	public partial class MultiParamStockInput
	{
		private string itemName;

		private string itemAlias;

		private bool isBatchWise;

		private bool isSerialWise;

		private short voucherType;

		private short stockUpdateType;

		private string parameter1;

		private string parameter2;

		private string parameter3;

		private long itemCode;

		private long materialCentreCode;

		private long unitCode;

		private string unitName;

		private long voucherCode;

		private bool isInward;

		private double quantity;

		private double altQuantity;

		private double price;

		private double amount;

		private double mainQuantity;

		private double mainPrice;

		private double altPrice;

		private double discount;

		private double netAmount;

		private double conversionFactor;

		private double stockValue;

		private int serialNo;

		private short entryType;

		private string voucherNo;

		private long accountCode;

		private System.DateTime voucherDate;

		private int itemSrNo;

		private int batchSrNo;

		private int paramSrNo;

		private bool isOpening;

		/// <summary>
		/// isModified, isDeleted, isNew and isValid are separate bools, so nothing in this class
		/// stops several from being true at once.
		/// </summary>
		private bool isModified;

		private bool isDeleted;

		private bool isNew;

		private bool isValid;

		private string remarks;

		private double balanceQuantity;

		private int decimalPlaces;

		private List<StockParamDetail> stockParamDetails;

		private string parameterCaption;

		private int parameterCount;

		private string parameter1Caption;

		private string parameter2Caption;

		private string parameter3Caption;

		/// <summary>
		/// These values are stored apart from parameter1 to parameter3, and nothing here keeps the
		/// two sets in step.
		/// </summary>
		private string parameter1Value;

		private string parameter2Value;

		private string parameter3Value;

		private string paramKey;

		private List<ParamStockDetails> paramStockDetails;

		/// <summary>
		/// Each inner list is one group of ParamStockDetails, kept apart from the flat
		/// paramStockDetails list.
		/// </summary>
		private List<List<ParamStockDetails>> paramStockDetailGroups;

		private string materialCentreName;

		private string accountName;

		private string altUnitName;

		private string batchNo;

		private string itemSerialNo;

		private string description;

		private bool isPending;

		private bool isStockUpdate;

		private bool isReject;
	}
}
