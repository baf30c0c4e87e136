using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FolioSumDTO members the program reads and sets.
    /// </summary>
    public partial class FolioSumDTO
    {
        public object StockVals { get; set; }
    }
}
