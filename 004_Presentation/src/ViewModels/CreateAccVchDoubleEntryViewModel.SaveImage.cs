/*
 * Runs the save of a double-entry accounting voucher and manages the voucher and party image
 * panels on the same screen. save() passes through guards, an optional modification narration,
 * pre-save processing and a yes/no confirmation. It then builds the DTO, checks account freezing
 * and concurrent changes, calls the invoice service, and on success runs bookkeeping, the Google
 * Drive upload, the image-database prompt, numbering notices and the final clear, close, quit or
 * pending-step choice. The image members share _vchCode, InvoiceNumber, _vchConfig and the cached
 * _isVoucherImageInDb flag, and refresh VoucherImagePath after each change. Row edits reach
 * Entry_PropertyChanged, and validate() checks rows and totals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Printing.Services;
using Controller.Services;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Enums;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class CreateAccVchDoubleEntryViewModel : INotifyPropertyChanged, Presentation.Services.IKeyHandler
    {
        /// <summary>
        /// Everything runs synchronously on the UI thread, with popups blocking in between. Once
        /// the try is entered, every exit goes through the outer finally, which clears _isSaving,
        /// resets the cursor and calls endSaveScopes. Timing marks gathered through the SavePerf
        /// calls end up in _savePerfRows.
        /// </summary>
        private void save()
        {
            // A save started while another save is still in progress returns at once, so the
            // voucher cannot be written twice.
            if (_isSaving) return;
            _isSaving = true;
            SavePerfStart();
            // Saving is blocked while a cloud reconcile is in progress.
            if (Presentation.Helpers.CloudSyncUIHelper.BlockIfReconcileInProgress())
            {
                // This early return sits before the try, so the finally below does not run; the
                // flag and the save scopes are reset here by hand instead.
                _isSaving = false;
                endSaveScopes();
                return;
            }
            try
            {
                // A cancelled voucher skips the narration prompt, processAtVchSaving and the
                // series warning, and it also skips the confirmation dialog further down.
                if (!IsCancelledVoucher)
                {
                    // In Modify mode with the detailed check list enabled,
                    // prompt for the modification narration before saving.
                    if (_inputMode == 2 && Controller.Constants.CompSettings.MaintainDetailedCheckList)
                    {
                        var modifyRemarkView = new Presentation.Views.frmGetText(
                            GetTextFormType.ModificationNarration,
                            true);
                        var getTextVM = modifyRemarkView.ViewModel;
                        if (getTextVM != null)
                        {
                            // The popup starts with the current ModifyRemarks. Its text replaces
                            // ModifyRemarks only when it is non-empty, so cancelling or leaving it
                            // blank keeps the earlier narration.
                            getTextVM.cancellationNarration = ModifyRemarks ?? "";
                            getTextVM.RequestClose += (s, success) => ClosePopup();
                            string r = OpenPopupModal(modifyRemarkView,
                                () => getTextVM.GetResultValue());
                            if (!string.IsNullOrEmpty(r))
                                ModifyRemarks = r;
                        }
                    }

                    SavePerfMark("popup: Modify narration (if MODIFY)");
                    // When processAtVchSaving returns false the save stops and the perf log is
                    // closed as failed. The outer finally still releases the guard.
                    if (!processAtVchSaving())
                    {
                        SavePerfMark("processAtVchSaving FAILED — abort");
                        SavePerfEnd(ok: false);
                        return;
                    }
                    SavePerfMark("processAtVchSaving");

                    // A false result from the series warning also aborts the save, with no extra
                    // perf mark.
                    if (!checkSeriesModifyWarning())
                    {
                        SavePerfEnd(ok: false);
                        return;
                    }
                }

                // Confirmation popup (skipped for cancelled vouchers).
                if (!IsCancelledVoucher)
                {
                    // The time spent here is user think-time, recorded separately.
                    var confirmSw = System.Diagnostics.Stopwatch.StartNew();
                    // The stopwatch covers only this dialog. Its time is recorded with user: true,
                    // which keeps the user's wait apart from processing time in the timing rows.
                    bool confirmed = Presentation.Services.PopupService.Instance.AskYesNo(
                            "Do you want to save?", "Confirmation");
                    SavePerfMarkExplicit(
                        "PHASE3 confirm dialog (user think-time)",
                        confirmSw.ElapsedMilliseconds, user: true);
                    // Answering No aborts before any DTO is built or anything is written.
                    if (!confirmed)
                    {
                        SavePerfMark("user clicked NO on confirm — abort");
                        SavePerfEnd(ok: false);
                        return;
                    }
                }

                // Wait cursor over the persist phase.
                System.Windows.Input.Mouse.OverrideCursor =
                    System.Windows.Input.Cursors.Wait;
                // This inner try sends any exception from building, checking or persisting to the
                // error popup in the catch below. The outer finally then still runs.
                try
                {

                var sw = System.Diagnostics.Stopwatch.StartNew();
                // The perf label counts the DTO's AccEntries rows, and shows 0 when the DTO or its
                // list is null.
                var dto = populateDTO();
                SavePerfMark($"PHASE4: populateDTO ({sw.ElapsedMilliseconds} ms, {dto?.AccEntries?.Count ?? 0} acc rows)");

                // Account-balance freeze check: blocks the save when the
                // entry date falls in the freezing period of any of the
                // voucher's accounts.
                if (Controller.Constants.CompSettings.DataFreezed4Account)
                {
                    // The freeze check runs only when there is a date and an entry list. Without
                    // either, it is skipped and saving goes on.
                    if (Date.HasValue && dto.AccEntries != null)
                    {
                        // Collects one code per usable row. Null rows and codes of 0 or less are
                        // dropped, and duplicates are kept; for example, rows with codes 12, 0 and
                        // 12 give [12, 12].
                        var accCodes = new System.Collections.Generic.List<int>(dto.AccEntries.Count);
                        foreach (var e in dto.AccEntries)
                        {
                            if (e == null) continue;
                            if (e.tmpAccCode <= 0) continue;
                            accCodes.Add(e.tmpAccCode);
                        }
                        // When the service reports a frozen account for the voucher date, it
                        // returns true and puts the reason in frozenErr, which is shown before the
                        // save aborts.
                        if (Controller.Services.FreezingService.CheckVoucherAccountsFrozen(Date.Value, accCodes, out string frozenErr))
                        {
                            Presentation.Services.PopupService.Instance.ShowError("Cannot Save", frozenErr);
                            SavePerfMark($"PHASE4: account-freeze check BLOCKED save");
                            SavePerfEnd(ok: false);
                            return;
                        }
                    }
                }
                SavePerfMark($"PHASE4: account-freeze check");

                // Stale-row check on modify: warn before overwriting a row
                // that was changed meanwhile.
                if (blockIfConcurrentlyChanged()) { Mouse.OverrideCursor = null; return; }

                string errorMsg = "";
                // In Modify mode the existing voucher code goes in. The local copy is passed by
                // ref, and its value after the call is the code that every post-save step uses.
                bool isModify = (_inputMode == 2);

                long vchCode = _vchCode;
                // Failure comes back as false, with the reason in errorMsg, which the else branch
                // below shows. Exceptions go to the catch instead.
                bool success = _invoiceService.createInvoice(
                    dto, ref errorMsg, isModify,
                    isModify ? 5 : 0, ref vchCode);
                SavePerfMark($"PHASE4: createInvoice (COM SaveVchFromXML)");
                // Phase split of the last save, added as child rows.
                try
                {
                    // Adds the phases of the last flushed save as indented child rows under the
                    // createInvoice mark. Any error while reading them is swallowed, so timing
                    // cannot change the save result.
                    var phases = Controller.Helpers.SaveTimingLog.GetLastFlushedPhases(out _);
                    foreach (var ph in phases)
                        _savePerfRows.Add(new SavePerfRow
                        {
                            Label = "  ↳ " + ph.Key,
                            Delta = (long)ph.Value,
                            User = false
                        });
                }
                catch { }
                // The wait cursor is removed before any result popup is shown.
                Mouse.OverrideCursor = null;

                if (success)
                {
                    // Records the series used for this voucher type in _lastUsedSeries; an empty
                    // SeriesName keeps the earlier entry.
                    if (!string.IsNullOrEmpty(SeriesName))
                        _lastUsedSeries[_vchType] = SeriesName;

                    // Repeat variables are updated only for new vouchers, not in Modify mode.
                    if (_inputMode != 2)
                        updateRepeatVars();

                    // The upload needs both the company setting and the series flag SaveInvOnGd,
                    // and it uses the code returned by createInvoice.
                    if (Controller.Constants.CompSettings.EnableDocsInGoogleDrive && _vchConfig.SaveInvOnGd)
                        handleGoogleDriveUpload(vchCode);

                    // buildPendingSteps gets the saved code before any success popup;
                    // runNextPendingStep reads the pending steps further down.
                    buildPendingSteps(vchCode);
                    SavePerfMark("post-save: bookkeeping (repeat vars / gdrive / buildPendingSteps)");

                    // The outcome word is "Cancelled" for a cancelled voucher, otherwise "updated"
                    // in Modify mode or "created". A new voucher of type name X gives the message
                    // "X created Successfully".
                    string saveOutcome = IsCancelledVoucher
                        ? "Cancelled"
                        : _inputMode == 2 ? "updated" : "created";
                    string saveVchTypeName = GetVchTypeName();
                    // The perf log is closed as successful before the blocking popups, so time the
                    // user spends on them is not counted.
                    SavePerfEnd(ok: true);

                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success,
                        saveVchTypeName,
                        saveVchTypeName + " " + saveOutcome + " Successfully",
                        "OK");
                    // The image prompt comes after the success message and receives vchCode
                    // narrowed to int.
                    runSaveTimeVoucherImageDbPromptSync((int)vchCode);
                    // Numbering notices apply only to new vouchers when SeriesType is 1 and the
                    // numbering type is 1 or 2, and only when the DTO carries a voucher number.
                    if (Controller.Constants.CompSettings.SeriesType == 1
                        && _inputMode != 2)
                    {
                        // VchNo is read from the same DTO after createInvoice has run, and it is
                        // compared with the number on screen below.
                        var dtoVch = dto;
                        if (!string.IsNullOrWhiteSpace(dtoVch.VchNo))
                        {
                            if (_vchNumbering?.NumberingType == 1
                                || _vchNumbering?.NumberingType == 2)
                            {
                                // A missing VchOtherInfoDetails counts as having no temporary
                                // number.
                                bool sameSeriesTemp =
                                    dtoVch.VchOtherInfoDetails?.SameSeriesTempVchFlag
                                    ?? false;
                                if (sameSeriesTemp)
                                {
                                    bool online = false;
                                    try
                                    {
                                        // The async internet check runs on a pool thread and is
                                        // waited on synchronously. Because Task.Run is used, the
                                        // continuation does not need the blocked UI thread; any
                                        // exception counts as offline.
                                        online = System.Threading.Tasks.Task.Run(
                                            async () => await Controller.Services
                                                .BWSService.Instance
                                                .isInternetAvailable())
                                            .GetAwaiter().GetResult();
                                    }
                                    catch { online = false; }
                                    // The online and offline notices differ only in the title and
                                    // the closing sentence, and both name the assigned number.
                                    var title = online
                                        ? "Vouchers Review Pending !"
                                        : "Internet Not Connected !";
                                    var msg = online
                                        ? "Temporary voucher number assigned: "
                                          + dtoVch.VchNo
                                          + " Please review and clear temporary"
                                          + " voucher number."
                                        : "Temporary voucher number assigned: "
                                          + dtoVch.VchNo
                                          + " Connect internet to review.";
                                    PopupService.Instance
                                        .ShowMessageWithResultSync(
                                            Presentation.ViewModels.MessageBoxType.Warning,
                                            title, msg, "OK");
                                }
                                else if (string.Compare(InvoiceNumber, dtoVch.VchNo,
                                    StringComparison.Ordinal) != 0)
                                {
                                    // Without a temporary number, this notice appears only when
                                    // the saved number differs from InvoiceNumber in an ordinal,
                                    // case-sensitive comparison.
                                    PopupService.Instance.ShowInfo(
                                        "Voucher number updated",
                                        "Voucher is saved with updated voucher number: "
                                            + dtoVch.VchNo);
                                }
                            }
                        }
                    }

                    // A pending post-save step takes precedence over the
                    // quit/clear flow below.
                    AfterSaveActionType? pendingStep = runNextPendingStep();

                    // With a pending step, the form is cleared for a new voucher or closed in
                    // Modify mode. Then AfterSaveActionRequested passes the step and the saved
                    // code to its listener, and QuitAfterSaving is not checked.
                    if (pendingStep != null)
                    {
                        // LastSavedVchCode is set on the pending-step and quit paths, but not on
                        // the plain clear or close paths.
                        InvoiceService.LastSavedVchCode = vchCode;
                        if (_inputMode != 2)
                            clearFields();
                        else
                            RequestClose?.Invoke(this, EventArgs.Empty);
                        AfterSaveActionRequested?.Invoke(pendingStep.Value, vchCode);
                    }
                    else if (QuitAfterSaving)
                    {
                        InvoiceService.LastSavedVchCode = vchCode;
                        NavigationService.Instance.GoBack();
                    }
                    else if (_inputMode != 2)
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
                    // createInvoice returned false: the perf log is closed as failed and errorMsg
                    // is shown to the user.
                    SavePerfMark($"PHASE4: createInvoice FAILED");
                    SavePerfEnd(ok: false);
                    PopupService.Instance.ShowError("Save Error", "Error saving voucher: " + errorMsg);
                }
                }
                catch (Exception ex)
                {
                    // Close the perf log so the recorded rows are written.
                    try {
                        // The perf calls have their own try, so a failure inside them cannot hide
                        // the original error message below.
                        SavePerfMark("EXCEPTION: " + ex.GetType().Name);
                        SavePerfEnd(ok: false);
                    } catch { }
                    PopupService.Instance.ShowError("Error", ex.Message);
                }
            }
            finally { _isSaving = false; Mouse.OverrideCursor = null; endSaveScopes(); }
        }

        /// <summary>Resolved display path of the voucher image.</summary>
        public string VoucherImagePath
        {
            get => _voucherImagePath;
            set
            {
                // The tooltip is notified too, because its "Image Not Found" prefix depends on
                // whether this path is empty.
                _voucherImagePath = value;
                OnPropertyChanged(nameof(VoucherImagePath));
                OnPropertyChanged(nameof(VoucherImageTooltip));
            }
        }

        /// <summary>
        /// Resolved display path of the selected party's image.
        /// Refreshed via <see cref="loadPartyImage"/>.
        /// </summary>
        public string PartyImagePath
        {
            get => _partyImagePath;
            set { _partyImagePath = value; OnPropertyChanged(nameof(PartyImagePath)); }
        }

        /// <summary>
        /// Whether the party image panel is visible at all.
        /// </summary>
        public bool IsPartyImageControlVisible =>
            Controller.Constants.CompSettings.EnableAccMastImage;

        /// <summary>
        /// Load the party's linked image into PartyImagePath. Called when
        /// an AccountName is selected. The master image path is tried
        /// first; when image saving is enabled, the image repository's
        /// temp-file extraction is the fallback.
        /// </summary>
        public void loadPartyImage(string partyName)
        {
            // Cleared first so that the previous party's image is not left showing when a check
            // below returns early or the lookup fails.
            PartyImagePath = string.Empty;

            if (!IsPartyImageControlVisible)
                return;
            // Blank or whitespace-only name → no lookup, no fallback.
            if (string.IsNullOrWhiteSpace(partyName))
                return;
            try
            {
                // A code of 0 or less is treated as not found. The alias then stays empty and the
                // repository fallback is skipped.
                int mastCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(partyName, MasterConstants.ACC_MAST);
                string alias = "";
                if (mastCode > 0)
                    alias = Controller.Helpers.MasterHelper.masterCode2Alias(mastCode, MasterConstants.ACC_MAST) ?? "";

                // The path lookup uses both the name and the alias. A non-empty result wins, and
                // the repository is not asked.
                var p = Controller.Helpers.ImageHelper.getMasterImagePath(2, partyName, alias);
                if (!string.IsNullOrEmpty(p))
                {
                    PartyImagePath = p;
                    return;
                }

                // Fallback: image stored in the repository.
                if (Controller.Constants.CompSettings.EnableAccMastImageSaving
                    && mastCode > 0)
                {
                    var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                    // A null repository or an empty result leaves PartyImagePath empty.
                    string tmp = repo?.loadImageToTempFile(mastCode, 1, partyName) ?? "";
                    if (!string.IsNullOrEmpty(tmp))
                        PartyImagePath = tmp;
                }
            }
            catch
            {
                // No image — the control just shows blank.
            }
        }

        /// <summary>
        /// Series folder for voucher images, from the cached series config.
        /// </summary>
        public string getVchImageFolderPath()
        {
            // Returns an empty string when no series config is loaded.
            return _vchConfig?.VchImageFolderPath ?? "";
        }

        /// <summary>
        /// Tooltip shown on hover over the voucher image.
        ///   - Image saving on (non-local provider): "Voucher Image".
        ///   - Otherwise: "&lt;folder>\&lt;voucher>";
        ///     missing image → "Image Not Found - &lt;path>";
        ///     missing folder or voucher no. → "" (no tooltip).
        /// </summary>
        public string VoucherImageTooltip
        {
            get
            {
                // Hidden panel means no tooltip at all.
                if (!IsVoucherImageControlVisible)
                    return "";
                // With database image saving the tooltip is fixed text, and neither the folder nor
                // the voucher number is used.
                if (GlobalVars.provider != 1 && CompSettings.EnableAccVchImageSaving)
                    return "Voucher Image";

                string folder = _vchConfig?.VchImageFolderPath ?? "";
                string inv = InvoiceNumber ?? "";
                if (string.IsNullOrWhiteSpace(folder) || string.IsNullOrWhiteSpace(inv))
                    return "";

                // The trailing backslash is trimmed so that it is not doubled, and no extension is
                // added; for example, folder "Img\" and voucher "V1" give "Img\V1".
                string path = folder.TrimEnd('\\') + "\\" + inv;
                // An empty VoucherImagePath means no image was resolved, so the same path is shown
                // with the "Image Not Found - " prefix.
                return !string.IsNullOrEmpty(VoucherImagePath)
                    ? path
                    : "Image Not Found - " + path;
            }
        }

        /// <summary>
        /// Voucher image panel visible iff images in accounting vouchers are enabled.
        /// </summary>
        public bool IsVoucherImageControlVisible =>
            CompSettings.EnableImagesInAccVch;

        /// <summary>
        /// "Add / Update Image" menu availability: non-local provider with
        /// image saving on, in Modify mode.
        /// </summary>
        public bool IsVoucherImageMenuAvailable =>
            GlobalVars.provider != 1 && CompSettings.EnableAccVchImageSaving && _inputMode == 2;

        /// <summary>Add / Update Image.</summary>
        public RelayCommand SaveVoucherImageCommand { get; private set; }
        /// <summary>Enlarge Image.</summary>
        public RelayCommand EnlargeVoucherImageCommand { get; private set; }
        /// <summary>Extract Image.</summary>
        public RelayCommand ExtractVoucherImageCommand { get; private set; }
        /// <summary>Delete Image.</summary>
        public RelayCommand DeleteVoucherImageCommand { get; private set; }

        /// <summary>
        /// Refresh the cached <c>_isVoucherImageInDb</c> flag from the
        /// repository and re-evaluate the image commands.
        /// </summary>
        public void refreshVoucherImageInDbCache()
        {
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // A null repository and any exception both leave the flag false.
                _isVoucherImageInDb = repo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch
            {
                _isVoucherImageInDb = false;
            }
            // All four image commands re-query CanExecute here, so that bound menu items pick up
            // the new flag.
            SaveVoucherImageCommand?.RaiseCanExecuteChanged();
            EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
            ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
            DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Asks before overwriting an image already in the database. It passes 2 as the popup input
        /// mode when an image exists and 1 when it does not.
        /// </summary>
        private void saveVoucherImage(object parameter = null)
        {
            bool exists;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                exists = repo?.imageExistsInDB((int)_vchCode, 2) ?? false;
            }
            catch
            {
                // A repository failure ends the command silently, and no popup is opened.
                return;
            }
            if (exists)
            {
                if (!PopupService.Instance.AskYesNoDefaultNo(
                        "Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? ",
                        "Save Images"))
                    return;
                openUploadImagesPopupSync((int)_vchCode, 2);
            }
            else
            {
                openUploadImagesPopupSync((int)_vchCode, 1);
            }
            // Refresh the displayed image after the popup closes.
            loadVoucherImage();
            // The displayed path and the cached flag are reloaded once the blocking popup returns,
            // whether or not anything was uploaded.
            refreshVoucherImageInDbCache();
        }

        private void enlargeVoucherImage(object parameter = null)
        {
            // With no resolved image there is nothing to enlarge.
            if (string.IsNullOrEmpty(VoucherImagePath))
                return;
            FrmImagePreview.OpenFor(VoucherImagePath);
        }

        private void extractVoucherImage(object parameter = null)
        {
            // An empty path and a path whose file no longer exists both produce the same error.
            if (string.IsNullOrEmpty(VoucherImagePath) || !File.Exists(VoucherImagePath))
            {
                PopupService.Instance.ShowError(
                    "No Image !",
                    "There is no image to extract.");
                return;
            }
            var dlg = new SaveFileDialog
            {
                Title = "Extract Image",
                Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf"
            };
            // Cancelling the dialog leaves the method without writing anything.
            if (dlg.ShowDialog() != true) return;
            try
            {
                // PDF — copy as-is; otherwise re-encode.
                if (VoucherImagePath.Length >= 3
                    && string.Equals(VoucherImagePath.Substring(VoucherImagePath.Length - 3),
                        "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    // The last three characters are compared without regard to case, so a path
                    // ending in "pdf" or "PDF" is copied byte for byte, overwriting any existing
                    // target.
                    File.Copy(VoucherImagePath, dlg.FileName, true);
                }
                else
                {
                    var src = new BitmapImage();
                    src.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the source file is not held
                    // open afterwards. IgnoreImageCache forces a fresh decode even when the same
                    // URI was loaded before.
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    src.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // UriKind.Absolute needs a rooted path; anything else throws, and the catch
                    // below reports it.
                    src.UriSource = new Uri(VoucherImagePath, UriKind.Absolute);
                    src.EndInit();
                    // Freezing makes the decoded bitmap read-only before BitmapFrame.Create wraps
                    // it for the encoder.
                    src.Freeze();
                    var enc = new BmpBitmapEncoder();
                    enc.Frames.Add(BitmapFrame.Create(src));
                    // Create truncates an existing target file, so only the encoded data remains.
                    using (var fs = File.Create(dlg.FileName))
                    {
                        enc.Save(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    "Could not Extract Image !",
                    ex.Message);
            }
        }

        private void deleteVoucherImage(object parameter = null)
        {
            // Declining leaves the image and the cached flag untouched.
            if (!PopupService.Instance.AskYesNoDefaultNo(
                    "Do you want to Delete voucher Image ? ",
                    "Delete Images"))
                return;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // A null repository skips the delete, but the local path and flag are still
                // cleared below.
                repo?.deleteImageFromDatabase((int)_vchCode, 2);
                // Clearing the path through its setter also refreshes the tooltip.
                VoucherImagePath = "";
                _isVoucherImageInDb = false;
                EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
                ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
                DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    "Could not Delete Image !",
                    ex.Message);
            }
        }

        /// <summary>
        /// Allow the parent view to force a refresh after a popup upload.
        /// </summary>
        public void RefreshVoucherImage() => loadVoucherImage();

        /// <summary>
        /// Resolve the voucher image path into <see cref="VoucherImagePath"/>.
        /// With image saving on (non-local provider) the repository extracts
        /// the image to a temp file; otherwise the image is looked up in the
        /// series' image folder by voucher number.
        /// </summary>
        private void loadVoucherImage()
        {
            // Reset first so the old image disappears, and so the panel stays blank when resolving
            // fails.
            VoucherImagePath = "";

            if (!IsVoucherImageControlVisible)
                return;

            // Database mode and folder mode are exclusive; in database mode the series folder is
            // never consulted.
            if (GlobalVars.provider != 1 && CompSettings.EnableAccVchImageSaving)
            {
                // A voucher code of 0 or less has no database image to load.
                if (_vchCode <= 0) return;
                try
                {
                    var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                    // The repository receives the voucher code and number, and returns a temp-file
                    // path or an empty result.
                    string resolved = repo?.loadImageToTempFile(
                        (int)_vchCode, 2, InvoiceNumber) ?? "";
                    if (!string.IsNullOrEmpty(resolved))
                        VoucherImagePath = resolved;
                }
                catch
                {
                    // No image — control just stays blank.
                }
                return;
            }

            // File lookup: series image folder + voucher number.
            try
            {
                string inv = InvoiceNumber ?? "";
                string folder = _vchConfig?.VchImageFolderPath ?? "";
                if (!string.IsNullOrWhiteSpace(inv) && !string.IsNullOrWhiteSpace(folder))
                {
                    // The helper gets the folder and the voucher number, and a non-empty result
                    // becomes the displayed path.
                    string resolved = Controller.Helpers.ImageHelper.getVoucherImagePath(folder, inv);
                    if (!string.IsNullOrEmpty(resolved))
                        VoucherImagePath = resolved;
                }
            }
            catch
            {
                // No image — control just stays blank.
            }
        }

        /// <summary>
        /// Removes the voucher's image row when the voucher is deleted.
        /// No-op for the local provider.
        /// </summary>
        private void cascadeDeleteVoucherImage(long vchCode)
        {
            // Nothing is done for provider 1 or for a code of 0 or less.
            if (Controller.Constants.GlobalVars.provider == 1) return;
            if (vchCode <= 0) return;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                // Exceptions are swallowed, so image cleanup errors do not reach the caller's
                // delete flow.
                repo?.deleteImageFromDatabase((int)vchCode, 2);
            }
            catch
            {
                // A stale image row is cosmetic.
            }
        }

        /// <summary>
        /// After a voucher save, offers to save or overwrite the voucher
        /// image in the database — only when images and image saving are
        /// enabled, the series maintains voucher images and the provider
        /// is not local.
        /// </summary>
        private void runSaveTimeVoucherImageDbPromptSync(int p_vchCode)
        {
            // The settings are checked in order, and any one that is off ends the method without a
            // prompt.
            if (!CompSettings.EnableImagesInAccVch) return;
            if (!CompSettings.EnableAccVchImageSaving) return;
            if (_vchConfig == null || !_vchConfig.MaintainVchImageForSeries) return;
            if (GlobalVars.provider == 1) return;

            // An unsaved code of 0 or less skips the prompt.
            if (p_vchCode <= 0) return;
            bool exists;
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IImageRepository>();
                exists = repo?.imageExistsInDB(p_vchCode, 2) ?? false;
            }
            catch
            {
                return;
            }
            // An existing image switches both the question text and the popup input mode, giving 2
            // instead of 1.
            int inputMode = exists ? 2 : 1;
            string q = exists
                ? "Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? "
                : "Do you want to Save Voucher Image in Database? ";
            if (!PopupService.Instance.AskYesNoDefaultNo(q, "Save Images")) return;
            openUploadImagesPopupSync(p_vchCode, inputMode);
        }

        /// <summary>
        /// Open the <see cref="frmUploadImages"/> popup for the voucher image
        /// and wait until it closes.
        /// </summary>
        private void openUploadImagesPopupSync(int p_vchCode, int p_inputMode)
        {
            var popup = new frmUploadImages(true);
            popup.ViewModel.SetData(p_vchCode, 2, p_inputMode, 0);

            // A nested dispatcher frame blocks this method while the UI keeps processing messages,
            // so the caller continues only after the popup asks to close.
            var frame = new DispatcherFrame();
            // Ending the frame is posted at Background priority rather than done inline, so the
            // close work queued ahead of it runs first.
            EventHandler reqHandler = (_, __) => Dispatcher.CurrentDispatcher.BeginInvoke(
                new Action(() => frame.Continue = false),
                DispatcherPriority.Background);
            popup.ViewModel.RequestClose += reqHandler;

            try
            {
                PopupService.Instance.Show(popup);
                // PushFrame returns once the handler sets frame.Continue to false.
                Dispatcher.PushFrame(frame);
            }
            finally
            {
                // Unsubscribing in finally stops the handler from outliving this call, even when
                // Show or the frame throws.
                popup.ViewModel.RequestClose -= reqHandler;
            }
        }

        /// <summary>
        /// Generates the voucher PDF and uploads it to Google Drive after
        /// asking the user; the resulting link and name are stored on the voucher.
        /// </summary>
        private void handleGoogleDriveUpload(long vchCode)
        {
            string printError = null;
            try
            {
                // When the first lookup gives a PRID of 0, it is retried with the flag set to
                // true.
                int prid = CommonFnc.vchType2PRID(_vchType, false);
                if (prid == 0)
                    prid = CommonFnc.vchType2PRID(_vchType, true);

                string docName;
                // Journal and Contra use fixed names, and every other type uses the name of its
                // PRID.
                if (_vchType == VoucherConstants.JOURNAL)
                    docName = "Journal";
                else if (_vchType == VoucherConstants.CONTRA)
                    docName = "Contra";
                else
                    docName = CommonFnc.prid2Name(prid);

                // Without a voucher number, the question warns that numbering keeps documents
                // unique before asking again.
                string question = !string.IsNullOrWhiteSpace(InvoiceNumber)
                    ? "Do you want to upload " + docName + " on Google Drive ?"
                    : "Voucher Numbering is essential to maintain uniqueness of " + docName
                      + ". Do you still want to upload " + docName + " on Google Drive ?";
                if (!PopupService.Instance.AskYesNo(question, "Upload " + docName + " !!"))
                    return;

                // The full type name is joined to the trimmed number, and special characters are
                // then handled; for example, name "X" and number " 15 " give "X-15", while a blank
                // number gives just "X".
                string fileBase = CommonFnc.BlankStr(InvoiceNumber)
                    ? CommonFnc.vchType2FullName(_vchType, 0, false)
                    : CommonFnc.vchType2FullName(_vchType, 0, false) + "-" + InvoiceNumber.Trim();
                fileBase = GSTFunc.CheckSpecialCharacters(fileBase).Trim();

                string tempDir = CommonFnc.getTempPdfGenerationPath();
                // Outside provider 1 the company code is put first, so company 3 gives "3_X". The
                // ".pdf" extension goes into the request's output path, and it is appended to
                // pdfPath after generation so that the upload reads the same file.
                string pdfPath = GlobalVars.provider == 1
                    ? Path.Combine(tempDir, fileBase)
                    : Path.Combine(tempDir, GlobalVars.compCode + "_" + fileBase);

                var printingService = new PrintingService();
                bool printFlag = false;
                var vchRequest = new VchRequestDTO
                {
                    vchCode = (int)vchCode,
                    vchSeriesCode = _vchSeriesCode
                };
                // An empty DocFormatName falls back to "STANDARD".
                string formatName = CommonFnc.BlankStr(_vchConfig?.DocFormatName)
                    ? "STANDARD"
                    : _vchConfig.DocFormatName;
                var printRequest = new PrintingRequestDTO
                {
                    repId = (short)prid,
                    vchRequest = vchRequest,
                    formatName = formatName,
                    entity = EntityType.Account,
                    outputFilePath = pdfPath + ".pdf",
                    updateFileName = false,
                    printerConfig = printingService.getHardwareConfig()
                };
                printingService.generatePdf(ref printRequest, PrintOutputType.Pdf, ref printFlag, ref printError);
                pdfPath += ".pdf";
                string driveFileName = fileBase + ".pdf";

                // In the result tuple, Item1 is success, Item2 is the error text shown on failure
                // and Item3 is the link stored on the voucher.
                var upload = GoogleDriveService.Instance.uploadDocumentToDrive(pdfPath, driveFileName, null);
                if (upload.Item1)
                {
                    var invoiceRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                    // The link and the drive file name are saved through two separate repository
                    // calls, both keyed by the saved voucher code.
                    invoiceRepo.updateGoogleDriveDocLink(vchCode, upload.Item3);
                    invoiceRepo.updateGoogleDriveDocName(vchCode, driveFileName);
                    PopupService.Instance.ShowSuccess(
                        docName + " Uploaded !",
                        docName + " uploaded successfully on Google Drive.");
                }
                else
                {
                    PopupService.Instance.ShowError("Google Drive Upload", upload.Item2);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(
                    "Google Drive Upload",
                    "Error uploading to Google Drive: " + ex.Message);
            }
        }

        /// <summary>
        /// A Debit or Credit change recomputes the totals. An AccountName change reloads the party
        /// image from the row that changed, and other properties are ignored.
        /// </summary>
        private void Entry_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Debit" || e.PropertyName == "Credit")
            {
                calculateTotals();
                return;
            }
            if (e.PropertyName == "AccountName")
            {
                if (sender is AccEntryViewModel entry)
                    loadPartyImage(entry.AccountName);
            }
        }

        /// <summary>
        /// A null row passes the check, so no error is shown.
        /// </summary>
        private bool runAccEntryAccBalCheck(AccEntryViewModel entry)
        {
            if (entry == null)
                return false;
            return runAccEntryAccBalCheckByName(entry.AccountName);
        }

        /// <summary>
        /// Public entry point for callers outside this class; it runs the same check by name.
        /// </summary>
        public bool RunAccEntryAccBalCheckByName(string accountName)
        {
            return runAccEntryAccBalCheckByName(accountName);
        }

        /// <summary>
        /// Shows an error and returns true when the account's balance is
        /// frozen on the voucher date.
        /// </summary>
        private bool runAccEntryAccBalCheckByName(string accountName)
        {
            // Each of the guards below returns false and lets the row through: freezing switched
            // off, no voucher date, a blank name or an account code of 0 or less.
            if (!Controller.Constants.CompSettings.DataFreezed4Account)
                return false;
            if (!Date.HasValue)
                return false;
            if (string.IsNullOrWhiteSpace(accountName))
                return false;

            int accCode = _invoiceService.getAccountCode(accountName);
            if (accCode <= 0)
                return false;

            // When the balance is frozen on the voucher date, the reason is shown and true tells
            // the caller to reject the row.
            if (Controller.Services.FreezingService.IsAccountBalanceFrozen(accCode, Date.Value, out string frozenErr))
            {
                PopupService.Instance.ShowError("Invalid Data !", frozenErr);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, which is shown as a popup. rowNo is
        /// 1-based and counts every row, including empty ones.
        /// </summary>
        private bool validate()
        {
            if (string.IsNullOrWhiteSpace(SeriesName))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Series is required");
                return false;
            }
            if (!Date.HasValue)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Date is required");
                return false;
            }

            bool hasRow = false;
            int rowNo = 1;
            if (Entries == null || Entries.Count == 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Grid cannot be empty");
                return false;
            }
            foreach (var entry in Entries)
            {
                // Rows with neither an amount nor an account are skipped, while a row with an
                // amount but no account fails.
                bool hasAmount = entry.Debit > 0 || entry.Credit > 0;
                bool hasAccount = !string.IsNullOrWhiteSpace(entry.AccountName);
                if (hasAmount && !hasAccount)
                {
                    PopupService.Instance.ShowWarning("Validation Error",
                        string.Format("Row {0}: Account Name is required if Amount is entered.", rowNo));
                    return false;
                }
                if (hasAccount)
                {
                    if (string.IsNullOrWhiteSpace(entry.DC))
                    {
                        PopupService.Instance.ShowWarning("Validation Error",
                            string.Format("Row {0}: Please specify D/C.", rowNo));
                        return false;
                    }
                    // In a Contra voucher every row with an account must be flagged cash or bank
                    // through tmpIfCashBank.
                    if (_vchType == VoucherConstants.CONTRA && !entry.tmpIfCashBank)
                    {
                        PopupService.Instance.ShowError("Validation Error",
                            string.Format("Row {0}: Only Cash or Bank accounts are allowed in Contra Vouchers.", rowNo));
                        return false;
                    }
                    hasRow = true;
                }
                rowNo++;
            }
            // A grid made only of empty rows fails here.
            if (!hasRow)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter at least one transaction row.");
                return false;
            }
            // A difference of more than 0.01 between the totals fails; for example, debit 100.00
            // against credit 100.005 passes, but against 100.02 it fails.
            if (Math.Abs(TotalDebit - TotalCredit) > 0.01)
            {
                PopupService.Instance.ShowError("Validation Error",
                    string.Format("Total Debit ({0}) and Total Credit ({1}) must be equal!", TotalDebit, TotalCredit));
                return false;
            }
            // Balanced zero totals are rejected, for example rows that have accounts and D/C but
            // no amounts.
            if (TotalDebit == 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Voucher Amount cannot be Zero.");
                return false;
            }
            if (!validateSaving())
                return false;
            return true;
        }

        private bool validateSaving()
        {
            return true;
        }
    }
}
