/*
 * Resets the double-entry accounting voucher form, asks Yes/No confirmations when a voucher is
 * bank-reconciled, ITC-tagged or has a GST section that conflicts with the party's dealer type,
 * memoizes account and GST lookups for one save, and logs a per-step timing summary of that save.
 * clearFields wipes the header, grid, GST and e-invoice state, rebuilds the grid with blank rows
 * wired to Entry_PropertyChanged, recomputes totals, raises RequestReset and may then open the
 * same-series reconcile form. The Cached methods share _saveScopeBoolCache, _saveScopeAcctCache
 * and the control-masters fields. SavePerfStart empties them when a save begins and endSaveScopes
 * empties them when it ends. Nested types hold one grid row with debit/credit exclusivity, the
 * form's captions, and small result and event payloads.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.OCR;
using Controller;
using Controller.Services;
using Controller.Registry;
using Newtonsoft.Json.Linq;
using Presentation.Services;
using Presentation.Views;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Presentation.Helpers;
using System.Windows.Controls;
using static Controller.Helpers.VchHelper;
using static System.Net.Mime.MediaTypeNames;
using Application = System.Windows.Application;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        #region Clear Fields
        /// <summary>
        /// Full reset to a fresh form. Header values are reset first, then numbering, defaults and
        /// the transaction-date setting are reapplied. After that the grid is rebuilt, GST and
        /// e-invoice state are dropped, and totals are recomputed before the view is told to reset.
        /// The reconcile pull is started only after all of that.
        /// </summary>
        public void clearFields()
        {
            // Zeroing the voucher code detaches the form from any saved voucher, so lookups keyed
            // by _vchCode, such as the clearing-status check in askForBankRecoWarning, no longer
            // see the previous voucher.
            _vchCode = 0;
            VoucherImagePath = "";
            PartyImagePath = "";
            resetTDSHookState();
            InvoiceNumber = "";
            Narration= "";
            ModifyRemarks= "";
            CurrentRowAccountBalance = "";
            Type = "Regular";
            GSTNature = null;
            PDCDate = null;

            applyVchNumberingLogic();
            initializeDefaults();
            UpdateTranDateSetting();

           // ✅ Flush Entries
            Entries.Clear();
            // Adds exactly _maxRowInGrid blank rows, each subscribed to Entry_PropertyChanged, so
            // edits in any fresh row reach the parent view model just as edits in the old rows
            // did.
            for (int i = 0; i < _maxRowInGrid; i++)
            {
                var newEntry = new AccEntryViewModel();
                newEntry.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(newEntry);
            }

            // ✅ Flush all GST-related state - this call is made so frequently
            // But it may an issue when newly created voucher is assigned some temporary tax calculations
            // So keeping it only for ClearFields()
            _vchGstSumAcc?.ItemGstDet?.Clear();
            
            // The e-invoice acknowledgement, IRN and signed QR are invoice-specific, so they are
            // blanked, and the date goes back to DateTime.MinValue; a fresh form must not carry
            // the previous voucher's e-invoice identity.
            _eInvAckNo = "";
            _eInvIRN = "";
            _eInvAckDate = DateTime.MinValue;
            _eInvSignedQRCode = "";
            if (VchOtherInfoDetails != null)
                VchOtherInfoDetails.EInvoiceReq = false;

            // ✅ Recalculate totals + final OnPropertyChanged
            calculateTotals();
            // Raised after calculateTotals so bindings on Entries refresh once the rows and totals
            // are consistent.
            OnPropertyChanged(nameof(Entries));

            _keyPressed = false;

            // Subscribers are told only after every field, row and total has been reset; with no
            // subscriber the null-conditional call does nothing.
            RequestReset?.Invoke(this, EventArgs.Empty);

            // Post-clear reconciliation pull for same-series cloud sync, so the fresh form can rebase onto
            // a number another user has just saved. Runs after all the clearing above.
            triggerSameSeriesReconcileAfterClear();
        }

        // Pull-reconcile on the clean cycle. When the triggered form actually syncs, its callback
        // re-runs the numbering logic.
        private void triggerSameSeriesReconcileAfterClear()
        {
            // Each guard below returns without a popup or a network call: cloud sync off, series
            // type not Same, console mode, a voucher type outside the eight listed, no series
            // code, the reconcile flag already set, or the user not tagged for this series. For
            // example, a Sales voucher in series 5 with sync on and Same series still stops here
            // if CheckCSUserTagging4SameSeries(5) returns false.
            if (!CompSettings.EnableCloudSync) return;
            if (CompSettings.SeriesType != EnumConstants.SeriesType.Same) return;
            if (_inputMode == EntryModes.CONSOLE) return; // console mode leaves numbering alone
            if (!(_vchType == EnumConstants.VchType.Sales || _vchType == EnumConstants.VchType.Purchase
                || _vchType == EnumConstants.VchType.SalesReturn || _vchType == EnumConstants.VchType.PurchaseReturn
                || _vchType == EnumConstants.VchType.GSTOtherVoucher || _vchType == EnumConstants.VchType.RecPayment
                || _vchType == EnumConstants.VchType.AccVoucher || _vchType == EnumConstants.VchType.FALedger))
                return;
            if (VchSeriesCode <= 0) return;
            if (OtherServicesExt.LoadVchReconcileFlag()) return; // clean client: no network call
            if (!new SameSeriesReconcileService().CheckCSUserTagging4SameSeries(VchSeriesCode)) return;
            // Date-wise numbering passes 4 and any other numbering passes 1. The callback either
            // shows a temporary-number notice when the voucher review is skipped, or reruns
            // applyVchNumberingLogic so the blank form picks up the number another user has just
            // saved.
            CloudSyncUIHelper.ShowSameSeriesReconcileForm(
              _vchNumbering?.NumberingType==BusinessEnums.VchSeriesNumberingType.DateWise ? 4 : 1,
              () => { if (new OtherServicesExt().IsVchReviewSkipped()) { if (_inputMode != EntryModes.CONSOLE) PopupService.Instance.ShowInfo("Vouchers Review Pending !", "A temporary voucher number will be assigned."); } else applyVchNumberingLogic(); }); // 1 = ResetToCreate
        }

        /// <summary>Cancelled-voucher cleanup: wipes the grid and the invoice-specific GST and e-invoice state,
        /// distinct from the Clear button, which resets to a full fresh form.</summary>
        private void flushForCancelled()
        {
            // Rebuilds the grid with the same blank-row wiring as clearFields but leaves the
            // number, narration, date, type and e-invoice identifiers untouched, so the cancelled
            // voucher keeps its header.
            Entries.Clear();
            for (int i = 0; i < _maxRowInGrid; i++)
            {
                var newEntry = new AccEntryViewModel();
                newEntry.PropertyChanged += Entry_PropertyChanged;
                Entries.Add(newEntry);
            }
            _vchGstSumAcc?.ItemGstDet?.Clear();
            if (VchOtherInfoDetails != null)
                VchOtherInfoDetails.EInvoiceReq = false;
            calculateTotals();
            OnPropertyChanged(nameof(Entries));
        }

        // Implementation for frmGetText popup for Cancellation Narration
        private string getCancelledNarration(ref bool proceed)
        {
            // Fallback value: the current narration, or an empty string when it is null. It is
            // returned when the popup is not the expected view model or throws.
            string res = Narration ?? "";
            try
            {
                var popup = new Presentation.Views.frmGetText(GetTextFormType.CancellationNarration, true);
                var vm = popup.ViewModel;
                if (vm is Presentation.ViewModels.frmGetTextViewModel getTextVM)
                {
                    // Pre-fills the popup with the existing narration so the user edits it rather
                    // than retyping it.
                    getTextVM.cancellationNarration = Narration ?? "";

                    // Closing is driven by the popup's RequestClose event; OpenPopupModal then
                    // reads the result through GetResultValue.
                    void Handler(object s, bool success) { ClosePopup(); }
                    getTextVM.RequestClose += Handler;
                    string outVal = OpenPopupModal(popup, () => getTextVM.GetResultValue());
                    // Any non-empty text counts as confirmation, and that text becomes the new
                    // narration regardless of EntryDone.
                    if (!string.IsNullOrEmpty(outVal))
                    {
                        proceed = true;
                        return outVal;
                    }
                    // With empty text, proceed follows EntryDone. If EntryDone is true the empty
                    // text is returned, which clears the narration; if it is false the original
                    // narration comes back and proceed is false.
                    proceed = getTextVM.EntryDone;
                    return getTextVM.EntryDone ? outVal : res;
                }
            }
            catch (Exception) { }
            // Reached after an exception or when the popup's view model is not a
            // frmGetTextViewModel; the caller then continues with the unchanged narration.
            proceed = true;
            return res;
        }
        #endregion
        #region Checklist of Warnings (Confirm if have been declared before)
        private bool askForBankRecoWarning()
        {
            // Any non-zero clearing status counts as reconciled. The method returns the user's
            // Yes/No answer in that case and true otherwise, so callers go ahead on true.
            if (_invoiceService.getVchClearingStatus(_vchCode) != 0)
            {
                string message = "(VchNo: " + InvoiceNumber + ")";
                return PopupService.Instance.AskYesNo("Bank Reconciled Entries!!", $"Bank entry {message} has been reconciled. Would you like to continue?");
            }
            return true;
        }

        /// <summary>
        /// Returns true immediately when ITC tagging is not required by the company settings.
        /// Otherwise it warns if either the header status or any GST detail row has a status other
        /// than ITCAdmissible.
        /// </summary>
        private bool askForITCStatusWarning()
        {
            if (!CompSettings.ITCTaggingReq) return true;
            bool isTaggedInGSTDetails = false;
            if (_vchGstSumAcc != null && _vchGstSumAcc.ItemGstDet != null)
            {
                // Stops at the first non-admissible row, since one tagged row is enough to warn.
                // For example, rows [Admissible, Ineligible, Admissible] stop at the second row.
                foreach (var gstDetail in _vchGstSumAcc.ItemGstDet)
                {
                    if (gstDetail.ITCClaimedStatus != (short)EnumConstants.ItemITCClaimedStatus.ITCAdmissible)
                    {
                        isTaggedInGSTDetails = true;
                        break;
                    }
                }
            }
            // The header-level _itcClaimedStatus is checked even when there are no GST detail
            // rows, so a tagged header alone still triggers the prompt.
            if (_itcClaimedStatus != (short)EnumConstants.ItemITCClaimedStatus.ITCAdmissible || isTaggedInGSTDetails)
            {
                string message = "(VchNo: " + InvoiceNumber + ")";
                return PopupService.Instance.AskYesNo("ITC Status Tagged!!", $"It is advised not to Cancel this voucher {message} as 'ITC Status' has already been tagged and any changes may disturb Input Claimed data. Do you want to continue?");
            }
            return true;
        }

        /// <summary>
        /// Show warning if section applicability conflicts with party dealer type.
        /// </summary>
        private bool ValidateDCNoteSectionVsPartyDealer()
        {
            // Only runs for Indian GST companies; everywhere else the check passes silently.
            if (!CompSettings.ApplicableGSTIndia) return true;

            var gstRecType = GSTRecTypeStr2Num(GSTNature);
            // Stays 0 when neither the stored dealer type nor a party code is available, so the
            // dealer-specific prompts below compare against 0.
            int dealerType = 0;

            // For taxable entries the dealer type comes from _vchGSTSumAcc itself when the
            // representing basis is OtherGST_OnASales; otherwise it is looked up from the party
            // code. A composition or unregistered dealer then asks for confirmation.
            if (gstRecType == (int)EnumConstants.GSTRecType.Taxable)
            {
                if (_vchGSTSumAcc != null && _vchGSTSumAcc.GSTRepBasis == (int)EnumConstants.GSTRepresetingBasis.OtherGST_OnASales)
                {
                    dealerType = _vchGSTSumAcc.TypeOfDealer;
                }
                else if (_vchGSTSumAcc != null && _vchGSTSumAcc.PartyCode > 0)
                {
                    dealerType = _gstAdvanceService.getTypeOfDealerGSTforPartyCode(_vchGSTSumAcc.PartyCode);
                }
                if (dealerType == (int)EnumConstants.TypeOfDealer.Composition)
                {
                    if (!PopupService.Instance.AskYesNo("You are entering a non-composition transaction for a composition party. Do you want to continue?", "Invalid Data !!")) return false;
                }
                else if (dealerType == (int)EnumConstants.TypeOfDealer.Unregistered)
                {
                    if (!PopupService.Instance.AskYesNo("You are entering a taxable transaction for a Unregistered party. Do you want to continue?", "Invalid Data !!")) return false;
                }
            }
            else if (gstRecType ==(int)EnumConstants.GSTRecType.Debit || gstRecType == (int)EnumConstants.GSTRecType.Credit || gstRecType == (int)EnumConstants.GSTRecType.Import || gstRecType == (int)EnumConstants.GSTRecType.Import_Cr)
            {
                // Only the first GST detail row's DCNoteSection is inspected, and only when at
                // least one row exists; with no rows the method returns true.
                if (_vchGSTSumAcc != null && _vchGSTSumAcc.ItemGstDet != null && _vchGSTSumAcc.ItemGstDet.Count > 0)
                {
                    if (_vchGSTSumAcc.GSTRepBasis == (int)EnumConstants.GSTRepresetingBasis.OtherGST_OnASales)
                        dealerType = _vchGSTSumAcc.TypeOfDealer;
                    else if (_vchGSTSumAcc.PartyCode > 0)
                        dealerType = _gstAdvanceService.getTypeOfDealerGSTforPartyCode(_vchGSTSumAcc.PartyCode);
                    var section = _vchGSTSumAcc.ItemGstDet[0].DCNoteSection;

                    // Debit/Credit Note scenario checks
                    if ((gstRecType == (int)EnumConstants.GSTRecType.Debit || gstRecType == (int)EnumConstants.GSTRecType.Credit) && (section != (short)EnumConstants.GSTR2ADCNoteSec.B2B && dealerType == (int)EnumConstants.TypeOfDealer.Composition))
                    {
                        if (!PopupService.Instance.AskYesNo("You are entering a non-composition transaction for a composition party. Do you want to continue?", "Invalid Data !!")) return false;
                    }
                    else if ((gstRecType == (int)EnumConstants.GSTRecType.Debit || gstRecType == (int)EnumConstants.GSTRecType.Credit) && (section == (short)EnumConstants.GSTR2ADCNoteSec.B2B && dealerType != (int)EnumConstants.TypeOfDealer.Composition))
                    {
                        if (!PopupService.Instance.AskYesNo("You are entering a composition transaction for a non-composition party. Do you want to continue?", "Invalid Data !!")) return false;
                    }
                    if (section == (short)EnumConstants.GSTR2ADCNoteSec.B2CS || section == (short)EnumConstants.GSTR2ADCNoteSec.B2B || section == (short)EnumConstants.GSTR2ADCNoteSec.Exports || section == (short)EnumConstants.GSTR2ADCNoteSec.B2C_Large)
                    {
                        if (dealerType == (int)EnumConstants.TypeOfDealer.Unregistered)
                        {
                            if (!PopupService.Instance.AskYesNo("You are entering a transaction not applicable for an unregistered party. Do you want to continue?", "Invalid Data !!")) return false;
                        }
                    }
                    if (section == (short)EnumConstants.GSTR2ADCNoteSec.B2BUR || section == (short)EnumConstants.GSTR2ADCNoteSec.Import_ISD_Cdn || section == (short)EnumConstants.GSTR2ADCNoteSec.Import)
                    {
                        if (dealerType != (int)EnumConstants.TypeOfDealer.Unregistered)
                        {
                            if (!PopupService.Instance.AskYesNo("You are entering an unregistered transaction not applicable for this party. Do you want to continue?", "Invalid Data !!")) return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion
        #region Save-Scope Caches (perf: one voucher save shares every account lookup)
        /// <summary>
        /// Caches ifVoucherBelongToGST per voucher date and input mode for the current save scope.
        /// </summary>
        private bool ifVoucherBelongToGstCached()
        {
            // Key combines the voucher day as yyyyMMdd, using the current time when Date is null,
            // with the input mode. A date or mode change inside one save therefore queries
            // ifVoucherBelongToGST again instead of reusing a wrong answer.
            string key = "GstVch_" + (Date ?? DateTime.Now).ToString("yyyyMMdd") + "_" + _inputMode.ToString();
                       
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = _gstAdvanceService.ifVoucherBelongToGST(Date ?? DateTime.Now, _inputMode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifCashCached(long partyCode)
        {
            // Each boolean lookup has its own key prefix within the shared _saveScopeBoolCache, so
            // ifCash and ifCashBank for the same party code never overwrite each other.
            string key = "ifCash_" + partyCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifCash(partyCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifCashBankCached(long partyCode)
        {
            string key = "ifCashBank_" + partyCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifCashBank(partyCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        /// <summary>
        /// Whatever MasterHelper returns is stored, null included. TryGetValue then reports a hit
        /// for that code, so a missing account is not fetched again within the same save.
        /// </summary>
        private AccountDTO getAccountDTOCached(long partyCode)
        {
            AccountDTO dto;
            if (_saveScopeAcctCache.TryGetValue(partyCode, out dto)) return dto;
            dto = MasterHelper.getAccountDTO(partyCode);
            _saveScopeAcctCache[partyCode] = dto;
            return dto;
        }

        private bool ifChildCached(long pCode, long pParent)
        {
            // Both codes go into the key in order, so ifChild(12, 34) is stored as ifChild_12_34
            // and is kept apart from ifChild(34, 12).
            string key = "ifChild_" + pCode + "_" + pParent;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifChild(pCode, pParent);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifPartyLoanCached(long pCode)
        {
            string key = "ifPartyLoan_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifPartyLoan(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifPartyCached(long pCode)
        {
            string key = "ifParty_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifParty(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifExpenseCached(long pCode)
        {
            string key = "ifExpense_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifExpense(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifFixedAssetCached(long pCode)
        {
            string key = "ifFixedAsset_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifFixedAsset(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifSaleIncomeCached(long pCode)
        {
            string key = "ifSaleIncome_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifSaleIncome(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        private bool ifPurchaseExpenseCached(long pCode)
        {
            string key = "ifPurchaseExpense_" + pCode;
            bool v;
            if (_saveScopeBoolCache.TryGetValue(key, out v)) return v;
            v = MasterHelper.ifPurchaseExpense(pCode);
            _saveScopeBoolCache[key] = v;
            return v;
        }

        /// <summary>
        /// Fetches the series' control masters once per save scope.
        /// </summary>
        private ControlMastersInVchDTO getControlMastersInVchCached()
        {
            // The separate fetched flag, rather than a null test, makes a null result or a failed
            // fetch count as done, so a failing series is not queried again until the scope is
            // reset.
            if (_saveScopeControlMastersFetched) return _saveScopeControlMasters;
            try
            {
                var ser = new VchSeriesConfigService();
                _saveScopeControlMasters = ser.getControlMastersInVch(_vchSeriesCode);
            }
            catch (Exception) { _saveScopeControlMasters = null; }
            _saveScopeControlMastersFetched = true;
            return _saveScopeControlMasters;
        }
        #endregion
        #region Save Performance Log
        /// <summary>
        /// Static, so appends from every instance of this view model in the process are serialized
        /// on one lock.
        /// </summary>
        private static readonly object _accLogGate = new object();

        private static void AccLogWriteRaw(string block)
        {
            // Creates the log folder if needed and appends the block. Any IO failure is swallowed,
            // so logging cannot interrupt a save.
            try { Directory.CreateDirectory(ACC_LOG_DIR); lock (_accLogGate) { File.AppendAllText(ACC_LOG_PATH, block + Environment.NewLine); } } catch { }
        }

        /// <summary>
        /// Start of one save invocation: restarts the timer and opens fresh per-save memo scopes.
        /// </summary>
        private void SavePerfStart()
        {
            // Resets the timer, the recorded rows and every save-scope cache, then opens the
            // service-level scopes. Lookups from an earlier save are not reused, even when the
            // previous save never reached SavePerfEnd.
            _savePerfSw.Restart();
            _savePerfLastMs = 0;
            _savePerfRows.Clear();
            _saveScopeBoolCache.Clear();
            _saveScopeAcctCache.Clear();
            _saveScopeControlMasters = null;
            _saveScopeControlMastersFetched = false;
            WarningAlarmService.beginSaveScope();
            MasterHelper.beginSaveScope();
            DeepLog.Write("[ACC-SAVE] ===================== Acc-Double-Entry save() start =====================");
        }

        private void SavePerfMark(string label, bool userWait = false)
        {
            // Each row records the time since the previous mark, not since the start. For example,
            // marks at 120 ms and 450 ms give rows of 120 and 330. userWait tags time spent
            // waiting on a dialog.
            long now = _savePerfSw.ElapsedMilliseconds;
            long delta = now - _savePerfLastMs;
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = delta, User = userWait });
            DeepLog.Write(string.Format("[ACC-SAVE] {0} +{1} ms   (total {2} ms)", (label ?? "").PadRight(42), delta.ToString().PadLeft(5), now));
            _savePerfLastMs = now;
        }

        /// <summary>
        /// Record a segment whose delta was accumulated across many sub-steps.
        /// </summary>
        private void SavePerfMarkExplicit(string label, long explicitDeltaMs, bool user = false)
        {
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = explicitDeltaMs, User = user });
            // Moving the last-mark position to now means the next SavePerfMark measures only from
            // this point, not from the previous ordinary mark.
            _savePerfLastMs = _savePerfSw.ElapsedMilliseconds;
            DeepLog.Write("[ACC-SAVE] " + (label ?? "").PadRight(42) + " +" + explicitDeltaMs.ToString().PadLeft(5) + " ms   (explicit)");
        }

        private void SavePerfEnd(bool ok = true)
        {
            if (_savePerfRows.Count == 0) return; // start was not called (nested/abandoned save) — stay silent
            long machine = 0, user = 0;
            // machine first sums every row, including user rows, and is used as the total; the
            // user rows are then subtracted. For example, rows of 100 (machine), 300 (user) and
            // 100 (machine) give a total of 500, user 300 and machine-only 200, and the 300 row
            // prints as 60.0%.
            foreach (var r in _savePerfRows) { machine += r.Delta; if (r.User) user += r.Delta; }
            long total = machine;
            long machineOnly = machine - user;
            // The company and voucher-type lookups are each wrapped so a failure leaves an empty
            // string instead of losing the summary.
            string company = ""; try { company = GlobalVars.compName ?? ""; } catch { }
            string voucherNo = string.IsNullOrWhiteSpace(InvoiceNumber) ? "<unassigned>" : InvoiceNumber;
            string voucherType = ""; try { voucherType = VchHelper.getVchNameFromVchType((int)_vchType) ?? ""; } catch { }

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("[ACC-SAVE] --------------------- clean summary: each functionality ---------------------");
            sb.AppendLine("[ACC-SAVE]   Form: Acc-Double-Entry   Company: " + company + "   VchType: " + voucherType + "   VchNo: " + voucherNo);
            sb.AppendLine("[ACC-SAVE]   Result: " + (ok ? "SAVED" : "FAILED"));
            foreach (var r in _savePerfRows)
            {
                // Guards against division by zero when every delta is 0; each row's share is then
                // reported as 0%.
                double pct = total > 0 ? r.Delta * 100.0 / total : 0;
                string tag = r.User ? "USER  (think-time, not save cost)" : "machine";
                sb.AppendLine(string.Format("[ACC-SAVE]   {0} {1} ms  {2,5:N1}%  {3}", r.Label.Trim().PadRight(46), r.Delta.ToString().PadLeft(7), pct, tag));
            }
            sb.AppendLine("[ACC-SAVE] -----------------------------------------------------------------------------");
            sb.AppendLine("[ACC-SAVE]   " + "MACHINE work (real save cost)".PadRight(46) + " " + machineOnly.ToString().PadLeft(7) + " ms");
            sb.AppendLine("[ACC-SAVE]   " + "USER / dialog wait (excluded from save cost)".PadRight(46) + " " + user.ToString().PadLeft(7) + " ms");
            sb.AppendLine("[ACC-SAVE]   " + "TOTAL".PadRight(46) + " " + total.ToString().PadLeft(7) + " ms");
            sb.AppendLine("[ACC-SAVE] =============================================================================");

            string block = sb.ToString();
            DeepLog.Write(block);
            // The same block goes to DeepLog and to the dedicated save-performance file.
            AccLogWriteRaw(block);

            // Clearing the rows makes a second SavePerfEnd without a new SavePerfStart return
            // early at the Count check.
            _savePerfRows.Clear();
            _savePerfSw.Stop();
            endSaveScopes();
        }

        /// <summary>
        /// Mirrors the cache resets in SavePerfStart and also closes the WarningAlarmService and
        /// MasterHelper scopes; exceptions are ignored so ending a save cannot fail here.
        /// </summary>
        private void endSaveScopes()
        {
            try
            {
                _saveScopeBoolCache.Clear();
                _saveScopeAcctCache.Clear();
                _saveScopeControlMasters = null;
                _saveScopeControlMastersFetched = false;
                WarningAlarmService.clearSaveScopeCache();
                MasterHelper.clearSaveScope();
            }
            catch { }
        }
        #endregion
        #region User Details Display

        public string UserDetailsText
        {
            get => _userDetailsText;
            set
            {
                _userDetailsText = value;
                OnPropertyChanged(nameof(UserDetailsText));
            }
        }

        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set
            {
                _isUserDetailsVisible = value;
                OnPropertyChanged(nameof(IsUserDetailsVisible));
            }
        }

        private void updateUserDetailsLabel(Controller.DTOs.InvoiceDTO dto)
        {
            // New vouchers never show approval details. In any other mode the caption comes from
            // the DTO's approval details, and a null DTO passes null.
            string text = _inputMode != EntryModes.NEW
                ? Presentation.Helpers.StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true)
                : "";
            UserDetailsText = text;
            // The label is visible only when there is text, so an empty caption hides it rather
            // than showing a blank box.
            IsUserDetailsVisible = !string.IsNullOrEmpty(text);
        }
        #endregion

        #region OCR Masters Integration
        /// <summary>
        /// Static, so its contents are shared by every instance of this view model in the process.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<short, string> _lastUsedSeries
            = new System.Collections.Generic.Dictionary<short, string>();

        #endregion
        #region OCR Upload

        #region OCR upload extensions

        // Allowed upload formats for the OCR picker.
        private static readonly string[] _ocrAllowedExtensions = { ".pdf", ".jpg", ".jpeg", ".png" };
        #endregion
        /// <summary>Rotating "listening" captions shown while the document is being uploaded/parsed.</summary>
        private static readonly string[] _scanCaptions =
        {
            "Uploading your voucher…",
            "Reading the document with AI…",
            "Extracting party & payment details…",
            "Detecting amounts & references…",
            "Almost done…"
        };
        #endregion
        #region Nested Types
        /// <summary>
        /// One row of the voucher grid. Debit and credit are kept mutually exclusive, and every
        /// property change is raised through PropertyChanged, which the parent wires to
        /// Entry_PropertyChanged.
        /// </summary>
        public class AccEntryViewModel : INotifyPropertyChanged
        {
            private string _dc;
            private string _accountName;
            private double _debit;
            private double _credit;
            private string _shortNarration;
            private string _instType;
            private string _instNo;
            private DateTime? _instDate;
            private ObservableCollection<SubLedgerItem> _subLedgerCol;
            private bool _brokerInvolved;
            private string _broker;
            private string _brokerageMode;
            private double _brokerage;
            private double _brokerageAmt;
            private List<ReferenceDTO> _billRefs;

            public AccountDTO tmpAccMast { get; set; }
            public bool tmpIfCashBank { get; set; }

            public string DC
            {
                get => _dc;
                set
                {
                    // Matching is case-insensitive: "D" or "d" zeroes Credit, "C" or "c" zeroes
                    // Debit, and any other value leaves both amounts alone.
                    if (_dc != value)
                    {
                        _dc = value;
                        OnPropertyChanged(nameof(DC));
                        if (string.Equals(_dc, "D", StringComparison.OrdinalIgnoreCase))
                            Credit = 0;
                        else if (string.Equals(_dc, "C", StringComparison.OrdinalIgnoreCase))
                            Debit = 0;
                    }
                }
            }

            public string AccountName
            {
                get => _accountName;
                set
                {
                    _accountName = value;
                    OnPropertyChanged(nameof(AccountName));
                }
            }

            public double Debit
            {
                get => _debit;
                set
                {
                    if (_debit != value)
                    {
                        _debit = value;
                        // A positive debit zeroes the credit, and Credit's own notification fires
                        // before Debit's. For example, a row with Credit 200 set to Debit 500 ends
                        // with Debit 500 and Credit 0. Setting Debit to 0 or a negative value
                        // leaves Credit as it is.
                        if (_debit > 0) Credit = 0;
                        OnPropertyChanged(nameof(Debit));
                    }
                }
            }

            public double Credit
            {
                get => _credit;
                set
                {
                    if (_credit != value)
                    {
                        _credit = value;
                        // Symmetric with Debit: a positive credit clears the debit, and the
                        // recursion stops because each setter changes only when the value differs.
                        if (_credit > 0) Debit = 0;
                        OnPropertyChanged(nameof(Credit));
                    }
                }
            }

            public string ShortNarration
            {
                get => _shortNarration;
                set
                {
                    _shortNarration = value;
                    OnPropertyChanged(nameof(ShortNarration));
                }
            }

            public string InstType
            {
                get => _instType;
                set
                {
                    _instType = value;
                    OnPropertyChanged(nameof(InstType));
                }
            }

            public string InstNo
            {
                get => _instNo;
                set
                {
                    _instNo = value;
                    OnPropertyChanged(nameof(InstNo));
                }
            }

            public DateTime? InstDate
            {
                get => _instDate;
                set
                {
                    _instDate = value;
                    OnPropertyChanged(nameof(InstDate));
                }
            }

            public bool BrokerInvolved
            {
                get => _brokerInvolved;
                set
                {
                    _brokerInvolved = value;
                    OnPropertyChanged(nameof(BrokerInvolved));
                }
            }

            public string Broker
            {
                get => _broker;
                set
                {
                    _broker = value;
                    OnPropertyChanged(nameof(Broker));
                }
            }

            public string BrokerageMode
            {
                get => _brokerageMode;
                set
                {
                    _brokerageMode = value;
                    OnPropertyChanged(nameof(BrokerageMode));
                }
            }

            public double Brokerage
            {
                get => _brokerage;
                set
                {
                    _brokerage = value;
                    OnPropertyChanged(nameof(Brokerage));
                }
            }

            public double BrokerageAmt
            {
                get => _brokerageAmt;
                set
                {
                    _brokerageAmt = value;
                    OnPropertyChanged(nameof(BrokerageAmt));
                }
            }

            public ObservableCollection<SubLedgerItem> SubLedgerCol
            {
                get => _subLedgerCol;
                set
                {
                    _subLedgerCol = value;
                    OnPropertyChanged(nameof(SubLedgerCol));
                }
            }

            public List<ReferenceDTO> BillRefs
            {
                get => _billRefs;
                set
                {
                    _billRefs = value;
                    OnPropertyChanged(nameof(BillRefs));
                }
            }

            public void FlushBillRefs()
            {
                // The existing list is emptied in place, so any holder of that list instance sees
                // it cleared. A new list is created only when none exists. The field is written
                // directly, bypassing the setter, so the notification is raised explicitly.
                if (_billRefs != null)
                    _billRefs.Clear();
                else
                    _billRefs = new List<ReferenceDTO>();
                OnPropertyChanged(nameof(BillRefs));
            }

            public void FlushSubLedgerCol()
            {
                // Same in-place clearing as FlushBillRefs, keeping the same ObservableCollection,
                // so bound views observe the clear through the collection's own change event.
                if (_subLedgerCol != null)
                    _subLedgerCol.Clear();
                else
                    _subLedgerCol = new ObservableCollection<SubLedgerItem>();
                OnPropertyChanged(nameof(SubLedgerCol));
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Caption texts for the voucher header, each with a default value. The setters notify on
        /// every assignment, even when the text is unchanged.
        /// </summary>
        public class AccVchLabels : INotifyPropertyChanged
        {
            private string _pageTitle = "Accounting Voucher";
            private string _series = "Series";
            private string _vchNo = "Voucher No.";
            private string _date = "Date";
            private string _type = "Type";
            private string _gstNature = "GST Nature";
            private string _pdcDate = "PDC Date";
            private string _narration = "Narration";

            public string PageTitle
            {
                get => _pageTitle;
                set
                {
                    _pageTitle = value;
                    OnPropertyChanged(nameof(PageTitle));
                }
            }

            public string Series
            {
                get => _series;
                set
                {
                    _series = value;
                    OnPropertyChanged(nameof(Series));
                }
            }

            public string VchNo
            {
                get => _vchNo;
                set
                {
                    _vchNo = value;
                    OnPropertyChanged(nameof(VchNo));
                }
            }

            public string Date
            {
                get => _date;
                set
                {
                    _date = value;
                    OnPropertyChanged(nameof(Date));
                }
            }

            public string Type
            {
                get => _type;
                set
                {
                    _type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }

            public string GSTNature
            {
                get => _gstNature;
                set
                {
                    _gstNature = value;
                    OnPropertyChanged(nameof(GSTNature));
                }
            }

            public string PDCDate
            {
                get => _pdcDate;
                set
                {
                    _pdcDate = value;
                    OnPropertyChanged(nameof(PDCDate));
                }
            }

            public string Narration
            {
                get => _narration;
                set
                {
                    _narration = value;
                    OnPropertyChanged(nameof(Narration));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Carries a grid cell position and the amount text formatted for display.
        /// </summary>
        public class GridAmountUpdateEventArgs : EventArgs
        {
            public int Row { get; set; }
            public int Col { get; set; }
            public string FormattedAmount { get; set; }
        }

        /// <summary>
        /// Plain result holder for a TDS calculation: whether it was posted, the TDS account and
        /// amount, party and net amounts, rate, narration and the two option flags.
        /// </summary>
        public class TDSHelpResult
        {
            public bool Posted { get; set; }
            public string TDSAccountName { get; set; }
            public double TDSAmt { get; set; }
            public double PartyAmt { get; set; }
            public double NettAmt { get; set; }
            public double TDSRate { get; set; }
            public string Narration { get; set; }
            public bool CalculateTDS { get; set; }
            public bool IncludePreviousVouchers { get; set; }
        }
        #endregion
    }
}
