/*
 * Holds the stock journal view model's voucher image actions, its save-time timing diagnostics and
 * a standalone popup-open timing log. The image actions use the image repository with type code 2
 * on the current voucher code: extract copies or re-encodes the stored file, delete removes the
 * database row and clears the view state, and the save-time prompt opens an upload popup that
 * blocks until a popup close is requested. A save is timed by calling SavePerfStart, then any
 * number of marks, then SavePerfEnd. Start and End share the stopwatch, the row list and the
 * save-scope caches, which End writes out as a summary and then clears. PopupOpenTimingLog keeps
 * per-popup counts and samples in static state under a lock and appends one line per open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Controller;
using Controller.Services;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public partial class frmStockJournalVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // ============================================================
        // Voucher Image helpers
        // ============================================================
        private void extractVoucherImage(Object parameter)
        {
            // The image must exist on disk now; a path left over from an earlier load whose file
            // is gone is refused here, before any dialog opens.
            if (string.IsNullOrEmpty(VoucherImagePath) || !System.IO.File.Exists(VoucherImagePath))
            {
                PopupService.Instance.ShowError("No Image !", "There is no image to extract.");
                return;
            }

            var lobjOpenFileDialog = new Microsoft.Win32.SaveFileDialog();
            lobjOpenFileDialog.Title = "Extract Image";
            lobjOpenFileDialog.Filter = "JPEG (*.jpg)|*.jpg|JPEG (*.jpeg)|*.jpeg|Bitmap (*.bmp)|*.bmp|DIB (*.dib)|*.dib|EMF (*.emf)|*.emf|GIF (*.gif)|*.gif|WMF (*.wmf)|*.wmf";

            if (lobjOpenFileDialog.ShowDialog() != true)
                return;

            try
            {
                // A path ending in "pdf" in any case is copied byte for byte, overwriting the
                // target. Any other file is decoded and written as BMP data, whatever extension
                // was picked in the dialog.
                if (VoucherImagePath.Length >= 3 && string.Equals(VoucherImagePath.Substring(VoucherImagePath.Length - 3), "Pdf", StringComparison.OrdinalIgnoreCase))
                {
                    System.IO.File.Copy(VoucherImagePath, lobjOpenFileDialog.FileName, true);
                }
                else
                {
                    var image = new System.Windows.Media.Imaging.BitmapImage();
                    image.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the source file is not held
                    // open afterwards. IgnoreImageCache makes WPF read the current file rather
                    // than an earlier cached copy of the same URI.
                    image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    image.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                    image.UriSource = new Uri(VoucherImagePath, UriKind.Absolute);
                    image.EndInit();
                    // Freezing makes the bitmap read-only, so the encoder frame can be built from
                    // it.
                    image.Freeze();

                    var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                    encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(image));

                    // Create truncates an existing target file, so only the encoded data remains.
                    using (var stream = System.IO.File.Create(lobjOpenFileDialog.FileName))
                    {
                        encoder.Save(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures in both the copy and the encode paths end up here and are shown, not
                // rethrown.
                PopupService.Instance.ShowError("Could not Extract Image !", ex.Message);
            }
        }

        private void deleteVoucherImage(Object parameter)
        {
            // The default answer is No, so dismissing the prompt keeps the image.
            if (!PopupService.Instance.AskYesNoDefaultNo("Do you want to Delete voucher Image ? ", "Delete Images"))
                return;

            try
            {
                // Delete DB row only; the image file on disk is left untouched.
                ServiceRegistry.Resolve<IImageRepository>()?.deleteImageFromDatabase((int)_vchCode, (short)2);

                // The path is cleared and the in-DB flag reset, so the three image commands can
                // re-query their CanExecute and reflect that no image remains.
                VoucherImagePath = "";
                _isVoucherImageInDb = false;
                EnlargeVoucherImageCommand?.RaiseCanExecuteChanged();
                ExtractVoucherImageCommand?.RaiseCanExecuteChanged();
                DeleteVoucherImageCommand?.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Could not Delete Image !", ex.Message);
            }
        }

        internal void runSaveTimeVoucherImageDbPromptSync(int p_vchCode)
        {
            // Every gate must pass: both company image settings, a series config with voucher
            // images enabled, a provider value other than 1 and a positive voucher code. Otherwise
            // the method returns without prompting.
            if (!CompSettings.EnableImagesInInvVch) return;
            if (!CompSettings.EnableInvVchImageSaving) return;
            if (m_udtVchConfig == null || !m_udtVchConfig.MaintainVchImageForSeries) return;
            if (GlobalVars.provider == 1) return;
            if (p_vchCode <= 0) return;

            bool lblnVchImageInDB;
            try
            {
                // If the repository cannot be resolved, the null-conditional makes the comparison
                // false, so the voucher is treated as having no image. A thrown exception skips
                // the prompt entirely.
                lblnVchImageInDB = ServiceRegistry.Resolve<IImageRepository>()?.imageExistsInDB(p_vchCode, 2) == true;
            }
            catch
            {
                return;
            }

            // Input mode 2 is passed when an image already exists and mode 1 otherwise, and the
            // prompt text matches that choice.
            int lintInputMode = lblnVchImageInDB ? 2 : 1;
            var lstrPromptVch = lblnVchImageInDB
                ? "Image Exist in Voucher. Do you want to Overwrite Voucher Image in Database? "
                : "Do you want to Save Voucher Image in Database? ";
            if (!PopupService.Instance.AskYesNoDefaultNo(lstrPromptVch, "Save Images"))
                return;

            // This call does not return until the upload popup signals close, so the save flow
            // waits for the upload.
            openUploadImagesPopupSync(p_vchCode, lintInputMode);
        }

        private void openUploadImagesPopupSync(int p_vchCode, int p_inputMode)
        {
            var lfrmUpload = new Presentation.Views.frmUploadImages(true);
            // The third argument forwards the caller's input mode; the 2 matches the image type
            // code used by the repository calls in this file.
            lfrmUpload.ViewModel.SetData(p_vchCode, 2, p_inputMode, 0);
            var lfrm = new System.Windows.Threading.DispatcherFrame();
            EventHandler lobjHandler = null;
            lobjHandler = (s, e) =>
            {
                // Continue is cleared through BeginInvoke at Background priority, so the nested
                // frame only ends after higher-priority work already queued, such as the close
                // itself, has run.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    lfrm.Continue = false;
                }), System.Windows.Threading.DispatcherPriority.Background);
            };
            PopupService.Instance.PopupCloseRequested += lobjHandler;
            try
            {
                PopupService.Instance.Show(lfrmUpload);
                // PushFrame runs a nested message loop here, keeping the UI responsive while this
                // call blocks until lfrm.Continue becomes false.
                System.Windows.Threading.Dispatcher.PushFrame(lfrm);
            }
            finally
            {
                // The handler is detached even if Show or the nested loop throws, so later close
                // requests cannot touch this finished frame.
                PopupService.Instance.PopupCloseRequested -= lobjHandler;
            }
        }

        public void refreshImageTilesAfterLoad()
        {
            loadVoucherImage();

            string lstrItemCode = "";
            // The item image tile uses the first generated item's ItemName. With no generated
            // items, or a null first entry or null name, an empty string is passed.
            if (ItemsGenerated != null && ItemsGenerated.Count > 0 && ItemsGenerated[0] != null)
                lstrItemCode = ItemsGenerated[0].ItemName ?? "";
            loadItemImage(lstrItemCode);

            // These visibility properties are raised by name so that bindings re-read them after
            // both loads have run.
            raisePropertyChanged("IsItemImageControlVisible");
            raisePropertyChanged("IsVoucherImageControlVisible");
            raisePropertyChanged("IsVoucherImageMenuAvailable");
        }

        /// <summary>
        /// Removes this voucher's image rows from the database. Desktop-only.
        /// </summary>
        private void cascadeDeleteVoucherImage(long vchCode)
        {
            // A provider value of 1 and non-positive codes are skipped without a repository call.
            if (GlobalVars.provider == 1) return;
            if (vchCode <= 0) return;
            try
            {
                // The long code is cast to int, as the repository takes an int voucher code.
                ServiceRegistry.Resolve<IImageRepository>()?.deleteImageFromDatabase((int)vchCode, (short)2);
            }
            catch
            {
                // Image cleanup failure must not fail the voucher delete.
            }
        }

        /// <summary>
        /// Static, so every instance of the view model shares the lock around appends to
        /// STK_LOG_PATH.
        /// </summary>
        private static readonly object _stkLogGate = new object();

        public class StockJournalLabels : INotifyPropertyChanged
        {
            private string _pageTitle = string.Empty;
            public string PageTitle
            {
                get => _pageTitle;
                set
                {
                    // An equal value raises no PropertyChanged event, so rebinding the same title
                    // causes no UI update.
                    if (_pageTitle == value) return;
                    _pageTitle = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PageTitle)));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        // Stock Journal input mode 1 = Repeat: reset the form for the next entry,
        // otherwise close it.
        private void afterSaveRepeatOrClose()
        {
            // A quit-after-saving request overrides repeat mode and closes the form.
            if (_inputMode == 1 && !_quitAfterSaving)
            {
                updateRepeatVars();
                reInitVars();
                RequestFormOpenFocus?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }

        public string UserDetailsText
        {
            get { return _userDetailsText; }
            set { _userDetailsText = value; raisePropertyChanged(nameof(UserDetailsText)); }
        }

        public bool IsUserDetailsVisible
        {
            get { return _isUserDetailsVisible; }
            set { _isUserDetailsVisible = value; raisePropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        /// <summary>
        /// The members have their default numbering from 0 in the order shown.
        /// </summary>
        public enum AfterSaveActionType : int { PrintInvVch, UploadToGoogleDrive, PrintDoc, PrintItemBarcode, CreateBarcodeFormat }
        /// <summary>
        /// User marks time spent waiting on the user, which the summary counts apart from machine
        /// work.
        /// </summary>
        private struct SavePerfRow { public string Label; public long Delta; public bool User; }

        private void updateUserDetailsLabel(Controller.DTOs.InvoiceDTO dto)
        {
            // In input mode 1 the label is always empty, which also hides it through
            // IsUserDetailsVisible.
            string lstrDetails = _inputMode == 1 ? ""
                : Presentation.Helpers.StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, true);
            UserDetailsText = lstrDetails;
            IsUserDetailsVisible = !string.IsNullOrEmpty(lstrDetails);
        }

        // ---------------- SAVE PERFORMANCE DIAGNOSTIC ----------------
        // The stopwatch is restarted at the start of the save; each SavePerfMark(label)
        // records the delta since the previous mark as well as total elapsed. At the end,
        // a summary table is written to the deep log AND to our own file (STK_LOG_PATH).
        // ---------------------------------------------------------------

        private void SavePerfStart()
        {
            // The last-mark baseline is reset together with the stopwatch, so the first mark's
            // delta equals its total elapsed time.
            _savePerfSw.Restart();
            _savePerfLastMs = 0;
            _savePerfRows.Clear();
            _saveScopeBoolCache.Clear();
            _saveScopeAcctCache.Clear();
            // Both helpers open their save scopes here, and endSaveScopes clears them when
            // SavePerfEnd finishes.
            Controller.Services.WarningAlarmService.beginSaveScope();
            Controller.Helpers.MasterHelper.beginSaveScope();
            Controller.Registry.DeepLog.Write("[STK-SAVE] ===================== Stock Journal saveRec() start =====================");
        }

        internal void PerfSubMark(string label, bool userWait = false)
        {
            SavePerfMark(label, userWait);
        }

        private void SavePerfMark(string label, bool userWait = false)
        {
            long elapsed = _savePerfSw.ElapsedMilliseconds;
            // The delta is measured from the previous mark, for example marks at 120 ms and 450 ms
            // record 120 and 330.
            long delta = elapsed - _savePerfLastMs;
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = delta, User = userWait });
            Controller.Registry.DeepLog.Write(string.Format("[STK-SAVE] {0} +{1} ms   (total {2} ms)", (label ?? "").PadRight(42), delta.ToString().PadLeft(5), elapsed));
            _savePerfLastMs = elapsed;
        }

        private void SavePerfMarkExplicit(string label, long explicitDeltaMs, bool userWait = false)
        {
            // The caller's delta is stored as given, and the baseline moves to now. With an
            // explicit 2000 ms at 2100 ms elapsed, a mark at 2300 ms records only 200.
            _savePerfRows.Add(new SavePerfRow { Label = label ?? "", Delta = explicitDeltaMs, User = userWait });
            _savePerfLastMs = _savePerfSw.ElapsedMilliseconds;
            Controller.Registry.DeepLog.Write("[STK-SAVE] " + (label ?? "").PadRight(42) + " +" + explicitDeltaMs.ToString().PadLeft(5) + " ms   (explicit)");
        }

        private void SavePerfEnd(bool success = true)
        {
            // With no rows it returns before stopping the stopwatch or ending the save scopes.
            if (_savePerfRows.Count == 0) return;
            long total = 0, userTotal = 0;
            // The total is the sum of recorded deltas rather than the stopwatch reading, so
            // explicit deltas count as given.
            foreach (var r in _savePerfRows) { total += r.Delta; if (r.User) userTotal += r.Delta; }
            long machineTotal = total - userTotal;

            string compName = "";
            try { compName = Controller.Constants.GlobalVars.compName ?? ""; } catch { }
            string vchNo = string.IsNullOrWhiteSpace(VchNumber) ? "<unassigned>" : VchNumber;
            string vchTypeName = "";
            try { vchTypeName = Controller.Helpers.VchHelper.getVchNameFromVchType(_vchType) ?? ""; } catch { }

            var summary = new System.Text.StringBuilder();
            summary.AppendLine("[STK-SAVE] --------------------- clean summary: each functionality ---------------------");
            summary.AppendLine("[STK-SAVE]   Form: Stock-Journal   Company: " + compName + "   VchType: " + vchTypeName + "   VchNo: " + vchNo);
            summary.AppendLine("[STK-SAVE]   Result: " + (success ? "SAVED" : "FAILED"));
            foreach (var r in _savePerfRows)
            {
                // Each row's share of that total, for example 330 of 450 ms is 73.3 percent. A
                // zero total shows 0 for every row.
                double pct = total > 0 ? r.Delta * 100d / total : 0d;
                string kind = r.User ? "USER  (think-time, not save cost)" : "machine";
                summary.AppendLine(string.Format("[STK-SAVE]   {0} {1} ms  {2,5:N1}%  {3}", r.Label.Trim().PadRight(46), r.Delta.ToString().PadLeft(7), pct, kind));
            }
            summary.AppendLine("[STK-SAVE] -----------------------------------------------------------------------------");
            summary.AppendLine("[STK-SAVE]   " + "MACHINE work (real save cost)".PadRight(46) + " " + machineTotal.ToString().PadLeft(7) + " ms");
            summary.AppendLine("[STK-SAVE]   " + "USER / dialog wait (excluded from save cost)".PadRight(46) + " " + userTotal.ToString().PadLeft(7) + " ms");
            summary.AppendLine("[STK-SAVE]   " + "TOTAL".PadRight(46) + " " + total.ToString().PadLeft(7) + " ms");
            summary.AppendLine("[STK-SAVE] =============================================================================");
            string block = summary.ToString();
            Controller.Registry.DeepLog.Write(block);
            // The same block goes to the deep log and to the stock journal file.
            StkLogWriteRaw(block);

            _savePerfRows.Clear();
            _savePerfSw.Stop();
            endSaveScopes();
        }

        private static void StkLogWriteRaw(string block)
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists. Any IO failure in
                // this method is swallowed, so logging cannot break a save.
                Directory.CreateDirectory(STK_LOG_DIR);
                lock (_stkLogGate)
                {
                    File.AppendAllText(STK_LOG_PATH, block + Environment.NewLine);
                }
            }
            catch { }
        }

        /// <summary>
        /// Clears the save-scoped caches once the save report is done.
        /// </summary>
        private void endSaveScopes()
        {
            try
            {
                // The local caches are cleared first, then both helper scopes; an exception from
                // any of them is swallowed.
                _saveScopeBoolCache.Clear();
                _saveScopeAcctCache.Clear();
                Controller.Services.WarningAlarmService.clearSaveScopeCache();
                Controller.Helpers.MasterHelper.clearSaveScope();
            }
            catch { }
        }
    }

    /// <summary>
    /// Dev-only helper that appends a per-popup open cost to
    /// <c>PopupOpenTiming.log</c>, with a running count/avg/max per popup name.
    /// Every WRITE is wrapped in its own try/catch so a file hiccup can never reach the
    /// popup.
    /// </summary>
    internal static class PopupOpenTimingLog
    {
        private const string LOG_DIR = @"C:\SyteRia";
        private const string LOG_FILE = "PopupOpenTiming.log";

        private static readonly object _gate = new object();
        private static readonly string _path = System.IO.Path.Combine(LOG_DIR, LOG_FILE);
        /// <summary>
        /// Counts every recorded open across all popup names, so the numbering shows global order.
        /// </summary>
        private static int _openCount = 0;                 // all popups, chronological order
        /// <summary>
        /// Each popup name keeps every elapsed sample ever recorded, from which its count, average
        /// and max are recomputed.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<long>> _byPopup
            = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<long>>();

        static PopupOpenTimingLog()
        {
            try { System.IO.Directory.CreateDirectory(LOG_DIR); }
            catch { /* dev logging: a missing dir just disables the write */ }
        }

        /// <summary>Path of the log file (created on first write).</summary>
        public static string LogPath { get { return _path; } }

        /// <summary>
        /// Append one open line and keep a running avg/max/count per popup name:
        /// the file shows every open together with a per-popup summary.
        /// </summary>
        public static void Record(string popupName, long elapsedMs)
        {
            // Null or empty names are grouped together under one fallback name.
            popupName = string.IsNullOrEmpty(popupName) ? "UnknownPopup" : popupName;
            int opens, popOpens;
            long popMax, popAvg;
            lock (_gate)
            {
                // The counter update and the sample statistics are taken under one lock, so the
                // numbers in a line are consistent with each other.
                opens = ++_openCount;
                System.Collections.Generic.List<long> samples;
                if (!_byPopup.TryGetValue(popupName, out samples)) { samples = new System.Collections.Generic.List<long> { }; _byPopup[popupName] = samples; }
                samples.Add(elapsedMs);
                popOpens = samples.Count;
                popMax = 0;
                long popSum = 0;
                for (int i = 0; i < samples.Count; i++) { popSum += samples[i]; if (samples[i] > popMax) popMax = samples[i]; }
                // The average uses integer division, so samples of 10 and 15 ms give 12 ms.
                popAvg = popSum / samples.Count;
            }
            try
            {
                var line = DateTime.Now.ToString("HH:mm:ss.fff") + "  OPEN #" + opens.ToString().PadLeft(3) + "  " + popupName.PadRight(34) + "  = " + elapsedMs.ToString().PadLeft(6) + " ms   (this popup: opens=" + popOpens + ", avg=" + popAvg + "ms, max=" + popMax + "ms)" + Environment.NewLine;
                // The file write takes the lock again, apart from the statistics, and a failed
                // write leaves the counts already updated.
                lock (_gate) { System.IO.File.AppendAllText(_path, line); }
            }
            catch { /* dev logging must never reach the popup */ }
        }
    }
}
