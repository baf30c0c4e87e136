using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;

namespace Presentation.Helpers
{
    /// <summary>
    /// The series-group filters the listings apply for the current user, by the rules the report options use:
    /// the group the user rights name, else the group of the user's branch; a user whose rights disable the
    /// master series group filter on reports sees every master series group (reporting relaxed).
    /// </summary>
    public static class ListingFilterOptionsBuilder
    {
        /// <summary>True when the user rights disable the master series group filter on reports.</summary>
        public static bool isMsgReportingRelaxed() => GeneralPermissionPolicy.disableMasterSeriesGrpFilterOnReports()();

        /// <summary>Master series group code of the current user (rights, else branch), 0 when none.</summary>
        public static long resolveMsgCodeForCurUser()
        {
            long code = 0;
            if (GeneralPermissionPolicy.specifyMasterSeriesGrp()())
            {
                string grpName = GeneralPermissionPolicy.masterSeriesGrpName()();
                if (!string.IsNullOrEmpty(grpName))
                    code = MasterHelper.MasterName2CodeIfExist(grpName, MasterConstants.MAST_SERIES_GRP_MAST);
            }
            if (code == 0)
            {
                long branchCode = MasterHelper.getBranchCodeForCurUser();
                if (branchCode != 0)
                    code = ServiceRegistry.Resolve<IMasterServiceRepository>().getMastSeriesGrpCodeForBranch(branchCode);
            }
            return code;
        }

        /// <summary>The master series group the listings must keep to: none (0) when reporting is relaxed.</summary>
        public static long resolveForcedMsgCodeForCurUser() => isMsgReportingRelaxed() ? 0 : resolveMsgCodeForCurUser();

        /// <summary>Voucher series group code of the current user (rights, else branch), 0 when none.</summary>
        public static long resolveVsgCodeForCurUser() => new VoucherNumberingService().getVchSeriesGrpCodeForCurUser();
    }
}
