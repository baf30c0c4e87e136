using System;
using System.IO;
using System.Threading;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.ViewModels;

namespace Presentation.Services
{
    /// <summary>
    /// Background watchdog that periodically checks connectivity to the active company.
    /// When a check fails, runs a single in-place recovery through the company repository.
    /// </summary>
    public static class CompanyKeepAliveService
    {
        /// <summary>Master switch. Flip to <c>false</c> to disable the entire service at runtime.</summary>
        public static bool IsEnabled = true;

        /// <summary>How often the background check runs.</summary>
        public static TimeSpan Interval = TimeSpan.FromMinutes(5);

        /// <summary>
        /// EF + COM probes are skipped while the user has been active
        /// within the last <see cref="IdleThresholdForEFAndCom"/>.
        /// </summary>
        public static TimeSpan IdleThresholdForEFAndCom = TimeSpan.FromMinutes(15);

        static readonly object _timerLock = new object();
        static Timer _timer;
        static int _tickInFlight;
        static readonly object _logLock = new object();

        /// <summary>
        /// Begin periodic background checks. No-op if already running. Safe to call repeatedly.
        /// </summary>
        public static void Start()
        {
            lock (_timerLock)
            {
                if (_timer != null) return;
                // The first check runs one full interval after Start, not immediately.
                _timer = new Timer(_ => tickSafely(), null, Interval, Interval);
                logLine("STARTED", $"interval={Interval}, idleThreshold={IdleThresholdForEFAndCom}");
            }
        }

        /// <summary>
        /// Stop periodic background checks. Waits briefly (up to 5s) for any in-flight tick to
        /// finish before returning, so subsequent shutdown work isn't racing a half-finished
        /// recovery. No-op if not running.
        /// </summary>
        public static void Stop()
        {
            lock (_timerLock)
            {
                if (_timer == null) return;
                // Disposing the timer does not wait for a callback that is already running, which
                // is why the loop below drains it.
                try { _timer.Dispose(); } catch { }
                _timer = null;
                logLine("STOPPED", "");
            }

            // Drain any tick still running so we don't proceed to close state under it.
            var deadline = DateTime.UtcNow.AddSeconds(5);
            // This is a read-only atomic check of the in-flight flag, since comparing against 0
            // and writing 0 never changes it.
            while (Interlocked.CompareExchange(ref _tickInFlight, 0, 0) == 1)
            {
                if (DateTime.UtcNow > deadline)
                {
                    logLine("STOP_DRAIN", "tick did not drain within 5s — proceeding anyway");
                    break;
                }
                Thread.Sleep(50);
            }
        }

        static void tickSafely()
        {
            // This is a re-entrancy guard: if the previous tick is still running, for example in a
            // slow recovery, this tick is dropped rather than queued.
            if (Interlocked.Exchange(ref _tickInFlight, 1) == 1) return; // already running
            try { tick(); }
            catch (Exception ex) { logLine("TICK_CRASH", ex.ToString()); }
            finally { Interlocked.Exchange(ref _tickInFlight, 0); }
        }

        static void tick()
        {
            if (!IsEnabled) return;
            // There is no company connection to keep alive until a user has logged in.
            if (!GlobalVars.userLoggedIn) return;

            // Skip the entire tick if a bulk process is running.
            try
            {
                var vm = MainWindowViewModel.Instance;
                // A bulk process owns the connection, so probing or recovering underneath it is
                // avoided for the whole tick.
                if (vm != null && vm.BulkProcessStarted) return;
            }
            catch { /* If VM is unreachable, fall through to the keep-alive. */ }

            ICompanyRepository repo;
            try { repo = ServiceRegistry.Resolve<ICompanyRepository>(); }
            catch (Exception ex) { logLine("RESOLVE", "ICompanyRepository unavailable - " + ex.Message); return; }
            if (repo == null) { logLine("RESOLVE", "ICompanyRepository resolved to null"); return; }

            // Layer 1 — OS-layer ping. Always runs. Logs its own outcome.
            try
            {
                repo.pingCompanyDatabaseOsLayer();
                logLine("OS_LAYER", "ok");
            }
            catch (Exception ex)
            {
                logLine("OS_LAYER", "failed - " + ex.Message);
            }

            // Layers 2 & 3: EF + COM. Inner check — only run when the user has been idle long enough.
            var idle = UserActivityTracker.AppIdleTime;
            // Example: with the default 15-minute threshold and 4 minutes idle, only the OS-layer
            // ping runs this tick.
            if (idle < IdleThresholdForEFAndCom)
            {
                logLine("EF_COM", $"skipped (user active {idle} < {IdleThresholdForEFAndCom})");
                return;
            }

            var app = Application.Current;
            // Application.Current is null during shutdown, when there is no dispatcher to run
            // probes on.
            if (app == null) { logLine("EF_COM", "skipped (Application.Current is null)"); return; }

            // EF + COM probes run on the dispatcher thread. Dispatch synchronously so the
            // timer thread waits for the result.
            try
            {
                // Invoke blocks the timer thread until the probes and any recovery finish, so
                // _tickInFlight stays set across them and Stop can drain them.
                app.Dispatcher.Invoke(new Action(() =>
                {
                    runEfAndComProbesAndMaybeRecover(repo);
                }));
            }
            catch (Exception ex)
            {
                logLine("DISPATCHER", "failed - " + ex.Message);
            }
        }

        static void runEfAndComProbesAndMaybeRecover(ICompanyRepository repo)
        {
            KeepAliveProbeOutcome probe;
            try
            {
                probe = repo.probeEfAndComLayers();
            }
            catch (Exception ex)
            {
                // A probe that throws, returns null or reports any failure leads to exactly one
                // recovery attempt per tick; there is no retry until the next interval.
                logLine("EF_COM", "probe threw - " + ex.Message + " → recovery");
                runRecovery(repo);
                return;
            }

            if (probe == null) { logLine("EF_COM", "probe returned null → recovery"); runRecovery(repo); return; }

            // Per-step logs.
            if (probe.PrecheckStatus != null)  logLine("EF_PRECHECK", probe.PrecheckStatus);
            if (probe.CompProbeStatus != null) logLine("EF_COMP", probe.CompProbeStatus);
            if (probe.FyProbeStatus != null)   logLine("EF_FY", probe.FyProbeStatus);
            if (probe.ComProbeStatus != null)  logLine("COM", probe.ComProbeStatus);

            if (probe.AnyFailure) runRecovery(repo);
        }

        static void runRecovery(ICompanyRepository repo)
        {
            logLine("RECOVERY", "starting (dispose → CloseDB → initialize)");
            RecreateContextsOutcome outcome;
            try
            {
                outcome = repo.recreateContextsAndCom();
            }
            catch (Exception ex)
            {
                logLine("RECOVERY", "FAILED - threw: " + ex.Message);
                return;
            }

            if (outcome == null) { logLine("RECOVERY", "FAILED - returned null"); return; }

            // Per-step log lines come straight from the outcome.
            if (!string.IsNullOrEmpty(outcome.Log))
            {
                // Blank lines from mixed CR/LF endings are dropped, so each step produces one log
                // line.
                foreach (var line in outcome.Log.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                    logLine("RECOVERY_STEP", line);
            }

            logLine("RECOVERY", outcome.Ok ? "OK - all three layers re-initialized" : "FAILED - see steps above");
        }

        /// <summary>
        /// Append a timestamped line to BusyLogs/keepalive_&lt;date&gt;.log.
        /// Swallows all errors — logging must never affect the service.
        /// </summary>
        static void logLine(string layer, string message)
        {
            try
            {
                var baseDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BusyLogs");
                if (!Directory.Exists(baseDir)) Directory.CreateDirectory(baseDir);

                // The file name uses the local date, so the log rolls over to a new file each day.
                var fileName = "keepalive_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                var fullPath = System.IO.Path.Combine(baseDir, fileName);
                var line = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + layer + ": " + message + Environment.NewLine;
                // Ticks and Start/Stop can log from different threads, and the lock keeps their
                // appended lines from interleaving.
                lock (_logLock)
                {
                    File.AppendAllText(fullPath, line);
                }
            }
            catch { /* swallow */ }
        }
    }
}
