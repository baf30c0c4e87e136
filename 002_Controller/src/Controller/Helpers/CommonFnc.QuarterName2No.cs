using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The quarter number (1-4) of a name QuarterNo2Name gives (case ignored); 0 for any other text.
        /// </summary>
        public static int QuarterName2No(string quarterName)
            => Array.FindIndex(QuarterNames, q => string.Equals(q, (quarterName ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
    }
}
