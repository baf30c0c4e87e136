using Controller.Constants;

namespace Controller.Services
{
    public partial class VchListingService
    {
        /// <summary>
        /// The voucher list's filter (master series group, voucher series group / series, branch) has something
        /// to choose from only when the company keeps master series groups or several branches.
        /// </summary>
        public bool isFilterAvailable(int vchType)
        {
            return CompSettings.EnableMasterSeriesGroup || CompSettings.MaintainMultiBranchDet;
        }
    }
}
