// Codes of the item "sale price from purchase price" settings (ItemDTO.SPFromPPLevel/Mode and the
// round-off and purchase-price basis) that Config_ItemSalesPriceViewModel maps to and from its
// display names. Each code is the option's position
// in the screen's list (buildLevelOptions / modeOptions / roundOffOptions / ppBasisOptions).
namespace Presentation.ViewModels
{
    internal static class NVConstant
    {
        internal static class SalePrice_Level
        {
            internal const int LevelNotRequired = 0;
            internal const int LevelItem = 1;
            internal const int LevelParameters = 2;
            internal const int LevelMRP = 3;
        }

        internal static class SalePrice_Mode
        {
            internal const int AddPercentage = 0;
            internal const int AddPercentageInclusive = 1;
            internal const int AddAbsolute = 2;
        }

        internal static class RoundOffLimit
        {
            internal const int RoundOffCeiling = 0;
            internal const int RoundOffFloor = 1;
            internal const int RoundOffAuto = 2;
            internal const int RoundOffNone = 3;
        }

        internal static class PurchasePriceBasis
        {
            internal const int ListPrice = 0;
            internal const int DiscountedPrice = 1;
            internal const int EffectivePrice = 2;
            internal const int AllInclusivePrice = 3;
        }
    }
}
