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
            public double PriceWiseDetBasisPrice { get; set; }
            public int PriceWiseDetBasisOperator { get; set; }
            public int PriceWiseDetBasisMode { get; set; }
            public double PriceWiseDetTaxRateCentral { get; set; }
            public double PriceWiseDetTaxRateLocal { get; set; }
            public double PriceWiseDetTaxRateLocal1 { get; set; }
            public double PriceWiseDetSchgRateLocal { get; set; }
            public double PriceWiseDetSchgRateCentral { get; set; }
            public double PriceWiseTaxInfoTaxRateLocal { get; set; }
            public double PriceWiseTaxInfoTaxRateLocal1 { get; set; }
            public double PriceWiseTaxInfoTaxRateCentral { get; set; }
            public double PriceWiseTaxInfoSchgRateLocal { get; set; }
            public double PriceWiseTaxInfoSchgRateCentral { get; set; }
            public double SchgRateCentral { get; set; }
            public double SchgRateLocal { get; set; }
            public double StateCessPercent { get; set; }
            public bool TaxOnMRP { get; set; }
            public double TaxRateCentral { get; set; }
            public double TaxRateLocal { get; set; }
            public double TaxRateLocal1 { get; set; }
            public int TaxationType { get; set; }
            public int VATGSTType { get; set; }
            public DateTime? WEFDate { get; set; }
        }
    }
}
