/*
 * Drives a head-office screen that picks a branch, shows which master types and voucher series
 * sync between head office and that branch, and saves those settings. Branch names and aliases go
 * into one list keyed to branch codes. Choosing an entry loads that branch's configuration into
 * _loaded, and populateFromLoaded turns it into the two grids and eight opening-balance and
 * bank-reconciliation flags. When sync is on but the branch has no voucher series group, a chain
 * of prompts can create and tag a group and then a user, each step continuing in a callback once
 * its window returns. save checks the grids through the service, sends a request built from
 * _loaded and the grids, stores the central server address, and then resets the screen.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Holds one branch at a time: the text in SelectedBranch, the snapshot in _loaded and the
    /// grids built from it are meant to agree, and save checks the first two before it writes.
    /// </summary>
    public class frmConfigDataSyncHOViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Null when the service could not be constructed; the public entry points test for null,
        /// so the screen still opens with an empty branch list, and save reports the service as
        /// unavailable.
        /// </summary>
        private readonly HeadOfficeConfigService _service;

        /// <summary>
        /// Last branch configuration loaded by loadBranch or reloaded after tagging; the grids, the
        /// prompts and the save request all read from it. An unknown selection or a failed load
        /// leaves it as it was, and only resetAfterSave clears it.
        /// </summary>
        private HeadOfficeConfigLoadResult _loaded;

        private string _selectedBranch;
        private bool _enableDataSync;
        private string _serverName;

        private bool _updateAccountOpBalInHO;
        private bool _updateItemOpBalInHO;
        private bool _updateCostCentreOpBalInHO;
        private bool _updateAccountOpBalInBO;
        private bool _updateItemOpBalInBO;
        private bool _updateCostCentreOpBalInBO;
        private bool _updateBankRecoInHO;
        private bool _updateBankRecoInBO;

        /// <summary>
        /// Maps each list entry (a trimmed name or alias, possibly with a " [code]" suffix) to its
        /// branch code; the comparer is case-insensitive, so "north" typed by the user finds
        /// "North".
        /// </summary>
        private readonly Dictionary<string, long> _branchByNameAlias
            = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Maps an alias entry to the name entry of the same branch, so that picking an alias can
        /// switch the shown text to the branch's name.
        /// </summary>
        private readonly Dictionary<string, string> _nameEntryByAlias
            = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public frmConfigDataSyncHOViewModel()
        {
            try
            {
                // A failure here is swallowed so the window can still open; _service then stays
                // null.
                _service = new HeadOfficeConfigService();
            }
            catch
            {

                _service = null;
            }

            BranchList = new ObservableCollection<string>();
            MasterConfigRows = new ObservableCollection<MasterConfigRow>();
            VoucherConfigRows = new ObservableCollection<VoucherConfigRow>();

            // Runs after BranchList is created, since it fills that collection.
            loadBranches();
            // Any failure reading the central server setting leaves ServerName null, which shows
            // as blank and is saved as an empty string.
            try { _serverName = DataSyncBOConfigService.LoadCentralServerConfig()?.CentralSvrIP; } catch { }

            SaveCommand = new RelayCommand(save);
            QuitCommand = new RelayCommand(quit);
            // The back arrow uses the same quit handler as QuitCommand, so both raise
            // RequestClose.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Head Office Data Sync Configuration",
                    UsedForListing = false,

                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(quit)
                }
            };
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Raised by quit for whoever hosts this view model; nothing here closes a window itself.
        /// </summary>
        public event EventHandler RequestClose;

        public ObservableCollection<string> BranchList { get; set; }

        /// <summary>
        /// The Central Server IP of the data-sync service the branches send to (as a branch's configuration names it);
        /// the head office exchanges with that service's head-office side.
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; OnPropertyChanged(nameof(ServerName)); }
        }

        public string SelectedBranch
        {
            get { return _selectedBranch; }
            // Picking the same entry again does nothing, so the branch is not reloaded. Any other
            // value, including typed text that matches no entry, goes to loadBranch, which ignores
            // unknown text and keeps the previous _loaded.
            set
            {
                if (_selectedBranch == value)
                    return;
                _selectedBranch = value;
                OnPropertyChanged(nameof(SelectedBranch));
                loadBranch(value);
            }
        }

        public bool EnableDataSync
        {
            get { return _enableDataSync; }
            // This setter runs only on user changes: loadBranch and resetAfterSave write the field
            // directly, so loading a branch neither repopulates twice nor starts prompts here.
            // Turning sync on rebuilds the grids from the stored settings in _loaded. Turning it
            // off clears the grids and flags but keeps _loaded, so switching it back on restores
            // them.
            set
            {
                if (_enableDataSync == value)
                    return;
                _enableDataSync = value;
                OnPropertyChanged(nameof(EnableDataSync));

                if (value)
                {
                    populateFromLoaded();

                    // A group code of 0 means no voucher series group is tagged to the branch.
                    // Unlike in loadBranch, the prompts start at once and have no final callback.
                    if (_loaded != null && _loaded.VchSeriesGrpCode == 0)
                    {
                        runBranchNotReadyPrompts();
                    }
                }
                else
                {
                    clearConfig();
                }
            }
        }

        /// <summary>
        /// Row numbers start at 1 in load order and are the numbers quoted in the duplicate
        /// messages.
        /// </summary>
        public ObservableCollection<MasterConfigRow> MasterConfigRows { get; set; }

        /// <summary>
        /// This and the other five opening-balance flags are forced to false by populateFromLoaded
        /// when the branch has no master rows.
        /// </summary>
        public bool UpdateAccountOpBalInHO
        {
            get { return _updateAccountOpBalInHO; }
            set { _updateAccountOpBalInHO = value; OnPropertyChanged(nameof(UpdateAccountOpBalInHO)); }
        }

        public bool UpdateItemOpBalInHO
        {
            get { return _updateItemOpBalInHO; }
            set { _updateItemOpBalInHO = value; OnPropertyChanged(nameof(UpdateItemOpBalInHO)); }
        }

        public bool UpdateCostCentreOpBalInHO
        {
            get { return _updateCostCentreOpBalInHO; }
            set { _updateCostCentreOpBalInHO = value; OnPropertyChanged(nameof(UpdateCostCentreOpBalInHO)); }
        }

        public bool UpdateAccountOpBalInBO
        {
            get { return _updateAccountOpBalInBO; }
            set { _updateAccountOpBalInBO = value; OnPropertyChanged(nameof(UpdateAccountOpBalInBO)); }
        }

        public bool UpdateItemOpBalInBO
        {
            get { return _updateItemOpBalInBO; }
            set { _updateItemOpBalInBO = value; OnPropertyChanged(nameof(UpdateItemOpBalInBO)); }
        }

        public bool UpdateCostCentreOpBalInBO
        {
            get { return _updateCostCentreOpBalInBO; }
            set { _updateCostCentreOpBalInBO = value; OnPropertyChanged(nameof(UpdateCostCentreOpBalInBO)); }
        }

        public ObservableCollection<VoucherConfigRow> VoucherConfigRows { get; set; }

        /// <summary>
        /// Computed from row counts, so collection changes don't announce them; populateFromLoaded
        /// and clearConfig raise their change notifications by hand.
        /// </summary>
        public bool HasMasterRows { get { return MasterConfigRows.Count > 0; } }

        public bool HasVoucherRows { get { return VoucherConfigRows.Count > 0; } }

        /// <summary>
        /// Both bank reconciliation flags are forced to false by populateFromLoaded when there are
        /// no voucher rows.
        /// </summary>
        public bool UpdateBankRecoInHO
        {
            get { return _updateBankRecoInHO; }
            set { _updateBankRecoInHO = value; OnPropertyChanged(nameof(UpdateBankRecoInHO)); }
        }

        public bool UpdateBankRecoInBO
        {
            get { return _updateBankRecoInBO; }
            set { _updateBankRecoInBO = value; OnPropertyChanged(nameof(UpdateBankRecoInBO)); }
        }

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        /// <summary>
        /// Rebuilds the list in two passes, all names first and then all aliases, so every name is
        /// placed before any alias and a clashing alias gets the code suffix instead. Example:
        /// branch 5 named "North" and branch 9 named "East" with alias "North": pass one adds
        /// "North"→5 and "East"→9; pass two adds "North [9]"→9 and maps it to "East".
        /// </summary>
        private void loadBranches()
        {
            if (_service == null) return;
            try
            {
                _branchByNameAlias.Clear();
                _nameEntryByAlias.Clear();
                BranchList.Clear();

                var all = _service.LoadBranches();

                var primaryDisplay = new Dictionary<long, string>();
                // A blank name, or one whose suffixed form is also taken, stores null here, so
                // that branch's alias is listed but never mapped to a name entry.
                foreach (var b in all)
                    primaryDisplay[b.Code] = addBranchEntry(b.Name, b.Code);

                foreach (var b in all)
                {
                    string aliasEntry = addBranchEntry(b.Alias, b.Code);
                    // An alias equal to its own branch's name returns the name entry itself, so no
                    // mapping is added for it.
                    if (aliasEntry != null
                        && primaryDisplay.TryGetValue(b.Code, out var canonical)
                        && canonical != null
                        && aliasEntry != canonical)
                    {
                        _nameEntryByAlias[aliasEntry] = canonical;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns the entry text now held for the branch, or null when the text is blank or cannot
        /// be placed. The same text for the same code is reused without being listed twice. The
        /// same text for another code gets " [code]" appended, and if that is also taken the branch
        /// gets no entry for this text.
        /// </summary>
        private string addBranchEntry(string nameOrAlias, long branchCode)
        {
            string entry = (nameOrAlias ?? "").Trim();
            if (entry.Length == 0) return null;

            if (_branchByNameAlias.TryGetValue(entry, out long existing))
            {
                if (existing == branchCode) return entry;
                entry = entry + " [" + branchCode + "]";
                if (_branchByNameAlias.ContainsKey(entry)) return null;
            }

            _branchByNameAlias[entry] = branchCode;
            BranchList.Add(entry);
            return entry;
        }

        /// <summary>
        /// Loads the branch named by a list entry. Unknown text returns at once, and a load error
        /// shows a message; in both cases the grids and _loaded keep the previous branch.
        /// </summary>
        private void loadBranch(string branchNameOrAlias)
        {
            if (_service == null || string.IsNullOrWhiteSpace(branchNameOrAlias)) return;

            string entry = branchNameOrAlias.Trim();
            if (!_branchByNameAlias.TryGetValue(entry, out long branchCode))
                return;

            HeadOfficeConfigLoadResult result;
            try { result = _service.LoadForBranch(branchCode); }
            catch (Exception ex)
            {
                showError("Could not load branch: " + ex.Message);
                return;
            }

            _loaded = result;

            // When an alias was picked, the field is written directly to show the branch's name
            // entry without going back through the setter and loading a second time; the
            // notification updates the box.
            if (_nameEntryByAlias.TryGetValue(entry, out string canonicalDisplay))
            {
                _selectedBranch = canonicalDisplay;
                OnPropertyChanged(nameof(SelectedBranch));
            }

            // Written past the setter so that populate or clear below runs once, and the not-ready
            // prompts are queued instead of run inline.
            _enableDataSync = result.EnableDataSync;
            OnPropertyChanged(nameof(EnableDataSync));

            if (result.EnableDataSync)
            {
                if (result.VchSeriesGrpCode == 0)
                {
                    // BeginInvoke queues the prompts until the current binding update finishes,
                    // and populateFromLoaded below runs first, so the grids are filled when the
                    // first popup appears. Without a current Application nothing is queued.
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        runBranchNotReadyPrompts(() =>
                        {
                            // _loaded is read again here because tagBranchAfterSeriesCreation may
                            // have reloaded it with a nonzero group code; the error shows only if
                            // the group is still missing.
                            if (_loaded != null && _loaded.VchSeriesGrpCode == 0)
                            {
                                showError("Voucher series group must to be tagged with Branch for offline data synchronization.");
                            }
                        });
                    }));
                }

                populateFromLoaded();
            }
            else
            {
                clearConfig();
            }
        }

        /// <summary>
        /// Replaces both grids from _loaded, numbering each from 1, and sets the eight flags
        /// through their setters so the bindings update. The voucher grid's HO columns are filled
        /// from the SendHo fields, and mapVisibleVoucherRows maps them back the same way.
        /// </summary>
        private void populateFromLoaded()
        {
            if (_loaded == null) return;

            MasterConfigRows.Clear();
            int sNo = 1;
            foreach (var m in _loaded.Masters)
                MasterConfigRows.Add(new MasterConfigRow
                {
                    SNo = sNo++,
                    VMType = m.VMType,
                    MasterType = m.MasterTypeName,
                    AllowCreationInBO = m.AllowCreateInBO,
                    AllowModificationInBO = m.AllowModifyInBO,
                    SendHOCreationToBO = m.SendHoCreationToBO,
                    SendHOModificationToBO = m.SendHoModificationToBO
                });

            VoucherConfigRows.Clear();
            sNo = 1;
            foreach (var v in _loaded.Vouchers)
                VoucherConfigRows.Add(new VoucherConfigRow
                {
                    SNo = sNo++,
                    VMType = v.VMType,
                    SeriesCode = v.SeriesCode,
                    VoucherType = v.VoucherTypeName,
                    SeriesName = v.SeriesName,
                    AllowCreationInBO = v.AllowCreateInBO,
                    AllowModificationInBO = v.AllowModifyInBO,
                    AllowCreationInHO = v.SendHoCreationToBO,
                    AllowModificationInHO = v.SendHoModificationToBO
                });

            var cfg = _loaded.FullConfig;
            // Example: a branch with voucher rows but no master rows gets all six opening-balance
            // flags set to false whatever FullConfig holds, while the two bank reconciliation
            // flags follow the stored values.
            bool hasMasters = MasterConfigRows.Count > 0;
            bool hasVouchers = VoucherConfigRows.Count > 0;
            UpdateAccountOpBalInHO = hasMasters && cfg.AccountOpeningBalance.UpdateInHO;
            UpdateAccountOpBalInBO = hasMasters && cfg.AccountOpeningBalance.UpdateInBO;
            UpdateItemOpBalInHO = hasMasters && cfg.ItemOpeningBalance.UpdateInHO;
            UpdateItemOpBalInBO = hasMasters && cfg.ItemOpeningBalance.UpdateInBO;
            UpdateCostCentreOpBalInHO = hasMasters && cfg.CostCentreOpeningBalance.UpdateInHO;
            UpdateCostCentreOpBalInBO = hasMasters && cfg.CostCentreOpeningBalance.UpdateInBO;
            UpdateBankRecoInHO = hasVouchers && cfg.BankReconciliation.UpdateInHO;
            UpdateBankRecoInBO = hasVouchers && cfg.BankReconciliation.UpdateInBO;

            OnPropertyChanged(nameof(HasMasterRows));
            OnPropertyChanged(nameof(HasVoucherRows));
        }

        /// <summary>
        /// Leaves _loaded, SelectedBranch and EnableDataSync as they are.
        /// </summary>
        private void clearConfig()
        {
            MasterConfigRows.Clear();
            VoucherConfigRows.Clear();
            UpdateAccountOpBalInHO = false;
            UpdateAccountOpBalInBO = false;
            UpdateItemOpBalInHO = false;
            UpdateItemOpBalInBO = false;
            UpdateCostCentreOpBalInHO = false;
            UpdateCostCentreOpBalInBO = false;
            UpdateBankRecoInHO = false;
            UpdateBankRecoInBO = false;
            OnPropertyChanged(nameof(HasMasterRows));
            OnPropertyChanged(nameof(HasVoucherRows));
        }

        /// <summary>
        /// Starts the prompt chain. onComplete is passed along to whichever step ends the chain,
        /// and is called straight away when there is no branch or service to ask about.
        /// </summary>
        private void runBranchNotReadyPrompts(Action onComplete = null)
        {
            if (_loaded == null || _service == null)
            {
                onComplete?.Invoke();
                return;
            }

            promptCreateSeriesGroup(onComplete);
        }

        private void promptCreateSeriesGroup(Action onComplete)
        {
            // A choice of 1 creates a series group and then moves to the user prompt once that
            // window returns. A choice of 3 ends the chain. Any other value skips ahead to the
            // user prompt.
            const string message = "You have not tagged voucher series group in this branch yet." +
                                   "Do you want us to create ?";

            int choice = PopupService.Instance.AskYesNoCancel(message, "Branch Information");
            if (choice == 1)
            {
                openBranchSeriesCreation(() => promptTagUser(onComplete));
            }
            else if (choice == 3)
            {
                onComplete?.Invoke();
                return;
            }
            else
            {
                promptTagUser(onComplete);
            }
        }

        private void promptTagUser(Action onComplete)
        {
            // Asks only when the service reports that no user is tagged with the branch. This
            // relies on _loaded and _service being non-null, which runBranchNotReadyPrompts checks
            // before the chain starts.
            if (_service.IsBranchTaggedInAnyUser(_loaded.BranchCode))
            {
                onComplete?.Invoke();
                return;
            }

            const string message = "This branch is not been tagged in any user(s).Do you wish to tag it now ?";

            if (PopupService.Instance.AskYesNoCancel(message, "Branch Information")
                == 1)
            {
                openBranchUserTagging(onComplete);
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Opens series creation preset to select all series and group them under one group named
        /// after the branch. Tagging happens only if that window reports EntryDone. The group name
        /// is read back from its view model, so a name changed there is the one tagged. onReturn
        /// runs either way.
        /// </summary>
        private void openBranchSeriesCreation(Action onReturn)
        {
            var win = new FrmMultipleVchSeries();
            var vm = (FrmMultipleVchSeriesViewModel)win.DataContext;
            vm.SelectAll = true;
            vm.SpecifySeriesGroupName = _loaded.BranchName ?? "";
            vm.GroupAllSeries = true;

            NavigationService.Instance.NavigateToAndOnReturn(win, () =>
            {
                if (vm.EntryDone)
                    tagBranchAfterSeriesCreation(vm.SpecifySeriesGroupName);
                onReturn?.Invoke();
            });
        }

        /// <summary>
        /// Tags the branch and, on success, reloads it so that _loaded.VchSeriesGrpCode holds the
        /// new group; save's checks and the chain's final check read that field. A failed reload
        /// keeps the old snapshot and leaves the grids untouched.
        /// </summary>
        private void tagBranchAfterSeriesCreation(string groupName)
        {
            if (_loaded == null || _service == null)
                return;

            string err = _service.TagBranchWithSeriesGroup(_loaded.BranchName, groupName, out long newGroupCode);
            if (err != null)
            {
                showError(err);
                return;
            }

            try
            {
                var result = _service.LoadForBranch(_loaded.BranchCode);
                _loaded = result;
            }
            catch (Exception ex)
            {
                showError("Could not reload branch after tagging: " + ex.Message);
                return;
            }

            populateFromLoaded();
        }

        /// <summary>
        /// Prefills the user profile form from the branch name and marks the new user as tied to
        /// that branch; the chain continues on return whatever was done there.
        /// </summary>
        private void openBranchUserTagging(Action onReturn)
        {
            string branchName = _loaded.BranchName ?? "";
            var win = new FrmUserProfile(1, "");
            var vm = (FrmUserProfileViewModel)win.DataContext;
            vm.UserName = branchName;
            vm.Password = branchName;
            vm.RecheckPassword = branchName;
            vm.SpecifyBranchForUser = true;
            vm.BranchForUser = branchName;

            NavigationService.Instance.NavigateToAndOnReturn(win, () => onReturn?.Invoke());
        }

        /// <summary>
        /// Stops at the first failing check with a message. It checks the service, then checks that
        /// the selection matches _loaded, then runs the sync checks in the order below. With sync
        /// off none of those checks run, and the request carries the grids that clearConfig
        /// emptied.
        /// </summary>
        private void save(object parameter)
        {
            if (_service == null)
            {
                showError("Data sync configuration service is not available.");
                return;
            }
            // The selected text must name the branch held in _loaded: resetAfterSave clears
            // _loaded, and an unknown entry or a failed load leaves the previous branch in it.
            if (_loaded == null || string.IsNullOrWhiteSpace(SelectedBranch)
                || !_branchByNameAlias.TryGetValue(SelectedBranch.Trim(), out long selectedCode)
                || selectedCode != _loaded.BranchRefId)
            {
                showError("Please select a Branch.");
                return;
            }

            if (EnableDataSync)
            {

                // Mapped here for the service checks; the request below maps the grid again.
                var visibleVouchers = mapVisibleVoucherRows();

                string seriesGrpErr = _service.ValidateSeriesGroupTagged(_loaded.VchSeriesGrpCode);
                if (seriesGrpErr != null) { showError(seriesGrpErr); return; }

                // At least one master row must have one of its four ticks on.
                if (!MasterConfigRows.Any(isMasterConfigured))
                {
                    showError("Master Type configuration can not be blank.");
                    return;
                }
                if (!checkMasterDuplicates()) return;

                seriesGrpErr = _service.ValidateSeriesMembership(_loaded.VchSeriesGrpCode, visibleVouchers);
                if (seriesGrpErr != null) { showError(seriesGrpErr); return; }

                if (!VoucherConfigRows.Any(isVoucherConfigured))
                {
                    showError("Voucher Series configuration can not be blank.");
                    return;
                }
                if (!checkVoucherDuplicates()) return;

                // Per row, creation from the branch and creation from head office can't both be
                // ticked; the modification columns are not checked against each other.
                foreach (var v in VoucherConfigRows)
                {
                    if (v.AllowCreationInBO && v.AllowCreationInHO)
                    {
                        const string message = "Configuration for sending voucher from Branch Office" +
                                               " to Head Office and Head Office to Branch Office are" +
                                               " not possible at a time.";

                        showError(message);
                        return;
                    }
                }

                // Once the user agrees, SetSeriesToManual changes those series here, before the
                // cross-branch check and the save run.
                var notRequiredSeries = _service.GetNotRequiredSeries(visibleVouchers);
                if (notRequiredSeries.Count > 0)
                {
                    const string message = "Numbering Type of some voucher series in this configuration" +
                                           " are 'NOT REQUIRED'. Do you want to do it manual otherwise you can not proceed ?";

                    if (!PopupService.Instance.AskYesNo(message, "Invalid Series Config !"))
                        return;

                    string err = null;
                    if (!_service.SetSeriesToManual(notRequiredSeries, ref err))
                    {
                        showError(err ?? "Could not update voucher numbering.");
                        return;
                    }
                }

                seriesGrpErr = _service.ValidateCrossBranch(_loaded.BranchCode, visibleVouchers);
                if (seriesGrpErr != null)
                {
                    showError(seriesGrpErr);
                    return;
                }

            }

            // Carries the values load returned (stamp, existing blob, group code, stored config)
            // back to the service together with the grids and flags as they now stand.
            var request = new HeadOfficeConfigSaveRequest
            {
                BranchCode = _loaded.BranchCode,
                Stamp = _loaded.Stamp,
                ExistingBlob = _loaded.ExistingBlob,
                VchSeriesGrpCode = _loaded.VchSeriesGrpCode,
                EnableDataSync = EnableDataSync,
                LoadedConfig = _loaded.FullConfig,
                VisibleMasters = mapVisibleMasterRows(),
                VisibleVouchers = mapVisibleVoucherRows(),
                AccOpBalHO = UpdateAccountOpBalInHO,
                AccOpBalBO = UpdateAccountOpBalInBO,
                ItemOpBalHO = UpdateItemOpBalInHO,
                ItemOpBalBO = UpdateItemOpBalInBO,
                CCOpBalHO = UpdateCostCentreOpBalInHO,
                CCOpBalBO = UpdateCostCentreOpBalInBO,
                BankRecoHO = UpdateBankRecoInHO,
                BankRecoBO = UpdateBankRecoInBO
            };

            var result = _service.Save(request);
            if (!result.Success)
            {
                showError(result.Error);
                return;
            }
            // The head office's server setting, under its own company code (the Company Code its branches name).
            var server = DataSyncBOConfigService.LoadCentralServerConfig();
            // A null ServerName is stored as an empty string; this runs only after the
            // configuration save succeeded.
            server.CentralSvrIP = (ServerName ?? "").Trim();
            server.CompanyCode = GlobalVars.compCode;
            DataSyncBOConfigService.SaveCentralServerConfig(server);

            // The screen resets only when the success popup is closed.
            PopupService.Instance.ShowSuccess("Saved", "Head office data sync configuration saved successfully.",
                onClose: resetAfterSave);
        }

        /// <summary>
        /// Writes the fields directly and raises their notifications, then clears the grids. The
        /// branch list is kept, so the next selection works without reloading branches.
        /// </summary>
        private void resetAfterSave()
        {
            _loaded = null;
            _selectedBranch = null;
            OnPropertyChanged(nameof(SelectedBranch));
            _enableDataSync = false;
            OnPropertyChanged(nameof(EnableDataSync));
            clearConfig();
        }

        /// <summary>
        /// Copies every row, ticked or not, in grid order.
        /// </summary>
        private List<MasterSyncGridRow> mapVisibleMasterRows()
        {
            return MasterConfigRows.Select(m => new MasterSyncGridRow
            {
                VMType = m.VMType,
                MasterTypeName = m.MasterType,
                AllowCreateInBO = m.AllowCreationInBO,
                AllowModifyInBO = m.AllowModificationInBO,
                SendHoCreationToBO = m.SendHOCreationToBO,
                SendHoModificationToBO = m.SendHOModificationToBO
            }).ToList();
        }

        /// <summary>
        /// The HO columns go back into the SendHo fields, the reverse of populateFromLoaded.
        /// </summary>
        private List<VoucherSyncGridRow> mapVisibleVoucherRows()
        {
            return VoucherConfigRows.Select(v => new VoucherSyncGridRow
            {
                VMType = v.VMType,
                VoucherTypeName = v.VoucherType,
                SeriesCode = v.SeriesCode,
                SeriesName = v.SeriesName,
                AllowCreateInBO = v.AllowCreationInBO,
                AllowModifyInBO = v.AllowModificationInBO,

                SendHoCreationToBO = v.AllowCreationInHO,
                SendHoModificationToBO = v.AllowModificationInHO
            }).ToList();
        }

        /// <summary>
        /// A row counts as configured if any of its four ticks is on; isVoucherConfigured below
        /// applies the same rule to voucher rows.
        /// </summary>
        private static bool isMasterConfigured(MasterConfigRow m)
        {
            return m.AllowCreationInBO || m.AllowModificationInBO || m.SendHOCreationToBO || m.SendHOModificationToBO;
        }

        private static bool isVoucherConfigured(VoucherConfigRow v)
        {
            return v.AllowCreationInBO || v.AllowModificationInBO || v.AllowCreationInHO || v.AllowModificationInHO;
        }

        /// <summary>
        /// Compares every pair of rows whose master type is not blank by VMType, and reports the
        /// first pair in row order. Example: rows 2 and 5 with the same VMType produce "Duplicate
        /// entries at Row No. '2' and '5'".
        /// </summary>
        private bool checkMasterDuplicates()
        {
            var rows = MasterConfigRows.Where(m => !string.IsNullOrWhiteSpace(m.MasterType)).ToList();
            for (int i = 0; i < rows.Count; i++)
                for (int j = i + 1; j < rows.Count; j++)
                    if (rows[i].VMType == rows[j].VMType)
                    {
                        showError("Duplicate entries at Row No. '" + rows[i].SNo
                                 + "' and '" + rows[j].SNo + "' in master configuration.");
                        return false;
                    }
            return true;
        }

        /// <summary>
        /// A pair is a duplicate only when both VMType and SeriesCode match, so one voucher type
        /// may appear once per series.
        /// </summary>
        private bool checkVoucherDuplicates()
        {
            var rows = VoucherConfigRows.Where(v => !string.IsNullOrWhiteSpace(v.VoucherType)).ToList();
            for (int i = 0; i < rows.Count; i++)
                for (int j = i + 1; j < rows.Count; j++)
                    if (rows[i].VMType == rows[j].VMType && rows[i].SeriesCode == rows[j].SeriesCode)
                    {
                        showError("Duplicate entries at Row No. '" + rows[i].SNo
                                 + "' and '" + rows[j].SNo + "' in voucher series configuration.");
                        return false;
                    }
            return true;
        }

        private void showError(string message)
        {
            // A null or empty message falls back to "Could not save.".
            PopupService.Instance.ShowError("Can't Proceed !!",
                string.IsNullOrEmpty(message) ? "Could not save." : message);
        }

        private void quit(object parameter)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Both IDataErrorInfo members return null, so bindings never see a validation error; all
        /// checks happen in save.
        /// </summary>
        public string Error { get { return null; } }
        public string this[string columnName] { get { return null; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers here pass nameof explicitly, so the caller-name default is not relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Plain grid row with no change notification, so a value changed in code on a row already
    /// shown won't refresh the grid; save reads the ticks straight from these rows.
    /// </summary>
    public class MasterConfigRow
    {
        public int SNo { get; set; }
        public int VMType { get; set; }
        public string MasterType { get; set; }
        public bool AllowCreationInBO { get; set; }
        public bool AllowModificationInBO { get; set; }
        public bool SendHOCreationToBO { get; set; }
        public bool SendHOModificationToBO { get; set; }
    }

    /// <summary>
    /// AllowCreationInHO and AllowModificationInHO hold the DTOs' SendHoCreationToBO and
    /// SendHoModificationToBO values.
    /// </summary>
    public class VoucherConfigRow
    {
        public int SNo { get; set; }
        public int VMType { get; set; }
        public long SeriesCode { get; set; }
        public string VoucherType { get; set; }
        public string SeriesName { get; set; }
        public bool AllowCreationInBO { get; set; }
        public bool AllowModificationInBO { get; set; }
        public bool AllowCreationInHO { get; set; }
        public bool AllowModificationInHO { get; set; }
    }
}
