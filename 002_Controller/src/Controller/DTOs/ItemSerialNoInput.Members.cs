using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemSerialNoInput members the program reads and sets.
    /// </summary>
    public partial class ItemSerialNoInput
    {
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public double AltQty { get; set; }
        public double Amount { get { return amount; } set { amount = value; } }
        public int AutoNumFreq { get { return autoNumFreq; } set { autoNumFreq = value; } }
        public bool AutoNumReq { get; set; }
        public string AutoNumStructure { get; set; }
        public long AutoNumVal { get; set; }
        public int CFMode { get; set; }
        public double ConFactor { get; set; }
        public int InputMode { get; set; }
        public string ItemAlias { get; set; }
        public double ItemMRP { get; set; }
        public string ItemName { get { return itemName; } set { itemName = value; } }
        public List<ItemSerialNoDetail> ItemSerialNoArr { get; set; }
        public List<ItemSerialNoDetail> LastSerialNo { get; set; }
        public string MCName { get { return mcName; } set { mcName = value; } }
        public string MainCurUnitName { get; set; }
        public double MainQty { get; set; }
        public bool PickFromBarCode { get; set; }
        public double SalesPrice { get; set; }
        public DateTime VchDate { get { return vchDate; } set { vchDate = value; } }
        public string VchNo { get { return vchNo; } set { vchNo = value; } }
        public int VchType { get { return vchType; } set { vchType = value; } }
        public int WarrantyMonths { get; set; }
        public bool WarrantyRequired { get; set; }
        public int tmpIGRPCode { get; set; }
        public int tmpItemCode { get; set; }
        public int tmpMCCode { get; set; }
        public int tmpPartyCode { get { return partyCode; } set { partyCode = value; } }
        public int tmpVchCode { get; set; }
    }
}
