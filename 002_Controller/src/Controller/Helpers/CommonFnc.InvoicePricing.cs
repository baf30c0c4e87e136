using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// A voucher is of the sale side when it is a sale, sale return, sale order or sale quotation,
        /// or a challan of the sale side (material issue with tran type 3, material receipt with 4).
        /// </summary>
        public static bool isSaleSideVoucher(int vchType, int tranType)
            => vchType == VoucherConstants.SALE || vchType == VoucherConstants.SALE_RETURN
            || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION
            || (vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 3)
            || (vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 4);

        /// <summary>The unit the item's default prices apply to on this voucher's side (ItemDTO.DefaultPricesAppliedOnSales / Purc).</summary>
        public static short GetDefaultPricesAppliedOn(ItemDTO item, int vchType, int tranType)
        {
            if (item == null) return 0;
            return isSaleSideVoucher(vchType, tranType) ? item.DefaultPricesAppliedOnSales : item.DefaultPricesAppliedOnPurc;
        }

        /// <summary>Pricing modes (category and party prices) apply to the sale and purchase side vouchers and their challans.</summary>
        public static bool PricingModeApplicableForVchType(int vchType, int tranType)
        {
            switch (vchType)
            {
                case VoucherConstants.PURCHASE:
                case VoucherConstants.SALE_RETURN:
                case VoucherConstants.SALE:
                case VoucherConstants.PURCHASE_RETURN:
                case VoucherConstants.SALE_ORDER:
                case VoucherConstants.PURCHASE_ORDER:
                case VoucherConstants.SALE_QUOTATION:
                case VoucherConstants.PURCHASE_QUOTATION:
                    return true;
                case VoucherConstants.MATERIAL_ISSUE:
                case VoucherConstants.MATERIAL_RECEIPT:
                    return tranType == 3 || tranType == 4;
                default:
                    return false;
            }
        }

        /// <summary>The entry the pick lists end with (QuaraNex shows the same text).</summary>
        public static string GetEndOfListStr() => "---End of List---";
    }

    /// <summary>Voucher type names for a voucher type held as a short.</summary>
    public static class VchTypeNameExt
    {
        public static string vchType2FullName(this short vchType) => CommonFnc.vchType2FullName(vchType);
    }
}
