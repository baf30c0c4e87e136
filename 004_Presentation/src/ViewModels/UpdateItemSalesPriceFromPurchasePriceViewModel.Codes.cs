using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Codes the sale-price-from-purchase-price screen switches on. The item's settings take the codes the item
    /// sale price configuration saves in the item (NVConstant of Config_ItemSalesPriceViewModel: purchase-price
    /// basis, mode and round-off by their position in that screen's lists); the item master's rights are asked
    /// by its master type.
    /// </summary>
    internal static class modEnum
    {
        internal enum enmItemType
        {
            ictItemMast = MasterConstants.ITEM_MAST,
        }

        internal enum enmPurcPriceBasis
        {
            pbListPrice = 0,
            pbAfterDiscount = 1,
            pbPhysical = 2,
            pbAllIncl = 3,
        }

        internal enum enmSPFromPPMode
        {
            modePercentage = 0,
            modePercentageInclusive = 1,
            modeAbsolute = 2,
        }

        internal enum enmRoundOffMode
        {
            romUpper = 0,
            romLower = 1,
            romSimple = 2,
            romNone = 3,
        }
    }
}
