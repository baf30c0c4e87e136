using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Save-time TDS popup hooks for CreateAccVchSingleEntryViewModel.
    /// The TDS pages are opened as in-window popups.
    /// </summary>
    public partial class CreateAccVchSingleEntryViewModel
    {
        /// <summary>
        /// Save-time TDS hook. Decides which of frmTDSPayment / frmTDSNewRef to
        /// open based on whether a positive or a non-positive TDS leg sits on the
        /// voucher.
        ///
        /// On exit it keeps the user's result on the view model (SavedTDSDets,
        /// TDSApplicableForSave).
        ///
        /// Returns false when the user cancels the popup — caller aborts the
        /// save. Returns true otherwise (including the silent-pass paths).
        /// </summary>
        private bool processSaveTimeTDSRefHook()
        {
            // Reset first so a cancelled or skipped popup never leaves details from an earlier
            // save attempt on the view model.
            _savedTDSDets = null;
            _tdsApplicableForSave = false;

            if (!CompSettings.TDSReports) return true;

            bool tdsAccMastUsed = false;
            double tdsAmt = 0;
            foreach (var entry in Entries)
            {
                if (CommonFnc.BlankStr(entry.AccountName)) continue;
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                if (accMast != null && accMast.TaxType == 1)
                {
                    tdsAccMastUsed = true;
                    // Only the first TDS-type account found sets the sign: positive for amount
                    // type 1, negative otherwise, e.g. 500 with type 2 gives -500.
                    tdsAmt = entry.AmountType == 1 ? Math.Abs(entry.Amount) : -Math.Abs(entry.Amount);
                    break;
                }
            }

            // The TDS popups apply only to voucher type 19; any other type, or no TDS account,
            // passes silently.
            if (!tdsAccMastUsed || _vchType != VoucherConstants.PAYMENT)
            {
                _tdsApplicableForSave = false;
                return true;
            }

            // A positive TDS leg opens the payment page, while zero or negative opens the
            // new-reference page; the 1e-9 margin keeps floating noise near zero on the
            // new-reference side.
            if (tdsAmt > 1e-9)
            {
                // With reference entry skipped, a payment leg saves with no TDS details and the
                // applicable flag still false.
                if (CompSettings.SkipTDSRefs)
                {
                    return true;
                }
                var paymentInput = buildTDSPaymentInputDTO();
                if (!launchTDSPaymentPopup(paymentInput, (short)_inputMode))
                {
                    return false;
                }
                _savedTDSDets = paymentInput.TDSDets;
                _tdsApplicableForSave = paymentInput.TDSApplicable;
                return true;
            }
            else
            {
                // Set before the popup so the flag is already true outside modify mode; the
                // popup's own value replaces it once the user confirms.
                if (_inputMode != 2)
                {
                    _tdsApplicableForSave = true;
                }
                var newRefInput = buildTDSNewRefInputDTO();
                if (!launchTDSNewRefPopup(newRefInput, (short)_inputMode))
                {
                    return false;
                }
                _savedTDSDets = newRefInput.TDSDets;
                _tdsApplicableForSave = newRefInput.TDSApplicable;
                return true;
            }
        }

        /// <summary>
        /// Read-only accessor for the TDS details the user entered at save time.
        /// </summary>
        public List<TDSInfoDTO> SavedTDSDets => _savedTDSDets;

        /// <summary>
        /// Read-only accessor mirroring SavedTDSDets.
        /// </summary>
        public bool TDSApplicableForSave => _tdsApplicableForSave;

        private TDSNewRefInputDTO buildTDSNewRefInputDTO()
        {
            var input = new TDSNewRefInputDTO
            {
                VchType = _vchType,
                VchNo = InvoiceNumber ?? string.Empty,
                TmpVchCode = _vchCode,
                VchDate = Date ?? DateTime.Today,
                TDSApplicable = true,
                AccEntries = new List<TDSNewRefAccEntry>(),
                TDSDets = _savedTDSDets != null ? new List<TDSInfoDTO>(_savedTDSDets) : new List<TDSInfoDTO>(),
                PrevTDSVchsCol = null,
                ShowDefault = false,
                ZeroAmtRefs = false,
                AdvanceTDS = false
            };

            foreach (var entry in Entries)
            {
                if (CommonFnc.BlankStr(entry.AccountName)) continue;
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                // Entries whose account cannot be resolved are left out, so the popup may see
                // fewer legs than the grid.
                if (accMast == null) continue;
                // Amounts go in unsigned; the debit or credit side is carried only by AmountType.
                double amt = Math.Abs(entry.Amount);
                short amtType = (short)entry.AmountType;
                input.AccEntries.Add(new TDSNewRefAccEntry
                {
                    AccountName = entry.AccountName,
                    AmtMainCur = amt,
                    AmountType = amtType,
                    TmpAccMast = accMast
                });
            }

            return input;
        }

        /// <summary>
        /// Opens frmTDSNewRef inside a popup overlay on the host window and
        /// waits until the page reports that it is done.
        /// </summary>
        private bool launchTDSNewRefPopup(TDSNewRefInputDTO input, short inputMode)
        {
            if (input == null) return false;

            var page = new frmTDSNewRef();
            page.IsHostedAsPopup = true;
            page.vm.IsPopupMode = true;
            page.vm.SetData(input, inputMode);

            // Close the popup when the page requests it.
            page.vm.CloseRequested += (s, e) => ClosePopup();

            // Use the popup view model's title for the page.
            page.Title = page.vm.Title;

            return OpenPopupModal(page, () => page.vm.Done);
        }

        private TDSPaymentInputDTO buildTDSPaymentInputDTO()
        {
            var input = new TDSPaymentInputDTO
            {
                VchType = _vchType,
                TmpVchCode = _vchCode,
                VchDate = Date ?? DateTime.Today,
                TDSApplicable = true,
                AccEntries = new List<TDSNewRefAccEntry>(),
                TDSDets = _savedTDSDets != null && _savedTDSDets.Count > 0
                    ? new List<TDSInfoDTO>(_savedTDSDets)
                    : (_inputMode == 2 && _tdsRepo != null ? _tdsRepo.loadTDSAdjustmentsForVoucher(_vchCode) : new List<TDSInfoDTO>())
            };

            foreach (var entry in Entries)
            {
                if (CommonFnc.BlankStr(entry.AccountName)) continue;
                var accMast = entry.tmpAccMast ?? _accountService.getAccountByName(entry.AccountName);
                if (accMast == null) continue;
                input.AccEntries.Add(new TDSNewRefAccEntry
                {
                    AccountName = entry.AccountName,
                    AmtMainCur = Math.Abs(entry.Amount),
                    AmountType = (short)entry.AmountType,
                    TmpAccMast = accMast
                });
            }

            return input;
        }

        private bool launchTDSPaymentPopup(TDSPaymentInputDTO input, short inputMode)
        {
            if (input == null) return false;

            var page = new frmTDSPayment();
            page.IsHostedAsPopup = true;
            page.vm.IsPopupMode = true;
            page.vm.SetData(input, inputMode);

            page.vm.CloseRequested += (s, e) => ClosePopup();

            return OpenPopupModal(page, () => page.vm.Done);
        }
    }
}
