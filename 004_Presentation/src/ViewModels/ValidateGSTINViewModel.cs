/*
 * Backs a WPF screen that loads party GSTIN records through the GST repository, filters them into
 * a grid and sends the chosen GSTINs to a validation service in bulk. A load clears and refills
 * two lists in step: the grid rows in GSTINDataItems and their source records in _gstinDetCol. The
 * validation pass later reads both by the same index, so the two lists must stay aligned.
 * Validation runs the service on a background thread and marshals its progress messages back to
 * the UI thread. It then shows one result popup and reloads the grid. Checkbox and dropdown
 * setters update the enable flags and can offer a reload, and the view calls the public confirm
 * hooks and raises the progress-bar events through its handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo so that bound controls can show messages for missing dropdown
    /// choices, as well as raising change notifications for every settable property.
    /// </summary>
    public class ValidateGSTINViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly IGSTRepository _gstRepository;
        /// <summary>
        /// Created directly here, while the two repositories come from ServiceRegistry.
        /// </summary>
        private readonly GSTINValidationService _gstinValidationService;
        private readonly IMasterServiceRepository _masterServiceRepository;

        // Raw data collections
        private List<GeneralDTO> _partyGSTINDataCol;
        /// <summary>
        /// Holds the source record behind each grid row, at the same index as GSTINDataItems.
        /// validateGSTINOnline reads _gstinDetCol[i] for grid row i, so rows must always be added
        /// to and cleared from both lists together.
        /// </summary>
        private List<GeneralDTO> _gstinDetCol;

        // State flags
        private bool _processing;
        /// <summary>
        /// When true, Escape may prompt to quit. The load and validate paths set it to false while
        /// they run, and enableAllControls and executeCancel set it back to true.
        /// </summary>
        private bool _quit;

        // UI Properties
        private bool accountMaster;
        private bool billingDetails;
        private string selectedOption;
        private string selectedGroup;
        private bool includeBlankGSTIN;
        private bool updateTypeDealer;
        private string showGSTIN;
        private bool reValidateInvalid;
        private int recordCount;
        private bool selectAll;
        private bool reValidateInvalidInactiveGSTIN;
        private string source;
        private bool isLoading;
        private string statusMessage;
        private int progressValue;
        private bool isSelectGroupEnabled;
        private bool isIncludeBlankGSTINEnabled;
        private bool isReValidateInvalidInactiveGSTINEnabled;
        private bool isLoadDataEnabled;
        private bool isValidateOnlineEnabled;
        private bool isSelectAllEnabled;

        /// <summary>
        /// Records the ShowGSTIN value used by the most recent load. OnShowGSTINConfirmed compares
        /// against it so that reselecting the same filter does not prompt for a reload.
        /// </summary>
        private string _lastLoadedShowGSTIN = "";
        /// <summary>
        /// Stays false while initializeDefaults drives the setters, so their change handlers cannot
        /// offer a reload while the screen is being set up.
        /// </summary>
        private bool formLoaded;

        public event PropertyChangedEventHandler PropertyChanged;

        // TopMenu for glass bar design
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// The view handles these events to run and finish its progress indicator. The load paths
        /// pass a five-second estimate when they raise the start event.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// These exact strings are compared literally in the change handlers, the load filter,
        /// str2IntOption and the error indexer. Renaming an entry means updating each of those
        /// comparisons.
        /// </summary>
        public ObservableCollection<string> SelectOptions { get; set; }
        public ObservableCollection<string> ShowGSTINOptions { get; set; }

        // Grid data collection
        public ObservableCollection<GSTINDataItem> GSTINDataItems { get; set; }

        #region Properties

        /// <summary>
        /// Raises its change handler only on a real change, so assigning the same value neither
        /// toggles the enable flags nor prompts for a reload.
        /// </summary>
        public bool AccountMaster
        {
            get => accountMaster;
            set
            {
                if (accountMaster != value)
                {
                    accountMaster = value;
                    onPropertyChanged();
                    onAccountMasterChanged();
                }
            }
        }

        public bool BillingDetails
        {
            get => billingDetails;
            set
            {
                if (billingDetails != value)
                {
                    billingDetails = value;
                    onPropertyChanged();
                    onBillingDetailsChanged();
                }
            }
        }

        /// <summary>
        /// onSelectedOptionChanged enables or clears the group picker but never offers a reload.
        /// The view calls OnSelectOptionConfirmed for that.
        /// </summary>
        public string SelectedOption
        {
            get => selectedOption;
            set
            {
                if (selectedOption != value)
                {
                    selectedOption = value;
                    onPropertyChanged();
                    onSelectedOptionChanged();
                }
            }
        }

        /// <summary>
        /// Has no equality check, so it raises a notification even when assigned the same value, as
        /// happens when handlers reset it to an empty string.
        /// </summary>
        public string SelectedGroup
        {
            get => selectedGroup;
            set
            {
                selectedGroup = value;
                onPropertyChanged();
            }
        }

        public bool IncludeBlankGSTIN
        {
            get => includeBlankGSTIN;
            set
            {
                if (includeBlankGSTIN != value)
                {
                    includeBlankGSTIN = value;
                    onPropertyChanged();
                    onIncludeBlankGSTINChanged();
                }
            }
        }

        public bool UpdateTypeDealer
        {
            get => updateTypeDealer;
            set
            {
                updateTypeDealer = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Captures the previous value before overwriting it and hands it to onShowGSTINChanged.
        /// </summary>
        public string ShowGSTIN
        {
            get => showGSTIN;
            set
            {
                if (showGSTIN != value)
                {
                    var oldValue = showGSTIN;
                    showGSTIN = value;
                    onPropertyChanged();
                    onShowGSTINChanged(oldValue);
                }
            }
        }

        public bool ReValidateInvalid
        {
            get => reValidateInvalid;
            set
            {
                reValidateInvalid = value;
                onPropertyChanged();
            }
        }

        public int RecordCount
        {
            get => recordCount;
            set
            {
                recordCount = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Pushes the new value onto every loaded row. loadGSTINDataAsync also seeds each new row's
        /// IsSelected from this flag. The null check is needed because initializeDefaults assigns
        /// this property before the constructor creates GSTINDataItems.
        /// </summary>
        public bool SelectAll
        {
            get => selectAll;
            set
            {
                selectAll = value;
                onPropertyChanged();
                if (GSTINDataItems != null)
                {
                    foreach (var item in GSTINDataItems)
                    {
                        item.IsSelected = value;
                    }
                }
            }
        }

        public bool ReValidateInvalidInactiveGSTIN
        {
            get => reValidateInvalidInactiveGSTIN;
            set
            {
                reValidateInvalidInactiveGSTIN = value;
                onPropertyChanged();
            }
        }

        public string Source
        {
            get => source;
            set
            {
                source = value;
                onPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                onPropertyChanged();
            }
        }

        public string StatusMessage
        {
            get => statusMessage;
            set
            {
                statusMessage = value;
                onPropertyChanged();
            }
        }

        public int ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                onPropertyChanged();
            }
        }

        public bool IsSelectGroupEnabled
        {
            get => isSelectGroupEnabled;
            set
            {
                isSelectGroupEnabled = value;
                onPropertyChanged();
            }
        }

        public bool IsIncludeBlankGSTINEnabled
        {
            get => isIncludeBlankGSTINEnabled;
            set
            {
                isIncludeBlankGSTINEnabled = value;
                onPropertyChanged();
            }
        }

        public bool IsReValidateInvalidInactiveGSTINEnabled
        {
            get => isReValidateInvalidInactiveGSTINEnabled;
            set
            {
                isReValidateInvalidInactiveGSTINEnabled = value;
                onPropertyChanged();
            }
        }

        public bool IsLoadDataEnabled
        {
            get => isLoadDataEnabled;
            set
            {
                isLoadDataEnabled = value;
                onPropertyChanged();
            }
        }

        public bool IsValidateOnlineEnabled
        {
            get => isValidateOnlineEnabled;
            set
            {
                isValidateOnlineEnabled = value;
                onPropertyChanged();
            }
        }

        public bool IsSelectAllEnabled
        {
            get => isSelectAllEnabled;
            set
            {
                isSelectAllEnabled = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// True only when both sources are chosen. The property has no setter, so
        /// onAccountMasterChanged and onBillingDetailsChanged raise its change notification by
        /// name.
        /// </summary>
        public bool IsSourceColumnVisible => AccountMaster && BillingDetails;

        #endregion

        #region Commands

        public ICommand LoadDataCommand { get; }
        public ICommand ValidateOnlineCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand QuitCommand { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// GSTINDataItems is created last, so every setter and handler reached from
        /// initializeDefaults sees it as null and has to test for that. initializeDropdowns must
        /// run before initializeDefaults, which reads SelectOptions[0].
        /// </summary>
        public ValidateGSTINViewModel()
        {
            _gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            _masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>();
            _gstinValidationService = new GSTINValidationService();

            _partyGSTINDataCol = new List<GeneralDTO>();
            _gstinDetCol = new List<GeneralDTO>();

            // Initialize TopMenu for glass bar design
            initializeTopMenu();

            initializeDropdowns();
            initializeDefaults();


            // Only load and validate have CanExecute checks, and these read the enable flags kept
            // by disableAllControls and enableAllControls.
            LoadDataCommand = new RelayCommand(executeLoadData, canExecuteLoadData);
            ValidateOnlineCommand = new RelayCommand(executeValidateOnline, canExecuteValidateOnline);
            CancelCommand = new RelayCommand(executeCancel);
            QuitCommand = new RelayCommand(executeQuit);

            GSTINDataItems = new ObservableCollection<GSTINDataItem>();
        }

        /// <summary>
        /// Builds a single top-bar entry whose back button runs executeBackCommand.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Validate GSTIN Online",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }


        private void initializeDropdowns()
        {
            SelectOptions = new ObservableCollection<string>
            {
                "All",
                "Sundry Debtors",
                "Sundry Creditors",
                "Selected Group"
            };

            ShowGSTINOptions = new ObservableCollection<string>
            {
                "All",
                "Only Invalid",
                "Only Inactive",
                "Only Not Validated"
            };
        }

        /// <summary>
        /// Each assignment goes through its property setter, so change handlers fire here. Setting
        /// AccountMaster to true runs onAccountMasterChanged, and setting ShowGSTIN runs
        /// onShowGSTINChanged, which turns off the re-validate option. Reload prompts are held back
        /// only by formLoaded and the null grid.
        /// </summary>
        private void initializeDefaults()
        {
            _processing = true;
            _quit = true;
            formLoaded = false;

            AccountMaster = true;
            BillingDetails = false;
            IncludeBlankGSTIN = false;
            UpdateTypeDealer = true;
            ReValidateInvalid = false;
            ReValidateInvalidInactiveGSTIN = false;
            SelectAll = false;
            RecordCount = 0;
            IsLoading = false;
            ProgressValue = 0;
            StatusMessage = "";

            // Selects the first entry, "All", so no group code is used until the user chooses
            // otherwise.
            SelectedOption = SelectOptions.Count > 0 ? SelectOptions[0] : string.Empty;
            // Leaves the filter empty, so the error indexer reports the Show GSTIN message until a
            // choice is made. In the meantime str2IntOption treats the empty value as "All" (2).
            ShowGSTIN = "";

            IsSelectGroupEnabled = false;
            IsIncludeBlankGSTINEnabled = true;
            IsReValidateInvalidInactiveGSTINEnabled = false;
            IsSelectAllEnabled = false;
            IsLoadDataEnabled = true;
            IsValidateOnlineEnabled = false;

            // Enable property change notifications AFTER all defaults are set
            formLoaded = true;
        }
        #endregion

        #region Command Handlers

        /// <summary>
        /// Disables the buttons, blocks the UI and starts the progress indicator before awaiting
        /// the load, then undoes all three. The catch block repeats the same cleanup, so a failed
        /// load still leaves the screen usable and then shows the message. Being async void, it
        /// returns to its caller at the first await.
        /// </summary>
        private async void executeLoadData(object parameter)
        {
            try
            {
                disableAllControls();
                _quit = false;
                PopupService.Instance.BlockUI();
                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(5));
                await loadGSTINDataAsync();
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();
                enableAllControls();
            }
            catch (Exception ex)
            {
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();
                enableAllControls();
                PopupService.Instance.ShowError("Error", $"Error loading data: {ex.Message}");
            }
        }

        /// <summary>
        /// Mirrors IsLoadDataEnabled, which disableAllControls clears for the duration of a load.
        /// </summary>
        private bool canExecuteLoadData(object parameter)
        {
            return IsLoadDataEnabled;
        }

        /// <summary>
        /// validateGSTINOnline handles its own failures in its own catch block and always clears
        /// the busy state in finally.
        /// </summary>
        private void executeValidateOnline(object parameter)
        {
            try
            {
                validateGSTINOnline();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error validating GSTIN: {ex.Message}");
            }
        }

        /// <summary>
        /// Requires at least one loaded row as well as the enable flag.
        /// </summary>
        private bool canExecuteValidateOnline(object parameter)
        {
            return IsValidateOnlineEnabled && GSTINDataItems.Count > 0;
        }

        #endregion

        #region GSTIN Validation Core

        /// <summary>
        /// Loads GSTIN data from database.
        /// </summary>
        private async Task loadGSTINDataAsync()
        {
            // Remembered before any early return, so the confirm hook compares against the filter
            // of this attempt.
            _lastLoadedShowGSTIN = ShowGSTIN;
            // Clearing all three lists at the start keeps the grid and _gstinDetCol aligned from
            // index 0. It also means an early return leaves an empty grid.
            GSTINDataItems.Clear();
            _gstinDetCol.Clear();
            _partyGSTINDataCol.Clear();

            // With neither source chosen, this restores the UI itself, warns and returns without
            // querying the repository.
            if (!AccountMaster && !BillingDetails)
            {
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();
                enableAllControls();
                PopupService.Instance.ShowWarning("Can't Continue !!", "No Option has been selected.");
                return;
            }

            // A group-based load needs a group name, and the check only applies when AccountMaster
            // is on.
            if (AccountMaster && SelectedOption == "Selected Group" && string.IsNullOrWhiteSpace(SelectedGroup))
            {
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();
                enableAllControls();
                PopupService.Instance.ShowWarning("Can't Continue !!", "Please select Account group");
                return;
            }

            // Remains 0 when AccountMaster is off or the option is "All". The two fixed options
            // map to fixed codes, and "Selected Group" is resolved from the trimmed group name
            // through MasterHelper.
            long partyGrpCode = 0;
            if (AccountMaster)
            {
                if (SelectedOption == "Selected Group" && !string.IsNullOrWhiteSpace(SelectedGroup))
                {
                    partyGrpCode = MasterHelper.MasterName2CodeIfExist(SelectedGroup.Trim());
                }
                else if (SelectedOption == "Sundry Creditors")
                {
                    partyGrpCode = 117;
                }
                else if (SelectedOption == "Sundry Debtors")
                {
                    partyGrpCode = 116;
                }
            }

            // The repository query runs on the thread pool so the UI stays responsive. The
            // continuation after await resumes on the UI thread, so the grid collection below is
            // updated from that thread.
            _partyGSTINDataCol = await Task.Run(() =>
            {
                return _gstRepository.getGSTINDataForBulk(
                    AccountMaster, BillingDetails, partyGrpCode, 0, 0);
            });

            // Converted once before the loop so every row is tested against the same filter code.
            int showOption = str2IntOption(ShowGSTIN);

            // For each row, S3 is read as the status and S2 as the GSTIN. An I2 value of 1 or 2
            // sets the filing-frequency text to Monthly or Quarterly, and any other value leaves
            // it blank.
            foreach (var dt in _partyGSTINDataCol)
            {
                string strStatus = dt.S3 ?? "";
                string gstin = dt.S2 ?? "";
                string strFilingFreq = "";

                if (dt.I2 == 1)
                    strFilingFreq = "Monthly";
                else if (dt.I2 == 2)
                    strFilingFreq = "Quarterly";

                // Blank GSTINs are kept only when IncludeBlankGSTIN is on. A non-blank GSTIN
                // already in the grid is skipped, so the first row carrying it wins. For example,
                // rows A (GSTIN X), B (GSTIN X) and C (blank) load as A alone, or as A and C with
                // blanks included. The duplicate test scans the whole grid for each row.
                bool include = false;

                if (IncludeBlankGSTIN)
                {
                    include = true;
                    if (!string.IsNullOrEmpty(gstin) && GSTINDataItems.Any(x => x.GSTIN == gstin))
                    {
                        include = false;
                    }
                }
                else if (!string.IsNullOrEmpty(gstin))
                {
                    include = true;
                    if (GSTINDataItems.Any(x => x.GSTIN == gstin))
                    {
                        include = false;
                    }
                }

                if (include)
                {
                    // An empty status counts as not yet validated (1). Codes 3 and 4 need an exact
                    // "Inactive" or "Invalid" match, and code 2 keeps every row.
                    bool statusMatch = false;
                    switch (showOption)
                    {
                        case 1: // Only Not Validated
                            if (string.IsNullOrEmpty(strStatus))
                                statusMatch = true;
                            break;
                        case 2: // All
                            statusMatch = true;
                            break;
                        case 3: // Only Inactive
                            if (strStatus == "Inactive")
                                statusMatch = true;
                            break;
                        case 4: // Only Invalid
                            if (strStatus == "Invalid")
                                statusMatch = true;
                            break;
                    }

                    if (statusMatch)
                    {
                        // A Date1 equal to DateTime.MinValue is treated as never validated and
                        // shown as an empty string rather than a formatted date.
                        var item = new GSTINDataItem
                        {
                            IsSelected = SelectAll,
                            AccountName = dt.S1 ?? "",
                            TypeOfDealer = dt.S17 ?? "",
                            GSTIN = gstin,
                            Source = dt.S5 ?? "",
                            Validated = dt.S4 ?? "",
                            Status = strStatus,
                            ValidatedOn = dt.Date1 != DateTime.MinValue ? CommonFnc.formatDate(dt.Date1, true) : "",
                            FilingFreq = strFilingFreq
                        };

                        // Both lists are appended together, which keeps the index alignment that
                        // validateGSTINOnline depends on.
                        GSTINDataItems.Add(item);
                        _gstinDetCol.Add(dt);
                    }
                }
            }

            // Counts only the rows that passed the blank, duplicate and status filters, not every
            // row the repository returned.
            RecordCount = GSTINDataItems.Count;
            onPropertyChanged(nameof(RecordCount));
        }

        /// <summary>
        /// The numbering differs from the dropdown order: "Only Not Validated" is 1 and "All" is 2.
        /// An empty or unknown value falls back to 2, so no filter is applied.
        /// </summary>
        private int str2IntOption(string option)
        {
            switch (option)
            {
                case "Only Not Validated":
                    return 1;
                case "All":
                    return 2;
                case "Only Inactive":
                    return 3;
                case "Only Invalid":
                    return 4;
                default:
                    return 2;
            }
        }

        /// <summary>
        /// Validates GSTINs online using GSTIN validation service.
        /// </summary>
        private async void validateGSTINOnline()
        {
            // Stops before any busy state is set, so nothing has to be cleaned up on this path.
            if (GSTINDataItems.Count == 0)
            {
                PopupService.Instance.ShowInfo("Information", "No records to validate. Please load data first.");
                return;
            }

            // Check if any item is selected
            if (!SelectAll)
            {
                // Counted only when SelectAll is off, since SelectAll also qualifies every row in
                // the pass below.
                int selectedCount = GSTINDataItems.Count(x => x.IsSelected);
                if (selectedCount == 0)
                {
                    PopupService.Instance.ShowWarning("Can't Proceed !!", "Please select a party to validate GSTIN.");
                    return;
                }
            }

            // Show busy overlay
            PopupService.Instance.ShowBusyOverlay("Validating GSTIN...", "Preparing validation...", false, false);
            // Busy state is set before the try block. The finally block clears it on every path,
            // including the early return when nothing qualifies.
            IsLoading = true;
            _processing = true;
            _quit = false;
            StatusMessage = "Preparing validation...";
            ProgressValue = 0;

            try
            {
                // gstinCol and newGSTINDetCol are built as parallel lists pairing each GSTIN with
                // its record. filingFreqCol collects GSTINs whose record has an I2 value of 0.
                var gstinCol = new List<string>();
                var newGSTINDetCol = new List<GeneralDTO>();
                var filingFreqCol = new List<string>();
                var filingFreqGSTINDetCol = new List<GeneralDTO>();

                int showOption = str2IntOption(ShowGSTIN);

                // First pass: build the GSTIN collections from selected items
                for (int i = 0; i < GSTINDataItems.Count; i++)
                {
                    // Grid position i is also used to index _gstinDetCol, which is correct only
                    // because loadGSTINDataAsync adds to both lists in the same order.
                    var item = GSTINDataItems[i];
                    // With SelectAll on, rows count even if one was unticked afterwards.
                    if (item.IsSelected || SelectAll)
                    {
                        string gstin = item.GSTIN;
                        string status = item.Status;

                        if (showOption == 2) // All
                        {
                            if (ReValidateInvalidInactiveGSTIN)
                            {
                                if (!string.IsNullOrEmpty(gstin) && (status != "Active" || validDate(i)))
                                {
                                    gstinCol.Add(gstin);
                                    newGSTINDetCol.Add(_gstinDetCol[i]);
                                }
                                else if (_gstinDetCol[i].I2 == 0)
                                {
                                    filingFreqCol.Add(gstin);
                                    filingFreqGSTINDetCol.Add(_gstinDetCol[i]);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(gstin))
                                {
                                    if (string.IsNullOrEmpty(status) || validDate(i))
                                    {
                                        gstinCol.Add(gstin);
                                        newGSTINDetCol.Add(_gstinDetCol[i]);
                                    }
                                    else if (_gstinDetCol[i].I2 == 0)
                                    {
                                        filingFreqCol.Add(gstin);
                                        filingFreqGSTINDetCol.Add(_gstinDetCol[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (ReValidateInvalidInactiveGSTIN)
                            {
                                if (!string.IsNullOrEmpty(gstin))
                                {
                                    gstinCol.Add(gstin);
                                    newGSTINDetCol.Add(_gstinDetCol[i]);
                                }
                                else if (_gstinDetCol[i].I2 == 0)
                                {
                                    filingFreqCol.Add(gstin);
                                    filingFreqGSTINDetCol.Add(_gstinDetCol[i]);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(gstin))
                                {
                                    if (string.IsNullOrEmpty(status) || validDate(i))
                                    {
                                        gstinCol.Add(gstin);
                                        newGSTINDetCol.Add(_gstinDetCol[i]);
                                    }
                                    else if (_gstinDetCol[i].I2 == 0)
                                    {
                                        filingFreqCol.Add(gstin);
                                        filingFreqGSTINDetCol.Add(_gstinDetCol[i]);
                                    }
                                }
                            }
                        }
                    }
                }


                // Nothing qualified, so the user is warned and the method returns. The finally
                // block still hides the overlay and resets the status fields.
                if (gstinCol.Count == 0 && filingFreqCol.Count == 0)
                {
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowWarning("Invalid Data !!", "GSTIN(s) are blank or Validated.('Active' GSTIN will not be validated again.)");
                    IsLoading = false;
                    return;
                }

                // Run in background thread
                string errMsg = "";
                // These locals are filled by the service through its ref parameters and read only
                // after the await completes.
                bool serverErrorFound = false;
                bool serviceNotAvailable = false;
                var responseStrCol = new List<string>();

                // The bulk call runs on the thread pool. The progress callback it receives is
                // invoked from that worker thread.
                await Task.Run(() =>
                {
                    _gstinValidationService.CheckGSTINForBulk(
                        gstinCol,
                        newGSTINDetCol,
                        ref responseStrCol,
                        filingFreqCol,
                        ref errMsg,
                        ref serverErrorFound,
                        ref serviceNotAvailable,
                        UpdateTypeDealer,
                        (msg, progress) =>
                        {
                            // Invoke UI update on main thread
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Dispatcher.Invoke runs this update synchronously on the UI
                                // thread, because bound properties and the overlay must be changed
                                // there. The worker waits until each update is done.
                                StatusMessage = msg;
                                ProgressValue = progress;
                                PopupService.Instance.UpdateBusyOverlayStatus(msg);
                            });
                        });
                });

                // Back on the UI thread after the await, so the busy state can be cleared
                // directly.
                PopupService.Instance.HideBusyOverlay();
                IsLoading = false;
                StatusMessage = "";
                ProgressValue = 0;

                // Only one message is shown, in this order of priority: service unavailable, then
                // server error, then any other error text, then success.
                if (serviceNotAvailable)
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning,
                        "Service Not Available",
                        errMsg,
                        "OK",
                        ""
                    );
                }
                else if (serverErrorFound)
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Warning,
                        "Warning",
                        "Few GSTIN(s) could not be validated. Kindly re-validate after sometime.",
                        "OK",
                        ""
                    );
                }
                else if (!string.IsNullOrEmpty(errMsg))
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Attention,
                        "Error",
                        errMsg,
                        "OK",
                        ""
                    );
                }
                else
                {
                    PopupService.Instance.ShowMessageWithResultSync(
                        MessageBoxType.Success,
                        "Success",
                        "GSTIN validation completed successfully.",
                        "OK",
                        ""
                    );
                }

                // Reload data after validation
                PopupService.Instance.BlockUI();
                // The reload refreshes status and validated-on values from the repository. Row
                // selections are rebuilt from SelectAll, so individual ticks are lost.
                StartProgressRequested?.Invoke(TimeSpan.FromSeconds(5));
                await loadGSTINDataAsync();
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();

            }
            catch (Exception ex)
            {
                // This path also finishes the progress indicator and unblocks the UI, since the
                // failure may come from the reload after BlockUI was called.
                PopupService.Instance.HideBusyOverlay();
                IsLoading = false;
                StatusMessage = "";
                ProgressValue = 0;
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.UnblockUI();
                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, "Error", $"Error validating GSTIN: {ex.Message}", "OK", "");
            }
            finally
            {
                // Runs after the try and catch blocks alike, so the busy overlay and progress
                // fields end cleared even after the early return.
                PopupService.Instance.HideBusyOverlay();
                IsLoading = false;
                StatusMessage = "";
                ProgressValue = 0;
            }
        }

        private bool validDate(int index)
        {
            return true;
        }
        #endregion

        #region Property Change Handlers

        /// <summary>
        /// Turning the account source off disables and clears the group picker and disables the
        /// blank-GSTIN option. Turning it back on re-enables the picker only when "Selected Group"
        /// is the current option. A reload is offered only once the form has loaded and rows are
        /// present.
        /// </summary>
        private void onAccountMasterChanged()
        {
            if (AccountMaster)
            {
                IsIncludeBlankGSTINEnabled = true;
                if (SelectedOption == "Selected Group")
                {
                    IsSelectGroupEnabled = true;
                }
            }
            else
            {
                IsSelectGroupEnabled = false;
                SelectedGroup = "";
                IsIncludeBlankGSTINEnabled = false;
            }
            onPropertyChanged(nameof(IsSourceColumnVisible));

            // If data is already loaded, ask to reload
            if (formLoaded && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        /// <summary>
        /// Only the source-column visibility and the optional reload depend on this flag.
        /// </summary>
        private void onBillingDetailsChanged()
        {
            onPropertyChanged(nameof(IsSourceColumnVisible));

            // If data is already loaded, ask to reload
            if (formLoaded && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        /// <summary>
        /// The group picker is enabled only when the account source is on. Leaving "Selected Group"
        /// clears the chosen group, so a later return to that option requires choosing again.
        /// </summary>
        private void onSelectedOptionChanged()
        {
            if (SelectedOption == "Selected Group")
            {
                if (AccountMaster)
                {
                    IsSelectGroupEnabled = true;
                }
            }
            else
            {
                IsSelectGroupEnabled = false;
                SelectedGroup = "";
            }
        }

        /// <summary>
        /// The re-validate option is cleared whenever the filter is not "All", so it can only be
        /// true together with the "All" filter. This handler offers no reload; the view calls
        /// OnShowGSTINConfirmed for that.
        /// </summary>
        private void onShowGSTINChanged(string oldValue)
        {
            // Only show Re-Validate Invalid/Inactive checkbox when "All" is selected
            if (ShowGSTIN == "All")
            {
                IsReValidateInvalidInactiveGSTINEnabled = true;
            }
            else
            {
                IsReValidateInvalidInactiveGSTINEnabled = false;
                ReValidateInvalidInactiveGSTIN = false;
            }
        }

        /// <summary>
        /// Offers a reload only while the checkbox is enabled, which is the case when the account
        /// source is on.
        /// </summary>
        private void onIncludeBlankGSTINChanged()
        {
            if (formLoaded && IsIncludeBlankGSTINEnabled && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        /// <summary>
        /// executeLoadData is async void, so this returns as soon as the load reaches its first
        /// await rather than after the reload has finished.
        /// </summary>
        private void askToReloadData()
        {
            if (PopupService.Instance.AskYesNo("Do you want to reload data?", "Data Loading !!"))
            {
                executeLoadData(null);
            }
        }

        /// <summary>
        /// Called by View's Select Option AskYesNo handler after user answers Yes.
        /// </summary>
        public void OnSelectOptionConfirmed()
        {
            // For "Selected Group" the reload is left to the group confirmation, which calls
            // OnGroupConfirmed.
            if (SelectedOption == "Selected Group") return; // Group dialog handler will take over

            if (formLoaded && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        /// <summary>
        /// Called by View's Show GSTIN AskYesNo handler after user answers Yes.
        /// Only triggers reload when value actually changed (excludes cancel case).
        /// </summary>
        public void OnShowGSTINConfirmed()
        {
            // Only reload if ShowGSTIN value actually changed from what was last loaded
            if (formLoaded && ShowGSTIN != _lastLoadedShowGSTIN && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        /// <summary>
        /// Uses the same guards as the other confirm hooks: no prompt before the form has loaded or
        /// while the grid is empty.
        /// </summary>
        public void OnGroupConfirmed()
        {
            if (formLoaded && GSTINDataItems != null && GSTINDataItems.Count > 0)
            {
                askToReloadData();
            }
        }

        #endregion

        #region UI Control Methods

        /// <summary>
        /// Only the load, validate and select-all flags are turned off. The group, blank-GSTIN and
        /// re-validate flags keep their values.
        /// </summary>
        private void disableAllControls()
        {
            IsLoadDataEnabled = false;
            IsValidateOnlineEnabled = false;
            IsSelectAllEnabled = false;
        }

        /// <summary>
        /// Validate is enabled only when rows exist, so an empty load leaves it off. Resetting
        /// _quit lets Escape prompt again. The group and re-validate flags are recomputed from the
        /// current selections.
        /// </summary>
        private void enableAllControls()
        {
            IsLoadDataEnabled = true;
            IsValidateOnlineEnabled = GSTINDataItems != null && GSTINDataItems.Count > 0;
            IsSelectAllEnabled = true;
            _quit = true;

            if (AccountMaster)
            {
                IsIncludeBlankGSTINEnabled = true;
                if (SelectedOption == "Selected Group")
                {
                    IsSelectGroupEnabled = true;
                }
            }

            if (ShowGSTIN == "All")
            {
                IsReValidateInvalidInactiveGSTINEnabled = true;
            }
            else
            {
                IsReValidateInvalidInactiveGSTINEnabled = false;
            }
        }

        /// <summary>
        /// Only resets the flags.
        /// </summary>
        private void executeCancel(object parameter)
        {
            _processing = false;
            _quit = true;
        }

        /// <summary>
        /// Navigates back in the main window's frame only after the user confirms, and only when
        /// the frame has history.
        /// </summary>
        private void executeQuit(object parameter)
        {
            if (PopupService.Instance.AskYesNo("Do you want to quit?", "Quit !!"))
            {
                if (Application.Current.MainWindow is MainWindow mainWindow && mainWindow.MainFrame.NavigationService.CanGoBack)
                {
                    mainWindow.MainFrame.NavigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// Uses the navigation service of the element passed as parameter when it can go back.
        /// Otherwise it closes the window that hosts that element, and it does nothing when the
        /// parameter is not a DependencyObject.
        /// </summary>
        private void executeBackCommand(object parameter)
        {
            if (parameter is System.Windows.DependencyObject dObj)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dObj);
                if (navigationService?.CanGoBack == true)
                {
                    navigationService.GoBack();
                    return;
                }

                var parentWindow = Window.GetWindow(dObj);
                parentWindow?.Close();
            }
        }

        /// <summary>
        /// Escape prompts only while _quit is true, so it is ignored during a load. F2 uses the
        /// same conditions as canExecuteValidateOnline.
        /// </summary>
        public void HandleKeyDown(Key key)
        {
            if (key == Key.Escape)
            {
                _processing = false;
                if (_quit && PopupService.Instance.AskYesNo("Do you want to quit?", "Quit !!"))
                {
                    if (Application.Current.MainWindow is MainWindow mainWindow && mainWindow.MainFrame.NavigationService.CanGoBack)
                    {
                        mainWindow.MainFrame.NavigationService.GoBack();
                    }
                }
            }
            else if (key == Key.F2 && IsValidateOnlineEnabled && GSTINDataItems.Count > 0)
            {
                executeValidateOnline(null);
            }
        }

        /// <summary>
        /// Resolves the trimmed name to an account code. A code of 0 opens nothing. Party accounts
        /// open in CustomerMast and all others open in FrmAccountOther.
        /// </summary>
        public void OpenAccountMaster(string accountName)
        {
            if (!string.IsNullOrWhiteSpace(accountName))
            {
                long accountCode = MasterHelper.MasterName2CodeIfExist(accountName.Trim(), (int)Controller.Constants.EnumMasterType.Account);
                if (accountCode != 0)
                {
                    var nav = NavigationService.Instance;
                    if (MasterHelper.ifParty(accountCode))
                    {
                        nav.NavigateTo(new CustomerMast("Account", (int)Controller.Constants.EnumMasterType.Account, accountName.Trim()));
                    }
                    else
                    {
                        nav.NavigateTo(new FrmAccountOther("Account", (int)Controller.Constants.EnumMasterType.Account, accountName.Trim()));
                    }
                }
            }
        }

        /// <summary>
        /// Builds tab-separated text: a header line, then one line per ticked row. The Source
        /// column is included in both the header and the rows only when IsSourceColumnVisible is
        /// true, so columns stay aligned. Clipboard failures are caught and shown in a popup.
        /// </summary>
        public void CopyDataToClipboard()
        {
            try
            {
                var builder = new StringBuilder();

                builder.Append("Account Name\t");
                builder.Append("Type of Dealer\t");
                builder.Append("GSTIN\t");
                if (IsSourceColumnVisible) builder.Append("Source\t");
                builder.Append("Validated\t");
                builder.Append("Status\t");
                builder.Append("Validated On\t");
                builder.Append("Filing Freq.");
                builder.AppendLine();

                foreach (var item in GSTINDataItems)
                {
                    if (item.IsSelected)
                    {
                        builder.Append(item.AccountName + "\t");
                        builder.Append(item.TypeOfDealer + "\t");
                        builder.Append(item.GSTIN + "\t");
                        if (IsSourceColumnVisible) builder.Append(item.Source + "\t");
                        builder.Append(item.Validated + "\t");
                        builder.Append(item.Status + "\t");
                        builder.Append(item.ValidatedOn + "\t");
                        builder.Append((item.FilingFreq ?? ""));
                        builder.AppendLine();
                    }
                }

                if (builder.Length > 0)
                {
                    Clipboard.SetText(builder.ToString());
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Failed to copy data to clipboard: {ex.Message}");
            }
        }

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// CallerMemberName fills in the calling property's name. Computed properties such as
        /// IsSourceColumnVisible are raised by passing nameof explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region IDataErrorInfo Implementation

        /// <summary>
        /// No object-level error is reported. Only the per-property indexer below returns messages.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// WPF calls this with the bound property name. Returning null means the property is valid,
        /// and any other name is always valid. The group message appears only while "Selected
        /// Group" is chosen and no group is set.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case "SelectedOption":
                        if (string.IsNullOrWhiteSpace(SelectedOption))
                            error = "Please select an option.";
                        break;
                    case "SelectedGroup":
                        if (SelectedOption == "Selected Group" && string.IsNullOrWhiteSpace(SelectedGroup))
                            error = "Please select a group.";
                        break;
                    case "ShowGSTIN":
                        if (string.IsNullOrWhiteSpace(ShowGSTIN))
                            error = "Please select a Show GSTIN option.";
                        break;
                }
                return error;
            }
        }

        #endregion

    }
}
