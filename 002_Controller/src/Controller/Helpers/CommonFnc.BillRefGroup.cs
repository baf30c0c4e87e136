namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// What bill references are grouped (tagged) with, CompSettings.BillRefGroupWith: 0 serial
        /// number, 1 ledger, 2 group (the configuration screen lists them in this order, index = code).
        /// </summary>
        private static readonly string[] BillRefGroupNames = { "Sr.Number", "Ledger", "Group" };

        public static string billRefGroupCode2Name(int code)
            => code >= 0 && code < BillRefGroupNames.Length ? BillRefGroupNames[code] : BillRefGroupNames[0];

        /// <summary>The code of a name from billRefGroupCode2Name (case ignored); 0 for any other text.</summary>
        public static int billRefGroupName2Code(string name)
        {
            for (int i = 0; i < BillRefGroupNames.Length; i++)
                if (string.Equals(BillRefGroupNames[i], (name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase)) return i;
            return 0;
        }

        /// <summary>The bill-reference heading for a grouping code (same names).</summary>
        public static string bbRefGroupCode2Name(int code) => billRefGroupCode2Name(code);
    }
}
