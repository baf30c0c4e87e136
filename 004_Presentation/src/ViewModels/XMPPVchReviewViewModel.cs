/*
 * Drives the temporary voucher review window. It loads reconcile vouchers with temporary or auto
 * numbering into VoucherEntries and proposes final numbers. On Accept it reconciles each row in
 * order. Loading is deferred to the dispatcher after construction, and it starts Accept on its own
 * when CompSettings.AutoDownloadCSVch is set. Accept checks for pending vouchers, a reconcile flag
 * held elsewhere, row validity and internet, then takes the shared reconcile lock before Phase 1
 * saves rows one by one and Phase 2 uploads and reports completion. _processing, exposed as
 * IsBusy, blocks reload, close and a second Accept while a run is active, and every exit path
 * closes the view by raising CloseRequested.
 */
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Microsoft.CSharp.RuntimeBinder;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public partial class frmXMPPVchReviewViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region private fields

        // Message guard
        private bool _isShowingMessage;

        //ApplyAutoAdjustment Fields
        private string _applyAutoAdjustment = string.Empty;

        //Processes Fields
        private bool _processing;
        /// <summary>
        /// Set on the first deferred load so the automatic Accept started by
        /// CompSettings.AutoDownloadCSVch runs at most once per view model.
        /// </summary>
        private bool _autoDownloaded;
        /// <summary>
        /// Cache key for getAutoProposedVchNo. The last number is re-read only the first time a
        /// series is met in a load.
        /// </summary>
        private long _vchSeriesCode;
        /// <summary>
        /// Last number proposed for the series held in _vchSeriesCode; it grows by one for each
        /// further row of that series.
        /// </summary>
        private long _autoVchNo;
        /// <summary>
        /// Numbering settings for the current series, fetched on each series change; when null,
        /// every proposal for that series comes back empty.
        /// </summary>
        private VoucherNumberingDTO _vchNumData;
        /// <summary>
        /// Maps a series code to the last number proposed for it in this load, so a series that
        /// returns after another continues instead of re-reading the database. Cleared by loadVch.
        /// </summary>
        private readonly Dictionary<long, long> _lastAutoVchNoBySeries = new Dictionary<long, long>();
        /// <summary>
        /// Set by RequestAbort and read at the start of each Phase 1 row, so an abort never
        /// interrupts the row already being reconciled.
        /// </summary>
        private bool _abortRequested;
        /// <summary>
        /// Guards DownloadAndReloadVouchers against re-entry while its download and reload are
        /// running.
        /// </summary>
        private bool _refreshing;
        /// <summary>
        /// The wrapper handler installed by SetOnClose, kept so a later call can unsubscribe it
        /// before adding a new one.
        /// </summary>
        private EventHandler _externalOnClose;

        #endregion private fields

        #region Common Fields

        public event PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compares with object.Equals; when the value is unchanged nothing is stored, no
        /// PropertyChanged is raised and false is returned.
        /// </summary>
        protected bool setProperty<T>(ref T backingField, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(backingField, value)) return false;

            backingField = value;
            onPropertyChanged(propertyName);

            return true;
        }

        public string Error => null;

        /// <summary>
        /// Every column, ApplyAutoAdjustment included, yields null, so bindings that read
        /// IDataErrorInfo never show an error from this view model.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ApplyAutoAdjustment":
                        break;
                    default: return null;
                }
                return null;
            }
        }
        #endregion Common Fields

        #region Top Menu

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region ApplyAutoAdjustment Fields

        /// <summary>
        /// Set by the view; called with the name of a control to focus, here the review grid after
        /// a validation or save error.
        /// </summary>
        public Action<string> RequestFocusField { get; set; }

        #endregion ApplyAutoAdjustment Fields

        #region Voucher Entries

        public ObservableCollection<VchReviewItem> VoucherEntries { get; set; }

        public string ApplyAutoAdjustment
        {
            get => _applyAutoAdjustment;
            set => setProperty(ref _applyAutoAdjustment, value);
        }

        /// <summary>
        /// Shares _processing with the guards in ReloadVouchers, quitRec, saveRecAsync and
        /// RequestAbort, so a binding to it shows exactly when those are blocked.
        /// </summary>
        public bool IsBusy
        {
            get => _processing;
            private set => setProperty(ref _processing, value);
        }

        /// <summary>
        /// Set true on paths that already show their own message before closing, so the view can
        /// skip a close prompt; nothing resets it to false.
        /// </summary>
        public bool ReviewSuccess { get; private set; }

        #endregion Voucher Entries

        #region Events

        public event EventHandler CloseRequested;

        #endregion Events

        #region Commands

        public ICommand SkipCommand { get; set; }
        public ICommand AcceptCommand { get; set; }

        #endregion Commands

        #region Constructor and Dispose

        private readonly SameSeriesReconcileService _reconcileService = new SameSeriesReconcileService();
        private readonly TranServices _tranServices = new TranServices();

        public frmXMPPVchReviewViewModel()
        {
            // Wire commands
            SkipCommand = new RelayCommand(skip);
            // AsyncRelayCommand lets the view await the whole review; saveRecAsync guards itself
            // against a second run through _processing.
            AcceptCommand = new AsyncRelayCommand(saveRecAsync);

            #region Top menu 

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Temporary Voucher Entry",

                    UsedForListing = false,

                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = SkipCommand
                }
            };

            #endregion

            ApplyAutoAdjustment = "N";

            VoucherEntries = new ObservableCollection<VchReviewItem>();

            // Loading waits for Loaded priority so it runs after the window is built; without
            // Application.Current nothing is loaded here. With auto download on, Accept starts
            // straight after the load and its task is not awaited; saveRecAsync reports its own
            // failures through popups.
            Application.Current?.Dispatcher.BeginInvoke((Action)(() =>
            {
                loadVch();
                if (CompSettings.AutoDownloadCSVch && !_autoDownloaded)
                {
                    _autoDownloaded = true;
                    _ = saveRecAsync();
                }
            }), DispatcherPriority.Loaded);
        }

        private void skip(object obj)
        {
            quitRec();
        }

        /// <summary>
        /// Ignored while a review runs, since loadVch clears VoucherEntries, which Phase 1 is
        /// indexing row by row.
        /// </summary>
        public void ReloadVouchers()
        {
            if (_processing)
                return;
            loadVch();
        }

        /// <summary>
        /// Download pending vouchers (mobile -> BWS) and then reload the
        /// Temporary Voucher grid so both the count and the rows show the
        /// newly downloaded vouchers without any manual action by the user.
        /// </summary>
        public void DownloadAndReloadVouchers()
        {
            if (_processing || _refreshing)
                return;

            // _refreshing is cleared in finally so a failed reload still allows the next refresh.
            _refreshing = true;
            try
            {
                try
                {
                    new OtherServicesExt().DownloadMobileDataForReconcile();
                }
                catch
                {
                    // Download is best-effort; always reload what is local.
                }
                loadVch();
            }
            finally
            {
                _refreshing = false;
            }
        }

        /// <summary>
        /// Replaces any earlier close callback. The wrapper removes itself and clears
        /// _externalOnClose before calling onClose, so each callback runs at most once even if
        /// CloseRequested fires again; passing null just removes the old one.
        /// </summary>
        public void SetOnClose(Action onClose)
        {
            if (_externalOnClose != null)
            {
                CloseRequested -= _externalOnClose;
                _externalOnClose = null;
            }
            if (onClose != null)
            {
                // h is declared before the lambda is assigned so the lambda can refer to itself
                // when unsubscribing.
                EventHandler h = null;
                h = (s, e) =>
                {
                    CloseRequested -= h;
                    _externalOnClose = null;
                    onClose();
                };
                _externalOnClose = h;
                CloseRequested += h;
            }
        }

        private void quitRec()
        {
            if (_processing)
                return;
            // Skip and Back do nothing while a review is running.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Rebuilds the grid from the reconcile service. Rows of any numbering type other than
        /// TEMPORARY or AUTO are left out and use no serial, so SN runs 1, 2, 3 over shown rows
        /// only. Any exception shows an error and closes the window.
        /// </summary>
        private void loadVch()
        {
            try
            {
                VoucherEntries.Clear();

                // Clearing the proposal cache makes each load re-read the last permanent number of
                // every series instead of continuing from an earlier load.
                _vchSeriesCode = 0;
                _autoVchNo = 0;
                _vchNumData = null;
                _lastAutoVchNoBySeries.Clear();


                List<VchReconDTO> list;
                string errorMsg;
                // A failed load with a blank message returns silently and leaves the grid empty; a
                // non-blank message is shown and then closes the window.
                if (!_reconcileService.LoadReconsileVouchers(out list, out errorMsg))
                {
                    if (!string.IsNullOrWhiteSpace(errorMsg))
                        showError(errorMsg, "Cannot Proceed!", closeAfter: true);
                    return;
                }

                int sn = 0;
                foreach (var r in list)
                {
                    if (r.NumberingType == CommonConstants.ReconcileNumType.TEMPORARY ||
                        r.NumberingType == CommonConstants.ReconcileNumType.AUTO)
                    {
                        sn++;
                        string tempVchNo = (r.Vchno ?? "").Trim();
                        string source = r.SourceDet ?? "";
                        string vchTypeName = _tranServices.VchType2ShortName(r.VchType) ?? "";
                        string series = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(r.VchSeriesCode)) ?? "";
                        string party = MasterHelper.masterCode2NameIfExist(r.PartyCode) ?? "";
                        string amount = CommonFnc.FormatNum(r.TotalAmt, 16,CompSettings.CurDecimal, true);
                        string ts = r.CreationDateTime ?? "";

                        string proposed;
                        bool editable;
                        // TEMPORARY rows start with an empty, editable proposal the user must fill
                        // in; AUTO rows get a generated number that cannot be edited.
                        if (r.NumberingType == CommonConstants.ReconcileNumType.TEMPORARY)
                        {
                            proposed = "";
                            editable = true;
                        }
                        else
                        {
                            proposed = getAutoProposedVchNo(r);
                            editable = false;
                        }

                        // OldVchNo keeps the temporary number as loaded, and Phase 1 passes it to
                        // ReconcileVch with the new number. Temporary numbers starting with
                        // Temp-D/ or Temp-M/, in any letter case, are flagged for highlighting.
                        var item = new VchReviewItem
                        {
                            SN = sn.ToString(),
                            Source = source,
                            VchType = vchTypeName,
                            Series = series,
                            Party = party,
                            Amount = amount,
                            TimeStamp = ts,
                            TempVchNo = tempVchNo,
                            ProposedVchNo = proposed,
                            NumberingType = r.NumberingType,
                            VchTypeCode = r.VchType,
                            VchSeriesCode = r.VchSeriesCode,
                            OldVchNo = tempVchNo,
                            IsProposedEditable = editable,
                            IsTempHighlighted = tempVchNo.StartsWith("Temp-D/", StringComparison.OrdinalIgnoreCase)
                                             || tempVchNo.StartsWith("Temp-M/", StringComparison.OrdinalIgnoreCase),
                            SourceVchData = r
                        };

                        VoucherEntries.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                showError(ex.Message, "Cannot Proceed!", closeAfter: true);
            }
        }

        /// <summary>
        /// Proposes sequential numbers within a series. The last permanent number is fetched the
        /// first time a series is met, and later rows of the same series increment it. Example: last
        /// permanent 41 gives 42, 43, 44 for three consecutive rows. A series that reappears after
        /// another series continues from its last proposed number. Any failure yields an empty
        /// proposal.
        /// </summary>
        private string getAutoProposedVchNo(VchReconDTO row)
        {
            try
            {
                // A series change from the previous row starts a new run: resume from the cached
                // last proposal if this series was met earlier in the load, else read the last
                // permanent number. Example: rows of series 5 (last 41), 5, 8, 5 give 42, 43,
                // series 8's own next number, then 44.
                if (_vchSeriesCode != row.VchSeriesCode)
                {
                    _vchSeriesCode = row.VchSeriesCode;
                    // last permanent AutoVchNo for the series, +1
                    if (_lastAutoVchNoBySeries.TryGetValue(row.VchSeriesCode, out long lastAutoNo))
                        _autoVchNo = lastAutoNo + 1;
                    else
                        _autoVchNo = _reconcileService.GetLastPermanentAutoVchNo(row.VchSeriesCode, row.VchType) + 1;
                    // Numbering settings are reloaded on every series change, including a return
                    // to a cached series; the series code is narrowed to int for this call.
                    _vchNumData = VchHelper.getVchNumInfoData((int)row.VchSeriesCode);
                }
                else
                {
                    _autoVchNo++;
                }
                // The counter is recorded even when no number can be formatted below, so the next
                // row of the series still moves on by one.
                _lastAutoVchNoBySeries[row.VchSeriesCode] = _autoVchNo;

                if (_vchNumData == null)
                    return string.Empty;

                string proposed = "";
                // row.AutoVchNo is set only after a number is generated, so a row whose series has
                // no numbering data keeps whatever AutoVchNo it had.
                VchHelper.GenerateAutoVchNumber(_vchNumData, ref proposed, DateTime.Today, _autoVchNo);
                row.AutoVchNo = _autoVchNo;

                return proposed ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the whole review and returns at once while busy or when the grid is empty. The
        /// checks run in a set order, each returning before any lock is taken: nothing pending,
        /// reconcile flag already set, invalid rows, no internet. reconFlagTaken turns true only
        /// once the lock is held, which tells finally to release it.
        /// </summary>
        private async Task saveRecAsync()
        {
            if (_processing || VoucherEntries.Count == 0)
                return;

            IsBusy = true;
            _abortRequested = false;

            // phase2Done is set when a row fails to save; it then keeps Phase 2 and the abort
            // cleanup from running.
            bool reconFlagTaken = false;
            bool phase2Done = false;
            string flagError = null;

            try
            {
                #region Check if any voucher is still pending in BWS

                // When no voucher is pending, the review was completed elsewhere, so the window
                // closes after the message without taking any flag.
                if (!new OtherServicesExt().IsAnyVchToReconcile(0))
                {
                    ReviewSuccess = true; // prevent close prompt on window navigation
                    IsBusy = false;

                    PopupService.Instance.ShowInfo(
                        title: "Vouchers already reviewed!",
                        message: "The review has already been completed in another system.",
                        onClose: () =>
                        {
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                        });
                    return;
                }

                #endregion Check if any voucher is still pending in BWS

                #region Check if vch reconcile flag is already set (Another user may be processing from another system / connection)

                // Errors while reading the flag are swallowed and the review carries on to
                // validation.
                try
                {
                    IMasterServiceRepository masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>(); 
                    if (masterRepo != null && masterRepo.getVchReconcileFlag())
                    {
                        ReviewSuccess = true; // prevent close prompt on window navigation
                        IsBusy = false;

                        PopupService.Instance.ShowInfo(
                            title: "Review in Process!",
                            message: "Voucher Review is currently in progress from another system.",
                            onClose: () =>
                            {
                                CloseRequested?.Invoke(this, EventArgs.Empty);
                            });
                        return;
                    }
                }
                catch { }

                #endregion Check if vch reconcile flag is already set

                #region Validation entry in rows (Checking empty and duplicate vch no.s)
                // Validation runs before the internet check and before any flag is set, so a bad
                // row leaves nothing to undo.
                if (!validEntry(out int errorRow, out string errorMsg))
                {
                    PopupService.Instance.ShowWarning("Validation Error", errorMsg, null);

                    if (errorRow > 0 && errorRow <= VoucherEntries.Count)
                        RequestFocusField?.Invoke("DgVchReview");

                    IsBusy = false;
                    return;
                }
                #endregion Validation entry in rows

                #region Internet Required for start review process
                var isNetOk = await BWSService.Instance.isInternetAvailable();
                if (!isNetOk)
                {
                    PopupService.Instance.ShowError("Cannot Proceed !", "Internet Connection is not available. Please connect your machine to the internet.");

                    IsBusy = false;


                    return;
                }
                #endregion Internet Required for start review process

                #region Setting master flag to make it busy

                IMasterServiceRepository mr = ServiceRegistry.Resolve<IMasterServiceRepository>();
                // A missing repository or a failed tryAcquireVchReconcileLock is treated as
                // another system holding the review, and the window closes after the message.
                if (mr == null || !mr.tryAcquireVchReconcileLock())
                {
                    ReviewSuccess = true; // prevent close prompt on window navigation
                    IsBusy = false;

                    PopupService.Instance.ShowInfo(
                        title: "Review in Process!",
                        message: "Voucher Review is currently in progress from another system.",
                        onClose: () =>
                        {
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                        });
                    return;
                }

                reconFlagTaken = true;
                // The flag update result is ignored here; reconFlagTaken is already true, so
                // finally tries to clear the flag either way.
                try { _reconcileService.UpdateVchReconsileFlag(true, ref flagError); } catch { }

                try
                {
                    // The boolean literal depends on the database: SQL gets 1, the other back end
                    // gets True. Tran1 rows whose VchCode has B2 set in VchOtherInfo get AutoVchNo
                    // reset to 0 before Phase 1, and any failure is ignored.
                    string _isSql = BusyObj.isSqlDb ? "1" : "True";
                    BusyObj.os.ExecuteQuery($"UPDATE Tran1 Set AutoVchNo = 0 WHERE VchCode IN (SELECT VchCode From VchOtherInfo Where B2 = {_isSql})");
                }
                catch { }

                #endregion Setting master flag to make it busy

                #region Phase 1 — Checking/Enter Final Voucher Numbers
                int total = VoucherEntries.Count;
                int processed = 0;
                PopupService.Instance.ShowBusyOverlay("Review in progress...",$"Reviewing 1 of {total}...",true);

                for (int i = 1; i <= total; i++)
                {
                    if (_abortRequested)
                        break;

                    string statusText = $"Reviewing {i} of {total}";
                    PopupService.Instance.UpdateBusyOverlayStatus(statusText);
                    // Yielding at background priority lets the overlay repaint and lets
                    // RequestAbort run between rows.
                    await Dispatcher.Yield(DispatcherPriority.Background);

                    var row = VoucherEntries[i - 1];
                    string newVchNo = (row.ProposedVchNo ?? string.Empty).Trim();
                    string oldVchNo = row.OldVchNo ?? string.Empty;

                    // For TEMPORARY rows the trimmed number the user entered goes into the DTO
                    // before reconciling; AUTO rows keep the DTO as loaded, with AutoVchNo set
                    // when the number was proposed.
                    if (row.NumberingType == CommonConstants.ReconcileNumType.TEMPORARY
                        && row.SourceVchData != null)
                    {
                        row.SourceVchData.Vchno = newVchNo;
                    }

                    bool saved = false;
                    string finalVchNo = "";
                    string reconcileError = "";

                    const int ReconcileMaxAttempts = 3;

                    // Up to three tries per row, 150 ms apart, but only while the error text
                    // contains "without first beginning a transaction"; success, an empty error or
                    // any other error stops at once. Example: that error twice, then success,
                    // saves on the third try.
                    for (int attempt = 1; attempt <= ReconcileMaxAttempts; attempt++)
                    {
                        reconcileError = string.Empty;
                        try
                        {
                            saved = _reconcileService.ReconcileVch(row.SourceVchData, ref reconcileError, ref finalVchNo, oldVchNo, newVchNo);
                        }
                        catch (Exception reconcileEx)
                        {
                            reconcileError = reconcileEx.Message;
                            saved = false;
                        }

                        if (saved || string.IsNullOrEmpty(reconcileError)
                            || reconcileError.IndexOf("without first beginning a transaction", StringComparison.OrdinalIgnoreCase) < 0
                            || attempt == ReconcileMaxAttempts)
                        {
                            break;
                        }

                        await Task.Delay(150);
                    }

                    if (saved)
                    {
                        // processed holds the highest saved row number; because any failure breaks
                        // the loop, rows 1 to processed were all saved.
                        processed = i;

                        // The number the service reports as stored, when it returns one, replaces
                        // the proposal shown in the grid.
                        if (!string.IsNullOrWhiteSpace(finalVchNo))
                            row.ProposedVchNo = finalVchNo;
                    }
                    else
                    {
                        phase2Done = true;
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Cannot Proceed !", $"Error while saving entry (Sr. No. : {i}) - {reconcileError}");

                        // Saved rows are removed so the grid keeps only unsaved rows, renumbered
                        // from 1, ready for another Accept.
                        if (processed > 0)
                            removeProcessedRows(processed);

                        RequestFocusField?.Invoke("DgVchReview");

                        break;
                    }
                }
                #endregion Phase 1 — Checking/Enter Final Voucher Numbers

                // After an abort, rows saved before it are removed the same way; Phase 2 is then
                // skipped, so no upload happens.
                if (_abortRequested && !phase2Done && processed > 0)
                    removeProcessedRows(processed);

                #region Phase 2 — Clear flags / upload / done
                if (!phase2Done && !_abortRequested)
                {
                    // Upload and clearing the review flag are best-effort; a failure in either
                    // still reports completion.
                    try { new OtherServicesExt().UploadMobileDataForReconcile(); } catch { }
                    try { _reconcileService.UpdateVchReviewFlag(false, ref flagError); } catch { }

                    ReviewSuccess = true; // prevent close prompt on window navigation
                    PopupService.Instance.HideBusyOverlay();

                    PopupService.Instance.ShowInfo(
                        "Process Completed !",
                        "Vouchers Review Completed Successfully",
                        () => { CloseRequested?.Invoke(this, EventArgs.Empty); });
                }
                #endregion Phase 2 — Clear flags / upload / done
            }
            catch (Exception ex)
            {
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowError("Process Failed!", $"Unexpected error occurred: {ex.Message}");
            }
            finally
            {
                // finally runs on every exit, including the early returns before the lock, so
                // clearing the review flag is attempted even when no row was touched.
                PopupService.Instance.HideBusyOverlay();
                try { _reconcileService.UpdateVchReviewFlag(false, ref flagError); } catch { }

                if (reconFlagTaken)
                {
                    try
                    {
                        string releaseError = null;
                        // Releasing only when the lock was taken keeps an early exit from clearing
                        // a flag another system holds. A false result with no message is reported
                        // as a lost internet connection.
                        if (!_reconcileService.UpdateVchReconsileFlag(false, ref releaseError))
                        {
                            if (!string.IsNullOrWhiteSpace(releaseError))
                                PopupService.Instance.ShowError("Cannot Proceed !", $"Some Error Occured {releaseError}");
                            else
                                PopupService.Instance.ShowError("Internet Not Connected", "Looks like your internet connection was interrupted. Please try again later.");
                        }
                    }
                    catch { }
                }

                IsBusy = false;
            }
        }

        /// <summary>
        /// Checks TEMPORARY rows only, in grid order, and reports the first problem with its
        /// 1-based row; AUTO rows are skipped since their numbers are generated.
        /// </summary>
        private bool validEntry(out int errorRow, out string errorMsg)
        {
            errorRow = 0;
            errorMsg = "";

            var seen = new Dictionary<string, int>(StringComparer.Ordinal);

            for (int i = 1; i <= VoucherEntries.Count; i++)
            {
                var r = VoucherEntries[i - 1];
                if (r.NumberingType == CommonConstants.ReconcileNumType.TEMPORARY)
                {
                    string proposedVchNo = (r.ProposedVchNo ?? string.Empty).Trim();

                    if (proposedVchNo.Length == 0)
                    {
                        errorRow = i;
                        errorMsg = "Voucher number cannot be blank for Sr. No. " + i;
                        return false;
                    }

                    // Duplicates are counted per series and compared ordinally after trimming, so
                    // "15" in two series is allowed and "A1" and "a1" differ. Example: rows 2 and
                    // 5 both holding "15" in series 7 share key "7|15", so row 5 is reported
                    // citing row 2.
                    string key = r.VchSeriesCode + "|" + proposedVchNo;
                    if (seen.TryGetValue(key, out int firstRow))
                    {
                        errorRow = i;
                        errorMsg = "Duplicate voucher number '" + proposedVchNo + "' found!"
                                 + Environment.NewLine + "Already used in Sr. No. " + firstRow
                                 + Environment.NewLine + "Please enter a unique voucher number for Sr. No. " + i;
                        return false;
                    }

                    seen[key] = i;
                }
            }

            return true;
        }

        /// <summary>
        /// Drops the first tillIndex rows, clamped to the grid size, then renumbers SN. Example: 5
        /// rows with tillIndex 2 leave 3 rows numbered 1 to 3.
        /// </summary>
        private void removeProcessedRows(int tillIndex)
        {
            int skip = Math.Min(tillIndex, VoucherEntries.Count);
            for (int i = 0; i < skip; i++)
                VoucherEntries.RemoveAt(0);

            for (int i = 0; i < VoucherEntries.Count; i++)
                VoucherEntries[i].SN = (i + 1).ToString();
        }

        /// <summary>
        /// Does nothing unless a review is running. A confirmed abort only sets the flag; the row
        /// being reconciled finishes and the loop stops before the next one.
        /// </summary>
        public void RequestAbort()
        {
            if (!_processing)
                return;
            bool confirm = PopupService.Instance.AskYesNo("Do you want to abort Operation ?", "Stop !!");
            if (confirm)
                _abortRequested = true;
        }

        #endregion

        #region Window message wrapper

        /// <summary>
        /// Shows a standard warning popup and automatically closes the window
        /// </summary>
        private void showError(string message, string title, bool closeAfter)
        {
            // Skipped while a showMessage warning is still open or while a ShowError call below is
            // still running, since the flag is cleared right after that call.
            if (_isShowingMessage)
                return;

            _isShowingMessage = true;
            // With closeAfter, the popup's callback raises CloseRequested; otherwise no callback
            // is passed.
            PopupService.Instance.ShowError(
                title ?? "Error",
                message ?? "",
                closeAfter ? new Action(() =>
                {
                    CloseRequested?.Invoke(this, EventArgs.Empty);
                }) : null);
            _isShowingMessage = false;
        }

        /// <summary>
        /// Shows a standard warning popup before close
        /// </summary>
        private void showMessage(string message, Action onClose = null)
        {
            // The flag stays set until the popup's callback runs, so further messages and
            // showError calls are dropped while this warning is open.
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;

                PopupService.Instance.ShowWarning(
                    "Validation Error",
                    message,
                    () =>
                    {
                        _isShowingMessage = false;
                        onClose?.Invoke();
                    });
            }
        }

        #endregion

    }

    /// <summary>
    /// One row of the review grid. Display setters raise PropertyChanged on every assignment, even
    /// of an equal value; NumberingType, the codes, OldVchNo and AutoVchNo raise nothing, so
    /// bindings to them do not refresh on change.
    /// </summary>
    public class VchReviewItem : INotifyPropertyChanged
    {
        private string _sn;
        private string _source;
        private string _vchType;
        private string _series;
        private string _party;
        private string _amount;
        private string _timeStamp;
        private string _tempVchNo;
        private string _proposedVchNo;
        private bool _isProposedEditable;
        private bool _isTempHighlighted;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // SN — plain
        public string SN
        {
            get => _sn;
            set { _sn = value; onPropertyChanged(); }
        }

        // Source — plain
        public string Source
        {
            get => _source;
            set { _source = value; onPropertyChanged(); }
        }

        // VchType — plain
        public string VchType
        {
            get => _vchType;
            set { _vchType = value; onPropertyChanged(); }
        }

        // Series — plain
        public string Series
        {
            get => _series;
            set { _series = value; onPropertyChanged(); }
        }

        // Party — plain
        public string Party
        {
            get => _party;
            set { _party = value; onPropertyChanged(); }
        }

        // Amount — plain
        public string Amount
        {
            get => _amount;
            set { _amount = value; onPropertyChanged(); }
        }

        // TimeStamp — plain
        public string TimeStamp
        {
            get => _timeStamp;
            set { _timeStamp = value; onPropertyChanged(); }
        }

        // TempVchNo — plain
        public string TempVchNo
        {
            get => _tempVchNo;
            set { _tempVchNo = value; onPropertyChanged(); }
        }

        // ProposedVchNo — editable field
        public string ProposedVchNo
        {
            get => _proposedVchNo;
            set { _proposedVchNo = value; onPropertyChanged(); }
        }

        public int NumberingType { get; set; }
        public int VchTypeCode { get; set; }
        public long VchSeriesCode { get; set; }
        public string OldVchNo { get; set; }
        public long AutoVchNo { get; set; }
        public bool IsProposedEditable
        {
            get => _isProposedEditable;
            // Also raises IsProposedReadOnly, which is derived from the same field.
            set { _isProposedEditable = value; onPropertyChanged(); onPropertyChanged(nameof(IsProposedReadOnly)); }
        }

        public bool IsProposedReadOnly => !_isProposedEditable;

        public bool IsTempHighlighted
        {
            get => _isTempHighlighted;
            set { _isTempHighlighted = value; onPropertyChanged(); }
        }

        /// <summary>
        /// The loaded DTO; Phase 1 writes the entered number into it and passes it to ReconcileVch.
        /// </summary>
        public VchReconDTO SourceVchData { get; set; }
    }
}
