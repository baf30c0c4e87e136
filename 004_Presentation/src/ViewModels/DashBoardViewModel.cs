/*
 * Backs the dashboard screen: its commands navigate to invoice, video and data-management views,
 * select a side-bar entry, or fetch, install and launch an external import tool. Tool import runs
 * from the isTally check, through a download-details fetch with constant fallbacks and a registry
 * search for an installed copy, to an optional download into SetupFolder and a shell launch. The
 * demo video link is loaded once, when the view model is built, and kept in videoLinkDTO for the
 * watch-demo command. Failures in the tool path end in warning popups rather than escaping to the
 * caller.
 */
using Controller.Services;
using CrossCutting.API.DTOs.BWS;
using Microsoft.Win32;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class DashBoardViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Created in the constructor and held for the view model's lifetime.
        /// </summary>
        private DashboardService dashboardService;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<string> NavigateRequested;

        public string HeroTitle { get; set; } = "Invoice in just 30 seconds";
        public string HeroSubtitle { get; set; } = "Add items and parties while creating invoice";

        private string createInvoiceButtonText = "+  Create First Invoice";

        /// <summary>
        /// File name and download address used when the download-details service returns nothing
        /// usable for the isTally branch.
        /// </summary>
        private const string Tally2BusySetup = "Tally2busyV.2.1.exe";
        private const string Tally2BusyUrl = "https://downloads.example/download/miscellaneous/Tally2busyV.2.1.exe";

        /// <summary>
        /// Same fallback pair for the non-isTally branch.
        /// </summary>
        private const string Marg2BusySetup = "Marg2BusyV1.4.exe";
        private const string Marg2BusyUrl = "https://downloads.example/download/miscellaneous/Marg2BusyV1.4.exe";

        /// <summary>
        /// Fixed folder where installers are saved; a file already present here is reused instead
        /// of downloaded again.
        /// </summary>
        private static readonly string SetupFolder = Path.Combine("C:\\BusyMagic", "Tools");

        public string CreateInvoiceButtonText
        {
            get { return createInvoiceButtonText; }
            // Raises PropertyChanged so bound button text updates.
            set { createInvoiceButtonText = value; onPropertyChanged(nameof(CreateInvoiceButtonText)); }
        }

        public ICommand CreateFirstInvoiceCommand { get; }
        public ICommand WatchDemoCommand { get; }
        public ICommand ViewImportOptionsCommand { get; }
        public ICommand EmailSupportCommand { get; }
        public ICommand CallSupportCommand { get; }
        public ICommand ImportBusyCommand { get; }
        public ICommand ImportExcelCommand { get; }
        public ICommand ImportTallyCommand { get; }
        public ICommand ImportOthersCommand { get; }

        /// <summary>
        /// Filled once in the constructor; watchDemo reads demoVideoLink from it.
        /// </summary>
        private BWSResponseBodyDTO videoLinkDTO { get; set; }

        public DashBoardViewModel()
        {
            dashboardService = new DashboardService();
            // Runs before any view binds, so the PropertyChanged it raises has no listeners yet;
            // it only seeds the field.
            RefreshButtonText();
            // Every command is built with a null second argument to RelayCommand.
            CreateFirstInvoiceCommand = new RelayCommand(createFirstInvoice, null);
            WatchDemoCommand = new RelayCommand(watchDemo, null);
            ViewImportOptionsCommand = new RelayCommand(viewImportOptions, null);
            EmailSupportCommand = new RelayCommand(emailSupport, null);
            CallSupportCommand = new RelayCommand(callSupport, null);
            ImportBusyCommand = new RelayCommand(importBusy, null);
            ImportExcelCommand = new RelayCommand(importExcel, null);
            // The static async methods are handed over as plain actions, so each command start is
            // fire-and-forget.
            ImportTallyCommand = new RelayCommand(ImportTally2Busy, null);
            ImportOthersCommand = new RelayCommand(ImportMarg2Busy, null);
            // Blocks the constructor until the links arrive; a fault in the task surfaces here
            // wrapped in an AggregateException and construction fails.
            videoLinkDTO = getVideoLinksForDashboard().Result;
        }

        /// <summary>
        /// Replaces the current view with a new CreateInvoice, built from fixed argument values.
        /// </summary>
        private void createFirstInvoice() => NavigationService.Instance.NavigateTo(new CreateInvoice(9, 1, 0L, false, false, 0, false, null));


        public void RefreshButtonText()
        {
            CreateInvoiceButtonText = "+  Create First Invoice";
        }

        private void watchDemo()
        {
            // Uses the link cached at construction; no new fetch happens per click.
            NavigationService.Instance.NavigateTo(new FrmVideoPlayer(videoLinkDTO.demoVideoLink));
        }
        private void viewImportOptions()
        {
            NavigationService.Instance.NavigateTo(new frmVideoLinks());
        }
        private void emailSupport() { }

        private void callSupport() { }

        private void importBusy()
        {
            var confirm = PopupService.Instance.AskYesNo(
               "Close current company and set data location?",
               "Bring Existing Data");

            // Declining leaves the current company open and does nothing else.
            if (!confirm) return;
            // Reaches the shell view model through the main window's DataContext; if that is
            // missing or of another type, nothing happens.
            var main = System.Windows.Application.Current.MainWindow?.DataContext as MainWindowViewModel;
            if (main != null)
            {
                // A null topBarViewModel gives null, which is not true, so navigation only follows
                // a logout that reports success.
                if (main.topBarViewModel?.logOut() == true)
                {
                    // Clears the navigation stack before opening data management, so the previous
                    // company's views are not left behind.
                    NavigationService.Instance.ClearAll();
                    NavigationService.Instance.NavigateTo(new DataMangement());
                }
            }
        }

        /// <summary>
        /// Opens the item master import through the side bar without asking for a password.
        /// </summary>
        private void importExcel()
        {
            var main = System.Windows.Application.Current.MainWindow?.DataContext as MainWindowViewModel;
            if (main != null)
            {
                // Selects the side-bar entry by its code string and lets the side bar open the
                // matching screen.
                main.sideBarViewModel?.SelectByCode("M10-11-01-01", false);
            }
        }

        /// <summary>
        /// Tally import: fetch the download URL from BWS, then download + install Tally2Busy.
        /// </summary>
        public static async void ImportTally2Busy()
        {
            await fetchAndInstallTool(isTally: true);
        }

        /// <summary>
        /// Other softwares import: fetch the download URL from BWS (kept under the existing
        /// marg keys), then download + install Marg2Busy.
        /// </summary>
        public static async void ImportMarg2Busy()
        {
            await fetchAndInstallTool(isTally: false);
        }

        private static async Task fetchAndInstallTool(bool isTally)
        {
            string toolName = isTally ? "Tally2Busy" : "Marg2Busy";
            BWSService bws = BWSService.Instance;

            // Checked first so an offline user gets one clear warning instead of a failed fetch or
            // download.
            if (!await bws.isInternetAvailable())
            {
                PopupService.Instance.ShowWarning(
                    "No Internet Connection",
                    "Please check your internet connection and try again.");
                return;
            }

            // The result may be null; every field read below goes through ?. so each one falls
            // back on its own.
            var urlDTO = await bws.getTallyMargDownloadDet();

            string setupFileName;
            string downloadUrl;
            if (isTally)
            {
                // Each value is chosen separately: if the service returns an exe name but a blank
                // link, the name comes from the service and the address from the constant.
                setupFileName = string.IsNullOrWhiteSpace(urlDTO?.tally2BusyExe) ? Tally2BusySetup : urlDTO.tally2BusyExe;
                downloadUrl = string.IsNullOrWhiteSpace(urlDTO?.tallyDownloadLink) ? Tally2BusyUrl : urlDTO.tallyDownloadLink;
            }
            else
            {
                // marg* keys reused for the "other softwares" invoice import
                setupFileName = string.IsNullOrWhiteSpace(urlDTO?.marg2BusyExe) ? Marg2BusySetup : urlDTO.marg2BusyExe;
                downloadUrl = string.IsNullOrWhiteSpace(urlDTO?.margDownloadLink) ? Marg2BusyUrl : urlDTO.margDownloadLink;
            }

            // Not awaited, because installAndRunTool is async void; this task completes as soon as
            // the download starts, and errors are handled inside that method.
            installAndRunTool(toolName, setupFileName, downloadUrl);
        }

        /// <summary>
        /// Downloads the installer into the tools folder (only if not already there) and runs it,
        /// showing the busy overlay while downloading.
        /// </summary>
        private static async void installAndRunTool(string toolName, string setupFileName, string downloadUrl)
        {
            // Already installed on this PC? Just launch it instead of re-downloading the installer.
            string installedPath = findInstalledExePath(toolName);
            // An installed copy found in the registry is launched directly, and SetupFolder is
            // never touched.
            if (installedPath != null)
            {
                runExe(installedPath);
                return;
            }

            string appFolder = SetupFolder;
            string setupPath = null;
            bool downloading = false;

            try
            {
                if (!Directory.Exists(appFolder))
                {
                    Directory.CreateDirectory(appFolder);
                }

                // The file name can come from the service, so the joined path is normalized and
                // checked to stay inside SetupFolder.
                setupPath = Path.GetFullPath(Path.Combine(appFolder, setupFileName));
                // Adding the trailing separator stops a sibling such as a folder named ToolsX from
                // passing the prefix test; for example, a name of "..\x.exe" resolves one level
                // up, fails the check and ends in the warning below.
                string baseFolder = Path.GetFullPath(appFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (!setupPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Invalid setup file name.");
                }

                // An installer left from an earlier run is launched as is, without a new download.
                if (!File.Exists(setupPath))
                {
                    PopupService.Instance.ShowBusyOverlay("Downloading " + toolName + "...", "Please wait", showProgressBar: false);
                    // Marks the window in which a partial file may exist, so the catch deletes
                    // only a file this call was writing.
                    downloading = true;
                    using (var client = new WebClient())
                    {
                        await client.DownloadFileTaskAsync(new Uri(downloadUrl), setupPath);
                    }
                    downloading = false;
                    PopupService.Instance.HideBusyOverlay();
                }

                // runExe catches its own launch errors, so a failed launch never reaches the catch
                // below.
                runExe(setupPath);
            }
            catch (Exception ex)
            {
                // An installer that existed before this call is kept; only a download that failed
                // partway through is removed.
                if (downloading && setupPath != null)
                {
                    try
                    {
                        if (File.Exists(setupPath)) File.Delete(setupPath);
                    }
                    catch
                    {
                        // Leave the file if it can't be removed
                    }
                }
                // Called even when the overlay was never shown, for example when the path check
                // throws before any download.
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowWarning(
                    "Download Failed",
                    "Could not download " + toolName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Looks up the Windows "Uninstall" registry for the given product and, if found,
        /// returns the path of its main .exe. Returns null when the product isn't installed.
        /// </summary>
        private static string findInstalledExePath(string toolName)
        {
            // Both the native and the 32-bit Uninstall roots are probed, each under machine and
            // user hives: four locations in all.
            string[] uninstallRoots = new[]
            {
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                foreach (string root in uninstallRoots)
                {
                    try
                    {
                        // Read-only open; a missing root returns null and is skipped.
                        using (RegistryKey rootKey = hive.OpenSubKey(root))
                        {
                            if (rootKey == null) continue;

                            foreach (string subName in rootKey.GetSubKeyNames())
                            {
                                using (RegistryKey subKey = rootKey.OpenSubKey(subName))
                                {
                                    string displayName = subKey?.GetValue("DisplayName") as string;
                                    // Matches any entry whose DisplayName contains the tool name
                                    // anywhere, ignoring case; the first matching entry that
                                    // yields an exe wins.
                                    if (displayName == null || displayName.IndexOf(toolName, StringComparison.OrdinalIgnoreCase) < 0)
                                        continue;

                                    // 1. Prefer the install folder recorded by the installer
                                    string installLocation = subKey.GetValue("InstallLocation") as string;
                                    // Entries that match by name but lead to no exe fall through
                                    // the three steps and the search moves on to the next subkey.
                                    if (!string.IsNullOrEmpty(installLocation) && Directory.Exists(installLocation))
                                    {
                                        string exe = findExeInDirectory(installLocation, toolName);
                                        if (exe != null) return exe;
                                    }

                                    // 2. DisplayIcon is usually the app's exe (may have a ",0" icon index)
                                    string displayIcon = subKey.GetValue("DisplayIcon") as string;
                                    if (!string.IsNullOrEmpty(displayIcon))
                                    {
                                        // Cuts off an icon index and surrounding quotes, so
                                        // "\"C:\app\tool.exe\",0" becomes C:\app\tool.exe.
                                        string iconPath = displayIcon.Split(',')[0].Trim('"', ' ');
                                        if (File.Exists(iconPath) &&
                                            iconPath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                                            return iconPath;
                                    }

                                    // 3. Try the uninstaller's folder (app exe may sit right there)
                                    string uninstall = subKey.GetValue("UninstallString") as string;
                                    if (!string.IsNullOrEmpty(uninstall))
                                    {
                                        // Trimming quotes from an UninstallString that contains
                                        // arguments can leave a path that fails the
                                        // Directory.Exists check, and that step is then skipped.
                                        string uninstallDir = Path.GetDirectoryName(uninstall.Trim('"', ' '));
                                        if (!string.IsNullOrEmpty(uninstallDir) && Directory.Exists(uninstallDir))
                                        {
                                            string exe = findExeInDirectory(uninstallDir, toolName);
                                            if (exe != null) return exe;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Ignore registry access errors and keep probing other locations
                    }
                }
            }

            // Null tells installAndRunTool to go down the download path.
            return null;
        }

        /// <summary>
        /// Picks the most likely app .exe inside an install directory: prefers a non-uninstaller
        /// .exe whose name matches the tool, falls back to any other .exe found.
        /// </summary>
        private static string findExeInDirectory(string directory, string toolName)
        {
            try
            {
                // Only the top level of the folder is searched, not subfolders.
                string[] exes = Directory.GetFiles(directory, "*.exe");
                foreach (string exe in exes)
                {
                    string name = Path.GetFileNameWithoutExtension(exe);
                    // First pass: any exe whose name contains "unins" is skipped, and the first
                    // name containing the tool name is returned.
                    if (name.IndexOf("unins", StringComparison.OrdinalIgnoreCase) >= 0) continue; // skip uninstaller
                    if (name.IndexOf(toolName, StringComparison.OrdinalIgnoreCase) >= 0) return exe;
                }

                // Second pass: with tool.exe absent, a folder holding unins000.exe and helper.exe
                // returns helper.exe.
                foreach (string exe in exes)
                {
                    string name = Path.GetFileNameWithoutExtension(exe);
                    if (name.IndexOf("unins", StringComparison.OrdinalIgnoreCase) >= 0) continue;
                    return exe;
                }
            }
            catch
            {
                // Ignore directory access errors
            }

            // Null for an empty, unreadable or uninstaller-only folder.
            return null;
        }

        /// <summary>
        /// Starts an .exe (installer or app) through the shell.
        /// </summary>
        private static void runExe(string exePath)
        {
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = exePath,
                    UseShellExecute = true
                };
                // The returned Process is not kept and not waited on; the dashboard carries on
                // while the installer or app runs.
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowWarning(
                    "Launch Failed",
                    "Could not run " + Path.GetFileName(exePath) + ": " + ex.Message);
            }
        }


        // ================================================= INotifyPropertyChanged =================================

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Together with the indexer below, reports no validation errors for any property.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }

        private async Task<BWSResponseBodyDTO> getVideoLinksForDashboard()
        {
            // Uses its own new BWSService rather than the shared Instance used by the tool import.
            BWSService bWService = new BWSService();
            // Not back on the UI thread: the constructor waits for this task there (.Result).
            return await bWService.getVideoLinksForDashboard().ConfigureAwait(false);

        }
    }
}
