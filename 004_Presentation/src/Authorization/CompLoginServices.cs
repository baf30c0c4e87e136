using Controller.Authorization;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.Services;
using Domain.Users.Core;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Presentation.Authorization
{
    public class CompLoginServices
    {
        private static bool _firstTimLogin = false;

        /// <summary>
        /// Tracks whether the background post-login setup has completed.
        /// Views that need live DB connections should check/wait before operating.
        /// </summary>
        public static ManualResetEventSlim BackgroundSetupDone = new ManualResetEventSlim(false);

        /// <summary>
        /// Set to true when user context cache is missed during background setup.
        /// MainWindowViewModel checks this before building menus to ensure fresh data.
        /// </summary>
        public static bool IsUserContextCacheMissed = false;

        /// <summary>
        /// True while the post-login background thread is running.
        ///
        /// Lifecycle:
        ///   set true  → at top of the background thread body
        ///   set false → in finally{} at end of the background thread body
        /// </summary>
        public static bool IsSyteRiaSyncInProgress { get; private set; } = false;

        public static event Action BackgroundRefreshCompleted;

        /// <summary>
        /// Loads CompanyConfig and CompSettings from the local cache when both are present and
        /// parse, otherwise from the database on the calling thread. A miss or parse failure sets
        /// _firstTimLogin, which tells startBackgroundSetup to rebuild and resave both caches.
        /// CompSettings is only tried from cache after CompanyConfig loaded, because once
        /// _firstTimLogin is set both are reloaded from the database anyway.
        /// </summary>
        public static bool loadFromCache(string userName, bool authEnabled, List<UserProfileDTO> busyUserList)
        {
            CompanyService companyService = new CompanyService();
            string compCode = GlobalVars.compCode;
            int curFy = GlobalVars.curFy;
            bool loadedSuccessfully = false;

            // Settings saved while the company is open are written to the cache this open reads.
            CompanyService.CompSettingsSaved -= saveCompSettingsCacheOnSave;
            CompanyService.CompSettingsSaved += saveCompSettingsCacheOnSave;

            // Try loading CompanyConfig from cache
            if (CacheServices.tryLoadCompanyConfigCache(compCode, curFy, out string companyConfigXml))
            {
                try
                {
                    companyService.loadCompanyConfigFromXml(companyConfigXml);
                    // This flag is set after the company config alone parses, so the method can
                    // return true even when comp settings later fall back to the database below.
                    loadedSuccessfully = true;
                }
                catch
                {
                    // Cache is corrupt — fall back to loading from the database.
                    _firstTimLogin = true;
                }
            }
            else
            {
                // Cache miss — load from the database; the background thread will fix the cache.
                _firstTimLogin = true;
            }

            // Try loading CompSettings from cache
            if (!_firstTimLogin)
            {
                // The overlay holds values kept apart from the settings XML; it is applied after
                // loadConfiguration so its values overwrite what the XML set.
                if (CacheServices.tryLoadCompSettingsCache(compCode, curFy, out string compSettingsXml, out Dictionary<string, object> configOverlay))
                {
                    try
                    {
                        CompSettings.loadConfiguration(compSettingsXml);
                        if (configOverlay != null)
                        {
                            applyConfigOverlay(configOverlay);
                        }
                        loadedSuccessfully = true;
                    }
                    catch
                    {
                        // Cache is corrupt — fall back to loading from the database.
                        _firstTimLogin = true;
                    }
                }
                else
                {
                    // Cache miss — load from the database; the background thread will fix the cache.
                    _firstTimLogin = true;
                }
            }

            // If either cache was missing or corrupt, load synchronously from DB right now.
            if (_firstTimLogin)
            {
                // The true argument is passed only on this synchronous login path; the background
                // thread passes false for the same loads.
                companyService.loadCompanyConfig(true);
                companyService.loadCompSettings(true);
            }

            // Reload freeze config after CompSettings are loaded (from cache or database)
            // so the static fields used by isEntryFrozen() are immediately correct.
            {
                try
                {
                    // Freeze config is derived from CompSettings, so it is reloaded only after
                    // those settings are in place. Any failure is swallowed so that login still
                    // proceeds.
                    FreezingService.ReloadFreezeConfig();
                }
                catch { }
            }

            return loadedSuccessfully;
        }

        /// <summary>
        /// Keeps the settings and company details just saved (CompanyService.CompSettingsSaved) as the
        /// company's cached configuration and settings, so the next open, which applies the cache, shows
        /// them. A failure leaves the save as it is.
        /// </summary>
        private static void saveCompSettingsCacheOnSave()
        {
            try
            {
                CompanyService companyService = new CompanyService();
                CacheServices.saveCompanyConfigCache(GlobalVars.compCode, GlobalVars.curFy, companyService.getCompanyConfigXml());
                CacheServices.saveCompSettingsCache(GlobalVars.compCode, GlobalVars.curFy, companyService.getCompSettingsXml(), companyService.getConfigOverlayData());
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the remaining login work on a dedicated STA background thread so the UI is not
        /// blocked. BackgroundSetupDone is reset here and set in the finally block, so waiters are
        /// released on success, failure and early return alike. GlobalVars.userLoggedOut is checked
        /// between steps so a logout during setup stops further database and cache writes.
        /// </summary>
        public static void startBackgroundSetup(DateTime loginTime, string userName, bool authEnabled, List<UserProfileDTO> userIdList)
        {
            // Reset before the thread starts, so a view that checks straight after this call waits
            // for the new run, not for a completed earlier one.
            BackgroundSetupDone.Reset();

            // Snapshot scalar values in the login thread BEFORE starting background thread.
            string compCode = GlobalVars.compCode;
            // Captured on the calling thread so the cache keys written below match the company and
            // year active at login, even if GlobalVars changes while the thread runs.
            int finYear = GlobalVars.curFy;
            UserService userService = new UserService();

            Thread thread = new Thread(() =>
            {
                try
                {
                    // Mark the process-wide sync flag BEFORE anything else.
                    IsSyteRiaSyncInProgress = true;

                    var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>();

                    // The repository needs a per-thread context on this thread before any database
                    // call; it is cleared again in the finally block.
                    repo.setupThreadLocalContext();

                    // Check AFTER setupThreadLocalContext — abort if a logout happened meanwhile.
                    if (GlobalVars.userLoggedOut) return;

                    CompanyService companyService = new CompanyService();
                    new LoginService();

                    // Check AFTER local DB setup — if logOut() fired during setup, abort before cache clear + re-population.
                    if (GlobalVars.userLoggedOut) return;

                    // Set by loadFromCache when a cache was missing or corrupt. The settings were
                    // already loaded synchronously, so this branch reloads them here and writes
                    // fresh cache entries.
                    if (_firstTimLogin)
                    {
                        try
                        {
                            // Old cache rows are cleared before saving; a failure is ignored so
                            // the reload and save below still run.
                            repo.clearAllCache();
                        }
                        catch (Exception)
                        {
                            // Cache clear failure should NOT prevent CompanyConfig/CompSettings from loading.
                        }

                        companyService.loadCompanyConfig(false);
                        if (GlobalVars.userLoggedOut) return;
                        companyService.loadCompSettings(false);
                        if (GlobalVars.userLoggedOut) return;

                        string companyConfigXml = companyService.getCompanyConfigXml();
                        CacheServices.saveCompanyConfigCache(compCode, finYear, companyConfigXml);

                        string compSettingsXml = companyService.getCompSettingsXml();
                        Dictionary<string, object> configOverlay = companyService.getConfigOverlayData();
                        CacheServices.saveCompSettingsCache(compCode, finYear, compSettingsXml, configOverlay);

                        // Cleared only after both caches were saved, so an early return on logout
                        // leaves it true and the next background run rebuilds the caches.
                        _firstTimLogin = false;
                    }

                    if (GlobalVars.userLoggedOut) return;

                    companyService.updateLastLogin(loginTime);
                    GlobalVars.currUser = userName;
                    // Set only after the last-login record is written; an exception before this
                    // point leaves it unset.
                    GlobalVars.postLoginSetupDone = true;

                    if (GlobalVars.userLoggedOut) return;

                    if (GlobalVars.userLoggedOut) return;

                    // Machine identifiers are gathered only once; a license DTO already present in
                    // GlobalVars is reused.
                    if (GlobalVars.licenseDetDTO == null)
                        GlobalVars.licenseDetDTO = getLicenseDet();

                    new APIService(GlobalVars.licenseDetDTO);

                    // Company usage daily APIs (fire-and-forget)
                    Task.Run(async () =>
                    {
                        try
                        {
                            await BWSService.Instance.SaveCompanyUsageDet();
                            await BWSService.Instance.SaveCompanyUsageDailyDet();
                        }
                        catch (Exception) { } // swallow error — usage tracking must not impact app
                    });

                    if (GlobalVars.userLoggedOut) return;

                    userService.mapUsers(userIdList, false);

                    if (GlobalVars.userLoggedOut) return;

                    // Refetch + resave UserContext in background if the pre-login cache lookup missed it.
                    if (IsUserContextCacheMissed)
                    {
                        try
                        {
                            try
                            {
                                // Wipe the USER_CONTEXT cache rows so a fresh context is built and saved.
                                repo.clearCacheByType("USER_CONTEXT");

                                UserContextEntities busyCtx = new LoginService().loadUserContextWithEntities(userName, authEnabled, false);
                                // A context without a UserProfile is not cached, so a later lookup
                                // misses again instead of reading an incomplete entry.
                                if (busyCtx?.UserProfile != null)
                                {
                                    CacheServices.saveUserContextCache(compCode, finYear, userName, busyCtx);
                                }
                            }
                            catch (Exception)
                            {
                                // Cache save failure is non-critical.
                            }
                        }
                        finally
                        {
                            IsUserContextCacheMissed = false;
                        }
                    }

                    if (GlobalVars.userLoggedOut) return;

                    // After caching today's data fresh, check if other caches are stale (older than 7 days).
                    // If so, clear and refresh all caches so startup is always fast.
                    refreshStaleCacheIfNeeded(compCode, finYear, authEnabled);
                }
                catch (Exception ex)
                {
                    // Don't show error or force logout if a normal logout is already in progress.
                    if (!GlobalVars.userLoggedOut)
                    {
                        CrashLogger.logForcedLogout("startBackgroundSetup", ex);
                        // The popup and logout touch the UI, so they are queued to the dispatcher
                        // instead of running on this thread.
                        Application.Current?.Dispatcher?.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                Services.PopupService.Instance.ShowError("Login Error",
                                    "An error occurred during post-login setup. Logging you out.");
                                if (Application.Current?.MainWindow?.DataContext is MainWindowViewModel mainVm)
                                    mainVm.topBarViewModel?.logOut();
                            }
                            catch { /* Dispatcher may be shutting down */ }
                        }));
                    }
                }
                finally
                {
                    // Always signal completion — views waiting on BackgroundSetupDone will proceed
                    // regardless of success/failure, they just won't find data if setup failed.
                    try
                    {
                        IsSyteRiaSyncInProgress = false;
                        // A fresh resolve is used because the exception may have happened before
                        // repo was assigned. The try keeps a failure here from skipping the Set
                        // below.
                        Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>().clearThreadLocalContext();
                    }
                    catch { }
                    BackgroundSetupDone.Set();
                }
            });
            // STA apartment state is set for this thread; the work done above is not UI work.
            thread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive after the main window closes.
            thread.IsBackground = true;
            thread.Name = "CompLoginPostSetup";
            thread.Start();
        }

        /// <summary>
        /// Clears all caches and re-saves company config and comp settings without a login cycle.
        /// </summary>
        public static void clearAndRefreshCacheNow()
        {
            var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>();
            repo.clearAllCache();

            // Reload + re-cache CompanyConfig and CompSettings.
            string compCode = GlobalVars.compCode;
            int finYear = GlobalVars.curFy;
            string userName = GlobalVars.currUser;

            CompanyService companyService = new CompanyService();
            companyService.loadCompanyConfig(false);
            CacheServices.saveCompanyConfigCache(compCode, finYear, companyService.getCompanyConfigXml());

            companyService.loadCompSettings(false);
            CacheServices.saveCompSettingsCache(compCode, finYear, companyService.getCompSettingsXml(), companyService.getConfigOverlayData());

            // If UserSession is live, drop the user context and reload it.
            if (UserSession.isInitialized)
            {
                UserSession.clear();
                // Reloads the context for the user in GlobalVars.currUser, which the background
                // setup sets after login.
                new LoginService().loadUserContext(GlobalVars.currUser, true);
            }
        }

        /// <summary>
        /// Starts the dashboard-metrics refresher for the current session.
        /// Builds a slim payload from GlobalVars/CompSettings and the DB connection strings.
        /// </summary>
        private static void startDashboardRefresher()
        {
            string compCode = GlobalVars.compCode;
            int finYear = GlobalVars.curFy;

            Controller.Interfaces.IConnectionInfoProvider provider =
                Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IConnectionInfoProvider>();
            if (provider == null) return;

            bool isAccess = provider.IsAccess;
            string curConn  = provider.GetCurrentFyConnectionString();
            string prevConn = provider.GetPreviousFyConnectionString();

            DateTime today    = DateTime.Today;
            DateTime fyStart  = CompSettings.CurFY;
            // The financial year is taken to end on 31 March of curFy + 1; with curFy 2024 that is
            // 31 March 2025.
            DateTime fyEnd    = new DateTime(GlobalVars.curFy + 1, 3, 31);

            DateTime currStart, currEnd, pastStart, pastEnd;
            // Inside the year, the current month so far is compared with the same number of days
            // in the previous month. For example, if today is 20 January 2025, the current range
            // is 1–20 January and the past range is 1–20 December. On 31 March the past range
            // ends on the last day of February.
            if (today >= fyStart && today <= fyEnd)
            {
                DateTime monthStart = new DateTime(today.Year, today.Month, 1);
                currStart = monthStart;
                currEnd   = today;
                DateTime prevMonthStart = monthStart.AddMonths(-1);
                pastStart = prevMonthStart;
                pastEnd   = currEnd.AddMonths(-1);
            }
            else
            {
                // Outside the year, the whole year is compared with the year before. With curFy
                // 2024 the past range runs from 1 April 2023 to 31 March 2024.
                currStart = fyStart;
                currEnd   = fyEnd;
                pastStart = new DateTime(GlobalVars.curFy - 1, 4, 1);
                pastEnd   = new DateTime(GlobalVars.curFy, 3, 31);
            }

            string logFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BusyLogs");

            // Snapshot the CompSettings fields the refresher needs.
            var compSettingsSnapshot = new Controller.Caching.DashboardRefresher.CompSettingsSnapshot
            {
                CurFY                      = CompSettings.CurFY,
                BillByBill                 = CompSettings.BillByBill,
                StockValMCWise             = CompSettings.StockValMCWise,
                EWayBillAmtType            = CompSettings.EWayBillAmtType,
                EWayBillApplicableOnAmt    = CompSettings.EWayBillApplicableOnAmt,
                EWayBillLocalAmt           = CompSettings.EWayBillLocalAmt,
                EWayBillRequiredInLocal    = CompSettings.EWayBillRequiredInLocal,
                EWayBillLocalTranApplicableOn = CompSettings.EWayBillLocalTranApplicableOn,
                EWayBillApplicableOnLocalDist = CompSettings.EWayBillApplicableOnLocalDist,
                CurDecimal                 = CompSettings.CurDecimal,
            };

            // VchSeriesGrpCode 0 and a 120-second refresh interval are fixed values for this
            // payload.
            var handoff = new Controller.Caching.DashboardRefresher.HandoffPayload
            {
                DbProvider            = isAccess
                                            ? Controller.Caching.DashboardRefresher.DbProvider.Access
                                            : Controller.Caching.DashboardRefresher.DbProvider.SqlServer,
                ConnectionString      = curConn,
                PrevYearConnectionString = prevConn,
                CompCode              = compCode,
                FinYear               = finYear,
                VchSeriesGrpCode      = 0,
                CurrStartDate         = currStart,
                CurrEndDate           = currEnd,
                PastStartDate         = pastStart,
                PastEndDate           = pastEnd,
                CompSettings          = compSettingsSnapshot,
                VisibleMetrics        = computeVisibleMetricsForCurrentUser(),
                LogFolderPath         = logFolderPath,
                RefreshIntervalSeconds = 120
            };

            Controller.Services.DashboardRefresherClient.StartForCurrentSession(handoff);
        }

        /// <summary>
        /// Computes which dashboard metrics this user is allowed to see.
        ///
        /// Each tile is shown only when both its menu node and the node's -01 child are enabled.
        /// Must never touch UI.
        /// </summary>
        private static List<string> computeVisibleMetricsForCurrentUser()
        {
            var list = new List<string>();

            tryAdd(list, "total_sales",                delegate { return canShowTile("M09-02-05"); });
            tryAdd(list, "total_purchase",             delegate { return canShowTile("M09-02-06"); });
            // Cash Balance and Bank Balance share one node
            tryAddPair(list, "cash_balance", "bank_balance", delegate { return canShowTile("M09-02-04"); });
            tryAdd(list, "total_receipts",             delegate { return canShowTile("M09-02-10"); });
            tryAdd(list, "total_payments",             delegate { return canShowTile("M09-02-09"); });

            tryAdd(list, "total_receivables",          delegate { return canShowTile("M09-03-02"); });
            // Overdue Receivables only when Receivables is visible AND BillByBill is on
            if (list.Contains("total_receivables"))
            {
                if (safeBool(delegate { return CompSettings.BillByBill; }, "BillByBill"))
                    list.Add("overdue_receivables");
            }
            tryAdd(list, "total_payables",             delegate { return canShowTile("M09-03-09"); });
            if (list.Contains("total_payables"))
            {
                if (safeBool(delegate { return CompSettings.BillByBill; }, "BillByBill"))
                    list.Add("overdue_payables");
            }

            tryAddPair(list, "max_ageing_items", "max_ageing_days",
                       delegate { return canShowTile("M09-08-06"); });

            tryAdd(list, "unmoved_items_count",
                   delegate { return canShowTile("M09-08-05"); });

            tryAdd(list, "low_stock_count",
                   delegate { return canShowTile("M09-08-04"); });

            // Sales Orders / Purchase Orders — only when OrderProcessing is on
            if (safeBool(delegate { return CompSettings.OrderProcessing; }, "OrderProcessing"))
            {
                list.Add("sales_orders_count");
                list.Add("purchase_orders_count");
            }

            // Delivery Challans / Purchase Challans — only when challans are enabled
            if (safeBool(delegate { return CompSettings.EnableChallan; }, "EnableChallan"))
            {
                list.Add("delivery_challans_count");
                list.Add("purchase_challans_count");
            }

            // E-Way Bills / E-Invoices — only when enabled in settings
            if (safeBool(delegate { return CompSettings.EWayBillReqd; }, "EWayBillReqd"))
                list.Add("eway_bill_count");
            if (safeBool(delegate { return CompSettings.EInvoiceReq; }, "EInvoiceReq"))
                list.Add("einvoices_count");

            Controller.Caching.DashboardRefresher.ClientLog.Info(
                "computeVisibleMetricsForCurrentUser: [" + string.Join(", ", list) + "]");
            return list;
        }

        // Adds the metric when show() returns true. Wraps in try/catch so a single exception
        // (e.g. CompSettings not yet initialized) doesn't take down the whole visibility set.
        private static void tryAdd(List<string> list, string metric, Func<bool> show)
        {
            try { if (show()) list.Add(metric); }
            catch (Exception ex) { Controller.Caching.DashboardRefresher.ClientLog.Warn("visibility[" + metric + "] threw: " + ex.Message); }
        }

        // Adds both metrics when show() returns true.
        private static void tryAddPair(List<string> list, string a, string b, Func<bool> show)
        {
            try { if (show()) { list.Add(a); list.Add(b); } }
            catch (Exception ex) { Controller.Caching.DashboardRefresher.ClientLog.Warn("visibility[" + a + "/" + b + "] threw: " + ex.Message); }
        }

        /// <summary>
        /// Returns false when the getter throws, so a setting that cannot be read hides its tiles
        /// instead of showing them.
        /// </summary>
        private static bool safeBool(Func<bool> f, string label)
        {
            try { return f(); }
            catch (Exception ex)
            {
                Controller.Caching.DashboardRefresher.ClientLog.Warn("CompSettings." + label + " threw: " + ex.Message);
                return false;
            }
        }

        // Check for a dashboard tile at a given parent menu node:
        // both the node and its -01 child must be enabled for the tile to show.
        private static bool canShowTile(string nodeCode)
        {
            // Both nodes are checked. For example, M09-02-05 needs M09-02-05 and M09-02-05-01
            // enabled.
            return    Domain.Users.Policies.MenuPolicy.isNodeEnabled(nodeCode).Invoke()
                   && Domain.Users.Policies.MenuPolicy.isNodeEnabled(nodeCode + "-01").Invoke();
        }

        /// <summary>
        /// Checks if any cached data is stale (oldest CacheDate older than 7 days).
        /// If stale, clears ALL caches and re-saves today's company config, comp settings, and user contexts fresh.
        /// </summary>
        private static void refreshStaleCacheIfNeeded(string compCode, int finYear, bool authEnabled)
        {
            try
            {
                // Guard: skip entirely if logout already triggered
                if (GlobalVars.userLoggedOut) return;

                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ICompanyRepository>();

                // Sample the oldest cache date across all types
                DateTime? oldestDate = repo.getOldestCacheDate(compCode, finYear);

                // A null result, meaning no cache rows are dated, skips the refresh. Otherwise the
                // refresh runs once the oldest entry is 7 or more days old.
                if (oldestDate == null || (DateTime.Now - oldestDate.Value).TotalDays < 7)
                    return; // Caches are fresh — no refresh needed

                if (GlobalVars.userLoggedOut) return;

                // Step 1: Clear ALL caches (company config, comp settings, user context)
                try { repo.clearAllCache(); }
                catch (Exception) { /* Best effort — proceed to save even if clear fails */ }

                if (GlobalVars.userLoggedOut) return;

                // Step 2: Save today's company config
                CompanyService companyService = new CompanyService();
                LoginService loginService = new LoginService();

                companyService.loadCompanyConfig(false);
                string companyConfigXml = companyService.getCompanyConfigXml();
                CacheServices.saveCompanyConfigCache(compCode, finYear, companyConfigXml);

                if (GlobalVars.userLoggedOut) return;

                // Step 3: Save today's comp settings
                companyService.loadCompSettings(false);
                string compSettingsXml = companyService.getCompSettingsXml();
                Dictionary<string, object> configOverlay = companyService.getConfigOverlayData();
                CacheServices.saveCompSettingsCache(compCode, finYear, compSettingsXml, configOverlay);

                if (GlobalVars.userLoggedOut) return;

                // Step 4: Re-save today's user contexts
                if (authEnabled)
                {
                    UserService userService = new UserService();
                    List<string> userIdList = userService.getUserList(true, false);
                    if (userIdList != null)
                    {
                        // Logout is checked for each user because this loop covers every listed
                        // user and can take a long time.
                        foreach (string savedUserName in userIdList)
                        {
                            if (GlobalVars.userLoggedOut) return;
                            if (string.IsNullOrWhiteSpace(savedUserName)) continue;
                            try
                            {
                                var ctxDto = loginService.loadUserContextWithEntities(savedUserName, true, false);
                                if (ctxDto?.UserProfile != null)
                                {
                                    CacheServices.saveUserContextCache(compCode, finYear, savedUserName, ctxDto);
                                }
                            }
                            catch (Exception) { /* Best effort per user — continue with remaining users */ }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Stale cache refresh failure should never break the main flow.
            }
        }

        /// <summary>
        /// A missing key or a null value becomes 0, an empty string, or false. The values are
        /// assigned in order, so a conversion failure keeps the assignments already made and skips
        /// the rest. B7 drives both the CompSettings and the CompanyConfig cloud-sync flags.
        /// </summary>
        private static void applyConfigOverlay(Dictionary<string, object> configOverlay)
        {
            if (configOverlay == null || configOverlay.Count == 0) return;

            try
            {
                CompSettings.SaleVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L2") ? configOverlay["L2"] ?? 0 : 0);
                CompSettings.ReceiptVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L3") ? configOverlay["L3"] ?? 0 : 0);
                CompSettings.SOVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L4") ? configOverlay["L4"] ?? 0 : 0);
                CompSettings.SQVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L5") ? configOverlay["L5"] ?? 0 : 0);
                CompSettings.LocalSTCode = Convert.ToInt32(configOverlay.ContainsKey("L6") ? configOverlay["L6"] ?? 0 : 0);
                CompSettings.CentralSTCode = Convert.ToInt32(configOverlay.ContainsKey("L7") ? configOverlay["L7"] ?? 0 : 0);
                CompSettings.MCCode = Convert.ToInt32(configOverlay.ContainsKey("L8") ? configOverlay["L8"] ?? 0 : 0);
                CompSettings.SRVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L9") ? configOverlay["L9"] ?? 0 : 0);
                CompSettings.PaymentVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L10") ? configOverlay["L10"] ?? 0 : 0);
                CompSettings.PurcVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L11") ? configOverlay["L11"] ?? 0 : 0);
                CompSettings.PRVchSeriesCode = Convert.ToInt32(configOverlay.ContainsKey("L12") ? configOverlay["L12"] ?? 0 : 0);
                CompSettings.LocalPTCode = Convert.ToInt32(configOverlay.ContainsKey("L13") ? configOverlay["L13"] ?? 0 : 0);
                CompSettings.CentralPTCode = Convert.ToInt32(configOverlay.ContainsKey("L14") ? configOverlay["L14"] ?? 0 : 0);
                CompSettings.SignatureImageLink = Convert.ToString(configOverlay.ContainsKey("M2") ? configOverlay["M2"] ?? "" : "");
                CompSettings.SeriesType = Convert.ToInt32(configOverlay.ContainsKey("I28") ? configOverlay["I28"] ?? 0 : 0);
                CompSettings.EnableTransactionRights = Convert.ToBoolean(configOverlay.ContainsKey("B68") ? configOverlay["B68"] ?? false : false);
                CompSettings.EnableCloudSync = Convert.ToBoolean(configOverlay.ContainsKey("B7") ? configOverlay["B7"] ?? false : false);
                CompanyConfig.enableCloudSync = Convert.ToBoolean(configOverlay.ContainsKey("B7") ? configOverlay["B7"] ?? false : false);

                // This entry is read by its full name instead of by a short code.
                const string settingKey = "SPFromPPAtVchSaving";
                object showSPFromPPAtVchSaving = configOverlay.ContainsKey(settingKey)
                    ? configOverlay[settingKey] ?? false
                    : false;
                CompSettings.ShowSPFromPPAtVchSaving = Convert.ToBoolean(showSPFromPPAtVchSaving);
            }
            catch
            {
                // Overlay will be re-applied on next login or company settings refresh
            }
        }

        /// <summary>
        /// Builds a license DTO from this machine's identifiers and marks it valid without any
        /// further check in this method.
        /// </summary>
        private static Controller.DTOs.LicenseDetDTO getLicenseDet()
        {
            var getMachineIDs = new Heimdall.Licensing.MachineIdentifierService();
            var licenseDet = new Controller.DTOs.LicenseDetDTO();

            licenseDet.hddNoNew = getMachineIDs.GetHDSerialNoNew();
            licenseDet.machineIdNew = getMachineIDs.GetMachineIDNew();
            licenseDet.ipInfo = getMachineIDs.GetIPInfoForSoftlock();
            licenseDet.validLicense = true;

            return licenseDet;
        }


    }


}
