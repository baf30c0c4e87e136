using System;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Item-wise discount / markup type (CompSettings.ItemWiseDiscountType / ItemWiseMarkupType):
        // 1 simple (fixed), 2 compound, 3 not required - as frmPIRConfig and FrmUserProfile read them.
        public static int getDiscountTypeCode(string name) => discMarkupTypeCode(name, "Discount");
        public static string getDiscountTypeName(int code) => discMarkupTypeName(code, "Discount");
        public static int getMarkupTypeCode(string name) => discMarkupTypeCode(name, "Markup");
        public static string getMarkupTypeName(int code) => discMarkupTypeName(code, "Markup");

        private static string discMarkupTypeName(int code, string kind) =>
            code == 1 ? "Simple " + kind : code == 2 ? "Compound " + kind : "Not Required";

        private static int discMarkupTypeCode(string name, string kind)
        {
            string n = (name ?? "").Trim();
            if (string.Equals(n, "Simple " + kind, StringComparison.OrdinalIgnoreCase)) return 1;
            if (string.Equals(n, "Compound " + kind, StringComparison.OrdinalIgnoreCase)) return 2;
            return 3;
        }

        // Where sale/purchase accounts are kept (CompSettings.SalePurcAccWith): 0 sale/purchase type
        // (CreateSaleType), 1 item (ItemMast), 2 warehouse (Mast_MC), 3 item group (GroupMast).
        private static readonly string[] SalePurcAccWithNames = { "Sale/Purc Type", "Item", "Warehouse", "Item Group" };

        public static string salePurcAccWithCode2DisplayName(int code) =>
            code >= 0 && code < SalePurcAccWithNames.Length ? SalePurcAccWithNames[code] : SalePurcAccWithNames[0];

        public static int salePurcAccWithName2Code(string name)
        {
            int i = Array.FindIndex(SalePurcAccWithNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        // Where stock accounts are kept (CompSettings.StockAccWith): 0 warehouse (Mast_MC), 1 item
        // group (GroupMast), 2 tax category.
        private static readonly string[] StockAccWithNames = { "Warehouse", "Item Group", "Tax Category" };

        public static string stockAccWithCode2Name(int code) =>
            code >= 0 && code < StockAccWithNames.Length ? StockAccWithNames[code] : StockAccWithNames[0];

        public static int stockAccWithName2Code(string name)
        {
            int i = Array.FindIndex(StockAccWithNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        /// <summary>Name of a stock valuation method (the names stockValInt2Str gives).</summary>
        public static string stockValMethodCode2Name(int code) => stockValInt2Str(code);

        /// <summary>Stock valuation method of a name; 0 when no method has that name.</summary>
        public static int stockValMethodName2Code(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return 0;
            return Enumerable.Range(1, 10).FirstOrDefault(c => string.Equals(stockValInt2Str(c), name.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
