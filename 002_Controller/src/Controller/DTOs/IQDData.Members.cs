using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IQDData members the program reads and sets.
    /// </summary>
    public partial class IQDData
    {
        public double AbsDiscAmt { get; set; }
        public double AbsMarkUpAmt { get; set; }
        public string CompoundDiscount { get; set; }
        public string CompoundMarkup { get; set; }
        public int DiscBasis { get; set; }
        public double DiscPerc { get; set; }
        public object IQDWEF { get; set; }
        public double MRP { get; set; }
        public double MarkUpPerc { get; set; }
        public long MasterCode { get; set; }
        public int MasterType { get; set; }
        public double Price { get; set; }
        public int SrNo { get; set; }
    }
}
