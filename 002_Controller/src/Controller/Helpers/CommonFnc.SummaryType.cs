using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Choices of "masters to be carried" when a new financial year is created (ChangeFY); the
        // number goes to the engine's year-change object (AccToBeCarried / ItemtoBeCarried).
        // ChangeFY offers 0, 3 and 2 and starts on 0; the names are derived from that screen.
        private static readonly string[] CarrySummaryTypeNames = { "All", "Summary", "Only with Balance", "Only Used in Current F.Y." };

        public static string GetSummaryTypeNum2Str(int summaryType) =>
            summaryType >= 0 && summaryType < CarrySummaryTypeNames.Length ? CarrySummaryTypeNames[summaryType] : CarrySummaryTypeNames[0];

        public static int GetSummaryTypeStr2Num(string name)
        {
            int i = Array.FindIndex(CarrySummaryTypeNames, n => string.Equals(n, name?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }
    }
}
