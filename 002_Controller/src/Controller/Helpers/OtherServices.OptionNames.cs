using System;

namespace Controller.Helpers
{
    /// <summary>
    /// Choice names of two report options (as the option screens name them): the summary type (282) and
    /// how an account or item is shown (269 / item info). Their numbers are what the reports read.
    /// </summary>
    public partial class OtherServices
    {
        // Summary type: 0 detailed, 1 and 2 summaries (reports read SummaryType > 0 as summary-only).
        private static readonly string[] SummaryTypeNames = { "Detailed", "Daily Summary", "Monthly Summary" };
        // How a master is shown: 1 name, 2 alias, 3 print name.
        private static readonly string[] ItemInfoNames = { "", "Name", "Alias", "Print Name" };

        public static string getSummaryTypeNum2Str(int summaryType) =>
            summaryType >= 0 && summaryType < SummaryTypeNames.Length ? SummaryTypeNames[summaryType] : SummaryTypeNames[0];

        public static int getSummaryTypeStr2Num(string name)
        {
            int i = Array.FindIndex(SummaryTypeNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        public static string itemInfoNumberToName(int choice) =>
            choice >= 1 && choice < ItemInfoNames.Length ? ItemInfoNames[choice] : ItemInfoNames[1];

        public static int itemInfoNameToNumber(string name)
        {
            int i = Array.FindIndex(ItemInfoNames, n => n.Length > 0 && string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 1 ? 1 : i;
        }
    }
}
