/*
 * Backs the enterprise settings screen. The constructor reloads company settings from the database
 * into the static CompSettings store, and loadData copies them into private flags. Guarded
 * property setters then let the user toggle approval, master and series tagging, approval details,
 * multiple branch and HO/BO data sync, and save writes the flags back. Construction order matters:
 * the reload, then loadData, then the two turn-off lock checks, then IsSuperUser and the command
 * re-queries, and only last _pageLoaded, which switches on the load-sensitive setter rules. A
 * setter that refuses a change raises PropertyChanged with the old value, so the bound control
 * shows the stored value again.
 */
using Controller.Authorization.AuthServices;
using Controller.Constants;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Domain.Users.Policies;
using Domain.Users.Core; // Added for UserSession

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Enterprise Settings form.
    /// Handles Approval Feature, Master &amp; Series Tagging, Multi Branch, and Ho / Bo Data Sync.
    /// </summary>
    public class frmCompConfigEnterpriseFeaturesViewModel : INotifyPropertyChanged, IDataErrorInfo, IKeyHandler
    {
        /// <summary>
        /// Set true by executeSave just before saveSettings is queued, and reset in the finally
        /// block of saveSettings.
        /// </summary>
        private bool _isSaving;
        public bool IsSaving { get => _isSaving; set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); } }
        /// <summary>
        /// executeSave raises StartProgressRequested with a ten-second span. saveSettings raises
        /// CompleteProgressRequested from its finally block, so the progress display ends whether
        /// the save succeeded, failed or threw.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// No form-level error is ever reported; all validation goes through the indexer below.
        /// </summary>
        public string Error => null;
        /// <summary>
        /// Only SelectedStatus can carry an error, and only while data sync is on. For example,
        /// sync on with status "" gives the message; sync off gives null for any status. canSave
        /// and executeSave reuse this indexer, so the validation text and the save rule cannot
        /// drift apart.
        /// </summary>
        public string this[string columnName] => columnName == nameof(SelectedStatus)
            && IsHoBoDataSync && string.IsNullOrWhiteSpace(selectedStatus)
            ? "Please select a status (Head Office or Branch Office)." : null;

        #region IKeyHandler (minimal for UserControl)
        /// <summary>
        /// These fixed values satisfy IKeyHandler for a single settings form: all record-navigation
        /// flags are false and every handler except saveRec does nothing.
        /// </summary>
        public string FormTag => "FULLFORM";
        public int FormState => 0;
        public int InputMode => 2;
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        /// <summary>
        /// Sends a keyboard save through SaveCommand, so the same canChangeConfig CanExecute check
        /// applies as for the button.
        /// </summary>
        public void saveRec() { if (SaveCommand != null && SaveCommand.CanExecute(null)) SaveCommand.Execute(null); }
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        public void quitRec() { }
        #endregion

        #region Private Fields
        /// <summary>
        /// Computed once, from UserPolicy rather than UserSession: it is true when no user exists
        /// yet or the current user is a super user. It drives IsMultiBranchChangeable,
        /// IsBranchDetailsVisible and the branch-details focus request, while canChangeConfig gates
        /// the other edits.
        /// </summary>
        private readonly bool isCurrentUserSuperUser = UserPolicy.isNoUserExists().Invoke() || UserPolicy.isSuperUser().Invoke();
        private bool _isSuperUser;
        /// <summary>
        /// Set from the session profile, and also true whenever canChangeConfig is, so a form
        /// opened before login can save; executeSave checks this value.
        /// </summary>
        public bool IsSuperUser { get => _isSuperUser; private set { if (_isSuperUser != value) { _isSuperUser = value; onPropertyChanged(nameof(IsSuperUser)); } } }

        // Configuration changes are Super-User only.
        private readonly bool canChangeConfig;
        /// <summary>
        /// Shown by blockNonSuperUser and executeSave whenever canChangeConfig or IsSuperUser
        /// denies a change.
        /// </summary>
        private const string MSG_CONFIG_SUPERUSER = "This configuration can be changed by the Super User only.";
        private const string MSG_OPTION_SUPERUSER = "This option can be changed by the Super User only.";

        // Sync rules:
        //   * Multiple Branch cannot be turned off while Ho / Bo Data Sync is enabled as Head Office.
        //   * Branch-eligibility (Approval turn-off / Data Sync turn-off) is evaluated once on screen load.
        private bool cantTurnOffApproval, cantTurnOffDataSync;
        /// <summary>
        /// Filled by computeApprovalTurnOffLock with the reason (pending masters or pending
        /// vouchers) that the approval setter shows when it refuses to turn the feature off.
        /// </summary>
        private string cantTurnOffMsg = "";
        private const string MSG_MULTIBRANCH_LOCKED_BY_DATASYNC =
            "Multiple Branch cannot be disabled while Ho / BO Data Sync is enabled. Please disable Ho / BO Data Sync first.";
        private const string MSG_DATASYNC_NEEDS_MULTIBRANCH =
            "Ho / BO Data Sync requires Multiple Branch to be enabled. Please enable Multiple Branch, or disable Ho / BO Data Sync.";
        private const string MSG_DATASYNC_BRANCH_ENABLED =
            "Enable HO/BO Data Sync can not be set off because Data Sync is enabled in Branch.";
        /// <summary>
        /// The initial values here are overwritten by loadData during construction, so they only
        /// matter before it runs.
        /// </summary>
        private bool isApprovalFeature;
        private bool isMasterSeriesTagging = true;
        private bool isShowApprovalDetails;
        private bool isMultipleBranch = true;
        /// <summary>
        /// Stays false until the constructor's last line. Until then the turn-off rules in
        /// IsMultipleBranch and IsHoBoDataSync, and the focus request, do not apply.
        /// </summary>
        private bool _pageLoaded;
        private bool isHoBoDataSync = false;
        /// <summary>
        /// The option strings must match the "Head Office" and "Branch Office" literals compared in
        /// the save, status and branch-details code.
        /// </summary>
        private readonly ObservableCollection<string> statusOptions;
        private string selectedStatus = string.Empty;
        /// <summary>
        /// Passed to the branch-office sync form. loadData sets it only when this company syncs to
        /// HO and not to BO; executeStatusConfig clears it when the user opens the Head Office sync
        /// form.
        /// </summary>
        private bool handShakeDone = false;

        /// <summary>
        /// Every command except close uses canChangeConfig as its CanExecute.
        /// </summary>
        private readonly RelayCommand approvalFeatureConfigCommand;
        private readonly RelayCommand masterSeriesTaggingConfigCommand;
        private readonly RelayCommand branchDetailsCommand;
        private readonly RelayCommand statusConfigCommand;
        private readonly RelayCommand saveCommand;
        private readonly RelayCommand closeCommand;
        #endregion

        #region Constructor
        /// <summary>
        /// Construction finishes with settings loaded, locks computed and commands re-queried; the
        /// sequence of steps below is what produces that state.
        /// </summary>
        public frmCompConfigEnterpriseFeaturesViewModel()
        {
            // Evaluate "can make config changes" (allowed when UserSession is not initialised yet).
            canChangeConfig = currentUserIsSuperUser();

            statusOptions = new ObservableCollection<string>
            {
                "Head Office",
                "Branch Office"
            };

            approvalFeatureConfigCommand = new RelayCommand(_ => executeApprovalFeatureConfig(), _ => canChangeConfig);
            masterSeriesTaggingConfigCommand = new RelayCommand(_ => executeMasterSeriesTaggingConfig(), _ => canChangeConfig);
            branchDetailsCommand = new RelayCommand(_ => executeBranchDetails(), _ => canChangeConfig);
            statusConfigCommand = new RelayCommand(_ => executeStatusConfig(), _ => canChangeConfig);
            saveCommand = new RelayCommand(_ => executeSave(), _ => canChangeConfig);
            // Close has no CanExecute predicate, so it stays available to any user.
            closeCommand = new RelayCommand(_ => executeClose());

            // Builds the single top bar entry; its back arrow navigates back without saving.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText                 = "Enterprise Setting",
                    UsedForListing            = false,
                    StarSource                = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource         = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource             = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand               = new RelayCommand(backCmdExecute),
                }
            };

            // Load settings fresh from DB (so opening the form always shows current values).
            new Controller.Services.CompanyService().loadCompSettings(false);
            // loadData has to follow loadCompSettings, so the fields mirror the database and not
            // values cached from earlier.
            loadData();
            // Both lock checks read the CompSettings flags that were just reloaded, and each
            // returns early unless its feature is currently on.
            computeApprovalTurnOffLock();
            computeDataSyncTurnOffLock();
            // Determine Super User status.
            // noUserExists is true when no user has been created yet,
            // which means we're in "first setup" mode and everything is allowed.
            var profile = UserSession.userContext?.profile;
            // The null-conditional chain yields false when the session or its profile is absent.
            bool noUserCreated = profile?.noUserExists == true;
            // IsSuperUser is true if any of the three sources is. For example, an uninitialised
            // session makes canChangeConfig true, so IsSuperUser is true whatever the profile
            // says.
            IsSuperUser = canChangeConfig || profile?.isSuperUser == true || noUserCreated;

            // The commands were built before canChangeConfig could be known to bindings, so each
            // one re-raises CanExecuteChanged for bound controls to re-query.
            approvalFeatureConfigCommand.RaiseCanExecuteChanged();
            masterSeriesTaggingConfigCommand.RaiseCanExecuteChanged();
            branchDetailsCommand.RaiseCanExecuteChanged();
            statusConfigCommand.RaiseCanExecuteChanged();
            saveCommand.RaiseCanExecuteChanged();
            // Marks the form as loaded; from here the load-sensitive setter rules apply.
            _pageLoaded = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Re-read from the feature gate on every get, with no change notification, so bindings
        /// only see the value current when they read it.
        /// </summary>
        public bool ShowEnterpriseFeatures
        {
            get
            {
                return Controller.Constants.FeatureGate.IsEnabled("BMG_SALES_APPROVALS");
            }
        }

        /// <summary>Approval Feature</summary>
        public bool IsApprovalFeature
        {
            get => isApprovalFeature;
            set
            {
                // The equality check skips the permission and lock checks, and the notification,
                // when the binding writes the same value again.
                if (isApprovalFeature == value) return;
                // Only a super user can change Approval Feature.
                if (!canChangeConfig) { blockNonSuperUser(MSG_CONFIG_SUPERUSER); onPropertyChanged(nameof(IsApprovalFeature)); return; }
                // Branch-eligibility (beyond super-user): cannot turn OFF when approval-pending items exist.
                if (!value && cantTurnOffApproval) { PopupService.Instance.ShowError("Can't Change !", cantTurnOffMsg); onPropertyChanged(nameof(IsApprovalFeature)); return; }
                // When turning ON approval feature, a Super User must exist first
                if (value && UserPolicy.isNoUserExists().Invoke())
                {
                    // Reached only when turning on with no users. The flag is never stored on this
                    // path, so the user must toggle again after creating a super user.
                    bool create = PopupService.Instance.AskYesNo(
                        "No user is available. Please create a Super User first. Do you want to create one now?",
                        "User Not Created");
                    // Notifies before any navigation, so the checkbox reverts to the stored false
                    // value.
                    onPropertyChanged(nameof(IsApprovalFeature));
                    if (create)
                        NavigationService.Instance.NavigateTo(new FrmSuperUser(0, ""));
                    return;
                }
                // The value is only held here; nothing is written to CompSettings until save or
                // Branch Details.
                isApprovalFeature = value;
                onPropertyChanged(nameof(IsApprovalFeature));
            }
        }
        #region Show Approval Details
        public bool IsShowApprovalDetails
        {
            get => isShowApprovalDetails;
            set
            {
                // Same permission guard as IsApprovalFeature, with no lock check. saveSettings
                // stores this flag only while approval is also on.
                if (isShowApprovalDetails == value) return;
                if (!canChangeConfig) { blockNonSuperUser(MSG_CONFIG_SUPERUSER); onPropertyChanged(nameof(IsShowApprovalDetails)); return; }
                isShowApprovalDetails = value;
                onPropertyChanged(nameof(IsShowApprovalDetails));
            }
        }
        #endregion

        /// <summary>Master &amp; Series Tagging</summary>
        public bool IsMasterSeriesTagging
        {
            get => isMasterSeriesTagging;
            set
            {
                // Same permission-only guard as IsShowApprovalDetails.
                if (isMasterSeriesTagging == value) return;
                if (!canChangeConfig) { blockNonSuperUser(MSG_CONFIG_SUPERUSER); onPropertyChanged(nameof(IsMasterSeriesTagging)); return; }
                isMasterSeriesTagging = value;
                onPropertyChanged(nameof(IsMasterSeriesTagging));
            }
        }

        /// <summary>Multiple Branch</summary>
        public bool IsMultipleBranch
        {
            get => isMultipleBranch;
            set
            {
                // This setter does not check canChangeConfig. Its only refusal is the data-sync
                // rule below, and that rule applies only after load.
                if (isMultipleBranch == value) return;
                // Sync rule: while Ho / Bo Data Sync is enabled as Head Office, branch cannot be turned off.
                if (!value && _pageLoaded && isHeadOfficeSelected)
                {
                    // Reached when turning off after load while data sync is on with Head Office
                    // selected.
                    PopupService.Instance.ShowError("Can't Change !", MSG_MULTIBRANCH_LOCKED_BY_DATASYNC);
                    onPropertyChanged(nameof(IsMultipleBranch));
                    return;
                }
                isMultipleBranch = value;
                onPropertyChanged(nameof(IsMultipleBranch));
                // IsBranchDetailsVisible depends on isMultipleBranch, so it is re-notified
                // together with it.
                onPropertyChanged(nameof(IsBranchDetailsVisible));
                // Ask the view to focus Branch Details once the form is fully loaded.
                if (_pageLoaded && value && isCurrentUserSuperUser)
                    RequestFocusBranchDetails?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raised only after load, when turning Multiple Branch on, and only for a user who is a
        /// super user by the value fixed at construction.
        /// </summary>
        public event EventHandler RequestFocusBranchDetails;

        /// <summary>Editable only by a super user.</summary>
        public bool IsMultiBranchChangeable => isCurrentUserSuperUser;

        /// <summary>Branch Details link — visible once Multiple Branch is on and the current user is a super user.</summary>
        public bool IsBranchDetailsVisible => isMultipleBranch && isCurrentUserSuperUser;

        /// <summary>Ho / BO Data Sync</summary>
        public bool IsHoBoDataSync
        {
            get => isHoBoDataSync;
            set
            {
                // Turning this on while Head Office is selected makes isHeadOfficeSelected true,
                // which then blocks turning Multiple Branch off.
                if (isHoBoDataSync == value) return;
                // Data Sync cannot be turned off while it is enabled in a branch.
                if (!value && _pageLoaded && cantTurnOffDataSync)
                {
                    // The refusal applies only after load and only when computeDataSyncTurnOffLock
                    // found a branch with B5 set.
                    PopupService.Instance.ShowError("Can't Change !", MSG_DATASYNC_BRANCH_ENABLED);
                    onPropertyChanged(nameof(IsHoBoDataSync));
                    return;
                }
                isHoBoDataSync = value;
                onPropertyChanged(nameof(IsHoBoDataSync));
            }
        }

        /// <summary>Dropdown: Head Office / Branch Office</summary>
        public string SelectedStatus
        {
            get => selectedStatus;
            set
            {
                // Assigned through this setter by loadData during construction as well as by the
                // dropdown.
                if (selectedStatus != value)
                {
                    selectedStatus = value;
                    onPropertyChanged(nameof(SelectedStatus));
                    // Bound save controls are asked to re-query CanExecute whenever the status
                    // changes.
                    saveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Exposes the fixed two-item list built in the constructor.
        /// </summary>
        public ObservableCollection<string> StatusOptions => statusOptions;

        /// <summary>
        /// True only when HO/BO Data Sync is on and the user selected Head Office. Used to guard
        /// actions that Head Office is not allowed to do while sync is enabled.
        /// </summary>
        private bool isHeadOfficeSelected => isHoBoDataSync && selectedStatus == "Head Office";

        /// <summary>Live "is this user a super user?" check — current user can be switched at any time.</summary>
        private static bool currentUserIsSuperUser()
        {
            // Returns true when the session is not initialised, when the profile is null, when the
            // user is a super user, when no user exists, or when any of this throws. It returns
            // false only for an initialised session whose profile is neither.
            try
            {
                if (!UserSession.isInitialized) return true; // login setup → everything allowed
                var p = UserSession.userContext?.profile;
                return p == null || p.isSuperUser || p.noUserExists;
            }
            catch { return true; }
        }

        /// <summary>
        /// The result is always false, and every caller ignores it; the popup is the only effect.
        /// </summary>
        private bool blockNonSuperUser(string message)
        {
            PopupService.Instance.ShowError("Can't Change !", message);
            return false;
        }

        // ---------------------------------------------------------------
        //  One-time branch-eligibility checks (run on screen load)
        // ---------------------------------------------------------------
        // Branch cannot turn Approval Feature OFF while approval-pending masters / vouchers exist.
        private void computeApprovalTurnOffLock()
        {
            // Runs only when approval is currently enabled. With approval off there is nothing
            // pending to protect, and the lock stays false.
            if (!Controller.Constants.CompSettings.EnableAuthorisation) return;
            try
            {
                // A null repository or any exception leaves cantTurnOffApproval false, which
                // allows turning off.
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (repo == null) return;
                // Masters are checked first, and vouchers only when no master is pending. When
                // both are pending, the message names masters.
                if (repo.masterLeftForApproval(0)) { cantTurnOffApproval = true; cantTurnOffMsg = "There are some masters left for approval. Can't change this configuration now."; }
                else if (repo.vchLeftForApproval(0, 0)) { cantTurnOffApproval = true; cantTurnOffMsg = "There are some vouchers left for approval. Can't change this configuration now."; }
            }
            catch { /* default: allow */ }
        }

        // Ho / Bo Data Sync cannot be turned OFF when a branch has data sync enabled (B5=true).
        private void computeDataSyncTurnOffLock()
        {
            // Runs only when this company is configured as Head Office (EnableDataSyncToBO).
            if (!Controller.Constants.CompSettings.EnableDataSyncToBO) return;
            try
            {
                var branches = new Controller.Services.BranchService().getBranchList();
                // One non-null branch with B5 true is enough to lock; a null or empty list leaves
                // the lock off.
                if (branches != null && branches.Any(b => b != null && b.B5 == true)) cantTurnOffDataSync = true;
            }
            catch { /* default: allow */ }
        }

        /// <summary>
        /// True when the indexer returns no message, that is when data sync is off or a status is
        /// chosen.
        /// </summary>
        private bool canSave()
        {
            return string.IsNullOrEmpty(this["SelectedStatus"]);
        }

        #endregion

        #region Commands

        public ICommand ApprovalFeatureConfigCommand => approvalFeatureConfigCommand;
        public ICommand MasterSeriesTaggingConfigCommand => masterSeriesTaggingConfigCommand;
        public ICommand BranchDetailsCommand => branchDetailsCommand;
        public ICommand StatusConfigCommand => statusConfigCommand;
        public ICommand SaveCommand => saveCommand;
        public ICommand CloseCommand => closeCommand;
        /// <summary>
        /// Raised only by executeClose; whoever handles it closes the form.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Command Handlers


        /// <summary>
        /// Writes the backing fields directly, so the setter guards and lock popups do not run
        /// during load, then notifies each bound property.
        /// </summary>
        private void loadData()
        {
            isApprovalFeature = Controller.Constants.CompSettings.EnableAuthorisation;
            isMasterSeriesTagging = Controller.Constants.CompSettings.EnableMasterSeriesGroup;
            isShowApprovalDetails = Controller.Constants.CompSettings.ShowApprovalDet;
            isMultipleBranch = Controller.Constants.CompSettings.MaintainMultiBranchDet;
            // Sync shows as on if either direction is enabled.
            isHoBoDataSync = Controller.Constants.CompSettings.EnableDataSyncToHO || Controller.Constants.CompSettings.EnableDataSyncToBO;

            onPropertyChanged(nameof(IsApprovalFeature));
            onPropertyChanged(nameof(IsMasterSeriesTagging));
            onPropertyChanged(nameof(IsShowApprovalDetails));
            onPropertyChanged(nameof(IsMultipleBranch));
            onPropertyChanged(nameof(IsBranchDetailsVisible));
            onPropertyChanged(nameof(IsHoBoDataSync));

            // HO/BO Status
            if (Controller.Constants.CompSettings.EnableDataSyncToBO)
                SelectedStatus = "Head Office";
            else
                SelectedStatus = "Branch Office";

            handShakeDone = Controller.Constants.CompSettings.EnableDataSyncToHO && !Controller.Constants.CompSettings.EnableDataSyncToBO;
        }

        private void executeApprovalFeatureConfig()
        {
            if (!canChangeConfig) { blockNonSuperUser(MSG_CONFIG_SUPERUSER); return; }
            // A result of 1 opens master approval and 2 opens voucher approval; any other result
            // does nothing.
            int reslt = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Information, "Select Approval Feature", string.Empty,
                "Master Approval", "Voucher Approval");

            if (reslt == 1)
                NavigationService.Instance.NavigateTo(new frmConfigAuthorisation(AuthorisationMode.Master));
            else if (reslt == 2)
                NavigationService.Instance.NavigateTo(new frmConfigAuthorisation(AuthorisationMode.Voucher));
        }

        private void executeMasterSeriesTaggingConfig()
        {
            if (!canChangeConfig) { blockNonSuperUser(MSG_CONFIG_SUPERUSER); return; }
            // The options page is hosted in this view model's popup area, and its own
            // CloseRequested closes that popup.
            var page = new frmCompConfigOptions(true);
            page.ViewModel.CloseRequested += (s, e) => ClosePopup();
            OpenPopup(page);
        }

        #region Popup infra
        private bool isPopupOpen;
        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set { if (isPopupOpen != value) { isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); } }
        }
        private Page currentPopupPage;
        public Page CurrentPopupPage
        {
            get => currentPopupPage;
            set { if (currentPopupPage != value) { currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); } }
        }
        /// <summary>
        /// OpenPopup sets the page before the open flag, and ClosePopup clears the flag before the
        /// page.
        /// </summary>
        public void OpenPopup(Page page) { CurrentPopupPage = page; IsPopupOpen = true; }
        public void ClosePopup() { IsPopupOpen = false; CurrentPopupPage = null; }

        #endregion

        /// <summary>
        /// Persists first only when Multiple Branch differs from the saved value. The save is
        /// synchronous and shows no success or error popup, and navigation to Branch Details
        /// happens either way.
        /// </summary>
        private void executeBranchDetails()
        {
            // Persist the unsaved Multiple Branch toggle BEFORE navigating away, so the user doesn't
            // have to leave Enterprise Settings, save, and re-enter — only to return and open Branch Details.
            if (isMultipleBranch != Controller.Constants.CompSettings.MaintainMultiBranchDet)
            {
                // Captured before overwriting, so an on-to-off change can be detected after the
                // save.
                bool wasActive = Controller.Constants.CompSettings.MaintainMultiBranchDet;
                Controller.Constants.CompSettings.EnableAuthorisation = isApprovalFeature;
                Controller.Constants.CompSettings.EnableMasterSeriesGroup = isMasterSeriesTagging;
                // Details are stored only together with approval; for example, approval off with
                // details on is saved as false.
                Controller.Constants.CompSettings.ShowApprovalDet = isApprovalFeature && isShowApprovalDetails;
                Controller.Constants.CompSettings.MaintainMultiBranchDet = isMultipleBranch;
                if (isHoBoDataSync)
                {
                    // Head Office maps to EnableDataSyncToBO and Branch Office to
                    // EnableDataSyncToHO; any other status, with sync on, leaves both false.
                    Controller.Constants.CompSettings.EnableDataSyncToBO = selectedStatus == "Head Office";
                    Controller.Constants.CompSettings.EnableDataSyncToHO = selectedStatus == "Branch Office";
                }
                else
                {
                    Controller.Constants.CompSettings.EnableDataSyncToBO = false;
                    Controller.Constants.CompSettings.EnableDataSyncToHO = false;
                }
                string err = "";
                // Branch tagging is removed from all users only when the save succeeded and
                // Multiple Branch went from on to off.
                if (new Controller.Services.CompanyService().saveCompSettings(ref err) && wasActive && !isMultipleBranch)
                {
                    string msg;
                    // The output message is not used.
                    new Controller.Authorization.AuthServices.UserService().removeBranchTaggingFromAllUsers(out msg);
                }
            }
            NavigationService.Instance.NavigateTo(new frmMultiBranchDetails());
        }

        /// <summary>
        /// The checks run in a fixed order: super user, status validation, database provider, then
        /// Multiple Branch. The first failing check shows its popup and stops the save.
        /// </summary>
        private void executeSave()
        {
            if (!IsSuperUser)
            {
                PopupService.Instance.ShowWarning("Enterprise Setting", MSG_CONFIG_SUPERUSER);
                return;
            }
            if (canSave() == false)
            {
                PopupService.Instance.ShowWarning("Validation", this["SelectedStatus"]);
                return;
            }

            // Head Office configuration is not available in access mode.
            if (isHoBoDataSync && selectedStatus == "Head Office" && GlobalVars.provider != Provider.mssql)
            {
                // Head Office data sync is accepted only when the provider is MSSQL.
                PopupService.Instance.ShowError("Data Sync !", "Head Office configuration is not possible in access mode.");
                return;
            }

            // Sync rule: HO / Bo Data Sync requires Multiple Branch on.
            if (isHeadOfficeSelected && !isMultipleBranch)
            {
                // Head Office data sync needs Multiple Branch on, which matches the turn-off lock
                // in IsMultipleBranch.
                PopupService.Instance.ShowError("Can't Change !", MSG_DATASYNC_NEEDS_MULTIBRANCH);
                return;
            }

            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            // Queuing the save at Background priority lets the progress display render before
            // saveSettings runs on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background,
                (Action)(() => saveSettings()));
        }

        private void executeClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void executeStatusConfig()
        {
            // This repeats executeSave's provider check before the Head Office sync form can be
            // opened.
            if (isHoBoDataSync && selectedStatus == "Head Office" && GlobalVars.provider != Provider.mssql)
            {
                PopupService.Instance.ShowError("Data Sync !", "Head Office configuration is not possible in access mode.");
                return;
            }
            if (selectedStatus == "Head Office")
            {
                // Entering Head Office configuration resets handShakeDone, so a later Branch
                // Office visit starts with false.
                handShakeDone = false;
                NavigationService.Instance.NavigateTo(new frmConfigDataSyncHO());
                return;
            }
            if (selectedStatus == "Branch Office")
                NavigationService.Instance.NavigateTo(new frmConfigDataSyncBO(handShakeDone));
        }



        /// <summary>
        /// Uses the same settings mapping as executeBranchDetails, but reports success or failure
        /// and resets the saving state in finally.
        /// </summary>
        private void saveSettings()
        {
            try
            {
                // Read before MaintainMultiBranchDet is overwritten, so the on-to-off case can be
                // detected.
                bool wasActive = Controller.Constants.CompSettings.MaintainMultiBranchDet;
                Controller.Constants.CompSettings.EnableAuthorisation = isApprovalFeature;
                Controller.Constants.CompSettings.EnableMasterSeriesGroup = isMasterSeriesTagging;
                Controller.Constants.CompSettings.ShowApprovalDet = isApprovalFeature && isShowApprovalDetails;
                Controller.Constants.CompSettings.MaintainMultiBranchDet = isMultipleBranch;
                if (isHoBoDataSync)
                {
                    Controller.Constants.CompSettings.EnableDataSyncToBO = selectedStatus == "Head Office";
                    Controller.Constants.CompSettings.EnableDataSyncToHO = selectedStatus == "Branch Office";
                }
                else
                {
                    Controller.Constants.CompSettings.EnableDataSyncToBO = false;
                    Controller.Constants.CompSettings.EnableDataSyncToHO = false;
                }

                var compSvc = new Controller.Services.CompanyService();
                string err = "";
                if (compSvc.saveCompSettings(ref err))
                {
                    if (wasActive && !isMultipleBranch)
                    {
                        string m;
                        new Controller.Authorization.AuthServices.UserService().removeBranchTaggingFromAllUsers(out m);
                    }
                    PopupService.Instance.ShowSuccess("Enterprise Setting", "Settings saved successfully.",
                        () =>
                        {
                            // Navigates back only from the success popup's callback, and only when
                            // a back entry exists.
                            if (NavigationService.Instance.CanGoBack)
                                NavigationService.Instance.GoBack();
                        });
                }
                else
                {
                    // err is filled by saveCommSettings through ref and appended to the message.
                    PopupService.Instance.ShowError("Enterprise Setting",
                        "Error saving settings: " + err);
                }
            }
            finally
            {
                // Runs even if an exception escapes, so IsSaving is cleared and the progress
                // display is completed.
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// The top bar back arrow goes back immediately and saves nothing.
        /// </summary>
        void backCmdExecute(object obj)
        {
            NavigationService.Instance.GoBack(); //Go Back
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every call here passes nameof explicitly, so the CallerMemberName default is not relied
        /// on.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
