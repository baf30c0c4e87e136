using System.Linq;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;

namespace Controller.Services
{
    /// <summary>
    /// Head-office / branch-office gate of the master screens: a branch user may add, modify or delete masters
    /// only as far as the master rights the head office gave the branch (its sync configuration) allow, as
    /// VoucherSyncEntitlementService does for vouchers.
    /// </summary>
    public static class HoBoMasterGuard
    {
        /// <summary>
        /// True when the action on the master (oldName: its name before the change) is allowed. With checkRights
        /// false, for a user tied to no branch, or where no branch sync configuration is at hand, nothing limits it.
        /// </summary>
        public static bool ApplyHoBoGate(bool checkRights, int masterType, MasterAction action, string oldName)
        {
            if (!checkRights) return true;
            long branchCode = MasterHelper.getBranchCodeForCurUser();
            if (branchCode <= 0 || !ServiceRegistry.IsRegistered<IReceiveDataFromBoServices>()) return true;
            var rights = ServiceRegistry.Resolve<IReceiveDataFromBoServices>().GetBranchSyncConfig(branchCode)?.MasterSyncRights;
            var right = rights?.FirstOrDefault(r => r.EntityKind == SyncEntityKind.Master);
            if (right == null) return true;
            switch (action)
            {
                case MasterAction.Add: return right.F_AddAll;
                case MasterAction.Modify: return right.F_EditAll;
                case MasterAction.Delete: return right.F_DeleteAll;
                default: return true;
            }
        }
    }
}
