/*
 * Saves the voucher being edited, moving through one fixed sequence. It first runs the pre-save
 * checks: the modification narration, validation, the series warning, the GST advance form,
 * processAtVchSaving and the Yes/No confirmation. It then builds the DTO, checks for frozen
 * accounts and concurrent changes, and persists through _invoiceService.createInvoice. After a
 * successful save it does the follow-up work: the OCR batch mark, remembering the series, the
 * e-invoice, repeat vars, the Google Drive upload, the pending steps, the success message and the
 * voucher-number notices. Finally it runs the next pending step, goes back, clears the form or
 * closes it. The _isSaving flag and the save scopes are shared state, reset on every exit. Each
 * stage is timed into _savePerfRows through SavePerfStart, SavePerfMark and SavePerfEnd.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Threading;
using System.Transactions;
using Controller.DTOs;
using Controller.Constants;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Models;
using Presentation.Services;
using Presentation.Views;
#nullable enable
namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Single-Entry Accounting Vouchers (Payment, Receipt, Contra, Journal, Purchase, Sales, etc.)
    /// Handles voucher entry UI, validation, and persistence including multi-item vouchers.
    /// </summary>
    public partial class CreateAccVchSingleEntryViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Actions raised through AfterSaveActionRequested, together with the saved voucher code,
        /// when runNextPendingStep returns one after a successful save.
        /// </summary>
        public enum AfterSaveActionType
        {
            PrintDocument,
            PrintAccVch,
            Email,
            SMS
        }

        /// <summary>
        /// One row of the save timing log: Label names the stage and Delta is its duration in
        /// milliseconds. User is true for time spent waiting on the user, such as the confirm
        /// dialog.
        /// </summary>
        private struct SavePerfRow
        {
            public string Label;
            public long Delta;
            public bool User;
        }

        /// <summary>
        /// This is async void, so a second call can arrive while an earlier one is suspended at an
        /// await. The _isSaving guard makes that second call return at once.
        /// </summary>
        private async void save()
        {
            if (_isSaving) return;
            _isSaving = true;
            SavePerfStart();
            // This return comes before the try block, so the finally does not run. That is why the
            // flag and the save scopes are reset by hand here.
            if (CloudSyncUIHelper.BlockIfReconcileInProgress())
            {
                _isSaving = false;
                endSaveScopes();
                return;
            }

            try
            {
                // A cancelled voucher skips the narration, validation, GST advance,
                // processAtVchSaving and confirmation steps, and goes straight to persisting.
                if (!IsCancelledVoucher)
                {
                    // The narration popup appears only when modifying with
                    // MaintainDetailedCheckList on. It is seeded with the current ModifyRemarks,
                    // and an empty result leaves ModifyRemarks unchanged.
                    if (_inputMode == VchDataInputMode.Modify && CompSettings.MaintainDetailedCheckList)
                    {
                        var narrationForm = new frmGetText(GetTextFormType.ModificationNarration, true);
                        frmGetTextViewModel getTextVM = narrationForm.ViewModel;
                        if (getTextVM != null)
                        {
                            getTextVM.cancellationNarration = ModifyRemarks ?? "";
                            getTextVM.RequestClose += (s, success) => ClosePopup();
                            string remarks = OpenPopupModal<string>(narrationForm, () => getTextVM.GetResultValue());
                            if (!string.IsNullOrEmpty(remarks))
                                ModifyRemarks = remarks;
                        }
                    }
                    SavePerfMark("popup: Modify narration (if MODIFY)", false);

                    // The abort paths from here on return inside the try, so the finally still
                    // clears _isSaving and the cursor.
                    if (!validate())
                    {
                        SavePerfMark("validate FAILED — abort", false);
                        SavePerfEnd(false);
                        return;
                    }
                    SavePerfMark("validate", false);

                    if (!checkSeriesModifyWarning())
                    {
                        SavePerfEnd(false);
                        return;
                    }

                    int recType = GSTRecTypeStr2Num(GSTNature);
                    // Advance nature is considered only for Receipt and Payment vouchers. The form
                    // is opened with zero amounts, and a false result means the user cancelled,
                    // which aborts the save.
                    bool isAdvanceNature = (_vchType == VoucherConstants.RECEIPT || _vchType == VoucherConstants.PAYMENT) && isGSTAdvanceNature(recType);
                    if ((CompSettings.ApplicableGSTIndia || CompSettings.ApplicableVATUAE) && isAdvanceNature
                        && !showGstAdvanceForm(0d, 0d, 0d, 0d, recType))
                    {
                        SavePerfMark("popup: GST Advance — user cancelled — abort", false);
                        SavePerfEnd(false);
                        return;
                    }
                    SavePerfMark("popup: GST Advance (if applicable)", false);

                    if (!processAtVchSaving())
                    {
                        SavePerfMark("processAtVchSaving FAILED — abort", false);
                        SavePerfEnd(false);
                        return;
                    }
                    SavePerfMark("processAtVchSaving", false);
                }

                if (!IsCancelledVoucher)
                {
                    // The dialog is timed separately and recorded with User = true, so user
                    // think-time is not mixed into processing time.
                    Stopwatch confirmWatch = Stopwatch.StartNew();
                    bool confirmed = PopupService.Instance.AskYesNo("Do you want to save?", "Confirmation");
                    SavePerfMarkExplicit("PHASE3 confirm dialog (user think-time)", confirmWatch.ElapsedMilliseconds, true);
                    if (!confirmed)
                    {
                        SavePerfMark("user clicked NO on confirm — abort", false);
                        SavePerfEnd(false);
                        return;
                    }
                }

                // Each popup or return below resets the cursor first, so no dialog shows under a
                // wait cursor. The finally resets it again.
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    Stopwatch populateWatch = Stopwatch.StartNew();
                    InvoiceDTO vchDto = populateDTO();
                    SavePerfMark(string.Format("PHASE4: populateDTO ({0} ms, {1} acc rows)",
                        populateWatch.ElapsedMilliseconds, vchDto?.AccEntries?.Count ?? 0), false);

                    // Only non-null entries with a positive tmpAccCode are checked. For example,
                    // entries with codes 12, 0 and 45 produce [12, 45]. The check runs only when
                    // account freezing is enabled and the voucher has a date.
                    if (CompSettings.DataFreezed4Account && Date.HasValue && vchDto.AccEntries != null)
                    {
                        var accCodes = new List<int>(vchDto.AccEntries.Count);
                        foreach (AccDetail acc in vchDto.AccEntries)
                        {
                            if (acc != null && acc.tmpAccCode > 0)
                                accCodes.Add(acc.tmpAccCode);
                        }
                        if (FreezingService.CheckVoucherAccountsFrozen(Date.Value, accCodes, out string frozenMessage))
                        {
                            Mouse.OverrideCursor = null;
                            PopupService.Instance.ShowError("Cannot Save", frozenMessage, null);
                            SavePerfMark("PHASE4: account-freeze check BLOCKED save", false);
                            SavePerfEnd(false);
                            return;
                        }
                    }
                    SavePerfMark("PHASE4: account-freeze check", false);

                    // When a concurrent change is detected, the save stops here. Only the cursor
                    // is reset, and the finally handles the rest.
                    if (blockIfConcurrentlyChanged())
                    {
                        Mouse.OverrideCursor = null;
                        return;
                    }

                    string errorMessage = "";
                    bool isModify = _inputMode == VchDataInputMode.Modify;
                    // The current code is copied to a local that is passed by ref. After the call,
                    // vchCode is the code used for every post-save step.
                    long vchCode = _vchCode;
                    bool saved = _invoiceService.createInvoice(vchDto, ref errorMessage, isModify, isModify ? 5 : 0, ref vchCode);
                    SavePerfMark("PHASE4: createInvoice (COM SaveVchFromXML)", false);

                    try
                    {
                        // Appends the controller's last flushed phase timings as indented
                        // sub-rows; the out value is discarded. Any exception is swallowed, so
                        // timing problems never change the save outcome.
                        foreach (KeyValuePair<string, double> phase in Controller.Helpers.SaveTimingLog.GetLastFlushedPhases(out _))
                        {
                            _savePerfRows.Add(new SavePerfRow { Label = "  ↳ " + phase.Key, Delta = (long)phase.Value, User = false });
                        }
                    }
                    catch
                    {
                    }

                    Mouse.OverrideCursor = null;

                    if (saved)
                    {
                        // The OCR batch entry is marked only when a new voucher is created. It is
                        // zeroed afterwards so it cannot be marked a second time.
                        if (_batchOcrLogId > 0 && !isModify)
                        {
                            OcrBatchScanService.MarkProcessed(_batchOcrLogId);
                            _batchOcrLogId = 0;
                        }
                        // Remembers the last series used for this voucher type; an empty
                        // SeriesName leaves the stored one as it was.
                        if (!string.IsNullOrEmpty(SeriesName))
                            _lastUsedSeries[_vchType] = SeriesName;

                        // When the e-invoice step shows its error grid, the flow ends here. No
                        // success message appears and the form is neither cleared nor closed.
                        bool errorGridShown = await genEInvoiceAfterSave(vchCode, vchDto);
                        SavePerfMark("post-save: genEInvoiceAfterSave", false);
                        if (errorGridShown)
                        {
                            SavePerfEnd(true);
                            return;
                        }

                        if (_inputMode != VchDataInputMode.Modify)
                            updateRepeatVars();
                        if (CompSettings.EnableDocsInGoogleDrive && _vchConfig.SaveInvOnGd)
                            handleGoogleDriveUpload(vchCode);
                        buildPendingSteps(vchCode);
                        SavePerfMark("post-save: bookkeeping (repeat vars / gdrive / buildPendingSteps)", false);

                        string vchTypeName = GetVchTypeName();
                        string actionText = IsCancelledVoucher ? "Cancelled" : _inputMode == VchDataInputMode.Modify ? "updated" : "created";

                        // Yielding at ApplicationIdle lets the dispatcher finish pending UI work,
                        // such as the cursor reset and rendering, before the modal success message
                        // blocks.
                        await Dispatcher.Yield(DispatcherPriority.ApplicationIdle);

                        SavePerfEnd(true);
                        Mouse.OverrideCursor = null;
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, vchTypeName,
                            vchTypeName + " " + actionText + " Successfully", "OK", "", false);
                        runSaveTimeVoucherImageDbPromptSync((int)vchCode);

                        // For a new voucher under series type 1 with numbering type 1 or 2, the
                        // saved voucher is re-read. This shows whether a temporary number was
                        // assigned or the number changed during the save.
                        if (CompSettings.SeriesType == 1 && _inputMode != VchDataInputMode.Modify
                            && !string.IsNullOrWhiteSpace(vchDto.VchNo)
                            && (_vchNumbering?.NumberingType == 1 || _vchNumbering?.NumberingType == 2))
                        {
                            InvoiceDTO savedVch = _invoiceService.getInvoiceByCode(vchCode, (int)_vchType);
                            if (savedVch != null && !string.IsNullOrWhiteSpace(savedVch.VchNo))
                            {
                                if (savedVch.VchOtherInfoDetails?.SameSeriesTempVchFlag ?? false)
                                {
                                    bool isOnline;
                                    try
                                    {
                                        // A failed connectivity check is treated as offline, which
                                        // switches the title and message to the "connect internet"
                                        // wording.
                                        isOnline = await BWSService.Instance.isInternetAvailable();
                                    }
                                    catch
                                    {
                                        isOnline = false;
                                    }
                                    string title = isOnline ? "Vouchers Review Pending !" : "Internet Not Connected !";
                                    string message = isOnline
                                        ? "Temporary voucher number assigned: " + savedVch.VchNo + " Please review and clear temporary voucher number."
                                        : "Temporary voucher number assigned: " + savedVch.VchNo + " Connect internet to review.";
                                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, title, message, "OK", "", false);
                                }
                                else if (string.Compare(InvoiceNumber, savedVch.VchNo, StringComparison.Ordinal) != 0)
                                {
                                    PopupService.Instance.ShowInfo("Voucher number updated",
                                        "Voucher is saved with updated voucher number: " + savedVch.VchNo, null);
                                }
                            }
                        }

                        // The order of priority is: a pending after-save action first, then
                        // QuitAfterSaving, then clearing for a new voucher, otherwise closing.
                        // LastSavedVchCode is set only in the first two branches.
                        AfterSaveActionType? nextAction = runNextPendingStep();
                        if (nextAction.HasValue)
                        {
                            InvoiceService.LastSavedVchCode = vchCode;
                            // The form is cleared or closed before the action event is raised, so
                            // handlers see the finished state.
                            if (_inputMode != VchDataInputMode.Modify)
                                clearFields();
                            else
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            AfterSaveActionRequested?.Invoke(nextAction.Value, vchCode);
                        }
                        else if (QuitAfterSaving)
                        {
                            InvoiceService.LastSavedVchCode = vchCode;
                            NavigationService.Instance.GoBack();
                        }
                        else if (_inputMode != VchDataInputMode.Modify)
                        {
                            clearFields();
                        }
                        else
                        {
                            RequestClose?.Invoke(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // On failure the entered data is kept, and the error text filled in by
                        // createInvoice is shown.
                        SavePerfMark("PHASE4: createInvoice FAILED", false);
                        SavePerfEnd(false);
                        PopupService.Instance.ShowError("Save Error", "Error saving voucher: " + errorMessage, null);
                    }
                }
                catch (Exception ex)
                {
                    // Timing errors are swallowed here so the error popup below is always reached.
                    try
                    {
                        SavePerfMark("EXCEPTION: " + ex.GetType().Name, false);
                        SavePerfEnd(false);
                    }
                    catch
                    {
                    }
                    PopupService.Instance.ShowError("Error", ex.Message, null);
                }
            }
            finally
            {
                // Runs for every path inside the outer try, including returns after an await has
                // resumed, so the next save can start.
                _isSaving = false;
                Mouse.OverrideCursor = null;
                endSaveScopes();
            }
        }
    }
}
