using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Cost centre allocation flow for CreateAccVchSingleEntryViewModel.
    /// </summary>
    public partial class CreateAccVchSingleEntryViewModel
    {
        /// <summary>
        /// Opens the cost centre popup for the payment-mode entry first and then for the other
        /// entries, merges both allocations into CCEntries and drops allocations of accounts
        /// that are no longer on the voucher.
        /// </summary>
        private bool ShowCostCentreAllocation()
        {
            // With cost centres off, or for a next-year post-dated voucher, any earlier allocation
            // is dropped so none is saved with the voucher.
            if (!CompSettings.CostCentres || NextYearPDCDate)
            {
                CCEntries.Clear();
                return true;
            }

            // Only the first entry whose account name matches the payment mode ignoring case is
            // treated as the header leg; a second entry with the same name falls into the other
            // entries.
            var entries = CostCentreService.ToSignedAmounts(populateDTO()?.AccEntries);
            AccDetail headerEntry = string.IsNullOrWhiteSpace(PaymentMode)
                ? null
                : entries.FirstOrDefault(a => a != null && string.Equals(a.AccountName, PaymentMode, StringComparison.OrdinalIgnoreCase));

            var otherEntries = entries.Where(a => a != null && !ReferenceEquals(a, headerEntry)).ToList();

            // headerEntry CC popup fires only when payment mode is non-blank.
            var combined = new List<CCDataDTO>(CCEntries);

            if (headerEntry != null)
            {
                if (!CostCentreService.GetCCDetInVch(new List<AccDetail> { headerEntry }, combined, (int)_vchType, showCCPopup))
                    return false;
            }

            if (!CostCentreService.GetCCDetInVch(otherEntries, combined, (int)_vchType, showCCPopup))
                return false;

            // The header rows and the other entries' rows are both held in combined, which then
            // replaces the earlier allocation.
            CCEntries.Clear();
            CCEntries.AddRange(combined);
            // Runs after the merge so that rows of accounts removed from the grid are pruned from
            // both popups' results together.
            CostCentreService.RemoveOrphanCCEntries(CCEntries, entries, false);
            return true;
        }

        private (bool ok, List<CCDataDTO> data) showCCPopup(string accountName, double amount, List<CCDataDTO> existingRows, int vchType, bool invVch)
        {
            var page = new FrmCCDetails();
            page.SetData(accountName, amount, existingRows, vchType, invVch, 0, _vchSeriesCode, getControlMastersInVchCached());

            page.ViewModel.RequestClose += (s, e) => ClosePopup();

            // The page's data is read only when the popup reports a completed entry; on cancel the
            // caller gets null rows and a false result.
            bool result = OpenPopupModal(page, () => page.EntryDone);
            return (result, result ? page.GetData() : null);
        }
    }
}
