using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemDetail members the program reads and sets.
    /// </summary>
    public partial class ItemDetail
    {
        public double ACessAmt { get; set; }
        public double AltQtyConfactor { get; set; }
        public string AltUnitName { get; set; }
        public double Amt { get; set; }
        public string CompoundDiscount { get; set; }
        public string CompoundMarkup { get; set; }
        public double ConFactor { get; set; }
        public DateTime Date { get; set; }
        public double Discount { get; set; }
        public double DiscountPercent { get; set; }
        public string DiscountStructure { get; set; }
        public bool Exempted { get; set; }
        public bool IsReturnQty { get; set; }
        public ItemDescInfoDTO ItemDescInfo { get; set; }
        public string ItemMCName { get; set; }
        public double ItemMRP { get; set; }
        public double ItemMRPAltCur { get; set; }
        public double PriceAltCur { get; set; }
        public string ItemName { get; set; }
        public List<ItemSerialNoDataDTO> ItemSerialNoDet { get; set; }
        public string JobID { get; set; }
        public double ListPrice { get; set; }
        public double Markup { get; set; }
        public double MarkupPercent { get; set; }
        public string MarkupStructure { get; set; }
        public List<object> MultiParamStockDet { get; set; }
        public double NettAmount { get; set; }
        public List<ParamStockDetails> ParamStockEntries { get; set; }
        public double Price { get; set; }
        public double PriceAltUnit { get; set; }
        public int PriceCategory { get; set; }
        public double Qty { get; set; }
        public double QtyAltUnit { get; set; }
        public double QtyMainUnit { get; set; }
        public int RecType { get; set; }
        public double STAmount { get; set; }
        public double STPercent { get; set; }
        public double SalesPrice { get; set; }
        public int SrNo { get; set; }
        public double StateCessAmt { get; set; }
        public double TaxBeforeSurcharge { get; set; }
        public bool TaxPaid { get; set; }
        public string UnitName { get; set; }
        public string VchNo { get; set; }
        public int VchType { get; set; }
        public double tmpConFactor { get; set; }
        public List<BatchReference> tmpItemBatchesDet { get; set; }
        public ItemDTO tmpItemMast { get; set; }
        public int tmpMCCode { get; set; }
        public double tmpMainUCFactor { get; set; }
        public bool tmpMkpOnAmtUsed { get; set; }
        public double tmpNettPriceAfterDiscount { get; set; }
        public double tmpNettPriceAfterMarkup { get; set; }
        public string tmpParentGrpName { get; set; }
        public int tmpPartyCode { get; set; }
        public string tmpQtyFreeStr { get; set; }
        public SchemeInfoDTO tmpSchemeInfo { get; set; }
        public bool tmpSerialNoChanged { get; set; }
        public double tmpSrNoMainQty { get; set; }
        public List<double> tmpTotalMarkupAmtCol { get; set; }
        public short CFMode { get; set; }
        public int tmpItemCode { get; set; }
        public long tmpVchCode { get; set; }
    }
}
