using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MaxElmtInGridDTO members the program reads and sets.
    /// </summary>
    public partial class MaxElmtInGridDTO
    {
        public int MaxAcc { get; set; }
        public int MaxBS { get; set; }
        public int MaxBatch { get; set; }
        public int MaxBill { get; set; }
        public int MaxCC { get; set; }
        public int MaxForm { get; set; }
        public int MaxItem { get; set; }
        public int MaxOrder { get; set; }
    }
}
