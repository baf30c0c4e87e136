using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MultiParamStockDataDTO members the program reads and sets.
    /// </summary>
    public partial class MultiParamStockDataDTO
    {
        public double AltQty { get; set; }
        public DateTime Date { get; set; }
        public double MRP { get; set; }
        public double MainQty { get; set; }
        public DateTime OrgDate { get; set; }
        public long OrgVchCode { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public string VchNo { get; set; }
        public int VchType { get; set; }
        public int tmpVchCode { get; set; }
    }
}
