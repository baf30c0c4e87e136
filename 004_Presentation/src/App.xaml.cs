/*
 * WPF application class that starts the program and guards it against unhandled errors. The
 * constructor registers an assembly resolver, shows a splash window on its own STA thread, routes
 * ComDispatcher work to the UI dispatcher and hooks three global exception events. OnStartup then
 * wires database-context callbacks, the native DLL path, font sizes, theme, configuration,
 * services and company data, and only then creates and shows MainWindow. primeSecurityCompCodeStr
 * reads a possibly password-protected security or data-path file and publishes the result through
 * GlobalVars. Unhandled exceptions first pass through tryRecoverFromStaleConnection, which may
 * rebuild the database contexts and suppress the error; a static tick field enforces a 30-second
 * cooldown after a failed rebuild.
 */
using Controller.BusyObjects;
using Controller.Constants;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Controller.Helpers;
using Controller.DTOs;
using Presentation.DatabaseInitializer;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Threading;
using Controller.Services;
using Controller.Registry;
using Controller.Interfaces;

namespace Presentation
{
    public partial class App : Application
    {
        const string SingleInstanceMutexName = "BusyMagic_SingleInstance_E7A3F2D1-9B4C-4F8A-A2E5-7D6C8B1F3A09";
        static Mutex _singleInstanceMutex;
        bool _isDuplicateInstance;
        /// <summary>
        /// UTC ticks of the most recent failed recovery attempt; 0 means no failure is recorded or
        /// the last attempt succeeded. It is read and written only through Interlocked, because the
        /// exception handlers can run on different threads.
        /// </summary>
        static long _lastRecoveryFailureUtcTicks;

        /// <summary>
        /// Used by OnStartup to add the architecture-specific native folder to the DLL search path.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern bool SetDllDirectory(string lpPathName);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        /// <summary>
        /// Win32 show command passed to ShowWindow to restore a minimised window to its normal size
        /// and position.
        /// </summary>
        const int SW_RESTORE = 9;
        public App()
        {
            // Install the AssemblyResolve handler before the splash thread
            // begins loading its window, so assemblies it pulls in can be
            // resolved from the application directory.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromAppDir;
            // The splash is started before the exception handlers below are attached, so an
            // exception thrown inside showSplash itself, such as from printer detection, is not
            // routed through them.
            showSplash();

            // Each action handed to ComDispatcher runs synchronously on this application's
            // dispatcher through Invoke, so the caller blocks until the UI thread has run it.
            ComDispatcher.Initialize(action => Dispatcher.Invoke(action));
            // Three handlers cover UI-thread exceptions, exceptions on any other thread, and
            // faulted tasks whose exceptions were never observed.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        /// <summary>
        /// Printer detection runs on the calling thread; the splash window then gets a separate
        /// thread with its own dispatcher loop, so it can keep rendering while the main thread is
        /// busy in OnStartup.
        /// </summary>
        private void showSplash()
        {
            CommonFnc.DetectDefaultPrinter();

            var splashThread = new Thread(() =>
            {
                var splashWindow = new Views.frmSplashNew();
                // Ending the splash thread's dispatcher when the window closes lets Dispatcher.Run
                // return, so the thread finishes instead of pumping messages forever.
                splashWindow.Closed += (s, e) => splashWindow.Dispatcher.InvokeShutdown(); // safety
                splashWindow.Show();
                splashWindow.Activate();
                // Blocks this thread, pumping messages for the splash window, until InvokeShutdown
                // is called.
                System.Windows.Threading.Dispatcher.Run();
            });

            // WPF windows require a single-threaded apartment, and the apartment state must be set
            // before Start.
            splashThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive, so the splash can never hold
            // the application open after the main thread ends.
            splashThread.IsBackground = true;
            splashThread.Start();
        }

        // Bring another running instance of this program to the foreground.
        // Walks the process list for any other process with the same name and
        // restores its main window.
        static void BringExistingInstanceToFront()
        {
            try
            {
                var current = Process.GetCurrentProcess();
                // Processes are matched by executable name; the loop stops at the first other
                // process that has a main window, so at most one instance is brought forward.
                foreach (var p in Process.GetProcessesByName(current.ProcessName))
                {
                    if (p.Id == current.Id) continue;
                    var h = p.MainWindowHandle;
                    if (h == IntPtr.Zero) continue;
                    if (IsIconic(h)) ShowWindow(h, SW_RESTORE); // un-minimise
                    SetForegroundWindow(h);
                    return;
                }
            }
            catch { /* best-effort */ }
        }

        /// <summary>
        /// The order matters: services, resources and theme are prepared while shutdown is
        /// explicit, and the main window is created only at the end.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Each time a database context is created the OCR batch scan is stopped and the
            // keep-alive service started; disposing a context stops both.
            DbContextLifecycle.OnContextInitialized = () =>
            {
                Services.OcrBatchScanService.Stop();
                Services.CompanyKeepAliveService.Start();
            };
            DbContextLifecycle.OnContextDisposing = () =>
            {
                Services.OcrBatchScanService.Stop();
                Services.CompanyKeepAliveService.Stop();
            };

            // Native DLLs live in x64/ or x86/ subfolders. Put that folder on the
            // DLL search path so the loader can find the architecture-specific
            // native dependencies.
            try
            {
                // IntPtr.Size is 8 in a 64-bit process, so a 64-bit run picks BaseDirectory\x64
                // and a 32-bit run picks BaseDirectory\x86.
                var archFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                    IntPtr.Size == 8 ? "x64" : "x86");
                // If the folder is absent the search path is left unchanged, and any exception is
                // swallowed, so startup continues either way.
                if (Directory.Exists(archFolder))
                    SetDllDirectory(archFolder);
            }
            catch { }

            // Font resources are written before the theme is applied and before any main window is
            // built, so the first window already uses the adjusted sizes.
            AdjustFontSizesForResolution();

            // Apply saved theme before any window shows.
            Services.ThemeManager.Initialize();

            // Keep the app alive until MainWindow has been shown.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            CrossCutting.Configuration.ApiConfig.initialize();
            GlobalVars.productReleaseVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Wire up the cloud-sync delegates.
            Helpers.CloudSyncUIHelper.InitializeCloudSyncDelegates();
            // A single instance is registered for the whole session, and the Exit handler below
            // clears it when the application ends.
            var holdVoucherService = new HoldVoucherService();
            ServiceRegistry.Register<IHoldVoucherService>(holdVoucherService);
            this.Exit += (s, a) => holdVoucherService.ClearAll();

            // Start idle/mouse/keyboard activity tracking.
            Services.UserActivityTracker.Initialize();

            // Every failure in this block is swallowed, so license, company or cleanup errors
            // never prevent the main window from being shown.
            try
            {
                GlobalVars.licenseDetDTO = Helpers.CommonFunctions.getLicenseDet();

                var createDbConfigession = new DbConfigSetter();
                createDbConfigession.loadCompRep();

                ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>();

                // Temp-file cleanup runs after the company configuration has been loaded.
                CleanupBusyMagicTempFiles();
            }
            catch { }

            var mainWindow = new MainWindow();
            this.MainWindow = mainWindow;
            // Shutdown mode switches only after MainWindow is assigned, so closing the main window
            // from now on ends the application.
            this.ShutdownMode = System.Windows.ShutdownMode.OnMainWindowClose;
            mainWindow.Show();
        }

        /// <summary>
        /// Each cleanup step has its own try, so a failure in one does not skip the other or skip
        /// base.OnExit.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try { Services.CompanyKeepAliveService.Stop(); } catch { }
            try { TempImageFileTracker.deleteAll(); } catch { }
            base.OnExit(e);
        }

        /// <summary>
        /// Both code strings are cleared first, so values from an earlier call never survive a
        /// failed read. Provider 1 reads the data-path file; any other provider reads the server
        /// security file. True means no file is configured or the file was read successfully.
        /// </summary>
        public bool primeSecurityCompCodeStr()
        {
            GlobalVars.securityCompCodeStr = "";
            GlobalVars.dataPathCompCodeStr = "";

            if (GlobalVars.provider == (short)1)
            {
                return primeDataPathInfo();
            }
            else
            {
                return primeServerInfo();
            }
        }

        private bool primeServerInfo()
        {
            try
            {
                SqlDTO serverDBInfo = FileReader.getSqlCredentials();
                // A missing SQL configuration, a mode other than 2 or a blank path means no
                // security file applies: the block flag is cleared and startup continues.
                if (serverDBInfo == null || serverDBInfo.mode != 2 || string.IsNullOrWhiteSpace(serverDBInfo.securityFilePath))
                {
                    GlobalVars.securityFileBlocked = false;
                    return true;
                }

                if (!System.IO.File.Exists(serverDBInfo.securityFilePath))
                {
                    surfaceSecurityFileFailure("File '" + serverDBInfo.securityFilePath + "' is missing on your computer.", false);
                    return false;
                }

                // A password mode of 1 makes each attempt prompt the user; otherwise the file is
                // read without asking.
                int passwordMode = SecurityFileHelper.getPasswordMode(serverDBInfo.securityFilePath);

                string passwordString;
                while (true)
                {
                    // Reset on every attempt, so when no prompt is needed a single-space string is
                    // passed to readSecurityFile.
                    passwordString = " ";

                    if (passwordMode == 1)
                    {                      
                        passwordString = Services.PopupService.Instance.ShowPasswordInputSync("Security File Password", "This Security File is password protected.\nEnter password:");
                        // Null or empty input from the prompt ends the loop as a failure and
                        // blocks the security file.
                        if (passwordString == null || passwordString == "")
                        {
                            surfaceSecurityFileFailure("Invalid Security File.", false);
                            return false;
                        }
                    }

                    string unix, cpu, hd, sysKey, secStr;
                    int maxCompAlwd;
                    string securityFileError;
                    // Only secStr is used from the outputs; the machine and limit values read here
                    // are discarded.
                    if (SecurityFileHelper.readSecurityFile(serverDBInfo.securityFilePath, passwordString,
                            out unix, out cpu, out hd, out sysKey, out secStr, out maxCompAlwd, out securityFileError))
                    {
                        // A null code is stored as an empty string, so later readers never see
                        // null.
                        GlobalVars.securityCompCodeStr = secStr ?? "";
                        GlobalVars.securityFileBlocked = false;
                        return true;
                    }
                    // Only the exact error text "Password is invalid." in password mode 1
                    // re-prompts; the loop repeats until the file opens, the input is empty or a
                    // different error occurs.
                    if (passwordMode == 1 && securityFileError == "Password is invalid.")
                    {
                        Services.PopupService.Instance.ShowMessageWithResultSync(ViewModels.MessageBoxType.Attention,"Invalid Password !", "Security File Password is invalid, Please specify a valid password.", "OK", "", false);
                        continue;
                    }
                    surfaceSecurityFileFailure(securityFileError, false);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, shown to the user, and treated the same as an
                // unreadable file.
                LogException(ex, "primeServerInfo");
                surfaceSecurityFileFailure(ex.Message, false);
                return false;
            }
        }

        private bool primeDataPathInfo()
        {
            try
            {
                DataPathDTO dataPathDTO = CommonFnc.getDataPathInfoDirect();
                // Same rule as for the server file: no data path, a mode other than 2 or a blank
                // path means nothing to check.
                if (dataPathDTO == null || dataPathDTO.mode != 2 || string.IsNullOrWhiteSpace(dataPathDTO.securityFilePath))
                {
                    GlobalVars.securityFileBlocked = false;
                    return true;
                }

                if (!System.IO.File.Exists(dataPathDTO.securityFilePath))
                {
                    surfaceSecurityFileFailure("File '" + dataPathDTO.securityFilePath + "' is missing on your computer.", true);
                    return false;
                }

                int passwordMode = SecurityFileHelper.getPasswordMode(dataPathDTO.securityFilePath);
                string passwordString;
                while (true)
                {
                    // As in primeServerInfo, a single space is the password passed when no prompt
                    // is shown.
                    passwordString = " ";

                    if (passwordMode == 1)
                    {
                        passwordString = Services.PopupService.Instance.ShowPasswordInputSync("Data Path File Password", "This Data Path File is password protected.\nEnter password:");
                        if (passwordString == null || passwordString == "")
                        {
                            surfaceSecurityFileFailure("Invalid Data Path File.", true);
                            return false;
                        }
                    }

                    string rawAppDataPath, rawCode;
                    int maxCompAlwd;
                    string securityFileError;
                    // rawAppDataPath and rawCode feed GlobalVars; maxCompAlwd is read but not used
                    // here.
                    if (SecurityFileHelper.readDataPathFile(dataPathDTO.securityFilePath, passwordString,
                            out rawAppDataPath, out rawCode, out maxCompAlwd, out securityFileError))
                    {
                        // A trailing backslash is added when missing, e.g. D:\Data becomes
                        // D:\Data\; a blank path leaves GlobalVars.dataPath unchanged.
                        if (!string.IsNullOrWhiteSpace(rawAppDataPath))
                            GlobalVars.dataPath = rawAppDataPath.EndsWith(@"\") ? rawAppDataPath : rawAppDataPath + "\\";

                        // Strip the first 2 characters from the code.
                        string seedCode = rawCode ?? "";
                        // For example, a raw code of ABXYZ becomes XYZ; a code shorter than two
                        // characters, such as A, is kept whole.
                        if (seedCode.Length >= 2) seedCode = seedCode.Substring(2);
                        GlobalVars.dataPathCompCodeStr = seedCode;
                        GlobalVars.securityFileBlocked = false;
                        return true;
                    }
                    if (passwordMode == 1 && securityFileError == "Password is invalid.")
                    {
                        Services.PopupService.Instance.ShowMessageWithResultSync(ViewModels.MessageBoxType.Attention,"Invalid Password !", "Data Path File Password is invalid, Please specify a valid password.", "OK", "", false);
                        continue;
                    }
                    // Any other read error, including a wrong password when no prompt was shown,
                    // blocks and is reported.
                    surfaceSecurityFileFailure(securityFileError, true);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogException(ex, "primeDataPathInfo");
                surfaceSecurityFileFailure(ex.Message, true);
                return false;
            }
        }

        // Marks the security file as blocked and shows the error to the user.
        private void surfaceSecurityFileFailure(string errMsg, bool isJet)
        {
            // isJet only picks the title, data-path or security file; the message text is shown as
            // given.
            GlobalVars.securityFileBlocked = true;
            Services.PopupService.Instance.ShowMessageWithResultSync(ViewModels.MessageBoxType.Attention,isJet ? "Error Reading Data Path File !" : "Error Reading Security File !", errMsg, "OK", "", false);
        }

        /// <summary>
        /// Delete leftover $tmp*.BDS temp files in the Busy directory.
        /// Files that are still locked or cannot be deleted for lack of
        /// permission are skipped.
        /// </summary>
        private void CleanupBusyMagicTempFiles()
        {
            try
            {
                string busyDir = BusyObj.detectBusyPath();
                // An empty path or a missing directory ends cleanup silently, without logging.
                if (string.IsNullOrEmpty(busyDir) || !System.IO.Directory.Exists(busyDir))
                    return;

                // Only the top directory is searched; files in subfolders are never touched.
                string[] files = System.IO.Directory.GetFiles(busyDir, "$tmp*.BDS", System.IO.SearchOption.TopDirectoryOnly);
                foreach (string path in files)
                {
                    try
                    {
                        // Clear read-only, since a read-only file can't be deleted.
                        var attrs = System.IO.File.GetAttributes(path);
                        // The read-only bit is cleared while all other attributes are kept.
                        if ((attrs & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            System.IO.File.SetAttributes(path, attrs & ~System.IO.FileAttributes.ReadOnly);
                        System.IO.File.Delete(path);
                    }
                    catch (System.IO.IOException) { /* still locked — skip */ }
                    catch (System.UnauthorizedAccessException) { /* permission — skip */ }
                }
            }
            catch (Exception ex)
            {
                // Errors while locating or listing the directory land here, as does any per-file
                // exception other than the two skipped types, which ends the loop early.
                LogException(ex, "CleanupBusyMagicTempFiles");
            }
        }

        /// <summary>
        /// Logs the exception and marks it observed, so the runtime treats it as handled.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogException(e.Exception, "TaskScheduler.UnobservedTaskException");
            e.SetObserved();
        }

        /// <summary>
        /// A successful silent recovery marks the exception handled with no log or popup; otherwise
        /// it is logged, shown, and still marked handled so the application keeps running.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (tryRecoverFromStaleConnection(e.Exception, "DispatcherUnhandledException"))
            {
                e.Handled = true;
                return;
            }
            LogException(e.Exception, "DispatcherUnhandledException");
            Services.PopupService.Instance.ShowError("Application Error",
                $"An unexpected error occurred: {e.Exception.Message}", null);
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            // If ExceptionObject is not an Exception, ex is null, recovery returns false at once,
            // and the log and popup run with placeholder text.
            if (tryRecoverFromStaleConnection(ex, "AppDomain.CurrentDomain.UnhandledException"))
                return;
            LogException(ex, "AppDomain.CurrentDomain.UnhandledException");
            Services.PopupService.Instance.ShowError("Critical Error",
                $"A critical error occurred: {ex?.Message}. The application will now terminate.", null);
        }

        // ─── Stale-COM / stale-EF-connection recovery ─────────────────────────
        // When an unhandled exception comes from a stale database connection inside
        // the EF stack, silently rebuild the contexts via recreateContextsAndCom.
        // If recovery succeeds the exception is suppressed and the user keeps working.
        private bool tryRecoverFromStaleConnection(Exception ex, string source)
        {
            // The checks below run in order and any of them can return false, leaving the caller
            // to log and show the error.
            if (ex == null) return false;
            const int RECOVERY_COOLDOWN_SECONDS = 30;

            // The handlers may fire on a non-UI thread. The recovery body touches
            // UI-thread-only state, so marshal the call to the UI dispatcher first.
            var app = System.Windows.Application.Current;
            // Off the UI thread this method calls itself through Dispatcher.Invoke; that nested
            // call on the UI thread performs every check and the rebuild, and its result is
            // returned here.
            if (app?.Dispatcher != null && !app.Dispatcher.CheckAccess())
            {
                bool result = false;
                try
                {
                    app.Dispatcher.Invoke(() =>
                        result = tryRecoverFromStaleConnection(ex, source));
                }
                catch
                {
                    // Dispatcher may be unavailable during shutdown — let the caller
                    // fall through to its own logging / popup path.
                    result = false;
                }
                return result;
            }

            // Only act on connection-classified failures.
            if (!isStaleConnectionFailure(ex)) return false;

            // Only act when the failure happened inside the EF stack; anything else
            // falls through to the normal error popup.
            if (!failedInsideEfStack(ex)) return false;

            // Only useful when a user session actually exists.
            if (!GlobalVars.userLoggedIn) return false;

            // Don't rebuild contexts while a bulk process is running.
            try
            {
                // When the main view model reports a running bulk process, the contexts are not
                // rebuilt and the error goes to the normal path.
                var vm = Presentation.ViewModels.MainWindowViewModel.Instance;
                if (vm != null && vm.BulkProcessStarted) return false;
            }
            catch { /* if we can't read the field, fall through to recovery */ }

            // Debounce: after a failed recovery, skip further attempts for the
            // cooldown period so repeated failures don't re-enter the rebuild loop.
            var elapsedTicks = System.Threading.Interlocked.Read(ref _lastRecoveryFailureUtcTicks);
            // Zero means no recent failure, so the cooldown check is skipped.
            if (elapsedTicks != 0)
            {
                var fifo = new System.DateTime(elapsedTicks, System.DateTimeKind.Utc);
                // For example, a failure recorded 12 seconds ago gives 12 < 30 and this attempt is
                // skipped and logged; after 31 seconds recovery is tried again.
                if ((System.DateTime.UtcNow - fifo).TotalSeconds < RECOVERY_COOLDOWN_SECONDS)
                {
                    try
                    {
                        CommonFnc.logErrorToFile(
                            "AutoRecover.staleConnection",
                            "Skipping recovery — within " + RECOVERY_COOLDOWN_SECONDS.ToString() + "s cooldown after previous failure. Source: " + source,
                            ex, "tryRecoverFromStaleConnection", "", 0);
                    }
                    catch { /* logging is best-effort */ }
                    return false;
                }
            }
            try
            {
                CommonFnc.logErrorToFile(
                    "AutoRecover.staleConnection",
                    "Detected stale EF/COM connection from " + source + "; rebuilding contexts silently.",
                    ex, "tryRecoverFromStaleConnection", "", 0);
            }
            catch { /* logging is best-effort */ }

            // The previous override cursor is saved so the wait cursor can be undone however
            // recovery ends.
            System.Windows.Input.Cursor prevCursor = null;
            try
            {
                prevCursor = System.Windows.Input.Mouse.OverrideCursor;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            }
            catch { }

            bool okk = false;
            try
            {
                // A null repository gives a null outcome, which counts as failure and starts the
                // cooldown.
                var repo = Controller.Registry.ServiceRegistry
                    .Resolve<Controller.Interfaces.ICompanyRepository>();
                // Outcome-based decision; the step log is written to the error log.
                var outcome = repo?.recreateContextsAndCom();
                okk = outcome != null && outcome.Ok;
                try
                {
                    // The step log is written on both success and failure; on failure a missing
                    // outcome is logged as "<no outcome>".
                    CommonFnc.logErrorToFile(
                        "AutoRecover.staleConnection",
                        okk ? "Recovery OK. Steps: " + outcome.Log
                            : "Recovery FAILED. Steps: " + (outcome?.Log ?? "<no outcome>"),
                        null, "tryRecoverFromStaleConnection", "", 0);
                }
                catch { /* Best effort */ }
            }
            catch (Exception recoveryEx)
            {
                // recreateContextsAndCom() itself can throw — log it and record the
                // failure for the cooldown above.
                try
                {
                    CommonFnc.logErrorToFile(
                        "AutoRecover.staleConnection",
                        "recreateContextsAndCom threw during recovery",
                        recoveryEx, "tryRecoverFromStaleConnection", "", 0);
                }
                catch { /* best effort */ }
                // A throwing rebuild records the failure time just like an unsuccessful outcome,
                // starting the 30-second cooldown.
                System.Threading.Interlocked.Exchange(ref _lastRecoveryFailureUtcTicks, System.DateTime.UtcNow.Ticks);
                try { System.Windows.Input.Mouse.OverrideCursor = prevCursor; }
                catch { }
                return false;
            }
            finally
            {
                // The finally block also runs after the return in the catch above, so the cursor
                // is restored on every path.
                try { System.Windows.Input.Mouse.OverrideCursor = prevCursor; }
                catch { }
            }

            // A rebuild that returned without Ok leaves the exception unsuppressed and starts the
            // cooldown.
            if (!okk)
            {
                // Recovery didn't take — record timestamp so failures within the
                // cooldown don't re-enter the rebuild loop.
                System.Threading.Interlocked.Exchange(ref _lastRecoveryFailureUtcTicks, System.DateTime.UtcNow.Ticks);
                return false;
            }

            // Recovery succeeded — clear the timestamp so a later stale connection
            // can re-trigger silent recovery.
            System.Threading.Interlocked.Exchange(ref _lastRecoveryFailureUtcTicks, 0L);
            // The caller marks the exception handled or returns quietly; nothing is shown to the
            // user.
            return true;  // exception suppressed; user keeps working silently
        }

        /// <summary>
        /// True if the exception tree contains a known stale-connection signature:
        /// EF EntityException, or an inner SqlException with a connection error
        /// number, OleDbException, Win32Exception, or InvalidOperationException
        /// mentioning the connection string.
        /// </summary>
        private static bool isStaleConnectionFailure(Exception ex)
        {
            if (ex == null) return false;
            // EntityException matches at the top level; every other type is checked only on inner
            // exceptions, never on ex itself.
            if (ex is System.Data.Entity.Core.EntityException) return true;

            // Walk the InnerException chain.
            Exception current = ex.InnerException;
            while (current != null)
            {
                if (current is System.Data.SqlClient.SqlException sqlEx)
                {
                    int n = sqlEx.Number;
                    // Only the listed error numbers match; a SqlException with any other number
                    // does not stop the walk, so a deeper inner exception can still match.
                    if (n == -2 || n == 53 || n == 64 || n == 233 || n == 10053 || n == 10054 || n == 11001)
                        return true;
                }
                if (current is System.Data.OleDb.OleDbException) return true;
                if (current is System.ComponentModel.Win32Exception) return true;
                // Matches when the message contains "ConnectionString" in any letter case.
                if (current is System.InvalidOperationException ioe &&
                    ioe.Message != null && ioe.Message.IndexOf("ConnectionString", System.StringComparison.OrdinalIgnoreCase) >= 0) return true;
                current = current.InnerException;
            }
            return false;
        }

        /// <summary>
        /// True when the exception trace contains EF / repository frames — i.e. the
        /// failure is happening inside the EF stack.
        /// </summary>
        private static bool failedInsideEfStack(Exception ex)
        {
            // ToString includes the type names, messages and stack traces of ex and all its inner
            // exceptions, so a frame anywhere in that text matches; a null exception gives an
            // empty string and false.
            var fullTrace = ex?.ToString() ?? "";
            return fullTrace.Contains("System.Data.Entity.")
                || fullTrace.Contains("Infrastructure.Repositories.EF.");
        }

        #region Dynamic Font Sizing

        /// <summary>
        /// Increases font sizes by 1 unless the effective screen height
        /// (accounting for DPI scaling) is between 1000 and 1200 pixels.
        /// </summary>
        private void AdjustFontSizesForResolution()
        {
            // --- detect effective resolution, accounting for Windows DPI scaling ---
            double dpiX = 96.0;
            // Reads the non-public static DpiX property through reflection; if the property is not
            // found the default of 96 stays, giving a scale of 1.
            var dpiProp = typeof(SystemParameters).GetProperty(
                "DpiX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (dpiProp != null)
                dpiX = (int)dpiProp.GetValue(null, null);

            double scale = dpiX / 96.0;
            double effectiveHeight = SystemParameters.PrimaryScreenHeight * scale;

            // Screen height is in device-independent units, so it is multiplied by the DPI scale.
            // For example, 1080 at 96 DPI is 1080, inside the range, so fonts stay as they are;
            // 1080 at 144 DPI is 1620 and 768 at 96 DPI is 768, and both get the bump.
            if (effectiveHeight >= 1000 && effectiveHeight <= 1200)
                return;

            double bump = 1.0;

            // apply bump to every font-size resource
            ApplyFontBump(bump);
        }

        /// <summary>
        /// Writes absolute sizes, base plus bump, into Application.Current.Resources under each
        /// key, replacing any existing value; with a bump of 1, SidebarFontSizeL1 becomes 15 and
        /// CommandButtonFontSize 11.5. Because the values are absolute, a second call sets the same
        /// sizes instead of adding to them.
        /// </summary>
        private void ApplyFontBump(double bump)
        {
            // ── Sidebar ──
            Current.Resources["SidebarFontSizeL1"] = 14 + bump;
            Current.Resources["SidebarFontSizeL2"] = 13 + bump;
            Current.Resources["SidebarFontSizeL3"] = 13 + bump;

            // ── Form ──
            Current.Resources["FormLabelFontSize"] = 14 + bump;

            // ── TopBar ──
            Current.Resources["TopBarMenuFontSize"] = 13 + bump;
            Current.Resources["TopBarPopupFontSize"] = 13 + bump;

            // ── Popup ──
            Current.Resources["PopupTitleFontSize"] = 16 + bump;
            Current.Resources["PopupFormLabelFontSize"] = 13 + bump;

            // ── Busy ──
            Current.Resources["QuaraNexFontSize"] = 14 + bump;

            // ── Button / Expander ──
            Current.Resources["ButtonControlFontSize"] = 14 + bump;
            Current.Resources["ExpanderHeaderFontSize"] = 14 + bump;
            Current.Resources["ExpanderMoreHeaderFontSize"] = 11 + bump;

            // ── Typography ──
            Current.Resources["TitleFontSize"] = 16 + bump;
            Current.Resources["SubtitleFontSize"] = 14 + bump;
            Current.Resources["BodyFontSize"] = 13 + bump;
            Current.Resources["CaptionFontSize"] = 12 + bump;
            Current.Resources["CommandButtonFontSize"] = 10.5 + bump;

            // ── DataGrid ──
            Current.Resources["DataGridHeaderFontSize"] = 10.5 + bump;
            Current.Resources["DataGridCellFontSize"] = 13 + bump;

            // ── Inputs ──
            Current.Resources["RoundedTextBoxFontSize"] = 14 + bump;
            Current.Resources["RoundedButtonFontSize"] = 14 + bump;
        }

        #endregion
        /// <summary>
        /// The source tag is used as the log category and also passed as the method argument; a
        /// null source becomes "&lt;unknown&gt;" only for the category, and a null exception is
        /// logged as "&lt;no message&gt;".
        /// </summary>
        private void LogException(Exception ex, string source)
        {
            try
            {
                // Log under the caller's source tag.
                CommonFnc.logErrorToFile(
                    source ?? "<unknown>",
                    ex?.Message ?? "<no message>",
                    ex,
                    source, "", 0);
            }
            catch { /* Ensure logger doesn't crash either */ }
        }

        // Resolve a missing assembly from the application directory, provided
        // its public key token matches the requested one (when one is given).
        private static System.Reflection.Assembly ResolveFromAppDir(object sender, ResolveEventArgs args)
        {
            try
            {
                var requested = new System.Reflection.AssemblyName(args.Name);
                string shortName = requested.Name;
                // Satellite resource assemblies are never resolved here, so culture resource
                // lookups fall back to the default resources.
                if (string.IsNullOrEmpty(shortName) || shortName.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                    return null;

                // Only ShortName.dll in the base directory is tried; the requested version and
                // culture are ignored.
                string candidate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, shortName + ".dll");
                if (!File.Exists(candidate))
                    return null;

                var found = System.Reflection.AssemblyName.GetAssemblyName(candidate);
                byte[] requestedToken = requested.GetPublicKeyToken();
                byte[] foundToken = found.GetPublicKeyToken();
                // The token check runs only when the request carries a non-empty token; an
                // unsigned request accepts any file with the matching name.
                if (requestedToken != null && requestedToken.Length != 0 && !TokensEqual(requestedToken, foundToken))
                    return null;

                return System.Reflection.Assembly.LoadFrom(candidate);
            }
            catch
            {
                // Returning null on any failure lets the runtime report its normal load failure.
                return null;
            }
        }

        private static bool TokensEqual(byte[] a, byte[] b)
        {
            // Null arrays or a length mismatch never match; an unsigned candidate with an empty
            // token therefore fails against a non-empty requested token.
            if (a == null || b == null || a.Length != b.Length)
                return false;
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }
    }
}
