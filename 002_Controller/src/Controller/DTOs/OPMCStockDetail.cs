/*
 * Holds the opening stock of one item at one material centre: quantities and price in main and
 * alternate units, batch and serial flags, and lists of batch references, MRP details, parameter
 * stock details and serial numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Controller.Constants;

namespace Controller.DTOs
{
	public partial class OPMCStockDetail
	{
		private int materialCentreCode;

		private string materialCentreName;

		private double quantity;

		private double altQuantity;

		private double amount;

		private long itemCode;

		private string unitName;

		private string altUnitName;

		private bool isBatchWise;

		private short stockType;

		private double price;

		private int srNo;

		private bool isSerialWise;

		private string batchNo;

		private long batchCode;

		private int unitCode;

		private string remarks;

		private long voucherCode;

		private int altUnitCode;

		private int decimalPlaces;

		private DateTime openingDate;

		private double mainQuantity;

		private double mainPrice;

		private double conversionFactor;

		/// <summary>
		/// These three counts are stored apart from the lists below, so nothing here keeps them
		/// equal to those lists' sizes.
		/// </summary>
		private int paramCount;

		private int batchCount;

		private int serialCount;

		private List<BatchReference> batchReferences;

		private List<MRPDetails> mrpDetails;

		private List<ParamStockDetails> paramStockDetails;

		/// <summary>
		/// A second BatchReference list held separately from batchReferences, so a change to one
		/// list does not appear in the other.
		/// </summary>
		private List<BatchReference> stockUomBatchReferences;

		private List<ItemSerialNoDetail> itemSerialNoDetails;
	}
}
