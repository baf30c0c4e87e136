using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        private static readonly string[] PurcPriceBasisNames = { "List Price", "Discounted Price", "Effective Price", "All Incl. Price" };

        /// <summary>The company's silent configuration (the settings kept without a screen of their own).</summary>
        public SilentConfigDTO getSilentConfig() => MasterRepo.getSilentConfig();

        /// <summary>
        /// Name of a purchase-price basis (ItemDTO.SPFromPPBasis): 0 list price, 1 discounted, 2 effective, 3 all
        /// inclusive; an unknown basis reads as list price.
        /// </summary>
        public string sPFromPPBasis2Name(int basis) => basis >= 0 && basis < PurcPriceBasisNames.Length ? PurcPriceBasisNames[basis] : PurcPriceBasisNames[0];

        /// <summary>
        /// The purchase price of a voucher's item row that its sale price is worked out from, in the row's unit,
        /// by the item's purchase-price basis: 0 the list price; 1 the price after discount; 2 the effective
        /// price (the row's amount over its quantity, after discounts and markups); 3 that amount with the row's
        /// taxes and cess. Without a quantity the list price is taken.
        /// </summary>
        public double calcPriceToUpdateSPFromPP(ItemDetail item, InvoiceDTO vch)
        {
            if (item == null) return 0;
            int basis = item.tmpItemMast?.SPFromPPBasis ?? 0;
            double qty = item.Qty;
            switch (basis)
            {
                case 1:
                    return CommonFnc.IfNotZero(item.tmpNettPriceAfterDiscount) ? item.tmpNettPriceAfterDiscount
                        : item.ListPrice - item.ListPrice * item.DiscountPercent / 100;
                case 2:
                    return CommonFnc.IfZero(qty) ? item.ListPrice : item.Amt / qty;
                case 3:
                    return CommonFnc.IfZero(qty) ? item.ListPrice : (item.Amt + item.STAmount + item.ACessAmt + item.StateCessAmt) / qty;
                default:
                    return item.ListPrice;
            }
        }
    }
}
