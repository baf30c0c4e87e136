/*
 * Backs a popup that either writes one barcode format's configuration to a text file (Write mode)
 * or reads such a file and imports it as a format (any other mode). The constructor fixes the mode
 * and format name. In Write mode it pre-fills a path from the last folder used, which is stored
 * under the current user's registry. OK normalises and checks the path, then exports or imports
 * through BarCodeService. Each success stores the folder, writes a user log entry, shows a message
 * and raises Completed. Completed reports (true, format name) after an import and (false, null)
 * after a write or cancel, so the host learns whether a format was added.
 */
using Controller.Printing.Barcode_Printing.Services;
using Domain.DTOs;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged directly. Each setter raises a change only when the value
    /// really differs.
    /// </summary>
    public class frmZALSAZOSetConfigFileViewModel : INotifyPropertyChanged
    {
        private readonly ConfigFileMode _mode;
        private readonly string _formatName;

        private string _popupTitle;
        private string _filePath;

        /// <summary>
        /// The current-user registry location where the last chosen folder is kept between runs.
        /// </summary>
        private const string LastDirRegKey = @"Software\ValraDor\BarcodeConfig";
        private const string LastDirRegValue = "LastDir";

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// The first argument is true only after a successful import, and the second is then the
        /// imported format name.
        /// </summary>
        public event Action<bool, string> Completed;

        #region Properties
        public string PopupTitle
        {
            get => _popupTitle;
            set { if (_popupTitle != value) { _popupTitle = value; onPropertyChanged(nameof(PopupTitle)); } }
        }
        public string FilePath
        {
            get => _filePath;
            set { if (_filePath != value) { _filePath = value; onPropertyChanged(nameof(FilePath)); } }
        }

        /// <summary>
        /// A blank path is rejected. Otherwise the path is accepted unless it contains a character
        /// from Path.GetInvalidPathChars. Any exception also counts as invalid.
        /// </summary>
        private bool isValidPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            try
            {
                var invalidChars = Path.GetInvalidPathChars();
                foreach (char c in invalidChars)
                {
                    if (path.Contains(c.ToString())) return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion Properties

        #region Commands
        public ICommand OkCommand { get; }
        public ICommand BrowseCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand CancelCommand { get; }

        #endregion Commands

        #region Constructors
        /// <summary>
        /// The parameterless form is Write mode with an empty format name, which sanitizeFileName
        /// turns into "Format".
        /// </summary>
        public frmZALSAZOSetConfigFileViewModel()
            : this(ConfigFileMode.Write, "")
        {
        }

        public frmZALSAZOSetConfigFileViewModel(ConfigFileMode mode, string formatName)
        {
            _mode = mode;
            _formatName = formatName ?? "";

            // The title is set before initializeTopMenu because the top bar copies it once.
            PopupTitle = (_mode == ConfigFileMode.Write)
                ? "Write Config Data To File"
                : "Read Config Data From File";

            if (_mode == ConfigFileMode.Write)
            {
                string dir = getLastDir();
                // For example, format "Shelf/Label" with a remembered folder D:\Cfg gives
                // D:\Cfg\BC_Shelf-Label.txt. In read mode FilePath starts null until the user
                // browses or types.
                FilePath = Path.Combine(dir, "BC_" + sanitizeFileName(_formatName) + ".txt");
            }

            OkCommand = new RelayCommand(okExecute);
            BrowseCommand = new RelayCommand(browseExecute);
            BackCommand = new RelayCommand(cancelExecute);
            CancelCommand = new RelayCommand(cancelExecute);

            // Runs after BackCommand is assigned, because the top bar keeps that command
            // reference.
            initializeTopMenu();
        }

        /// <summary>
        /// The back arrow uses the same cancel path as CancelCommand, so it also raises
        /// Completed(false, null).
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = PopupTitle,
                    ShowStarButton   = false,
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = this.BackCommand
                }
            };
        }
        #endregion Constructors

        #region OK (Write / Import)

        private void okExecute(object obj)
        {
            // Null and surrounding spaces are removed before the blank and format checks.
            string path = (FilePath ?? "").Trim();
            if (string.IsNullOrWhiteSpace(path))
            {
                PopupService.Instance.ShowWarning("Invalid Data", "File name is blank.");
                return;
            }

            if (!isValidPath(path))
            {
                PopupService.Instance.ShowWarning("Invalid Path", "Invalid file path format.");
                return;
            }

            // In Write mode, a path ending in a slash is treated as a folder and gets the default
            // name. For example, "C:\Out\" with an empty format name becomes
            // "C:\Out\BC_Format.txt". Other paths get ".txt" appended when missing.
            if (_mode == ConfigFileMode.Write && (path.EndsWith("\\") || path.EndsWith("/")))
                path = Path.Combine(path.TrimEnd('\\', '/'), "BC_" + sanitizeFileName(_formatName) + ".txt");
            else
                path = ensureTxtExtension(path);

            // The normalised path is written back so the box shows what is actually used.
            FilePath = path;

            var svc = new BarCodeService();

            if (_mode == ConfigFileMode.Write)
            {
                // A bare file name such as "fmt.txt" yields an empty directory and is refused
                // here.
                string dir = Path.GetDirectoryName(path);
                if (string.IsNullOrWhiteSpace(dir))
                {
                    PopupService.Instance.ShowWarning("Invalid Folder", "Folder Specified does not exist.");
                    return;
                }

                // A missing folder is created only after the user confirms. A creation error is
                // shown and stops the write.
                if (!Directory.Exists(dir))
                {
                    bool create = PopupService.Instance.AskYesNo(
                        $"Directory specified '{dir}' does not exist. Do you want to create it?", "Create Folder ?");
                    if (!create) return;
                    try { Directory.CreateDirectory(dir); }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("Write Failed", "Could not create the folder: " + ex.Message);
                        return;
                    }
                }

                // Any exception while checking for an existing file is ignored, and the export
                // then goes ahead without asking.
                try
                {
                    if (File.Exists(path))
                    {
                        bool overwrite = PopupService.Instance.AskYesNo(
                            "File already exist. Do you want to overwrite it ?", "Overwrite ?");
                        if (!overwrite) return;
                    }
                }
                catch { }

                // On failure the service's message is shown, and nothing is remembered or logged.
                if (!svc.exportFormatToFile(_formatName, path, out string errMsg))
                {
                    PopupService.Instance.ShowError("Write Failed", errMsg);
                    return;
                }

                // Folder memory and logging happen only after the export succeeded.
                setLastDir(dir);
                writeAuditLog();
                PopupService.Instance.ShowSuccess("Job Done",
                    "Format '" + _formatName + "' written successfully to file.");

                Completed?.Invoke(false, null);
            }
            else
            {
                // A null result means the file could not be read as a format, and impErr explains
                // why.
                var dto = svc.readFormatFromFile(path, out string impErr);
                if (dto == null)
                {
                    PopupService.Instance.ShowError("Invalid File", impErr);
                    return;
                }

                // The name stored inside the file, not the file name, decides whether an existing
                // format would be replaced.
                if (svc.formatExists(dto.FormatName))
                {
                    bool overwrite = PopupService.Instance.AskYesNo(
                        "Format - '" + dto.FormatName + "' already exist. Do you want to overwrite it ?",
                        "Overwrite ?");
                    if (!overwrite) return;
                }

                if (!svc.importFormat(dto, out string persistErr))
                {
                    PopupService.Instance.ShowError("Import Failed", persistErr);
                    return;
                }

                // Remembers the folder of the file that was imported.
                setLastDir(Path.GetDirectoryName(path));
                writeAuditLog();
                PopupService.Instance.ShowSuccess("Job Done",
                    "Format '" + dto.FormatName + "' imported successfully.");

                Completed?.Invoke(true, dto.FormatName);
            }
        }
        #endregion OK

        #region Browse
        private void browseExecute(object obj)
        {
            if (_mode == ConfigFileMode.Write)
            {
                // In Write mode Browse picks only a folder, and the file name is always rebuilt
                // from the format name.
                using (var dlg = new WinForms.FolderBrowserDialog())
                {
                    dlg.Description = "Select destination folder";
                    dlg.ShowNewFolderButton = true;

                    // Starts from the folder of the current path, or the remembered folder when
                    // that is blank or missing. Failures here are ignored because they only affect
                    // where the dialog opens.
                    try
                    {
                        string currentDir = Path.GetDirectoryName(FilePath ?? "");
                        if (string.IsNullOrWhiteSpace(currentDir) || !Directory.Exists(currentDir))
                            currentDir = getLastDir();

                        if (Directory.Exists(currentDir))
                            dlg.SelectedPath = currentDir;
                    }
                    catch { }

                    if (dlg.ShowDialog() != WinForms.DialogResult.OK)
                        return;

                    // Stores the folder at once, even before OK, so the next browse starts there.
                    setLastDir(dlg.SelectedPath);
                    FilePath = Path.Combine(dlg.SelectedPath, "BC_" + sanitizeFileName(_formatName) + ".txt");
                }
            }
            else
            {
                // In read mode Browse picks an existing file, with text files offered first in the
                // filter.
                var dlg = new OpenFileDialog
                {
                    Title = "Read Config Data From File",
                    Filter = "Text File (*.txt)|*.txt|All Files (*.*)|*.*",
                    CheckFileExists = true
                };

                try
                {
                    string preferDir = getLastDir();
                    if (Directory.Exists(preferDir)) dlg.InitialDirectory = preferDir;
                }
                catch { }

                // Cancelling the dialog leaves FilePath as it was.
                if (dlg.ShowDialog() == true)
                {
                    FilePath = dlg.FileName;
                    try { setLastDir(Path.GetDirectoryName(dlg.FileName)); } catch { }
                }
            }
        }
        #endregion Browse

        #region Cancel
        /// <summary>
        /// Both Back and Cancel report no import and no name.
        /// </summary>
        private void cancelExecute(object obj) => Completed?.Invoke(false, null);
        #endregion Cancel

        #region Helpers
        /// <summary>
        /// The call is made through dynamic, so it is resolved at run time. Any exception is
        /// swallowed so a logging problem never blocks the success message.
        /// </summary>
        private void writeAuditLog()
        {
            try
            {
                ((dynamic)Controller.BusyObjects.BusyObj.os).SaveConfigUserLog(
                    "M02-02-33", "", 1, 1, "");
            }
            catch { }
        }

        private static string getLastDir()
        {
            try
            {
                using (var k = Registry.CurrentUser.OpenSubKey(LastDirRegKey))
                {
                    // A stored folder is used only if it is a non-blank string and still exists on
                    // disk.
                    if (k?.GetValue(LastDirRegValue) is string v
                        && !string.IsNullOrWhiteSpace(v)
                        && Directory.Exists(v))
                        return v;
                }
            }
            catch { }
            // Falls back to the user's Documents folder when nothing usable is stored or the
            // registry read fails.
            return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        /// <summary>
        /// A blank folder is ignored. CreateSubKey opens the key or creates it, and any registry
        /// error is ignored.
        /// </summary>
        private static void setLastDir(string dir)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(dir)) return;
                using (var k = Registry.CurrentUser.CreateSubKey(LastDirRegKey))
                    k?.SetValue(LastDirRegValue, dir);
            }
            catch { }
        }

        /// <summary>
        /// The check is case-insensitive, so "a.TXT" stays as is while "a.csv" becomes "a.csv.txt".
        /// Paths ending in a slash are returned unchanged.
        /// </summary>
        private static string ensureTxtExtension(string path)
        {
            path = (path ?? "").Trim();
            if (path.Length == 0) return path;
            if (path.EndsWith("\\") || path.EndsWith("/")) return path;
            if (path.EndsWith(".txt", StringComparison.OrdinalIgnoreCase)) return path;
            return path + ".txt";
        }

        /// <summary>
        /// Replaces each character from Path.GetInvalidFileNameChars with '-'. A blank or null name
        /// becomes "Format".
        /// </summary>
        private static string sanitizeFileName(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return "Format";
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '-');
            return name;
        }
        #endregion Helpers

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #endregion PropertyChanged
    }
}
