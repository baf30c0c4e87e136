/*
 * Runs the "Rewrite Books" operation for the current company and financial year behind a screen
 * that shows simulated progress. onStart is the single path through the file. It sets the global
 * exclusive-operation flag, optionally clears cloud-sync state, writes start and end lines to a
 * text log in the export folder, and runs BusyObj.cRewrite.RewriteBooks on a dedicated STA thread
 * while the UI thread stays free. A DispatcherTimer moves the bar toward 90% during the run, then
 * completeProgressBarAsync carries it to 100% before the result popup. Once the main try block is
 * reached, the finally block resets state and raises CloseRequested, so the view closes after the
 * attempt whatever its outcome.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.BusyObjects;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class FrmRewriteViewModel : ViewModelBase
    {
        #region Fields
        private string _messageText;
        private double _progressPercentage;
        private string _progressText;
        private Visibility _progressBarVisibility;
        private string _startButtonText;
        private bool _isRunning;
        /// <summary>
        /// Set only while the rewrite runs: startProgressTimer creates it and stopProgressTimer
        /// clears it to null, so a null value means no ticking timer.
        /// </summary>
        private DispatcherTimer _progressTimer;
        /// <summary>
        /// Fraction of the remaining gap to PROGRESS_CAP added on each 100 ms tick, so the bar
        /// slows as it nears the cap.
        /// </summary>
        private const double SMOOTHING_FACTOR = 0.005;
        /// <summary>
        /// Ceiling for the simulated progress while the real work's progress is unknown; the last
        /// stretch is shown only after completion.
        /// </summary>
        private const double PROGRESS_CAP = 90;
        #endregion

        #region Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string MessageText
        {
            get => _messageText;
            set => SetProperty(ref _messageText, value);
        }

        public double ProgressPercentage
        {
            get => _progressPercentage;
            set => SetProperty(ref _progressPercentage, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }

        public Visibility ProgressBarVisibility
        {
            get => _progressBarVisibility;
            set => SetProperty(ref _progressBarVisibility, value);
        }

        public string StartButtonText
        {
            get => _startButtonText;
            set => SetProperty(ref _startButtonText, value);
        }

        public bool IsRunning
        {
            get => _isRunning;
            set => SetProperty(ref _isRunning, value);
        }

        /// <summary>
        /// Can execute only while IsRunning is false, through canStart.
        /// </summary>
        public ICommand StartCommand { get; }
        #endregion

        #region Events
        /// <summary>
        /// Raised by the back command when no rewrite is running, and at the end of onStart's
        /// finally block.
        /// </summary>
        public event EventHandler CloseRequested;
        #endregion

        /// <summary>
        /// Starts idle, with the progress bar collapsed and the Start label shown; the top bar's
        /// back arrow is wired to backCommandExecute.
        /// </summary>
        public FrmRewriteViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Rewrite Books",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            StartButtonText = "Start";
            MessageText = "Estimated time depends on company size. This may take several minutes.";
            ProgressPercentage = 0;
            ProgressText = "";
            ProgressBarVisibility = Visibility.Collapsed;
            IsRunning = false;

            StartCommand = new RelayCommand(
                _ => onStart(),
                _ => canStart()
            );
        }

        #region Command Handlers
        /// <summary>
        /// Refuses to close during a rewrite; otherwise clears the exclusive-operation flag that
        /// onStart sets, then asks the view to close.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (IsRunning)
            {
                PopupService.Instance.ShowWarning("Process Running", "Please wait for the rewrite process to complete.");
                return;
            }
            Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool canStart()
        {
            return !IsRunning;
        }

        /// <summary>
        /// async void handler: every step up to the first await runs on the UI thread, and the
        /// method returns to the caller at the first await.
        /// </summary>
        private async void onStart()
        {
            bool retval = true;
            Controller.Constants.GlobalVars.exclusiveOperationInProgress = true;

            // With cloud sync on, the user must agree to clear the incremental sync tables and
            // force a new bulk upload first; declining or a failure clears the exclusive flag and
            // returns before the UI enters the running state or CloseRequested is raised.
            if (Controller.Constants.CompSettings.EnableCloudSync == true)
            {
                if (PopupService.Instance.AskYesNo("Since you have chosen to Rewrite your Data, Data must be uploaded on Mobile App Server again using the 'Bulk Upload' utility. Do you wish to continue ?", "Delete Uploaded Mobile App Data ?") == true)
                {
                    var csService = new Controller.Services.CloudSyncService();
                    try
                    {
                        csService.CleanCloudSyncIncrTables();

                        csService.EnforceCloudSyncBulkUpload();
                    }
                    catch (Exception ex)
                    {
                        retval = false;
                        Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                        PopupService.Instance.ShowError("Error", "Error during rewrite: " + ex.Message);
                    }
                }
                else
                {
                    retval = false;
                    Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                }
            }

            if (retval == false)
            {
                return;
            }

            // Switches the screen to its running look; IsRunning also disables StartCommand and
            // blocks the back command.
            IsRunning = true;
            StartButtonText = "Running...";
            ProgressPercentage = 0;
            ProgressText = "0%";
            ProgressBarVisibility = Visibility.Visible;

            string strErrorMsg = "";
            bool bRetVal = false;

            string _CompName = Controller.Constants.GlobalVars.compName;
            string _CompCode = Controller.Constants.GlobalVars.compCode;
            int _yy = Controller.Constants.GlobalVars.curFy;
            // For curFy 24 this gives "F.Y. 24-25"; the log file name below uses the same pair,
            // for example "REWRITE" + compCode + "(24-25).TXT".
            string _FinancialYear = "F.Y. " + _yy.ToString() + "-" + (_yy + 1).ToString();
            string _strMessage = "";

            // A path error is only shown as a warning; the returned folder is still used to build
            // the log file path.
            var dir = Controller.Helpers.GSTFunc.GetAppPathForExport(out string _strError);
            if (!string.IsNullOrEmpty(_strError))
            {
                PopupService.Instance.ShowWarning("Export Path", _strError);
            }
            string _fileName = "REWRITE" + _CompCode + "(" + _yy + "-" + (_yy + 1) + ").TXT";
            string _filePath = Path.Combine(dir, _fileName);

            try
            {
                // init log file
                DateTime _now = DateTime.Now;
                string _nowDateStr = _now.ToString("dd-MMM-yyyy");
                _now = DateTime.Now;
                string _nowTimeStr = _now.ToString("HH:mm:ss");
                // Logging failures are swallowed so an unwritable log file cannot stop the
                // rewrite.
                try
                {
                    using (var _outStream = new StreamWriter(_filePath, true))
                    {
                        _outStream.WriteLine("\r\nRewrite Books started on company '" + _CompName + "', " + _FinancialYear + ", on " + _nowDateStr + " at " + _nowTimeStr + "\r\n");
                    }
                }
                catch { }

                _strMessage = "'Rewrite Books' started on " + _nowDateStr + " at " + _nowTimeStr;

                // Records the start in the admin task log under task code M06-05; the message is
                // cleared afterwards because the completion message later appends _strMessage.
                BusyObj.os.SaveAdminTaskUserLog("M06-05", _strMessage, "", 3, _strMessage);
                _strMessage = "";

                // Set busy states
                MainWindowViewModel.Instance.BulkProcessStarted = true;
                PopupService.Instance.ShowBusyOverlay("Rewrite Books process is running. Please wait...", "", false, false);
                Mouse.OverrideCursor = Cursors.Wait;

                // Start progress timer
                MessageText = "Rewriting Books... Please wait.";
                startProgressTimer();

                // Capture values for thread-safe passing
                int yy = Controller.Constants.GlobalVars.curFy;
                string path = Controller.Constants.GlobalVars.dataPath + _CompCode;

                // Record file state before
                long fileSizeBefore = 0;
                // Measured after the start line is written, so only writes made during the rewrite
                // itself change the size compared later.
                try
                {
                    if (File.Exists(_filePath))
                        fileSizeBefore = new FileInfo(_filePath).Length;
                }
                catch { }

                // Run on STA thread
                long fileSizeAfter = 0;
                try
                {
                    try
                    {
                        // The company repository's DB context is disposed before the rewrite and
                        // rebuilt with refreshDbContextForFY afterwards on both outcomes; a
                        // disposal failure is ignored.
                        Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>().disposeDbContext();
                    }
                    catch { }

                    // Awaiting keeps the dispatcher free, so the progress timer keeps ticking;
                    // bRetVal and strErrorMsg are written by the worker and read only after the
                    // await resumes.
                    await runOnStaThreadAsync(() =>
                    {
                        string strError = "";
                        bRetVal = (bool)BusyObj.cRewrite.RewriteBooks(path, yy, ref strError);
                        strErrorMsg = strError;
                    });
                }
                catch (Exception ex)
                {
                    // An exception thrown inside RewriteBooks reaches here through the task that
                    // runOnStaThreadAsync faults, and is treated like a false result.
                    strErrorMsg = ex.Message;
                    bRetVal = false;
                }

                // Record file state after
                try
                {
                    // Taken before the completion line is appended, so growth over fileSizeBefore
                    // means the rewrite itself wrote to the log.
                    if (File.Exists(_filePath))
                        fileSizeAfter = new FileInfo(_filePath).Length;
                }
                catch { }

                Mouse.OverrideCursor = null;

                // finish log file
                _now = DateTime.Now;
                _nowDateStr = _now.ToString("dd-MMM-yyyy");
                _now = DateTime.Now;
                _nowTimeStr = _now.ToString("HH:mm:ss");
                try
                {
                    using (var _outStream = new StreamWriter(_filePath, true))
                    {
                        _outStream.WriteLine("\r\nRewrite Books completed on company '" + _CompName + "', " + _FinancialYear + ", on " + _nowDateStr + " at " + _nowTimeStr + "\r\n\r\n\r\n\r\n\r\n");
                    }
                }
                catch { }

                // _strMessage is empty at this point, so only the completion date and time are
                // logged.
                _strMessage = "'Rewrite Books' completed on " + _nowDateStr + " at " + _nowTimeStr + _strMessage;

                if (bRetVal == true)
                {
                    BusyObj.os.SaveAdminTaskUserLog("M06-05", _strMessage, "", 3, _strMessage);

                    // Action 12 is saved with false on success and true on failure.
                    BusyObj.os1.SaveActionData(12, false);

                    // Refresh DB context
                    var companyService = new Controller.Services.CompanyService();
                    companyService.refreshDbContextForFY(_yy);

                    try
                    {
                        string loginUserName = Controller.Constants.GlobalVars.currUser;
                        var _UserService = new Controller.Authorization.AuthServices.UserService();
                        if (_UserService.checkIfUserExists(loginUserName))
                        {
                            BusyObj.fi1.setBusyUserProfile(loginUserName);
                        }
                    }
                    catch { }

                    if (Controller.Constants.CompSettings.EnableCloudSync == true)
                    {
                        try
                        {
                            // If CloudSyncUID does not parse, lstid stays 0 and is passed on as
                            // is; any cloud cleanup error is ignored since the rewrite has already
                            // succeeded.
                            long.TryParse(Controller.Constants.CompSettings.CloudSyncUID, out var lstid);
                            var csLoginService = Controller.Services.CSLoginService.Instance;
                            string retErrMess = null;
                            csLoginService.DeleteCloudSyncDataForBulkUpload(lstid, Controller.Constants.CompSettings.CloudSyncServiceURL, ref retErrMess);

                            var csService = new Controller.Services.CloudSyncService();
                            csService.EnforceCloudSyncBulkUpload();
                            csService.CleanUpCloudSyncTables();
                        }
                        catch { }
                    }

                    MessageText = "Rewrite completed successfully.";
                    // Awaited before hiding the overlay so the bar visibly reaches 100% before the
                    // success popup.
                    await completeProgressBarAsync();
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowSuccess("Books Rewrite Successful !", "Books have been rewritten successfully.");
                }
                else
                {
                    // The failure path still refreshes the DB context, because it was disposed
                    // before the rewrite.
                    try
                    {
                        var companyService = new Controller.Services.CompanyService();
                        companyService.refreshDbContextForFY(_yy);
                    }
                    catch { }

                    await completeProgressBarAsync();
                    PopupService.Instance.HideBusyOverlay();
                    PopupService.Instance.ShowWarning("Could Not Rewrite Books !", "Could not rewrite books ( " + strErrorMsg + " ).");

                    // Saved after the warning is dismissed; the message text keeps the error for
                    // the screen.
                    BusyObj.os1.SaveActionData(12, true);

                    MessageText = "Error: " + strErrorMsg;
                }

                // Check if incomplete/corrupted vouchers were deleted
                if (bRetVal && File.Exists(_filePath))
                {
                    try
                    {
                        if (fileSizeAfter > fileSizeBefore)
                        {
                            if (PopupService.Instance.AskYesNo("Incomplete/Corrupted vouchers have been deleted. Information regarding those vouchers has been written in the file '" + _fileName + "'. Do you want to open this file ?", "Incomplete/Corrupted Vouchers"))
                            {
                                Process.Start(new ProcessStartInfo
                                {
                                    FileName = _filePath,
                                    UseShellExecute = true
                                });
                            }
                        }
                    }
                    catch { }
                }

                // dont create log for login/logout in the Main App
                try
                {
                    // Both calls are made in this order, each in its own try so a failure in one
                    // does not skip the other.
                    BusyObj.os.DontCreateLog(false);
                }
                catch { }
                try
                {
                    BusyObj.os.DontCreateLog(true);
                }
                catch { }
            }
            catch (Exception ex)
            {
                // The success and failure branches stop the timer through
                // completeProgressBarAsync; this path stops it directly.
                stopProgressTimer();
                Mouse.OverrideCursor = null;
                MessageText = "Error: " + ex.Message;
                PopupService.Instance.ShowError("Error", "Error during rewrite: " + ex.Message);
            }
            finally
            {
                // Runs whether the rewrite succeeded, failed or threw, so the overlay is hidden,
                // the busy flags and button are reset and the window closes in every case.
                PopupService.Instance.HideBusyOverlay();
                MainWindowViewModel.Instance.BulkProcessStarted = false;
                IsRunning = false;
                StartButtonText = "Start";
                Controller.Constants.GlobalVars.exclusiveOperationInProgress = false;
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Created on the UI thread, so ticks run on the dispatcher and update bound properties
        /// directly, every 100 ms.
        /// </summary>
        private void startProgressTimer()
        {
            _progressTimer = new DispatcherTimer();
            _progressTimer.Interval = TimeSpan.FromMilliseconds(100);
            _progressTimer.Tick += progressTimer_Tick;
            _progressTimer.Start();
        }

        /// <summary>
        /// Unhooks the handler and drops the timer; safe to call repeatedly because of the null
        /// check.
        /// </summary>
        private void stopProgressTimer()
        {
            if (_progressTimer != null)
            {
                _progressTimer.Stop();
                _progressTimer.Tick -= progressTimer_Tick;
                _progressTimer = null;
            }
        }

        /// <summary>
        /// Stops the simulated timer, then climbs in steps of at least 2 points and 15% of the gap.
        /// From 80 the bar goes 83, 85.55, 87.72, then rises 2 at a time to 99.72, where the loop
        /// ends. The value is then set to exactly 100 and held for 250 ms.
        /// </summary>
        private async Task completeProgressBarAsync()
        {
            stopProgressTimer();

            // Smoothly accelerate to 100% — fast at first, decelerating toward the end
            while (ProgressPercentage < 99.5)
            {
                double increment = Math.Max(2.0, (100 - ProgressPercentage) * 0.15);
                ProgressPercentage += increment;
                ProgressText = Math.Floor(ProgressPercentage) + "%";
                await Task.Delay(15);
            }

            ProgressPercentage = 100;
            ProgressText = "100%";
            await Task.Delay(250);
        }

        /// <summary>
        /// Each tick keeps 99.5% of the gap: from 0 the first tick adds 0.45, at 50 it adds 0.2,
        /// and after 100 ticks (about 10 s) the bar shows roughly 35%.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            // Asymptotic progress: progress += (remaining gap) * 0.5%
            // Asymptote at 90% — never reaches it because smoothing keeps approaching
            ProgressPercentage += (PROGRESS_CAP - ProgressPercentage) * SMOOTHING_FACTOR;
            ProgressText = Math.Floor(ProgressPercentage) + "%";
        }

        /// <summary>
        /// Starts a new STA thread for each call; the returned task completes when the action
        /// returns, or faults with the action's exception so that an await rethrows it to onStart.
        /// </summary>
        private Task runOnStaThreadAsync(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            var thread = new System.Threading.Thread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }
        #endregion
    }
}
