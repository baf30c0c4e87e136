using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TDSCatDetDTO members the program reads and sets.
    /// </summary>
    public partial class TDSCatDetDTO
    {
        public double TDSNormalRate { get; set; }
        public double TDSNormalRateWithoutPAN { get; set; }
        public double TDSRateofCess { get; set; }
        public double TDSRateofSHECess { get; set; }
        public double TDSRateofSurcharg { get; set; }
        public double ThresholdLimit { get; set; }
    }
}
