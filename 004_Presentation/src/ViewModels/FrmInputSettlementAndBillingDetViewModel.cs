/*
 * Backs a WPF screen that edits data already stored on vouchers, either Billing/Shipping party
 * details or voucher Optional Fields. It works one voucher at a time or as a grid of many vouchers
 * filtered by date, type, series and party. In voucher-wise mode the view calls OnVchTypeSelected,
 * OnVchSeriesConfirmed and OnVchNoConfirmed, then the Down arrow loads details; each step caches
 * resolved codes in private fields that later steps and the saves read. In date-wise mode a lazily
 * built options panel supplies filters, ApplyModeFromRepOptions copies them into fields, and the
 * loaders fill DTO lists plus grid rows kept in matching order. Results reach the view through
 * PopupService and events.
 */
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Data;
using Presentation.Helpers;
using Presentation.Models;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand; every bindable property goes through setProperty,
    /// so a notification fires only when the value actually changes, and some setters also raise
    /// notifications for derived flags such as ShowVchWiseButtons and ShowDateWiseSave.
    /// </summary>
    public class FrmInputSettlementAndBillingDetViewModel
        : INotifyPropertyChanged
    {
        // ---------------------------------------------------------------
        // PRIVATE FIELDS
        // ---------------------------------------------------------------
        private SettlementBillingFormType _formType;
        /// <summary>
        /// Holds exactly one entry, built in the parameterless constructor; updateTitleText writes
        /// to TopMenu[0], so an empty collection here would make every title update throw.
        /// </summary>
        private ObservableCollection<TopBarMenuMasterViewModel> _topMenu;
        /// <summary>
        /// Created on the first read of RepOptionsVM and reused afterwards; ApplyModeFromRepOptions
        /// returns false while it is still null, and ValidateBillingDetailsEnabled reads its
        /// controls directly.
        /// </summary>
        private RepOptionsViewModel _repOptionsVM;

        /// <summary>
        /// These strings are both the Mode dropdown items and the values compared in
        /// ApplyModeFromRepOptions and the mode-change handler; CurrentModeLabel shows them as
        /// well.
        /// </summary>
        private const string MODE_VCH_WISE = "Voucher No. Wise";
        private const string MODE_DATE_WISE = "Date Wise";
        /// <summary>
        /// OptionId of the Mode dropdown; ApplyModeFromRepOptions and setFormType find that control
        /// by this id, so it must not collide with the other option ids used here (551, 251, 272,
        /// 257, 1 and 2).
        /// </summary>
        internal const int OPT_SETTLEMENT_MODE = 9001;

        /// <summary>
        /// Integer voucher-type code resolved from display names by fullName2VchType, shared by the
        /// voucher-wise lookup, series-name resolution, the date-wise loaders and the print event.
        /// Several paths overwrite it only when the resolved code is positive, so an unresolvable
        /// name leaves the previous code in place.
        /// </summary>
        private int _vchTypeInt;
        /// <summary>
        /// Series master code for the current series, 0 when none is resolved. In voucher-wise mode
        /// a positive value is required before onNavigateDownClicked looks anything up; in
        /// date-wise mode 0 is what the loaders receive when "&lt;&lt;-ALL-&gt;&gt;" or no series
        /// is chosen.
        /// </summary>
        private long _vchSeriesCode;
        /// <summary>
        /// Series code for which OnVchSeriesConfirmed last ran its last-voucher step; the header
        /// number and date are refreshed only when the confirmed series differs from it.
        /// setFormType resets it to 0 on entering voucher-wise mode so the next confirmation
        /// repopulates the header.
        /// </summary>
        private long _oldVchSeriesCode;

        /// <summary>
        /// Code of the voucher the form is working on; a value above 0 is the precondition checked
        /// by saveOptionalFields and saveBillingDetails, and it is the first argument of
        /// PrintInvoiceRequested.
        /// </summary>
        private long _currentVchCode;
        /// <summary>
        /// Voucher number the cached code belongs to; onNavigateDownClicked queries the database
        /// only when the trimmed VchNo equals this value.
        /// </summary>
        private string _currentVchNo;
        private DateTime _currentVchDate;
        /// <summary>
        /// Series configuration loaded in OnVchSeriesConfirmed and cleared on a type change;
        /// loadCurrentVoucherDetails and saveOptionalFields pass it to MasterService to map
        /// Optional Field values, so a series must be confirmed before Optional Fields are loaded
        /// or saved.
        /// </summary>
        private VchConfigDTO _currentVchConfig;
        /// <summary>
        /// Loaded only when the series config has PosBilling set, and read only by the settlement
        /// check in OnVchSeriesConfirmed.
        /// </summary>
        private POSVchConfigDTO _currentPOSVchConfig;
        /// <summary>
        /// The billing record as loaded from the database; saveBillingDetails copies its CSTNo,
        /// TypeOfDealer, FSSAINo, UdyamNo and MSMEType into the record it writes, because the form
        /// has no inputs for them.
        /// </summary>
        private BillingDetDTO _currentBillingDet;

        /// <summary>
        /// Set true by the date-wise loaders for their duration and reset in their finally blocks;
        /// the setter notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set { _isBusy = value; onPropertyChanged(nameof(IsBusy)); }
        }
        private bool _isBusy;

        // ---------------------------------------------------------------
        // OPTIONAL FIELDS (delegate to sub-ViewModel)
        // ---------------------------------------------------------------
        public OptionalFieldsViewModel OptionalFieldsVM { get; set; }

        // ---------------------------------------------------------------
        // UPDATION TYPE FIELDS
        // ---------------------------------------------------------------
        private int _updationType = 1;  // Default to Billing/Shipping (1)
        /// <summary>
        /// Optional Field container for the voucher-wise voucher; loadCurrentVoucherDetails
        /// replaces it with the stored copy, and saveOptionalFields fills it from OptionalFieldsVM
        /// before writing.
        /// </summary>
        private VchOtherInfoDTO _vchOtherInfoDetails = new VchOtherInfoDTO();

        private bool _showVchWise, _showDateWise;
        /// <summary>
        /// ShowVchWiseBilling and ShowVchWiseOFDetails turn true only after a voucher's details
        /// load, while ShowVchWiseOptionalFields follows updateVisibility.
        /// </summary>
        private bool _showVchWiseBilling, _showVchWiseOptionalFields, _showVchWiseOFDetails;
        // True once a voucher has been loaded — freezes all three header fields
        private bool _headerLocked;
        private bool _showDateWiseBilling, _showDateWiseOptionalFields;

        // ---------------------------------------------------------------
        // VOUCHER-WISE HEADER FIELDS
        // ---------------------------------------------------------------
        private string _vchType = "", _vchSeries = "";
        private string _vchNo;                          // typed/selected by user
        /// <summary>
        /// Both dates start at the current time; extractDateWiseFilterValues overwrites them from
        /// the Starting and Ending Date options whenever those hold a value.
        /// </summary>
        private DateTime _fromDate = DateTime.Now, _toDate = DateTime.Now;
        /// <summary>
        /// Starts empty rather than null; saveBillingDetails treats an empty state and the "Select
        /// State" placeholder alike, storing state code 0.
        /// </summary>
        private string _state = "";
        private string _gstin;
        private string _partyName;
        private string _address;
        private string _itPan;
        private string _mobile;
        private string _emailId;
        private string _dlNo1;
        private string _dlNo2;
        private string _aadhaarNo;

        /// <summary>
        /// Master range from the date-wise filter as returned by name2MasterRange: 1 filters by
        /// account, 2 by account group, and 3, the default that matches the dropdown's default
        /// entry, takes no name. The loaders pass it to the repositories together with the resolved
        /// code.
        /// </summary>
        private int _dateWiseAccRange = 3;
        /// <summary>
        /// Account or account-group name from the date-wise filter; it stays empty while range 3
        /// hides the field, and ValidateDateWiseAccRange rejects it empty for ranges 1 and 2.
        /// </summary>
        private string _dateWiseAccountName = "";
        private string _dateWisePartyLabel = "";
        private string _dateWiseSeries = "";
        /// <summary>
        /// Grid rows for date-wise Billing/Shipping; after loadDateWiseBillingData, row i belongs
        /// to _dateWiseBillingRows[i], and saveDateWiseBilling relies on that pairing.
        /// </summary>
        private ObservableCollection<BillingDetailRow> _billingDetails;
        /// <summary>
        /// Vouchers returned for date-wise Optional Fields; the grid edits their
        /// VchOtherInfoDetails in place, and saveDateWiseOF writes those same objects back.
        /// </summary>
        private List<InvoiceDTO> _dateWiseOFRows = new List<InvoiceDTO>();
        /// <summary>
        /// Vouchers returned for date-wise Billing/Shipping; saveDateWiseBilling copies grid edits
        /// into their BDet objects and sends the whole list to saveBulkBillingDet.
        /// </summary>
        private List<InvoiceDTO> _dateWiseBillingRows = new List<InvoiceDTO>();

        // ---------------------------------------------------------------
        // CONSTRUCTORS
        // ---------------------------------------------------------------
        public FrmInputSettlementAndBillingDetViewModel()
        {
            // The single top-bar entry is built first because updateTitleText, reached later
            // through setFormType, writes TopMenu[0]. Dropdowns are filled here while
            // _updationType still holds its default of 1; the two-argument constructor fills them
            // again after changing it.
            _topMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText           = "Update Billing/Shipping",
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    StarSource          = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    SettingSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    UsedForListing      = false,
                    BackCommand         = new RelayCommand(backCmdExecute, null)
                }
            };
            initializeDropdownOptions();
            // Gives the grid placeholder rows until a date-wise load or clear replaces the whole
            // collection.
            initializeGridData();

            // The handlers themselves check _updationType, _formType and whether a voucher is
            // loaded before doing anything.
            UpdateAndPrintCommand = new RelayCommand(onUpdateAndPrintClicked, null);
            UpdateCommand = new RelayCommand(onUpdateClicked, null);
            SaveCommand = new RelayCommand(onSaveClicked, null);
            NavigateUpCommand = new RelayCommand(onNavigateUpClicked, null);
            NavigateDownCommand = new RelayCommand(onNavigateDownClicked, null);
        }

        /// <summary>
        /// Menu entry point that forces Billing/Shipping and then applies the form type;
        /// setFormType reads RepOptionsVM, which builds the options panel at this point with the
        /// Billing/Shipping voucher types.
        /// </summary>
        public FrmInputSettlementAndBillingDetViewModel(SettlementBillingFormType formType) : this()
        {
            _updationType = 1;  // default to Billing from menu launch
            setFormType(formType);
        }

        /// <summary>
        /// Constructor that allows specifying the UpdationType
        /// (1=Billing/Shipping, 2=Settlement, 3=SerialNo, 4=OptionalFields).
        /// </summary>
        public FrmInputSettlementAndBillingDetViewModel(int updationType, SettlementBillingFormType formType) : this()
        {
            // The field is set before initializeDropdownOptions runs again and before setFormType,
            // because getVoucherTypesForUpdationType and the lazily built options panel both read
            // it. Assigning the field bypasses the UpdationType setter; the title is refreshed by
            // setFormType and visibility by the FormType setter when the form type changes.
            _updationType = updationType;
            initializeDropdownOptions();  // Re-init to load correct VchTypeOptions for this UpdationType
            setFormType(formType);
        }

        // ---------------------------------------------------------------
        // SHARED: Report Options (built once, used by both user-menu and scheme)
        // ---------------------------------------------------------------
        public RepOptionsViewModel RepOptionsVM
        {
            // Built on first read from the current _updationType and VchType, then cached; a later
            // change of updation type does not rebuild it.
            get
            {
                if (_repOptionsVM == null)
                {
                    _repOptionsVM = buildRepOptionsVM();
                }
                return _repOptionsVM;
            }
        }

        /// <summary>
        /// Creates seven controls in order: Mode, visible, then six date-wise filters that stay
        /// hidden until Mode is Date Wise. Change handlers are attached after the controls are
        /// handed to the view-model and act directly on these control objects, so the panel reacts
        /// to mode, voucher type and range changes without going through this class's properties.
        /// </summary>
        private RepOptionsViewModel buildRepOptionsVM()
        {
            var vmInstance = new RepOptionsViewModel();
            var controls = new ObservableCollection<RepOptionControlInfo>();

            // Mode dropdown — triggers show/hide of date-wise controls
            var modeControl = new RepOptionControlInfo
            {
                OptionId = OPT_SETTLEMENT_MODE,
                Label = "Mode",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = new List<string> { MODE_VCH_WISE, MODE_DATE_WISE },
                StringValue = MODE_VCH_WISE,
                IsEnabled = true,
                IsVisible = true
            };
            controls.Add(modeControl);

            // Date wise options — hidden initially
            var accRangeControl = new RepOptionControlInfo
            {
                OptionId = 551, // MasterRange
                Label = "Select Account Master Range",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = new List<string> 
                { 
                    OtherServices.masterRange2Name(1), 
                    OtherServices.masterRange2Name(2), 
                    OtherServices.masterRange2Name(3) 
                },
                StringValue = OtherServices.masterRange2Name(3), 
                IsEnabled = true,
                IsVisible = false
            };
            // The range dropdown defaults to masterRange2Name(3), matching the field default
            // _dateWiseAccRange = 3.
            controls.Add(accRangeControl);

            // Account name browse control; handleRepOptionsAccRangeChange rewrites its label and
            // MasterType so it browses either accounts or account groups.
            var c = new RepOptionControlInfo
            {
                OptionId = 251,
                Label = "Select Account Name",
                ControlType = RepOptionControlType.MasterBrowse,
                MasterType = MasterConstants.ACC_MAST,
                StringValue = "",
                IsEnabled = false,
                IsVisible = false
            };
            controls.Add(c);

            // Uses the same per-updation-type list as VchTypeOptions and starts on the
            // voucher-wise VchType.
            var vchTypeControl = new RepOptionControlInfo
            {
                OptionId = 272,
                Label = "Select Voucher Type",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = getVoucherTypesForUpdationType(),
                StringValue = VchType,
                IsEnabled = true,
                IsVisible = false
            };
            controls.Add(vchTypeControl);

            // Series choices for the initial voucher type, always headed by "<<-ALL->>"; if the
            // service throws, the list keeps only that entry.
            var seriesItems = new List<string> { "<<-ALL->>" };
            try
            {
                var invoiceService = new InvoiceService();
                int vchTypeCode = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
                var seriesList = invoiceService.GetSeriesList(vchTypeCode);
                if (seriesList != null)
                {
                    seriesItems.AddRange(seriesList);
                }
            }
            catch { }

            var seriesControl = new RepOptionControlInfo
            {
                OptionId = 257,
                Label = "Voucher Series",
                ControlType = RepOptionControlType.Dropdown,
                DropdownItems = seriesItems,
                StringValue = "<<-ALL->>",
                IsEnabled = true,
                IsVisible = false
            };
            controls.Add(seriesControl);

            // Starting Date defaults to the financial year start and Ending Date to
            // CommonFnc.getLastVchDate(); extractDateWiseFilterValues copies both into FromDate
            // and ToDate.
            var fromDateControl = new RepOptionControlInfo
            {
                OptionId = 1,
                Label = "Starting Date",
                ControlType = RepOptionControlType.Date,
                DateValue = CommonFnc.getFinancialYearStartDate(),
                ForceShowInFilter = true,
                IsEnabled = true,
                IsVisible = false
            };
            controls.Add(fromDateControl);

            var toDateControl = new RepOptionControlInfo
            {
                OptionId = 2,
                Label = "Ending Date",
                ControlType = RepOptionControlType.Date,
                DateValue = CommonFnc.getLastVchDate(),
                ForceShowInFilter = true,
                IsEnabled = true,
                IsVisible = false
            };
            controls.Add(toDateControl);

            // Handlers are attached only after this call, so the initial values set above do not
            // trigger them.
            vmInstance.SetManualOptionControls(controls);

            // Wire mode change → toggle visibility of date-wise controls
            modeControl.PropertyChanged += (s, e) =>
            {
                // Changing Mode here only shows or hides filters; setFormType also writes this
                // StringValue, so programmatic mode changes reach this handler too.
                if (e.PropertyName == nameof(modeControl.StringValue))
                {
                    toggleDateWiseControlsVisibility(controls, 
                        modeControl.StringValue == MODE_DATE_WISE);
                }
            };

            vchTypeControl.PropertyChanged += (s, e) =>
            {
                // A new voucher type rebuilds the series list and resets the series choice to
                // "<<-ALL->>".
                if (e.PropertyName == nameof(vchTypeControl.StringValue))
                {
                    refreshRepOptionsSeries(controls, vchTypeControl.StringValue);
                }
            };

            accRangeControl.PropertyChanged += (s, e) =>
            {
                // A user change of range clears the account name, unlike the call from
                // toggleDateWiseControlsVisibility, which keeps it.
                if (e.PropertyName == nameof(accRangeControl.StringValue))
                {
                    handleRepOptionsAccRangeChange(controls, accRangeControl.StringValue, true);
                }
            };

            return vmInstance;
        }

        /// <summary>
        /// Shows or hides the six date-wise filters by option id. When showing, the account name
        /// control is made visible with the rest, then handleRepOptionsAccRangeChange re-applies
        /// the current range without clearing the typed name; for range 3 that hides and disables
        /// the account control again.
        /// </summary>
        private void toggleDateWiseControlsVisibility(ObservableCollection<RepOptionControlInfo> controls, bool show)
        {
            foreach (var c in controls)
            {
                if (c.OptionId == 551 || c.OptionId == 251 || c.OptionId == 272 
                    || c.OptionId == 257 || c.OptionId == 1 || c.OptionId == 2)
                {
                    c.IsVisible = show;
                }
            }
            if (show)
            {
                var accRangeControl = findControl(controls, 551);
                if (accRangeControl != null)
                {
                    handleRepOptionsAccRangeChange(controls, accRangeControl.StringValue, clearValue: false);
                }
            }
        }

        /// <summary>
        /// Rebuilds the series dropdown for a voucher type chosen in the options panel. A failed
        /// lookup leaves only "&lt;&lt;-ALL-&gt;&gt;", and either way the selection ends on
        /// "&lt;&lt;-ALL-&gt;&gt;", so a series chosen for the old type never carries over.
        /// </summary>
        private void refreshRepOptionsSeries(ObservableCollection<RepOptionControlInfo> controls, string vchTypeDisplayName)
        {
            var seriesControl = findControl(controls, 257);
            if (seriesControl == null) return;

            var seriesItems = new List<string> { "<<-ALL->>" };
            try
            {
                int vchTypeCode = Controller.Helpers.CommonFnc.fullName2VchType(vchTypeDisplayName);
                var invoiceService = new InvoiceService();
                var seriesList = invoiceService.GetSeriesList(vchTypeCode);
                if (seriesList != null)
                {
                    seriesItems.AddRange(seriesList);
                }
            }
            catch { }

            // Force refresh of both DropdownItems and StringValue
            seriesControl.StringValue = "";
            seriesControl.DropdownItems = new List<string>();
            seriesControl.DropdownItems = seriesItems;
            seriesControl.StringValue = "<<-ALL->>";
        }

        /// <summary>
        /// Maps the range name to a number with name2MasterRange and reconfigures the account
        /// control: 1 browses ACC_MAST, 2 browses AGRP_MAST, 3 hides and disables it, and any other
        /// number leaves it unchanged. clearValue decides whether the previous name is wiped;
        /// switching from 1 to 2 by hand clears a picked account so it does not stay in a box that
        /// now browses groups.
        /// </summary>
        private void handleRepOptionsAccRangeChange(ObservableCollection<RepOptionControlInfo> controls, string accRangeName, bool clearValue = true)
        {
            var accountNameControl = findControl(controls, 251);
            if (accountNameControl == null) return;

            int masterRange = OtherServices.name2MasterRange(accRangeName);
            
            switch (masterRange)
            {
                case 1:
                    accountNameControl.Label = "Select Account Name";
                    accountNameControl.MasterType = MasterConstants.ACC_MAST;
                    accountNameControl.IsEnabled = true;
                    accountNameControl.IsVisible = true;
                    if (clearValue) accountNameControl.StringValue = "";
                    break;

                case 2:
                    accountNameControl.Label = "Select Account Group Name";
                    accountNameControl.MasterType = MasterConstants.AGRP_MAST;
                    accountNameControl.IsEnabled = true;
                    accountNameControl.IsVisible = true;
                    if (clearValue) accountNameControl.StringValue = "";
                    break;

                case 3:
                    accountNameControl.IsEnabled = false;
                    accountNameControl.IsVisible = false;
                    if (clearValue) accountNameControl.StringValue = "";
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Linear scan returning the first control with the id, or null; callers treat null as
        /// nothing to do.
        /// </summary>
        private RepOptionControlInfo findControl(ObservableCollection<RepOptionControlInfo> controls, int optionId)
        {
            foreach (var c in controls)
            {
                if (c.OptionId == optionId) return c;
            }
            return null;
        }

        /// <summary>
        /// Called from the scheme executor when Mode is applied
        /// — determines the current form type based on repOptionsVM values.
        /// Returns false if the mode guard (validations) failed.
        /// </summary>
        public bool ApplyModeFromRepOptions()
        {
            // Without a built panel there is no mode to read, and the caller gets false just as if
            // validation had failed.
            if (_repOptionsVM?.OptionControls == null) return false;

            // Stays voucher-wise when no Mode control is found.
            bool isDateWise = false;
            foreach (var c in _repOptionsVM.OptionControls)
            {
                if (c.OptionId == OPT_SETTLEMENT_MODE)
                {
                    isDateWise = (c.StringValue == MODE_DATE_WISE);
                    break;
                }
            }

            if (isDateWise)
            {
                // Filters are captured before setFormType, which extracts them again; the flag
                // below has to be read before setFormType changes _formType.
                extractDateWiseFilterValues();

                // Determine whether we are switching FROM vch-wise TO date-wise
                // or staying within date-wise (user changed dates / party / series)
                bool wasAlreadyDateWise = (_formType == SettlementBillingFormType.DateWise);

                setFormType(SettlementBillingFormType.DateWise);

                // Guard: Serial No. doesn't need a Billing/Shipping check
                if (_updationType == 1 && !ValidateBillingDetailsEnabled())
                {
                    // Clear the grid and invoice rows so nothing is displayed
                    BillingDetails = new ObservableCollection<BillingDetailRow>();
                    // Grid rows and DTO list are emptied together so their index pairing stays
                    // intact, and the event tells the view to redraw the now empty grid.
                    _dateWiseBillingRows = new List<InvoiceDTO>();
                    DateWiseBillingLoaded?.Invoke(this, EventArgs.Empty);
                    return false;
                }

                // A fresh switch into date-wise mode loads nothing here; only a repeat apply while
                // already date-wise reloads, Billing/Shipping for type 1 and Optional Fields for
                // type 4, while types 2 and 3 load nothing.
                if (wasAlreadyDateWise)
                {
                    // Mode not changed — just refresh with the new filter values
                    if (_updationType == 1)
                        loadDateWiseBillingData();
                    else if (_updationType == 4)
                        loadDateWiseOFData();
                }
            }
            else
            {
                // Voucher-wise always succeeds; setFormType drops any loaded voucher and resets
                // the header.
                setFormType(SettlementBillingFormType.VchWise);
            }

            return true;
        }

        /// <summary>
        /// Checks whether the selected voucher type / series combination has 
        /// Billing/Shipping Details enabled.  If not, shows a warning to the user
        /// and returns false so the scheme executor can abort gracefully.
        /// </summary>
        public bool ValidateBillingDetailsEnabled()
        {
            // Reads voucher type and series from the options panel (ids 272 and 257), so
            // RepOptionsVM must be built before this runs. An empty or unresolvable voucher type
            // passes without any check.
            string selectedVchType = "";
            string selectedSeries = "";
            foreach (var c in _repOptionsVM.OptionControls)
            {
                if (c.OptionId == 272) selectedVchType = c.StringValue ?? "";
                else if (c.OptionId == 257) selectedSeries = c.StringValue ?? "";
            }

            if (string.IsNullOrEmpty(selectedVchType)) return true;

            int vchTypeInt = Controller.Helpers.CommonFnc.fullName2VchType(selectedVchType);
            if (vchTypeInt <= 0) return true;

            var vchCfgService = new Controller.Services.VchConfigService();

            // For "<<-ALL->>" every series of the type is checked, and the first one without
            // SeperateBillingDetails is named in the warning; series names that do not resolve to
            // a code are skipped, and an empty or null list falls through to the final true.
            if (selectedSeries == "<<-ALL->>")
            {
                var invoiceService = new Controller.Services.InvoiceService();
                var seriesList = invoiceService.GetSeriesList(vchTypeInt);

                if (seriesList != null && seriesList.Count > 0)
                {
                    foreach (var seriesName in seriesList)
                    {
                        long seriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                            Controller.Helpers.MasterHelper.series2MasterName(vchTypeInt, seriesName), MasterConstants.SERIES_MAST);

                        if (seriesCode > 0)
                        {
                            var vchCfg = vchCfgService.Load(seriesCode);
                            if (vchCfg == null || !vchCfg.SeperateBillingDetails)
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !!", $"Billing/Shipping Details is not Enabled in {seriesName} Series.", null);
                                return false;
                            }
                        }
                    }
                    return true;
                }
            }
            else
            {
                // A single named series that does not resolve to a code also passes.
                long seriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                    Controller.Helpers.MasterHelper.series2MasterName(vchTypeInt, selectedSeries), MasterConstants.SERIES_MAST);

                if (seriesCode > 0)
                {
                    var vchCfg = vchCfgService.Load(seriesCode);
                    if (vchCfg == null || !vchCfg.SeperateBillingDetails)
                    {
                        PopupService.Instance.ShowWarning("Can't Proceed !!", "Billing/Shipping Details is not Enabled in this Series.", null);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the options panel into fields, derives the party label, then resolves codes.
        /// Example: range 1 with account "X" gives DateWisePartyLabel "Party : X", range 2 gives
        /// "Party Group : X", and range 3 gives an empty label.
        /// </summary>
        private void extractDateWiseFilterValues()
        {
            if (_repOptionsVM?.OptionControls == null) return;

            foreach (var c in _repOptionsVM.OptionControls)
            {
                switch (c.OptionId)
                {
                    case 551: // MasterRange
                        _dateWiseAccRange = OtherServices.name2MasterRange(c.StringValue);
                        break;

                    case 251: // Account Name
                        _dateWiseAccountName = c.StringValue ?? "";
                        break;

                    case 272: // Voucher Type
                        DateWiseVchType = c.StringValue ?? "";        // drives the VchType pass-through
                        break;

                    case 257: // Voucher Series
                        DateWiseSeries = c.StringValue ?? "";
                        break;

                    case 1: // Starting Date
                        // A date option without a value leaves the previous FromDate or ToDate in
                        // place.
                        if (c.DateValue.HasValue) FromDate = c.DateValue.Value;
                        break;

                    case 2: // Ending Date
                        if (c.DateValue.HasValue) ToDate = c.DateValue.Value;
                        break;
                }
            }

            // Derive friendly labels
            switch (_dateWiseAccRange)
            {
                case 1: DateWisePartyLabel = string.IsNullOrEmpty(_dateWiseAccountName) 
                                          ? "" : "Party : " + _dateWiseAccountName; break;
                case 2: DateWisePartyLabel = string.IsNullOrEmpty(_dateWiseAccountName) 
                                          ? "" : "Party Group : " + _dateWiseAccountName; break;
                default: DateWisePartyLabel = ""; break;
            }

            // Derive codes from display source chain
            if (!string.IsNullOrEmpty(DateWiseVchType))
            {
                // An unresolvable type name keeps the previous _vchTypeInt instead of setting it
                // to 0 or less.
                int code = Controller.Helpers.CommonFnc.fullName2VchType(DateWiseVchType);
                if (code > 0) _vchTypeInt = code;
            }

            // Fallback: use VchType if DateWise filter didn't set it
            if (_vchTypeInt <= 0 && !string.IsNullOrEmpty(VchType))
            {
                _vchTypeInt = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
            }

            // The series is resolved against _vchTypeInt as just set, so the type has to be
            // settled first; "<<-ALL->>" or an empty series gives code 0.
            if (!string.IsNullOrEmpty(DateWiseSeries) && DateWiseSeries != "<<-ALL->>")
            {
                string seriesMasterName = Controller.Helpers.MasterHelper.series2MasterName(_vchTypeInt, DateWiseSeries);
                _vchSeriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(seriesMasterName, MasterConstants.SERIES_MAST);
            }
            else
            {
                _vchSeriesCode = 0;
            }
        }

        /// <summary>
        /// Checks only that a name is present for ranges 1 and 2, not that it resolves to a code;
        /// range 3 or any other value passes. It reads fields set by extractDateWiseFilterValues,
        /// so that must run first to reflect the current panel.
        /// </summary>
        public bool ValidateDateWiseAccRange()
        {
            if (_dateWiseAccRange == 1 && string.IsNullOrEmpty(_dateWiseAccountName))
            {
                PopupService.Instance.FieldInvalidMsg("Account name can not be blank.", "Invalid Data !!");
                return false;
            }
            if (_dateWiseAccRange == 2 && string.IsNullOrEmpty(_dateWiseAccountName))
            {
                PopupService.Instance.FieldInvalidMsg("Account Group name can not be blank.", "Invalid Data !!");
                return false;
            }
            return true;
        }

        // ---------------------------------------------------------------
        // TopMenu
        // ---------------------------------------------------------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            get => _topMenu;
            set => setProperty(ref _topMenu, value);
        }

        // ---------------------------------------------------------------
        // UPDATION TYPE PROPERTIES
        // ---------------------------------------------------------------
        /// <summary>
        /// Updation type: 1=Billing/Shipping, 2=Settlement, 3=Serial No, 4=Optional Fields
        /// Set this to switch between different data models and UI sections.
        /// </summary>
        public int UpdationType
        {
            get => _updationType;
            set 
            { 
                // Side effects run only on an actual change; the dropdown lists and options panel
                // are not rebuilt here.
                if (setProperty(ref _updationType, value))
                {
                    updateVisibility();
                    updateTitleText();
                    onPropertyChanged(nameof(SectionHeaderText));
                }
            }
        }

        /// <summary>
        /// Returns the section header text based on current updation type.
        /// Updates automatically when UpdationType changes.
        /// </summary>
        public string SectionHeaderText
        {
            get
            {
                // Computed on each read; the UpdationType setter raises its notification because
                // it has no field of its own.
                switch (_updationType)
                {
                    case 1:
                        return "Updation Details-Billing/Shipping Details Party Name";
                    case 4:
                        return "Updation Details-Voucher Optional Fields";
                    case 2:
                        return "Updation Details-Settlement Details";
                    case 3:
                        return "Updation Details-Serial No.";
                    default:
                        return "Updation Details";
                }
            }
        }

        /// <summary>
        /// Form type — switching this triggers visibility updates.
        /// </summary>
        public SettlementBillingFormType FormType
        {
            get => _formType;
            set 
            { 
                // Only visibility follows here; setFormType adds the title, mode label, Mode
                // dropdown sync and field resets.
                if (setProperty(ref _formType, value))
                {
                    updateVisibility();
                }
            }
        }

        /// <summary>
        /// Switching modes reads RepOptionsVM, which builds the panel on first use, and writes the
        /// Mode control's StringValue, whose handler shows or hides the date-wise filters to match.
        /// Entering date-wise re-extracts the filters; entering voucher-wise drops the loaded
        /// voucher, unlocks the header and zeroes both series codes so the next series confirmation
        /// reloads config and last voucher.
        /// </summary>
        public void setFormType(SettlementBillingFormType formType)
        {
            FormType = formType;

            updateTitleText();
            onPropertyChanged(nameof(CurrentModeLabel));

            var modeControl = RepOptionsVM.OptionControls.FirstOrDefault(c => c.OptionId == OPT_SETTLEMENT_MODE);
            if (modeControl != null)
            {
                modeControl.StringValue = formType == SettlementBillingFormType.DateWise
                    ? MODE_DATE_WISE
                    : MODE_VCH_WISE;
            }

            if (formType == SettlementBillingFormType.DateWise)
            {
                extractDateWiseFilterValues();
            }
            else if (formType == SettlementBillingFormType.VchWise)
            {
                // Clear the loaded voucher and its detail fields
                _currentVchCode = 0;
                VchNo = "";
                HeaderLocked = false;
                ShowVchWiseOFDetails = false;
                ShowVchWiseBilling = false;
                clearBillingFields();
                OptionalFieldsVM?.clearRows();
                _currentBillingDet = null;

                // Initialize VchType and Series always for VchWise
                if (!string.IsNullOrEmpty(VchType))
                    _vchTypeInt = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
                // Always reset cached series so VchConfig + last-VchNo are
                // reloaded from DB on the next series change.
                _vchSeriesCode = 0;
                _oldVchSeriesCode = 0;
            }

            // Runs for both modes so the favourites key always ends with the current mode suffix.
            updateFavoriteNodeKey();
        }

        /// <summary>
        /// Rewrites the shared FavoritesService.CurrentNodeKey with this form's mode: cuts
        /// everything from the first colon, drops a trailing "-L" or "-F", then appends the mode.
        /// Example: "N7-L:VchWise" becomes "N7-L", then "N7", then "N7:DateWise" in date-wise mode.
        /// An empty key is left alone.
        /// </summary>
        private void updateFavoriteNodeKey()
        {
            if (string.IsNullOrEmpty(Presentation.Services.FavoritesService.CurrentNodeKey)) return;
            
            string baseKey = Presentation.Services.FavoritesService.CurrentNodeKey;
            if (baseKey.Contains(":"))
                baseKey = baseKey.Substring(0, baseKey.IndexOf(':'));
            
            if (baseKey.EndsWith("-L") || baseKey.EndsWith("-F"))
                baseKey = baseKey.Substring(0, baseKey.Length - 2);
            
            string suffix = _formType == SettlementBillingFormType.DateWise ? ":DateWise" : ":VchWise";
            
            Presentation.Services.FavoritesService.CurrentNodeKey = baseKey + suffix;
        }

        /// <summary>
        /// Example: Billing/Shipping in date-wise mode shows "Update Billing/Shipping Details",
        /// while "Update Settlement Details" already ends with Details and reads the same in both
        /// modes.
        /// </summary>
        private void updateTitleText()
        {
            string baseTitle;
            switch (_updationType)
            {
                case 1: baseTitle = "Update Billing/Shipping"; break;
                case 4: baseTitle = "Update Voucher Optional Fields"; break;
                case 2: baseTitle = "Update Settlement Details"; break;
                case 3: baseTitle = "Update Serial No."; break;
                default: baseTitle = "Update Utility"; break;
            }
            // In Date Wise mode the title ends with "Details" (appended unless already present)
            string titleWithDetails = baseTitle.EndsWith("Details", 
                StringComparison.OrdinalIgnoreCase) ? baseTitle : baseTitle + " Details";
            TopMenu[0].TitleText = _formType == SettlementBillingFormType.DateWise 
                ? titleWithDetails : baseTitle;
        }

        /// <summary>
        /// Resets the six section flags and turns on only those for the current form type and
        /// updation type. ShowVchWiseBilling stays false here and ShowVchWiseOFDetails is not
        /// touched; both become true only when a voucher's details load. Settlement (2) and Serial
        /// No. (3) get only the mode panel in either mode.
        /// </summary>
        private void updateVisibility()
        {
            ShowVchWise = false;
            ShowDateWise = false;
            ShowVchWiseBilling = false;
            ShowVchWiseOptionalFields = false;
            ShowDateWiseBilling = false;
            ShowDateWiseOptionalFields = false;

            switch (_formType)
            {
                case SettlementBillingFormType.VchWise:
                    ShowVchWise = true;
                    ShowVchWiseOptionalFields = (_updationType == 4);
                    break;
                case SettlementBillingFormType.DateWise:
                    ShowDateWise = true;
                    ShowDateWiseBilling = (_updationType == 1);
                    ShowDateWiseOptionalFields = (_updationType == 4);
                    break;
            }
        }

        #region Visibility flags

        public bool ShowVchWise
        {
            get => _showVchWise;
            set => setProperty(ref _showVchWise, value);
        }

        public bool ShowDateWise
        {
            get => _showDateWise;
            set => setProperty(ref _showDateWise, value);
        }

        /// <summary>
        /// Raises ShowVchWiseButtons on every assignment, changed or not, because that property is
        /// derived from this flag and ShowVchWiseOFDetails.
        /// </summary>
        public bool ShowVchWiseBilling
        {
            get => _showVchWiseBilling;
            set
            {
                setProperty(ref _showVchWiseBilling, value);
                onPropertyChanged(nameof(ShowVchWiseButtons));
            }
        }

        public bool ShowVchWiseOptionalFields
        {
            get => _showVchWiseOptionalFields;
            set => setProperty(ref _showVchWiseOptionalFields, value);
        }

        public bool ShowVchWiseOFDetails
        {
            get => _showVchWiseOFDetails;
            set
            {
                setProperty(ref _showVchWiseOFDetails, value);
                onPropertyChanged(nameof(ShowVchWiseButtons));
            }
        }
        /// <summary>
        /// The voucher-wise update buttons appear once either kind of voucher detail has loaded.
        /// </summary>
        public bool ShowVchWiseButtons => ShowVchWiseBilling || ShowVchWiseOFDetails;

        /// <summary>
        /// True once a voucher has been successfully loaded in VchWise mode.
        /// While locked the three header fields are disabled — user must press Up Arrow to reset.
        /// </summary>
        public bool HeaderLocked
        {
            get => _headerLocked;
            set => setProperty(ref _headerLocked, value);
        }

        public bool ShowDateWiseBilling
        {
            get => _showDateWiseBilling;
            set
            {
                setProperty(ref _showDateWiseBilling, value);
                onPropertyChanged(nameof(ShowDateWiseSave));
            }
        }

        public bool ShowDateWiseOptionalFields
        {
            get => _showDateWiseOptionalFields;
            set
            {
                setProperty(ref _showDateWiseOptionalFields, value);
                onPropertyChanged(nameof(ShowDateWiseSave));
            }
        }

        /// <summary>
        /// Date-wise Save appears only for Billing/Shipping and Optional Fields, which are also the
        /// only cases onSaveClicked handles.
        /// </summary>
        public bool ShowDateWiseSave => ShowDateWiseBilling || ShowDateWiseOptionalFields;
        /// <summary>
        /// Has no setter, so setFormType raises its change notification.
        /// </summary>
        public string CurrentModeLabel => _formType == SettlementBillingFormType.DateWise
            ? MODE_DATE_WISE
            : MODE_VCH_WISE;
        #endregion

        #region VchType / VchSeries (VoucherWise only)

        /// <summary>
        /// initializeDropdownOptions assigns new collections without a change notification; the
        /// two-argument constructor's second call finishes before the object is handed to anything
        /// outside it.
        /// </summary>
        public ObservableCollection<string> VchTypeOptions { get; private set; }
        public ObservableCollection<string> VchSeriesOptions { get; private set; }
        /// <summary>
        /// The first entry "Select State" is a placeholder that saveBillingDetails maps to state
        /// code 0; other names are resolved against STATE_MAST when saved.
        /// </summary>
        public ObservableCollection<string> StateOptions { get; private set; }

        public string VchType
        {
            get => _vchType;
            set => setProperty(ref _vchType, value);
        }

        public string VchSeries
        {
            get => _vchSeries;
            set => setProperty(ref _vchSeries, value);
        }

        /// <summary>
        /// Plain stored text; setting it performs no lookup, which is left to OnVchNoConfirmed and
        /// onNavigateDownClicked.
        /// </summary>
        public string VchNo
        {
            get => _vchNo;
            set => setProperty(ref _vchNo, value);
        }

        /// <summary>
        /// Backed by _currentVchDate, so it holds the resolved voucher's date; lookupVchByVchNo
        /// also receives it as an input.
        /// </summary>
        public DateTime VchDate
        {
            get => _currentVchDate;
            set => setProperty(ref _currentVchDate, value);
        }

        #endregion

        #region Billing/Shipping Fields

        /// <summary>
        /// Holds GSTNo when CompSettings.ApplicableGSTIndia is set and STNo otherwise, both when
        /// loading and when saving.
        /// </summary>
        public string Gstin
        {
            get => _gstin;
            set => setProperty(ref _gstin, value);
        }

        public string PartyName
        {
            get => _partyName;
            set => setProperty(ref _partyName, value);
        }

        /// <summary>
        /// Multi-line text; saving splits it on CR and LF with empty lines removed and keeps only
        /// the first four lines as Address1 to Address4.
        /// </summary>
        public string Address
        {
            get => _address;
            set => setProperty(ref _address, value);
        }

        public string State
        {
            get => _state;
            set => setProperty(ref _state, value);
        }

        public string ItPan
        {
            get => _itPan;
            set => setProperty(ref _itPan, value);
        }

        public string Mobile
        {
            get => _mobile;
            set => setProperty(ref _mobile, value);
        }

        public string EmailId
        {
            get => _emailId;
            set => setProperty(ref _emailId, value);
        }

        public string DlNo1
        {
            get => _dlNo1;
            set => setProperty(ref _dlNo1, value);
        }

        public string DlNo2
        {
            get => _dlNo2;
            set => setProperty(ref _dlNo2, value);
        }

        public string AadhaarNo
        {
            get => _aadhaarNo;
            set => setProperty(ref _aadhaarNo, value);
        }

        #endregion

        #region Date Wise (DateWise only)

        public string DateWisePartyLabel
        {
            get => _dateWisePartyLabel;
            private set => setProperty(ref _dateWisePartyLabel, value);
        }

        /// <summary>
        /// Also set by the voucher-wise series paths to keep both modes in step;
        /// "&lt;&lt;-ALL-&gt;&gt;" resolves to series code 0.
        /// </summary>
        public string DateWiseSeries
        {
            get => _dateWiseSeries;
            set => setProperty(ref _dateWiseSeries, value);
        }

        public DateTime FromDate
        {
            get => _fromDate;
            set => setProperty(ref _fromDate, value);
        }

        public DateTime ToDate
        {
            get => _toDate;
            set => setProperty(ref _toDate, value);
        }

        private string _dateWiseVchType = "";

        /// <summary>Full display name of the selected voucher type from the date-wise filter.</summary>
        public string DateWiseVchType
        {
            get => _dateWiseVchType;
            set => setProperty(ref _dateWiseVchType, value);
        }

        #endregion

        /// <summary>
        /// DataGrid rows for Date Wise mode.
        /// </summary>
        public ObservableCollection<BillingDetailRow> BillingDetails
        {
            get => _billingDetails;
            set => setProperty(ref _billingDetails, value);
        }

        /// <summary>
        /// Raw voucher rows for date-wise Optional Fields (for per-row save).
        /// </summary>
        public List<InvoiceDTO> DateWiseOFRows => _dateWiseOFRows;

        /// <summary>
        /// Raw voucher rows for date-wise Billing/Shipping (for per-row save).
        /// </summary>
        public List<InvoiceDTO> DateWiseBillingRows => _dateWiseBillingRows;

        /// <summary>
        /// VchConfig for the current series (OF definitions) — used to 
        /// build dynamic DataGrid columns for OF Date Wise mode.
        /// </summary>
        public VchConfigDTO DateWiseOFVchConfig { get; private set; }

        /// <summary>
        /// Fired when OF DataGrid is rebuilt with new columns + rows.
        /// View subscribes to refresh the DataGrid.
        /// </summary>
        public event EventHandler DateWiseOFLoaded;

        /// <summary>
        /// Raised after a date-wise billing load, after ClearBillingGridData, and when the
        /// Billing/Shipping guard in ApplyModeFromRepOptions empties the grid.
        /// </summary>
        public event EventHandler DateWiseBillingLoaded;

        /// <summary>
        /// Empties grid rows and DTO list together, so saveDateWiseBilling then has nothing to pair
        /// or write and returns false.
        /// </summary>
        public void ClearBillingGridData()
        {
            BillingDetails = new ObservableCollection<BillingDetailRow>();
            _dateWiseBillingRows = new List<InvoiceDTO>();
            DateWiseBillingLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Load voucher rows for Date Wise OF mode — dynamic columns built from VchConfig.
        /// </summary>
        public void loadDateWiseOFData()
        {
            // The busy flag is cleared in finally even when something throws; in that case
            // DateWiseOFLoaded is not raised, and if the repository call itself fails,
            // _dateWiseOFRows keeps its previous contents.
            IsBusy = true;
            try
            {
                // Range 1 resolves the name as an account and range 2 as an account group; range 3
                // or a blank name passes code 0.
                long accCode = 0;
                if (_dateWiseAccRange == 1 && !string.IsNullOrEmpty(_dateWiseAccountName))
                    accCode = MasterHelper.masterName2CodeIfExist(_dateWiseAccountName, MasterConstants.ACC_MAST);
                else if (_dateWiseAccRange == 2 && !string.IsNullOrEmpty(_dateWiseAccountName))
                    accCode = MasterHelper.masterName2CodeIfExist(_dateWiseAccountName, MasterConstants.AGRP_MAST);

                IGSTRepository gstrRepo = Controller.Registry.ServiceRegistry.Resolve<IGSTRepository>();

                _dateWiseOFRows = gstrRepo.loadVouchersForDateWiseOF(
                     FromDate, ToDate,
                     _vchTypeInt, _vchSeriesCode, _dateWiseAccRange, accCode);

                // Get VchConfig from the first valid row for column building
                DateWiseOFVchConfig = _dateWiseOFRows
                    .Select(r => r.tmpVchConfig)
                    .FirstOrDefault(c => c?.NoOfFld > 0);

                // Populate optional field values on Vch rows
                var masterService = new MasterService();
                // Each row carries its own config, so values are mapped per row and rows without
                // one are skipped. DateWiseOFVchConfig above takes the first config with at least
                // one field, or null when none has any, in which case buildOFColumnDefs yields
                // only the four fixed columns.
                foreach (var row in _dateWiseOFRows)
                {
                    if (row.tmpVchConfig != null)
                        masterService.UpdateVchOptionalFieldsVals(row.tmpVchConfig, row.VchOtherInfoDetails);
                }

                // The view rebuilds columns and rows on this event, so it has to follow the value
                // mapping above.
                DateWiseOFLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception)
            {
            }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Loads matching vouchers and builds one grid row per voucher in the same order, numbering
        /// Sn from 1. BillingDetails is assigned only at the end, so a failure part-way is
        /// absorbed, the busy flag is still cleared, and the previous grid rows stay in place.
        /// </summary>
        public void loadDateWiseBillingData()
        {
            IsBusy = true;
            try
            {
                long accCode = 0;
                if (_dateWiseAccRange == 1 && !string.IsNullOrEmpty(_dateWiseAccountName))
                    accCode = MasterHelper.masterName2CodeIfExist(_dateWiseAccountName, MasterConstants.ACC_MAST);
                else if (_dateWiseAccRange == 2 && !string.IsNullOrEmpty(_dateWiseAccountName))
                    accCode = MasterHelper.masterName2CodeIfExist(_dateWiseAccountName, MasterConstants.AGRP_MAST);

                IInvoiceRepository invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();
                IMasterServiceRepository masterRepo = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();

                _dateWiseBillingRows = invoiceRepo.loadVouchersForDateWiseBilling(
                    FromDate, ToDate, 
                    _vchTypeInt, _vchSeriesCode, _dateWiseAccRange, accCode);

                var rows = new ObservableCollection<BillingDetailRow>();
                for (int i = 0; i < _dateWiseBillingRows.Count; i++)
                {
                    var inv = _dateWiseBillingRows[i];
                    var bd = inv.BDet;
                    // Non-empty address lines are joined with newlines. Example: Address1 "12 Main
                    // Rd", Address2 "", Address3 "Pune" gives "12 Main Rd\nPune"; saving splits
                    // that back with "Pune" in Address2, since empty lines are not kept.
                    string addr = bd != null
                        ? string.Join("\n", new[] { bd.Address1, bd.Address2, bd.Address3, bd.Address4 }.Where(a => !string.IsNullOrEmpty(a)))
                        : "";
                    string stateName = "";
                    // A state code of 0 or no master repository gives an empty state name.
                    if (bd != null && bd.StateCode > 0 && masterRepo != null)
                    {
                        stateName = masterRepo.getMasterName(bd.StateCode);
                    }

                    // A DateTime.MinValue date shows as blank, and Gstin shows GSTNo or STNo
                    // according to ApplicableGSTIndia.
                    rows.Add(new BillingDetailRow
                    {
                        Sn        = i + 1,
                        Date      = inv.Date == DateTime.MinValue ? (DateTime?)null : inv.Date,
                        VchBillNo = inv.VchNo ?? "",
                        PartyName = bd?.PartyName ?? "",
                        Address   = addr,
                        State     = stateName,
                        Mobile    = bd?.MobileNo ?? "",
                        EmailId   = bd?.Email ?? "",
                        Gstin     = Controller.Constants.CompSettings.ApplicableGSTIndia ? (bd?.GSTNo ?? "") : (bd?.STNo ?? ""),
                        ItPan     = bd?.ITPAN ?? "",
                        AadhaarNo = bd?.AdharNo ?? ""
                    });
                }
                BillingDetails = rows;
                DateWiseBillingLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception) { }
            finally { IsBusy = false; }
        }

        /// <summary>
        /// Returns the four read-only columns S.No., Party, Date and Vch./Bill No., then one
        /// editable column per Optional Field up to the smaller of NoOfFld and OfDet.Count. A
        /// missing config, zero fields or a null OfDet list yields just the four. Example: NoOfFld
        /// 3 with two OfDet entries gives six columns.
        /// </summary>
        public List<GridColDef> buildOFColumnDefs(VchConfigDTO vchConfig)
        {
            var cols = new List<GridColDef>();

            #region Fixed columns
            cols.Add(new GridColDef { Name = "S.No.", Width = 50, IsReadOnly = true });
            cols.Add(new GridColDef { Name = "Party", Width = 160, IsReadOnly = true });
            cols.Add(new GridColDef { Name = "Date", Width = 90, IsReadOnly = true });
            cols.Add(new GridColDef { Name = "Vch./Bill No.", Width = 100, IsReadOnly = true });
            #endregion

            if (vchConfig == null || vchConfig.NoOfFld <= 0 || vchConfig.OfDet == null)
                return cols;

            for (int i = 0; i < vchConfig.NoOfFld && i < vchConfig.OfDet.Count; i++)
            {
                var ofDet = vchConfig.OfDet[i];
                // A field without a name is titled by its 1-based position, so the third one
                // becomes "OF3".
                var col = new GridColDef
                {
                    Name = ofDet.FieldName ?? $"OF{i + 1}",
                    Width = 120,
                    EditorType = "QuaraNex"
                };

                switch (ofDet.OFType)
                {
                    case 5: // Decimal
                        col.BoxType = 1;
                        col.AllowNegative = true;
                        // For type 5 VchSubDetails gives the decimal count; 0 or a negative value
                        // gives 0 decimals.
                        col.MaxDecimal = ofDet.VchSubDetails > 0 ? ofDet.VchSubDetails : 0;
                        col.Alignment = TextAlignment.Right;
                        break;
                    case 6: // Integer
                        col.BoxType = 2;
                        break;
                    case 7: // Date
                        col.BoxType = 6;
                        break;
                    case 1: // Text / With-dropdown
                        // For text fields VchSubDetails == 1 means a plain 30-character box; any
                        // other value makes a list-backed editor whose master and record types
                        // come from getOFRecTypeMastType for the current voucher type and the
                        // field's 1-based index.
                        if (ofDet.VchSubDetails == 1)
                        {
                            col.BoxType = 0;
                            col.MaxChar = 30;
                        }
                        else
                        {
                            col.BoxType = 5; // dropdown editor
                            col.MaxChar = 30;
                            col.HasList = true;
                            col.MaxElmt = 10;
                            col.ShowListAtStartup = true;
                            var masterService = new Controller.Services.MasterService();
                            int typeOfRec = 0;
                            int masterType = 0;
                            int searchInType = 0;
                            masterService.getOFRecTypeMastType(_vchTypeInt, i + 1, ref typeOfRec, ref masterType, ref searchInType);
                            col.MasterType = masterType;
                            col.RecType = typeOfRec;
                        }
                        break;
                    default:
                        col.BoxType = 0;
                        break;
                }

                cols.Add(col);
            }

            return cols;
        }

        /// <summary>
        /// Writes each voucher's Optional Fields separately; rows without a positive code or a
        /// config are skipped and not counted. savedCount counts rows whose save returned false, so
        /// 0 means every attempted row succeeded, including when all were skipped. Example: three
        /// rows with one failure report "1 row(s) could not be saved." and keep the form open. An
        /// empty list returns false with no message.
        /// </summary>
        private bool saveDateWiseOF()
        {
            if (_dateWiseOFRows == null || _dateWiseOFRows.Count == 0)
            {
                return false;
            }

            IGSTRepository gstrRepo = Controller.Registry.ServiceRegistry.Resolve<IGSTRepository>();
            var masterService = new MasterService();
            int savedCount = 0;

            foreach (var bulkRow in _dateWiseOFRows)
            {
                if (bulkRow.tmpVchCode <= 0 || bulkRow.tmpVchConfig == null)
                    continue;

                // Assign optional field values from the row
                if (bulkRow.tmpVchConfig != null)
                {
                    // Maps the grid-edited values on the row's VchOtherInfoDetails through the
                    // row's own config before the per-voucher save.
                    masterService.getVchOptionalFieldsVals(bulkRow.tmpVchConfig, bulkRow.VchOtherInfoDetails);
                    
                    if (!gstrRepo.saveVchOptionalFields(bulkRow.tmpVchCode, bulkRow.VchOtherInfoDetails))
                    {
                        savedCount++;
                    }
                }
            }

            if (savedCount == 0)
            {
                // The form closes only through the popup's callback, after the success message.
                PopupService.Instance.ShowSuccess("Saved", "Optional Fields Updated Successfully.", () => {
                    RequestClose?.Invoke(this, EventArgs.Empty);
                });
                return true;
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg($"{savedCount} row(s) could not be saved.", "Invalid Data !!");
                return false;
            }
        }

        /// <summary>
        /// Save modified rows back via the invoice repository.
        /// Reads the edited DataGrid, maps each row back to the DTO, then persists.
        /// </summary>
        private bool saveDateWiseBilling()
        {
            if (_dateWiseBillingRows == null || _dateWiseBillingRows.Count == 0)
                return false;

            if (BillingDetails == null || BillingDetails.Count == 0)
                return false;

            var masterService = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();

            // Walk the modified grid rows and write back into DTO objects
            for (int i = 0; i < BillingDetails.Count && i < _dateWiseBillingRows.Count; i++)
            {
                // Grid row i is paired with DTO i; if the counts differ only the shorter count is
                // copied, yet the full DTO list is still saved below. Every paired row is
                // rewritten from the grid whether edited or not, while DTO fields the grid lacks,
                // such as the drug licence numbers, keep their loaded values.
                var row = BillingDetails[i];
                var inv = _dateWiseBillingRows[i];

                // Vouchers loaded without billing details get a new record so the grid values have
                // somewhere to go.
                if (inv.BDet == null)
                    inv.BDet = new BillingDetDTO();

                var bd = inv.BDet;
                bd.PartyName = row.PartyName ?? "";

                // Decompose the multi-line Address into the DTO's 4-line structure
                string[] addrLines = (row.Address ?? "")
                    .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                // Same four-line split as saveBillingDetails; lines past the fourth are dropped.
                bd.Address1 = addrLines.Length > 0 ? addrLines[0] : "";
                bd.Address2 = addrLines.Length > 1 ? addrLines[1] : "";
                bd.Address3 = addrLines.Length > 2 ? addrLines[2] : "";
                bd.Address4 = addrLines.Length > 3 ? addrLines[3] : "";

                // State text is trimmed and resolved against STATE_MAST; an empty state or missing
                // repository stores 0.
                bd.StateCode = (!string.IsNullOrEmpty(row.State) && masterService != null)
                    ? masterService.getMasterCode(row.State.Trim(), MasterConstants.STATE_MAST) : 0;

                bd.MobileNo = row.Mobile ?? "";
                bd.Email  = row.EmailId ?? "";
                bd.ITPAN   = row.ItPan ?? "";
                bd.AdharNo = row.AadhaarNo ?? "";

                // Under ApplicableGSTIndia the same text goes into both GSTNo and STNo; otherwise
                // STNo receives it and GSTNo is cleared, the same rule saveBillingDetails follows.
                if (Controller.Constants.CompSettings.ApplicableGSTIndia)
                { bd.GSTNo = row.Gstin ?? ""; bd.STNo = row.Gstin ?? ""; }
                else
                { bd.STNo = row.Gstin ?? ""; bd.GSTNo = ""; }
            }

            // One bulk call saves all vouchers, and its single result decides the popup, so no
            // per-row outcome is reported.
            bool success = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>().saveBulkBillingDet(_dateWiseBillingRows);
            
            if (success)
            {
                PopupService.Instance.ShowSuccess("Saved", "Billing/Shipping Details Updated Successfully.", () => {
                    RequestClose?.Invoke(this, EventArgs.Empty);
                });
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg("Billing/Shipping Details could not be saved.", "Invalid Data !!");
            }

            return success;
        }

        #region Dropdown Options

        /// <summary>
        /// Fills the voucher-type list for the current _updationType, selects its first entry,
        /// caches its code, seeds the date-wise type and loads that type's series, which also
        /// preloads the series' last voucher. An empty type list leaves VchType as it was and the
        /// series list empty.
        /// </summary>
        private void initializeDropdownOptions()
        {
            var vchTypeList = getVoucherTypesForUpdationType();
            VchTypeOptions = new ObservableCollection<string>(vchTypeList);
            VchSeriesOptions = new ObservableCollection<string>();
            
            if (VchTypeOptions.Count > 0)
            {
                VchType = VchTypeOptions[0];
                // Initialize cached VchType code so VM.VchNo setter can find the voucher
                _vchTypeInt = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
                // Keeps the date-wise filter on the same type until extractDateWiseFilterValues
                // overwrites it from the options panel.
                DateWiseVchType = VchType;   // seed date-wise filter with the same default
                loadSeriesForVchType(_vchTypeInt);
            }

            // States come from this fixed list rather than the master; a chosen name still has to
            // exist in STATE_MAST to save a non-zero code.
            StateOptions = new ObservableCollection<string>
            {
                "Select State",
                "Andhra Pradesh", "Arunachal Pradesh", "Assam", "Bihar", 
                "Chhattisgarh", "Goa", "Gujarat", "Haryana", "Himachal Pradesh",
                "Jharkhand", "Karnataka", "Kerala", "Madhya Pradesh", "Maharashtra",
                "Manipur", "Meghalaya", "Mizoram", "Nagaland", "Odisha",
                "Punjab", "Rajasthan", "Sikkim", "Tamil Nadu", "Telangana",
                "Tripura", "Uttar Pradesh", "Uttarakhand", "West Bengal"
            };
        }

        /// <summary>
        /// Return VchType dropdown entries per <see cref="UpdationType"/>.
        /// Order and quotation types follow the company settings;
        /// UpdationType=4 (OF) lists all vouchers in the company.
        /// </summary>
        private List<string> getVoucherTypesForUpdationType()
        {
            // Builds type codes per updation type, then converts each to its full display name,
            // dropping codes with no name; the order of codes is the dropdown order.
            // Order-processing, quotation and production settings add their codes only when
            // enabled, and an updation type outside 1 to 4 yields an empty list.
            var typeInts = new List<int>();

            if (_updationType == 1)  // Billing/Shipping
            {
                typeInts.Add(9);
                typeInts.Add(2);
                typeInts.Add(3);
                typeInts.Add(10);
                if (Controller.Constants.CompSettings.OrderProcessing)
                {
                    typeInts.Add(12);
                    typeInts.Add(13);
                }
                if (Controller.Constants.CompSettings.EnableSaleQuotation)   typeInts.Add(26);
                if (Controller.Constants.CompSettings.EnablePurchaseQuotation) typeInts.Add(27);
                typeInts.Add(11);
                typeInts.Add(4);
            }
            else if (_updationType == 2)  // Settlement
            {
                typeInts.Add(9);
                typeInts.Add(2);
                typeInts.Add(3);
                typeInts.Add(10);
            }
            else if (_updationType == 3)  // SerialNo
            {
                typeInts.Add(9);
                typeInts.Add(2);
                typeInts.Add(3);
                typeInts.Add(10);
                typeInts.Add(5);
                if (Controller.Constants.CompanyConfig.production)
                {
                    typeInts.Add(6);
                    typeInts.Add(7);
                }
                typeInts.Add(8);
                typeInts.Add(11);
                typeInts.Add(4);
            }
            else if (_updationType == 4)  // OF — all vouchers in the company
            {
                // Optional Fields use the company's full list and skip the name conversion below.
                return CommonFnc.getAllVoucherTypesList(false);
            }
            
            var fullNames = new List<string>();
            foreach (int code in typeInts)
            {
                string name = CommonFnc.vchType2FullName(code, 0, false);
                if (!string.IsNullOrEmpty(name)) fullNames.Add(name);
            }
            return fullNames;
        }

        /// <summary>
        /// Replaces VchSeriesOptions with the type's series, selects the first, keeps
        /// DateWiseSeries in step, resolves the series code and, when a last voucher exists,
        /// preloads its code, number and date. A type with no series blanks both series values.
        /// Exceptions are absorbed, leaving whatever was set before the failure.
        /// </summary>
        private void loadSeriesForVchType(int vchType)
        {
            try
            {
                var invoiceService = new Controller.Services.InvoiceService();
                var seriesList = invoiceService.GetSeriesList(vchType);

                VchSeriesOptions.Clear();
                foreach (var series in seriesList)
                {
                    VchSeriesOptions.Add(series);
                }

                // Auto-select first series and load its last voucher
                if (VchSeriesOptions.Count > 0)
                {
                    VchSeries = VchSeriesOptions[0];
                    // Keep date-wise filter series in sync with the voucher-wise dropdown
                    DateWiseSeries = VchSeries;

                    string seriesMasterName = Controller.Helpers.MasterHelper.series2MasterName(vchType, VchSeries);
                    _vchSeriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                        seriesMasterName, MasterConstants.SERIES_MAST);

                    // Load the last voucher number in this series
                    if (_vchSeriesCode != 0)
                    {
                        IInvoiceRepository invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();
                        var lastVch = invoiceRepo.getLastVchInSeriesForBillingUpdate((int)_vchSeriesCode);
                        
                        if (lastVch != null && lastVch.tmpVchCode > 0)
                        {
                            // Pre-populate the VchNo field with the last voucher number
                            _currentVchCode = lastVch.tmpVchCode;
                            _currentVchNo = lastVch.VchNo;
                            VchNo = lastVch.VchNo ?? "";
                            VchDate = lastVch.Date;
                        }
                    }
                }
                else
                {
                    VchSeries = "";
                    DateWiseSeries = "";
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Grid Initialization

        /// <summary>
        /// Thirteen blank rows numbered 1 to 13 fill the grid before any date-wise data;
        /// ClearBillingGridData and the loaders replace the whole collection.
        /// </summary>
        private void initializeGridData()
        {
            // Initialize with 13 empty rows
            BillingDetails = new ObservableCollection<BillingDetailRow>();
            for (int i = 1; i <= 13; i++)
            {
                BillingDetails.Add(new BillingDetailRow { Sn = i });
            }
        }

        #endregion

        // ---------------------------------------------------------------
        // COMMANDS
        // ---------------------------------------------------------------
        public ICommand UpdateAndPrintCommand { get; }
        public ICommand UpdateCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand NavigateUpCommand { get; }
        public ICommand NavigateDownCommand { get; }
        /// <summary>
        /// Raised after a successful date-wise save once its popup callback runs, and by the back
        /// command in every path except page navigation going back.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler OptionalFieldsLoaded;   // fires when OF grid columns are ready
        public event EventHandler RequestFocusVchNo;       // view sets keyboard focus to VchNo TextBox
        public event Action<long,int,long> PrintInvoiceRequested;  // (vchCode, vchType, vchSeriesCode)
        #region Commands

        /// <summary>
        /// Optional Fields are saved for type 4 and Billing/Shipping for every other type. After
        /// the success popup the user is asked to print: Yes raises PrintInvoiceRequested with the
        /// codes as they are when answered, No resets the form for the next voucher through
        /// onNavigateUpClicked. A failed save has already shown its own message.
        /// </summary>
        private void onUpdateAndPrintClicked(object obj)
        {
            if (_updationType == 4)
            {
                if (saveOptionalFields())
                {
                    PopupService.Instance.ShowSuccess("Updated", "Voucher Optional Fields Updated Successfully.", () => {
                        PopupService.Instance.ShowMessage(
                            MessageBoxType.Information, "Print !!",
                            "Do you want to print invoice ?", "Yes", "No",
                            () => { PrintInvoiceRequested?.Invoke(_currentVchCode, _vchTypeInt, _vchSeriesCode); },
                            () => { onNavigateUpClicked(null); });
                    });
                }
            }
            else
            {
                if (saveBillingDetails())
                {
                    PopupService.Instance.ShowSuccess("Updated", "Billing/Shipping Details Updated Successfully.", () => {
                        PopupService.Instance.ShowMessage(
                            MessageBoxType.Information, "Print !!",
                            "Do you want to Print Invoice ?", "Yes", "No",
                            () => { PrintInvoiceRequested?.Invoke(_currentVchCode, _vchTypeInt, _vchSeriesCode); },
                            () => { onNavigateUpClicked(null); });
                    });
                }
            }
        }

        /// <summary>
        /// Same routing as Update and Print, but onNavigateUpClicked is called straight after
        /// ShowSuccess instead of from a popup callback.
        /// </summary>
        private void onUpdateClicked(object obj)
        {
            if (_updationType == 4)
            {
                if (saveOptionalFields())
                {
                    PopupService.Instance.ShowSuccess("Updated", "Voucher Optional Fields Updated Successfully.", null);
                    onNavigateUpClicked(null);
                }
            }
            else
            {
                if (saveBillingDetails())
                {
                    PopupService.Instance.ShowSuccess("Updated", "Billing/Shipping Details Updated Successfully.", null);
                    onNavigateUpClicked(null);
                }
            }
        }

        /// <summary>
        /// Needs a resolved voucher. Order matters: grid values go into _vchOtherInfoDetails first,
        /// then getVchOptionalFieldsVals maps them through _currentVchConfig from the confirmed
        /// series, and only then does the repository store them for _currentVchCode.
        /// </summary>
        private bool saveOptionalFields()
        {
            if (_currentVchCode <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Please load a voucher first.", "Invalid Data !!");
                return false;
            }

            // Dynamic OF columns store per-row values in the OFs array — sync back first.
            if (OptionalFieldsVM != null)
                OptionalFieldsVM.saveValuesToVchOtherInfo(_vchOtherInfoDetails);

            // Copy values from DTOs into OFs array
            var masterService = new Controller.Services.MasterService();
            masterService.getVchOptionalFieldsVals(_currentVchConfig, _vchOtherInfoDetails);

            IGSTRepository gstrRepo = Controller.Registry.ServiceRegistry.Resolve<IGSTRepository>();
            bool success = gstrRepo.saveVchOptionalFields(_currentVchCode, _vchOtherInfoDetails);

            if (!success)
            {
                PopupService.Instance.FieldInvalidMsg("Voucher Optional Fields not Updated.", "Can't Update !!");
            }
            return success;
        }

        /// <summary>
        /// Builds a fresh record from the form fields rather than editing the loaded one, then
        /// copies back the fields the form does not show. Example: address "A\r\nB" splits on CR
        /// and LF with empty entries dropped into ["A","B"], giving Address1 "A", Address2 "B" and
        /// the rest empty; a fifth line would be lost.
        /// </summary>
        private bool saveBillingDetails()
        {
            if (_currentVchCode <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Please load a voucher first.", "Invalid Data !!");
                return false;
            }

            // Build BillingDetDTO from view fields
            string[] addrLines = (Address ?? "")
                .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

            var bd = new BillingDetDTO
            {
                PartyName      = PartyName ?? "",
                Address1       = addrLines.Length > 0 ? addrLines[0] : "",
                Address2       = addrLines.Length > 1 ? addrLines[1] : "",
                Address3       = addrLines.Length > 2 ? addrLines[2] : "",
                Address4       = addrLines.Length > 3 ? addrLines[3] : "",
                Email          = EmailId ?? "",
                MobileNo       = Mobile ?? "",
                DrugLicenceNo1 = DlNo1 ?? "",
                DrugLicenceNo2 = DlNo2 ?? "",
                ITPAN          = ItPan ?? "",
                AdharNo        = AadhaarNo ?? ""
            };

            if (Controller.Constants.CompSettings.ApplicableGSTIndia)
            {
                bd.GSTNo = Gstin ?? "";
                bd.STNo  = Gstin ?? "";
            }
            else
            {
                bd.STNo  = Gstin ?? "";
                bd.GSTNo = "";
            }

            // State
            var masterService = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();
            // A blank or whitespace-only state, or the "Select State" placeholder, stores state
            // code 0.
            bd.StateCode = (!string.IsNullOrWhiteSpace(State) && State != "Select State" && masterService != null)
                ? masterService.getMasterCode(State.Trim(), MasterConstants.STATE_MAST) : 0;

            // Preserve hidden fields that were loaded from DB
            if (_currentBillingDet != null)
            {
                // When no billing record was loaded for the voucher, these hidden fields keep the
                // new DTO's defaults.
                bd.CSTNo        = _currentBillingDet.CSTNo ?? "";
                bd.TypeOfDealer = _currentBillingDet.TypeOfDealer;
                bd.FSSAINo      = _currentBillingDet.FSSAINo ?? "";
                bd.UdyamNo      = _currentBillingDet.UdyamNo ?? "";
                bd.MSMEType     = _currentBillingDet.MSMEType;
            }

            IInvoiceRepository invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();
            bool success = invoiceRepo.saveBillingDet(_currentVchCode, bd);

            if (!success)
            {
                PopupService.Instance.FieldInvalidMsg("Billing/Shipping Details not Updated.", "Can't Update !!");
            }
            return success;
        }

        /// <summary>
        /// Only date-wise Optional Fields (type 4) and date-wise Billing/Shipping (type 1) save
        /// here; every other combination does nothing, and the save methods show their own success
        /// or failure popups.
        /// </summary>
        private void onSaveClicked(object obj)
        {
            if (_formType == SettlementBillingFormType.DateWise && _updationType == 4)
            {
                saveDateWiseOF();
            }
            else if (_formType == SettlementBillingFormType.DateWise && _updationType == 1)
            {
                saveDateWiseBilling();
            }
        }

        /// <summary>
        /// Unlocks the header and clears the detail panels and billing inputs, but keeps VchNo and
        /// the cached voucher code and number, so the user can edit the number or press Down again;
        /// the view is asked to refocus VchNo.
        /// </summary>
        private void onNavigateUpClicked(object obj)
        {
            // Unlock and reset all header + OF/Billing fields on Up arrow
            HeaderLocked = false;
            ShowVchWiseOFDetails = false;
            ShowVchWiseBilling = false;
            clearBillingFields();
            _currentBillingDet = null;
            RequestFocusVchNo?.Invoke(this, EventArgs.Empty);  // view moves keyboard focus back to VchNo
        }

        /// <summary>
        /// Down-arrow handler — resolves the voucher from the current header fields
        /// (voucher type, series, voucher number).  Called by the view when the user
        /// presses Down arrow while in Voucher-Wise mode.
        /// Does NOT re-navigate series (OnVchSeriesConfirmed) — only looks up the VchNo.
        /// </summary>
        private void onNavigateDownClicked(object obj)
        {
            // 1. Resolve voucher type from the selected name → cache code
            int vchTypeCode = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
            // Names that don't resolve keep the cached codes, so the lookup then uses the type and
            // series last resolved.
            if (vchTypeCode > 0) _vchTypeInt = vchTypeCode;

            // 2. Resolve the series master code from the selected series name → cache code
            if (!string.IsNullOrEmpty(VchSeries))
            {
                long seriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                    Controller.Helpers.MasterHelper.series2MasterName(_vchTypeInt, VchSeries), MasterConstants.SERIES_MAST);
                if (seriesCode > 0) _vchSeriesCode = seriesCode;
            }

            // 3. Clear any previously-selected voucher
            if (!HeaderLocked) _currentVchCode = 0;

            // 4. Only look up the voucher if we have a valid series
            if (_vchSeriesCode <= 0)
                return;   // No series selected — nothing to do

            // 5. Validate VchNo is not blank
            if (string.IsNullOrWhiteSpace(VchNo))
            {
                // A blank number shows a message and returns focus; _currentVchCode is already 0
                // here unless the header was locked.
                PopupService.Instance.FieldInvalidMsg("Voucher No. is Blank.", "Invalid Input !!");
                RequestFocusVchNo?.Invoke(this, EventArgs.Empty);
                return;
            }

            // 6. Only resolve if VchNo is the same as what was already loaded/selected
            if (_currentVchNo != VchNo?.Trim()) return;

            // 7. Skip if the header is already locked
            if (HeaderLocked) return;

            // 8. Resolve voucher code from DB
            try
            {
                // Steps 6 and 7 mean the database is queried only when the typed number equals the
                // one set by OnVchNoConfirmed, a series preload or a previous lookup, and the
                // header is unlocked; otherwise nothing loads. The lookup receives the current
                // VchDate and then replaces it with the voucher's stored date.
                var result = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>().lookupVchByVchNo(
                    VchNo, _vchTypeInt, _vchSeriesCode, VchDate);
                // With no voucher found the cached code stays 0, so the saves refuse with "Please
                // load a voucher first."
                if (result == null) { PopupService.Instance.FieldInvalidMsg("No voucher found.", "Invalid Voucher Details !"); return; }

                _currentVchCode = result.Value.Item1;
                VchDate = result.Value.Item2;
                _currentVchNo = VchNo;
            }
            catch (Exception)
            {
                // A failing lookup returns without loading details or locking the header.
                return;
            }

            // 9. Load OF details / billing details based on current mode
            loadCurrentVoucherDetails();
        }

        /// <summary>
        /// Load OF / Billing data for the currently resolved voucher header.
        /// Called by onNavigateDownClicked after VchNo has been resolved.
        /// </summary>
        private void loadCurrentVoucherDetails()
        {
            // Type 4 loads Optional Fields and type 1 loads billing details; types 2 and 3 load
            // nothing yet still lock the header. The lock is set only when no exception occurs, so
            // a failed load leaves the header editable.
            try
            {
                if (_updationType == 4)
                {
                    IGSTRepository gstrRepo = Controller.Registry.ServiceRegistry.Resolve<IGSTRepository>();
                    // The stored container replaces the one saveOptionalFields later writes, so
                    // that save starts from these values plus the user's edits.
                    _vchOtherInfoDetails = gstrRepo.loadVchOtherInfoWithOF(_currentVchCode);

                    // Populate optional field values onto the DTO
                    var masterService = new Controller.Services.MasterService();
                    // Depends on _currentVchConfig from OnVchSeriesConfirmed; when it is null the
                    // grid setup below is skipped.
                    masterService.UpdateVchOptionalFieldsVals(_currentVchConfig, _vchOtherInfoDetails);

                    // Setup optional field grids/labels from VchConfig
                    if (OptionalFieldsVM != null && _currentVchConfig != null)
                    {
                        OptionalFieldsVM.setupFieldsFromVchConfig(_currentVchConfig, _vchOtherInfoDetails, 
                            _vchTypeInt, _vchSeriesCode);
                    }

                    // OptionalFieldsLoaded is raised only after the grid setup so the view sees
                    // the columns ready.
                    ShowVchWiseOFDetails = true;
                    OptionalFieldsLoaded?.Invoke(this, EventArgs.Empty);
                }
                else if (_updationType == 1)
                {
                    IInvoiceRepository invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();
                    IMasterServiceRepository masterRepo = Controller.Registry.ServiceRegistry.Resolve<IMasterServiceRepository>();

                    _currentBillingDet = invoiceRepo.loadBillingDet(_currentVchCode);

                    if (_currentBillingDet != null)
                    {
                        // Mirrors saveBillingDetails: GSTNo or STNo by setting, address lines
                        // joined with newlines, state code shown by its master name. A voucher
                        // without a billing record shows blank fields and leaves
                        // _currentBillingDet null.
                        Gstin     = Controller.Constants.CompSettings.ApplicableGSTIndia ? (_currentBillingDet.GSTNo ?? "") : (_currentBillingDet.STNo ?? "");
                        PartyName = _currentBillingDet.PartyName ?? "";
                        Address   = string.Join("\n",
                            new[] { _currentBillingDet.Address1, _currentBillingDet.Address2,
                                    _currentBillingDet.Address3, _currentBillingDet.Address4 }
                            .Where(a => !string.IsNullOrEmpty(a)));
                        State     = (_currentBillingDet.StateCode > 0 && masterRepo != null)
                            ? masterRepo.getMasterName(_currentBillingDet.StateCode) : "";
                        ItPan     = _currentBillingDet.ITPAN ?? "";
                        Mobile    = _currentBillingDet.MobileNo ?? "";
                        EmailId   = _currentBillingDet.Email ?? "";
                        DlNo1     = _currentBillingDet.DrugLicenceNo1 ?? "";
                        DlNo2     = _currentBillingDet.DrugLicenceNo2 ?? "";
                        AadhaarNo = _currentBillingDet.AdharNo ?? "";
                    }
                    else
                    {
                        clearBillingFields();
                    }

                    // The billing panel opens even when the voucher had no billing record, so
                    // details can be entered from blank.
                    ShowVchWiseBilling = true;
                }

                // Lock the header so the user cannot change VType/Series/VchNo until Up arrow
                HeaderLocked = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets every visible billing input to an empty string rather than null; _currentBillingDet
        /// is left for callers to reset.
        /// </summary>
        private void clearBillingFields()
        {
            Gstin = "";
            PartyName = "";
            Address = "";
            State = "";
            ItPan = "";
            Mobile = "";
            EmailId = "";
            DlNo1 = "";
            DlNo2 = "";
            AadhaarNo = "";
        }

        #endregion

        #region Navigation & Lookup Logic (called by View event handlers)

        /// <summary>
        /// Called by the view when the user selects a Voucher Type from the dropdown.
        /// Updates cached code, resets series-dependent fields, reloads the series list.
        /// </summary>
        public void OnVchTypeSelected(string selectedDisplayName)
        {
            // The new code is cached before loadSeriesForVchType uses it. That call preselects the
            // first series and preloads its last voucher, but the lines after it zero the series
            // code and blank VchNo again, so a number reappears only when OnVchSeriesConfirmed
            // runs for a series other than the last one it handled.
            if (string.IsNullOrEmpty(selectedDisplayName)) return;

            // Update the cached int code
            #region UPDATE CACHED VCH TYPE CODE
            _vchTypeInt = Controller.Helpers.CommonFnc.fullName2VchType(selectedDisplayName);
            #endregion

            // Keep date-wise filter type in sync with the voucher-wise dropdown
            DateWiseVchType = selectedDisplayName;

            // Reload series list for the newly-selected type
            #region RELOAD SERIES
            loadSeriesForVchType(_vchTypeInt);
            #endregion

            // Reset series code (type changed → series no longer valid)
            _vchSeriesCode = 0;

            // Clear the voucher number and optional fields since they correspond to the old series
            #region CLEAR FIELDS
            _currentVchCode = 0;
            // With the config cleared, Optional Fields cannot be loaded or saved for the new type
            // until a series is confirmed.
            _currentVchConfig = null;
            VchNo = "";
            HeaderLocked = false;
            ShowVchWiseOFDetails = false;
            ShowVchWiseBilling = false;
            OptionalFieldsVM?.clearRows();
            clearBillingFields();
            _currentBillingDet = null;
            #endregion
        }

        /// <summary>
        /// Reset the cached series code.  Called by the view's SeriesCombo_DropDownOpened
        /// so that fresh VchConfig + last-VchNo data is loaded on the next confirmation,
        /// even when navigating back to the same series.
        /// </summary>
        public void ResetVchSeriesState()
        {
            // Only the current code is zeroed and _oldVchSeriesCode is kept; the voucher lookup
            // paths re-resolve the code from the series name before use.
            _vchSeriesCode = 0;
        }

        /// <summary>
        /// Called by the view when the user confirms a Voucher Series selection (Tab/Enter/LostFocus).
        /// Resolves series code and loads series-specific settings per UpdationType.
        /// </summary>
        public bool OnVchSeriesConfirmed(string seriesName)
        {
            // An empty name fails at once. A name that does not resolve to a code returns true
            // with nothing loaded, since every step below needs a code.
            if (string.IsNullOrEmpty(seriesName)) return false;

            bool isValid = true; // Track if confirmation should proceed
            try
            {
                #region RESOLVE SERIES CODE
                long seriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                    Controller.Helpers.MasterHelper.series2MasterName(_vchTypeInt, seriesName),
                    MasterConstants.SERIES_MAST);
                _vchSeriesCode = seriesCode;
                DateWiseSeries = seriesName;  // keep date-wise filter in sync with voucher-wise series
                #endregion

                if (_vchSeriesCode != 0)
                {
                    #region LOAD SERIES-SPECIFIC SETTINGS BY UPDATIONTYPE
                    var vchCfgService = new Controller.Services.VchConfigService();
                    // The config is cached for Optional Fields use even when the series fails the
                    // checks below.
                    var vchCfg = vchCfgService.Load(_vchSeriesCode);
                    _currentVchConfig = vchCfg;

                    // Load POS settings if needed
                    if (vchCfg != null && vchCfg.PosBilling)
                    {
                        var posService = new Controller.Services.VchSeriesConfigService();
                        _currentPOSVchConfig = posService.loadPOSVchConfig(_vchSeriesCode);
                    }
                    #endregion

                    #region VALIDATE SERIES SETTINGS BY UPDATIONTYPE
                    // Each updation type checks its own setting: Settlement accepts the series'
                    // settlement flag or, for POS series, the POS config's flag; Billing/Shipping
                    // needs SeperateBillingDetails; Optional Fields need at least one field;
                    // Serial No. (3) has no check. A failed check shows a message and skips the
                    // last-voucher step.
                    if (_updationType == 2)  // Settlement
                    {
                        // For settlement, check if either regular settlement or POS settlement is enabled
                        bool isSettlementAllowed = (vchCfg != null && vchCfg.AllowSettlementDet)
                            || (vchCfg != null && vchCfg.PosBilling && _currentPOSVchConfig != null && _currentPOSVchConfig.AllowSettlement);
                        
                        if (!isSettlementAllowed)
                        {
                            PopupService.Instance.FieldInvalidMsg("Settlement is not Enabled in this Series.", "Cant Proceed !!");
                            isValid = false;
                        }
                    }
                    else if (_updationType == 1)  // Billing/Shipping
                    {
                        if (vchCfg == null || !vchCfg.SeperateBillingDetails)
                        {
                            PopupService.Instance.FieldInvalidMsg("Billing/Shipping Details is not Enabled in this Series.", "Cant Proceed !!");
                            isValid = false;
                        }
                    }
                    else if (_updationType == 4)  // Optional Fields
                    {
                        if (vchCfg == null || vchCfg.NoOfFld == 0)
                        {
                            PopupService.Instance.FieldInvalidMsg("Voucher Optional Fields is not Enabled in this Series.", "Cant Proceed !!");
                            isValid = false;
                        }
                        else if (OptionalFieldsVM != null)
                        {
                            // Setup dynamic OF columns for this series
                            var vchOtherInfo = new VchOtherInfoDTO();
                            // Columns are set up from the series config with an empty value
                            // container, before any voucher is loaded.
                            OptionalFieldsVM.setupFieldsFromVchConfig(vchCfg, vchOtherInfo, _vchTypeInt, _vchSeriesCode);
                        }
                    }
                    #endregion

                    #region LOAD LAST VOUCHER NUMBER
                    if (isValid)
                    {
                        IInvoiceRepository invoiceRepo = Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>();
                        var lastVch = invoiceRepo.getLastVchInSeriesForBillingUpdate((int)_vchSeriesCode);

                        // The header is overwritten only when the series differs from the previous
                        // confirmation, so re-confirming the same series keeps a number the user
                        // typed. Example: confirming a series with code 5 loads its last voucher,
                        // confirming 5 again leaves VchNo alone, and then confirming code 8
                        // replaces it.
                        if (lastVch != null && lastVch.tmpVchCode > 0)
                        {
                            // Update header fields from the last voucher
                            if (_oldVchSeriesCode != _vchSeriesCode)
                            {
                                // Reset UI state only when switching series
                                #region RESET UI STATE
                                ShowVchWiseOFDetails = false;
                                ShowVchWiseBilling = false;
                                HeaderLocked = false;

                                _currentVchCode = lastVch.tmpVchCode;
                                _currentVchNo = lastVch.VchNo;
                                VchNo = lastVch.VchNo ?? "";
                                VchDate = lastVch.Date;
                                #endregion
                            }

                        }
                        else
                        {
                            // An empty series is reported and fails the confirmation, yet it is
                            // still remembered as the last series handled.
                            isValid = false;
                            PopupService.Instance.FieldInvalidMsg("No voucher found in this series.",
                                "Modify Voucher !");
                        }

                        _oldVchSeriesCode = _vchSeriesCode;
                    }
                    #endregion
                }

                return isValid;
            }
            catch
            {
                // Any exception counts as a failed confirmation.
                return false;
            }
        }

        /// <summary>
        /// Called by the view when the user confirms a Voucher Number.
        /// Validates the voucher number within the selected series and loads the voucher code.
        /// </summary>
        public bool OnVchNoConfirmed(string vchNo)
        {
            // Blank input fails without a message. Type and series codes are re-resolved from the
            // current dropdown text first, keeping cached ones when a name does not resolve. A hit
            // caches the voucher code, number and date for onNavigateDownClicked; a miss shows
            // "Invalid Voucher No." and leaves the previous cache untouched.
            if (string.IsNullOrEmpty(vchNo?.Trim())) return false;

            // Resolve cached type + series codes from current display values
            int vchTypeCode = Controller.Helpers.CommonFnc.fullName2VchType(VchType);
            if (vchTypeCode > 0) _vchTypeInt = vchTypeCode;

            if (!string.IsNullOrEmpty(VchSeries))
            {
                long seriesCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(
                    Controller.Helpers.MasterHelper.series2MasterName(_vchTypeInt, VchSeries), MasterConstants.SERIES_MAST);
                if (seriesCode > 0) _vchSeriesCode = seriesCode;
            }
            try
            {
                // Only the entry date and voucher code are kept from this call; the other outputs
                // are discarded.
                if (Controller.Registry.ServiceRegistry.Resolve<IInvoiceRepository>().vchNoExistInSeries(_vchSeriesCode, vchNo, out DateTime entryDate, out long vchCode, out long _, 0, 0, out int _))
                {
                    _currentVchCode = vchCode;
                    _currentVchNo = vchNo;
                    VchDate = entryDate;

                    return true;
                }
                else
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid Voucher No.", "Invalid Data !!");
                
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Load voucher header details into view-model fields for the given voucher code.
        /// </summary>
        private void loadVoucherHeader(long vchCode)
        {
            // Reads the voucher's main record and, when found, caches its code and number and
            // shows its number and date; the stored number passes through
            // ConvertHelper.Index2Actual with 25 first, and a null date shows as
            // DateTime.MinValue. A missing record or an exception changes nothing.
            try
            {
                IVchListingRepository vchListRepo = Controller.Registry.ServiceRegistry.Resolve<IVchListingRepository>();
                Domain.Entities.Tran1Entity tran1 = vchListRepo.getTran1ByVchCode((int)vchCode);

                if (tran1 == null) return;

                _currentVchCode = vchCode;
                _currentVchNo = Controller.Helpers.ConvertHelper.Index2Actual(tran1.VchNo ?? "", 25);
                VchNo = _currentVchNo;
                VchDate = tran1.Date ?? DateTime.MinValue;
            }
            catch (Exception)
            {
            }
        }

        // ---------------------------------------------------------------
        // BACK BUTTON
        // ---------------------------------------------------------------
        private void backCmdExecute(object obj)
        {
            // With a DependencyObject from the view it tries page navigation first and returns
            // after going back; otherwise it closes the hosting window. RequestClose is raised in
            // every path except going back, including when obj is not a DependencyObject.
            if (obj is DependencyObject depObj)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                var window = Window.GetWindow(depObj);
                if (window != null)
                {
                    window.Close();
                }
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ---------------------------------------------------------------
        // INotifyPropertyChanged — manual implementation
        // ---------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name when called from a property; derived properties such as
        /// ShowVchWiseButtons are passed by name.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// object.Equals handles null, so equal strings or a repeated null count as unchanged; the
        /// returned flag lets the UpdationType and FormType setters run their side effects only on
        /// a real change.
        /// </summary>
        protected bool setProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
