/*
 * Checks a remote web service for a newer release, opens its release notes and downloads its setup
 * into a folder the user picks. Every request goes through rwsCall with a service code. The
 * request counts only when the body is "T", and the payload is then read from the response headers
 * through rwsHeader. The constructor starts the version lookup without awaiting it. A download
 * stays refused until that lookup has set _latestReleaseVersion. While a download runs,
 * isDownloading disables both the download and quit commands and is cleared in a finally block, so
 * they are enabled again even after an error.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using CrossCutting.API.Http.Classes;
using CrossCutting.Configuration;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Drives the "Check SYTERIA Updates" screen.
    ///
    /// Queries the remote web service (RWS) through the ApiClient with Platform=26.
    /// The RWS returns body = "T"/"F" and the payload in the RESPONSE HEADERS:
    ///   sc 5 -> check for update  (header: ProdVer)
    ///   sc 6 -> release notes URL (header: Description)
    ///   sc 7 -> download setup    (headers: Description = download URL,
    ///                                       FileName    = setup file name)
    /// </summary>
    public class frmCheckforUpdateViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed text shown only in the download confirmation prompt; it is not measured from the
        /// file being downloaded.
        /// </summary>
        private const string SIZE_FULL = "Approx. Size 150 MB";
        /// <summary>
        /// latestRelease shows this until the version lookup succeeds, and keeps showing it if the
        /// lookup fails.
        /// </summary>
        private const string LATEST_UNAVAILABLE = "Not available yet";

        /// <summary>
        /// One client per view model, shared by every rwsCall request.
        /// </summary>
        private readonly ApiClient _api = new ApiClient();

        // Last saved/used placement file (filled by a successful online download).
        private string _lastSavedFile;

        #region Bindable properties

        private string _titleText;
        public string titleText { get => _titleText; set => SetProperty(ref _titleText, value); }

        private string _currentRelease;
        public string currentRelease { get => _currentRelease; set => SetProperty(ref _currentRelease, value); }

        private string _latestRelease;
        public string latestRelease { get => _latestRelease; set => SetProperty(ref _latestRelease, value); }

        private bool _isUpdateAvailable;
        public bool isUpdateAvailable { get => _isUpdateAvailable; set => SetProperty(ref _isUpdateAvailable, value); }

        // Latest release version as reported by the RWS header ProdVer.
        // Used for the newer-than comparison and to gate the download while
        // update info is unavailable.
        private string _latestReleaseVersion;

        private string _specifyPath;
        public string specifyPath { get => _specifyPath; set => SetProperty(ref _specifyPath, value); }

        private bool _isDownloading;
        /// <summary>
        /// Only an actual change raises the extra notifications: isNotDownloading is refreshed and
        /// both commands re-check CanExecute. The ?. lets this setter run even before the
        /// constructor has created the commands.
        /// </summary>
        public bool isDownloading
        {
            get => _isDownloading;
            set
            {
                if (SetProperty(ref _isDownloading, value))
                {
                    OnPropertyChanged(nameof(isNotDownloading));
                    _downloadCommand?.RaiseCanExecuteChanged();
                    _quitCommand?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Has no backing field, so bindings see it change only through the notification raised in
        /// isDownloading's setter.
        /// </summary>
        public bool isNotDownloading => !_isDownloading;

        private double _downloadProgress;
        public double downloadProgress { get => _downloadProgress; set => SetProperty(ref _downloadProgress, value); }

        private string _progressText;
        public string progressText { get => _progressText; set => SetProperty(ref _progressText, value); }

        private bool _isProgressIndeterminate;
        public bool isProgressIndeterminate { get => _isProgressIndeterminate; set => SetProperty(ref _isProgressIndeterminate, value); }

        private string _downloadStatusText;
        public string downloadStatusText { get => _downloadStatusText; set => SetProperty(ref _downloadStatusText, value); }

        #endregion

        #region Commands

        public ICommand browsePathCommand { get; }
        public ICommand releaseNotesCommand { get; }

        private readonly AsyncRelayCommand _downloadCommand;
        public ICommand downloadCommand => _downloadCommand;

        private readonly RelayCommand _quitCommand;
        public ICommand quitCommand => _quitCommand;
        #endregion

        public frmCheckforUpdateViewModel()
        {
            titleText      = "Check SYTERIA Updates";

            // Shown as the installed version and also used as the baseline in isReleaseNewer.
            currentRelease = Controller.Constants.GlobalVars.productReleaseVersion;

            // Default placement path: the user's desktop.
            specifyPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

            // Both predicates read isDownloading, so the download and quit buttons grey out
            // together while a download runs.
            _downloadCommand = new AsyncRelayCommand(download, () => !isDownloading);
            _quitCommand = new RelayCommand(quit, () => !isDownloading);

            browsePathCommand = new RelayCommand(_ => browsePath());
            releaseNotesCommand = new RelayCommand(_ => showReleaseNotes());

            // Starts the bar in determinate mode at "0%" before any download.
            resetProgress();

            // Resolve the latest version (header ProdVer of sc 5) to drive the newer-than visual cue.
            _ = loadLatestReleaseInfoAsync();
        }

        #region Update check (header ProdVer — body "T" then headers)

        /// <summary>
        /// Resolves the latest remote release version from the RWS response header ProdVer
        /// and decides whether it is newer than this app.
        /// </summary>
        private async Task loadLatestReleaseInfoAsync()
        {
            // State is cleared first, so any failed or empty lookup leaves "Not available yet"
            // shown, no update flagged and downloads refused.
            _latestReleaseVersion = null;
            latestRelease = LATEST_UNAVAILABLE;
            isUpdateAvailable = false;

            // ConfigureAwait(true) resumes on the captured UI context, so the bound property
            // setters below run on the UI thread.
            var resp = await rwsCall("5").ConfigureAwait(true);
            // A null response (the call threw) or any body other than "T" yields no version.
            var latest = resp?.body == "T" ? rwsHeader(resp, "ProdVer") : null;

            if (string.IsNullOrWhiteSpace(latest)) return;

            _latestReleaseVersion = latest;
            latestRelease = latest;
            // For example, latest "3.2" against current "3.1" flags an update, while "3.1" against
            // "3.1" does not.
            isUpdateAvailable = isReleaseNewer(latest, Controller.Constants.GlobalVars.productReleaseVersion);
        }

        /// <summary>Calls the RWS with the given service code and Platform=26.</summary>
        private async Task<CrossCutting.API.DTOs.ApiDTO.APIResponseDTO<string>> rwsCall(string sc)
        {
            try
            {
                var url = ApiConfig.getUrl(ApiServiceType.RWS);
                // The anonymous object supplies the service code and Platform as string request
                // parameters.
                var parameters = new { sc, Platform = 26.ToString() };
                return await _api.GetAsync<string>(url, ApiServiceType.RWS, parameters).ConfigureAwait(true);
            }
            catch
            {
                // Every failure, whether bad configuration, network or parse, collapses to null,
                // and each caller reads null as "not available".
                return null;
            }
        }

        private static string rwsHeader(CrossCutting.API.DTOs.ApiDTO.APIResponseDTO<string> resp, string key)
        {
            // Header names are matched case-insensitively and the first match wins. A response
            // without headers gives null.
            if (resp?.responseHeaders == null) return null;
            foreach (var kv in resp.responseHeaders)
                if (string.Equals(kv.Key, key, StringComparison.OrdinalIgnoreCase))
                    return kv.Value;
            return null;
        }

        /// <summary>
        /// True when <paramref name="latest"/> is a newer version than
        /// <paramref name="current"/> (compares the first two dotted numeric segments).
        /// </summary>
        private static bool isReleaseNewer(string latest, string current)
        {
            // Only major and then minor are compared, so "2.5.9" against "2.5.1" is not newer.
            var (l1, l2) = parseDotted(latest);
            var (c1, c2) = parseDotted(current);
            if (l1 > c1) return true;
            if (l1 == c1 && l2 > c2) return true;
            return false;
        }

        private static (int a, int b) parseDotted(string ver)
        {
            // Any segment that fails to parse stays 0, because TryParse writes 0 on failure. So
            // "v3.1" parses as (0,1), and null or blank parses as (0,0).
            int a = 0, b = 0;
            if (!string.IsNullOrWhiteSpace(ver))
            {
                var parts = ver.Trim().Split('.');
                if (parts.Length > 0) int.TryParse(parts[0], out a);
                if (parts.Length > 1) int.TryParse(parts[1], out b);
            }
            return (a, b);
        }
        #endregion

        #region Progress
        private void setProgress(double percent)
        {
            // Reports are clamped to 0..100, and the text truncates, so 99.9 shows "99%" and 120
            // shows "100%".
            if (percent < 0) percent = 0;
            if (percent > 100) percent = 100;

            // The first report switches the bar out of the indeterminate mode set when a download
            // starts.
            isProgressIndeterminate = false;
            downloadProgress = percent;
            progressText = $"{(int)percent}%";
        }

        private void resetProgress(bool indeterminate = false)
        {
            isProgressIndeterminate = indeterminate;
            downloadProgress = 0;
            // Indeterminate mode shows no percentage text.
            progressText = indeterminate ? "" : "0%";
        }
        #endregion

        #region Release notes (header Description)

        /// <summary>
        /// Opens the release-notes URL (header Description of sc 6) in the system browser.
        /// </summary>
        private async void showReleaseNotes()
        {
            // Follows the same "T"-then-header pattern as the version lookup, with service code 6
            // and the Description header.
            var resp = await rwsCall("6").ConfigureAwait(true);
            var url = resp?.body == "T" ? rwsHeader(resp, "Description") : null;

            if (string.IsNullOrWhiteSpace(url))
            {
                PopupService.Instance.ShowInfo("Release Notes", "Release notes are not available right now.");
                return;
            }

            try
            {
                // UseShellExecute hands the URL to the shell, which opens it with the default
                // handler for that kind of address.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Failure to launch the handler is reported, not rethrown, because this is an
                // async void method.
                PopupService.Instance.ShowError("Release Notes", ex.Message);
            }
        }
        #endregion

        #region Browse & Download

        /// <summary>Folder picker bound to Select &amp; Specify Path.</summary>
        private void browsePath()
        {
            // The using block disposes the dialog. Cancelling leaves specifyPath unchanged.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Select download path" })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    specifyPath = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Validates the target folder, asks for confirmation and then tries the
        /// online RWS download (sc 7: Description + FileName from the response headers).
        /// </summary>
        private async Task download()
        {
            // Guards against re-entry in addition to the command's CanExecute predicate.
            if (isDownloading) return;

            // Folder checks before the confirmation.
            if (string.IsNullOrWhiteSpace(specifyPath))
            {
                PopupService.Instance.ShowWarning("Check SYTERIA Updates", "Please specify a folder to download the setup to.");
                return;
            }

            try
            {
                // Path errors thrown while checking the folder fall to the catch below and are
                // reported as an inaccessible folder.
                if (!System.IO.Directory.Exists(specifyPath.Trim()))
                {
                    PopupService.Instance.ShowWarning("Check SYTERIA Updates",
                        "The specified download folder does not exist. Please choose an existing folder.");
                    return;
                }
            }
            catch
            {
                PopupService.Instance.ShowWarning("Check SYTERIA Updates",
                    "The specified download folder is not accessible. Please choose another folder.");
                return;
            }

            // The download is refused while the latest version is unknown.
            if (string.IsNullOrWhiteSpace(_latestReleaseVersion))
            {
                // loadLatestReleaseInfoAsync is called only from the constructor, so if that
                // lookup failed, downloads stay refused for this view model.
                PopupService.Instance.ShowInfo("Check BUSY Updates",
                    "The latest setup is not available for download yet. Please try again later.");
                return;
            }

            // Declining returns before any download state is touched.
            var confirmed = PopupService.Instance.AskYesNo(
                $"Start downloading SYTERIA full setup?\n({SIZE_FULL})",
                "Download !!");
            if (!confirmed) return;

            try
            {
                // Set before the first await so both commands are disabled at once.
                isDownloading = true;
                downloadStatusText = "Please wait.... Download in Progress";
                // The bar stays indeterminate until a progress value arrives through setProgress.
                resetProgress(indeterminate: true);

                // Progress<double> created on the UI thread posts each setProgress call back to
                // that thread.
                var progress = new Progress<double>(setProgress);

                // A false result means the service refused or was unreachable. HTTP and file-write
                // exceptions propagate to the catch below.
                var downloaded = await performDownloadAsync(progress);

                if (downloaded)
                {
                    // Falls back to the folder when _lastSavedFile is null.
                    PopupService.Instance.ShowSuccess(
                        "Downloaded Successfully !!",
                        $"Latest setup has been downloaded successfully at '{_lastSavedFile ?? specifyPath}'.\n\n" +
                        "Kindly exit SYTERIA and run the downloaded Setup to update 'SYTERIA'.");
                }
                else
                {
                    // RWS refused / unreachable / body not "T": report that the download is unavailable.
                    PopupService.Instance.ShowInfo(
                        "Check SYTERIA Updates",
                        "Online update download is not available yet. It will be enabled once the update service is live.");
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Unable to Download !!", ex.Message);
            }
            finally
            {
                // Always restores the idle state, which re-enables the download and quit commands.
                isDownloading = false;
                downloadStatusText = "";
                resetProgress();
            }
        }

        /// <summary>
        /// Reads the download URL (header Description) and file name (header FileName)
        /// from sc 7 and saves the setup into the selected folder.
        /// Returns false when update info is unavailable (RWS error / body not "T" or
        /// no Description).
        /// </summary>
        private async Task<bool> performDownloadAsync(IProgress<double> progress)
        {
            // A null response or any body other than "T" ends here with false, before any file is
            // touched.
            var resp = await rwsCall("7").ConfigureAwait(true);
            if (resp?.body != "T") return false;

            var downloadURL = rwsHeader(resp, "Description");
            var fileName = rwsHeader(resp, "FileName");
            if (string.IsNullOrWhiteSpace(downloadURL)) return false;
            // Keeps only the last path segment, so a header of "a\\b\\setup.exe" becomes
            // "setup.exe" and the file lands directly in the chosen folder.
            if (!string.IsNullOrWhiteSpace(fileName)) fileName = System.IO.Path.GetFileName(fileName);
            // An empty name, ".", or ".." falls back to the default setup file name.
            if (string.IsNullOrWhiteSpace(fileName) || fileName.Trim() == "." || fileName.Trim() == "..")
                fileName = "SyteRiaSetup.exe";

            // Assigned before the request starts, so it holds this path even if the download then
            // fails.
            _lastSavedFile = System.IO.Path.Combine(specifyPath, fileName);

            // With no timeout, a large download is never cut off by the client. The whole body is
            // held in memory and then written, replacing any existing file of that name.
            using (var http = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan })
            {
                var bytes = await http.GetByteArrayAsync(downloadURL).ConfigureAwait(true);
                System.IO.File.WriteAllBytes(_lastSavedFile, bytes);
            }

            return true;
        }
        #endregion

        private void quit()
        {
            // Repeats the command's CanExecute guard for direct calls.
            if (isDownloading)
            {
                PopupService.Instance.ShowWarning("Check SYTERIA Updates",
                    "A download is in progress. Please wait for it to finish before closing.");
                return;
            }

            NavigationService.Instance.GoBack();
        }
    }
}
