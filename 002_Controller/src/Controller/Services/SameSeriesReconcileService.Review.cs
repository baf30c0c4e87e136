using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // The review of vouchers saved with temporary numbers on mobile devices (frmXMPPVchReview): the vouchers to
    // review, their final numbers, and the company-wide flags that mark a review / renumbering in progress.
    public partial class SameSeriesReconcileService
    {
        private static IMasterServiceRepository reviewRepo => ServiceRegistry.Resolve<IMasterServiceRepository>();

        /// <summary>The vouchers waiting for review (saved with temporary numbers); false with the reason when they
        /// cannot be read.</summary>
        public bool LoadReconsileVouchers(out List<VchReconDTO> vouchers, out string errorMsg)
        {
            try
            {
                vouchers = reviewRepo.loadVchsToReview(out errorMsg) ?? new List<VchReconDTO>();
                return string.IsNullOrEmpty(errorMsg);
            }
            catch (Exception ex)
            {
                vouchers = new List<VchReconDTO>();
                errorMsg = ex.Message;
                return false;
            }
        }

        /// <summary>The last automatic number given in the series to a voucher of the type that is not waiting for
        /// review (0 when none), which the next reviewed voucher follows.</summary>
        public long GetLastPermanentAutoVchNo(long vchSeriesCode, int vchType)
            => reviewRepo.getLastPermanentAutoVchNo(vchSeriesCode, vchType);

        /// <summary>
        /// Gives a reviewed voucher its final number: newVchNo (the number typed or proposed in the review), else
        /// the number it has (oldVchNo); its automatic number is the one the review proposed (voucher.AutoVchNo).
        /// finalVchNo is the number saved; false with the reason when the voucher cannot be renumbered.
        /// </summary>
        public bool ReconcileVch(VchReconDTO voucher, ref string errorMsg, ref string finalVchNo, string oldVchNo, string newVchNo)
        {
            if (voucher == null) { errorMsg = "No voucher to review."; return false; }
            string number = string.IsNullOrWhiteSpace(newVchNo) ? (oldVchNo ?? "").Trim() : newVchNo.Trim();
            if (!reviewRepo.renumberReviewedVch(voucher.VchCode, number, voucher.AutoVchNo, out string err))
            {
                errorMsg = err;
                return false;
            }
            finalVchNo = number;
            return true;
        }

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
