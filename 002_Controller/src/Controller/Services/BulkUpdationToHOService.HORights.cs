using Controller.Constants;

namespace Controller.Services
{
    public partial class BulkUpdationToHOService
    {
        /// <summary>
        /// The voucher sync rights the head office gave this branch (VoucherSyncEntitlementService reads them per
        /// series from the branch's sync configuration); null when this company does not sync to a head office,
        /// so nothing is checked.
        /// </summary>
        public VoucherSyncEntitlementService LoadHORights()
            => CompSettings.EnableDataSyncToHO ? new VoucherSyncEntitlementService() : null;

        /// <summary>
        /// True when vouchers of the type in the series may be sent to the head office: the series takes part in
        /// data sync and the head office lets this branch add such vouchers.
        /// </summary>
        public bool CanSendVoucher(VoucherSyncEntitlementService rights, int vchType, long seriesCode)
        {
            if (rights == null) return true;
            var info = rights.GetSeriesSyncInfo(vchType, seriesCode);
            return info.UsedInSync && info.Add;
        }
    }
}
