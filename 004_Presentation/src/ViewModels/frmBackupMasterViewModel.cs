/*
 * Backs a screen that backs up one company's data, for all financial years or a single one, into a
 * chosen folder. The constructor loads company names plus a name-to-code map and restores the last
 * browsed folder. For any provider other than 1, it also checks whether SQL Server is remote, in
 * which case a UNC shared folder is required and kept in the registry. DoBackup validates the
 * folder, company and shared folder and probes write access. It then either raises
 * RequestShowLogin and parks the remaining steps in _pendingBackupAction until OnLoginCompleted
 * runs them, or calls ExecuteBackup directly. ExecuteBackup asks to confirm any overwrite and the
 * start, runs the service on a worker thread, and resets the busy state whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.DatabaseInitializer;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class frmBackupMasterViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        private void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #region Events
        public event System.EventHandler RequestClose;
        public event System.EventHandler FocusAfterBrowseRequested;
        #endregion
        #region Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _busyCompanyName = "";
        public string BusyCompanyName
        {
            get => _busyCompanyName;
            // CanBackup reads this value, so the setter re-queries the Backup command. It notifies
            // on every assignment, even when the value is unchanged.
            set { _busyCompanyName = value; OnPropertyChanged("BusyCompanyName"); RaiseBackupCanExecuteChanged(); }
        }

        private bool _isCompanyLocked;
        public bool IsCompanyLocked
        {
            get => _isCompanyLocked;
            set { _isCompanyLocked = value; OnPropertyChanged("IsCompanyLocked"); }
        }

        /// <summary>
        /// Used by a host that opens the screen for a fixed company: it locks the choice, selects
        /// the company and fills the FY list. The constructor must have filled _companyCodeMap
        /// first, otherwise the FY list stays empty.
        /// </summary>
        public void InitializeForCompany(string companyName)
        {
            IsCompanyLocked = true;
            BusyCompanyName = companyName;
            LoadFinancialYears(companyName);
        }

        public ObservableCollection<string> CompanyNames { get; } = new();
        /// <summary>
        /// Maps display name to company code. If two companies share a name, both names appear in
        /// CompanyNames but the first one's code wins.
        /// </summary>
        private readonly Dictionary<string, string> _companyCodeMap = new();

        public ObservableCollection<string> FinancialYears { get; } = new();
        /// <summary>
        /// "All F.Y." is the every-year choice, recognised by LoadFinancialYears, DoBackup and
        /// FormatFyForMessage.
        /// </summary>
        private string _selectedFY = "All F.Y.";
        public string SelectedFY
        {
            get => _selectedFY;
            set { _selectedFY = value; OnPropertyChanged("SelectedFY"); }
        }

        private string _backupPath;
        public string BackupPath
        {
            get => _backupPath;
            set { _backupPath = value; OnPropertyChanged("BackupPath"); RaiseBackupCanExecuteChanged(); }
        }

        // UNC path of the shared folder on the SQL Server machine. Shown only when the
        // SQL Server is a remote one. Defaults to the last value stored in the registry.
        private string _sharedFolder;
        public string SharedFolder
        {
            get => _sharedFolder;
            set { _sharedFolder = value; OnPropertyChanged("SharedFolder"); }
        }
        /// <summary>
        /// True only for a provider other than 1 whose SQL Server the constructor found remote. It
        /// is computed, so the constructor raises its change by hand.
        /// </summary>
        public bool IsSharedFolderVisible => Controller.Constants.GlobalVars.provider != 1 && _sqlIsRemote;
        private bool _sqlIsRemote;

        private const string SHARED_FOLDER_REG_KEY = @"Software\VB and VBA Program Settings\SyteRia\SetServerInfo";
        private const string SHARED_FOLDER_REG_VALUE = "SharedFolderPath";

        /// <summary>
        /// A missing key, missing value or any registry error yields an empty string.
        /// </summary>
        private static string ReadSharedFolderFromRegistry()
        {
            try
            {
                using var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(SHARED_FOLDER_REG_KEY);
                return key?.GetValue(SHARED_FOLDER_REG_VALUE) as string ?? "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// Turns an FY label into the bracketed text used in messages. Example: "F.Y. : 2023-24" is
        /// cut at the colon to "2023-24"; the part before the dash parses to 2023, which gives "(
        /// F.Y. 2023-2024 )". A blank label or one starting with "All" gives the all-years text,
        /// and a label with no parsable leading year is wrapped unchanged.
        /// </summary>
        private static string FormatFyForMessage(string fyLabel)
        {
            if (string.IsNullOrWhiteSpace(fyLabel) || fyLabel.StartsWith("All", System.StringComparison.OrdinalIgnoreCase))
                return "( -- All F.Y. -- )";

            int colonIdx = fyLabel.IndexOf(':');
            string yearPart = colonIdx >= 0 ? fyLabel.Substring(colonIdx + 1).Trim() : fyLabel.Trim();

            int dashIdx = yearPart.IndexOf('-');
            // dashIdx > 0 requires at least one character before the dash.
            if (dashIdx > 0 && int.TryParse(yearPart.Substring(0, dashIdx).Trim(), out int fy))
            {
                return $"( F.Y. {fy}-{fy + 1} )";
            }

            return $"( {fyLabel} )";
        }

        /// <summary>
        /// Creates the key if it is absent. Any failure is swallowed, so a registry problem does
        /// not stop the caller.
        /// </summary>
        private static void SaveSharedFolderToRegistry(string path)
        {
            try
            {
                using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(SHARED_FOLDER_REG_KEY, true);
                key?.SetValue(SHARED_FOLDER_REG_VALUE, path ?? "");
            }
            catch { }
        }

        private string _statusMessage = "";
        public string StatusMessage
        {
            get => _statusMessage;
            set { _statusMessage = value; OnPropertyChanged("StatusMessage"); }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            // Also mirrors the busy state into the global exclusiveOperationInProgress flag;
            // ExecuteBackup's finally block sets both back to false.
            set { _isBusy = value; OnPropertyChanged("IsBusy"); RaiseBackupCanExecuteChanged(); Controller.Constants.GlobalVars.exclusiveOperationInProgress = value; }
        }

        private bool _isFormEnabled = true;
        public bool IsFormEnabled
        {
            get => _isFormEnabled;
            set { _isFormEnabled = value; OnPropertyChanged("IsFormEnabled"); }
        }

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged("IsPopupOpen"); }
        }

        private object? _currentPopupPage;
        public object? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged("CurrentPopupPage"); }
        }

        /// <summary>
        /// OnLoginCompleted calls this before it runs the parked backup.
        /// </summary>
        public void ClosePopup()
        {
            CurrentPopupPage = null;
            IsPopupOpen = false;
        }
        #endregion
        #region Commands

        public ICommand BrowseBackupPathCommand { get; }
        public ICommand BrowseSharedFolderCommand { get; }
        public ICommand BackupCommand { get; }
        #endregion
        #region Constructor
        // where the last-used backup folder is kept so the next browse starts there
        private static readonly string _lastBrowsePathFile =
            @"C:\SyteRia\System\LastBrowsePath.txt";

        public frmBackupMasterViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Backup Data",
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = null,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ =>
                    {
                        // Closing is refused while a backup runs, so the window cannot be
                        // dismissed mid-backup.
                        if (IsBusy)
                        {
                            PopupService.Instance.ShowMessage(
                                MessageBoxType.Warning,
                                "Backup In Progress",
                                "A backup operation is currently in progress.\nPlease wait for the backup to complete before closing.");
                            return;
                        }
                        RequestClose?.Invoke(this, System.EventArgs.Empty);
                    })
                }
            };

            BrowseBackupPathCommand = new RelayCommand(_ => BrowseBackupPath());
            BrowseSharedFolderCommand = new RelayCommand(_ => BrowseSharedFolder());
            // CanBackup gates the button, and the setters of IsBusy, BackupPath and
            // BusyCompanyName re-raise it so the button state stays current.
            BackupCommand = new RelayCommand(_ => DoBackup(), _ => CanBackup());

            // Runs first so _companyCodeMap is filled before any InitializeForCompany call. On an
            // empty list, it queues a prompt that may close this screen.
            LoadCompanies();

            // Seeds the destination with the last folder picked through Browse, or empty if none
            // is stored.
            BackupPath = ReadLastBrowsePath();

            // Pre-fill the shared folder from the registry when the SQL Server is a remote one
            // (only shown + saved in that case).
            if (Controller.Constants.GlobalVars.provider != 1)
            {
                // The service reporting that it works on the server machine means SQL Server is
                // local, so no shared folder is needed.
                try { _sqlIsRemote = !new Controller.Services.BackupRestoreService().IsWorkingOnServer(); }
                catch { _sqlIsRemote = true; } // if undetermined, act as remote
                if (_sqlIsRemote)
                    SharedFolder = ReadSharedFolderFromRegistry();
                // Raised here because the computed IsSharedFolderVisible changes only once
                // _sqlIsRemote is known.
                OnPropertyChanged("IsSharedFolderVisible");
            }
        }

        private void BrowseSharedFolder()
        {
            using var dlg = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select shared folder on the SQL Server machine (UNC path)",
                ShowNewFolderButton = true
            };
            // The dialog starts at the current value only if that folder exists. The picked path
            // is not checked here but by ValidateSharedFolder at backup time.
            if (!string.IsNullOrWhiteSpace(SharedFolder) && System.IO.Directory.Exists(SharedFolder))
                dlg.SelectedPath = SharedFolder;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                SharedFolder = dlg.SelectedPath;
        }

        // Persists the path on success, returns false to abort.
        private bool ValidateSharedFolder(Controller.Services.BackupRestoreService svc)
        {
            // Checks run in order: not blank, starts with two backslashes, host equals the SQL
            // Server machine name ignoring case, then the service reports access. SharedFolder
            // takes the trimmed path only when every check passes.
            var path = (SharedFolder ?? "").Trim();
            if (string.IsNullOrEmpty(path))
            {
                PopupService.Instance.FieldInvalidMsg("Specify path for a shared folder on the server.", "Shared Folder Path !");
                return false;
            }
            if (!path.StartsWith(@"\\"))
            {
                PopupService.Instance.FieldInvalidMsg("Shared Folder is not specified on a network server.", "Shared Folder Path !");
                return false;
            }

            // host portion of the UNC path, e.g. \\SERVER\Share -> SERVER
            var i = path.IndexOf('\\', 2);
            // Example: for \\SRV01\Backups, i is 7 and the host is SRV01; for \\SRV01 with no
            // further backslash, i is -1 and the rest of the string is taken.
            var sharedServer = i > 2 ? path.Substring(2, i - 2) : path.Substring(2);
            var sqlServer = svc.GetServerMachineName();
            if (!string.Equals(sharedServer.Trim(), (sqlServer ?? "").Trim(), System.StringComparison.OrdinalIgnoreCase))
            {
                PopupService.Instance.FieldInvalidMsg("Shared Folder is not specified on the required server.", "Shared Folder Path !");
                return false;
            }

            // Only the first tuple item, the access result, is used.
            if (!svc.CheckAccessOnServerPath(path).Item1)
            {
                PopupService.Instance.FieldInvalidMsg("Shared Folder specified is not accessible.", "Shared Folder unaccessible !");
                return false;
            }

            SaveSharedFolderToRegistry(path);
            SharedFolder = path;
            return true;
        }
        #endregion
        #region Functions
        /// <summary>
        /// Loads the company repository settings and the model from the registry before asking
        /// CompanyService for the list; for any provider other than 1 the data path passed is
        /// empty. An error goes to StatusMessage instead of being thrown.
        /// </summary>
        private void LoadCompanies()
        {
            try
            {
                var initializer = new DbConfigSetter();
                initializer.loadCompRep();
                CommonFunctions.SetModelFromParameter(Controller.Helpers.CommonFnc.readModelFromRegistry());

                var service = new CompanyService();
                string accessPath = Controller.Constants.GlobalVars.provider == 1
                    ? Controller.Helpers.CommonFnc.getAccessDataPath() : "";
                var list = service.getCompanyList(accessPath, true);
                CompanyNames.Clear();
                _companyCodeMap.Clear();
                foreach (var c in list)
                {
                    CompanyNames.Add(c.Name);
                    if (!_companyCodeMap.ContainsKey(c.Name))
                        _companyCodeMap[c.Name] = c.Code;
                }
            }
            catch (System.Exception ex)
            {
                StatusMessage = "Could not load companies: " + ex.Message;
            }

            // Also reached when loading threw before any company was added.
            if (CompanyNames.Count == 0)
            {
                // Defer to idle so the window is already visible when the prompt appears,
                // then close this window once the user has made a choice.
                System.Windows.Application.Current?.Dispatcher?.BeginInvoke(
                    new System.Action(promptForEmptyList),
                    System.Windows.Threading.DispatcherPriority.ContextIdle);
            }
        }

        // On an empty company list offer to create a new company or manage data.
        private void promptForEmptyList()
        {
            // online account with no companies → never offer company creation.
            if (Controller.Constants.GlobalVars.BusyOnline)
            {
                PopupService.Instance.ShowWarning(
                    "No Company found. Kindly contact Contoso Support.", "No Company found !!");
                RequestClose?.Invoke(this, System.EventArgs.Empty);
                return;
            }
            // Provider 1 gets the data-path wording and the "Change Data Path" option; any other
            // provider gets the server wording.
            bool isLocalAccess = Controller.Constants.GlobalVars.provider == 1;
            if (!isLocalAccess)
            {
                try { var server = Controller.Helpers.FileReader.getSqlCredentials()?.serverName; } catch { }
            }

            string msg = isLocalAccess
                ? "No Company Found At Specified Data Path"
                : "No Company Found At Specified Data Server";

            // Case 1 matches the first button and case 2 the second; any other result only closes
            // the screen.
            int choice = PopupService.Instance.GetOption2(
                msg, "Create New Company", isLocalAccess ? "Change Data Path" : "Change Server Information", "Select Company !", false);

            switch (choice)
            {
                case 1: // Create New Company (if activation is needed, show that page instead)
                    if (MainWindow.RequiresActivation())
                    {
                        MainWindow.ActivationOpenedInApp = true;
                        MainWindow.ShowActivationPage(new Presentation.Views.frmActivate());
                        RequestClose?.Invoke(this, System.EventArgs.Empty);
                        break;
                    }
                    // If the gate refuses, nothing closes and the screen stays open.
                    if (Presentation.Services.CompanyCreationGate.TryAuthorize())
                    {
                        RequestClose?.Invoke(this, System.EventArgs.Empty);
                        // In cases 1 and 2, RequestClose is raised before navigating away.
                        Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.CreateCompany());
                    }
                    break;
                case 2: // Change Data Path / Server Details — open Data Management
                    RequestClose?.Invoke(this, System.EventArgs.Empty);
                    Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.DataMangement());
                    break;
                default:
                    RequestClose?.Invoke(this, System.EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Always resets to the all-years choice first, so a blank or unknown company leaves an
        /// empty list. Numeric years become a span: "2023" shows as "F.Y. : 2023-24", and "2099"
        /// shows as "F.Y. : 2099-00" because of the modulo. Non-numeric entries are shown as
        /// returned.
        /// </summary>
        public void LoadFinancialYears(string companyName)
        {
            FinancialYears.Clear();
            SelectedFY = "All F.Y.";

            if (string.IsNullOrWhiteSpace(companyName) || !_companyCodeMap.TryGetValue(companyName, out var compCode))
                return;

            try
            {
                var service = new CompanyService();
                var fys = service.getAllFinYears(compCode);
                // Added only after getAllFinYears returns, so on failure the list stays empty
                // while SelectedFY is still "All F.Y.".
                FinancialYears.Add("All F.Y.");
                foreach (var fy in fys)
                {
                    if (int.TryParse(fy, out int year))
                        FinancialYears.Add($"F.Y. : {year}-{(year + 1) % 100:D2}");
                    else
                        FinancialYears.Add(fy);
                }
            }
            catch (System.Exception ex)
            {
                StatusMessage = "Could not load FY: " + ex.Message;
            }
        }

        /// <summary>
        /// A missing file or a read error yields an empty path.
        /// </summary>
        private static string ReadLastBrowsePath()
        {
            try { return System.IO.File.Exists(_lastBrowsePathFile) ? System.IO.File.ReadAllText(_lastBrowsePathFile).Trim() : ""; }
            catch { return ""; }
        }
        private static void SaveLastBrowsePath(string path)
        {
            // Write failures, such as a missing folder, are ignored, and the path is simply not
            // remembered.
            try { System.IO.File.WriteAllText(_lastBrowsePathFile, path); }
            catch { }
        }

        private void BrowseBackupPath()
        {
            using var dlg = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select backup destination folder",
                ShowNewFolderButton = true
            };
            // Start in the current text-box value if it is a real folder, otherwise the last-used folder.
            var start = !string.IsNullOrWhiteSpace(BackupPath) && System.IO.Directory.Exists(BackupPath)
                ? BackupPath : ReadLastBrowsePath();
            if (!string.IsNullOrWhiteSpace(start) && System.IO.Directory.Exists(start))
                dlg.SelectedPath = start;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                BackupPath = dlg.SelectedPath;
                SaveLastBrowsePath(BackupPath); // → the next browse opens here
                // Lets the view move focus once the dialog has closed.
                FocusAfterBrowseRequested?.Invoke(this, System.EventArgs.Empty);
            }
        }

        private void RaiseBackupCanExecuteChanged()
        {
            (BackupCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Needs a non-blank company and destination and no running backup; whether the folder
        /// exists is checked later in DoBackup.
        /// </summary>
        private bool CanBackup() => !IsBusy
                                    && !string.IsNullOrWhiteSpace(BackupPath)
                                    && !string.IsNullOrWhiteSpace(BusyCompanyName);

        #endregion
        #region Auth / Backup
        public event System.EventHandler RequestShowLogin;
        private System.Action<string> _pendingBackupAction;
        public List<UserProfileEntity> UserProfilesForAuth { get; private set; }

        /// <summary>
        /// Each failed check shows a message and returns before anything is locked or started.
        /// </summary>
        private async void DoBackup()
        {
            if (string.IsNullOrWhiteSpace(BackupPath))
            {
                PopupService.Instance.ShowMessage(
                    MessageBoxType.Warning, "Validation",
                    "Please select a valid destination folder.");
                return;
            }

            // A missing folder is created only if its drive or root exists and the user answers
            // Yes (result 1).
            if (!System.IO.Directory.Exists(BackupPath))
            {
                string rootDir;
                try
                {
                    rootDir = System.IO.Path.GetPathRoot(BackupPath);
                }
                catch (System.ArgumentException)
                {
                    PopupService.Instance.ShowMessage(
                        MessageBoxType.Warning, "Invalid Path",
                        "The backup path contains invalid characters.\nPlease enter a valid folder path.");
                    return;
                }

                // A relative path has an empty root and is rejected here.
                if (string.IsNullOrWhiteSpace(rootDir) || !System.IO.Directory.Exists(rootDir))
                {
                    PopupService.Instance.ShowMessage(
                        MessageBoxType.Warning, "Invalid Path",
                        $"The root path '{rootDir}' does not exist.\nPlease specify a valid drive or base path.");
                    return;
                }

                int result = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Directory Not Found",
                    $"Directory specified '{BackupPath}' does not exist.\nDo you want to create it?",
                    "Yes", "No", false);

                if (result != 1) return;

                try
                {
                    System.IO.Directory.CreateDirectory(BackupPath);
                }
                catch (System.Exception ex)
                {
                    PopupService.Instance.ShowError("Error", $"Failed to create directory:\n{ex.Message}");
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(BusyCompanyName))
            {
                PopupService.Instance.ShowMessage(
                    MessageBoxType.Warning, "Validation", "Please select a company.");
                return;
            }

            // Remote SQL Server: a UNC shared folder on the SQL Server machine is mandatory.
            if (IsSharedFolderVisible && !ValidateSharedFolder(new Controller.Services.BackupRestoreService()))
                return;

            // write-access probe — a backup folder the app can't actually write to would
            // otherwise fail mid-way.
            try
            {
                // A random name avoids clashing with real files; an empty file is written and
                // deleted at once.
                var probe = System.IO.Path.Combine(BackupPath, "__write_test_" + System.Guid.NewGuid().ToString("N") + ".tmp");
                // Access denial and other I/O errors are reported to the user, and the backup is
                // not started.
                System.IO.File.WriteAllBytes(probe, new byte[0]);
                System.IO.File.Delete(probe);
            }
            catch (System.UnauthorizedAccessException)
            {
                PopupService.Instance.ShowMessage(
                    MessageBoxType.Warning, "Validation",
                    "You do not have FULL ACCESS on the specified directory.\nPlease choose a different folder or grant write permissions on:\n"
                    + BackupPath);
                return;
            }
            catch (System.IO.IOException ex)
            {
                PopupService.Instance.ShowError("Error", $"Cannot write to the specified directory:\n{ex.Message}");
                return;
            }

            // Falls back to the all-years choice if SelectedFY was cleared.
            string fyLabel = !string.IsNullOrWhiteSpace(SelectedFY) ? SelectedFY : "All F.Y.";

            // If the name is not in the map, compCode is null and passed on as it is.
            _companyCodeMap.TryGetValue(BusyCompanyName, out var compCode);
            var userProfiles = new List<UserProfileEntity>();
            var allowBackupMap = new Dictionary<int, bool>();
            try
            {
                var backupSvc = new BackupRestoreService();
                var initializer2 = new DbConfigSetter();
                // Reloads the company repository settings before querying the users of the chosen
                // company code.
                initializer2.loadCompRep();
                (userProfiles, allowBackupMap) = backupSvc.getUsersForBackupAuth(compCode);
            }
            catch (System.Exception) { /* company may be empty — skip DB auth if we can't reach it */ }

            // When users are defined, the backup waits for a login. The remaining steps are
            // captured with the current compCode and fyLabel, so changing the FY afterwards does
            // not affect them. With no users, or when the lookup threw, the backup goes straight
            // to ExecuteBackup.
            if (userProfiles.Count > 0)
            {
                UserProfilesForAuth = userProfiles;
                _pendingBackupAction = (authUser) =>
                {
                    DoBackupAfterAuth(compCode, fyLabel, userProfiles, allowBackupMap, authUser);
                };
                RequestShowLogin?.Invoke(this, System.EventArgs.Empty);
                return;
            }

            await ExecuteBackup(compCode, fyLabel);
        }

        /// <summary>
        /// Called by the login view, and only the user name is passed on. Clearing
        /// _pendingBackupAction afterwards means a second call does nothing.
        /// </summary>
        public void OnLoginCompleted(string userName, string password)
        {
            ClosePopup();
            _pendingBackupAction?.Invoke(userName);
            _pendingBackupAction = null;
        }

        private async void DoBackupAfterAuth(
            string compCode,
            string fyLabel,
            List<UserProfileEntity> userProfiles,
            Dictionary<int, bool> allowBackupMap,
            string authUser)
        {
            // The user name match ignores case. Super users may always back up; others need a true
            // entry for their userId in allowBackupMap, and a missing entry counts as not allowed.
            var profile = userProfiles.FirstOrDefault(u =>
                u.userName.Equals(authUser, System.StringComparison.OrdinalIgnoreCase));

            if (profile == null)
            {
                PopupService.Instance.ShowError("Authentication Failed", "User not found in the selected company.");
                return;
            }

            if (profile.isSuperUser)
            {
                await ExecuteBackup(compCode, fyLabel);
                return;
            }

            if (allowBackupMap.TryGetValue(profile.userId, out bool allowed) && allowed)
            {
                await ExecuteBackup(compCode, fyLabel);
            }
            else
            {
                PopupService.Instance.ShowError("Can't Proceed !!",
                    "You are not allowed to take the backup.");
            }
        }

        private async System.Threading.Tasks.Task ExecuteBackup(string compCode, string fyLabel)
        {
            // Check whether the chosen folder already holds a backup (either provider's file
            // set) so overwriting an existing backup is never done silently.
            bool isSql = Controller.Constants.GlobalVars.provider == 2;
            // Provider 2 selects the first file set and any other provider the second. Finding any
            // listed name or marker file triggers the overwrite prompt.
            string[] files = isSql ? ["DATACS.BKP", "DATACS.ZIP", "DATACS", "DATACS.BKP.zip"] : ["DATA.BKP", "DATA.ZIP", "DATA", "DATA.BKP.zip"];
            string[] markerFiles = isSql ? ["DISK1.CS", "DISK1"] : ["DISK1.DB", "DISK1"];
            bool existsNames = files.Any(n => System.IO.File.Exists(System.IO.Path.Combine(BackupPath, n)));
            bool existsMarker = markerFiles.Any(n => System.IO.File.Exists(System.IO.Path.Combine(BackupPath, n)));

            if (existsNames || existsMarker)
            {
                // Metadata may be absent. Blank fields fall back to the current company name and
                // "unknown date"; a stored year of 2023 shows as "F.Y. : 2023-24", while 0 or a
                // non-number shows as "All F.Y.".
                var meta = new Controller.Services.BackupRestoreService().ReadBackupMetadata(BackupPath);
                string bakCompany = (meta?.CompanyName ?? "").Trim();
                string bakFyStored = (meta?.FinYear ?? "").Trim();
                string bakDate = !string.IsNullOrWhiteSpace(meta?.BackupDate) ? meta.BackupDate.Trim() : "unknown date";
                string bakFyLabel = "All F.Y.";
                if (int.TryParse(bakFyStored, out int bakFy) && bakFy > 0)
                    bakFyLabel = $"F.Y. : {bakFy}-{(bakFy + 1) % 100:D2}";
                string displayCompany = string.IsNullOrWhiteSpace(bakCompany) ? BusyCompanyName : bakCompany;

                int confirm = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Warning, "Backup Exists !!",
                    $"Backup for Company '{displayCompany}, {bakFyLabel}'\ntaken on {bakDate} already exists\nat location '{BackupPath}'.\nShall I overwrite it ?",
                    "Yes", "No", false);

                // Declining ends with an error popup rather than a silent return.
                if (confirm != 1)
                {
                    PopupService.Instance.ShowError("Can't Backup Data !",
                        $"Unable to overwrite existing files at location '{BackupPath}'.\n( Operation aborted by user )");
                    return;
                }
            }

            string displayFy = FormatFyForMessage(fyLabel);
            int okCancel = PopupService.Instance.ShowMessageWithResultSync(
                MessageBoxType.Information, "Start Backup ?",
                $"Proceeding for the backup of the company, {BusyCompanyName} {displayFy},  at location '{BackupPath}'.",
                "OK", "Cancel", false);

            if (okCancel != 1) return;

            // From here the form is locked and the back button refuses to close; the finally block
            // restores both whatever BackupDatabase does.
            IsBusy = true;
            IsFormEnabled = false;
            StatusMessage = "Starting backup...";

            // Progress<T> captures the UI synchronization context when created here, so reports
            // from the worker thread update StatusMessage on the UI thread.
            var progress = new Progress<string>(msg => StatusMessage = msg);

            try
            {
                var svc = new BackupRestoreService();
                string compNameForDisk1 = BusyCompanyName ?? "";
                // Passed only in the remote SQL Server case, where DoBackup has already validated
                // and saved the folder.
                string? sharedForBackup = IsSharedFolderVisible ? SharedFolder : null;
                await System.Threading.Tasks.Task.Run(() =>
                    svc.BackupDatabase(BackupPath, compCode, fyLabel, progress, compNameForDisk1, sharedForBackup));

                int again = PopupService.Instance.ShowMessageWithResultSync(
                    MessageBoxType.Information, "Backup Successful !",
                    $"Successfully backed up the data for the company '{BusyCompanyName} {FormatFyForMessage(fyLabel)}' at location '{BackupPath}'. Do you wish to make another ?",
                    "Yes", "No", false);

                // Answering Yes keeps the screen open for another backup.
                if (again != 1)
                    RequestClose?.Invoke(this, System.EventArgs.Empty);
            }
            catch (System.Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Backup failed:\n{ex.Message}");
            }
            finally
            {
                IsBusy = false;
                IsFormEnabled = true;
                StatusMessage = "";
            }
        }
        #endregion
    }
}
