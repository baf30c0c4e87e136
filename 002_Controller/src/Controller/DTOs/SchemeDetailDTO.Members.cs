using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SchemeDetailDTO members the program reads and sets.
    /// </summary>
    public partial class SchemeDetailDTO
    {
        public double Amount { get; set; }
        public string BSName { get; set; }
        public int Basis { get; set; }
        public string CompoundDiscount { get; set; }
        public int DiscEffect { get; set; }
        public double Discount { get; set; }
        public int Price { get; set; }
        public double Qty { get; set; }
        public string SchemeItem { get; set; }
        public string SchemeName { get; set; }
        public double SchemeQty { get; set; }
        public int SchemeType { get; set; }
        public string SchemeUnit { get; set; }
        public int SchemeUnitType { get; set; }
        public string Unit { get; set; }
        public double Value { get; set; }
        public double tmpConFactor { get; set; }
        public int tmpConFactorType { get; set; }
        public int tmpSchemeCode { get; set; }
    }
}
