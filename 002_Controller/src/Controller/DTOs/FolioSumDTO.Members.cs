using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The FolioSumDTO members the program reads and sets.
    /// </summary>
    public partial class FolioSumDTO
    {
        /// <summary>Closing stock value per financial month, read at 1..12 (negative = debit).</summary>
        public double[] StockVals { get; set; }
        /// <summary>Per financial month (1..12): non-zero when that month's stock value is frozen.</summary>
        public int[] FreezeStockVals { get; set; }
    }
}
