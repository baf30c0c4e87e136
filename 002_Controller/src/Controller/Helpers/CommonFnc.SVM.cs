using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Stock valuation method that applies to an item: its own method when the company keeps a separate method
        /// per item (CompSettings.SepSVMForItems), else the company's method (CompSettings.StockValMethod).
        /// </summary>
        public static int getSVMForItem(int itemSVM) => CompSettings.SepSVMForItems ? itemSVM : CompSettings.StockValMethod;
    }
}
