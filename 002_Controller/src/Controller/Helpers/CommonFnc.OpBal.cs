using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Whether opening balances of this master type (2 accounts, 4 cost centres, 6 items)
        /// may be changed: not while data freezing covers that kind of opening balance.
        /// </summary>
        public static bool CanChangeOpBal(int masterType, out string errMsg)
        {
            errMsg = "";
            FreezeConfigDTO cfg = CompSettings.FREEZE_INFO ?? CompSettings.FreezConfig;
            if (cfg == null || !cfg.DataFreezed) return true;
            bool frozen;
            string what;
            switch (masterType)
            {
                case MasterConstants.ACC_MAST: frozen = cfg.OpAccountBal; what = "Accounts"; break;
                case MasterConstants.CC_MAST: frozen = cfg.OpCostCentreBal; what = "Cost Centres"; break;
                case MasterConstants.ITEM_MAST: frozen = cfg.OpItemBal; what = "Items"; break;
                default: return true;
            }
            if (!frozen) return true;
            errMsg = "Opening Balance of " + what + " has been frozen. It can not be changed.";
            return false;
        }
    }
}
