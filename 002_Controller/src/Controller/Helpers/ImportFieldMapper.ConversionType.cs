namespace Controller.Helpers
{
    public static partial class ImportFieldMapper
    {
        /// <summary>
        /// Conversion factor type name to its number. No constant for these exists in the tree: the numbers follow the
        /// import screen's own list order ("Alt./Main" = 0, "Main/Alt." = 1); -1 for any other text.
        /// </summary>
        public static int ConversionTypeStr2Num(string conType)
        {
            switch ((conType ?? "").Trim())
            {
                case "Alt./Main": return 0;
                case "Main/Alt.": return 1;
                default: return -1;
            }
        }

        /// <summary>The conversion factor type's name by its number (ConversionTypeStr2Num's inverse); "" for any other number.</summary>
        public static string ConversionTypeNum2Str(int conType) => conType == 0 ? "Alt./Main" : conType == 1 ? "Main/Alt." : "";
    }
}
