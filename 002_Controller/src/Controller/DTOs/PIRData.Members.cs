using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PIRData members the program reads and sets.
    /// </summary>
    public partial class PIRData
    {
        public long BranchCode { get; set; }
        public string CompoundDiscount { get; set; }
        public string CompoundMarkup { get; set; }
        public int Count { get; set; }
        public int DiscAmt { get; set; }
        public int DiscPerc { get; set; }
        public int MRP { get; set; }
        public int MarkUpPerc { get; set; }
        public double MarkupAmt { get; set; }
        public int MasterCode { get; set; }
        public DateTime PIRWEF { get; set; }
        public double Price { get { return price; } set { price = value; } }
        public int PriceDU { get; set; }
        public int PricePU { get; set; }
    }
}
