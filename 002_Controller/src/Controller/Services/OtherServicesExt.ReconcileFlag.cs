using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>
        /// True while a voucher review (same-series reconcile) is in progress, as the company's flag says.
        /// </summary>
        public static bool LoadVchReconcileFlag() => ServiceRegistry.Resolve<IMasterServiceRepository>().getVchReconcileFlag();

        /// <summary>
        /// True when the user skipped the pending voucher review.
        /// </summary>
        public bool IsVchReviewSkipped() => MasterRepo.isVchReviewSkipped();
    }
}
