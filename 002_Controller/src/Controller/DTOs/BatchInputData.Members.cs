using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BatchInputData members the program reads and sets.
    /// </summary>
    public partial class BatchInputData
    {
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public bool AltQtyChanged { get; set; }
        public int AutoNumFreq { get; set; }
        public bool AutoNumReq { get; set; }
        public string AutoNumStructure { get; set; }
        public long AutoNumVal { get; set; }
        public int CFMode { get; set; }
        public double ConFactor { get; set; }
        public int DefaultPricesAppliedOnPurc { get; set; }
        public short DefaultPricesAppliedOnSales { get; set; }
        public int InputMode { get; set; }
        public string ItemAlias { get; set; }
        public double ItemMRP { get; set; }
        public int ItemSrNo { get; set; }
        public double ListPrice { get; set; }
        public string MainCurUnitName { get; set; }
        public string MasterName1 { get; set; }
        public string MasterName2 { get; set; }
        public List<BatchReference> References { get; set; }
        public double SalesPrice { get; set; }
        public double TotalAmt { get; set; }
        public int TranType { get; set; }
        public bool UsedForRM { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public DateTime VchDate { get; set; }
        public string VchNo { get; set; }
        public int tmpBatchDataEntryMode { get; set; }
        public int tmpBatchSpecifyDate { get; set; }
        public int tmpExpDays { get; set; }
        public int tmpExpMonth { get; set; }
        public long tmpIGRPCode { get; set; }
        public long tmpMasterCode1 { get; set; }
        public long tmpMasterCode2 { get; set; }
        public long tmpPGRPCode { get; set; }
        public long tmpPartyCode { get; set; }
        public List<BatchReference> tmpPrevRefArr { get; set; }
        public long tmpVchCode { get; set; }
        public short tmpVchType { get; set; }
    }
}
