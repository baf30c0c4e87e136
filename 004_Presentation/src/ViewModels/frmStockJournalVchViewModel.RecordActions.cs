using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.DTOs;
using Controller.Services;
using Domain.Enums;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Shows a read-only notes preview popup for an inventory item row.
        /// Purely informational — no save occurs. Called when the notes button/span is clicked.
        /// </summary>
        /// <param name = "notes" > Notes text stored on the item.</param>
        /// <param name = "itemName" > Item name shown as popup label.</param>
        public void showItemNotesPopup(string notes, string itemName)
        {
            // Blank notes open nothing.
            if (CommonFnc.BlankStr(notes)) return;
            var frm = new FrmNotes();
            frm.Title = "Notes - " + (itemName ?? string.Empty);
            if (frm.DataContext is not FrmNotesViewModel vm) return;
            vm.SetData(notes);
            vm.IsReadOnly = true;
            // The popup is read-only, so a save request just closes it, the same as close does.
            vm.SaveRequested += (_, _) => ClosePopup();
            vm.CloseRequested += (_, _) => ClosePopup();
            OpenPopupModal<bool>(frm, () => true);
        }

        /// <summary>
        /// Shows the optional-fields popup and wires Save/Close handlers.
        /// </summary>
        /// <returns>
        /// True if at least one optional field value was saved; false if skipped or cancelled.
        /// </returns>
        public bool showOptionalFieldsPopup()
        {
            // Respect per-series setting from Voucher Setting → Preferences → No Of Fld
            if (_vchSeriesCode <= 0) return true;
            ensureVchConfigLoaded();
            if (m_udtVchConfig == null || m_udtVchConfig.NoOfFld <= 0) return true;

            var frm = new OptionalFields(isPopupMode: true);
            var ofVm = frm.ViewModel;
            if (ofVm == null) return true;

            // Ensure _vchOtherInfo is initialised (only exists for Modify mode)
            if (_vchOtherInfo == null)
                _vchOtherInfo = new VchOtherInfoDTO();

            ofVm.setupFieldsFromVchConfig(m_udtVchConfig, _vchOtherInfo, _vchType, _vchSeriesCode);

            bool saved = false;

            ofVm.SaveRequested += (sender, saveData) =>
            {
                ofVm.saveValuesToVchOtherInfo(_vchOtherInfo);
                saved = true;
                ClosePopup();
            };
            ofVm.CloseRequested += (sender, e) => ClosePopup();

            // saved becomes true only through the SaveRequested handler; closing the popup leaves
            // it false and the save aborts.
            OpenPopupModal<bool>(frm, () => saved);
            return saved;
        }

        /// <summary>
        /// Concurrent-change protection: returns true (and shows error) when a Modify save targets a row that
        /// has been deleted or whose DB stamp has advanced since this entry VM loaded it —
        /// another frm entry VM (or another user) committed a change under us. Surfaces the
        /// otherwise-generic "Could not save" COM error with a clear "reload and retry" message.
        /// Add mode is exempt.
        /// </summary>
        private bool blockIfConcurrentlyChanged()
        {
            // Only Modify (mode 2) has a stored row and stamp to compare; mode 1 (Add) has nothing
            // on disk yet.
            if (_inputMode != 2) return false; // Add mode: nothing on disk yet
            if (!_invoiceService.vchCodeExist(_vchCode))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher no longer exist.", "Invalid Data !!");
                return true;
            }
            // A differing stamp means another session committed a change since this one loaded;
            // the cancelled flag decides which message the user sees.
            if (_invoiceService.getVchStamp(_vchCode) != _loadedStamp)
            {
                var why = _invoiceService.isVchCancelled(_vchCode)
                    ? "This voucher has already been cancelled."
                    : "This voucher has already been modified.";
                PopupService.Instance.FieldInvalidMsg(why, "Invalid Data !!");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles save rec.
        /// </summary>
        public void saveRec()
        {
            // Re-entry guard: a second save request arriving while one is in progress, such as
            // from a double click, is ignored until finally clears the flag.
            if (_isSaving) return;
            _isSaving = true;
            SavePerfStart();
            try
            {
                // Check user rights
                var isSuper = UserPolicy.isSuperUser().Invoke();
                // Mode 1 needs create rights, any other mode needs modify rights; a super user
                // bypasses both.
                bool hasRights = isSuper || (_inputMode == 1 ? VoucherPolicy.canCreate((int)_vchType).Invoke() : VoucherPolicy.canModify((int)_vchType).Invoke());
                SavePerfMark("permission check");
                if (!hasRights)
                {
                    string action = _inputMode == 1 ? "create" : "modify";
                    PopupService.Instance.ShowWarning("Can't Save!", $"You don't have the rights to {action} this voucher.");
                    SavePerfMark("permission DENIED — abort");
                    SavePerfEnd(false);
                    return;
                }

                // Enforce entitlement in the SYNC direction matching the operation.
                if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
                {
                    Domain.Enums.SyncAction syncAction = _inputMode == 1 ? Domain.Enums.SyncAction.Create : Domain.Enums.SyncAction.Modify;
                    // For a new voucher there is no stored code or source series yet, so 0 is
                    // passed for both.
                    long voucherCode = _inputMode == 1 ? 0L : _vchCode;
                    long fromSeriesUid = _inputMode == 1 ? 0L : (_loadedDto?.tmpVchSeriesCode ?? 0L);
                    if (!new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(_vchType, syncAction, _vchSeriesCode, voucherCode, fromSeriesUid, out string syncMsg))
                    {
                        PopupService.Instance.ShowWarning("Can't Save!", syncMsg);
                        SavePerfEnd(false);
                        return;
                    }
                }

                // Cancel path: persists justTheVoucher=5 and returns before the normal save flow
                if (IsCancelledVoucher)
                {
                    // A cancel is a Modify save, so it goes through the same stamp check as a
                    // normal save; a stale or deleted row stops the cancel before anything is
                    // written.
                    if (blockIfConcurrentlyChanged()) return; // concurrent-change protection
                    var swCancelW2O = System.Diagnostics.Stopwatch.StartNew();
                    var cancelDto = writeData2Object();
                    SavePerfMark($"cancel: writeData2Object ({swCancelW2O.ElapsedMilliseconds} ms)");
                    // writeData2Object does not carry the voucher code for cancellation, so it is
                    // set here; without it the save would not target the loaded row.
                    cancelDto.tmpVchCode = _vchCode; // force Modify path for cancellation
                    string cancelErr = "";
                    swCancelW2O.Restart();
                    // The cancel reuses createInvoice with isModify=true and address 5, the same
                    // arguments the Modify path uses at the normal save.
                    bool cancelOk = _invoiceService.createInvoice(cancelDto, ref cancelErr, true, 5, ref _vchCode);
                    SavePerfMark($"cancel: createInvoice ({swCancelW2O.ElapsedMilliseconds} ms)");
                    // Merge COM-side phases into perf popup.
                    try
                    {
                        foreach (var ph in Controller.Helpers.SaveTimingLog.GetLastFlushedPhases(out _))
                            _savePerfRows.Add(new SavePerfRow { Label = $"  ↳ {ph.Key}", Delta = (long)ph.Value });
                    }
                    catch { /* diagnostic */ }
                    if (!cancelOk)
                    {
                        PopupService.Instance.ShowError("Could Not Save !", cancelErr);
                        SavePerfMark("cancel: createInvoice FAILED");
                        SavePerfEnd(false);
                        return;
                    }
                    // C2: Mark Voucher Listing Refresh
                    Vch_ListingViewModel.SetNeedsRefresh();
                    SavePerfEnd(true);
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", "Stock Journal Voucher Cancelled Successfully");
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // EnableVchAudit confirmation — must happen BEFORE the minimised window returns
                // so the save flow stops if the user declines to proceed with an audited voucher.
                if (Controller.Constants.CompSettings.EnableVchAudit
                    && _inputMode == 2
                    && _vchCode > 0
                    && _invoiceService.getAuditStatus(_vchCode) == 1)
                {
                    if (!isSuper)
                    {
                        PopupService.Instance.ShowError("Can't Save !", "You don't have the rights to modify this voucher as it has been Audited.");
                        SavePerfMark("audit check: non-super-user BLOCKED");
                        SavePerfEnd(false);
                        return;
                    }
                    var swAuditUser = System.Diagnostics.Stopwatch.StartNew();
                    bool proceedAudited = PopupService.Instance.AskYesNo("This voucher has been Audited. Do you want to continue?", "Warning for Audited Voucher!!");
                    SavePerfMarkExplicit("audit check: user-confirm popup", swAuditUser.ElapsedMilliseconds, userWait: true);
                    if (!proceedAudited) { SavePerfEnd(false); return; }
                }
                SavePerfMark("audit-status check (if MODIFY + EnableVchAudit)");

                // External-source guard: if loaded from an external source and key data cannot be edited,
                // block the save entirely at the VM boundary before touching the COM layer.
                if (this._inputMode == 2 && _loadedDto != null && _loadedDto.External && _loadedDto.ExternalData != null)
                {
                    bool canEdit = _loadedDto.ExternalData.CanEditKeyData;
                    if (!canEdit)
                    {
                        PopupService.Instance.ShowError("Can't Save !", "Key data cannot be edited for this externally-sourced voucher.");
                        SavePerfMark("external-data: CanEditKeyData=false BLOCKED");
                        SavePerfEnd(false);
                        return;
                    }
                }
                SavePerfMark("external-data check");

                var swProc = System.Diagnostics.Stopwatch.StartNew();
                // The handler is optional; when set, a false result aborts the save.
                if (ProcessAtVchSavingHandler != null && !ProcessAtVchSavingHandler())
                {
                    SavePerfMark($"ProcessAtVchSavingHandler FAILED ({swProc.ElapsedMilliseconds} ms)");
                    SavePerfEnd(false);
                    return;
                }

                // C2: Cost Centre — filter by ledger-OR-item-group applicability (Option B).
                if (!ShowCostCentreAllocation())
                {
                    SavePerfMark("Cost Centre allocation CANCELLED");
                    SavePerfEnd(false);
                    return;
                }

                // Allow the code-behind to run its own validations/popups before form-level prompts.
                var beforeSaveArgs = new System.ComponentModel.CancelEventArgs();
                // Setting Cancel in the BeforeSave handler stops the save before the series check
                // and the notes and optional-field popups.
                BeforeSave?.Invoke(this, beforeSaveArgs);
                if (beforeSaveArgs.Cancel)
                {
                    SavePerfMark($"BeforeSave cancelled ({swProc.ElapsedMilliseconds} ms)");
                    SavePerfEnd(false);
                    return;
                }
                SavePerfMark($"ProcessAtVchSaving (code-behind validators) [{swProc.ElapsedMilliseconds} ms]");
                if (CommonFnc.BlankStr(seriesName))
                {
                    PopupService.Instance.ShowWarning("Series Required", "Voucher series is required.");
                    SavePerfMark("series-required FAIL");
                    SavePerfEnd(false);
                    return;
                }

                // Before save operation starts, need to load details of VchConfig
                var swConfig = System.Diagnostics.Stopwatch.StartNew();
                ensureVchConfigLoaded();
                SavePerfMark($"ensureVchConfigLoaded ({swConfig.ElapsedMilliseconds} ms)");

                // The notes and optional-field popups need the config loaded just above;
                // cancelling either one aborts the save.
                if (!showVchNotesPopup()) { SavePerfMark("popup: Voucher Notes — cancelled"); SavePerfEnd(false); return; }
                SavePerfMark("popup: Voucher Notes (if EnableNotesInInvVch)");

                if (!showOptionalFieldsPopup()) { SavePerfMark("popup: Optional Fields — cancelled"); SavePerfEnd(false); return; }
                SavePerfMark("popup: Optional Fields (if NoOfFld > 0)");

                var swDup = System.Diagnostics.Stopwatch.StartNew();
                if (!checkForDuplicateBatch())
                {
                    SavePerfMark($"checkForDuplicateBatch FAIL ({swDup.ElapsedMilliseconds} ms)");
                    SavePerfEnd(false);
                    return;
                }
                SavePerfMark($"checkForDuplicateBatch ({swDup.ElapsedMilliseconds} ms)");

                // This runs before the final confirmation, so a rejected series warning never
                // reaches the confirm dialog.
                if (!checkSeriesModifyWarning()) { SavePerfEnd(false); return; }
                // PHASE 3 (frm.Stock Journal): user think-time on AskYesNo.
                var swAsk3 = System.Diagnostics.Stopwatch.StartNew();
                bool ok = PopupService.Instance.AskYesNo("Do you want to save?", "Confirmation");
                SavePerfMarkExplicit("PHASE3 confirm dialog (user think-time)", swAsk3.ElapsedMilliseconds, userWait: true);
                if (!ok) { SavePerfMark("user clicked NO on confirm — abort"); SavePerfEnd(false); return; }

                var swW2O = System.Diagnostics.Stopwatch.StartNew();
                var dto = writeData2Object();
                SavePerfMark($"PHASE4: writeData2Object ({swW2O.ElapsedMilliseconds} ms, {dto?.ItemEntries?.Count ?? 0} item rows)");
                string err = "";
                bool isModify = _inputMode == 2;
                short address = 0;
                if (isModify)
                {
                    // Address 5 and the loaded voucher code select the Modify path of
                    // createInvoice; Add keeps 0 and no code.
                    address = 5;
                    dto.tmpVchCode = _vchCode;
                }

                // The concurrency check runs after all popups and the confirm dialog, so an edit
                // committed by someone else while the user was answering them is still caught.
                if (blockIfConcurrentlyChanged()) return; // concurrent-change protection

                bool ok2 = _invoiceService.createInvoice(dto, ref err, isModify, address, ref _vchCode);
                // createInvoice runs only after every gate above has passed; a false return leaves
                // _vchCode as the voucher to retry and keeps the form open with the entered data.
                SavePerfMark($"PHASE4: createInvoice (COM SaveVchFromXML)");
                // Merge the COM-side phases (inside createInvoice) into the perf popup
                // so the user sees where the time actually goes inside SaveVchFromXML.
                try
                {
                    foreach (var ph in Controller.Helpers.SaveTimingLog.GetLastFlushedPhases(out _))
                        _savePerfRows.Add(new SavePerfRow { Label = $"  ↳ {ph.Key}", Delta = (long)ph.Value });
                }
                catch { /* diagnostic — must never throw */ }
                if (!ok2)
                {
                    PopupService.Instance.ShowError("Could Not Save !", err);
                    SavePerfMark("PHASE4: createInvoice FAILED");
                    SavePerfEnd(false);
                    return;
                }

                // Resolve the display name while the window's still open so the success
                // dialog reliably shows the full voucher type name.
                string vchDisplayName;
                // If the lookup throws, the success dialog falls back to a fixed name.
                try { vchDisplayName = new TranServices().VchType2FullName((int)_vchType, 0L, false); }
                catch { vchDisplayName = "Stock Journal"; }
                string actionVerb = _inputMode == 2 ? "Modified" : "Saved";
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", $"{vchDisplayName} Voucher {actionVerb} Successfully");

                // Save-time prompt: consult VchGenerationConfig.Narration and
                // VchImageConfig for image generation on THIS voucher.
                runSaveTimeVoucherImageDbPromptSync((int)_vchCode);

                // afterSaveActions runs print / barcode / google-drive sequentially, then this
                // continuation fires: the "saved and close" branch must run AFTER all three post-
                // save prompts — otherwise the form closes (DataContext nulled via WPF Closed →
                // unbind pipeline) while the user is looking at the print/barcode popup, which
                // cascades into "DataContext is not FrmStockJournalVchViewModel" errors.
                var onAllDone = new System.Action(() =>
                {
                    // Add mode without quit-after-saving stays open and resets for the next entry;
                    // every other case closes the window.
                    if (_inputMode == 1 && !_quitAfterSaving)
                    {
                        // Add-mode save-and-clear: stay open and reset fields for the next entry.
                        updateRepeatVars();
                        reInitVars();
                        RequestFormOpenFocus?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        // Modify-mode save, Add-mode save-and-close, or any mode with quitAfterSaving=true:
                        // fire RequestClose so the window releases its DataContext and the bridge Form wrapper.
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    }
                });
                SavePerfMark("post-save: afterSaveActions queued");
                SavePerfEnd(true);
                // afterSaveActions is the last call in the try block, so _isSaving is cleared in
                // finally even though later prompts may still be running.
                afterSaveActions(_vchCode, onAllDone);
            }
            catch (Exception ex)
            {
                try { SavePerfMark($"EXCEPTION: {ex.GetType().Name}"); SavePerfEnd(false); } catch { /* diagnostic */ }
                PopupService.Instance.ShowError("Save Error", ex.Message);
            }
            finally
            {
                // Always reset so that a failed or aborted save never leaves the form unable to
                // save again.
                _isSaving = false;
                endSaveScopes();
            }
        }

        /// <summary>
        /// Handles next rec.
        /// </summary>
        public void nextRec() => navigateRec(forward: true);
        /// <summary>
        /// Handles prev rec.
        /// </summary>
        public void prevRec() => navigateRec(forward: false);

        /// <summary>
        /// Duplicate: copy the currently loaded voucher into a new Add-mode form
        /// with an empty voucher number, letting the user edit and save as new.
        /// </summary>
        public void copyRec()
        {
            // Previous-FY view mode rejects duplicate (creates a new row).
            if (blockedInPrevFyView(false)) return;
            // A cancelled voucher has no item rows to copy.
            if (IsCancelledVoucher)
            {
                PopupService.Instance.ShowWarning("Duplicate Voucher", "Cannot duplicate a cancelled voucher.");
                return;
            }
            if (_inputMode != 2)
            {
                PopupService.Instance.ShowWarning("Duplicate Voucher", "Duplicate is only available in Modify mode.");
                return;
            }
            // Duplicating creates a new voucher, so the check is for create rights, not modify
            // rights.
            if (!UserPolicy.isSuperUser().Invoke() &&
                !VoucherPolicy.canCreate((int)_vchType).Invoke())
            {
                PopupService.Instance.ShowError("Access Denied",
                    "You don't have the rights to create this voucher.");
                return;
            }
            DuplicateVoucherRequested?.Invoke(_vchType, _vchCode);
        }

        /// <summary>
        /// Handles send notification.
        /// </summary>
        public void sendNotification() { }

        public event Action PrintRequested;
        /// <summary>
        /// Handles print rec.
        /// </summary>
        public void printRec()
        {
            // Only a voucher that has been saved (Modify mode with a positive code) can be
            // printed.
            if (_inputMode != 2) return;
            if (_vchCode <= 0) return;
            PrintRequested?.Invoke();
        }

        public void loadPreDefinedVchData(InvoiceDTO dto)
        {
            if (dto == null) return;
            _loadedDto = dto;
            loadDataFromObject(dto.tmpVchCode, p_CopyRec: true);
        }

        /// <summary>
        /// Opens cancellation-narration popup. Prefills with current narration; user can
        /// keep or edit it. Returns the typed string on Accept; on Cancel sets the proceed flag false.
        /// </summary>
        private string getCancelledNarration(ref bool proceed)
        {
            string prefill = narration ?? string.Empty;
            try
            {
                var popup = new frmGetText(GetTextFormType.CancellationNarration, true);
                // If the popup has no view model, the prefilled narration is used and the cancel
                // goes on.
                if (popup.ViewModel is not frmGetTextViewModel getTextVm) { proceed = true; return prefill; }
                getTextVm.cancellationNarration = prefill;
                getTextVm.RequestClose += (s, e) => ClosePopup();
                string typed = OpenPopupModal(popup, () => getTextVm.GetResultValue());
                // EntryDone false means the user dismissed the popup, so the cancel stops.
                if (!getTextVm.EntryDone) { proceed = false; return prefill; }
                proceed = true;
                return typed ?? string.Empty;
            }
            catch (Exception) { }
            proceed = true;
            return prefill;
        }

        /// <summary>
        /// Cancels the current voucher: asks for confirmation, then re-uses the full Save flow
        /// with IsCancelledVoucher = true. The RecordSaver persists justTheVoucher=5 in
        /// InvVchMain so the voucher shows as cancelled in listings and financial reports.
        /// </summary>
        public void cancelVoucher()
        {
            // Previous-FY view mode rejects cancel-toggle (would write to disk).
            if (blockedInPrevFyView(false)) return;
            if (_inputMode != 2) return;
            // Cancelling or activating compares the on-screen series, number and date with the
            // loaded record; any edit to these blocks the action.
            bool isMismatch = CommonFnc.CompareStr(_loadedDto?.VchSeriesName ?? "", seriesName ?? "") != 0
                           || CommonFnc.CompareStr(_loadedDto?.VchNo ?? "", vchNumber ?? "") != 0;
            DateTime parsedDate;
            // The dd-MM-yyyy format is tried first, then culture parsing. An unparseable date
            // skips the date comparison.
            if (DateTime.TryParseExact(vchDate, "dd-MM-yyyy", CultureInfo.InvariantCulture,
                    DateTimeStyles.None, out parsedDate) || DateTime.TryParse(vchDate, out parsedDate))
            {
                if (_loadedDto != null)
                {
                    if (_loadedDto.Date.Date != parsedDate.Date)
                        isMismatch = true;
                }
            }
            if (isMismatch)
            {
                PopupService.Instance.ShowError("Can't Cancel !", IsCancelledVoucher ? "You can not activate voucher after changing Series/Date/VchNo." : "You can not cancel voucher after changing Series/Date/VchNo.");
                return;
            }
            if (_loadedDto != null && _loadedDto.External && _loadedDto.ExternalData != null)
            {
                if (!_loadedDto.ExternalData.CanEditKeyData)
                {
                    var appName = _loadedDto.ExternalData.AppName ?? "external source";
                    PopupService.Instance.ShowError("Can't Cancel !", $"This voucher is added from '{appName}'. Hence it cannot be cancelled.");
                    return;
                }
            }
            var isSuperUser = UserPolicy.isSuperUser().Invoke();
            if (!IsCancelledVoucher)
            {
                if (!isSuperUser && !VoucherPolicy.canCancel((int)_vchType).Invoke())
                {
                    PopupService.Instance.ShowError("Could not Cancel !", "You don't have rights to Cancel this Voucher.");
                    return;
                }
                if (CompSettings.EnableVchAudit && _vchCode > 0 && _invoiceService.getAuditStatus(_vchCode) == 1)
                {
                    if (!isSuperUser)
                    {
                        PopupService.Instance.ShowError("Could not Cancel !", "You don't have rights to Cancel this Voucher as it has been Audited.");
                        return;
                    }
                    if (!PopupService.Instance.AskYesNo("This voucher has been Audited. Do you still want to cancel this voucher?", "Warning for Audited Voucher!!")) return;
                }
                if (!PopupService.Instance.AskYesNo("Do you want to Cancel this Voucher ?", "Voucher Cancellation !")) return;
                var proceed = true;
                var typedNarration = getCancelledNarration(ref proceed);
                if (!proceed) return;
                Narration = typedNarration;
                // A cancelled voucher is saved with no item or raw-material rows, so all grids and
                // item data are emptied before saveRec.
                if (ItemsGenerated != null)
                {
                    ItemsGenerated.Clear();
                }
                if (ItemsConsumed != null)
                {
                    ItemsConsumed.Clear();
                }
                m_udtItemData?.Clear();
                m_udtRMData?.Clear();
                // Setting the flag routes saveRec into its cancel path.
                IsCancelledVoucher = true;
                saveRec();
            }
            else
            {
                if (!isSuperUser && !VoucherPolicy.canModify((int)_vchType).Invoke())
                {
                    PopupService.Instance.ShowError("Could not Activate !", "You don't have rights to Activate this Voucher.");
                    return;
                }
                if (!PopupService.Instance.AskYesNo("Do you want to Activate this Voucher ?", "Voucher Activation !")) return;
                // If the item data was cleared by an earlier cancel, it is reloaded from the
                // database so reactivation has rows to save.
                if (_vchCode > 0)
                {
                    if (m_udtItemData == null || m_udtItemData.Count == 0)
                    {
                        if (m_udtRMData == null || m_udtRMData.Count == 0)
                        {
                            loadDataFromObject(_vchCode, p_CopyRec: false);
                        }
                    }
                }
                // Activation only clears the flag; the change is persisted when the user next
                // saves.
                IsCancelledVoucher = false;
            }
        }
        private void navigateRec(bool forward)
        {
            // Previous FY: stay on current voucher when no prev/next exists in loaded FY.
            if (blockedInPrevFyView(false)) return;

            bool isSuper = UserPolicy.isSuperUser().Invoke();
            bool hasListRights = VoucherPolicy.canList((int)_vchType).Invoke();
            if (!isSuper && !hasListRights)
            {
                PopupService.Instance.ShowWarning("Can't Show List!", "You don't have the rights for listing of this voucher.");
                return;
            }
            DateTime dt;
            if (!DateTime.TryParseExact(vchDate, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt) &&
                !DateTime.TryParse(vchDate, out dt))
            {
                // If the date cannot be parsed, today's date is used as the navigation anchor.
                dt = DateTime.Today;
            }

            string vchNo = vchNumber ?? string.Empty;

            long? newCode = forward
                ? _invoiceService.getNextVch(_vchCode, _vchSeriesCode, dt, vchNo)
                : _invoiceService.getPrevVch(_vchCode, _vchSeriesCode, dt, vchNo);

            // A null or non-positive code means there is no neighbour, and the current voucher
            // stays loaded.
            if (newCode == null || newCode.Value <= 0)
            {
                string dir = forward ? "Next Voucher" : "Previous Voucher";
                PopupService.Instance.ShowWarning(dir, "No more records found.");
                return;
            }

            // Re-load the VM for the new voucher in-place (same window).
            _vchCode = newCode.Value;
            // The new voucher loads without a row lock, unlike a predefined load, which locks by
            // default.
            loadDataFromObject(_vchCode, p_CopyRec: false);
            setCmdSaveEnableDisable();
        }

        public void deleteRec()
        {
            // Previous FY: block delete in View of a prev-FY voucher (delete is a write op).
            if (blockedInPrevFyView(false)) return;

            if (_inputMode != 2)
            {
                PopupService.Instance.ShowError("Cannot Delete", "Delete is only available in Modify mode.");
                return;
            }
            if (_vchCode <= 0)
            {
                PopupService.Instance.ShowError("Cannot Delete", "No voucher loaded to delete.");
                return;
            }

            bool isSuper = UserPolicy.isSuperUser().Invoke();

            // Back-date delete rights are checked FIRST against the voucher's DB value
            // (loaded via InitializeData) — before any user-entered fields are compared.
            // This matters because the user can edit VchNo/Series/Date before pressing Delete,
            // which would otherwise mask the back-date condition.
            if (!isSuper)
            {
                DateTime dt;
                if (_loadedDto != null && _loadedDto.Date != DateTime.MinValue)
                    dt = _loadedDto.Date;
                else if (!DateTime.TryParseExact(vchDate, "dd-MM-yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out dt) &&
                    !DateTime.TryParse(vchDate, out dt))
                {
                    dt = DateTime.Today;
                }

                // The back-date check uses the stored voucher date; without one it uses the date
                // on screen, falling back to today if it cannot be parsed.
                var lastVchDate = CommonFnc.getLastVchDate();
                var backDateResult = BackDatePolicy.canCreateBackDateVch(
                    (int)_vchType, _vchSeriesCode, dt, lastVchDate, GlobalVars.curFy).Invoke();

                if (!backDateResult.Item1)
                {
                    PopupService.Instance.ShowError(
                        "Can Not Delete !",
                        string.IsNullOrEmpty(backDateResult.Item2)
                            ? "Back-date delete restricted by policy."
                            : backDateResult.Item2);
                    return;
                }
            }

            if (_loadedDto != null && _loadedDto.External && _loadedDto.ExternalData != null)
            {
                // An external voucher can be deleted if either its edit or its delete flag for key
                // data allows it.
                if (!_loadedDto.ExternalData.CanEditKeyData && !_loadedDto.ExternalData.CanDeleteKeyData)
                {
                    var appName = _loadedDto.ExternalData.AppName ?? "external source";
                    PopupService.Instance.ShowError("Can't Delete !", $"This voucher is added from '{appName}'. Hence it cannot be deleted.");
                    return;
                }
            }
            // Permission rights check before attempting deletion
            if (!isSuper && !VoucherPolicy.canDelete((int)_vchType).Invoke())
            {
                PopupService.Instance.ShowWarning("Can't Delete!", "You don't have the rights to delete this voucher.");
                return;
            }

            // Enforce delete entitlement in the SYNC direction for this voucher's source series.
            if (CompSettings.EnableDataSyncToHO || CompSettings.EnableDataSyncToBO)
            {
                if (!new VoucherSyncEntitlementService().UserHasAccessToVoucherSyncAction(
                        _vchType,
                        Domain.Enums.SyncAction.Delete,
                        _vchSeriesCode,
                        _vchCode,
                        _loadedDto?.tmpVchSeriesCode ?? 0,
                        out string syncDeleteMsg))
                {
                    PopupService.Instance.ShowError("Can't Delete!", string.IsNullOrEmpty(syncDeleteMsg) ? "You don't have the rights to delete this voucher in Data Sync. configuration." : syncDeleteMsg);
                    return;
                }
            }
            var reason = "";
            if (CompSettings.EnableVchAudit)
            {
                if (_invoiceService.getAuditStatus(_vchCode) == 1)
                {
                    if (!isSuper)
                    {
                        PopupService.Instance.ShowError("Can't Delete !", "You don't have the rights to delete this voucher as it has been Audited.");
                        return;
                    }
                    if (!PopupService.Instance.AskYesNo("This voucher has been Audited. Do you still want to delete this voucher?", "Warning for Audited Voucher!!")) return;
                }
            }
            bool autoVchNumWarningAccepted = false;
            if (!_invoiceService.canBeDeleted(_vchCode, (int)_vchType, ref reason))
            {
                // This specific reason is a warning, not a refusal; accepting it replaces the
                // normal delete confirmation further down.
                if (reason == "__AUTO_VCH_NUM_WARN_DELETE__")
                {
                    if (!PopupService.Instance.AskYesNo("In case of automatic voucher numbering, it is suggested to cancel this voucher to maintain voucher numbering sequence. Are you sure you want to delete ?", "Delete Voucher !")) return;
                    autoVchNumWarningAccepted = true;
                }
                else
                {
                    PopupService.Instance.ShowError("Can Not Delete !", reason);
                    return;
                }
            }

            // C2: Freeze date-range enforcement on delete (audit B2-D, parity with new VM).
            if (_loadedDto != null && _loadedDto.Date != DateTime.MinValue)
            {
                if (Controller.Services.FreezingService.IsDateFrozen(_vchType, 0, _loadedDto.Date, out var freezeReason))
                {
                    PopupService.Instance.ShowWarning("Can Not Delete !", freezeReason);
                    return;
                }
            }

            if (!autoVchNumWarningAccepted)
            {
                // Plain MessageBox.Show DOES NOT block when this is called from a button click
                // inside a UserControl (re-entrant pump, results in Yes from the same frame
                // before the user has a chance to click). PopupService is used for this
                // pre-confirm instead.
                if (!PopupService.Instance.ToDeleteMaster("Do you want to delete this voucher ?", "Delete Voucher"))
                    return;
            }

            // The code is captured before delete so the image cascade targets the removed voucher.
            var deletedCode = _vchCode;
            string errMsg = "";
            if (_invoiceService.delete(_vchCode, (int)_vchType, ref errMsg))
            {
                cascadeDeleteVoucherImage(deletedCode);

                // C2: Mark Voucher Listing Refresh
                Vch_ListingViewModel.SetNeedsRefresh();

                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Deleted", "Stock Journal Voucher deleted successfully.");
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                PopupService.Instance.ShowError("Could Not Delete !", errMsg);
            }
        }

        /// <summary>
        /// Execute after-save actions via View delegate.
        /// </summary>
        public event Action<AfterSaveActionType, long, int, Action> AfterSaveActionRequested;

        /// <summary>
        /// Chains print → barcode → google-drive actions after a successful save.
        /// Matches legacy: after voucher saved, optionally offer to upload the voucher to Google Drive.
        /// </summary>
        private void afterSaveActions(long vchCode, Action onAllDone)
        {
            // Voucher-approval gate: the approval result decides whether document and
            // barcode printing are offered — Drive upload runs normally either way.
            if (m_udtVchConfig == null) { onAllDone?.Invoke(); return; }

            var voucherApproval = true;
            try
            {
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterService != null)
                {
                    var __vchUser = UserSession.isInitialized
                        ? (UserSession.userContext?.profile?.userName ?? "")
                        : (GlobalVars.currUser ?? "");
                    voucherApproval = masterService.resolveVoucherApproval(
                        vchCode,
                        (int)_vchType,
                        _vchSeriesCode,
                        __vchUser,
                        (title, msg) => PopupService.Instance.ShowError(title, msg)).Item2;
                }
            }
            catch { voucherApproval = true; }
            Action afterBarcodeOrSkip = () =>
            {
                // Google Drive upload — matches legacy behaviour.
                if (CompSettings.EnableDocsInGoogleDrive && m_udtVchConfig.SaveInvOnGd)
                {
                    string cap = CommonFnc.prid2Name(CommonFnc.vchType2PRID(_vchType, false));
                    if (string.IsNullOrWhiteSpace(cap)) cap = "Stock Journal";
                    string gdMsg = string.IsNullOrWhiteSpace(vchNumber)
                        ? "Voucher Numbering is essential to maintain uniqueness of " + cap + ". Do you still want to upload " + cap + " on Google Drive ?"
                        : "Do you want to upload " + cap + " on Google Drive ?";
                    if (PopupService.Instance.AskYesNo(gdMsg, "Upload " + cap + " !!"))
                    {
                        AfterSaveActionRequested?.Invoke(AfterSaveActionType.UploadToGoogleDrive, vchCode, 0, onAllDone);
                        return;
                    }
                }
                onAllDone?.Invoke();
            };

            Action afterPrint = () =>
            {
                // Barcode printing needs the config flag, a voucher number and approval; otherwise
                // it goes straight to the Drive step.
                bool hasBarcodeFormats = m_udtVchConfig.PrintBarCode && !string.IsNullOrWhiteSpace(vchNumber) && voucherApproval;
                if (!hasBarcodeFormats) { afterBarcodeOrSkip(); return; }

                if (!PopupService.Instance.AskYesNo("Print Item Barcode ?", "Barcode Printing !"))
                { afterBarcodeOrSkip(); return; }

                var bcFormats = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getAllFormatNames();
                if (bcFormats != null && bcFormats.Count > 0)
                {
                    AfterSaveActionRequested?.Invoke(AfterSaveActionType.PrintItemBarcode, vchCode, 0, afterBarcodeOrSkip);
                    return;
                }

                // No formats yet — offer to create one first
                if (!PopupService.Instance.AskYesNo(
                        "It seems like you have not created any barcode format yet. Would you like to create one now ?",
                        "Barcode Printing !"))
                { afterBarcodeOrSkip(); return; }

                // Signal CreateBarcodeFormat, then retry PrintItemBarcode once a format exists.
                AfterSaveActionRequested?.Invoke(AfterSaveActionType.CreateBarcodeFormat, vchCode, 0, () =>
                {
                    var retryFormats = new Controller.Printing.Barcode_Printing.Services.BarCodeService().getAllFormatNames();
                    if (retryFormats != null && retryFormats.Count > 0)
                        AfterSaveActionRequested?.Invoke(AfterSaveActionType.PrintItemBarcode, vchCode, 0, afterBarcodeOrSkip);
                    else
                        afterBarcodeOrSkip();
                });
            };

            Action afterSave = () =>
            {
                if (m_udtVchConfig.PrintDocument && voucherApproval)
                {
                    // A NoOfFormats of zero or less still prints one format.
                    int fmtsCount = m_udtVchConfig.NoOfFormats > 0 ? m_udtVchConfig.NoOfFormats : 1;
                    processNextPrintDocFormat(0, fmtsCount, vchCode, afterPrint);
                    return;
                }
                afterPrint();
            };
            afterSave();
        }
    }
}
