using System;
using System.Linq;

namespace Controller.Constants
{
    public static partial class CompSettings
    {
        /// <summary>Union territories without a legislature, where UTGST takes the place of SGST.</summary>
        private static readonly string[] UTGSTTerritories =
        {
            "Chandigarh", "Lakshadweep", "Ladakh", "Andaman", "Dadra", "Daman", "Diu"
        };

        /// <summary>
        /// Caption of the state part of GST for the open company: "UTGST" when its state
        /// (CompanyConfig.state) is a union territory without a legislature, else "SGST".
        /// </summary>
        public static string GetStateSGSTCaption()
        {
            string state = CompanyConfig.state ?? string.Empty;
            return UTGSTTerritories.Any(t => state.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0) ? "UTGST" : "SGST";
        }
    }
}
