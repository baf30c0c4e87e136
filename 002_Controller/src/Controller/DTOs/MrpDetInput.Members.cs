using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MrpDetInput members the program reads and sets.
    /// </summary>
    public partial class MrpDetInput
    {
        public string AltCurUnitName { get; set; }
        public bool AltCurUnitReq { get; set; }
        public int CFMode { get; set; }
        public double ConFactor { get; set; }
        public int InputMode { get; set; }
        public string ItemName { get { return itemName; } set { itemName = value; } }
        public string MCName { get { return mcName; } set { mcName = value; } }
        public List<MRPDetails> MRPStockArr { get; set; }
        public string MainCurUnitName { get; set; }
        public double OpAmount { get; set; }
        public double OpQtyInAltUnit { get; set; }
        public double OpQtyInMainUnit { get; set; }
        public int RecType { get; set; }
        public long tmpItemCode { get; set; }
        public long tmpMCCode { get; set; }
    }
}
