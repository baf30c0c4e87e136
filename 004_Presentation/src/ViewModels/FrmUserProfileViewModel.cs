/*
 * Backs the create/modify user form. It loads an existing user's configuration into bindable
 * fields and lets popup pages edit side data: menu rights, per-voucher price/discount/markup
 * settings, back-date rules, master controls and login schedules. On save it turns that state into
 * DTOs and sends them to UserService.createSubUser on a background task. The constructor's mode (1
 * create, 2 modify) decides whether defaults are applied or saved data is loaded, and whether
 * delete is offered. Menu rights are held as JSON, and the voucher, master, report and
 * configuration lists are derived from it at save time.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Linq;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Helpers;
using Presentation.Views;

using Controller.Helpers;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Domain.Enums;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged so bindings refresh, and IDataErrorInfo so the indexer at
    /// the end of the class can supply inline messages per property while the user types.
    /// </summary>
    public class FrmUserProfileViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // --- PropertyChanged boilerplate ---
        // Purpose: Handle property change notifications for data binding.
        // Scope: Used in user profile form to update UI on property changes.
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the calling member unless a name is passed. Computed
        /// properties have no setter of their own, so the setters they depend on call this once for
        /// each dependent name.
        /// </summary>
        void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        // -----------------------------

        public event EventHandler RequestClose;

        // Mode tracking (Create or Modify)
        int _mode; // 1 = Create, 2 = Modify
        /// <summary>
        /// Name the form was opened with. canDelete, delete and ValidateUserNameExists compare
        /// against it, so editing the UserName field changes neither which user gets deleted nor
        /// which name counts as unchanged.
        /// </summary>
        string _oldName; // To keep track of old user name in Modify mode

        // Services
        private UserService _userService = new UserService();

        // Fresh service instance per call
        UserService userService => new UserService();

        // --- Default Constants for User Profile ---
        // Purpose: Centralized default values for user profile to maintain consistency across modules.
        // Scope: Used in user profile management for default password and error handling.
        const string DEFAULT_PASSWORD = "#123gh@rtrht3";
        /// <summary>
        /// ReadRights value that save treats like no choice. With it, the copy-from-user path is
        /// skipped and the full path builds every permission from this form.
        /// </summary>
        const string DEFAULT_USER_SELECT = "Select User";
        /// <summary>
        /// Applied on create, and whenever a loaded user has HDD binding off, in place of any saved
        /// message.
        /// </summary>
        const string DEFAULT_HDD_ERROR_MESSAGE = "Can't Login with current Hard Disk";

        // --- TopBar ---
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // --- User Profile Properties ---
        string _userName;
        string _password;
        string _recheckPassword;
        string _hierarchyLevel;
        string _department;
        string _state;
        bool _stateEnabled;
        bool _voucherSeriesGroup;
        bool _isGrpName1Visible;
        bool _isDisableFilter1Enabled;
        string _grpName1;
        bool _disableFilterOnReport1;
        bool _specifyBranchForUser;
        string _branchForUser;
        bool _masterSeriesGroup;
        bool _isGrpName2Visible;
        bool _isDisableFilter2Enabled;
        string _grpName2;
        bool _disableFilterOnReport2;
        bool _bindUserWithHDD;
        string _executive;
        bool _executiveEnabled;
        string _readRights;
        bool _readRightsEnabled;
        bool _allowDataSync;

        // --- General Control Properties ---
        bool _priceChange;
        bool _printDocument;
        bool _discountChange;
        bool _lastTransInSales;
        bool _lastTransInPurc;
        bool _markupChange;
        bool _backDateEntries;
        bool _printingOfVoucher;
        bool _createVchWithAI;
        bool _regularizePDC;
        bool _createPrintEWayB;
        bool _createPrintEInvoice;
        string _priceCategorySale;
        bool _priceCategoryEnabled;
        string _priceCategoryPurc;
        bool _editCompanyDetail;
        bool _createFinancialYear;
        bool _modifyCaptionsInForm;
        bool _loginSchedule;
        bool _restrictRowDeletion;
        bool _offlineMsg;
        bool _reconcileLedger;
        bool _approvalEntriesOnLog;
        bool _maintainActivityLog;
        bool _digitalSign;
        bool _allowBackup;
        bool _overwriteOnRestore;
        bool _export;
        bool _email;
        bool _sms;
        /// <summary>
        /// hddSerialNo and hddErrorMessage are exchanged with the HDD binding popup.
        /// openBindUserWithHDDConfig seeds the popup with them, and onHDDBindingPopupClosed copies
        /// the popup's values back only when it reports a save.
        /// </summary>
        string hddSerialNo; // for BindUserWithHDD popup
        string hddErrorMessage; // for BindUserWithHDD popup
        bool _bns;
        bool _customiseReports;
        bool _hideItemValues;
        string _reportNotes;
        bool _reportNotesEnabled;
        
        // --- Popup Properties ---
        bool _isPopupOpen;
        /// <summary>
        /// Shared popup slot used by every open method in this class. Each one assigns a page here
        /// and sets IsPopupOpen, and ClosePopup clears both, so only one such page is shown at a
        /// time.
        /// </summary>
        object _currentPopupPage;
        bool _showPopupBackButton;
        /// <summary>
        /// Starts true and ClosePopup restores it; no open method in this class changes it, so each
        /// popup is shown with a close button.
        /// </summary>
        bool _showPopupCloseButton = true;
        
        // Dedicated popup properties for PrintDocument
        bool _isPrintDocumentPopupOpen;
        object _printDocumentPopupPage;
        
        // Dedicated popup properties for LastTransInSales
        bool _isLastTransInSalesPopupOpen;
        object _lastTransInSalesPopupPage;
        
        // Dedicated popup properties for LastTransInPurc
        bool _isLastTransInPurcPopupOpen;
        object _lastTransInPurcPopupPage;
        
        // Dedicated popup properties for LoginSchedule
        bool _isLoginSchedulePopupOpen;
        object _loginSchedulePopupPage;
        
        // Dedicated popup properties for MasterControl
        bool _isMasterControlPopupOpen;
        object _masterControlPopupPage;
        
        // Dedicated popup properties for BackDateEntries
        bool _isBackDateEntriesPopupOpen;
        object _backDateEntriesPopupPage;
        /// <summary>
        /// Flat list of back-date rules, handed to the back-date popup as the same instance. Save
        /// regroups it by voucher type and series code through buildUserBackDateDTO, and
        /// loadUserData fills it from the saved nested dictionary.
        /// </summary>
        List<UserBackDateDTO> _backDateEntriesData;

        // --- Collections ---
        public ObservableCollection<string> StateList { get; set; }
        public ObservableCollection<string> GrpNameList { get; set; }
        public ObservableCollection<string> ExecutiveList { get; set; }
        public ObservableCollection<string> ReadRightsList { get; set; }
        public ObservableCollection<string> ReportNotesList { get; set; }

        // --- Data Collections ---
        Dictionary<int, Dictionary<int, UserMasterControlsDTO>> _masterControlData;
        /// <summary>
        /// Entity types of allowed voucher menu nodes, filled by
        /// initializeVoucherConfigSettingsAsync. It stays empty until that background parse
        /// finishes, and is handed to the master-control and back-date popups when they open.
        /// </summary>
        List<int> _voucherTypeList = new List<int>();
        
        // Correct popup properties for PriceChange
        bool _isPriceChangePopupOpen;
        object _priceChangePopupPage;
        
        // Correct popup properties for DiscountChange
        bool _isDiscountChangePopupOpen;
        object _discountChangePopupPage;
        
        // Correct popup properties for MarkupChange
        bool _isMarkupChangePopupOpen;
        object _markupChangePopupPage;
        
        // Data collections
        string _menuRightsJson;
        List<UserLoginScheduleDTO> _loginScheduleList;
        /// <summary>
        /// Per-voucher-type price-change flags keyed by entity type; the discount and markup
        /// dictionaries below have the same shape. updateUserVoucherPermissions copies them onto
        /// voucher rows at save time, and updateVoucherComponentsConfig fills them from saved rows.
        /// </summary>
        Dictionary<int, bool> _priceChangeConfigSettings;
        Dictionary<int, bool> _discountChangeConfigSettings;
        Dictionary<int, bool> _markupChangeConfigSettings;

        // User ID tracking (needed for Modify mode to update rows, not insert duplicates)
        int _userId;

        // Save-in-flight guard: prevents a second save from being dispatched while the first
        // is still awaiting the background service call.
        bool _saveInProgress;

        // --- Constructor ---
        public FrmUserProfileViewModel(int mode, string userName = "")
        {
            _mode = mode;
            _oldName = userName;

            // Order matters here. Lists come first so MenuRightsJson holds the default template.
            // Commands follow, then defaults only in create mode, then the top bar, whose title
            // reads _mode.
            initializeLists();
            initializeCommands();
            if (mode == 1) initializeDefaults();
            initializeTopMenu();

            // Modify mode with a name loads saved data. This replaces MenuRightsJson and fills the
            // per-voucher dictionaries before the voucher step below reads them.
            if (_mode == 2 && !string.IsNullOrEmpty(userName))
            {
                loadUserData(userName);
            }

            // Runs last so it parses the final MenuRightsJson. It is async void, so the
            // constructor does not wait for it. A true argument (modify with a name) only
            // refreshes _voucherTypeList and keeps the dictionaries just loaded; otherwise the
            // dictionaries are rebuilt with true for every qualifying voucher type.
            initializeVoucherConfigSettingsAsync(_mode == 2 && !string.IsNullOrEmpty(userName));
        }

        // --- Initialization Methods ---

        void initializeTopMenu()
        {
            // Single top bar entry whose title follows the mode and whose back button closes this
            // page through goBack.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _mode == 2 ? "Modify User" : "Create User",
                    UsedForListing = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(goBack),
                    ShowStarButton = false
                }
            };
        }

        void goBack()
        {
            // Closes the page by its view type through the navigation service. Used by the top
            // bar, and as the callback of the success popups after save and delete.
            NavigationService.Instance.ClosePage(typeof(FrmUserProfile));
        }

        /// <summary>
        /// Creates every collection and dictionary the form binds to or writes into, so popups,
        /// save and updateVoucherComponentsConfig can index them without null checks. It also loads
        /// the default menu rights JSON through a fresh UserService.
        /// </summary>
        void initializeLists()
        {
            // Load states
            StateList = CommonFnc.getStatesList(1, false);
            
            // Initialize GrpNameList
            GrpNameList = new ObservableCollection<string>();
            
            // Initialize ExecutiveList
            ExecutiveList = new ObservableCollection<string>();
            
            // Initialize ReadRightsList
            ReadRightsList = new ObservableCollection<string>();
            
            // Initialize ReportNotesList
            ReportNotesList = new ObservableCollection<string> { "Add/View", "View Only", "Not Allowed" };
            
            // Initialize data collections
            BackDateEntriesData = new List<UserBackDateDTO>();
            MasterControlData = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();
            PriceChangeConfigSettings = new Dictionary<int, bool>();
            DiscountChangeConfigSettings = new Dictionary<int, bool>();
            MarkupChangeConfigSettings = new Dictionary<int, bool>();
            
            // Default template. loadUserData replaces it in modify mode, and resetForm reloads it.
            MenuRightsJson = userService.loadDefaultUserMenuRights();
            
            // Load existing users for ReadRights dropdown.
			// If opened in modify mode
			// remove the self user
            List<string> userList = userService.getUserList(false, false);
            // The test excludes an entry only when mode is 2 and the entry equals UserName,
            // ignoring case. During construction UserName is not set yet, so loadUserProfile
            // removes the loaded user from this list afterwards.
            foreach (string user in userList)
            {
                if ((string.IsNullOrEmpty(UserName) || !UserName.Equals(user, StringComparison.OrdinalIgnoreCase)) || _mode != 2)
                    ReadRightsList.Add(user);
            }
        }

        void initializeCommands()
        {
            // canSave always returns true, so the Save button stays enabled and all checks run
            // inside save. canDelete limits delete to modify mode with an original name.
            SaveCommand = new RelayCommand(save, canSave);
            DeleteCommand = new RelayCommand(delete, canDelete);
            MenuRightsCommand = new RelayCommand(openMenuRights);
            MasterControlCommand = new RelayCommand(openMasterControl);
            BindUserWithHDDConfigCommand = new RelayCommand(openBindUserWithHDDConfig);
            PriceChangeConfigCommand = new RelayCommand(openPriceChangeConfig);
            PrintDocumentConfigCommand = new RelayCommand(openPrintDocumentConfig);
            DiscountChangeConfigCommand = new RelayCommand(openDiscountChangeConfig);
            LastTransInSalesConfigCommand = new RelayCommand(openLastTransInSalesConfig);
            LastTransInPurcConfigCommand = new RelayCommand(openLastTransInPurcConfig);
            LoginScheduleConfigCommand = new RelayCommand(openLoginScheduleConfig);
            MarkupChangeConfigCommand = new RelayCommand(openMarkupChangeConfig);
            BackDateEntriesConfigCommand = new RelayCommand(openBackDateEntriesConfig);
            ToggleTransactionControlsCommand = new RelayCommand(toggleTransactionControls);
            ToggleGeneralControlsCommand = new RelayCommand(toggleGeneralControls);
            ToggleReportingControlsCommand = new RelayCommand(toggleReportingControls);
        }

        // Purpose: Load default values for user profile fields.
        // Scope: Used in user profile construction to initialize default state.
        void initializeDefaults()
        {
            // Defaults are assigned through the properties, so gated setters apply. PriceChange is
            // ungated, but DiscountChange = true stores false when
            // CompSettings.ItemWiseDiscountType is 3, and other gated toggles behave the same way
            // against their own company flags.
            HierarchyLevel = "1";
            StateEnabled = false;
            SpecifyBranchForUser = false;
            VoucherSeriesGroup = false;
            DisableFilterOnReport1 = false;
            MasterSeriesGroup = false;
            DisableFilterOnReport2 = false;
            BindUserWithHDD = false;
            ExecutiveEnabled = false;
            ReadRightsEnabled = false;
            PriceChange = true;
            PrintDocument = true;
            DiscountChange = true;
            LastTransInSales = true;
            LastTransInPurc = true;
            MarkupChange = true;
            BackDateEntries = false;
            PrintingOfVoucher = true;
            RegularizePDC = true;
            CreatePrintEWayB = false;
            CreatePrintEInvoice = false;
            PriceCategorySale = "";
            PriceCategoryPurc = "";
            EditCompanyDetail = true;
            CreateFinancialYear = true;
            ModifyCaptionsInForm = false;
            LoginSchedule = false;
            RestrictRowDeletion = false;
            OfflineMsg = false;
            ReconcileLedger = true;
            ApprovalEntriesOnLog = true;
            MaintainActivityLog = true;
            DigitalSign = false;
            AllowBackup = true;
            OverwriteOnRestore = false;
            Export = true;
            Email = true;
            SMS = true;
            BNS = true;
            CustomiseReports = false;
            HideItemValues = false;
            HDDErrorMessage = DEFAULT_HDD_ERROR_MESSAGE;
        }

        /// <summary>
        /// Resets only the control toggles to create-mode values; profile fields such as name,
        /// hierarchy, HDD binding and branch are left alone. It then reruns the voucher step with
        /// false, which refills all three per-voucher dictionaries with true.
        /// </summary>
        public void initializeDefaultsForReadRights()
        {
            PriceChange = true;
            PrintDocument = true;
            DiscountChange = true;
            LastTransInSales = true;
            LastTransInPurc = true;
            MarkupChange = true;
            BackDateEntries = false;
            PrintingOfVoucher = true;
            RegularizePDC = true;
            CreatePrintEWayB = false;
            CreatePrintEInvoice = false;
            PriceCategorySale = "";
            PriceCategoryPurc = "";
            EditCompanyDetail = true;
            CreateFinancialYear = true;
            ModifyCaptionsInForm = false;
            LoginSchedule = false;
            RestrictRowDeletion = false;
            OfflineMsg = false;
            ReconcileLedger = true;
            ApprovalEntriesOnLog = true;
            MaintainActivityLog = true;
            DigitalSign = false;
            AllowBackup = true;
            OverwriteOnRestore = false;
            Export = true;
            Email = true;
            SMS = true;
            BNS = true;
            CustomiseReports = false;
            HideItemValues = false;

            initializeVoucherConfigSettingsAsync(false);
        }

        async void initializeVoucherConfigSettingsAsync(bool loadData)
        {
            // Parses MenuRightsJson on a worker thread, keeps allowed voucher nodes only, and
            // reduces them to distinct (entityType, true) pairs. For example, allowed CREATE and
            // VIEW rows for entity 5 give one pair (5, true). The lambda reads _menuRightsJson
            // when the task runs, not when it is queued.
            List<(int entityType, bool isAllowed)> voucherTypes = (await System.Threading.Tasks.Task.Run(() => userService.convertJsonToUserMenuPermissionList(_menuRightsJson, 1)))
                                                      .Where(m => m.recordType == EntityType.Voucher && m.isAllowed)
                                                      .Select(m => (m.entityType, m.isAllowed))
                                                      .Distinct()
                                                      .ToList();

            _voucherTypeList = voucherTypes.Select(v => v.entityType).ToList();

            // In modify mode the caller passes true. Only _voucherTypeList is refreshed, so the
            // dictionaries that updateVoucherComponentsConfig filled from saved data are not
            // overwritten.
            if (loadData) return;

            try
            {
                // Each dictionary maps every voucher type that passes CommonFnc.invVch to true,
                // replacing any earlier contents. ToDictionary cannot meet a duplicate key here
                // because the pairs are already distinct.
                var invVoucherTypes = voucherTypes.Where(v => CommonFnc.invVch(v.entityType)).ToList();

                PriceChangeConfigSettings = invVoucherTypes.ToDictionary(id => id.entityType, _ => true);
                DiscountChangeConfigSettings = invVoucherTypes.ToDictionary(id => id.entityType, _ => true);
                MarkupChangeConfigSettings = invVoucherTypes.ToDictionary(id => id.entityType, _ => true);
            }
            catch (Exception e) { throw new Exception(e.Message); }
        }

        /// <summary>
        /// Only sets UserName; loadUserData uses the UserProfileDTO overload further down.
        /// </summary>
        void loadUserProfile(string userName)
        {
            UserName = userName;
        }

        bool canSave(object obj)
        {
            return true;
        }

        async void save(object obj)
        {
            // Re-entry guard
            if (_saveInProgress) return;
            // Set before any validation, so a second click while the background call is awaited
            // returns at once. The outer finally clears it on every exit except success.
            _saveInProgress = true;
            bool suppressRelease = false;

            try
            {
                // ============================================================
                // ============= INPUT VALIDATION (sync, before async) =========
                // ============================================================
                if (string.IsNullOrWhiteSpace(UserName))
                {
                    PopupService.Instance.ShowError("Block", "User Name is blank");
                    return;
                }

                // Trims the name and collapses inner whitespace runs, writing the result back to
                // the bound property before later use. For example, "  sales   desk " becomes
                // "sales desk".
                UserName = Regex.Replace(UserName.Trim(), @"\s+", " ");

                if (string.IsNullOrWhiteSpace(Password))
                {
                    PopupService.Instance.ShowError("Block", "Password is blank");
                    return;
                }

                // Accepts only printable ASCII, codes 0x20 through 0x7E, one or more characters.
                // "pass word1" passes, while a string with an accented letter or an emoji fails.
                if (!Regex.IsMatch(Password, @"^[\x20-\x7E]+$"))
                {
                    PopupService.Instance.ShowError("Block", "Password cannot contain emojis or special unicode characters");
                    return;
                }

                if (string.IsNullOrWhiteSpace(RecheckPassword))
                {
                    PopupService.Instance.ShowError("Block", "Recheck Password is blank");
                    return;
                }

                if (!Regex.IsMatch(RecheckPassword, @"^[\x20-\x7E]+$"))
                {
                    PopupService.Instance.ShowError("Block", "Recheck Password cannot contain emojis or special unicode characters");
                    return;
                }

                // Compared ignoring case, in line with buildUserProfile, which uppercases the
                // password before it is sent.
                if (!Password.Equals(RecheckPassword, StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowError("Block", "Password does not match with Recheck Password");
                    return;
                }

                // Blank, non-numeric and out-of-range values all stop the save with the same
                // message. "0" and "12" parse but fall outside 1..9, while "x" does not parse. The
                // live validator gives no inline error for a blank value, so this check is the one
                // that catches it.
                if (!string.IsNullOrEmpty(HierarchyLevel))
                {
                    if (int.TryParse(HierarchyLevel, out int parsed) && !(parsed >= 1 && parsed <= 9))
                    {
                        PopupService.Instance.ShowError("Block", "Hierarchy level cannot be less than 1");
                        return;
                    }
                    else if (!(int.TryParse(HierarchyLevel, out parsed)))
                    {
                        PopupService.Instance.ShowError("Block", "Hierarchy level cannot be less than 1");
                        return;
                    }
                }
                else
                {
                    PopupService.Instance.ShowError("Block", "Hierarchy level cannot be less than 1");
                    return;
                }

                if (VoucherSeriesGroup)
                {
                    if (string.IsNullOrWhiteSpace(GrpName1))
                    {
                        PopupService.Instance.ShowError("Block", "Grp Name is required when Voucher Series Group is ON");
                        return;
                    }
                }

                if (MasterSeriesGroup)
                {
                    if (string.IsNullOrWhiteSpace(GrpName2))
                    {
                        PopupService.Instance.ShowError("Block", "Grp Name is required when Master Series Group is ON");
                        return;
                    }
                }

                // With read rights on, a source user must be chosen, and UserService must report
                // that user as existing; otherwise the save stops before anything is built.
                if (ReadRightsEnabled)
                {
                    if (string.IsNullOrEmpty(ReadRights))
                    {
                        PopupService.Instance.ShowError("Block", "Kindly select a valid user to read rights from!");
                        return;
                    }
                    else if (!userService.checkIfUserExists(ReadRights))
                    {
                        PopupService.Instance.ShowError("Block", "Kindly select a valid user to read rights from!");
                        return;
                    }
                }

                // HDD binding needs a serial number; the error message text is not checked.
                if (BindUserWithHDD)
                {
                    if (string.IsNullOrEmpty(HDDSerialNo))
                    {
                        PopupService.Instance.ShowError("Block", "Kindly specify the hard disk number to bind the user with");
                        return;
                    }
                }

                // term feeds both the success text and the default failure text.
                string term = _mode == 2 ? "updated" : "created";
                string responseMsg = "";
                bool success_result = false;

                UserFieldUpdateDTO fieldUpdates = new UserFieldUpdateDTO();
                // The profile is built once from the form and used by both paths below; only the
                // permission data differs between them.
                UserProfileDTO userProfileDTO = buildUserProfile();
                UserGeneralPermissionsDTO userGeneralPermissionsDTO = new UserGeneralPermissionsDTO();
                List<UserMenuPermissionsDTO> userMenuPermissionsDTOs = new List<UserMenuPermissionsDTO>();
                List<UserVchPermissionsDTO> userVchPermissionsDTO = new List<UserVchPermissionsDTO>();
                List<UserMasterPermissionsDTO> userMasterPermissionsDTOs = new List<UserMasterPermissionsDTO>();
                List<UserReportPermissionsDTO> userReportPermissionsDTOs = new List<UserReportPermissionsDTO>();
                List<UserConfigPermissionsDTO> userConfigPermissionsDTOs = new List<UserConfigPermissionsDTO>();
                Dictionary<int, Dictionary<int, UserBackDateDTO>> userBackDatePermissionsDTOs = new Dictionary<int, Dictionary<int, UserBackDateDTO>>();
                Dictionary<int, Dictionary<int, UserMasterControlsDTO>> userMasterControlDTODict = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();

                // Copy path. With ReadRightsEnabled on, any ReadRights value other than empty or
                // DEFAULT_USER_SELECT takes every permission list from that user, along with
                // back-date entries, master controls and the login schedule. Only the
                // MandatoryUserPermissionsDTO fields come from this form, mapped onto the source
                // user's general permissions.
                if (ReadRightsEnabled && !string.IsNullOrEmpty(ReadRights) && !ReadRights.Equals(DEFAULT_USER_SELECT))
                {
                    // Mandatory-permissions path: skip UDTs not in the mandatory DTO; load rest from source user
                    MandatoryUserPermissionsDTO mandatoryPermissions = buildMandatoryUserPermissionsDTO();
                    // The password is passed by ref as the call requires and is not used
                    // afterwards. The source user's whole configuration supplies every permission
                    // list below.
                    string password = null;
                    UserConfigurationDTO sourceConfiguration = userService.loadSubUserConfiguration(ReadRights, ref password);

                    userGeneralPermissionsDTO = sourceConfiguration.generalPermissions;
                    userGeneralPermissionsDTO = UserGeneralPermissionMapper.mapToCompleteDTO(mandatoryPermissions, userGeneralPermissionsDTO);
                    userMenuPermissionsDTOs = sourceConfiguration.menuPermissions;
                    userVchPermissionsDTO = sourceConfiguration.voucherPermissions;
                    userMasterPermissionsDTOs = sourceConfiguration.masterPermissions;
                    userReportPermissionsDTOs = sourceConfiguration.reportPermissions;
                    userConfigPermissionsDTOs = sourceConfiguration.configPermissions;
                    userBackDatePermissionsDTOs = sourceConfiguration.backDatePermissions;
                    userMasterControlDTODict = sourceConfiguration.masterControlPermisssions;
                    // This writes the bound LoginScheduleList, so the form's own schedule is
                    // replaced by the source user's even if the save later fails.
                    LoginScheduleList = sourceConfiguration.loginSchedule;
                }
                else
                {
                    // Full path: build everything from current form state
                    userGeneralPermissionsDTO = buildUserGeneralPermissionsDTO();
                    // Every typed list is derived from the one menu list parsed from
                    // MenuRightsJson, so a change made in the menu-rights popup reaches all four
                    // lists on the next save.
                    userMenuPermissionsDTOs = buildMenuRights();
                    userVchPermissionsDTO = buildUserVoucherPermissions(userMenuPermissionsDTOs);
                    userMasterPermissionsDTOs = buildUserMasterPermissions(userMenuPermissionsDTOs);
                    userReportPermissionsDTOs = buildUserReportsPermission(userMenuPermissionsDTOs);
                    userConfigPermissionsDTOs = buildUserConfigPermission(userMenuPermissionsDTOs);

                    // Runs after the voucher rows exist; earlier, there would be no rows for the
                    // per-voucher dictionaries to update.
                    updateUserVoucherPermissions(ref userVchPermissionsDTO);

                    userBackDatePermissionsDTOs = new Dictionary<int, Dictionary<int, UserBackDateDTO>>();

                    // restrictBackDateEntries stays true only when the toggle is on and at least
                    // one entry exists, and only then is the nested dictionary built. A null list,
                    // an empty list, or a list with the toggle off all send false with an empty
                    // dictionary.
                    if (BackDateEntriesData == null)
                    {
                        userGeneralPermissionsDTO.restrictBackDateEntries = false;
                    }
                    else
                    {
                        if (BackDateEntriesData.Count == 0)
                        {
                            if (userGeneralPermissionsDTO.restrictBackDateEntries)
                            {
                                userGeneralPermissionsDTO.restrictBackDateEntries = false;
                            }
                        }
                        else if (BackDateEntriesData.Count != 0 && userGeneralPermissionsDTO.restrictBackDateEntries)
                        {
                            userBackDatePermissionsDTOs = buildUserBackDateDTO();
                        }
                        else
                        {
                            userGeneralPermissionsDTO.restrictBackDateEntries = false;
                        }
                    }

                    // setLoginSchedule is cleared when there are no schedule rows. Whenever it
                    // ends up false, LoginScheduleList is replaced by an empty list, so no rows
                    // are sent for a user whose schedule is off.
                    if (LoginScheduleList == null)
                    {
                        userGeneralPermissionsDTO.setLoginSchedule = false;
                    }
                    else
                    {
                        if (LoginScheduleList.Count == 0)
                            userGeneralPermissionsDTO.setLoginSchedule = false;
                    }

                    if (!userGeneralPermissionsDTO.setLoginSchedule)
                    {
                        LoginScheduleList = new List<UserLoginScheduleDTO>();
                    }

                    // Sends the popup-edited dictionary, or an empty one if the property was set
                    // to null.
                    userMasterControlDTODict = MasterControlData ?? new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();
                }

                // Set here as well as in buildUserGeneralPermissionsDTO so the copy path, which
                // starts from the source user's permissions, also takes this form's sync choice.
                // While sync controls are hidden the value is always false.
                userGeneralPermissionsDTO.askForDataSync = AllowDataSyncVisible ? AllowDataSync : false;

                // A loaded user's form shows DEFAULT_PASSWORD, so a password equal to it means no
                // new one was typed and the stored password is kept. busyDecryptedPassword is the
                // same uppercased text.
                bool updatePassword = !userProfileDTO.password.ToUpper().Equals(DEFAULT_PASSWORD, StringComparison.OrdinalIgnoreCase);
                string busyDecryptedPassword = userProfileDTO.password.ToUpper();

                // Bundles the same objects that are also passed one by one to createSubUser.
                UserConfigurationDTO userConfiguration = new UserConfigurationDTO()
                {
                    userProfile = userProfileDTO,
                    generalPermissions = userGeneralPermissionsDTO,
                    menuPermissions = userMenuPermissionsDTOs,
                    voucherPermissions = userVchPermissionsDTO,
                    masterPermissions = userMasterPermissionsDTOs,
                    reportPermissions = userReportPermissionsDTOs,
                    configPermissions = userConfigPermissionsDTOs,
                    backDatePermissions = userBackDatePermissionsDTOs,
                    masterControlPermisssions = userMasterControlDTODict,
                    loginSchedule = LoginScheduleList
                };

                // IsSaving and StartSavingRequested fire before the await so the view can show its
                // overlay. The inner finally raises CompleteSavingRequested and clears IsSaving
                // whether the call succeeded, returned false or threw.
                IsSaving = true;
                StartSavingRequested?.Invoke();
                try
                {
                    // responseMsg is captured by the lambda and filled through ref by the service.
                    // An exception on the worker resurfaces at the await and is caught below, and
                    // its message becomes the failure text.
                    success_result = await System.Threading.Tasks.Task.Run(() => _userService.createSubUser(userProfileDTO, userGeneralPermissionsDTO, userVchPermissionsDTO, userMasterPermissionsDTOs, userReportPermissionsDTOs, userConfigPermissionsDTOs, userMenuPermissionsDTOs, LoginScheduleList, userBackDatePermissionsDTOs, userMasterControlDTODict, updatePassword, _mode, userConfiguration, busyDecryptedPassword, true, ref responseMsg));
                }
                catch (Exception e)
                {
                    responseMsg = e.Message;
                    success_result = false;
                }
                finally
                {
                    CompleteSavingRequested?.Invoke();
                    IsSaving = false;
                }

                if (success_result)
                {
                    // Suppress the _saveInProgress reset: the success popup defers
                    // goBack() to its OK-click, and a second save between now and that
                    // moment should not be allowed. The page is closed before another
                    // save is possible, so leaving the flag set is the correct behaviour.
                    // The finally block above still clears IsSaving, so the button unlocks.
                    suppressRelease = true;
                    PopupService.Instance.ShowSuccess("Success", $"User profile {term} successfully!", () => goBack());
                    return;
                }
                else
                {
                    // An empty service message falls back to generic text, e.g. "User profile
                    // could not be updated!" in modify mode.
                    PopupService.Instance.ShowError("Failure", responseMsg.Equals("") ? $"User profile could not be {term}!" : responseMsg);
                }
            }
            finally
            {
                if (!suppressRelease)
                    _saveInProgress = false;
            }
        }

        bool canDelete(object obj)
        {
            // Only show delete for existing users (Modify mode), not when creating a new user
            return _mode == 2 && !string.IsNullOrWhiteSpace(_oldName);
        }

        async void delete(object obj)
        {
            // Repeated here so a direct call outside modify mode, or with no original name, does
            // nothing.
            if (!(canDelete(obj))) return;

            // AskYesNo blocks until answered; any answer other than yes leaves the user untouched.
            if (!PopupService.Instance.AskYesNo($"Are you sure you want to delete the user '{_oldName}'?", "Confirm Delete"))
            {
                return;
            }

            string responseMsg = "";
            bool success_result = false;

            // The caption goes out before IsSaving is raised, so the overlay starts with the
            // delete text. Delete does not raise StartSavingRequested or CompleteSavingRequested.
            UpdateSavingCaption?.Invoke($"Deleting user '{_oldName}'...");
            IsSaving = true;
            try
            {
                // Deletes by _oldName, the name the form was opened with, not by the possibly
                // edited UserName field.
                success_result = await System.Threading.Tasks.Task.Run(() => _userService.deleteUser(_oldName, out responseMsg));
            }
            catch (Exception e)
            {
                responseMsg = e.Message;
                success_result = false;
            }
            finally
            {
                IsSaving = false;
            }

            if (success_result)
            {
                // Runs before the success popup, so the session switch and main window refresh
                // happen while the popup is shown.
                handlePostDeleteUserContext();
                PopupService.Instance.ShowSuccess("Success", responseMsg, () => goBack());
                goBack();
            }
            else
            {
                PopupService.Instance.ShowError("Failure", responseMsg);
            }
        }

        void handlePostDeleteUserContext()
        {
            // If no super user is left after the delete, the session switches to the "User"
            // account with the current authentication setting, GlobalVars.currUser is updated, and
            // the main window view model refreshes. The null-conditional chain skips the refresh
            // when the main window or its data context is of another type.
            if (!_userService.checkIfSuperUserExists())
            {
                LoginService loginService = new LoginService();
                bool authEnabled = _userService.checkIfAuthEnabledInBusy();
                loginService.switchUserContext("User", authEnabled);
                GlobalVars.currUser = "User";
                ((System.Windows.Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();
            }
        }

        /// <summary>
        /// Clears the text fields, reapplies create defaults, replaces all popup data with empty
        /// instances and reloads the default menu rights. _voucherTypeList, _userId and the mode
        /// are left as they were.
        /// </summary>
        void resetForm()
        {
            UserName = "";
            Password = "";
            RecheckPassword = "";
            Department = "";
            State = "";
            GrpName1 = "";
            GrpName2 = "";
            Executive = "";
            ReadRights = "";
            ReportNotes = "";

            // Reset toggles to defaults
            initializeDefaults();

            // Reset popup data
            LoginScheduleList = new List<UserLoginScheduleDTO>();
            BackDateEntriesData = new List<UserBackDateDTO>();
            MasterControlData = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();
            PriceChangeConfigSettings = new Dictionary<int, bool>();
            DiscountChangeConfigSettings = new Dictionary<int, bool>();
            MarkupChangeConfigSettings = new Dictionary<int, bool>();

            MenuRightsJson = userService.loadDefaultUserMenuRights();
        }

        // --- Popup Methods ---
        void openMenuRights(object obj)
        {
            // Shows the wait cursor now and builds the page in a Background-priority dispatcher
            // callback, so the cursor change can render before the page construction starts.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Construct the popup page on the UI thread and clear the busy cursor once
                    // it's rendered.
                    FrmMenuRight menuRightPage = !String.IsNullOrEmpty(_menuRightsJson)
                        ? new FrmMenuRight(_menuRightsJson)
                        : new FrmMenuRight();

                    // Only a FrmMenuRightViewModel data context gets the close handler. With any
                    // other context the popup opens, but its result never reaches this form.
                    if (menuRightPage.DataContext is FrmMenuRightViewModel menuRightViewModel)
                    {
                        menuRightViewModel.RequestClose += onMenuRightsPopupClosed;
                    }

                    // Clears the cursor at ContextIdle after Loaded, once the dispatcher has
                    // finished higher-priority work such as layout and rendering of the new page.
                    menuRightPage.Loaded += (s, e) =>
                    {
                        dispatcher.BeginInvoke(new Action(() => { System.Windows.Input.Mouse.OverrideCursor = null; }),
                            System.Windows.Threading.DispatcherPriority.ContextIdle);
                    };

                    CurrentPopupPage = menuRightPage;
                    IsPopupOpen = true;
                }
                catch
                {
                    // If building the page throws, the cursor is reset before rethrowing so the
                    // wait cursor is not left on screen.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    throw;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        void onMenuRightsPopupClosed(object sender, MenuRightsResultEventArgs e)
        {
            // An unsaved close, or a saved one with empty JSON, keeps the current rights; the
            // popup closes in every case.
            if (e.IsSaved && !string.IsNullOrEmpty(e.MenuRightsJson))
            {
                MenuRightsJson = e.MenuRightsJson;
            }
            ClosePopup();
        }

        void openMasterControl(object obj)
        {
            // Passes the current MasterControlData and _voucherTypeList instances. The close
            // handler reads nothing back, so save sends whatever MasterControlData holds at that
            // time.
            FrmUserMasterControls page = new FrmUserMasterControls(MasterControlData, _voucherTypeList);
            if (page.DataContext is FrmUserMasterControlsViewModel viewModel)
            {
                viewModel.RequestClose += (s, e) =>
                {
                    ClosePopup();
                };
            }
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        void openBindUserWithHDDConfig(object obj)
        {
            // --- Create and Configure Popup ---
            FrmConfigHDDBinding page = new FrmConfigHDDBinding(compLevel: false, isPopupMode: true);
            // The popup starts from the form's current serial number and error text; only a saved
            // close writes them back.
            if (page.DataContext is FrmConfigHDDBindingViewModel viewModel)
            {
                viewModel.RequestClose += onHDDBindingPopupClosed;
                viewModel.HardDiskSerialNo = HDDSerialNo;
                viewModel.ErrorMessage = HDDErrorMessage;
            }
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        void onHDDBindingPopupClosed(object sender, HDDBindingResultEventArgs e)
        {
            if (e.IsSaved)
            {
                HDDSerialNo = e.HardDiskSerialNo;
                HDDErrorMessage = e.ErrorMessage;
            }

            ClosePopup();
        }

        void openPriceChangeConfig(object obj)
        {
            // The popup receives _mode. If the saved per-voucher dictionary is present, it sets
            // the popup's toggles before the popup is shown.
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.PriceChangeConfig, isPopupMode: true, _mode);

            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                // Populate the toggles from the saved dictionary — defaults all true via initializeVoucherConfigSettingsAsync
                if (PriceChangeConfigSettings != null)
                {
                    viewModel.populateTogglesFromDictionary(PriceChangeConfigSettings);
                }

                // Listen for popup close event
                viewModel.RequestClose += onPriceChangeConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onPriceChangeConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            // A saved result replaces the whole dictionary; a cancel or a null map keeps the
            // previous one.
            if (e.IsSaved && e.VoucherTypeSettings != null)
                PriceChangeConfigSettings = e.VoucherTypeSettings;

            ClosePopup();
        }

        void openPrintDocumentConfig(object obj)
        {
            // Create popup with the correct form type for Printing of Documents
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.PrintingOfDocuments, isPopupMode: true, _mode);

            // Set the popup page and open it
            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                // Seeds the reprint option. buildUserGeneralPermissionsDTO only sends it while
                // PrintDocument is on.
                viewModel.AllowReprintingOfDocuments = AllowReprintingOfDocumentsConfig;
                // Listen for popup close event
                viewModel.RequestClose += onPrintDocumentConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onPrintDocumentConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            if (e.IsSaved)
            {
                AllowReprintingOfDocumentsConfig = e.AllowReprintingOfDocuments;
            }

            ClosePopup();
        }

        void openDiscountChangeConfig(object obj)
        {
            // Create popup with the correct form type for Discount Change Config
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.PriceChangeConfig, isPopupMode: true, _mode);

            // Set the popup page and open it
            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                viewModel.SetCustomTitle("Allowed Discount Change");
                if (DiscountChangeConfigSettings != null)
                {
                    viewModel.populateTogglesFromDictionary(DiscountChangeConfigSettings);
                }
                // Listen for popup close event
                viewModel.RequestClose += onDiscountChangeConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onDiscountChangeConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            if (e.IsSaved && e.VoucherTypeSettings != null)
                DiscountChangeConfigSettings = e.VoucherTypeSettings;

            ClosePopup();
        }

        void openLastTransInSalesConfig(object obj)
        {
            // Create popup with the correct form type for Last Trans In Sales Config
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.ShowLastTransactions, isPopupMode: true, _mode);

            // Set the popup page and open it
            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                viewModel.SetCustomTitle("Show Last Transactions for Sales");
                viewModel.ShowTransactionsWithCtrlH = ShowLastTransInSalesConfig;
                // Listen for popup close event
                viewModel.RequestClose += onLastTransInSalesConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onLastTransInSalesConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            if (e.IsSaved)
            {
                ShowLastTransInSalesConfig = e.ShowTransactionsWithCtrlH;
            }

            ClosePopup();
        }

        void openLastTransInPurcConfig(object obj)
        {
            // Create popup with the correct form type for Last Trans In Purc Config
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.ShowLastTransactions, isPopupMode: true, _mode);

            // Set the popup page and open it
            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                viewModel.SetCustomTitle("Show Last Transactions for Purchase");
                viewModel.ShowTransactionsWithCtrlH = ShowLastTransInPurcConfig;
                // Listen for popup close event
                viewModel.RequestClose += onLastTransInPurcConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onLastTransInPurcConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            if (e.IsSaved)
            {
                ShowLastTransInPurcConfig = e.ShowTransactionsWithCtrlH;
            }

            ClosePopup();
        }

        void openLoginScheduleConfig(object obj)
        {
            // Creates the list on first use so the popup and this form hold the same instance.
            // Save clears setLoginSchedule if the list is still empty.
            if (LoginScheduleList == null)
                LoginScheduleList = new List<UserLoginScheduleDTO>();

            FrmUserLoginSchedule page = new FrmUserLoginSchedule(LoginScheduleList);
            if (page.DataContext is FrmUserLoginScheduleViewModel viewModel)
            {
                viewModel.RequestClose += (s, e) =>
                {
                    ClosePopup();
                };
            }
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        void openMarkupChangeConfig(object obj)
        {
            // Create popup with the correct form type for Markup Change Config
            ConfigSettingsPopup popup = new ConfigSettingsPopup(ConfigSettingsFormType.PriceChangeConfig, isPopupMode: true, _mode);

            // Set the popup page and open it
            if (popup.DataContext is ConfigSettingsPopupViewModel viewModel)
            {
                viewModel.SetCustomTitle("Allowed Markup Change");
                if (MarkupChangeConfigSettings != null)
                {
                    viewModel.populateTogglesFromDictionary(MarkupChangeConfigSettings);
                }
                // Listen for popup close event
                viewModel.RequestClose += onMarkupChangeConfigPopupClosed;
            }

            CurrentPopupPage = popup;
            IsPopupOpen = true;
        }

        void onMarkupChangeConfigPopupClosed(object sender, ConfigSettingsResultEventArgs e)
        {
            if (e.IsSaved && e.VoucherTypeSettings != null)
                MarkupChangeConfigSettings = e.VoucherTypeSettings;

            ClosePopup();
        }

        void openBackDateEntriesConfig(object obj)
        {
            // Gets the current BackDateEntriesData list and voucher types. Nothing is read back on
            // close, so save uses whatever the list then holds.
            Config_UserBackDate page = new Config_UserBackDate(BackDateEntriesData, _voucherTypeList);

            if (page.DataContext is Config_UserBackDateViewModel viewModel)
            {
                viewModel.RequestClose += (s, e) =>
                {
                    ClosePopup();
                };
            }

            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public void CloseBackDateEntriesPopup()
        {
            // Clears only the dedicated back-date popup pair, not the shared slot that
            // openBackDateEntriesConfig fills; ClosePopup handles that slot.
            IsBackDateEntriesPopupOpen = false;
            BackDateEntriesPopupPage = null;
        }

        public void ClosePopup()
        {
            // Called by every close handler. Resets the shared slot to its closed state: no page,
            // no back button, close button shown.
            IsPopupOpen = false;
            CurrentPopupPage = null;
            ShowPopupBackButton = false;
            ShowPopupCloseButton = true;
        }

        // --- Section toggle handlers ---
        void toggleTransactionControls(object obj)
        {
            // The toggle reads the getter, which is false whenever read rights hide the sections,
            // so clicking while hidden stores true. For example, a stored false with read rights
            // on gives !false = true.
            IsTransactionControlsExpanded = !IsTransactionControlsExpanded;
        }

        void toggleGeneralControls(object obj)
        {
            IsGeneralControlsExpanded = !IsGeneralControlsExpanded;
        }

        void toggleReportingControls(object obj)
        {
            IsReportingControlsExpanded = !IsReportingControlsExpanded;
        }

        // New toggle commands
        public ICommand ToggleTransactionControlsCommand { get; set; }
        public ICommand ToggleGeneralControlsCommand { get; set; }
        public ICommand ToggleReportingControlsCommand { get; set; }

        // Toggle properties
        bool _isTransactionControlsExpanded = true;
        bool _isGeneralControlsExpanded = true;
        bool _isReportingControlsExpanded = true;

        public bool IsTransactionControlsExpanded
        {
            // The stored flag is ANDed with IsControlSectionsVisible, so the section reads as
            // collapsed while read rights are on and returns to its stored state when they are
            // turned off.
            get => _isTransactionControlsExpanded && IsControlSectionsVisible;
            set
            {
                _isTransactionControlsExpanded = value;
                // Also notifies the arrow and the rows whose visibility is computed from this
                // flag, since those have no setters.
                onPropertyChanged(nameof(IsTransactionControlsExpanded));
                onPropertyChanged(nameof(TransactionControlsArrow));
                onPropertyChanged(nameof(IsBackDateEntriesRowVisible));
                onPropertyChanged(nameof(IsCreateVchWithAIRowVisible));
            }
        }

        /// <summary>
        /// The arrow follows the stored flag, not the getter, so it keeps showing the section's own
        /// state while read rights hide the section.
        /// </summary>
        public string TransactionControlsArrow => _isTransactionControlsExpanded ? "▼" : "▶";

        public bool IsGeneralControlsExpanded
        {
            get => _isGeneralControlsExpanded && IsControlSectionsVisible;
            set
            {
                _isGeneralControlsExpanded = value;
                onPropertyChanged(nameof(IsGeneralControlsExpanded));
                onPropertyChanged(nameof(GeneralControlsArrow));
                onPropertyChanged(nameof(IsLoginScheduleRowVisible));
                // IsReportingControlsExpanded and ReportingControlsArrow are not affected by this property
            }
        }

        public string GeneralControlsArrow => _isGeneralControlsExpanded ? "▼" : "▶";

        public bool IsReportingControlsExpanded
        {
            get => _isReportingControlsExpanded && IsControlSectionsVisible;
            set
            {
                _isReportingControlsExpanded = value;
                onPropertyChanged(nameof(IsReportingControlsExpanded));
                onPropertyChanged(nameof(ReportingControlsArrow));
                // Note: No other properties depend on IsReportingControlsExpanded
            }
        }

        public string ReportingControlsArrow => _isReportingControlsExpanded ? "▼" : "▶";

        // Popup Properties (internal tracking)
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                onPropertyChanged();
            }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                onPropertyChanged();
            }
        }

        public bool ShowPopupBackButton
        {
            get => _showPopupBackButton;
            set
            {
                _showPopupBackButton = value;
                onPropertyChanged();
            }
        }

        public bool ShowPopupCloseButton
        {
            get => _showPopupCloseButton;
            set
            {
                _showPopupCloseButton = value;
                onPropertyChanged();
            }
        }

        // --- Helper Methods ---

        List<UserMenuPermissionsDTO> buildMenuRights()
        {
            // Parses with the same argument 1 that the voucher step uses, through a fresh
            // UserService.
            return userService.convertJsonToUserMenuPermissionList(MenuRightsJson, 1);
        }

        /// <summary>
        /// Uppercases the password, which is why save and the live validator compare passwords
        /// ignoring case. userId is 0 in create mode so the service inserts; otherwise the loaded
        /// _userId is used.
        /// </summary>
        UserProfileDTO buildUserProfile() => new UserProfileDTO()
        {
            userName = UserName,
            password = Password.ToUpper(),
            userId = _mode == 2 ? _userId : 0  // Modify mode updates existing row; Create mode inserts
        };

        // Resolves the hierarchy level to persist. Super users keep the parsed field value
        // (0 when blank/invalid). Other users use the parsed value, or 1 when it is not above 0.
        int resolveHierarchyLevel()
        {
            // Examples: "5" gives 5 for anyone. "" or "abc" parse to 0, which a super user keeps
            // and any other user turns into 1. "-2" becomes 1 for a non-super user. Super-user
            // status is checked by the current UserName.
            int hierarchyLevel = int.TryParse(HierarchyLevel, out int val) ? val : 0;
            if (_userService.isSuperUser(UserName) || hierarchyLevel > 0) return hierarchyLevel;
            return 1;
        }

        /// <summary>
        /// Maps form state onto general permissions for the full save path. Several flags are sent
        /// only when their companion text is non-empty; e.g. VoucherSeriesGroup on with a blank
        /// GrpName1 sends specifyVchSeriesGrp false. maintainAuditTrail and maintainUserActivity
        /// both come from MaintainActivityLog, and HideItemValues feeds both hide flags. allowState
        /// also needs a State other than "Select State".
        /// </summary>
        UserGeneralPermissionsDTO buildUserGeneralPermissionsDTO() => new UserGeneralPermissionsDTO()
        {
            // --- Core Settings ---
            bindHdd = BindUserWithHDD,
            hddNo = HDDSerialNo,
            hddErrorMessage = HDDErrorMessage,
            maintainAuditTrail = MaintainActivityLog,
            hierarchyLevel = resolveHierarchyLevel(),
            departmentName = Department,
            maintainUserActivity = MaintainActivityLog,
            approveEntriesAtStartup = ApprovalEntriesOnLog,
            sendEmailSmsNotOfflineMode = OfflineMsg,

            // --- Synchronization Settings ---
            askForDataSync = AllowDataSyncVisible ? AllowDataSync : false,

            // --- Executive Settings ---
            specifyExecutive = ExecutiveEnabled,
            executiveName = Executive,

            // --- Branch Settings ---
            specifyBranch = !string.IsNullOrEmpty(BranchForUser) ? SpecifyBranchForUser : false,
            branchName = BranchForUser,

            // --- Voucher Series Group Settings ---
            specifyVchSeriesGrp = !string.IsNullOrEmpty(GrpName1) ? VoucherSeriesGroup : false,
            vchSeriesGrpName = GrpName1,
            disableVchSeriesGrpFilterOnReports = !string.IsNullOrEmpty(GrpName1) ? DisableFilterOnReport1 : false,

            // --- Master Series Group Settings ---
            specifyMasterSeriesGrp = !string.IsNullOrEmpty(GrpName2) ? MasterSeriesGroup : false,
            masterSeriesGrpName = GrpName2,
            disableMasterSeriesGrpFilterOnReports = !string.IsNullOrEmpty(GrpName2) ? DisableFilterOnReport2 : false,

            // --- Control Settings ---
            bindExecutiveWithUser = false,
            readCtrlFromOtherUser = ReadRightsEnabled,
            allowCompModification = EditCompanyDetail,
            allowPrintingOfDocs = PrintDocument,
            allowRePrintingOfDocs = PrintDocument ? AllowReprintingOfDocumentsConfig : false,
            allowPrintingOfVch = PrintingOfVoucher,
            allowCreateVchWithAI = CreateVchWithAI,
            allowEmail = Email,
            allowSms = SMS,
            allowNotification = BNS,
            allowExport = Export,
            allowDataBackup = AllowBackup,
            hideValOfItemsInVch = HideItemValues,
            hideValOfItemsInReports = HideItemValues,
            showLastTranForSales = LastTransInSales,
            showLastTranForPurchase = LastTransInPurc,
            allowModOfDataFromCaptions = ModifyCaptionsInForm,
            restrictBackDateEntries = BackDateEntries,
            allowFYCreation = CreateFinancialYear,
            allowOverwriteOfDataDuringBackup = OverwriteOnRestore,
            allowF9Deletion = !RestrictRowDeletion,
            allowReportCustomization = CustomiseReports,
            allowDigitalSignature = DigitalSign,
            allowEwayBillGen = CreatePrintEWayB,
            allowEInvGen = CreatePrintEInvoice,
            setLoginSchedule = LoginSchedule,
            queryMode = Domain.Enums.SqlQueryMode.Multiple,
            canReularizePdc = RegularizePDC,
            canReularizeLedger = ReconcileLedger,
            showLastTranForSalesWithCtrlH = LastTransInSales ? ShowLastTransInSalesConfig : false,
            showLastTranForPurWithCtrlH = LastTransInPurc ? ShowLastTransInPurcConfig : false,

            // --- Price Category Settings ---
            // When PriceCategoryEnabled = false, send empty strings so the service
            // clears any previously saved values.
            priceCategoryForPurchase = PriceCategoryEnabled ? PriceCategoryPurc : "",
            priceCategoryForSales = PriceCategoryEnabled ? PriceCategorySale : "",

            // --- State Settings ---
            allowState = !string.IsNullOrEmpty(State) && !State.Equals("Select State", StringComparison.OrdinalIgnoreCase) ? StateEnabled : false,
            stateName = State,

            // --- Certificate Settings ---
            canPrintEInvoice = CreatePrintEInvoice,

            // --- Report Notes Settings ---
            reportNotes = ReportNotesEnabled ? (ReportNotes ?? "") : "",

            userNameForCtrl = ReadRights
        };

        /// <summary>
        /// Builds only the fields the copy path takes from this form. Unlike the general DTO,
        /// strings are coalesced to "" and specifyExecutive needs a non-empty Executive, while
        /// allowState here checks only that State is non-empty.
        /// </summary>
        MandatoryUserPermissionsDTO buildMandatoryUserPermissionsDTO() => new MandatoryUserPermissionsDTO()
        {
            // --- Core Settings ---
            bindHdd = BindUserWithHDD,
            hddNo = HDDSerialNo,
            hierarchyLevel = resolveHierarchyLevel(),
            departmentName = Department ?? "",
            hddErrorMessage = HDDErrorMessage ?? "",

            // --- Specification Settings ---
            // Executive Settings
            specifyExecutive = !string.IsNullOrEmpty(Executive) ? ExecutiveEnabled : false,
            executiveName = Executive,

            // Branch Settings
            specifyBranch = !string.IsNullOrEmpty(BranchForUser) ? SpecifyBranchForUser : false,
            branchName = BranchForUser ?? "",

            // Voucher Series Group Settings
            specifyVchSeriesGrp = !string.IsNullOrEmpty(GrpName1) ? VoucherSeriesGroup : false,
            vchSeriesGrpName = GrpName1 ?? "",
            disableVchSeriesGrpFilterOnReports = !string.IsNullOrEmpty(GrpName1) ? DisableFilterOnReport1 : false,

            // Master Series Group Settings
            specifyMasterSeriesGrp = !string.IsNullOrEmpty(GrpName2) ? MasterSeriesGroup : false,
            masterSeriesGrpName = GrpName2 ?? "",
            disableMasterSeriesGrpFilterOnReports = !string.IsNullOrEmpty(GrpName2) ? DisableFilterOnReport2 : false,

            // --- Control Settings ---
            readCtrlFromOtherUser = !string.IsNullOrEmpty(ReadRights) ? ReadRightsEnabled : false,
            userNameForCtrl = ReadRights ?? "",

            // --- State Settings ---
            allowState = !string.IsNullOrEmpty(State) ? StateEnabled : false,
            stateName = State ?? ""
        };

        /// <summary>
        /// Populates the mandatory form fields from the saved general permissions
        /// </summary>
        /// <param name="generalPermissionsDTO">General permissions to map</param>
        void populateFromMandatoryPermissions(UserGeneralPermissionsDTO generalPermissionsDTO)
        {
            // Loads only the fields a read-rights user keeps of their own; control toggles are not
            // touched. A non-super user with a stored level of 0 or less shows "1" (e.g. -1 gives
            // "1"), while a super user with 0 keeps "0".
            BindUserWithHDD = generalPermissionsDTO.bindHdd;
            HDDSerialNo = generalPermissionsDTO.hddNo;
            bool isSuperUser = _userService.isSuperUser(UserName);
            int hierarchyLevel = generalPermissionsDTO.hierarchyLevel;
            HierarchyLevel = (!isSuperUser && hierarchyLevel <= 0 ? 1 : hierarchyLevel).ToString();
            Department = generalPermissionsDTO.departmentName;
            HDDErrorMessage = generalPermissionsDTO.hddErrorMessage;
            ExecutiveEnabled = generalPermissionsDTO.specifyExecutive;
            Executive = generalPermissionsDTO.executiveName;
            SpecifyBranchForUser = generalPermissionsDTO.specifyBranch;
            BranchForUser = generalPermissionsDTO.branchName;
            VoucherSeriesGroup = generalPermissionsDTO.specifyVchSeriesGrp;
            GrpName1 = generalPermissionsDTO.vchSeriesGrpName;
            DisableFilterOnReport1 = generalPermissionsDTO.disableVchSeriesGrpFilterOnReports;
            MasterSeriesGroup = generalPermissionsDTO.specifyMasterSeriesGrp;
            GrpName2 = generalPermissionsDTO.masterSeriesGrpName;
            DisableFilterOnReport2 = generalPermissionsDTO.disableMasterSeriesGrpFilterOnReports;
            ReadRightsEnabled = generalPermissionsDTO.readCtrlFromOtherUser;
            ReadRights = generalPermissionsDTO.userNameForCtrl;
            StateEnabled = generalPermissionsDTO.allowState;
            State = generalPermissionsDTO.stateName;
            if (AllowDataSyncVisible)
            {
                AllowDataSync = generalPermissionsDTO.askForDataSync;
            }
        }
        /// <summary>
        /// Copies a saved user's general permissions back into the form through the same setters
        /// the user drives. CompSettings gating therefore applies, and a saved true shows as off
        /// when the company disables that feature.
        /// </summary>
        void populateFromUserGeneralPermissionsDTO(UserGeneralPermissionsDTO dto)
        {
            // A null DTO leaves the form as it was.
            if (dto == null) return;
            
            // --- Core Settings ---
            BindUserWithHDD = dto.bindHdd;
            HDDSerialNo = dto.hddNo;
            // The saved message is kept only when binding is on; otherwise the default text is
            // shown.
            HDDErrorMessage = dto.bindHdd ? dto.hddErrorMessage : DEFAULT_HDD_ERROR_MESSAGE;
            MaintainActivityLog = dto.maintainAuditTrail;
            bool isSuperUser = _userService.isSuperUser(UserName);
            int hierarchyLevel = dto.hierarchyLevel;
            HierarchyLevel = (!isSuperUser && hierarchyLevel <= 0 ? 1 : hierarchyLevel).ToString();
            Department = dto.departmentName;
            ApprovalEntriesOnLog = dto.approveEntriesAtStartup;
            OfflineMsg = dto.sendEmailSmsNotOfflineMode;
            
            // --- Sync Settings ---
            if (AllowDataSyncVisible)
            {
                AllowDataSync = dto.askForDataSync;
            }
            
            // --- Specification Settings ---
            ExecutiveEnabled = dto.specifyExecutive;
            Executive = dto.executiveName;
            // Set before BranchForUser because this setter clears the branch when false. In the
            // reverse order, a false flag would wipe the branch name just loaded.
            SpecifyBranchForUser = dto.specifyBranch;
            BranchForUser = dto.branchName;
            
            // Voucher Series Group Settings
            VoucherSeriesGroup = dto.specifyVchSeriesGrp;
            GrpName1 = dto.vchSeriesGrpName;
            // Assigned after VoucherSeriesGroup because turning that toggle off resets this flag;
            // this order keeps the saved filter value. The master series group below follows the
            // same order.
            DisableFilterOnReport1 = dto.disableVchSeriesGrpFilterOnReports;
            
            // Master Series Group Settings
            MasterSeriesGroup = dto.specifyMasterSeriesGrp;
            GrpName2 = dto.masterSeriesGrpName;
            DisableFilterOnReport2 = dto.disableMasterSeriesGrpFilterOnReports;
            
            // --- Control Settings ---
            ReadRightsEnabled = dto.readCtrlFromOtherUser;
            EditCompanyDetail = dto.allowCompModification;
            PrintDocument = dto.allowPrintingOfDocs;
            AllowReprintingOfDocumentsConfig = dto.allowRePrintingOfDocs;
            PrintingOfVoucher = dto.allowPrintingOfVch;
            CreateVchWithAI = dto.allowCreateVchWithAI;
            Email = dto.allowEmail;
            SMS = dto.allowSms;
            BNS = dto.allowNotification;
            Export = dto.allowExport;
            AllowBackup = dto.allowDataBackup;
            HideItemValues = dto.hideValOfItemsInVch;
            LastTransInSales = dto.showLastTranForSales;
            LastTransInPurc = dto.showLastTranForPurchase;
            ModifyCaptionsInForm = dto.allowModOfDataFromCaptions;
            BackDateEntries = dto.restrictBackDateEntries;
            CreateFinancialYear = dto.allowFYCreation;
            OverwriteOnRestore = dto.allowOverwriteOfDataDuringBackup;
            // Stored as the inverse: allowF9Deletion true shows RestrictRowDeletion off.
            RestrictRowDeletion = !dto.allowF9Deletion;
            CustomiseReports = dto.allowReportCustomization;
            DigitalSign = dto.allowDigitalSignature;
            CreatePrintEWayB = dto.allowEwayBillGen;
            CreatePrintEInvoice = dto.allowEInvGen;
            LoginSchedule = dto.setLoginSchedule;
            RegularizePDC = dto.canReularizePdc;
            ReconcileLedger = dto.canReularizeLedger;
            // The WithCtrlH variants are kept only when their main show-last-transactions flag is
            // on. For example, showLastTranForSales false forces ShowLastTransInSalesConfig off
            // whatever the stored WithCtrlH value.
            ShowLastTransInSalesConfig = dto.showLastTranForSales ? dto.showLastTranForSalesWithCtrlH : false;
            ShowLastTransInPurcConfig = dto.showLastTranForPurchase ? dto.showLastTranForPurWithCtrlH : false;
            
            // --- Price Category Settings ---
            // Set PriceCategorySale/Purc from DB; PriceCategoryEnabled is on when either is set.
            if (!String.IsNullOrEmpty(dto.priceCategoryForSales)) PriceCategorySale = dto.priceCategoryForSales;
            // Saved categories overwrite the fields only when non-empty. PriceCategoryEnabled
            // turns on when either side has a value.
            if (!String.IsNullOrEmpty(dto.priceCategoryForPurchase)) PriceCategoryPurc = dto.priceCategoryForPurchase;
            PriceCategoryEnabled = !String.IsNullOrEmpty(dto.priceCategoryForSales) || !String.IsNullOrEmpty(dto.priceCategoryForPurchase);
            
            // --- State Settings ---
            State = dto.stateName;
            StateEnabled = dto.allowState;
            
            // --- Certificate Settings ---
            CreatePrintEInvoice = dto.canPrintEInvoice;
            
            // --- Read Rights ---
            ReadRightsEnabled = dto.readCtrlFromOtherUser;
            ReadRights = dto.userNameForCtrl;
            
            // --- Report Notes Settings ---
            ReportNotes = dto.reportNotes;
            // Report notes count as enabled whenever a value was saved.
            ReportNotesEnabled = !String.IsNullOrEmpty(dto.reportNotes);
        }

        /// <summary>
        /// Builds one voucher row per entity type that has at least one allowed node with a known
        /// verb, numbered from 1 in first-seen order. For example, allowed (5,"Create"), allowed
        /// (5,"View"), denied (5,"Delete") and allowed (8,"Print") give one row for 5 with
        /// canCreate and canView, and none for 8, since "PRINT" is Unknown for vouchers.
        /// </summary>
        List<UserVchPermissionsDTO> buildUserVoucherPermissions(List<UserMenuPermissionsDTO> userMenuPermissions)
        {
            var voucherPermissions = new List<UserVchPermissionsDTO>();
            // GroupBy keeps groups in the order each key first appears, which the orderIndex
            // numbering below relies on.
            var vouchersMenu = userMenuPermissions
                .Where(p => p.recordType == EntityType.Voucher && getVoucherPermissionType(p.nodeName) != VoucherPermissionType.Unknown && p.isAllowed)
                .GroupBy(p => p.entityType);

            int orderIndex = 1;
            foreach (var voucher in vouchersMenu)
            {
                int entityType = voucher.Key;

                var perm = new UserVchPermissionsDTO
                {
                    recordType = EntityType.Voucher,
                    entityType = entityType,
                    canCreate = false,
                    canModify = false,
                    canDelete = false,
                    canView = false,
                    canList = false,
                    canCancel = false,
                    orderOfEntity = orderIndex++
                };

                foreach (var rec in voucher)
                {
                    if (rec.isAllowed)
                    {
                        switch (getVoucherPermissionType(rec.nodeName))
                        {
                            case VoucherPermissionType.Create:
                                perm.canCreate = true;
                                break;

                            case VoucherPermissionType.Modify:
                                perm.canModify = true;
                                break;

                            case VoucherPermissionType.Delete:
                                perm.canDelete = true;
                                break;

                            case VoucherPermissionType.View:
                                perm.canView = true;
                                break;

                            case VoucherPermissionType.List:
                                perm.canList = true;
                                break;

                            case VoucherPermissionType.Cancel:
                                perm.canCancel = true;
                                break;
                        }
                    }
                }

                voucherPermissions.Add(perm);
            }

            return voucherPermissions;
        }

        /// <summary>
        /// Same pattern for masters, using a dictionary keyed by entity type. A row is created and
        /// numbered at the first known verb for its type, so a type whose allowed nodes all have
        /// unknown names gets neither a row nor a number.
        /// </summary>
        List<UserMasterPermissionsDTO> buildUserMasterPermissions(List<UserMenuPermissionsDTO> userMenuPermissions)
        {
            int masterOrderCounter = 1;

            // Filter allowed nodes where recordType == Master
            var mastersAllowed = userMenuPermissions
                .Where(p => p.recordType == EntityType.Master && p.isAllowed)
                .ToList();

            // Group per entityType
            var mastersGrouped = new Dictionary<int, UserMasterPermissionsDTO>();

            foreach (var item in mastersAllowed)
            {
                MasterPermissionType action = getMasterPermissionType(item.nodeName);
                if (action == MasterPermissionType.Unknown) continue;

                int entityCode = item.entityType;

                if (!mastersGrouped.TryGetValue(entityCode, out var permission))
                {
                    permission = new UserMasterPermissionsDTO
                    {
                        recordType = EntityType.Master,
                        entityType = entityCode,
                        canCreate = false,
                        canModify = false,
                        canDelete = false,
                        canView = false,
                        canList = false,
                        orderOfEntity = masterOrderCounter++
                    };
                    mastersGrouped[entityCode] = permission;
                }

                if (item.isAllowed)
                {
                    switch (action)
                    {
                        case MasterPermissionType.Create: permission.canCreate = true; break;
                        case MasterPermissionType.Modify: permission.canModify = true; break;
                        case MasterPermissionType.Delete: permission.canDelete = true; break;
                        case MasterPermissionType.View: permission.canView = true; break;
                        case MasterPermissionType.List: permission.canList = true; break;
                    }
                }
            }

            return mastersGrouped.Values.ToList();
        }

        /// <summary>
        /// Report rows know only VIEW and PRINT. For example, allowed nodes "View" and "Export" for
        /// one report type give canView true and canPrint false, and the "Export" node is skipped.
        /// </summary>
        List<UserReportPermissionsDTO> buildUserReportsPermission(List<UserMenuPermissionsDTO> userMenuPermissions)
        {
            int reportOrderCounter = 1;

            // Filter allowed nodes where recordType == Report
            var userReportsAllowed = userMenuPermissions
                .Where(p => p.recordType == EntityType.Report && p.isAllowed)
                .ToList();

            // Group per entityType
            var reportsGrouped = new Dictionary<int, UserReportPermissionsDTO>();

            foreach (var item in userReportsAllowed)
            {
                ReportPermissionType action = getReportPermissionType(item.nodeName);
                if (action == ReportPermissionType.Unknown) continue;

                int entityCode = item.entityType;

                if (!reportsGrouped.TryGetValue(entityCode, out var permission))
                {
                    permission = new UserReportPermissionsDTO
                    {
                        recordType = EntityType.Report,
                        entityType = entityCode,
                        canView = false,
                        canPrint = false,
                        orderOfEntity = reportOrderCounter++
                    };
                    reportsGrouped[entityCode] = permission;
                }

                if (item.isAllowed)
                {
                    switch (action)
                    {
                        case ReportPermissionType.View: permission.canView = true; break;
                        case ReportPermissionType.Print: permission.canPrint = true; break;
                    }
                }
            }

            return reportsGrouped.Values.ToList();
        }

        /// <summary>
        /// Configuration rows know only VIEW, so canView is true on every row this method returns.
        /// </summary>
        List<UserConfigPermissionsDTO> buildUserConfigPermission(List<UserMenuPermissionsDTO> userMenuPermissions)
        {
            int configOrderCounter = 1;

            // Filter allowed nodes where recordType == Configuration
            var userConfigsAllowed = userMenuPermissions
                .Where(p => p.recordType == EntityType.Configuration && p.isAllowed)
                .ToList();

            // Group per entityType
            var configGrouped = new Dictionary<int, UserConfigPermissionsDTO>();

            foreach (var item in userConfigsAllowed)
            {
                // Exclude action "Unknown"
                ConfigurationPermissionType action = getConfigurationPermissionType(item.nodeName);
                if (action == ConfigurationPermissionType.Unknown) continue;

                int entityCode = item.entityType;

                if (!configGrouped.TryGetValue(entityCode, out var permission))
                {
                    permission = new UserConfigPermissionsDTO
                    {
                        recordType = EntityType.Configuration,
                        entityType = entityCode,
                        canView = false,
                        orderOfEntity = configOrderCounter++
                    };
                    configGrouped[entityCode] = permission;
                }

                if (item.isAllowed)
                {
                    switch (action)
                    {
                        case ConfigurationPermissionType.View: permission.canView = true; break;
                        default: break;
                    }
                }
            }

            return configGrouped.Values.ToList();
        }

        /// <summary>
        /// Each mapper compares the uppercased node name with a fixed verb list, so "view", "View"
        /// and "VIEW" are equal. Any other text maps to Unknown, which the callers skip. A null
        /// name throws at ToUpper.
        /// </summary>
        MasterPermissionType getMasterPermissionType(string action)
        {
            switch (action.ToUpper())
            {
                case "CREATE": return MasterPermissionType.Create;
                case "MODIFY": return MasterPermissionType.Modify;
                case "DELETE": return MasterPermissionType.Delete;
                case "VIEW": return MasterPermissionType.View;
                case "LIST": return MasterPermissionType.List;
                default: return MasterPermissionType.Unknown;
            }
        }

        VoucherPermissionType getVoucherPermissionType(string action)
        {
            switch (action.ToUpper())
            {
                case "CREATE": return VoucherPermissionType.Create;
                case "MODIFY": return VoucherPermissionType.Modify;
                case "DELETE": return VoucherPermissionType.Delete;
                case "VIEW": return VoucherPermissionType.View;
                case "LIST": return VoucherPermissionType.List;
                case "CANCEL": return VoucherPermissionType.Cancel;
                default: return VoucherPermissionType.Unknown;
            }
        }

        ReportPermissionType getReportPermissionType(string action)
        {
            switch (action.ToUpper())
            {
                case "VIEW": return ReportPermissionType.View;
                case "PRINT": return ReportPermissionType.Print;
                default: return ReportPermissionType.Unknown;
            }
        }

        ConfigurationPermissionType getConfigurationPermissionType(string action)
        {
            switch (action.ToUpper())
            {
                case "VIEW": return ConfigurationPermissionType.View;
                default: return ConfigurationPermissionType.Unknown;
            }
        }

        /// <summary>
        /// Values are applied only for entity types present in each dictionary, and only while that
        /// toggle is on; otherwise a row keeps what buildUserVoucherPermissions gave it. For
        /// example, PriceChange on with {5:false} sets allowPriceChange false on the row for type
        /// 5, and leaves other rows as built.
        /// </summary>
        void updateUserVoucherPermissions(ref List<UserVchPermissionsDTO> userVchPermissions)
        {
            // Only update voucher settings when user has voucher settings toggles ON
            if (PriceChange || DiscountChange || MarkupChange)
            {
                foreach (var usrVchPermission in userVchPermissions)
                {
                    // Only update if PriceChange toggle is ON
                    if (PriceChange && PriceChangeConfigSettings != null && PriceChangeConfigSettings.ContainsKey(usrVchPermission.entityType))
                    {
                        usrVchPermission.allowPriceChange = PriceChangeConfigSettings[usrVchPermission.entityType];
                    }

                    // Only update if DiscountChange toggle is ON
                    if (DiscountChange && DiscountChangeConfigSettings != null && DiscountChangeConfigSettings.ContainsKey(usrVchPermission.entityType))
                    {
                        usrVchPermission.allowDiscChange = DiscountChangeConfigSettings[usrVchPermission.entityType];
                    }

                    // Only update if MarkupChange toggle is ON
                    if (MarkupChange && MarkupChangeConfigSettings != null && MarkupChangeConfigSettings.ContainsKey(usrVchPermission.entityType))
                    {
                        usrVchPermission.allowMarkupChange = MarkupChangeConfigSettings[usrVchPermission.entityType];
                    }
                }
            }
        }

        /// <summary>
        /// Loads the per-voucher price/discount/markup settings of inventory vouchers and
        /// turns each toggle on when at least one voucher allows it.
        /// </summary>
        void updateVoucherComponentsConfig(List<UserVchPermissionsDTO> userVchPermissions)
        {
            bool priceChangeFound = false;
            bool discountChangeFound = false;
            bool markupChangeFound = false;

            // All three toggles start off, and each turns on at the first voucher that allows it.
            // For example, rows A (price true) and B (price false) give {A:true, B:false} with
            // PriceChange on. Discount and markup go through gated setters, so they stay off while
            // the company disables them.
            PriceChange = false;
            DiscountChange = false;
            MarkupChange = false;

            // Entries are written by indexer, adding new keys and overwriting existing ones, so a
            // repeated entity type keeps its last row's value. The three dictionaries must already
            // exist, which initializeLists ensures.
            foreach (var vchPermission in userVchPermissions.Where(v => CommonFnc.invVch(v.entityType)).ToList())
            {
                PriceChangeConfigSettings[vchPermission.entityType] = vchPermission.allowPriceChange;
                if (!priceChangeFound && vchPermission.allowPriceChange)
                {
                    PriceChange = vchPermission.allowPriceChange;
                    priceChangeFound = true;
                }

                DiscountChangeConfigSettings[vchPermission.entityType] = vchPermission.allowDiscChange;
                if (!discountChangeFound && vchPermission.allowDiscChange)
                {
                    DiscountChange = vchPermission.allowDiscChange;
                    discountChangeFound = true;
                }

                MarkupChangeConfigSettings[vchPermission.entityType] = vchPermission.allowMarkupChange;
                if (!markupChangeFound && vchPermission.allowMarkupChange)
                {
                    MarkupChange = vchPermission.allowMarkupChange;
                    markupChangeFound = true;
                }
            }
        }

        /// <summary>
        /// Realigns saved menu rows with the default template. Template order comes first, saved
        /// rows are reused by node code ignoring case, template nodes the user lacks are added as
        /// disallowed, and saved rows unknown to the template go last. For example, template A, B,
        /// C with saved b (allowed) and X gives A(1, new), b(2, allowed), C(3, new), X(4).
        /// </summary>
        void mergeMissingMenuNodesFromSidebar(UserConfigurationDTO userConfigurationDTO)
        {
            try
            {
                if (userConfigurationDTO == null) return;
                if (userConfigurationDTO.menuPermissions == null) userConfigurationDTO.menuPermissions = new List<UserMenuPermissionsDTO>();

                string defaultUserMenuRights = userService.loadDefaultUserMenuRights();
                List<UserMenuPermissionsDTO> sidebarMenuRights =
                    userService.convertJsonToUserMenuPermissionList(defaultUserMenuRights, 1);

                if (sidebarMenuRights == null || sidebarMenuRights.Count == 0) return;

                // The first saved row wins for a node code. A later saved row with the same code
                // is not placed in template order, and if that code is in the template it is also
                // skipped in the straggler pass.
                var existingByNodeCode = new Dictionary<string, UserMenuPermissionsDTO>(StringComparer.OrdinalIgnoreCase);
                foreach (var mr in userConfigurationDTO.menuPermissions)
                {
                    if (string.IsNullOrEmpty(mr.nodeCode)) continue;
                    if (!existingByNodeCode.ContainsKey(mr.nodeCode))
                        existingByNodeCode[mr.nodeCode] = mr;
                }

                // Build the merged list without mutating sidebarMenuRights.
                var mergedMenuRights = new List<UserMenuPermissionsDTO>(sidebarMenuRights.Count);
                var mergedNodeCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                int nextOrder = 1;

                foreach (var entry in sidebarMenuRights)
                {
                    // Template rows without a node code are dropped, and so are saved rows without
                    // one in the straggler loop below.
                    if (string.IsNullOrEmpty(entry.nodeCode)) continue;

                    UserMenuPermissionsDTO target;
                    if (existingByNodeCode.TryGetValue(entry.nodeCode, out var existing))
                    {
                        // A reused saved row keeps its own isAllowed, so existing rights survive;
                        // only its order is renumbered.
                        target = existing;
                    }
                    else
                    {
                        // Fresh user-scoped DTO — copies the entry's nodeCode/parent/recordType/entityType
                        // but starts with isAllowed = false.
                        target = new UserMenuPermissionsDTO
                        {
                            nodeCode = entry.nodeCode,
                            parentNodeCode = entry.parentNodeCode,
                            nodeName = entry.nodeName,
                            recordType = entry.recordType,
                            entityType = entry.entityType,
                            isAllowed = false
                        };
                    }

                    // Template position decides orderOfEntity, numbered from 1, overwriting
                    // whatever order the saved rows had.
                    target.orderOfEntity = nextOrder++;
                    mergedMenuRights.Add(target);
                    mergedNodeCodes.Add(entry.nodeCode);
                }

                // Append stragglers — saved rows whose nodeCode doesn't appear in the current
                // template. Keep them in the merged list, below the sidebar order.
                foreach (var existing in userConfigurationDTO.menuPermissions)
                {
                    if (string.IsNullOrEmpty(existing.nodeCode)) continue;
                    if (mergedNodeCodes.Contains(existing.nodeCode)) continue;
                    existing.orderOfEntity = nextOrder++;
                    mergedMenuRights.Add(existing);
                }

                // The list is replaced only here, so any exception before this point leaves
                // menuPermissions as loaded. Errors are logged and not rethrown, and a failure of
                // the logger itself is ignored.
                userConfigurationDTO.menuPermissions = mergedMenuRights;
            }
            catch (Exception ex)
            {
                try { CommonFnc.logErrorToFile("FrmUserProfileViewModel.mergeMissingMenuNodesFromSidebar", $"error : {ex.Message}", ex); } catch {}
            }
        }

        /// <summary>
        /// Sync voucher/master/report/configuration permission lists with the active menu rights.
        /// Entries for entity types found in the menu rights are reused (or created as all-false
        /// skeletons when missing) and numbered sequentially from 1 in menu order; saved entries
        /// not found in the menu rights are appended after them.
        /// </summary>
        void mergeMissingTypedPermissionsFromMenu(UserConfigurationDTO config)
        {
            try
            {
                // Each of the four lists is rebuilt against the menu and assigned in turn, so an
                // exception midway keeps the lists already merged and leaves the rest as loaded.
                // Skeleton rows start with every permission false.
                if (config == null || config.menuPermissions == null) return;

                config.voucherPermissions = mergeTypedList(
                    config.menuPermissions, config.voucherPermissions,
                    recordType: EntityType.Voucher,
                    nodeNameIsNonNullVerb: n => getVoucherPermissionType(n) != VoucherPermissionType.Unknown,
                    getEntityType: existing => existing.entityType,
                    createSkeleton: et => new UserVchPermissionsDTO
                    {
                        recordType = EntityType.Voucher,
                        entityType = et,
                        canCreate = false, canModify = false, canDelete = false,
                        canView = false, canList = false, canCancel = false,
                        allowPriceChange = false, allowDiscChange = false, allowMarkupChange = false
                    },
                    setOrder: (dto, ord) => dto.orderOfEntity = ord);

                config.masterPermissions = mergeTypedList(
                    config.menuPermissions, config.masterPermissions,
                    recordType: EntityType.Master,
                    nodeNameIsNonNullVerb: n => getMasterPermissionType(n) != MasterPermissionType.Unknown,
                    getEntityType: existing => existing.entityType,
                    createSkeleton: et => new UserMasterPermissionsDTO
                    {
                        recordType = EntityType.Master,
                        entityType = et,
                        canCreate = false, canModify = false, canDelete = false,
                        canView = false, canList = false
                    },
                    setOrder: (dto, ord) => dto.orderOfEntity = ord);

                config.reportPermissions = mergeTypedList(
                    config.menuPermissions, config.reportPermissions,
                    recordType: EntityType.Report,
                    nodeNameIsNonNullVerb: n => getReportPermissionType(n) != ReportPermissionType.Unknown,
                    getEntityType: existing => existing.entityType,
                    createSkeleton: et => new UserReportPermissionsDTO
                    {
                        recordType = EntityType.Report,
                        entityType = et,
                        canView = false, canPrint = false
                    },
                    setOrder: (dto, ord) => dto.orderOfEntity = ord);

                config.configPermissions = mergeTypedList(
                    config.menuPermissions, config.configPermissions,
                    recordType: EntityType.Configuration,
                    nodeNameIsNonNullVerb: n => getConfigurationPermissionType(n) != ConfigurationPermissionType.Unknown,
                    getEntityType: existing => existing.entityType,
                    createSkeleton: et => new UserConfigPermissionsDTO
                    {
                        recordType = EntityType.Configuration,
                        entityType = et,
                        canView = false
                    },
                    setOrder: (dto, ord) => dto.orderOfEntity = ord);
            }
            catch (Exception ex)
            {
                try { CommonFnc.logErrorToFile("FrmUserProfileViewModel.mergeMissingTypedPermissionsFromMenu", $"error : {ex.Message}", ex); } catch {}
            }
        }

        /// <summary>
        /// Core merge primitive — walks the menu rights (the canonical template) and either
        /// reuses an existing DTO for the matching entityType or creates a skeleton. Stragglers
        /// that don't appear in the current menu rights are appended at the end.
        /// </summary>
        List<TDto> mergeTypedList<TDto>(
            List<UserMenuPermissionsDTO> menu,
            List<TDto> existingList,
            EntityType recordType,
            Func<string, bool> nodeNameIsNonNullVerb,
            Func<TDto, int> getEntityType,
            Func<int, TDto> createSkeleton,
            Action<TDto, int> setOrder)
        {
            // A null saved list is treated as empty, so the result holds skeletons only.
            if (existingList == null) existingList = new List<TDto>();

            // The first saved DTO for each entity type is the one reused in menu order. A later
            // duplicate of a type the menu knows is dropped, while duplicates of types absent from
            // the menu are all appended below.
            var existingByEntityType = new Dictionary<int, TDto>();
            foreach (var dto in existingList)
            {
                int et = getEntityType(dto);
                if (!existingByEntityType.ContainsKey(et)) existingByEntityType[et] = dto;
            }

            // Collect distinct entityTypes in menu order (first-seen order via the HashSet check).
            var orderedEntityTypes = new List<int>();
            // Only menu rows of the requested record type with a non-empty name that the mapper
            // recognises contribute an entity type. isAllowed is not checked, so denied nodes
            // still produce a row.
            var seenEntityTypes = new HashSet<int>();
            foreach (var m in menu)
            {
                if (m == null) continue;
                if (m.recordType != recordType) continue;
                if (string.IsNullOrEmpty(m.nodeName)) continue;
                if (!nodeNameIsNonNullVerb(m.nodeName)) continue;
                if (!seenEntityTypes.Add(m.entityType)) continue;
                orderedEntityTypes.Add(m.entityType);
            }

            var merged = new List<TDto>(orderedEntityTypes.Count);
            int nextOrder = 1;
            // Example: menu voucher types 7, 3, 7 with saved rows for 3 and 9 give 7 (new
            // skeleton, order 1), 3 (saved, order 2) and 9 (saved straggler, order 3).
            foreach (int et in orderedEntityTypes)
            {
                TDto member;
                if (!existingByEntityType.TryGetValue(et, out var existing))
                {
                    member = createSkeleton(et);
                }
                else
                {
                    member = existing;
                }
                setOrder(member, nextOrder++);
                merged.Add(member);
            }

            // Stragglers: saved entries that the current menu doesn't know about.
            // Append them after the menu-ordered entries.
            foreach (var dto in existingList)
            {
                int et = getEntityType(dto);
                if (seenEntityTypes.Contains(et)) continue;
                // setOrder writes into the saved DTO objects themselves, so the caller's original
                // list sees the new orderOfEntity values too.
                setOrder(dto, nextOrder++);
                merged.Add(dto);
            }

            return merged;
        }

        /// <summary>
        /// Creates new UserBackDateDTO instances to avoid reference issues and ensure proper data isolation
        /// from the BackDateEntriesData collection.
        /// </summary>
        /// <returns>New dictionary structure with isolated UserBackDateDTO instances</returns>
        Dictionary<int, Dictionary<int, UserBackDateDTO>> buildUserBackDateDTO()
        {
            // Create new dictionary structure with new UserBackDateDTO instances to avoid reference issues
            var userBackDatePermissionsDTOs = new Dictionary<int, Dictionary<int, UserBackDateDTO>>();

            // Entries are grouped by voucher type, then series code, and each is copied into a new
            // DTO. A later entry with the same pair replaces the earlier one, and OrderBy is
            // stable, so such duplicates keep their list order. For example, (2,1), (2,3), (1,1)
            // give {1:{1}, 2:{1,3}}.
            foreach (var item in BackDateEntriesData.OrderBy(x => x.vchtype).ToList())
            {
                int vchType = item.vchtype;
                int vchSeriesCode = item.vchSeriesCode;

                // Ensure vchType key exists in the dictionary
                if (!userBackDatePermissionsDTOs.ContainsKey(vchType))
                {
                    userBackDatePermissionsDTOs[vchType] = new Dictionary<int, UserBackDateDTO>();
                }

                // Create new UserBackDateDTO instance with exact same values (no reference sharing)
                UserBackDateDTO userBackDateDTO = new UserBackDateDTO
                {
                    vchtype = item.vchtype,
                    vchSeriesCode = item.vchSeriesCode,
                    allowBackDateEntry = item.allowBackDateEntry,
                    maxBackDateDays = item.maxBackDateDays,
                    checkWithSystemDate = item.checkWithSystemDate,
                    financialYear = item.financialYear,
                    orderOfEntity = item.orderOfEntity
                };

                // Assign the new instance to the dictionary
                userBackDatePermissionsDTOs[vchType][vchSeriesCode] = userBackDateDTO;
            }

            return userBackDatePermissionsDTOs;
        }

        /// <summary>
        /// Flattens the nested dictionary sorted by voucher type, then series code, and assigns a
        /// new list to BackDateEntriesData while reusing the DTO instances themselves. The
        /// dictionary must not be null.
        /// </summary>
        void buildUserBackDateListFromDictionary(Dictionary<int, Dictionary<int, UserBackDateDTO>> backDateDtoDict)
        {
            // Build the list by iterating through the dictionary
            var backDateEntriesList = new List<UserBackDateDTO>();
            foreach (var voucherTypeEntry in backDateDtoDict.OrderBy(x => x.Key))
            {
                var seriesCodePermissions = voucherTypeEntry.Value;

                foreach (var seriesCodeEntry in seriesCodePermissions.OrderBy(x => x.Key))
                {
                    var userBackDateDto = seriesCodeEntry.Value;
                    backDateEntriesList.Add(userBackDateDto);
                }
            }

            // Assign the complete list to the backing field
            BackDateEntriesData = backDateEntriesList;
        }

        void loadUserData(string userName)
        {
            UserName = userName;
            
            // Load complete user data
            string password = string.Empty;
            // Reads through a fresh UserService. The password returned by ref is not used;
            // loadUserProfile puts DEFAULT_PASSWORD in the fields instead.
            UserConfigurationDTO userConfiguration = userService.loadSubUserConfiguration(UserName, ref password);
            
            // Load user profile
            loadUserProfile(userConfiguration.userProfile);

            // Only load permissions when NOT inheriting from another user (readCtrlFromOtherUser = false)
            if (!userConfiguration.generalPermissions.readCtrlFromOtherUser)
            {
                // Merge any missing menu nodes first with the default sidebar (so newly added nodes appear).
                // Must run BEFORE typed-list merge — typed merge reads menuPermissions to know which
                // entityTypes the user has rights to.
                mergeMissingMenuNodesFromSidebar(userConfiguration);

                // Top up any typed-list (voucherPermissions / masterPermissions /
                // reportPermissions / configPermissions) with menu-rights entries that
                // were not returned.
                mergeMissingTypedPermissionsFromMenu(userConfiguration);
                
                // Populate general permissions fields
                populateFromUserGeneralPermissionsDTO(userConfiguration.generalPermissions);
                
                // Update voucher component configuration with loaded data
                updateVoucherComponentsConfig(userConfiguration.voucherPermissions);

                // Convert menu permissions to JSON and merge with the default template
                string SubUserMenuRightsJson = userService.convertUserMenuPermissionListToJson(userConfiguration.menuPermissions);
                // The saved menu list, already merged with the template, is turned back into JSON
                // and merged again with the default template by MenuService. The result becomes
                // MenuRightsJson, which the constructor's voucher step parses next.
                string defaultUserMenuRights = userService.loadDefaultUserMenuRights();
                MenuRightsJson = Presentation.Authorization.MenuService.MergeTemplateIntoSubUserMenuRights(SubUserMenuRightsJson, defaultUserMenuRights);

                // Convert back date permissions to list and store
                buildUserBackDateListFromDictionary(userConfiguration.backDatePermissions);

                // Store login schedule from userConfiguration
                LoginScheduleList = userConfiguration.loginSchedule;

                // Master-control popup data
                MasterControlData = userConfiguration.masterControlPermisssions ?? new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>();
            }
            else
            {
                // Populate general permissions fields from saved mandatory DTO
                populateFromMandatoryPermissions(userConfiguration.generalPermissions);
            }
        }

        // Purpose: Populate text/string fields in the user profile view model from the provided user profile.
        // Scope: Used in user data loading to set UserName, Password, and RecheckPassword.
        void loadUserProfile(UserProfileDTO userProfileDTO)
        {
            UserName = userProfileDTO.userName;
            // Both fields get the placeholder, so the form passes validation without retyping and
            // save sees an unchanged password.
            Password = DEFAULT_PASSWORD;
            RecheckPassword = DEFAULT_PASSWORD;
            _userId = userProfileDTO.userId;
            // Removes the loaded user from the read-rights choices. initializeLists could not do
            // this, because UserName was not yet set when it ran.
            if (!string.IsNullOrEmpty(UserName)) ReadRightsList.Remove(UserName);
        }

        // --- Properties ---
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                onPropertyChanged(nameof(UserName));
            }
        }

        /// <summary>
        /// Raised only from the duplicate-name popup callback below, after UserName has been
        /// cleared.
        /// </summary>
        public event Action RequestFocusUserName;

        /// <summary>
        /// Checks a typed name against existing users. The unchanged-name test in modify mode
        /// ignores case, so only a genuinely different name is looked up.
        /// </summary>
        public void ValidateUserNameExists()
        {
            // Skip during save — save() normalizes the typed name (trim/collapse) before the
            // actual write, and validating in that window would block the user's own save.
            if (_saveInProgress) return;
            if (string.IsNullOrWhiteSpace(UserName)) return;

            // If we are in Modify mode (_mode == 2) and the text is still exactly what we loaded, skip validation
            if (_mode == 2 && UserName.Equals(_oldName, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            if (userService.checkIfUserExists(UserName))
            {
                // When the name is taken, the popup's callback clears UserName and raises
                // RequestFocusUserName so the view can move focus back to the field.
                PopupService.Instance.ShowError(
                    "Failure",
                    "User already exists with this user name : " + UserName,
                    () =>
                    {
                        UserName = "";
                        RequestFocusUserName?.Invoke();
                    }
                    );
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                onPropertyChanged(nameof(Password));
            }
        }

        public string RecheckPassword
        {
            get => _recheckPassword;
            set
            {
                _recheckPassword = value;
                onPropertyChanged(nameof(RecheckPassword));
            }
        }

        public string HierarchyLevel
        {
            get => _hierarchyLevel;
            set { _hierarchyLevel = value; onPropertyChanged(nameof(HierarchyLevel)); }
        }

        public string Department
        {
            get => _department;
            set { _department = value; onPropertyChanged(nameof(Department)); }
        }

        public string State
        {
            get => _state;
            set { _state = value; onPropertyChanged(nameof(State)); }
        }

        public bool StateEnabled
        {
            get => _stateEnabled;
            set { _stateEnabled = value; onPropertyChanged(nameof(StateEnabled)); }
        }

        public bool VoucherSeriesGroup
        {
            get => _voucherSeriesGroup;
            set 
            { 
                _voucherSeriesGroup = value; 
                onPropertyChanged(nameof(VoucherSeriesGroup));
                
                // Show/enable related fields when toggle is turned ON, hide/disable when toggle is turned OFF
                IsGrpName1Visible = value;
                IsDisableFilter1Enabled = value;
                
                // Turning the group off resets the report filter flag but keeps GrpName1.
                // buildUserGeneralPermissionsDTO still sends that name, with specifyVchSeriesGrp
                // false.
                if (!value)
                {
                    // Reset DisableFilterOnReport when toggle is turned off
                    DisableFilterOnReport1 = false;
                }
            }
        }

        public bool IsGrpName1Visible
        {
            get => _isGrpName1Visible;
            set { _isGrpName1Visible = value; onPropertyChanged(nameof(IsGrpName1Visible)); }
        }

        public bool IsDisableFilter1Enabled
        {
            get => _isDisableFilter1Enabled;
            set { _isDisableFilter1Enabled = value; onPropertyChanged(nameof(IsDisableFilter1Enabled)); }
        }

        public string GrpName1
        {
            get => _grpName1;
            set { _grpName1 = value; onPropertyChanged(nameof(GrpName1)); }
        }

        public bool DisableFilterOnReport1
        {
            get => _disableFilterOnReport1;
            set { _disableFilterOnReport1 = value; onPropertyChanged(nameof(DisableFilterOnReport1)); }
        }

        public bool SpecifyBranchForUser
        {
            get => _specifyBranchForUser;
            set 
            { 
                _specifyBranchForUser = value; 
                onPropertyChanged(nameof(SpecifyBranchForUser));
                
                // Clear BranchForUser field when toggle is turned OFF
                if (!value)
                {
                    BranchForUser = string.Empty;
                }
            }
        }

        public string BranchForUser
        {
            get => _branchForUser;
            set 
            { 
                _branchForUser = value; 
                onPropertyChanged(nameof(BranchForUser));
            }
        }

        public bool MasterSeriesGroup
        {
            get => _masterSeriesGroup;
            set 
            { 
                _masterSeriesGroup = value; 
                onPropertyChanged(nameof(MasterSeriesGroup));
                
                // Show/enable related fields when toggle is turned ON, hide/disable when toggle is turned OFF
                IsGrpName2Visible = value;
                IsDisableFilter2Enabled = value;
                
                if (!value)
                {
                    // Reset DisableFilterOnReport when toggle is turned off
                    DisableFilterOnReport2 = false;
                }
            }
        }

        public bool IsGrpName2Visible
        {
            get => _isGrpName2Visible;
            set { _isGrpName2Visible = value; onPropertyChanged(nameof(IsGrpName2Visible)); }
        }

        public bool IsDisableFilter2Enabled
        {
            get => _isDisableFilter2Enabled;
            set { _isDisableFilter2Enabled = value; onPropertyChanged(nameof(IsDisableFilter2Enabled)); }
        }

        public string GrpName2
        {
            get => _grpName2;
            set { _grpName2 = value; onPropertyChanged(nameof(GrpName2)); }
        }

        public bool DisableFilterOnReport2
        {
            get => _disableFilterOnReport2;
            set { _disableFilterOnReport2 = value; onPropertyChanged(nameof(DisableFilterOnReport2)); }
        }

        public bool BindUserWithHDD
        {
            get => _bindUserWithHDD;
            set { _bindUserWithHDD = value; onPropertyChanged(nameof(BindUserWithHDD)); }
        }

        public string Executive
        {
            get => _executive;
            set { _executive = value; onPropertyChanged(nameof(Executive)); }
        }

        public bool ExecutiveEnabled
        {
            get => _executiveEnabled;
            set { _executiveEnabled = value; onPropertyChanged(nameof(ExecutiveEnabled)); }
        }

        public string ReadRights
        {
            get => _readRights;
            set { _readRights = value; onPropertyChanged(nameof(ReadRights)); }
        }

        public bool ReadRightsEnabled
        {
            get => _readRightsEnabled;
            set 
            { 
                _readRightsEnabled = value; 
                onPropertyChanged(nameof(ReadRightsEnabled));
                // Notify binding that IsControlSectionsVisible has changed
                onPropertyChanged(nameof(IsControlSectionsVisible));
                // Also notify the dependent computed properties
                onPropertyChanged(nameof(IsTransactionControlsExpanded));
                onPropertyChanged(nameof(IsGeneralControlsExpanded));
                onPropertyChanged(nameof(IsReportingControlsExpanded));
                onPropertyChanged(nameof(IsBackDateEntriesRowVisible));
                onPropertyChanged(nameof(IsCreateVchWithAIRowVisible));
                onPropertyChanged(nameof(IsLoginScheduleRowVisible));
            }
        }

        // Computed property to show/hide control sections
        // Control Block should be hidden when ReadRights toggle is ON
        public bool IsControlSectionsVisible => !ReadRightsEnabled;
        public bool AllowDataSync
        {
            get => _allowDataSync;
            set { _allowDataSync = value; onPropertyChanged(nameof(AllowDataSync)); }
        }
        /// <summary>
        /// Data sync controls are shown when either sync flag in CompSettings is on. While hidden,
        /// save sends askForDataSync false and loading leaves AllowDataSync untouched.
        /// </summary>
        public bool AllowDataSyncVisible => CompSettings.EnableDataSyncToBO || CompSettings.EnableDataSyncToHO;
        /// <summary>
        /// The caption depends on EnableDataSyncToBO alone: "Ask for Data Sync" while it is off,
        /// the other text while it is on.
        /// </summary>
        public string AllowDataSyncCaption => (!CompSettings.EnableDataSyncToBO) ? "Ask for Data Sync" : "Auto Data Saving Received\nfrom BO";
        public bool PriceChange
        {
            get => _priceChange;
            set { _priceChange = value; onPropertyChanged(nameof(PriceChange)); }
        }

        public bool PrintDocument
        {
            get => _printDocument;
            set { _printDocument = value; onPropertyChanged(nameof(PrintDocument)); }
        }

        public bool DiscountChange
        {
            // Gated both ways: while CompSettings.ItemWiseDiscountType is 3, the getter returns
            // false and the setter stores false, so a later change of that setting does not
            // restore an earlier true.
            get => _discountChange && IsDiscountChangeEnabled;
            set { _discountChange = value && IsDiscountChangeEnabled; onPropertyChanged(nameof(DiscountChange)); }
        }

        public bool LastTransInSales
        {
            // Same two-way gating as DiscountChange, by CompSettings.ShowLastTranForSale; the
            // purchase toggle below uses ShowLastTranForPurc.
            get => _lastTransInSales && IsShowLastTranForSaleEnabled;
            set { _lastTransInSales = value && IsShowLastTranForSaleEnabled; onPropertyChanged(nameof(LastTransInSales)); }
        }

        public bool LastTransInPurc
        {
            get => _lastTransInPurc && IsShowLastTranForPurcEnabled;
            set { _lastTransInPurc = value && IsShowLastTranForPurcEnabled; onPropertyChanged(nameof(LastTransInPurc)); }
        }

        public bool MarkupChange
        {
            get => _markupChange && IsMarkupChangeEnabled;
            set { _markupChange = value && IsMarkupChangeEnabled; onPropertyChanged(nameof(MarkupChange)); }
        }

        public bool BackDateEntries
        {
            get => _backDateEntries;
            set { _backDateEntries = value; onPropertyChanged(nameof(BackDateEntries)); }
        }

        /// <summary>
        /// The back-date row also needs the transaction section expanded, which in turn needs read
        /// rights off, plus an enabled feature gate.
        /// </summary>
        public bool IsBackDateEntriesRowVisible => IsTransactionControlsExpanded && FeatureGate.IsEnabled("BMG_SCHEDULE_WISE_INVOICE_LOCKING");

        /// <summary>
        /// Hidden in demo copies, and whenever the transaction section reads as collapsed.
        /// </summary>
        public bool IsCreateVchWithAIRowVisible => IsTransactionControlsExpanded && !GlobalVars.DEMO_COPY;

        public bool IsLoginScheduleRowVisible => IsGeneralControlsExpanded && FeatureGate.IsEnabled("BMG_USER_LOGIN_SCHEDULING");

        public bool PrintingOfVoucher
        {
            get => _printingOfVoucher;
            set { _printingOfVoucher = value; onPropertyChanged(nameof(PrintingOfVoucher)); }
        }

        public bool CreateVchWithAI
        {
            get => _createVchWithAI;
            set { _createVchWithAI = value; onPropertyChanged(nameof(CreateVchWithAI)); }
        }

        public bool RegularizePDC
        {
            // Gated both ways by CompSettings.EnablePDC; the e-way bill and e-invoice toggles
            // below follow the same pattern with their own flags.
            get => _regularizePDC && IsPDCEnabled;
            set { _regularizePDC = value && IsPDCEnabled; onPropertyChanged(nameof(RegularizePDC)); }
        }

        public bool CreatePrintEWayB
        {
            get => _createPrintEWayB && IsEWayBillEnabled;
            set { _createPrintEWayB = value && IsEWayBillEnabled; onPropertyChanged(nameof(CreatePrintEWayB)); }
        }

        public bool CreatePrintEInvoice
        {
            get => _createPrintEInvoice && IsEInvoiceEnabled;
            set { _createPrintEInvoice = value && IsEInvoiceEnabled; onPropertyChanged(nameof(CreatePrintEInvoice)); }
        }

        public string PriceCategorySale
        {
            get => _priceCategorySale;
            set { _priceCategorySale = value; onPropertyChanged(nameof(PriceCategorySale)); }
        }

        public bool PriceCategoryEnabled
        {
            get => _priceCategoryEnabled;
            set
            {
                _priceCategoryEnabled = value;
                onPropertyChanged(nameof(PriceCategoryEnabled));
                // The editable properties combine this flag with the company category types, so
                // both need a notification whenever it changes.
                onPropertyChanged(nameof(IsPriceCategorySaleEditable));
                onPropertyChanged(nameof(IsPriceCategoryPurcEditable));
            }
        }

        public string PriceCategoryPurc
        {
            get => _priceCategoryPurc;
            set { _priceCategoryPurc = value; onPropertyChanged(nameof(PriceCategoryPurc)); }
        }

        public bool EditCompanyDetail
        {
            get => _editCompanyDetail;
            set { _editCompanyDetail = value; onPropertyChanged(nameof(EditCompanyDetail)); }
        }

        public bool CreateFinancialYear
        {
            get => _createFinancialYear;
            set { _createFinancialYear = value; onPropertyChanged(nameof(CreateFinancialYear)); }
        }

        public bool ModifyCaptionsInForm
        {
            get => _modifyCaptionsInForm;
            set { _modifyCaptionsInForm = value; onPropertyChanged(nameof(ModifyCaptionsInForm)); }
        }

        public bool LoginSchedule
        {
            get => _loginSchedule;
            set { _loginSchedule = value; onPropertyChanged(nameof(LoginSchedule)); }
        }

        public bool RestrictRowDeletion
        {
            get => _restrictRowDeletion;
            set { _restrictRowDeletion = value; onPropertyChanged(nameof(RestrictRowDeletion)); }
        }

        public bool OfflineMsg
        {
            get => _offlineMsg;
            set { _offlineMsg = value; onPropertyChanged(nameof(OfflineMsg)); }
        }

        public bool ReconcileLedger
        {
            // Gated both ways by CompSettings.EnableLedgerReco, so reading and writing return
            // false while ledger reconciliation is off.
            get => IsReconcileLedgerEnabled  && _reconcileLedger;
            set
            {
                _reconcileLedger = value && IsReconcileLedgerEnabled;
                onPropertyChanged(nameof(ReconcileLedger));
            }
        }

        public bool ApprovalEntriesOnLog
        {
            get => _approvalEntriesOnLog;
            set { _approvalEntriesOnLog = value; onPropertyChanged(nameof(ApprovalEntriesOnLog)); }
        }

        public bool IsAuditTrailEnabled
        {
            get
            {
                return CompSettings.MaintainCheckList;
            }
        }

        public bool IsActivityLogEnabled
        {
            get
            {
                return CompSettings.EnableUserLog;
            }
        }

        public bool IsDigitalSignEnabled
        {
            get
            {
                return CompSettings.DigitalSignature;
            }
        }

        public bool IsReconcileLedgerEnabled
        {
            get
            {
                return CompSettings.EnableLedgerReco;
            }
        }

        public bool IsPDCEnabled
        {
            get
            {
                return CompSettings.EnablePDC;
            }
        }

        public bool IsEWayBillEnabled
        {
            get
            {
                return CompSettings.EWayBillReqd;
            }
        }

        public bool IsEInvoiceEnabled
        {
            get
            {
                return CompSettings.EInvoiceReq;
            }
        }

        public bool IsShowLastTranForSaleEnabled
        {
            get
            {
                return CompSettings.ShowLastTranForSale;
            }
        }

        public bool IsShowLastTranForPurcEnabled
        {
            get
            {
                return CompSettings.ShowLastTranForPurc;
            }

        }

        public bool IsMasterSeriesGroupVisible
        {
            get
            {
                return CompSettings.EnableMasterSeriesGroup;
            }
        }

        public bool IsBranchForUserVisible
        {
            get
            {
                return CompSettings.MaintainMultiBranchDet;
            }
        }


        public bool IsStateVisible
        {
            get
            {
                // Shown only without multi-branch details and with CompSettings.Country equal to
                // 1. IsBranchForUserVisible needs the opposite branch flag, so at most one of the
                // two is visible.
                return !CompSettings.MaintainMultiBranchDet && CompSettings.Country == 1;
            }
        }

        public bool IsPriceCategoryAtUserLevelEnabled
        {
            get
            {
                // True when either the sales or the purchase category type equals 1.
                return IsPriceCategorySaleEnabled || IsPriceCategoryPurcEnabled;
            }
        }

        public bool IsPriceCategorySaleEnabled
        {
            get
            {
                return CompSettings.CategoryTypeSales == 1;
            }
        }

        public bool IsPriceCategoryPurcEnabled
        {
            get
            {
                return CompSettings.CategoryTypePurc == 1;
            }
        }

        public bool IsPriceCategorySaleEditable
        { 
            get 
            { 
                return PriceCategoryEnabled && IsPriceCategorySaleEnabled; 
            } 
        }

        public bool IsPriceCategoryPurcEditable
        {
            get 
            { 
                return PriceCategoryEnabled && IsPriceCategoryPurcEnabled; 
            }
        }

        public bool IsDiscountChangeEnabled
        {
            get
            {
                // Discount change is available unless ItemWiseDiscountType is 3; markup below uses
                // ItemWiseMarkupType the same way.
                return !(CompSettings.ItemWiseDiscountType == 3);
            }
        }

        public bool IsMarkupChangeEnabled
        {
            get
            {
                return !(CompSettings.ItemWiseMarkupType == 3);
            }
        }

        public bool MaintainActivityLog
        {
            // Gated both ways by CompSettings.EnableUserLog. The value also feeds
            // maintainAuditTrail on save, so both stored flags are false while the user log is
            // off.
            get => _maintainActivityLog && IsActivityLogEnabled;
            set { _maintainActivityLog = value && IsActivityLogEnabled; onPropertyChanged(nameof(MaintainActivityLog)); }
        }

        public bool DigitalSign
        {
            get => IsDigitalSignEnabled && _digitalSign;
            set { _digitalSign = value && IsDigitalSignEnabled; onPropertyChanged(nameof(DigitalSign)); }
        }

        public bool AllowBackup
        {
            get => _allowBackup;
            set { _allowBackup = value; onPropertyChanged(nameof(AllowBackup)); }
        }

        public bool OverwriteOnRestore
        {
            get => _overwriteOnRestore;
            set { _overwriteOnRestore = value; onPropertyChanged(nameof(OverwriteOnRestore)); }
        }

        public bool Export
        {
            get => _export;
            set { _export = value; onPropertyChanged(nameof(Export)); }
        }

        public bool Email
        {
            get => _email;
            set { _email = value; onPropertyChanged(nameof(Email)); }
        }

        public bool SMS
        {
            get => _sms;
            set { _sms = value; onPropertyChanged(nameof(SMS)); }
        }

        public string HDDSerialNo
        {
            get => hddSerialNo;
            set { hddSerialNo = value; onPropertyChanged(nameof(HDDSerialNo)); }
        }

        public string HDDErrorMessage
        {
            get => hddErrorMessage;
            set { hddErrorMessage = value; onPropertyChanged(nameof(HDDErrorMessage)); }
        }

        public bool BNS
        {
            get => _bns;
            set { _bns = value; onPropertyChanged(nameof(BNS)); }
        }

        public bool CustomiseReports
        {
            get => _customiseReports;
            set { _customiseReports = value; onPropertyChanged(nameof(CustomiseReports)); }
        }

        public bool HideItemValues
        {
            get => _hideItemValues;
            set { _hideItemValues = value; onPropertyChanged(nameof(HideItemValues)); }
        }

        public string ReportNotes
        {
            get => _reportNotes;
            set { _reportNotes = value; onPropertyChanged(nameof(ReportNotes)); }
        }

        public bool ReportNotesEnabled
        {
            get => _reportNotesEnabled;
            set { _reportNotesEnabled = value; onPropertyChanged(nameof(ReportNotesEnabled)); }
        }

        // Popup properties
        public bool IsPrintDocumentPopupOpen
        {
            get => _isPrintDocumentPopupOpen;
            set { _isPrintDocumentPopupOpen = value; onPropertyChanged(nameof(IsPrintDocumentPopupOpen)); }
        }

        public object PrintDocumentPopupPage
        {
            get => _printDocumentPopupPage;
            set { _printDocumentPopupPage = value; onPropertyChanged(nameof(PrintDocumentPopupPage)); }
        }

        public bool IsLastTransInSalesPopupOpen
        {
            get => _isLastTransInSalesPopupOpen;
            set { _isLastTransInSalesPopupOpen = value; onPropertyChanged(nameof(IsLastTransInSalesPopupOpen)); }
        }

        public object LastTransInSalesPopupPage
        {
            get => _lastTransInSalesPopupPage;
            set { _lastTransInSalesPopupPage = value; onPropertyChanged(nameof(LastTransInSalesPopupPage)); }
        }

        public bool IsLastTransInPurcPopupOpen
        {
            get => _isLastTransInPurcPopupOpen;
            set { _isLastTransInPurcPopupOpen = value; onPropertyChanged(nameof(IsLastTransInPurcPopupOpen)); }
        }

        public object LastTransInPurcPopupPage
        {
            get => _lastTransInPurcPopupPage;
            set { _lastTransInPurcPopupPage = value; onPropertyChanged(nameof(LastTransInPurcPopupPage)); }
        }

        public bool IsLoginSchedulePopupOpen
        {
            get => _isLoginSchedulePopupOpen;
            set { _isLoginSchedulePopupOpen = value; onPropertyChanged(nameof(IsLoginSchedulePopupOpen)); }
        }

        public object LoginSchedulePopupPage
        {
            get => _loginSchedulePopupPage;
            set { _loginSchedulePopupPage = value; onPropertyChanged(nameof(LoginSchedulePopupPage)); }
        }

        public bool IsMasterControlPopupOpen
        {
            get => _isMasterControlPopupOpen;
            set { _isMasterControlPopupOpen = value; onPropertyChanged(nameof(IsMasterControlPopupOpen)); }
        }

        public object MasterControlPopupPage
        {
            get => _masterControlPopupPage;
            set { _masterControlPopupPage = value; onPropertyChanged(nameof(MasterControlPopupPage)); }
        }

        public bool IsBackDateEntriesPopupOpen
        {
            get => _isBackDateEntriesPopupOpen;
            set { _isBackDateEntriesPopupOpen = value; onPropertyChanged(nameof(IsBackDateEntriesPopupOpen)); }
        }

        public object BackDateEntriesPopupPage
        {
            get => _backDateEntriesPopupPage;
            set { _backDateEntriesPopupPage = value; onPropertyChanged(nameof(BackDateEntriesPopupPage)); }
        }

        public List<UserBackDateDTO> BackDateEntriesData
        {
            get => _backDateEntriesData;
            set { _backDateEntriesData = value; onPropertyChanged(nameof(BackDateEntriesData)); }
        }

        public Dictionary<int, Dictionary<int, UserMasterControlsDTO>> MasterControlData
        {
            get => _masterControlData;
            set { _masterControlData = value; onPropertyChanged(nameof(MasterControlData)); }
        }

        public bool IsPriceChangePopupOpen
        {
            get => _isPriceChangePopupOpen;
            set { _isPriceChangePopupOpen = value; onPropertyChanged(nameof(IsPriceChangePopupOpen)); }
        }

        public object PriceChangePopupPage
        {
            get => _priceChangePopupPage;
            set { _priceChangePopupPage = value; onPropertyChanged(nameof(PriceChangePopupPage)); }
        }

        public bool IsDiscountChangePopupOpen
        {
            get => _isDiscountChangePopupOpen;
            set { _isDiscountChangePopupOpen = value; onPropertyChanged(nameof(IsDiscountChangePopupOpen)); }
        }

        public object DiscountChangePopupPage
        {
            get => _discountChangePopupPage;
            set { _discountChangePopupPage = value; onPropertyChanged(nameof(DiscountChangePopupPage)); }
        }

        public bool IsMarkupChangePopupOpen
        {
            get => _isMarkupChangePopupOpen;
            set { _isMarkupChangePopupOpen = value; onPropertyChanged(nameof(IsMarkupChangePopupOpen)); }
        }

        public object MarkupChangePopupPage
        {
            get => _markupChangePopupPage;
            set { _markupChangePopupPage = value; onPropertyChanged(nameof(MarkupChangePopupPage)); }
        }

        public string MenuRightsJson
        {
            get => _menuRightsJson;
            set { _menuRightsJson = value; onPropertyChanged(nameof(MenuRightsJson)); }
        }

        public List<UserLoginScheduleDTO> LoginScheduleList
        {
            get => _loginScheduleList;
            set { _loginScheduleList = value; onPropertyChanged(nameof(LoginScheduleList)); }
        }

        public Dictionary<int, bool> PriceChangeConfigSettings
        {
            get => _priceChangeConfigSettings;
            set { _priceChangeConfigSettings = value; onPropertyChanged(nameof(PriceChangeConfigSettings)); }
        }

        public Dictionary<int, bool> DiscountChangeConfigSettings
        {
            get => _discountChangeConfigSettings;
            set { _discountChangeConfigSettings = value; onPropertyChanged(nameof(DiscountChangeConfigSettings)); }
        }

        public Dictionary<int, bool> MarkupChangeConfigSettings
        {
            get => _markupChangeConfigSettings;
            set { _markupChangeConfigSettings = value; onPropertyChanged(nameof(MarkupChangeConfigSettings)); }
        }

        public bool AllowReprintingOfDocumentsConfig
        {
            get => _allowReprintingOfDocumentsConfig;
            set { _allowReprintingOfDocumentsConfig = value; onPropertyChanged(nameof(AllowReprintingOfDocumentsConfig)); }
        }

        public bool ShowLastTransInSalesConfig
        {
            get => _showLastTransInSalesConfig;
            set { _showLastTransInSalesConfig = value; onPropertyChanged(nameof(ShowLastTransInSalesConfig)); }
        }

        public bool ShowLastTransInPurcConfig
        {
            get => _showLastTransInPurcConfig;
            set { _showLastTransInPurcConfig = value; onPropertyChanged(nameof(ShowLastTransInPurcConfig)); }
        }

        /// <summary>
        /// These three start true, so create mode sends true for reprinting and for the WithCtrlH
        /// flags unless a popup changes them; loading a user overwrites them.
        /// </summary>
        bool _allowReprintingOfDocumentsConfig = true;
        bool _showLastTransInSalesConfig = true;
        bool _showLastTransInPurcConfig = true;

        // --- Busy indicator ---
        bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); }
        }

        // Raised by save() before invoking the background service call; the View subscribes
        // to play the save progress caption.
        public event Action StartSavingRequested;

        // Raised by save() in finally after success or exception. View listens to advance the
        // caption to 100% before IsSaving=false fades the overlay out.
        public event Action CompleteSavingRequested;

        // View forwards caption updates (e.g., during long-running delete flows).
        public event Action<string> UpdateSavingCaption;

        // --- Commands ---
        public ICommand SaveCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand MenuRightsCommand { get; set; }
        public ICommand MasterControlCommand { get; set; }
        public ICommand BindUserWithHDDConfigCommand { get; set; }
        public ICommand PriceChangeConfigCommand { get; set; }
        public ICommand PrintDocumentConfigCommand { get; set; }
        public ICommand DiscountChangeConfigCommand { get; set; }
        public ICommand LastTransInSalesConfigCommand { get; set; }
        public ICommand LastTransInPurcConfigCommand { get; set; }
        public ICommand LoginScheduleConfigCommand { get; set; }
        public ICommand MarkupChangeConfigCommand { get; set; }
        public ICommand BackDateEntriesConfigCommand { get; set; }

        // --- Error handling (live validation) ---
        // Purpose: Provide live validation for username, password, recheck password, department, hierarchy level, GrpName1, and GrpName2.
        // Scope: Used to display inline error messages in the UI for user input validation.
        public string Error
        {
            // Returning null means there is no object-level error; all messages come from the
            // per-property indexer below.
            get { return null; }
        }

        /// <summary>
        /// Live rules shown while editing. For passwords they follow the same rules as save, but
        /// they add a 20-character cap on name and passwords and rules for Department that save
        /// does not repeat. A blank HierarchyLevel shows no inline error here, though save blocks
        /// it.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                switch (columnName)
                {
                    case "UserName":
                        if (string.IsNullOrWhiteSpace(UserName))
                        {
                            result = "User Name is blank";
                        }
                        else if (UserName.Length > 20)
                        {
                            result = "User Name cannot exceed 20 characters";
                        }
                        break;

                    case "Password":
                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            result = "Password is blank";
                        }
                        else if (Password.Length > 20)
                        {
                            result = "Password cannot exceed 20 characters";
                        }
                        else if (!System.Text.RegularExpressions.Regex.IsMatch(Password, @"^[\x20-\x7E]+$"))
                        {
                            result = "Password cannot contain emojis or special unicode characters";
                        }
                        break;

                    case "RecheckPassword":
                        if (string.IsNullOrWhiteSpace(RecheckPassword))
                        {
                            result = "Recheck Password is blank";
                        }
                        else if (RecheckPassword.Length > 20)
                        {
                            result = "Recheck Password cannot exceed 20 characters";
                        }
                        else if (!System.Text.RegularExpressions.Regex.IsMatch(RecheckPassword, @"^[\x20-\x7E]+$"))
                        {
                            result = "Recheck Password cannot contain emojis or special unicode characters";
                        }
                        else if (!RecheckPassword.Equals(Password, StringComparison.OrdinalIgnoreCase))
                        {
                            result = "Password does not match with Recheck Password";
                        }
                        break;

                    // Examples: "7" passes; "0" and "10" give the range message; "a" gives the
                    // numeric message; an empty value gives none.
                    case "HierarchyLevel":
                        if (!string.IsNullOrEmpty(HierarchyLevel))
                        {
                            if (!int.TryParse(HierarchyLevel, out int level))
                            {
                                result = "Hierarchy level must be numeric";
                            }
                            else if (!(level >= 1 && level <= 9))
                            {
                                result = "Hierarchy level cannot be less than 1";
                            }
                        }
                        break;

                    // Department may be empty; otherwise it allows up to 5 letters, digits or
                    // spaces. For example, "ACC 1" passes and "ACC-1" fails.
                    case "Department":
                        if (!string.IsNullOrEmpty(Department))
                        {
                            if (Department.Length > 5)
                            {
                                result = "Department cannot exceed 5 characters";
                            }
                            else if (!System.Text.RegularExpressions.Regex.IsMatch(Department, @"^[a-zA-Z0-9 ]+$"))
                            {
                                result = "Department cannot contain special characters";
                            }
                        }
                        break;

                    // Group names are required only while their toggle is on, matching the checks
                    // in save.
                    case "GrpName1":
                        if (VoucherSeriesGroup && string.IsNullOrWhiteSpace(GrpName1))
                        {
                            result = "Grp Name is required when Voucher Series Group is ON";
                        }
                        break;

                    case "GrpName2":
                        if (MasterSeriesGroup && string.IsNullOrWhiteSpace(GrpName2))
                        {
                            result = "Grp Name is required when Master Series Group is ON";
                        }
                        break;
                }

                return result;
            }
        }
    }
}
