using System;
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Tran types of material issue (11) and receipt (4) vouchers. 0 and 2 are always offered, 3 to 5
        // with challans, 7 and 8 with job work. 3 is the sale challan of an issue (VchHelper.ifSaleChallan)
        // and 4 the purchase challan of a receipt; the same codes on the other side are the return
        // challans. Every name is unique, so a name alone gives back its code.
        private static readonly Dictionary<int, string> MiTranTypeNames = new Dictionary<int, string>
        {
            { 0, "Direct" }, { 2, "Others" }, { 3, "Sale Challan" }, { 4, "Purchase Return Challan" },
            { 5, "Other Challan" }, { 7, "Job Work (In-House)" }, { 8, "Job Work (From Outside)" }
        };
        private static readonly Dictionary<int, string> MrTranTypeNames = new Dictionary<int, string>
        {
            { 0, "Direct" }, { 2, "Others" }, { 3, "Sale Return Challan" }, { 4, "Purchase Challan" },
            { 5, "Other Challan" }, { 7, "Job Work (In-House)" }, { 8, "Job Work (From Outside)" }
        };

        // Tran types of sale, purchase and their returns: 0 a direct bill, 6 a bill against challans.
        private static readonly Dictionary<int, string> SpSrPrTranTypeNames = new Dictionary<int, string>
        {
            { 0, "Direct" }, { 6, "Against Challan" }
        };

        /// <summary>Name of a material issue/receipt tran type; "" for a code it does not have.</summary>
        public static string mimrTranType2Str(int tranType, int vchType)
        {
            var names = vchType == Constants.VoucherConstants.MATERIAL_RECEIPT ? MrTranTypeNames : MiTranTypeNames;
            return names.TryGetValue(tranType, out string name) ? name : string.Empty;
        }

        /// <summary>Code of a material issue/receipt tran type name (either side); 0 (Direct) for other text.</summary>
        public static int mimrTranStr2Type(string name)
        {
            foreach (var names in new[] { MiTranTypeNames, MrTranTypeNames })
                foreach (var kv in names)
                    if (string.Equals(kv.Value, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return kv.Key;
            return 0;
        }

        public static string spsrprTranType2Str(int tranType)
            => SpSrPrTranTypeNames.TryGetValue(tranType, out string name) ? name : string.Empty;

        public static int spsrprTranStr2Type(string name)
        {
            foreach (var kv in SpSrPrTranTypeNames)
                if (string.Equals(kv.Value, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return kv.Key;
            return 0;
        }

        // How an item is picked in a POS voucher: 0 by name, 1 by alias, 2 by print name.
        private static readonly string[] ItemAliasNames = { "Item Name", "Alias", "Print Name" };

        public static string itemAliasVal2Str(int value) => listName(ItemAliasNames, value);
    }
}
