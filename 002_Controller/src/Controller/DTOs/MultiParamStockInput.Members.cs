using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MultiParamStockInput members the program reads and sets.
    /// </summary>
    public partial class MultiParamStockInput
    {
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public double AltFreeQty { get; set; }
        public double AltPrice { get { return altPrice; } set { altPrice = value; } }
        public double AltQty { get; set; }
        public bool AltQtyMismatch { get; set; }
        public double Amount { get { return amount; } set { amount = value; } }
        public bool ApplyPriceOnAltUnit { get; set; }
        public string BCNStructure { get; set; }
        public int CFMode { get; set; }
        public bool Changed { get; set; }
        public double ConFactor { get; set; }
        public string DSName { get; set; }
        public short DefaultPricesAppliedOnPurc { get; set; }
        public short DefaultPricesAppliedOnSales { get; set; }
        public bool EnableBCN { get; set; }
        public int FormWidth { get; set; }
        public int InputMode { get; set; }
        public bool IsReturnQty { get; set; }
        public string ItemAlias { get { return itemAlias; } set { itemAlias = value; } }
        public string ItemGroupAlias { get; set; }
        public string ItemGroupName { get; set; }
        public double ItemMRP { get; set; }
        public string ItemName { get { return itemName; } set { itemName = value; } }
        public string MCName { get; set; }
        public string MSName { get; set; }
        public string MainCurUnitName { get; set; }
        public double MainFreeQty { get; set; }
        public double MainPrice { get { return mainPrice; } set { mainPrice = value; } }
        public double MainQty { get; set; }
        public bool ManualMode { get; set; }
        public List<ParamStockDetails> MultiParamStockArr { get; set; }
        public List<List<ParamStockDetails>> OtherItemsParamStockArr { get; set; }
        public bool PackingUnitReq { get; set; }
        public bool PickFromBarCode { get; set; }
        public string PurcDiscStructName { get; set; }
        public string PurcMarkupStructName { get; set; }
        public bool QtyIn { get; set; }
        public bool QtyMismatch { get; set; }
        public string SaleDiscStructName { get; set; }
        public string SaleMarkupStructName { get; set; }
        public double SalesPrice { get; set; }
        public List<Controller.Constants.StockParamDetail> StockParamCol { get; set; }
        public short TranType { get; set; }
        public DateTime VchDate { get; set; }
        public int VchItemGridSN { get; set; }
        public string VchNo { get; set; }
        public short VchType { get; set; }
        public long tmpItemCode { get; set; }
        public long tmpItemGrpCode { get; set; }
        public string tmpJobID { get; set; }
        public long tmpMCCode { get; set; }
        public int tmpPartyCode { get; set; }
        public long tmpVchCode { get; set; }
        public int tranType { get; set; }
        public string PackingUnitName { get; set; }
        public double SalePriceDU { get; set; }
    }
}
