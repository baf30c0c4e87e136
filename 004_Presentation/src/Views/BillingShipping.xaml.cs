using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.Views
{
    /// <summary>
    /// Billing &amp; Shipping details page.
    /// </summary>
    public partial class BillingShipping : Page
    {
        private readonly BillingShippingViewModel _vm;
        private bool _isForwardingKeyToPopup;
        private Window? _gstinDialog;

        /// <summary>
        /// Constructor - creates the page with a default view model.
        /// </summary>
        public BillingShipping()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupReportBasisCard);
            Services.ThemeManager.Attach(LstReportBasis);
            Services.ThemeManager.Attach(PopupStateCard);
            Services.ThemeManager.Attach(LstState);
            Services.ThemeManager.Attach(PopupMSMETypeCard);
            Services.ThemeManager.Attach(LstMSMEType);

            CommonFunctions.AttachGSTINInputFilter(TxtGSTIN);

            // Create view model
            _vm = new BillingShippingViewModel();
            // DataContext is set before the controls are configured so the IsPopupOpen binding on
            // the overlay resolves against this view model.
            DataContext = _vm;

            // Initialize controls after ViewModel is set up
            initializeControlSettings();

            // Subscribe to GSTIN validate event from ViewModel (opens detail form)
            _vm.RequestShowGSTINStatus += OnRequestShowGSTINStatus;

            // Keyboard shortcuts
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// Initialize control settings after ViewModel is ready.
        /// </summary>
        private void initializeControlSettings()
        {
            // === Popup Listbox Initialization ===

            // Report Basis popup
            LstReportBasis.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is set, because WPF throws if Items is in use
            // when ItemsSource is assigned.
            LstReportBasis.Items.Clear();
            TxtReportBasis.BoxType = 4;
            TxtReportBasis.MaxChar = 40;
            TxtReportBasis.MaxElmt = 3;
            LstReportBasis.ItemsSource = _vm.GstReportBasisList;
            TxtReportBasis.UpdateListBox(LstReportBasis);
            TxtReportBasis.ShowListAtStartup = true;

            // MSME Type popup
            LstMSMEType.Visibility = Visibility.Visible;
            // Items is cleared for the same reason before ItemsSource is set.
            LstMSMEType.Items.Clear();
            TxtMSMEType.BoxType = 4;
            TxtMSMEType.MaxChar = 40;
            TxtMSMEType.MaxElmt = 3;
            LstMSMEType.ItemsSource = _vm.MsmeTypes;
            TxtMSMEType.UpdateListBox(LstMSMEType);
            TxtMSMEType.ShowListAtStartup = true;

            // Enter on MSME Type → move to MSME No
            _vm.MsmeNoFocusRequested += (s, e) =>
            {
                // The focus change is deferred until the key event that raised the request has
                // finished processing.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, (Action)(() =>
                {
                    TxtMSMENo.Focus();
                }));
            };

            // State popup
            CBrHelp1 stateBrHelp = new CBrHelp1();
            stateBrHelp.MaxElmt = 10;
            stateBrHelp.RecType = 56;
            LstState.Visibility = Visibility.Visible;
            LstState.Items.Clear();
            TxtState.BoxType = 5;
            TxtState.MaxChar = 40;
            // This uses the same value as the browse helper's RecType.
            TxtState.MasterType = MasterConstants.STATE_MAST;
            TxtState.UpdateBrowse(stateBrHelp, false);
            TxtState.UpdateListBox(LstState);
            stateBrHelp = null;

            // === QuaraNex Settings ===

            // GSTIN: 15 chars
            TxtGSTIN.BoxType = 0;
            // GSTIN is 15 characters long. The other lengths below include 10 for PAN, 12 for
            // Aadhaar and 14 for FSSAI.
            TxtGSTIN.MaxChar = 15;
            TxtCustomerName.BoxType = 0;
            TxtCustomerName.MaxChar = 40;
            TxtMobile.BoxType = 0;
            TxtMobile.MaxChar = 15;
            TxtEmail.BoxType = 0;
            TxtEmail.MaxChar = 100;
            TxtPan.BoxType = 0;
            TxtPan.MaxChar = 10;
            TxtAadhaar.BoxType = 0;
            TxtAadhaar.MaxChar = 12;
            TxtMSMENo.BoxType = 0;
            TxtMSMENo.MaxChar = 25;
            TxtDL.BoxType = 0;
            TxtDL.MaxChar = 30;
            TxtDL2.BoxType = 0;
            TxtDL2.MaxChar = 30;
            TxtFSSAI.BoxType = 0;
            TxtFSSAI.MaxChar = 14;
            // The address is a plain TextBox with AcceptsReturn off. This handler turns Enter into
            // moving to the next field.
            TxtAddress.PreviewKeyDown += TxtAddress_PreviewKeyDown;
        }

        /// <summary>
        /// Applies the KeyField to field positions and focus.
        /// KeyField 1 = Mobile, 2 = Email, anything else = GSTIN.
        /// Mobile/Email: swap with CustomerName at row 3 and get the initial focus.
        /// </summary>
        private void applyKeyFieldOrder()
        {
            if (_vm == null) return;

            QuaraNex? keyQuaraNex = null;

            if (_vm.KeyField == 1) // MOBILENO → swap Mobile to row 3, CustomerName to row 4
            {
                // For Mobile, Mobile and CustomerName simply trade rows 3 and 4.
                Grid.SetRow(LblMobile, 3);
                Grid.SetRow(TxtMobile, 3);
                Grid.SetRow(LblCustomerName, 4);
                Grid.SetRow(TxtCustomerName, 4);
                keyQuaraNex = TxtMobile;
            }
            else if (_vm.KeyField == 2) // EMAILID → swap Email to row 3, CustomerName to row 5
            {
                // For Email, the order becomes Email, Mobile, CustomerName, since Mobile keeps row
                // 4.
                Grid.SetRow(LblEmail, 3);
                Grid.SetRow(TxtEmail, 3);
                Grid.SetRow(LblCustomerName, 5);
                Grid.SetRow(TxtCustomerName, 5);
                keyQuaraNex = TxtEmail;
            }
            else
            {
                // GSTIN (default) - focus on GSTIN field
                keyQuaraNex = TxtGSTIN;
            }

            // Wire Enter on the field that completes key-field entry → KeyFieldEntryDone
            QuaraNex? lastKeyTextBox = null;
            // KeyField 0 finishes on CustomerName. Values other than 0, 1 and 2 wire no Enter
            // handler, though focus still goes to GSTIN.
            if (_vm.KeyField == 0) lastKeyTextBox = TxtCustomerName;
            else if (_vm.KeyField == 1) lastKeyTextBox = TxtMobile;
            else if (_vm.KeyField == 2) lastKeyTextBox = TxtEmail;
            if (lastKeyTextBox != null)
                lastKeyTextBox.PreviewKeyDown += KeyField_PreviewKeyDown;

            // Defer focus to Loaded so the page is actually displayed
            if (keyQuaraNex != null)
            {
                var target = keyQuaraNex;
                // This handler is never removed, so focus is set again every time the page raises
                // Loaded.
                this.Loaded += (s, e2) =>
                {
                    // Input priority defers focus until pending layout and input work has run, so
                    // the field can actually take focus.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, (Action)(() =>
                    {
                        target.Focus();
                    }));
                };
            }
        }

        /// <summary>
        /// Handles Enter on the field that completes key-field entry and notifies the view model.
        /// </summary>
        private void KeyField_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so Enter still reaches the field after the view model
            // is notified.
            if (e.Key != Key.Return) return;
            _vm?.onKeyFieldEntryDone();
        }

        /// <summary>
        /// Constructor for dialog/popup mode with existing ViewModel.
        /// </summary>
        private BillingShipping(BillingShippingViewModel viewModel)
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupReportBasisCard);
            Services.ThemeManager.Attach(LstReportBasis);
            Services.ThemeManager.Attach(PopupStateCard);
            Services.ThemeManager.Attach(LstState);
            Services.ThemeManager.Attach(PopupMSMETypeCard);
            Services.ThemeManager.Attach(LstMSMEType);

            CommonFunctions.AttachGSTINInputFilter(TxtGSTIN);

            _vm = viewModel;
            DataContext = _vm;
            initializeControlSettings();
            applyKeyFieldOrder();
            _vm.RequestShowGSTINStatus += OnRequestShowGSTINStatus;
            this.PreviewKeyDown += Page_PreviewKeyDown;
        }

        /// <summary>
        /// Creates a BillingShipping page for hosting in a popup.
        /// </summary>
        public static BillingShipping CreateForPopup(Controller.DTOs.BillingDetDTO billingData, int inputMode = 0, int repBasisConfig = 0, int vchType = VoucherConstants.SALE, bool ignoreExcise = false, int keyField = 0, long partyCode = 0, long partyStateCode = 0, string? accMultiAliasName = null)
        {
            var vm = new BillingShippingViewModel(billingData, inputMode, repBasisConfig, vchType, ignoreExcise, keyField, partyCode, partyStateCode, accMultiAliasName);
            return new BillingShipping(vm);
        }

        /// <summary>Exposes the ViewModel for callers.</summary>
        public BillingShippingViewModel ViewModel => _vm;

        /// <summary>
        /// Shows the billing details in a modal window.
        /// </summary>
        /// <param name="billingData">Current billing details from caller</param>
        /// <param name="inputMode">Input mode</param>
        /// <param name="repBasisConfig">Report basis configuration</param>
        /// <param name="vchType">Voucher type (default 9)</param>
        /// <param name="ignoreExcise">True to skip Excise fields</param>
        /// <param name="keyField">1 = Mobile, 2 = Email, otherwise GSTIN</param>
        /// <returns>User-entered billing data if saved, null if cancelled</returns>
        public static Controller.DTOs.BillingDetDTO? ShowDialog(
            Controller.DTOs.BillingDetDTO billingData,
            int inputMode = 0,
            int repBasisConfig = 0,
            int vchType = VoucherConstants.SALE,
            bool ignoreExcise = false,
            int keyField = 0,
            long partyCode = 0,
            long partyStateCode = 0)
        {
            // Unlike CreateForPopup, no multi-alias name is passed here.
            var vm = new BillingShippingViewModel(billingData, inputMode, repBasisConfig, vchType, ignoreExcise, keyField, partyCode, partyStateCode, null);
            var page = new BillingShipping(vm);

            // 800x700 window centered on the owner
            var dialog = new Window
            {
                Content = page,
                Title = "Billing & Shipping Details",
                Width = 800,
                Height = 700,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.CanResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow
            };
            Services.ThemeManager.Attach(dialog);

            Controller.DTOs.BillingDetDTO? result = null;
            // The data is read only on a successful close and before the window closes. Closing
            // the window any other way leaves result null.
            vm.RequestClose += (sender, success) =>
            {
                if (success)
                    result = vm.GetBillingData();
                dialog.Close();
            };

            dialog.ShowDialog();

            return result;
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Raising the forwarded event on the popup page routes it back through this handler,
            // because the frame lives inside this page. The flag stops that re-entry from
            // forwarding F2 again in a loop.
            if (_isForwardingKeyToPopup) return;

            // If popup is open, forward keyboard to popup frame content
            if (_vm.IsPopupOpen)
            {
                // ESC at main page level → close popup and return to Billing Details form
                if (e.Key == Key.Escape)
                {
                    // With the overlay open, Escape closes only the sub-form and does not run Back
                    // on this page.
                    _vm.ClosePopup();
                    e.Handled = true;
                    return;
                }

                // F2 over popup → forward F2 to the active popup sub-form
                if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (PopupFrame.Content is Page activePopupPage)
                    {
                        _isForwardingKeyToPopup = true;
                        try
                        {
                            // The preview event is raised first, and KeyDown follows only if the
                            // preview was not handled. This matches the order WPF uses for real
                            // input, so the sub-form's handlers see F2 as a normal keystroke.
                            var preview = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, Key.F2) { RoutedEvent = Keyboard.PreviewKeyDownEvent };
                            activePopupPage.RaiseEvent(preview);
                            if (!preview.Handled)
                            {
                                var down = new KeyEventArgs(e.KeyboardDevice, e.InputSource, e.Timestamp, Key.F2) { RoutedEvent = Keyboard.KeyDownEvent };
                                activePopupPage.RaiseEvent(down);
                            }
                        }
                        finally { _isForwardingKeyToPopup = false; }
                    }
                    // F2 is marked handled even when the frame holds no Page, so it never falls
                    // through to this page's Save.
                    e.Handled = true;
                }
                // While the overlay is open, all other keys go unhandled to the sub-form. F4, the
                // F2 save and the Escape back handling below never run.
                return;
            }

            // F4 → open party picker popup (close any open inline field popups first)
            if (e.Key == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Inline popups are closed first so they do not stay over the party picker.
                CloseAllInlinePopups();
                _vm.PickPartyCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // F2 → Save command
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 saves only without modifiers. Shift+F2 and similar combinations pass through
                // unhandled.
                _vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // ESC → Back command
            if (e.Key == Key.Escape)
            {
                _vm.BackCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        private void TxtAddress_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TxtAddress.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
                // Marking Enter handled keeps it from reaching the page-level key handling.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the GSTIN validate request raised by the ViewModel — opens GSTIN detail form.
        /// </summary>
        /// <param name="gstin">The specified GSTIN number (from TxtGSTIN)</param>
        /// <param name="filingFreq">GST Filing Frequency config</param>
        /// <param name="dealerType">GST Dealer Type config</param>
        /// <param name="iCol">GSTIN Validation collection</param>
        private void OnRequestShowGSTINStatus(string gstin, int filingFreq, int dealerType, Microsoft.VisualBasic.Collection iCol)
        {
            ShowGSTINStatus(gstin, filingFreq, dealerType, iCol);
        }

        /// <summary>
        /// Shows GSTIN status/validation.
        /// Record not in DB: validate the GSTIN and show the detail form from the returned details.
        /// Record in DB: if internet is available, show the detail form with a full fetch using the DB data.
        /// </summary>
        private void ShowGSTINStatus(string gstin, int filingFreq, int dealerType, Microsoft.VisualBasic.Collection iCol)
        {
            string detStr = "";
            bool recNotInDb = false;
            Controller.DTOs.udtGeneral? dbData = null;
            string errMsg = "";
            int filingMode = 0;
            bool updatedInBWS = false;
            DateTime lastValidatedDate = DateTime.MinValue;
            int gspSelected = 0;
            bool recExistInDb = false;
            int reportAPIVersion = 0;
            bool showDetForm = false;
            bool fetchFromServer = false;
            Microsoft.VisualBasic.Collection accDetCol = new Microsoft.VisualBasic.Collection();

            // A null GSTIN is treated as empty and is trimmed before both the DB lookup and
            // validation.
            gstin = (gstin ?? "").Trim();

            // Show wait cursor — validation may take a few seconds
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                var gstinService = new Controller.Services.GSTINValidationService();
                var masterService = new Controller.Services.MasterService();

                dbData = new Controller.DTOs.udtGeneral();
                if (masterService.checkGSTINStatusDetInBusyDB(gstin, ref dbData))
                    recNotInDb = false;
                else
                    recNotInDb = true;

                if (recNotInDb)
                {
                    if (!gstinService.CheckGSTIN(gstin, ref errMsg, 0, accDetCol, iCol, false, false))
                    {
                        // The cursor is reset before the warning so it does not show the wait
                        // cursor. The finally block clears it again.
                        Mouse.OverrideCursor = null;
                        if (!string.IsNullOrWhiteSpace(errMsg))
                            Presentation.Services.PopupService.Instance.ShowWarning("GSTIN Validate !!", errMsg);
                        return;
                    }

                    // Extract fields from accDetCol
                    if (accDetCol.Count > 0)
                    {
                        // The VisualBasic Collection is 1-based. Positions 1 to 7 must follow the
                        // order CheckGSTIN fills them in.
                        reportAPIVersion = Convert.ToInt32(accDetCol[1]);
                        gspSelected = Convert.ToInt32(accDetCol[2]);
                        detStr = accDetCol[3]?.ToString() ?? "";
                        filingMode = Convert.ToInt32(accDetCol[4]);
                        // This is a direct unboxing cast, not a Convert call, so position 5 must
                        // hold a DateTime.
                        lastValidatedDate = (DateTime)accDetCol[5];
                        updatedInBWS = Convert.ToBoolean(accDetCol[6]);
                        recExistInDb = Convert.ToBoolean(accDetCol[7]);
                    }

                    // Show error if any
                    if (!string.IsNullOrWhiteSpace(errMsg))
                    {
                        Mouse.OverrideCursor = null;
                        Presentation.Services.PopupService.Instance.ShowWarning("GSTIN Validate !!", errMsg);
                        return;
                    }

                    showDetForm = true;
                    fetchFromServer = false;
                }
                else
                {
                    var bwsService = new Controller.Services.BWSService();
                    // The async check runs on the thread pool, and .Result blocks the UI thread
                    // until it finishes. The wait cursor stays up during that time.
                    bool internetAvailable = Task.Run(async () => await bwsService.isInternetAvailable()).Result;

                    if (internetAvailable)
                    {
                        showDetForm = true;
                        fetchFromServer = true;
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                        Presentation.Services.PopupService.Instance.ShowWarning("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
                    }
                }
            }
            finally
            {
                // This runs on every exit, including early returns and exceptions from the
                // services.
                Mouse.OverrideCursor = null;
            }

            if (showDetForm)
            {
                if (fetchFromServer)
                {
                    // Show GSTIN detail form with full fetch enabled
                    ShowGSTINDetForm(gstin, "", dbData.I2, filingFreq, dealerType, dbData.B1, DateTime.MinValue, false, 0, 0, true, iCol, dbData);
                    return;
                }

                // dbData is null here, so SetData is skipped and the form relies on detStr and the
                // collection values.
                ShowGSTINDetForm(gstin, detStr, filingMode, filingFreq, dealerType, updatedInBWS, lastValidatedDate, recExistInDb, gspSelected, reportAPIVersion, false, iCol, null);
            }
        }

        /// <summary>
        /// Shows the GSTIN detail form in a modal window.
        /// </summary>
        private void ShowGSTINDetForm(string gstin, string detStr, int filingMode, int filingFreq, int dealerType, bool updatedInBWS, DateTime lastValidatedDate, bool recExistInDb, int gspSelected, int reportAPIVersion, bool updateFromDb, Microsoft.VisualBasic.Collection iCol, Controller.DTOs.udtGeneral? dbData = null)
        {
            try
            {
                // Close any open inline popups so they don't show behind the GSTIN dialog
                CloseAllInlinePopups();

                var gstinDetPage = new Presentation.Views.frmGSTINDet();

                // Set stored fields
                gstinDetPage.DetailStr = detStr;
                gstinDetPage.m_GSTIN = gstin;
                gstinDetPage.ViewModel.SpecifyGSTIN = gstin;
                gstinDetPage.m_FilingMode = filingMode;
                gstinDetPage.m_FilingMode1 = filingFreq;
                gstinDetPage.m_DealerType1 = dealerType;
                gstinDetPage.UpdatedInBWS = updatedInBWS;

                gstinDetPage.UpdateFromDb = updateFromDb;
                gstinDetPage.UpdateDetInAcc = true;
                gstinDetPage.m_LastValidatedDate = lastValidatedDate;
                gstinDetPage.m_RecExistInDb = recExistInDb;
                gstinDetPage.m_GSPSelected = gspSelected;
                gstinDetPage.RepAPIVersion = reportAPIVersion;
                gstinDetPage.GetDataOnQuit = true;
                gstinDetPage.UsedForUtility = false;
                gstinDetPage.UsedFromAccMaster = false;
                gstinDetPage.ViewModel.UsedForUtility = false;
                gstinDetPage.ViewModel.UpdateDetInAcc = true;
                gstinDetPage.ViewModel.IsPopupMode = true;

                // Populate form from DB data directly when requested
                if (updateFromDb && dbData != null)
                {
                    // SetData runs only when both the flag is set and DB data is present.
                    gstinDetPage.SetData(dbData, iCol);
                }

                // Pass the validation collection on to the detail form
                if (iCol != null)
                    gstinDetPage.AccDetCol = iCol;

                var vm = gstinDetPage.ViewModel;
                if (vm != null)
                {
                    vm.RequestCloseWithoutData += () => CloseGSTINDialog();
                    vm.RequestClose += (s, args) =>
                    {
                        var retCol = gstinDetPage.GetDataCol();
                        bool updatePinState = gstinDetPage.UpdatePinStateDT;
                        filingFreq = gstinDetPage.m_FilingMode1;
                        dealerType = gstinDetPage.m_DealerType1;
                        // Apply the validated GSTIN details
                        if (retCol != null && retCol.Count > 0)
                        {
                            // The result is applied only when the detail form returned a non-empty
                            // collection. Otherwise only the info label is refreshed.
                            _vm.ProcessGSTINValidationResult(retCol, updatePinState);
                        }
                        else
                        {
                            // No GSTIN details to apply — just refresh the info label
                            _vm.UpdateGSTLabelInfo();
                        }
                        CloseGSTINDialog();
                    };
                }

                // Show in a modal window
                ShowGSTINDialog(gstinDetPage);
            }
            catch (Exception ex)
            {
                Services.PopupService.Instance.ShowError(
                    "Error",
                    "Error opening GSTIN form: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the GSTIN Validation page in a modal window positioned near the top of the work area.
        /// </summary>
        private void ShowGSTINDialog(Presentation.Views.frmGSTINDet page)
        {
            var owner = Window.GetWindow(this) ?? Application.Current.MainWindow;
            // Height is 750 at most, or 85% of the work area. For example, a work area 800 high
            // gives 680.
            double height = Math.Min(750, SystemParameters.WorkArea.Height * 0.85);
            double width = 1100;

            double sideSpace = 230; // Left navbar width (220) + 10px gap
            double gap = 20;        // Manual gap to shift right
            double windowLeft = owner.Left;
            double windowWidth = owner.ActualWidth;
            
            double contentArea = windowWidth - sideSpace;
            // This centres the dialog in the owner's width minus the side space, then shifts it
            // right by the gap. For example, an owner at Left 0 and 1600 wide gives 230 + (1370 -
            // 1100) / 2 + 20 = 385.
            double centerX = windowLeft + sideSpace + (contentArea - width) / 2.0 + gap;
            // Top is tied to the work area, not to the owner window.
            double centerY = SystemParameters.WorkArea.Top + 90; // FIXED Y: 90px below top (WorkArea.Top + 90)
            
            // Safety: Keep it strictly on current screen
            if (centerX + width > SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width)
                centerX = SystemParameters.WorkArea.Left + SystemParameters.WorkArea.Width - width - 10;
            // The left clamp runs last, so it wins when the two clamps conflict. The dialog never
            // starts left of work area Left + 250.
            if (centerX < SystemParameters.WorkArea.Left + sideSpace + gap) centerX = SystemParameters.WorkArea.Left + sideSpace + gap;

            _gstinDialog = new Window
            {
                Content = page,
                Title = "GSTIN Validation",
                Width = width,
                Height = height,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = centerX,
                Top = centerY,
                Owner = owner,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow
            };
            Services.ThemeManager.Attach(_gstinDialog);

            // Bring the dialog to the front once loaded
            _gstinDialog.Loaded += (s, e) => 
            {
                _gstinDialog.Activate();
                _gstinDialog.Focus();
                // Setting Topmost on and then off raises the dialog above other windows without
                // leaving it always on top.
                _gstinDialog.Topmost = true;
                _gstinDialog.Topmost = false;
            };

            // This blocks until CloseGSTINDialog is called from one of the detail view model's
            // close events, or the user closes the window.
            _gstinDialog.ShowDialog();
            // Dialog close is handled by callbacks
        }

        /// <summary>
        /// Closes the GSTIN dialog safely
        /// </summary>
        private void CloseGSTINDialog()
        {
            // Clearing the field makes a second close call a no-op.
            if (_gstinDialog != null)
            {
                _gstinDialog.Close();
                _gstinDialog = null;
            }
        }

        /// <summary>
        /// Closes any inline popups that may be open, so dialogs don't render behind them.
        /// </summary>
        private void CloseAllInlinePopups()
        {
            PopupReportBasis.IsOpen = false;
            PopupState.IsOpen = false;
            PopupMSMEType.IsOpen = false;
        }

        // ================================================================
        // INLINE POPUP BUTTON HANDLERS
        // ================================================================

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            _vm.ClosePopup();
        }
    }
}
