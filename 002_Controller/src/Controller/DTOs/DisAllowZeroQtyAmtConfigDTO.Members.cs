using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The DisAllowZeroQtyAmtConfigDTO members the program reads and sets.
    /// </summary>
    public partial class DisAllowZeroQtyAmtConfigDTO
    {
        public bool ZeroItemAltPrice { get; set; }
        public bool ZeroItemAltPrice1 { get; set; }
        public bool ZeroItemAltQty { get; set; }
        public bool ZeroItemAltQty1 { get; set; }
        public bool ZeroItemAmount { get; set; }
        public bool ZeroItemAmount1 { get; set; }
        public bool ZeroItemPrice { get; set; }
        public bool ZeroItemPrice1 { get; set; }
        public bool ZeroItemQty { get; set; }
        public bool ZeroItemQty1 { get; set; }
        public bool ZeroVoucherAmount { get; set; }
        public bool ZeroVoucherAmount1 { get; set; }
        public bool ZeroVoucherQty { get; set; }
        public bool ZeroVoucherQty1 { get; set; }
    }
}
