using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Users.Policies;

namespace Controller.Services
{
    public partial class VoucherNumberingService
    {
        /// <summary>
        /// Code of the voucher series group of the current user: the group the user rights name (specify voucher
        /// series group), else the voucher series group of the user's branch, else 0 (the order the report options
        /// take for the master series group).
        /// </summary>
        public long getVchSeriesGrpCodeForCurUser()
        {
            long code = 0;
            if (GeneralPermissionPolicy.specifyVchSeriesGrp()())
            {
                string grpName = GeneralPermissionPolicy.vchSeriesGrpName()();
                if (!string.IsNullOrEmpty(grpName))
                    code = MasterHelper.MasterName2CodeIfExist(grpName, MasterConstants.VCH_SERIES_GRP_MAST);
            }
            if (code == 0)
            {
                long branchCode = MasterHelper.getBranchCodeForCurUser();
                if (branchCode != 0)
                    code = ServiceRegistry.Resolve<IMasterServiceRepository>().getVchSeriesGrpCodeForBranch(branchCode);
            }
            return code;
        }
    }
}
