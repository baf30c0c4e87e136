using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The OPMCStockDetail members the program reads and sets.
    /// </summary>
    public partial class OPMCStockDetail
    {
        public List<BatchReference> LastBatchNo { get; set; }
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public double Amount { get { return amount; } set { amount = value; } }
        public int AutoNumFreq { get; set; }
        public bool AutoNumReq { get; set; }
        public string AutoNumStructure { get; set; }
        public long AutoNumVal { get; set; }
        public int BatchSpecifyDate { get; set; }
        public int CFMode { get; set; }
        public double ConFactor { get; set; }
        public short DefaultPricesAppliedOnSales { get; set; }
        public int ExpDays { get; set; }
        public int ExpMonth { get; set; }
        public int InputMode { get; set; }
        public string ItemAlias { get; set; }
        public double ItemMRP { get; set; }
        public List<ItemSerialNoDetail> ItemSerialNoEntries { get; set; }
        public double ListPrice { get; set; }
        public string MCName { get; set; }
        public List<MRPDetails> MRPOpStockDet { get; set; }
        public string MainCurUnitName { get; set; }
        public double OPStockAltUnit { get; set; }
        public double OPStockMainUnit { get; set; }
        public List<ParamStockDetails> ParamStockEntries { get; set; }
        public List<BatchReference> PendingBatches { get; set; }
        public double SalesPrice { get; set; }
        public int SrNo { get { return srNo; } set { srNo = value; } }
        public DateTime VchDate { get; set; }
        public int tmpBatchDataEntryMode { get; set; }
        public long tmpIGRPCode { get; set; }
        public long tmpMCCode { get; set; }
    }
}
