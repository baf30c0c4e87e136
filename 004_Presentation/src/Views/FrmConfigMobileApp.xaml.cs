/*
 * Sets up a WPF page for the mobile app settings and links its entry controls to a
 * FrmConfigMobileAppViewModel, which holds the data and does the validation and saving. The
 * constructor themes the controls, subscribes to the view model's request events and fills the
 * series, sale/purchase type and warehouse pickers before calling vm.LoadData. When the view model
 * asks, the page pushes pending typed text into the bindings, reloads the series lists or moves
 * focus. A small state machine walks the user through two BDEP pages and acts on the result when
 * navigation returns here. While the page is loaded, a 30-second timer polls bulk upload status,
 * and navigation, Escape and F2 are handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmConfigMobileApp:Page
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext. Every handler below reads
        /// or calls into this same instance.
        /// </summary>
        private FrmConfigMobileAppViewModel vm;
        /// <summary>
        /// Null while the page is unloaded. Loaded creates it only when it is null and Unloaded
        /// stops it and sets it back to null, so repeated load/unload cycles never leave two timers
        /// ticking.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _statusPollingTimer;
        public FrmConfigMobileApp()
        {
            InitializeComponent();

            // The page and each popup card and its list box are attached to the theme by name, one
            // call per element.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupSalesCard);
            ThemeManager.Attach(LstSales);
            ThemeManager.Attach(PopupSalesReturnCard);
            ThemeManager.Attach(LstSalesReturn);
            ThemeManager.Attach(PopupPurchaseCard);
            ThemeManager.Attach(LstPurchase);
            ThemeManager.Attach(PopupPurchaseReturnCard);
            ThemeManager.Attach(LstPurchaseReturn);
            ThemeManager.Attach(PopupPaymentCard);
            ThemeManager.Attach(LstPayment);
            ThemeManager.Attach(PopupReceiptCard);
            ThemeManager.Attach(LstReceipt);
            ThemeManager.Attach(PopupSalesOrderCard);
            ThemeManager.Attach(LstSalesOrder);
            ThemeManager.Attach(PopupSalesQuotationCard);
            ThemeManager.Attach(LstSalesQuotation);
            ThemeManager.Attach(PopupLocalSaleTypeCard);
            ThemeManager.Attach(LstLocalSaleType);
            ThemeManager.Attach(PopupCentralSaleTypeCard);
            ThemeManager.Attach(LstCentralSaleType);
            ThemeManager.Attach(PopupLocalPurchaseTypeCard);
            ThemeManager.Attach(LstLocalPurchaseType);
            ThemeManager.Attach(PopupCentralPurchaseTypeCard);
            ThemeManager.Attach(LstCentralPurchaseType);
            ThemeManager.Attach(PopupWarehouseCard);
            ThemeManager.Attach(LstWarehouse);

            vm = new FrmConfigMobileAppViewModel();
            DataContext = vm;

            // These subscriptions come before vm.LoadData at the end of the constructor, so
            // requests the view model raises while loading already reach their handlers.
            vm.RequestOpenBDEPID += Vm_RequestOpenBDEPID;
            vm.FocusRequested += Vm_FocusRequested;
            vm.SeriesListRefreshRequested += Vm_SeriesListRefreshRequested;
            vm.RequestFlushBindings += Vm_RequestFlushBindings;

            Loaded += FrmConfigMobileApp_Loaded;
            Unloaded += FrmConfigMobileApp_Unloaded;

            // The navigation service is looked up on Loaded because it can be null before the page
            // is hosted. Unloaded removes the same handler, so each load adds exactly one
            // Page_Navigating subscription.
            this.Loaded += (s, e) =>
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (nav != null)
                    nav.Navigating += Page_Navigating;
            };

            this.Unloaded += (s, e) =>
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                if (nav != null)
                    nav.Navigating -= Page_Navigating;
            };

            // The lists are filled and the validation handlers wired before LoadData runs, so the
            // data is loaded into controls that are already set up.
            InitializeControls();
            WireValidateEntryEvents();
            vm.LoadData();
        }

        private void InitializeControls()
        {
            // One InvoiceService serves all eight series lookups. Each number is the vchType given
            // to GetSeriesList, and GetVchTypeForControl and Vm_SeriesListRefreshRequested repeat
            // the same number for each control, so validation and refresh use the same type the
            // list was loaded with.
            var invoiceService = new InvoiceService();
            SetupSeriesControl(TxtSales, LstSales, 9, invoiceService);
            SetupSeriesControl(TxtSalesReturn, LstSalesReturn, 3, invoiceService);
            SetupSeriesControl(TxtPurchase, LstPurchase, 2, invoiceService);
            SetupSeriesControl(TxtPurchaseReturn, LstPurchaseReturn, 10, invoiceService);
            SetupSeriesControl(TxtPayment, LstPayment, 19, invoiceService);
            SetupSeriesControl(TxtReceipt, LstReceipt, 14, invoiceService);
            SetupSeriesControl(TxtSalesOrder, LstSalesOrder, 12, invoiceService);
            SetupSeriesControl(TxtSalesQuotation, LstSalesQuotation, 26, invoiceService);

            // The four type boxes are set up alike: BoxType 4, up to 30 characters and at most 4
            // items in the static list. UpdateSTPTListBox4CSUser then fills the list, with locType
            // 0 for local and 1 for central, and ST_MAST or PT_MAST choosing sale or purchase
            // types.
            TxtLocalSaleType.BoxType = 4;
            TxtLocalSaleType.MaxChar = 30;
            TxtLocalSaleType.MaxElementInStaticList = 4;
            TxtLocalSaleType.UpdateListBox(LstLocalSaleType);
            TxtLocalSaleType.ShowListAtStartup = true;
            UpdateSTPTListBox4CSUser(LstLocalSaleType, 0, MasterConstants.ST_MAST);

            TxtCentralSaleType.BoxType = 4;
            TxtCentralSaleType.MaxChar = 30;
            TxtCentralSaleType.MaxElementInStaticList = 4;
            TxtCentralSaleType.UpdateListBox(LstCentralSaleType);
            TxtCentralSaleType.ShowListAtStartup = true;
            UpdateSTPTListBox4CSUser(LstCentralSaleType, 1, MasterConstants.ST_MAST);

            TxtLocalPurchaseType.BoxType = 4;
            TxtLocalPurchaseType.MaxChar = 30;
            TxtLocalPurchaseType.MaxElementInStaticList = 4;
            TxtLocalPurchaseType.UpdateListBox(LstLocalPurchaseType);
            TxtLocalPurchaseType.ShowListAtStartup = true;
            UpdateSTPTListBox4CSUser(LstLocalPurchaseType, 0, MasterConstants.PT_MAST);

            TxtCentralPurchaseType.BoxType = 4;
            TxtCentralPurchaseType.MaxChar = 30;
            TxtCentralPurchaseType.MaxElementInStaticList = 4;
            TxtCentralPurchaseType.UpdateListBox(LstCentralPurchaseType);
            TxtCentralPurchaseType.ShowListAtStartup = true;
            UpdateSTPTListBox4CSUser(LstCentralPurchaseType, 1, MasterConstants.PT_MAST);

            // The warehouse box differs from the others: it is given a CBrHelp1 browse helper
            // (MaxElmt 5, RecType 10, ShowAllMasters false) and BoxType 5, and its list box is
            // only cleared here, not filled.
            var brWareHouseHelper = new CBrHelp1();
            brWareHouseHelper.MaxElmt = 5;
            brWareHouseHelper.ShowAllMasters = false;
            brWareHouseHelper.RecType = 10;

            LstWarehouse.Visibility = System.Windows.Visibility.Visible;
            LstWarehouse.Items.Clear();

            TxtWarehouse.BoxType = 5;
            TxtWarehouse.MasterType = MasterConstants.MC_MAST;
            TxtWarehouse.MaxElmt = 3;
            TxtWarehouse.UpdateBrowse(brWareHouseHelper, false);
            TxtWarehouse.UpdateListBox(LstWarehouse);
            TxtWarehouse.ShowListAtStartup = true;
        }

        /// <summary>
        /// Makes the list visible, replaces its items with GetSeriesList(vchType) and sets the box
        /// up as a series master box bound to that list. If the service returns no series, the list
        /// stays empty.
        /// </summary>
        private void SetupSeriesControl(QuaraNex txt, ListBox lst, int vchType, InvoiceService seriesService)
        {
            lst.Visibility = System.Windows.Visibility.Visible;
            lst.Items.Clear();
            var seriesList = seriesService.GetSeriesList(vchType);
            foreach (var s in seriesList)
                lst.Items.Add(s);

            txt.BoxType = 4;
            txt.MasterType = MasterConstants.SERIES_MAST;
            txt.MaxElmt = 3;
            txt.UpdateListBox(lst);
            txt.ShowListAtStartup = true;
        }

        /// <summary>
        /// Pushes pending text from the eight series boxes and the four type boxes into the view
        /// model. The warehouse box is not included.
        /// </summary>
        private void Vm_RequestFlushBindings(object sender, EventArgs e)
        {
            FlushBinding(TxtSales);
            FlushBinding(TxtSalesReturn);
            FlushBinding(TxtPurchase);
            FlushBinding(TxtPurchaseReturn);
            FlushBinding(TxtPayment);
            FlushBinding(TxtReceipt);
            FlushBinding(TxtSalesOrder);
            FlushBinding(TxtSalesQuotation);
            FlushBinding(TxtLocalSaleType);
            FlushBinding(TxtCentralSaleType);
            FlushBinding(TxtLocalPurchaseType);
            FlushBinding(TxtCentralPurchaseType);
        }

        private void FlushBinding(QuaraNex txt)
        {
            // Null when no inner TextBox is found, for example before the control's template has
            // produced one. In that case Text is left as it is and only the binding is pushed.
            string innerText = GetInnerText(txt);
            // The inner TextBox can hold typed text that has not yet reached QuaraNex.Text. It is
            // copied across only when it is found and differs, then UpdateSource pushes Text to
            // the view model.
            if (innerText != null && innerText != txt.Text)
                txt.Text = innerText;

            // Null when Text has no binding, and the null-conditional call then does nothing.
            var be = txt.GetBindingExpression(QuaraNex.TextProperty);
            be?.UpdateSource();
        }

        private string GetInnerText(QuaraNex txt)
        {
            var innerTextBox = FindVisualChild<TextBox>(txt);
            return innerTextBox?.Text;
        }

        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested before its own children are
        /// searched, so the result is the first T in that order, or null if there is none.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;
                var childResult = FindVisualChild<T>(child);
                if (childResult != null) return childResult;
            }
            return null;
        }

        /// <summary>
        /// Raised by the view model when the stored series change. The same eight lists are
        /// reloaded with the same vchType numbers used in InitializeControls.
        /// </summary>
        private void Vm_SeriesListRefreshRequested(object sender, EventArgs e)
        {
            var invoiceService = new InvoiceService();
            RefreshSeriesListBox(TxtSales, LstSales, 9, invoiceService);
            RefreshSeriesListBox(TxtSalesReturn, LstSalesReturn, 3, invoiceService);
            RefreshSeriesListBox(TxtPurchase, LstPurchase, 2, invoiceService);
            RefreshSeriesListBox(TxtPurchaseReturn, LstPurchaseReturn, 10, invoiceService);
            RefreshSeriesListBox(TxtPayment, LstPayment, 19, invoiceService);
            RefreshSeriesListBox(TxtReceipt, LstReceipt, 14, invoiceService);
            RefreshSeriesListBox(TxtSalesOrder, LstSalesOrder, 12, invoiceService);
            RefreshSeriesListBox(TxtSalesQuotation, LstSalesQuotation, 26, invoiceService);
        }

        /// <summary>
        /// Unlike SetupSeriesControl, this leaves the box's settings and the list's visibility as
        /// they are. It only swaps the items and then calls ResetFilterCache so the box stops
        /// filtering over the old items.
        /// </summary>
        private void RefreshSeriesListBox(QuaraNex txt, ListBox lst, int vchType, InvoiceService seriesService)
        {
            lst.Items.Clear();
            var seriesList = seriesService.GetSeriesList(vchType);
            foreach (var s in seriesList)
                lst.Items.Add(s);

            txt.ResetFilterCache();
        }

        /// <summary>
        /// The eight series boxes share one handler that finds its voucher type from the sender.
        /// The two sale type boxes and the warehouse get their own handlers, and the purchase type
        /// boxes get none.
        /// </summary>
        private void WireValidateEntryEvents()
        {
            TxtSales.ValidateEntry += TxtSeries_ValidateEntry;
            TxtSalesReturn.ValidateEntry += TxtSeries_ValidateEntry;
            TxtPurchase.ValidateEntry += TxtSeries_ValidateEntry;
            TxtPurchaseReturn.ValidateEntry += TxtSeries_ValidateEntry;
            TxtPayment.ValidateEntry += TxtSeries_ValidateEntry;
            TxtReceipt.ValidateEntry += TxtSeries_ValidateEntry;
            TxtSalesOrder.ValidateEntry += TxtSeries_ValidateEntry;
            TxtSalesQuotation.ValidateEntry += TxtSeries_ValidateEntry;
            TxtLocalSaleType.ValidateEntry += TxtLocalSaleType_ValidateEntry;
            TxtCentralSaleType.ValidateEntry += TxtCentralSaleType_ValidateEntry;
            TxtWarehouse.ValidateEntry += TxtWarehouse_ValidateEntry;
        }

        private void TxtSeries_ValidateEntry(object sender, EventArgs e)
        {
            // Every control wired to this handler must be a QuaraNex.
            var txt = (QuaraNex)sender;
            // The work is queued at Background priority, so it runs after the dispatcher's pending
            // higher-priority work. Both the inner text and the binding are read at that moment,
            // not when the event was raised.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FlushBinding(txt);
                var text = txt.Text;
                int vchType = GetVchTypeForControl(txt);
                // GetVchTypeForControl gives -1 for any control that is not a series box, and
                // blank text is not validated at all. For example, clearing TxtSales to "" sends
                // nothing to ValidateSeriesField.
                if (vchType >= 0 && !string.IsNullOrWhiteSpace(text))
                {
                    vm.ValidateSeriesField(text, vchType, GetFieldLabel(vchType));
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Compares references to match the sender against each series control. The numbers are the
        /// same ones these controls' lists were loaded with.
        /// </summary>
        private int GetVchTypeForControl(QuaraNex txt)
        {
            if (txt == TxtSales) return 9;
            if (txt == TxtSalesReturn) return 3;
            if (txt == TxtPurchase) return 2;
            if (txt == TxtPurchaseReturn) return 10;
            if (txt == TxtPayment) return 19;
            if (txt == TxtReceipt) return 14;
            if (txt == TxtSalesOrder) return 12;
            if (txt == TxtSalesQuotation) return 26;
            return -1;
        }

        /// <summary>
        /// Supplies the label passed to ValidateSeriesField. A number that matches none of the
        /// VoucherConstants cases gets the generic label "Voucher".
        /// </summary>
        private string GetFieldLabel(int vchType)
        {
            switch (vchType)
            {
                case VoucherConstants.SALE: return "Sales";
                case VoucherConstants.SALE_RETURN: return "Sales Return";
                case VoucherConstants.PURCHASE: return "Purchase";
                case VoucherConstants.PURCHASE_RETURN: return "Purchase Return";
                case VoucherConstants.PAYMENT: return "Payment";
                case VoucherConstants.RECEIPT: return "Receipt";
                case VoucherConstants.SALE_ORDER: return "Sales Order";
                case VoucherConstants.SALE_QUOTATION: return "Sales Quotation";
                default: return "Voucher";
            }
        }

        private void TxtSales_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtSales);
            ValidateSeriesOnLostFocus(TxtSales.Text, 9, "Sales");
        }

        private void TxtSalesReturn_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtSalesReturn);
            ValidateSeriesOnLostFocus(TxtSalesReturn.Text, 3, "Sales Return");
        }

        private void TxtPurchase_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtPurchase);
            ValidateSeriesOnLostFocus(TxtPurchase.Text, 2, "Purchase");
        }

        private void TxtPurchaseReturn_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtPurchaseReturn);
            ValidateSeriesOnLostFocus(TxtPurchaseReturn.Text, 10, "Purchase Return");
        }

        private void TxtPayment_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtPayment);
            ValidateSeriesOnLostFocus(TxtPayment.Text, 19, "Payment");
        }

        private void TxtReceipt_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtReceipt);
            ValidateSeriesOnLostFocus(TxtReceipt.Text, 14, "Receipt");
        }

        private void TxtSalesOrder_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtSalesOrder);
            ValidateSeriesOnLostFocus(TxtSalesOrder.Text, 12, "Sales Order");
        }

        private void TxtSalesQuotation_ValidateEntry(object sender, EventArgs e)
        {
            FlushBinding(TxtSalesQuotation);
            ValidateSeriesOnLostFocus(TxtSalesQuotation.Text, 26, "Sales Quotation");
        }

        private void TxtLocalSaleType_ValidateEntry(object sender, EventArgs e)
        {
        }

        private void TxtCentralSaleType_ValidateEntry(object sender, EventArgs e)
        {
        }

        private void TxtWarehouse_ValidateEntry(object sender, EventArgs e)
        {
        }

        private void ValidateSeriesOnLostFocus(string seriesName, int vchType, string fieldLabel)
        {
            if (string.IsNullOrWhiteSpace(seriesName)) return;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                vm.ValidateSeriesField(seriesName, vchType, fieldLabel);
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// The view model names a control as a string. Focus is deferred to Background priority so
        /// it happens after pending work, and an unknown name falls through the switch and does
        /// nothing.
        /// </summary>
        private void Vm_FocusRequested(object sender, FocusRequestEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                switch (e.ControlName)
                {
                    case "TxtSales": TxtSales.Focus(); break;
                    case "TxtSalesReturn": TxtSalesReturn.Focus(); break;
                    case "TxtPurchase": TxtPurchase.Focus(); break;
                    case "TxtPurchaseReturn": TxtPurchaseReturn.Focus(); break;
                    case "TxtPayment": TxtPayment.Focus(); break;
                    case "TxtReceipt": TxtReceipt.Focus(); break;
                    case "TxtSalesOrder": TxtSalesOrder.Focus(); break;
                    case "TxtSalesQuotation": TxtSalesQuotation.Focus(); break;
                    case "TxtLocalSaleType": TxtLocalSaleType.Focus(); break;
                    case "TxtCentralSaleType": TxtCentralSaleType.Focus(); break;
                    case "TxtWarehouse": TxtWarehouse.Focus(); break;
                    case "TxtSeriesName": TxtSeriesName.Focus(); break;
                    case "TxtUserSignature": TxtUserSignature.Focus(); break;
                }
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Idle means no BDEP trip is in progress. CreatingNew means frmBDEPChangeForCS was shown
        /// to collect credentials, and Configuring means FrmBDEPID was shown. BDEPNav_Navigated
        /// reads the state when navigation comes back to this page.
        /// </summary>
        private enum BDEPNavState { Idle, CreatingNew, Configuring }
        private BDEPNavState _bdepNavState = BDEPNavState.Idle;
        private frmBDEPChangeForCS _bdepChangePage;
        private FrmBDEPID _bdepIdPage;
        private BDEPConfigDTO _newBDEPConfig;
        /// <summary>
        /// Set once a login check succeeds while creating. It stays set through the FrmBDEPID trip
        /// so HandleAfterBDEPConfigured learns the BDEP is new, and it is cleared when the
        /// Configuring step ends.
        /// </summary>
        private bool _newBDEPCreated;

        /// <summary>
        /// Without a navigation service nothing happens. Otherwise the last trip's results are
        /// cleared, and a blank CompSettings.BdepID sends the user to collect credentials first;
        /// otherwise the user goes straight to FrmBDEPID.
        /// </summary>
        private void Vm_RequestOpenBDEPID(object sender, EventArgs e)
        {
            var navService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
            if (navService == null) return;

            _newBDEPCreated = false;
            _newBDEPConfig = null;

            if (string.IsNullOrWhiteSpace(CompSettings.BdepID))
            {
                _bdepChangePage = new frmBDEPChangeForCS(0, null);
                _bdepNavState = BDEPNavState.CreatingNew;
                // Subscribed before leaving, so the handler can see navigation come back to this
                // page.
                navService.Navigated += BDEPNav_Navigated;
                Presentation.Services.NavigationService.Instance.NavigateTo(_bdepChangePage);
            }
            else
            {
                NavigateToFrmBDEPID(navService, false);
            }
        }

        /// <summary>
        /// Creates the ID page, sets the state to Configuring and navigates there. After a
        /// successful creation the new config is handed to the page once it loads.
        /// </summary>
        private void NavigateToFrmBDEPID(System.Windows.Navigation.NavigationService navService, bool afterCreation)
        {
            _bdepIdPage = new FrmBDEPID();
            _bdepNavState = BDEPNavState.Configuring;

            if (afterCreation && _newBDEPConfig != null)
            {
                // The lambda captures local copies, so it uses this call's page and config even
                // after the fields are cleared when navigation returns.
                var pageRef = _bdepIdPage;
                var configRef = _newBDEPConfig;
                pageRef.Loaded += (s, args) => pageRef.SetBDEPConfig(configRef);
            }

            navService.Navigated += BDEPNav_Navigated;
            Presentation.Services.NavigationService.Instance.NavigateTo(_bdepIdPage);
        }

        /// <summary>
        /// Navigated also fires when the BDEP page itself is shown, and those events are ignored
        /// until the content is this page again. The handler then unsubscribes itself, so it runs
        /// once per trip.
        /// </summary>
        private void BDEPNav_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.Content != this) return;
            var navService = sender as System.Windows.Navigation.NavigationService;
            if (navService != null)
                navService.Navigated -= BDEPNav_Navigated;

            // The state is reset to Idle before branching, because NavigateToFrmBDEPID called from
            // within the branch sets it to Configuring for the next return.
            var state = _bdepNavState;
            _bdepNavState = BDEPNavState.Idle;

            switch (state)
            {
                case BDEPNavState.CreatingNew:
                    var changePage = _bdepChangePage;
                    _bdepChangePage = null;
                    // Trace: BdepID is blank, the user finishes the credentials page, the login
                    // succeeds and the user goes to FrmBDEPID with the config. On return with
                    // EntryDone, HandleAfterBDEPConfigured(true) runs.
                    if (changePage != null && changePage.EntryDone)
                    {
                        changePage.GetBDEPCredentials(out string entryUser, out string entryPwd);
                        // A blank password shows a message and stops. The handler is already
                        // unsubscribed and the state is Idle, so nothing more happens until the
                        // view model asks again.
                        if (string.IsNullOrWhiteSpace(entryPwd))
                        {
                            PopupService.Instance.FieldInvalidMsg("Please specify a valid Password.", "Invalid Data !!");
                            return;
                        }

                        var bdepId = BDEPService.Instance.CheckBDEPLogin(entryUser, entryPwd, out string serverMsg, out var bdepConfigDTO);
                        if (bdepId)
                        {
                            // The DTO returned by the check gets the password that was entered. It
                            // is stored for FrmBDEPID, and the created flag is set.
                            bdepConfigDTO.Pwd = entryPwd;
                            _newBDEPConfig = bdepConfigDTO;
                            _newBDEPCreated = true;

                            var pageNavService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                            if (pageNavService != null)
                                NavigateToFrmBDEPID(pageNavService, true);
                        }
                        else
                        {
                            // On a failed check the server's message is shown, or a fixed fallback
                            // when that message is blank. The user still goes to FrmBDEPID,
                            // without a config.
                            PopupService.Instance.ShowError("Invalid Credentials !",
                                string.IsNullOrWhiteSpace(serverMsg) ? "CheckBDEPLogin failed." : serverMsg);

                            var pageNavService = System.Windows.Navigation.NavigationService.GetNavigationService(this);
                            if (pageNavService != null)
                                NavigateToFrmBDEPID(pageNavService, false);
                        }
                    }
                    else
                    {
                        // The credentials page was left without completing entry, so the view
                        // model just reloads its data.
                        vm.LoadData();
                    }
                    break;

                case BDEPNavState.Configuring:
                    var idPage = _bdepIdPage;
                    _bdepIdPage = null;
                    // A completed ID page is passed on with the created flag. Any other return
                    // reloads the data. In every case the flag and config are cleared afterwards.
                    if (idPage != null && idPage.EntryDone)
                    {
                        vm.HandleAfterBDEPConfigured(_newBDEPCreated);
                    }
                    else if (_newBDEPCreated)
                    {
                        vm.LoadData();
                    }
                    else
                    {
                        vm.LoadData();
                    }
                    _newBDEPCreated = false;
                    _newBDEPConfig = null;
                    break;
            }
        }

        /// <summary>
        /// Each load starts the polling timer if none is running and polls once at once when the
        /// view model has a UID, without waiting the first 30 seconds.
        /// </summary>
        private void FrmConfigMobileApp_Loaded(object sender, RoutedEventArgs e)
        {
            if (_statusPollingTimer == null)
            {
                _statusPollingTimer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(30)
                };
                _statusPollingTimer.Tick += StatusPollingTimer_Tick;
                _statusPollingTimer.Start();
            }

            if (vm.HasUID)
            {
                vm.PollBulkUploadStatus();
            }

            // The first item of each sale type list, or "" when the list is empty, goes to
            // ExecuteFOCClaimAutoConfig. These lists were filled in the constructor, before this
            // runs.
            string localSaleType = LstLocalSaleType.Items.Count > 0 ? LstLocalSaleType.Items[0]?.ToString() : "";
            string centralSaleType = LstCentralSaleType.Items.Count > 0 ? LstCentralSaleType.Items[0]?.ToString() : "";
            vm.ExecuteFOCClaimAutoConfig(localSaleType, centralSaleType);
        }

        /// <summary>
        /// Stops polling while the page is off screen and unhooks Tick so the discarded timer no
        /// longer refers to the page.
        /// </summary>
        private void FrmConfigMobileApp_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_statusPollingTimer != null)
            {
                _statusPollingTimer.Stop();
                _statusPollingTimer.Tick -= StatusPollingTimer_Tick;
                _statusPollingTimer = null;
            }
        }

        private void StatusPollingTimer_Tick(object sender, EventArgs e)
        {
            // A tick is skipped while the view model is busy or has no UID, so polls never overlap
            // ongoing processing.
            if (!vm.IsProcessing && vm.HasUID)
            {
                vm.PollBulkUploadStatus();
            }
        }

        private void Page_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Cancelling here blocks every navigation away from the page while the view model is
            // processing, and the beep gives feedback.
            if (vm.IsProcessing)
            {
                e.Cancel = true;
                System.Media.SystemSounds.Beep.Play();
            }
        }

        /// <summary>
        /// The list is cleared before refilling, so repeated calls do not duplicate entries. Null
        /// or empty names from the service are skipped.
        /// </summary>
        private void UpdateSTPTListBox4CSUser(ListBox listBox, int locType, int masterType)
        {
            var masterService = new MasterService();
            var users = masterService.loadSTPTMast4CSUser(locType, masterType);
            listBox.Items.Clear();
            foreach (var user in users)
            {
                if (!string.IsNullOrEmpty(user))
                    listBox.Items.Add(user);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The base class handles the key first. Escape is swallowed during processing and
            // otherwise goes back. F2 is marked handled only when SaveCommand can run, so
            // otherwise it keeps routing.
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.Escape:
                    if (vm.IsProcessing)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        e.Handled = true;
                        return;
                    }
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                    break;

                case Key.F2:
                    if (vm.SaveCommand.CanExecute(null))
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                    break;
            }
        }
    }
}
