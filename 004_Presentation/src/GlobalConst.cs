// The program-wide records CBrHelp1 keeps: a
// master series' configuration (its master type, which names/aliases a search matches, and the number
// of additional-info lines for up to three boxes) and the part of the user profile the browse uses
// (the user's branch). udtMastConfig is a value type: CBrHelp1.MastConfig hands out copies.
public static class GlobalConst
{
    /// <summary>Master types a master configuration's tmpMastType names (the master type codes of Domain._utils.MasterType).</summary>
    public static class udtMastType
    {
        public const int catLedger = (int)Domain._utils.MasterType.ACCOUNT;
        public const int catItem = (int)Domain._utils.MasterType.STOCK_ITEM;
    }

    public struct udtMastConfig
    {
        public int tmpMastType;
        /// <summary>One of CBrHelp1's NA_* values.</summary>
        public int NAType;
        public int[] AddnInfo;

        public udtMastConfig()
        {
            tmpMastType = 0;
            NAType = 0;
            AddnInfo = new int[3];
        }
    }

    public struct udtUserProfile
    {
        public long BranchCode;
    }
}
