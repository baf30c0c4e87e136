using System;
using Controller.Constants;

namespace Controller.Helpers
{
    /// <summary>
    /// Names and numbers of the report option choices as the report option screens list them
    /// (each table is the one the screen's own list or comment gives).
    /// </summary>
    public static partial class CommonFnc
    {
        // Item unit type of quantity reports: main unit (0), alternate unit (1), both (2).
        private static readonly string[] IutNames = { "Main Unit", "Alt. Unit", "Both" };

        public static string iutNo2Str(int iut) => iut >= 0 && iut < IutNames.Length ? IutNames[iut] : IutNames[0];

        public static int iutStr2No(string name)
        {
            int i = Array.FindIndex(IutNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        /// <summary>Item cost price basis by stock valuation code (the option's list: 5, 9, 1, 3, 8, 10).</summary>
        public static string stockValInt2Str(int code)
        {
            switch (code)
            {
                case 1: return "Cost Price";
                case 3: return "FIFO";
                case 5: return "MRP";
                case 8: return "FIFO Add Exp";
                case 9: return "Sale Rate";
                case 10: return "FIFO Sale Rate";
                default: return string.Empty;
            }
        }

        /// <summary>Balancing mode of the ledger reports: Daily 1, Monthly 2, Final 3, Entry Wise 4 (1 for other text).</summary>
        public static int balancingModeStr2No(string name)
        {
            switch ((name ?? "").Trim().ToUpperInvariant())
            {
                case "MONTHLY": return 2;
                case "FINAL": return 3;
                case "ENTRY WISE": return 4;
                default: return 1;
            }
        }

        private static readonly string[] QuarterNames = { "Ist", "IInd", "IIIrd", "IVth" };

        /// <summary>Name of a quarter of the financial year (1-4) as the quarter option lists it.</summary>
        public static string QuarterNo2Name(int quarter) => quarter >= 1 && quarter <= 4 ? QuarterNames[quarter - 1] : string.Empty;

        /// <summary>
        /// The current financial year: "F.Y. 2024" when it starts in January, else "F.Y. 2024-2025".
        /// </summary>
        public static string GetFinYrStr()
        {
            DateTime fy = CompSettings.CurFY;
            return fy.Month == 1 ? $"F.Y. {fy.Year}" : $"F.Y. {fy.Year}-{fy.Year + 1}";
        }

        /// <summary>
        /// True for the print ids of accounting vouchers: the receipt, debit / credit note and payment
        /// documents the print options screen handles as vouchers (RepoptionViewModel), and the
        /// accounting voucher prints RepIDs.PRID_FAVCH_SALE .. PRID_FAVCH_ALL.
        /// </summary>
        public static bool checkFaVchByRepId(int repId) =>
            repId == RepIDs.PRID_RECEIPT || repId == RepIDs.PRID_DR_NOTE || repId == RepIDs.PRID_CR_NOTE || repId == RepIDs.PRID_PAYMENT
            || (repId >= RepIDs.PRID_FAVCH_SALE && repId <= RepIDs.PRID_FAVCH_ALL);

        // Commission mode: percentage 0, lump sum 1, per main qty 2, per alternate qty 3.
        private static readonly string[] BrokerageTypeNames = { "Percentage", "Lumpsum Amt", "Per Main Qty.", "Per Alt. Qty." };

        public static string getBrokerageType2Str(int mode) => mode >= 0 && mode < BrokerageTypeNames.Length ? BrokerageTypeNames[mode] : BrokerageTypeNames[1];
    }
}
