/*
 * Runs one multi-purpose entry dialog whose title, visible sections, validation and result depend
 * on the GetTextFormType fixed at construction. Each constructor first stores the form type and
 * popup flag and wires SaveCommand. It then runs ApplyFormConfiguration, which hides every section
 * before showing the ones that type needs, fills fields from CompSettings or a caller-supplied
 * initial value, and builds the top bar from the title just set. After construction, callers push
 * extra data through the Set... methods, bind the view, and let Save dispatch to a per-type
 * validator. On success the validator usually sets _entryDone and raises RequestClose with true,
 * and the caller then reads GetResultValue, GetEWBEInvCancellationResult, UserItems or
 * SelectedUsersCsv.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Every bindable property follows one pattern: a backing field plus a setter that stores the
    /// value and raises PropertyChanged by nameof. Visibility of each form section is therefore
    /// driven only by the Show... flags, and the text boxes all write straight into these
    /// properties without intermediate copies.
    /// </summary>
    public class frmGetTextViewModel : INotifyPropertyChanged
    {
        // ── Form mode ─────────────────────────────────────────────────────────────────────
        private readonly GetTextFormType _formType;
        /// <summary>
        /// Read-only after construction. It hides the top bar and decides how the back button
        /// closes the form: in popup mode CloseRequested is raised, otherwise RequestClose with
        /// false or navigation. The (bool) and (formType, string) constructors always set it to
        /// true.
        /// </summary>
        private readonly bool isPopupMode;

        // ── Entry-done flag (distinguishes Save from Cancel for result getters) ────────────────
        private bool _entryDone;

        /// <summary>
        /// Set only by the bool constructor. It selects which CompSettings pair PaymentQRCode loads
        /// from and saves to: PaymentUPIName/PaymentUPIID when true, UPIName/UPIId when false.
        /// </summary>
        private readonly bool _isPaymentQRConfigMode;
        public bool IsPaymentQRConfigMode => _isPaymentQRConfigMode;
        /// <summary>
        /// SetBranchData reads this to decide whether branch UPI details should fill the fields.
        /// </summary>
        public GetTextFormType FormType => _formType;
        /// <summary>
        /// True only after a Save path that sets _entryDone. PaymentQRCode, B2CQRCode,
        /// CreateDefaultGSTMasters, UserActivityLog, Filter, SpecifyHSN, SpecifyTaxCategory,
        /// LabelSearch and NoOfRows close without setting it. For those types it stays false, and
        /// only the bool passed with RequestClose tells the caller the user confirmed.
        /// </summary>
        public bool EntryDone => _entryDone;

        // ── TopBar ─────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Derived from the popup flag and never raises PropertyChanged. This is sound here because
        /// isPopupMode is readonly and cannot change after binding.
        /// </summary>
        public bool ShowTopBar => !isPopupMode;
    // ObservableCollection to hold the users, with a 'IsSelected' property for each user
    // ── UserListing form state ────────────────────────────
    public ObservableCollection<UserSelectItem> UserItems { get; } = new ObservableCollection<UserSelectItem>();
    /// <summary>
    /// Defaults used by HoldRestorePicker. SchemeApplyList overwrites both texts through the
    /// PickerLabel and PickerHint setters in ApplyFormConfiguration.
    /// </summary>
    private string _pickerLabel = "Select Description";
    private string _pickerHint = "Select voucher to restore";
    /// <summary>
    /// Cleared by ApplyFormConfiguration only for CompShortName, DealerCode and UserListing. Those
    /// forms draw their own layout instead of the shared narration row.
    /// </summary>
    private bool _showStandardLayout = true;
    /// <summary>
    /// Kept until SetUserList receives non-blank banner text. A blank or null argument leaves
    /// whatever banner was shown before.
    /// </summary>
    private string _voucherSeriesText = "Voucher Series : All Series";

        // ── Layout properties ───────────────────────────────────────────────────────────────
        private double _narrationFieldWidth = double.NaN;   // NaN = auto (fills parent for Vertical)
        private HorizontalAlignment _narrationFieldAlignment = HorizontalAlignment.Stretch;
        private Orientation _narrationOrientation = Orientation.Vertical;
        private Thickness _narrationLabelMargin = new Thickness(0, 0, 0, 10);

        // ── Filter form state ───────────────────────────────────────────────────────────────────
        public ObservableCollection<string> FilterColumnList { get; } = new ObservableCollection<string>
        {
            "Name", "HSN Code", "Tax Category"
        };
        /// <summary>
        /// Starts empty and nothing in this class adds to it, so the caller must fill it before the
        /// SpecifyTaxCategory form can offer choices.
        /// </summary>
        public ObservableCollection<string> TaxCategoryList { get; } = new ObservableCollection<string>();

        // ── BillSundryAccount form state ─────────────────────────────────────────
        private bool _showSalesAccField = true;    // toggled per row-type in BSAccountsUC
        /// <summary>
        /// Only SaveBillSundryAccount reads this flag and ShowSalesAccField, to decide which
        /// account fields are required. ApplyFormConfiguration sets the separate
        /// ShowBSSalesAccField/ShowBSPurcAccField pair instead, so a caller that hides a field must
        /// clear the matching flag here to skip that field's required check.
        /// </summary>
        private bool _showPartyAccField = true;    // false for ExpenseIncome / CSOT

        // ── UserActivityLog form state ──────────────────────────────────────────
        private string _deleteTillDate = System.DateTime.Today.ToString("dd-MM-yyyy");

        // ── EWBE/Invoice Cancellation form state ──────────────────────────────────
        private bool _showCancelOnPortalToggle = true;
        /// <summary>
        /// The chosen string ends up in SelectedReason and is turned into a numeric code by
        /// GSTFunc.EWayEInvoiceReasonStr2Num in GetEWBEInvCancellationResult. Changing the wording
        /// of an entry changes what that conversion receives.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> ReasonList { get; } =
            new System.Collections.ObjectModel.ObservableCollection<string>
            {
                "Duplicate", "Order Cancelled", "Data Entry Mistake", "Others"
            };
        /// <summary>
        /// Refilled by SetHoldIdentifierList. The user's pick is stored in SelectedHoldIdentifier,
        /// which GetResultValue returns for HoldRestorePicker and SchemeApplyList.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> HoldIdentifierList { get; } =
            new System.Collections.ObjectModel.ObservableCollection<string>();

        // ── Constructors ───────────────────────────────────────────────────────────────────
        public frmGetTextViewModel(GetTextFormType formType)
            : this(formType, false)
        {
        }

        /// <summary>
        /// The order of steps matters. ApplyFormConfiguration sets titleText and resets every
        /// section flag before LoadDataFromCompSettings fills fields. The top menu copies titleText
        /// into TitleText when it is built, so building it any earlier would leave the bar with a
        /// null title.
        /// </summary>
        public frmGetTextViewModel(GetTextFormType formType, bool isPopup)
        {
            _formType = formType;
            isPopupMode = isPopup;

            // Initialize commands
            SaveCommand = new Commands.RelayCommand(_ => Save(), _ => CanSave());

            // Set default values based on form type
            ApplyFormConfiguration(formType);

            // Load data from CompSettings into properties
            LoadDataFromCompSettings();

            // Initialize top menu
            InitializeTopMenu();

            initializeTopMenu();
        }

        /// <summary>
        /// Always builds a popup PaymentQRCode form. The flag chooses between editing the stored
        /// payment UPI details (true) and starting with blank name and UPI id that save to the
        /// UPIName/UPIId settings (false).
        /// </summary>
        public frmGetTextViewModel(bool isPaymentQRConfig)
        {
            _isPaymentQRConfigMode = isPaymentQRConfig;
            _formType = GetTextFormType.PaymentQRCode;
            isPopupMode = true;

            // Initialize commands
            SaveCommand = new Commands.RelayCommand(_ => Save(), _ => CanSave());

            // Set default values based on form type
            ApplyFormConfiguration(_formType);

            // Load data from CompSettings into properties
            LoadDataFromCompSettings();

            // Initialize top menu
            InitializeTopMenu();

            initializeTopMenu();
        }

        /// <summary>Pre-populates narration textbox from the caller's current value (e.g. Voucher.CancelNarration).</summary>
        public void SetData(CancellationNarrationData data)
        {
            // A null argument is ignored and the narration keeps its current value. For most types
            // that value is still null, since only the EWB types reset it to "".
            if (data == null) return;
            // A null narration inside the data becomes "", so the bound text box never receives
            // null from this call.
            cancellationNarration = data.CancellationNarration ?? "";
        }

        /// <summary>
        /// Populates the UserListing form with the list of users to choose from.
        /// preSelectedCsv: comma-separated names that should be pre-checked (existing Visibility string).
        /// voucherSeriesText: banner text shown at top of the form (e.g. "Voucher Series : GST (Code - 507) : Sale").
        /// superUserName: if non-blank, SuperUser is added as the first entry, IsLocked = true, always checked.
        /// </summary>
        public void SetUserList(IEnumerable<string> users, string preSelectedCsv = null, string voucherSeriesText = null, string superUserName = null)
        {
            // Builds the selectable user list for the UserListing form. Calling it again discards
            // the previous rows and rebuilds them from scratch.
            if (!string.IsNullOrWhiteSpace(voucherSeriesText))
                VoucherSeriesText = voucherSeriesText;

            // Trim tokens so " Admin" matches "Admin", and compare case-insensitive.
            var preSel = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrWhiteSpace(preSelectedCsv))
            {
                // Example: " Admin, Clerk ,,clerk" yields the set {Admin, Clerk}. Empty tokens are
                // dropped, and because the set ignores case, "clerk" collapses into "Clerk".
                foreach (var tok in preSelectedCsv.Split(','))
                {
                    var name = tok.Trim();
                    if (name.Length > 0)
                    {
                        preSel.Add(name);
                    }
                }
            }

            // Clearing first lets the method run more than once without duplicating rows.
            UserItems.Clear();

            // SuperUser first, always checked, locked so user can't uncheck
            string su = superUserName?.Trim();
            // The null-conditional makes su null when no name is passed, which the blank checks
            // below treat the same as "" or whitespace.
            if (!string.IsNullOrWhiteSpace(su))
            {
                // The superuser row is always first, selected and locked. It is therefore always
                // included in SelectedUsersCsv, whatever preSelectedCsv says.
                UserItems.Add(new UserSelectItem { Name = su, IsLocked = true, IsSelected = true });
            }

            // Populate the collection: skip SuperUser because it's already added as a locked item above.
            if (users != null)
            {
                foreach (var u in users)
                {
                    // Blank entries are skipped and never become rows.
                    if (string.IsNullOrWhiteSpace(u)) continue;
                    // The comparison uses the trimmed name and ignores case. If users contains
                    // "admin " and the superuser is "Admin", that entry is skipped and the
                    // superuser appears only once, as the locked row.
                    if (!string.IsNullOrWhiteSpace(su) &&
                        string.Equals(u.Trim(), su, StringComparison.OrdinalIgnoreCase))
                        continue; // already added as locked row above
                    
                    // The row keeps the untrimmed original name, while pre-selection tests the
                    // trimmed one. " Clerk" is therefore shown with its leading space but is still
                    // checked when "clerk" appears in the CSV.
                    UserItems.Add(new UserSelectItem { Name = u, IsSelected = preSel.Contains(u.Trim()) });
                }
            }
        }

        // ── HoldRestorePicker public API ─────────────────────────────────────────
        public void SetHoldIdentifierList(System.Collections.Generic.IEnumerable<string> identifiers)
        {
            // Replaces the list entirely. A null sequence leaves it empty, which still clears any
            // earlier selection.
            HoldIdentifierList.Clear();
            if (identifiers != null)
                foreach (var id in identifiers) HoldIdentifierList.Add(id);
            // The selection resets to "" rather than null, so GetResultValue returns "" until the
            // user picks an entry.
            SelectedHoldIdentifier = "";
        }

        /// <summary>Pre-fills the identifier text box (used by HoldRestorePicker "bills on hold" and separator modes).</summary>
        public void SetHoldIdentifierDefault(string defaultValue)
        {
            // Writes into cancellationNarration, the same property the HoldIdentifier text box
            // binds to. That property also supplies the HoldIdentifier result after
            // SaveHoldIdentifier trims it.
            cancellationNarration = defaultValue ?? "";
        }

        // ── EWBEInvCancellation public API ──────────────────────────────────────

        public void SetEWBEInvData(string ewbNo, DateTime ewbDate, string einvAckNo, DateTime einvAckDate)
        {
            // Null numbers become "", so the emptiness checks below decide which lines appear. The
            // dates are stored as given and printed only next to a non-empty number.
            _ewbNo = ewbNo ?? "";
            _ewbDate = ewbDate;
            _einvAckNo = einvAckNo ?? "";
            _einvAckDate = einvAckDate;

            // Build heading text
            string heading = "The following details are found in this transaction:";
            // Each block is added only when its number is non-empty. With an empty E-Invoice ack
            // number, the heading holds the intro line and the E-Way Bill line only, with dates
            // formatted dd-MM-yyyy.
            if (!string.IsNullOrEmpty(_ewbNo))
                heading += $"\n\nE-Way Bill No.: {_ewbNo}  Dt. {_ewbDate:dd-MM-yyyy}";
            if (!string.IsNullOrEmpty(_einvAckNo))
                heading += $"\n\nE-Inv. Ack. No.: {_einvAckNo}  Dt. {_einvAckDate:dd-MM-yyyy}";
            EWBEInvHeading = heading;
        }

        /// <summary>
        /// Populates the form in EWBCancellationOnly mode (pure EWB cancel on portal).
        /// Shows a multi-line heading with the EWB No + Dt, and optional voucher + party
        /// + warning lines. Does not request an E/Inv ack date.
        /// </summary>
        public void SetEWBCancellationOnlyData(
            string ewbNo, DateTime ewbDate,
            string vchNo, DateTime vchDate,
            string partyName, bool hasEInvoice, bool isBeyond24Hours)
        {
            // Unlike SetEWBEInvData, the E-Way Bill line below is always written, even when the
            // number is empty. No E-Invoice ack data is stored by this method.
            _ewbNo = ewbNo ?? "";
            _ewbDate = ewbDate;

            string heading = "The following E-Way Bill will be cancelled on the government portal:";
            heading += "\n\nE-Way Bill No. :  " + _ewbNo;
            // A date is printed only when it is not DateTime.MinValue and its year is above 1900.
            // A default DateTime therefore adds no "Dt." part, and neither does any date in 1900
            // or earlier.
            if (_ewbDate != DateTime.MinValue && _ewbDate.Year > 1900)
                heading += $"    Dt. {_ewbDate:dd-MM-yyyy}";

            // The voucher line and its date appear only when CommonFnc.BlankStr reports the number
            // as non-blank. The date follows the same MinValue and 1900 rule as the E-Way Bill
            // date.
            if (!CommonFnc.BlankStr(vchNo))
            {
                heading += "\nVoucher        :  " + vchNo;
                if (vchDate != DateTime.MinValue && vchDate.Year > 1900)
                    heading += $"    Dt. {vchDate:dd-MM-yyyy}";
            }

            if (!CommonFnc.BlankStr(partyName))
                heading += "\nParty          :  " + partyName;

            // The notes are appended after the party line, each preceded by a blank line. Both can
            // appear together, E-Invoice note first.
            if (hasEInvoice)
                heading += "\n\nNote: This voucher also has an E-Invoice. Cancelling the E-Way Bill will NOT cancel the E-Invoice — the IRN stays active on the portal.";

            if (isBeyond24Hours)
                heading += "\n\nWarning: This E-Way Bill was generated more than 24 hours ago. The portal normally refuses cancellation after 24 hours.";

            EWBEInvHeading = heading;
        }

        /// <summary>
        /// Returns the result the caller needs after ShowDialog() returns:
        /// ReasonCode: 0 = portal cancellation not requested, 1-4 = valid reason, -1 = dialog cancelled
        /// ReasonRemark: the cancellation narration text box value
        /// </summary>
        public EWBEInvCancellationData GetEWBEInvCancellationResult()
        {
            // User cancelled the dialog
            if (!_entryDone)
                return new EWBEInvCancellationData { ReasonCode = -1, ReasonRemark = "" };

            // User OK'd but PortalCancellation not checked
            if (!CancelOnPortal)
                return new EWBEInvCancellationData { ReasonCode = 0, ReasonRemark = "" };

            // User OK'd with portal cancellation checked
            int reasonCode = GSTFunc.EWayEInvoiceReasonStr2Num(SelectedReason);
            // Reaching this point means the user confirmed with portal cancellation switched on.
            // The earlier checks run in order, so a dismissed dialog returns -1 even when the box
            // was ticked, and a confirmed dialog without the box returns 0. For
            // EWBCancellationOnly, CancelOnPortal is forced to true, so a confirmed dialog never
            // yields 0 unless something outside turns it off.
            var narration = (cancellationNarration ?? "");
            // The remark is returned as typed, untrimmed. SaveEWBEInvCancellation has already
            // rejected blank or whitespace-only remarks on this path.
            return new EWBEInvCancellationData { ReasonCode = reasonCode, ReasonRemark = narration };
        }

        // ── Constructor with initial value ──────────────────────────────────────
        public frmGetTextViewModel(GetTextFormType formType, string initialValue)
        {
            // Always a popup. This constructor skips LoadDataFromCompSettings, so PaymentQRCode
            // and B2CQRCode forms built here show only the initial name and empty UPI fields.
            // CreateDefaultGSTMasters built here starts with null tax rates, which fail parsing in
            // SaveGSTMasters.
            _formType = formType;
            isPopupMode = true;

            // Initialize commands
            SaveCommand = new Commands.RelayCommand(_ => Save(), _ => CanSave());

            // Set default values based on form type
            ApplyFormConfiguration(formType);

            // Set initial value based on form type
            SetInitialValue(initialValue);

            // Initialize top menu
            InitializeTopMenu();

            initializeTopMenu();
        }

        /// <summary>
        /// Builds a top bar with no star button whose back command is executeBackCommand. Its
        /// TitleText is a copy of titleText at this moment, so changing titleText later does not
        /// retitle the bar.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(executeBackCommand)
                 }
            };
        }

        /// <summary>
        /// Unlike ExecuteBackCommand, this ignores the command parameter. In tab mode it asks the
        /// owner to close through RequestClose with false instead of navigating.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            // In popup mode the popup is closed through CloseRequested. Otherwise RequestClose is
            // raised with false.
            if (isPopupMode)
            {
                // The popup host is expected to listen to CloseRequested. _entryDone is left
                // untouched, so result getters treat this as a cancel.
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // Passing false tells RequestClose listeners the form was dismissed, not saved.
                RequestClose?.Invoke(this, false);
            }
        }

        // ── TopBar Initialization ───────────────────────────────────────────
        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(ExecuteBackCommand)
                }
            };
        }

        /// <summary>
        /// In tab mode the command parameter must be a DependencyObject inside the page. Any other
        /// parameter, including null, makes the back button do nothing.
        /// </summary>
        private void ExecuteBackCommand(object parameter)
        {
            // Popup mode - close dialog
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            // Tab mode - navigate back in navigation service
            else
            {
                if (parameter is System.Windows.DependencyObject control)
                {
                    // Navigates back when the hosting frame has history. Otherwise the window that
                    // contains the control is closed, and if no window is found, nothing happens.
                    var navService = System.Windows.Navigation.NavigationService.GetNavigationService(control);
                    if (navService != null && navService.CanGoBack)
                    {
                        navService.GoBack();
                    }
                    else
                    {
                        var window = System.Windows.Window.GetWindow(control);
                        window?.Close();
                    }
                }
            }
        }

        // ── Configure form based on type ───────────────────────────────────
        private void ApplyFormConfiguration(GetTextFormType formType)
        {
            // Hide all sections first
            ShowName = false;
            // Every section flag is cleared before the switch, so each form type shows only what
            // its own case turns on. A new Show... flag must be reset here too, or it would keep a
            // value from an earlier call.
            ShowUpiId = false;
            ShowBankAccountNo = false;
            ShowIfscCode = false;
            ShowGstSection = false;
            ShowCancellationNarration = false;
            ShowItemAccount = false;
            ShowBillSundryAccount = false;
            ShowUserActivityLog = false;
            ShowEWBEInvCancellation = false;
            ShowFilter = false;
            ShowHsnCode = false;
            ShowTaxCategory = false;
            ShowHoldRestorePicker = false;
            ShowInfoText = false;
            ShowDealerCode = false;
            ShowCompShortName = false;
            ShowStandardLayout = true;

            // Reset layout to defaults
            NarrationFieldWidth = 350;
            // Compact defaults: a 350-pixel, left-aligned box under its label. Only ApplyDataPatch
            // overrides these below.
            NarrationFieldAlignment = HorizontalAlignment.Left;
            NarrationOrientation = Orientation.Vertical;
            NarrationLabelMargin = new Thickness(0, 0, 0, 10);
            NarrationLabelVerticalAlignment = VerticalAlignment.Top;
            ShowNarrationSeparator = false;

            // Each case sets the title, the button caption and the sections to show. Types that
            // share the narration text box (the narration types, OTP, HoldIdentifier, LabelSearch,
            // NoOfRows) differ here only by narrationLabel.
            switch (formType)
            {
                case GetTextFormType.PaymentQRCode:
                    titleText = "Payment QR Code Details";
                    buttonText = "OK";
                    // Only name and UPI id are shown. The bank and IFSC fields stay hidden for
                    // this type.
                    ShowName = true;
                    ShowUpiId = true;
                    break;

                case GetTextFormType.B2CQRCode:
                    titleText = "B2C QR Code";
                    buttonText = "OK";
                    ShowName = true;
                    ShowUpiId = true;
                    ShowBankAccountNo = true;
                    ShowIfscCode = true;
                    break;

                case GetTextFormType.CreateDefaultGSTMasters:
                    titleText = "Create Default GST Masters";
                    buttonText = "Proceed";
                    // The two tax-rate text boxes in this section are filled from
                    // CompSettings.Rate1 and Rate2 by LoadDataFromCompSettings.
                    ShowGstSection = true;
                    break;

                case GetTextFormType.CancellationNarration:
                    titleText = "Cancellation Narration";
                    buttonText = "OK";
                    narrationLabel = "Cancellation Narration";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.ModificationNarration:
                    titleText = "Modification Narration";
                    buttonText = "OK";
                    narrationLabel = "Modification Narration";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.ItemAccount:
                    titleText = "Ledger Posting";
                    buttonText = "OK";
                    ShowItemAccount = true;
                    itemName = "xxxxxxxxxxxxxxxxxx";
                    serialNumber = "xx";
                    break;

                case GetTextFormType.BillSundryAccount:
                    titleText = "Ledger Posting";
                    buttonText = "OK";
                    ShowBillSundryAccount = true;
                    // Both bill sundry account fields start visible. The caller hides them after
                    // construction through these properties.
                    ShowBSSalesAccField = true;
                    ShowBSPurcAccField = true;
                    billSundryName = "xxxxxxxxxxxxxxxxxx";
                    serialNumber = "xx";
                    break;

                case GetTextFormType.UserActivityLog:
                    titleText = "Delete User Activity Log";
                    buttonText = "Ok";
                    ShowUserActivityLog = true;
                    // Defaults to today in the exact dd-MM-yyyy format that SaveUserActivityLog
                    // parses with TryParseExact. Another format typed by the user is rejected
                    // there.
                    deleteTillDate = System.DateTime.Today.ToString("dd-MM-yyyy");
                    break;

                case GetTextFormType.EWBEInvCancellation:
                    titleText = "E-Way Bill / E-Invoice Cancellation";
                    buttonText = "OK";
                    ShowEWBEInvCancellation = true;
                    ShowCancelOnPortalToggle = true;
                    // The backing field already starts false, so this setter sees no change and
                    // does not touch ShowReasonAndRemarks. That is why the next line sets the
                    // collapsed state explicitly.
                    CancelOnPortal = false;
                    ShowReasonAndRemarks = false;
                    SelectedReason = "Duplicate";
                    cancellationNarration = "";
                    break;

                case GetTextFormType.EWBCancellationOnly:
                    titleText = "Cancel E-Way Bill";
                    buttonText = "Proceed";
                    ShowEWBEInvCancellation = true;       // shows the Reason + Remarks controls
                    ShowCancelOnPortalToggle = false;     // no Cancel on Govt Portal checkbox (always on)
                    // This changes CancelOnPortal from false to true, so its setter also switches
                    // ShowReasonAndRemarks on. The portal path in SaveEWBEInvCancellation and
                    // GetEWBEInvCancellationResult is therefore always taken for this type.
                    CancelOnPortal = true;                // force portal call
                    ShowReasonAndRemarks = true;          // always expanded
                    // Starting with a valid reason means only the remarks can fail the mandatory
                    // check when the user clicks Proceed.
                    SelectedReason = "Duplicate";          // default reason (valid option, no validation failure)
                    cancellationNarration = "";
                    break;

                case GetTextFormType.OTP:
                    titleText = "Specify OTP";
                    buttonText = "OK";
                    narrationLabel = "OTP";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.ApplyDataPatch:
                    titleText = "Apply Patch";
                    buttonText = "OK";
                    narrationLabel = "Patch No.";
                    ShowCancellationNarration = true;
                    // Apply Patch is the one single-row layout: the label sits beside a 500-pixel
                    // box, is vertically centred with a right margin of 16, and has a separator
                    // bar between label and box.
                    ShowInfoText = true;
                    infoText = "( Patch should be applied only if it is perscribed by Company - 'Sample Vendor Co.' or any of its Authorized Channel Partner )";
                    NarrationFieldWidth = 500;
                    NarrationFieldAlignment = HorizontalAlignment.Left;
                    NarrationOrientation = Orientation.Horizontal;
                    NarrationLabelMargin = new Thickness(0, 0, 16, 0);
                    NarrationLabelVerticalAlignment = VerticalAlignment.Center;
                    ShowNarrationSeparator = true;
                    break;

                case GetTextFormType.Filter:
                    titleText = "Filter";
                    buttonText = "OK";
                    // The Filter section offers FilterColumnList. Its result is read back as
                    // "column|value" by GetResultValue.
                    ShowFilter = true;
                    break;

                case GetTextFormType.SpecifyHSN:
                    titleText = "Update 'HSN Code' in All Rows";
                    buttonText = "OK";
                    ShowHsnCode = true;
                    break;

                case GetTextFormType.SpecifyTaxCategory:
                    titleText = "Update 'Tax Category' in All Rows";
                    buttonText = "OK";
                    ShowTaxCategory = true;
                    break;

                case GetTextFormType.HoldIdentifier:
                    titleText = "Enter Vch. Identity for Holding Bill";
                    buttonText = "OK";
                    narrationLabel = "Enter Vch. Identity";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.HoldRestorePicker:
                    titleText = "Select Voucher to Restore";
                    buttonText = "OK";
                    ShowHoldRestorePicker = true;
                    break;

                case GetTextFormType.SchemeApplyList:
                    titleText = "Select Scheme";
                    buttonText = "OK";
                    ShowHoldRestorePicker = true;
                    // Reuses the hold-restore picker section, with only its label and hint
                    // changed. The selection comes back through SelectedHoldIdentifier, and Save
                    // treats both types the same.
                    PickerLabel = "Scheme";
                    PickerHint = "Select scheme";
                    break;

                case GetTextFormType.LabelSearch:
                    titleText = "Search";
                    buttonText = "Search";
                    narrationLabel = "Find Text";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.CompShortName:
                    titleText = "Company Short Name";
                    buttonText = "OK";
                    narrationLabel = "Company Short Name";
                    // Turns off the shared layout, yet the result is still read from
                    // cancellationNarration and validated by SaveCompShortName.
                    ShowCompShortName = true;
                    ShowStandardLayout = false;
                    break;

                case GetTextFormType.NoOfRows:
                    titleText = "Add Row";
                    buttonText = "Ok";
                    narrationLabel = "Specify No. of Rows";
                    ShowCancellationNarration = true;
                    break;

                case GetTextFormType.DealerCode:
                    titleText = "Add Partner Code";
                    buttonText = "Save";
                    ShowDealerCode = true;
                    ShowStandardLayout = false;
                    // Clears both the code and any earlier validation message, so the form opens
                    // without an error shown.
                    dealerCode = "";
                    DealerCodeError = "";
                    break;

                case GetTextFormType.UserListing:
                    titleText = "Select Users";
                    buttonText = "Ok";
                    // Uses its own layout. The result is not returned by GetResultValue but read
                    // from UserItems or SelectedUsersCsv after RequestClose fires.
                    ShowUserListing = true;
                    ShowStandardLayout = false;
                    break;

                // An unlisted type gets a generic title with no section shown. Save has no case
                // for it either, so the OK button does nothing.
                default:
                    titleText = "Generic Form";
                    buttonText = "OK";
                    break;
            }
        }

        // ── Banner text shown at top of UserListing form (e.g. "Voucher Series : GST (Code - 507) : Sale") ──
        public string VoucherSeriesText
        {
            get => _voucherSeriesText;
            // Raising PropertyChanged here updates the banner when SetUserList changes it after
            // the view is bound.
            set { _voucherSeriesText = value; OnPropertyChanged(nameof(VoucherSeriesText)); }
        }

        /// <summary>
        /// Comma-separated names of the users currently marked IsSelected. Bound to the labelled rectangle.
        /// </summary>
        public string SelectedUsersCsv
        {
            // Recomputed on every read from the current rows. Items Admin (selected), Clerk
            // (unselected) and Audit (selected) give "Admin, Audit"; with no selection the result
            // is "".
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (var u in UserItems)
                {
                    if (!u.IsSelected) continue;
                    if (sb.Length > 0) sb.Append(", ");
                    sb.Append(u.Name);
                }
                return sb.ToString();
            }
        }

        // ── Load data from CompSettings ─────────────────────────────────────
        private void LoadDataFromCompSettings()
        {
            // Only three form types read stored settings. Every other type keeps the values set by
            // ApplyFormConfiguration or by the caller.
            switch (_formType)
            {
                case GetTextFormType.PaymentQRCode:
                    if (_isPaymentQRConfigMode)
                    {
                        // In config mode the stored payment UPI pair is loaded, with missing
                        // values shown as "".
                        name = CompSettings.PaymentUPIName ?? "";
                        upiId = CompSettings.PaymentUPIID ?? "";
                    }
                    else
                    {
                        // Outside config mode the form always opens blank, even if payment UPI
                        // details are stored.
                        name = "";
                        upiId = "";
                    }
                    break;

                case GetTextFormType.B2CQRCode:
                    // SetBranchData, when called later with branch details, overwrites these four
                    // values for the B2C form.
                    name = CompSettings.UPIName ?? "";
                    upiId = CompSettings.UPIId ?? "";
                    bankAccountNo = CompSettings.UPIBankAccNo ?? "";
                    ifscCode = CompSettings.UPIBankIFSC ?? "";
                    break;

                case GetTextFormType.CreateDefaultGSTMasters:
                    // Formatted with two decimals in the current culture, so 5 shows as "5.00".
                    // SaveGSTMasters parses with double.TryParse in the same culture, so the round
                    // trip holds.
                    taxRate1 = CompSettings.Rate1.ToString("0.00");
                    taxRate2 = CompSettings.Rate2.ToString("0.00");
                    break;
            }
        }

        // ── Set initial value for forms that pass a string ──────────────────
        private void SetInitialValue(string initialValue)
        {
            // Null or empty values change nothing. A whitespace-only value passes this check and
            // is stored as is.
            if (string.IsNullOrEmpty(initialValue)) return;

            switch (_formType)
            {
                case GetTextFormType.CancellationNarration:
                case GetTextFormType.ModificationNarration:
                    cancellationNarration = initialValue;
                    break;

                case GetTextFormType.PaymentQRCode:
                case GetTextFormType.B2CQRCode:
                    name = initialValue;
                    break;

                case GetTextFormType.ItemAccount:
                    // ItemAccount and BillSundryAccount both seed the sales/credit account field.
                    // The purchase field of BillSundryAccount cannot be pre-filled here.
                    salesAccToPostCr = initialValue;
                    break;

                case GetTextFormType.BillSundryAccount:
                    salesAccToPostCr = initialValue;
                    break;

                case GetTextFormType.SpecifyHSN:
                    hsnCode = initialValue;
                    break;

                case GetTextFormType.SpecifyTaxCategory:
                    taxCategory = initialValue;
                    break;

                case GetTextFormType.LabelSearch:
                case GetTextFormType.NoOfRows:
                    // LabelSearch and NoOfRows share the narration box, so the initial search text
                    // or row count lands in cancellationNarration.
                    cancellationNarration = initialValue;
                    break;
            }
        }

        // ── Result value read by the caller after the form closes ───────────
        public string GetResultValue()
        {
            // Reads the field that each form type binds its input to. Call it only after the
            // dialog closes with true, because the fields hold whatever the user left in them when
            // cancelling too.
            switch (_formType)
            {
                case GetTextFormType.CancellationNarration:
                case GetTextFormType.ModificationNarration:
                    return cancellationNarration ?? "";

                case GetTextFormType.PaymentQRCode:
                case GetTextFormType.B2CQRCode:
                    return name ?? "";

                case GetTextFormType.ItemAccount:
                    return salesAccToPostCr ?? "";

                case GetTextFormType.BillSundryAccount:
                    // String concatenation turns null into "", so an empty sales field with
                    // purchase account "Freight" gives "|Freight". The caller splits on "|" to
                    // recover both parts.
                    return salesAccToPostCr + "|" + purcAccToPostDr;

                case GetTextFormType.OTP:
                    return cancellationNarration ?? "";

                case GetTextFormType.ApplyDataPatch:
                    return cancellationNarration ?? "";

                case GetTextFormType.LabelSearch:
                case GetTextFormType.NoOfRows:
                    // LabelSearch and NoOfRows are trimmed, so "  12 " returns "12". The caller
                    // still has to parse the row count itself.
                    return (cancellationNarration ?? "").Trim();

                case GetTextFormType.CompShortName:
                    return (cancellationNarration ?? "").Trim();

                case GetTextFormType.Filter:
                    // Returns "column|value", for example "HSN Code|8471". Either part is empty
                    // when it was never set.
                    return filterOnColumn + "|" + filterValue;

                case GetTextFormType.SpecifyHSN:
                    return hsnCode ?? "";

                case GetTextFormType.SpecifyTaxCategory:
                    return taxCategory ?? "";

                case GetTextFormType.DealerCode:
                    // A blank dealer code is a valid result here, because SaveDealerCode accepts
                    // an empty code without contacting the server.
                    return (dealerCode ?? "").Trim();

                case GetTextFormType.HoldIdentifier:
                    return (cancellationNarration ?? "").Trim();

                case GetTextFormType.HoldRestorePicker:
                case GetTextFormType.SchemeApplyList:
                    // Returns "" when the user picked nothing, because SetHoldIdentifierList
                    // resets the selection to "".
                    return SelectedHoldIdentifier ?? "";

                default:
                    // CreateDefaultGSTMasters, UserActivityLog, the EWB types and UserListing
                    // carry no text result. They act inside Save or expose dedicated getters.
                    return "";
            }
        }

        // ── PROPERTIES ──────────────────────────────────────────────────────
        private string _titleText;
        /// <summary>
        /// Also sets the window title binding. The top bar keeps the copy taken when the menu was
        /// built.
        /// </summary>
        public string titleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(titleText)); }
        }

        // ── Layout Properties ─────────────────────────────────────────────────────────────
        /// <summary>
        /// Width of the narration/textbox row. NaN = auto-expand to fill parent.
        /// Set to a fixed pixel value (e.g. 350) for compact rows, or NaN for full-width forms.
        /// </summary>
        public double NarrationFieldWidth
        {
            // Numeric width bound to the narration row. ApplyFormConfiguration sets 350 for most
            // forms and 500 for Apply Patch, and double.NaN lets the box fill its parent.
            get => _narrationFieldWidth;
            set { _narrationFieldWidth = value; OnPropertyChanged(nameof(NarrationFieldWidth)); }
        }

        /// <summary>
        /// Horizontal alignment of the narration textbox control.
        /// </summary>
        public HorizontalAlignment NarrationFieldAlignment
        {
            get => _narrationFieldAlignment;
            set { _narrationFieldAlignment = value; OnPropertyChanged(nameof(NarrationFieldAlignment)); }
        }

        /// <summary>
        /// StackPanel orientation for the narration row.
        /// Vertical = label above field (default for most forms).
        /// Horizontal = label beside field (e.g. Apply Patch single-row form).
        /// </summary>
        public Orientation NarrationOrientation
        {
            get => _narrationOrientation;
            set { _narrationOrientation = value; OnPropertyChanged(nameof(NarrationOrientation)); }
        }

        /// <summary>
        /// Label margin — use bottom margin for Vertical, right margin for Horizontal.
        /// </summary>
        public Thickness NarrationLabelMargin
        {
            get => _narrationLabelMargin;
            set { _narrationLabelMargin = value; OnPropertyChanged(nameof(NarrationLabelMargin)); }
        }

        private VerticalAlignment _narrationLabelVerticalAlignment = VerticalAlignment.Top;
        public VerticalAlignment NarrationLabelVerticalAlignment
        {
            get => _narrationLabelVerticalAlignment;
            set { _narrationLabelVerticalAlignment = value; OnPropertyChanged(nameof(NarrationLabelVerticalAlignment)); }
        }

        private bool _showNarrationSeparator;
        /// <summary>
        /// When true, a vertical 2px separator bar is drawn between the label and textbox (Apply Patch form).
        /// </summary>
        public bool ShowNarrationSeparator
        {
            get => _showNarrationSeparator;
            set { _showNarrationSeparator = value; OnPropertyChanged(nameof(ShowNarrationSeparator)); }
        }

        private bool _showFilter;
        public bool ShowFilter
        {
            get => _showFilter;
            set { _showFilter = value; OnPropertyChanged(nameof(ShowFilter)); }
        }

        private bool _showHsnCode;
        public bool ShowHsnCode
        {
            get => _showHsnCode;
            set { _showHsnCode = value; OnPropertyChanged(nameof(ShowHsnCode)); }
        }

        private bool _showTaxCategory;
        public bool ShowTaxCategory
        {
            get => _showTaxCategory;
            set { _showTaxCategory = value; OnPropertyChanged(nameof(ShowTaxCategory)); }
        }

        private string _filterOnColumn;
        public string filterOnColumn
        {
            get => _filterOnColumn;
            set { _filterOnColumn = value; OnPropertyChanged(nameof(filterOnColumn)); }
        }

        private string _filterValue;
        public string filterValue
        {
            get => _filterValue;
            set { _filterValue = value; OnPropertyChanged(nameof(filterValue)); }
        }

        private string _hsnCode;
        public string hsnCode
        {
            get => _hsnCode;
            set { _hsnCode = value; OnPropertyChanged(nameof(hsnCode)); }
        }

        private string _taxCategory;
        public string taxCategory
        {
            get => _taxCategory;
            set { _taxCategory = value; OnPropertyChanged(nameof(taxCategory)); }
        }

        private string _dealerCode;
        /// <summary>
        /// Typing into the box clears any earlier server error, so a stale "invalid" message
        /// disappears as soon as the user edits the code.
        /// </summary>
        public string dealerCode
        {
            get => _dealerCode;
            set
            {
                _dealerCode = value;
                OnPropertyChanged(nameof(dealerCode));
                // HasDealerCodeError is checked first, so editing an already clean field does not
                // raise extra notifications for the error properties.
                if (HasDealerCodeError) DealerCodeError = "";
            }
        }

        private string _dealerCodeError;
        public string DealerCodeError
        {
            get => _dealerCodeError;
            // HasDealerCodeError is derived from this field, so both notifications are raised and
            // error styling follows the message text.
            set { _dealerCodeError = value; OnPropertyChanged(nameof(DealerCodeError)); OnPropertyChanged(nameof(HasDealerCodeError)); }
        }

        /// <summary>
        /// An empty string and null both count as no error.
        /// </summary>
        public bool HasDealerCodeError => !string.IsNullOrEmpty(_dealerCodeError);

        private bool _validatingDealerCode;
        /// <summary>
        /// True while the partner code is being checked on the server. SaveDealerCode uses it to
        /// ignore repeated Save clicks during that time.
        /// </summary>
        public bool ValidatingDealerCode
        {
            get => _validatingDealerCode;
            set { _validatingDealerCode = value; OnPropertyChanged(nameof(ValidatingDealerCode)); }
        }

        private string _buttonText;
        public string buttonText
        {
            get => _buttonText;
            set { _buttonText = value; OnPropertyChanged(nameof(buttonText)); }
        }

        private string _narrationLabel;
        public string narrationLabel
        {
            get => _narrationLabel;
            set { _narrationLabel = value; OnPropertyChanged(nameof(narrationLabel)); }
        }

        // Section visibility
        private bool _showName;
        public bool ShowName
        {
            get => _showName;
            set { _showName = value; OnPropertyChanged(nameof(ShowName)); }
        }

        private bool _showUpiId;
        public bool ShowUpiId
        {
            get => _showUpiId;
            set { _showUpiId = value; OnPropertyChanged(nameof(ShowUpiId)); }
        }

        private bool _showBankAccountNo;
        public bool ShowBankAccountNo
        {
            get => _showBankAccountNo;
            set { _showBankAccountNo = value; OnPropertyChanged(nameof(ShowBankAccountNo)); }
        }

        private bool _showIfscCode;
        public bool ShowIfscCode
        {
            get => _showIfscCode;
            set { _showIfscCode = value; OnPropertyChanged(nameof(ShowIfscCode)); }
        }

        private bool _showGstSection;
        public bool ShowGstSection
        {
            get => _showGstSection;
            set { _showGstSection = value; OnPropertyChanged(nameof(ShowGstSection)); }
        }

        private bool _showCancellationNarration;
        public bool ShowCancellationNarration
        {
            get => _showCancellationNarration;
            set { _showCancellationNarration = value; OnPropertyChanged(nameof(ShowCancellationNarration)); }
        }

        private bool _showItemAccount;
        public bool ShowItemAccount
        {
            get => _showItemAccount;
            set { _showItemAccount = value; OnPropertyChanged(nameof(ShowItemAccount)); }
        }

        private bool _showBillSundryAccount;
        public bool ShowBillSundryAccount
        {
            get => _showBillSundryAccount;
            set { _showBillSundryAccount = value; OnPropertyChanged(nameof(ShowBillSundryAccount)); }
        }

        // ── Dual-field toggles for BillSundryAccount (purchase/expense use PartyAccount instead of SalesAccount) ─
        private bool _showBSSalesAccField = true;
        public bool ShowBSSalesAccField
        {
            get => _showBSSalesAccField;
            set { _showBSSalesAccField = value; OnPropertyChanged(nameof(ShowBSSalesAccField)); }
        }

        private bool _showBSPurcAccField = true;
        public bool ShowBSPurcAccField
        {
            get => _showBSPurcAccField;
            set { _showBSPurcAccField = value; OnPropertyChanged(nameof(ShowBSPurcAccField)); }
        }

        private bool _showUserActivityLog;
        public bool ShowUserActivityLog
        {
            get => _showUserActivityLog;
            set { _showUserActivityLog = value; OnPropertyChanged(nameof(ShowUserActivityLog)); }
        }

        private bool _showEWBEInvCancellation;
        public bool ShowEWBEInvCancellation
        {
            get => _showEWBEInvCancellation;
            set { _showEWBEInvCancellation = value; OnPropertyChanged(nameof(ShowEWBEInvCancellation)); }
        }

        private bool _showHoldRestorePicker;
        public bool ShowHoldRestorePicker
        {
            get => _showHoldRestorePicker;
            set { _showHoldRestorePicker = value; OnPropertyChanged(nameof(ShowHoldRestorePicker)); }
        }

        public string PickerLabel
        {
            get => _pickerLabel;
            set { _pickerLabel = value; OnPropertyChanged(nameof(PickerLabel)); }
        }

        public string PickerHint
        {
            get => _pickerHint;
            set { _pickerHint = value; OnPropertyChanged(nameof(PickerHint)); }
        }

        private bool _showInfoText;
        public bool ShowInfoText
        {
            get => _showInfoText;
            set { _showInfoText = value; OnPropertyChanged(nameof(ShowInfoText)); }
        }

        private bool _showDealerCode;
        public bool ShowDealerCode
        {
            get => _showDealerCode;
            set { _showDealerCode = value; OnPropertyChanged(nameof(ShowDealerCode)); }
        }

        private bool _showCompShortName;
        public bool ShowCompShortName
        {
            get => _showCompShortName;
            set { _showCompShortName = value; OnPropertyChanged(nameof(ShowCompShortName)); }
        }

        public bool ShowStandardLayout
        {
            get => _showStandardLayout;
            set { _showStandardLayout = value; OnPropertyChanged(nameof(ShowStandardLayout)); }
        }

        private bool _showUserListing;
        public bool ShowUserListing
        {
            get => _showUserListing;
            set { _showUserListing = value; OnPropertyChanged(nameof(ShowUserListing)); }
        }

        private string _infoText;
        public string infoText
        {
            get => _infoText;
            set { _infoText = value; OnPropertyChanged(nameof(infoText)); }
        }

        // Input values
        private string _name;
        public string name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(nameof(name)); }
        }

        private string _upiId;
        public string upiId
        {
            get => _upiId;
            set { _upiId = value; OnPropertyChanged(nameof(upiId)); }
        }

        private string _bankAccountNo;
        public string bankAccountNo
        {
            get => _bankAccountNo;
            set { _bankAccountNo = value; OnPropertyChanged(nameof(bankAccountNo)); }
        }

        private string _ifscCode;
        public string ifscCode
        {
            get => _ifscCode;
            set { _ifscCode = value; OnPropertyChanged(nameof(ifscCode)); }
        }

        private string _taxRate1;
        public string taxRate1
        {
            get => _taxRate1;
            set { _taxRate1 = value; OnPropertyChanged(nameof(taxRate1)); }
        }

        private string _taxRate2;
        public string taxRate2
        {
            get => _taxRate2;
            set { _taxRate2 = value; OnPropertyChanged(nameof(taxRate2)); }
        }

        private string _cancellationNarration;
        public string cancellationNarration
        {
            get => _cancellationNarration;
            set { _cancellationNarration = value; OnPropertyChanged(nameof(cancellationNarration)); }
        }

        // ItemAccount fields
        private string _itemName;
        public string itemName
        {
            get => _itemName;
            set { _itemName = value; OnPropertyChanged(nameof(itemName)); }
        }

        private string _serialNumber;
        public string serialNumber
        {
            get => _serialNumber;
            set { _serialNumber = value; OnPropertyChanged(nameof(serialNumber)); }
        }

        // BillSundryAccount fields
        private string _billSundryName;
        public string billSundryName
        {
            get => _billSundryName;
            set { _billSundryName = value; OnPropertyChanged(nameof(billSundryName)); }
        }

        private string _salesAccToPostCr;
        public string salesAccToPostCr
        {
            get => _salesAccToPostCr;
            set { _salesAccToPostCr = value; OnPropertyChanged(nameof(salesAccToPostCr)); }
        }

        private string _purcAccToPostDr;
        public string purcAccToPostDr
        {
            get => _purcAccToPostDr;
            set { _purcAccToPostDr = value; OnPropertyChanged(nameof(purcAccToPostDr)); }
        }

        private string _salesAccLabel;
        public string salesAccLabel
        {
            // A null label falls back to the default text, so setting it to null restores the
            // original wording. The same label appears in the required-field warnings.
            get => _salesAccLabel ?? "Sales Acc. to Post (Cr.)";
            set { _salesAccLabel = value; OnPropertyChanged(nameof(salesAccLabel)); }
        }

        private string _purcAccLabel;
        public string purcAccLabel
        {
            // The same fallback applies to the purchase label used in the SaveBillSundryAccount
            // warning.
            get => _purcAccLabel ?? "Purc. Acc. to Post (Dr.)";
            set { _purcAccLabel = value; OnPropertyChanged(nameof(purcAccLabel)); }
        }

        /// <summary>
        /// Read by SaveBillSundryAccount to decide whether the sales account is mandatory. It
        /// starts true and nothing in this class changes it.
        /// </summary>
        public bool ShowSalesAccField
        {
            get => _showSalesAccField;
            set { _showSalesAccField = value; OnPropertyChanged(nameof(ShowSalesAccField)); }
        }

        public bool ShowPartyAccField
        {
            get => _showPartyAccField;
            set { _showPartyAccField = value; OnPropertyChanged(nameof(ShowPartyAccField)); }
        }

        private string _selectedHoldIdentifier;
        /// <summary>
        /// Bound to the picker selection and returned as the result for HoldRestorePicker and
        /// SchemeApplyList.
        /// </summary>
        public string SelectedHoldIdentifier
        {
            get => _selectedHoldIdentifier;
            set
            {
                _selectedHoldIdentifier = value;
                OnPropertyChanged(nameof(SelectedHoldIdentifier));
            }
        }

        // UserActivityLog fields
        public string deleteTillDate
        {
            // Kept as text so the user can type freely. Its format is checked only when Save runs.
            get => _deleteTillDate;
            set { _deleteTillDate = value; OnPropertyChanged(nameof(deleteTillDate)); }
        }

        // ── EWBEInvCancellation fields ──────────────────────────────────────────
        private string _ewbNo;
        /// <summary>
        /// These values are used only to build EWBEInvHeading and are not part of any result.
        /// </summary>
        private DateTime _ewbDate;
        private string _einvAckNo;
        private DateTime _einvAckDate;

        private bool _cancelOnPortal;
        public bool CancelOnPortal
        {
            get => _cancelOnPortal;
            set
            {
                // The change guard means setting the same value twice does nothing, including
                // leaving ShowReasonAndRemarks alone. ApplyFormConfiguration relies on this when
                // it sets both properties.
                if (_cancelOnPortal != value)
                {
                    // Ticking the box reveals the reason and remarks controls, and unticking hides
                    // them. Their values are kept, but they are ignored when the box is off.
                    _cancelOnPortal = value;
                    OnPropertyChanged(nameof(CancelOnPortal));
                    // Reason + Remarks are always mandatory when portal cancel is checked,
                    // so the sections show/hide in lock-step with the checkbox.
                    ShowReasonAndRemarks = value;
                }
            }
        }

        private bool _showReasonAndRemarks;
        public bool ShowReasonAndRemarks
        {
            get => _showReasonAndRemarks;
            set { _showReasonAndRemarks = value; OnPropertyChanged(nameof(ShowReasonAndRemarks)); }
        }

        private string _selectedReason;
        public string SelectedReason
        {
            get => _selectedReason;
            set { _selectedReason = value; OnPropertyChanged(nameof(SelectedReason)); }
        }

        public bool ShowCancelOnPortalToggle
        {
            get => _showCancelOnPortalToggle;
            set { _showCancelOnPortalToggle = value; OnPropertyChanged(nameof(ShowCancelOnPortalToggle)); }
        }

        private string _ewbEInvHeading;
        public string EWBEInvHeading
        {
            get => _ewbEInvHeading;
            set { _ewbEInvHeading = value; OnPropertyChanged(nameof(EWBEInvHeading)); }
        }

        // ── COMMANDS ────────────────────────────────────────────────────────
        public ICommand SaveCommand { get; }

        private ICommand _closeCommand;
        /// <summary>
        /// Created on first use and then reused. It raises RequestClose with false and leaves
        /// _entryDone false, so result getters treat it as a cancel.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ??= new Commands.RelayCommand(_ => RequestClose?.Invoke(this, false));

        // ── COMMAND IMPLEMENTATIONS ─────────────────────────────────────────
        private bool CanSave()
        {
            // The Save button is never disabled. Every check happens inside the per-type Save
            // methods, which show a warning and return without closing.
            return true;
        }

        /// <summary>
        /// Any exception thrown while a Save method runs synchronously becomes an error popup, and
        /// the dialog stays open. SaveDealerCode is async void, so its own try/catch handles
        /// failures after its await.
        /// </summary>
        private void Save()
        {
            try
            {
                switch (_formType)
                {
                    case GetTextFormType.PaymentQRCode:
                        SavePaymentQRCode();
                        break;

                    case GetTextFormType.B2CQRCode:
                        SaveB2CQRCode();
                        break;

                    case GetTextFormType.CreateDefaultGSTMasters:
                        SaveGSTMasters();
                        break;

                    case GetTextFormType.CancellationNarration:
                        SaveCancellationNarration();
                        break;

                    case GetTextFormType.ModificationNarration:
                        SaveModificationNarration();
                        break;

                    case GetTextFormType.ItemAccount:
                        SaveItemAccount();
                        break;

                    case GetTextFormType.BillSundryAccount:
                        SaveBillSundryAccount();
                        break;

                    case GetTextFormType.UserActivityLog:
                        SaveUserActivityLog();
                        break;

                    case GetTextFormType.EWBEInvCancellation:
                    case GetTextFormType.EWBCancellationOnly:
                        SaveEWBEInvCancellation();
                        break;

                    case GetTextFormType.OTP:
                        SaveOTP();
                        break;

                    case GetTextFormType.ApplyDataPatch:
                        SaveApplyDataPatch();
                        break;

                    case GetTextFormType.Filter:
                    case GetTextFormType.SpecifyHSN:
                    case GetTextFormType.SpecifyTaxCategory:
                    case GetTextFormType.LabelSearch:
                    case GetTextFormType.NoOfRows:
                        // These forms close straight away with true and without validation.
                        // _entryDone stays false, so callers check the RequestClose argument and
                        // then call GetResultValue.
                        RequestClose?.Invoke(this, true);
                        break;

                    case GetTextFormType.HoldIdentifier:
                        SaveHoldIdentifier();
                        break;

                    case GetTextFormType.HoldRestorePicker:
                    case GetTextFormType.SchemeApplyList:
                        SaveHoldRestorePicker();
                        break;

                    case GetTextFormType.DealerCode:
                        SaveDealerCode();
                        break;

                    case GetTextFormType.UserListing:
                        // No validation is done. The caller reads the selection from UserItems or
                        // SelectedUsersCsv.
                        _entryDone = true;
                        RequestClose?.Invoke(this, true);
                        break;

                    case GetTextFormType.CompShortName:
                        SaveCompShortName();
                        break;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"An error occurred: {ex.Message}");
            }
        }

        private void SaveHoldIdentifier()
        {
            // Trimming first means an identifier of only spaces is treated as blank and rejected.
            var val = (cancellationNarration ?? "").Trim();
            if (string.IsNullOrEmpty(val))
            {
                PopupService.Instance.ShowWarning("Identifier Required !",
                    "Identifier cannot be left blank.");
                return;
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private async void SaveDealerCode()
        {
            var code = (dealerCode ?? "").Trim();
            // An empty code counts as a successful entry: the dialog closes with true, and
            // GetResultValue returns "".
            if (string.IsNullOrEmpty(code))
            {
                _entryDone = true;
                RequestClose?.Invoke(this, true);
                return;
            }

            // Prevents a second server call while the first is still awaiting, for example after a
            // double click.
            if (ValidatingDealerCode) return;

            // Clears the old message before validating, so only the outcome of this attempt is
            // shown.
            DealerCodeError = "";
            ValidatingDealerCode = true;
            try
            {
                var client = new Heimdall.Licensing.LicenseApiClient();
                // Only the trimmed code is sent. The default value is passed for the second
                // argument.
                var result = await client.ValidatePartnerAsync(code, default);
                if (result.Valid)
                {
                    _entryDone = true;
                    RequestClose?.Invoke(this, true);
                }
                else
                {
                    // The server's message is shown when it has one. Otherwise a fixed "Invalid
                    // partner code" text is used, and the dialog stays open for correction.
                    DealerCodeError = string.IsNullOrWhiteSpace(result.ErrorMessage)
                        ? "Invalid partner code"
                        : result.ErrorMessage;
                }
            }
            catch (Exception)
            {
                // Any failure of the call shows the same connection message, whatever the
                // exception type.
                DealerCodeError = "Could not reach the server. Please check your connection and try again.";
            }
            finally
            {
                // Runs on every path, so the Save button works again after a failure or an invalid
                // code.
                ValidatingDealerCode = false;
            }
        }

        private void SaveCompShortName()
        {
            // The text is trimmed before both checks, so "  " counts as blank. "ABC.1" is refused
            // for its period, and "ABC1" passes.
            var val = (cancellationNarration ?? "").Trim();
            if (string.IsNullOrEmpty(val))
            {
                PopupService.Instance.ShowWarning("Company Short Name Required !",
                    "Company Short Name cannot be left blank.");
                return;
            }
            if (val.Contains("."))
            {
                PopupService.Instance.ShowWarning("Invalid Company Short Name !",
                    "Company Short Name cannot contain a '.' (period).");
                return;
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveHoldRestorePicker()
        {
            // No validation is done. An empty selection is accepted and returned as "".
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        /// <summary>
        /// Both branches require a non-blank name and a UPI id containing "@": "shop@bank" passes,
        /// "shop" fails. Neither branch sets _entryDone, so only the RequestClose argument reports
        /// success.
        /// </summary>
        private void SavePaymentQRCode()
        {
            if (_isPaymentQRConfigMode)
            {
                // Receipt voucher → store to CompSettings
                if (string.IsNullOrWhiteSpace(name))
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!", "Name cannot be blank.");
                    return;
                }
                if (string.IsNullOrWhiteSpace(upiId))
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!", "UPI Id cannot be blank.");
                    return;
                }
                if (!upiId.Contains("@"))
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!", "Invalid upi id.");
                    return;
                }

                // Saved to the payment UPI settings, the same pair LoadDataFromCompSettings reads
                // in config mode.
                CompSettings.PaymentUPIName = name ?? "";
                CompSettings.PaymentUPIID = upiId ?? "";
                RequestClose?.Invoke(this, true);
            }
            else
            {
                // B2C form → store to CompSettings
                if (string.IsNullOrWhiteSpace(name))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Name is required.");
                    return;
                }
                if (string.IsNullOrWhiteSpace(upiId))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "UPI ID is required.");
                    return;
                }

                // UPI ID must contain "@"
                if (!upiId.Contains("@"))
                {
                    PopupService.Instance.ShowWarning("Invalid Data !!", "Invalid upi id.");
                    return;
                }

                // Outside config mode the values go to the general UPIName/UPIId settings, which
                // the B2C form also loads.
                CompSettings.UPIName = name ?? "";
                CompSettings.UPIId = upiId ?? "";
                RequestClose?.Invoke(this, true);
            }
        }

        private BranchDTO _branchDet;
        /// <summary>
        /// The branch is stored for every form type, but only B2CQRCode copies its UPI details into
        /// the fields. Call this after construction, because it overwrites values loaded from
        /// CompSettings.
        /// </summary>
        public void SetBranchData(BranchDTO branchDet)
        {
            _branchDet = branchDet;
            if (FormType == GetTextFormType.B2CQRCode && _branchDet != null)
            {
                name = _branchDet.UPIName ?? "";
                upiId = _branchDet.UPIId ?? "";
                bankAccountNo = _branchDet.UPIBankAccNo ?? "";
                ifscCode = _branchDet.UPIBankIFSC ?? "";
            }
        }

        /// <summary>
        /// Only name and UPI id are required here. The "@" check of SavePaymentQRCode is not done,
        /// and the bank account and IFSC may be blank.
        /// </summary>
        private void SaveB2CQRCode()
        {
            // Validate form fields
            if (string.IsNullOrWhiteSpace(name))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Name is required.");
                return;
            }
            if (string.IsNullOrWhiteSpace(upiId))
            {
                PopupService.Instance.ShowWarning("Validation Error", "UPI ID is required.");
                return;
            }

            // With branch details set, the edited values go into the stored _branchDet object and
            // CompSettings is left unchanged. Without them, CompSettings is updated instead.
            if (_branchDet != null)
            {
                _branchDet.UPIName = name ?? "";
                _branchDet.UPIId = upiId ?? "";
                _branchDet.UPIBankAccNo = bankAccountNo ?? "";
                _branchDet.UPIBankIFSC = ifscCode ?? "";
            }
            else
            {
                // Fallback to CompSettings if no branch data provided
                CompSettings.UPIName = name ?? "";
                CompSettings.UPIId = upiId ?? "";
                CompSettings.UPIBankAccNo = bankAccountNo ?? "";
                CompSettings.UPIBankIFSC = ifscCode ?? "";
            }
            RequestClose?.Invoke(this, true);
        }

        /// <summary>
        /// Rates are parsed in the current culture. Negative values are rejected and 0 is accepted,
        /// so "0.00" is a valid rate.
        /// </summary>
        private void SaveGSTMasters()
        {
            // Validate tax rates
            if (!double.TryParse(taxRate1, out double rate1) || rate1 < 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter a valid Tax Rate 1.");
                return;
            }
            if (!double.TryParse(taxRate2, out double rate2) || rate2 < 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter a valid Tax Rate 2.");
                return;
            }

            // The settings are updated before the masters are created, so the new rates remain
            // stored even if creation reports failure.
            CompSettings.Rate1 = rate1;
            CompSettings.Rate2 = rate2;

            var compService = new CompanyService();
            var isCreated = compService.createStPtTypes(brCode: 1, rate1: rate1, rate2: rate2, saveForMultiCust: false, saveForBranch: true);

            if (isCreated)
            {
                PopupService.Instance.ShowSuccess("Create Default GST Masters !!",
                    "Default Sale / Purchase Type, Bill Sundries, Item Masters and Account masters for GST created Successfully.");

                // GetOption2 returns 2 for the second option, "Yes". Only then is a series named
                // "GST" saved for each listed voucher type.
                if (PopupService.Instance.GetOption2(
                    "Do you want to create separate voucher series(s) for GST ?",
                    "No", "Yes", "Create GST Voucher Series(s) !!") == 2)
                {
                    int[] gstVchTypes = { 9, 2, 3, 10, 18, 17 };
                    foreach (int vchTyp in gstVchTypes)
                    {
                        VchHelper.SaveVchSeriesForMultiSeriesCreation("GST", vchTyp);
                    }
                    PopupService.Instance.ShowSuccess("Create GST Voucher Series(s) !!",
                        "GST Voucher Series(s) created Successfully.");
                }

                PopupService.Instance.ShowSuccess(
                    "Success",
                    "GST Masters created successfully.");
            }

            RequestClose?.Invoke(this, true);
        }

        private void SaveCancellationNarration()
        {
            // Only in popup mode is the narration also pushed through SaveRequested, before
            // RequestClose, so handlers receive the text while the dialog is still open.
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, new CancellationNarrationData
                {
                    CancellationNarration = cancellationNarration ?? ""
                });
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveModificationNarration()
        {
            // No validation: an empty modification narration is accepted, and GetResultValue
            // returns "".
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveItemAccount()
        {
            // The required-field warning uses salesAccLabel, so a caller that renames the field
            // also changes the wording of the warning.
            if (string.IsNullOrWhiteSpace(salesAccToPostCr))
            {
                PopupService.Instance.ShowWarning("Validation Error", $"{salesAccLabel} is required.");
                return;
            }

            // Masters: the account named here will be auto-debited/credited to on
            // save, so reject selections that were blocked via Day-Book → Edit.
            var acService = new AccountService();
            // The lookup uses the trimmed name. If no account is found, acDTO is null and the
            // value is accepted, so only blocked existing accounts are refused.
            var acDTO = acService.getAccountByName(salesAccToPostCr.Trim());
            if (acDTO != null && acDTO.MasterBlocked)
            {
                // The warning includes the account's blocked notes, and the dialog stays open for
                // another choice.
                PopupService.Instance.ShowWarning("Invalid Selection !!",
                    $"Account - {salesAccToPostCr.Trim()} - is blocked. ({acDTO.BlockedNotes})");
                return;
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveBillSundryAccount()
        {
            // Each field is required only while its Show flag is true. With ShowPartyAccField
            // false, an empty purchase account passes, and GetResultValue returns "Sales|".
            if (ShowSalesAccField && string.IsNullOrWhiteSpace(salesAccToPostCr))
            {
                PopupService.Instance.ShowWarning("Validation Error", $"{salesAccLabel} is required.");
                return;
            }
            if (ShowPartyAccField && string.IsNullOrWhiteSpace(purcAccToPostDr))
            {
                PopupService.Instance.ShowWarning("Validation Error", $"{purcAccLabel} is required.");
                return;
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveUserActivityLog()
        {
            // Whitespace is rejected first. TryParseExact then needs exactly two-digit day and
            // month with a four-digit year, so a single-digit day such as 5 fails.
            if (string.IsNullOrWhiteSpace(deleteTillDate))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Delete Till Date is required.");
                return;
            }

            if (!DateTime.TryParseExact(deleteTillDate, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var parsedTillDate))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Invalid date format. Please use dd-MM-yyyy.");
                return;
            }

            // The deletion runs only in the Yes callback, using the parsed date captured above.
            // "No" runs the empty callback and leaves the dialog open.
            PopupService.Instance.ShowMessage(
                MessageBoxType.Information,
                "Confirm Delete",
                $"Do you want to Delete User Activity Log till '{deleteTillDate}'?",
                "Yes",
                "No",
                () =>
                {
                    try
                    {
                        var userLogService = new Controller.Services.UserLogService();
                        // The service returns its message through the out parameter, and that text
                        // is shown as the success popup.
                        userLogService.deleteUserLogTillDate(parsedTillDate, out var result);
                        PopupService.Instance.ShowSuccess("Success", result);
                        RequestClose?.Invoke(this, true);
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the callback is caught here, because the outer catch in
                        // Save has already returned by the time the callback runs.
                        PopupService.Instance.ShowError("Error", $"Error deleting user activity log: {ex.Message}");
                    }
                },
                () => { }
            );
        }

        private void SaveEWBEInvCancellation()
        {
            // User wants to cancel on portal → both reason and remarks are mandatory.
            if (CancelOnPortal)
            {
                // Both checks apply only while portal cancellation is on. With it off, the dialog
                // closes at once and GetEWBEInvCancellationResult returns code 0.
                if (string.IsNullOrWhiteSpace(SelectedReason))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Reason is mandatory.");
                    return;
                }
                // Whitespace-only remarks are rejected, so the narration returned as ReasonRemark
                // is never blank on the portal path.
                if (string.IsNullOrWhiteSpace(cancellationNarration))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Remarks is mandatory.");
                    return;
                }
            }
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        private void SaveOTP()
        {
            // No validation is done. An empty OTP closes the dialog and is returned as "".
            _entryDone = true;
            RequestClose?.Invoke(this, true);
        }

        /// <summary>
        /// Trimmed patch numbers listed here are refused before any database call. The set ignores
        /// case, so lower-case input matches too.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<string> _deprecatedPatches = new(StringComparer.OrdinalIgnoreCase)
        {
            "TE1"
        };

        private void SaveApplyDataPatch()
        {
            // The input is trimmed and checked in three steps: blank, listed as no longer
            // applicable, then applied to the database. Only a successful apply closes the dialog.
            var patchNo = (cancellationNarration ?? "").Trim();
            if (string.IsNullOrEmpty(patchNo))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention,
                    "Invalid Data!!",
                    "Specify Patch No.!",
                    "OK", "");
                return;
            }

            if (_deprecatedPatches.Contains(patchNo))
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention,
                    "Patch Not Applicable",
                    $"The patch '{patchNo}' is no longer applicable in the current version.",
                    "OK", "");
                return;
            }

            // The patch number goes to the busy object's ApplyPatchOnDatabase. On a false result
            // the "Invalid Patch No." message is shown, and the dialog stays open for another try.
            bool success = (bool)BusyObj.os.ApplyPatchOnDatabase(patchNo);
            if (success)
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Success,
                    "Applied Data Patch!!",
                    "Data Patch applied Successfully.",
                    "OK", "");
                _entryDone = true;
                RequestClose?.Invoke(this, true);
            }
            else
            {
                PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Attention,
                    "Invalid Data!!",
                    "Invalid Patch No.!",
                    "OK", "");
            }
        }

        /// <summary>
        /// SaveRequested is raised only by SaveCancellationNarration in popup mode, and carries the
        /// narration text.
        /// </summary>
        public event EventHandler<CancellationNarrationData> SaveRequested;
        /// <summary>
        /// Raised by the back button in popup mode. Unlike RequestClose, it carries no success
        /// flag.
        /// </summary>
        public event EventHandler CloseRequested;
        /// <summary>
        /// Carries true after a successful save and false for CloseCommand or the tab-mode back
        /// button of executeBackCommand. Listeners close the view and then read results.
        /// </summary>
        public event EventHandler<bool> RequestClose;
        public event EventHandler RequestFocusOnInput;

        /// <summary>True when anyone is subscribed to RequestClose (popup is active).</summary>
        public bool HasRequestCloseSubscribers => RequestClose != null;

        /// <summary>Fires RequestClose from outside the ViewModel (e.g. popup timer).</summary>
        public void FireRequestClose(bool success) => RequestClose?.Invoke(this, success);

        // ── INotifyPropertyChanged ──────────────────────────────────────────
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter passes nameof explicitly, so the caller-name default matters only for calls
        /// made without an argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
