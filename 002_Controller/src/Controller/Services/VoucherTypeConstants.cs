/*
 * Integer codes for vch types, declared const so their values are copied into calling assemblies
 * at compile time; changing one requires rebuilding those callers.
 */
namespace Controller.Services
{
    public static class VoucherTypeConstants
    {
        /// <summary>
        /// Declared in pairs rather than numeric order: 1 to 4 interleaved with 9 to 12.
        /// </summary>
        public const int OP_BAL = 1;

        public const int SALE = 9;

        public const int PURCHASE = 2;

        public const int SALE_RETURN = 10;

        public const int PURCHASE_RETURN = 3;

        public const int MATERIAL_ISSUE = 11;

        public const int MATERIAL_RECEIPT = 4;

        public const int STOCK_TRANSFER = 12;
    }
}
