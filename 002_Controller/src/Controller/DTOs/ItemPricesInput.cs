using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Input of the multiple price list dialog (FrmItemPrices) for one item: the unit names, the
    /// pricing settings and the date-wise price list, which the dialog edits in place.
    /// </summary>
    public class ItemPricesInput
    {
        public int SaleOrPurc { get; set; }
        public int PricingAppliedOnSales { get; set; }
        public int PricingAppliedOnPurc { get; set; }
        public string ItemName { get; set; }
        public string MainUnitName { get; set; }
        public string DualUnitName { get; set; }
        public string PackingUnitName { get; set; }
        public int PricingModeApplicableTo { get; set; }
        public List<MultiPriceDateWiseUI> MultiPricesDateWiseCol { get; set; }
    }
}
