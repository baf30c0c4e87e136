using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>Free quantity is entered on the sale and purchase side vouchers (with their orders, quotations and returns) and the challans.</summary>
        public static bool checkToUseFreeQtyOrNot(int vchType)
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
                case VoucherConstants.MATERIAL_ISSUE:
                case VoucherConstants.MATERIAL_RECEIPT:
                    return true;
                default:
                    return false;
            }
        }
    }
}
