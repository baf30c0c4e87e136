using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // CompSettings.UpdateBalSheetStockOption: 0 asks in the report, 1 the stock is entered
        // manually, 2 it is taken from the stock status (the balance sheet options then fix
        // UpdateStock to true only for 2).
        private static readonly string[] BalSheetStockNames = { "Ask Me", "Manually", "Stock Status" };

        public static string balSheetStockCode2Name(int code) =>
            code >= 0 && code < BalSheetStockNames.Length ? BalSheetStockNames[code] : BalSheetStockNames[0];

        public static int balSheetStockName2Code(string name)
        {
            int i = Array.FindIndex(BalSheetStockNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }
    }
}
