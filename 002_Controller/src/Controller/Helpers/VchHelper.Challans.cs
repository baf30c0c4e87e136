using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        // Challans by voucher type and transaction type, as the pricing rules of the program pair
        // them: the sale side is delivery challan (11) with tran type 3 and goods-receipt challan (4)
        // with tran type 4; the purchase side is 4 with tran type 3 and 11 with tran type 4.

        /// <summary>A delivery challan against a sale (goods out to a customer).</summary>
        public static bool ifSaleChallan(int vchType, int tranType) => vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 3;

        /// <summary>A receipt challan for goods a customer returns (sales return).</summary>
        public static bool ifSRChallan(int vchType, int tranType) => vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 4;

        /// <summary>A receipt challan against a purchase (goods in from a supplier).</summary>
        public static bool ifPurcChallan(int vchType, int tranType) => vchType == VoucherConstants.MATERIAL_RECEIPT && tranType == 3;

        /// <summary>A delivery challan for goods returned to a supplier (purchase return).</summary>
        public static bool ifPRChallan(int vchType, int tranType) => vchType == VoucherConstants.MATERIAL_ISSUE && tranType == 4;
    }
}
