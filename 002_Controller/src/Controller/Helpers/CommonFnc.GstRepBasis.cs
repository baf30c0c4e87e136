namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// GST reporting basis of a party or voucher (GSTRepBasis): 0 B2C, 1 B2B, as the billing
        /// screen lists them.
        /// </summary>
        private static readonly string[] GstRepBasisNames = { "B2C", "B2B" };

        public static string gstRepBasisType2Str(int type)
            => type >= 0 && type < GstRepBasisNames.Length ? GstRepBasisNames[type] : GstRepBasisNames[0];

        /// <summary>The basis of a name from gstRepBasisType2Str (case ignored); 0 (B2C) for any other text.</summary>
        public static int gstRepBasisStr2Type(string name)
        {
            for (int i = 0; i < GstRepBasisNames.Length; i++)
                if (string.Equals(GstRepBasisNames[i], (name ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase)) return i;
            return 0;
        }
    }
}
