using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class TaxCategoryMastDTO
    {
        public partial class DateWiseTaxInfo
        {
            public bool AddCessRequired { get; set; }
            public double AdditionalCess { get; set; }
            public int AdditionalCessBasis { get; set; }
            public int CessBasis { get; set; }
            public bool CessRequired { get; set; }
            public bool MRPOverNAbove { get; set; }
            public double PercentOfAmount { get; set; }
            public bool PriceWiseDetApplicable { get; set; }
            public double SchgRateCentral { get; set; }
            public double SchgRateLocal { get; set; }
            public double StateCessPercent { get; set; }
            public bool TaxOnMRP { get; set; }
            public double TaxRateCentral { get; set; }
            public string TaxRateLocal { get; set; }
            public string TaxRateLocal1 { get; set; }
            public int TaxationType { get; set; }
            public int VATGSTType { get; set; }
            public DateTime WEFDate { get; set; }
        }
    }
}
