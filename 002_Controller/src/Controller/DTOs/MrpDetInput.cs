/*
 * Bundles what editing the MRP rows of one voucher row needs: item, unit, batch and mc names and
 * the item, mc and voucher codes. It also holds MRP, sale and purchase prices, quantity, voucher
 * type, row number, form mode, a modified flag and the MRPDetails list.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class MrpDetInput
    {
		private string itemName;

		private string unitName;

		private double mrp;

		private double salePrice;

		private double purchasePrice;

		private string batchNo;

		private string mcName;

		private bool isModified;

		private double qty;

		private int vchType;

		private int rowNo;

		private int formMode;

		private long itemCode;

		private long mcCode;

		private long vchCode;

		private List<MRPDetails> mrpDetails;
	}
}
