namespace Controller.Helpers
{
    /// <summary>
    /// GSTIN checks of the account master: the check character (GSTIN4CheckSum) and the state code
    /// (its first two digits) against the account's state.
    /// </summary>
    public static partial class MasterHelper
    {
        /// <summary>
        /// A GSTIN of a party of the state stateCode (0: any state) and dealer type gstType. A UIN
        /// holder (3) may carry a UN body's id, which has no state digits. allowBlank accepts "".
        /// </summary>
        public static bool GSTINValidation(string gstin, long stateCode, out string msg, bool allowBlank, int gstType)
        {
            msg = string.Empty;
            string g = (gstin ?? string.Empty).Trim().ToUpperInvariant();
            if (g.Length == 0)
            {
                if (!allowBlank) msg = "Please specify GSTIN/UIN.";
                return allowBlank;
            }
            if (!GSTINValidation4CheckSum(g, ref msg)) return false;
            if (gstType != Controller.Constants.MasterConstants.GST_TYPE_OF_DEALER_UIN_USER && !stateDigitsMatch(g, stateCode, ref msg)) return false;
            return true;
        }

        /// <summary>
        /// A government body's id (dealer type 5): the same check character and state digits.
        /// </summary>
        public static bool GSTINValidation4GovtParty(string gstin, long stateCode, ref string msg)
        {
            string g = (gstin ?? string.Empty).Trim().ToUpperInvariant();
            if (!GSTINValidation4CheckSum(g, ref msg)) return false;
            return stateDigitsMatch(g, stateCode, ref msg);
        }

        private static bool stateDigitsMatch(string gstin, long stateCode, ref string msg)
        {
            if (stateCode <= 0) return true;
            string tin = stateCode2TinDigit(stateCode);
            if (string.IsNullOrEmpty(tin) || gstin.StartsWith(tin.PadLeft(2, '0'))) return true;
            msg = "GSTIN/UIN does not belong to the selected state (state code " + tin + ").";
            return false;
        }
    }
}
