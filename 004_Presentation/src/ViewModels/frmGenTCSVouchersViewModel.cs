using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the TCS/TDS voucher creation screen. It takes deduction rows via
    /// SetPostingContext and posts them through TdsVchService on the UI thread, showing a progress
    /// popup and prompting on duplicates.
    /// </summary>
    public class frmGenTCSVouchersViewModel : ViewModelBase
    {
        private string _titleText;
        private bool _isPopupMode;
        private bool _forTDS;        // false = TCS voucher, true = TDS voucher
        private string _voucherType;
        private string _voucherSeries;
        private string _voucherDate;
        private string _tcsAccount;
        private string _collectionCode;
        private string _narration;
        private DateTime _startDate;
        private DateTime _endDate;

        // Deduction data handed over from the interest form + posting context.
        private List<GeneralDTO> _dataCol;
        private RepOptionsDTO _repOptions;
        private bool _okBusy;

        // Set by the duplicate prompt when cancelled; checked by the posting loop.
        private bool _abortPosting;

        // Posting progress popup.
        private bool _isPosting;
        private string _progressText;
        private int _progressPercent;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get { return _titleText; }
            set { SetProperty(ref _titleText, value); }
        }

        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                // ShowTopBar is computed from IsPopupMode, so bindings to it only refresh when
                // this notification is raised by hand.
                SetProperty(ref _isPopupMode, value);
                OnPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !IsPopupMode;

        /// <summary>
        /// True when the form creates a TDS voucher; false for a TCS voucher.
        /// Drives all the mode-specific captions.
        /// </summary>
        public bool ForTDS
        {
            get { return _forTDS; }
            set
            {
                // The field must be set before applyModeCaptions runs, because every caption and
                // the narration read ForTDS.
                SetProperty(ref _forTDS, value);
                applyModeCaptions();
            }
        }

        /// <summary>Caption for the per-party account textbox: "TCS Account" or "TDS Account".</summary>
        public string AccountLabel => ForTDS ? "TDS Account" : "TCS Account";

        /// <summary>
        /// TCS Collection Code is meaningless (and must not be mandatory) for TDS vouchers.
        /// </summary>
        public bool IsCollectionCodeVisible => !ForTDS;

        public string VoucherType
        {
            get { return _voucherType; }
            set
            {
                SetProperty(ref _voucherType, value);
                // Each change of voucher type re-queries the series list. That includes the empty
                // value set in the constructor, which VchType maps to 16.
                reloadSeriesForVoucherType();
            }
        }

        /// <summary>V.T numeric code: Journal = 16, Dr. Note = 17.</summary>
        public int VchType => string.Equals(VoucherType, "Dr. Note", StringComparison.OrdinalIgnoreCase) ? 17 : 16;

        public string VoucherSeries
        {
            get { return _voucherSeries; }
            set { SetProperty(ref _voucherSeries, value); }
        }

        public string VoucherDate
        {
            get { return _voucherDate; }
            set { SetProperty(ref _voucherDate, value); }
        }

        public string TcsAccount
        {
            get { return _tcsAccount; }
            set { SetProperty(ref _tcsAccount, value); }
        }

        public string CollectionCode
        {
            get { return _collectionCode; }
            set { SetProperty(ref _collectionCode, value); }
        }

        public string Narration
        {
            get { return _narration; }
            set { SetProperty(ref _narration, value); }
        }

        public ObservableCollection<string> VoucherTypeList { get; set; }
        public ObservableCollection<string> VoucherSeriesList { get; set; }

        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }

        // Raised when the form should close itself (after Ok or on Quit) so the
        // host window can shut down without relying on the code-behind pattern.
        public event EventHandler CloseRequested;

        // True when posting completed and vouchers were created — callers can use
        // this to decide whether to refresh before re-opening the same flow.
        public bool EntryDone { get; private set; }

        public frmGenTCSVouchersViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "TCS Voucher Creation",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => quit())
                }
            };

            VoucherTypeList = new ObservableCollection<string>
            {
                "Journal",
                "Dr. Note"
            };

            // This list must exist before VoucherType is assigned below. Otherwise
            // reloadSeriesForVoucherType returns early and the dropdown stays unfilled.
            VoucherSeriesList = new ObservableCollection<string>();

            VoucherType = "";
            VoucherDate = DateTime.Now.ToString("dd-MM-yyyy");

            // The default period is the last month up to now; the constructors taking dates
            // replace it through setDateRange.
            _startDate = DateTime.Now.AddMonths(-1);
            _endDate = DateTime.Now;

            // TopMenu is built above, so the first caption pass can also retitle the top bar.
            applyModeCaptions();

            OkCommand = new RelayCommand(_ => ok());
            QuitCommand = new RelayCommand(_ => quit());
        }

        public frmGenTCSVouchersViewModel(DateTime startDate, DateTime endDate) : this()
        {
            VoucherDate = endDate.ToString("dd-MM-yyyy");
            setDateRange(startDate, endDate);
        }

        public frmGenTCSVouchersViewModel(DateTime startDate, DateTime endDate, bool forTDS) : this(startDate, endDate)
        {
            // ForTDS is set after the date-range constructor has run, so the narration is
            // re-rendered with the right mode and the given period.
            ForTDS = forTDS;
        }

        /// <summary>
        /// Refreshes every caption that differs between the TCS and TDS modes.
        /// Also re-renders the narration, whose text depends on the mode.
        /// </summary>
        private void applyModeCaptions()
        {
            TitleText = ForTDS ? "TDS Voucher Creation" : "TCS Voucher Creation";
            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = TitleText;
            }
            OnPropertyChanged(nameof(AccountLabel));
            OnPropertyChanged(nameof(IsCollectionCodeVisible));
            // This reads the stored fields rather than parameters, so setDateRange must assign
            // _startDate and _endDate before captions are refreshed.
            updateNarration(_startDate, _endDate);
        }

        /// <summary>
        /// Fills the Series dropdown with series records matching the chosen V.T,
        /// so each voucher type only offers its own series; drops a pick that no
        /// longer applies.
        /// </summary>
        private void reloadSeriesForVoucherType()
        {
            if (VoucherSeriesList == null) return;
            VoucherSeriesList.Clear();
            List<string> series = OtherServices.getVchSeriesNames(VchType);
            foreach (string s in series)
            {
                VoucherSeriesList.Add(s);
            }
            OnPropertyChanged(nameof(VchType));
            // A series picked for the other voucher type is cleared, so a series never stays
            // selected under a V.T that does not offer it.
            if (!string.IsNullOrEmpty(VoucherSeries) && !VoucherSeriesList.Contains(VoucherSeries))
            {
                VoucherSeries = "";
            }
        }

        private void ok()
        {
            // pumpUI runs dispatcher frames during posting, so a second Ok click can arrive
            // mid-run; both flags stop it from starting another batch.
            if (_okBusy || IsPosting) return;
            if (!validEntry()) return;
            // With no deduction rows there is nothing to post, and the message reports it as an
            // invalid amount.
            if (_dataCol == null || _dataCol.Count == 0)
            {
                PopupService.Instance.ShowInfo(TitleText, "Invalid Amount.");
                return;
            }

            GeneralDTO voucherArgs = new GeneralDTO
            {
                S1 = VoucherSeries ?? "",        // series name
                S2 = TcsAccount ?? "",           // TCS/TDS account
                S8 = Narration ?? "",            // narration for all generated vouchers
                I2 = (short)VchType,             // V.T : 16 Journal, 17 Dr.Note
                Date1 = parseVchDate()           // vouchers stick to the chosen voucher date
            };

            TdsVchService service = new TdsVchService();
            int totalGenerated = 0;
            string errorMsg = "";
            int failed = 0;
            string firstError = null;

            _okBusy = true;
            // The abort flag is reset for each run, so a cancel from an earlier batch does not
            // stop this one.
            _abortPosting = false;
            try
            {
                showProgressPopup();
                bool vchCreated;
                try
                {
                    // The callbacks let the service ask about duplicates, count failures while
                    // keeping only the first message, report progress and poll the abort flag
                    // between vouchers.
                    vchCreated = service.postTdsVch(
                        _dataCol, voucherArgs,
                        resolveDuplicate,
                        (m, t) => { failed++; if (firstError == null) firstError = m; },
                        reportPostProgress,
                        () => _abortPosting,
                        out totalGenerated, out errorMsg);
                }
                finally
                {
                    // The popup is closed even when posting throws; otherwise IsPosting would stay
                    // true and block every later Ok.
                    closeProgressPopup();
                }

                // A run that created some vouchers counts as done even if the service returns
                // false; only a run with zero vouchers shows the error.
                if (!vchCreated && totalGenerated == 0)
                {
                    PopupService.Instance.ShowInfo(TitleText, string.IsNullOrEmpty(errorMsg) ? "No voucher found for saving." : errorMsg);
                    return;
                }

                // The summary is shown before CloseRequested is raised, so the counts are visible
                // while the form is still open.
                EntryDone = true;
                string summary = totalGenerated + " voucher(s) generated successfully.";
                if (failed > 0)
                {
                    summary += "\n\n" + failed + " voucher(s) could not be posted.";
                    if (!string.IsNullOrEmpty(firstError))
                        summary += "\nFirst error: " + firstError;
                }
                PopupService.Instance.ShowInfo(TitleText, summary);
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                // The busy flag is cleared on every exit path, including the early return and
                // exceptions.
                _okBusy = false;
            }
        }

        /// <summary>
        /// Hands in the posting context the deduction pass collected on the
        /// interest + TCS/TDS form, so ok() can post the TDS/TCS vouchers for
        /// the deductions and pre-fills the voucher-series choice from the
        /// series chosen there.
        /// </summary>
        public void SetPostingContext(RepOptionsDTO repOpt, List<GeneralDTO> dataCol, string seriesName)
        {
            _repOptions = repOpt;
            _dataCol = dataCol;
            // Setting the type reloads the series list, which would drop the given series. So it
            // is added back to the list if missing, then selected.
            VoucherType = "Journal";
            if (!string.IsNullOrWhiteSpace(seriesName))
            {
                if (VoucherSeriesList != null && !VoucherSeriesList.Contains(seriesName))
                    VoucherSeriesList.Add(seriesName);
                VoucherSeries = seriesName;
            }
        }

        /// <summary>
        /// Maps the three-button prompt to a duplicate choice. Choosing Overwrite asks again
        /// whether it applies to all remaining duplicates.
        /// </summary>
        private InterestVoucherService.DuplicateChoice resolveDuplicate(string party)
        {
            string message = "An auto-generated TDS voucher already exists for '" + party
                           + "'. What would you like to do?";
            switch (PopupService.Instance.GetOption3(message, "Overwrite", "Skip", "Skip All", "Voucher already exists !", 1))
            {
                case 1:  // Overwrite
                    if (PopupService.Instance.AskYesNo("Apply this overwrite to all remaining duplicates without prompting?", "Voucher already exists !"))
                        return InterestVoucherService.DuplicateChoice.OverwriteAll;
                    return InterestVoucherService.DuplicateChoice.Overwrite;
                case 3:  // Skip All
                    return InterestVoucherService.DuplicateChoice.SkipAll;
                case 2:  // Skip
                    return InterestVoucherService.DuplicateChoice.Skip;
                // Cancel returns Skip for this party and also sets _abortPosting, which the
                // service polls through the lambda to stop the remaining vouchers.
                default: // Cancel — stop the whole run, leave the rest untouched
                    _abortPosting = true;
                    return InterestVoucherService.DuplicateChoice.Skip;
            }
        }

        /// <summary>Parses the dd-MM-yyyy voucher date, falling back to a loose parse, then today.</summary>
        private DateTime parseVchDate()
        {
            DateTime d;
            // Both dash and slash forms are accepted, with or without leading zeros. validEntry
            // has already required exact dd-MM-yyyy before ok() gets here.
            if (DateTime.TryParseExact((VoucherDate ?? "").Trim(), new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy" },
                                       CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            // This fallback uses the current culture, and the last resort is the current date and
            // time.
            return DateTime.TryParse(VoucherDate, out d) ? d : DateTime.Now;
        }

        // ---------------------------------------------------------------
        // Posting progress popup
        // ---------------------------------------------------------------

        /// <summary>True while the posting progress popup is shown.</summary>
        public bool IsPosting
        {
            get { return _isPosting; }
            set { SetProperty(ref _isPosting, value); }
        }

        /// <summary>Status line shown inside the popup while posting.</summary>
        public string ProgressText
        {
            get { return _progressText; }
            set { SetProperty(ref _progressText, value); }
        }

        /// <summary>0-100, drives the popup's progress bar.</summary>
        public int ProgressPercent
        {
            get { return _progressPercent; }
            set { SetProperty(ref _progressPercent, value); OnPropertyChanged(nameof(ProgressPercentText)); }
        }

        /// <summary>Percentage caption shown over the progress bar.</summary>
        public string ProgressPercentText => _progressPercent + "%";

        /// <summary>Shows the modal posting progress popup and lets the UI paint it.</summary>
        private void showProgressPopup()
        {
            ProgressPercent = 0;
            ProgressText = "Please wait...";
            IsPosting = true;
            pumpUI();
        }

        /// <summary>Closes the posting progress popup.</summary>
        private void closeProgressPopup()
        {
            IsPosting = false;
            pumpUI();
        }

        /// <summary>Progress reported by TdsVchService after each voucher is posted.</summary>
        private void reportPostProgress(int i, int total, string party)
        {
            // Example: i = 1, total = 8 gives 12.5, and Math.Round rounds half to even, so 12; i =
            // 3 gives 37.5, so 38. A total of 0 shows 0 %.
            ProgressPercent = total > 0 ? (int)Math.Round(100.0 * i / total) : 0;
            ProgressText = "Posting voucher " + i + " of " + total + " for '" + party + "'...";
            pumpUI();
        }

        /// <summary>
        /// Pushes one dispatcher message so the runtime renders — needed because
        /// the posting loop runs on the UI thread and would otherwise freeze the
        /// popup until the voucher batch finishes.
        /// </summary>
        private static void pumpUI()
        {
            // The callback is queued at Background priority, below rendering, so PushFrame returns
            // only after pending layout and render work has run. Input is also processed here,
            // which is why ok() guards against re-entry.
            DispatcherFrame frame = new DispatcherFrame();
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(() => { frame.Continue = false; }));
            Dispatcher.PushFrame(frame);
        }

        private void quit()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool validEntry()
        {
            DateTime vchDate;
            if (!DateTime.TryParseExact(VoucherDate, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out vchDate))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher Date is not a valid date.", "Invalid Date !");
                return false;
            }

            string failReason;
            // failReason from this check is not shown; the message below is fixed text.
            if (!FreezingService.ValidDateInCurFY(vchDate, "Voucher Date", out failReason))
            {
                PopupService.Instance.FieldInvalidMsg("Voucher Date is going out of current F.Y.", "Invalid Date !");
                return false;
            }
            if (!Helpers.CommonFunctions.ValidDemoVchDate(vchDate, out failReason)) // Demo
            {
                PopupService.Instance.ShowWarning(TitleText, failReason);
                return false;
            }

            // TCS/TDS references are made against the voucher number, so a
            // no-numbering series would block them.
            try
            {
                // A series name that does not resolve to a master code makes numInfo null, which
                // skips the prompt.
                Controller.DTOs.VoucherNumberingDTO numInfo = VchHelper.getVchNumInfoData(
                    MasterHelper.MasterName2CodeIfExist(MasterHelper.series2MasterName(VchType, VoucherSeries ?? ""), MasterConstants.SERIES_MAST));
                // The prompt is skipped for TDS vouchers when CompSettings.SkipTDSRefs is on.
                // Otherwise a series with numbering type 3 needs the user to confirm, defaulting
                // to No.
                if (!(ForTDS && CompSettings.SkipTDSRefs) && numInfo != null && numInfo.NumberingType == 3 &&
                    !PopupService.Instance.AskYesNoDefaultNo("Numbering for the selected series is not required so cannot be able to make TDS/TCS references. Do you want to continue ?", "Can't create References !"))
                {
                    return false;
                }
            }
            catch { }

            // The collection code is mandatory only for TCS, matching IsCollectionCodeVisible.
            if (!ForTDS && string.IsNullOrWhiteSpace(CollectionCode))
            {
                PopupService.Instance.FieldInvalidMsg("TCS Collection Code cannot be blank.", "Specify Collection Code!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Produces text like "TDS deduction for period dd-MM-yyyy to dd-MM-yyyy". This overwrites
        /// any narration the user typed whenever the mode or the range changes.
        /// </summary>
        private void updateNarration(DateTime startDate, DateTime endDate)
        {
            string behaviorLabel = ForTDS ? "TDS deduction for period" : "TCS collection for period";
            Narration = string.Format(
                "{0} {1:dd-MM-yyyy} to {2:dd-MM-yyyy}",
                behaviorLabel,
                startDate,
                endDate);
        }

        /// <summary>
        /// Sets the period and moves the voucher date to the period end, so vouchers default to the
        /// last day of the range.
        /// </summary>
        public void setDateRange(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate;
            _endDate = endDate;
            VoucherDate = endDate.ToString("dd-MM-yyyy");
            updateNarration(startDate, endDate);
        }
    }
}
