namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // POS default settlement mode (SettlementConfigDTO.DefaultSettlementMode), in the order of the
        // settlement configuration's list: 0 "Automatic" (also a fresh configuration's value, which the
        // screen shows as "Automatic"), 1 "First Settlement".
        private static readonly string[] PosDefaultSettlementModes = { "Automatic", "First Settlement" };

        public static string posDefaultSettlementMode2Str(int mode) =>
            mode >= 0 && mode < PosDefaultSettlementModes.Length ? PosDefaultSettlementModes[mode] : PosDefaultSettlementModes[0];

        public static int posDefaultSettlementStr2Mode(string name)
        {
            int i = System.Array.FindIndex(PosDefaultSettlementModes, m => string.Equals(m, (name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }
    }
}
