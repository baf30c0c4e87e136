using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MultiTaxAccInfo members the program reads and sets.
    /// </summary>
    public partial class MultiTaxAccInfo
    {
        public string AccName { get; set; }
        public int AddSchgAccCode { get; set; }
        public string AddSchgAccName { get; set; }
        public int GSType { get; set; }
        public int SalePurcAccCode { get; set; }
        public int SchgAccCode { get; set; }
        public string SchgAccName { get; set; }
        public int StateCessAccCode { get; set; }
        public string StateCessAccName { get; set; }
        public int TaxAccCode { get; set; }
        public int TaxAccCode1 { get; set; }
        public string TaxAccName { get; set; }
        public string TaxAccName1 { get; set; }
        public double TaxRate { get { return taxRate; } set { taxRate = value; } }
        public double TaxRate1 { get; set; }
        public string TaxType { get { return taxType; } set { taxType = value; } }
    }
}
