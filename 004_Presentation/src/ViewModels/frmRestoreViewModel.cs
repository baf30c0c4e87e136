/*
 * Drives a restore screen: the user picks a backup folder, the view model checks it, reads the
 * backup's metadata and asks how to restore. When the backup names a company that already exists,
 * an overwrite first checks that the company is free and that the user is authorised, which may
 * take a login popup. The restore itself then runs on a background task, reporting progress into
 * StatusMessage. IsBusy, IsFormEnabled and the shared exclusiveOperationInProgress flag are held
 * for the whole run and reset in every outcome. The last chosen folder is kept in a text file so
 * the next session starts there.
 */
using Controller.Services;
using Domain.Entities;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Brushes = System.Windows.Media.Brushes;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model bound by the restore window; it raises PropertyChanged for every settable
    /// property so bindings refresh.
    /// </summary>
    public class frmRestoreViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Events

        /// <summary>
        /// The hosting view handles these: RequestClose comes from the back button, and
        /// RequestShowLogin asks it to open the login popup, which must finish by calling
        /// OnLoginCompleted.
        /// </summary>
        public event EventHandler RequestClose;
        public event EventHandler RequestShowLogin;

        #endregion

        #region Login popup properties

        private Page _currentPopupPage;
        private bool _isPopupOpen;
        /// <summary>
        /// Deferred restore step stored while the login popup is open; it receives the name of the
        /// user who logged in and is cleared by ClosePopup.
        /// </summary>
        private Action<string> _pendingRestoreAction;

        /// <summary>
        /// Profiles of the target company, set just before RequestShowLogin so the login page can
        /// offer them.
        /// </summary>
        public List<UserProfileEntity> UserProfilesForAuth { get; private set; }

        public Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                onPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                onPropertyChanged(nameof(IsPopupOpen));
            }
        }

        /// <summary>
        /// Resets the popup and drops any pending restore, so closing the popup without a login
        /// cancels the overwrite.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            _pendingRestoreAction = null;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The top bar only needs a back button here, so starring and listing are turned off.
        /// </summary>
        public frmRestoreViewModel()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Data Restoration",
                    UsedForListing = false,

                    ShowStarButton = false,
                    StarSource = null,

                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            BrowseRestorePathCommand = new RelayCommand(_ => browseRestorePath());
            ProceedCommand = new RelayCommand(
                _ => proceedAsync(),
                _ => canProceed());

            // Starting from the saved folder means Proceed can be enabled at once when that file
            // holds a non-blank path.
            RestorePath = ReadLastBrowsePath();
        }

        #endregion

        #region Top bar

        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region Last browse path

        private static readonly string _lastBrowsePathFile =
            @"C:\SyteRia\System\LastBrowsePath.txt";

        /// <summary>
        /// A missing or unreadable file yields an empty string, which canProceed treats as no path.
        /// </summary>
        private static string ReadLastBrowsePath()
        {
            try
            {
                return System.IO.File.Exists(_lastBrowsePathFile)
                    ? System.IO.File.ReadAllText(_lastBrowsePathFile).Trim()
                    : "";
            }
            catch { return ""; }
        }

        /// <summary>
        /// Write errors are ignored; losing the remembered folder only changes where the next
        /// browse starts.
        /// </summary>
        private static void SaveLastBrowsePath(string path)
        {
            try { System.IO.File.WriteAllText(_lastBrowsePathFile, path); }
            catch { }
        }

        #endregion

        #region Back command

        private void backCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Restore path

        private string _restorePath;

        public string RestorePath
        {
            get => _restorePath;
            // InvalidateRequerySuggested makes WPF call canProceed again, so the Proceed button
            // follows the path text.
            set
            {
                _restorePath = value;
                onPropertyChanged(nameof(RestorePath));
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion

        #region Status message

        private string _statusMessage;

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                onPropertyChanged(nameof(StatusMessage));
            }
        }

        #endregion

        #region IsBusy

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            // Also re-queries commands, so Proceed is disabled while a restore runs.
            set
            {
                _isBusy = value;
                onPropertyChanged(nameof(IsBusy));
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Kept apart from IsBusy so the view can disable its inputs without a converter.
        /// </summary>
        private bool _isFormEnabled = true;

        public bool IsFormEnabled
        {
            get => _isFormEnabled;
            set
            {
                _isFormEnabled = value;
                onPropertyChanged(nameof(IsFormEnabled));
            }
        }

        #endregion

        #region Commands

        public ICommand BrowseRestorePathCommand { get; }
        public ICommand ProceedCommand { get; }

        private void browseRestorePath()
        {
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                dlg.Description = "Select Restoration Folder";
                dlg.ShowNewFolderButton = false;

                // Starts the dialog in the current path if it exists, otherwise in the remembered
                // one; a folder that no longer exists is never passed to the dialog.
                string startPath = !string.IsNullOrWhiteSpace(RestorePath) && System.IO.Directory.Exists(RestorePath)
                    ? RestorePath
                    : ReadLastBrowsePath();

                if (!string.IsNullOrWhiteSpace(startPath) && System.IO.Directory.Exists(startPath))
                {
                    dlg.SelectedPath = startPath;
                }

                // Only a confirmed choice updates RestorePath and the remembered folder;
                // cancelling leaves both unchanged.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    RestorePath = dlg.SelectedPath;
                    SaveLastBrowsePath(RestorePath);
                }
            }
        }

        /// <summary>
        /// Only checks that the path is not blank; proceedAsync checks that it exists and holds a
        /// backup.
        /// </summary>
        private bool canProceed()
        {
            return !IsBusy && !string.IsNullOrWhiteSpace(RestorePath);
        }

        /// <summary>
        /// Backup file names accepted in the chosen folder; the second list is used when provider
        /// is 2.
        /// </summary>
        private static readonly string[] _accessArchiveNames = { "DATA.BKP", "DATA.ZIP", "DATA", "DATA.BKP.zip" };
        private static readonly string[] _sqlArchiveNames    = { "DATACS.BKP", "DATACS.ZIP", "DATACS", "DATACS.BKP.zip" };

        /// <summary>
        /// Runs as an async void command handler, so it does its own validation and shows its own
        /// popups instead of throwing. It ends early on any validation failure, a declined prompt,
        /// a busy company or a failed permission lookup.
        /// </summary>
        private async void proceedAsync()
        {
            if (string.IsNullOrWhiteSpace(RestorePath))
            {
                PopupService.Instance.ShowWarning("Validation", "Please select a path for restoration.");
                return;
            }

            if (!System.IO.Directory.Exists(RestorePath))
            {
                PopupService.Instance.ShowWarning("Path Not Found",
                    $"The specified path does not exist:\n\n{RestorePath}\n\nPlease select a valid backup folder.");
                return;
            }

            var candidates = Controller.Constants.GlobalVars.provider == 2 ? _sqlArchiveNames : _accessArchiveNames;
            // The folder passes if any one candidate exists; the warning names only the first two
            // of them.
            if (!candidates.Any(n => System.IO.File.Exists(System.IO.Path.Combine(RestorePath, n))))
            {
                string expected = string.Join(", ", candidates.Take(2));
                PopupService.Instance.ShowWarning("Backup Not Found",
                    $"No backup file was found in the selected folder.\n\nExpected one of: {expected}\n\nPlease select the correct backup folder.");
                return;
            }

            var backupService = new BackupRestoreService();

            // Metadata may be null; the prompt then falls back to a generic overwrite warning and
            // no company match is tried.
            var metadata = backupService.ReadBackupMetadata(RestorePath);

            string title   = "Confirm Restore";
            string message;
            bool companyExists = false;
            string existingCompCode = null;

            if (metadata is not null)
            {
                string rawName = !string.IsNullOrWhiteSpace(metadata.CompanyName)  ? metadata.CompanyName.Trim() : "";
                // A blank or "0" financial year shows as "All F.Y.". For example, name " X " with
                // year "0" gives company text "X, All F.Y.", while a blank name leaves only the
                // year text.
                string rawFY   = !string.IsNullOrWhiteSpace(metadata.FinYear) && metadata.FinYear != "0"  ? metadata.FinYear.Trim() : "All F.Y.";
                string company = !string.IsNullOrWhiteSpace(rawName) ? $"{rawName}, {rawFY}" : rawFY;
                string backupDate = !string.IsNullOrWhiteSpace(metadata.BackupDate) ? $" taken on {metadata.BackupDate}" : "";

                // The lookup for an existing company runs only when the backup carries a name, and
                // any exception leaves companyExists false, so the restore is treated as new.
                if (!string.IsNullOrWhiteSpace(rawName))
                {
                    try
                    {
                        var companyService   = new CompanyService();
                        var existingCompanies = companyService.getCompanyList(
                            Controller.Constants.GlobalVars.dataPath, true);

                        // Names match trimmed and case-insensitively; with "All F.Y." any year
                        // matches, otherwise the company's year string must contain the backup's
                        // untrimmed FinYear.
                        var match = existingCompanies.FirstOrDefault(c =>
                            string.Equals(c.Name?.Trim(), rawName, StringComparison.OrdinalIgnoreCase)
                            && (rawFY == "All F.Y." || (!string.IsNullOrWhiteSpace(c.CompFYStr) && c.CompFYStr.Contains(metadata.FinYear))));

                        if (match is not null)
                        {
                            companyExists = true;
                            existingCompCode = match.Code;
                        }
                    }
                    catch { }
                }

                if (companyExists)
                    message = $"Data of company '{company}' already exists.\nShall I overwrite it?";
                else
                    message = $"Backup for the company '({company})'{backupDate} is found at the location '{RestorePath}'.\nDo you want to restore it?";
            }
            else
            {
                message = "This will overwrite current data with the selected backup.\nAre you sure you want to proceed?";
            }

            // The three answers mean different things depending on whether the company exists, as
            // decoded below.
            var restoreResult = PopupService.Instance.AskYesNoCancel(message, title);

            bool changeName = false;
            string overwriteCompCode = null;

            // For an existing company, No aborts, Cancel sets changeName for RestoreDatabase, and
            // Yes targets the matched company code for overwrite. For a new company anything but
            // Yes aborts.
            if (companyExists)
            {
                if (restoreResult == NewDialogResult.No) return;

                if (restoreResult == NewDialogResult.Cancel)
                {
                    changeName = true;
                }
                else
                {
                    overwriteCompCode = existingCompCode;
                }
            }
            else
            {
                if (restoreResult != NewDialogResult.Yes) return;
            }

            if (!string.IsNullOrWhiteSpace(overwriteCompCode))
            {
                // With provider 2, overwriting stops if userExistsInCompany reports a user for
                // that company code.
                if (Controller.Constants.GlobalVars.provider == 2 &&
                    new CompanyService().userExistsInCompany(existingCompCode))
                {
                    PopupService.Instance.ShowError(" Can't Restore !",
                        "Some other user is working in this company. Can't proceed for company restore.");
                    return;
                }
                List<Domain.Entities.UserProfileEntity> profiles;
                System.Collections.Generic.Dictionary<int, bool> allowOverwriteMap;
                try
                {
                    // Item1 holds the company's user profiles and Item2 maps user ids to their
                    // overwrite permission; a failed lookup stops the restore instead of going on
                    // unchecked.
                    var pair = backupService.getUsersForRestoreOverwriteAuth(overwriteCompCode);
                    profiles = pair.Item1;
                    allowOverwriteMap = pair.Item2;
                }
                catch (Exception)
                {
                    PopupService.Instance.ShowError("Can't Overwrite Data !", "Unable to verify user permissions for the target company.");
                    return;
                }

                // Without profiles no login is asked and the overwrite runs directly.
                if (profiles is not null && profiles.Count > 0)
                {
                    UserProfilesForAuth = profiles;
                    // The closure keeps changeName, the company code, metadata and the service so
                    // the restore can resume after the login; the result is discarded because
                    // OnLoginCompleted is synchronous.
                    _pendingRestoreAction = authUser =>
                    {
                        if (!authorizeOverwrite(authUser, profiles, allowOverwriteMap)) return;
                        _ = runRestoreAsync(changeName, overwriteCompCode, metadata, backupService);
                    };
                    RequestShowLogin?.Invoke(this, EventArgs.Empty);
                    return;
                }
            }

            await runRestoreAsync(changeName, overwriteCompCode, metadata, backupService);
        }

        public void OnLoginCompleted(string userName, string password)
        {
            // The action is copied before ClosePopup, which would otherwise null it before it
            // could run.
            var action = _pendingRestoreAction;
            _pendingRestoreAction = null;
            ClosePopup();
            action?.Invoke(userName);
        }

        /// <summary>
        /// Looks up the logged-in name among the target company's profiles, trimmed and
        /// case-insensitive, and allows the overwrite for a super user or for a user whose id maps
        /// to true. Anything else shows an error and returns false.
        /// </summary>
        private bool authorizeOverwrite(string authUser, List<Domain.Entities.UserProfileEntity> profiles,
            System.Collections.Generic.Dictionary<int, bool> allowOverwriteMap)
        {
            var user = profiles.FirstOrDefault(u =>
                u.userName != null && u.userName.Trim().Equals((authUser ?? "").Trim(), StringComparison.OrdinalIgnoreCase));

            if (user is null)
            {
                PopupService.Instance.ShowError("Invalid User", "Authenticated user not found in the target company.");
                return false;
            }

            if (user.isSuperUser || (allowOverwriteMap.TryGetValue(user.userId, out bool allow) && allow))
                return true;

            PopupService.Instance.ShowError("Can't Overwrite !", "You don't have authority to overwrite this company.");
            return false;
        }

        /// <summary>
        /// Asks about a SQL version upgrade when needed, then runs RestoreDatabase on a worker
        /// thread and turns its outcome into one of three messages.
        /// </summary>
        private async System.Threading.Tasks.Task runRestoreAsync(
            bool changeName, string overwriteCompCode,
            BackupMetadata metadata, BackupRestoreService backupService)
        {
            if (metadata is not null && !string.IsNullOrWhiteSpace(metadata.SqlVersion))
            {
                try
                {
                    string installedSqlVersion = backupService.GetInstalledSqlVersion();
                    if (!string.IsNullOrWhiteSpace(installedSqlVersion))
                    {
                        int backupMajor   = backupService.GetSqlMajorVersion(metadata.SqlVersion);
                        int installedMajor = backupService.GetSqlMajorVersion(installedSqlVersion);

                        // The warning appears only when both major versions are positive and the
                        // backup's is lower, e.g. 13 against 15; if either parses to 0 or less, or
                        // any step throws, the restore goes ahead unasked.
                        if (backupMajor > 0 && installedMajor > 0 && backupMajor < installedMajor)
                        {
                            var proceed = PopupService.Instance.AskYesNoCancel($"The backup belongs to SQL Server {metadata.SqlVersion}.\n" +
                                $"You are restoring it to SQL Server {installedSqlVersion}.\n\n" +
                                $"This will upgrade the database to a higher SQL version.\n" +
                                $"Do you want to proceed?", "SQL Version Upgrade Warning");

                            if (proceed != NewDialogResult.Yes)
                                return;
                        }
                    }
                }
                catch { }
            }

            // Snapshot of the path for the worker thread, so later edits to RestorePath do not
            // change the folder being restored.
            string selectedPath = RestorePath;

            // Progress is created on the UI thread, so its callback posts status text back to that
            // thread.
            var progress = new Progress<string>(msg => StatusMessage = msg);
            IsBusy = true;
            IsFormEnabled = false;
            StatusMessage = "Starting restore...";

            try
            {
                // The worker returns an error text, null on success, plus a flag telling file or
                // archive failures apart from other errors.
                var (error, isCopyFailure) = await System.Threading.Tasks.Task.Run(() =>
                {
                    // Set inside the worker and cleared in each catch and again in finally, so the
                    // flag cannot stay set after the run.
                    Controller.Constants.GlobalVars.exclusiveOperationInProgress = true;
                    try
                    {
                        new BackupRestoreService().RestoreDatabase(selectedPath, progress, changeName,
                            overwriteCompCode);
                        return ((string)null, false);
                    }
                    catch (System.IO.InvalidDataException ex) when (
                        ex.Message.Contains("local file header") ||
                        ex.Message.Contains("Central Directory"))
                    {
                        // Archive errors whose message mentions a local file header or the central
                        // directory are shown as a corrupted backup instead of the raw text.
                        Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                        return ("Data backup file is corrupted.\nPlease check the backup file and try again.", true);
                    }
                    catch (System.IO.InvalidDataException ex)
                    {
                        Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                        return (ex.Message, true);
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                        return (ex.Message, true);
                    }
                    catch (Exception ex)
                    {
                        Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                        return (ex.Message, false);
                    }
                });

                // File-type failures get the "Could not copy files" dialog with the detail in
                // brackets; other errors show their message as is.
                if (error == null)
                {
                    StatusMessage = "Restore complete.";
                    PopupService.Instance.ShowSuccess("Restore Complete", "Data restored successfully.");
                }
                else if (isCopyFailure)
                {
                    StatusMessage = "Restore failed.";
                    PopupService.Instance.ShowError("Restoration Not Successful !", $"Could not copy files.\n( {error} )");
                }
                else
                {
                    StatusMessage = "Restore failed.";
                    PopupService.Instance.ShowError("Restore Failed", error);
                }
            }
            catch (Exception ex)
            {
                // Covers failures outside the worker, such as a throwing popup, so they still
                // reach the user.
                Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                StatusMessage = "Restore failed.";
                PopupService.Instance.ShowError("Restore Failed", ex.Message);
            }
            finally
            {
                // Restores the form in every outcome, which re-enables Proceed through the IsBusy
                // setter.
                Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                IsBusy = false;
                IsFormEnabled = true;
            }
        }

        #endregion
    }
}
