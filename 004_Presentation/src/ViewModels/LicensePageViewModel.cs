/*
 * Backs a licence page. On construction it fills the licence fields synchronously from the global
 * licence info and starts a background system-information load that later replaces the "..."
 * placeholders. Commands open activation pages, a get-licence-file popup and an email-change page,
 * toggle the expanded section, or run a manual revalidation that publishes refreshed data,
 * re-reads the licence fields and reports the outcome in a popup. An in-page popup is driven by
 * IsPopupOpen and CurrentPopupPage, with a history stack so that closing steps back through
 * chained pages before it hides. The usage counter is filled only when a caller invokes
 * LoadUsageCounterAsync; the constructor does not call it.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Heimdall.Licensing;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// The backing-field setters raise PropertyChanged on every assignment without comparing
    /// values, so re-assigning the same text still refreshes bindings. Auto-properties such as
    /// Updates and HeaderTitle raise nothing.
    /// </summary>
    public class LicensePageViewModel : INotifyPropertyChanged
    {
       
      
        #region Ctor
        public LicensePageViewModel()
        {
            TitleText = "Activation & Updates";
            Updates = new UpdatesViewModel();
            // Only the five licence fields are set here, from GlobalVars and without I/O. Every
            // other text field keeps its "..." placeholder until the system load finishes.
            loadLicenseInformation(); // Defaults to "..." then fills in
            // The returned task is discarded, so the constructor returns before the system fields
            // are filled. They are assigned later, after the await inside that method.
            _ = loadSystemInformationAsync();

            ActivateCommand = new RelayCommand(_ =>
            {
                // The flag is set before ShowActivationPage, so it is already true by the time
                // that page is shown.
                MainWindow.ActivationOpenedInApp = true;
                MainWindow.ShowActivationPage(new frmActivate());
            });

            // ExecuteRevalidateAsync catches its own exceptions. Its IsRevalidating check drops
            // repeated invocations while a run is in progress.
            RevalidateCommand = new RelayCommand(async _ => await ExecuteRevalidateAsync());

            GetLicenseFileCommand = new RelayCommand(_ =>
            {
                OpenGetLicenseFilePopup();
            });

            UpdateEmailCommand = new RelayCommand(_ =>
            {
                NavigationService.Instance.NavigateTo(new frmChangeEmailMobile());
            });

            ToggleCommand = new RelayCommand(_ => IsExpanded = !IsExpanded);
        }
        #endregion

        #region Popup management 
        // History stack for back navigation
        private readonly Stack<object> _popupHistory = new Stack<object>();

        /// <summary>
        /// Acts as both Back and Close. With history, it restores the page instance that was pushed
        /// when the current one opened, and IsPopupOpen stays true. With an empty stack, it hides
        /// the popup and drops the page. Example: demo, then OTP reg, then reg leaves two entries,
        /// so the first two calls step back and the third one hides.
        /// </summary>
        public void ClosePopup()
        {
            if (_popupHistory.Count > 0)
            {
                // Return to previous page instead of closing
                CurrentPopupPage = _popupHistory.Pop();
            }
            else
            {
                IsPopupOpen = false;
                CurrentPopupPage = null;
            }
        }

        // ── Open popup methods ──────────────────────────────────────
        private void OpenGetLicenseFilePopup()
        {
            _popupHistory.Clear(); // Fresh open — no history
            CurrentPopupPage = new frmGetLicenseFile();
            IsPopupOpen = true;
        }

        private void OpenDemoActivationPopup()
        {
            // Clearing first means that a close from the demo page hides the popup instead of
            // returning to whatever chain was shown before.
            _popupHistory.Clear();
            // Both callbacks run from the demo page and push it onto the history before switching,
            // so a close from the next page returns to the demo page.
            var page = new frmDemoActivation(
                onActivateLicense: () => OpenSoftLockOTPRegPopup(),
                onActivateTrial: () => OpenDemoActivationOTPPopup());

            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        private void OpenDemoActivationOTPPopup()
        {
            _popupHistory.Push(CurrentPopupPage); // ← Save current page
            CurrentPopupPage = new FrmDemoActivationOTP();
        }

        private void OpenSoftLockOTPRegPopup()
        {
            _popupHistory.Push(CurrentPopupPage); // ← Save current page
            // The verified callback pushes this page too, so a full chain is demo → OTP reg → reg,
            // and three closes are needed to leave it. The demo form's key and the verified mobile
            // and e-mail go on to the registration, which activates the key with them.
            string key = ((CurrentPopupPage as frmDemoActivation)?.DataContext as frmDemoActivationViewModel)?.ActivationKey;
            // The variable is declared first so the lambda can capture it. The lambda reads
            // otpPage.DataContext only when the OTP is validated, which is after the constructor
            // has assigned it.
            frmSoftLockOTPReg otpPage = null;
            otpPage = new frmSoftLockOTPReg(
                onValidateOtp: () => OpenSoftLockRegPopup(key, (frmSoftLockOTPRegViewModel)otpPage.DataContext));
            CurrentPopupPage = otpPage;
        }

        private void OpenSoftLockRegPopup(string key, frmSoftLockOTPRegViewModel otp)
        {
            _popupHistory.Push(CurrentPopupPage); // ← Save current page
            var page = new frmSoftLockReg();
            // The direct cast throws InvalidCastException if the page's DataContext is not a
            // frmSoftLockRegViewModel.
            var reg = (frmSoftLockRegViewModel)page.DataContext;
            // The values are copied onto the registration view model before the page becomes
            // current, so the page shows them when it appears.
            reg.ActivationKey = key;
            reg.Mobile = otp.Mobile;
            reg.Email = otp.Email;
            CurrentPopupPage = page;
        }
        #endregion

        #region Usage Counter (EWB e-Invoice) — Controller.Constants.FeatureGate
        /// <summary>
        /// This is false in a demo copy whatever the gate says. When it is false,
        /// LoadUsageCounterAsync returns at once and UsageValueText keeps its current text.
        /// </summary>
        public bool ShowUsageCounter
        {
            get { return !GlobalVars.DEMO_COPY && FeatureGate.IsEnabled("BMG_EWB_E_INVOICE"); }
        }

        private string _usageValueText = "Loading...";
        public string UsageValueText
        {
            get { return _usageValueText; }
            set { _usageValueText = value; OnPropertyChanged(nameof(UsageValueText)); }
        }

        /// <summary>
        /// Runs three checks in order: adapter up, reachability within 4 s, then the server usage
        /// fetch. Any failure, including a thrown exception, ends with the offline message. So the
        /// card shows either "remaining / total" or that text.
        /// </summary>
        public async Task LoadUsageCounterAsync()
        {
            if (!ShowUsageCounter) return;

            UsageValueText = "Loading...";
            try
            {
                // 1. Is the NIC up at all?
                bool nicUp = NetworkInterface.GetIsNetworkAvailable();
                if (!nicUp)
                {
                    DeepLog.Write("[EWB-USAGE] FAIL: no network adapter up (GetIsNetworkAvailable=false)");
                    UsageValueText = "Internet is not connected";
                    return;
                }

                // 2. Actual internet connectivity, bounded by an outer 4s wall-clock so the
                //    card can never be stuck on "Loading...".
                Task<bool> checkTask = new BWSService().isInternetAvailable();
                // WhenAny completes with whichever task finishes first. If the delay wins, the
                // result counts as unreachable while checkTask keeps running. Reading Result does
                // not block because checkTask has finished; if it faulted, Result throws and the
                // catch below shows the offline text.
                bool actuallyReachable =
                    await Task.WhenAny(checkTask, Task.Delay(4000)) == (Task)checkTask
                    ? checkTask.Result
                    : false;
                if (!actuallyReachable)
                {
                    DeepLog.Write("[EWB-USAGE] FAIL: BWSService.isInternetAvailable() returned false / timed out (4s)");
                    UsageValueText = "Internet is not connected";
                    return;
                }

                // A null result covers a missing serial, a failed request, an unparsable date and
                // a missing key. All of them show the same message.
                long? consumed = await fetchEwbEInvUsageAsync();
                if (consumed == null)
                {
                    UsageValueText = "Internet is not connected";
                    return;
                }

                // The limit comes from the local gate, while the consumed count comes from the
                // server.
                long total = FeatureGate.GetLimit("BMG_EWB_E_INVOICE");
                DeepLog.Write($"[EWB-USAGE] consumed={consumed.Value} total(FeatureGate)={total}");

                // Example: limit 500 and consumed 120 give "380 / 500". Consumed 520 against a
                // limit of 500 gives "-20 / 500", because nothing clamps the difference.
                UsageValueText = $"{total - consumed.Value} / {total}";
            }
            catch
            {
                UsageValueText = "Internet is not connected";
            }
        }

        // Reads the server date, then the per-serial usage for this feature.
        // Any failure returns null so LoadUsageCounterAsync shows the offline message.
        private async Task<long?> fetchEwbEInvUsageAsync()
        {
            // A null LicenseInfo becomes an empty serial and takes the early return below, so no
            // request is made.
            string sn = GlobalVars.LicenseInfo?.SerialNo ?? "";
            DeepLog.Write($"[EWB-USAGE] start. serialNo='{sn}' demoCopy={GlobalVars.DEMO_COPY}");
            if (string.IsNullOrWhiteSpace(sn))
            {
                DeepLog.Write("[EWB-USAGE] FAIL: serialNo is empty (GlobalVars.LicenseInfo not populated) — no API call made");
                return null;
            }

            var client = new LicenseApiClient();

            // 1. Server date — no serial number. dd-MMM-yyyy is universal.
            var dateResp = await client.GetServerDateAsync();
            // A null response, a network error and a non-success reply are handled alike: each is
            // logged and returns null.
            if (dateResp == null || dateResp.IsNetworkError || !dateResp.Success)
            {
                DeepLog.Write($"[EWB-USAGE] FAIL: GetServerDateAsync netErr={dateResp?.IsNetworkError} success={dateResp?.Success} err='{dateResp?.ErrorMessage}'");
                return null;
            }
            string dateStr = dateResp.GetString("date");
            // InvariantCulture makes the MMM part match English month abbreviations whatever the
            // machine's culture is. The exact format rejects any other layout.
            if (!DateTime.TryParseExact(dateStr, "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var serverDate))
            {
                DeepLog.Write($"[EWB-USAGE] FAIL: could not parse server date '{dateStr}' as dd-MMM-yyyy");
                return null;
            }

            // 2. Available features / usage for this machine.
            var usageResp = await client.GetAvailableFeaturesAsync(sn, new[] { "BMG_EWB_E_INVOICE" }, serverDate);
            if (usageResp == null || usageResp.IsNetworkError || !usageResp.Success)
            {
                DeepLog.Write($"[EWB-USAGE] FAIL: GetAvailableFeaturesAsync netErr={usageResp?.IsNetworkError} success={usageResp?.Success} err='{usageResp?.ErrorMessage}'");
                return null;
            }
            DeepLog.Write($"[EWB-USAGE] raw data={(usageResp.Data == null ? "null" : JsonConvert.SerializeObject(usageResp.Data, Formatting.None))}");

            // 3. Top-level JSON carries the "BMG_EWB_E_INVOICE" key.
            long? used = usageResp.Data?["BMG_EWB_E_INVOICE"]?.ToObject<long?>();
            if (used == null)
            {
                // The key names actually returned are logged so a renamed or missing key can be
                // seen in the log.
                DeepLog.Write($"[EWB-USAGE] FAIL: 'BMG_EWB_E_INVOICE' key missing. keys=[{string.Join(",", usageResp.Data?.Properties().Select(p => p.Name) ?? Enumerable.Empty<string>())}]");
                return null;
            }

            DeepLog.Write($"[EWB-USAGE] OK: usage={used.Value}");
            return used;
        }
        #endregion

        #region Properties
        public UpdatesViewModel Updates { get; set; }
        public bool SystemInfoOnly { get; set; }


        // ── Backing fields (top of class) ──────────────────────────
        private string _serialNo = "...";
        /// <summary>
        /// "..." is the placeholder shown until the licence or system load writes a value.
        /// </summary>
        private string _scale = "...";
        private string _model = "...";
        private string _systemLanguage = "...";
        private string _release = "...";
        private string _bls = "...";
        private string _resolution = "...";
        private string _computerName = "...";
        private string _hardDrive = "...";
        private string _networkAdapter = "...";
        private string _operatingSystem = "...";
        private string _memory = "...";
        private string _loggedInUser = "...";
        private string _firewall = "...";
        private string _processor = "...";
        private string _hardDiskNo = "...";
        private string _dateFormat = "...";
        private string _dotNetVersion = "...";
        private string _machineId = "...";
        private string _timeFormat = "...";
        private string _ipAddress = "...";
        private string _region = "...";

        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; OnPropertyChanged("SerialNo"); }
        }
        public string Scale
        {
            get { return _scale; }
            set { _scale = value; OnPropertyChanged("Scale"); }
        }
        public string Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged("Model"); }
        }
        public string SystemLanguage
        {
            get { return _systemLanguage; }
            set { _systemLanguage = value; OnPropertyChanged("SystemLanguage"); }
        }
        public string Release
        {
            get { return _release; }
            set { _release = value; OnPropertyChanged("Release"); }
        }
        public string BLS
        {
            get { return _bls; }
            set { _bls = value; OnPropertyChanged("BLS"); }
        }

        private bool _isBlsExpired;
        /// <summary>
        /// True only for a real licence whose set ValidUpto date is strictly before today. The
        /// value is computed in loadLicenseInformation.
        /// </summary>
        public bool IsBlsExpired
        {
            get { return _isBlsExpired; }
            set { _isBlsExpired = value; OnPropertyChanged("IsBlsExpired"); }
        }
        /// <summary>
        /// These are plain auto-properties, so assigning them after binding raises no change
        /// notification.
        /// </summary>
        public string HeaderTitle { get; set; } = "Your License is Active";
        public string HeaderSubtitle { get; set; } = "Busy 21 - Enterprise Multiuser Edition";

        public string Resolution
        {
            get { return _resolution; }
            set { _resolution = value; OnPropertyChanged("Resolution"); }
        }
        public string ComputerName
        {
            get { return _computerName; }
            set { _computerName = value; OnPropertyChanged("ComputerName"); }
        }
        public string HardDrive
        {
            get { return _hardDrive; }
            set { _hardDrive = value; OnPropertyChanged("HardDrive"); }
        }
        public string NetworkAdapter
        {
            get { return _networkAdapter; }
            set { _networkAdapter = value; OnPropertyChanged("NetworkAdapter"); }
        }
        public string OperatingSystem
        {
            get { return _operatingSystem; }
            set { _operatingSystem = value; OnPropertyChanged("OperatingSystem"); }
        }
        public string Memory
        {
            get { return _memory; }
            set { _memory = value; OnPropertyChanged("Memory"); }
        }
        public string LoggedInUser
        {
            get { return _loggedInUser; }
            set { _loggedInUser = value; OnPropertyChanged("LoggedInUser"); }
        }
        public string Firewall
        {
            get { return _firewall; }
            set { _firewall = value; OnPropertyChanged("Firewall"); }
        }
        public string Processor
        {
            get { return _processor; }
            set { _processor = value; OnPropertyChanged("Processor"); }
        }
        public string HardDiskNo
        {
            get { return _hardDiskNo; }
            set { _hardDiskNo = value; OnPropertyChanged("HardDiskNo"); }
        }
        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; OnPropertyChanged("DateFormat"); }
        }
        public string DotNetVersion
        {
            get { return _dotNetVersion; }
            set { _dotNetVersion = value; OnPropertyChanged("DotNetVersion"); }
        }
        public string MachineId
        {
            get { return _machineId; }
            set { _machineId = value; OnPropertyChanged("MachineId"); }
        }
        public string TimeFormat
        {
            get { return _timeFormat; }
            set { _timeFormat = value; OnPropertyChanged("TimeFormat"); }
        }
        public string IPAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; OnPropertyChanged("IPAddress"); }
        }
        public string Region
        {
            get { return _region; }
            set { _region = value; OnPropertyChanged("Region"); }
        }


        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        /// <summary>
        /// Holds a view instance. The open methods create a new instance each time, while
        /// ClosePopup restores the exact instance from history, so anything typed on a previous
        /// page is still there.
        /// </summary>
        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get { return _currentPopupPage; }
            set
            {
                _currentPopupPage = value;
                OnPropertyChanged(nameof(CurrentPopupPage));
            }
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get => _isExpanded;
            // ToggleText and ToggleArrow are computed from IsExpanded and have no setters, so
            // their change notifications are raised here.
            set { _isExpanded = value; OnPropertyChanged(nameof(IsExpanded)); OnPropertyChanged(nameof(ToggleText)); OnPropertyChanged(nameof(ToggleArrow)); }
        }

        public string ToggleText => IsExpanded ? "Show Less" : "Show More";
        public string ToggleArrow => IsExpanded ? "  ▲" : "  ▼";

        #endregion

        #region Commands
        public ICommand ActivateCommand { get; }
        public ICommand RevalidateCommand { get; }

        private bool _isRevalidating;
        public bool IsRevalidating
        {
            get { return _isRevalidating; }
            set { _isRevalidating = value; OnPropertyChanged(nameof(IsRevalidating)); }
        }

        /// <summary>
        /// Builds a licence context, API client and store from the resolved connection and awaits a
        /// manual revalidation. It then maps the four known results to UI reactions. The cursor and
        /// IsRevalidating are restored in finally on every path through this method.
        /// </summary>
        private async Task ExecuteRevalidateAsync()
        {
            // Re-entry guard. The flag is set before the first await, so a second click during a
            // run returns here.
            if (IsRevalidating) return;

            // Demo / never-activated = no paid licence genuinely present. A REAL activated
            // licence's Product Key is not necessarily blank, so we check the real serial number.
            bool isDemo = GlobalVars.DEMO_COPY || GlobalVars.LicenseInfo == null
                      || string.IsNullOrWhiteSpace(GlobalVars.LicenseInfo.SerialNo);
            // The cursor is captured before switching to the wait cursor, so finally restores
            // whatever override was in place, including none.
            var prevCursor = System.Windows.Input.Mouse.OverrideCursor;

            try
            {
                IsRevalidating = true;
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;

                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                var (backend, source) = CompInfoConnectionResolver.Resolve();
                var ctx = MainWindow.GetOrCreateLicenseContext();

                // Only patch SerialNo in an EXISTING context (paid-licence re-check).
                if (!isDemo)
                    ctx.SerialNo = GlobalVars.LicenseInfo.SerialNo;

                var apiClient = new LicenseApiClient();
                var store     = new CompInfoLicenseStore(backend, source);

                var result = await new LicenseValidationService(ctx, apiClient, baseDir, store)
                                       .ManualRevalidateAsync();

                switch (result)
                {
                    // loadLicenseInformation reads only GlobalVars, so it runs after the publish
                    // step. The sidebar refresh sits in an empty catch, so a failure there cannot
                    // turn a successful revalidation into the generic error popup.
                    case ManualRevalidateResult.Success:
                        // Publish the refreshed licence data.
                        if (ctx.Cache != null)
                            MainWindow.PublishLicenseToGlobalVars(ctx.Cache, demoMode: false);

                        // Refresh this page's own fields immediately.
                        loadLicenseInformation();

                        // Refresh the sidebar UI immediately.
                        try { (System.Windows.Application.Current?.MainWindow?.DataContext as MainWindowViewModel)?.refreshsidebar(); } catch { }

                        // Reached when the machine had no serial before the call but has now
                        // validated. Only this case hands the context to the heartbeat, again
                        // ignoring any failure.
                        if (isDemo)
                        {
                            try { MainWindow.AdoptLicenseStateForHeartbeat(ctx, baseDir, backend, source); } catch { }

                            PopupService.Instance.ShowSuccess(
                                "Licence Activated",
                                "Your licence has been validated and is now active on this machine.");
                        }
                        else
                        {
                            PopupService.Instance.ShowSuccess(
                                "Licence Refreshed",
                                "Your licence information was refreshed from the server.");
                        }
                        break;

                    // Nothing is cleared on a network error; the page keeps its current licence
                    // values.
                    case ManualRevalidateResult.NetworkError:
                        PopupService.Instance.ShowError(
                            "Network Error",
                            "Could not reach the licence server. Please check your internet connection and try again.");
                        break;

                    case ManualRevalidateResult.ServerRefused:
                        // Unlike a network error, a refusal resets the globals and re-reads the
                        // page and sidebar from them. The server's StateReason is shown when it is
                        // present.
                        MainWindow.ClearLicenseGlobalsToDemo();
                        loadLicenseInformation();
                        try { (System.Windows.Application.Current?.MainWindow?.DataContext as MainWindowViewModel)?.refreshsidebar(); } catch { }
                        PopupService.Instance.ShowError(
                            "Licence Server Refused",
                            ctx.StateReason ?? "The licence server refused this request. Please contact your administrator.");
                        break;

                    // Shows an error only; the globals and page fields are left unchanged.
                    case ManualRevalidateResult.InvalidLicenseFile:
                        PopupService.Instance.ShowError(
                            "Licence File Not Valid",
                            "No licence file was found on this machine, or the file present is not valid for this computer. Please activate a new licence or contact your administrator.");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions from any step, including connection resolution and context
                // creation. The cursor and flag are still reset in finally.
                CommonFnc.logErrorToFile("Revalidate License", ex.Message, ex, "ExecuteRevalidateAsync", "", 0);
                PopupService.Instance.ShowError("Revalidate Failed",
                    "An unexpected error occurred. Please try again or contact support.");
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = prevCursor;
                IsRevalidating = false;
            }
        }
        public ICommand GetLicenseFileCommand { get; }
        public ICommand UpdateEmailCommand { get; }
        public ICommand ToggleCommand { get; }

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }
        #endregion

        #region Load License Info (INSTANT — synchronous, cache only)
        /// <summary>
        /// Cheap to call repeatedly, since it only reads GlobalVars. The revalidation paths call it
        /// again after the globals change.
        /// </summary>
        private void loadLicenseInformation()
        {
            var info = GlobalVars.LicenseInfo;

            // When the serial number is blank we show a "DEMO" placeholder plus the "N.A."
            // BLS marker; a real activated licence shows its genuine license data.
            // Key off the serial number, NOT Product Key.
            bool isDemo = GlobalVars.DEMO_COPY || info == null
                       || string.IsNullOrWhiteSpace(info.SerialNo);

            SerialNo = isDemo ? "DEMO" : info.SerialNo;
            // isDemo is tested first, so info.Plan is never read when info is null. A blank plan
            // on a real licence also shows "N.A.".
            Model = isDemo || string.IsNullOrWhiteSpace(info.Plan) ? "N.A." : info.Plan;
            BLS = isDemo ? "N.A." : formatBlsDate(info.ValidUpto);
            // Uses the same unset-date test as formatBlsDate. Example: ValidUpto yesterday gives
            // true and BLS ends in " (Expired)". ValidUpto today gives false, because only
            // strictly earlier dates count.
            IsBlsExpired = !isDemo && info.ValidUpto != DateTime.MinValue && info.ValidUpto != default && info.ValidUpto.Date < DateTime.Today;
            Release = $"SyteRia {GlobalVars.productReleaseVersion}";
        }

        private static string formatBlsDate(DateTime validUpto)
        {
            // An unset DateTime is shown as "N.A."; MinValue is also default for DateTime.
            if (validUpto == DateTime.MinValue || validUpto == default)
                return "N.A.";
            // ToShortDateString follows the current culture's short date pattern. The expiry
            // comparison uses only the date part, so the time of day is ignored.
            string d = validUpto.ToShortDateString();
            return validUpto.Date < DateTime.Today ? d + " (Expired)" : d;
        }
        #endregion

        #region Load System Info (ASYNC — read offloaded off UI)
        /// <summary>
        /// Load runs on a thread-pool thread. If it throws, the await rethrows here before any
        /// assignment, and because the constructor discards the task, the system fields keep "...".
        /// </summary>
        private async Task loadSystemInformationAsync()
        {
            // System information is gathered on the threadpool
            var info = await Task.Run(() => new SystemInfoService().Load());

            // All property sets back on the dispatcher (we're still on it after the await)
            ComputerName = info.ComputerName;
            OperatingSystem = info.OperatingSystem;
            Firewall = info.Firewall;
            HardDrive = info.HardDrive;
            Memory = info.Memory;
            Processor = info.Processor;
            NetworkAdapter = info.NetworkAdapter;
            LoggedInUser = info.LoggedInUser;
            HardDiskNo = info.HardDiskNo;
            MachineId = info.MachineId;
            IPAddress = info.IPAddress;
            DateFormat = info.DateFormat;
            TimeFormat = info.TimeFormat;
            SystemLanguage = info.SystemLanguage;
            Resolution = info.Resolution;
            Scale = info.Scale;
            Region = info.Region;
            DotNetVersion = info.DotNetVersion;
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        #endregion
    }
}
