using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class TDSCatMastDTO
    {
        public partial class TDSCategoryDet
        {
            public int PayeeCatCode { get; set; }
            public int SrNo { get; set; }
            public double TDSNormalRate { get; set; }
            public double TDSNormalRateWithoutPAN { get; set; }
            public double TDSRateOfCess { get; set; }
            public double TDSRateOfSurcharge { get; set; }
            public double TDSRateofSHECess { get; set; }
            public double ThresholdLimit { get; set; }
            public DateTime? wefDate { get; set; }
        }
    }
}
