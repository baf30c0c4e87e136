/*
 * Drives a screen where the user picks SQL Server or Access as the storage type, enters connection
 * details or reads them from a file, and generates or applies the matching security or data-path
 * file. The constructor loads stored credentials and the saved edition, applies the license and
 * any active session override, and only then lets type switches reload the paths registered for
 * each type. Saving validates the form and snapshots the current comp-info storage target and data
 * folder. It then writes permanent settings, a session-only override or a read file's contents,
 * and passes both the old and new targets to the migrator. Property setters raise change
 * notifications through Set, and several setters cascade into visibility, label and mode updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Heimdall.Licensing;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.DatabaseInitializer;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels {
    public class DataManagementViewModel : System.ComponentModel.INotifyPropertyChanged {

        #region Constants
        /// <summary>
        /// These display strings double as type identifiers: isAccess compares _selectedType
        /// against TYPE_ACCESS, so editing either text changes both what the type list shows and
        /// which branch every type check takes.
        /// </summary>
        private const string TYPE_MSSQL = "Microsoft SQL";
        private const string TYPE_ACCESS = "Microsoft Access";
        #endregion

        #region Private Fields
        /// <summary>
        /// Starts on SQL Server, which matches the initial visibility flags below; the constructor
        /// replaces it from the stored edition before the form is used.
        /// </summary>
        private string _selectedType = TYPE_MSSQL;
        /// <summary>
        /// Guards the initial load against SelectedType setter side effects (label updates and live reload).
        /// Cleared at the end of the constructor.
        /// </summary>
        private bool _suppressReloadOnTypeChange = true;
        private string _serverName = "";
        /// <summary>
        /// Default user only until the constructor overwrites it with the stored SQL credentials.
        /// </summary>
        private string _userId = "sa";
        private string _password = "";
        private string _location = "";
        private bool _generateSecurityFile = true;
        private string _companies = "";
        private string _fileName = "";
        private bool _isSessionOnly = false;
        /// <summary>
        /// Path of the file to read in read-from-file mode, kept apart from _fileName, which is the
        /// output path for Generate.
        /// </summary>
        private string _securityfile = "";
        /// <summary>Originally registered security file path, preserved so "Current Session Only" doesn't overwrite it.</summary>
        private string _originalSecurityFilePath = "";
        /// <summary>
        /// Chooses the generated file's password mode: true gives mode 1 and prompts for a
        /// password, false gives mode 0.
        /// </summary>
        private bool _passwordRequired = false;
        private bool _isSqlFieldsVisible = true;
        /// <summary>
        /// This flag and the next one are kept mutually exclusive by their setters when either is
        /// set to true.
        /// </summary>
        private bool _isReadFromFileSelected = false;
        private bool _isManualModeSelected = true;
        private bool _showManualCards = true;
        private bool _showReadFromFileCard = false;
        private bool _isLocationVisible = false;
        /// <summary>
        /// Set to true only by a successful read; onSave clears it before reading and stops when it
        /// is still false afterwards.
        /// </summary>
        private bool _fileReadApplied = false;
        private DbConfigSetter dbConfigSetter;
        #endregion

        #region Constructor
        public DataManagementViewModel () {
            dbConfigSetter = new DbConfigSetter();
            dbConfigSetter.loadCommonRepOnly();

            // Commands are wired before any property is assigned, so bindings find them as soon as
            // the object exists.
            SaveCommand = new RelayCommand(onSave);
            GenerateCommand = new RelayCommand(onGenerate);
            browseFolderCommand = new RelayCommand(onBrowseFolder);
            browseFileCommand = new RelayCommand(onBrowseFileName);
            browseSecurityFileCommand = new RelayCommand(onBrowseSecurityFile);
            ReadFromFileOkCommand = new RelayCommand(onReadFromFileOk);
            BackupCommand = new RelayCommand(onBackup);
            RestoreCommand = new RelayCommand(onRestore);

            // Loaded once and handed to loadTypeSpecificPaths later, so the SQL path does not read
            // the credentials a second time during construction.
            SqlDTO sqlDTO = FileReader.getSqlCredentials();
            ServerName = sqlDTO.serverName;
            UserId = sqlDTO.sqlUserName;
            Password = sqlDTO.sqlPassword;
            // Location is filled whatever the type, so switching to Access later shows the stored
            // folder.
            Location = CommonFnc.getAccessDataPath();

            // readModelFromRegistry prefers an active session edition; any value other than "ec",
            // including an empty one from a missing key, selects Access. Reloads are still
            // suppressed, so this only updates labels and visibility. When the value stays SQL,
            // Set reports no change and nothing is raised, which is fine because the initial flags
            // already match SQL.
            if (readModelFromRegistry() == "ec") {
                SelectedType = TYPE_MSSQL;
            } else {
                SelectedType = TYPE_ACCESS;
            }

            // Hide Microsoft SQL option if not supported by license
            if (!(GlobalVars.LicenseInfo?.SqlSupport ?? true)) {
                TypeOptions.Remove(TYPE_MSSQL);
                if (SelectedType == TYPE_MSSQL)
                    SelectedType = TYPE_ACCESS;
            }

            // Reopening the screen while an override is still active shows the session box ticked,
            // so a further save keeps working on the session rather than on stored settings.
            if (SessionOverride.IsActive) {
                IsSessionOnly = true;
            }

            // Runs after the type is final so it reads the paths for the right type. The explicit
            // updateModeVisibility covers the case where the mode setters see no change and raise
            // nothing.
            loadTypeSpecificPaths(sqlDTO);
            updateModeVisibility();

            // From here on, switching type is user-driven → reload the paths registered for that type.
            _suppressReloadOnTypeChange = false;
        }
        #endregion

        #region Multi-Type Helpers
        /// <summary>
        /// Keeps the secondary form (security file name, security file header) in sync with the
        /// selected data type so that each type always shows its own registered path.
        /// </summary>
        private void loadTypeSpecificPaths (SqlDTO preloadedSqlDTO = null) {
            // Both values come from the selected type's stored settings: the data-path info for
            // Access, the SQL credentials for SQL Server.
            string secPath;
            int mode;

            if (isAccess) {
                DataPathDTO dpDTO = CommonFnc.getDataPathInfoDirect();
                secPath = dpDTO.securityFilePath ?? "";
                mode = dpDTO.mode;
            } else {
                // The preloaded credentials are used only during construction; on later
                // user-driven switches the argument is null, so the credentials are read again.
                SqlDTO sqlDTO = preloadedSqlDTO ?? FileReader.getSqlCredentials();
                secPath = sqlDTO.securityFilePath ?? "";
                mode = sqlDTO.mode;
            }

            // The registered path is kept separately so a manual SQL save writes it back unchanged
            // even after the user browses to another file.
            _originalSecurityFilePath = secPath;
            SecurityFile = secPath;

            // A stored mode of 2 selects read-from-file; any other value, including 0 when nothing
            // was saved, selects manual mode. Setting either flag true clears the other through
            // its setter.
            if (mode == 2) {
                IsReadFromFileSelected = true;
            } else {
                IsManualModeSelected = true;
            }

            // FileName prefers the path saved after the last successful Generate for this type,
            // since each type has its own registry subkey. A blank or missing value falls back to
            // the derived default.
            string savedFromReg = readSecurityFilePathFromRegistry();
            FileName = string.IsNullOrWhiteSpace(savedFromReg)
                ? getDefaultSecurityFilePath()
                : savedFromReg;
        }

        /// <summary>
        /// Derives the suggested security file path from the detected Busy installation path.
        /// Default: &lt;Busy path&gt;\System\SecurityFile\&lt;UserId&gt;\Busy2LS.dll
        /// For Access: &lt;Busy path&gt;\System\DataPathFile\Busy2LS.dll
        /// Falls back to empty string when the Busy path cannot be detected.
        /// </summary>
        private string getDefaultSecurityFilePath () {
            // An undetected installation path makes the default an empty string, which leaves
            // FileName blank until the user browses.
            string busyPath = BusyObj.detectBusyPath();
            if (string.IsNullOrWhiteSpace(busyPath))
                return "";

            string baseDir;
            // Example: with an installation path of C:\App and UserId "sa", SQL gives
            // C:\App\System\SecurityFile\sa\Busy2LS.dll and Access gives
            // C:\App\System\DataPathFile\Busy2LS.dll.
            if (isAccess) {
                baseDir = Path.Combine(busyPath, "System", "DataPathFile");
            } else {
                baseDir = Path.Combine(busyPath, "System", "SecurityFile");
                // With a blank UserId the file sits directly under the SecurityFile folder,
                // without a per-user subfolder.
                if (!string.IsNullOrWhiteSpace(UserId))
                    baseDir = Path.Combine(baseDir, UserId);
            }

            return Path.Combine(baseDir, "Busy2LS.dll");
        }
        #endregion

        #region Save Command for Connection 
        private void onSave (object obj) {
            // Validation runs for every mode, so a read-from-file save also needs working SQL
            // credentials or an existing, writable data folder in the form. validateData shows its
            // own error popups.
            if (!validateData())
                return;

            // Capture the CURRENT comp-info storage target BEFORE any of the write paths below
            // mutate the registry / connection strings. After onSave finishes, the resolver
            // would otherwise read the NEW target and the migrator would no-op (source == target).
            var (sourceBackend, sourceConnStr) = Services.CompInfoConnectionResolver.Resolve();

            // Snapshot the data folder BEFORE the write paths below, which can rewrite
            // GlobalVars.dataPath. Passed to the migrator to detect a path switch.
            string oldDataPath = GlobalVars.dataPath ?? string.Empty;

            // SQL branches always use edition "ec" and Access branches "em"; the edition reaches
            // the registry only when the save is not session-only.
            string edition;
            if (!isAccess) {
                // readAndApplySecurityFile persists the file's credentials with mode 2 and the
                // chosen path, and shows its own success or error popup.
                if (IsReadFromFileSelected) {
                    edition = "ec";
                    // In read-from-file mode the save stops here when reading fails, because the
                    // reader has already shown its error and nothing was applied.
                    _fileReadApplied = false;
                    readAndApplySecurityFile();
                    if (!_fileReadApplied)
                        return;
                } else if (IsSessionOnly) {
                    // The originals are captured only on the first activation, so a second session
                    // save does not replace them with values from the first session.
                    if (!SessionOverride.IsActive) {
                        SessionOverride.OriginalEdition = readModelFromRegistryDirect();
                        SessionOverride.OriginalSqlCredentials = Controller.Helpers.FileReader.getSqlCredentialsDirect();
                        SessionOverride.OriginalAccessDataPath = CommonFnc.getAccessDataPathDirect();
                    }
                    edition = "ec";
                    // The session DTO leaves mode and the security file path at their defaults,
                    // and nothing is written to the credential store.
                    SqlDTO sqlDTO = new SqlDTO ();
                    sqlDTO.serverName = ServerName;
                    sqlDTO.sqlUserName = UserId;
                    sqlDTO.sqlPassword = Password;
                    SessionOverride.IsActive = true;
                    SessionOverride.SqlCredentials = sqlDTO;
                    SessionOverride.Edition = edition;
                    // Clearing the Access path means an earlier Access session override cannot
                    // linger beside the SQL one.
                    SessionOverride.AccessDataPath = null;
                } else {
                    // A permanent save ends any session override before it writes, so later reads
                    // see the stored values again.
                    SessionOverride.Clear();
                    SqlDTO sqlDTO = new SqlDTO ();
                    edition = "ec";
                    sqlDTO.serverName = ServerName;
                    sqlDTO.sqlUserName = UserId;
                    sqlDTO.sqlPassword = Password;
                    // Mode 1 marks manual entry, so the next load selects manual mode while the
                    // registered security file path is kept.
                    sqlDTO.mode = 1;
                    sqlDTO.securityFilePath = _originalSecurityFilePath;
                    Controller.Helpers.FileReader.setSqlCredentials(sqlDTO);
                    GlobalVars.securityFileBlocked = false;
                }
                // Every branch that reaches here sets the product model, session-only saves
                // included.
                GlobalVars.productModel = "EC";
            } else {
                if (IsReadFromFileSelected) {
                    edition = "em";
                    _fileReadApplied = false;
                    readAndApplyDataPathFile();
                    if (!_fileReadApplied)
                        return;
                } else if (IsSessionOnly) {
                    if (!SessionOverride.IsActive) {
                        SessionOverride.OriginalEdition = readModelFromRegistryDirect();
                        SessionOverride.OriginalSqlCredentials = Controller.Helpers.FileReader.getSqlCredentialsDirect();
                        SessionOverride.OriginalAccessDataPath = CommonFnc.getAccessDataPathDirect();
                    }
                    edition = "em";
                    SessionOverride.IsActive = true;
                    // The session keeps Location exactly as entered, while the permanent branch
                    // below turns null into an empty string.
                    SessionOverride.AccessDataPath = Location;
                    SessionOverride.Edition = edition;
                    SessionOverride.SqlCredentials = null;
                } else {
                    SessionOverride.Clear();
                    edition = "em";
                    DataPathDTO dpDTO = new DataPathDTO ();
                    dpDTO.dataPath = Location ?? "";
                    dpDTO.mode = 1;
                    // A manual Access save clears the stored data-path file path, unlike the SQL
                    // branch, which keeps the original path.
                    dpDTO.securityFilePath = "";
                    CommonFnc.setDataPathInfo(dpDTO);
                    // Updating GlobalVars.dataPath here matters because the migration target below
                    // is built from it.
                    GlobalVars.dataPath = dpDTO.dataPath;
                    GlobalVars.securityFileBlocked = false;
                }
                GlobalVars.productModel = "EM";
            }

            // Session-only saves leave the stored edition and the provider untouched, so the next
            // start uses the persisted type. The read-from-file branch runs first, so with the
            // session box also ticked it skips this block too.
            if (!IsSessionOnly) {
                writeModelToRegistry(edition);
                // Provider 1 stands for Access and 2 for SQL Server, matching the branch that just
                // ran.
                GlobalVars.provider = isAccess ? 1 : 2;
            }

            // Move the comp-info row to the newly persisted storage target.
            if (!IsSessionOnly) {
                CompInfoBackend targetBackend;
                string targetConnStr;
                if (isAccess) {
                    targetBackend = CompInfoBackend.Access;
                    // For Access the target is built from GlobalVars.dataPath, which both the
                    // manual and the read-file branches have just set.
                    targetConnStr = Services.CompInfoConnectionResolver.BuildJetConnectionStringFor(GlobalVars.dataPath ?? string.Empty);
                } else {
                    targetBackend = CompInfoBackend.SqlServer;
                    // The target credentials are read back from the store after the write, so in
                    // read-from-file mode they are the file's values, not the form fields.
                    var targetSql = Controller.Helpers.FileReader.getSqlCredentialsDirect();
                    targetConnStr = Services.CompInfoConnectionResolver.BuildSqlConnectionStringFor(
                        targetSql?.serverName ?? "",
                        targetSql?.sqlUserName ?? "",
                        targetSql?.sqlPassword ?? "");
                }
                var baseDir = AppDomain.CurrentDomain.BaseDirectory;
                // The source values are the snapshots taken before any writes, paired with the
                // target just persisted.
                Services.CompInfoDataPathMigrator.HandleConfigChange(
                    baseDir, sourceBackend, sourceConnStr, oldDataPath, targetBackend, targetConnStr);
            }

            // The file readers already showed their own success message, so only the manual and
            // session paths announce the save here.
            if (!IsReadFromFileSelected) {
                string msg = IsSessionOnly
                    ? "Connection details saved for current session only."
                    : "Connection details saved.";
                PopupService.Instance.ShowSuccess("Success !", msg);
            }

        }
        #endregion

        #region Validation
        /// <summary>
        /// Each check runs only while isValid is still true, so just the first failure is shown.
        /// For example, a blank Location gives one popup and Directory.Exists is never called.
        /// </summary>
        private bool validateData () {
            bool isValid = true;
            string message = null;

            if (isAccess) {
                if (CommonFnc.blankStr(Location)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "Data folder path is blank.");
                }

                if (isValid && !Directory.Exists(Location)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "Selected data folder is not valid.");
                }

                if (isValid && !hasFullAccess(Location)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "You don't have Full Access on the specified directory.");
                }
            } else {
                if (CommonFnc.blankStr(_serverName)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "SQL Server Name is blank.");
                }

                if (isValid && CommonFnc.blankStr(_userId)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "SQL User Name is blank.");
                }

                if (isValid && CommonFnc.blankStr(_password)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", "SQL Password is blank.");
                }

                // Tests the credentials by connecting to the master database; the service fills
                // message with the text shown on failure.
                if (isValid && !new CommonServices().ValidateSqlCredentials(_serverName, "master", _userId, _password, ref message)) {
                    isValid = false;
                    PopupService.Instance.ShowError("Validation Error!", message);
                }
            }

            return isValid;
        }

        /// <summary>
        /// Proves write and delete rights by creating and then removing a uniquely named temp file.
        /// Any exception in either step returns false, and the GUID in the name avoids clashing
        /// with existing files.
        /// </summary>
        private bool hasFullAccess (string path) {
            try {
                string testFile = Path.Combine(path, "_access_test_" + Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(testFile, "test");
                File.Delete(testFile);
                return true;
            }
            catch {
                return false;
            }
        }
        #endregion

        #region Generate Command for Security Files
        private void onGenerate (object obj) {
            // Access runs the full folder checks, while SQL only requires a server name here; the
            // SQL credentials are not tested before they go into the file.
            if (isAccess && !validateData())
                return;

            if (!isAccess && string.IsNullOrWhiteSpace(ServerName)) {
                PopupService.Instance.ShowError("Validation Error", "Server Name cannot be blank.");
                return;
            }

            if (string.IsNullOrWhiteSpace(FileName)) {
                PopupService.Instance.ShowError("Validation Error", "File Name cannot be blank.");
                return;
            }

            // The company list is optional and is checked only when something was entered.
            if (!string.IsNullOrWhiteSpace(Companies) && !SecurityFileHelper.validateCompanyCodes(Companies, out string companyError)) {
                PopupService.Instance.ShowError("Validation Error", companyError);
                return;
            }

            if (!SecurityFileHelper.validateFilePath(FileName, out string pathError)) {
                PopupService.Instance.ShowError("Validation Error", pathError);
                return;
            }

            // The extension check ignores case, so "busy2ls.DLL" passes while a name without an
            // extension fails.
            if (!string.Equals(System.IO.Path.GetExtension(FileName), ".dll", System.StringComparison.OrdinalIgnoreCase)) {
                PopupService.Instance.ShowError("Validation Error", "Please provide a valid file with a .dll extension (e.g., Busy2LS.dll).");
                return;
            }

            if (System.IO.File.Exists(FileName)) {
                // Any result other than 1 (the Yes choice) cancels without touching the existing
                // file.
                int overwriteChoice = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Confirm Overwrite", "Security File already exists. Do you want to overwrite?", "Yes", "No", false);
                if (overwriteChoice != 1) {
                    return;
                }
            }

            int mode = PasswordRequired ? 1 : 0;
            string password = "";
            if (PasswordRequired) {
                password = PopupService.Instance.ShowPasswordInputSync("Security File Password", "Enter password for Security File:");
                // An empty or null password aborts, so a protected file is never written without
                // one.
                if (string.IsNullOrEmpty(password)) {
                    PopupService.Instance.ShowError("Error", "Password cannot be blank.");
                    return;
                }
            }

            string directoryPath = Path.GetDirectoryName(FileName);
            // A bare file name has no directory part, so no folder prompt appears and the file is
            // written relative to the current directory.
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath)) {
                int createDirectoryChoice = PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, "Folder does not exist", $"The folder \"{directoryPath}\" does not exist. Do you want to create it?", "Yes", "No", false);
                if (createDirectoryChoice != 1) {
                    return;
                }

                Directory.CreateDirectory(directoryPath);
            }

            bool result;
            string errorMessage;

            if (isAccess) {
                result = SecurityFileHelper.generateDataPathFile(FileName, Location, Companies, mode, password, out errorMessage);
            } else {
                // The form's SQL credentials and the fixed provider string "MSSQL" go into the
                // file; the file's own password is the one just prompted for, if any.
                result = SecurityFileHelper.generateSecurityFile(FileName, "MSSQL", ServerName, UserId, Password, Companies, mode, password, out errorMessage);
            }

            // The path is remembered under the current type's subkey only after a successful
            // write, so a failed attempt keeps the previous default.
            if (result) {
                // Save to registry so it can be auto-loaded next time
                saveSecurityFilePathToRegistry(FileName);
                PopupService.Instance.ShowSuccess("Success !", "Security File generated successfully.");
            } else {
                PopupService.Instance.ShowError("Error", errorMessage);
            }
        }
        #endregion

        #region Backup/Restore Command
        private void onBackup (object obj) {
            // Navigation is refused while another exclusive operation is running.
            if (TopBarViewModel.exclusiveOperationInProgress()) return;

            NavigationService.Instance.NavigateTo(new frmBackupMaster());
        }

        private void onRestore (object obj) {
            if (TopBarViewModel.exclusiveOperationInProgress()) return;

            NavigationService.Instance.NavigateTo(new frmRestore());
        }
        #endregion

        #region Browse Commands 
        private void onBrowseFolder (object sender) {
            // The folder dialog starts at the current Location when there is one, and changes
            // Location only when the user confirms with OK.
            using (var folderDialog = new FolderBrowserDialog()) {
                folderDialog.Description = "Select data folder";
                if (!CommonFnc.blankStr(Location)) {
                    folderDialog.SelectedPath = Location;
                }
                folderDialog.ShowNewFolderButton = true;
                if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    Location = folderDialog.SelectedPath;
                }
            }
        }

        private void onBrowseFileName (object sender) {
            string initialDirectory = "";
            string initialFileName = "Busy2LS.dll";
            if (!string.IsNullOrWhiteSpace(FileName)) {
                string currentPath = Path.GetDirectoryName(FileName);
                // Walks up the parent folders until one exists. For example, C:\A\B\f.dll with
                // only C:\A present starts the dialog in C:\A; when no level exists the loop ends
                // on null and the initial directory stays empty.
                while (!string.IsNullOrWhiteSpace(currentPath) && !Directory.Exists(currentPath)) {
                    currentPath = Path.GetDirectoryName(currentPath);
                }

                if (!string.IsNullOrWhiteSpace(currentPath)) {
                    initialDirectory = currentPath;
                }

                string currentFileName = Path.GetFileName(FileName);
                if (!string.IsNullOrWhiteSpace(currentFileName)) {
                    initialFileName = currentFileName;
                }
            }

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog {
                Filter = "Security Files (*.dll)|*.dll|All Files (*.*)|*.*",
                Title = "Select Security File Location",
                DefaultExt = ".dll",
                FileName = initialFileName,
                InitialDirectory = initialDirectory
            };

            // The dialog returns a nullable bool, so comparing with true treats both cancel and
            // null as no choice.
            if (saveFileDialog.ShowDialog() == true) {
                FileName = saveFileDialog.FileName;
            }
        }

        private void onBrowseSecurityFile (object sender) {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog {
                Filter = "Security Files (*.dll)|*.dll|All Files (*.*)|*.*",
                Title = "Select Security File"
            };

            if (openFileDialog.ShowDialog() == true) {
                // Only the path is stored here; the file is read when OK or Save is pressed.
                SecurityFile = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// OK reads and applies the file at once, persisting its settings. Unlike Save, it writes
        /// no edition and runs no migration.
        /// </summary>
        private void onReadFromFileOk (object obj) {
            if (isAccess) {
                readAndApplyDataPathFile();
            } else {
                readAndApplySecurityFile();
            }
        }

        private void readAndApplyDataPathFile () {
            if (string.IsNullOrWhiteSpace(SecurityFile)) {
                PopupService.Instance.ShowError("Error", "Please select a data path file.");
                return;
            }

            if (!File.Exists(SecurityFile)) {
                PopupService.Instance.ShowError("Error", $"Data path file not found: {SecurityFile}");
                return;
            }

            // Password mode 1 means the file is protected and needs a prompt; otherwise the
            // single-space placeholder is passed to the reader as it is.
            int mode = SecurityFileHelper.getPasswordMode(SecurityFile);
            string password = " ";

            if (mode == 1) {
                password = PopupService.Instance.ShowPasswordInputSync("Data Path File Password", "This Data Path File is password protected.\nEnter password:");
                if (string.IsNullOrEmpty(password)) {
                    PopupService.Instance.ShowError("Error", "Password is required to read this file.");
                    return;
                }
            }

            if (SecurityFileHelper.readDataPathFile(SecurityFile, password, out string dataFolder, out string compCode, out int fileMode, out string errorMessage)) {
                string normalizedDataFolder = dataFolder ?? "";
                // Adds a trailing backslash, so "D:\Data" becomes "D:\Data\"; an empty result
                // stays empty.
                if (!string.IsNullOrWhiteSpace(normalizedDataFolder) && !normalizedDataFolder.EndsWith("\\")) {
                    normalizedDataFolder += "\\";
                }

                // Stored with mode 2 and the file's path, so the next load opens in read-from-file
                // mode showing this file.
                CommonFnc.setDataPathInfo(new DataPathDTO {
                    dataPath = normalizedDataFolder,
                    mode = 2,
                    securityFilePath = SecurityFile
                });

                // Sync to GlobalVars
                string providedCodes = compCode ?? "";
                // Drops the first two characters, so "XY101" becomes "101"; a string shorter than
                // two characters is kept whole.
                if (providedCodes.Length >= 2) {
                    providedCodes = providedCodes.Substring(2);
                }
                GlobalVars.dataPath = normalizedDataFolder;
                GlobalVars.dataPathCompCodeStr = providedCodes;
                GlobalVars.securityFileBlocked = false;
                // The file just applied becomes the registered path that later loads and saves
                // start from.
                _originalSecurityFilePath = SecurityFile ?? "";
                _fileReadApplied = true;

                PopupService.Instance.ShowSuccess("Success !", "Data Path File read successfully. Restart Application to take effect.");
            } else {
                PopupService.Instance.ShowError("Error Reading Data Path File !", errorMessage);
            }
        }

        private void readAndApplySecurityFile () {
            if (string.IsNullOrWhiteSpace(SecurityFile)) {
                PopupService.Instance.ShowError("Error", "Please select a security file.");
                return;
            }

            if (!File.Exists(SecurityFile)) {
                PopupService.Instance.ShowError("Error", $"Security file not found: {SecurityFile}");
                return;
            }

            int mode = SecurityFileHelper.getPasswordMode(SecurityFile);
            string password = " ";

            if (mode == 1) {
                password = PopupService.Instance.ShowPasswordInputSync("Security File Password", "This Security File is password protected.\nEnter password:");
                if (string.IsNullOrEmpty(password)) {
                    PopupService.Instance.ShowError("Error", "Password is required to read this file.");
                    return;
                }
            }

            // On success the file's server, user and password replace the stored credentials with
            // mode 2. Its company string goes to GlobalVars unchanged, without the trimming the
            // data-path reader applies.
            if (SecurityFileHelper.readSecurityFile(SecurityFile, password, out string dbNameOut, out string serverNameOut, out string userIdOut, out string plainPass, out string compCode, out int fileMode, out string errorMessage)) {
                Controller.Helpers.FileReader.setSqlCredentials(new SqlDTO {
                    serverName = serverNameOut,
                    sqlUserName = userIdOut,
                    sqlPassword = plainPass,
                    mode = 2,
                    securityFilePath = SecurityFile
                });

                // Sync to GlobalVars
                GlobalVars.securityCompCodeStr = compCode ?? "";
                GlobalVars.securityFileBlocked = false;
                _originalSecurityFilePath = SecurityFile ?? "";
                _fileReadApplied = true;

                PopupService.Instance.ShowSuccess("Success !", "Security File read successfully. Restart Application to take effect.");
            } else {
                PopupService.Instance.ShowError("Error", errorMessage);
            }
        }

        private string getRegistrySecuritySubkey () {
            // Each type uses its own subkey, so SQL and Access remember separate generated file
            // paths.
            string subkey = (isAccess ? "SecurityFileDP" : "SecurityFile");
            return "Software\\VB and VBA Program Settings\\SyteRia\\" + subkey;
        }

        private void saveSecurityFilePathToRegistry (string filePath) {
            // CreateSubKey opens the key or creates it when missing; the null check skips the
            // write when it returns nothing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(getRegistrySecuritySubkey())) {
                if (key != null) {
                    key.SetValue("FilePath", filePath ?? "", RegistryValueKind.String);
                }
            }
        }

        private string readSecurityFilePathFromRegistry () {
            // A missing key yields null, and the null-conditional chain turns that into an empty
            // string.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(getRegistrySecuritySubkey())) {
                object value = key?.GetValue("FilePath", "");
                return value?.ToString() ?? "";
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Exactly one of the two card groups is shown: read-from-file when that flag is set,
        /// manual cards otherwise, including when both flags are false.
        /// </summary>
        private void updateModeVisibility () {
            if (IsReadFromFileSelected) {
                ShowManualCards = false;
                ShowReadFromFileCard = true;
            } else {
                // Manual Mode and Default
                ShowManualCards = true;
                ShowReadFromFileCard = false;
            }
        }

        /// <summary>
        /// Throws when the key cannot be opened or created, and onSave does not catch it, so the
        /// exception reaches whatever invoked the command.
        /// </summary>
        public void writeModelToRegistry (string edition) {
            string registryPath = "Software\\VB and VBA Program Settings\\SyteRia\\RegKey";
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath)) {
                if (key == null) throw new Exception("Unable to create or open registry key.");
                key.SetValue("Edition", edition ?? "", RegistryValueKind.String);
            }
        }

        /// <summary>
        /// A session edition wins only while the override is active and its edition is not null;
        /// otherwise the stored value is read.
        /// </summary>
        public string readModelFromRegistry () {
            if (SessionOverride.IsActive && SessionOverride.Edition != null) {
                return SessionOverride.Edition;
            }
            return readModelFromRegistryDirect();
        }

        /// <summary>
        /// Ignores any session override, so onSave can capture the true stored edition before a
        /// session begins.
        /// </summary>
        private string readModelFromRegistryDirect () {
            string registryPath = "Software\\VB and VBA Program Settings\\SyteRia\\RegKey";
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath)) {
                object value = key?.GetValue("Edition", "");
                return value?.ToString() ?? "";
            }
        }
        #endregion

        #region Label Properties
        public string Title => "Data Management";
        public string BackupButtonText => "Backup";
        public string RestoreButtonText => "Restore";
        /// <summary>
        /// These labels follow isAccess, and the SelectedType setter raises change notifications
        /// for the four type-dependent ones.
        /// </summary>
        public string GenerateSecurityLabel => isAccess ? "Generate Data Path File" : "Generate Security File";
        public string FileNameLabel => isAccess ? "Data Path File Name" : "Security File Name";
        public string SecurityFileHeaderLabel => isAccess ? "Data Path File" : "Security File";
        public string SecurityFileHint => isAccess ? "Select data path file" : "Select security file";
        #endregion

        #region Public Properties
        public ICommand BackupCommand { get; }
        public ICommand RestoreCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand GenerateCommand { get; }
        public ICommand browseFolderCommand { get; }
        public ICommand browseFileCommand { get; }
        public ICommand browseSecurityFileCommand { get; }
        public ICommand ReadFromFileOkCommand { get; }

        public string ModeLabel { get; } = "Mode";
        public string TypeLabel { get; } = "Type";
        public string ServerNameLabel { get; } = "Server Name";
        public string UserIdLabel { get; } = "User ID";
        public string PasswordLabel { get; } = "Password";
        public string LocationLabel { get; } = "Location";
        public string SessionInfoLabel { get; } = "Above information is valid for current session only";

        public string CompaniesLabel { get; } = "Companies Allowed";
        public string PasswordRequiredLabel { get; } = "Password required";
        public string SaveButtonText { get; } = "Save";
        public string GenerateButtonText { get; } = "Generate";

        public string TypeCaption { get; } = "Enter";
        public string ServerHint { get; } = "Enter server name";
        public string UserIdHint { get; } = "Enter user ID";
        public string PasswordHint { get; } = "Enter password";
        public string LocationHint { get; } = "Enter location";
        public string CompaniesHint { get; } = "Enter companies";
        public string FileNameHint { get; } = "Enter file name";

        /// <summary>
        /// Each view model owns its own list, so removing SQL Server for the license affects only
        /// this screen's instance.
        /// </summary>
        public ObservableCollection<string> TypeOptions { get; } = new ObservableCollection<string>
        {
            TYPE_MSSQL,
            TYPE_ACCESS
        };

        public string SelectedType {
            get => _selectedType;
            set {
                // The order matters: visibility and labels update first, and the path reload runs
                // only after the constructor has cleared the suppression flag.
                if (Set(ref _selectedType, value)) {
                    UpdateTypeVisibility();
                    OnPropertyChanged(nameof(GenerateSecurityLabel));
                    OnPropertyChanged(nameof(FileNameLabel));
                    OnPropertyChanged(nameof(SecurityFileHeaderLabel));
                    OnPropertyChanged(nameof(SecurityFileHint));
                    if (!_suppressReloadOnTypeChange) {
                        loadTypeSpecificPaths();
                    }
                }
            }
        }

        public string ServerName {
            get => _serverName;
            set => Set(ref _serverName, value);
        }

        public string UserId {
            get => _userId;
            set => Set(ref _userId, value);
        }

        public string Password {
            get => _password;
            set => Set(ref _password, value);
        }

        public string Location {
            get => _location;
            set => Set(ref _location, value);
        }

        public bool IsSessionOnly {
            get => _isSessionOnly;
            // This setter has no side effects; onSave reads the flag to choose between a session
            // override and a permanent save.
            set => Set(ref _isSessionOnly, value);
        }

        public bool GenerateSecurityFile {
            get => _generateSecurityFile;
            set {
                // ShowSecurityDetails is derived from this value, so its notification is raised
                // here.
                if (Set(ref _generateSecurityFile, value)) {
                    OnPropertyChanged(nameof(ShowSecurityDetails));
                }
            }
        }

        public string Companies {
            get => _companies;
            set => Set(ref _companies, value);
        }

        public string FileName {
            get => _fileName;
            set => Set(ref _fileName, value);
        }

        public bool PasswordRequired {
            get => _passwordRequired;
            set => Set(ref _passwordRequired, value);
        }

        public string SecurityFile {
            get => _securityfile;
            set => Set(ref _securityfile, value);
        }

        public bool IsManualModeSelected {
            get => _isManualModeSelected;
            set {
                // Setting true clears read-from-file, but setting false does not select the other
                // mode, so both flags can end up false; the manual cards are then shown.
                if (Set(ref _isManualModeSelected, value)) {
                    if (value) IsReadFromFileSelected = false;
                    updateModeVisibility();
                }
            }
        }

        public bool IsReadFromFileSelected {
            get => _isReadFromFileSelected;
            set {
                // The mutual updates stop after one step because Set returns false once a field
                // already holds the new value.
                if (Set(ref _isReadFromFileSelected, value)) {
                    if (value) IsManualModeSelected = false;
                    updateModeVisibility();
                }
            }
        }

        public bool ShowManualCards {
            get => _showManualCards;
            set => Set(ref _showManualCards, value);
        }

        public bool ShowReadFromFileCard {
            get => _showReadFromFileCard;
            set => Set(ref _showReadFromFileCard, value);
        }

        public bool IsSqlFieldsVisible {
            get => _isSqlFieldsVisible;
            set => Set(ref _isSqlFieldsVisible, value);
        }

        public bool IsLocationVisible {
            get => _isLocationVisible;
            set => Set(ref _isLocationVisible, value);
        }

        /// <summary>
        /// Has no setter or field of its own; its change notification comes from the
        /// GenerateSecurityFile setter.
        /// </summary>
        public bool ShowSecurityDetails => GenerateSecurityFile;
        #endregion

        #region Type-Dependent UI
        /// <summary>
        /// Reads the field directly, so it already reflects a new type while the SelectedType
        /// setter is still running its side effects.
        /// </summary>
        private bool isAccess => _selectedType == TYPE_ACCESS;

        /// <summary>
        /// Location and the SQL fields are shown as exact opposites, one pair for each type.
        /// </summary>
        private void UpdateTypeVisibility () {
            if (isAccess) {
                IsLocationVisible = true;
                IsSqlFieldsVisible = false;
            } else {
                IsLocationVisible = false;
                IsSqlFieldsVisible = true;
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged (string propertyName) {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true and raises a notification only when the value actually changes under the
        /// default equality comparer. CallerMemberName supplies the property name, so assigning the
        /// same ServerName twice raises nothing the second time and skips every cascade that
        /// depends on the return value.
        /// </summary>
        protected bool Set<T> (ref T field, T value, [CallerMemberName] string propertyName = null) {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
