/*
 * Edits the backup folder settings: a main path, a day-wise switch, seven weekday paths and a
 * prompt-at-logout flag. The constructor builds the top menu and commands and sets defaults, then
 * loadSettings replaces them from the stored BackupConfig section when a main path was saved. Each
 * browse command opens a folder dialog and writes the chosen folder into one property. Save checks
 * the main path, writes every value as text and raises CloseRequested. The back arrow raises the
 * same event without saving.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the "Backup Configuration" settings page.
    /// Lets the user configure backup folders:
    ///   - Day-wise backup: separate path per weekday (Mon–Sun)
    ///   - Cumulative:      one path for all days
    /// </summary>
    public class Config_BackupViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Header ────────────────────────────────────────────────────────────

        private string _configurationForUserText;
        public string ConfigurationForUserText
        {
            get => _configurationForUserText;
            set => SetProperty(ref _configurationForUserText, value);
        }

        // ── Path ──────────────────────────────────────────────────────────────

        private string _pathForBackup;
        public string PathForBackup
        {
            get => _pathForBackup;
            set => SetProperty(ref _pathForBackup, value);
        }

        // ── Day-wise toggle ───────────────────────────────────────────────────

        private bool _dayWiseBackup;
        /// <summary>
        /// Stored as "1" or "0"; on load only "1" counts as true.
        /// </summary>
        public bool DayWiseBackup
        {
            get => _dayWiseBackup;
            set => SetProperty(ref _dayWiseBackup, value);
        }

        // ── Per-weekday paths ─────────────────────────────────────────────────

        private string _mondayPath;
        /// <summary>
        /// The seven weekday paths are stored under keys Day1 (Monday) to Day7 (Sunday), in the
        /// order that dayPaths returns them.
        /// </summary>
        public string MondayPath
        {
            get => _mondayPath;
            set => SetProperty(ref _mondayPath, value);
        }

        private string _tuesdayPath;
        public string TuesdayPath
        {
            get => _tuesdayPath;
            set => SetProperty(ref _tuesdayPath, value);
        }

        private string _wednesdayPath;
        public string WednesdayPath
        {
            get => _wednesdayPath;
            set => SetProperty(ref _wednesdayPath, value);
        }

        private string _thursdayPath;
        public string ThursdayPath
        {
            get => _thursdayPath;
            set => SetProperty(ref _thursdayPath, value);
        }

        private string _fridayPath;
        public string FridayPath
        {
            get => _fridayPath;
            set => SetProperty(ref _fridayPath, value);
        }

        private string _saturdayPath;
        public string SaturdayPath
        {
            get => _saturdayPath;
            set => SetProperty(ref _saturdayPath, value);
        }

        private string _sundayPath;
        public string SundayPath
        {
            get => _sundayPath;
            set => SetProperty(ref _sundayPath, value);
        }

        // ── Prompt at logout ──────────────────────────────────────────────────

        private bool _promptAtLogout;
        /// <summary>
        /// Defaults to true; saved and loaded as "1" or "0", like DayWiseBackup.
        /// </summary>
        public bool PromptAtLogout
        {
            get => _promptAtLogout;
            set => SetProperty(ref _promptAtLogout, value);
        }

        // ── Commands ──────────────────────────────────────────────────────────

        public ICommand BrowsePathForBackupCommand { get; }
        public ICommand BrowseMondayCommand { get; }
        public ICommand BrowseTuesdayCommand { get; }
        public ICommand BrowseWednesdayCommand { get; }
        public ICommand BrowseThursdayCommand { get; }
        public ICommand BrowseFridayCommand { get; }
        public ICommand BrowseSaturdayCommand { get; }
        public ICommand BrowseSundayCommand { get; }
        public ICommand SaveCommand { get; }

        // ── Events ────────────────────────────────────────────────────────────

        public event EventHandler CloseRequested;

        // ── Constructor ───────────────────────────────────────────────────────

        public Config_BackupViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel{ TitleText = "Backup Configuration", UsedForListing = false, StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"), BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"), SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"), BackCommand = new RelayCommand(backCommandExecute) }
            };

            BrowsePathForBackupCommand = new RelayCommand(_ => onBrowsePathForBackup());
            BrowseMondayCommand = new RelayCommand(_ => onBrowseMonday());
            BrowseTuesdayCommand = new RelayCommand(_ => onBrowseTuesday());
            BrowseWednesdayCommand = new RelayCommand(_ => onBrowseWednesday());
            BrowseThursdayCommand = new RelayCommand(_ => onBrowseThursday());
            BrowseFridayCommand = new RelayCommand(_ => onBrowseFriday());
            BrowseSaturdayCommand = new RelayCommand(_ => onBrowseSaturday());
            BrowseSundayCommand = new RelayCommand(_ => onBrowseSunday());
            SaveCommand = new RelayCommand(_ => onSave());

            // Defaults must be set first: loadSettings returns early when no main path is stored,
            // and these values then stay in place.
            initializeDefaults();
            loadSettings();
        }

        

        // ── Initialisation ────────────────────────────────────────────────────

        private void backCommandExecute(object obj)
        {
            // Closes without saving; handlers receive this view model as the sender.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
        private void initializeDefaults()
        {
            // Header text shown until setUsername supplies the real name.
            ConfigurationForUserText = "Backup Configuration for User : XXXXXXXx";
            DayWiseBackup = true;
            PromptAtLogout = true;
        }

        // ── Browse helpers ────────────────────────────────────────────────────

        private string browseFolderDialog()
        {
            // Returns null when the dialog is cancelled; each caller treats null or empty as no
            // change.
            var dlg = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = "Select Backup Folder",
                ShowNewFolderButton = true
            };
            return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK
                ? dlg.SelectedPath
                : null;
        }

        /// <summary>
        /// Like every browse handler below, a cancelled dialog leaves the current path as it was.
        /// </summary>
        private void onBrowsePathForBackup()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                PathForBackup = selected;
        }

        private void onBrowseMonday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                MondayPath = selected;
        }

        private void onBrowseTuesday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                TuesdayPath = selected;
        }

        private void onBrowseWednesday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                WednesdayPath = selected;
        }

        private void onBrowseThursday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                ThursdayPath = selected;
        }

        private void onBrowseFriday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                FridayPath = selected;
        }

        private void onBrowseSaturday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                SaturdayPath = selected;
        }

        private void onBrowseSunday()
        {
            string selected = browseFolderDialog();
            if (!string.IsNullOrEmpty(selected))
                SundayPath = selected;
        }

        // ── Save ──────────────────────────────────────────────────────────────

        // The configuration is kept in the user's settings (RegistrySettings, section BackupConfig), one value each.
        private const string SETTINGS_SECTION = "BackupConfig";

        /// <summary>
        /// Order matters: entry i is saved under key "Day" + (i + 1), so Monday is Day1 and Sunday
        /// is Day7, matching the keys loadSettings reads.
        /// </summary>
        private string[] dayPaths() => new[] { MondayPath, TuesdayPath, WednesdayPath, ThursdayPath, FridayPath, SaturdayPath, SundayPath };

        private void loadSettings()
        {
            string get(string key) => Controller.Helpers.RegistrySettings.GetSetting(SETTINGS_SECTION, key);
            // A stored main path of length zero means nothing was saved, so no other key is read
            // and the defaults (day-wise on, prompt on) stay.
            if (get("PathForBackup").Length == 0) return;
            PathForBackup = get("PathForBackup");
            // Only the exact text "1" gives true; "0" or any other text gives false.
            DayWiseBackup = get("DayWiseBackup") == "1";
            PromptAtLogout = get("PromptAtLogout") == "1";
            MondayPath = get("Day1"); TuesdayPath = get("Day2"); WednesdayPath = get("Day3"); ThursdayPath = get("Day4");
            FridayPath = get("Day5"); SaturdayPath = get("Day6"); SundayPath = get("Day7");
        }

        /// <summary>
        /// Nothing is written unless validate passes. Keys are written one at a time, so if a write
        /// throws, keys written before it remain saved, the error popup appears and the page stays
        /// open.
        /// </summary>
        private void onSave()
        {
            if (!validate())
                return;
            try
            {
                void put(string key, string value) => Controller.Helpers.RegistrySettings.SaveSetting(SETTINGS_SECTION, key, value);
                // Only the main path is trimmed before saving; validate has already rejected null
                // and whitespace-only values.
                put("PathForBackup", PathForBackup.Trim());
                put("DayWiseBackup", DayWiseBackup ? "1" : "0");
                put("PromptAtLogout", PromptAtLogout ? "1" : "0");
                string[] days = dayPaths();
                // A null weekday path is saved as an empty string.
                for (int i = 0; i < days.Length; i++) put("Day" + (i + 1), days[i] ?? "");
            }
            catch (Exception ex)
            {
                Services.PopupService.Instance.ShowError("Error", "Backup configuration not saved:\n" + ex.Message);
                return;
            }

            // Reached only after every write has succeeded.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool validate()
        {
            // Only the main path is checked here; weekday paths may be empty whether or not
            // day-wise backup is on.
            if (string.IsNullOrWhiteSpace(PathForBackup))
            {
                System.Windows.MessageBox.Show(
                    "Please select a path for backup.",
                    "Validation Error",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        // ── Sets the username on the viewmodel's header text ────────────────────
        public void setUsername(string username)
        {
            // Replaces the default header. A null username leaves nothing after the colon, because
            // concatenating null adds no text.
            ConfigurationForUserText = "Backup Configuration for User : " + username;
        }
    }
}
