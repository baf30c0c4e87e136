using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// Quantity of the item in the voucher's item entries (main unit, or alternate unit when inMainUnit is false).
        /// </summary>
        public double getItemQtyInVch(long itemCode, List<ItemDetail> itemEntries, bool inMainUnit)
        {
            double qty = 0.0;
            if (itemEntries == null) return qty;
            foreach (ItemDetail entry in itemEntries)
            {
                if (entry == null || entry.tmpItemCode != itemCode) continue;
                qty += inMainUnit ? entry.QtyMainUnit : entry.QtyAltUnit;
            }
            return qty;
        }

        /// <summary>
        /// Name of the company's sales tax type (CompSettings.SalesTaxType): 0 VAT, 1 GST, 2 CST; "" for any other value.
        /// </summary>
        public string getSalesTaxTypeNo2Str(int salesTaxType)
        {
            switch (salesTaxType)
            {
                case VAT_GST_TYPE.VAT_TYPE: return "VAT";
                case VAT_GST_TYPE.GST_TYPE: return "GST";
                case VAT_GST_TYPE.CST_TYPE: return "CST";
                default: return "";
            }
        }
    }
}
