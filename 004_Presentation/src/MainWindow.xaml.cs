// The program's main window. It
// hands its frame to NavigationService, lets MainWindowViewModel open the first page, and holds the
// licence state the activation screens and the licence page publish. Keys go to the page, its popups and boxes first;
// the window's key map acts on the keys they leave.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EditingCommands = System.Windows.Documents.EditingCommands;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Heimdall.Licensing;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation
{
    public partial class MainWindow : Window
    {
        private static LicenseContext licenseContext;
        private static DispatcherTimer heartbeatTimer;
        private static readonly TimeSpan HeartbeatInterval = TimeSpan.FromHours(1);
        private static readonly TimeSpan LockRetryInterval = TimeSpan.FromSeconds(1);

        /// <summary>True when the activation page was opened from inside the program rather than at start.</summary>
        public static bool ActivationOpenedInApp { get; set; }
        /// <summary>Set when the user closes the start-up activation page without activating.</summary>
        public static bool UserDismissedStartupActivation { get; set; }

        private readonly MainWindowViewModel viewModel;

        private static MainWindow current => Application.Current?.MainWindow as MainWindow;

        /// <summary>Commands of a plain text box on the window's Ctrl keys (B, I, U, L, E): such a box has no bold, italic, underline or alignment.</summary>
        private static readonly ICommand[] plainBoxCommands =
            { EditingCommands.ToggleBold, EditingCommands.ToggleItalic, EditingCommands.ToggleUnderline, EditingCommands.AlignLeft, EditingCommands.AlignCenter };

        static MainWindow()
        {
            // A page's own scroll viewer (not one inside a box, list or grid) would take PgUp/PgDn to scroll the page: the
            // window's map has them there, after the boxes, grids and lists inside it, so they still browse the records.
            EventManager.RegisterClassHandler(typeof(ScrollViewer), Keyboard.KeyDownEvent, new KeyEventHandler((s, e) =>
            {
                if (!e.Handled && (e.Key == Key.PageUp || e.Key == Key.PageDown) && ((ScrollViewer)s).TemplatedParent == null)
                    current?.actOnKey(e);
            }));
        }

        public MainWindow()
        {
            InitializeComponent();
            NavigationService.Instance.Initialize(MainFrame);
            // Reports open through ReportLauncher, which hands them to the report presenter.
            Views.Reports.ReportPresenter.Install();
            viewModel = new MainWindowViewModel(NavigationService.Instance);
            DataContext = viewModel;
            // Keys reach the page, its popups, grids and boxes first; the window acts on what they leave.
            AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(MainWindow_KeyDown), true);
            CommandManager.AddPreviewCanExecuteHandler(this, leaveKeyToPage);
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            // The screens' popups (messages, questions, entry popups) that PopupService shows over this window, the
            // last one shown on top of the others; PopupService.Close closes the top one.
            PopupService.Instance.PopupRequested += (s, e) =>
            {
                PopupOverlay.Children.Add(new Frame { Content = e.PopupPage, NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden,
                    HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center });
                PopupOverlay.Visibility = Visibility.Visible;
            };
            PopupService.Instance.PopupCloseRequested += (s, e) => Dispatcher.Invoke(() =>
            {
                if (PopupOverlay.Children.Count > 0) PopupOverlay.Children.RemoveAt(PopupOverlay.Children.Count - 1);
                if (PopupOverlay.Children.Count == 0) PopupOverlay.Visibility = Visibility.Collapsed;
            });
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The splash thread polls this flag and closes itself.
            GlobalVars.hideSplash = true;
            await loadLicenseStateAsync();
            if (RequiresActivation())
            {
                ActivationOpenedInApp = false;
                ShowActivationPage(new frmActivate());
                return;
            }
            viewModel.OpenInitialPage();
        }

        /// <summary>
        /// Closing with a company open runs the log-out path (the sync at company close, the log-out entries); a log-out
        /// that is refused (an operation still running, vouchers on hold kept) keeps the window open.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!logOutOfOpenCompany()) e.Cancel = true;
        }

        private IKeyHandler pageKeyHandler => (MainFrame.Content as FrameworkElement)?.DataContext as IKeyHandler;

        private bool overlayOpen => ActivationOverlay.Visibility == Visibility.Visible || PopupOverlay.Visibility == Visibility.Visible;

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled)
            {
                actOnKey(e);
                return;
            }
            // A key the page, a popup or a box took still marks the form as edited, as the map marks the keys it is given.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            var keyHandler = pageKeyHandler;
            if (!overlayOpen && keyHandler != null && key != Key.Up && key != Key.Down && key != Key.PageUp && key != Key.PageDown
                && key != Key.Home && key != Key.End && key != Key.Enter && key != Key.Escape)
                keyHandler.KeyPressed = true;
        }

        /// <summary>The window's key map (MainWindowViewModel.formKeyDownHandler) for a key nothing on the page took.</summary>
        private void actOnKey(KeyEventArgs e)
        {
            if (overlayOpen) return;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // An Alt+letter the page shows as an access key (its underlined letter) is left to it.
            if (Keyboard.Modifiers == ModifierKeys.Alt && key >= Key.A && key <= Key.Z
                && AccessKeyManager.IsKeyRegistered(PresentationSource.FromVisual(this), key.ToString()))
                return;
            if (viewModel.formKeyDownHandler(key, Keyboard.Modifiers, pageKeyHandler))
                e.Handled = true;
        }

        /// <summary>
        /// Built-in commands that would take one of the window's keys where the program has no use for them are declined
        /// with the key routed on, so the page and then the window get it: a plain box's formatting keys and its page
        /// moves (a single-line box has no pages), and on a master or voucher page a grid cell's F2 (begin edit; F2 saves)
        /// and the frame's F5 (refresh; F5 opens the listing).
        /// </summary>
        private void leaveKeyToPage(object sender, CanExecuteRoutedEventArgs e)
        {
            var box = e.OriginalSource as TextBox;
            bool formPage = !overlayOpen && pageKeyHandler != null;
            if ((box != null && (plainBoxCommands.Contains(e.Command)
                    || (!box.AcceptsReturn && (e.Command == EditingCommands.MoveUpByPage || e.Command == EditingCommands.MoveDownByPage))))
                || (formPage && e.Command == DataGrid.BeginEditCommand && e.Parameter == null && Keyboard.IsKeyDown(Key.F2))
                || (formPage && e.Command == NavigationCommands.Refresh && Keyboard.IsKeyDown(Key.F5)))
            {
                e.CanExecute = false;
                e.ContinueRouting = true;
                e.Handled = true;
            }
        }

        #region Licence state

        /// <summary>Checks this machine's licence with the licence server and publishes it; a demo whose day is still running counts when there is none.</summary>
        private static async System.Threading.Tasks.Task loadLicenseStateAsync()
        {
            try
            {
                string appPath = AppDomain.CurrentDomain.BaseDirectory;
                var (backend, source) = CompInfoConnectionResolver.Resolve();
                var ctx = GetOrCreateLicenseContext();
                var result = await new LicenseValidationService(ctx, new LicenseApiClient(), appPath, new CompInfoLicenseStore(backend, source))
                    .ManualRevalidateAsync();
                if (result == ManualRevalidateResult.Success && ctx.Cache != null)
                    AdoptLicenseStateForHeartbeat(ctx, appPath, backend, source);
            }
            catch (Exception ex)
            {
                try { Controller.Helpers.CommonFnc.logErrorToFile("MainWindow.loadLicenseState", ex.Message, ex); } catch { }
            }

            if (GlobalVars.LicenseInfo == null || !GlobalVars.LicenseInfo.IsValid)
            {
                try { GlobalVars.DEMO_COPY = DemoRegistryMarker.IsDemoRunning(); } catch { GlobalVars.DEMO_COPY = false; }
            }
        }

        public static LicenseContext GetOrCreateLicenseContext()
        {
            if (licenseContext == null)
                licenseContext = new LicenseContext { SerialNo = GlobalVars.LicenseInfo?.SerialNo };
            return licenseContext;
        }

        /// <summary>No valid licence is published and no demo is running.</summary>
        public static bool RequiresActivation()
        {
            if (GlobalVars.DEMO_COPY) return false;
            var info = GlobalVars.LicenseInfo;
            return info == null || !info.IsValid || info.ExpiryDate.Date < DateTime.Today;
        }

        public static void PublishLicenseToGlobalVars(LicenseCacheDTO cache, bool demoMode)
        {
            if (cache == null) return;
            bool valid = cache.ValidUpto.Date >= DateTime.Today;
            GlobalVars.LicenseInfo = new HeimdallLicenseInfoDTO
            {
                SerialNo = cache.SerialNo,
                MachineId = cache.MachineId,
                ExpiryDate = cache.ValidUpto,
                IsValid = valid,
                Status = valid ? "Active" : "Expired"
            };
            GlobalVars.DEMO_COPY = demoMode;
            // The licence-gated menus and options follow the features of a licence in force; none otherwise.
            if (valid && !demoMode)
                FeatureGate.Load(cache.Features?.Select(f => new FeatureInfoDTO
                {
                    Feature_Str = f.Code,
                    Feature_Nm = f.Name,
                    Activate = f.Enabled && !(DateTime.TryParseExact(f.ValidUntil, "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime until) && until.Date < DateTime.Today)
                }));
            else
                FeatureGate.Clear();
        }

        /// <summary>
        /// The licence is no longer in force: it is dropped with its features, and the program runs as a demo
        /// only while a registered demo's day is still running.
        /// </summary>
        public static void ClearLicenseGlobalsToDemo()
        {
            GlobalVars.LicenseInfo = null;
            FeatureGate.Clear();
            try { GlobalVars.DEMO_COPY = DemoRegistryMarker.IsDemoRunning(); } catch { GlobalVars.DEMO_COPY = false; }
        }

        /// <summary>
        /// Reads the licence row the store now holds into the context, publishes it, and rechecks it with
        /// the licence server every hour; a refusal drops the licence and, unless a demo's day is still
        /// running, locks the program behind the activation page.
        /// </summary>
        public static void AdoptLicenseStateForHeartbeat(LicenseContext ctx, string appPath, CompInfoBackend backend, string connectionString)
        {
            var store = new CompInfoLicenseStore(backend, connectionString);
            var stored = string.IsNullOrEmpty(ctx.SerialNo) ? null : store.Load(ctx.SerialNo);
            if (stored != null) ctx.Cache = stored;
            if (ctx.Cache != null) PublishLicenseToGlobalVars(ctx.Cache, demoMode: false);

            heartbeatTimer?.Stop();
            heartbeatTimer = new DispatcherTimer { Interval = HeartbeatInterval };
            heartbeatTimer.Tick += async (s, e) =>
            {
                try
                {
                    if (LicenceLock.Pending)
                    {
                        lockForRefusedLicence();
                        return;
                    }
                    var result = await new LicenseValidationService(ctx, new LicenseApiClient(), appPath, store).ManualRevalidateAsync();
                    if (result == ManualRevalidateResult.Success && ctx.Cache != null)
                        PublishLicenseToGlobalVars(ctx.Cache, demoMode: false);
                    else if (result == ManualRevalidateResult.ServerRefused || result == ManualRevalidateResult.InvalidLicenseFile)
                    {
                        ClearLicenseGlobalsToDemo();
                        if (RequiresActivation()) lockForRefusedLicence();
                    }
                }
                catch { }
            };
            heartbeatTimer.Start();
        }

        /// <summary>
        /// As at a start without a licence: the open company is closed and its user logged out (its vouchers on hold
        /// kept, without asking) before the activation page shows. While an operation still runs, the log-out is
        /// tried again each second until it has ended.
        /// </summary>
        private static void lockForRefusedLicence()
        {
            heartbeatTimer.Interval = LockRetryInterval;
            if (!LicenceLock.closeCompany(logOutOfOpenCompany)) return;
            heartbeatTimer.Stop();
            heartbeatTimer.Interval = HeartbeatInterval;
            ActivationOpenedInApp = false;
            ShowActivationPage(new frmActivate());
        }

        /// <summary>
        /// Closes the open company and logs its user out through the top bar's log-out (which ends in
        /// MainWindowViewModel.logout); true when no company is open or the log-out ran.
        /// </summary>
        private static bool logOutOfOpenCompany(bool licenceRefused = false)
            => string.IsNullOrEmpty(GlobalVars.compCode) || current?.viewModel.topBarViewModel?.logOut(licenceRefused) != false;

        #endregion

        #region Activation overlay

        public static void ShowActivationPage(Page page)
        {
            var win = current;
            if (win == null || page == null) return;
            win.ActivationFrame.Navigate(page);
            win.ActivationOverlay.Visibility = Visibility.Visible;
        }

        /// <summary>Closes the overlay after an activation or a demo registration; at start the first page opens then.</summary>
        public static void HideActivationOverlay(LicenseCacheDTO cache)
        {
            if (cache != null) PublishLicenseToGlobalVars(cache, demoMode: false);
            bool atStartup = !ActivationOpenedInApp;
            CloseActivationOverlay();
            if (atStartup) current?.viewModel.OpenInitialPage();
        }

        public static void CloseActivationOverlay()
        {
            var win = current;
            if (win == null) return;
            win.ActivationOverlay.Visibility = Visibility.Collapsed;
            win.ActivationFrame.Content = null;
            ActivationOpenedInApp = false;
        }

        public static void CloseActivationOverlayAndOpenDataManagement()
        {
            CloseActivationOverlay();
            current?.viewModel.OpenDataManagementFromUnlicensedShell();
        }

        #endregion

        public static void FocusSidebarOnInvoice()
        {
            current?.SideBarView.FocusSideBar();
        }
    }
}
