/*
 * Runs as a Windows service that links local company data folders to an XMPP server. On start it
 * fetches the XMPP host and port from an HTTP API, then reads root folders listed in Datapath.txt
 * and SharedFolderPath.txt beside the executable. For each reachable root it creates a
 * BusyMagicReal subfolder with sender, receiver and user-mapping files, watches them, and logs in
 * the XMPP users named in the mapping file. Lines appended to the sender file go out as chat
 * messages to a fixed mapp-user address. Incoming messages and lines queued in the receiver file
 * are handed to COM objects that open the company database, and failures are queued in the
 * receiver file again.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Microsoft.VisualBasic;
using Sharp.Xmpp.Client;
using System.Net.Http;
using Sharp.Xmpp;

namespace BusyMagicRealProcessor
{
    /// <summary>
    /// Main worker service that handles XMPP communication and data file processing
    /// </summary>
    public class Worker : ServiceBase
    {
        #region Private Fields

        /// <summary>
        /// Resolved against the executable's base directory in the constructor; every daily log
        /// file from Log is written here.
        /// </summary>
        private string logFolderPath = string.Empty;
        /// <summary>
        /// Set only by LoadXMPPConfigFromAPI; while it stays empty, ConnectXmppUser asks the API
        /// again before each connect attempt.
        /// </summary>
        private string xmppHost = string.Empty;
        /// <summary>
        /// Stays 0 until an API call succeeds, because a failed call leaves both host and port
        /// unchanged.
        /// </summary>
        private int xmppPort;
        /// <summary>
        /// Used as the complete URL of a single GET request, with no path appended.
        /// </summary>
        private string apiBaseUrl = string.Empty;
        private FileSystemWatcher? voucherWatcher;
        private FileSystemWatcher? xmppUserWatcher;
        private FileSystemWatcher? mobvchWatcher;
        private static int _activeThreadCount = 0;
        /// <summary>
        /// Watches Datapath.txt in the base directory; any change reloads both path-list files.
        /// </summary>
        private FileSystemWatcher? _datapathWatcher;
        /// <summary>
        /// Watches SharedFolderPath.txt in the base directory; any change reloads both path-list
        /// files.
        /// </summary>
        private FileSystemWatcher? _sharedPathWatcher;
        /// <summary>
        /// Guards only the two debounce timestamps below; the reload itself runs outside the lock.
        /// </summary>
        private readonly object _reloadLock = new();
        /// <summary>
        /// Time of the last accepted Datapath.txt reload; starting at MinValue means the first
        /// change always passes the one-second debounce.
        /// </summary>
        private DateTime _lastDatapathReload = DateTime.MinValue;
        private DateTime _lastSharedPathReload = DateTime.MinValue;

        /// <summary>
        /// One open client per XMPP user name, shared across all roots; keys come lowercased from
        /// the mapping loader and are looked up as given by SendMessage, so callers must lowercase
        /// too.
        /// </summary>
        private readonly Dictionary<string, XmppClient> connectedClients = new Dictionary<string, XmppClient>();
        /// <summary>
        /// One keep-alive timer per user; StartPingTimer never replaces an existing entry, which is
        /// why ScheduleReconnect removes the old timer before connecting again.
        /// </summary>
        private readonly Dictionary<string, Timer> pingTimers = new Dictionary<string, Timer>();
        /// <summary>
        /// Filled from every root's mapping file; when two lines name the same user, the one read
        /// last wins, and its DataPathRoot decides where failed incoming messages are queued.
        /// </summary>
        private readonly Dictionary<string, GlobalConst.XmppUserInfo> xmppUserInfoMap = new();
        public DateTime LastSenderEvent;
        public DateTime LastReceiverEvent;
        public DateTime LastUserEvent;
        /// <summary>
        /// Keyed by the trimmed root text exactly as written in the list files, compared ordinally.
        /// Entries are only added, by LoadPathsFromFile, and a key already present is skipped on
        /// reload, so its context and watchers are kept as they are.
        /// </summary>
        private Dictionary<string, DataPathContext> _dataPaths = new();
        private readonly object _receiverFileLock = new();

        #endregion

        #region Constructor

        /// <summary>
        /// Sets the service name, prepares the log folder and tries a first config load; any API
        /// failure only logs, so construction itself does not fail on that.
        /// </summary>
        public Worker()
        {
            ServiceName = "BusyMagicRealProcessor";
            
            // Load from app.config using ConfigurationManager
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            // Resolving against the base directory keeps the log location independent of the
            // process's current directory.
            logFolderPath = Path.Combine(baseDir, ConfigurationManager.AppSettings["ErrorLogFolderName"]);
            apiBaseUrl = ConfigurationManager.AppSettings["APIBaseUrl"];

            // The folder must exist before the first Log call, and LoadXMPPConfigFromAPI below may
            // already log.
            if (!Directory.Exists(logFolderPath))
            {
                Directory.CreateDirectory(logFolderPath);
            }

            // OnStart loads the config again, so this first result can be replaced before any user
            // connects.
            LoadXMPPConfigFromAPI();
        }

        /// <summary>
        /// Loads XMPP host and port from API endpoint via HTTP request
        /// </summary>
        private void LoadXMPPConfigFromAPI()
        {
            // Every failure, whether a missing URL, a non-success HTTP status or a Status other
            // than "Success", is raised as an exception so the single catch below logs it; host
            // and port then keep whatever values they had before.
            try
            {
                if (string.IsNullOrWhiteSpace(apiBaseUrl))
                {
                    throw new Exception("API Base URL is not configured in app.config");
                }

                using (HttpClient httpClient = new HttpClient())
                {
                    // Because the call below blocks, this timeout bounds how long the constructor
                    // or OnStart can hang on an unreachable API.
                    httpClient.Timeout = TimeSpan.FromSeconds(30);
                    httpClient.DefaultRequestHeaders.Add("SC", "1033");

                    // Blocking with GetAwaiter().GetResult() because every caller is synchronous;
                    // exceptions surface unwrapped instead of as an AggregateException.
                    HttpResponseMessage response = httpClient.GetAsync(apiBaseUrl).GetAwaiter().GetResult();

                    if (response.IsSuccessStatusCode)
                    {
                        string responseContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        // An empty body deserializes to null, which the check below treats as an
                        // API error.
                        XMPPConfigResponse configResponse = JsonConvert.DeserializeObject<XMPPConfigResponse>(responseContent);

                        // The comparison is ordinal and case-sensitive, so a Status of "success"
                        // counts as failure.
                        if (configResponse != null && configResponse.Status == "Success")
                        {
                            xmppHost = configResponse.XMPPHost;
                            xmppPort = configResponse.XMPPPort;

                            if (!string.IsNullOrEmpty(configResponse.Note))
                            {
                                Log("Service", "Note: " + configResponse.Note);
                            }
                        }
                        else
                        {
                            // A null response or one without a Message still yields a readable log
                            // line through the fallback text.
                            string errorMessage = configResponse?.Message ?? "Unknown error from API";
                            throw new Exception("API returned error: " + errorMessage);
                        }
                    }
                    else
                    {
                        throw new Exception($"API request failed with status code: {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error", "Failed to load XMPP config from API: " + ex.Message);
            }
        }
        #endregion

        #region Service Lifecycle

        /// <summary>
        /// Order matters: old logs are pruned, the config is refreshed, the list-file watchers are
        /// started, then the paths are loaded. Because the watchers exist before loading, an edit
        /// made during startup still causes a reload, and roots already loaded are skipped on that
        /// pass.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            CleanupOldLogFiles();
            Log("Service", "Service starting...");

            // Refreshes host and port so a change on the API side since construction is used for
            // the first connections.
            LoadXMPPConfigFromAPI();

            SetupMasterPathWatchers();

            // Loading registers each root, starts its file watchers and connects its users, so
            // work can begin on thread-pool threads before OnStart returns.
            LoadAllDataPaths();



            Log("Service", "Service started.");
        }

        /// <summary>
        /// Reads one path-list file, registers each new reachable root with its folder structure,
        /// watchers and XMPP users, and for SharedFolderPath.txt afterwards rewrites the file
        /// without the rejected entries.
        /// </summary>
        private void LoadPathsFromFile(string fileName)
        {
            // Only SharedFolderPath.txt gets line removal and the single-folder rule; Datapath.txt
            // entries are only logged when they fail.
            bool isSharedPathFile =
                fileName.Equals("SharedFolderPath.txt", StringComparison.OrdinalIgnoreCase);

            // Online mode is on only when BusyOnlineMode reads "true" in any letter case; a
            // missing setting means offline.
            bool onlineMode =
                string.Equals(ConfigurationManager.AppSettings["BusyOnlineMode"],
                "true", StringComparison.OrdinalIgnoreCase);

            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string pathFile = Path.Combine(baseDir, fileName);

            // ----------------------------
            // Ensure file exists
            // ----------------------------
            try
            {
                // A missing list file is created empty so it can be edited later; this pass then
                // registers nothing from it.
                if (!File.Exists(pathFile))
                {
                    File.WriteAllText(pathFile, string.Empty);
                    Log("Service", fileName + " not found. Created empty file.");
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed to ensure " + fileName + ": " + ex.Message);
                return;
            }

            // ----------------------------
            // Read lines
            // ----------------------------
            string[] lines;
            try
            {
                // If the file cannot be read, nothing from it is loaded now; the next change event
                // tries again.
                lines = File.ReadAllLines(pathFile);
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed reading " + fileName + ": " + ex.Message);
                return;
            }

            // pathsToRemove collects shared entries that failed access; invalidPathsToRemove
            // collects extra shared entries rejected by the offline single-folder rule.
            var pathsToRemove = new List<string>();
            var invalidPathsToRemove = new List<string>();
            bool sharedPathFound = false;

            foreach (var raw in lines)
            {
                // Blank and whitespace-only lines are skipped, and the trimmed text becomes the
                // _dataPaths key.
                var dataPathRoot = raw?.Trim();
                if (string.IsNullOrEmpty(dataPathRoot))
                    continue;

                // A missing or unreadable folder is dropped from SharedFolderPath.txt but only
                // logged for Datapath.txt, so a Datapath entry on an unavailable share is tried
                // again on the next reload.
                try
                {
                    // ----------------------------
                    // Validate path / access
                    // ----------------------------
                    if (!Directory.Exists(dataPathRoot) || !HasDirectoryAccess(dataPathRoot))
                    {
                        Log("ERROR", "No access to path: " + dataPathRoot);

                        if (isSharedPathFile)
                            pathsToRemove.Add(dataPathRoot);

                        continue;
                    }

                    // --------------------------------
                    // HARD VALIDATION for SharedFolder
                    // --------------------------------
                    if (isSharedPathFile && !onlineMode)
                    {
                        // In offline mode only the first reachable shared folder is kept. Example:
                        // lines A (reachable), B (unreachable), C (reachable) give A loaded, B
                        // removed for access and C removed as an extra path.
                        if (sharedPathFound)
                        {
                            Log("WARN",
                                "Extra path ignored and will be removed from SharedFolderPath.txt: " + dataPathRoot);

                            invalidPathsToRemove.Add(dataPathRoot);
                            continue;
                        }

                        // Set before the duplicate check below, so on a reload an already
                        // registered shared folder still takes the single slot and later lines are
                        // still treated as extras.
                        sharedPathFound = true;
                    }

                    // ----------------------------
                    // Prevent duplicates
                    // ----------------------------
                    if (_dataPaths.ContainsKey(dataPathRoot))
                    {
                        Log("INFO", "Duplicate datapath ignored: " + dataPathRoot);
                        continue;
                    }

                    // ----------------------------
                    // Create BusyMagicReal structure
                    // ----------------------------
                    string sameSeries = Path.Combine(dataPathRoot, "BusyMagicReal");
                    // Each root gets a BusyMagicReal folder holding the three exchange files;
                    // existing files keep their content.
                    string sender = Path.Combine(sameSeries, "DataSender.txt");
                    string receiver = Path.Combine(sameSeries, "DataReceiver.txt");
                    string userMap = Path.Combine(sameSeries, "UserMapping.txt");

                    // If the structure cannot be created, the root is not registered and is tried
                    // again on the next reload.
                    try
                    {
                        if (!Directory.Exists(sameSeries))
                        {
                            Directory.CreateDirectory(sameSeries);
                            Log("Service", "Created SameSeries folder in " + dataPathRoot);
                        }

                        EnsureFile(sender);
                        EnsureFile(receiver);
                        EnsureFile(userMap);
                    }
                    catch (Exception exCreate)
                    {
                        Log("ERROR",
                            "Failed creating SameSeries structure for "
                            + dataPathRoot + ": " + exCreate.Message);
                        continue;
                    }

                    // ----------------------------
                    // Register DataPath
                    // ----------------------------
                    var ctx = new DataPathContext
                    {
                        CompanyRootPath = dataPathRoot,
                        SameSeriesPath = sameSeries,
                        SenderFile = sender,
                        ReceiverFile = receiver,
                        UserMappingFile = userMap
                    };

                    // Registered before watchers and users are set up; an exception in those later
                    // steps is caught below while the context stays in _dataPaths.
                    _dataPaths[dataPathRoot] = ctx;

                    // Setup watchers
                    SetupWatchersForDataPath(ctx);

                    // Connect XMPP users
                    ConnectAllXmppUsers(ctx);
                }
                catch (UnauthorizedAccessException auth)
                {
                    // Access and IO errors from any step above mark a shared folder for removal;
                    // other errors are only logged, with the full exception text.
                    Log("ERROR", "Access denied for path " + dataPathRoot + ": " + auth.Message);

                    if (isSharedPathFile)
                        pathsToRemove.Add(dataPathRoot);
                }
                catch (IOException io)
                {
                    Log("ERROR", "IO error for path " + dataPathRoot + ": " + io.Message);

                    if (isSharedPathFile)
                        pathsToRemove.Add(dataPathRoot);
                }
                catch (Exception ex)
                {
                    Log("ERROR",
                        "Unexpected error for path " + dataPathRoot + ": " + ex);
                }
            }

            // ----------------------------
            // Clean SharedFolderPath.txt
            // ----------------------------
            if (isSharedPathFile)
            {
                // The removal list is built only for the shared-path file; in online mode
                // invalidPathsToRemove stays empty, so only unreachable folders are removed.
                var removeList = new List<string>(pathsToRemove);

                if (!onlineMode)
                    removeList.AddRange(invalidPathsToRemove);

                if (removeList.Count > 0)
                    TryRemovePathsFromFile(pathFile, removeList);
            }
        }


        /// <summary>
        /// Rereads the file instead of reusing the earlier lines, so edits made in the meantime
        /// survive. Matching is trimmed and case-insensitive and removes every copy: for lines "A",
        /// " b ", "a" and a remove list of "A", only " b " is kept and two removals are logged.
        /// Rewriting the file is itself a change that the shared-path watcher may turn into another
        /// reload.
        /// </summary>
        private void TryRemovePathsFromFile(string pathFile, List<string> pathsToRemove)
        {
            try
            {
                var lines = File.ReadAllLines(pathFile);
                var toRemove = new HashSet<string>(
                    pathsToRemove.Select(p => p.Trim()),
                    StringComparer.OrdinalIgnoreCase);

                var remaining = lines
                    .Where(line => !toRemove.Contains(line.Trim()))
                    .ToArray();

                // Writing only when something matched avoids a needless change event on the
                // watched file.
                if (remaining.Length < lines.Length)
                {
                    File.WriteAllLines(pathFile, remaining);
                    Log("SERVICE",
                        $"Removed {lines.Length - remaining.Length} path(s) from {Path.GetFileName(pathFile)}.");
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed to update " + Path.GetFileName(pathFile) + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Creates an empty file only when none exists; IO exceptions propagate to the caller's
        /// catch, which skips the root.
        /// </summary>
        private void EnsureFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                File.WriteAllText(filePath, string.Empty);
                Log("Service", "Created " + Path.GetFileName(filePath));
            }
        }
        private void TryClearSharedFolderFile(string baseDir)
        {
            try
            {
                string shared = Path.Combine(baseDir, "SharedFolderPath.txt");
                File.WriteAllText(shared, string.Empty);
                Log("SERVICE", "SharedFolderPath.txt cleared due to access failure.");
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed clearing SharedFolderPath.txt: " + ex.Message);
            }
        }

        /// <summary>
        /// Check read access to folder
        /// </summary>
        private bool HasDirectoryAccess(string path)
        {
            // Access is tested by actually listing the top-level files, so any exception, from a
            // missing folder to denied rights or an offline network share, gives false; this check
            // runs before every processing pass.
            try
            {
                // Try enumerate directory
                Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void LoadAllDataPaths()
        {
            // Datapath.txt is read first, so a folder listed in both files is registered from it
            // and is a duplicate when the shared file is read.
            LoadPathsFromFile("Datapath.txt");
            LoadPathsFromFile("SharedFolderPath.txt");
        }
        private void SetupMasterPathWatchers()
        {
            // Both list files live in the executable's base directory, next to app.config.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;

            // ----------------------------
            // Datapath.txt watcher
            // ----------------------------
            _datapathWatcher = new FileSystemWatcher(baseDir)
            {
                Filter = "Datapath.txt",
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size
            };

            // Only Changed events with write or size changes are handled; creating, renaming or
            // deleting a list file raises none of them.
            _datapathWatcher.Changed += (s, e) =>
            {
                // The reload runs off the watcher's event thread, so slow path checks or XMPP
                // connects do not hold up further notifications.
                Task.Run(() =>
                {
                    // One save often raises several Changed events; events within 1000 ms of the
                    // last accepted one are dropped. Example: events at 0 ms, 300 ms and 1200 ms
                    // give reloads at 0 ms and 1200 ms only.
                    lock (_reloadLock)
                    {
                        // debounce 1 second
                        if ((DateTime.Now - _lastDatapathReload).TotalMilliseconds < 1000)
                            return;

                        _lastDatapathReload = DateTime.Now;
                    }

                    Log("Service", "Datapath.txt changed. Reloading paths...");
                    // Both list files are reloaded whichever one changed; roots already registered
                    // are skipped.
                    LoadAllDataPaths();
                });
            };

            _datapathWatcher.EnableRaisingEvents = true;

            // ----------------------------
            // SharedFolderPath.txt watcher
            // ----------------------------
            _sharedPathWatcher = new FileSystemWatcher(baseDir)
            {
                Filter = "SharedFolderPath.txt",
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size
            };

            _sharedPathWatcher.Changed += (s, e) =>
            {
                Task.Run(() =>
                {
                    // A separate timestamp lets a Datapath.txt change and a SharedFolderPath.txt
                    // change close together each trigger a reload.
                    lock (_reloadLock)
                    {
                        if ((DateTime.Now - _lastSharedPathReload).TotalMilliseconds < 1000)
                            return;

                        _lastSharedPathReload = DateTime.Now;
                    }

                    Log("Service", "SharedFolderPath.txt changed. Reloading paths...");
                    LoadAllDataPaths();
                });
            };

            _sharedPathWatcher.EnableRaisingEvents = true;
        }




        protected override void OnStop()
        {
            // The list-file watchers stop first, so no new roots are registered while shutdown
            // proceeds.
            _datapathWatcher?.Dispose();
            _sharedPathWatcher?.Dispose();

            // Per-root watchers are disposed before clients close, so no new send or receive pass
            // starts during shutdown.
            foreach (var ctx in _dataPaths.Values)
            {
                ctx.SenderWatcher?.Dispose();
                ctx.UserWatcher?.Dispose();
                ctx.ReceiverWatcher?.Dispose();
            }

            foreach (var client in connectedClients.Values)
            {
                // Errors closing one client are ignored so the rest are still closed.
                try { client.Close(); client.Dispose(); } catch { }
            }

            connectedClients.Clear();
            Log("Service", "Service stopped.");
        }

        #endregion


        private void DisposeWatcher(FileSystemWatcher? watcher)
        {
            // Events are disabled before disposal so no handler starts during it; a null watcher
            // and any exception are ignored.
            try
            {
                if (watcher != null)
                {
                    watcher.EnableRaisingEvents = false;
                    watcher.Dispose();
                }
            }
            catch { }
        }

        private void SetupWatchersForDataPath(DataPathContext ctx)
        {
            // Roots that cannot be listed get no watchers; the caller has already registered the
            // context.
            if (!HasDirectoryAccess(ctx.CompanyRootPath))
            {
                Log("ERROR", "Cannot setup watchers, no access to " + ctx.CompanyRootPath);
                return;
            }
            /* ============================
               SENDER WATCHER
            ============================ */

            DisposeWatcher(ctx.SenderWatcher);
            // Old watchers are dropped before new ones are made, so repeating setup on a context
            // never leaves two handlers on one file.
            ctx.SenderWatcher = null;

            // ---- User ----
            DisposeWatcher(ctx.UserWatcher);
            ctx.UserWatcher = null;

            // ---- Receiver ----
            DisposeWatcher(ctx.ReceiverWatcher);
            ctx.ReceiverWatcher = null;

             // Each of the three watchers has its own try, so failing to start one does not
             // prevent the others.
             try
            {
                // The watched directory is the BusyMagicReal folder of this root.
                string dir = Path.GetDirectoryName(ctx.SenderFile);
                if (!Directory.Exists(dir))
                    throw new DirectoryNotFoundException(dir);

                ctx.SenderWatcher = new FileSystemWatcher(dir)
                {
                    Filter = Path.GetFileName(ctx.SenderFile),
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size,
                    IncludeSubdirectories = false
                };

                // Shared by Changed and Created: skips an empty or unreadable file, debounces per
                // root, then processes on the thread pool after a short delay.
                FileSystemEventHandler senderHandler = (s, e) =>
                {
                    try
                    {
                        var fi = new FileInfo(ctx.SenderFile);
                        // ProcessVoucherFile leaves a fresh empty file after taking the data, and
                        // the events that raises stop here.
                        if (fi.Length == 0) return;
                    }
                    catch { return; }

                    lock (ctx.WatcherLock)
                    {
                        // Events within 500 ms of the last accepted one for this root are dropped;
                        // lines appended in that window are still picked up, because processing
                        // takes the whole file.
                        if ((DateTime.Now - ctx.LastSenderEvent).TotalMilliseconds < 500)
                            return;

                        ctx.LastSenderEvent = DateTime.Now;
                    }

                    _ = Task.Run(async () =>
                    {
                        // The 200 ms pause gives the writing process time to finish its append
                        // before the file is moved.
                        await Task.Delay(200);
                        try
                        {
                            // ProcessVoucherFile guards itself against overlapping runs for the
                            // same context.
                            ProcessVoucherFile(ctx);
                        }
                        catch (Exception ex)
                        {
                            Log("ERROR", $"Unhandled exception in SenderWatcher [{ctx.CompanyRootPath}]: {ex}");
                        }
                    });
                };

                // Created is handled too because the sender file is moved away and recreated
                // during processing.
                ctx.SenderWatcher.Changed += senderHandler;
                ctx.SenderWatcher.Created += senderHandler;
                ctx.SenderWatcher.EnableRaisingEvents = true;

                Log("Service", "Sender watcher started for " + ctx.CompanyRootPath);
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed to start SenderWatcher for " + ctx.CompanyRootPath + ": " + ex.Message);
            }

            /* ============================
               USER MAPPING WATCHER
            ============================ */
            try
            {
                string dir = Path.GetDirectoryName(ctx.UserMappingFile);
                if (!Directory.Exists(dir))
                    throw new DirectoryNotFoundException(dir);

                ctx.UserWatcher = new FileSystemWatcher(dir)
                {
                    Filter = Path.GetFileName(ctx.UserMappingFile),
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size,
                    IncludeSubdirectories = false
                };

                // A mapping change reconnects users after a 1000 ms debounce; unlike the other
                // watchers there is no empty-file check and no lock.
                ctx.UserWatcher.Changed += (s, e) =>
                {
                    if ((DateTime.Now - ctx.LastUserEvent).TotalMilliseconds < 1000)
                        return;

                    ctx.LastUserEvent = DateTime.Now;

                    _ = Task.Run(() =>
                    {
                        try
                        {
                            // Only users not yet in connectedClients are connected; users already
                            // present keep their client, though their stored info is refreshed.
                            ConnectAllXmppUsers(ctx);
                        }
                        catch (Exception ex)
                        {
                            Log("ERROR",
                                $"Unhandled exception in UserWatcher [{ctx.CompanyRootPath}]: {ex}");
                        }
                    });
                };

                ctx.UserWatcher.EnableRaisingEvents = true;

                Log("Service", "UserMapping watcher started for " + ctx.CompanyRootPath);
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed to start UserWatcher for " + ctx.CompanyRootPath + ": " + ex.Message);
            }
            try
            {
                string dir = Path.GetDirectoryName(ctx.ReceiverFile);
                if (!Directory.Exists(dir))
                    throw new DirectoryNotFoundException(dir);

                // The receiver watcher also reacts to file-name and creation-time changes, so a
                // recreated DataReceiver.txt triggers it.
                ctx.ReceiverWatcher = new FileSystemWatcher(dir)
                {
                    Filter = Path.GetFileName(ctx.ReceiverFile),
                    NotifyFilter =
                        NotifyFilters.FileName |
                        NotifyFilters.Size |
                        NotifyFilters.LastWrite |
                        NotifyFilters.CreationTime,
                    IncludeSubdirectories = false
                };

                // Same pattern as the sender handler: skip an empty file, 500 ms debounce under
                // the context lock, then a 200 ms pause before draining.
                FileSystemEventHandler receiverHandler = (s, e) =>
                {
                    try
                    {
                        var fi = new FileInfo(ctx.ReceiverFile);
                        if (fi.Length == 0) return;
                    }
                    catch { return; }

                    lock (ctx.WatcherLock)
                    {
                        if ((DateTime.Now - ctx.LastReceiverEvent).TotalMilliseconds < 500)
                            return;

                        ctx.LastReceiverEvent = DateTime.Now;
                    }

                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(200);
                        try
                        {
                            // Waiting synchronously keeps any exception from the drain inside this
                            // try, where it is logged with the root path.
                            ProcessMobFileUntilEmptyAsync(ctx)
                                .GetAwaiter()
                                .GetResult();
                        }
                        catch (Exception ex)
                        {
                            Log("ERROR",
                                $"Unhandled exception in ReceiverWatcher [{ctx.CompanyRootPath}]: {ex}");
                        }
                    });
                };

                ctx.ReceiverWatcher.Changed += receiverHandler;
                ctx.ReceiverWatcher.Created += receiverHandler;
                ctx.ReceiverWatcher.EnableRaisingEvents = true;

                Log("Service", "Receiver watcher started for " + ctx.CompanyRootPath);
            }
            catch (Exception ex)
            {
                Log("ERROR",
                    "Failed to start ReceiverWatcher for " +
                    ctx.CompanyRootPath + ": " + ex.Message);
            }
        }



        /// <summary>
        /// Drains the receiver file one line per pass, pausing between passes, until the file is
        /// empty or held by another process.
        /// </summary>
        private async Task ProcessMobFileUntilEmptyAsync(DataPathContext ctx)
        {
            // An unreachable root is logged and skipped; the next receiver event tries again.
            if (!HasDirectoryAccess(ctx.CompanyRootPath))
            {
                Log("ERROR", "Lost access to shared path: " + ctx.CompanyRootPath);
                return;
            }

            // Interlocked.Exchange sets the flag to 1 and returns its old value; an old value of 1
            // means another drain for this root is running, so this call returns without work.
            if (Interlocked.Exchange(ref ctx.IsReceiverProcessing, 1) == 1)
                return;

            try
            {
                // IsFileReady must open the file exclusively, so the loop ends while any other
                // process has it open. A line that keeps failing goes back to the end: A, B, C
                // with A failing becomes B, C, A after one pass, so the loop continues every 5
                // seconds until it succeeds.
                while (IsFileReady(ctx.ReceiverFile) &&
                       new FileInfo(ctx.ReceiverFile).Length > 0)
                {
                    ProcessMobVchFile(ctx);
                    // Each pass handles a single line, so three successful lines take about 15
                    // seconds.
                    await Task.Delay(5000);
                }
            }
            catch (Exception ex)
            {
                Log("Error", "Error in ProcessMobFileUntilEmptyAsync: " + ex.Message);
            }
            finally
            {
                // Always cleared, even after an exception, so later events can start a new drain.
                Interlocked.Exchange(ref ctx.IsReceiverProcessing, 0);
            }
        }
        private void ProcessVoucherFile(DataPathContext ctx)
        {
            // Only one send pass per root runs at a time; a concurrent call returns at once and
            // the finally below resets the flag.
            if (Interlocked.Exchange(ref ctx.IsSenderProcessing, 1) == 1)
                return;

            try
            {
                // An unreachable root ends the pass quietly; the flag is still reset in finally.
                if (!HasDirectoryAccess(ctx.CompanyRootPath))
                {
                    return;
                }

                try
                {
                    // An empty or unreadable sender file means nothing to send.
                    var fi = new FileInfo(ctx.SenderFile);
                    if (fi.Length == 0)
                        return;
                }
                catch
                {
                    return;
                }

                string file = ctx.SenderFile;

                // The temp name is the sender path plus a GUID and ".tmp", in the same folder, so
                // the move is a rename on one volume.
                string tempFile = file + Guid.NewGuid().ToString() + ".tmp";

                bool moved = false;
                // Up to 10 attempts 500 ms apart, so a writer holding the file can delay sending
                // by about 5 seconds before the pass gives up.
                int retries = 10;

                while (!moved && retries > 0)
                {
                    try
                    {
                        // Renaming takes every line written so far in one step; new appends then
                        // go to a new file.
                        File.Move(file, tempFile);
                        moved = true;

                        // create fresh file for ERP appends
                        try
                        {
                            // CreateNew fails if the writer already recreated the file, which is
                            // accepted; the stream is closed at once, leaving an empty file for
                            // further appends.
                            using var fs = new FileStream(file,
                                FileMode.CreateNew,
                                FileAccess.Write,
                                FileShare.ReadWrite);
                        }
                        catch (IOException)
                        {
                            // ERP already recreated it → totally normal
                        }
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(500);
                        retries--;
                    }
                }

                // When the file stays locked, the data stays in place and the next change event
                // tries again.
                if (!moved)
                {
                    Log("WARN", "Could not move " + file + " due to ERP lock. Will try next time.");
                    return;
                }

                // Lines are trimmed and blank ones dropped before parsing.
                List<string> lines = new List<string>();

                foreach (var raw in File.ReadAllLines(tempFile))
                {
                    if (string.IsNullOrWhiteSpace(raw))
                        continue;

                    lines.Add(raw.Trim());
                }

                var failedLines = new List<string>();

                foreach (var line in lines)
                {
                    // Lines are pipe-separated with at least three fields; lines with fewer are
                    // dropped and not written back.
                    var parts = line.Split('|');

                    if (parts.Length < 3)
                    {
                        Log("ERROR", "Removed invalid line format: " + line);
                        continue;
                    }

                    // Example: "SALE|User1|..." gives type "sale" and sender "user1"; the whole
                    // trimmed line is sent unchanged as the message body.
                    string vchType = parts[0].Trim().ToLower();
                    string fromUser = parts[1].Trim().ToLower();

                    string errMsg = string.Empty;

                    // Every line goes to the same recipient, mapp-user at the current XMPP host,
                    // from the client of the user named in the line.
                    if (SendMessage(fromUser, "mapp-user@" + xmppHost, line, ref errMsg))
                    {
                        Log("Service", "Sent " + vchType + " from " + fromUser + " -> MA");
                    }
                    else
                    {
                        Log("ERROR", "Failed to send " + fromUser + ": " + errMsg);
                        failedLines.Add(line);
                    }
                }

                // Unsent lines are appended to the live sender file after anything written since
                // the move, so they are retried on a later pass.
                if (failedLines.Count > 0)
                {
                    // Up to 10 exclusive-open attempts 500 ms apart.
                    int retry = 10;
                    bool written = false;

                    while (!written && retry > 0)
                    {
                        try
                        {
                            using (var fs = new FileStream(
                                ctx.SenderFile,
                                FileMode.Append,
                                FileAccess.Write,
                                FileShare.None))
                            using (var writer = new StreamWriter(fs))
                            {
                                foreach (var fl in failedLines)
                                    writer.WriteLine(fl);
                            }

                            written = true;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(500);
                            retry--;
                        }
                    }

                    // If they cannot be written back, the temp file is overwritten with only the
                    // unsent lines and left on disk; returning skips the delete below.
                    if (!written)
                    {
                        File.WriteAllLines(tempFile, failedLines);
                        Log("ERROR", "Could not write back unsent lines; kept in " + tempFile);
                        return;
                    }
                }

                try
                {
                    // All lines were sent or written back, so the temp copy is no longer needed; a
                    // failed delete is ignored.
                    File.Delete(tempFile);
                }
                catch
                {
                    // If deletion fails now, next cycle will clean it
                }
            }
            catch (UnauthorizedAccessException exAuth)
            {
                Log("ERROR", "Access denied in ProcessVoucherFile (" + ctx.CompanyRootPath + "): " + exAuth.Message);
            }
            catch (Exception ex)
            {
                Log("ERROR", $"Unexpected error in ProcessVoucherFile: {ex}");
            }
            finally
            {
                // Always cleared, even after an exception, so the next sender event can run.
                Interlocked.Exchange(ref ctx.IsSenderProcessing, 0);
            }
        }


        /// <summary>
        /// Takes the whole receiver file by renaming it, processes only its first line and appends
        /// the rest, plus the first line if it failed, back onto the live file.
        /// </summary>
        private void ProcessMobVchFile(DataPathContext ctx)
        {
            // Non-null means the temp copy is deleted in finally; it is set back to null when the
            // copy must be kept.
            string? tempFile = null;

            try
            {
                if (!HasDirectoryAccess(ctx.CompanyRootPath))
                {
                    return;
                }

                try
                {
                    // A missing, empty or unreadable receiver file ends the pass.
                    if (!File.Exists(ctx.ReceiverFile))
                        return;

                    var fi = new FileInfo(ctx.ReceiverFile);
                    if (fi.Length == 0)
                        return;
                }
                catch
                {
                    return;
                }

                // Same rename-and-recreate step as the sender side, but with 10 attempts 200 ms
                // apart, about 2 seconds in total.
                tempFile = ctx.ReceiverFile + Guid.NewGuid().ToString() + ".tmp";

                bool moved = false;
                int retries = 10;

                while (!moved && retries > 0)
                {
                    try
                    {
                        File.Move(ctx.ReceiverFile, tempFile);
                        moved = true;

                        try
                        {
                            using var fs = new FileStream(
                                ctx.ReceiverFile,
                                FileMode.CreateNew,
                                FileAccess.Write,
                                FileShare.ReadWrite);
                        }
                        catch (IOException)
                        {
                            // ERP already recreated it → totally normal
                        }
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(200);
                        retries--;
                    }
                }

                if (!moved)
                {
                    Log("WARN", "Could not move ReceiverFile due to lock.");
                    return;
                }

                // Blank lines are removed, so a file of only blank lines is emptied with nothing
                // processed.
                List<string> allLines = File.ReadAllLines(tempFile)
                                            .Where(l => !string.IsNullOrWhiteSpace(l))
                                            .ToList();

                if (allLines.Count == 0)
                    return;

                // Only the first line is handled per call; the caller's loop repeats the call
                // while the file has content.
                string firstLine = allLines[0].Trim();
                List<string> remainingLines = allLines.Skip(1).ToList();

                // Lines are comma-separated: field 0 is the XMPP user and field 1 the message.
                // Example: "user1,V-100,extra" gives user "user1" and message "V-100"; a line with
                // no comma is logged and dropped.
                var parts = firstLine.Split(',');
                if (parts.Length < 2)
                {
                    Log("ERROR", "Invalid line format removed: " + firstLine);
                }
                else
                {
                    string fromXmppUser = parts[0].Trim();
                    string message = parts[1].Trim();   // VchNo

                    // A failed line goes after the other remaining lines, so the rest are tried
                    // before it again.
                    if (!OnMessageReceived2(fromXmppUser, message))
                    {
                        Log("INFO", "Processing failed for " + fromXmppUser + ", will retry later.");
                        // Re-added untrimmed of content but as read, so a line that keeps failing
                        // returns on every pass.
                        remainingLines.Add(firstLine);
                    }
                    else
                    {
                        Log("Service", "Successfully saved VchNo for: " + fromXmppUser);
                    }
                }

                // Write back remaining lines
                if (remainingLines.Count > 0)
                {
                    // Five exclusive append attempts 100 ms apart; the loop condition checks the
                    // count before decrementing.
                    int attempts = 5;
                    bool written = false;
                    while (attempts-- > 0)
                    {
                        try
                        {
                            using var fs = new FileStream(
                                ctx.ReceiverFile,
                                FileMode.Append,
                                FileAccess.Write,
                                FileShare.None);
                            using var writer = new StreamWriter(fs);

                            foreach (var line in remainingLines)
                                writer.WriteLine(line);

                            written = true;
                            break;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(100);
                        }
                    }

                    // If appending failed, the temp file is rewritten with the unhandled lines and
                    // tempFile is cleared, so finally keeps it on disk.
                    if (!written)
                    {
                        File.WriteAllLines(tempFile, remainingLines);
                        Log("ERROR", "Could not write back receiver lines; kept in " + tempFile);
                        tempFile = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", $"Error in ProcessMobVchFile: {ex}");
            }
            finally
            {
                // After any other exit the temp copy is deleted if it exists; delete errors are
                // ignored.
                if (tempFile != null && File.Exists(tempFile))
                {
                    try { File.Delete(tempFile); } catch { }
                }
            }
        }




        // Atomic removal of the first line of a file
        private void RemoveFirstLineAtomic(string filePath)
        {
            string? tempFile2 = null;

            try
            {
                var allLines = File.ReadAllLines(filePath);
                if (allLines.Length <= 1)
                {
                    File.WriteAllText(filePath, string.Empty);
                    return;
                }

                tempFile2 = Path.GetTempFileName();
                File.WriteAllLines(tempFile2, allLines.Skip(1)); // skip first line
                File.Replace(tempFile2, filePath, null); // atomic swap
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed to remove first line from ReceiverFile: " + ex.Message);
            }
            finally
            {
                if (tempFile2 != null && File.Exists(tempFile2))
                {
                    try { File.Delete(tempFile2); } catch { /* ignore */ }
                }
            }
        }



        // Helper: Check if a file is ready to read
        private bool IsFileReady(string path)
        {
            // Opening with FileShare.None succeeds only when no other handle is open, including
            // the external writer's; a missing file also gives false.
            try
            {
                using var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends an XMPP message from one user to another
        /// </summary>
        /// <param name="fromUser">Sender XMPP user (must be connected)</param>
        /// <param name="toJid">Receiver JID (full XMPP address)</param>
        /// <param name="msg">Message content</param>
        /// <param name="errMsg">Output parameter containing error details if sending fails</param>
        /// <returns>True if message was sent successfully, false otherwise</returns>
        public bool SendMessage(string fromUser, string toJid, string msg, ref string errMsg)
        {
            // Never throws: each failure returns false with a reason in errMsg, and unexpected
            // exceptions are also logged.
            errMsg = string.Empty;
            XmppClient? senderClient = null;

            try
            {
                if (string.IsNullOrWhiteSpace(fromUser))
                {
                    errMsg = "fromUser is empty.";
                    return false;
                }

                // Retrieve sender client safely
                lock (connectedClients)
                {
                    // The lookup is an exact key match, so fromUser must be lowercased the way the
                    // mapping loader stores names.
                    if (!connectedClients.TryGetValue(fromUser, out senderClient))
                    {
                        errMsg = "XMPP user not connected: " + fromUser;
                        return false;
                    }
                }

                if (senderClient == null)
                {
                    errMsg = "XMPP client is null for user: " + fromUser;
                    return false;
                }

                // Ensure client is connected (reconnect if needed)
                if (!senderClient.Connected)
                {
                    // Preserve the password so we can reconnect using the same configuration
                    string password = senderClient.Password;

                    // The stored password is reused so the new connection has the same credentials
                    // as the one that dropped.
                    Log("INFO", "XMPP user " + fromUser + " disconnected. Reconnecting...");
                    // ConnectXmppUser replaces the dictionary entry on success; on failure it
                    // schedules a background retry, and this send then fails.
                    ConnectXmppUser(fromUser, password);

                    // Reacquire client after reconnect
                    lock (connectedClients)
                    {
                        // The client is looked up again because a successful reconnect stored a
                        // new instance under the same key.
                        if (!connectedClients.TryGetValue(fromUser, out senderClient) || senderClient == null)
                        {
                            errMsg = "Reconnect failed for user: " + fromUser;
                            return false;
                        }
                    }

                    if (!senderClient.Connected)
                    {
                        errMsg = "XMPP client still disconnected after reconnect: " + fromUser;
                        return false;
                    }
                }

                // Send XMPP message
                senderClient.SendMessage(
                    (Jid)toJid,
                    msg
                );

                // True means the client accepted the message for sending, not that the recipient
                // received it.
                return true;
            }
            catch (ObjectDisposedException exDisposed)
            {
                // ObjectDisposedException derives from InvalidOperationException, so this catch
                // must come before the next one to be reached.
                errMsg = "XMPP client disposed for " + fromUser;
                Log("ERROR", "SendMessage disposed error (" + fromUser + "): " + exDisposed.Message);
                return false;
            }
            catch (InvalidOperationException exInvalid)
            {
                errMsg = "Invalid XMPP client state for " + fromUser;
                Log("ERROR", "SendMessage invalid state (" + fromUser + "): " + exInvalid.Message);
                return false;
            }
            catch (Exception ex)
            {
                errMsg = "Unexpected error sending message for " + fromUser;
                Log("ERROR", $"SendMessage unexpected error ({fromUser}): {ex}");
                return false;
            }
        }

        #region XMPP Management

        private void ConnectAllXmppUsers(DataPathContext ctx)
        {
            try
            {
                // A root without a mapping file connects no one.
                if (!File.Exists(ctx.UserMappingFile))
                    return;

                // Read with Encoding.Default, so the file's encoding must match that setting for
                // names and passwords to come through intact.
                foreach (var line in File.ReadAllLines(ctx.UserMappingFile, System.Text.Encoding.Default))
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;

                    // Fields are separated by "~|~"; lines with fewer than nine fields are
                    // skipped.
                    var parts = line.Split(new string[] { "~|~" }, StringSplitOptions.None);
                    if (parts.Length < 9)
                        continue;

                    // FinYear and Provider go through Text2Int, so non-numeric text becomes 0; a
                    // provider of 0 later causes message handling to log an unknown provider.
                    var info = new GlobalConst.XmppUserInfo
                    {
                        CompCode = parts[0].Trim(),
                        CompName = parts[1].Trim(),
                        FinYear = Text2Int(parts[2].Trim()),
                        BDEPID = parts[3].Trim(),
                        XMPPUser = parts[4].Trim().ToLower(),
                        XMPPPwd = parts[5].Trim(),
                        Provider = Text2Int(parts[6].Trim()),
                        BusyMagicPath = parts[7].Trim(),
                        DataPathRoot = ctx.CompanyRootPath
                    };

                    // Provider 1 takes field 8 as the data path; provider 2 needs at least eleven
                    // fields for server, user and database password, and with fewer it is stored
                    // without them.
                    if (info.Provider == 1)
                    {
                        info.DataPath = parts[8].Trim();
                    }
                    else if (info.Provider == 2 && parts.Length >= 11)
                    {
                        info.ServerName = parts[8].Trim();
                        info.UserName = parts[9].Trim();
                        info.DbPassword = parts[10].Trim();
                    }

                    // A later line or root with the same user overwrites the earlier info,
                    // including DataPathRoot.
                    xmppUserInfoMap[info.XMPPUser] = info;

                    // Users are connected one after another, each connect blocking, so a long
                    // mapping file delays the next lines.
                    if (!connectedClients.ContainsKey(info.XMPPUser))
                    {
                        ConnectXmppUser(info.XMPPUser, info.XMPPPwd);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error", "Error in ConnectAllXmppUsers: " + ex.Message);
            }
        }

        private void ConnectXmppUser(string xmppUser, string password)
        {
            try
            {
                // While no host is known the API is asked again before each attempt.
                if (string.IsNullOrEmpty(xmppHost))
                {
                    LoadXMPPConfigFromAPI();
                }

                XmppClient newClient = new XmppClient(xmppHost, xmppUser, password, xmppPort, true);
                // Connect blocks until it succeeds or throws; a throw goes to the catch below.
                newClient.Connect();

                // Handles messages arriving for this user; exceptions are logged per message so
                // the event source sees none.
                newClient.Message += (s, e) =>
                {
                    try
                    {
                        if (!string.IsNullOrWhiteSpace(e.Message.Body))
                        {
                            // A body of "." is the keep-alive that StartPingTimer sends to the
                            // user's own JID, so it is ignored.
                            if (e.Message.Body == ".")
                            {
                                return;
                            }
                            Log("Service", $"Message received by {xmppUser} from {e.Jid}: {e.Message.Body}");
                            // Other messages are handed to the database import synchronously on
                            // the client's event thread.
                            OnMessageReceived(xmppUser, e.Message.Body);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("Error", $"Error handling message for {xmppUser}: {ex.Message}");
                    }
                };

                // The client is stored only after a successful connect, so SendMessage finds no
                // entry for users still being retried.
                connectedClients[xmppUser] = newClient;
                Log("Service", $"Connected XMPP user: {xmppUser}");

                // A timer is started only when none exists for this user.
                StartPingTimer(xmppUser, password, newClient);
            }
            catch (Exception ex)
            {
                Log("Error", $"Failed to connect XMPP user {xmppUser}: {ex.Message}");
                // Any failure schedules another attempt about 5 seconds later, so connecting
                // repeats until it succeeds.
                ScheduleReconnect(xmppUser, password);
            }
        }

        private void StartPingTimer(string xmppUser, string password, XmppClient client)
        {
            // An existing timer is kept; ScheduleReconnect removes it first so that a reconnect
            // gets a fresh one.
            if (pingTimers.ContainsKey(xmppUser))
                return;

            // The first tick runs 5 seconds after creation, then every 5 seconds, on a thread-pool
            // thread.
            var timer = new Timer(_ =>
            {
                try
                {
                    if (client.Connected)
                    {
                        // The keep-alive goes to the client's own JID and comes back through the
                        // Message handler, which drops it.
                        client.SendMessage(client.Jid, ".");
                    }
                    else
                    {
                        Log("Service", $"XMPP user {xmppUser} disconnected. Reconnecting...");
                        // Each disconnected tick schedules a reconnect; the reconnect disposes
                        // this timer before waiting.
                        ScheduleReconnect(xmppUser, password);
                    }
                }
                catch (Exception ex)
                {
                    Log("Error", $"Error in ping timer for {xmppUser}: {ex.Message}");
                    ScheduleReconnect(xmppUser, password);
                }
            }, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));

            pingTimers[xmppUser] = timer;
        }

        /// <summary>
        /// Runs in the background: closes and removes the old client and timer, waits 5 seconds,
        /// then connects again, which starts a new timer on success.
        /// </summary>
        private void ScheduleReconnect(string xmppUser, string password)
        {
            Task.Run(async () =>
            {
                try
                {
                    // The old client is closed and disposed before removal; errors there are
                    // ignored so removal still happens.
                    if (connectedClients.ContainsKey(xmppUser))
                    {
                        try
                        {
                            connectedClients[xmppUser].Close();
                            connectedClients[xmppUser].Dispose();
                        }
                        catch { }
                        connectedClients.Remove(xmppUser);
                    }

                    // Removing the timer stops further ticks and lets StartPingTimer create one
                    // for the new client.
                    if (pingTimers.ContainsKey(xmppUser))
                    {
                        pingTimers[xmppUser].Dispose();
                        pingTimers.Remove(xmppUser);
                    }

                    // The pause spaces out attempts, so a server that stays down sees one try
                    // about every 5 seconds per user.
                    await Task.Delay(5000);
                    ConnectXmppUser(xmppUser, password);
                }
                catch (Exception ex)
                {
                    Log("Error", $"Reconnect failed for {xmppUser}: {ex.Message}");
                }
            });
        }
        #endregion
        #region Logging & Error Handling

        private string GetDailyLogFilePath()
        {
            // One file per local calendar day: ProducerErrorLog_ followed by the date as
            // yyyy-MM-dd.
            var date = DateTime.Now.ToString("yyyy-MM-dd");
            string fileName = $"ProducerErrorLog_{date}.txt";
            return Path.Combine(logFolderPath, fileName);
        }

        /// <summary>
        /// Deletes daily logs older than 30 days; runs only from OnStart, so once per service
        /// start.
        /// </summary>
        private void CleanupOldLogFiles()
        {
            try
            {
                if (!Directory.Exists(logFolderPath))
                    return;

                // The cutoff keeps the current time of day, so a log dated 30 days ago (midnight)
                // is older than the cutoff and is deleted, while one from 29 days ago is kept.
                var cutoffDate = DateTime.Now.AddDays(-30); // Keep logs for 30 days
                foreach (var file in Directory.GetFiles(logFolderPath, "ProducerErrorLog_*.txt"))
                {
                    try
                    {
                        var fileName = Path.GetFileNameWithoutExtension(file);
                        // Names whose remaining part is not a yyyy-MM-dd date fail the parse and
                        // are left alone.
                        var datePart = fileName.Replace("ProducerErrorLog_", "");
                        if (DateTime.TryParseExact(datePart, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out DateTime fileDate))
                        {
                            if (fileDate < cutoffDate)
                            {
                                File.Delete(file);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Each entry is type|date|time with milliseconds|message on its own line; any write
        /// failure, for example while another thread is appending, is swallowed so logging never
        /// throws.
        /// </summary>
        private void Log(string type, string message)
        {
            try
            {
                var filePath = GetDailyLogFilePath();

                // Create the log content with proper format
                string logEntry = $"{type}|{DateTime.Now.ToString("yyyy-MM-dd")}|{DateTime.Now.ToString("HH:mm:ss.fff")}|{message}";

                // Add a newline after each log entry to ensure separation
                logEntry += Environment.NewLine;

                File.AppendAllText(filePath, logEntry);
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Creates a COM object by ProgID through late binding on the local machine; returns null
        /// on failure so callers test for null instead of catching.
        /// </summary>
        private object? CreateFI1(bool suppressLog = false)
        {
            try
            {
                return Interaction.CreateObject("BM2L.CFixedInterface1", "");
            }
            catch (Exception ex)
            {
                // The receiver-file retry path passes true, so a missing COM registration is not
                // logged on every 5-second pass.
                if (!suppressLog)
                {
                    Log("Error", $"Error creating FI1 object: {ex.Message}");
                }
                return null;
            }
        }

        /// <summary>
        /// Same as CreateFI1 with a different ProgID; both objects are needed before a message can
        /// be imported.
        /// </summary>
        private object? CreateFI(bool suppressLog = false)
        {
            try
            {
                return Interaction.CreateObject("BM2L.CFixedInterface", "");
            }
            catch (Exception ex)
            {
                if (!suppressLog)
                {
                    Log("Error", $"Error creating FI object: {ex.Message}");
                }
                return null;
            }
        }

        /// <summary>
        /// Example: "25" gives 25; empty or non-numeric text gives 0.
        /// </summary>
        public int Text2Int(string text)
        {
            if (int.TryParse(text, out int result))
                return result;

            return 0;
        }

        /// <summary>
        /// Handles a live XMPP message: finds the sender's company info, opens its database through
        /// the COM object for its provider, and passes the message on. Creation failures and
        /// exceptions queue the message in that company's receiver file for a later retry.
        /// </summary>
        private void OnMessageReceived(string fromXmppUser, string message)
        {
            // Empty sender or body is ignored without logging.
            if (string.IsNullOrWhiteSpace(fromXmppUser) || string.IsNullOrWhiteSpace(message))
                return;

            try
            {
                GlobalConst.XmppUserInfo compinfo;

                // The name is lowercased for the lookup, matching how the mapping loader stores
                // keys.
                lock (xmppUserInfoMap)
                {
                    if (!xmppUserInfoMap.TryGetValue(fromXmppUser.ToLower(), out compinfo))
                    {
                        Log("ERROR", "No DB info found for user " + fromXmppUser);
                        return;
                    }
                }
                Log("Service", $"Opening DB for {compinfo.CompName}, Year {compinfo.FinYear}");

                dynamic? fi = null;
                dynamic? fi1 = null;

                try
                {
                    // Both objects are created on every message and released in finally, so none
                    // stays alive between messages.
                    fi = CreateFI();
                    fi1 = CreateFI1();

                    if (fi == null || fi1 == null)
                    {
                        Log("ERROR", "Failed to create FI or FI1 object.");
                        // Queuing the message appends to the receiver file, which fires that
                        // root's receiver watcher and starts a retry drain.
                        SafeAppendToReceiverFile(compinfo, fromXmppUser, message);
                        return;
                    }

                    // Provider 1 opens by data path; provider 2 opens by server name and database
                    // credentials.
                    if (compinfo.Provider == 1)
                    {
                        fi.openDB(compinfo.BusyMagicPath, compinfo.DataPath, compinfo.CompCode, compinfo.FinYear);
                    }
                    else if (compinfo.Provider == 2)
                    {
                        fi.OpenCSDBForYear(compinfo.BusyMagicPath, compinfo.ServerName, compinfo.UserName,
                                          compinfo.DbPassword, compinfo.CompCode, compinfo.FinYear);
                    }
                    else
                    {
                        // An unknown provider is logged and not queued, since a retry would hit
                        // the same value.
                        Log("ERROR", $"Unknown provider type: {compinfo.Provider}");
                        return;
                    }

                    // The message is passed only after the database has been opened on the other
                    // object.
                    fi1.RecieveMsgFromXMPPUser(message, 1);
                }
                catch (COMException comEx)
                {
                    // COM errors, access violations and all other exceptions are logged with their
                    // own labels but handled alike: the message is queued for retry.
                    Log("ERROR", "COM error for " + fromXmppUser + ": " + comEx.Message);
                    SafeAppendToReceiverFile(compinfo, fromXmppUser, message);
                }
                catch (AccessViolationException avEx)
                {
                    Log("CRITICAL", "Access violation for " + fromXmppUser + ": " + avEx.Message);
                    SafeAppendToReceiverFile(compinfo, fromXmppUser, message);
                }
                catch (Exception dbEx)
                {
                    Log("ERROR", "DB processing error for " + fromXmppUser + ": " + dbEx.Message);
                    SafeAppendToReceiverFile(compinfo, fromXmppUser, message);
                }
                finally
                {
                    // The database is closed and both objects released even after a failure; each
                    // release has its own try so one error does not skip the other.
                    try
                    {
                        if (fi != null)
                        {
                            fi.CloseDB();
                            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(fi);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("ERROR", $"Error closing FI: {ex.Message}");
                    }

                    try
                    {
                        if (fi1 != null)
                        {
                            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(fi1);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("ERROR", $"Error releasing FI1: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", $"Unexpected error in OnMessageReceived ({fromXmppUser}): {ex}");
            }
        }

        /// <summary>
        /// Thread-safe write to DataReceiver.txt for a single source file
        /// </summary>
        private void SafeAppendToReceiverFile(GlobalConst.XmppUserInfo compinfo, string fromXmppUser, string message)
        {
            // Appends one "user,message" line to DataReceiver.txt under the root the user was last
            // mapped from, where ProcessMobVchFile later retries it.
            try
            {
                // An unreachable root is logged and the message is not queued.
                if (!HasDirectoryAccess(compinfo.DataPathRoot))
                {
                    Log("ERROR", "Cannot write ReceiverFile, no access to " + compinfo.DataPathRoot);
                    return;
                }

                string receiverFile = Path.Combine(
                    compinfo.DataPathRoot,
                    "BusyMagicReal",
                    "DataReceiver.txt");

                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(receiverFile));

                // The line uses the same comma layout that ProcessMobVchFile splits.
                string line = fromXmppUser + "," + message + Environment.NewLine;

                // simple retry loop for temporary IO issues
                int retry = 3;
                // Three attempts 50 ms apart; FileShare.Read lets readers open the file during the
                // append.
                while (retry-- > 0)
                {
                    try
                    {
                        using (var fs = new FileStream(
                            receiverFile,
                            FileMode.Append,
                            FileAccess.Write,
                            FileShare.Read))
                        using (var writer = new StreamWriter(fs))
                        {
                            writer.Write(line);
                        }

                        break;
                    }
                    catch (IOException)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR", "Failed writing to ReceiverFile for " + fromXmppUser + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Retry path used by ProcessMobVchFile: true only when the message was passed to the COM
        /// object without an exception, false leaves the line queued. Unlike OnMessageReceived it
        /// never writes to the receiver file itself, because the caller already holds the line.
        /// </summary>
        private bool OnMessageReceived2(string fromXmppUser, string message)
        {
            try
            {
                // A user missing from every mapping file returns false, so that line stays queued
                // and is tried again on each pass.
                if (!xmppUserInfoMap.TryGetValue(fromXmppUser.ToLower(), out GlobalConst.XmppUserInfo compinfo))
                {
                    Log("Error", "No DB info found for user " + fromXmppUser);
                    return false;
                }

                dynamic? fi = null;
                dynamic? fi1 = null;

                try
                {
                    // suppressLog keeps repeated COM creation failures out of the log, because
                    // this runs every 5 seconds while lines remain.
                    fi = CreateFI(suppressLog: true);
                    fi1 = CreateFI1(suppressLog: true);

                    // A failed creation returns false; finally still releases whichever object was
                    // created.
                    if (fi == null || fi1 == null)
                    {
                        return false;
                    }

                    // The same provider dispatch as OnMessageReceived, so both paths open the
                    // database the same way.
                    if (compinfo.Provider == 1)
                    {
                        fi.openDB(compinfo.BusyMagicPath, compinfo.DataPath, compinfo.CompCode, compinfo.FinYear);
                    }
                    else if (compinfo.Provider == 2)
                    {
                        fi.OpenCSDBForYear(compinfo.BusyMagicPath, compinfo.ServerName, compinfo.UserName,
                                          compinfo.DbPassword, compinfo.CompCode, compinfo.FinYear);
                    }
                    else
                    {
                        Log("Error", $"Unknown provider type: {compinfo.Provider}");
                        return false;
                    }

                    // Reaching this call without an exception is what counts as success for the
                    // retry queue.
                    fi1.RecieveMsgFromXMPPUser(message, 1);

                    return true; // Success
                }
                catch (Exception ex)
                {
                    // Any exception is logged with the user's root path and reported as failure,
                    // keeping the line queued.
                    Log("Error", "Error processing message for user " + fromXmppUser +
                                " (" + compinfo.DataPathRoot + "): " + ex.Message);
                    return false; // Failure
                }
                finally
                {
                    // Both objects are released on every exit, success or failure, before the
                    // result reaches the caller.
                    try
                    {
                        if (fi != null)
                        {
                            fi.CloseDB();
                            Marshal.FinalReleaseComObject(fi);
                            fi = null; // Ensure it's set to null after release
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("Error", "Error closing FI: " + ex.Message);
                    }

                    try
                    {
                        if (fi1 != null)
                        {
                            Marshal.FinalReleaseComObject(fi1);
                            fi1 = null; // Ensure it's set to null after release
                        }
                    }
                    catch (Exception ex)
                    {
                        Log("Error", "Error releasing FI1: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Error", "Unexpected error in OnMessageReceived: " + ex.Message);
                return false;
            }
        }
    }
}
