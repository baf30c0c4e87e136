using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The IMSVoucherInfoDTO members the program reads and sets.
    /// </summary>
    public partial class IMSVoucherInfoDTO
    {
        public string BusyVchNum { get; set; }
        public long VchCode { get; set; }
        public string VchNum { get; set; }
        public int VchType { get; set; }
    }
}
