/*
 * Describes one MRP row: sale and purchase prices, quantity and alternate quantity, amount, unit
 * type, batch number and code, remarks, discount, and the item and mc codes. MrpDetInput carries a
 * list of these.
 */
namespace Controller.DTOs
{
    public partial class MRPDetails
    {
		private int srNo;

		private double mrp;

		private double salePrice;

		private double purchasePrice;

		private double qty;

		private double altQty;

		private double amount;

		private int unitType;

		private string batchNo;

		private long batchCode;

		private string remarks;

		private long itemCode;

		private int mcCode;

		private double discount;
	}
}
