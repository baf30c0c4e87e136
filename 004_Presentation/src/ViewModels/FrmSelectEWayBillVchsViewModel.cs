/*
 * Runs the page where the user picks vouchers and then generates, checks, cancels or prints their
 * E-Way Bills or E-Invoices. The constructor fixes the mode (E-Way Bill, E-Invoice, or both
 * combined), fills the drop-downs and wires the commands; the caller then passes options through
 * setData4EWayBillDet or setData4EInvoiceDet, which set EWBOptionSel (API or a file format) and
 * the GSP code. LoadList queries the invoice repository with the current filters and rebuilds
 * VoucherList, and the IsSelected flags on its rows feed most actions. Generation goes through a
 * report-options page, a per-voucher error check, an error grid with recheck and proceed
 * callbacks, and finally RefreshListAfterGeneration or LoadList, which gray out finished rows.
 * Popups share IsPopupOpen and CurrentPopupPage, and GlobalVars.ActiveEWBWorkflow carries the
 * error-grid state across the callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Diagnostics.Eventing;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Controller.Constants;
using Controller.DTOs;
using System.IO;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Interfaces.Reports;
using Controller.Registry;
using Controller.Reports.ReportClass;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Presentation.Views.Reports;
using Presentation.ViewModels.Reports;
using System.Globalization;
using System.Net.WebSockets;
using Newtonsoft.Json;
using Microsoft.VisualBasic;
using System.Data;

namespace Presentation.ViewModels
{
    public partial class FrmSelectEWayBillVchsViewModel : ViewModelBase
    {
        // ===================== PROPERTIES =====================

        private readonly GSTFormMode _formMode;

        /// <summary>
        /// Display name chosen in the voucher-type drop-down. "&lt;&lt;-ALL-&gt;&gt;" means no type
        /// filter; any other name is turned back into a numeric type code through _vchTypeMap.
        /// </summary>
        private string _selectedVchType;
        /// <summary>
        /// Series-group name, not a code. LoadList, CheckEWayBillDetails and generateEWayBill each
        /// turn it into a code with MasterName2CodeIfExist.
        /// </summary>
        private string _selectedVchSeriesGroup;
        /// <summary>
        /// LoadList checks both dates against the current financial year before it queries.
        /// LoadInitialData sets both to today, and setData4EWayBillDet may replace them.
        /// </summary>
        private DateTime _startingDate;
        private DateTime _endingDate;
        /// <summary>
        /// Warehouse filtering applies only while this is true and a warehouse name is chosen.
        /// IsSelectWHVisible also requires multi-godown to be on in the company settings.
        /// </summary>
        private bool _filterOnWH;
        private string _selectedWarehouse;
        /// <summary>
        /// Passed to the repository as a flag to leave out vouchers that already carry the mode's
        /// document number.
        /// </summary>
        private bool _excludeVoucherWithEWayBill;
        /// <summary>
        /// Backing value for the header tick box. Setting SelectAll writes the same value to every
        /// row.
        /// </summary>
        private bool _selectAll;

        // Popup properties
        private bool _isPopupOpen;
        /// <summary>
        /// Any view object shown inside the page's popup host. It is null while no popup is open.
        /// </summary>
        private object _currentPopupPage;

        // Selected item for transport detail popup
        private EWayBillVoucherItem _selectedVoucher;

        // Services
        private readonly TranServices _tranServices;

        public event System.EventHandler OpenTransportDetailsRequested;
        /// <summary>
        /// Set by the constructor from the form mode. Like the flags below, it is a plain
        /// auto-property: setting it raises no PropertyChanged.
        /// </summary>
        public bool UseForEInvoice { get; set; }
        /// <summary>
        /// Combined-mode flag, set from the form mode. setData4EInvoiceDet can overwrite it.
        /// </summary>
        public bool UseForEInvoiceEWayBill { get; set; }
        /// <summary>
        /// True when the caller passed the return flag. Only then is the caller's option number
        /// kept in setData4EWayBillDet.
        /// </summary>
        public bool UsedForEReturn { get; set; }
        /// <summary>
        /// Output option. 1 is via API and adds no suffix; 2, 3 and 4 are the Json, Govt Template
        /// and Plain Excel files named in UpdateGenerateButtonTextWithFormat. CheckEWayBillDetails
        /// and generateEWayBill treat 0 as 1.
        /// </summary>
        public int EWBOptionSel { get; set; }
        /// <summary>
        /// GSP code from the caller. It is sent on only when the option is 1; otherwise, or when it
        /// is 0, the report options receive 100.
        /// </summary>
        public int GSPCode { get; set; }

        // ----- IS IMPORT VISIBLE -----
        private bool _isImportEWBVisible = true;
        /// <summary>
        /// Starts visible. Both setData methods hide it when the page is used for a return with
        /// option 1.
        /// </summary>
        public bool IsImportEWBVisible
        {
            get => _isImportEWBVisible;
            set
            {
                _isImportEWBVisible = value;
                OnPropertyChanged(nameof(IsImportEWBVisible));
            }
        }

        // ----- Filter On Parties TEXT -----
        private string _filterOnPartiesText = "Filter on Parties";
        /// <summary>
        /// Toggles between "Filter on Parties" and "Remove Filter". The handler tells which state
        /// it is in by _selectedAccCodes, not by this text.
        /// </summary>
        public string FilterOnPartiesText
        {
            get => _filterOnPartiesText;
            set { _filterOnPartiesText = value; OnPropertyChanged(nameof(FilterOnPartiesText)); }
        }

        /// <summary>
        /// Raised after a party selection is saved, so the view can move focus to the Load List
        /// button.
        /// </summary>
        public event System.EventHandler FocusLoadListRequested;

        // ----- SELECTED ACCOUNT(CUSTOMER / SUPPLIER) LIST -----
        private List<long> _selectedAccCodes;

        /// <summary>
        /// Short label listing the filtered party names. updateLabelForSelected builds it.
        /// </summary>
        private string _selectedAccListText = "";
        public string SelectedAccListText
        {
            get => _selectedAccListText;
            set { _selectedAccListText = value; OnPropertyChanged(nameof(SelectedAccListText)); }
        }

        private bool _selectedAccListVisible;
        public bool SelectedAccListVisible
        {
            get => _selectedAccListVisible;
            set { _selectedAccListVisible = value; OnPropertyChanged(nameof(SelectedAccListVisible)); }
        }

        /// <summary>
        /// Rebuilds the party label from _selectedAccCodes. Codes whose names cannot be found are
        /// dropped, and a null or empty list hides the label.
        /// </summary>
        private void updateLabelForSelected()
        {
            if (_selectedAccCodes == null || _selectedAccCodes.Count == 0)
            {
                SelectedAccListText = "";
                SelectedAccListVisible = false;
                return;
            }

            // Lazy sequence. It is evaluated once, by string.Join below.
            var names = _selectedAccCodes
                .Select(c => Controller.Helpers.MasterHelper.masterCode2NameIfExist(c))
                .Where(n => !string.IsNullOrEmpty(n));

            string joined = string.Join(",", names);

            // Joined text longer than 32 characters is cut to its first 30 plus " ...)". A
            // 40-character list shows 30 characters, while 31 or 32 characters are shown in full,
            // for example "( Alpha,Beta )".
            SelectedAccListText = joined.Length > 32
                ? "( " + joined.Substring(0, 30) + " ...)"
                : "( " + joined + " )";

            SelectedAccListVisible = true;
        }

        /// <summary>
        /// Read-only view of the mode fixed at construction.
        /// </summary>
        public GSTFormMode FormMode => _formMode;

        // ----- PAGE TITLE -----
        public string PageTitle
        {
            // The constructor reads it once, for the top-bar title, so the title does not follow
            // later flag changes.
            get
            {
                switch (_formMode)
                {
                    case GSTFormMode.EInvoice:
                        return "Select Vouchers for E-Invoice";
                    case GSTFormMode.EWay:
                        return "Select Vouchers for E-Way Bill";
                    case GSTFormMode.EInvoiceAndEWay:
                        return "Select Vouchers for E-Invoice (E-Way Bill will be generated within E-Invoice)";
                    default:
                        return "Select Vouchers";
                }
            }
        }

        // ----- EXCLUDE TOGGLE TEXT (dynamic based on form mode) -----
        public string ExcludeToggleText
        {
            // Label for the exclude toggle. An unknown mode gives an empty string.
            get
            {
                switch (_formMode)
                {
                    case GSTFormMode.EInvoice:
                        return "Exclude Voucher already having E-Invoice Ack. No.";
                    case GSTFormMode.EWay:
                        return "Exclude Voucher already having E-way Bill No.";
                    case GSTFormMode.EInvoiceAndEWay:
                        return "Exclude Voucher already having E-Invoice/E-way Bill No.";
                    default:
                        return "";
                }
            }
        }

        // ----- Button Visibility based on form mode -----
        public bool ShowEInvoiceButtons => _formMode == GSTFormMode.EInvoice || _formMode == GSTFormMode.EInvoiceAndEWay;
        /// <summary>
        /// Combined mode makes both this and ShowEInvoiceButtons true, so both button sets show.
        /// </summary>
        public bool ShowEWayButtons => _formMode == GSTFormMode.EWay || _formMode == GSTFormMode.EInvoiceAndEWay;

        // ----- TOP MENU -----
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ----- DROPDOWN ITEMS -----
        public ObservableCollection<string> VchTypes { get; set; }
        /// <summary>
        /// Stays empty when the user is bound to one series group, which also hides the group
        /// picker through IsVchSeriesGroupVisible.
        /// </summary>
        public ObservableCollection<string> VchSeriesGroups { get; set; }
        /// <summary>
        /// Filled by OnVchTypeChanged with the series of the chosen voucher type.
        /// </summary>
        public ObservableCollection<string> VchSeriesList { get; set; }
        /// <summary>
        /// Filled only when multi-godown is on. It holds material-centre names from the master
        /// repository.
        /// </summary>
        public ObservableCollection<string> Warehouses { get; set; }

        // ----- VOUCHER LIST (For DataGrid) -----
        public ObservableCollection<EWayBillVoucherItem> VoucherList { get; set; }

        // ----- SELECTED VALUES -----
        public string SelectedVchType
        {
            // Every assignment, even to the same value, clears and refills VchSeriesList through
            // OnVchTypeChanged.
            get => _selectedVchType;
            set
            {
                // The field must be written before OnVchTypeChanged runs, because that method
                // reads _selectedVchType, not the property's new value.
                _selectedVchType = value;
                OnPropertyChanged(nameof(SelectedVchType));
                OnVchTypeChanged();
            }
        }

        public string SelectedVchSeriesGroup
        {
            get => _selectedVchSeriesGroup;
            set { _selectedVchSeriesGroup = value; OnPropertyChanged(nameof(SelectedVchSeriesGroup)); }
        }

        public DateTime StartingDate
        {
            get => _startingDate;
            set { _startingDate = value; OnPropertyChanged(nameof(StartingDate)); }
        }

        public DateTime EndingDate
        {
            get => _endingDate;
            set { _endingDate = value; OnPropertyChanged(nameof(EndingDate)); }
        }

        /// <summary>
        /// IsSelectWHVisible is computed from this field, so its change is raised here as well.
        /// </summary>
        public bool FilterOnWH
        {
            get => _filterOnWH;
            set { _filterOnWH = value; OnPropertyChanged(nameof(FilterOnWH)); OnPropertyChanged(nameof(IsSelectWHVisible)); }
        }

        /// <summary>
        /// Both conditions are needed. With multi-godown off, the warehouse picker stays hidden
        /// even if FilterOnWH is true.
        /// </summary>
        public bool IsSelectWHVisible => CompSettings.MultiGodown && _filterOnWH;

        public string SelectedWarehouse
        {
            get => _selectedWarehouse;
            set { _selectedWarehouse = value; OnPropertyChanged(nameof(SelectedWarehouse)); }
        }

        /// <summary>
        /// The equality guard stops a second prompt when the value is set to what it already holds.
        /// </summary>
        public bool ExcludeVoucherWithEWayBill
        {
            get => _excludeVoucherWithEWayBill;
            set
            {
                if (_excludeVoucherWithEWayBill == value) return;
                _excludeVoucherWithEWayBill = value;
                OnPropertyChanged(nameof(ExcludeVoucherWithEWayBill));

                // Asks on every real change, including the resets to false after a successful
                // generation. Only Yes reloads.
                if (PopupService.Instance.AskYesNo("Do you want Reload list ?", "Reload List !!"))
                    LoadList(null);
            }
        }

        /// <summary>
        /// Applies the new value to every row currently in VoucherList. Rows added later keep their
        /// own IsSelected.
        /// </summary>
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                OnPropertyChanged(nameof(SelectAll));
                // LoadList sets SelectAll to false before it clears the list, so the old rows are
                // unticked first.
                foreach (var item in VoucherList)
                    item.IsSelected = value;
            }
        }

        // ----- BUTTON TEXT (formatted per mode) -----
        private string _generateButtonText = "Generate E-Way Bill (F2)";
        /// <summary>
        /// Starts with the E-Way Bill text. LoadInitialData and UpdateGenerateButtonTextWithFormat
        /// replace it for the actual mode and option.
        /// </summary>
        public string GenerateButtonText
        {
            get => _generateButtonText;
            set { _generateButtonText = value; OnPropertyChanged(nameof(GenerateButtonText)); }
        }

        private string _updateTransportDetText = "Update Transport Details (F4)";
        public string UpdateTransportDetText
        {
            get => _updateTransportDetText;
            set { _updateTransportDetText = value; OnPropertyChanged(nameof(UpdateTransportDetText)); }
        }

        /// <summary>
        /// Row focused in the grid. UpdateTransportDetails falls back to the first row when it is
        /// null, and ActionOnEnterLV does nothing without it.
        /// </summary>
        public EWayBillVoucherItem SelectedVoucher
        {
            get => _selectedVoucher;
            set { _selectedVoucher = value; OnPropertyChanged(nameof(SelectedVoucher)); }
        }

        // ----- E-WAY BILL STATUS BAR -----
        private string _ewayBillStatusMessage;
        /// <summary>
        /// Shared status text for long operations. Setting it also raises IsEWayBillProcessing,
        /// which is derived from it.
        /// </summary>
        public string EWayBillStatusMessage
        {
            get => _ewayBillStatusMessage;
            set
            {
                _ewayBillStatusMessage = value;
                OnPropertyChanged(nameof(EWayBillStatusMessage));
                OnPropertyChanged(nameof(IsEWayBillProcessing));
            }
        }

        // Status bar visible while a status message is set
        public bool IsEWayBillProcessing => !string.IsNullOrEmpty(_ewayBillStatusMessage);

        // ----- USAGE COUNTER -----
        private string _usageCounterText = "E-Invoice & E-Way Bill Usage: Loading...";
        /// <summary>
        /// Text on the usage counter. LoadUsageCounterAsync replaces it with the remaining count or
        /// with a no-internet notice.
        /// </summary>
        public string UsageCounterText
        {
            get => _usageCounterText;
            set { _usageCounterText = value; OnPropertyChanged(nameof(UsageCounterText)); }
        }

        private bool _showUsageCounter = false;
        /// <summary>
        /// Computed by applyUsageCounterOption whenever the caller's options are set.
        /// </summary>
        public bool ShowUsageCounter
        {
            get => _showUsageCounter;
            set { _showUsageCounter = value; OnPropertyChanged(nameof(ShowUsageCounter)); }
        }

        /// <summary>
        /// The counter shows only for the API option (1) and never in a demo copy.
        /// </summary>
        private void applyUsageCounterOption()
        {
            ShowUsageCounter = EWBOptionSel == 1 && !GlobalVars.DEMO_COPY;
        }

        /// <summary>
        /// Shows remaining usage as "total minus consumed / total". Every failure, timeout or
        /// exception ends in the same "Internet is not connected" text, and details go only to
        /// DeepLog.
        /// </summary>
        public async System.Threading.Tasks.Task LoadUsageCounterAsync()
        {
            // Reset first, so a repeated call shows "Loading..." again until it finishes.
            UsageCounterText = "E-Invoice & E-Way Bill Usage: Loading...";

            try
            {
                // Cheap local check. It avoids the network calls when no adapter is up.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    Controller.Registry.DeepLog.Write("[EWB-USAGE] FAIL: no network adapter up (GetIsNetworkAvailable=false)");
                    UsageCounterText = "E-Invoice & E-Way Bill Usage: Internet is not connected";
                    return;
                }

                // Checks actual internet reach, racing it against a 4-second delay.
                var bwsService = new BWSService();
                var checkTask = bwsService.isInternetAvailable();
                var winner = await System.Threading.Tasks.Task.WhenAny(checkTask, System.Threading.Tasks.Task.Delay(4000));
                // Result is read only when the check finished first, so it cannot block. A faulted
                // check that wins throws here and lands in the catch below.
                bool netOk = winner == checkTask && checkTask.Result;
                if (!netOk)
                {
                    Controller.Registry.DeepLog.Write("[EWB-USAGE] FAIL: BWSService.isInternetAvailable() returned false / timed out (4s)");
                    UsageCounterText = "E-Invoice & E-Way Bill Usage: Internet is not connected";
                    return;
                }

                // fetchEwbEInvUsageAsync returns null for every failure; its log lines say which
                // step failed.
                var count = await fetchEwbEInvUsageAsync();
                if (count == null)
                {
                    UsageCounterText = "E-Invoice & E-Way Bill Usage: Internet is not connected";
                    return;
                }

                // FeatureGate supplies the total, and the server supplies the consumed count.
                long ewbEInvTotal = FeatureGate.GetLimit("BMG_EWB_E_INVOICE");
                Controller.Registry.DeepLog.Write($"[EWB-USAGE] consumed={count.Value} total(FeatureGate)={ewbEInvTotal}");
                // With a limit of 500 and 120 consumed, the text reads "380 / 500". No clamp is
                // applied, so consuming more than the limit shows a negative remainder.
                UsageCounterText = $"E-Invoice & E-Way Bill Usage: {ewbEInvTotal - count.Value} / {ewbEInvTotal}";
            }
            catch
            {
                UsageCounterText = "E-Invoice & E-Way Bill Usage: Internet is not connected";
            }
        }

        /// <summary>
        /// Fetches the consumed count for the one feature key in three steps: serial number, server
        /// date, feature query. Any failed step logs and returns null.
        /// </summary>
        private async System.Threading.Tasks.Task<long?> fetchEwbEInvUsageAsync()
        {
            // A missing license or serial becomes an empty string, which the next check turns into
            // null without any network call.
            string serialNo = GlobalVars.LicenseInfo?.SerialNo ?? "";
            Controller.Registry.DeepLog.Write($"[EWB-USAGE] start. serialNo='{serialNo}' demoCopy={GlobalVars.DEMO_COPY}");

            if (string.IsNullOrWhiteSpace(serialNo))
            {
                Controller.Registry.DeepLog.Write("[EWB-USAGE] FAIL: serialNo is empty (GlobalVars.LicenseInfo not populated) — no API call made");
                return null;
            }

            var client = new Heimdall.Licensing.LicenseApiClient(null);
            // The server date, not the local clock, is passed as the reference date for the
            // feature query.
            var dateResponse = await client.GetServerDateAsync();
            if (dateResponse == null || dateResponse.IsNetworkError || !dateResponse.Success)
            {
                Controller.Registry.DeepLog.Write($"[EWB-USAGE] FAIL: GetServerDateAsync netErr={dateResponse?.IsNetworkError} success={dateResponse?.Success} err='{dateResponse?.ErrorMessage}'");
                return null;
            }

            string dateStr = dateResponse.GetString("date");
            // The date must be day, three-letter English month and four-digit year with dashes.
            // InvariantCulture makes the month names English whatever the machine's locale is.
            if (!DateTime.TryParseExact(dateStr, "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var serverDate))
            {
                Controller.Registry.DeepLog.Write($"[EWB-USAGE] FAIL: could not parse server date '{dateStr}' as dd-MMM-yyyy");
                return null;
            }

            // Asks for the single feature key whose value this method returns.
            var response = await client.GetAvailableFeaturesAsync(serialNo,
                new[] { "BMG_EWB_E_INVOICE" }, serverDate);

            if (response == null || response.IsNetworkError || !response.Success)
            {
                Controller.Registry.DeepLog.Write($"[EWB-USAGE] FAIL: GetAvailableFeaturesAsync netErr={response?.IsNetworkError} success={response?.Success} err='{response?.ErrorMessage}'");
                return null;
            }

            // Logs the whole payload, so a missing key can be diagnosed from the log.
            Controller.Registry.DeepLog.Write($"[EWB-USAGE] raw data={(response.Data == null ? "null" : Newtonsoft.Json.JsonConvert.SerializeObject(response.Data))}");

            // Data is a JSON object. A missing key, a null token or a null Data all give null
            // here.
            long? value = response.Data?["BMG_EWB_E_INVOICE"]?.ToObject<long?>();
            if (value == null)
            {
                // Lists the keys the server did send, to show why the expected one is absent.
                Controller.Registry.DeepLog.Write($"[EWB-USAGE] FAIL: 'BMG_EWB_E_INVOICE' key missing. keys=[{string.Join(",", response.Data?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>())}]");
                return null;
            }

            Controller.Registry.DeepLog.Write($"[EWB-USAGE] OK: usage={value.Value}");

            return value.Value;
        }

        // ----- VISIBILITY PROPERTIES -----
        public bool IsMultiGodownVisible { get => CompSettings.MultiGodown; }
        /// <summary>
        /// True only when LoadVchSeriesGroups added entries, which happens when the user is not
        /// bound to a group and groups exist.
        /// </summary>
        public bool IsVchSeriesGroupVisible { get => VchSeriesGroups.Count > 0; }
        public bool IsUnapprovedInfoVisible { get => CompSettings.EnableAuthorisation; }
        /// <summary>
        /// Always true; the print button is never hidden by mode.
        /// </summary>
        public bool IsPrintEWayBillVisible { get => true; }

        // ----- CHECK DETAILS BUTTON TEXT (mode-aware) -----
        public string CheckDetailsButtonText
        {
            get
            {
                // Both E-Invoice and combined mode use the E-Invoice label.
                if (UseForEInvoice || UseForEInvoiceEWayBill)
                    return "Check E-Invoice Details";
                return "Check E-Way Bill Details";
            }
        }

        // ----- PRINT BUTTON TEXT (mode-aware) -----
        public string PrintButtonText
        {
            get
            {
                // Only pure E-Invoice mode says E-Invoice. Combined mode prints E-Way Bills
                // through printEWayBill, so its label says E-Way Bill.
                if (UseForEInvoice)
                    return "Print E-Invoice";
                return "Print E-Way Bill";
            }
        }

        // ----- PRINT E-INVOICE ONLY (combined mode only) -----
        public bool IsPrintEInvoiceOnlyVisible => UseForEInvoiceEWayBill;

        // ----- CANCEL E-WAY BILL BUTTON -----
        public bool IsCancelEWayBillVisible => !UseForEInvoice && !UseForEInvoiceEWayBill
            && EWBOptionSel <= 1   // only for the API option, the file options don't call the portal
            && EWayBillCancelService.isFeatureAvailable();

        // ----- GENERATE BUTTON WIDTH (wider for combined mode) -----
        public double GenerateButtonWidth => UseForEInvoiceEWayBill ? 290 : 180;

        // ----- VCH TYPE PANEL CONTROLS -----
        public bool IsVchTypeVisible => !UseForEInvoiceEWayBill;

        // ----- POPUP PROPERTIES -----
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// The page is set before the popup opens, so the host has content at the moment it becomes
        /// visible.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Closes first and clears the page afterwards, so the host is no longer showing a page
        /// when it is removed.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        // ===================== COMMANDS =====================

        public ICommand FilterOnPartiesCommand { get; }
        /// <summary>
        /// All commands are created in the constructor and never replaced, so bindings read them
        /// once.
        /// </summary>
        public ICommand LoadListCommand { get; }
        public ICommand UpdateTransportDetailsCommand { get; }
        public ICommand CheckEWayBillDetailsCommand { get; }
        public ICommand GenerateEWayBillCommand { get; }
        public ICommand PrintInvoicesCommand { get; }
        public ICommand PrintEWayBillCommand { get; }
        public ICommand CancelEWayBillCommand { get; }
        public ICommand PrintEInvoiceOnlyCommand { get; }
        public ICommand ActionOnEnterCommand { get; }

        // ===================== CONSTRUCTOR =====================

        public FrmSelectEWayBillVchsViewModel(GSTFormMode formMode = GSTFormMode.EWay)
        {
            // The mode is stored first: the two flags below and the PageTitle read by the top menu
            // all depend on it.
            _formMode = formMode;
            UseForEInvoice = formMode == GSTFormMode.EInvoice;
            UseForEInvoiceEWayBill = formMode == GSTFormMode.EInvoiceAndEWay;
            // Used to turn voucher type codes into the full and short names shown in the drop-down
            // and grid.
            _tranServices = new TranServices();

            // Setup Top Bar Menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Evaluated once here, after _formMode is assigned, so the title matches the
                    // mode.
                    TitleText = PageTitle,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(o =>
                    {
                        // Without history, Back does nothing rather than fail.
                        if (NavigationService.Instance.CanGoBack)
                            NavigationService.Instance.GoBack();
                    })
                }
            };

            // Initialize Collections
            VchTypes = new ObservableCollection<string>();
            // The collections must exist before LoadInitialData fills them. SelectAll and LoadList
            // also iterate VoucherList.
            VchSeriesGroups = new ObservableCollection<string>();
            VchSeriesList = new ObservableCollection<string>();
            Warehouses = new ObservableCollection<string>();
            VoucherList = new ObservableCollection<EWayBillVoucherItem>();

            // Initialize Commands
            FilterOnPartiesCommand = new RelayCommand(FilterOnParties);
            // LoadList receives the command parameter but does not use it.
            LoadListCommand = new RelayCommand(param => LoadList(param));
            UpdateTransportDetailsCommand = new RelayCommand(UpdateTransportDetails);
            CheckEWayBillDetailsCommand = new RelayCommand(CheckEWayBillDetails);
            GenerateEWayBillCommand = new RelayCommand(generateEWayBill);
            CancelEWayBillCommand = new RelayCommand(cancelEWayBill);
            PrintInvoicesCommand = new RelayCommand(PrintInvoices);
            PrintEWayBillCommand = new RelayCommand(printEWayBill);
            PrintEInvoiceOnlyCommand = new RelayCommand(printEInvoiceOnly);
            // Fires on Enter in the voucher list and offers the transport/modify choice for the
            // focused row.
            ActionOnEnterCommand = new RelayCommand(ActionOnEnterLV);

            // Load initial data
            LoadInitialData();
        }

        // ===================== INITIAL DATA LOADING =====================

        private void LoadInitialData()
        {
            // Set button text based on form mode
            if (UseForEInvoiceEWayBill)
                GenerateButtonText = "Generate E-Invoice with E-Way Bill (F2)";
            else if (UseForEInvoice)
                GenerateButtonText = "Generate E-Invoice (F2)";
            else
                GenerateButtonText = "Generate E-Way Bill (F2)";

            // Voucher types load first. Their final assignment of "<<-ALL->>" clears the series
            // list.
            LoadVchTypes();
            LoadVchSeriesGroups();

            // Warehouse names are needed only when multi-godown is enabled.
            if (CompSettings.MultiGodown)
                LoadWarehouses();

            // Default range is today only. A caller may replace it through setData4EWayBillDet.
            StartingDate = DateTime.Today;
            EndingDate = DateTime.Today;
        }

        // ===================== DATA SETTING FROM CALLER =====================

        /// <summary>
        /// Sets the E-Way Bill options passed by the caller and optionally pre-filters and loads the list.
        /// </summary>
        public void setData4EWayBillDet(List<object> data)
        {
            // Layout: [0] return flag, [1] option, [2] GSP code, and when more than three items
            // are given, [3] series-group code, [4] start, [5] end, [6] warehouse-filter flag and,
            // only when that flag is true, [7] warehouse code. The longer form therefore needs at
            // least seven items, or eight with the warehouse filter on. Fewer than three does
            // nothing.
            if (data == null || data.Count < 3) return;

            if (data.Count > 3)
            {
                // A code of 0 or less leaves the group picked by LoadVchSeriesGroups unchanged.
                long groupCode = Convert.ToInt64(data[3]);
                if (groupCode > 0)
                {
                    string groupName = MasterHelper.masterCode2NameIfExist(groupCode);
                    SelectedVchSeriesGroup = groupName;
                }
                StartingDate = Convert.ToDateTime(data[4]);
                EndingDate = Convert.ToDateTime(data[5]);
                bool filterWH = Convert.ToBoolean(data[6]);
                FilterOnWH = filterWH;
                // The warehouse code is read only when filtering is on, so a seven-item list is
                // enough in that case.
                if (filterWH)
                {
                    long whCode = Convert.ToInt64(data[7]);
                    if (whCode > 0)
                    {
                        string whName = MasterHelper.masterCode2NameIfExist(whCode);
                        SelectedWarehouse = whName;
                    }
                }

                // Loads right away with the passed filters. The option and GSP fields below are
                // set after this call; LoadList does not read them.
                LoadList(null);
            }

            UsedForEReturn = Convert.ToBoolean(data[0]);
            GSPCode = Convert.ToInt32(data[2]);

            if (UsedForEReturn)
            {
                // The caller's option is honoured only for returns. Otherwise it is forced to 0,
                // which the generate and check actions then treat as option 1.
                EWBOptionSel = Convert.ToInt32(data[1]);
                if (EWBOptionSel == 1)
                    IsImportEWBVisible = false;
            }
            else
            {
                EWBOptionSel = 0; // when not returning, force default (API)
            }

            // Both calls read EWBOptionSel, so they must come after it is assigned above.
            applyUsageCounterOption();
            UpdateGenerateButtonTextWithFormat();
        }

        /// <summary>
        /// Sets the E-Invoice options passed by the caller.
        /// </summary>
        public void setData4EInvoiceDet(List<object> data)
        {
            // Layout: [0] return flag, [1] option, [2] combined flag, [3] GSP code. Unlike the
            // E-Way Bill version, the option is kept even when the return flag is false.
            if (data == null || data.Count < 4) return;

            UsedForEReturn = Convert.ToBoolean(data[0]);
            EWBOptionSel = Convert.ToInt32(data[1]);
            // Overwrites the combined flag set by the constructor. UseForEInvoice, _formMode and
            // the voucher types already loaded are not changed.
            UseForEInvoiceEWayBill = Convert.ToBoolean(data[2]);
            GSPCode = Convert.ToInt32(data[3]);

            // Same rule as for E-Way Bills: a return with the API option hides the import control.
            if (UsedForEReturn && EWBOptionSel == 1)
                IsImportEWBVisible = false;

            applyUsageCounterOption();
            UpdateGenerateButtonTextWithFormat();
        }

        /// <summary>
        /// Updates the Generate button text to include the selected option format (Json / Excel / Govt Template).
        /// </summary>
        private void UpdateGenerateButtonTextWithFormat()
        {
            // The action text follows the same precedence as the rest of the class: combined
            // first, then E-Invoice, then E-Way Bill.
            string action;
            if (UseForEInvoiceEWayBill)
                action = "Generate E-Invoice with E-Way Bill";
            else if (UseForEInvoice)
                action = "Generate E-Invoice";
            else
                action = "Generate E-Way Bill";

            string optionFmt = "";
            // Combined mode with option 2 gives "Generate E-Invoice with E-Way Bill - Json (F2)".
            // Options 0, 1 and any unlisted value get no suffix.
            switch (EWBOptionSel)
            {
                case 2:
                    optionFmt = " - Json"; break;
                case 3:   optionFmt = " - Govt Template"; break;
                case 4: optionFmt = " - Plain Excel"; break;
                                                                     // option 1 = "Via API" → no suffix
            }
            GenerateButtonText = action + optionFmt + " (F2)";
        }

        // ===================== DATA LOADING =====================

        private readonly Dictionary<string, int> _vchTypeMap = new Dictionary<string, int>();

        /// <summary>
        /// Rebuilds the type drop-down for the mode. The map is cleared together with it, so stale
        /// names cannot resolve to codes.
        /// </summary>
        private void LoadVchTypes()
        {
            VchTypes.Clear();
            _vchTypeMap.Clear();
            // The first entry always means no type filter. LoadList and OnVchTypeChanged both
            // compare against this exact text.
            VchTypes.Add("<<-ALL->>");

            // Combined mode offers only sale invoices and material issues.
            if (UseForEInvoiceEWayBill)
            {
                AddVchType((int)VchType.SaleInvoice);
                AddVchType((int)VchType.MatIss);
            }
            else if (UseForEInvoice)
            {
                // E-Invoice mode adds debit and credit notes, which have no transport details;
                // UpdateTransportDetails and ActionOnEnterLV treat them specially.
                AddVchType((int)VchType.SaleInvoice);
                AddVchType((int)VchType.MatIss);
                AddVchType((int)VchType.DebitNote);
                AddVchType((int)VchType.CreditNote);
            }
            else
            {
                // E-Way Bill mode covers six voucher types. Packing lists are added only with
                // multi-godown on.
                AddVchType((int)VchType.SaleInvoice);
                AddVchType((int)VchType.ProformaSaleInvoice);
                AddVchType((int)VchType.MatIss);
                AddVchType((int)VchType.AdvanceReceipt);
                AddVchType((int)VchType.ReceiptNote);
                AddVchType((int)VchType.RejectionOut);
                if (CompSettings.MultiGodown)
                    AddVchType((int)VchType.PackingList);
            }

            // Goes through the property, so the series list is cleared for the ALL choice.
            SelectedVchType = "<<-ALL->>";
        }

        /// <summary>
        /// Maps the full display name back to the type code. Two types with the same full name
        /// would add a duplicate entry, and the map would keep the later code.
        /// </summary>
        private void AddVchType(int vchType)
        {
            string fullName = _tranServices.VchType2FullName(vchType);
            VchTypes.Add(fullName);
            _vchTypeMap[fullName] = vchType;
        }

        /// <summary>
        /// Either pre-selects the user's own series group, leaving the list empty and the picker
        /// hidden, or fills the list with "&lt;&lt;-ALL-&gt;&gt;" and every group name. Any failure
        /// leaves the list empty.
        /// </summary>
        private void LoadVchSeriesGroups()
        {
            VchSeriesGroups.Clear();
            try
            {
                // If the logged-in user belongs to a series group, pre-select its name;
                // otherwise show all the series groups.
                long vsgCodeForCurUser = Presentation.Helpers.ListingFilterOptionsBuilder.resolveVsgCodeForCurUser();

                // When this policy yields true, a user bound to a group still gets the full list.
                bool fetchGroup4MultiUsers;
                try
                {
                    // The policy returns a delegate, which is invoked here. If the policy throws,
                    // it counts as false.
                    fetchGroup4MultiUsers = Domain.Users.Policies.GeneralPermissionPolicy.disableVchSeriesGrpFilterOnReports()();
                }
                catch
                {
                    fetchGroup4MultiUsers = false;
                }

                // Pre-selection happens only for a user with a positive group code and no
                // multi-group permission.
                if (vsgCodeForCurUser > 0 && !fetchGroup4MultiUsers)
                {
                    // user bound to a series group — pre-select it
                    SelectedVchSeriesGroup = MasterHelper.masterCode2NameIfExist(vsgCodeForCurUser);
                }
                else
                {
                    var service = ServiceRegistry.Resolve<IMasterServiceRepository>();
                    var groups = service.getVchSeriesGroupList();
                    // "<<-ALL->>" is added only when at least one group exists, so an empty master
                    // leaves the picker hidden.
                    if (groups != null && groups.Count > 0)
                    {
                        VchSeriesGroups.Add("<<-ALL->>");
                        foreach (var g in groups)
                            VchSeriesGroups.Add(g.Name);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore if service not available
            }

            // Visibility is computed from VchSeriesGroups.Count, so it is raised once after the
            // list changes.
            OnPropertyChanged(nameof(IsVchSeriesGroupVisible));
        }

        /// <summary>
        /// Refills the series list for the chosen type. ALL, empty and unmapped names leave it
        /// empty.
        /// </summary>
        private void OnVchTypeChanged()
        {
            VchSeriesList.Clear();
            if (string.IsNullOrEmpty(_selectedVchType) || _selectedVchType == "<<-ALL->>")
                return;

            if (_vchTypeMap.TryGetValue(_selectedVchType, out int vchType))
            {
                try
                {
                    // Errors from the service are swallowed. Series added before a failure stay in
                    // the list.
                    var invoiceService = new InvoiceService();
                    var seriesList = invoiceService.GetSeriesList(vchType);
                    foreach (var series in seriesList)
                        VchSeriesList.Add(series);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }

        /// <summary>
        /// Fills the warehouse drop-down with all material-centre names. A failure leaves it empty
        /// or partly filled.
        /// </summary>
        private void LoadWarehouses()
        {
            Warehouses.Clear();
            try
            {
                var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                var mcNames = repo.getAllMCNames();
                foreach (var mc in mcNames)
                    Warehouses.Add(mc);
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        // ===================== COMMAND HANDLERS =====================
        private void FilterOnParties(object parameter)
        {
            // Toggle: if already filtered, confirm and clear
            if (_selectedAccCodes != null && _selectedAccCodes.Count > 0)
            {
                // With an active party filter, the button acts as Remove. A Yes clears the filter
                // and the list, which then needs a reload; a No keeps everything. Either way, no
                // selection page opens.
                if (PopupService.Instance.AskYesNo("Do you want Remove filter on parties ?", "Confirm !!"))
                {
                    _selectedAccCodes = null;
                    FilterOnPartiesText = "Filter on Parties";
                    SelectedAccListText = "";
                    SelectedAccListVisible = false;
                    // The list is cleared rather than reloaded, so the user has to press Load List
                    // for the unfiltered vouchers.
                    VoucherList.Clear();
                }
                return;
            }

            // Open selection page (fresh popup starts empty)
            _selectedAccCodes = null;
            // The previous selection is dropped before the page opens, so the selection page
            // always starts empty.
            SelectedAccListVisible = false;
            // The null list passed here is the just-cleared selection, so no party starts ticked.
            var page = new SelectMast(2, _selectedAccCodes);

            // Wire callback to view-model when popup result comes back
            var vm = page.ViewModel; // SelectMast exposes ViewModel
            // The result comes back only through RequestClose. Without a view model, no codes will
            // be captured.
            if (vm != null)
                vm.RequestClose += onFilterPartiesPopupClosed;

            // Same effect as OpenPopup.
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Applies the party selection when the popup closes. The popup is closed in every case,
        /// saved or not.
        /// </summary>
        private void onFilterPartiesPopupClosed(object sender, SelectMastPopupResultEventArgs e)
        {
            var vm = sender as SelectMastViewModel;
            if (vm != null)
            {
                // Unsubscribing stops handlers from piling up when the filter popup is opened
                // again.
                vm.RequestClose -= onFilterPartiesPopupClosed;

                // Only a save with EntryDone changes the filter. Cancel keeps _selectedAccCodes as
                // it was, which is null because FilterOnParties cleared it.
                if (e.IsSaved && vm.EntryDone)
                {
                    _selectedAccCodes = vm.GetSelectedCodes();

                    // An empty selection is stored as null. LoadList and FilterOnParties both
                    // treat null as no filter.
                    if (_selectedAccCodes == null || _selectedAccCodes.Count == 0)
                    {
                        _selectedAccCodes = null;
                        FilterOnPartiesText = "Filter on Parties";
                    }
                    else
                    {
                        FilterOnPartiesText = "Remove Filter";
                        // Old rows no longer match the filter; the list reloads only when the user
                        // asks.
                        VoucherList.Clear();       // reload is required for fresh filter
                    }

                    updateLabelForSelected();

                    // Lets the view focus Load List so the user can load the filtered list with
                    // Enter.
                    FocusLoadListRequested?.Invoke(this, EventArgs.Empty);
                }
            }

            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Rebuilds VoucherList from the repository using the dates, series group, voucher type,
        /// parties, exclude flag and warehouse. An invalid date, an empty result or an exception
        /// shows a popup, and the list stays cleared.
        /// </summary>
        private void LoadList(object parameter)
        {
            try
            {
                // Validate dates are within current F.Y.
                string validMsg;
                // validMsg is not used; a fixed message is shown instead.
                if (!CommonFunctions.ValidDateInCurFY(_startingDate, "", out validMsg))
                {
                    PopupService.Instance.ShowError("Invalid Date !", "Start Date is going out of current F.Y.");
                    return;
                }
                if (!CommonFunctions.ValidDateInCurFY(_endingDate, "", out validMsg))
                {
                    PopupService.Instance.ShowError("Invalid Date !", "End Date is going out of current F.Y.");
                    return;
                }

                // Unticks the existing rows through the SelectAll setter before they are removed.
                SelectAll = false;
                VoucherList.Clear();

                DateTime sDate = _startingDate;
                DateTime eDate = _endingDate;

                // Get VchSeriesGroup code
                long vchSeriesGrpCode = 0;
                // "<<-ALL->>" or no group gives code 0, which the repository takes as no group
                // filter.
                if (!string.IsNullOrEmpty(_selectedVchSeriesGroup) && _selectedVchSeriesGroup != "<<-ALL->>")
                    vchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(_selectedVchSeriesGroup, Controller.Constants.MasterConstants.VCH_SERIES_GRP_MAST);

                // Get warehouse code
                long godownCode = 0;
                // Warehouse code 0 keeps every voucher in the filter below.
                if (_filterOnWH && !string.IsNullOrEmpty(_selectedWarehouse))
                    godownCode = MasterHelper.MasterName2CodeIfExist(_selectedWarehouse, Controller.Constants.MasterConstants.MC_MAST);

                bool excludeEWB = _excludeVoucherWithEWayBill;

                // Get VchType code
                int vchTypeCode = 0;
                // TryGetValue leaves 0 when the name is not in the map, so the type filter is then
                // dropped.
                if (!string.IsNullOrEmpty(_selectedVchType) && _selectedVchType != "<<-ALL->>")
                    _vchTypeMap.TryGetValue(_selectedVchType, out vchTypeCode);

                // For Combined E-Invoice + E-Way Bill, force Sale regardless of the dropdown
                if (UseForEInvoiceEWayBill)
                    vchTypeCode = (int)VchType.SaleInvoice;

                // Build for service
                int mode = UseForEInvoiceEWayBill ? 2 : (UseForEInvoice ? 1 : 0);

                // The repository takes one party a call (0 = any) and the document as its status;
                // the warehouse filter is the voucher's material centre.
                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                // Without a party filter there is one call with party 0. With N parties there are
                // N calls, and their rows are concatenated, filtered by warehouse in memory and
                // sorted by voucher date. In mode 0 is E-Way Bill, 1 E-Invoice and 2 combined, and
                // combined mode always asks for sale invoices whatever the drop-down shows.
                var list = (_selectedAccCodes ?? new List<long> { 0 })
                    .SelectMany(party => repo.getEWayBillVchList(vchTypeCode, vchSeriesGrpCode, sDate, eDate, excludeEWB, party, mode))
                    .Where(v => godownCode == 0 || v.MCCode == godownCode).OrderBy(v => v.VchDate).ToList();

                // ToList never returns null, so only the empty case can trigger here, and it
                // leaves an empty grid.
                if (list == null || list.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Data !!", "No Voucher Found.");
                    return;
                }

                // Helper: treat pre-2002 dates as null
                Func<DateTime?, DateTime?> sanitize = d => (d.HasValue && d.Value.Year < 2002) ? (DateTime?)null : d;

                // Dates before 2002 are treated as unset, so a default date in year 1 becomes
                // null. The gray flag below marks vouchers already done for the mode: mode 0 with
                // an E-Way Bill number, mode 1 with an Ack No., mode 2 with either.
                foreach (var dto in list)
                {
                    // The short voucher-type name is used here, while the drop-down uses full
                    // names. setSelectedItemCol4PrintInEWB compares these short names.
                    var item = new EWayBillVoucherItem
                    {
                        VchCode = dto.VchCode,
                        VchTypeCode = dto.VchTypeCode,
                        VchType = _tranServices.VchType2ShortName(dto.VchTypeCode),
                        VchNo = dto.VchNo,
                        Date = dto.VchDate,
                        PartyName = dto.PartyName,
                        Amount = (decimal)dto.Amount,
                        EInvoiceAckNo = dto.EInvAckNo,
                        AckDate = sanitize(dto.EInvAckDate),
                        EWayBillNo = dto.EWayBillNo,
                        EWayBillDate = sanitize(dto.EWayBillDate),
                        TransportName = dto.TransportName,
                        GRRRNo = dto.GRRRNo,
                        GRRRDate = sanitize(dto.GRRRDate),
                        Station = dto.Station,
                        MCCode = dto.MCCode,
                        MCCode1 = dto.MCCode1,
                        VchSeries = dto.VchSeries,
                        ApprovalStatus = dto.ApprovalStatus,
                        EInvIRN = dto.EInvIRN,
                        CombinedEInvEWB = dto.CombinedEInvEWB,
                        QRCode = dto.QRCode
                    };

                    // Gray-out logic based on form mode
                    item.IsGrayed =
                        (mode == 0 && !string.IsNullOrEmpty(dto.EWayBillNo)) ||
                        (mode == 1 && !string.IsNullOrEmpty(dto.EInvAckNo)) ||
                        (mode == 2 && (!string.IsNullOrEmpty(dto.EInvAckNo) || !string.IsNullOrEmpty(dto.EWayBillNo)));

                    // Unapproved status
                    item.IsUnapproved = (dto.ApprovalStatus == (int)EnumMstApprovalStatus.Not_Approved);

                    // Each add raises a collection change, so the grid fills row by row.
                    VoucherList.Add(item);
                }
            }
            catch (Exception ex)
            {
                // An exception part-way through leaves the rows added so far in the list.
                PopupService.Instance.ShowError("Error", "Error loading voucher list: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the transport-details popup for the focused row, or for the first row when none is
        /// focused. The list reloads after a saved entry.
        /// </summary>
        private void UpdateTransportDetails(object parameter)
        {
            // Checks the row count, not selection; ticked rows are ignored by this action.
            if (VoucherList.Count == 0)
            {
                PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                return;
            }

            // If nothing explicitly selected, use first item
            EWayBillVoucherItem selected = SelectedVoucher ?? VoucherList.FirstOrDefault();
            // The first-row fallback lets F4 work without clicking a row first.
            if (selected == null)
            {
                PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                return;
            }

            // Keep VM property in sync for downstream logic (ActionOnEnter etc.)
            SelectedVoucher = selected;

            // For EInvoice: no transport details for Debit/Credit Note
            if (UseForEInvoice)
            {
                // Only pure E-Invoice mode blocks notes here. The combined list never contains
                // notes, because LoadList asks only for sale invoices.
                if (selected.VchTypeCode == (int)VchType.DebitNote ||
                    selected.VchTypeCode == (int)VchType.CreditNote)
                {
                    PopupService.Instance.ShowError("Invalid Selection",
                        "Updation of Transport Details is not required for this voucher.");
                    return;
                }
            }

            // A missing voucher date falls back to the current time. The E-Invoice flag is passed
            // to the transport form.
            var popup = new frmGetTransportDet(
                selected.VchCode,
                selected.Date ?? DateTime.Now,
                selected.VchTypeCode,
                selected.VchNo,
                selected.MCCode,
                selected.MCCode1,
                UseForEInvoice
            );

            // Close the popup when the transport details page closes, and reload the list if saved
            if (popup.DataContext is frmGetTransportDetViewModel transportVM)
            {
                // The popup closes on every close. The list reloads only when the transport form
                // reports EntryDone.
                transportVM.RequestClose += (s, e) =>
                {
                    ClosePopup();
                    if (transportVM.EntryDone)
                        LoadList(null);
                };
            }

            OpenPopup(popup);
        }

        /// <summary>
        /// Enter on a row offers "update transport details" or "modify voucher". Notes in E-Invoice
        /// modes skip the choice and open the voucher directly.
        /// </summary>
        private void ActionOnEnterLV(object parameter)
        {
            var item = SelectedVoucher;
            // Needs both a non-empty list and a focused row.
            if (VoucherList.Count == 0 || item == null) return;

            // Debit/Credit Note only — no Transport Detail / Modify choice
            if ((UseForEInvoiceEWayBill || UseForEInvoice) &&
                (item.VchTypeCode == (int)VchType.DebitNote || item.VchTypeCode == (int)VchType.CreditNote))
            {
                // Notes have no transport details, so modifying the voucher is the only action.
                ActionOnEnter(item);
                return;
            }

            // Open options popup
            string op1 = UseForEInvoice ? "Update Transport Details / E-Invoice Ack. No." : "Update Transport Details / E-Way Bill No.";
            // The order fixes the choice numbers the callback gets: 1 for the transport/number
            // update and 2 for modify.
            var options = new List<string> { op1, "Modify Voucher" };

            var choiceView = new frmOnEnterChs();
            choiceView.SetData(options, 3752, 1);

            var popupVm = choiceView.DataContext as frmOnEnterChsViewModel;
            if (popupVm != null)
            {
                // Choice 1 closes this popup before the transport popup replaces it. Choice 2
                // navigates to the voucher and does not call ClosePopup here. Other values do
                // nothing.
                popupVm.OnChoiceReady = chs =>
                {
                    if (chs == 1)
                    {
                        ClosePopup();
                        UpdateTransportDetails(null);
                    }
                    else if (chs == 2)
                    {
                        ActionOnEnter(item);
                    }
                };
            }

            OpenPopup(choiceView);
        }

        /// <summary>
        /// Opens the voucher in the invoice page. When that page closes, it navigates back and
        /// refreshes only this voucher's numbers from the database.
        /// </summary>
        private void ActionOnEnter(EWayBillVoucherItem item)
        {
            // Code 0 is treated as no voucher.
            if (item == null || item.VchCode == 0) return;

            var page = new CreateInvoice((short)item.VchTypeCode, 2, item.VchCode);
            page.OnCloseCallback = () =>
            {
                NavigationService.Instance.GoBack();

                // Refresh the list so grayed-out items update
                RefreshListAfterGeneration(new List<long> { item.VchCode });
            };

            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Builds report options for the selected vouchers and opens the report-options page.
        /// Confirming it opens the check-details report grid for the captured date range.
        /// </summary>
        private void CheckEWayBillDetails(object parameter)
        {
            try
            {
                // Collect selected voucher codes
                List<long> vchCodeList = new List<long>();
                // Becomes true as soon as one selected voucher passes GSTFunc.InvVch and then
                // stays true; the inner check skips the call once it is set. It is used only in
                // the E-Invoice modes.
                bool include_ServDoc = false;
                foreach (var voucher in VoucherList)
                {
                    if (voucher.IsSelected)
                    {
                        vchCodeList.Add(voucher.VchCode);
                        if (UseForEInvoice || UseForEInvoiceEWayBill)
                        {
                            if (!include_ServDoc)
                            {
                                include_ServDoc = GSTFunc.InvVch(voucher.VchTypeCode);
                            }
                        }
                    }
                }

                // Only ticked rows count; the focused row alone is not enough.
                if (vchCodeList.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                    return;
                }

                // Get series group code
                long vchSeriesGrpCode = 0;
                // Only an empty name is skipped here. Unlike LoadList, a "<<-ALL->>" selection is
                // also sent to the lookup.
                if (!string.IsNullOrEmpty(_selectedVchSeriesGroup))
                    vchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(_selectedVchSeriesGroup, Controller.Constants.MasterConstants.VCH_SERIES_GRP_MAST);

                // Get warehouse code
                bool filterOnWH = _filterOnWH;
                long godownCode = 0;
                if (filterOnWH && !string.IsNullOrEmpty(_selectedWarehouse))
                    godownCode = MasterHelper.MasterName2CodeIfExist(_selectedWarehouse, Controller.Constants.MasterConstants.MC_MAST);

                // Build RepOptionsDTO
                RepOptionsDTO repOpt = null;
                List<int> option = null;

                // Option 0 becomes 1. Then with option 1 the GSP code is sent, or 100 if it is 0;
                // options 2 to 4 always send 100.
                int optionSel = EWBOptionSel;
                if (optionSel == 0)
                    optionSel = 1;
                int GSPIDCode = optionSel == 1 ? GSPCode : 0;
                if (GSPIDCode == 0)
                    GSPIDCode = 100;    // default GSP code when no API is used

                if (UseForEInvoice || UseForEInvoiceEWayBill)
                {
                    // Fills repOpt and option through ref; both must be set for the calls below.
                    GSTFunc.BuildCheckEInvoiceDetailsRepOptions(
                        vchCodeList,
                        _startingDate,
                        _endingDate,
                        vchSeriesGrpCode,
                        filterOnWH,
                        godownCode,
                        optionSel,
                        GSPIDCode,
                        include_ServDoc,
                        ref repOpt,
                        ref option);
                }
                else
                {

                    GSTFunc.BuildCheckEWayBillDetailsRepOptions(
                        vchCodeList,
                        _startingDate,
                        _endingDate,
                        vchSeriesGrpCode,
                        filterOnWH,
                        godownCode,
                        optionSel,
                        GSPIDCode,
                        ref repOpt,
                        ref option
                    );
                }

                // Seed report options VM
                var repOptionsVM = new RepOptionsViewModel();
                // Seeds the report-options view model from the built options instead of letting it
                // load them itself.
                repOptionsVM.ExternalDataLoading = true;
                // If the builder left repOpt null, this throws and the catch below reports it.
                repOptionsVM.showFormScrRep(option, repOpt, repOpt.RepID);

                // Capture dates for grid's date filter
                DateTime startDate = _startingDate;
                // The dates are copied now, so changing the pickers while the options page is open
                // does not change the grid filter.
                DateTime endDate = _endingDate;

                // Create the RepOptions page with Apply callback
                var optionsPage = new Views.Reports.frmRepOptionsPage(repOptionsVM, confirmed =>
                {
                    // A cancel on the options page just stays there, and no grid is built.
                    if (!confirmed) return;
                    // The grid takes the options as edited by the user on the options page, not
                    // the originally built ones.
                    var gridVM = new ReportGridViewModel(repOptionsVM.RepOpt, repOptionsVM.RepID, repOptionsVM.Options)
                    {
                        RepOptionsVM = repOptionsVM,
                        FilterFromDate = startDate,
                        FilterToDate = endDate
                    };
                    var gridPage = new Views.Reports.ReportGridView(gridVM);
                    NavigationService.Instance.NavigateTo(gridPage);
                    // Not awaited: the grid page is shown first and fills when the data arrives.
                    gridVM.LoadDataAsync(repOptionsVM); // async data load
                });

                NavigationService.Instance.NavigateTo(optionsPage);
            }
            catch (Exception ex)
            {
                // The error text names the document type for the mode.
                string genType = (UseForEInvoice || UseForEInvoiceEWayBill) ? "E-Invoice" : "E-Way Bill";
                PopupService.Instance.ShowError("Error", $"Error checking {genType} details: " + ex.Message);
            }
        }

        /// <summary>
        /// Cancels the E-Way Bill of exactly one ticked voucher on the portal. The steps are
        /// permission, one selection, an existing number, confirmation, a reason dialog, the
        /// service call and a list reload; the voucher itself is kept.
        /// </summary>
        private async void cancelEWayBill(object parameter)
        {
            try
            {
                string blockReason;
                // The service decides whether this user may cancel and supplies the reason shown
                // when not.
                if (!EWayBillCancelService.isUserAllowedToCancel(out blockReason))
                {
                    PopupService.Instance.ShowError("Can't Proceed !!", blockReason);
                    return;
                }

                var selected = VoucherList.Where(v => v.IsSelected).ToList();
                if (selected.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Selection",
                        "Please select a voucher whose E-Way Bill you want to cancel.");
                    return;
                }
                // Only one voucher may be cancelled per run, because the reason dialog and result
                // handling deal with a single bill.
                if (selected.Count > 1)
                {
                    PopupService.Instance.ShowError("Invalid Selection",
                        "You cannot cancel more than one voucher at a time.\r\n\r\nPlease select only one voucher.");
                    return;
                }

                var target = selected[0];
                // A voucher without an E-Way Bill number stops here, before any dialog.
                if (CommonFnc.BlankStr(target.EWayBillNo))
                {
                    PopupService.Instance.ShowError("Invalid Selection", "The selected voucher does not have an E-Way Bill to cancel.");
                    return;
                }

                // A No ends the operation with no change and no reload.
                if (!PopupService.Instance.AskYesNo(
                        "E-Way Bill " + target.EWayBillNo + " will be cancelled on the govt. portal.\r\n\r\n" +
                        "A cancelled E-Way Bill cannot be re-activated.\r\n\r\n" +
                        "Voucher " + target.VchNo + " will NOT be cancelled. Do you want to continue?",
                        "Cancel E-Way Bill"))
                    return;

                // Either an Ack No. or an IRN counts as having an E-Invoice. Both flags are only
                // passed to the reason dialog.
                bool hasInvoice = !CommonFnc.BlankStr(target.EInvoiceAckNo) || !CommonFnc.BlankStr(target.EInvIRN);
                // Dates with year 1900 or earlier count as unset. A bill dated 30 hours ago gives
                // true, one dated 10 hours ago false.
                bool ewbOlderThan24h = target.EWayBillDate.HasValue && target.EWayBillDate.Value.Year > 1900
                                        && (DateTime.Now - target.EWayBillDate.Value).TotalHours > 24;

                var reasonVm = new Presentation.Views.frmGetText(GetTextFormType.EWBCancellationOnly, true);
                var t = reasonVm.ViewModel;
                // Without a view model there is no dialog to show, so the cancel ends quietly.
                if (t == null) { return; }

                t.SetEWBCancellationOnlyData(
                    target.EWayBillNo,
                    target.EWayBillDate ?? DateTime.MinValue,
                    target.VchNo,
                    target.Date ?? DateTime.MinValue,
                    target.PartyName,
                    hasInvoice,
                    ewbOlderThan24h);

                // Completes when the dialog asks to close or when the popup is closed any other
                // way. TrySetResult makes the second signal harmless.
                var reasonTcs = new System.Threading.Tasks.TaskCompletionSource<bool>();
                PropertyChangedEventHandler popupWatcher = (s, args) =>
                {
                    // Catches a popup closed by other code, so the await below cannot hang.
                    if (args.PropertyName == "IsPopupOpen" && !IsPopupOpen)
                        reasonTcs.TrySetResult(true);
                };
                t.RequestClose += (s, ok) =>
                {
                    ClosePopup();
                    reasonTcs.TrySetResult(true);
                };
                // The watcher is attached before the popup opens, so a close cannot be missed, and
                // the finally always detaches it.
                PropertyChanged += popupWatcher;
                try
                {
                    OpenPopup(reasonVm);
                    await reasonTcs.Task;
                }
                finally
                {
                    PropertyChanged -= popupWatcher;
                }

                // Read after the dialog closed. A reason code of 0 or less means no reason was
                // given, and nothing is sent to the portal.
                var reasonData = t.GetEWBEInvCancellationResult();
                if (reasonData.ReasonCode <= 0)
                    return;

                var service = new EWayBillCancelService();

                // Shown while the portal call runs and cleared right after, or in the catch if it
                // throws.
                EWayBillStatusMessage = "Cancelling E-Way Bill for Vch No. " + target.VchNo + " ...";
                var cancelResult = await service.cancelEWayBillAsync(
                    target.VchCode,
                    reasonData.ReasonCode,
                    reasonData.ReasonRemark,
                    target.VchTypeCode,
                    target.VchSeries ?? "",
                    target.VchNo ?? "",
                    target.Date ?? DateTime.MinValue,
                    target.PartyName ?? "");

                EWayBillStatusMessage = null;

                // On success, the row is updated at once: number and date cleared and the row
                // ungrayed. LoadList below then reloads from the database.
                if (cancelResult.Success)
                {
                    target.EWayBillNo = "";
                    target.EWayBillDate = null;
                    target.IsGrayed = false;
                    target.RefreshBindings();
                    PopupService.Instance.ShowSuccess(cancelResult.Title, cancelResult.Message);
                }
                else if (cancelResult.PortalSaysAlreadyCancelled)
                {
                    // The portal already lists the bill as cancelled. With the user's consent the
                    // voucher is reconciled locally, using the same reason code and remark.
                    bool confirm = PopupService.Instance.AskYesNo(cancelResult.Message, cancelResult.Title);
                    if (confirm)
                    {
                        var ctx = service.getCancelContext(target.VchCode);
                        bool updated = service.reconcileAlreadyCancelled(
                            target.VchCode,
                            target.VchTypeCode,
                            target.VchNo ?? "",
                            target.Date ?? DateTime.MinValue,
                            target.PartyName ?? "",
                            ctx,
                            reasonData.ReasonCode,
                            reasonData.ReasonRemark);

                        if (updated)
                        {
                            // target.EWayBillNo still holds the old number here, since only the
                            // success branch cleared it.
                            PopupService.Instance.ShowSuccess("Updated",
                                "E-Way Bill " + target.EWayBillNo + " has been removed from voucher " + target.VchNo + ".\r\n\r\n" +
                                "The entry has been recorded in the Cancelled E-Way Bills Report.");
                        }
                        else
                        {
                            PopupService.Instance.ShowWarning("Not Updated",
                                "The E-Way Bill number could not be removed from the voucher. Please try again.");
                        }
                    }
                }
                else if (!CommonFnc.BlankStr(cancelResult.Message))
                {
                    // Failures with an empty message show nothing.
                    PopupService.Instance.ShowWarning(cancelResult.Title, cancelResult.Message);
                }

                // Reloads after every path that reached the service call, including a No on
                // reconciliation.
                LoadList(null);
            }
            catch (Exception ex)
            {
                // The status is cleared here as well, since an exception can skip the reset after
                // the service call.
                EWayBillStatusMessage = null;
                PopupService.Instance.ShowError("Error", "Error cancelling E-Way Bill: " + ex.Message);
            }
        }



        /// <summary>
        /// Generates E-Way Bill / E-Invoice for the selected vouchers, via API or as files.
        /// </summary>
        private async void generateEWayBill(object parameter)
        {
            // The outer finally resets the wait cursor even after early returns and after the
            // inner catch.
            try
            {
                try
                {
                    // E-Invoice and combined mode need the E-Invoice permission; pure E-Way Bill
                    // mode needs its own. Each policy returns a delegate whose result carries
                    // allow.
                    if (UseForEInvoiceEWayBill || UseForEInvoice)
                    {
                        if (!GeneralPermissionPolicy.allowEInvGenWithAction()().allow)
                        {
                            string einvError = UseForEInvoiceEWayBill
                                ? "You don't have rights to generate combined E-Invoice And E-Way Bill."
                                : "You don't have rights to generate E-Invoice.";
                            PopupService.Instance.ShowError("Can't Proceed !!", einvError);
                            return;
                        }
                    }
                    else if (!GeneralPermissionPolicy.allowEwayBillGenWithAction()().allow)
                    {
                        PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to generate E-Way Bill.");
                        return;
                    }

                    // Set when any selected voucher already has the mode's document number.
                    bool hasSelection = false;
                    // Despite its name, true means the selection contains a blocked unapproved
                    // voucher.
                    bool allowDueToUnapprovedVchs = false;
                    // Set when a selected voucher needs an IRN first (E-Way Bill by IRN).
                    bool _restrictGenForVchsWithEInvGen = false;
                    bool includeServDoc = false;
                    // One-based Visual Basic collection; the copy loop below starts at 1 for that
                    // reason.
                    Microsoft.VisualBasic.Collection vchNoCol = new Microsoft.VisualBasic.Collection();
                    var _invoiceRepo = ServiceRegistry.Resolve<IGSTRepository>();

                    foreach (var v in VoucherList)
                    {
                        // Rows whose voucher no longer exists in the database are skipped
                        // silently.
                        if (v.IsSelected && _invoiceRepo.vchCodeExist(v.VchCode))
                        {
                            vchNoCol.Add(v.VchCode);
                            if (UseForEInvoiceEWayBill || UseForEInvoice)
                            {
                                if (!includeServDoc)
                                {
                                    includeServDoc = GSTFunc.InvVch(v.VchTypeCode);
                                }
                            }

                            // check for nature of op
                            if (UseForEInvoiceEWayBill)
                            {
                                // Combined mode blocks a voucher that has either number, even if
                                // only one of the two was generated.
                                if (!string.IsNullOrWhiteSpace(v.EInvoiceAckNo) || !string.IsNullOrWhiteSpace(v.EWayBillNo))
                                {
                                    hasSelection = true;
                                }
                            }
                            else if (UseForEInvoice)
                            {
                                if (!string.IsNullOrWhiteSpace(v.EInvoiceAckNo))
                                {
                                    hasSelection = true;
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrWhiteSpace(v.EWayBillNo))
                                {
                                    hasSelection = true;
                                }
                            }

                            // check for allow due to non appr vch
                            if (UseForEInvoiceEWayBill || UseForEInvoice)
                            {
                                // Unapproved vouchers block generation only when authorisation is
                                // on and the mode's restrict setting is set.
                                if (CompSettings.EnableAuthorisation && CompSettings.EInvoiceRestrict4UnapprovedVch && v.ApprovalStatus == (int)EnumMstApprovalStatus.Not_Approved)
                                {
                                    allowDueToUnapprovedVchs = true;
                                }
                            }
                            else
                            {
                                // case - E-Way Bill
                                if (CompSettings.EnableAuthorisation && CompSettings.EWayBillRestrict4UnapprovedVch && v.ApprovalStatus == (int)EnumMstApprovalStatus.Not_Approved)
                                {
                                    allowDueToUnapprovedVchs = true;
                                }
                            }

                            // check for restriction of Gen EWB without Gen Einv at place of vch Gen
                            if (CompSettings.GenerateEWayBillByIRN && !_restrictGenForVchsWithEInvGen && !UseForEInvoiceEWayBill && !UseForEInvoice)
                            {
                                // Runs only in pure E-Way Bill mode with generate-by-IRN on, and
                                // stops checking more vouchers once one is found.
                                var transRepo = ServiceRegistry.Resolve<IInvoiceRepository>();
                                if (transRepo != null)
                                {
                                    string errMsg = "";
                                    _restrictGenForVchsWithEInvGen = transRepo.checkIfEInvAppForVch(v.VchCode, out errMsg);

                                    // An error during the check is shown once per failing voucher,
                                    // and the loop goes on.
                                    if (!string.IsNullOrEmpty(errMsg))
                                    {
                                        PopupService.Instance.ShowError("E-Invoice Check Failed", errMsg);
                                    }
                                }
                            }
                        }
                    }

                    // Checked before the blocks below: with nothing to generate, no other message
                    // is shown.
                    if (vchNoCol.Count == 0)
                    {
                        PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                        return;
                    }

                    // The blocks run in a fixed order (already generated, then unapproved, then
                    // missing IRN), so only the first problem found is shown.
                    if (hasSelection)
                    {
                        string uscMSg;
                        if (UseForEInvoiceEWayBill)
                            uscMSg = "You have selected Voucher(s) for which 'E-Invoice Ack. No.' or 'E-Way Bill No.' is already generated. Please Un-Tick those Voucher(s) to proceed.";
                        else if (UseForEInvoice)
                            uscMSg = "You have selected Voucher(s) for which 'E-Invoice Ack. No.' already generated. Please Un-Tick those Voucher(s) to proceed.";
                        else
                            uscMSg = "You have selected Voucher(s) for which 'E-Way Bill No.' already generated. Please Un-Tick those Voucher(s) to proceed.";

                        PopupService.Instance.ShowError("Invalid Selection !!", uscMSg);
                        return;
                    }
                    if (allowDueToUnapprovedVchs)
                    {
                        PopupService.Instance.ShowError("Invalid Selection !!", "You have selected Un-Approved Voucher(s) for generation. Please Un-Tick those Voucher(s) to proceed.");
                        return;
                    }
                    if (_restrictGenForVchsWithEInvGen)
                    {
                        PopupService.Instance.ShowWarning("E-Way Bill !", "You have selected Voucher(s) for which E-Invoice/IRN has not been generated. Generating an E-Way Bill without E-Invoice/IRN details can cause discrepancies between the E-Way Bill and E-Invoice statements. Please Un-Tick those Voucher(s) to proceed.");
                        return;
                    }

                    // Get filter values
                    long vchSeriesGrpCode = 0;
                    // As in CheckEWayBillDetails, only an empty group name is skipped.
                    if (!string.IsNullOrEmpty(_selectedVchSeriesGroup))
                        vchSeriesGrpCode = MasterHelper.MasterName2CodeIfExist(_selectedVchSeriesGroup, Controller.Constants.MasterConstants.VCH_SERIES_GRP_MAST);

                    bool filterOnWH = _filterOnWH;
                    long godownCode = 0;
                    if (filterOnWH && !string.IsNullOrEmpty(_selectedWarehouse))
                        godownCode = MasterHelper.MasterName2CodeIfExist(_selectedWarehouse, Controller.Constants.MasterConstants.MC_MAST);

                    // Copy the collected voucher codes (1-based collection) into a list
                    List<long> vchCodeList = new List<long>();
                    // VB collections are one-based; index 0 would throw.
                    for (int i = 1; i <= vchNoCol.Count; i++)
                    {
                        vchCodeList.Add(Convert.ToInt64(vchNoCol[i]));
                    }

                    // Same coercion as in CheckEWayBillDetails: 0 becomes API, and only the API
                    // option sends the real GSP code.
                    int optionSel = EWBOptionSel;
                    if (optionSel == 0)
                    {
                        optionSel = 1; // Default to API
                    }

                    int GSPIDCode = optionSel == 1 ? GSPCode : 0;

                    if (GSPIDCode == 0)
                    {
                        GSPIDCode = 100;    // default GSP code when no API is used
                    }

                    RepOptionsDTO repOpt = null;
                    List<int> option = null;
                    string exportMsg = null;

                    if (UseForEInvoice || UseForEInvoiceEWayBill)
                    {
                        // Fills repOpt, option and exportMsg. An export-path message is only a
                        // warning; the flow continues.
                        GSTFunc.BuildEInvoiceRepOptions4Form(
                            vchCodeList,
                            _startingDate,
                            _endingDate,
                            vchSeriesGrpCode,
                            filterOnWH,
                            godownCode,
                            optionSel,
                            GSPIDCode,
                            includeServDoc,
                            UseForEInvoiceEWayBill,
                            ref repOpt,
                            ref option,
                            ref exportMsg);

                        if (!string.IsNullOrEmpty(exportMsg))
                            PopupService.Instance.ShowWarning("Export Path", exportMsg);
                    }
                    else
                    {
                        GSTFunc.BuildEWayBillRepOptions4Form(
                            vchCodeList,
                            _startingDate,
                            _endingDate,
                            vchSeriesGrpCode,
                            filterOnWH,
                            godownCode,
                            optionSel,
                            GSPIDCode,
                            ref repOpt,
                            ref option,
                            ref exportMsg);

                        if (!string.IsNullOrEmpty(exportMsg))
                            PopupService.Instance.ShowWarning("Export Path", exportMsg);
                    }

                    // Set after either builder, so both paths send it false.
                    repOpt.CustomAction = false;

                    // Capture current page for navigation back after generation
                    var frmSelectPage = NavigationService.Instance.CurrentContent as Page;

                    // Seed report options VM
                    var repOptionsVM = new RepOptionsViewModel();
                    // frmSelectPage, taken just above, is this selection page. Success paths later
                    // navigate to it and clear history; it is null if the current content is not a
                    // Page.
                    repOptionsVM.ExternalDataLoading = true;
                    // If a builder left repOpt null, this throws into the catch below.
                    repOptionsVM.showFormScrRep(option, repOpt, repOpt.RepID);

                    // Create the RepOptions page with Apply callback
                    frmRepOptionsPage optionsPage = null;

                    // Validation + generation flow run on Apply.
                    // Option 1 (Via API) validates and generates voucher by voucher; the other options validate first and then create the file.
                    Func<Task> runApplyFlow = async () =>
                    {
                        // runApplyFlow runs after the user confirms the options page. It reads the
                        // selection again, validates, and then generates directly (option 1) or
                        // checks first and writes a file.
                        string checkLabel = (UseForEInvoice || UseForEInvoiceEWayBill) ? "E-Invoice" : "E-Way Bill";
                        optionsPage.StatusMessage = $"Please wait, checking possible {checkLabel} errors...";
                        Mouse.OverrideCursor = Cursors.Wait;

                        // Option 1 validates and generates voucher by voucher through the API.
                        if (optionSel == 1)
                        {
                            // Build voucher list with metadata for rollback
                            var voucherInfoList = new List<(long, string, string, int, DateTime)>();
                            // Only vouchers that are still ticked and were in the original code
                            // list are used, so rows unticked after the options page opened are
                            // dropped.
                            foreach (var voucher in VoucherList)
                            {
                                if (voucher.IsSelected && vchCodeList.Contains(voucher.VchCode))
                                {
                                    voucherInfoList.Add((voucher.VchCode, voucher.VchNo, voucher.VchSeries, voucher.VchTypeCode, voucher.Date ?? DateTime.Today));
                                }
                            }

                            // Extract seriesOnly from first selected voucher (for Series-Only rule)
                            if (voucherInfoList.Count > 0)
                            {
                                // Only the first voucher's series is used for the whole run.
                                string vchSeriesFull = voucherInfoList[0].Item3;
                                // The first two characters are removed, so "ABMAIN" becomes
                                // "MAIN". Two characters or fewer leave VchSeries unchanged.
                                if (!string.IsNullOrEmpty(vchSeriesFull) && vchSeriesFull.Length > 2)
                                {
                                    // vchSeries format: CC(2) + series only (no YY) -> strip CC prefix
                                    repOpt.VchSeries = vchSeriesFull.Substring(2);
                                }
                                // else seriesOnly stays empty
                            }

                            if (UseForEInvoice || UseForEInvoiceEWayBill)
                            {
                                // The call returns error rows as string arrays, the codes
                                // generated, and whether the check API itself failed. Its status
                                // callback also clears the wait cursor so the prompts stay usable.
                                try
                                {
                                    // Validate and generate E-Invoices
                                    var (errors, successIds, apiCheckFailed) = await GSTFunc.GenerateEInvoicePerVoucher(
                                        repOpt,
                                        voucherInfoList,
                                        UseForEInvoiceEWayBill,
                                        (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                        msg => { Mouse.OverrideCursor = null; optionsPage.StatusMessage = msg; },
                                        false);

                                    // Clear status message
                                    optionsPage.StatusMessage = null;

                                    // Errors go either to a single popup (API failure) or to the
                                    // error grid with recheck and proceed.
                                    if (errors.Count > 0)
                                    {
                                        // The check itself failed — errors[0] holds the message. Show it via a popup, no grid.
                                        if (apiCheckFailed)
                                        {
                                            // Field 3 of the first row holds the message when the
                                            // row has at least four fields; otherwise fixed text
                                            // is shown.
                                            string einvErrMsg = errors[0].Length > 3 ? errors[0][3] : "Error in E-Invoice error check API.";
                                            PopupService.Instance.ShowError("E-Invoice Error", einvErrMsg);
                                        }
                                        else
                                        {
                                            // Capture all required state for closures
                                            var capturedRepOpt = repOpt;
                                            // Local copies keep the closures tied to this run's
                                            // options and vouchers.
                                            var capturedVoucherInfoList = voucherInfoList;
                                            var capturedUseForEInvoiceEWayBill = UseForEInvoiceEWayBill;

                                            // Recheck function for the error grid
                                            Func<Task<System.Data.DataTable>> recheckFunc = async () =>
                                            {
                                                // Reruns the same per-voucher call. It returns null
                                                // both for no errors and for an API failure (after a
                                                // popup), and otherwise a new error table.
                                                var (newErrors, _, newApiCheckFailed) = await GSTFunc.GenerateEInvoicePerVoucher(
                                                    capturedRepOpt,
                                                    capturedVoucherInfoList,
                                                    capturedUseForEInvoiceEWayBill,
                                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                                    msg => optionsPage.StatusMessage = msg,
                                                    false);

                                                if (newApiCheckFailed && newErrors.Count > 0)
                                                {
                                                    string recheckErrMsg = newErrors[0].Length > 3 ? newErrors[0][3] : "Error in E-Invoice error check API.";
                                                    PopupService.Instance.ShowError("E-Invoice Error", recheckErrMsg);
                                                    return null;
                                                }

                                                if (newErrors.Count == 0) return null;

                                                // A fresh table in the shared error-list layout, so
                                                // the grid can swap it in.
                                                var dt = Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
                                                Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, newErrors);
                                                return dt;
                                            };

                                            // Set workflow context
                                            GlobalVars.ActiveEWBWorkflow = new EWBWorkflowContext { State = EWBWorkflowState.ErrorReportDisplayed };

                                            // Filled by RecheckSingleVoucherAsync as vouchers
                                            // pass, and trimmed by onProceed as they are
                                            // generated.
                                            var cleanedVouchers = new List<(long, string, string, int, DateTime)>();
                                            var erroredVchCodes = new HashSet<long>();
                                            foreach (var errRow in errors)
                                            {
                                                // Field 6 holds the voucher code. Rows that are too
                                                // short, not numeric or not positive are ignored.
                                                if (errRow.Length > 6 && long.TryParse(errRow[6], out long errVchCode) && errVchCode > 0)
                                                    erroredVchCodes.Add(errVchCode);
                                            }
                                            // Proceed targets only the vouchers that appear in the
                                            // error rows.
                                            var erroredVouchers = capturedVoucherInfoList.Where(x => erroredVchCodes.Contains(x.Item1)).ToList();
                                            // Set when the grid is configured, so onProceed can
                                            // refill the grid's rows in place.
                                            ReportGridViewModel capturedGridVM = null;

                                            // Proceed: generate the vouchers listed in the error grid
                                            Func<Task> onProceed = async () =>
                                            {
                                                // Batch-generates the errored vouchers after the
                                                // user chooses to proceed.
                                                var (batchErrors, generatedVchCodes) = await GSTFunc.GenerateEInvoiceBatch(
                                                    capturedRepOpt,
                                                    erroredVouchers,
                                                    capturedUseForEInvoiceEWayBill,
                                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title));

                                                if (generatedVchCodes.Count > 0)
                                                {
                                                    // Rows already generated turn gray at once, even if
                                                    // other vouchers still fail.
                                                    RefreshListAfterGeneration(generatedVchCodes);
                                                    cleanedVouchers.RemoveAll(x => generatedVchCodes.Contains(x.Item1));
                                                }

                                                // With errors left, the grid's table is emptied and
                                                // refilled with the new errors. If the grid was
                                                // never configured, nothing is shown.
                                                if (batchErrors.Count > 0 && capturedGridVM != null)
                                                {
                                                    var gridData = capturedGridVM.FullData;
                                                    gridData.Rows.Clear();
                                                    Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(gridData, batchErrors);
                                                    capturedGridVM.RefreshView();
                                                    if (generatedVchCodes.Count > 0)
                                                    {
                                                        PopupService.Instance.ShowSuccess("Partial Success", $"{generatedVchCodes.Count} E-Invoice(s) generated. {batchErrors.Count} error(s) remain.");
                                                    }
                                                }
                                                else if (batchErrors.Count == 0)
                                                {
                                                    // Full success ends the workflow, reloads the list
                                                    // and returns to the selection page with history
                                                    // cleared.
                                                    cleanedVouchers.Clear();
                                                    GlobalVars.ActiveEWBWorkflow = null;
                                                    ExcludeVoucherWithEWayBill = false;
                                                    LoadList(null);
                                                    if (frmSelectPage != null)
                                                    {
                                                        NavigationService.Instance.NavigateTo(frmSelectPage);
                                                        NavigationService.Instance.ClearHistory();
                                                    }
                                                    PopupService.Instance.ShowSuccess("Success", "E-Invoice(s) generated successfully.");
                                                }
                                            };

                                            // Error grid for E-Invoice, with report ID 4095, this
                                            // run's recheck and proceed closures, and the
                                            // configuration below.
                                            showEWayBillErrorsInGrid(errors, "E-Invoice Error List", "Please regenerate the E-Invoice after correcting the errors listed in the error report.", recheckFunc, (gridVM, gridPage) =>
                                            {
                                                capturedGridVM = gridVM;
                                                // Don't close grid on proceed - we'll navigate back manually after checking
                                                gridVM.SuppressAutoCloseAfterProceed = true;

                                                // Runs when the user comes back from modifying a
                                                // voucher opened from the grid.
                                                gridVM.OnModifyReturnCallback = async () =>
                                                {
                                                    Mouse.OverrideCursor = Cursors.Wait;

                                                    // Check our gate state
                                                    var workflowContext = GlobalVars.ActiveEWBWorkflow;
                                                    // After the user has proceeded with the valid
                                                    // vouchers, a modify forces revalidation and is
                                                    // counted.
                                                    if (workflowContext != null && workflowContext.State == EWBWorkflowState.UserProceedWithValidVouchers)
                                                    {
                                                        workflowContext.State = EWBWorkflowState.RevalidationRequired;
                                                        workflowContext.IsRevalidation = true;
                                                        workflowContext.RevalidationCount++;
                                                    }

                                                    // Leave the invoice transaction
                                                    if (NavigationService.Instance.CurrentContent is CreateInvoice)
                                                        NavigationService.Instance.GoBack();

                                                    // Recheck with state management
                                                    await RecheckSingleVoucherAsync(gridVM, gridPage, capturedRepOpt, capturedVoucherInfoList, cleanedVouchers, frmSelectPage, true, capturedUseForEInvoiceEWayBill);
                                                };
                                            }, 4095, onProceed);
                                        }
                                    }

                                    // Refresh list to show newly generated vouchers as grayed out
                                    if (successIds.Count > 0)
                                    {
                                        // Generated vouchers turn gray even when others failed.
                                        RefreshListAfterGeneration(successIds);
                                    }

                                    // If no errors, close RepOptions and show success
                                    if (errors.Count == 0)
                                    {
                                        // No errors: the list reloads and the options page is
                                        // left. The success message appears only if something was
                                        // generated.
                                        LoadList(null);
                                        if (NavigationService.Instance.CanGoBack)
                                            NavigationService.Instance.GoBack();

                                        if (successIds.Count > 0)
                                        {
                                            PopupService.Instance.ShowSuccess("Success", "E-Invoice(s) generated successfully.");
                                        }
                                    }
                                }
                                finally
                                {
                                    // Runs even if the calls above throw, so the cursor and status
                                    // never stay stuck.
                                    Mouse.OverrideCursor = null;
                                    EWayBillStatusMessage = null;
                                }
                            }
                            else
                            {
                                // E-Way Bill API path, the same flow as the E-Invoice branch above
                                // but with the E-Way Bill calls.
                                try
                                {
                                    // Validate and generate E-Way Bills
                                    var (errors, successIds, apiCheckFailed) = await GSTFunc.GenerateEWayBillPerVoucher(
                                        repOpt,
                                        voucherInfoList,
                                        (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                        msg => EWayBillStatusMessage = msg,
                                        false,
                                        false,
                                        (title, msg) => PopupService.Instance.ShowWarning(title, msg));

                                    // Clear status message
                                    optionsPage.StatusMessage = null;

                                    // As above: an API failure gives a popup, and content errors
                                    // give the grid.
                                    if (errors.Count > 0)
                                    {
                                        // The check itself failed — errors[0] holds the message. Show it via a popup, no grid.
                                        if (apiCheckFailed)
                                        {
                                            string ewbErrMsg = errors[0].Length > 3 ? errors[0][3] : "Error in E-Way Bill error check API.";
                                            PopupService.Instance.ShowError("E-Way Bill Error", ewbErrMsg);
                                        }
                                        else
                                        {
                                            // Capture all required state for closures
                                            var capturedRepOpt = repOpt;
                                            var capturedVoucherInfoList = voucherInfoList;

                                            // Recheck function for the error grid
                                            Func<Task<System.Data.DataTable>> recheckFunc = async () =>
                                            {
                                                // Reruns the full per-voucher call with the original
                                                // flags and returns null when nothing remains or the
                                                // API failed.
                                                var (newErrors, _, newApiCheckFailed) = await GSTFunc.GenerateEWayBillPerVoucher(
                                                    capturedRepOpt,
                                                    capturedVoucherInfoList,
                                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                                    msg => EWayBillStatusMessage = msg,
                                                    false,
                                                    false,
                                                    (title, msg) => PopupService.Instance.ShowWarning(title, msg));

                                                if (newApiCheckFailed && newErrors.Count > 0)
                                                {
                                                    string recheckErrMsg = newErrors[0].Length > 3 ? newErrors[0][3] : "Error in E-Way Bill error check API.";
                                                    PopupService.Instance.ShowError("E-Way Bill Error", recheckErrMsg);
                                                    return null;
                                                }

                                                if (newErrors.Count == 0) return null;

                                                var dt = Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
                                                Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, newErrors);
                                                return dt;
                                            };

                                            // Initialize workflow state
                                            GlobalVars.ActiveEWBWorkflow = new EWBWorkflowContext { State = EWBWorkflowState.ErrorReportDisplayed };

                                            // Same collection of errored vouchers as in the
                                            // E-Invoice branch, keyed by field 6.
                                            var cleanedVouchers = new List<(long, string, string, int, DateTime)>();
                                            var erroredVchCodes = new HashSet<long>();
                                            foreach (var errRow in errors)
                                            {
                                                if (errRow.Length > 6 && long.TryParse(errRow[6], out long errVchCode) && errVchCode > 0)
                                                    erroredVchCodes.Add(errVchCode);
                                            }
                                            var erroredVouchers = capturedVoucherInfoList.Where(x => erroredVchCodes.Contains(x.Item1)).ToList();
                                            ReportGridViewModel capturedGridVM = null;

                                            // Proceed: generate the vouchers listed in the error grid
                                            Func<Task> onProceed = async () =>
                                            {
                                                // Proceed here reuses the per-voucher call with
                                                // different flags instead of a batch call; its third
                                                // result is ignored.
                                                var (batchErrors, generatedVchCodes, _) = await GSTFunc.GenerateEWayBillPerVoucher(
                                                    capturedRepOpt,
                                                    erroredVouchers,
                                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                                    msg => EWayBillStatusMessage = msg,
                                                    true,
                                                    false,
                                                    (title, msg) => PopupService.Instance.ShowWarning(title, msg));

                                                // Cleared after the call, since its status callback
                                                // writes this property.
                                                EWayBillStatusMessage = null;

                                                if (generatedVchCodes.Count > 0)
                                                {
                                                    RefreshListAfterGeneration(generatedVchCodes);
                                                    cleanedVouchers.RemoveAll(x => generatedVchCodes.Contains(x.Item1));
                                                }

                                                // Remaining errors replace the grid rows; a partial
                                                // success is reported with both counts.
                                                if (batchErrors.Count > 0 && capturedGridVM != null)
                                                {
                                                    var gridData = capturedGridVM.FullData;
                                                    gridData.Rows.Clear();
                                                    Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(gridData, batchErrors);
                                                    capturedGridVM.RefreshView();
                                                    if (generatedVchCodes.Count > 0)
                                                    {
                                                        PopupService.Instance.ShowSuccess("Partial Success", $"{generatedVchCodes.Count} E-Way Bill(s) generated. {batchErrors.Count} error(s) remain.");
                                                    }
                                                }
                                                else if (batchErrors.Count == 0)
                                                {
                                                    // All generated: the workflow ends, the list
                                                    // reloads, and navigation returns to the selection
                                                    // page.
                                                    cleanedVouchers.Clear();
                                                    GlobalVars.ActiveEWBWorkflow = null;
                                                    ExcludeVoucherWithEWayBill = false;
                                                    LoadList(null);
                                                    if (frmSelectPage != null)
                                                    {
                                                        NavigationService.Instance.NavigateTo(frmSelectPage);
                                                        NavigationService.Instance.ClearHistory();
                                                    }
                                                    PopupService.Instance.ShowSuccess("Success", "E-Way Bill(s) generated successfully.");
                                                }
                                            };

                                            // Report ID 4094 is the E-Way Bill error list;
                                            // showEWayBillErrorsInGrid keys its temp cleanup on
                                            // it.
                                            showEWayBillErrorsInGrid(errors, "E-Way Bill Error List", "Please regenerate the E-Way Bill after correcting the errors listed in the error report.", recheckFunc, (gridVM, gridPage) =>
                                            {
                                                capturedGridVM = gridVM;
                                                // Don't close grid on proceed - we'll navigate back manually after checking
                                                gridVM.SuppressAutoCloseAfterProceed = true;

                                                // Same return-from-modify handling as the E-Invoice
                                                // grid. The recheck call below passes false for both
                                                // E-Invoice flags.
                                                gridVM.OnModifyReturnCallback = async () =>
                                                {
                                                    Mouse.OverrideCursor = Cursors.Wait;

                                                    // Check our gate state
                                                    var workflowContext = GlobalVars.ActiveEWBWorkflow;
                                                    if (workflowContext != null && workflowContext.State == EWBWorkflowState.UserProceedWithValidVouchers)
                                                    {
                                                        workflowContext.State = EWBWorkflowState.RevalidationRequired;
                                                        workflowContext.IsRevalidation = true;
                                                        workflowContext.RevalidationCount++;
                                                    }

                                                    // Leave the invoice transaction
                                                    if (NavigationService.Instance.CurrentContent is CreateInvoice)
                                                        NavigationService.Instance.GoBack();

                                                    // Recheck with state management
                                                    await RecheckSingleVoucherAsync(gridVM, gridPage, capturedRepOpt, capturedVoucherInfoList, cleanedVouchers, frmSelectPage, false, false);
                                                };
                                            }, 4094, onProceed);
                                        }
                                    }

                                    // Refresh list to show newly generated vouchers as grayed out
                                    if (successIds.Count > 0)
                                    {
                                        // Rows generated before any error stop turn gray
                                        // immediately.
                                        RefreshListAfterGeneration(successIds);
                                    }

                                    // If no errors, close RepOptions and show success
                                    if (errors.Count == 0)
                                    {
                                        // A clean run reloads and leaves the options page.
                                        LoadList(null);
                                        if (NavigationService.Instance.CanGoBack)
                                            NavigationService.Instance.GoBack();

                                        if (successIds.Count > 0)
                                        {
                                            PopupService.Instance.ShowSuccess("Success", "E-Way Bill(s) generated successfully.");
                                        }
                                    }
                                }
                                finally
                                {
                                    // Resets the cursor and status even when generation throws.
                                    Mouse.OverrideCursor = null;
                                    EWayBillStatusMessage = null;
                                }
                            }
                        }
                        else
                        {
                            // File path. Only pure E-Invoice mode gets the E-Invoice label, so
                            // combined mode uses "E-Way Bill" in its messages.
                            string genLabel = UseForEInvoice ? "E-Invoice" : "E-Way Bill";
                            // The error check below sets Int1 and Int2 to 1 and 3; these copies
                            // let the file generation put the user's values back.
                            int origInt1 = repOpt.Int1;
                            int origInt2 = repOpt.Int2;

                            // Shared file generation — used when no errors are found and on Proceed from the error grid
                            Func<Task> runFileGeneration = async () =>
                            {
                                // Turns off the check setting and restores the values the user
                                // chose before the file is written.
                                repOpt.Bool6 = false;
                                repOpt.Int1 = origInt1;
                                repOpt.Int2 = origInt2;

                                optionsPage.StatusMessage = $"Please wait while {genLabel} is Generating !!";

                                // GenEwbandEinvFile reports through these ref values: one success
                                // flag per document type, the file path and a message.
                                bool actionTaken = false;
                                bool actionTakenEInv = false;
                                string filePath = "";
                                string resultMsg = "";
                                try
                                {
                                    // Clear the mode's temp folder before generation
                                    string appPath = GSTFunc.GetAppPathForExport(out string resolvedFolder);
                                    // The temp folder for the mode is emptied first, so files from
                                    // an earlier run are not mixed in.
                                    bool isEInvoiceMode = UseForEInvoice || UseForEInvoiceEWayBill;
                                    GSTFunc.ClearTempJsonFolder(appPath, isEInvoiceMode);

                                    GSTFunc.GenEwbandEinvFile(repOpt, ref actionTaken, ref actionTakenEInv, ref filePath, ref resultMsg);
                                }
                                finally
                                {
                                    // Cleared even when generation throws; the exception then goes
                                    // to the caller's catch.
                                    optionsPage.StatusMessage = null;
                                    EWayBillStatusMessage = null;
                                }

                                // Refreshes every chosen voucher before the outcome is known, so
                                // the numbers written in the database show up either way.
                                RefreshListAfterGeneration(vchCodeList);

                                // Pure E-Invoice mode uses the E-Invoice flag, while combined and
                                // E-Way Bill modes use the E-Way Bill flag.
                                bool isActuallySuccessful = UseForEInvoice ? actionTakenEInv : actionTaken;

                                if (!isActuallySuccessful)
                                {
                                    // Without a message from generation, a fixed text is shown.
                                    string displayMsg = !string.IsNullOrWhiteSpace(resultMsg) ? resultMsg : "Unknown error occurred or JSON generation failed.";
                                    PopupService.Instance.ShowError("Generation Failed", displayMsg);
                                    return;
                                }

                                // The message from generation wins; otherwise a created-file
                                // message is built from the path; with neither, no popup appears.
                                string successMsg = !string.IsNullOrWhiteSpace(resultMsg) ? resultMsg : (!string.IsNullOrWhiteSpace(filePath) ? $"File has been created successfully at '{filePath}'." : null);

                                if (!string.IsNullOrWhiteSpace(successMsg))
                                {
                                    PopupService.Instance.ShowSuccess(UseForEInvoice ? "E-Invoice" : "E-Way Bill", successMsg);
                                }

                                // The returned path wins over FilePath1 on the options. The file
                                // opens only if it exists.
                                string fileToOpen = !string.IsNullOrWhiteSpace(filePath) ? filePath : (repOpt.FilePath1 ?? "");
                                if (!string.IsNullOrWhiteSpace(fileToOpen) && System.IO.File.Exists(fileToOpen))
                                {
                                    // Shell execute opens the file in its default program. Any
                                    // failure to open is ignored.
                                    try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = fileToOpen, UseShellExecute = true }); } catch { }
                                }

                                // Ends the workflow and returns to the selection page with history
                                // cleared, or else simply goes back.
                                GlobalVars.ActiveEWBWorkflow = null;
                                LoadList(null);

                                if (frmSelectPage != null)
                                {
                                    NavigationService.Instance.NavigateTo(frmSelectPage);
                                    NavigationService.Instance.ClearHistory();
                                }
                                else if (NavigationService.Instance.CanGoBack)
                                {
                                    NavigationService.Instance.GoBack();
                                }
                            };

                            // Build voucher info list with metadata for rollback
                            var voucherInfoList = new List<(long, string, string, int, DateTime)>();
                            // Same filter as the API path: still ticked and in the original code
                            // list.
                            foreach (var voucher in VoucherList)
                            {
                                if (voucher.IsSelected && vchCodeList.Contains(voucher.VchCode))
                                {
                                    voucherInfoList.Add((voucher.VchCode, voucher.VchNo, voucher.VchSeries, voucher.VchTypeCode, voucher.Date ?? DateTime.Today));
                                }
                            }

                            // Extract seriesOnly from first selected voucher (for Series-Only rule)
                            if (voucherInfoList.Count > 0)
                            {
                                // Same series handling as the API path: the first voucher's series
                                // with the first two characters removed.
                                string vchSeriesFull = voucherInfoList[0].Item3;
                                if (!string.IsNullOrEmpty(vchSeriesFull) && vchSeriesFull.Length > 2)
                                {
                                    // vchSeries format: CC(2) + series only (no YY) -> strip CC prefix
                                    repOpt.VchSeries = vchSeriesFull.Substring(2);
                                }
                                // else seriesOnly stays empty
                            }

                            // The check runs before any file is written, and this status covers
                            // it.
                            optionsPage.StatusMessage = $"Please wait, checking possible {genLabel} errors...";

                            // Set-up for the error check
                            repOpt.Bool6 = true;
                            // Check settings. runFileGeneration reverses them before writing the
                            // file.
                            repOpt.Int1 = 1;  // vchFilterSelIdx
                            repOpt.Int2 = 3;  // vchSelIdx

                            // The final true/false arguments make these calls check only, leaving
                            // generation to runFileGeneration.
                            List<string[]> errsCol;
                            bool apiCheckFailed;
                            if (UseForEInvoice || UseForEInvoiceEWayBill)
                            {
                                // E-Invoice / Combined: validate E-Invoice errors only
                                var (errors, successIds, checkFailed) = await GSTFunc
                                    .GenerateEInvoicePerVoucher(repOpt, voucherInfoList, UseForEInvoiceEWayBill, (title, msg) => PopupService.Instance.AskYesNo(msg, title), msg => { Mouse.OverrideCursor = null; optionsPage.StatusMessage = msg; }, true);
                                errsCol = errors;
                                apiCheckFailed = checkFailed;
                            }
                            else
                            {
                                // E-Way Bill: validate E-Way Bill errors only
                                var (errors, successIds, checkFailed) = await GSTFunc
                                    .GenerateEWayBillPerVoucher(repOpt, voucherInfoList, (title, msg) => PopupService.Instance.AskYesNo(msg, title), msg => optionsPage.StatusMessage = msg, false, true, (title, msg) => PopupService.Instance.ShowWarning(title, msg));
                                errsCol = errors;
                                apiCheckFailed = checkFailed;
                            }

                            // Clear status message
                            optionsPage.StatusMessage = null;

                            // A clean check writes the file at once with no grid.
                            if (errsCol.Count == 0)
                            {
                                await runFileGeneration();
                            }
                            else
                            {
                                // The check itself failed — errsCol[0] holds the message. Show it via a popup.
                                if (apiCheckFailed)
                                {
                                    // An API failure shows one popup and ends the flow with no
                                    // file.
                                    string errMsg = errsCol[0].Length > 3
                                        ? errsCol[0][3]
                                        : $"Error in {genLabel} error check API.";
                                    PopupService.Instance.ShowError($"{genLabel} Error", errMsg);
                                    return;
                                }

                                // Capture all required state for closures
                                var capturedRepOpt = repOpt;
                                // Values captured for the grid closures, fixed for this run.
                                var capturedVoucherInfoList = voucherInfoList;
                                var capturedUseForEInvoiceEWayBill = UseForEInvoiceEWayBill;
                                var capturedUseForEInvoice = UseForEInvoice;
                                var cleanedVouchers = new List<(long, string, string, int, DateTime)>();

                                // Set gate state at start of validation phase
                                GlobalVars.ActiveEWBWorkflow = new EWBWorkflowContext { State = EWBWorkflowState.ErrorReportDisplayed };

                                // Recheck function for the error grid
                                Func<Task<System.Data.DataTable>> recheckFunc = async () =>
                                {
                                    // The recheck repeats the check-only call for the captured
                                    // mode and returns null when clean or after an API failure
                                    // popup.
                                    List<string[]> newErrors;
                                    bool newApiCheckFailed;
                                    if (capturedUseForEInvoice || capturedUseForEInvoiceEWayBill)
                                    {
                                        var (recheckErrors, _, recheckFailed) = await GSTFunc.GenerateEInvoicePerVoucher(
                                            capturedRepOpt, capturedVoucherInfoList, capturedUseForEInvoiceEWayBill,
                                            (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                            msg => EWayBillStatusMessage = msg,
                                            true);
                                        newErrors = recheckErrors;
                                        newApiCheckFailed = recheckFailed;
                                    }
                                    else
                                    {
                                        var (recheckErrors, _, recheckFailed) = await GSTFunc.GenerateEWayBillPerVoucher(
                                            capturedRepOpt, capturedVoucherInfoList,
                                            (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                            msg => EWayBillStatusMessage = msg,
                                            false, true,
                                            (title, msg) => PopupService.Instance.ShowWarning(title, msg));
                                        newErrors = recheckErrors;
                                        newApiCheckFailed = recheckFailed;
                                    }

                                    // An API failure during recheck shows a popup, and the grid is
                                    // left as it is.
                                    if (newApiCheckFailed && newErrors.Count > 0)
                                    {
                                        string recheckErrMsg = newErrors[0].Length > 3 ? newErrors[0][3] : $"Error in {genLabel} error check API.";
                                        PopupService.Instance.ShowError($"{genLabel} Error", recheckErrMsg);
                                        return null;
                                    }

                                    // Empty result signals success
                                    if (newErrors.Count == 0) return null;

                                    var dt = Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
                                    Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dt, newErrors);
                                    return dt;
                                };

                                // Proceed: create the file for the vouchers
                                Func<Task> onProceed = async () => await runFileGeneration();

                                // Combined mode gets its own title here. The footer below always
                                // mentions the E-Way Bill.
                                string gridTitle = UseForEInvoice ? "E-Invoice Error List" : (UseForEInvoiceEWayBill ? "E-Invoice / E-Way Bill Error List" : "E-Way Bill Error List");
                                // 4095 for both E-Invoice modes and 4094 for E-Way Bill.
                                // showEWayBillErrorsInGrid uses this to choose which temp folder
                                // to clear.
                                int gridRepID = (UseForEInvoice || UseForEInvoiceEWayBill) ? 4095 : 4094;
                                bool isEInvoiceRecheck = UseForEInvoice || UseForEInvoiceEWayBill;

                                showEWayBillErrorsInGrid(errsCol, gridTitle, "Please regenerate the E-Way Bill after correcting the errors listed in the error report.", recheckFunc, (gridVM, gridPage) =>
                                {
                                    gridVM.SuppressAutoCloseAfterProceed = true;

                                    // Pre-set the main proceed button text so it shows the format-specific label from the start
                                    string proceedText;
                                    // Proceed text names the file format. Option 1 cannot reach
                                    // this file path because it took the API branch, so default
                                    // covers only unexpected values.
                                    switch (optionSel)
                                    {
                                        case 2: proceedText = "Proceed with JSON"; break;
                                        case 3: proceedText = "Proceed with Template"; break;
                                        case 4: proceedText = "Proceed with Plain Excel"; break;
                                        default: proceedText = "Proceed with Generation"; break;
                                    }
                                    gridVM.ProceedButtonText = proceedText;

                                    // Returning from a modified voucher rechecks only that
                                    // voucher. runFileGeneration is passed as the override, so the
                                    // file is written once the grid is empty.
                                    gridVM.OnModifyReturnCallback = async () =>
                                    {
                                        Mouse.OverrideCursor = Cursors.Wait;

                                        // Check our gate state and transition if needed
                                        var workflowContext = GlobalVars.ActiveEWBWorkflow;
                                        if (workflowContext != null && workflowContext.State == EWBWorkflowState.UserProceedWithValidVouchers)
                                        {
                                            workflowContext.State = EWBWorkflowState.RevalidationRequired;
                                            workflowContext.IsRevalidation = true;
                                            workflowContext.RevalidationCount++;
                                        }

                                        // Leave the invoice transaction
                                        if (NavigationService.Instance.CurrentContent is CreateInvoice)
                                            NavigationService.Instance.GoBack();

                                        // Recheck the modified voucher; create the file once all are clean
                                        await RecheckSingleVoucherAsync(
                                            gridVM, gridPage,
                                            capturedRepOpt,
                                            capturedVoucherInfoList,
                                            cleanedVouchers,
                                            frmSelectPage,
                                            isEInvoiceRecheck,
                                            capturedUseForEInvoiceEWayBill,
                                            runFileGeneration
                                        );
                                    };

                                }, gridRepID, onProceed);
                            }
                        }
                    };

                    // Create RepOptions page with Apply callback
                    optionsPage = new frmRepOptionsPage(repOptionsVM, confirmed =>
                    {
                        // A cancel on the options page leaves everything unchanged.
                        if (!confirmed) return;

                        // Fire-and-forget async void — works within WPF sync callback context
                        async void delegateFunc()
                        {
                            // Set wait cursor at start
                            Mouse.OverrideCursor = Cursors.Wait;

                            // Show status message in the repopt page
                            string checkLabel = (UseForEInvoice || UseForEInvoiceEWayBill) ? "E-Invoice" : "E-Way Bill";
                            // Set before the yield so the message is painted before the long check
                            // starts.
                            optionsPage.StatusMessage = $"Please wait, checking possible {checkLabel} errors...";

                            // Let UI repaint before heavy work
                            await System.Windows.Threading.Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.Background);

                            // Exceptions from the whole apply flow surface here as one popup, and
                            // the cursor is reset in every case.
                            try
                            {
                                await runApplyFlow();
                            }
                            catch (Exception ex)
                            {
                                string genType = UseForEInvoice ? "E-Invoice Generation" : "E-Way Bill Generation";
                                PopupService.Instance.ShowError("Error", $"Error in {genType}: " + ex.Message);
                            }
                            finally
                            {
                                Mouse.OverrideCursor = null;
                            }
                        }

                        // Called without await from the synchronous callback. The local function
                        // handles its own exceptions.
                        delegateFunc();
                    });

                    // Navigate to optionsPage
                    NavigationService.Instance.NavigateTo(optionsPage);
                }
                catch (Exception ex)
                {
                    // Errors raised before the options page is shown, such as a failing builder or
                    // permission call.
                    string genType = UseForEInvoice ? "E-Invoice Generation" : "E-Way Bill Generation";
                    PopupService.Instance.ShowError("Error", $"Error in {genType}: " + ex.Message);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        // ═══════════════════════════════════════════════════════
        // RE-CHECK HANDLER (refresh grid on errors, generate once all vouchers are clean)
        // ═══════════════════════════════════════════════════════

        private async Task RecheckSingleVoucherAsync(
            ReportGridViewModel gridVM,
            ReportGridView gridPage,
            RepOptionsDTO repOpt,
            List<(long, string, string, int, DateTime)> voucherInfoList,
            List<(long, string, string, int, DateTime)> cleanedVouchers,
            Page frmSelectPage = null,
            bool isEInvoice = false,
            bool useForEInvoiceEWayBill = false,
            Func<Task> onAllCleanedOverride = null)
        {
            // The voucher the user just modified. If it is not in the list, FirstOrDefault gives a
            // default tuple with code 0.
            long vchCode = gridVM.LastModifiedVchCode;
            var voucher = voucherInfoList.FirstOrDefault(v => v.Item1 == vchCode);
            string label = isEInvoice ? "E-Invoice" : "E-Way Bill";

            // Grid commands are locked while the recheck runs; the finally unlocks them.
            gridVM.EWayBillStatusMessage = $"Checking {label} errors...";
            gridVM.CommandLocked = true;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Checks just this voucher and returns whether errors remain and the new error
                // rows.
                var (hasErrors, errors) = isEInvoice
                    ? await GSTFunc.CheckSingleVoucherForEInvoiceErrors(repOpt, voucher)
                    : await GSTFunc.CheckSingleVoucherForErrors(repOpt, voucher);

                // Never close the grid while the recheck still has errors — refresh it in place.
                var dataTable = gridVM.FullData;
                // Without a grid table there is nothing to update. The finally still resets the
                // state.
                if (dataTable == null)
                    return;

                // Find rows for this voucher
                var rowsToRemove = new List<System.Data.DataRow>();
                // Matches rows by the "_VchCode" column, which must hold a long; values of another
                // type are never matched.
                foreach (System.Data.DataRow row in dataTable.Rows)
                {
                    var codeObj = row["_VchCode"];
                    if (codeObj is long code && code == vchCode)
                        rowsToRemove.Add(row);
                }

                // Remove any existing error rows for that voucher
                foreach (var row in rowsToRemove)
                    dataTable.Rows.Remove(row);

                // No errors: the voucher joins cleanedVouchers once. Generation runs only when no
                // voucher has error rows left.
                if (!hasErrors)
                {
                    // No error: mark the voucher as clean. When every voucher is clean, run generation.
                    if (!cleanedVouchers.Any(v => v.Item1 == vchCode))
                    {
                        cleanedVouchers.Add(voucher);
                    }

                    // An empty table means every voucher that had errors has passed a recheck.
                    // cleanedVouchers holds only the rechecked ones, not vouchers that were clean
                    // at the start.
                    if (dataTable.Rows.Count == 0)
                    {
                        gridVM.EWayBillStatusMessage = $"Please wait while {label} is Generating !!";
                        // The file flow passes runFileGeneration here, and it then handles the
                        // whole generation and navigation itself.
                        if (onAllCleanedOverride != null)
                        {
                            // Hand over fully to the caller's generation closure
                            await onAllCleanedOverride();
                        }
                        else if (isEInvoice)
                        {
                            // Batch-generates the cleaned vouchers. Remaining errors go back into
                            // the grid, and generated vouchers are refreshed and removed from the
                            // list.
                            var (remainingErrors, generatedVchCodes) = await GSTFunc
                                .GenerateEInvoiceBatch(repOpt, cleanedVouchers, useForEInvoiceEWayBill,
                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title));

                            if (remainingErrors.Count > 0)
                            {
                                if (generatedVchCodes.Count > 0)
                                    RefreshListAfterGeneration(generatedVchCodes);

                                Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dataTable, remainingErrors);
                                // remove generated vouchers from the recheck list so a later recheck cycle doesn't
                                // attempt to re-validate(already generated)
                                cleanedVouchers.RemoveAll(v => generatedVchCodes.Contains(v.Item1));
                                gridVM.RefreshView();
                            }
                            else
                            {
                                // All generated: clear state, reload, return to the selection page
                                // and report success.
                                cleanedVouchers.Clear();
                                GlobalVars.ActiveEWBWorkflow = null;
                                ExcludeVoucherWithEWayBill = false;
                                LoadList(null);
                                if (frmSelectPage != null)
                                {
                                    NavigationService.Instance.NavigateTo(frmSelectPage);
                                    NavigationService.Instance.ClearHistory();
                                }
                                PopupService.Instance.ShowSuccess("Success", $"{label}(s) generated successfully.");
                            }
                        }
                        else
                        {
                            // E-Way Bill batch, handled the same way as the E-Invoice batch above.
                            var (remainingErrors, generatedVchCodes) = await GSTFunc
                                .GenerateEWayBillBatch(repOpt, cleanedVouchers,
                                    (title, msg) => PopupService.Instance.AskYesNo(msg, title));

                            if (remainingErrors.Count > 0)
                            {
                                if (generatedVchCodes.Count > 0)
                                    RefreshListAfterGeneration(generatedVchCodes);

                                Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dataTable, remainingErrors);
                                // remove generated vouchers from the recheck list so a later recheck cycle doesn't
                                // attempt to re-validate(already generated)
                                cleanedVouchers.RemoveAll(v => generatedVchCodes.Contains(v.Item1));
                                gridVM.RefreshView();
                            }
                            else
                            {
                                // Same full-success cleanup as for E-Invoice.
                                cleanedVouchers.Clear();
                                GlobalVars.ActiveEWBWorkflow = null;
                                ExcludeVoucherWithEWayBill = false;
                                LoadList(null);
                                if (frmSelectPage != null)
                                {
                                    NavigationService.Instance.NavigateTo(frmSelectPage);
                                    NavigationService.Instance.ClearHistory();
                                }
                                PopupService.Instance.ShowSuccess("Success", "E-Way Bill(s) generated successfully.");
                            }
                        }
                    }
                    else
                    {
                        // Other vouchers still have error rows, so only the view is refreshed.
                        gridVM.RefreshView();
                    }
                }
                else
                {
                    // Still has errors: show the fresh rows and stay on the grid
                    Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(dataTable, errors);
                    // The voucher's old rows were removed above, so only its fresh errors appear
                    // and none are duplicated.
                    gridVM.RefreshView();
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error re-checking voucher: {ex.Message}");
            }
            finally
            {
                // Runs on every exit, so the grid never stays locked and the workflow goes back to
                // ErrorReportDisplayed for the next recheck.
                Mouse.OverrideCursor = null;
                gridVM.EWayBillStatusMessage = null;
                gridVM.CommandLocked = false;
                // Return to the error-report state so rechecks can restart safely
                var workflow = GlobalVars.ActiveEWBWorkflow;
                if (workflow != null)
                    workflow.State = EWBWorkflowState.ErrorReportDisplayed;
            }
        }

        /// <summary>
        /// Turns the error rows into a table and opens the error grid. If no row results, nothing
        /// is shown and the callbacks are never used.
        /// </summary>
        private void showEWayBillErrorsInGrid(
                    List<string[]> errorList,
                    string gridTitle = "E-Way Bill Error List",
                    string footerMsg = "Please regenerate the E-Way Bill after correcting the errors listed in the error report.",
                    Func<Task<System.Data.DataTable>> refreshCallback = null,
                    Action<ReportGridViewModel, ReportGridView> configureGrid = null,
                    int repID = 0,
                    Func<Task> onProceed = null)
        {
            System.Data.DataTable errDataTable = Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.CreateErrorDataTable();
            // If the rows cannot be turned into table rows, the count check below skips the grid.
            Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.AddErrorRowsToTable(errDataTable, errorList);

            if (errDataTable.Rows.Count > 0)
            {
                var columns = Controller.Reports.ReportClass.CSR_Ewb_Einv_ErrList.GetReportColumns();
                // The proceed and refresh callbacks go into the grid view model, which calls them
                // from its own buttons.
                var reportGridVM = new ReportGridViewModel(errDataTable, columns, gridTitle, repID, onProceed, refreshCallback);
                reportGridVM.ShowFilterBar = false;
                reportGridVM.FooterMessage = footerMsg;

                // Only clear temp files on back/cancel when:
                // repID 4095 = E-Invoice error list, or selected vouchers with/without IRN
                bool clearEInvTemp = repID == 4095 || VoucherList.Any(v => v.IsSelected && !string.IsNullOrWhiteSpace(v.EInvIRN));
                // Both cleanup flags are worked out now, from the selection at the time the grid
                // opens, not when it closes. 4095 or any selected voucher with an IRN clears the
                // E-Invoice folder; 4094 with any selected voucher without an IRN clears the E-Way
                // Bill folder.
                bool clearEwbTemp = repID == 4094 && VoucherList.Any(v => v.IsSelected && string.IsNullOrWhiteSpace(v.EInvIRN));

                reportGridVM.RequestClose += (s, e) =>
                {
                    // Cleanup runs only when the grid is left by navigating back, not on other
                    // closes.
                    if (reportGridVM.IsNavigatingBack)
                    {
                        try
                        {
                            string appPath, resolvedFolder;
                            appPath = GSTFunc.GetAppPathForExport(out resolvedFolder);

                            if (clearEInvTemp)
                                GSTFunc.ClearTempJsonFolder(appPath, true);
                            if (clearEwbTemp)
                                GSTFunc.ClearTempJsonFolder(appPath, false);
                        }
                        catch { /* best-effort — temp folder cleanup must never block navigation-back */ }
                    }
                };

                // The grid is configured before navigation, so callbacks such as
                // OnModifyReturnCallback are in place when it shows.
                var frmEWayBillErrorsPage = new ReportGridView(reportGridVM);
                if (configureGrid != null)
                    configureGrid(reportGridVM, frmEWayBillErrorsPage);
                NavigationService.Instance.NavigateTo(frmEWayBillErrorsPage);
            }
        }

        // ===================== PRINT COMMANDS =====================

        private void PrintInvoices(object parameter)
        {
            // Fills m_SelEWBVchCol and reports a mixed-type selection or a restricted voucher
            // without an IRN.
            setSelectedItemCol4PrintInEWB(out bool diffVchTypeExist, out bool restrictPrintVchWithoutEInv);
            // A mixed selection stops gathering early, so this count is checked first, then the
            // mixed flag.
            if (m_SelEWBVchCol.Count == 0)
            {
                PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher for printing is Selected.");
                return;
            }

            if (diffVchTypeExist)
            {
                PopupService.Instance.ShowError("Invalid Selection !!", "Select Voucher(s) with single Vchtype for Invoice Printing(eg. Sales or Material Issue).");
                return;
            }

            // Warn + confirm when printing a voucher whose E-Invoice is not generated
            if (restrictPrintVchWithoutEInv)
            {
                // Super users may confirm and print anyway; other users are stopped.
                if (UserPolicy.isSuperUser()())
                {
                    if (!PopupService.Instance.AskYesNo("E-Invoice not generated for selected Invoice. Do you want to print ?", "Print Document"))
                        return;
                }
                else
                {
                    PopupService.Instance.ShowError("Invalid Selection !!", "Invoice printing has been restricted for the voucher without E-Invoice generated, Select Voucher(s) with E-Invoice generated for Invoice Printing.");
                    return;
                }
            }

            // Open the sales report options for the selected vouchers
            var vchCodes = m_SelEWBVchCol.Select(g => (long)g.L1).ToList();
            // Opens the sale print options for the gathered voucher codes.
            var repoption = new Views.FrmRepoption(RepoptionSection.Sale, 0, vchCodes, 0, false, false);
            NavigationService.Instance.NavigateTo(repoption);

            // Focuses the first ticked row so the grid shows which vouchers were sent.
            HighlightSelectedItem();
        }

        /// <summary>
        /// Shared by the print methods. Each gathering method clears it first, so it only holds the
        /// latest selection.
        /// </summary>
        private List<Controller.DTOs.GeneralDTO> m_SelEWBVchCol = new List<GeneralDTO>();

        /// <summary>
        /// Gathers the selected vouchers into <c>m_SelEWBVchCol</c> for printing, without showing any message.
        /// <paramref name="diffVchTypeExist"/> is set when the selection spans more than one voucher type (gathering stops there);
        /// <paramref name="restrictPrintVchWithoutEInv"/> is set when printing is restricted and a selected voucher has no IRN.
        /// </summary>
        private void setSelectedItemCol4PrintInEWB(out bool diffVchTypeExist, out bool restrictPrintVchWithoutEInv)
        {
            diffVchTypeExist = false;
            restrictPrintVchWithoutEInv = false;

            m_SelEWBVchCol.Clear();

            // Each ticked row is checked against the database; vouchers that no longer exist are
            // skipped.
            var invoiceRepo = ServiceRegistry.Resolve<IGSTRepository>();

            // case where we want to restrict printing of document of vch for which e-invoice is not generated
            bool chkPrintRestrict = (UseForEInvoiceEWayBill || UseForEInvoice) && CompSettings.RestrictSubUsersToPrintVchWithoutEInv;
            // The first selected row's short type name; every later row must match it, ignoring
            // case.
            string vchTypeStr = null;

            foreach (var gridItem in VoucherList)
            {
                if (gridItem.IsSelected && invoiceRepo.vchCodeExist(gridItem.VchCode))
                {
                    // check for same vch type
                    if (vchTypeStr == null)
                    {
                        vchTypeStr = gridItem.VchType;
                    }
                    else if (!string.Equals(vchTypeStr, gridItem.VchType, StringComparison.OrdinalIgnoreCase))
                    {
                        // Gathering stops at the first mismatch and leaves the collection partly
                        // filled; the caller then stops anyway.
                        diffVchTypeExist = true;
                        return; // enough
                    }

                    // track whether any selected voucher has no IRN
                    if (chkPrintRestrict && string.IsNullOrWhiteSpace(gridItem.EInvIRN))
                    {
                        // Set only when the company restricts printing without an E-Invoice and
                        // the page is in an E-Invoice mode.
                        restrictPrintVchWithoutEInv = true;
                    }

                    // Add voucher to printing collection
                    m_SelEWBVchCol.Add(new Controller.DTOs.GeneralDTO
                    {
                        S1 = gridItem.EWayBillNo ?? "",
                        Date1 = gridItem.EWayBillDate ?? DateTime.MinValue,
                        S2 = gridItem.VchNo ?? "",
                        L1 = (int)gridItem.VchCode,
                        Date2 = gridItem.Date ?? DateTime.MinValue,
                        S3 = gridItem.VchType ?? "",
                        S4 = gridItem.VchSeries ?? "",
                        S5 = gridItem.EInvIRN ?? ""
                    });
                }
            }
        }

        /// <summary>
        /// Highlights the first selected voucher in the DataGrid after the operation completes.
        /// </summary>
        private void HighlightSelectedItem()
        {
            var selected = VoucherList.FirstOrDefault(v => v.IsSelected);
            if (selected != null)
            {
                // Update the SelectedVoucher property to trigger binding update
                SelectedVoucher = selected;
            }
        }

        /// <summary>
        /// Sets data in grt for required selected details.
        /// If printEWayBill then ewbno and date, else ewb-ackNo and date.
        /// Returns true if any selected item has ewb not generated.
        /// </summary>
        private bool setSelectedItemCol4PrintEWB(bool printEWayBill)
        {
            // Fills m_SelEWBVchCol for printing. S1 and Date1 hold either the E-Way Bill number
            // and date or the Ack No. and date. The method returns true when any selected voucher
            // lacks the number being printed.
            bool chkRecordForEWB = false;

            m_SelEWBVchCol.Clear();

            var invoiceRepo = ServiceRegistry.Resolve<IGSTRepository>();

            foreach (var gridItem in VoucherList)
            {
                if (gridItem.IsSelected && invoiceRepo.vchCodeExist(gridItem.VchCode))
                {
                    var item = new Controller.DTOs.GeneralDTO();

                    // printEWayBill true always takes the E-Way Bill number. With false, pure
                    // E-Invoice mode takes the Ack No., and the remaining case falls back to the
                    // E-Way Bill number.
                    if (printEWayBill)
                    {
                        item.S1 = gridItem.EWayBillNo ?? "";
                        item.Date1 = gridItem.EWayBillDate ?? DateTime.MinValue;
                    }
                    else if (UseForEInvoice)
                    {
                        item.S1 = gridItem.EInvoiceAckNo ?? "";
                        item.Date1 = gridItem.AckDate ?? DateTime.MinValue;
                    }
                    else
                    {
                        // UseForEWayBill
                        item.S1 = gridItem.EWayBillNo ?? "";
                        item.Date1 = gridItem.EWayBillDate ?? DateTime.MinValue;
                    }

                    item.S2 = gridItem.VchNo ?? "";
                    item.L1 = (int)gridItem.VchCode;
                    item.Date2 = gridItem.Date ?? DateTime.MinValue;

                    // for E-Invoice print we need vchType , VchSeries and IRN All other needs vchType and VchSeries
                    if (UseForEInvoiceEWayBill)
                    {
                        // S5 carries the IRN in combined and E-Way Bill modes. Pure E-Invoice mode
                        // leaves it unset.
                        item.S3 = gridItem.VchType ?? "";
                        item.S4 = gridItem.VchSeries ?? "";
                        item.S5 = gridItem.EInvIRN ?? "";
                    }
                    else if (UseForEInvoice)
                    {
                        item.S3 = gridItem.VchType ?? "";
                        item.S4 = gridItem.VchSeries ?? "";
                    }
                    else
                    {   // for E-Way
                        item.S3 = gridItem.VchType ?? "";
                        item.S4 = gridItem.VchSeries ?? "";
                        item.S5 = gridItem.EInvIRN ?? "";
                    }

                    m_SelEWBVchCol.Add(item);

                    // for record display requirement
                    if (printEWayBill)
                    {
                        // The missing-number check follows the same choice as S1, except that
                        // combined mode with printEWayBill false checks the Ack No.
                        if (string.IsNullOrWhiteSpace(gridItem.EWayBillNo))
                        {
                            chkRecordForEWB = true;
                        }
                    }
                    else if (UseForEInvoice || UseForEInvoiceEWayBill)
                    {
                        if (string.IsNullOrWhiteSpace(gridItem.EInvoiceAckNo))
                        {
                            chkRecordForEWB = true;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(gridItem.EWayBillNo))
                        {
                            chkRecordForEWB = true;
                        }
                    }
                }
            }

            return chkRecordForEWB;
        }

        /// <summary>
        /// Prints the E-Way Bill (or E-Invoice in E-Invoice mode) of the selected vouchers via API.
        /// </summary>
        private async void printEWayBill(object parameter)
        {
            // Prints the E-Way Bills, or in pure E-Invoice mode the E-Invoices, of the ticked
            // vouchers through the API, one voucher at a time. With several vouchers, each asks
            // Yes, No or Abort.
            try
            {
                // Combined mode is checked against the E-Way Bill permission, since it prints
                // E-Way Bills here.
                if (UseForEInvoice)
                {
                    if (!GeneralPermissionPolicy.allowEInvGenWithAction()().allow)
                    {
                        PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to print E-Invoice.");
                        return;
                    }
                }
                else if (!GeneralPermissionPolicy.allowEwayBillGenWithAction()().allow)
                {
                    PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to print E-Way Bill.");
                    return;
                }

                // Combined mode gathers E-Way Bill numbers. Its E-Invoices are printed through
                // printEInvoiceOnly.
                bool EWBFailExist = setSelectedItemCol4PrintEWB(printEWayBill: !UseForEInvoice);

                if (m_SelEWBVchCol.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                    return;
                }

                // Any selected voucher without the number blocks the whole print.
                if (EWBFailExist)
                {
                    if (UseForEInvoice)
                        PopupService.Instance.ShowError("Invalid Selection !!", "You have selected Voucher(s) for which 'E-Invoice Ack. No.' is not generated. Please Un-Tick those Voucher(s) to proceed. ");
                    else
                        PopupService.Instance.ShowError("Invalid Selection !!", "You have selected Voucher(s) for which 'E-Way Bill No.' is not generated. Please Un-Tick those Voucher(s) to proceed. ");
                    return;
                }

                // Check internet connectivity
                var bwsService = new BWSService();
                // Awaited with no timeout. A Yes on the prompt below lets printing go on without
                // internet.
                bool internetAvailable = await bwsService.isInternetAvailable();
                if (!internetAvailable)
                {
                    if (!PopupService.Instance.AskYesNo("It seems Internet Connection is not available on your machine. Do you want to continue?", "Internet Connection Error !"))
                        return;
                }

                // Show shared E-Way Bill status message
                EWayBillStatusMessage = UseForEInvoice ? "Please wait while E-Invoice is Printing !!" : "Please wait while E-Way Bill is Printing !!";

                // The finally clears the status even if a print call throws into the outer catch.
                try
                {
                    if (UseForEInvoice)
                    {
                        // Print Einvoice for API and json in the same manner
                        var gstFuncEInv = new Controller.Helpers.GSTFunc();

                        // Iterate vchwise
                        foreach (var item in m_SelEWBVchCol)
                        {
                            // Label for prompts and errors: type, number and voucher date, or an
                            // empty date when unset.
                            string msgStr = item.S3 + " Vch. No : '" + item.S2 + "'  Dated : '" +
                                    (item.Date2 != DateTime.MinValue ? item.Date2.ToString("dd-MM-yyyy") : "") + "'";

                            // Choice 1 (Yes) is used without a prompt for a single voucher. 3
                            // aborts the rest of the loop, and 2 skips this voucher.
                            int iChoice = 1;
                            if (m_SelEWBVchCol.Count > 1)
                            {
                                iChoice = PopupService.Instance.GetOption3("Print E-Invoice for " + msgStr + " ?",
                                            "Yes", "No", "Abort", "Print E-Invoice", 1);
                                if (iChoice == 3) break;  // abort
                            }

                            if (iChoice == 1)
                            {
                                // The E-Invoice print call takes voucher code, series and number
                                // in this order.
                                var iCol = new List<object> { item.L1, item.S4 ?? "", item.S2 ?? "" };
                                // When dpeEInvIRNNotGen is true, the failure is not shown here.
                                var (success, msg, problem, dpeEInvIRNNotGen) = await gstFuncEInv.PrintEInvoice4API(iCol);
                                if (success)
                                {
                                    PopupService.Instance.ShowSuccess("E-Invoice Print", "E-Invoice Printed Successfully.");
                                }
                                else
                                {
                                    if (!dpeEInvIRNNotGen)
                                    {
                                        PopupService.Instance.ShowError("E-Invoice Print", "E-Invoice could not be Printed for " + msgStr + "\r\nReason - " + msg + "\r\n\r\n" + problem);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Case for EWB Print with option API and JSON
                        var gstFuncEInv = new Controller.Helpers.GSTFunc();

                        foreach (var item in m_SelEWBVchCol)
                        {
                            string msgStr = item.S3 + " Vch. No : '" + item.S2 + "'  Dated : '" +
                                    (item.Date2 != DateTime.MinValue ? item.Date2.ToString("dd-MM-yyyy") : "") + "'";

                            int iChoice = 1;
                            if (m_SelEWBVchCol.Count > 1)
                            {
                                iChoice = PopupService.Instance.GetOption3("Print E-Way Bill for " + msgStr + " ?",
                                            "Yes", "No", "Abort", "Print E-Way Bill", 1);
                                if (iChoice == 3) break;  // abort
                            }

                            if (iChoice == 1)
                            {
                                // The E-Way Bill date is preferred, and the voucher date is used
                                // when it is unset.
                                DateTime vchDt = item.Date1;
                                if (vchDt == DateTime.MinValue) vchDt = item.Date2;

                                // Spaces are removed from the E-Way Bill number before it is sent.
                                string ewbno = (item.S1 ?? "").Replace(" ", "");

                                // Slot 2 is the print mode from company settings; the summary
                                // retry below sets it to 0.
                                var iCol = new List<object>
                                {
                                    ewbno,
                                    vchDt,
                                    Controller.Constants.CompSettings.EWayBillPrintMode,
                                    item.S4 ?? "",
                                    item.S2 ?? "",
                                    null,
                                    item.S5 ?? ""
                                };

                                var (success, msg, problem, portalErrorPersist) = await gstFuncEInv.printEWayBill4API(iCol);
                                // The two listed portal messages, compared by CompareStr where 0
                                // means equal, allow one retry in summary format if the user
                                // agrees.
                                if (success)
                                {
                                    PopupService.Instance.ShowSuccess("E-Way Bill Print", "E-Way Bill Printed Successfully.");
                                }
                                else if (CommonFnc.CompareStr(msg, "Print E-Way Bill is not allow in case of Part-A.", false) == 0 ||
                                            CommonFnc.CompareStr(msg, "Part B is not generated.", false) == 0)
                                {
                                    if (PopupService.Instance.AskYesNo("E-Way Bill could not be Printed for " + msgStr +
                                                "\r\nReason - " + msg +
                                                " Do you want to Print in Summarize format ?",
                                                "E-way Bill Print !!"))
                                    {
                                        iCol[2] = 0;
                                        var (resuccess, remsg, reproblem, rePortalErrorPersist) = await gstFuncEInv.printEWayBill4API(iCol);
                                        if (resuccess)
                                        {
                                            PopupService.Instance.ShowSuccess("E-Way Bill Print", "E-Way Bill Printed Successfully.");
                                        }
                                        else
                                        {
                                            PopupService.Instance.ShowError("E-Way Bill Print", "E-Way Bill could not be Printed for " + msgStr + "\r\nReason - " + remsg + "\r\n\r\n" + reproblem);
                                        }
                                    }
                                }
                                else if (!portalErrorPersist)
                                {
                                    PopupService.Instance.ShowError("E-Way Bill Print", "E-Way Bill could not be Printed for " + msgStr + "\r\nReason - " + msg + "\r\n\r\n" + problem);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Clear E-Way Bill status message
                    EWayBillStatusMessage = null;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error in Print E-Way Bill: " + ex.Message);
            }
        }

        /// <summary>
        /// Print E-Invoice only (combined mode) — prints E-Invoice via API without E-Way Bill.
        /// </summary>
        private async void printEInvoiceOnly(object parameter)
        {
            // Prints only the E-Invoices of ticked vouchers in combined mode, using the same
            // per-voucher loop and prompts as printEWayBill's E-Invoice branch.
            try
            {
                // Check permission
                if (!GeneralPermissionPolicy.allowEInvGenWithAction()().allow)
                {
                    PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to print E-Invoice.");
                    return;
                }

                // False gathers Ack numbers in combined mode, and any voucher without one blocks
                // the print.
                bool EWBFailExist = setSelectedItemCol4PrintEWB(printEWayBill: false);

                if (m_SelEWBVchCol.Count == 0)
                {
                    PopupService.Instance.ShowError("Invalid Selection !!", "No Voucher is Selected.");
                    return;
                }

                if (EWBFailExist)
                {
                    PopupService.Instance.ShowError("Invalid Selection !!", "You have selected Voucher(s) for which 'E-Invoice Ack. No.' is not generated. Please Un-Tick those Voucher(s) to proceed. ");
                    return;
                }

                var bwsService = new BWSService();
                // As in printEWayBill, a Yes on the prompt continues without internet.
                bool internetAvailable = await bwsService.isInternetAvailable();
                if (!internetAvailable)
                {
                    if (!PopupService.Instance.AskYesNo("It seems Internet Connection is not available on your machine. Do you want to continue?", "Internet Connection Error !"))
                        return;
                }

                EWayBillStatusMessage = "Please wait while E-Invoice is Printing !!";

                try
                {
                    var gstFuncEInv = new Controller.Helpers.GSTFunc();

                    foreach (var item in m_SelEWBVchCol)
                    {
                        string msgStr = item.S3 + " Vch. No : '" + item.S2 + "'  Dated : '" +
                                (item.Date2 != DateTime.MinValue ? item.Date2.ToString("dd-MM-yyyy") : "") + "'";

                        int iChoice = 1;
                        // A single voucher prints without a prompt; Abort (3) ends the loop.
                        if (m_SelEWBVchCol.Count > 1)
                        {
                            iChoice = PopupService.Instance.GetOption3("Print E-Invoice for " + msgStr + " ?",
                                        "Yes", "No", "Abort", "Print E-Invoice", 1);
                            if (iChoice == 3) break;
                        }

                        if (iChoice == 1)
                        {
                            var iCol = new List<object> { item.L1, item.S4 ?? "", item.S2 ?? "" };
                            var (success, msg, problem, dpeEInvIRNNotGen) = await gstFuncEInv.PrintEInvoice4API(iCol);
                            if (success)
                            {
                                PopupService.Instance.ShowSuccess("E-Invoice Print", "E-Invoice Printed Successfully.");
                            }
                            else
                            {
                                if (!dpeEInvIRNNotGen)
                                {
                                    PopupService.Instance.ShowError("E-Invoice Print", "E-Invoice could not be Printed for " + msgStr + "\r\nReason - " + msg + "\r\n\r\n" + problem);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    EWayBillStatusMessage = null;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error in Print E-Invoice: " + ex.Message);
            }
        }

        // ===================== REFRESH LIST AFTER GENERATION =====================

        private void RefreshListAfterGeneration(List<long> selectedVchCodes)
        {
            // Rereads the numbers of the given vouchers from the database, then marks every row in
            // the list that has either number as grayed. Rows are only ever set grayed here, never
            // ungrayed, and the rule ignores the mode.
            try
            {
                var invoiceRepo = ServiceRegistry.Resolve<IInvoiceRepository>();

                foreach (var item in VoucherList)
                {
                    // Only the given codes are reread. The gray pass below still covers every row.
                    if (selectedVchCodes.Contains(item.VchCode))
                    {
                        // Refresh EInv and EWB numbers from DB
                        var (eInvAckNo, eInvAckDate, eWayBillNo, eWayBillDate) = invoiceRepo.getEInvoiceEWayBillDetsFromVchCode(item.VchCode);

                        item.EInvoiceAckNo = eInvAckNo;
                        // An empty Ack No. leaves the old Ack date in place; the same holds for
                        // the E-Way Bill date.
                        if (!string.IsNullOrEmpty(eInvAckNo))
                            item.AckDate = eInvAckDate;

                        item.EWayBillNo = eWayBillNo;
                        if (!string.IsNullOrEmpty(eWayBillNo))
                            item.EWayBillDate = eWayBillDate;
                    }

                    // Gray-out whenever EITHER number exists — covers combined-mode partial generation
                    if (!string.IsNullOrEmpty(item.EInvoiceAckNo) || !string.IsNullOrEmpty(item.EWayBillNo))
                        item.IsGrayed = true;

                    // Notify property changed for DataGrid refresh
                    item.RefreshBindings();
                }
            }
            catch (Exception ex)
            {
                // A database error during refresh shows a popup, and rows already updated keep
                // their new values.
                PopupService.Instance.ShowError("Error", $"Error refreshing list: {ex.Message}");
            }
        }
    }
}
