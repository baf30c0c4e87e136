using System.Linq;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;

namespace Controller.Services
{
    public sealed partial class VoucherSyncEntitlementService
    {
        /// <summary>
        /// Sync rights of the series: whether vouchers of the type in this series take part in data
        /// sync (IInvoiceRepository.isVchSeriesUsedInSync) and, for a branch, the voucher rights
        /// the head office gave it (the branch's sync configuration).
        /// </summary>
        public SeriesSyncInfo GetSeriesSyncInfo(int vchType, long seriesCode)
        {
            var info = new SeriesSyncInfo { Add = true, Modify = true, AllowRenumbering = true, BranchCode = AllBranches };
            if (seriesCode <= 0) return info;
            info.UsedInSync = ServiceRegistry.Resolve<IInvoiceRepository>().isVchSeriesUsedInSync(vchType, seriesCode);
            if (!info.UsedInSync) return info;

            long branchCode = MasterHelper.getBranchCodeForCurUser();
            if (branchCode > 0 && ServiceRegistry.IsRegistered<IReceiveDataFromBoServices>())
            {
                previousSyncRights = syncRights;
                syncRights = ServiceRegistry.Resolve<IReceiveDataFromBoServices>().GetBranchSyncConfig(branchCode)?.VoucherSyncRights;
                info.BranchCode = branchCode;
            }
            var right = syncRights?.FirstOrDefault(r => r.EntityKind == SyncEntityKind.Voucher);
            if (right != null)
            {
                info.Add = right.F_AddAll;
                info.Modify = right.F_EditAll;
                // Renumbering changes the numbers the other side already holds.
                info.AllowRenumbering = right.F_EditAll;
            }
            return info;
        }

        /// <summary>
        /// False, with the reason in message, when the user may not add, modify or delete this
        /// voucher because its series (or, for a modified voucher moved to another series, its
        /// original series) takes part in data sync and the sync rights forbid the action.
        /// </summary>
        public bool UserHasAccessToVoucherSyncAction(int vchType, SyncAction action, long seriesCode, long vchCode, long orgSeriesCode, out string message)
        {
            message = "";
            var info = GetSeriesSyncInfo(vchType, seriesCode);
            string seriesName = MasterHelper.masterCode2NameIfExist(seriesCode);
            if (info.UsedInSync)
            {
                bool allowed = action == SyncAction.Add ? info.Add
                    : action == SyncAction.Delete ? (info.Modify && syncRights?.FirstOrDefault(r => r.EntityKind == SyncEntityKind.Voucher)?.F_DeleteAll != false)
                    : info.Modify;
                if (!allowed)
                {
                    message = "You are not authorised to " + actionName(action) + " vouchers of Series '" + seriesName + "' as it is used in Data Sync.";
                    return false;
                }
            }

            // A saved voucher moved to another series leaves its original series: that series'
            // modify right applies too.
            if (vchCode > 0 && orgSeriesCode > 0 && orgSeriesCode != seriesCode)
            {
                var org = GetSeriesSyncInfo(vchType, orgSeriesCode);
                if (org.UsedInSync && !org.Modify)
                {
                    message = "You are not authorised to move vouchers out of Series '" + MasterHelper.masterCode2NameIfExist(orgSeriesCode) + "' as it is used in Data Sync.";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the series takes part in sync for a branch office (its vouchers are posted to a
        /// branch). isModify: the voucher is a saved one being modified.
        /// </summary>
        public bool IsVchSeriesTaggedWithAnyBranch(bool isModify, int vchType, long seriesCode)
        {
            if (!CompSettings.EnableDataSyncToBO || seriesCode <= 0) return false;
            return ServiceRegistry.Resolve<IInvoiceRepository>().isVchSeriesUsedInSync(vchType, seriesCode);
        }

        private static string actionName(SyncAction action)
        {
            switch (action)
            {
                case SyncAction.Add: return "create";
                case SyncAction.Delete: return "delete";
                default: return "modify";
            }
        }
    }
}
