using System;

namespace Controller.DTOs
{
    /// <summary>
    /// Prices of an item for one parameter combination (or barcode) from a given date.
    /// </summary>
    public class ItemParamPriceDTO
    {
        public long ItemCode { get; set; }
        public string BCN { get; set; }
        public DateTime WithEffectFrom { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public double MRP { get; set; }
        public double PurchasePrice { get; set; }
        public double AltPurchasePrice { get; set; }
        public double SalePrice { get; set; }
        public double AltSalePrice { get; set; }
        public double SaleDisc { get; set; }
        public double PurcDisc { get; set; }
        public double SaleMarkup { get; set; }
        public double PurcMarkup { get; set; }
    }

    /// <summary>
    /// One interest slab: LimitType 1 is "upto", 2 is "above" the slab amount.
    /// </summary>
    public class IntSlabDTO
    {
        public int LimitType { get; set; }
        public double Slab { get; set; }
        public double Percent { get; set; }
    }

    /// <summary>
    /// One earlier sale or purchase line of an item, as the last-transactions screen lists it.
    /// </summary>
    public class ItemLastTransactions
    {
        public long VchCode { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public string PartyName { get; set; }
        public string ItemName { get; set; }
        public double Qty { get; set; }
        public string FreeQtyStr { get; set; }
        public string MainUnit { get; set; }
        public double ListPrice { get; set; }
        public double NettPrice { get; set; }
        public double EffectivePrice { get; set; }
        public double MRP { get; set; }
        public string CompoundDisc { get; set; }
        public int DiscType { get; set; }
        public int DiscBasis { get; set; }
        public int DiscBasisType { get; set; }
        public int AltCurCode { get; set; }
        public string CurSymbol { get; set; }
        public double CurConRate { get; set; }
    }

    /// <summary>
    /// Scheme applied to an item line of a voucher.
    /// </summary>
    public class ItemSchemeTranInfo
    {
        public int ItemSrNo { get; set; }
        public long ItemCode { get; set; }
        public long SchemeCode { get; set; }
        public string SchemeName { get; set; }
    }

    /// <summary>
    /// VAT journal details carried with an invoice.
    /// </summary>
    public class VATJVDTO
    {
    }

    /// <summary>
    /// One packing line of an invoice.
    /// </summary>
    public class PackingDetailsDTO
    {
    }

    /// <summary>
    /// The currency row of an invoice in a foreign currency.
    /// </summary>
    public class CurMastDTO
    {
    }
}
