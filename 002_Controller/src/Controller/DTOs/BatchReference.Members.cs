using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BatchReference members the program reads and sets.
    /// </summary>
    public partial class BatchReference
    {
        public double AltUnitPrice { get; set; }
        public double BatchConFactor { get; set; }
        public string BatchNarration { get; set; }
        public string BatchNo { get; set; }
        public DateTime Date { get; set; }
        public DateTime ExpiryDate { get; set; }
        public long ItemCode { get; set; }
        public double ItemMRP { get; set; }
        public int ItemSrNo { get; set; }
        public long MCCode { get; set; }
        public double MainUnitPrice { get; set; }
        public long MasterCode1 { get; set; }
        public long MasterCode2 { get; set; }
        public DateTime MfgDate { get; set; }
        public double NewRefAmount { get; set; }
        public double Qty { get; set; }
        public double QtyAltUnit { get; set; }
        public double SalesPrice { get; set; }
        public int SrNo { get; set; }
        public double TotalAmt { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public int VchCode { get; set; }
        public short VchType { get; set; }
    }
}
