using System;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // The review of vouchers saved with temporary numbers on mobile devices (frmXMPPVchReview): the company-wide
    // flags that mark a review / renumbering in progress.
    public partial class SameSeriesReconcileService
    {
        private static IMasterServiceRepository reviewRepo => ServiceRegistry.Resolve<IMasterServiceRepository>();

        /// <summary>Sets or clears the flag that a renumbering (reconcile) of reviewed vouchers is running; false with
        /// the reason when it cannot be saved.</summary>
        public bool UpdateVchReconsileFlag(bool value, ref string errorMsg)
        {
            try { return reviewRepo.updateVchReconcileFlag(value); }
            catch (Exception ex) { errorMsg = ex.Message; return false; }
        }

        /// <summary>Sets or clears the flag that vouchers are being reviewed; false with the reason when it cannot be saved.</summary>
        public bool UpdateVchReviewFlag(bool value, ref string errorMsg)
        {
            try { return reviewRepo.updateVchReviewFlag(value); }
            catch (Exception ex) { errorMsg = ex.Message; return false; }
        }
    }
}
