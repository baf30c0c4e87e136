using System.Collections.Generic;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// Whether a warehouse may be used by the logged-in user: a user tied to a branch may use only the
        /// warehouses tagged with that branch (when the branch has warehouses tagged); a user tied to no
        /// branch may use any.
        /// </summary>
        public bool ifValidMCForLoggedInBranch(long mcCode, out string errorMsg)
        {
            errorMsg = "";
            long branchCode = MasterHelper.getBranchCodeForCurUser();
            if (branchCode == 0) return true;
            List<long> mcCodes = masterRepository().getMCCodesForBranch(branchCode);
            if (mcCodes == null || mcCodes.Count == 0 || mcCodes.Contains(mcCode)) return true;
            errorMsg = "Warehouse is not tagged with the branch of the logged-in user.";
            return false;
        }
    }
}
