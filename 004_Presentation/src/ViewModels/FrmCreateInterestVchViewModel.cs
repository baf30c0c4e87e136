/*
 * Collects a voucher series, date, accounts, narrations and TDS options on a WPF form, then posts
 * a batch of journal vouchers from the rows given to SetPostingContext. The report id and interest
 * type set the title, the account labels, which sections show and which accounts are required, and
 * changing either one recomputes all of these. On OK the fields are validated first, then the date
 * is checked, then the code takes the depreciation path for report 354 or the interest path for
 * any other id. Each path asks the user to confirm, shows an in-form progress overlay and calls a
 * posting service with callbacks for duplicates, errors, progress and abort. It then reports the
 * counts and closes the form, and the interest path also saves its accounts for next time. During
 * posting, ESC is caught by a thread message hook and by polling the key, and nested dispatcher
 * frames keep the UI responsive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    // Used for Interest, Royalty, Incentive, Brokerage and Depreciation voucher posting.
    // Title/account labels are driven by RepId.
    public class FrmCreateInterestVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller's member name fills in the name, so setters call it with no argument; other
        /// callers pass nameof to announce computed properties that have no setter of their own.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Top Bar
        /// <summary>
        /// Holds the single entry built in the constructor; applyCaptions writes its TitleText so
        /// the top bar follows the derived title.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// A report id of 0 matches no caption branch, so a form built without one gets the
        /// interest title and labels.
        /// </summary>
        private int _repId = 0;
        /// <summary>
        /// The default of 3 shows both the payable and the receivable account, unless the report is
        /// 354.
        /// </summary>
        private int _interestType = 3;  // 1=Purchase(Payable), 2=Sales(Receivable), 3=Both
        /// <summary>
        /// A rate of zero or less hides the TDS section whatever the report; the value is also
        /// copied into the interest posting header.
        /// </summary>
        private double _taxRate1 = 0;
        private string _title;
        private string _payableAccLabel;
        private string _receivableAccLabel;

        private string _vchSeries;
        private string _vchDate;
        private string _intPayableAcc;
        private string _intRecAcc;
        private bool   _billRef;
        private bool   _tdsApplicable;
        private string _tdsAccount;
        private string _tdsToBeCalFor;
        private string _payableNarration;
        private string _receivableNarration;

        /// <summary>
        /// Both stay null until SetPostingContext; each posting method checks the rows for null or
        /// empty and shows a message instead of posting.
        /// </summary>
        private RepOptionsDTO _repOptions;
        private List<GeneralDTO> _dataCol;
        /// <summary>
        /// Polled by the posting services through a lambda. It is set by the overlay's Yes command,
        /// AbortNow, the ESC prompt or closing the duplicate dialog, and cleared at the start of
        /// each run.
        /// </summary>
        private bool _abortRequested;
        /// <summary>
        /// Guards against re-entry, because pumpUI lets input through while posting, so a second OK
        /// could otherwise start a nested run.
        /// </summary>
        private bool _busyPosting;
        #endregion

        /// <summary>
        /// The high bit (0x8000) of the result is set while the key is held down;
        /// reportPostProgress tests it for key code 27, the escape key.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetAsyncKeyState")]
        private static extern short GetAsyncKeyState(int vKey);

        #region Constructor
        /// <summary>
        /// Without arguments the form gets report 0, interest type 3 and today's date; the top
        /// bar's back button and QuitCommand share one handler.
        /// </summary>
        public FrmCreateInterestVchViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = "Generate Interest Voucher",
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(executeQuitCommand)
                }
            };

            OkCommand    = new RelayCommand(executeOkCommand);
            QuitCommand  = new RelayCommand(executeQuitCommand);
            // Yes marks the run for abort, and the service stops at its next poll of the abort
            // lambda; both buttons hide the overlay's confirm view.
            AbortYesCommand = new RelayCommand(_ => { _abortRequested = true; ConfirmingAbort = false; });
            AbortNoCommand  = new RelayCommand(_ => { ConfirmingAbort = false; });

            // Runs after TopMenu is built, so applyCaptions can push the title into it.
            initializeDefaults();
        }

        /// <summary>
        /// The chained constructor has already applied captions for report 0; the fields are set
        /// directly and captions are applied once more with the real values.
        /// </summary>
        public FrmCreateInterestVchViewModel(int repId, int interestType, double taxRate1 = 0)
            : this()
        {
            _repId        = repId;
            _interestType = interestType;
            _taxRate1     = taxRate1;
            applyCaptions();
        }

        private void initializeDefaults()
        {
            // Going through the property also runs date validation; this format is the first one
            // that parseVchDate and the indexer accept.
            VchDate = DateTime.Now.ToString("dd-MM-yyyy");
            applyCaptions();
        }
        #endregion

        #region Properties exposed from VB's RepOptionsDTO
        /// <summary>
        /// Each of these three setters reapplies captions, so the title, labels and visibility
        /// follow any later change, such as SetPostingContext switching InterestType.
        /// </summary>
        public int RepId
        {
            get => _repId;
            set { _repId = value; onPropertyChanged(); applyCaptions(); }
        }
        public int InterestType
        {
            get => _interestType;
            set { _interestType = value; onPropertyChanged(); applyCaptions(); }
        }
        public double TaxRate1
        {
            get => _taxRate1;
            set { _taxRate1 = value; onPropertyChanged(); applyCaptions(); }
        }
        #endregion

        #region Caption derivation — mirrors CreateInterestForm.vb
        /// <summary>
        /// Title and labels are chosen by exact report ids, and any id that matches no branch gets
        /// the interest wording. For example, 324 gives the brokerage title with an interest
        /// payable label and a brokerage receivable label.
        /// </summary>
        private void applyCaptions()
        {
            // Title
            if (_repId == 311 || _repId == 312) Title = "Generate Royalty Voucher";
            else if (isBrokerage(_repId)) Title = "Generate Brokerage Voucher";
            else if (_repId == 1815) Title = "Generate Incentive Voucher";
            else if (_repId == 354) Title = "Generate Depreciation Voucher";
            else Title = "Generate Interest Voucher";

            // The top bar entry keeps its own copy of the title, so it has to be updated here; the
            // guard covers an unset or empty menu.
            if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = Title;

            // These two captions are computed from _repId and have no setter, so their changes are
            // announced here.
            onPropertyChanged(nameof(PostingCaption));
            onPropertyChanged(nameof(PayableNarrationLabel));

            // Labels mirror VB exactly
            if (_repId == 321 || _repId == 322)
            {
                PayableAccLabel    = "Brokerage Payable Account for Purc.";
                ReceivableAccLabel = "Brokerage Payable Account for Sale";
            }
            else if (_repId == 324 || _repId == 326)
            {
                PayableAccLabel    = "Interest Payable Account";
                ReceivableAccLabel = "Brokerage Payable Account";
            }
            else if (_repId == 327 || _repId == 328)
            {
                PayableAccLabel    = "Brokerage Payable Account for Rcpt.";
                ReceivableAccLabel = "Brokerage Payable Account for Pymt.";
            }
            else if (_repId == 311 || _repId == 312)
            {
                PayableAccLabel    = "Royalty Payable Account";
                ReceivableAccLabel = "Interest Receivable Account";
            }
            else if (_repId == 1815)
            {
                PayableAccLabel    = "Incentive Account";
                ReceivableAccLabel = "Interest Receivable Account";
            }
            else if (_repId == 354)
            {
                PayableAccLabel    = "Depreciation Account";
                ReceivableAccLabel = "Interest Receivable Account";
            }
            else
            {
                PayableAccLabel    = "Interest Payable Account";
                ReceivableAccLabel = "Interest Receivable Account";
            }

            // The visibility flags depend on the report, the interest type and the tax rate, so
            // every caption pass announces them again.
            refreshVisibility();
        }

        /// <summary>
        /// These are the same six ids handled by the three brokerage label branches below.
        /// </summary>
        private static bool isBrokerage(int repId)
        {
            return repId == 321 || repId == 322 || repId == 324 || repId == 326 || repId == 327 || repId == 328;
        }

        /// <summary>
        /// Only these eight ids can ever show the TDS section; see IsTdsSectionVisible.
        /// </summary>
        private static bool isTdsCapableRep(int repId)
        {
            // mirrors isDeducteeTypeRep() in VB
            return repId == 250 || repId == 251 || repId == 252 || repId == 253 ||
                   repId == 255 || repId == 256 || repId == 257 || repId == 258;
        }

        /// <summary>
        /// The private setters mean the title and labels change only through applyCaptions.
        /// </summary>
        public string Title
        {
            get => _title;
            private set { _title = value; onPropertyChanged(); }
        }
        public string PayableAccLabel
        {
            get => _payableAccLabel;
            private set { _payableAccLabel = value; onPropertyChanged(); }
        }
        public string ReceivableAccLabel
        {
            get => _receivableAccLabel;
            private set { _receivableAccLabel = value; onPropertyChanged(); }
        }
        public string PostingCaption
        {
            // Report 354 is the only id that gets depreciation wording in these two captions.
            get => _repId == 354 ? "Posting Depreciation Vouchers..." : "Posting Interest Vouchers...";
        }
        public string PayableNarrationLabel
        {
            get => _repId == 354 ? "Narration for Depreciation Voucher" : "Narration for Interest Payable Vouchers";
        }

        private void refreshVisibility()
        {
            onPropertyChanged(nameof(IsTdsSectionVisible));
            onPropertyChanged(nameof(IsTdsAccountVisible));
            onPropertyChanged(nameof(IsPayableVisible));
            onPropertyChanged(nameof(IsReceivableVisible));
            onPropertyChanged(nameof(IsBillRefVisible));
        }

        /// <summary>
        /// All three conditions must hold. For example, report 251 with rate 10 hides the section
        /// under type 2 and shows it under type 1.
        /// </summary>
        public bool IsTdsSectionVisible
        {
            get
            {
                // mirrors: IIf((!txtTaxRate1.Text = "0") AndAlso (Rb1 OrElse Rb3) AndAlso IsDeducteeTypeRep(), True, False)
                if (_taxRate1 <= 0) return false;
                if (_interestType != 1 && _interestType != 3) return false;
                return isTdsCapableRep(_repId);
            }
        }
        /// <summary>
        /// TdsApplicable's setter announces this flag again; changes to the rate, type or report
        /// reach it through refreshVisibility.
        /// </summary>
        public bool IsTdsAccountVisible => IsTdsSectionVisible && TdsApplicable;
        /// <summary>
        /// Type 2 hides the payable account, and type 1 or report 354 hides the receivable account,
        /// so a depreciation form shows only one account. The indexer uses these same flags to
        /// decide which accounts are required.
        /// </summary>
        public bool IsPayableVisible    => _interestType != 2;
        public bool IsReceivableVisible => _interestType != 1 && _repId != 354;
        public bool IsBillRefVisible    => _repId != 354;
        public bool IsTdsToBeCalForVisible => false;
        #endregion

        #region Validation-backed properties
        /// <summary>
        /// The setter runs the indexer for this field and keeps its message in Error.
        /// </summary>
        public string VchSeries
        {
            get => _vchSeries;
            set { _vchSeries = value; onPropertyChanged(); validateProperty(nameof(VchSeries)); }
        }
        public string VchDate
        {
            get => _vchDate;
            set { _vchDate = value; onPropertyChanged(); validateProperty(nameof(VchDate)); }
        }
        public string IntPayableAcc
        {
            get => _intPayableAcc;
            set { _intPayableAcc = value; onPropertyChanged(); validateProperty(nameof(IntPayableAcc)); }
        }
        public string IntRecAcc
        {
            get => _intRecAcc;
            set { _intRecAcc = value; onPropertyChanged(); validateProperty(nameof(IntRecAcc)); }
        }
        public bool BillRef
        {
            get => _billRef;
            set { _billRef = value; onPropertyChanged(); }
        }
        /// <summary>
        /// Also announces IsTdsAccountVisible, so the TDS account field shows or hides as soon as
        /// the box is ticked.
        /// </summary>
        public bool TdsApplicable
        {
            get => _tdsApplicable;
            set { _tdsApplicable = value; onPropertyChanged(); onPropertyChanged(nameof(IsTdsAccountVisible)); }
        }
        public string TdsAccount
        {
            get => _tdsAccount;
            set { _tdsAccount = value; onPropertyChanged(); }
        }
        public string TdsToBeCalFor
        {
            get => _tdsToBeCalFor;
            set { _tdsToBeCalFor = value; onPropertyChanged(); }
        }
        public string PayableNarration
        {
            get => _payableNarration;
            set { _payableNarration = value; onPropertyChanged(); }
        }
        public string ReceivableNarration
        {
            get => _receivableNarration;
            set { _receivableNarration = value; onPropertyChanged(); }
        }
        #endregion

        #region Commands
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }
        /// <summary>
        /// An alias, so a save gesture runs the same validation and posting as OK.
        /// </summary>
        public ICommand SaveCommand => OkCommand;

        /// <summary>
        /// The order is field validation, then ValidDemoVchDate on the parsed date, then dispatch
        /// by report; a failure at any step shows a popup and posts nothing.
        /// </summary>
        private void executeOkCommand(object obj)
        {
            var firstError = firstValidationError();
            if (firstError != null)
            {
                PopupService.Instance.FieldInvalidMsg(firstError, "Invalid data!");
                return;
            }

            string demoMessage;
            // This runs after field validation, on the parsed date, so only a parseable date
            // reaches this check.
            if (!CommonFunctions.ValidDemoVchDate(parseVchDate(), out demoMessage))
            {
                PopupService.Instance.ShowWarning("Cannot Save", demoMessage, null);
                return;
            }

            // Report 354 goes to the depreciation service, and every other id goes to the interest
            // service.
            if (_repId == 354) createDepreciationVoucher();
            else createInterestVoucher();
        }

        private void executeQuitCommand(object obj)
        {
            requestClose();
        }

        // Popup-close hook, same pattern as XlSheetPopViewModel
        public bool IsPopupMode { get; set; }
        /// <summary>
        /// In popup mode the top bar is hidden and closing goes through RequestClose instead of
        /// navigation.
        /// </summary>
        public bool ShowTopBar => !IsPopupMode;
        public event EventHandler RequestClose;

        /// <summary>
        /// Navigation goes back outside popup mode, and also in popup mode when nobody has
        /// subscribed to RequestClose.
        /// </summary>
        private void requestClose()
        {
            if (IsPopupMode && RequestClose != null) RequestClose(this, EventArgs.Empty);
            else NavigationService.Instance.GoBack();
        }
        #endregion

        #region Post
        // Called after instantiation so the form has the data to post.
        public void SetPostingContext(RepOptionsDTO repOptions, List<GeneralDTO> dataCol)
        {
            // Kept for both posting paths and for configDiscriminator, which reads tmpAmtType.
            _repOptions = repOptions;
            _dataCol    = dataCol;

            // For 251 and 253, tmpAmtType 1 maps to type 2 (receivable only) and any other value
            // to type 1 (payable only); the InterestType setter then recomputes captions and
            // visibility.
            if (repOptions != null)
            {
                // Interest/Royalty forms route by tmpAmtType; brokerage forms are fixed to
                // their direction by RepId, so leave InterestType alone there.
                if (_repId == 251 || _repId == 253)
                    InterestType = repOptions.tmpAmtType == 1 ? 2 : 1;
            }

            // VB: txtVchDate defaults to AnyStartDate. For depreciation the report is driven by
            // AnyEndDate (single "As on" date), so default to that instead.
            if (repOptions != null)
            {
                // Any date equal to default(DateTime) is skipped, so the chain ends at the current
                // time when both report dates are unset.
                if (_repId == 354)
                {
                    var asOn = repOptions.AnyEndDate != default ? repOptions.AnyEndDate :
                               repOptions.EndDate   != default ? repOptions.EndDate : DateTime.Now;
                    VchDate = asOn.ToString("dd-MM-yyyy");
                    // VB: DTPicker2 / VCbIntPayable both default to ctrlRepFrmCA.MasterName1.
                    IntPayableAcc = repOptions.MasterName1 ?? "";
                }
                else
                {
                    VchDate = repOptions.AnyStartDate.ToString("dd-MM-yyyy");
                }
            }

            // The series list is fetched on every call but used only when no series is set yet;
            // its first entry becomes the default, and an exception leaves the series unchanged.
            try
            {
                var seriesList = new InvoiceService().GetSeriesList(16);
                if (seriesList != null && seriesList.Count > 0 && string.IsNullOrWhiteSpace(VchSeries))
                    VchSeries = seriesList[0];
            }
            catch { }

            // Restore the last-used config for this report/mode (VB: loadConfigDataForAdvanceVchPosting)
            // before prefilling narrations, so a freshly saved account is reflected in them.
            loadSavedConfig();
            // Runs last, so the narrations are built from the date and accounts that are already
            // in place.
            prefillNarrations(repOptions);
        }

        private void prefillNarrations(RepOptionsDTO repOpt)
        {
            // Without report options the narrations keep their current values.
            if (repOpt == null) return;
            // Depreciation uses its own single narration built from the posting date.
            if (_repId == 354)
            {
                // This sets the payable account back to MasterName1, replacing any account that
                // loadSavedConfig restored just before.
                IntPayableAcc = repOpt.MasterName1 ?? "";
                RefreshNarrationFromDate();
                return;
            }
            // The invariant culture keeps a dot as the decimal separator on any machine, and
            // "0.####" drops trailing zeros, so a rate of 12.5 prints as 12.5 and 10 prints as 10.
            var period   = repOpt.AnyStartDate.ToString("dd-MM-yyyy") + " to " + repOpt.AnyEndDate.ToString("dd-MM-yyyy");
            var rateStr  = repOpt.Rate.ToString("0.####", System.Globalization.CultureInfo.InvariantCulture);
            PayableNarration    = "Interest payable for the period "     + period + " @ " + rateStr + "%";
            ReceivableNarration = "Interest receivable for the period "  + period + " @ " + rateStr + "%";
        }

        // Repopulates the depreciation narration from the current To/As-on date.
        public void RefreshNarrationFromDate()
        {
            // Does nothing outside report 354; VchDate is used as text, so the narration carries
            // the date exactly as it was entered.
            if (_repId == 354)
                PayableNarration = "Depreciation for the period ending " + VchDate;
        }

        #region Saved config (one FA_CONFIG_MASTER row per input form)
        // Interest/Royalty keep a separate config row per amount type.
        private long configDiscriminator()
        {
            // Reports 251 and 253 use key 1 when tmpAmtType is 1 and key 2 otherwise, including
            // when there are no options; every other report uses key 0. Load and save use the same
            // key, so one mode never overwrites the other's accounts.
            if (_repId == 251 || _repId == 253)
                return (_repOptions != null && _repOptions.tmpAmtType == 1) ? 1L : 2L;
            return 0;
        }

        private void loadSavedConfig()
        {
            try
            {
                // A missing registration or any exception leaves the fields as they were.
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                if (repo == null) return;
                var cfg = repo.loadConfigDataForAdvanceVchPosting(113, configDiscriminator());
                if (cfg == null) return;

                // Each stored code is applied only when positive, so 0 keeps the prefilled value;
                // the two flags below are always applied, with any nonzero value meaning on.
                if (cfg.L1 > 0)
                {
                    // The stored series is a master code: it is turned into a master name, then
                    // into a series name, and ignored if the result is blank.
                    var seriesName = Controller.Helpers.MasterHelper.MasterName2Series(Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.L1));
                    if (!string.IsNullOrWhiteSpace(seriesName)) VchSeries = seriesName;
                }
                if (cfg.L2 > 0) IntPayableAcc = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.L2);
                if (cfg.L3 > 0) IntRecAcc     = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.L3);
                if (cfg.L4 > 0) TdsAccount    = Controller.Helpers.MasterHelper.masterCode2NameIfExist(cfg.L4);

                BillRef       = cfg.L5 != 0;
                TdsApplicable = cfg.L6 != 0;
            }
            catch { }
        }

        // Mirrors saveConfigData(): persists the six values postAdvVchWithPostedRef needs.
        private void saveConfig()
        {
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IInvoiceRepository>();
                if (repo == null) return;

                // This reverses the load by turning names back into master codes, the series first
                // mapped to its master name. A blank TDS account stores 0, which loadSavedConfig
                // then skips.
                var seriesCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(Controller.Helpers.MasterHelper.series2MasterName(16, VchSeries ?? ""), MasterConstants.SERIES_MAST);
                var payCode    = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(IntPayableAcc ?? "", MasterConstants.ACC_MAST);
                var recCode    = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(IntRecAcc ?? "",     MasterConstants.ACC_MAST);
                var tdsCode    = string.IsNullOrWhiteSpace(TdsAccount) ? 0
                                 : Controller.Helpers.MasterHelper.MasterName2CodeIfExist(TdsAccount, MasterConstants.ACC_MAST);

                var cfg = new Controller.DTOs.AdvanceVchConfigDTO
                {
                    L1 = seriesCode, L2 = payCode, L3 = recCode, L4 = tdsCode,
                    L5 = BillRef ? 1 : 0, L6 = TdsApplicable ? 1 : 0
                };
                // Saved under the same key as the load; any failure is ignored, so the posting
                // summary still appears.
                repo.saveConfigDataForAdvanceVchPosting(113, configDiscriminator(), cfg);
            }
            catch { }
        }
        #endregion

        #region Duplicate-voucher prompt (surfaced as a custom dialog, not a console line)
        // The shared posting service raises a callback for an already existing voucher,
        // and the UI decides how to answer.
        private InterestVoucherService.DuplicateChoice resolveDuplicate(string party)
            => resolveDuplicateCore(party);

        /// <summary>
        /// GetOption3 returns 1, 2 or 3 for the three buttons; any other answer aborts the run and
        /// skips this party. Overwrite asks once more whether to overwrite all remaining duplicates
        /// without prompting.
        /// </summary>
        private InterestVoucherService.DuplicateChoice resolveDuplicateCore(string party)
        {
            var what = _repId == 354 ? "depreciation" : "interest";
            var answer = PopupService.Instance.GetOption3(
                "An auto-generated " + what + " voucher already exists for '" + party + "'. What would you like to do?",
                "Overwrite", "Skip", "Skip All", "Voucher already exists !", 1, false);

            switch (answer)
            {
                case 1:
                    if (!PopupService.Instance.AskYesNo("Apply this overwrite to all remaining duplicates without prompting?", "Voucher already exists !"))
                        return InterestVoucherService.DuplicateChoice.Overwrite;
                    return InterestVoucherService.DuplicateChoice.OverwriteAll;
                case 3:
                    return InterestVoucherService.DuplicateChoice.SkipAll;
                case 2:
                    return InterestVoucherService.DuplicateChoice.Skip;
                default:
                    _abortRequested = true;
                    // A pending ESC is cleared so reportPostProgress does not ask about an abort
                    // that is already requested.
                    _escPressed = false;
                    return InterestVoucherService.DuplicateChoice.Skip;
            }
        }
        #endregion

        // VchDate is carried as "dd-MM-yyyy"; the shared posting service expects a DateTime.
        private DateTime parseVchDate()
        {
            DateTime dt;
            // The date is tried against a fixed set of formats in the invariant culture, then a
            // culture-dependent TryParse. An unparseable date falls back to now, so a bad string
            // never throws; validation rejects a blank or unparseable date before posting.
            if (DateTime.TryParseExact((VchDate ?? "").Trim(), new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy" },
                System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
                return dt;
            return DateTime.TryParse(VchDate, out dt) ? dt : DateTime.Now;
        }

        private void createInterestVoucher()
        {
            // Returns without a message when a run is already in progress.
            if (_busyPosting) return;
            if (_dataCol == null || _dataCol.Count == 0)
            {
                PopupService.Instance.ShowInfo(Title, "No data available to post.");
                return;
            }

            // True only while the Yes/No prompt is up; the finally resets it even if the popup
            // throws.
            IsConfirmOpen = true;
            bool proceed;
            try
            {
                proceed = PopupService.Instance.AskYesNo("Do you want to start Interest Vouchers generation?", "Interest Vouchers Generation!");
            }
            finally { IsConfirmOpen = false; }
            if (!proceed) return;

            // GeneralDTO.Date1 carries the voucher date; the service's posting_date is taken from it.
            var objHeader = new GeneralDTO
            {
                S1  = VchSeries ?? "",
                S2  = IntRecAcc ?? "",
                S3  = IntPayableAcc ?? "",
                S8  = PayableNarration ?? "",
                S9  = ReceivableNarration ?? "",
                S10 = TdsAccount ?? "",
                D5  = _taxRate1,
                B1  = BillRef,
                B2  = TdsApplicable,
                B3  = true,
                Date1 = parseVchDate()
            };

            // TDS codes go into the header only when TDS is ticked and an account is named; the
            // category code is 0 when no TDS repository is registered.
            if (TdsApplicable && !string.IsNullOrWhiteSpace(TdsAccount))
            {
                // VB's createInterestVoucher: objHeader.L1 = getMasterCodeByName(txtTdsAccount.Text, False);
                // objHeader.L2 = tdsHRepo.getTDSCatCode(objHeader.L1)
                objHeader.L1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(TdsAccount.Trim(), MasterConstants.ACC_MAST);
                var tdsRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ITDSRepository>();
                objHeader.L2 = tdsRepo != null ? (int)tdsRepo.getTDSCatCode(objHeader.L1) : 0;
            }

            var svc = new InterestVoucherService();
            int posted;
            string posMaster;
            int failed = 0;
            string firstError = null;
            // Cleared before each run, so an abort left over from an earlier run does not stop
            // this one at once.
            _abortRequested = false;

            // The outer finally always releases _busyPosting, even if posting, saving or a popup
            // throws.
            _busyPosting = true;
            try
            {
            // The overlay and ESC hook must be in place before posting starts; the inner finally
            // removes them even if the service throws.
            showProgressPopup();
            try
            {
            // resolveDuplicate answers duplicates, the error lambda counts failures and keeps only
            // the first message, reportPostProgress drives the overlay, and the abort lambda is
            // polled between vouchers.
            svc.postInterestVch(_dataCol, objHeader, _repOptions,
                resolveDuplicate,
                (msg, t) => { failed++; if (firstError == null) firstError = msg; },
                reportPostProgress,
                () => _abortRequested,
                out posted, out posMaster);
            }
            finally
            {
                closeProgressPopup();
            }

            // Persist the chosen series / payable / receivable / TDS account / bill-ref so the
            // next report opens pre-filled with the same accounts.
            saveConfig();

            // The summary combines the posted count with abort and failure notes; for example, 8
            // posted and 2 failed gives both lines plus the first error. The form then closes
            // whatever the outcome.
            string reportMessage = posted + " Journal Voucher for Interest have been posted successfully.";
            if (_abortRequested)
                reportMessage += "\n\nOperation aborted by user.";
            if (failed > 0)
            {
                reportMessage += "\n\n" + failed + " voucher(s) could not be posted.";
                if (!string.IsNullOrEmpty(firstError))
                    reportMessage += "\nFirst error: " + firstError;
            }
            PopupService.Instance.ShowInfo(Title, reportMessage);
            requestClose();
            }
            finally
            {
                _busyPosting = false;
            }
        }

        /// <summary>
        /// Follows the same flow as createInterestVoucher with its own header, service and wording,
        /// and saves no config.
        /// </summary>
        private void createDepreciationVoucher()
        {
            if (_busyPosting) return;
            if (_dataCol == null || _dataCol.Count == 0)
            {
                PopupService.Instance.ShowInfo(Title, "Invalid Amount.");
                return;
            }

            IsConfirmOpen = true;
            bool proceed;
            try
            {
                proceed = PopupService.Instance.AskYesNo("Do you want to start Depreciation Voucher generation?", "Depreciation Voucher Generation!");
            }
            finally { IsConfirmOpen = false; }
            if (!proceed) return;

            // GeneralDTO.Date1 carries the voucher date; L1 = repOptions.tmpMasterCode1.
            var objHeader = new GeneralDTO
            {
                S1    = VchSeries ?? "",
                S2    = IntPayableAcc ?? "",
                L1    = (int)(_repOptions?.tmpMasterCode1 ?? 0),
                S8    = PayableNarration ?? "",
                Date1 = parseVchDate()
            };

            var svc = new DepreciationVchService();
            int posted;
            string posMaster;
            int failed = 0;
            string firstError = null;
            _abortRequested = false;

            _busyPosting = true;
            try
            {
            showProgressPopup();
            try
            {
            svc.postDepVch(_dataCol, objHeader,
                resolveDuplicate,
                (msg, t) => { failed++; if (firstError == null) firstError = msg; },
                reportPostProgress,
                () => _abortRequested,
                out posted, out posMaster);
            }
            finally
            {
                closeProgressPopup();
            }

            string reportMessage = posted + " Journal Voucher for Depreciation have been posted successfully.";
            if (_abortRequested)
                reportMessage += "\n\nOperation aborted by user.";
            if (failed > 0)
            {
                reportMessage += "\n\n" + failed + " voucher(s) could not be posted.";
                if (!string.IsNullOrEmpty(firstError))
                    reportMessage += "\nFirst error: " + firstError;
            }
            PopupService.Instance.ShowInfo(Title, reportMessage);
            requestClose();
            }
            finally
            {
                _busyPosting = false;
            }
        }

        // Per-voucher progress callback: updates the overlay, pumps the UI and checks for ESC.
        private void reportPostProgress(int i, int total, string party)
        {
            // Rounded from i out of total, so 1 of 3 gives 33 and 2 of 3 gives 67; a total of 0
            // shows 0 and avoids a division by zero.
            ProgressPercent = total > 0 ? (int)Math.Round((double)i * 100.0 / total) : 0;
            ProgressText    = "Posting voucher " + i + " of " + total + " for '" + party + "'...";
            // Pumping lets the overlay repaint and the hook see key presses between vouchers; once
            // an abort is requested, the prompt is not shown again.
            pumpUI();
            if (_abortRequested) return;

            // ESC is caught either through the hook's flag or by polling the key's current state,
            // so a press counts wherever focus is.
            if (_escPressed || (GetAsyncKeyState(27) & 0x8000) != 0)
            {
                _escPressed = false;
                if (PopupService.Instance.AskYesNo("Do you want to abort this operation?", "Abort Posting"))
                {
                    _abortRequested = true;
                }
                // Drain any keystrokes that may have queued up while the dialog was open
                // (most importantly the second ESC of a double-press burst).
                while ((GetAsyncKeyState(27) & 0x8000) != 0) pumpUI();
                // Reset again after draining, so a press seen while the dialog was up does not
                // bring the prompt back on the next voucher.
                _escPressed = false;
            }
        }

        // _escPressed is set when the host thread receives a WM_KEYDOWN VK_ESCAPE forwarded by
        // the thread message hook — works regardless of which window currently has focus.
        private volatile bool _escPressed;

        /// <summary>
        /// Subscribed only between showProgressPopup and closeProgressPopup, so ESC counts only
        /// during posting; it sees every message on this thread.
        /// </summary>
        private void onThreadPreprocessMessage(ref System.Windows.Interop.MSG msg, ref bool handled)
        {
            const int WM_KEYDOWN = 0x0100;
            const int VK_ESCAPE  = 0x1B;
            // For WM_KEYDOWN the wParam carries the virtual key code.
            if (msg.message == WM_KEYDOWN && msg.wParam.ToInt32() == VK_ESCAPE)
                _escPressed = true;
            // handled stays false — let the message continue to its real target window
        }
        #endregion

        #region Progress popup
        // Drives the inline overlay on FrmCreateInterestVch.xaml.
        // IsConfirmOpen — set while the intro Yes/No prompt is showing. IsPosting — shows
        // the live progress view once the user accepts. ProgressVisible lets the aborting
        // confirm reuse the same overlay without showing the progress bar behind itself.
        public bool IsConfirmOpen { get; private set; }

        /// <summary>
        /// True shows the progress overlay; closeProgressPopup sets it back to false.
        /// </summary>
        private bool _isPosting;
        public bool IsPosting { get => _isPosting; set { _isPosting = value; onPropertyChanged(); } }

        private string _progressText;
        public string ProgressText { get => _progressText; set { _progressText = value; onPropertyChanged(); } }

        private int _progressPercent;
        public int ProgressPercent
        {
            get => _progressPercent;
            set { _progressPercent = value; onPropertyChanged(); onPropertyChanged(nameof(ProgressPercentText)); }
        }
        /// <summary>
        /// Computed on each read; ProgressPercent's setter announces it.
        /// </summary>
        public string ProgressPercentText => _progressPercent + "%";

        private bool _confirmingAbort;
        public bool ConfirmingAbort { get => _confirmingAbort; set { _confirmingAbort = value; onPropertyChanged(); onPropertyChanged(nameof(ProgressVisible)); } }
        /// <summary>
        /// The inverse of ConfirmingAbort, so the progress view hides while the inline abort
        /// confirm is shown.
        /// </summary>
        public bool ProgressVisible => !_confirmingAbort;

        public ICommand AbortYesCommand { get; }
        public ICommand AbortNoCommand { get; }

        // Pops up the overlay before posting starts. Also installs the thread-scope ESC hook
        // on the host's dispatcher so the user can abort later via the same gesture as XlSheet.
        private void showProgressPopup()
        {
            // Resets all overlay state so nothing from the previous run shows.
            ProgressPercent = 0;
            ProgressText    = "Please wait...";
            ConfirmingAbort = false;
            _escPressed     = false;
            IsPosting       = true;

            // ThreadPreprocessMessage is a static event, so the removal in closeProgressPopup is
            // needed to keep the hook from outliving the run and holding this view model.
            System.Windows.Interop.ComponentDispatcher.ThreadPreprocessMessage += onThreadPreprocessMessage;
            pumpUI();
        }

        private void closeProgressPopup()
        {
            System.Windows.Interop.ComponentDispatcher.ThreadPreprocessMessage -= onThreadPreprocessMessage;
            IsPosting       = false;
            ConfirmingAbort = false;
            pumpUI();
        }

        /// <summary>
        /// Sets the same flag the services poll, so a running post stops at its next check.
        /// </summary>
        public void AbortNow() => _abortRequested = true;

        // Lets pending dispatcher work (rendering, input) run before returning.
        private static void pumpUI()
        {
            // The nested frame ends once a Background-priority item runs, so work queued at higher
            // priority, such as layout, rendering and input, runs first. This needs the UI thread
            // and an existing Application.Current.
            var frame = new DispatcherFrame();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }
        #endregion

        #region IDataErrorInfo
        private string _error;
        public string Error => _error;

        /// <summary>
        /// The date must be non-blank and parse by the same rules as parseVchDate, and each account
        /// is required only while it is visible; the series and any other name return null, meaning
        /// no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string msg = null;
                switch (columnName)
                {
                    case nameof(VchDate):
                        if (string.IsNullOrWhiteSpace(VchDate)) msg = "Date cannot be blank.";
                        else if (!DateTime.TryParseExact(VchDate.Trim(), new[] { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy", "d/M/yyyy" },
                                     System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out _)
                                 && !DateTime.TryParse(VchDate, out _))
                            msg = "Date is not valid.";
                        break;
                    case nameof(IntPayableAcc):
                        if (IsPayableVisible && string.IsNullOrWhiteSpace(IntPayableAcc))
                            msg = "Interest payable account cannot be blank.";
                        break;
                    case nameof(IntRecAcc):
                        if (IsReceivableVisible && string.IsNullOrWhiteSpace(IntRecAcc))
                            msg = "Interest receivable account cannot be blank.";
                        break;
                    case nameof(VchSeries):
                        // optional in VB too; leave as-is
                        break;
                }
                return msg;
            }
        }

        private void validateProperty(string propertyName)
        {
            // Error holds the message for whichever field was validated last, or null when that
            // field is valid.
            _error = this[propertyName];
        }

        private string firstValidationError()
        {
            // Fields are checked in this order and the first message wins, so a blank date is
            // reported before a blank account; VchSeries never yields a message.
            string[] fields = { nameof(VchSeries), nameof(VchDate), nameof(IntPayableAcc), nameof(IntRecAcc) };
            foreach (var f in fields)
            {
                var err = this[f];
                if (!string.IsNullOrEmpty(err)) return err;
            }
            return null;
        }
        #endregion
    }
}
