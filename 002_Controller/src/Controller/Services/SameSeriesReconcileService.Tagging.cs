using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class SameSeriesReconcileService
    {
        /// <summary>
        /// True when vouchers of the (same-series) voucher series are held for a mobile app user,
        /// so the series must be reconciled before numbering a new voucher.
        /// </summary>
        public bool CheckCSUserTagging4SameSeries(long vchSeriesCode, bool showMessage = true)
            => vchSeriesCode > 0 && ServiceRegistry.Resolve<IVoucherNumberingRepository>().CheckCSUserTagging4SameSeries(vchSeriesCode);
    }
}
