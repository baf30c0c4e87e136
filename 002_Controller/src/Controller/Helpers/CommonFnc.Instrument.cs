using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Instrument types of bank entries, numbered in the order the bank reconciliation opening
        // references grid (frmbrsopref) lists them; 0 is "--N.A.--" (no instrument number).
        private static readonly string[] InstrumentTypeNames =
        {
            "--N.A.--", "RTGS", "NEFT", "CHQ.", "P.O.", "D.D.", "ECS", "A2A", "IMPS", "E-PYMT",
            "Transfer", "Other", "Wallet", "UPI", "TReDS"
        };

        /// <summary>Instrument type of its text; 0 (N.A.) for blank or unknown text.</summary>
        public static int instrumentStr2Type(string text)
        {
            int i = Array.FindIndex(InstrumentTypeNames, n => string.Equals(n, text?.Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        /// <summary>
        /// Text of an instrument type; type 0 (N.A.) gives "" when blankForNA is set, else "--N.A.--".
        /// </summary>
        public static string instrumentType2Str(int instrumentType, bool blankForNA = true)
        {
            if (instrumentType <= 0 || instrumentType >= InstrumentTypeNames.Length)
                return blankForNA ? "" : InstrumentTypeNames[0];
            return InstrumentTypeNames[instrumentType];
        }
    }
}
