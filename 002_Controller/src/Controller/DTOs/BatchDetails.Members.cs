using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BatchDetails members the program reads and sets.
    /// </summary>
    public partial class BatchDetails
    {
        public double BatchAltQty { get; set; }
        public double BatchMainQty { get; set; }
        public double ItemMRP { get; set; }
        public double SalesPrice { get; set; }
    }
}
