using System;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        // Schedule III (Companies Act 2013) line items an account or account group is tagged with, for the
        // Schedule III balance sheet and profit & loss reports (masters keep the code in I20 / I21; 0 = not
        // tagged, shown as ""). The tree holds no code table for them: the codes here are the 1-based
        // position of the line item in Schedule III's own order, and the sheet location is 1 for
        // "Equity and Liabilities" / "Income" and 2 for "Assets" / "Expenses".
        private static readonly string[] BSScheduleIIIAcs =
        {
            "Share Capital", "Reserves and Surplus", "Money received against Share Warrants",
            "Share Application Money pending Allotment", "Long-term Borrowings", "Deferred Tax Liabilities (Net)",
            "Other Long-term Liabilities", "Long-term Provisions", "Short-term Borrowings", "Trade Payables",
            "Other Current Liabilities", "Short-term Provisions",
            "Property, Plant and Equipment", "Intangible Assets", "Capital Work-in-progress",
            "Intangible Assets under Development", "Non-current Investments", "Deferred Tax Assets (Net)",
            "Long-term Loans and Advances", "Other Non-current Assets", "Current Investments", "Inventories",
            "Trade Receivables", "Cash and Cash Equivalents", "Short-term Loans and Advances", "Other Current Assets"
        };
        private const int BSFirstAssetCode = 13;

        private static readonly string[] PLScheduleIIIAcs =
        {
            "Revenue from Operations", "Other Income",
            "Cost of Materials Consumed", "Purchases of Stock-in-Trade",
            "Changes in Inventories of Finished Goods, Work-in-progress and Stock-in-Trade",
            "Employee Benefits Expense", "Finance Costs", "Depreciation and Amortization Expense", "Other Expenses",
            "Exceptional Items", "Extraordinary Items", "Current Tax", "Deferred Tax"
        };
        private const int PLFirstExpenseCode = 3;

        public static string[] getAllScheduleIIIAc() => (string[])BSScheduleIIIAcs.Clone();

        public static string[] getAllPLScheduleIIIAc() => (string[])PLScheduleIIIAcs.Clone();

        public static string convertBSScheduleIIIAcIntToStr(int code, out int sheetLocation)
            => code2Str(BSScheduleIIIAcs, BSFirstAssetCode, code, out sheetLocation);

        public static string convertPLScheduleIIIAcIntToStr(int code, out int sheetLocation)
            => code2Str(PLScheduleIIIAcs, PLFirstExpenseCode, code, out sheetLocation);

        public static int convertBSScheduleIIIAcStrToInt(string name, out int sheetLocation)
            => str2Code(BSScheduleIIIAcs, BSFirstAssetCode, name, out sheetLocation);

        public static int convertPLScheduleIIIAcStrToInt(string name, ref int sheetLocation)
            => str2Code(PLScheduleIIIAcs, PLFirstExpenseCode, name, out sheetLocation);

        private static string code2Str(string[] names, int secondPartFrom, int code, out int sheetLocation)
        {
            sheetLocation = 0;
            if (code < 1 || code > names.Length) return "";
            sheetLocation = code < secondPartFrom ? 1 : 2;
            return names[code - 1];
        }

        private static int str2Code(string[] names, int secondPartFrom, string name, out int sheetLocation)
        {
            int code = Array.FindIndex(names, n => string.Equals(n, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
            sheetLocation = code == 0 ? 0 : (code < secondPartFrom ? 1 : 2);
            return code;
        }
    }
}
