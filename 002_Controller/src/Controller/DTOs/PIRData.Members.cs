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
        public double DiscAmt { get; set; }
        public double DiscPerc { get; set; }
        public double MRP { get; set; }
        public double MarkUpPerc { get; set; }
        public double MarkupAmt { get; set; }
        public long MasterCode { get; set; }
        public DateTime PIRWEF { get; set; }
        public double Price { get { return price; } set { price = value; } }
        public double PriceDU { get; set; }
        public double PricePU { get; set; }
    }
}
