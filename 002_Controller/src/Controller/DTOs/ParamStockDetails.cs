/*
 * Holds a wide set of stock-related values in one object. These include range pairs such as
 * ItemCodeFrom and ItemCodeTo, MinQty and MaxQty, and MinSaleRate and MaxSaleRate, along with a
 * cut-off date, warehouse codes, and item, rate, quantity and total fields. It contains data only
 * and is partial, so other declarations can extend it.
 */
using System;

namespace Controller.DTOs
{
	public partial class ParamStockDetails
	{
		public string Bin { get; set; }
		/// <summary>
		/// CutOfDate is a DateTime struct, so an unset value is DateTime.MinValue, not null.
		/// </summary>
		public DateTime CutOfDate { get; set; }
		/// <summary>
		/// WhCode is a short while WhID below is a long. Assigning WhID to WhCode needs an explicit
		/// cast and loses data for values above 32767.
		/// </summary>
		public short WhCode { get; set; }
		public int StartRowNo { get; set; }
		public int RetRows { get; set; }
		public string DBLinkedToLocal { get; set; }
		public string InvSuffix { get; set; }
		public string ItemCodeFrom { get; set; }
		public string ItemCodeTo { get; set; }
		public string LotNo { get; set; }
		/// <summary>
		/// The Flag-prefixed members are strings, not bools, and they default to null.
		/// </summary>
		public string FlagDemandSupply { get; set; }
		public string FlagVarietyWise { get; set; }
		public string FlagPartyWise { get; set; }
		public string FlagDateWise { get; set; }
		public string FlagSummary { get; set; }
		public string PartyName { get; set; }
		public string Status { get; set; }
		public string MainWhere { get; set; }
		public double MinExpDays { get; set; }
		public double MinQty { get; set; }
		public double MaxQty { get; set; }
		public double MinSaleRate { get; set; }
		public double MaxSaleRate { get; set; }
		public double MinPurRate { get; set; }
		public double MaxPurRate { get; set; }
		public string PurVoucherType { get; set; }
		public string SaleVoucherType { get; set; }
		public double StkInBaseUnit { get; set; }
		public double StkDetsNetAv { get; set; }
		public double StkDetsNetAvBasic { get; set; }
		public double MainQty { get; set; }
		public double CarryFwArea { get; set; }
		/// <summary>
		/// IItemID is a double while ItemID further down is a long; they are separate members
		/// despite their similar names.
		/// </summary>
		public double IItemID { get; set; }
		public long InvMasterID { get; set; }
		public long ItemID { get; set; }
		public long StockPK { get; set; }
		public long WhID { get; set; }
		public long PartyID { get; set; }
		public long SupplierID { get; set; }
		public long BatchID { get; set; }
		public int Days { get; set; }
        public string Item_Code { get; set; }
        public string Brand { get; set; }
        public double Box { get; set; }
        public double Qty { get; set; }
        public string Item_Name { get; set; }
        public double MRP { get; set; }
        public double Free { get; set; }
        public double GrandTotal { get; set; }
        public double PurRate { get; set; }
        public double SaleRate { get; set; }
        public long StockPointerCode { get; set; }
        public double Rate { get; set; }
        public double TotalPurAmt { get; set; }
        public double PRate { get; set; }
		public bool IsComposition { get; set; }
		public double TotalSaleAmt { get; set; }
		public double ClosingStock { get; set; }

        public bool isNoScheme { get; set; }
        public double CmpDisAmt { get; set; }

	}
}
