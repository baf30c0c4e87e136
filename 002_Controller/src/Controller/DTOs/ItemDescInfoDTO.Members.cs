using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemDescInfoDTO members the program reads and sets.
    /// </summary>
    public partial class ItemDescInfoDTO
    {
        public string Description1 { get; set; }
        public string Description10 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Description4 { get; set; }
        public string Description5 { get; set; }
        public string Description6 { get; set; }
        public string Description7 { get; set; }
        public string Description8 { get; set; }
        public string Description9 { get; set; }
        public double FreeQty { get; set; }
        public double FreeQtyAltUnit { get; set; }
        public double FreeQtyMainUnit { get; set; }
        public int tmpSrNo { get; set; }
    }
}
