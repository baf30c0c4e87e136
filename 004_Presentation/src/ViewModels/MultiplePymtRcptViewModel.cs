/*
 * Backs a screen that imports bank statement rows into payment and receipt vouchers, either from
 * an Excel file or a Google Sheet, or through manual entry. The constructor checks
 * voucher-creation permissions, fills the pick lists through service lookups (each wrapped so a
 * thrown exception yields an empty list), and then puts the screen in the header phase.
 * enterDataEntryPhase and resetToHeaderPhase move the screen between phases by flipping the enable
 * flags the view binds to. The commands do no work here: each raises a matching event for an
 * outside handler. Validation runs two ways: the IDataErrorInfo indexer gives per-field messages
 * for binding, and validateHeader checks fields in a fixed order and reports the first failure
 * with its field name.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static Controller.Services.OtherServicesExt;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds header fields, import settings and phase flags for the import screen; all logic beyond
    /// validation and state switching is left to subscribers of the *Requested events.
    /// </summary>
    public class MultiplePymtRcptViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Voucher type codes used both for the permission checks and for the series lookups.
        /// </summary>
        private const int PaymentVchType = VoucherConstants.PAYMENT;
        private const int ReceiptVchType = VoucherConstants.RECEIPT;
        /// <summary>
        /// Table-type arguments for the master-name lookups: MasterTableType is used when resolving
        /// account names and VchSeriesTableType when resolving series names.
        /// </summary>
        private const int MasterTableType = 2;
        private const int VchSeriesTableType = 21;

        /// <summary>
        /// Each view model creates its own service instances; nothing is injected or shared between
        /// screens.
        /// </summary>
        private readonly InvoiceService _invoiceService = new InvoiceService();
        private readonly AccountService _accountService = new AccountService();
        private readonly OtherServicesExt _otherServicesExt = new OtherServicesExt();
        private readonly VchConfigService _vchConfigService = new VchConfigService();

        private string _bankFormat;
        private string _selectedBank;
        private string _receiptSeries;
        private string _pymtSeries;
        private bool _defaultAccount;
        private string _accName;
        private bool _manualEntry;
        private bool _billRefFIFO;
        private string _importFrom;
        private string _startRow;
        private string _endRow;
        private string _sheetNo;
        private string _path;
        private string _pathLabel = "Path";
        /// <summary>
        /// Grid enablement is recomputed from ManualEntry and _hasLoadedGridRows by
        /// updateGridAndFieldsState, but the phase methods also set it directly.
        /// </summary>
        private bool _gridEnabled;
        /// <summary>
        /// True once setGridLoadedState reports rows; resetToHeaderPhase clears it so a later
        /// ManualEntry toggle cannot re-enable the grid from an earlier load.
        /// </summary>
        private bool _hasLoadedGridRows;
        /// <summary>
        /// Stays true for the whole constructor so the ImportFrom setter does not queue the Google
        /// Sheet help message while defaults are being assigned.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Set when the help message has been queued on the dispatcher and cleared when it runs, so
        /// repeated ImportFrom assignments before then queue only one message.
        /// </summary>
        private bool _googleSheetPopupQueued;
        private bool _isGoogleSheetEnabled = true;
        private bool _headerEnabled = true;
        private bool _importFrameEnabled;
        private bool _isInDataEntryPhase;
        private bool _saveEnabled;
        private bool _mappedAccEnabled;
        private bool _downArrowEnabled = true;
        private bool _upArrowEnabled;
        private bool _showShortNarrationWarning;
        private bool _isProcessing;
        private object _currentPopupPage;
        private bool _isPopupOpen;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters in this class pass the property name explicitly, so the CallerMemberName
        /// default is only used if a caller omits it.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// No object-level error is reported; all validation messages come from the per-column
        /// indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// An empty string means no error, which is also what any column not listed here returns.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(BankFormat):
                        return string.IsNullOrWhiteSpace(BankFormat)
                            ? "Bank Format is required."
                            : string.Empty;

                    // The blank check comes first, so the account lookup in isBankAccount only
                    // runs for a non-blank name.
                    case nameof(SelectedBank):
                        if (string.IsNullOrWhiteSpace(SelectedBank))
                            return "Bank is required.";
                        if (!isBankAccount(SelectedBank))
                            return "Selected account must be a bank/cash account.";
                        return string.Empty;

                    case nameof(ReceiptSeries):
                        // A series is required only when the user may create that voucher type;
                        // otherwise its list is empty and a blank value is accepted.
                        if (!EnableRcptVch) return string.Empty;
                        return !string.IsNullOrWhiteSpace(ReceiptSeries)
                            ? string.Empty
                            : "Receipt Series is required.";

                    case nameof(PymtSeries):
                        if (!EnablePymtVch) return string.Empty;
                        return !string.IsNullOrWhiteSpace(PymtSeries)
                            ? string.Empty
                            : "Payment Series is required.";

                    case nameof(AccName):
                        return DefaultAccount && string.IsNullOrWhiteSpace(AccName)
                            ? "Default Account is required when toggle is enabled."
                            : string.Empty;

                    // The import-field checks apply only when ManualEntry is off; the ordering of
                    // start and end rows is checked only by validateHeader.
                    case nameof(StartRow):
                        return !ManualEntry && !isPositiveInteger(StartRow)
                            ? "Start Row must be a positive number."
                            : string.Empty;

                    case nameof(EndRow):
                        // A blank End Row is accepted here, and "0" passes as a valid value.
                        return !ManualEntry && !string.IsNullOrWhiteSpace(EndRow) && !isNonNegativeInteger(EndRow)
                            ? "End Row must be zero or a positive number."
                            : string.Empty;

                    case nameof(SheetNo):
                        // Sheet number is ignored in Google Sheet mode, where only the URL
                        // matters.
                        return !ManualEntry && !isGoogleSheetMode() && !isPositiveInteger(SheetNo)
                            ? "Sheet No. must be a positive number."
                            : string.Empty;

                    case nameof(Path):
                        if (!ManualEntry && string.IsNullOrWhiteSpace(Path))
                            return isGoogleSheetMode() ? "Google Sheet URL is required." : "File path is required.";
                        return string.Empty;
                }

                return string.Empty;
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> BankFormatList { get; set; }
        public ObservableCollection<string> BankList { get; set; }
        public ObservableCollection<string> ReceiptSeriesList { get; set; }
        public ObservableCollection<string> PymtSeriesList { get; set; }
        public ObservableCollection<string> AccNameList { get; set; }
        public ObservableCollection<string> ImportFromList { get; set; }

        /// <summary>
        /// Like the other simple setters, this one raises PropertyChanged on every assignment with
        /// no equality check, so bound validation re-runs each time.
        /// </summary>
        public string BankFormat
        {
            get => _bankFormat;
            set
            {
                _bankFormat = value;
                onPropertyChanged(nameof(BankFormat));
            }
        }

        public string SelectedBank
        {
            get => _selectedBank;
            set
            {
                _selectedBank = value;
                onPropertyChanged(nameof(SelectedBank));
            }
        }

        public string ReceiptSeries
        {
            get => _receiptSeries;
            set
            {
                _receiptSeries = value;
                onPropertyChanged(nameof(ReceiptSeries));
            }
        }

        public string PymtSeries
        {
            get => _pymtSeries;
            set
            {
                _pymtSeries = value;
                onPropertyChanged(nameof(PymtSeries));
            }
        }

        public bool DefaultAccount
        {
            get => _defaultAccount;
            set
            {
                // AccNameVisibility is computed from DefaultAccount, so its change has to be
                // raised from here for the view to update.
                _defaultAccount = value;
                onPropertyChanged(nameof(DefaultAccount));
                onPropertyChanged(nameof(AccNameVisibility));
            }
        }

        public string AccName
        {
            get => _accName;
            set
            {
                _accName = value;
                onPropertyChanged(nameof(AccName));
            }
        }

        public Visibility AccNameVisibility =>
            DefaultAccount ? Visibility.Visible : Visibility.Collapsed;

        public string PathLabel
        {
            get => _pathLabel;
            set
            {
                _pathLabel = value;
                onPropertyChanged(nameof(PathLabel));
            }
        }

        public bool ManualEntry
        {
            get => _manualEntry;
            set
            {
                // The computed properties that read ManualEntry are raised by hand, then
                // GridEnabled is recomputed so switching to manual entry enables the grid at once.
                _manualEntry = value;
                onPropertyChanged(nameof(ManualEntry));
                onPropertyChanged(nameof(IsManualEntryDisabled));
                onPropertyChanged(nameof(ImportFieldsVisibility));
                onPropertyChanged(nameof(SheetNoVisibility));
                onPropertyChanged(nameof(ImportFieldsVisibilityPhased));
                updateGridAndFieldsState();
            }
        }

        public bool IsManualEntryDisabled => !ManualEntry;

        public Visibility ImportFieldsVisibility =>
            ManualEntry ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Turning the option on is refused while CompSettings.BillByBillRefGroup is set: a message
        /// is shown and the stored value stays false; turning it off is always accepted.
        /// </summary>
        public bool BillRefFIFO
        {
            get => _billRefFIFO;
            set
            {
                if (value && CompSettings.BillByBillRefGroup)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Can not Adjust the Bill References as Reference Grouping is enabled.",
                        "Invalid Data !!");
                    // Change notification is raised only when the stored value was true and is
                    // being forced back to false.
                    if (_billRefFIFO) { _billRefFIFO = false; onPropertyChanged(nameof(BillRefFIFO)); }
                    return;
                }
                _billRefFIFO = value;
                onPropertyChanged(nameof(BillRefFIFO));
            }
        }

        /// <summary>
        /// Read live from CompSettings on each access; no change notification is raised for it.
        /// </summary>
        public bool BillRefFIFOEnabled => CompSettings.BillByBill;

        public bool ShowShortNarrationWarning
        {
            get => _showShortNarrationWarning;
            set
            {
                _showShortNarrationWarning = value;
                onPropertyChanged(nameof(ShowShortNarrationWarning));
            }
        }

        /// <summary>
        /// Set once in the constructor from the policy checks and never changed afterwards.
        /// </summary>
        public bool EnablePymtVch { get; }
        public bool EnableRcptVch { get; }

        /// <summary>
        /// Evaluated on each read of GlobalVars.BusyOnline; no change notification is raised, so
        /// the view sees the value from when it last read it.
        /// </summary>
        public bool IsBrowseButtonVisible => !GlobalVars.BusyOnline;

        // Popup Properties
        public bool IsProcessing
        {
            get => _isProcessing;
            set 
            { 
                _isProcessing = value; 
                onPropertyChanged(nameof(IsProcessing));
                onPropertyChanged(nameof(IsNotProcessing));
            }
        }
        public bool IsNotProcessing => !_isProcessing;

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set 
            { 
                _currentPopupPage = value; 
                onPropertyChanged(nameof(CurrentPopupPage)); 
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set 
            { 
                _isPopupOpen = value; 
                onPropertyChanged(nameof(IsPopupOpen)); 
            }
        }

        /// <summary>
        /// Clearing the page as well as closing means the next open does not show a stale page.
        /// </summary>
        public void closePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public bool IsGoogleSheetEnabled
        {
            get => _isGoogleSheetEnabled;
            set
            {
                _isGoogleSheetEnabled = value;
                onPropertyChanged(nameof(IsGoogleSheetEnabled));
            }
        }

        /// <summary>
        /// Raised after the Google Sheet help message so the view can move focus to the URL field.
        /// </summary>
        public event Action FocusUrlFieldRequested;

        public string ImportFrom
        {
            get => _importFrom;
            set
            {
                // Visibility and label are refreshed on every assignment, including during
                // construction; only the help message waits until loading is over.
                _importFrom = value;
                onPropertyChanged(nameof(ImportFrom));
                updateSheetNoVisibility();
                updatePathLabel();
                
                if (_loading)
                    return;

                // Example: selecting "Google sheet" twice before the dispatcher runs queues one
                // message, because the second call sees the flag already set.
                if (isGoogleSheetMode() && !_googleSheetPopupQueued)
                {
                    _googleSheetPopupQueued = true;
                    // Queued at ContextIdle so the message appears after the binding update and
                    // layout have settled, not in the middle of the property set.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The flag is cleared before showing the message, so a later switch back
                        // to Google Sheet can queue it again.
                        _googleSheetPopupQueued = false;
                        PopupService.Instance.ShowInfo(
                            "Import Google Sheet!!",
                            "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                            "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                            "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                            "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                            "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                            "5. Specify Start and End rows and Press Import Button.");

                        FocusUrlFieldRequested?.Invoke();

                    }), DispatcherPriority.ContextIdle);
                }
            }
        }

        public string StartRow
        {
            get => _startRow;
            set
            {
                _startRow = value;
                onPropertyChanged(nameof(StartRow));
            }
        }

        public string EndRow
        {
            get => _endRow;
            set
            {
                _endRow = value;
                onPropertyChanged(nameof(EndRow));
            }
        }

        public string SheetNo
        {
            get => _sheetNo;
            set
            {
                _sheetNo = value;
                onPropertyChanged(nameof(SheetNo));
            }
        }

        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                onPropertyChanged(nameof(Path));
            }
        }

        public bool GridEnabled
        {
            get => _gridEnabled;
            set
            {
                _gridEnabled = value;
                onPropertyChanged(nameof(GridEnabled));
            }
        }

        /// <summary>
        /// Computed from fields with no setter of its own, so the ManualEntry and ImportFrom
        /// setters and both phase methods raise its change by hand.
        /// </summary>
        public Visibility SheetNoVisibility =>
            (_isInDataEntryPhase && !ManualEntry && !isGoogleSheetMode()) ? Visibility.Visible : Visibility.Collapsed;

        public bool HeaderEnabled
        {
            get => _headerEnabled;
            set
            {
                _headerEnabled = value;
                onPropertyChanged(nameof(HeaderEnabled));
            }
        }

        public bool ImportFrameEnabled
        {
            get => _importFrameEnabled;
            set
            {
                _importFrameEnabled = value;
                onPropertyChanged(nameof(ImportFrameEnabled));
            }
        }

        public bool IsInDataEntryPhase
        {
            get => _isInDataEntryPhase;
            set
            {
                _isInDataEntryPhase = value;
                onPropertyChanged(nameof(IsInDataEntryPhase));
            }
        }

        public bool SaveEnabled
        {
            get => _saveEnabled;
            set
            {
                _saveEnabled = value;
                onPropertyChanged(nameof(SaveEnabled));
            }
        }

        public bool MappedAccEnabled
        {
            get => _mappedAccEnabled;
            set
            {
                _mappedAccEnabled = value;
                onPropertyChanged(nameof(MappedAccEnabled));
            }
        }

        public bool DownArrowEnabled
        {
            get => _downArrowEnabled;
            set
            {
                _downArrowEnabled = value;
                onPropertyChanged(nameof(DownArrowEnabled));
            }
        }

        public bool UpArrowEnabled
        {
            get => _upArrowEnabled;
            set
            {
                _upArrowEnabled = value;
                onPropertyChanged(nameof(UpArrowEnabled));
            }
        }

        /// <summary>
        /// Visible only in the data-entry phase and only for import, not manual entry; raised by
        /// hand for the same reason as SheetNoVisibility.
        /// </summary>
        public Visibility ImportFieldsVisibilityPhased =>
            (_isInDataEntryPhase && !ManualEntry) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Moves the screen from header to data entry: the header locks, the arrows swap, and the
        /// rest depends on whether rows will be imported or typed in.
        /// </summary>
        public void enterDataEntryPhase(bool isManualEntry, int startRow)
        {
            IsInDataEntryPhase = true;
            HeaderEnabled = false;
            DownArrowEnabled = false;
            UpArrowEnabled = true;
            // In import mode this is immediately set back to false; the grid waits for
            // setGridLoadedState to report rows.
            GridEnabled = true;

            if (!isManualEntry)
            {
                ImportFrameEnabled = true;
                // A non-positive startRow falls back to "1"; for example 0 gives "1" and 5 gives
                // "5".
                StartRow = startRow > 0 ? startRow.ToString() : "1";
                // "0" passes validation and skips the end-before-start check in validateHeader.
                EndRow = "0";
                GridEnabled = false;
            }
            else
            {
                ImportFrameEnabled = false;
                // Manual entry has no load step, so save and mapped-account actions are available
                // at once; the import branch leaves them as they were.
                SaveEnabled = true;
                MappedAccEnabled = true;
            }

            // IsInDataEntryPhase's setter does not raise the computed properties that read it, so
            // they are raised here.
            onPropertyChanged(nameof(ImportFieldsVisibilityPhased));
            onPropertyChanged(nameof(SheetNoVisibility));
        }

        /// <summary>
        /// Returns to the header phase and disables every data-entry action, so the user must go
        /// through header validation again before loading or saving.
        /// </summary>
        public void resetToHeaderPhase()
        {
            IsInDataEntryPhase = false;
            HeaderEnabled = true;
            ImportFrameEnabled = false;
            DownArrowEnabled = true;
            UpArrowEnabled = false;
            GridEnabled = false;
            SaveEnabled = false;
            MappedAccEnabled = false;
            _hasLoadedGridRows = false;

            onPropertyChanged(nameof(ImportFieldsVisibilityPhased));
            onPropertyChanged(nameof(SheetNoVisibility));
        }

        // Commands - Backend implements
        public ICommand ConfigCommand { get; set; }
        public ICommand BillRefUpCommand { get; set; }
        public ICommand BillRefDownCommand { get; set; }
        public ICommand BrowseCommand { get; set; }
        public ICommand LoadCommand { get; set; }
        public ICommand MappedAccCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        // Events for backend to handle commands
        public event Action<object> ConfigRequested;
        public event Action<object> BillRefUpRequested;
        public event Action<object> BillRefDownRequested;
        public event Action<object> BrowseRequested;
        public event Action<object> LoadRequested;
        public event Action<object> MappedAccRequested;
        public event Action<object> SaveRequested;

        /// <summary>
        /// Order matters: permissions are read before the lists, since series lists depend on them,
        /// and Google Sheet restrictions run after the lists, since they edit ImportFromList and
        /// ImportFrom.
        /// </summary>
        public MultiplePymtRcptViewModel()
        {
            _loading = true;

            // Policy lookups that throw count as denied, because safeCanCreate returns false from
            // its catch.
            var canCreatePayment = safeCanCreate(PaymentVchType);
            var canCreateReceipt = safeCanCreate(ReceiptVchType);
            EnablePymtVch = canCreatePayment;
            // Receipt is gated by its own policy.
            EnableRcptVch = canCreateReceipt;

            initializeTopMenu();
            initializeCollections();
            initializeCommands();
            // Assigned through the setter so GridEnabled and the dependent visibilities are
            // computed once during construction.
            ManualEntry = false;

            DefaultAccount = false;
            // Going through the setter with false never shows the reference-grouping message.
            BillRefFIFO = false;
            _hasLoadedGridRows = false;
            resetToHeaderPhase();
            applyGoogleSheetRestrictions();

            // Cleared last, so later ImportFrom changes made by the user can queue the Google
            // Sheet help message.
            _loading = false;
        }

        /// <summary>
        /// Builds the single top-bar entry with the screen title, icons and a back action.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Import Bank Statement",
                    BackCommand = new RelayCommand(executeBackCommand),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                    Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png"),
                    Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png")
                }
            };
        }

        /// <summary>
        /// Does nothing when there is no navigation service or no page to go back to.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            var nav = NavigationService.Instance;
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
        }

        /// <summary>
        /// Fills every pick list and sets default field values; runs while _loading is true, so the
        /// ImportFrom assignment here queues no popup.
        /// </summary>
        private void initializeCollections()
        {
            BankFormatList = new ObservableCollection<string>(safeGetBankFormats());

            ImportFromList = new ObservableCollection<string>(
                new[] { "Excel", "Google sheet" });
            // Defaults to the first option, "Excel"; applyGoogleSheetRestrictions may later remove
            // the Google Sheet option.
            ImportFrom = ImportFromList.FirstOrDefault() ?? "Excel";

            ReceiptSeriesList = new ObservableCollection<string>(
                EnableRcptVch ? safeGetSeries(ReceiptVchType) : new List<string>());
            PymtSeriesList = new ObservableCollection<string>(
                EnablePymtVch ? safeGetSeries(PaymentVchType) : new List<string>());

            var accounts = safeGetAccounts();
            // BankList takes only cash/bank accounts; names are trimmed, de-duplicated
            // case-insensitively (the first spelling seen is kept, so "Main A/c " and "main a/c"
            // give one entry "Main A/c") and sorted.
            var accNames = accounts
                .Where(a => a != null
                    && !string.IsNullOrWhiteSpace(a.Name)
                    && MasterHelper.ifCashBank(a.Code))
                .Select(a => a.Name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(x => x)
                .ToList();

            // AccNameList uses the same cleaning but keeps accounts of every type, since the
            // default account need not be a bank.
            var allAccNames = accounts
                .Where(a => a != null && !string.IsNullOrWhiteSpace(a.Name))
                .Select(a => a.Name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(x => x)
                .ToList();

            BankList = new ObservableCollection<string>(accNames);
            AccNameList = new ObservableCollection<string>(allAccNames);

            // The first series in sorted order is preselected, or blank if there is none or the
            // voucher type is not permitted.
            ReceiptSeries = EnableRcptVch ? (ReceiptSeriesList.FirstOrDefault() ?? string.Empty) : string.Empty;
            PymtSeries = EnablePymtVch ? (PymtSeriesList.FirstOrDefault() ?? string.Empty) : string.Empty;
            StartRow = "1";
            EndRow = "0";
            SheetNo = "1";
            Path = string.Empty;
        }

        private void initializeCommands()
        {
            ConfigCommand = new RelayCommand(configExecute);
            BillRefUpCommand = new RelayCommand(billRefUpExecute);
            BillRefDownCommand = new RelayCommand(billRefDownExecute);
            BrowseCommand = new RelayCommand(browseExecute);
            LoadCommand = new RelayCommand(loadExecute);
            MappedAccCommand = new RelayCommand(mappedAccExecute);
            SaveCommand = new RelayCommand(saveExecute);
        }

        /// <summary>
        /// Called after a load attempt; true enables save and mapped-account actions, while false
        /// leaves them unchanged and only recomputes the grid state.
        /// </summary>
        public void setGridLoadedState(bool hasRows)
        {
            _hasLoadedGridRows = hasRows;
            if (hasRows)
            {
                SaveEnabled = true;
                MappedAccEnabled = true;
            }
            updateGridAndFieldsState();
        }

        /// <summary>
        /// Replaces the collection instance instead of editing it, so the change notification is
        /// needed for the binding to pick up the new list; BankFormat is left as it was.
        /// </summary>
        public void refreshBankFormatList()
        {
            BankFormatList = new ObservableCollection<string>(safeGetBankFormats());
            onPropertyChanged(nameof(BankFormatList));
        }

        public bool validateHeader(out string errorMessage)
        {
            // Convenience overload that discards the name of the failing field.
            return validateHeader(out errorMessage, out _);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure returns false with a message and the
        /// property name; on success both outputs are empty strings.
        /// </summary>
        public bool validateHeader(out string errorMessage, out string errorField)
        {
            errorMessage = string.Empty;
            errorField = string.Empty;

            if (string.IsNullOrWhiteSpace(BankFormat))
            {
                errorMessage = "Bank Format cannot be blank.";
                errorField = nameof(BankFormat);
                return false;
            }

            if (string.IsNullOrWhiteSpace(SelectedBank))
            {
                errorMessage = "Bank cannot be blank.";
                errorField = nameof(SelectedBank);
                return false;
            }

            if (!isBankAccount(SelectedBank))
            {
                errorMessage = "Selected bank is not a valid bank/cash account.";
                errorField = nameof(SelectedBank);
                return false;
            }

            if (EnableRcptVch && string.IsNullOrWhiteSpace(ReceiptSeries))
            {
                errorMessage = "Receipt Series cannot be blank.";
                errorField = nameof(ReceiptSeries);
                return false;
            }

            if (EnablePymtVch && string.IsNullOrWhiteSpace(PymtSeries))
            {
                errorMessage = "Payment Series cannot be blank.";
                errorField = nameof(PymtSeries);
                return false;
            }

            if (DefaultAccount)
            {
                if (string.IsNullOrWhiteSpace(AccName))
                {
                    errorMessage = "Default Account cannot be blank when toggle is enabled.";
                    errorField = nameof(AccName);
                    return false;
                }

                // Unlike SelectedBank, the default account may be any account type; it only has to
                // resolve to a code greater than zero.
                var accCode = CommonFnc.masterName2Code(AccName.Trim(), MasterTableType);
                if (accCode <= 0)
                {
                    errorMessage = "Default Account does not exist.";
                    errorField = nameof(AccName);
                    return false;
                }
            }

            if (!ManualEntry)
            {
                if (string.IsNullOrWhiteSpace(ImportFrom))
                {
                    errorMessage = "Import source cannot be blank.";
                    errorField = nameof(ImportFrom);
                    return false;
                }

                if (!isPositiveInteger(StartRow))
                {
                    errorMessage = "Start Row must be a positive number.";
                    errorField = nameof(StartRow);
                    return false;
                }

                // int.Parse cannot throw here because the same string has just passed int.TryParse
                // in isPositiveInteger.
                var startRow = int.Parse(StartRow);
                var endRow = 0;
                if (!string.IsNullOrWhiteSpace(EndRow))
                {
                    if (!isNonNegativeInteger(EndRow))
                    {
                        errorMessage = "End Row must be zero or a positive number.";
                        errorField = nameof(EndRow);
                        return false;
                    }

                    endRow = int.Parse(EndRow);
                    // For example, Start Row 10 with End Row 5 fails, while End Row 0 or blank
                    // passes regardless of Start Row.
                    if (endRow > 0 && endRow < startRow)
                    {
                        errorMessage = "End Row cannot be less than Start Row.";
                        errorField = nameof(EndRow);
                        return false;
                    }
                }

                if (!isGoogleSheetMode() && !isPositiveInteger(SheetNo))
                {
                    errorMessage = "Sheet No. must be a positive number.";
                    errorField = nameof(SheetNo);
                    return false;
                }

                if (string.IsNullOrWhiteSpace(Path))
                {
                    errorMessage = isGoogleSheetMode() ? "Please provide the url for google sheet !" : "Path cannot be blank.";
                    errorField = nameof(Path);
                    return false;
                }

                // The URL counts as invalid when GoogleSheetHelpers cannot extract a spreadsheet
                // id from it (null or empty result).
                if (isGoogleSheetMode() && string.IsNullOrEmpty(GoogleSheetHelpers.GetSpreadSheetIdFromLink(Path.Trim())))
                {
                    errorMessage = "Please provide a valid Google Sheet URL.";
                    errorField = nameof(Path);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the fields used by a bank format with the voucher configuration of the chosen
        /// series; each mismatch asks askYesNo(message, title), and the first "no" returns false.
        /// </summary>
        public bool validateFormatConfig(
            List<ImportBankStatementFormatField> components,
            Func<string, string, bool> askYesNo)
        {
            // With no components or no way to ask the user, no checks run and the format is
            // accepted.
            if (components == null || components.Count == 0)
                return true;
            if (askYesNo == null)
                return true;

            // Instrument fields are recognised by the ACC_INST name prefix, case-insensitively.
            var hasInstField = components.Any(c =>
                (c.FldName ?? string.Empty).StartsWith(
                    "ACC_INST", StringComparison.OrdinalIgnoreCase));

            // Example: VCH_OPT_FIELD2 and VCH_OPT_FIELD5 give [2, 5]; a name with no number after
            // the prefix parses to 0 and is dropped.
            var optFieldNumbers = components
                .Where(c => (c.FldName ?? string.Empty)
                    .StartsWith("VCH_OPT_FIELD", StringComparison.OrdinalIgnoreCase))
                .Select(c => parseOptFieldNumber(c.FldName))
                .Where(n => n > 0)
                .ToList();

            // A code of 0 means not permitted or not found, and every check below is skipped for
            // that series.
            int pymtSeriesCode = EnablePymtVch ? lookupSeriesCode(PaymentVchType, PymtSeries) : 0;
            int rcptSeriesCode = EnableRcptVch ? lookupSeriesCode(ReceiptVchType, ReceiptSeries) : 0;

            var pymtConfig = safeLoadVchConfig(pymtSeriesCode);
            var rcptConfig = safeLoadVchConfig(rcptSeriesCode);

            if (hasInstField)
            {
                var instGlobalOn = CompSettings.MaintainBankInstrumentDet;

                // A warning is raised when the company setting is off, the series has no loaded
                // configuration, or the series does not keep instrument details.
                if (pymtSeriesCode > 0 && (!instGlobalOn || pymtConfig == null || !pymtConfig.MaintainInstrumentDetails))
                {
                    if (!askYesNo(
                        "Instrument details Configuration for Payment Series '" + PymtSeries + "'. doesn't match with the components. Do you want to continue?",
                        "Warning !"))
                        return false;
                }

                if (rcptSeriesCode > 0 && (!instGlobalOn || rcptConfig == null || !rcptConfig.MaintainInstrumentDetails))
                {
                    if (!askYesNo(
                        "Instrument details Configuration for Receipt Series '" + ReceiptSeries + "'. doesn't match with the components. Do you want to continue?",
                        "Warning !"))
                        return false;
                }
            }

            if (optFieldNumbers.Count > 0)
            {
                // Only the highest referenced field number matters; for example, fields up to 5
                // against a series with NoOfFld 4 prompt, and a missing configuration counts as 0
                // and always prompts.
                int maxNumber = optFieldNumbers.Max();

                if (pymtSeriesCode > 0)
                {
                    int noOfFld = pymtConfig?.NoOfFld ?? 0;
                    if (noOfFld == 0 || maxNumber > noOfFld)
                    {
                        if (!askYesNo(
                            "Voucher Optional Fields Configuration for Payment Series '" + PymtSeries + ". doesn't match with the components. Do you want to continue?" ,
                            "Warning !"))
                            return false;
                    }
                }

                if (rcptSeriesCode > 0)
                {
                    int noOfFld = rcptConfig?.NoOfFld ?? 0;
                    if (noOfFld == 0 || maxNumber > noOfFld)
                    {
                        if (!askYesNo(
                            "Voucher Optional Fields Configuration for Receipt Series '" + ReceiptSeries + ". doesn't match with the components. Do you want to continue?",
                            "Warning !"))
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the series master name from voucher type and series name, then resolves its code;
        /// blank input, lookup exceptions and codes above int.MaxValue all give 0.
        /// </summary>
        private int lookupSeriesCode(int vchType, string seriesName)
        {
            if (string.IsNullOrWhiteSpace(seriesName)) return 0;
            try
            {
                var masterName = Controller.Helpers.MasterHelper.series2MasterName(vchType, seriesName);
                long code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(masterName, VchSeriesTableType);
                return code > int.MaxValue ? 0 : (int)code;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Returns null for non-positive codes or when loading throws; callers treat null as a
        /// series with no configuration.
        /// </summary>
        private VchConfigDTO safeLoadVchConfig(int seriesCode)
        {
            if (seriesCode <= 0) return null;
            try { return _vchConfigService.Load(seriesCode); }
            catch { return null; }
        }

        /// <summary>
        /// Case-insensitive because the name is upper-cased before matching; any suffix that
        /// int.TryParse rejects gives 0.
        /// </summary>
        private static int parseOptFieldNumber(string fldName)
        {
            if (string.IsNullOrEmpty(fldName)) return 0;
            var span = fldName.Trim().ToUpperInvariant();
            const string prefix = "VCH_OPT_FIELD";
            if (!span.StartsWith(prefix)) return 0;
            return int.TryParse(span.Substring(prefix.Length), out int n) ? n : 0;
        }

        private void updateSheetNoVisibility()
        {
            onPropertyChanged(nameof(SheetNoVisibility));
        }

        private void updatePathLabel()
        {
            PathLabel = isGoogleSheetMode() ? "URL" : "Path";
        }

        /// <summary>
        /// The grid is editable for manual entry, or for import once rows have been loaded.
        /// </summary>
        private void updateGridAndFieldsState()
        {
            GridEnabled = ManualEntry || _hasLoadedGridRows;
        }

        /// <summary>
        /// Trimmed, case-insensitive match on the list entry "Google sheet"; a null ImportFrom
        /// counts as Excel.
        /// </summary>
        private bool isGoogleSheetMode()
        {
            return string.Equals(ImportFrom?.Trim(), "Google sheet", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// When the company does not keep documents in Google Drive, the Google Sheet option is
        /// disabled, removed from the list, and Excel is forced if it was selected.
        /// </summary>
        private void applyGoogleSheetRestrictions()
        {
            if (CompSettings.EnableDocsInGoogleDrive)
            {
                IsGoogleSheetEnabled = true;
                // This branch does not add the option back, so once removed it stays removed for
                // this instance.
                return;
            }

            IsGoogleSheetEnabled = false;

            if (ImportFromList != null)
            {
                var existing = ImportFromList.FirstOrDefault(s =>
                    string.Equals(s?.Trim(), "Google sheet", StringComparison.OrdinalIgnoreCase));
                if (existing != null)
                    ImportFromList.Remove(existing);
            }

            if (isGoogleSheetMode())
                ImportFrom = "Excel";
        }

        /// <summary>
        /// int.TryParse rejects null, blank, decimal and out-of-range text; for example "0" and
        /// "-3" fail while "7" passes.
        /// </summary>
        private static bool isPositiveInteger(string value)
        {
            return int.TryParse(value, out var number) && number > 0;
        }

        private static bool isNonNegativeInteger(string value)
        {
            return int.TryParse(value, out var number) && number >= 0;
        }

        /// <summary>
        /// The trimmed name must resolve to a code above zero and that account must be a cash/bank
        /// account; an unknown name resolves to no valid code and fails.
        /// </summary>
        private bool isBankAccount(string accountName)
        {
            var accCode = CommonFnc.masterName2Code(accountName?.Trim() ?? string.Empty, MasterTableType);
            return accCode > 0 && MasterHelper.ifCashBank(accCode);
        }

        /// <summary>
        /// Any failure in the policy check is treated as denial of permission to create.
        /// </summary>
        private static bool safeCanCreate(int vchType)
        {
            // VoucherPolicy.canCreate returns a delegate, which is invoked straight away, so the
            // result reflects the policy at construction time only.
            try { return VoucherPolicy.canCreate(vchType)(); }
            catch { return false; }
        }

        /// <summary>
        /// Series names are cleaned the same way as account names: blanks dropped, trimmed,
        /// de-duplicated case-insensitively and sorted.
        /// </summary>
        private List<string> safeGetSeries(int vchType)
        {
            try
            {
                return (_invoiceService.GetSeriesList(vchType) ?? new List<string>())
                    .Where(s => !string.IsNullOrWhiteSpace(s))
                    .Select(s => s.Trim())
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(s => s)
                    .ToList();
            }
            catch
            {
                return new List<string>();
            }
        }

        private List<string> safeGetBankFormats()
        {
            try
            {
                // A false return from the service or any exception gives an empty list; the
                // service's second output is discarded.
                if (_otherServicesExt.GetImportBankStatementFromExcelFormatNamesList(out var formats, out _))
                {
                    return (formats ?? new List<string>())
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .Select(s => s.Trim())
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .OrderBy(s => s)
                        .ToList();
                }
            }
            catch
            {
            }

            return new List<string>();
        }

        private List<AccountDTO> safeGetAccounts()
        {
            try
            {
                // A null account list is treated as empty so the LINQ queries in
                // initializeCollections never see null.
                return _accountService.getAccountList() ?? new List<AccountDTO>();
            }
            catch
            {
                return new List<AccountDTO>();
            }
        }

        /// <summary>
        /// Each command forwards its parameter to the matching event; with no subscriber, executing
        /// the command does nothing.
        /// </summary>
        private void configExecute(object obj) => ConfigRequested?.Invoke(obj);
        private void billRefUpExecute(object obj) => BillRefUpRequested?.Invoke(obj);
        private void billRefDownExecute(object obj) => BillRefDownRequested?.Invoke(obj);
        private void browseExecute(object obj) => BrowseRequested?.Invoke(obj);
        private void loadExecute(object obj) => LoadRequested?.Invoke(obj);
        private void mappedAccExecute(object obj) => MappedAccRequested?.Invoke(obj);
        private void saveExecute(object obj) => SaveRequested?.Invoke(obj);
    }
}
