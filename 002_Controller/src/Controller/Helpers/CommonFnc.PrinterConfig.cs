using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // The printing styles and spool file name bases of the hardware configuration screen, numbered in the order
        // the screen lists them (1 = first).
        private static readonly string[] printTypeNames = { "Windows", "DOS" };
        private static readonly string[] spoolFileNames = { "Document Name", "Date & Time", "User Defined", "Sequential" };

        /// <summary>Stored number of a printing style ("Windows" 1, "DOS" 2; case ignored); 0 for an unknown style.</summary>
        public static int printTypeStr2Num(string printType) => name2Num(printTypeNames, printType);

        /// <summary>Text of a stored spool file name basis (1 "Document Name" .. 4 "Sequential"); "" for an unknown one.</summary>
        public static string spoolFileInt2Str(int basis) => basis >= 1 && basis <= spoolFileNames.Length ? spoolFileNames[basis - 1] : "";

        /// <summary>Stored number of a spool file name basis ("Document Name" 1 .. "Sequential" 4; case ignored); 0 for an unknown one.</summary>
        public static int spoolFileStr2Num(string basis) => name2Num(spoolFileNames, basis);

        private static int name2Num(string[] names, string name)
        {
            for (int i = 0; i < names.Length; i++)
                if (string.Equals(names[i], (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return i + 1;
            return 0;
        }
    }
}
