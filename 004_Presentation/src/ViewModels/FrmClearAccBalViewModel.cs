using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Media;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmClearAccBal (Clear Account Balances) dialog.
    /// </summary>
    public class FrmClearAccBalViewModel : ViewModelBase
    {
        // ── Backing fields ─────────────────────────────────────────────────────
        private int _repId;
        private int _amtType;
        private string _journalVoucherSeries;
        private string _voucherDate;
        private string _adjustmentAccount;
        private string _amountToBeConsidered;
        private bool _postSeparateVoucher;
        private string _narration;

        // ── Callback: fires after successful post; pages set this to reload data
        public Action? OnPostedSuccess;

        // ── Context (set via SetPostingContext) ────────────────────────────────
        private RepOptionsDTO _repOptions;
        private List<GeneralDTO> _dataCol;
        // ── Collections ────────────────────────────────────────────────────────

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Bound properties ───────────────────────────────────────────────────

        public int RepId
        {
            get => _repId;
            // These setters notify the derived visibility and info properties that read these
            // fields.
            set { SetProperty(ref _repId, value); refreshConditionals(); }
        }

        public int AmtType
        {
            get => _amtType;
            set { SetProperty(ref _amtType, value); refreshConditionals(); }
        }

        public bool ShowInfoNote
        {
            get => _showInfoNote;
            set { SetProperty(ref _showInfoNote, value); refreshConditionals(); }
        }

        /// <summary>Journal Voucher Series — MSeriesName</summary>
        public string JournalVoucherSeries
        {
            get => _journalVoucherSeries;
            set => SetProperty(ref _journalVoucherSeries, value);
        }

        /// <summary>Voucher Date as dd-MM-yyyy string</summary>
        public string VoucherDate
        {
            get => _voucherDate;
            set => SetProperty(ref _voucherDate, value);
        }

        /// <summary>Rebuilds <see cref="Narration"/> from the date currently in
        /// <see cref="VoucherDate"/>.</summary>
        public void RefreshNarrationFromDate()
        {
            Narration = "Account Balance has been cleared on " + (VoucherDate ?? string.Empty);
        }

        /// <summary>Adjustment Account — MAccountName</summary>
        public string AdjustmentAccount
        {
            get => _adjustmentAccount;
            set => SetProperty(ref _adjustmentAccount, value);
        }

        /// <summary>Amount To Be Considered (string for popup keypad).</summary>
        public string AmountToBeConsidered
        {
            get => _amountToBeConsidered;
            set => SetProperty(ref _amountToBeConsidered, value);
        }

        /// <summary>Clear Bill-by-Bill References also → chkBillsRefAlsoBlank</summary>
        public bool ClearBillRefsAlso
        {
            get => _clearBillRefsAlso;
            set => SetProperty(ref _clearBillRefsAlso, value);
        }

        /// <summary>Post in Separate Voucher (hidden in the dialog)</summary>
        public bool PostSeparateVoucher
        {
            get => _postSeparateVoucher;
            set => SetProperty(ref _postSeparateVoucher, value);
        }

        private bool _showInfoNote = true;
        private bool _clearBillRefsAlso = true;

        /// <summary>Narration text</summary>
        public string Narration
        {
            get => _narration;
            set => SetProperty(ref _narration, value);
        }

        // ── Conditional visibility properties ──────────────────────────────────

        private void refreshConditionals()
        {
            OnPropertyChanged(nameof(IsClearRefVisible));
            OnPropertyChanged(nameof(IsInfoVisible));
            OnPropertyChanged(nameof(InfoText));
        }

        /// <summary>IsClearRefVisible — always visible when no report is loaded; otherwise visible only
        /// when BillByBill is on and the report is not one of the Bills Payable/Receivable family.</summary>
        public bool IsClearRefVisible
        {
            get
            {
                // RepId 0 means no report context, so the option is shown unconditionally.
                if (_repId == 0)        // no report loaded
                    return true;
                // The Bills family is excluded, and this also depends on the BillByBill company
                // setting.
                return CompSettings.BillByBill && !isBillsRecPayFamily;
            }
        }

        /// <summary>True when the report is one of the Bills Payable/Receivable family.</summary>
        private bool isBillsRecPayFamily => _repId == 201 || _repId == 203 || _repId == 216 || _repId == 217;

        /// <summary>IsSeparateVchVisible — always hidden.</summary>
        public bool IsSeparateVchVisible => false;

        /// <summary>IsInfoVisible — only visible for Bills Payable/Receivable reports AND ShowInfoNote.</summary>
        public bool IsInfoVisible => isBillsRecPayFamily && _showInfoNote;

        /// <summary>InfoText — AmtType=1 → Receivable, else → Payable.</summary>
        public string InfoText => _amtType != 1
            ? "Note: Only Bills Payable will be considered for this operation."
            : "Note: Only Bills Recievable will be considered for this operation.";

        // ── Commands ───────────────────────────────────────────────────────────

        public System.Windows.Input.ICommand OkCommand { get; }
        public System.Windows.Input.ICommand QuitCommand { get; }

        // Close the host dialog/page.
        public event EventHandler? CloseRequested;

        /// <summary>True while the YesNo confirmation popup is open — lets
        /// popup-launching callers hold their window open across the confirmation.</summary>
        public bool IsConfirmOpen { get; private set; }

        public FrmClearAccBalViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText       = "Clear Account Balances",
                    UsedForListing  = false,
                    StarSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand     = new RelayCommand(backCommandExecute)
                }
            };

            // Scalar defaults
            VoucherDate = DateTime.Now.ToString("dd-MM-yyyy");
            // The narration is rebuilt from the date after it is set. Editing VoucherDate later
            // does not update it unless RefreshNarrationFromDate is called again.
            RefreshNarrationFromDate();

            OkCommand = new RelayCommand(_ => onOk());
            QuitCommand = new RelayCommand(backCommandExecute);

        }

        /// <summary>Convenience ctor — pass context when the report is pre-loaded.</summary>
        public FrmClearAccBalViewModel(int repId, int amtType, bool showInfoNote = true)
            : this()
        {
            // The fields are written directly to skip three separate notifications.
            // refreshConditionals then raises them once.
            _repId    = repId;
            _amtType  = amtType;
            _showInfoNote = showInfoNote;
            refreshConditionals();
        }

        private void backCommandExecute(object? obj)
            => CloseRequested?.Invoke(this, EventArgs.Empty);

        // ── Popup mode — Frame-embedded without WindowChrome ──────────────────

        private bool _isPopupMode;
        /// <summary>When true, the in-page top bar is hidden.</summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set { SetProperty(ref _isPopupMode, value); OnPropertyChanged(nameof(ShowTopBar)); }
        }
        public bool ShowTopBar => !_isPopupMode;

        private bool _isPosting;
        /// <summary>True while posting is in progress.</summary>
        public bool IsPosting
        {
            get => _isPosting;
            set => SetProperty(ref _isPosting, value);
        }

        private static void pumpUI()
        {
            // This runs a nested dispatcher loop until a Background-priority item executes. All
            // higher-priority work, such as the binding update for IsPosting=false, is processed
            // first, so the UI repaints before the modal popups below.
            var frame = new DispatcherFrame();
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background, new Action(() => { frame.Continue = false; }));
            Dispatcher.PushFrame(frame);
        }

        // ── Context setter ─────────────────────────────────────────────────────

        /// <summary>
        /// Sets report context data and stores it for core Post() method.
        /// </summary>
        /// <param name="repOptions">Report Options loaded in frmRepForm (AnyRepDate, tmpAmtType etc.)</param>
        /// <param name="dataCol">Full data collection</param>
        public void SetPostingContext(RepOptionsDTO repOptions, List<GeneralDTO> dataCol)
        {
            _repOptions      = repOptions;
            _dataCol         = dataCol;
            
            if (repOptions != null)
            {
                RepId         = repOptions.RepID;
                AmtType       = repOptions.tmpAmtType;
                // Vch Date = AnyRepDate if supplied, else AnyEndDate, else today.
                VoucherDate   = (repOptions.AnyRepDate != default ? repOptions.AnyRepDate
                               : repOptions.AnyEndDate != default ? repOptions.AnyEndDate
                               : DateTime.Now).ToString("dd-MM-yyyy");
                RefreshNarrationFromDate();
            }

            // Default selection is the first journal voucher series.
            try
            {
                // 16 is the same series type passed to series2MasterName in saveConfig.
                var seriesList = new InvoiceService().GetSeriesList(16);
                // The first series is applied only when none is chosen yet. A series restored by
                // loadConfig afterwards still overrides it.
                if (seriesList != null && seriesList.Count > 0 && string.IsNullOrWhiteSpace(JournalVoucherSeries))
                    JournalVoucherSeries = seriesList[0];
            }
            catch
            {
                // Leave series list empty if not available
            }

            // Load Adjustment Account from last-used config
            loadConfig();
        }

        // ── Remember the last-used dialog selections ──
        private void loadConfig()
        {
            try
            {
                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                if (repo == null) return;
                if (!repo.loadClearAccBalConfig(out var seriesCode, out var payableAccCode,
                        out var receivableAccCode, out var clearRef, out _, out var amountCutoff))
                    return;

                // Zero or negative codes mean nothing was stored, so the current value is kept.
                if (seriesCode > 0)
                {
                    var series = MasterHelper.MasterName2Series(MasterHelper.masterCode2NameIfExist(seriesCode));
                    if (!string.IsNullOrWhiteSpace(series))
                        JournalVoucherSeries = series;
                }
                // The adjustment account loaded depends on the current AmtType. SetPostingContext
                // sets AmtType before calling this, so the matching payable or receivable account
                // is restored.
                var accCode = _amtType == 2 ? receivableAccCode : payableAccCode;
                if (accCode > 0)
                    AdjustmentAccount = MasterHelper.masterCode2NameIfExist(accCode);
                ClearBillRefsAlso = clearRef;
                // A cutoff of 0 is not restored, because validation treats zero as invalid input.
                if (amountCutoff > 0)
                    AmountToBeConsidered = amountCutoff.ToString("0.####", CultureInfo.CurrentCulture);
            }
            catch
            {
                // Keep defaults if config unavailable
            }
        }

        private void saveConfig()
        {
            try
            {
                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                if (repo == null) return;

                // The series name is turned into a master name for voucher type 16 and then into a
                // code. An unknown name is passed through MasterName2CodeIfExist unchanged.
                var seriesCode  = MasterHelper.MasterName2CodeIfExist(
                    MasterHelper.series2MasterName(16, JournalVoucherSeries ?? ""), MasterConstants.SERIES_MAST);
                var adjustCode  = MasterHelper.MasterName2CodeIfExist(AdjustmentAccount ?? "", MasterConstants.ACC_MAST);
                // Only one of the two account slots is written, matching the payable/receivable
                // split used when posting.
                var payableAcc  = _amtType == 2;
                // This parse uses the current culture, as does loadConfig when it formats the value.
                var amountCutoff = double.TryParse(AmountToBeConsidered, out var f) ? f : 0;
                repo.saveClearAccBalConfig(seriesCode,
                    payableAcc ? 0 : adjustCode,
                    payableAcc ? adjustCode : 0,
                    ClearBillRefsAlso, PostSeparateVoucher, amountCutoff);
            }
            catch
            {
                // Best-effort; dialog should still work
            }
        }
        private DateTime parseVchDate()
        {
            // TryParseExact first — VoucherDate is kept as a dd-MM-yyyy string.
            if (DateTime.TryParseExact((VoucherDate ?? "").Trim(),
                    new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
                return exact;
            return DateTime.TryParse(VoucherDate, out var d) ? d : DateTime.Now;
        }

        /// <summary>Validation failure: message and title for the invalid-field popup.</summary>
        private sealed class FieldError
        {
            public string Message, Title;
            public FieldError(string message, string title) { Message = message; Title = title; }
        }

        /// <summary>First validation failure in field order.</summary>
        private FieldError? firstValidationError()
        {
            if (string.IsNullOrWhiteSpace(JournalVoucherSeries))
                return new FieldError("Voucher series cannot be blank.!", "Invalid Series!");
            if (string.IsNullOrWhiteSpace(VoucherDate))
                return new FieldError("Date cannot be blank.", "Invalid Date!");
            if (!DateTime.TryParseExact(VoucherDate.Trim(),
                    new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out _)
                && !DateTime.TryParse(VoucherDate, out _))
                return new FieldError("Date is not a valid date.", "Invalid Date!");
            if (string.IsNullOrWhiteSpace(AdjustmentAccount))
                return new FieldError("Adjustment Account account cannot be blank.", "Invalid Account!");
            if (string.IsNullOrWhiteSpace(AmountToBeConsidered))
                return new FieldError("Amount to be considered cannot be blank.!", "Invalid Amount!");
            if (!double.TryParse(AmountToBeConsidered, out var amount))
                return new FieldError("Amount to be considered is not a valid number.", "Invalid Amount!");
            // Exactly zero is rejected, but negative amounts pass.
            if (amount == 0)
                return new FieldError("Amount to be considered cannot be zero.", "Invalid Amount!");
            return null;
        }

        private void onOk()
        {
            var error = firstValidationError();
            if (error != null)
            {
                PopupService.Instance.FieldInvalidMsg(error.Message, error.Title);
                return;
            }

            // The date check runs after field validation and before confirmation, so nothing is
            // posted on a rejected date.
            if (!CommonFunctions.ValidDemoVchDate(parseVchDate(), out var demoVchError))
            {
                PopupService.Instance.ShowWarning("Cannot Save", demoVchError);
                return;
            }

            // IsConfirmOpen is reset in finally so it cannot stay true if AskYesNo throws.
            IsConfirmOpen = true;
            bool confirmed;
            try
            {
                confirmed = PopupService.Instance.AskYesNo(
                    "Do you want to start Journal Vouchers generation?", "Clear Account Balances");
            }
            finally { IsConfirmOpen = false; }
            if (!confirmed) return;

            // Show the progress state, wait two render passes so that paint lands first,
            // then run posting.
            IsPosting = true;
            // CompositionTarget.Rendering fires once per frame, so posting starts only after the
            // second frame. By then the IsPosting state has been painted. Without this wait, the
            // synchronous createVch call would block the UI thread before the busy state ever
            // showed.
            _renderWaitTicks = 0;
            _renderWaitHandler = (s, e) =>
            {
                if (++_renderWaitTicks < 2) return;
                // The handler is kept in a field so that it can unsubscribe itself. Otherwise it
                // would run on every later frame and queue posting again.
                CompositionTarget.Rendering -= _renderWaitHandler!;
                _renderWaitHandler = null;
                // This is queued at Background priority so that any pending input and render work
                // drains before the long synchronous post begins.
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Background, new Action(runPosting));
            };
            CompositionTarget.Rendering += _renderWaitHandler;
        }

        private void runPosting()
        {
            // vchCount and errMsg are filled through ref by createVch. If createVch throws, the
            // exception leaves this method after the finally block, so no summary popup or
            // CloseRequested follows.
            int vchCount = 0;
            string? errMsg = null;
            try
            {
                // AmtType 2 means payable. The adjustment account goes into S3 for payable and
                // into S2 for receivable, and the other slot is left empty. saveConfig uses the
                // same split.
                var isPayable = _amtType == 2;
                // An unparsable amount becomes 0 here, but firstValidationError has already
                // rejected blank, non-numeric and zero amounts before posting can start.
                var amountCutoff = double.TryParse(AmountToBeConsidered, out var amt) ? amt : 0;
                var tmp = new GeneralDTO
                {
                    S1 = JournalVoucherSeries ?? "",   // series name (mapper converts to code)
                    S2 = isPayable ? "" : (AdjustmentAccount ?? ""),
                    S3 = isPayable ? (AdjustmentAccount ?? "") : "",
                    S8 = Narration ?? "",
                    Date1 = parseVchDate(),
                    B1 = ClearBillRefsAlso,
                    D5 = amountCutoff,
                };

                new ClearAccBalService().createVch(_dataCol, tmp, _repOptions, ref vchCount, ref errMsg);
            }
            finally
            {
                IsPosting = false;
                pumpUI();   // set IsPosting=false visible before backing out
            }

            // The config is saved after every posting attempt that returns, including one that
            // reports errMsg.
            var isPayableSummary = _amtType == 2;
            saveConfig();   // remember the last-used selections
            var partyType = isPayableSummary ? "Payable" : "Receivable";
            // The wording follows the report family: Bills for reports 201/203/216/217, Amount for
            // everything else. For example, with AmtType=2 and report 201, the title is "Bills
            // Payable Voucher".
            var kind = isBillsRecPayFamily ? "Bills" : "Amount";
            if (string.IsNullOrEmpty(errMsg))
            {
                PopupService.Instance.ShowInfo($"{kind} {partyType} Voucher",
                    $"{vchCount} Journal Voucher for {kind} {partyType} have been posted successfully.");
                // Fire callback so the active report page can reload and show the updated state.
                if (vchCount > 0)
                    OnPostedSuccess?.Invoke();
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Could not save !");
            }

            // The dialog closes on both success and error.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private EventHandler? _renderWaitHandler;
        private int _renderWaitTicks;
    }
}
