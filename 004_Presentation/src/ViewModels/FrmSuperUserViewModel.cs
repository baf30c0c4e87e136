/*
 * Backs a WPF form that creates, edits and deletes a super user. Its bindable fields raise
 * PropertyChanged, and per-field errors come from the IDataErrorInfo indexer. The constructor
 * takes a mode (0 read, 1 insert, 2 modify). In modify mode it loads the named user through
 * UserService and fills the fields, putting a fixed constant in place of the stored password. Save
 * checks the fields again, packs them into a UserConfigurationDTO, writes it on a worker thread,
 * then switches the login context to the saved name and refreshes the main window. Delete removes
 * the user named at construction and, when no super user remains, falls back to the context named
 * "User".
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Controller;
using Controller.Authorization.AuthServices;
using Constants = Controller.Constants;
using Controller.Authorization.UserDTOs;

using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Super User (Create/Modify Admin) page.
    /// Handles filling UI fields with default/predefined values
    /// and saving them to the DB.
    /// </summary>
    public class FrmSuperUserViewModel : System.ComponentModel.INotifyPropertyChanged,
                                       System.ComponentModel.IDataErrorInfo
    {
        /// <summary>mode 0=Read, 1=Insert, 2=Modify</summary>
        private int _mode;

        /// <summary>Store old name for modify/delete operations</summary>
        private string _oldName;

        #region Constants

        /// <summary>
        /// Written into both password boxes when a user is loaded, because the stored password is
        /// never shown. Save compares the entered password with this value, ignoring case, and asks
        /// the service to update the password only when they differ.
        /// </summary>
        private const string DEFAULT_PASSWORD = "#123gh@rtrht3";
        /// <summary>
        /// Used as the HDD error message when binding is off: at start, after a load of a user
        /// without HDD binding, and whenever initializeDefaults runs.
        /// </summary>
        private const string DEFAULT_HDD_ERROR_MESSAGE = "Can't Login with current Hard Disk";

        #endregion

        #region Observable Properties

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter in this class passes its property name explicitly, so the CallerMemberName
        /// default is not relied on. With no subscribers the null-conditional call does nothing.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public event EventHandler RequestClose;

        /// <summary>Top bar menu for user profile buttons</summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region Data Properties

        private string _userName;
        /// <summary>User Name</summary>
        public string UserName
        {
            get { return _userName; }
            set { _userName = value; onPropertyChanged("UserName"); }
        }

        /// <summary>
        /// Set only by loadUserProfile. buildUserProfile sends it back only in modify mode, and
        /// insert mode always sends 0.
        /// </summary>
        private int _userId;
        private string _password;

        /// <summary>Password</summary>
        public string Password
        {
            get { return _password; }
            set { _password = value; onPropertyChanged("Password"); }
        }

        private string _recheckPassword;

        /// <summary>Repeat password confirmation</summary>
        public string RecheckPassword
        {
            get { return _recheckPassword; }
            set { _recheckPassword = value; onPropertyChanged("RecheckPassword"); }
        }

        #endregion

        #region General Permissions Properties

        /// <summary>
        /// These backing fields never hold true while the matching company setting is off, because
        /// each setter ANDs the incoming value with it.
        /// </summary>
        private bool _maintainAuditTrail;
        private bool _maintainActivityLog;

        /// <summary>True if maintain audit trail is enabled in company settings</summary>
        public bool IsAuditTrailEnabled => Constants.CompSettings.MaintainCheckList;

        /// <summary>True if track user log is enabled in company settings</summary>
        public bool IsActivityLogEnabled => Constants.CompSettings.EnableUserLog;

        /// <summary>Visibility controlled by feature gate</summary>
        public bool ShowMaintainAuditTrail => Constants.FeatureGate.IsEnabled("BMG_AUDIT_TRAIL");

        /// <summary>Maintain Audit Trail checkbox - gated by company settings too</summary>
        public bool MaintainAuditTrail
        {
            // Example: if MaintainCheckList is false, this returns false whatever the field holds.
            get { return _maintainAuditTrail && IsAuditTrailEnabled; }
            // The gated value is stored, not the raw one. Ticking the box while the setting is off
            // stores false, and turning the setting on later does not bring the tick back.
            set { _maintainAuditTrail = value && IsAuditTrailEnabled; onPropertyChanged("MaintainAuditTrail"); }
        }

        /// <summary>Maintain Activity Log checkbox - gated by company settings</summary>
        public bool MaintainActivityLog
        {
            get { return _maintainActivityLog && IsActivityLogEnabled; }
            // Same gating as MaintainAuditTrail, driven by the company's EnableUserLog flag
            // instead.
            set { _maintainActivityLog = value && IsActivityLogEnabled; onPropertyChanged("MaintainActivityLog"); }
        }

        private bool _approvalEntriesOnLogin;
        /// <summary>Approval Entries on Login checkbox</summary>
        public bool ApprovalEntriesOnLogin
        {
            get { return _approvalEntriesOnLogin; }
            set { _approvalEntriesOnLogin = value; onPropertyChanged("ApprovalEntriesOnLogin"); }
        }

        private bool _offlineMsg;
        /// <summary>Send Email/SMS in Not Offline Mode checkbox</summary>
        public bool OfflineMsg
        {
            get { return _offlineMsg; }
            set { _offlineMsg = value; onPropertyChanged("OfflineMsg"); }
        }

        private bool _bindUserWithHDD;

        /// <summary>Bind User with HDD checkbox</summary>
        public bool BindUserWithHDD
        {
            get { return _bindUserWithHDD; }
            set { _bindUserWithHDD = value; onPropertyChanged("BindUserWithHDD"); }
        }

        /// <summary>Visibility controlled by feature gate</summary>
        public bool ShowBindUserWithHDD => Constants.FeatureGate.IsEnabled("BMG_BIND_DATA_USERS_COMPUTERS");

        private bool _executiveEnabled;

        /// <summary>Specify Executive checkbox</summary>
        public bool ExecutiveEnabled
        {
            get { return _executiveEnabled; }
            set { _executiveEnabled = value; onPropertyChanged("ExecutiveEnabled"); }
        }

        /// <summary>Executive list for combobox</summary>
        public ObservableCollection<string> ExecutiveList { get; set; }

        /// <summary>
        /// "Select Executive" serves as the no-choice text. loadGeneralPermissions sets it when no
        /// executive is specified, and buildGeneralPermissions treats it like an empty value.
        /// </summary>
        private string _executive;
        /// <summary>Selected Executive</summary>
        public string Executive
        {
            get { return _executive; }
            set { _executive = value; onPropertyChanged("Executive"); }
        }

        #endregion

        #region Price Category Properties

        /// <summary>True if price category at user level is enabled for sales or purchases</summary>
        public bool IsPriceCategoryAtUserLevelEnabled => IsPriceCategorySaleEnabled || IsPriceCategoryPurcEnabled;

        /// <summary>Show PC@User at Sales based on company settings</summary>
        public bool IsPriceCategorySaleEnabled => Constants.CompSettings.CategoryTypeSales == 1;

        /// <summary>Show PC@User at Purc. based on company settings</summary>
        public bool IsPriceCategoryPurcEnabled => Constants.CompSettings.CategoryTypePurc == 1;

        private string _priceCategorySale;

        /// <summary>Selected price category for sales</summary>
        public string PriceCategorySale
        {
            get { return _priceCategorySale; }
            set { _priceCategorySale = value; onPropertyChanged("PriceCategorySale"); }
        }

        private string _priceCategoryPurc;

        /// <summary>Selected price category for purchases</summary>
        public string PriceCategoryPurc
        {
            get { return _priceCategoryPurc; }
            set { _priceCategoryPurc = value; onPropertyChanged("PriceCategoryPurc"); }
        }

        #endregion

        #region Data Sync Properties

        /// <summary>
        /// Copied into the DTO only when AllowDataSyncVisible is true; otherwise save sends false.
        /// </summary>
        private bool _allowDataSync;

        /// <summary>Allow Data Sync checkbox</summary>
        public bool AllowDataSync
        {
            get { return _allowDataSync; }
            set { _allowDataSync = value; onPropertyChanged("AllowDataSync"); }
        }

        /// <summary>True if data sync settings are enabled in company</summary>
        public bool AllowDataSyncVisible => Constants.CompSettings.EnableDataSyncToBO
                                          || Constants.CompSettings.EnableDataSyncToHO;

        /// <summary>Dynamic caption based on data sync type</summary>
        public string AllowDataSyncCaption
        {
            get
            {
                // When both BO and HO sync are enabled, the BO caption wins because it is tested
                // first.
                return Constants.CompSettings.EnableDataSyncToBO
                    ? "Auto Data Saving Received\nfrom BO"
                    : "Ask for Data Sync";
            }
        }

        #endregion

        #region HDD Binding Popup

        private bool _isHDDBindingPopupOpen;
        public bool IsHDDBindingPopupOpen
        {
            get { return _isHDDBindingPopupOpen; }
            set { _isHDDBindingPopupOpen = value; onPropertyChanged("IsHDDBindingPopupOpen"); }
        }

        /// <summary>
        /// Holds the FrmConfigHDDBinding view while the popup is open and is reset to null when it
        /// closes.
        /// </summary>
        private object _hddBindingPopupPage;
        public object HDDBindingPopupPage
        {
            get { return _hddBindingPopupPage; }
            set { _hddBindingPopupPage = value; onPropertyChanged("HDDBindingPopupPage"); }
        }

        /// <summary>
        /// Save refuses to continue when BindUserWithHDD is ticked and this is null or empty.
        /// </summary>
        private string _hddSerialNo;
        public string HDDSerialNo
        {
            get { return _hddSerialNo; }
            set { _hddSerialNo = value; onPropertyChanged("HDDSerialNo"); }
        }

        private string _hddErrorMessage;
        public string HDDErrorMessage
        {
            get { return _hddErrorMessage; }
            set { _hddErrorMessage = value; onPropertyChanged("HDDErrorMessage"); }
        }

        #endregion

        #region Loading / Saving Indicator

        private bool _isSaving;
        public bool IsSaving
        {
            get { return _isSaving; }
            set { _isSaving = value; onPropertyChanged("IsSaving"); }
        }

        /// <summary>
        /// Save raises Start before the database work and Complete in its finally block. Both save
        /// and delete raise UpdateSavingCaption to change the progress text.
        /// </summary>
        public event Action StartSavingRequested;
        public event Action CompleteSavingRequested;
        public event Action<string> UpdateSavingCaption;

        #endregion

        #region Commands

        /// <summary>Save button command</summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>Delete button command</summary>
        public ICommand DeleteCommand { get; set; }

        /// <summary>Opens the HDD Serial No config popup</summary>
        public ICommand BindUserWithHDDConfigCommand { get; set; }

        #endregion

        #region Data Validation

        /// <summary>
        /// No object-level error is reported; validation is done only per field through the indexer
        /// below.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// For each field the first failing rule wins: blank, then longer than 20 characters, then
        /// any character outside printable ASCII (0x20 space through 0x7E tilde). RecheckPassword
        /// also has to equal Password, ignoring case, so "Abc1" and "ABC1" pass. Any other column
        /// name returns null, meaning no error.
        /// </summary>
        public string this[string columnName] => columnName switch
        {
            "UserName" =>
                string.IsNullOrWhiteSpace(UserName) ? "User Name is blank"
                : UserName.Length > 20 ? "User Name cannot exceed 20 characters"
                : null,
            "Password" =>
                string.IsNullOrWhiteSpace(Password) ? "Password is blank"
                : Password.Length > 20 ? "Password cannot exceed 20 characters"
                : !System.Text.RegularExpressions.Regex.IsMatch(Password, @"^[\x20-\x7E]+$")
                    ? "Password cannot contain emojis or special unicode characters"
                : null,
            "RecheckPassword" =>
                string.IsNullOrWhiteSpace(RecheckPassword) ? "Recheck Password is blank"
                : RecheckPassword.Length > 20 ? "Recheck Password cannot exceed 20 characters"
                : !System.Text.RegularExpressions.Regex.IsMatch(RecheckPassword, @"^[\x20-\x7E]+$")
                    ? "Recheck Password cannot contain emojis or special unicode characters"
                : !RecheckPassword.Equals(Password, StringComparison.OrdinalIgnoreCase)
                    ? "Password does not match with Recheck Password"
                : null,
            _ => null
        };

        #endregion

        #region Services

        /// <summary>
        /// A single service instance handles the load, save, delete and the post-delete super-user
        /// checks for this form.
        /// </summary>
        private UserService userService = new UserService();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FrmSuperUserViewModel"/> class.
        /// </summary>
        /// <param name="mode">0=Read, 1=Insert, 2=Modify</param>
        /// <param name="userName">User name for modify mode</param>
        public FrmSuperUserViewModel(int mode, string userName = "")
        {
            // _mode is needed by initializeTopMenu for the title and by the modify check below, so
            // it is stored before both.
            _mode = mode;
            _oldName = userName;
            initializeLists();
            initializeCommands();
            // Defaults are applied before the load, so values read from the database overwrite
            // them rather than the reverse.
            initializeDefaults();
            initializeTopMenu();

            // If modify mode, load user from DB
            if (_mode == 2 && !string.IsNullOrEmpty(userName))
            {
                // Runs only when the mode is 2 and a name was given; otherwise the form keeps its
                // defaults with blank name and passwords.
                loadSuperUserProfile(userName);
            }
        }

        /// <summary>Builds top bar menu for user profile buttons</summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The title depends only on the mode: mode 2 shows "Modify Super User", and
                    // modes 0 and 1 show "Super User".
                    TitleText = _mode == 2 ? "Modify Super User" : "Super User",
                    UsedForListing = false,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(goBack),
                    ShowStarButton = false
                }
            };
        }

        /// <summary>Closes the Super User page</summary>
        private void goBack()
        {
            // Closes the page by its view type; save, delete and the top bar back button all leave
            // the form through here.
            NavigationService.Instance.ClosePage(typeof(FrmSuperUser));
        }

        #endregion

        #region Initialization Methods

        /// <summary>Initializes dropdown lists with default/predefined values</summary>
        private void initializeLists()
        {
            // Created empty, and nothing in this class adds items to it.
            ExecutiveList = new ObservableCollection<string>();
        }

        /// <summary>Initializes commands</summary>
        private void initializeCommands()
        {
            // Each command is built once here, and the form's buttons bind to these instances.
            SaveCommand = new RelayCommand(save, canSave);
            DeleteCommand = new RelayCommand(delete, canDelete);
            BindUserWithHDDConfigCommand = new RelayCommand(openBindUserWithHDDConfig);
        }

        /// <summary>Sets default/predefined values for fields</summary>
        private void initializeDefaults()
        {
            // Defaults go through the property setters, so bound controls update; the audit and
            // activity setters still apply their company gating.
            MaintainAuditTrail = false;
            MaintainActivityLog = false;
            ApprovalEntriesOnLogin = false;
            OfflineMsg = false;
            BindUserWithHDD = false;
            ExecutiveEnabled = false;
            PriceCategorySale = "";
            PriceCategoryPurc = "";
            HDDErrorMessage = DEFAULT_HDD_ERROR_MESSAGE;
            AllowDataSync = false;
        }

        #endregion

        #region Load Methods

        /// <summary>
        /// Load Super User profile from database and populate UI fields.
        /// </summary>
        /// <param name="userName">Name of the user to load</param>
        private void loadSuperUserProfile(string userName)
        {
            // Load user configuration (profile + permissions) from DB
            UserConfigurationDTO userConfig = userService.loadSuperUser(userName, out _);

            // If the service finds no user, the defaults from the constructor stay in place; the
            // service's message is discarded by the out _ argument.
            if (userConfig == null)
                return;

            // The profile is applied before the permissions; each loader returns early on its own
            // null section.
            loadUserProfile(userConfig.userProfile);
            loadGeneralPermissions(userConfig.generalPermissions);
        }

        #endregion

        #region Command Methods

        /// <summary>Determines if save command can execute</summary>
        private bool canSave(object obj)
        {
            return true;
        }

        /// <summary>
        /// Saves Super User to database via UserService,
        /// then switches the user context to the saved user.
        /// </summary>
        private async void save(object obj)
        {
            // Receives the service's message by ref, or an exception's message. Both the success
            // popup and the failure popup show it.
            string errorMessage = string.Empty;

            // Client-side validation
            if (string.IsNullOrWhiteSpace(UserName))
            {
                PopupService.Instance.ShowError("Block", "User Name is blank");
                return;
            }

            // Trims the name and collapses runs of whitespace, so "  Ann   Lee " becomes "Ann
            // Lee". The setter pushes the normalized name back to the field.
            UserName = System.Text.RegularExpressions.Regex.Replace(UserName.Trim(), @"\s+", " ");

            if (string.IsNullOrWhiteSpace(Password))
            {
                PopupService.Instance.ShowError("Block", "Password is blank");
                return;
            }
            if (!System.Text.RegularExpressions.Regex.IsMatch(Password, @"^[\x20-\x7E]+$"))
            {
                PopupService.Instance.ShowError("Block", "Password cannot contain emojis or special unicode characters");
                return;
            }
            if (string.IsNullOrWhiteSpace(RecheckPassword))
            {
                PopupService.Instance.ShowError("Block", "Recheck Password is blank");
                return;
            }
            if (!System.Text.RegularExpressions.Regex.IsMatch(RecheckPassword, @"^[\x20-\x7E]+$"))
            {
                PopupService.Instance.ShowError("Block", "Recheck Password cannot contain emojis or special unicode characters");
                return;
            }
            // Matched ignoring case; buildUserProfile stores the password upper-cased anyway.
            if (!Password.Equals(RecheckPassword, StringComparison.OrdinalIgnoreCase))
            {
                PopupService.Instance.ShowError("Block", "Password does not match with Recheck Password");
                return;
            }
            // The serial number is required only when binding is ticked; otherwise an empty serial
            // is sent as it is.
            if (BindUserWithHDD && string.IsNullOrEmpty(HDDSerialNo))
            {
                PopupService.Instance.ShowError("Block", "Kindly specify the hard disk number to bind the user with");
                return;
            }

            // The profile carries Password upper-cased, and the flag computed just below compares
            // it with the upper-cased constant. A loaded user whose password boxes were left alone
            // gives false, while a new entry such as "newpass" gives true.
            UserProfileDTO userProfile = buildUserProfile();
            UserGeneralPermissionsDTO generalPermissions = buildGeneralPermissions();

            // updatePassword = true only when a new password (different from default) was entered
            bool updatePassword = !userProfile.password.ToUpper().Equals(DEFAULT_PASSWORD.ToUpper());

            // Store decrypted password for Busy
            string decryptedBusyPassword = userProfile.password.ToUpper();

            var userConfigurationDTO = new UserConfigurationDTO
            {
                userProfile = userProfile,
                generalPermissions = generalPermissions
            };

            // Captured before the first await so that the context switch and GlobalVars use the
            // name that was actually saved.
            string savedUserName = UserName;

            // The indicator is raised before the worker starts and is cleared in the finally block
            // below on every path.
            IsSaving = true;
            StartSavingRequested?.Invoke();
            bool isSuccess = false;

            // The database write and the context switch run on thread-pool threads so the UI stays
            // responsive. Each await resumes on the UI thread, where GlobalVars and the main
            // window are updated. Exceptions thrown inside Task.Run surface at the await and are
            // caught below.
            try
            {
                // Save Super User to DB
                isSuccess = await Task.Run(() => userService.createSuperUser(
                    userConfigurationDTO,
                    _mode,
                    updatePassword,
                    decryptedBusyPassword,
                    true,
                    ref errorMessage));

                // The login context is switched only after a successful write. The main window
                // refresh that follows is skipped when the window is not a MainWindow or its
                // DataContext is not a MainWindowViewModel.
                if (isSuccess)
                {
                    // Changes the progress text between the save step and the context switch step.
                    UpdateSavingCaption?.Invoke("loading User in Company...");

                    await Task.Run(() =>
                    {
                        var loginService = new LoginService();
                        // A new LoginService is created on the worker thread to switch to the name
                        // just saved.
                        loginService.switchUserContext(savedUserName, true);
                    });

                    // Sync the running session to use the new user context
                    Constants.GlobalVars.currUser = savedUserName;
                    ((Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();
                }
            }
            catch (Exception ex)
            {
                // An exception replaces any message the service returned, and the save counts as
                // failed.
                errorMessage = ex.Message;
                isSuccess = false;
            }
            finally
            {
                // Runs whether the write succeeded, failed or threw, so the progress display is
                // gone before any popup appears.
                CompleteSavingRequested?.Invoke();
                IsSaving = false;
            }

            // Only success or failure decides which popup is shown; the message text in both cases
            // comes from errorMessage.
            if (isSuccess)
            {
                PopupService.Instance.ShowSuccess("Success", errorMessage, () => goBack());
                // Also navigate back right away
                goBack();
            }
            else
            {
                PopupService.Instance.ShowError("Failure", errorMessage);
                // Navigate back even on failure so user is not stuck on the form
                goBack();
            }
        }

        /// <summary>Determines if delete command can execute</summary>
        private bool canDelete(object obj)
        {
            // Deleting needs modify mode and a name from construction. In insert mode (1) this
            // returns false whatever the name.
            return _mode == 2 && !string.IsNullOrWhiteSpace(_oldName);
        }

        /// <summary>
        /// Deletes the Super User from the database after confirming.
        /// </summary>
        private async void delete(object obj)
        {
            // Checked again here because the method can be reached without the command system
            // having called canDelete first.
            if (!canDelete(obj))
                return;

            // The delete goes ahead only if the user answers Yes in the confirmation dialog.
            bool confirmed = PopupService.Instance.AskYesNo(
                "Are you sure you want to delete the user '" + _oldName + "'?",
                "Confirm Delete");
            if (!confirmed)
                return;

            string responseMsg = "";
            bool isSuccess = false;

            // Delete shows progress only through this caption and IsSaving; it does not raise
            // StartSavingRequested or CompleteSavingRequested.
            UpdateSavingCaption?.Invoke("Deleting user '" + _oldName + "'...");
            IsSaving = true;
            try
            {
                // responseMsg is captured by the lambda and filled through out, so it holds the
                // service's message after the await.
                isSuccess = await Task.Run(() => userService.deleteUser(_oldName, out responseMsg));
            }
            catch (System.Exception ex)
            {
                responseMsg = ex.Message;
                isSuccess = false;
            }
            finally
            {
                IsSaving = false;
            }

            if (isSuccess)
            {
                // The login context is corrected before the popup, so the main window is already
                // refreshed when the user sees the result.
                handlePostDeleteUserContext();
                PopupService.Instance.ShowSuccess("Success", responseMsg, () => goBack());
                goBack();
            }
            else
            {
                // On failure the form stays open with the service or exception message.
                PopupService.Instance.ShowError("Failure", responseMsg);
            }
        }

        /// <summary>
        /// After deletion, if there are no remaining Super Users, switches the global
        /// user context to the normal/default user.
        /// </summary>
        private void handlePostDeleteUserContext()
        {
            // Runs only when no super user remains in the database; otherwise the current context
            // is left as it is.
            if (!userService.checkIfSuperUserExists())
            {
                LoginService loginService = new LoginService();
                bool isGlobal = userService.checkIfAuthEnabledInBusy();
                // Switches to the fixed name "User", using the flag from the service's
                // auth-enabled check to choose the scope of the switch.
                loginService.switchUserContext("User", isGlobal);
                Constants.GlobalVars.currUser = "User";
                ((Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();
            }
        }

        /// <summary>
        /// Resets all form fields to default/empty values
        /// </summary>
        private void resetForm()
        {
            // Clears the text fields, then reapplies defaults. Because initializeDefaults runs
            // last, HDDErrorMessage ends at the default message rather than blank.
            UserName = "";
            Password = "";
            RecheckPassword = "";
            Executive = "";
            HDDSerialNo = "";
            HDDErrorMessage = "";
            initializeDefaults();
        }

        #endregion

        #region HDD Binding Popup Methods

        /// <summary>Opens the HDD Serial No config popup with current values.</summary>
        private void openBindUserWithHDDConfig(object obj)
        {
            // Each open creates a new popup view and view model, so the handler attached below
            // belongs to that instance only.
            var popup = new FrmConfigHDDBinding(false, false);
            // The popup is wired up only when its DataContext is the expected view model.
            // Otherwise it opens without the current values and without a close callback.
            if (popup.DataContext is FrmConfigHDDBindingViewModel vm)
            {
                // Subscribes before showing, so both Save and Cancel come back through
                // onHDDBindingPopupClosed.
                vm.RequestClose += onHDDBindingPopupClosed;
                vm.HardDiskSerialNo = HDDSerialNo;
                vm.ErrorMessage = HDDErrorMessage;
            }
            HDDBindingPopupPage = popup;
            IsHDDBindingPopupOpen = true;
        }

        /// <summary>Called when the HDD binding popup closes (Save or Cancel).</summary>
        private void onHDDBindingPopupClosed(object sender, HDDBindingResultEventArgs e)
        {
            // Cancel leaves the existing serial number and error message unchanged; only a saved
            // result copies the popup's values.
            if (e.IsSaved)
            {
                HDDSerialNo = e.HardDiskSerialNo;
                HDDErrorMessage = e.ErrorMessage;
            }
            // Both Save and Cancel close the popup.
            closeHDDBindingPopup();
        }

        /// <summary>Closes the HDD binding popup.</summary>
        public void closeHDDBindingPopup()
        {
            // Clearing the page drops the reference to the popup view once it is hidden.
            IsHDDBindingPopupOpen = false;
            HDDBindingPopupPage = null;
        }

        #endregion

        #region DTO Builder Methods

        /// <summary>Builds UserProfileDTO from UI fields (for Super User create/modify)</summary>
        private UserProfileDTO buildUserProfile()
        {
            // The password is upper-cased here, and userId is sent only in modify mode (0 for
            // insert).
            return new UserProfileDTO
            {
                userName = UserName,
                password = Password.ToUpper(),
                isSuperUser = true,
                userId = _mode == 2 ? _userId : 0
            };
        }

        /// <summary>Populates UI fields from UserProfileDTO (for loading Super User)</summary>
        private void loadUserProfile(UserProfileDTO userProfile)
        {
            // With no profile section, name and passwords stay at their defaults.
            if (userProfile == null)
                return;

            UserName = userProfile.userName;
            // The stored password is not shown; save treats this unchanged value as "keep the
            // current password".
            Password = DEFAULT_PASSWORD;
            RecheckPassword = DEFAULT_PASSWORD;
            _userId = userProfile.userId;
        }

        /// <summary>Builds UserGeneralPermissionsDTO from UI checkboxes</summary>
        private UserGeneralPermissionsDTO buildGeneralPermissions()
        {
            // Gated getters mean disabled company features always send false. specifyExecutive is
            // true only when the box is ticked and a real executive is chosen: ticked with "North"
            // gives true and "North", and unticked gives false and an empty executiveName.
            return new UserGeneralPermissionsDTO
            {
                maintainAuditTrail = MaintainAuditTrail,
                maintainUserActivity = MaintainActivityLog,
                approveEntriesAtStartup = ApprovalEntriesOnLogin,
                sendEmailSmsNotOfflineMode = OfflineMsg,
                bindHdd = BindUserWithHDD,
                specifyExecutive = !string.IsNullOrEmpty(Executive) && !Executive.Equals("Select Executive", StringComparison.OrdinalIgnoreCase) ? ExecutiveEnabled : false,
                executiveName = ExecutiveEnabled ? Executive : string.Empty,
                priceCategoryForSales = PriceCategorySale,
                priceCategoryForPurchase = PriceCategoryPurc,
                hddNo = HDDSerialNo,
                hddErrorMessage = HDDErrorMessage,
                askForDataSync = AllowDataSyncVisible ? AllowDataSync : false
            };
        }

        /// <summary>Populates UI checkboxes from UserGeneralPermissionsDTO (for loading Super User)</summary>
        private void loadGeneralPermissions(UserGeneralPermissionsDTO generalPermissions)
        {
            // With no permissions section, every checkbox keeps its default.
            if (generalPermissions == null)
                return;

            // These go through the gated setters, so a stored true becomes false when the matching
            // company setting is off.
            MaintainAuditTrail = generalPermissions.maintainAuditTrail;
            MaintainActivityLog = generalPermissions.maintainUserActivity;
            ApprovalEntriesOnLogin = generalPermissions.approveEntriesAtStartup;
            OfflineMsg = generalPermissions.sendEmailSmsNotOfflineMode;
            BindUserWithHDD = generalPermissions.bindHdd;
            // Without binding, the serial is cleared and the error message returns to the default,
            // even if the record holds other values.
            HDDSerialNo = generalPermissions.bindHdd ? generalPermissions.hddNo : string.Empty;
            HDDErrorMessage = generalPermissions.bindHdd ? generalPermissions.hddErrorMessage : DEFAULT_HDD_ERROR_MESSAGE;
            ExecutiveEnabled = generalPermissions.specifyExecutive;
            // Falls back to the "Select Executive" text when no executive is specified or the
            // stored name is blank.
            Executive = generalPermissions.specifyExecutive && !string.IsNullOrWhiteSpace(generalPermissions.executiveName)
                ? generalPermissions.executiveName
                : "Select Executive";
            PriceCategorySale = generalPermissions.priceCategoryForSales;
            PriceCategoryPurc = generalPermissions.priceCategoryForPurchase;
            // When the sync option is hidden, the stored value is ignored and AllowDataSync keeps
            // its default of false.
            if (AllowDataSyncVisible)
                AllowDataSync = generalPermissions.askForDataSync;
        }

        #endregion
    }
}
