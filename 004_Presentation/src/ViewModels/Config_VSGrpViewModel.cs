/*
 * Edits which voucher series and GST accounts belong to a voucher series group, and saves, deletes
 * or adds groups. The group names come from the registry-resolved repository. When the view
 * validates a group (OnVoucherSeriesGroupValidated) or a popup returns a new group name
 * (OnPopupClosed), that group's configuration is loaded into _currentConfig, both grids are
 * rebuilt and ticked from it, and Save is enabled. Save runs on the dispatcher at Background
 * priority. It rebuilds the code collections from the ticked rows plus any loaded codes whose
 * series company settings keep out of the grid, then writes them through VchSeriesConfigService.
 * The row classes raise change notifications so checkbox bindings follow select-all and
 * configuration ticks.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged itself, and every setter raises PropertyChanged even when
    /// the value is unchanged.
    /// </summary>
    public class Config_VSGrpViewModel : INotifyPropertyChanged
    {
        // Voucher Series Group Management ViewModel for MVVM binding
        private bool _isSaving;
        private readonly MasterService _masterService;
        private readonly VchSeriesConfigService _vchSeriesConfigService;
        /// <summary>
        /// Stays null until a group is loaded. loadVchSeriesData then uses group code 0, and
        /// setSelectedItemCol creates the object if it is still null at save time.
        /// </summary>
        private VchSeriesGrpConfigDTO _currentConfig;
        /// <summary>
        /// Only exposed through VchType and forwarded in NavArgs; the series grid is not filtered
        /// by it.
        /// </summary>
        private int _vchType;
        private string _titleText;
        private string _selectedVoucherSeriesGroup;
        private bool _hideTaggedSeries;
        private bool _isAllVoucherTypesSelected;
        private bool _isAllGSTAccountsSelected;
        private bool _isPopupOpen;
        private Page _currentPopupPage;
        private bool _isSaveEnabled;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the property name when no argument is passed, as the IsSaving
        /// setter relies on.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        // ── Save-progress ───────────────────────────────────────────────
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Fired by VM; View subscribes → starts ring on TopMenu.
        /// Timeout is max wait — View completes the ring earlier via CompleteProgressRequested.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;

        /// <summary>Fired by VM at end of save work; View subscribes → completes ring.</summary>
        public event Action? CompleteProgressRequested;

        public int VchType => _vchType;
        public string titleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(titleText)); }
        }

        public string selectedVoucherSeriesGroup
        {
            get => _selectedVoucherSeriesGroup;
            set { _selectedVoucherSeriesGroup = value; OnPropertyChanged(nameof(selectedVoucherSeriesGroup)); }
        }

        public ObservableCollection<string> voucherSeriesGroupList { get; set; }

        public bool hideTaggedSeries
        {
            get => _hideTaggedSeries;
            // Toggling rebuilds the series grid through filterVoucherTypes. Rows are recreated
            // unticked and re-ticked only from _currentConfig, so ticks not yet saved are lost.
            set { _hideTaggedSeries = value; OnPropertyChanged(nameof(hideTaggedSeries)); filterVoucherTypes(); }
        }

        public bool isAllVoucherTypesSelected
        {
            get => _isAllVoucherTypesSelected;
            // Setting this to false unticks every shown row, including rows ticked from the loaded
            // configuration.
            set { _isAllVoucherTypesSelected = value; OnPropertyChanged(nameof(isAllVoucherTypesSelected)); selectAllVoucherTypes(value); }
        }

        public bool isAllGSTAccountsSelected
        {
            get => _isAllGSTAccountsSelected;
            set { _isAllGSTAccountsSelected = value; OnPropertyChanged(nameof(isAllGSTAccountsSelected)); selectAllGSTAccounts(value); }
        }

        public ObservableCollection<VoucherTypeItem> voucherTypesList { get; set; }
        public ObservableCollection<GSTAccountItem> gstAccountsList { get; set; }

        /// <summary>
        /// Assigned once in initializeCommands during construction.
        /// </summary>
        public ICommand saveCommand { get; set; }
        public ICommand addVoucherSeriesGroupCommand { get; set; }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        /// <summary>
        /// Paired with IsPopupOpen: OpenPopup sets both and ClosePopup and OnPopupClosed clear
        /// both.
        /// </summary>
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Only ever set to true in this class, after a group configuration has been loaded.
        /// </summary>
        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set { _isSaveEnabled = value; OnPropertyChanged(nameof(IsSaveEnabled)); }
        }

        // ── View → navigation event ──────────────────────────────────────
        public event EventHandler<NavArgs>? NavigationRequested;

        /// <summary>
        /// Raised from the success popup callbacks after a save or a delete.
        /// </summary>
        public event EventHandler? RequestClose;

        /// <summary>
        /// Carries the target name, entry mode and master details that the view's
        /// NavigationRequested handler uses to navigate.
        /// </summary>
        public class NavArgs : EventArgs
        {
            public short InputMode { get; set; }
            public short VchType { get; set; }
            public int Code { get; set; }
            public int MasterType { get; set; }
            public string? Target { get; set; }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Order matters here: the collections must exist before LoadData clears and fills them.
        /// LoadData runs while _currentConfig is still null, so every row starts unticked. TopMenu
        /// is built last, using the title set above.
        /// </summary>
        public Config_VSGrpViewModel(int vchType = 0)
        {
            _vchType = vchType;
            _masterService = new MasterService();
            _vchSeriesConfigService = new VchSeriesConfigService();

            titleText = "Voucher Series Group Management";

            initializeCollections();
            initializeCommands();
            LoadData();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText              = _titleText,
                    UsedForListing         = false,
                    StarSource             = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource      = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource          = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand            = new RelayCommand(backCmdExectute)
                }
            };
        }

        /// <summary>
        /// Goes back through the navigation service when it can. Otherwise it closes the window
        /// that holds the command parameter, if that parameter is a DependencyObject; any other
        /// parameter does nothing.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            var navService = Services.NavigationService.Instance;
            if (navService != null && navService.CanGoBack)
            {
                navService.GoBack();
                return;
            }

            if (obj is System.Windows.DependencyObject d)
            {
                var window = System.Windows.Window.GetWindow(d);
                window?.Close();
            }
        }

        /// <summary>
        /// Only voucherSeriesGroupList is filled here; the other two lists are filled later by
        /// LoadData.
        /// </summary>
        private void initializeCollections()
        {
            voucherSeriesGroupList = new ObservableCollection<string>();
            loadVchSeriesGroupList();

            voucherTypesList = new ObservableCollection<VoucherTypeItem>();
            gstAccountsList = new ObservableCollection<GSTAccountItem>();

        }



        /// <summary>
        /// Public so the group names can be refreshed. It clears and refills the names, and a null
        /// list from the repository leaves the list empty.
        /// </summary>
        public void loadVchSeriesGroupList()
        {
            voucherSeriesGroupList.Clear();
            List<VchSeriesGroupDTO>? list = ServiceRegistry.Resolve<IMasterServiceRepository>().getVchSeriesGroupList();
            if (list != null)
            {
                foreach (VchSeriesGroupDTO item in list)
                {
                    voucherSeriesGroupList.Add(item.Name);
                }
            }
        }

        private void initializeCommands()
        {
            saveCommand = new RelayCommand(saveExecute);
            addVoucherSeriesGroupCommand = new RelayCommand(addVoucherSeriesGroupExecute);
        }

        private void LoadData()
        {
            loadVchSeriesData();
            loadGSTAccountsData();
        }

        /// <summary>
        /// Rebuilds the series grid from every series. Types disabled by company settings are
        /// skipped, and, when hideTaggedSeries is on, so are series tagged in other groups. The
        /// remaining rows are then ticked from the loaded configuration.
        /// </summary>
        private void loadVchSeriesData()
        {
            voucherTypesList.Clear();

            var series = _masterService.loadAllVchSeries(true);
            // With no group loaded, the tagged-series lookup receives 0.
            int currentGroupCode = _currentConfig != null ? _currentConfig.TmpVchSerGrpCode : 0;

            // Build the "tagged" set once rather than per row.
            var taggedSet = hideTaggedSeries
                ? _vchSeriesConfigService.getSeriesCodesTaggedInOtherGroups(currentGroupCode)
                : null;

            foreach (var item in series)
            {
                if (!isSeriesAllowedByCompSettings(item.VchType))
                    continue;

                // taggedSet is only built when hideTaggedSeries is true, and that check comes
                // first, so the null set is never touched.
                if (hideTaggedSeries && taggedSet.Contains(item.TmpCode))
                    continue;

                voucherTypesList.Add(new VoucherTypeItem
                {
                    isSelected = false,
                    voucherType = Controller.Helpers.CommonFnc.vchType2FullName(item.VchType),
                    seriesName = item.SeriesName,
                    Code = item.TmpCode
                });
            }

            // Runs after the grid is complete, because it ticks existing rows by code.
            applyConfigToVoucherSeries();
        }

        /// <summary>
        /// Decides from company settings whether a series type can appear in the grid. For example,
        /// STOCK_TRANSFER appears only with MultiGodown, PRODUCTION and UNASSEMBLE never appear,
        /// and unlisted types always do. setSelectedItemCol uses the same test to keep hidden
        /// codes.
        /// </summary>
        private bool isSeriesAllowedByCompSettings(int vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.STOCK_TRANSFER:
                    return CompSettings.MultiGodown;
                case VoucherConstants.PRODUCTION:
                case VoucherConstants.UNASSEMBLE:
                    return false;
                case VoucherConstants.SALARY_CALCULATION:
                    return CompSettings.EnablePayroll;
                case VoucherConstants.CALL_RECEIPT:
                case VoucherConstants.CALL_ALLOCATION:
                case VoucherConstants.CALL_REPORT:
                    return CompSettings.EnableCRMEnquiryMgmt || CompSettings.EnableCRMSupportMgmt;
                case VoucherConstants.PURCHASE_INDENT:
                    return CompSettings.EnableIndentMgmt;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Lists every account from getGSTINDIAAccList unticked, then ticks those in the loaded
        /// configuration.
        /// </summary>
        private void loadGSTAccountsData()
        {
            gstAccountsList.Clear();

            var accounts = _masterService.getGSTINDIAAccList();
            foreach (var account in accounts)
            {
                gstAccountsList.Add(new GSTAccountItem
                {
                    isSelected = false,
                    accountName = account.tmpMasterName,
                    Code = account.TmpCode
                });
            }

            applyConfigToGSTAccounts();
        }
        /// <summary>
        /// Marks saving, asks the view to start its progress ring with a 10 second limit, and
        /// queues the work at Background priority, below rendering, so the ring can show before the
        /// work runs.
        /// </summary>
        private void saveExecute(object obj)
        {
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    try
                    {
                        // These early returns still pass through finally, so IsSaving is reset and
                        // the ring completes.
                        if (string.IsNullOrWhiteSpace(selectedVoucherSeriesGroup))
                        {
                            PopupService.Instance.FieldInvalidMsg("Please select a Voucher Series Group.", "Validation");
                            return;
                        }
                        // Must run before the count check, because it creates _currentConfig when
                        // no group was loaded.
                        setSelectedItemCol();

                        // The count includes re-added hidden codes, so a group whose only series
                        // are hidden by company settings still passes.
                        if (_currentConfig.VchSeriesCodeCol.Count == 0)
                        {
                            PopupService.Instance.FieldInvalidMsg("No Series is Selected.", "Invalid Selection !");
                            return;
                        }

                        // Writes only the series group configuration; the group master itself is
                        // not written here.
                        _vchSeriesConfigService.saveVchSeriesGrpConfig(_currentConfig);

                        PopupService.Instance.ShowSuccess(
                            "Saved",
                            "Configuration saved successfully.",
                            () => RequestClose?.Invoke(this, EventArgs.Empty));
                    }
                    catch (Exception ex)
                    {
                        // Any failure in validation, collection or saving ends here, and the
                        // finally block still completes the ring.
                        PopupService.Instance.ShowError("Error", $"Error saving configuration: {ex.Message}");
                    }
                    finally
                    {
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        /// <summary>
        /// Rebuilds VchSeriesCodeCol and VatAccCol in place from the ticked rows. Example: the
        /// loaded codes are {5, 9, 12}, the grid shows 5 and 9, and the user unticks 9; series 12
        /// has type PRODUCTION, which the grid never shows, so the result is {5, 12}.
        /// </summary>
        private void setSelectedItemCol()
        {
            // Preserve the series codes (VchSeriesCodeCol) that loadVchSeriesGrpConfig has populated.
            var preservedSeriesCodes = new List<int>();
            // Copies the loaded codes before the collections are cleared below, since they are
            // cleared in place.
            if (_currentConfig?.VchSeriesCodeCol != null)
            {
                foreach (var raw in _currentConfig.VchSeriesCodeCol)
                {
                    // Codes that Convert.ToInt32 cannot convert are dropped.
                    try { preservedSeriesCodes.Add(Convert.ToInt32(raw)); }
                    catch { /* skip malformed codes from the loaded config */ }
                }
            }

            // ── Ensure _currentConfig is non-null BEFORE the first use. ──
            if (_currentConfig == null)
            {
                // No group was loaded, so the group code is looked up from the selected name and
                // cast from long to int.
                long groupCode = _masterService.getMasterCode(selectedVoucherSeriesGroup, MasterConstants.VCH_SERIES_GRP_MAST);
                _currentConfig = new VchSeriesGrpConfigDTO
                {
                    TmpVchSerGrpCode = (int)groupCode,
                    VchSeriesCodeCol = new System.Collections.Generic.List<object>(),
                    VatAccCol = new System.Collections.Generic.List<object>()
                };
            }
            else
            {
                // Clears in place, so the codes copied above are the only record of the loaded
                // selection.
                _currentConfig.VchSeriesCodeCol.Clear();
                _currentConfig.VatAccCol.Clear();
            }

            // Add selected series from this view
            foreach (var item in voucherTypesList)
            {
                if (item.isSelected)
                {
                    _currentConfig.VchSeriesCodeCol.Add(item.Code);
                }
            }

            // Re-add the preserved codes that aren't in the Add Voucher Series grid,
            // for series whose type company settings keep out of this view.
            if (preservedSeriesCodes.Count > 0)
            {
                // For codes shown in the grid, the ticks alone decide membership, so they are
                // skipped here.
                var inAddGrid = new HashSet<int>(voucherTypesList.Select(v => v.Code));
                // GroupBy keeps the first series for a repeated code, so ToDictionary does not
                // throw on duplicate codes.
                var vchTypeBySeriesCode = _masterService
                    .loadAllVchSeries(true)
                    .GroupBy(s => s.TmpCode)
                    .ToDictionary(g => g.Key, g => g.First().VchType);

                foreach (var code in preservedSeriesCodes)
                {
                    if (inAddGrid.Contains(code))
                        continue;

                    // Codes that no longer match any series are dropped.
                    if (!vchTypeBySeriesCode.TryGetValue(code, out int vchType))
                        continue;

                    // Only codes whose type company settings hide are re-added. A code kept out of
                    // the grid for another reason, such as the tagged filter, is not re-added.
                    if (!isSeriesAllowedByCompSettings(vchType))
                        _currentConfig.VchSeriesCodeCol.Add(code);
                }
            }

            // Collect AgainstRef (VAT GST Accounts)
            foreach (var item in gstAccountsList)
            {
                if (item.isSelected)
                {
                    _currentConfig.VatAccCol.Add(item.Code);
                }
            }
        }


        /// <summary>
        /// Asks the view to open the add-group page with code 0; the view decides how to handle the
        /// request.
        /// </summary>
        private void addVoucherSeriesGroupExecute(object obj)
        {
            NavigationRequested?.Invoke(this, new NavArgs
            {
                Target = "AddSeriesGroup",
                VchType = (short)_vchType,
                InputMode = 1,   // EntryMode.Add
                Code = 0,
                MasterType = MasterConstants.VCH_SERIES_GRP_MAST
            });
        }

        /// <summary>Called by the pane host when the inner popup page signals close.</summary>
        public void OnPopupClosed(string? newGroupName = null)
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;

            // A blank name only closes the popup and leaves the current group and grids unchanged.
            if (!string.IsNullOrWhiteSpace(newGroupName))
            {
                _selectedVoucherSeriesGroup = newGroupName;
                OnPropertyChanged(nameof(selectedVoucherSeriesGroup));

                // A code of 0 or less loads nothing and leaves Save as it was.
                int groupCode = _masterService.getMasterCode(newGroupName, MasterConstants.VCH_SERIES_GRP_MAST);
                if (groupCode > 0)
                {
                    string errMsg = "";
                    _currentConfig = _masterService.loadVchSeriesGrpConfig(groupCode, ref errMsg);
                    if (!string.IsNullOrEmpty(errMsg))
                        PopupService.Instance.ShowError("Error", errMsg);

                    loadVchSeriesData();
                    loadGSTAccountsData();
                    IsSaveEnabled = true;
                }
            }
        }

        /// <summary>
        /// The page is assigned before the popup opens, so its content is in place when IsPopupOpen
        /// turns true.
        /// </summary>
        public void OpenPopup(Page page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        private void filterVoucherTypes()
        {
            // Reload and filter based on checkbox
            loadVchSeriesData();
        }

        /// <summary>
        /// Affects only the rows currently in the grid; a later reload re-ticks them from
        /// _currentConfig.
        /// </summary>
        private void selectAllVoucherTypes(bool isSelected)
        {
            foreach (var item in voucherTypesList)
            {
                item.isSelected = isSelected;
            }
        }

        private void selectAllGSTAccounts(bool isSelected)
        {
            foreach (var item in gstAccountsList)
            {
                item.isSelected = isSelected;
            }
        }

        // Called from View (Code-Behind) after validation
        public void OnVoucherSeriesGroupValidated(int groupCode)
        {
            string errMsg = "";
            // A load error is shown, but the grids are still rebuilt and Save is enabled; if the
            // returned configuration is null, every row stays unticked.
            _currentConfig = _masterService.loadVchSeriesGrpConfig(groupCode, ref errMsg);
            if (!string.IsNullOrEmpty(errMsg))
                PopupService.Instance.ShowError("Error", errMsg);

            loadVchSeriesData();
            loadGSTAccountsData();
            IsSaveEnabled = true;
        }

        /// <summary>
        /// Checks in order whether a group is loaded, whether the detailed audit trail is off, and
        /// whether no transactions use the group. Only then does it ask for confirmation; each
        /// failed check returns early.
        /// </summary>
        public void deleteGroup()
        {
            if (_currentConfig == null || _currentConfig.TmpVchSerGrpCode <= 0)
                return;

            if (CompSettings.MaintainDetailedCheckList)
            {
                PopupService.Instance.ShowError(
                    "Cannot Delete",
                    "You Can not delete Masters as Detailed Audit Trail is enabled."
                );
                return;
            }

            int groupCode = _currentConfig.TmpVchSerGrpCode;
            string errMsg = "";
            if (_masterService.isTranExistForMaster(groupCode, MasterConstants.VCH_SERIES_GRP_MAST, ref errMsg))
            {
                PopupService.Instance.ShowError("Cannot Delete",
                    string.IsNullOrEmpty(errMsg) ? "Transactions exist for this master." : errMsg);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete ?",
                "Delete this group ?",
                "Yes", "No",
                result =>
                {
                    // Only a result of 1 deletes; any other result does nothing.
                    if (result == 1)
                    {
                        string deleteErr = "";
                        // The group's series configuration is removed first, and only the master
                        // deletion's result decides which message is shown.
                        _vchSeriesConfigService.deleteVchSeriesGrpConfig(groupCode);
                        if (_masterService.deleteMasterByCode(groupCode, ref deleteErr))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Group deleted successfully.",
                                () => RequestClose?.Invoke(this, EventArgs.Empty));
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", deleteErr);
                        }
                    }
                });
        }

        /// <summary>
        /// Compares every row with every stored code, converting each stored object to int;
        /// conversion failures are ignored and the row stays unticked.
        /// </summary>
        private void applyConfigToVoucherSeries()
        {
            if (_currentConfig == null || _currentConfig.VchSeriesCodeCol == null)
                return;

            // VchSeriesCodeCol stores object codes (JSON-deserialized) — convert to int for matching
            foreach (var item in voucherTypesList)
            {
                foreach (var raw in _currentConfig.VchSeriesCodeCol)
                {
                    try { if (Convert.ToInt32(raw) == item.Code) { item.isSelected = true; break; } }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Converts each stored object to int and ticks the account row with a matching code.
        /// </summary>
        private void applyConfigToGSTAccounts()
        {
            if (_currentConfig == null || _currentConfig.VatAccCol == null)
                return;

            // VatAccCol stores object codes (JSON-deserialized) — convert to int for matching
            foreach (var item in gstAccountsList)
            {
                foreach (var raw in _currentConfig.VatAccCol)
                {
                    if (Convert.ToInt32(raw) == item.Code) { item.isSelected = true; break; }
                }
            }
        }
    }

    /// <summary>
    /// One row of the series grid. Code is set when the row is created and raises no change
    /// notification.
    /// </summary>
    public class VoucherTypeItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _voucherType;
        private string _seriesName;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        public int Code { get; set; }
        public bool isSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(isSelected)); }
        }

        public string voucherType
        {
            get => _voucherType;
            set { _voucherType = value; OnPropertyChanged(nameof(voucherType)); }
        }

        public string seriesName
        {
            get => _seriesName;
            set { _seriesName = value; OnPropertyChanged(nameof(seriesName)); }
        }
    }

    /// <summary>
    /// One row of the GST account grid, matched to the configuration by Code.
    /// </summary>
    public class GSTAccountItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _accountName;

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public int Code { get; set; }

        public bool isSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(isSelected)); }
        }

        public string accountName
        {
            get => _accountName;
            set { _accountName = value; OnPropertyChanged(nameof(accountName)); }
        }
    }
}
