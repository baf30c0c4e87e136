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
        public int AltQtyWidth { get; set; }
        public string AltUnitWidth { get; set; }
        public double BCNWidth { get; set; }
        public double BatchNoWidth { get; set; }
        public int CGSTAmtWidth { get; set; }
        public int CGSTPercentWidth { get; set; }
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
        public int CessAmtWidth { get; set; }
        public int CessPercentWidth { get; set; }
        public double DiscAmtWidth { get; set; }
        public double DiscountWidth { get; set; }
        public double ExpiryWidth { get; set; }
        public double FTAltQty { get; set; }
        public double FTAltQtyConFactor { get; set; }
        public string FTAltUnit { get; set; }
        public int FTBCN { get; set; }
        public string FTBatchNo { get; set; }
        public double FTDiscAmt { get; set; }
        public double FTDiscount { get; set; }
        public int FTExpiry { get; set; }
        public double FTFreeQty { get; set; }
        public string FTItemAlias { get; set; }
        public string FTItemHSN { get; set; }
        public double FTItemMRP { get; set; }
        public string FTItemName { get; set; }
        public int FTMargin { get; set; }
        public double FTMarkup { get; set; }
        public double FTMarkupAmt { get; set; }
        public double FTNettAmt { get; set; }
        public double FTNettPrice { get; set; }
        public double FTPrice { get; set; }
        public int FTQuantity { get; set; }
        public string FTSerialNo { get; set; }
        public double FTTaxAmt { get; set; }
        public double FTTaxPercent { get; set; }
        public double FTTaxableAmt { get; set; }
        public string FTUnit { get; set; }
        public double FreeQtyWidth { get; set; }
        public int IGSTAmtWidth { get; set; }
        public int IGSTPercentWidth { get; set; }
        public string ItemAliasWidth { get; set; }
        public string ItemHSNWidth { get; set; }
        public double ItemMRPWidth { get; set; }
        public string ItemNameWidth { get; set; }
        public double ListPriceWidth { get; set; }
        public double MarginWidth { get; set; }
        public double MarkupAmtWidth { get; set; }
        public double MarkupWidth { get; set; }
        public double NettAmtWidth { get; set; }
        public double NettPriceWidth { get; set; }
        public double QtyWidth { get; set; }
        public int SGSTAmtWidth { get; set; }
        public int SGSTPercentWidth { get; set; }
        public double SerialNoWidth { get; set; }
        public double TaxAmtWidth { get; set; }
        public double TaxPercentWidth { get; set; }
        public double TaxableAmtWidth { get; set; }
        public string UnitWidth { get; set; }
        public int ValQuantity { get; set; }
        public string ValUnit { get; set; }
    }
}
