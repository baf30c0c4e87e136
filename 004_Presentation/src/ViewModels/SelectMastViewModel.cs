/*
 * A WPF view model for a popup that lets the user tick one or more masters of a given ledger type.
 * The constructor sets the labels and visibility for that type, reads the current user's master
 * series group code, and loads the list at once for a few types. Later loads come from the
 * ShowList command, from LoadList, or after the All/Group radio choice. Each loaded
 * AccountListItem reports its isSelected changes to onItemSelectionChanged, which keeps
 * _checkedCodes as the selection set that survives searching and reloading. OK checks the count,
 * sets EntryDone and raises both close events, after which the caller reads GetSelectedCodes or
 * GetSelectedNames.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.BusyObjects;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class SelectMastViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Busy flag. While it is true, loadListData returns at once, Quit is ignored and
        /// onItemSelectionChanged ignores item changes. Loading, filtering and bulk select set it
        /// so that writing isSelected on many items does not re-enter the selection logic.
        /// </summary>
        private bool _isWorking;
        /// <summary>
        /// 2 loads all masters of the type and 1 loads the children of _selectedGroupName. It is
        /// set by the constructor, initializeForLedgerType and the two radio-mode setters.
        /// </summary>
        private int _selectionMode;
        private int _ledgerType;
        private int _accType;
        private int _naType;
        /// <summary>
        /// Stays 0 unless determineMasterSeriesGroup finds a non-zero group for the current user
        /// and tagging is on for this type. It is passed to getMastersNameList cast to int.
        /// </summary>
        private long _msGrpCode;
        private int _accLedgerType;
        private bool _filterForOF;
        private bool _configExists;
        private bool _viewModeOnly;
        private string _viewModeMsg = "";

        /// <summary>
        /// Every item from the most recent load, in load order. Searches always filter from this
        /// list, never from what is currently shown.
        /// </summary>
        private List<AccountListItem> _masterCollection;
        /// <summary>
        /// The items that match the current search. It is rebuilt by filterAccounts and replaced by
        /// a copy of _masterCollection on each load.
        /// </summary>
        private List<AccountListItem> _filteredCollection;
        /// <summary>
        /// Codes the caller wants ticked. They are merged into _checkedCodes on the next load, and
        /// the list is then emptied so that later reloads do not tick them again.
        /// </summary>
        private List<long> _preSelectedCodes;
        /// <summary>
        /// The selection that OK validates and the getters return. It can hold codes that are not
        /// shown, such as items hidden by the search or pre-selected codes that the current load
        /// did not include.
        /// </summary>
        private HashSet<long> _checkedCodes;
        /// <summary>
        /// Kept parallel to _masterCollection by index, and filled with the same names during
        /// loading. filterAccounts matches against it when _naType is 2.
        /// </summary>
        private List<string> _nameAliasList;
        /// <summary>
        /// While true, setting isAllAccountsSelected only updates the checkbox and does not push
        /// the value down to the items.
        /// </summary>
        private bool _suppressSelectAll;

        private string _selectedAccount;
        private string _selectedGroupName;
        private string _searchText;
        private bool _isAllAccountsSelected;
        private Visibility _selectAccountsVisibility;
        private Visibility _groupNameVisibility;
        private Visibility _filterOFVisibility;
        private Visibility _showListVisibility;
        private Visibility _accountFilterDropdownVisibility;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters in this class pass their property names explicitly, so the caller-name
        /// default is only used if it is called without an argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Set to true only when OK passes validation, and reset to false by Quit. An OK in view
        /// mode leaves it unchanged.
        /// </summary>
        public bool EntryDone { get; set; }
        /// <summary>
        /// Zero or less means no limit. When positive and the limit is already reached, ticking
        /// another item unticks every other visible ticked item. For example, with a limit of 2,
        /// {A,B} ticked and C ticked next, the selection becomes {C}.
        /// </summary>
        public int MaxSelections { get; set; }

        public event EventHandler<SelectMastPopupResultEventArgs> RequestClose;
        /// <summary>
        /// Raised by Quit, by OK in view mode, and by OK after validation passes. The args carry
        /// whether the selection was accepted.
        /// </summary>
        public void RaiseRequestClose(bool isSaved)
        {
            RequestClose?.Invoke(this, new SelectMastPopupResultEventArgs(isSaved));
        }

        public string selectedAccount
        {
            get => _selectedAccount;
            set { _selectedAccount = value; OnPropertyChanged("selectedAccount"); }
        }

        public string selectedGroupName
        {
            get => _selectedGroupName;
            set { _selectedGroupName = value; OnPropertyChanged("selectedGroupName"); }
        }

        /// <summary>
        /// Every assignment reruns filterAccounts synchronously, including the empty assignment
        /// made by the ShowList command.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set { _searchText = value; OnPropertyChanged("SearchText"); filterAccounts(); }
        }

        /// <summary>
        /// Bound to the Select All checkbox. A user toggle reaches selectAllAccounts, while code
        /// paths set _suppressSelectAll around their writes so that only the checkbox changes.
        /// </summary>
        public bool isAllAccountsSelected
        {
            get => _isAllAccountsSelected;
            set
            {
                _isAllAccountsSelected = value;
                OnPropertyChanged("isAllAccountsSelected");
                if (!_suppressSelectAll)
                    selectAllAccounts(value);
            }
        }

        // ── Visibility properties ─────────────────────────────────────────────

        public Visibility SelectAccountsVisibility
        {
            get => _selectAccountsVisibility;
            set { _selectAccountsVisibility = value; OnPropertyChanged("SelectAccountsVisibility"); }
        }

        public Visibility GroupNameVisibility
        {
            get => _groupNameVisibility;
            set { _groupNameVisibility = value; OnPropertyChanged("GroupNameVisibility"); }
        }

        public Visibility FilterOFVisibility
        {
            get => _filterOFVisibility;
            set { _filterOFVisibility = value; OnPropertyChanged("FilterOFVisibility"); }
        }

        public Visibility ShowListVisibility
        {
            get => _showListVisibility;
            set { _showListVisibility = value; OnPropertyChanged("ShowListVisibility"); }
        }

        public Visibility AccountFilterDropdownVisibility
        {
            get => _accountFilterDropdownVisibility;
            set { _accountFilterDropdownVisibility = value; OnPropertyChanged("AccountFilterDropdownVisibility"); }
        }

        private string _titleLabelText = "Select Master";
        public string TitleLabelText
        {
            get => _titleLabelText;
            set { _titleLabelText = value; OnPropertyChanged("TitleLabelText"); }
        }

        private string _columnHeaderText = "List of Accounts";
        public string ColumnHeaderText
        {
            get => _columnHeaderText;
            set { _columnHeaderText = value; OnPropertyChanged("ColumnHeaderText"); }
        }

        /// <summary>Set by code-behind to close the window since ViewModel has no window reference.</summary>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Starts as true to match the initial _selectionMode of 2.
        /// </summary>
        private bool _isAllAccountsMode = true;

        /// <summary>True when "All [Type]" radio is selected (Mode 2).</summary>
        public bool IsAllAccountsMode
        {
            get => _isAllAccountsMode;
            // Only a true value acts; a false value is just stored. Switching to All mode clears
            // the group name through its backing field and raises the change by hand, but does not
            // reload the list, which keeps its current contents until ShowList or LoadList runs.
            set
            {
                _isAllAccountsMode = value;
                OnPropertyChanged("IsAllAccountsMode");
                if (value)
                {
                    _selectionMode = 2; // SELECT_ALL_ACCOUNTS
                    IsGroupDropdownVisible = Visibility.Collapsed;
                    _selectedGroupName = "";
                    OnPropertyChanged("selectedGroupName");
                    enableChkSelect();
                }
            }
        }

        private bool _isGroupMode;

        /// <summary>True when "[Type] Group" radio is selected (Mode 1).</summary>
        public bool IsGroupMode
        {
            get => _isGroupMode;
            // Entering Group mode empties the shown list and the backing lists but keeps
            // _checkedCodes, so ticks survive the switch. Because the list is then empty,
            // enableChkSelect returns early and the Select All checkbox keeps its previous value.
            // RequestGroupNameFocus then asks the view to focus the group box.
            set
            {
                _isGroupMode = value;
                OnPropertyChanged("IsGroupMode");
                if (value)
                {
                    _selectionMode = 1; // SELECT_ACCOUNTS_FROM_GROUP
                    IsGroupDropdownVisible = Visibility.Visible;
                    // Clear list when switching to Group mode
                    listOfAccountsData.Clear();
                    _masterCollection.Clear();
                    _filteredCollection.Clear();
                    _nameAliasList.Clear();
                    enableChkSelect();
                    RequestGroupNameFocus?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Starts collapsed, and only ledger types 2, 6 and 19 set it to visible in
        /// initializeForLedgerType.
        /// </summary>
        private Visibility _radioButtonsVisibility = Visibility.Collapsed;

        /// <summary>Shows "All X" and "X Group" radio buttons. Visible for ledgerTypes 2, 6, 19.</summary>
        public Visibility RadioButtonsVisibility
        {
            get => _radioButtonsVisibility;
            set { _radioButtonsVisibility = value; OnPropertyChanged("RadioButtonsVisibility"); }
        }

        private Visibility _isGroupDropdownVisible = Visibility.Collapsed;

        /// <summary>Visibility of the Group Name ComboBox. Collapsed in "All" mode.</summary>
        public Visibility IsGroupDropdownVisible
        {
            get => _isGroupDropdownVisible;
            set { _isGroupDropdownVisible = value; OnPropertyChanged("IsGroupDropdownVisible"); }
        }

        /// <summary>Raised to tell code-behind to set keyboard focus on the Group Name ComboBox.</summary>
        public event EventHandler RequestGroupNameFocus;

        private string _allAccountsLabel = "All Accounts";
        public string AllAccountsLabel
        {
            get => _allAccountsLabel;
            set { _allAccountsLabel = value; OnPropertyChanged("AllAccountsLabel"); }
        }

        private string _groupModeLabel = "Account Group";
        public string GroupModeLabel
        {
            get => _groupModeLabel;
            set { _groupModeLabel = value; OnPropertyChanged("GroupModeLabel"); }
        }

        /// <summary>
        /// Type 19 collapses this radio, so brokers can only be chosen in All mode.
        /// </summary>
        private Visibility _groupRadioVisibility = Visibility.Visible;
        public Visibility GroupRadioVisibility
        {
            get => _groupRadioVisibility;
            set { _groupRadioVisibility = value; OnPropertyChanged("GroupRadioVisibility"); }
        }

        public ObservableCollection<string> AccountsList { get; set; }
        public ObservableCollection<string> GroupNameList { get; set; }
        /// <summary>
        /// The collection the grid binds to. It holds either every loaded item or only those
        /// matching SearchText.
        /// </summary>
        public ObservableCollection<AccountListItem> listOfAccountsData { get; set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand ShowListCommand { get; }
        public ICommand FilterOptionalFieldsCommand { get; }
        public ICommand OKCommand { get; }

        public ICommand QuitCommand { get; }
        /// <summary>
        /// Raised with the same flag as RequestClose on Quit and on a validated OK, but not on OK
        /// in view mode.
        /// </summary>
        public event EventHandler<bool> RequestModalClose;

        /// <summary>
        /// Only ledger types 9, 13, 14 and 25 load in the constructor. Every other type shows an
        /// empty list until LoadList or the ShowList command runs.
        /// </summary>
        public SelectMastViewModel(int ledgerType, List<long> preSelectedCodes = null,
                                   int accType = 0, int naType = 0, bool viewModeOnly = false,
                                   string viewModeMsg = "")
        {
            _ledgerType = ledgerType;
            _accType = accType;
            _naType = naType;
            _viewModeOnly = viewModeOnly;
            _viewModeMsg = viewModeMsg ?? "";
            _selectionMode = 2;
            _msGrpCode = 0;
            _accLedgerType = 0;
            _filterForOF = false;
            _configExists = false;
            _isWorking = false;
            _suppressSelectAll = false;
            EntryDone = false;

            _masterCollection = new List<AccountListItem>();
            _filteredCollection = new List<AccountListItem>();
            // A null argument becomes an empty list, so the merge in loadListData needs no null
            // check.
            _preSelectedCodes = preSelectedCodes ?? new List<long>();
            _checkedCodes = new HashSet<long>();
            _nameAliasList = new List<string>();

            _selectedAccount = string.Empty;
            _selectedGroupName = string.Empty;
            _searchText = string.Empty;

            AccountsList = new ObservableCollection<string>();
            GroupNameList = new ObservableCollection<string>();
            listOfAccountsData = new ObservableCollection<AccountListItem>();

            // The order matters. TopMenu must exist before initializeForLedgerType so that the
            // title can be copied to it, and _msGrpCode must be set before the first loadListData
            // uses it.
            initializeTopMenu();
            initializeForLedgerType();
            determineMasterSeriesGroup();

            ShowListCommand = new RelayCommand(executeShowList);
            FilterOptionalFieldsCommand = new RelayCommand(executeFilterOptionalFields);
            OKCommand = new RelayCommand(executeOK);
            QuitCommand = new RelayCommand(executeQuit);

            // Bill Sundry (9), Sales Type (13), Purchase Type (14), Tax Category (25): load immediately
            if (_ledgerType == 9 ||
                _ledgerType == 13 ||
                _ledgerType == 14 ||
                _ledgerType == 25)
            {
                loadListData();
            }
        }

        private void initializeTopMenu()
        {
            // A single menu entry whose title initializeForLedgerType later overwrites. Its back
            // command calls executeBackCommand with the command parameter.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText              = "Select Master",
                    UsedForListing         = false,
                    StarSource             = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource          = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand            = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Sets per-ledgerType UI visibility and selection mode.
        /// Selection modes: 2 = all masters of the type, 1 = masters from a group.
        /// </summary>
        private void initializeForLedgerType()
        {
            // Cases that do not set a Visibility property leave its backing field at Visible, the
            // enum default; for example, types 4, 11, 27 and 36 only change the texts. Types 13,
            // 14, 20, 15 and 25 also leave the account filter dropdown at Visible.
            switch (_ledgerType)
            {
                case 9:
                    TitleLabelText = "Select Bill Sundry"; ColumnHeaderText = "List of Bill Sundries";
                    SelectAccountsVisibility      = Visibility.Collapsed;
                    AccountFilterDropdownVisibility = Visibility.Collapsed;
                    GroupNameVisibility           = Visibility.Collapsed;
                    FilterOFVisibility            = Visibility.Collapsed;
                    ShowListVisibility            = Visibility.Collapsed;
                    _selectionMode                = 2;
                    break;
                case 2:
                    TitleLabelText = "Select Accounts"; ColumnHeaderText = "List of Accounts";
                    // Radio buttons (All/Group mode) are visible for user selection
                    SelectAccountsVisibility      = Visibility.Collapsed;
                    AccountFilterDropdownVisibility = Visibility.Collapsed;
                    GroupNameVisibility           = Visibility.Collapsed;
                    FilterOFVisibility            = Visibility.Collapsed;
                    ShowListVisibility            = Visibility.Collapsed;
                    RadioButtonsVisibility        = Visibility.Visible;
                    AllAccountsLabel              = "All Accounts";
                    GroupModeLabel                = "Account Group";
                    _selectionMode                = 2;
                    break;
                case 6:
                    TitleLabelText = "Select Items"; ColumnHeaderText = "List of Items";
                    SelectAccountsVisibility      = Visibility.Collapsed;
                    AccountFilterDropdownVisibility = Visibility.Collapsed;
                    GroupNameVisibility           = Visibility.Collapsed;
                    FilterOFVisibility            = Visibility.Collapsed;
                    ShowListVisibility            = Visibility.Collapsed;
                    RadioButtonsVisibility        = Visibility.Visible;
                    AllAccountsLabel              = "All Items";
                    GroupModeLabel                = "Item Group";
                    _selectionMode                = 2;
                    break;
                case 4:
                    TitleLabelText = "Select Cost Centre"; ColumnHeaderText = "List of Cost Centres";
                    break;
                case 11:
                    TitleLabelText = "Select Mfg Centre"; ColumnHeaderText = "List of Mfg Centres";
                    break;
                case 13:
                    TitleLabelText = "Select Sales Type"; ColumnHeaderText = "List of Sales Types";
                    SelectAccountsVisibility = Visibility.Collapsed;
                    GroupNameVisibility = Visibility.Collapsed;
                    FilterOFVisibility = Visibility.Collapsed;
                    ShowListVisibility = Visibility.Collapsed;
                    _selectionMode = 2;
                    break;
                case 14:
                    SelectAccountsVisibility = Visibility.Collapsed;
                    GroupNameVisibility = Visibility.Collapsed;
                    FilterOFVisibility = Visibility.Collapsed;
                    ShowListVisibility = Visibility.Collapsed;
                    TitleLabelText = "Select Purchase Type"; ColumnHeaderText = "List of Purchase Types";
                    _selectionMode = 2;
                    break;
                case 19:
                    TitleLabelText = "Select Brokers"; ColumnHeaderText = "List of Brokers";
                    SelectAccountsVisibility      = Visibility.Collapsed;
                    AccountFilterDropdownVisibility = Visibility.Collapsed;
                    GroupNameVisibility           = Visibility.Collapsed;
                    FilterOFVisibility            = Visibility.Collapsed;
                    ShowListVisibility            = Visibility.Collapsed;
                    RadioButtonsVisibility        = Visibility.Visible;
                    GroupRadioVisibility          = Visibility.Collapsed;
                    AllAccountsLabel              = "All Brokers";
                    _selectionMode                = 2;
                    break;
                case 20:
                    TitleLabelText = "Select Authorised Person"; ColumnHeaderText = "List of Authorised Persons";
                    SelectAccountsVisibility = Visibility.Collapsed;
                    GroupNameVisibility = Visibility.Collapsed;
                    break;
                case 15:
                    TitleLabelText = "Select BOM"; ColumnHeaderText = "List of BOMs";
                    SelectAccountsVisibility = Visibility.Collapsed;
                    GroupNameVisibility = Visibility.Collapsed;
                    break;
                case 25:
                    TitleLabelText = "Select Tax Category"; ColumnHeaderText = "List of Tax Categories";
                    SelectAccountsVisibility = Visibility.Collapsed;
                    GroupNameVisibility = Visibility.Collapsed;
                    FilterOFVisibility = Visibility.Collapsed;
                    ShowListVisibility = Visibility.Collapsed;
                    _selectionMode = 2;
                    break;
                case 27:
                    TitleLabelText = "Select Employee"; ColumnHeaderText = "List of Employees";
                    break;
                case 36:
                    TitleLabelText = "Select Contact"; ColumnHeaderText = "List of Contacts";
                    break;
                default:
                    TitleLabelText = "Select Master"; ColumnHeaderText = "List of Masters";
                    break;
            }

            // Keeps the top bar title the same as the dialog title chosen by the switch.
            if (TopMenu != null && TopMenu.Count > 0)
                TopMenu[0].TitleText = TitleLabelText;
        }

        /// <summary>
        /// Gets the master series group code for the current user when master series
        /// tagging is enabled for this master type.
        /// </summary>
        private void determineMasterSeriesGroup()
        {
            try
            {
                // Any exception from either call leaves the group code at 0, and the list then
                // loads with 0 as its group code.
                long grpCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser();
                if (grpCode != 0)
                {
                    if (BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(_ledgerType))
                        _msGrpCode = grpCode;
                }
            }
            catch { _msGrpCode = 0; }
        }

        /// <summary>
        /// Public accessor for loadListData.
        /// </summary>
        public void LoadList()
        {
            loadListData();
        }

        /// <summary>
        /// Rebuilds every list from the data source for the current mode. Ticks are restored from
        /// _checkedCodes instead of being reset, and the method finishes by syncing the Select All
        /// checkbox.
        /// </summary>
        private void loadListData()
        {
            // A load requested while another is running is dropped rather than queued.
            if (_isWorking) return;
            _isWorking = true;

            try
            {
                // Unticks Select All without touching the items. Without the flag, the setter
                // would untick every item and remove their codes from _checkedCodes.
                _suppressSelectAll = true;
                isAllAccountsSelected = false;
                _suppressSelectAll = false;

                // Load pre-selected checked codes from calling popup (first load only; later
                // reloads keep the user's checks in _checkedCodes)
                foreach (var code in _preSelectedCodes)
                    _checkedCodes.Add(code);
                _preSelectedCodes = new List<long>();

                _masterCollection.Clear();
                _filteredCollection.Clear();
                _nameAliasList.Clear();

                listOfAccountsData.Clear();

                // Mode 1 (SELECT_ACCOUNTS_FROM_GROUP): load accounts from selected group only.
                // Mode 2 (SELECT_ALL_ACCOUNTS): load all masters of this ledger type.
                if (_selectionMode == 1
                    && !string.IsNullOrWhiteSpace(_selectedGroupName))
                {
                    // Group names are looked up as masters of the matching group type; for
                    // example, ledger type 6 looks up type 5.
                    int targetType = getGroupMasterType(_ledgerType);
                    long chosenGroupCode = MasterHelper.MasterName2CodeIfExist(_selectedGroupName.Trim(), targetType);

                    // An unknown group name leaves the list empty without any message.
                    if (chosenGroupCode > 0)
                    {
                        var codes = OtherServices.getAllChildsFromDataBase(chosenGroupCode, true, _ledgerType);
                        // The group's own code is skipped, and codes whose name cannot be resolved
                        // are left out.
                        foreach (var code in codes.Where(c => c != chosenGroupCode))
                        {
                            string name = MasterHelper.masterCode2NameIfExist(code);
                            if (string.IsNullOrEmpty(name)) continue;
                            var item = new AccountListItem
                            {
                                accountName = name,
                                masterCode = code,
                                isSelected = _checkedCodes.Contains(code)
                            };
                            // Subscribing here lets each item's tick update _checkedCodes through
                            // onItemSelectionChanged.
                            item.PropertyChanged += onItemSelectionChanged;
                            _masterCollection.Add(item);
                            _nameAliasList.Add(name);
                            listOfAccountsData.Add(item);
                        }
                    }
                }
                else
                {
                    // LIST ALL MODE: load all masters of this ledger type
                    var masterService = new MasterService();
                    // Each entry is a (name, code) tuple. The group code and _accType narrow the
                    // list.
                    var masterList = masterService.getMastersNameList(
                        _ledgerType, (int)_msGrpCode, 0, _accType);

                    foreach (var item in masterList)
                    {
                        var accountItem = new AccountListItem
                        {
                            accountName = item.Item1,
                            masterCode = item.Item2,
                            isSelected = _checkedCodes.Contains(item.Item2)
                        };
                        accountItem.PropertyChanged += onItemSelectionChanged;
                        _masterCollection.Add(accountItem);
                        _nameAliasList.Add(item.Item1);
                        listOfAccountsData.Add(accountItem);
                    }
                }

                // _filteredCollection = copy of _masterCollection
                _filteredCollection = new List<AccountListItem>(_masterCollection);

                // If every loaded item was already ticked, Select All appears ticked.
                enableChkSelect();
            }
            catch (Exception ex)
            {
                // Items added before the exception stay in the lists, and the message shows the
                // exception text.
                PopupService.Instance.ShowWarning(
                    "Load Error",
                    $"Error loading master list: {ex.Message}");
            }
            finally
            {
                // Cleared on every path so that later loads and the Quit command are not blocked
                // for good.
                _isWorking = false;
            }
        }

        private void executeBackCommand(object obj)
        {
            // Goes back in the hosting navigation journal when it can, and otherwise closes the
            // window that contains the element. A parameter that is not a DependencyObject does
            // nothing.
            if (obj is DependencyObject dep)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(dep);
                if (navService != null && navService.CanGoBack)
                    navService.GoBack();
                else
                {
                    var window = Window.GetWindow(dep);
                    window?.Close();
                }
            }
        }

        /// <summary>
        /// Clears the search text and reloads the list.
        /// </summary>
        private void executeShowList(object obj)
        {
            // Clearing the search first re-filters the old list, then the reload replaces it; the
            // view is then told to refresh the grid.
            SearchText = "";
            loadListData();
            DataGridRefreshRequested?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>Tells the view to call ICollectionView.Refresh() on the DataGrid.</summary>
        public event EventHandler DataGridRefreshRequested;

        private void executeFilterOptionalFields(object obj)
        {
        }

        /// <summary>
        /// Quit: closes the popup without saving.
        /// </summary>
        private void executeQuit(object obj)
        {
            // Ignored while a load, filter or bulk select is running.
            if (_isWorking) return;
            EntryDone = false;
            RaiseRequestClose(false);
            RequestModalClose?.Invoke(this, false);
        }

        /// <summary>
        /// OK: validates the selection and closes the popup.
        /// </summary>
        private void executeOK(object obj)
        {
            // View mode closes without validation and reports the result as not saved, after
            // showing the configured message if there is one.
            if (_viewModeOnly)
            {
                if (!string.IsNullOrEmpty(_viewModeMsg))
                    PopupService.Instance.ShowInfo("View Mode", _viewModeMsg);
                RaiseRequestClose(false);
                return;
            }
            // Counts every ticked code, including ticked items that the current search hides. The
            // limit is checked before the empty check.
            if (_checkedCodes.Count > 3000)
            {
                PopupService.Instance.ShowWarning(
                    "Selection Limit",
                    "You cannot select more than 3000 masters.");
                return;
            }

            if (_checkedCodes.Count == 0)
            {
                // The message uses the singular type name, for example "No Item is Selected." for
                // ledger type 6.
                string masterTypeName = getMasterTypeName();
                PopupService.Instance.ShowWarning(
                    "No Selection",
                    $"No {masterTypeName} is Selected.");
                return;
            }

            // EntryDone is set before the events so that handlers reading it see true.
            EntryDone = true;
            RaiseRequestClose(true);
            RequestModalClose?.Invoke(this, true);
        }

        // -------------------------------------------------------
        // Selection logic
        // -------------------------------------------------------

        private void onItemSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores other property changes, and ignores all changes made during bulk updates,
            // which keep _checkedCodes in step themselves.
            if (e.PropertyName != "isSelected") return;
            if (_isWorking) return;

            var item = sender as AccountListItem;
            if (item == null) return;

            if (item.isSelected)
            {
                // MaxSelections check: if single-select popup (MaxSelections=1), deselect others
                if (MaxSelections > 0 && _checkedCodes.Count >= MaxSelections)
                {
                    // The busy flag stops the unticks below from re-entering this handler. Only
                    // visible items are unticked, so ticked codes hidden by the search stay in the
                    // set.
                    _isWorking = true;
                    foreach (var other in listOfAccountsData)
                    {
                        if (other.isSelected && other.masterCode != item.masterCode)
                        {
                            other.isSelected = false;
                            _checkedCodes.Remove(other.masterCode);
                        }
                    }
                    _isWorking = false;
                }
                _checkedCodes.Add(item.masterCode);
            }
            else
            {
                _checkedCodes.Remove(item.masterCode);
            }

            // Re-syncs the Select All checkbox after every single tick or untick.
            enableChkSelect();
        }

        /// <summary>
        /// Updates Select All checkbox state based on whether all items are checked.
        /// </summary>
        private void enableChkSelect()
        {
            // An empty list leaves the checkbox as it was, rather than showing all selected for a
            // list with no items.
            if (listOfAccountsData.Count == 0) return;
            _suppressSelectAll = true;
            bool allSelected = listOfAccountsData.All(a => a.isSelected);
            isAllAccountsSelected = allSelected;
            _suppressSelectAll = false;
        }

        private void selectAllAccounts(bool isSelected)
        {
            // Writes isSelected on every visible item under the busy flag, then updates
            // _checkedCodes in one pass. Ticking all first clears the set, so ticked codes hidden
            // by the search are dropped. For example, with {A} ticked, A hidden and B, C visible,
            // the result is {B,C}. Unticking removes only the visible codes, and MaxSelections is
            // not applied here.
            _isWorking = true;
            if (isSelected)
                _checkedCodes.Clear();

            foreach (var item in listOfAccountsData)
                item.isSelected = isSelected;

            _isWorking = false;

            // Update checked codes from the listed items
            if (isSelected)
                foreach (var item in listOfAccountsData)
                    _checkedCodes.Add(item.masterCode);
            else
                foreach (var item in listOfAccountsData)
                    _checkedCodes.Remove(item.masterCode);
        }

        // -------------------------------------------------------
        // Search / Filter
        // -------------------------------------------------------

        /// <summary>
        /// IndexOf-based (contains) filter.
        /// Filters on the alias list when naType is 2, else on AccountName.
        /// </summary>
        private void filterAccounts()
        {
            // Rebuilds the shown list from _masterCollection and sets each kept item's tick from
            // _checkedCodes under the busy flag, so the writes do not change the set.
            _isWorking = true;
            listOfAccountsData.Clear();
            _filteredCollection.Clear();

            if (string.IsNullOrWhiteSpace(SearchText))
            {
                // A blank or whitespace search shows every loaded item.
                for (int i = 0; i < _masterCollection.Count; i++)
                {
                    var item = _masterCollection[i];
                    item.isSelected = _checkedCodes.Contains(item.masterCode);
                    _filteredCollection.Add(item);
                    listOfAccountsData.Add(item);
                }
            }
            else
            {
                for (int i = 0; i < _masterCollection.Count; i++)
                {
                    // Uses the alias at the same index when _naType is 2 and the index is in
                    // range, and the account name otherwise.
                    string compareVal = _naType == 2 && i < _nameAliasList.Count
                        ? _nameAliasList[i]
                        : _masterCollection[i].accountName;

                    // A case-insensitive substring match, so "ash" matches "Cash". Null or empty
                    // names never match.
                    if (!string.IsNullOrEmpty(compareVal) &&
                        compareVal.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        var item = _masterCollection[i];
                        item.isSelected = _checkedCodes.Contains(item.masterCode);
                        _filteredCollection.Add(item);
                        listOfAccountsData.Add(item);
                    }
                }
            }

            _isWorking = false;
            // Runs after the busy flag is cleared so that the checkbox matches the filtered items.
            enableChkSelect();
        }

        /// <summary>
        /// Returns selected master codes as List&lt;long&gt;.
        /// </summary>
        public List<long> GetSelectedCodes()
        {
            // Returns a copy, in the set's enumeration order rather than the list order. It can
            // include codes that were never shown in the current load.
            return _checkedCodes.ToList();
        }

        /// <summary>
        /// Returns selected account names as List&lt;string&gt;.
        /// </summary>
        public List<string> GetSelectedNames()
        {
            // Names come only from the items in the latest load, in load order. A ticked code that
            // is not among them adds no name, so this list can be shorter than GetSelectedCodes.
            var names = new List<string>();
            foreach (var item in _masterCollection)
            {
                if (_checkedCodes.Contains(item.masterCode))
                    names.Add(item.accountName);
            }
            return names;
        }

        /// <summary>
        /// Returns a display name for the current ledger type, used in "No Selection" message.
        /// </summary>
        private string getMasterTypeName()
        {
            // Uses the same type numbers as initializeForLedgerType, in singular form for the "No
            // Selection" message.
            switch (_ledgerType)
            {
                case 9:  return "Bill Sundry";
                case 2:  return "Account";
                case 6:  return "Item";
                case 4:  return "Cost Centre";
                case 11: return "Mfg Centre";
                case 13: return "Sales Type";
                case 14: return "Purchase Type";
                case 19: return "Broker";
                case 20: return "Authorised Person";
                case 15: return "BOM";
                case 25: return "Tax Category";
                case 27: return "Employee";
                case 36: return "Contact";
                default: return "Master";
            }
        }

        public int GetLedgerType() => _ledgerType;

        private int getGroupMasterType(int ledgerType)
        {
            // Maps a ledger type to the master type used for its group names. Unlisted types, 19
            // included, fall back to 1.
            switch (ledgerType)
            {
                case 2:  return 1;
                case 6:  return 5;
                case 11: return 10;
                case 4:  return 3;
                case 27: return 28;
                case 36: return 34;
                default: return 1;
            }
        }

        // -------------------------------------------------------
        // IDataErrorInfo (no validation needed for this dialog)
        // -------------------------------------------------------

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                // No column is validated; every case returns null.
                string result = null;
                switch (columnName)
                {
                    case "selectedAccount":    break;
                    case "selectedGroupName":  break;
                    case "SearchText":         break;
                }
                return result;
            }
        }
    }

    /// <summary>Event args used for dialog result notification.</summary>
    public class SelectMastPopupResultEventArgs : EventArgs
    {
        /// <summary>
        /// True only when OK passed validation outside view mode.
        /// </summary>
        public bool IsSaved { get; }
        public SelectMastPopupResultEventArgs(bool isSaved) { IsSaved = isSaved; }
    }
}
