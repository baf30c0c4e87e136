using Domain.Users.Policies;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// The master-control restriction for reports: the user is bound to a master series group
        /// and that filter is not switched off for reports (a user holding every right is never bound).
        /// </summary>
        public bool RestrictionApplicableForReporting()
            => GeneralPermissionPolicy.specifyMasterSeriesGrp()() && !GeneralPermissionPolicy.disableMasterSeriesGrpFilterOnReports()();

        /// <summary>
        /// The reporting restriction binds accounts: the user's master series group is named, so
        /// only the accounts of that group may be reported on one by one.
        /// </summary>
        public bool RestrictionApplicableOnAccountForReporting()
            => RestrictionApplicableForReporting() && !string.IsNullOrWhiteSpace(GeneralPermissionPolicy.masterSeriesGrpName()());
    }
}
