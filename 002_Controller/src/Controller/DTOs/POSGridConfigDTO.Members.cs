using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The POSGridConfigDTO members the program reads and sets.
    /// </summary>
    public partial class POSGridConfigDTO
    {
        public double AltQtyConFactorWidth { get; set; }
        public double AltQtyWidth { get; set; }
        public double AltUnitWidth { get; set; }
        public double BCNWidth { get; set; }
        public double BatchNoWidth { get; set; }
        public double CGSTAmtWidth { get; set; }
        public double CGSTPercentWidth { get; set; }
        public string CaptionAltQty { get; set; }
        public string CaptionAltQtyConFactor { get; set; }
        public string CaptionAltUnit { get; set; }
        public string CaptionBCN { get; set; }
        public string CaptionBatchNo { get; set; }
        public string CaptionDiscAmt { get; set; }
        public string CaptionDiscount { get; set; }
        public string CaptionExpiry { get; set; }
        public string CaptionFreeQty { get; set; }
        public string CaptionItemAlias { get; set; }
        public string CaptionItemHSN { get; set; }
        public string CaptionItemMRP { get; set; }
        public string CaptionItemName { get; set; }
        public string CaptionListPrice { get; set; }
        public string CaptionMargin { get; set; }
        public string CaptionMarkup { get; set; }
        public string CaptionMarkupAmt { get; set; }
        public string CaptionNettAmt { get; set; }
        public string CaptionNettPrice { get; set; }
        public string CaptionQty { get; set; }
        public string CaptionSerialNo { get; set; }
        public string CaptionTaxAmt { get; set; }
        public string CaptionTaxPercent { get; set; }
        public string CaptionTaxableAmt { get; set; }
        public string CaptionUnit { get; set; }
        public double CessAmtWidth { get; set; }
        public double CessPercentWidth { get; set; }
        public double DiscAmtWidth { get; set; }
        public double DiscountWidth { get; set; }
        public double ExpiryWidth { get; set; }
        public int FTAltQty { get; set; }
        public int FTAltQtyConFactor { get; set; }
        public int FTAltUnit { get; set; }
        public int FTBCN { get; set; }
        public int FTBatchNo { get; set; }
        public int FTDiscAmt { get; set; }
        public int FTDiscount { get; set; }
        public int FTExpiry { get; set; }
        public int FTFreeQty { get; set; }
        public int FTItemAlias { get; set; }
        public int FTItemHSN { get; set; }
        public int FTItemMRP { get; set; }
        public int FTItemName { get; set; }
        public int FTMargin { get; set; }
        public int FTMarkup { get; set; }
        public int FTMarkupAmt { get; set; }
        public int FTNettAmt { get; set; }
        public int FTNettPrice { get; set; }
        public int FTPrice { get; set; }
        public int FTQuantity { get; set; }
        public int FTSerialNo { get; set; }
        public int FTTaxAmt { get; set; }
        public int FTTaxPercent { get; set; }
        public int FTTaxableAmt { get; set; }
        public int FTUnit { get; set; }
        public double FreeQtyWidth { get; set; }
        public double IGSTAmtWidth { get; set; }
        public double IGSTPercentWidth { get; set; }
        public double ItemAliasWidth { get; set; }
        public double ItemHSNWidth { get; set; }
        public double ItemMRPWidth { get; set; }
        public double ItemNameWidth { get; set; }
        public double ListPriceWidth { get; set; }
        public double MarginWidth { get; set; }
        public double MarkupAmtWidth { get; set; }
        public double MarkupWidth { get; set; }
        public double NettAmtWidth { get; set; }
        public double NettPriceWidth { get; set; }
        public double QtyWidth { get; set; }
        public double SGSTAmtWidth { get; set; }
        public double SGSTPercentWidth { get; set; }
        public double SerialNoWidth { get; set; }
        public double TaxAmtWidth { get; set; }
        public double TaxPercentWidth { get; set; }
        public double TaxableAmtWidth { get; set; }
        public double UnitWidth { get; set; }
        public double ValQuantity { get; set; }
        public int ValUnit { get; set; }
    }
}
