using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MaxElmtInGridDTO members the program reads and sets.
    /// </summary>
    public partial class MaxElmtInGridDTO
    {
        public object MaxAcc { get; set; }
        public object MaxBS { get; set; }
        public object MaxBatch { get; set; }
        public int MaxBill { get; set; }
        public int MaxCC { get; set; }
        public object MaxForm { get; set; }
        public int MaxItem { get; set; }
        public int MaxOrder { get; set; }
    }
}
