/*
 * Backs a WPF financial dashboard. It exposes bindable strings, brushes and Visibility values for
 * the sales, purchase, cash/bank, receipt/payment, receivable/payable, stock and pending-document
 * tiles, plus commands that open matching reports. The constructor resolves a date range, decides
 * tile visibility from menu policy and company settings, resolves the voucher series group, then
 * starts a load; onDateRangeApplied recomputes the range and starts another. Each load cancels the
 * one before it, copies the dates into locals and runs DashboardService queries on a background
 * thread, posting each result through uiUpdate, which drops updates from superseded loads. Report
 * launches build RepOptionsDTO objects from the current range in createRepoptions, and amount
 * colors are recomputed from remembered raw values when the theme changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using Controller;
using Controller.Constants;
using Controller.Caching.DashboardRefresher;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Reports;
using Controller.Reports.ReportRegistry;
using Controller.Services;
using Domain.DTOs;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Presentation.Views.Reports;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    public class FrmDashboard2ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool _isDashboardReady = true;
        /// <summary>
        /// Set true by setDashBoardValues when a load starts. It is cleared on the UI thread by
        /// that load's completion callback, by the finally block in startBackgroundThread when the
        /// load is still current, or by populateFromCacheRows. The setter raises PropertyChanged on
        /// every assignment, even when the value does not change.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set { _isRefreshing = value; onPropertyChanged(nameof(IsRefreshing)); }
        }
        // True when today lies outside the current FY, so the dashboard opened on the
        // Current FY filter instead of the current month.
        public bool IsNonCurrentFy { get; private set; }
        /// <summary>
        /// The field starts true, but the constructor sets this false just before the first load.
        /// It turns true again when a load's worker finishes or when cached rows are applied, so a
        /// binding can hold the view back until the first data arrives.
        /// </summary>
        public bool IsDashboardReady
        {
            get => _isDashboardReady;
            set { _isDashboardReady = value; onPropertyChanged(nameof(IsDashboardReady)); }
        }

        /// <summary>
        /// Read from CompSettings on every get. No PropertyChanged is raised for this name anywhere
        /// in the class, so a binding keeps whatever value it read first.
        /// </summary>
        public bool ShowOverdueSection => CompSettings.BillByBill;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills the name only when a caller omits it; every setter here passes
        /// nameof explicitly. The null-conditional invoke does nothing when no handler is attached.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// IDataErrorInfo carries no validation here: the object-level Error and every per-column
        /// lookup return null, so bound controls report no errors.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;

        //<--- Dashboard Filters
        DateTime currStartDate;
        /// <summary>
        /// These four dates are written only by applyDashboardDates. The curr pair is the selected
        /// period and the past pair is the comparison period used for trend figures.
        /// setDashBoardValues copies them into locals before each load, so a later range change
        /// cannot alter the parameters of a query that is already running.
        /// </summary>
        DateTime currEndDate;
        DateTime pastStartDate;
        DateTime pastEndDate;
        /// <summary>
        /// Filled by setVchSeriesGrpCode from the user's permission policy. setDashBoardValues only
        /// logs it, and createRepoptions uses it as the default voucher series group on launched
        /// reports when the policy applies.
        /// </summary>
        int vchSeriesGrpCode;
        int masterSeriesGrpCode;
        /// <summary>
        /// Drives the trend suffix in getTrendVsLabel. Each report launcher and
        /// navigateToVchListing passes it on, so the opened screen starts on the same period.
        /// </summary>
        DateFilterKey _currentDateFilterKey;

        #region Non-Dashboard Lead Fetched Window Details
        /// <summary>
        /// One-entry collection built in the constructor that feeds the top bar: the title, three
        /// icon images and a back command wired to backExecute.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion

        //<--- New fields
        private DashboardService dashboardService;
        // Oldest tran3 date — cached once per Dashboard instance. Used as the start date
        // on BillsReceivablePayable / AmountReceivablePayable launches so they cover the
        // full lifetime of pending bills rather than just the current-period window.
        private DateTime? _tran3OldestDate;
        // Per-load cancellation: each invocation of setDashBoardValues supersedes the prior
        // one so work started before the user changed the range gives up instead of
        // pushing stale results into the UI.
        private CancellationTokenSource _dashboardLoadCts;
        // Token of the load that owns the current worker thread; default on other threads.
        [ThreadStatic] private static CancellationToken _threadLoadToken;
        //--- New fields

        // Bumps the trailing dots through "Loading" → "." → ".." → "..." every 400 ms
        // while tiles display their Loading sentinel. Stops when no "Loading*" remains.
        private DispatcherTimer _loadingAnimTimer;
        /// <summary>
        /// Index into LOADING_FRAMES of the frame last written. startLoadingAnimation resets it to
        /// 0, and each tick advances it modulo the frame count, giving 0, 1, 2, 3, 0 and so on.
        /// </summary>
        private int _loadingAnimIndex;
        private static readonly string[] LOADING_FRAMES =
            { "Loading", "Loading.", "Loading..", "Loading..." };

        /// <summary>
        /// Set true when startBackgroundThread creates a load thread. It is set false after the
        /// worker finishes both fetch phases, or when populateFromCacheRows applies cached rows.
        /// </summary>
        private bool _isDataLoading = false;
        private bool _isRefreshing = false;
        //<--- Amount Color
        // Default colors for non-negative amounts in light and dark themes.
        private static readonly SolidColorBrush DefaultAmtBrushLight
            = new SolidColorBrush(Color.FromRgb(17, 24, 39));      // text-900
        private static readonly SolidColorBrush DefaultAmtBrushDark
            = new SolidColorBrush(Color.FromRgb(232, 232, 232));    // DarkTextPrimary

        /// <summary>
        /// The amount-color field initialisers below use the light brush whatever the theme is. The
        /// constructor's refreshAmountColors call replaces each one with the brush for the current
        /// theme.
        /// </summary>
        private static SolidColorBrush DefaultAmtBrush => DefaultAmtBrushLight;

        private static readonly SolidColorBrush NegativeAmtBrush = new SolidColorBrush(Colors.Red);

        // Frozen brushes: immutable, cross-thread-safe, allocated once for the lifetime of the app.
        static FrmDashboard2ViewModel()
        {
            // Freezing makes these shared static brushes read-only. The same instances can then
            // serve every view model and be read from any thread without a dispatcher check.
            NegativeAmtBrush.Freeze();
            DefaultAmtBrushLight.Freeze();
            DefaultAmtBrushDark.Freeze();
        }

        // Amount color properties that are re-evaluated when the theme changes.
        private static readonly string[] AmountColorProps =
        [
            nameof(SalesAmountColor), nameof(PurchasesAmountColor), nameof(CashBankTotalColor),
            nameof(CashAmountColor), nameof(BankAmountColor), nameof(ReceiptsAmountColor),
            nameof(PaymentsAmountColor), nameof(ReceivablesAmountColor), nameof(PayablesAmountColor),
            nameof(AlertReceivablesAmountColor), nameof(AlertPayablesAmountColor)
        ];

        /// <summary>
        /// Remembers the last number shown for each amount color, keyed by the color property's
        /// name. A theme switch can then choose the brush again without refetching any data.
        /// </summary>
        private readonly Dictionary<string, double> _rawAmounts = new();  // keyed by prop name

        /// <summary>
        /// Only the sign chooses red: any value below zero, such as -0.01, gets NegativeAmtBrush.
        /// Zero and positive values get the light or dark default, depending on
        /// ThemeManager.IsDarkMode at the moment of the call.
        /// </summary>
        private SolidColorBrush getAmtBrush(double amount)
        {
            if (amount < 0) return NegativeAmtBrush;
            return ThemeManager.IsDarkMode ? DefaultAmtBrushDark : DefaultAmtBrushLight;
        }

        /// <summary>
        /// Used on every amount-tile update. It records the amount under colorPropName before
        /// choosing the brush, so a later refreshAmountColors recolors the tile from the same
        /// value. The name must be listed in AmountColorProps for that refresh to reach it.
        /// </summary>
        private SolidColorBrush amtBrush(string colorPropName, double amount)
        {
            _rawAmounts[colorPropName] = amount;
            return getAmtBrush(amount);
        }

        /// <summary>
        /// Walks AmountColorProps and reassigns each brush through its property setter, raising
        /// PropertyChanged for every tile. A property with no recorded amount, as before the first
        /// load, is treated as 0.0 and gets the default theme brush.
        /// </summary>
        private void refreshAmountColors()
        {
            foreach (var prop in AmountColorProps)
            {
                var raw = _rawAmounts.TryGetValue(prop, out var v) ? v : 0.0;
                var brush = getAmtBrush(raw);
                switch (prop)
                {
                    case nameof(SalesAmountColor):         SalesAmountColor = brush; break;
                    case nameof(PurchasesAmountColor):     PurchasesAmountColor = brush; break;
                    case nameof(CashBankTotalColor):       CashBankTotalColor = brush; break;
                    case nameof(CashAmountColor):          CashAmountColor = brush; break;
                    case nameof(BankAmountColor):          BankAmountColor = brush; break;
                    case nameof(ReceiptsAmountColor):      ReceiptsAmountColor = brush; break;
                    case nameof(PaymentsAmountColor):      PaymentsAmountColor = brush; break;
                    case nameof(ReceivablesAmountColor):   ReceivablesAmountColor = brush; break;
                    case nameof(PayablesAmountColor):      PayablesAmountColor = brush; break;
                    case nameof(AlertReceivablesAmountColor): AlertReceivablesAmountColor = brush; break;
                    case nameof(AlertPayablesAmountColor): AlertPayablesAmountColor = brush; break;
                }
            }
        }

        private void onThemeChanged(object? sender, System.EventArgs e)
        {
            // Defer to Normal priority so ThemeManager has already swapped merged dictionaries
            // before we re-read brush values.
            System.Windows.Application.Current?.Dispatcher
                ?.BeginInvoke(new System.Action(refreshAmountColors),
                              DispatcherPriority.Normal);
        }

        /// <summary>
        /// Called from the view once it is loaded — ensures colors reflect the current theme.
        /// </summary>
        public void onViewLoaded()
        {
            // The constructor has already subscribed, so removing before adding leaves exactly one
            // handler attached. The pair also restores the subscription when the view loads again
            // after onViewUnloaded removed it.
            ThemeManager.ThemeChanged -= onThemeChanged;
            ThemeManager.ThemeChanged += onThemeChanged;
            // Reapplies the brushes in case the theme changed while no handler was attached.
            refreshAmountColors();
        }

        // --- Date Filter Label ---
        private string _dateFilterLabel = "Current Month";
        /// <summary>
        /// Text for the active filter. navigateToVchListing also hands it to the voucher listing
        /// along with the dates. The constructor switches it to "Current FY" when today falls
        /// outside the financial year.
        /// </summary>
        public string DateFilterLabel
        {
            get => _dateFilterLabel;
            set { _dateFilterLabel = value; onPropertyChanged(nameof(DateFilterLabel)); }
        }
        private DateTime? _filterFrom;
        public DateTime? FilterFrom
        {
            get => _filterFrom;
            set { _filterFrom = value; onPropertyChanged(nameof(FilterFrom)); }
        }

        private DateTime? _filterTo;
        public DateTime? FilterTo
        {
            get => _filterTo;
            set { _filterTo = value; onPropertyChanged(nameof(FilterTo)); }
        }

        // --- Card Labels ---
        private string _salesCardLabel = "Sales";
        public string SalesCardLabel
        {
            get => _salesCardLabel;
            set { _salesCardLabel = value; onPropertyChanged(nameof(SalesCardLabel)); }
        }

        /// <summary>
        /// Amount tiles start as a zero-rupee string. clearAllTileValues blanks them when a load
        /// begins, and each is filled with fmtAmt output as its query returns.
        /// </summary>
        private string _salesAmount = "₹ 0";
        public string SalesAmount
        {
            get => _salesAmount;
            set { _salesAmount = value; onPropertyChanged(nameof(SalesAmount)); }
        }

        /// <summary>
        /// Trend text for the tile. It holds the service's trend string followed by the period
        /// label, or stays empty when the service returns an empty string.
        /// </summary>
        private string _salesChange = "";
        public string SalesChange
        {
            get => _salesChange;
            set { _salesChange = value; onPropertyChanged(nameof(SalesChange)); }
        }

        private string _purchasesCardLabel = "Purchases";
        public string PurchasesCardLabel
        {
            get => _purchasesCardLabel;
            set { _purchasesCardLabel = value; onPropertyChanged(nameof(PurchasesCardLabel)); }
        }

        private string _purchasesAmount = "₹ 0";
        public string PurchasesAmount
        {
            get => _purchasesAmount;
            set { _purchasesAmount = value; onPropertyChanged(nameof(PurchasesAmount)); }
        }

        private string _purchasesChange = "";
        public string PurchasesChange
        {
            get => _purchasesChange;
            set { _purchasesChange = value; onPropertyChanged(nameof(PurchasesChange)); }
        }

        // --- Cash & Bank ---
        private string _cashBankTotal = "₹ 0";
        public string CashBankTotal
        {
            get => _cashBankTotal;
            set { _cashBankTotal = value; onPropertyChanged(nameof(CashBankTotal)); }
        }

        private string _cashAmount = "₹ 0";
        public string CashAmount
        {
            get => _cashAmount;
            set { _cashAmount = value; onPropertyChanged(nameof(CashAmount)); }
        }

        private string _bankAmount = "₹ 0";
        public string BankAmount
        {
            get => _bankAmount;
            set { _bankAmount = value; onPropertyChanged(nameof(BankAmount)); }
        }

        // --- Receipts / Payments ---
        private string _receiptsAmount = "₹ 0";
        public string ReceiptsAmount
        {
            get => _receiptsAmount;
            set { _receiptsAmount = value; onPropertyChanged(nameof(ReceiptsAmount)); }
        }

        private string _paymentsAmount = "₹ 0";
        public string PaymentsAmount
        {
            get => _paymentsAmount;
            set { _paymentsAmount = value; onPropertyChanged(nameof(PaymentsAmount)); }
        }

        // --- Receivables / Payables ---
        private string _receivablesAmount = "₹ 0";
        public string ReceivablesAmount
        {
            get => _receivablesAmount;
            set { _receivablesAmount = value; onPropertyChanged(nameof(ReceivablesAmount)); }
        }

        private string _payablesAmount = "₹ 0";
        public string PayablesAmount
        {
            get => _payablesAmount;
            set { _payablesAmount = value; onPropertyChanged(nameof(PayablesAmount)); }
        }

        // --- Operations Counts ---
        private string _salesOrdersCount = "0";
        public string SalesOrdersCount
        {
            get => _salesOrdersCount;
            set { _salesOrdersCount = value; onPropertyChanged(nameof(SalesOrdersCount)); }
        }

        private string _deliveryChallansCount = "0";
        public string DeliveryChallansCount
        {
            get => _deliveryChallansCount;
            set { _deliveryChallansCount = value; onPropertyChanged(nameof(DeliveryChallansCount)); }
        }
        /// <summary>
        /// The live query writes "&lt;items&gt; items (&lt;days&gt;+ days)". The cache path leaves
        /// out the days part when the cached day count is missing or is not above zero.
        /// </summary>
        private string _stockAgeing = "0 items (0+ days)";
        public string StockAgeing
        {
            get => _stockAgeing;
            set { _stockAgeing = value; onPropertyChanged(nameof(StockAgeing)); }
        }

        private string _stockUnmoved = "0 items";
        public string StockUnmoved
        {
            get => _stockUnmoved;
            set { _stockUnmoved = value; onPropertyChanged(nameof(StockUnmoved)); }
        }

        private string _purchaseOrdersCount = "0";
        public string PurchaseOrdersCount
        {
            get => _purchaseOrdersCount;
            set { _purchaseOrdersCount = value; onPropertyChanged(nameof(PurchaseOrdersCount)); }
        }

        private string _purchaseChallansCount = "0";
        public string PurchaseChallansCount
        {
            get => _purchaseChallansCount;
            set { _purchaseChallansCount = value; onPropertyChanged(nameof(PurchaseChallansCount)); }
        }

        // --- E-way/E-invoice tile counts ---
        private string _eWayBillCount = "0";
        public string EWayBillCount
        {
            get => _eWayBillCount;
            set { _eWayBillCount = value; onPropertyChanged(nameof(EWayBillCount)); }
        }

        private string _eInvoicesCount = "0";
        public string EInvoicesCount
        {
            get => _eInvoicesCount;
            set { _eInvoicesCount = value; onPropertyChanged(nameof(EInvoicesCount)); }
        }

        // --- Alert Support ---
        private string _alertReceivablesAmount = "₹ 0";
        public string AlertReceivablesAmount
        {
            get => _alertReceivablesAmount;
            set { _alertReceivablesAmount = value; onPropertyChanged(nameof(AlertReceivablesAmount)); }
        }

        private string _alertPayablesAmount = "₹ 0";
        public string AlertPayablesAmount
        {
            get => _alertPayablesAmount;
            set { _alertPayablesAmount = value; onPropertyChanged(nameof(AlertPayablesAmount)); }
        }

        private string _lowStockAlertText = "0 items";
        public string LowStockAlertText
        {
            get => _lowStockAlertText;
            set { _lowStockAlertText = value; onPropertyChanged(nameof(LowStockAlertText)); }
        }

        private string _supportPhoneDisplay = "+91 0000000000";
        public string SupportPhoneDisplay
        {
            get => _supportPhoneDisplay;
            set { _supportPhoneDisplay = value; onPropertyChanged(nameof(SupportPhoneDisplay)); }
        }
        private string _supportEmailDisplay = "support@helpdesk.example";
        public string SupportEmailDisplay
        {
            get => _supportEmailDisplay;
            set { _supportEmailDisplay = value; onPropertyChanged(nameof(SupportEmailDisplay)); }
        }
        // --- Amount Foreground Colors ---
        // Written directly by refreshAmountColors() and the fetch/cache paths.
        private SolidColorBrush _salesAmountColor = DefaultAmtBrush;
        /// <summary>
        /// Each color property pairs with an amount string and is listed in AmountColorProps. A new
        /// amount tile needs an entry there and a case in refreshAmountColors; without them its
        /// color will not follow theme changes.
        /// </summary>
        public SolidColorBrush SalesAmountColor
        {
            get => _salesAmountColor;
            set { _salesAmountColor = value; onPropertyChanged(nameof(SalesAmountColor)); }
        }

        private SolidColorBrush _purchasesAmountColor = DefaultAmtBrush;
        public SolidColorBrush PurchasesAmountColor
        {
            get => _purchasesAmountColor;
            set { _purchasesAmountColor = value; onPropertyChanged(nameof(PurchasesAmountColor)); }
        }

        private SolidColorBrush _cashBankTotalColor = DefaultAmtBrush;
        public SolidColorBrush CashBankTotalColor
        {
            get => _cashBankTotalColor;
            set { _cashBankTotalColor = value; onPropertyChanged(nameof(CashBankTotalColor)); }
        }

        private SolidColorBrush _cashAmountColor = DefaultAmtBrush;
        public SolidColorBrush CashAmountColor
        {
            get => _cashAmountColor;
            set { _cashAmountColor = value; onPropertyChanged(nameof(CashAmountColor)); }
        }

        private SolidColorBrush _bankAmountColor = DefaultAmtBrush;
        public SolidColorBrush BankAmountColor
        {
            get => _bankAmountColor;
            set { _bankAmountColor = value; onPropertyChanged(nameof(BankAmountColor)); }
        }

        private SolidColorBrush _receiptsAmountColor = DefaultAmtBrush;
        public SolidColorBrush ReceiptsAmountColor
        {
            get => _receiptsAmountColor;
            set { _receiptsAmountColor = value; onPropertyChanged(nameof(ReceiptsAmountColor)); }
        }

        private SolidColorBrush _paymentsAmountColor = DefaultAmtBrush;
        public SolidColorBrush PaymentsAmountColor
        {
            get => _paymentsAmountColor;
            set { _paymentsAmountColor = value; onPropertyChanged(nameof(PaymentsAmountColor)); }
        }

        private SolidColorBrush _receivablesAmountColor = DefaultAmtBrush;
        public SolidColorBrush ReceivablesAmountColor
        {
            get => _receivablesAmountColor;
            set { _receivablesAmountColor = value; onPropertyChanged(nameof(ReceivablesAmountColor)); }
        }

        private SolidColorBrush _payablesAmountColor = DefaultAmtBrush;
        public SolidColorBrush PayablesAmountColor
        {
            get => _payablesAmountColor;
            set { _payablesAmountColor = value; onPropertyChanged(nameof(PayablesAmountColor)); }
        }

        private SolidColorBrush _alertReceivablesAmountColor = DefaultAmtBrush;
        public SolidColorBrush AlertReceivablesAmountColor
        {
            get => _alertReceivablesAmountColor;
            set { _alertReceivablesAmountColor = value; onPropertyChanged(nameof(AlertReceivablesAmountColor)); }
        }

        private SolidColorBrush _alertPayablesAmountColor = DefaultAmtBrush;
        public SolidColorBrush AlertPayablesAmountColor
        {
            get => _alertPayablesAmountColor;
            set { _alertPayablesAmountColor = value; onPropertyChanged(nameof(AlertPayablesAmountColor)); }
        }
        // --- Tile Visibility ---
        private Visibility _salesCardVisibility = Visibility.Visible;
        /// <summary>
        /// setTileVisibility recomputes every Visibility property below. The fetch methods read
        /// them on the worker thread to decide which queries to run, so a collapsed tile costs no
        /// query.
        /// </summary>
        public Visibility SalesCardVisibility
        {
            get => _salesCardVisibility;
            set { _salesCardVisibility = value; onPropertyChanged(nameof(SalesCardVisibility)); }
        }
        private Visibility _purchasesCardVisibility = Visibility.Visible;
        public Visibility PurchasesCardVisibility
        {
            get => _purchasesCardVisibility;
            set { _purchasesCardVisibility = value; onPropertyChanged(nameof(PurchasesCardVisibility)); }
        }
        private Visibility _cashBankCardVisibility = Visibility.Visible;
        public Visibility CashBankCardVisibility
        {
            get => _cashBankCardVisibility;
            set { _cashBankCardVisibility = value; onPropertyChanged(nameof(CashBankCardVisibility)); }
        }
        private Visibility _receiptsSectionVisibility = Visibility.Visible;
        public Visibility ReceiptsSectionVisibility
        {
            get => _receiptsSectionVisibility;
            set { _receiptsSectionVisibility = value; onPropertyChanged(nameof(ReceiptsSectionVisibility)); }
        }
        private Visibility _paymentsSectionVisibility = Visibility.Visible;
        public Visibility PaymentsSectionVisibility
        {
            get => _paymentsSectionVisibility;
            set { _paymentsSectionVisibility = value; onPropertyChanged(nameof(PaymentsSectionVisibility)); }
        }
        private Visibility _receivablesSectionVisibility = Visibility.Visible;
        public Visibility ReceivablesSectionVisibility
        {
            get => _receivablesSectionVisibility;
            set { _receivablesSectionVisibility = value; onPropertyChanged(nameof(ReceivablesSectionVisibility)); }
        }
        private Visibility _payablesSectionVisibility = Visibility.Visible;
        public Visibility PayablesSectionVisibility
        {
            get => _payablesSectionVisibility;
            set { _payablesSectionVisibility = value; onPropertyChanged(nameof(PayablesSectionVisibility)); }
        }
        /// <summary>
        /// Group containers such as this one start Collapsed. setTileVisibility derives them from
        /// the member tiles they contain.
        /// </summary>
        private Visibility _pendingSalesTileVisibility = Visibility.Collapsed;
        public Visibility PendingSalesTileVisibility
        {
            get => _pendingSalesTileVisibility;
            set { _pendingSalesTileVisibility = value; onPropertyChanged(nameof(PendingSalesTileVisibility)); }
        }
        private Visibility _salesOrdersVisibility = Visibility.Visible;
        public Visibility SalesOrdersVisibility
        {
            get => _salesOrdersVisibility;
            set { _salesOrdersVisibility = value; onPropertyChanged(nameof(SalesOrdersVisibility)); }
        }

        private Visibility _deliveryChallansVisibility = Visibility.Visible;
        public Visibility DeliveryChallansVisibility
        {
            get => _deliveryChallansVisibility;
            set { _deliveryChallansVisibility = value; onPropertyChanged(nameof(DeliveryChallansVisibility)); }
        }
        private Visibility _financialsHeaderVisibility = Visibility.Visible;
        public Visibility FinancialsHeaderVisibility
        {
            get => _financialsHeaderVisibility;
            set { _financialsHeaderVisibility = value; onPropertyChanged(nameof(FinancialsHeaderVisibility)); }
        }
        private Visibility _stockTileVisibility = Visibility.Visible;
        public Visibility StockTileVisibility
        {
            get => _stockTileVisibility;
            set { _stockTileVisibility = value; onPropertyChanged(nameof(StockTileVisibility)); }
        }
        private Visibility _stockAgeingVisibility = Visibility.Visible;
        public Visibility StockAgeingVisibility
        {
            get => _stockAgeingVisibility;
            set { _stockAgeingVisibility = value; onPropertyChanged(nameof(StockAgeingVisibility)); }
        }
        private Visibility _stockUnmovedVisibility = Visibility.Visible;
        public Visibility StockUnmovedVisibility
        {
            get => _stockUnmovedVisibility;
            set { _stockUnmovedVisibility = value; onPropertyChanged(nameof(StockUnmovedVisibility)); }
        }
        private Visibility _pendingPurchasesTileVisibility = Visibility.Collapsed;
        public Visibility PendingPurchasesTileVisibility
        {
            get => _pendingPurchasesTileVisibility;
            set { _pendingPurchasesTileVisibility = value; onPropertyChanged(nameof(PendingPurchasesTileVisibility)); }
        }
        private Visibility _purchaseOrdersVisibility = Visibility.Visible;
        public Visibility PurchaseOrdersVisibility
        {
            get => _purchaseOrdersVisibility;
            set { _purchaseOrdersVisibility = value; onPropertyChanged(nameof(PurchaseOrdersVisibility)); }
        }
        private Visibility _purchaseChallansVisibility = Visibility.Visible;
        public Visibility PurchaseChallansVisibility
        {
            get => _purchaseChallansVisibility;
            set { _purchaseChallansVisibility = value; onPropertyChanged(nameof(PurchaseChallansVisibility)); }
        }
        private Visibility _pendingOrdersCardVisibility = Visibility.Collapsed;
        public Visibility PendingOrdersCardVisibility
        {
            get => _pendingOrdersCardVisibility;
            set { _pendingOrdersCardVisibility = value; onPropertyChanged(nameof(PendingOrdersCardVisibility)); }
        }
        private Visibility _pendingChallansCardVisibility = Visibility.Collapsed;
        public Visibility PendingChallansCardVisibility
        {
            get => _pendingChallansCardVisibility;
            set { _pendingChallansCardVisibility = value; onPropertyChanged(nameof(PendingChallansCardVisibility)); }
        }
        private Visibility _pendingSectionVisibility = Visibility.Collapsed;
        public Visibility PendingSectionVisibility
        {
            get => _pendingSectionVisibility;
            set { _pendingSectionVisibility = value; onPropertyChanged(nameof(PendingSectionVisibility)); }
        }
        private Visibility _ewayEinvoiceTileVisibility = Visibility.Collapsed;
        public Visibility EwayEinvoiceTileVisibility
        {
            get => _ewayEinvoiceTileVisibility;
            set { _ewayEinvoiceTileVisibility = value; onPropertyChanged(nameof(EwayEinvoiceTileVisibility)); }
        }

        private Visibility _ewayBillVisibility = Visibility.Visible;
        public Visibility EwayBillVisibility
        {
            get => _ewayBillVisibility;
            set { _ewayBillVisibility = value; onPropertyChanged(nameof(EwayBillVisibility)); }
        }

        private Visibility _eInvoicesVisibility = Visibility.Visible;
        public Visibility EInvoicesVisibility
        {
            get => _eInvoicesVisibility;
            set { _eInvoicesVisibility = value; onPropertyChanged(nameof(EInvoicesVisibility)); }
        }
        private Visibility _overdueAlertVisibility = Visibility.Collapsed;
        public Visibility OverdueAlertVisibility
        {
            get => _overdueAlertVisibility;
            set { _overdueAlertVisibility = value; onPropertyChanged(nameof(OverdueAlertVisibility)); }
        }
        private Visibility _overdueReceivablesVisibility = Visibility.Visible;
        public Visibility OverdueReceivablesVisibility
        {
            get => _overdueReceivablesVisibility;
            set { _overdueReceivablesVisibility = value; onPropertyChanged(nameof(OverdueReceivablesVisibility)); }
        }
        private Visibility _overduePayablesVisibility = Visibility.Visible;
        public Visibility OverduePayablesVisibility
        {
            get => _overduePayablesVisibility;
            set { _overduePayablesVisibility = value; onPropertyChanged(nameof(OverduePayablesVisibility)); }
        }
        private Visibility _lowStockAlertVisibility = Visibility.Visible;
        public Visibility LowStockAlertVisibility
        {
            get => _lowStockAlertVisibility;
            set { _lowStockAlertVisibility = value; onPropertyChanged(nameof(LowStockAlertVisibility)); }
        }
        private Visibility _supportCardVisibility = Visibility.Visible;
        public Visibility SupportCardVisibility
        {
            get => _supportCardVisibility;
            set { _supportCardVisibility = value; onPropertyChanged(nameof(SupportCardVisibility)); }
        }
        // --- Click Commands ---
        public ICommand ViewSalesReportCommand { get; private set; }
        public ICommand ViewPurchasesReportCommand { get; private set; }
        public ICommand ViewCashCommand { get; private set; }
        public ICommand ViewBankCommand { get; private set; }
        /// <summary>
        /// Despite the names, the two "Alert" commands run the same overdue handlers as
        /// ViewOverdueReceivablesCommand and ViewOverduePayablesCommand (see initClickCommands).
        /// </summary>
        public ICommand ViewReceivablesAlertCommand { get; private set; }
        public ICommand ViewPayablesAlertCommand { get; private set; }
        public ICommand PhoneSupportCommand { get; private set; }
        public ICommand EmailSupportCommand { get; private set; }

        public ICommand ViewReceiptsCommand { get; private set; }
        public ICommand ViewPaymentsCommand { get; private set; }
        public ICommand ViewReceivablesCommand { get; private set; }
        public ICommand ViewPayablesCommand { get; private set; }
        public ICommand ViewSalesOrdersCommand { get; private set; }
        public ICommand ViewDeliveryChallansCommand { get; private set; }
        public ICommand ViewStockAgeingCommand { get; private set; }
        public ICommand ViewStockUnmovedCommand { get; private set; }
        public ICommand ViewPurchaseOrdersCommand { get; private set; }
        public ICommand ViewPurchaseChallansCommand { get; private set; }
        public ICommand ViewEwayBillCommand { get; private set; }
        public ICommand ViewEInvoicesCommand { get; private set; }
        public ICommand ViewLowStockCommand { get; private set; }        // "View all" → low-stock data
        public ICommand ViewOverdueReceivablesCommand { get; private set; } // "View all" → overdue receivables
        public ICommand ViewOverduePayablesCommand { get; private set; }     // "View all" → overdue payables

        /// <summary>
        /// onViewUnloaded reads this under _refresherSubLock and clears it after detaching
        /// onRefresherRefreshed from DashboardRefresherClient.Refreshed.
        /// </summary>
        private bool _refresherSubscribed;
        /// <summary>
        /// Holds the most recently started load thread; startBackgroundThread overwrites it on
        /// every load.
        /// </summary>
        private System.Threading.Thread _currentDashThread;

        /// <summary>
        /// The order of steps matters. Commands and the theme subscription come first, then the
        /// date range, tile visibility and voucher series group. setDashBoardValues copies the
        /// dates and group code, and the worker reads visibility as it runs, so all three must be
        /// set before the load starts.
        /// </summary>
        public FrmDashboard2ViewModel()
        {
            // This instance serves UI-thread calls such as getOldestTran3Date and
            // releaseInMemoryStore. Background loads create and dispose their own DashboardService
            // per thread.
            dashboardService = new DashboardService();
            // onViewLoaded subscribes again but removes the handler first, so only one handler
            // stays attached.
            ThemeManager.ThemeChanged += onThemeChanged;
            refreshAmountColors();
            initClickCommands();
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Financial Overview",
                    UsedForListing = false,

                    // Drop Menu Sources
                    StarSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/star-empty.png"),

                    BackCommandSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/arrow-left.png"),

                    SettingSource = ImageLoader.LoadImage(
                        "Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backExecute),
                }
            };
            // Resolve the date filter based on FY window: the current month when today
            // falls inside the current FY, otherwise the whole current FY.
            if (isTodayInCurFy())
            {
                // Today is inside the FY, so the range is month-to-date. Today is passed as both
                // from and to, but the ThisMonth branch of applyDashboardDates ignores them.
                _currentDateFilterKey = DateFilterKey.ThisMonth;
                applyDashboardDates(DateFilterKey.ThisMonth, DateTime.Today, DateTime.Today);
                IsNonCurrentFy = false;
            }
            else
            {
                // Today is before the FY's April 1 or after its March 31. The whole FY starting in
                // GlobalVars.curFy is shown instead, and the label is changed to match.
                _currentDateFilterKey = DateFilterKey.CurrentFinancialYear;
                applyDashboardDates(DateFilterKey.CurrentFinancialYear, DateTime.Today, DateTime.Today);
                DateFilterLabel = "Current FY";
                IsNonCurrentFy = true;
            }
            setTileVisibility();   // must be before setDashBoardValues() — fetches check visibility at call time
            // Must run before the load so that vchSeriesGrpCode holds its value when
            // setDashBoardValues copies it.
            setVchSeriesGrpCode();
            // Marks the view not ready. The load's completion callback posts true once both fetch
            // phases have run.
            IsDashboardReady = false;
            setDashBoardValues();
        }
        /// <summary>
        /// Entry point for the filter bar. It records the key, recomputes all four dates and starts
        /// a new load, which cancels any load still running. Tile visibility and the voucher series
        /// group are not re-evaluated here.
        /// </summary>
        public void onDateRangeApplied(DateTime from, DateTime to, DateFilterKey filterKey)
        {
            _currentDateFilterKey = filterKey;
            applyDashboardDates(filterKey, from, to);
            setDashBoardValues();
        }

        // Sets the four dashboard filter dates (currStartDate/currEndDate/
        // pastStartDate/pastEndDate) for the given DateFilterKey anchored at "today".
        // The past range is the comparison period used for trend percentages.
        private void applyDashboardDates(DateFilterKey key, DateTime from, DateTime to)
        {
            // Every fixed key anchors on DateTime.Today. The from and to arguments are read only
            // by the default branch.
            DateTime today = DateTime.Today;

            DateTime currStart, currEnd, pastStart, pastEnd;
            switch (key)
            {
                // The FY runs from April 1 of GlobalVars.curFy to March 31 of the following year.
                // The comparison is the whole previous FY: curFy N gives April 1 N to March 31
                // N+1, against April 1 N-1 to March 31 N.
                case DateFilterKey.CurrentFinancialYear:
                    currStart = new DateTime(GlobalVars.curFy,     4, 1);
                    currEnd   = new DateTime(GlobalVars.curFy + 1, 3, 31);
                    pastStart = new DateTime(GlobalVars.curFy - 1, 4, 1);
                    pastEnd   = new DateTime(GlobalVars.curFy,     3, 31);
                    break;

                // A single day on each side: yesterday is compared with the day before it.
                case DateFilterKey.Yesterday:
                    currStart = today.AddDays(-1);
                    currEnd   = today.AddDays(-1);
                    pastStart = today.AddDays(-2);
                    pastEnd   = today.AddDays(-2);
                    break;

                // The current span runs from today minus 7 through today, eight days counted
                // inclusively. The comparison runs from today minus 14 to today minus 7, so both
                // spans contain the day seven days back.
                case DateFilterKey.Last7Days:
                    currStart = today.AddDays(-7);
                    currEnd   = today;
                    pastStart = today.AddDays(-14);
                    pastEnd   = today.AddDays(-7);
                    break;

                // Same pattern with 30 days: today minus 30 through today, against today minus 60
                // through today minus 30.
                case DateFilterKey.Last30Days:
                    currStart = today.AddDays(-30);
                    currEnd   = today;
                    pastStart = today.AddDays(-60);
                    pastEnd   = today.AddDays(-30);
                    break;

                case DateFilterKey.ThisMonth:
                    // Month-to-date, compared with the same span of the previous month.
                    currStart = new DateTime(today.Year, today.Month, 1);
                    currEnd   = today;
                    pastStart = currStart.AddMonths(-1);
                    // Clamp to the last day of the prior month when it is shorter.
                    pastEnd   = pastStart.AddDays((currEnd - currStart).Days);
                    DateTime lastDayOfPastMonth = new DateTime(pastStart.Year, pastStart.Month,
                                                               DateTime.DaysInMonth(pastStart.Year, pastStart.Month));
                    // Worked case: on day 31 of a month that follows a 30-day month, currEnd minus
                    // currStart is 30 days. pastStart.AddDays(30) then lands on day 1 of the
                    // current month, and this clamp pulls it back to day 30 of the previous month.
                    // AddMonths(-1) on a day-1 date always stays on day 1.
                    if (pastEnd > lastDayOfPastMonth) pastEnd = lastDayOfPastMonth;
                    break;

                case DateFilterKey.ThisQuarter:
                    // Quarter-to-date, compared with the same span of the previous quarter.
                    // Quarters are anchored to April 1 via quarterStartFromDate.
                    currStart = quarterStartFromDate(today);
                    currEnd   = today;
                    // AddMonths(-3) on a quarter start stays on day 1, so pastStart is the first
                    // day of the previous quarter. That includes stepping from January 1 back to
                    // October 1 of the prior year.
                    pastStart = currStart.AddMonths(-3);
                    pastEnd   = pastStart.AddDays((currEnd - currStart).Days);
                    // Clamp against the end of the prior quarter, whose length varies.
                    DateTime lastDayOfPastQuarter = pastStart.AddMonths(3).AddDays(-1);
                    // Forty-five days into a quarter, pastEnd is pastStart plus 45 days, well
                    // inside the prior quarter. The clamp applies only near the end of a quarter
                    // that is longer than the one before it.
                    if (pastEnd > lastDayOfPastQuarter) pastEnd = lastDayOfPastQuarter;
                    break;

                // Today is compared with yesterday, one day each.
                case DateFilterKey.Today:
                    currStart = today;
                    currEnd   = today;
                    pastStart = today.AddDays(-1);
                    pastEnd   = today.AddDays(-1);
                    break;

                default:
                    // Custom range: the comparison window is the same-length period
                    // immediately preceding it.
                    currStart = from;
                    currEnd   = to;
                    // Example: from day 1 to day 10 gives daysInRange 9. pastEnd is the day before
                    // from, and pastStart is nine days before that, so each side covers ten
                    // inclusive days. Keys without their own case, such as ThisWeek and LastWeek,
                    // also fall into this branch and rely on the from and to the caller passes.
                    int daysInRange = (currEnd - currStart).Days;
                    pastEnd   = currStart.AddDays(-1);
                    pastStart = pastEnd.AddDays(-daysInRange);
                    break;
            }

            // The fields are assigned only after all four values are computed, so the four are
            // written together from one switch branch.
            currStartDate = currStart;
            currEndDate   = currEnd;
            pastStartDate = pastStart;
            pastEndDate   = pastEnd;
        }

        // Returns the start of the quarter in which date d falls.
        // Indian financial year quarters: Q1 = Apr–Jun, Q2 = Jul–Sep, Q3 = Oct–Dec, Q4 = Jan–Mar.
        private static DateTime quarterStartFromDate(DateTime d)
        {
            // January to March returns January 1 of d's own year, because those months close the
            // FY that began the previous April. For example, any February date maps to January 1
            // of that year.
            int month = d.Month;
            if (month >= 4  && month <= 6)  return new DateTime(d.Year, 4, 1);   // Q1
            if (month >= 7  && month <= 9)  return new DateTime(d.Year, 7, 1);   // Q2
            if (month >= 10 && month <= 12) return new DateTime(d.Year, 10, 1);  // Q3
            return new DateTime(d.Year, 1, 1);                                    // Q4 (Jan–Mar)
        }

        /// <summary>
        /// Returns March 31 of the year after curFy, the last day of the FY that starts on April 1
        /// of curFy.
        /// </summary>
        private DateTime getLastDateOfCurFy(int curFy)
        {
            return new DateTime(curFy + 1, 3, 31);
        }
        private bool isTodayInCurFy()
        {
            DateTime fyStart = new DateTime(GlobalVars.curFy, 4, 1);
            DateTime fyEnd = getLastDateOfCurFy(GlobalVars.curFy);
            // Both bounds are inclusive, so April 1 and March 31 themselves count as inside the
            // FY.
            return DateTime.Today >= fyStart && DateTime.Today <= fyEnd;
        }

        /// <summary>
        /// isNodeEnabled returns a delegate that is invoked at once. The &amp;&amp; skips the
        /// child-node lookup when the parent node is disabled.
        /// </summary>
        private bool canShowTile(string nodeCode)
        {
            // A tile is shown only when both the menu node and its "-01" child node are enabled.
            return MenuPolicy.isNodeEnabled(nodeCode).Invoke()
                && MenuPolicy.isNodeEnabled(nodeCode + "-01").Invoke();
        }

        /// <summary>
        /// Individual tiles are set first, from menu nodes through canShowTile or from company
        /// feature flags. Group containers are then derived from them, so each derived assignment
        /// must stay below the ones it reads. For example, with OrderProcessing on and
        /// EnableChallan off, the pending sales, pending purchases, pending orders and pending
        /// section groups become Visible, while PendingChallansCardVisibility stays Collapsed.
        /// </summary>
        private void setTileVisibility()
        {
            SalesCardVisibility          = canShowTile("M09-02-05") ? Visibility.Visible : Visibility.Collapsed;
            PurchasesCardVisibility      = canShowTile("M09-02-06") ? Visibility.Visible : Visibility.Collapsed;
            CashBankCardVisibility       = canShowTile("M09-02-04") ? Visibility.Visible : Visibility.Collapsed;
            ReceiptsSectionVisibility    = canShowTile("M09-02-10") ? Visibility.Visible : Visibility.Collapsed;
            PaymentsSectionVisibility    = canShowTile("M09-02-09") ? Visibility.Visible : Visibility.Collapsed;
            ReceivablesSectionVisibility = canShowTile("M09-03-02") ? Visibility.Visible : Visibility.Collapsed;
            PayablesSectionVisibility    = canShowTile("M09-03-09") ? Visibility.Visible : Visibility.Collapsed;
            // Feature-flag gated: only show when Order Processing is enabled
            SalesOrdersVisibility    = CompSettings.OrderProcessing
                                           ? Visibility.Visible : Visibility.Collapsed;
            // Show only when Challan module is on
            DeliveryChallansVisibility = CompSettings.EnableChallan
                                           ? Visibility.Visible : Visibility.Collapsed;

            PurchaseOrdersVisibility = CompSettings.OrderProcessing
                                           ? Visibility.Visible : Visibility.Collapsed;
            PurchaseChallansVisibility = CompSettings.EnableChallan
                                           ? Visibility.Visible : Visibility.Collapsed;

            EwayBillVisibility = CompSettings.EWayBillReqd
                                           ? Visibility.Visible : Visibility.Collapsed;
            EInvoicesVisibility = CompSettings.EInvoiceReq
                                           ? Visibility.Visible : Visibility.Collapsed;
            StockAgeingVisibility    = canShowTile("M09-08-06") ? Visibility.Visible : Visibility.Collapsed;
            StockUnmovedVisibility   = canShowTile("M09-08-05") ? Visibility.Visible : Visibility.Collapsed;
            LowStockAlertVisibility  = canShowTile("M09-08-04") ? Visibility.Visible : Visibility.Collapsed;

            // The overdue rows depend only on BillByBill. The block around them
            // (OverdueAlertVisibility below) also needs the receivables or payables section to be
            // visible.
            OverdueReceivablesVisibility = CompSettings.BillByBill ? Visibility.Visible : Visibility.Collapsed;
            OverduePayablesVisibility = CompSettings.BillByBill ? Visibility.Visible : Visibility.Collapsed;
            // The support card is shown without any condition.
            SupportCardVisibility    = Visibility.Visible;
            PendingSalesTileVisibility    = (SalesOrdersVisibility == Visibility.Visible || DeliveryChallansVisibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            PendingPurchasesTileVisibility    = (PurchaseOrdersVisibility == Visibility.Visible || PurchaseChallansVisibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            EwayEinvoiceTileVisibility    = (EwayBillVisibility == Visibility.Visible || EInvoicesVisibility == Visibility.Visible) ? Visibility.Visible : Visibility.Collapsed;
            PendingOrdersCardVisibility = (SalesOrdersVisibility == Visibility.Visible || PurchaseOrdersVisibility == Visibility.Visible)
                                    ? Visibility.Visible : Visibility.Collapsed;
            PendingChallansCardVisibility = (DeliveryChallansVisibility == Visibility.Visible || PurchaseChallansVisibility == Visibility.Visible)
                                      ? Visibility.Visible : Visibility.Collapsed;
            PendingSectionVisibility = (PendingOrdersCardVisibility == Visibility.Visible
                         || PendingChallansCardVisibility == Visibility.Visible
                         || EwayEinvoiceTileVisibility == Visibility.Visible)
                                ? Visibility.Visible : Visibility.Collapsed;
            OverdueAlertVisibility = CompSettings.BillByBill
                                  && (ReceivablesSectionVisibility == Visibility.Visible
                                   || PayablesSectionVisibility    == Visibility.Visible)
                                    ? Visibility.Visible : Visibility.Collapsed;
            // The financials header collapses only when all seven financial tiles listed here are
            // hidden.
            bool anyFinancialVisible =
                SalesCardVisibility       == Visibility.Visible
             || PurchasesCardVisibility   == Visibility.Visible
             || CashBankCardVisibility    == Visibility.Visible
             || ReceiptsSectionVisibility == Visibility.Visible
             || PaymentsSectionVisibility == Visibility.Visible
             || ReceivablesSectionVisibility == Visibility.Visible
             || PayablesSectionVisibility == Visibility.Visible;
            FinancialsHeaderVisibility = anyFinancialVisible ? Visibility.Visible : Visibility.Collapsed;
            // The stock header shows when any of ageing, unmoved or low stock is visible.
            bool anyStockVisible = StockAgeingVisibility == Visibility.Visible || StockUnmovedVisibility == Visibility.Visible || LowStockAlertVisibility == Visibility.Visible;
            StockTileVisibility        = anyStockVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Every command wraps a private handler in a RelayCommand. Names and targets differ in two
        /// pairs: ViewReceivablesCommand and ViewPayablesCommand run viewReceivablesAlert and
        /// viewPayablesAlert, which open the pending-bills or amount reports.
        /// ViewReceivablesAlertCommand and ViewPayablesAlertCommand run the overdue handlers, the
        /// same ones as ViewOverdueReceivablesCommand and ViewOverduePayablesCommand.
        /// </summary>
        private void initClickCommands()
        {
            ViewSalesReportCommand       = new RelayCommand(viewSalesReport);
            ViewPurchasesReportCommand   = new RelayCommand(viewPurchasesReport);
            ViewCashCommand              = new RelayCommand(viewCash);
            ViewBankCommand              = new RelayCommand(viewBank);
            ViewReceiptsCommand          = new RelayCommand(viewReceipts);
            ViewPaymentsCommand          = new RelayCommand(viewPayments);
            ViewReceivablesCommand       = new RelayCommand(viewReceivablesAlert);
            ViewPayablesCommand          = new RelayCommand(viewPayablesAlert);
            ViewSalesOrdersCommand       = new RelayCommand(viewSalesOrders);
            ViewDeliveryChallansCommand  = new RelayCommand(viewDeliveryChallans);
            ViewStockAgeingCommand       = new RelayCommand(viewStockAgeing);
            ViewStockUnmovedCommand      = new RelayCommand(viewStockUnmoved);
            ViewPurchaseOrdersCommand    = new RelayCommand(viewPurchaseOrders);
            ViewPurchaseChallansCommand  = new RelayCommand(viewPurchaseChallans);
            ViewEwayBillCommand          = new RelayCommand(viewEwayBill);
            ViewEInvoicesCommand         = new RelayCommand(viewEInvoices);
            ViewReceivablesAlertCommand  = new RelayCommand(viewOverdueReceivables);
            ViewPayablesAlertCommand     = new RelayCommand(viewOverduePayables);
            ViewOverdueReceivablesCommand = new RelayCommand(viewOverdueReceivables);
            ViewOverduePayablesCommand    = new RelayCommand(viewOverduePayables);
            ViewLowStockCommand           = new RelayCommand(viewLowStock);
            PhoneSupportCommand          = new RelayCommand(callPhoneSupport);
            EmailSupportCommand          = new RelayCommand(sendEmailSupport);
        }

        // Save the dashboard's current date range to the Vch_Listing shared-state slot, then
        // navigate to the voucher list for the given voucher type, so the list opens on
        // the same period the user selected on the dashboard.
        private void navigateToVchListing(int vchType)
        {
            // The filter is saved before the Vch_Listing view object is constructed, so it is
            // already stored when the new view is created.
            Presentation.ViewModels.Vch_ListingViewModel.SaveDateFilter(
                currStartDate,
                currEndDate,
                DateFilterLabel,
                _currentDateFilterKey);
            NavigationService.Instance.NavigateTo(
                new Views.Vch_Listing(vchType, false));
        }

        // Report launchers save the current dashboard period key first, so the launched
        // report's date-filter bar shows the period the user picked here.
        private void viewReceipts()  { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_ACC_REGISTER_PYMT_RCPT, createRepoptions(RepIDs.RID_ACC_REGISTER_PYMT_RCPT, vchType: VoucherConstants.RECEIPT)); }
        /// <summary>
        /// Receipts and payments share one report ID. The vchType argument picks the receipt or
        /// payment branch of createRepoptions, and with it the registry menu code and the caption.
        /// </summary>
        private void viewPayments()  { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_ACC_REGISTER_PYMT_RCPT, createRepoptions(RepIDs.RID_ACC_REGISTER_PYMT_RCPT, vchType: VoucherConstants.PAYMENT)); }
        private void viewSalesOrders() { }
        private void viewDeliveryChallans() { }
        /// <summary>
        /// Stock launches pass no OptionsDTO, so createRepoptions builds their options from the
        /// current range alone.
        /// </summary>
        private void viewStockAgeing() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_STOCK_AGEING_SUM, createRepoptions(RepIDs.RID_STOCK_AGEING_SUM)); }
        private void viewStockUnmoved() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_ITEM_UNMOVEDSUM, createRepoptions(RepIDs.RID_ITEM_UNMOVEDSUM)); }
        private void viewPurchaseOrders() { }
        private void viewPurchaseChallans() { }
        /// <summary>
        /// The GST audit launches use the fixed option sets built in createRepoptions; only their
        /// start and end dates follow the dashboard range.
        /// </summary>
        private void viewEwayBill() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_GST_EWAY_BILL_AUDIT_DET, createRepoptions(RepIDs.RID_GST_EWAY_BILL_AUDIT_DET)); }
        private void viewEInvoices() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_GST_EINVOICE_AUDIT_DET, createRepoptions(RepIDs.RID_GST_EINVOICE_AUDIT_DET)); }
        private void viewLowStock() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_MINIMUM_LEVEL, createRepoptions(RepIDs.RID_MINIMUM_LEVEL)); }
        /// <summary>
        /// Passes the amount, 20 and CompSettings.CurDecimal to CommonFnc.FormatNum, trims the
        /// surrounding spaces and puts the rupee sign and a space in front. Every amount tile goes
        /// through this one format.
        /// </summary>
        private string fmtAmt(double amount)
        {
            return "₹ " + CommonFnc.FormatNum(amount, 20, CompSettings.CurDecimal, true, false).Trim();
        }

        /// <summary>
        /// Maps the active key to a suffix for trend text. Yesterday, Custom and any unlisted key
        /// give an empty suffix, and callers then show the trend without a label. "vs last week"
        /// and "vs last month" are each shared by two keys.
        /// </summary>
        private string getTrendVsLabel()
        {
            switch (_currentDateFilterKey)
            {
                case DateFilterKey.Last7Days: return "vs last 7 days";
                case DateFilterKey.ThisWeek:
                case DateFilterKey.LastWeek: return "vs last week";
                case DateFilterKey.ThisMonth:
                case DateFilterKey.Last30Days: return "vs last month";
                case DateFilterKey.CurrentFinancialYear: return "vs last year";
                case DateFilterKey.ThisQuarter: return "vs last quarter";
                case DateFilterKey.Today: return "vs yesterday";
                case DateFilterKey.Custom: return "";
                default: return "";
            }
        }

        /// <summary>
        /// Cancels the previous load before creating the new token source, so that load's pending
        /// uiUpdate calls see cancellation and are dropped. The tiles are then blanked on the
        /// calling thread.
        /// </summary>
        private void setDashBoardValues()
        {
            _dashboardLoadCts?.Cancel();
            _dashboardLoadCts = new CancellationTokenSource();
            var ct = _dashboardLoadCts.Token;
            clearAllTileValues();

            // The worker closure reads these locals instead of the fields, which
            // onDateRangeApplied may overwrite while the worker runs.
            DateTime cStart = currStartDate, cEnd = currEndDate, pStart = pastStartDate, pEnd = pastEndDate;
            int vchGrp = vchSeriesGrpCode;

            ClientLog.Info($"setDashBoardValues: curr=[{cStart:d}-{cEnd:d}] past=[{pStart:d}-{pEnd:d}] vch={vchGrp}");

            IsRefreshing = true;
            // The label and BillByBill are resolved here on the calling thread and passed in, so
            // the worker does not read them itself.
            string trendLabel = getTrendVsLabel();
            bool billByBill = CompSettings.BillByBill;

            // One thread runs both phases in sequence: financial cards first, then stock and
            // pending counts. Each phase checks the token between queries.
            startBackgroundThread("DashThread1", ct, (svc) =>
            {
                fetchFinancialCards(svc, ct, cStart, cEnd, pStart, pEnd, trendLabel, billByBill);
                // Skips the second phase once a newer load or onViewUnloaded has cancelled this
                // one.
                if (ct.IsCancellationRequested) return;
                fetchStockAndActionCenter(svc, ct, cStart, cEnd);
                // Completion posts IsRefreshing false and IsDashboardReady true through the
                // dispatcher. The finally block in startBackgroundThread also posts IsRefreshing
                // false while this load is still current.
                _isDataLoading = false;
                System.Windows.Application.Current?.Dispatcher?.BeginInvoke(new System.Action(() =>
                {
                    IsRefreshing = false;
                    IsDashboardReady = true;
                }), System.Windows.Threading.DispatcherPriority.Normal);
            });
        }

        // View unloaded (user navigated away) → cancel any in-flight compute so we don't
        // burn CPU/locks for a dead view, and disconnect events tied to this view.
        public void onViewUnloaded()
        {
            // Each step has its own try, so one failure does not stop the rest. Cancelling the
            // token makes a running worker stop at its next check and drops its queued UI updates.
            try { _dashboardLoadCts?.Cancel(); } catch { }
            try { ThemeManager.ThemeChanged -= onThemeChanged; } catch { }

            // Double-checked pattern: the unlocked read skips the lock when nothing is subscribed.
            // The re-check under the lock keeps two callers from both detaching the handler.
            if (_refresherSubscribed)
            {
                lock (_refresherSubLock)
                {
                    if (_refresherSubscribed)
                    {
                        try { DashboardRefresherClient.Refreshed -= onRefresherRefreshed; } catch { }

                        _refresherSubscribed = false;
                    }
                }
            }
            // Releases data held by the UI-thread DashboardService. Worker services are disposed
            // by their own threads in startBackgroundThread.
            try { dashboardService?.releaseInMemoryStore(); } catch { }
        }

        // Reset every tile amount + trend to "" so a refreshed view doesn't flash
        // stale values from the previous period.
        private void clearAllTileValues()
        {
            // Values are set to an empty string rather than a Loading frame, so isLoading is false
            // for them and the loading animation leaves them alone. Brushes and visibility keep
            // their current values.
            string empty = "";
            // Cards
            SalesAmount    = empty;
            SalesChange    = empty;
            PurchasesAmount = empty;
            PurchasesChange = empty;
            // Balance-sheet
            CashBankTotal  = empty;
            CashAmount     = empty;
            BankAmount     = empty;
            // Cash-Flow
            ReceiptsAmount = empty;
            PaymentsAmount = empty;
            ReceivablesAmount = empty;
            PayablesAmount = empty;
            // Alerts (overdue)
            AlertReceivablesAmount = empty;
            AlertPayablesAmount    = empty;
            // Stock Health
            StockAgeing    = empty;
            StockUnmoved   = empty;
            LowStockAlertText = empty;
            // Operations Count
            SalesOrdersCount   = empty;
            PurchaseOrdersCount = empty;
            DeliveryChallansCount   = empty;
            PurchaseChallansCount   = empty;
            EWayBillCount  = empty;
            EInvoicesCount = empty;
        }

        /// <summary>
        /// Lock object guarding _refresherSubscribed in onViewUnloaded.
        /// </summary>
        private readonly object _refresherSubLock = new object();

        private void ensureRefresherSubscribed()
        {
        }

        private void onRefresherRefreshed(DateTime cStart, DateTime cEnd, int vchGrp)
        {
        }

        // Try to load metrics from the dashboard cache. Returns true if the cache had data
        // for the range; the tiles are then filled on the UI thread.
        private bool tryLoadFromCache(DateTime cStart, DateTime cEnd, int vchGrp)
        {
            // Resolving the repository, fetching and queuing the population all happen inside the
            // try. Any exception is logged and the method returns false, the same result as a
            // cache miss.
            var sw = Stopwatch.StartNew();
            try
            {
                var cache = ServiceRegistry.Resolve<IDashboardCacheRepository>();
                if (cache == null)
                {
                    ClientLog.Warn("tryLoadFromCache: IDashboardCacheRepository not registered.");
                    return false;
                }
                // The lookup key is the current range and the voucher series group only. The past
                // range plays no part, so trend figures come from values already stored in the
                // rows.
                var rows = cache.GetRows(cStart, cEnd, vchGrp);
                sw.Stop();
                ClientLog.Info($"tryLoadFromCache: rows={rows?.Count ?? 0} ({sw.ElapsedMilliseconds}ms)");
                // A null list and an empty list both count as a miss.
                if (rows == null || rows.Count == 0) return false;

                string trendLabel = getTrendVsLabel();
                bool billByBill = CompSettings.BillByBill;
                // Population goes through uiUpdate, so it runs only while a load token source
                // exists and is not cancelled. The method returns true even when uiUpdate drops
                // the action.
                uiUpdate(() =>
                {
                    populateFromCacheRows(rows, trendLabel, billByBill);
                });
                return true;
            }
            catch (Exception e) { ClientLog.Error("tryLoadFromCache: " + e); return false; }
        }

        // Apply cached aggregate values to all dashboard tiles.
        private void populateFromCacheRows(
            List<Controller.DTOs.DashboardCacheRowDTO> rows,
            string trendLabel, bool billByBill)
        {
            // Each row is matched by MetricName. Unknown names are ignored, and a repeated name
            // overwrites the earlier value. Cash and bank are collected during the loop so that
            // the total can be written once after it.
            double cashAmt = 0, bankAmt = 0;
            bool   anyCashBank = false;
            int? maxAgeingItemsCache = null, maxAgeingDaysCache = null;

            foreach (var row in rows)
            {
                switch (row.MetricName)
                {
                    case "total_sales":
                        SalesAmount      = fmtAmt(row.Value);
                        SalesAmountColor = amtBrush(nameof(SalesAmountColor), row.Value);
                        SalesChange      = formatTrend(row.TrendPercentage, trendLabel);
                        break;
                    case "total_purchase":
                        PurchasesAmount      = fmtAmt(row.Value);
                        PurchasesAmountColor = amtBrush(nameof(PurchasesAmountColor), row.Value);
                        PurchasesChange      = formatTrend(row.TrendPercentage, trendLabel);
                        break;
                    case "total_receipts":
                        ReceiptsAmount      = fmtAmt(row.Value);
                        ReceiptsAmountColor = amtBrush(nameof(ReceiptsAmountColor), row.Value);
                        break;
                    case "total_payments":
                        PaymentsAmount      = fmtAmt(row.Value);
                        PaymentsAmountColor = amtBrush(nameof(PaymentsAmountColor), row.Value);
                        break;
                    case "total_receivables":
                        ReceivablesAmount      = fmtAmt(row.Value);
                        ReceivablesAmountColor = amtBrush(nameof(ReceivablesAmountColor), row.Value);
                        break;
                    case "total_payables":
                        PayablesAmount      = fmtAmt(row.Value);
                        PayablesAmountColor = amtBrush(nameof(PayablesAmountColor), row.Value);
                        break;
                    case "cash_balance":
                        cashAmt = row.Value; anyCashBank = true;
                        CashAmount      = fmtAmt(row.Value);
                        CashAmountColor = amtBrush(nameof(CashAmountColor), row.Value);
                        break;
                    case "bank_balance":
                        bankAmt = row.Value; anyCashBank = true;
                        BankAmount      = fmtAmt(row.Value);
                        BankAmountColor = amtBrush(nameof(BankAmountColor), row.Value);
                        break;
                    case "overdue_receivables":
                        // For companies without bill-by-bill, overdue rows are skipped and the
                        // alert amounts keep their current text.
                        if (!billByBill) break;
                        AlertReceivablesAmount      = fmtAmt(row.Value);
                        AlertReceivablesAmountColor = amtBrush(nameof(AlertReceivablesAmountColor), row.Value);
                        break;
                    case "overdue_payables":
                        if (!billByBill) break;
                        AlertPayablesAmount      = fmtAmt(row.Value);
                        AlertPayablesAmountColor = amtBrush(nameof(AlertPayablesAmountColor), row.Value);
                        break;
                    // The two ageing parts are held until the loop ends, because the display
                    // combines them and the rows may arrive in either order.
                    case "max_ageing_items":  maxAgeingItemsCache  = (int)row.Value; break;
                    case "max_ageing_days":   maxAgeingDaysCache   = (int)row.Value; break;
                    case "unmoved_items_count":
                        // Counts are cast to int, which truncates toward zero: a stored 12.9 shows
                        // as 12.
                        StockUnmoved = ((int)row.Value) + " items"; break;
                    case "sales_orders_count":
                        SalesOrdersCount = ((int)row.Value).ToString(); break;
                    case "purchase_orders_count":
                        PurchaseOrdersCount = ((int)row.Value).ToString(); break;
                    case "delivery_challans_count":
                        DeliveryChallansCount = ((int)row.Value).ToString(); break;
                    case "purchase_challans_count":
                        PurchaseChallansCount = ((int)row.Value).ToString(); break;
                    case "eway_bill_count":
                        EWayBillCount = ((int)row.Value).ToString(); break;
                    case "einvoices_count":
                        EInvoicesCount = ((int)row.Value).ToString(); break;
                    case "low_stock_count":
                        LowStockAlertText = ((int)row.Value) + " items"; break;
                }
            }

            // Worked case: items 5 and days 90 give "5 items (90+ days)". Items 5 with days 0, or
            // with no days row, give "5 items", because comparing a null int? with > yields false.
            // No text is written when the items row is absent.
            if (maxAgeingItemsCache != null)
                StockAgeing = maxAgeingDaysCache > 0
                    ? $"{maxAgeingItemsCache} items ({maxAgeingDaysCache}+ days)"
                    : $"{maxAgeingItemsCache} items";
            // Written only when at least one cash or bank row arrived. A missing side counts as 0,
            // so cash 1000 alone gives a total of 1000.
            if (anyCashBank)
            {
                double total = cashAmt + bankAmt;
                CashBankTotal = fmtAmt(total); CashBankTotalColor = amtBrush(nameof(CashBankTotalColor), total);
            }
            // Ends the refresh state directly here, while the live path posts it when the worker
            // finishes.
            _isDataLoading = false;
            IsRefreshing = false;
            IsDashboardReady = true;
        }

        /// <summary>
        /// A trend of exactly 0 gives empty text. Otherwise the FormatNum string of the percentage
        /// gets a "%" sign and, when trendLabel is not empty, a space and the label, such as "vs
        /// last month".
        /// </summary>
        private string formatTrend(double trendPct, string trendLabel)
        {
            if (trendPct == 0) return "";
            string pct = CommonFnc.FormatNum(trendPct, 16, CompSettings.CurDecimal, false, false).Trim() + "%";
            return trendLabel != "" ? pct + " " + trendLabel : pct;
        }

        // Metric names for the tiles that are currently visible.
        private List<string> getVisibleMetricNames()
        {
            // These names match the MetricName cases in populateFromCacheRows. Overdue names are
            // added only with BillByBill, and only inside their receivables or payables section.
            // Cash and bank are both requested whenever the Cash & Bank card is visible.
            var names = new List<string>();
            if (SalesCardVisibility == Visibility.Visible) names.Add("total_sales");
            if (PurchasesCardVisibility == Visibility.Visible) names.Add("total_purchase");
            if (ReceiptsSectionVisibility == Visibility.Visible) names.Add("total_receipts");
            if (PaymentsSectionVisibility == Visibility.Visible) names.Add("total_payments");
            if (CashBankCardVisibility == Visibility.Visible)
            {
                names.Add("cash_balance");
                names.Add("bank_balance");
            }
            if (ReceivablesSectionVisibility == Visibility.Visible)
            {
                names.Add("total_receivables");
                if (CompSettings.BillByBill) names.Add("overdue_receivables");
            }
            if (PayablesSectionVisibility == Visibility.Visible)
            {
                names.Add("total_payables");
                if (CompSettings.BillByBill) names.Add("overdue_payables");
            }
            if (StockAgeingVisibility == Visibility.Visible)
            {
                names.Add("max_ageing_items");
                names.Add("max_ageing_days");
            }
            if (StockUnmovedVisibility == Visibility.Visible) names.Add("unmoved_items_count");
            if (LowStockAlertVisibility == Visibility.Visible) names.Add("low_stock_count");
            if (SalesOrdersVisibility == Visibility.Visible) names.Add("sales_orders_count");
            if (PurchaseOrdersVisibility == Visibility.Visible) names.Add("purchase_orders_count");
            if (DeliveryChallansVisibility == Visibility.Visible) names.Add("delivery_challans_count");
            if (PurchaseChallansVisibility == Visibility.Visible) names.Add("purchase_challans_count");
            if (EwayBillVisibility == Visibility.Visible) names.Add("eway_bill_count");
            if (EInvoicesVisibility == Visibility.Visible) names.Add("einvoices_count");
            return names;
        }

        private void sendComputeToRefresher(DateTime cStart, DateTime cEnd, DateTime pStart, DateTime pEnd, int vchGrp)
        {
        }

        private bool sendComputeIfChanged(DateTime cStart, DateTime cEnd, DateTime pStart, DateTime pEnd, int vchGrp)
        {
            return false;
        }

        // Snapshot of the CompSettings flags the dashboard computation depends on.
        private static CompSettingsSnapshot buildCompSettingsSnapshot() => new CompSettingsSnapshot
        {
            CurFY                       = CompSettings.CurFY,
            BillByBill                  = CompSettings.BillByBill,
            StockValMCWise              = CompSettings.StockValMCWise,
            EWayBillAmtType             = CompSettings.EWayBillAmtType,
            EWayBillApplicableOnAmt     = CompSettings.EWayBillApplicableOnAmt,
            EWayBillLocalAmt            = CompSettings.EWayBillLocalAmt,
            EWayBillRequiredInLocal     = CompSettings.EWayBillRequiredInLocal,
            EWayBillLocalTranApplicableOn = CompSettings.EWayBillLocalTranApplicableOn,
            EWayBillApplicableOnLocalDist = CompSettings.EWayBillApplicableOnLocalDist,
            CurDecimal                  = CompSettings.CurDecimal,
        };

        /// <summary>
        /// Runs on the load thread. Visibility is read once at the start; these are plain CLR
        /// properties, so reading them off the UI thread needs no dispatcher. Sections run in a
        /// fixed order with a cancellation check between each, and every result reaches the UI
        /// through uiUpdate.
        /// </summary>
        private void fetchFinancialCards(DashboardService svc,
            CancellationToken ct, DateTime cStart, DateTime cEnd, DateTime pStart, DateTime pEnd,
            string trendLabel, bool billByBill)
        {
            bool showSales        = SalesCardVisibility == Visibility.Visible;
            bool showPurchases    = PurchasesCardVisibility == Visibility.Visible;
            bool showReceipts     = ReceiptsSectionVisibility == Visibility.Visible;
            bool showPayments     = PaymentsSectionVisibility == Visibility.Visible;
            bool showCash         = CashBankCardVisibility == Visibility.Visible;
            bool showReceivables  = ReceivablesSectionVisibility == Visibility.Visible;
            bool showPayables     = PayablesSectionVisibility == Visibility.Visible;

            if (ct.IsCancellationRequested) return;
            if (showSales)
            {
                // The trend query for the past range takes the current total as an argument, so
                // the sales total must be fetched first.
                double totalSalesAmt = svc.getTotalSaleAmt(cStart, cEnd);
                string saleTrend = svc.getSaleTrendPercentage(pStart, pEnd, totalSalesAmt);
                uiUpdate(() =>
                {
                    SalesAmount = fmtAmt(totalSalesAmt);
                    SalesAmountColor = amtBrush(nameof(SalesAmountColor), totalSalesAmt);
                    // When the service returns an empty trend, SalesChange stays empty instead of
                    // showing the label on its own.
                    SalesChange = saleTrend != "" ? saleTrend + " " + trendLabel : "";
                });
            }
            if (ct.IsCancellationRequested) return;

            if (showPurchases)
            {
                double totalPurchaseAmt = svc.getTotalPurchaseAmt(cStart, cEnd);
                string purchTrend = svc.getPurchaseTrendPercentage(pStart, pEnd, totalPurchaseAmt);
                uiUpdate(() =>
                {
                    PurchasesAmount = fmtAmt(totalPurchaseAmt);
                    PurchasesAmountColor = amtBrush(nameof(PurchasesAmountColor), totalPurchaseAmt);
                    PurchasesChange = purchTrend != "" ? purchTrend + " " + trendLabel : "";
                });
            }
            if (ct.IsCancellationRequested) return;

            if (showReceipts || showPayments)
            {
                // Only visible sides are queried. A hidden side stays 0 and is not written to its
                // tile.
                double paymentsAmt = showPayments ? svc.getTotalPaymentAmtAsDouble(cStart, cEnd) : 0;
                double receiptsAmt = showReceipts ? svc.getTotalReceiptAmtAsDouble(cStart, cEnd) : 0;
                uiUpdate(() =>
                {
                    if (showPayments)
                    {
                        PaymentsAmount = fmtAmt(paymentsAmt);
                        PaymentsAmountColor = amtBrush(nameof(PaymentsAmountColor), paymentsAmt);
                    }
                    if (showReceipts)
                    {
                        ReceiptsAmount = fmtAmt(receiptsAmt);
                        ReceiptsAmountColor = amtBrush(nameof(ReceiptsAmountColor), receiptsAmt);
                    }
                });
            }
            if (ct.IsCancellationRequested) return;

            if (showCash)
            {
                // Closing balances are sign-flipped for display.
                double cashAmt = svc.getClosingBalanceOfCashAccounts(cEnd);
                // Example: a returned closing balance of -2500 is shown as 2500 in the default
                // color, while +300 becomes -300 in red.
                cashAmt = cashAmt * -1;
                double bankAmt = svc.getClosingBalanceOfBankAccounts(cEnd);
                bankAmt = bankAmt * -1;
                uiUpdate(() =>
                {
                    CashAmount = fmtAmt(cashAmt);
                    CashAmountColor = amtBrush(nameof(CashAmountColor), cashAmt);
                    BankAmount = fmtAmt(bankAmt);
                    BankAmountColor = amtBrush(nameof(BankAmountColor), bankAmt);
                    // The total is summed after the sign flip, so it matches the two figures on
                    // screen.
                    double total = cashAmt + bankAmt;
                    CashBankTotal = fmtAmt(total);
                    CashBankTotalColor = amtBrush(nameof(CashBankTotalColor), total);
                });
            }
            if (ct.IsCancellationRequested) return;

            if (showReceivables || showPayables)
            {
                // One service call returns all four figures used below, so it runs when either
                // section is visible.
                var recPay = svc.getReceivablesAndPayables(cStart, cEnd);
                uiUpdate(() =>
                {
                    if (showReceivables)
                    {
                        ReceivablesAmount = fmtAmt(recPay.receivables);
                        ReceivablesAmountColor = amtBrush(nameof(ReceivablesAmountColor), recPay.receivables);
                    }
                    if (showPayables)
                    {
                        PayablesAmount = fmtAmt(recPay.payables);
                        PayablesAmountColor = amtBrush(nameof(PayablesAmountColor), recPay.payables);
                    }
                    // The overdue figures use the billByBill value captured when the load started.
                    // Each follows the visibility of its own section.
                    if (billByBill)
                    {
                        if (showReceivables)
                        {
                            AlertReceivablesAmount = fmtAmt(recPay.overdueReceivables);
                            AlertReceivablesAmountColor = amtBrush(nameof(AlertReceivablesAmountColor), recPay.overdueReceivables);
                        }
                        if (showPayables)
                        {
                            AlertPayablesAmount = fmtAmt(recPay.overduePayables);
                            AlertPayablesAmountColor = amtBrush(nameof(AlertPayablesAmountColor), recPay.overduePayables);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Second phase of a load, on the same thread and with the same pattern: read visibility
        /// once, check the token before each query and post results through uiUpdate.
        /// </summary>
        private void fetchStockAndActionCenter(DashboardService svc,
            CancellationToken ct, DateTime cStart, DateTime cEnd)
        {
            bool showStockAgeing   = StockAgeingVisibility == Visibility.Visible;
            bool showStockUnmoved  = StockUnmovedVisibility == Visibility.Visible;
            bool showLowStock      = LowStockAlertVisibility == Visibility.Visible;
            bool showSalesOrders   = SalesOrdersVisibility == Visibility.Visible;
            bool showPurchOrders   = PurchaseOrdersVisibility == Visibility.Visible;
            bool showDeliveryChallans       = DeliveryChallansVisibility == Visibility.Visible;
            bool showPurchaseChallans       = PurchaseChallansVisibility == Visibility.Visible;
            bool showEway          = EwayBillVisibility == Visibility.Visible;
            bool showEinv          = EInvoicesVisibility == Visibility.Visible;

            if (ct.IsCancellationRequested) return;
            if (showStockAgeing)
            {
                int ageingDays = 0;
                // The service returns the item count and fills ageingDays through the out
                // parameter. Both go into one tile string.
                int maxAgeingItems = svc.getMaxAgeingItems(cStart, cEnd, out ageingDays);
                uiUpdate(() => { StockAgeing = maxAgeingItems + " items (" + ageingDays + "+ days)"; });
            }
            if (ct.IsCancellationRequested) return;
            if (showStockUnmoved)
            {
                int unmovedItems = svc.getTotalUnmovedItems(cStart, cEnd);
                uiUpdate(() => { StockUnmoved = unmovedItems + " items"; });
            }
            if (ct.IsCancellationRequested) return;
            if (showLowStock)
            {
                // Low stock is measured at the range's end date only.
                int lowStockItems = svc.getTotalItemBelowMinQty(cEnd);
                uiUpdate(() => { LowStockAlertText = lowStockItems + " items"; });
            }
            if (ct.IsCancellationRequested) return;

            // SalesOrders + PurchaseOrders pair → one query covering both.
            // Single-visible cases stay on the per-type methods.
            if (showSalesOrders && showPurchOrders)
            {
                int soCount = 0, poCount = 0;
                // Both counts come back through out parameters from a single call.
                svc.getPendingOrdersBoth(cStart, cEnd, out soCount, out poCount);
                uiUpdate(() =>
                {
                    SalesOrdersCount = soCount.ToString();
                    PurchaseOrdersCount = poCount.ToString();
                });
            }
            else if (showSalesOrders)
            {
                // The boolean argument is true for the sales-order tile and false for the
                // purchase-order tile.
                int soCount = svc.getPendingOrder(cStart, cEnd, true);
                uiUpdate(() => { SalesOrdersCount = soCount.ToString(); });
            }
            else if (showPurchOrders)
            {
                int poCount = svc.getPendingOrder(cStart, cEnd, false);
                uiUpdate(() => { PurchaseOrdersCount = poCount.ToString(); });
            }
            if (ct.IsCancellationRequested) return;

            // Challans follow the same rule as orders. One combined call runs when both tiles
            // show; otherwise the single-type call runs, with true for delivery challans and false
            // for purchase challans.
            if (showDeliveryChallans && showPurchaseChallans)
            {
                int dcCount = 0, pcCount = 0;
                svc.getPendingChallansBoth(cStart, cEnd, out dcCount, out pcCount);
                uiUpdate(() =>
                {
                    DeliveryChallansCount = dcCount.ToString();
                    PurchaseChallansCount = pcCount.ToString();
                });
            }
            else if (showDeliveryChallans)
            {
                int dcCount = svc.getPendingChallans(cStart, cEnd, true);
                uiUpdate(() => { DeliveryChallansCount = dcCount.ToString(); });
            }
            else if (showPurchaseChallans)
            {
                int pcCount = svc.getPendingChallans(cStart, cEnd, false);
                uiUpdate(() => { PurchaseChallansCount = pcCount.ToString(); });
            }
            if (ct.IsCancellationRequested) return;

            if (showEway)
            {
                int ewayCount = svc.getEwayBillCount(cStart, cEnd);
                uiUpdate(() => { EWayBillCount = ewayCount.ToString(); });
            }
            if (ct.IsCancellationRequested) return;

            if (showEinv)
            {
                int einvCount = svc.getEinvoiceCount(cStart, cEnd);
                uiUpdate(() => { EInvoicesCount = einvCount.ToString(); });
            }

            // Close the dashboard repository after the e-way/e-invoice queries complete.
            if (showEway || showEinv)
                svc.disposeDashboardRepository();
        }

        // Launch a named dashboard compute thread with its own DashboardService.
        private void startBackgroundThread(string name, CancellationToken ct,
            Action<DashboardService> work)
        {
            // Each load gets its own thread and its own DashboardService, created and disposed
            // inside that thread, so overlapping loads never share a service instance.
            _isDataLoading = true;
            var thread = new System.Threading.Thread(() =>
            {
                DashboardService? localSvc = null;
                // Stores this load's token in the thread-static field. uiUpdate calls made on this
                // thread then check this load's cancellation rather than whichever source is
                // newest.
                _threadLoadToken = ct;
                try
                {
                    // Cancellation is checked before the service is built and again after
                    // setPrivateFields, so a superseded load can exit without running its work
                    // delegate.
                    if (ct.IsCancellationRequested) return;
                    localSvc = new DashboardService();
                    // setPrivateFields is called on the new service before any query method is
                    // used.
                    localSvc.setPrivateFields();
                    if (ct.IsCancellationRequested) return;
                    work(localSvc);
                }
                catch (Exception e)
                {
                    // Errors from a cancelled load are dropped. Other errors go only to the debug
                    // output, and the tiles keep whatever values were already posted.
                    if (!ct.IsCancellationRequested) Debug.WriteLine($"{name} error: " + e);
                }
                finally
                {
                    // Disposal runs even after an exception, and any failure during disposal is
                    // swallowed.
                    try { localSvc?.disposeDashboardRepository(); } catch { }
                    localSvc = null;
                    // Clear the refreshing chip unless a newer load has superseded this one.
                    if (!ct.IsCancellationRequested)
                    {
                        try
                        {
                            System.Windows.Application.Current?.Dispatcher?.BeginInvoke(
                                new System.Action(() =>
                                {
                                    // Re-checked on the UI thread, because a newer load may have
                                    // started between posting this action and running it.
                                    if (!ct.IsCancellationRequested)
                                        IsRefreshing = false;
                                }),
                                System.Windows.Threading.DispatcherPriority.Normal);
                        }
                        catch { }
                    }
                }
            });
            // A background thread does not keep the process alive when the application exits.
            thread.IsBackground = true;
            thread.Name         = name;
            thread.Start();
            _currentDashThread  = thread;
        }

        // Run an action on the UI thread, or no-op if the load was cancelled.
        private void uiUpdate(Action action)
        {
            // A worker thread checks its own load's token; other threads use the current source.
            // The token is checked again when the queued update runs.
            var cts = _dashboardLoadCts;
            // Worked case: load A posts a tile update, then the user picks a new range, so
            // setDashBoardValues cancels A's source and creates B's. When A's queued action runs,
            // it rechecks A's token, sees cancellation and does nothing, while B's updates go
            // through. Before any load source exists, every update is dropped.
            if (cts == null || cts.IsCancellationRequested) return;
            // On a thread that is not a load worker, _threadLoadToken holds the default token,
            // whose CanBeCanceled is false, so the newest source's token is used instead.
            var token = _threadLoadToken.CanBeCanceled ? _threadLoadToken : cts.Token;
            if (token.IsCancellationRequested) return;
            System.Windows.Application.Current?.Dispatcher?.BeginInvoke(new System.Action(() =>
            {
                if (!token.IsCancellationRequested) action();
            }), DispatcherPriority.Normal);
        }

        // ── Loading animation ─────────────────────────────────────────────────
        //
        // Every tile is set to LOADING_FRAMES[0] (the base "Loading"); DispatcherTimer
        // calls tickLoadingAnimation() every 400 ms which advances _loadingAnimIndex and replaces
        // only the values that are STILL loading. Timer auto-stops when no "Loading*" remains.

        private bool isLoading(string val) => val != null && val.StartsWith("Loading");

        /// <summary>
        /// Puts every tile on the first frame and starts the timer; trend texts are blanked. When
        /// BillByBill is off, the alert amounts are set blank instead of loading, in line with
        /// their collapsed overdue rows.
        /// </summary>
        private void setAllValuesToLoading()
        {
            string f = LOADING_FRAMES[0];
            SalesAmount           = f;  SalesChange           = "";
            PurchasesAmount       = f;  PurchasesChange       = "";
            CashBankTotal         = f;  CashAmount            = f; BankAmount = f;
            ReceiptsAmount        = f;  PaymentsAmount        = f;
            ReceivablesAmount     = f;  PayablesAmount        = f;
            // Alert amounts are only shown for bill-by-bill companies.
            if (CompSettings.BillByBill)
            {
                AlertReceivablesAmount = f;  AlertPayablesAmount = f;
            }
            else
            {
                AlertReceivablesAmount = "";     AlertPayablesAmount = "";
            }
            StockAgeing           = f;  StockUnmoved          = f; LowStockAlertText = f;
            SalesOrdersCount      = f;  PurchaseOrdersCount   = f;
            DeliveryChallansCount = f;  PurchaseChallansCount = f;
            EWayBillCount         = f;  EInvoicesCount        = f;
            startLoadingAnimation();
        }

        private void startLoadingAnimation()
        {
            _loadingAnimIndex = 0;
            // The timer and its Tick handler are created once per instance, so repeated starts do
            // not stack handlers. Later calls only reset the index and restart the timer.
            if (_loadingAnimTimer == null)
            {
                _loadingAnimTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
                _loadingAnimTimer.Tick += (s, e) => tickLoadingAnimation();
            }
            _loadingAnimTimer.Start();
        }

        private void stopLoadingAnimation() => _loadingAnimTimer?.Stop();

        private void tickLoadingAnimation()
        {
            // Index 3 wraps to 0, so the frame after "Loading..." is "Loading" again. The first
            // tick after a start shows "Loading.".
            _loadingAnimIndex = (_loadingAnimIndex + 1) % LOADING_FRAMES.Length;
            string frame = LOADING_FRAMES[_loadingAnimIndex];
            // Animate only the values that are still in a loading state.
            if (isLoading(SalesAmount))   SalesAmount = frame;
            if (isLoading(PurchasesAmount)) PurchasesAmount = frame;
            if (isLoading(CashBankTotal)) CashBankTotal = frame;
            if (isLoading(CashAmount))    CashAmount = frame;
            if (isLoading(BankAmount))    BankAmount = frame;
            if (isLoading(ReceiptsAmount)) ReceiptsAmount = frame;
            if (isLoading(PaymentsAmount)) PaymentsAmount = frame;
            if (isLoading(ReceivablesAmount)) ReceivablesAmount = frame;
            if (isLoading(PayablesAmount))    PayablesAmount = frame;
            // Alert* tiles only animate when BillByBill is on.
            if (CompSettings.BillByBill)
            {
                if (isLoading(AlertReceivablesAmount)) AlertReceivablesAmount = frame;
                if (isLoading(AlertPayablesAmount))    AlertPayablesAmount = frame;
            }
            if (isLoading(StockAgeing))    StockAgeing = frame;
            if (isLoading(StockUnmoved))   StockUnmoved = frame;
            if (isLoading(LowStockAlertText)) LowStockAlertText = frame;
            if (isLoading(SalesOrdersCount))   SalesOrdersCount = frame;
            if (isLoading(PurchaseOrdersCount)) PurchaseOrdersCount = frame;
            if (isLoading(DeliveryChallansCount)) DeliveryChallansCount = frame;
            if (isLoading(PurchaseChallansCount)) PurchaseChallansCount = frame;
            if (isLoading(EWayBillCount))     EWayBillCount = frame;
            if (isLoading(EInvoicesCount))    EInvoicesCount = frame;

            // Stop when nothing is still loading.
            if (!isLoading(SalesAmount) && !isLoading(PurchasesAmount)
                && !isLoading(CashBankTotal)
                && !isLoading(ReceiptsAmount) && !isLoading(PaymentsAmount)
                && !isLoading(ReceivablesAmount) && !isLoading(PayablesAmount)
                && !isLoading(SalesOrdersCount) && !isLoading(EWayBillCount) && !isLoading(EInvoicesCount))
            {
                // The timer stops once none of the values named in this condition start with
                // "Loading".
                stopLoadingAnimation();
            }
        }

        /// <summary>
        /// Sales and purchases share RID_ACC_REGISTER; the vchType argument picks the branch in
        /// createRepoptions.
        /// </summary>
        private void viewSalesReport()    { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_ACC_REGISTER,    createRepoptions(RepIDs.RID_ACC_REGISTER,    vchType: VoucherConstants.SALE)); }
        private void viewPurchasesReport(){ ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_ACC_REGISTER,    createRepoptions(RepIDs.RID_ACC_REGISTER,    vchType: VoucherConstants.PURCHASE)); }
        /// <summary>
        /// Cash and bank both open report 15 and differ only in the group code passed through
        /// OptionsDTO.accGrpCode.
        /// </summary>
        private void viewCash()           { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(15,     createRepoptions(15,     new OptionsDTO{ accGrpCode = 111 })); }
        private void viewBank()           { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(15,     createRepoptions(15,     new OptionsDTO{ accGrpCode = 112 })); }
        /// <summary>
        /// The company setting chooses the report. Bill-by-bill companies get the bills report with
        /// isPending true, which sets EntryStatus 1; others get the amount receivable report. The
        /// payable version below differs only in isPayable.
        /// </summary>
        private void viewReceivablesAlert()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            bool billByBill = CompSettings.BillByBill;
            if (billByBill)
                ReportLauncher.LaunchSubReport(RepIDs.RID_BILLS_RECPAY,  createRepoptions(RepIDs.RID_BILLS_RECPAY,  new OptionsDTO{ isPayable = false, isPending = true }));
            else
                ReportLauncher.LaunchSubReport(RepIDs.RID_AMOUNT_RECPAY, createRepoptions(RepIDs.RID_AMOUNT_RECPAY, new OptionsDTO{ isPayable = false }));
        }
        private void viewPayablesAlert()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            bool billByBill = CompSettings.BillByBill;
            if (billByBill)
                ReportLauncher.LaunchSubReport(RepIDs.RID_BILLS_RECPAY,  createRepoptions(RepIDs.RID_BILLS_RECPAY,  new OptionsDTO{ isPayable = true, isPending = true }));
            else
                ReportLauncher.LaunchSubReport(RepIDs.RID_AMOUNT_RECPAY, createRepoptions(RepIDs.RID_AMOUNT_RECPAY, new OptionsDTO{ isPayable = true }));
        }

        /// <summary>
        /// isPending false sets EntryStatus 2 in the bills report options, unlike the pending
        /// variant that viewReceivablesAlert launches.
        /// </summary>
        private void viewOverdueReceivables() { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_BILLS_RECPAY, createRepoptions(RepIDs.RID_BILLS_RECPAY, new OptionsDTO{ isPayable = false, isPending = false })); }
        private void viewOverduePayables()    { ReportGridView.SaveDateFilterKey(_currentDateFilterKey); ReportLauncher.LaunchSubReport(RepIDs.RID_BILLS_RECPAY, createRepoptions(RepIDs.RID_BILLS_RECPAY, new OptionsDTO{ isPayable = true, isPending = false })); }

        // --- Support Commands ---
        private void callPhoneSupport()
        {
        }
        private void sendEmailSupport()
        {
        }
        /// <summary>
        /// Goes back only when the navigation service reports an entry to return to; otherwise the
        /// click does nothing.
        /// </summary>
        private void backExecute()
        {
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }

        // Resolve the oldest tran3 (bill) date once per Dashboard instance. Used as the
        // start date on receivable/payable report launches so the list covers bills
        // outside the current financial year.
        private DateTime getTran3OldestDate()
        {
            // Loaded on the first receivable or payable launch and reused after that. The query
            // runs on the calling thread through the UI-thread DashboardService.
            if (_tran3OldestDate == null)
                _tran3OldestDate = dashboardService.getOldestTran3Date();
            return _tran3OldestDate.Value;
        }

        /// <summary>
        /// Builds report options for each report ID from the current dashboard range. optionsDTO
        /// must not be null for report 15, RID_AMOUNT_RECPAY or RID_BILLS_RECPAY, which read it
        /// without a null check. An unknown ID, or a register ID with a vchType outside its two
        /// handled values, returns a default RepOptionsDTO.
        /// </summary>
        private RepOptionsDTO createRepoptions(int repid, OptionsDTO optionsDTO = null, int vchType = 0)
        {
            // Current Vch Series Grp code as default Vch Series Grp filter, when the policy applies.
            int vchSeriesGrpDefault = GeneralPermissionPolicy.disableVchSeriesGrpFilterOnReports().Invoke()
                                          ? vchSeriesGrpCode : 0;
            // vchSeriesGrpDefault is the user's group code when the policy delegate returns true,
            // and 0 otherwise. Every branch below uses it except the two GST audit branches, which
            // set the group to 0.
            switch (repid)
            {
                // Report 15 covers the selected period, and its account group comes from
                // optionsDTO.accGrpCode.
                case 15:
                    return new RepOptionsDTO
                    {
                        RepID = repid,
                        StartDate = currStartDate,
                        EndDate = currEndDate,
                        RepDate = currEndDate,
                        AnyStartDate = currStartDate,
                        AnyEndDate = currEndDate,

                        MasterRange = 2,
                        tmpMasterCode1 = optionsDTO.accGrpCode,
                        tmpVchSeriesGrpCode = vchSeriesGrpDefault
                    };

                // Start dates come from the oldest bill date rather than the period start, so
                // amounts from earlier periods are included. isPayable switches the caption, the
                // custom-action text and tmpAmtType (2 for payable, 1 for receivable).
                case RepIDs.RID_AMOUNT_RECPAY:
                    return new RepOptionsDTO
                    {
                        RepID = repid,
                        Caption = optionsDTO.isPayable ? "Amount Payable" : "Amount Receivable",
                        StartDate = getTran3OldestDate(),
                        EndDate = currEndDate,
                        RepDate = currEndDate,
                        AnyStartDate = getTran3OldestDate(),
                        AnyEndDate = currEndDate,
                        AnyRepDate = currEndDate,
                        AccRange = 3,
                        ShowVal = true,
                        FixFilterAmtType = true,
                        StrCustomAction1 = optionsDTO.isPayable ? "Amount Payable for" : "Amount Receivable for",
                        CustomAction1Value = 1,
                        CustomAction1Items = new List<string>
                    {
                        "All Accounts",
                        "Group of Accounts"
                    },
                        CustomAction1Values = new List<int> { 1, 2 },
                        tmpAmtType = optionsDTO.isPayable ? 2 : 1,
                        tmpMasterType1 = MasterConstants.AGRP_MAST,
                        tmpRecType1 = 2,
                        tmpVchSeriesGrpCode = vchSeriesGrpDefault,
                    };

                case RepIDs.RID_BILLS_RECPAY:
                    {
                        // Seed defaults from the report's InitializeOptions callback before
                        // overriding specific fields.
                        var options = new RepOptionsDTO { RepID = repid };

                        // The registry lookup may return null; then only the fields set below are
                        // filled.
                        var reportDef = ReportRegistry.GetByRepID(repid);
                        reportDef?.InitializeOptions?.Invoke(options);
                        // Per-report default report sections, applied after InitializeOptions.
                        if (reportDef?.DefaultOptions != null && reportDef.DefaultOptions.Count > 0)
                            options.RepOptions = new List<int>(reportDef.DefaultOptions);

                        // Every assignment from here on overrides what InitializeOptions set.
                        options.Caption = optionsDTO.isPayable ? "Bills Payable" : "Bills Receivable";
                        options.StartDate = getTran3OldestDate();
                        options.EndDate = currEndDate;
                        options.RepDate = currEndDate;
                        options.AnyStartDate = getTran3OldestDate();
                        options.AnyEndDate = currEndDate;
                        options.AnyRepDate = currEndDate;
                        options.MasterRange = 3;  // Corporate Level - Default
                        options.ShowVal = true;
                        options.CustomAction1Value = 3; // All Account - Default
                        options.CustomAction1Items = new List<string>
                    {
                        "One Account",
                        "Group of Account",
                        "All Account"
                    };
                        options.CustomAction2Value = 1; // All Bills - Default
                        options.Bool5 = false;
                        options.Bool7 = false;
                        options.tmpMasterType1 = MasterConstants.AGRP_MAST;                                // Account level
                        // The record type depends on CompSettings.BillByBillForAllAcc.
                        options.tmpRecType1    = CompSettings.BillByBillForAllAcc ? 205 : 204;
                        options.tmpMasterType3 = MasterConstants.STATE_MAST;
                        options.tmpRecType3    = 56;
                        options.tmpAmtType     = optionsDTO.isPayable ? 2 : 1;     // Payable / Receivable
                        options.tmpVchType     = optionsDTO.isPayable ? 2 : 9;
                        // EntryStatus is 1 for pending launches and 2 otherwise.
                        options.EntryStatus    = optionsDTO.isPending ? 1 : 2;
                        options.Chs1           = "D";
                        options.tmpVchSeriesGrpCode = vchSeriesGrpDefault;
                        return options;
                    }
                // Unmoved stock uses the dashboard period with the first item-range choice
                // selected.
                case RepIDs.RID_ITEM_UNMOVEDSUM:
                {
                    // StockAnalysisOfUnmovedStock
                    return new RepOptionsDTO
                    {
                        RepID = repid,
                        StartDate = currStartDate,
                        EndDate = currEndDate,
                        RepDate = currEndDate,
                        AnyStartDate = currStartDate,
                        AnyEndDate = currEndDate,
                        ItemRange = 1,
                        Int1 = 1,
                        ItemRangeItems  = new List<string> { "All Items", "Group of Items" },
                        ItemRangeValues = new List<int>    { 1, 2 },
                        MCRange = 3,
                        MasterRange = 3,
                        IncludeZero = true,
                        BlockAccMastInReportForCustomColumn = true,
                        BlockInvVchInReportForCustomColumn = true,
                        BlockAccVchInReportForCustomColumn = true,
                        tmpVchSeriesGrpCode = vchSeriesGrpDefault
                    };
                }

                case RepIDs.RID_MINIMUM_LEVEL:
                {
                    // StockBelowMinStockLevel
                    return new RepOptionsDTO
                    {
                        RepID         = repid,
                        StartDate     = currStartDate,
                        EndDate       = currEndDate,
                        RepDate       = currEndDate,
                        AnyStartDate  = currStartDate,
                        AnyEndDate    = currEndDate,

                        FormatType         = 1,
                        CustomAction1Value = 1,
                        CustomAction1Items = new List<string> { "All Items", "Group of Items", "Selected Items" },
                        CustomAction1Values= new List<int>    { 1, 2, 3 },
                        Int1               = 1,
                        CustomAction2Value = 3,
                        CustomAction2Items = new List<string> { "One WH", "Group of WH", "All WH" },
                        CustomAction2Values= new List<int>    { 1, 2, 3 },
                        MasterRange        = 3,
                        tmpMasterType1     = MasterConstants.IGRP_MAST,   // ItemGroup
                        tmpRecType1        = 4,   // Product / Stock Item
                        tmpMasterType2     = MasterConstants.MC_MAST,  // Warehouse
                        tmpRecType2        = 10,
                        Chs1               = "T",
                        tmpChsList         = "TtBb",
                        BlockAccMastInReportForCustomColumn = true,
                        BlockInvVchInReportForCustomColumn  = true,
                        BlockAccVchInReportForCustomColumn  = true,

                        tmpVchSeriesGrpCode = vchSeriesGrpDefault
                    };
                }

                case RepIDs.RID_STOCK_AGEING_SUM:
                {
                    // StockAgeingCategoryWise — fixed configuration for dashboard context.
                    return new RepOptionsDTO
                    {
                        RepID         = repid,
                        StartDate     = currStartDate,
                        EndDate       = currEndDate,
                        RepDate       = currEndDate,
                        AnyStartDate  = currStartDate,
                        AnyEndDate    = currEndDate,

                        MasterRange                = 1,
                        Int1                       = 1,
                        Int2                       = 2,
                        CustomAction1Value = 1, // - default
                        CustomAction1Items = new List<string> { "Item Wise", "Group Wise" },
                        CustomAction1Values = new List<int> {1 ,2},

                        CustomAction2Value  = 3,
                        CustomAction2Items  = new List<string> { "All Items", "Group of Items", "One Item" },
                        CustomAction2Values = new List<int>    { 3, 2, 1 },
                        MCRange                    = 3,
                        tmpMasterType1             = MasterConstants.IGRP_MAST,    // ItemGroup
                        tmpRecType1                = 4,    // Product / Stock Item
                        tmpMasterType2             = MasterConstants.MC_MAST,   // Warehouse
                        tmpRecType2                = 10,
                        IUT                        = 0,
                        Chs1                       = "A",
                        tmpChsList                 = "AaSs",
                        CustomActionType = 97 ,
                        CustomAction = true,
                        BlockAccMastInReportForCustomColumn = true,
                        BlockInvVchInReportForCustomColumn  = true,
                        BlockAccVchInReportForCustomColumn  = true,
                        ShowVal     = false,
                        tmpVchSeriesGrpCode = vchSeriesGrpDefault,
                    };
                }
                case RepIDs.RID_GST_EWAY_BILL_AUDIT_DET:
                {
                    // A complete fixed option set. StartDate and EndDate take the dashboard range,
                    // but the "Any" and RepDate fields span the whole FY, from CompSettings.CurFY
                    // to March 31 of the following year. SignDate is taken at the moment the
                    // options are built.
                    return new RepOptionsDTO { RepID = RepIDs.RID_GST_EWAY_BILL_AUDIT_DET, Caption = "E-Way Bill Audit Report", ExternalReport = true, DLLName = "BS121", ProjectName = "BS121", CsrName = "CSR_GST_eWayBillAudit", StartDate = currStartDate, EndDate = currEndDate, QuarterNo = 4, StartQuarter = 1, EndQuarter = 4, AccOFName = "---None---", AccountInfoChoice = 1, AllowAllCurrencies = true, AllowAllSeries = true, AllowAllUsers = true, AllowDuplicationFromRepListView = true, AllowTitleChange = true, AltUnitText = "Units", AnyStartDate = CompSettings.CurFY, AnyEndDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), AnyRepDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), ApplyEffects = true, ApprovalStatus = 3, BatchEntryStatus = 1, BlockCallAllocationVchInReportForCustomColumn = true, BlockCallRcptVchInReportForCustomColumn = true, BlockCallReportVchInReportForCustomColumn = true, BlockContactMastInReportForCustomCol = true, BlockEmpMastInReportForCustomColumn = true, CallStatus = 2, CurType = 2, CurTypeAllowBoth = true, DaysInYear = 365, EmployeeInfoChoice = 1, EmpOFName = "---None---", EndMonth = 12, EntryStatus = 1, RegionType = 2, FinMonthNo = 12, FormAmtType = 4, tmpGeneralListPos = 1, tmpGeneralList1Pos = 1, tmpGeneralList2Pos = 1, IncludeAllAnalysisType = true, InitRow = 1, Int1 = 1, InterestCalType = 3, InterestType = 3, ItemInfoChoice = 1, ItemOFName = "---None---", lvwAllowSorting = true, MCOFName = "---None---", NoCopies = 1, PaymentModeChoice = 5, PrintNar = true, PrintPageNo = true, PrintStartPageNoFrom = 1, PrintVchNo = true, RepDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), RepEMailMsg = "Sending eMail", RepExportMsg = "Creating Export File", ReportFormatName = "STANDARD", RepPrintMsg = "Printing Report", RepSMSMsg = "Sending SMS", RepTitle = "E-Way Bill Audit Report", RoundingOffChoice = 3, RoundOffUptoAmt = 1, ShowOnLV = true, SignDate = System.DateTime.Now, SmallFont = true, SpecialCharacter = "~`!@#$%^&*(){}[]:;',?<>/\\-\"_+=", StartMonth = 1, StartPageNo = 1, EmailSMSNotificationSendToParty = true, AnyStartDateCr = CompSettings.CurFY, AnyEndDateCr = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), WinFonts = true, UnitText = "Units", BlockCallRcptBodyInReportForCustomCol = true, BlockCallAllocationBodyInReportForCustomCol = true, SVMType = 5, TranType = -1, SummaryType = 2, tmpCurTranCode = -1, BusyAppThruReports = true, tmpVchSeriesCode = 0, tmpVchSeriesGrpCode = 0, tmpMCCode = 0, tmpMCGRPCode = 0, tmpBranchCode = 0, tmpMastSeriesGrpCode = 0, DoNotLoadSavedRepopt = true, VchPurcBillDateChs = "V", Text1Len = 20, Text2Len = 20, Text3Len = 20, Text4Len = 20, Text5Len = 20, Text6Len = 20, Text7Len = 20, Text8Len = 20, Text9Len = 20, Text10Len = 20, UnitTextLen = 10, UsedForSyteRia = true, tmpRecType = 0, tmpMasterType1 = 0, tmpRecType1 = 0, tmpMasterType2 = 0, tmpRecType2 = 0, tmpMasterType3 = 0, tmpRecType3 = 0, tmpMasterType4 = 0, tmpRecType4 = 0, tmpMasterType5 = 0, tmpRecType5 = 0, tmpMasterType6 = 0, tmpRecType6 = 0, tmpAGRPCode = 0L, tmpMasterCode1 = 0L, tmpMasterCode2 = 0L, tmpMasterCode3 = 0L, tmpMasterCode4 = 0L, tmpMasterCode5 = 0L, tmpMasterCode6 = 0L, tmpAccCode = 0L, tmpOFMasterType1 = 0, tmpOFMasterType2 = 0, tmpRefGroupCode = 0, tmpRefcode = 0L, tmpVchCode = 0L, tmpItemCategoryCode = 0, tmpAccCategoryCode = 0, tmpOrgRepID = RepIDs.RID_GST_EWAY_BILL_AUDIT_DET, tmpAmtType = 0, RepOptions = new System.Collections.Generic.List<int> { 275, 1, 2 }, tmpPOType = 0, tmpVchType = 0, tmpOpTrial = false, tmpGenralListPos = 1 };
                }
                case RepIDs.RID_GST_EINVOICE_AUDIT_DET:
                {
                    // The same fixed set as the e-way bill branch, differing in the report ID,
                    // caption, title, CsrName and original report ID.
                    return new RepOptionsDTO { RepID = RepIDs.RID_GST_EINVOICE_AUDIT_DET, Caption = "E-Invoice Audit Report", ExternalReport = true, DLLName = "BS121", ProjectName = "BS121", CsrName = "CSR_EInvoiceAudit", StartDate = currStartDate, EndDate = currEndDate, QuarterNo = 4, StartQuarter = 1, EndQuarter = 4, AccOFName = "---None---", AccountInfoChoice = 1, AllowAllCurrencies = true, AllowAllSeries = true, AllowAllUsers = true, AllowDuplicationFromRepListView = true, AllowTitleChange = true, AltUnitText = "Units", AnyStartDate = CompSettings.CurFY, AnyEndDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), AnyRepDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), ApplyEffects = true, ApprovalStatus = 3, BatchEntryStatus = 1, BlockCallAllocationVchInReportForCustomColumn = true, BlockCallRcptVchInReportForCustomColumn = true, BlockCallReportVchInReportForCustomColumn = true, BlockContactMastInReportForCustomCol = true, BlockEmpMastInReportForCustomColumn = true, CallStatus = 2, CurType = 2, CurTypeAllowBoth = true, DaysInYear = 365, EmployeeInfoChoice = 1, EmpOFName = "---None---", EndMonth = 12, EntryStatus = 1, RegionType = 2, FinMonthNo = 12, FormAmtType = 4, tmpGeneralListPos = 1, tmpGeneralList1Pos = 1, tmpGeneralList2Pos = 1, IncludeAllAnalysisType = true, InitRow = 1, Int1 = 1, InterestCalType = 3, InterestType = 3, ItemInfoChoice = 1, ItemOFName = "---None---", lvwAllowSorting = true, MCOFName = "---None---", NoCopies = 1, PaymentModeChoice = 5, PrintNar = true, PrintPageNo = true, PrintStartPageNoFrom = 1, PrintVchNo = true, RepDate = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), RepEMailMsg = "Sending eMail", RepExportMsg = "Creating Export File", ReportFormatName = "STANDARD", RepPrintMsg = "Printing Report", RepSMSMsg = "Sending SMS", RepTitle = "E-Invoice Audit Report", RoundingOffChoice = 3, RoundOffUptoAmt = 1, ShowOnLV = true, SignDate = System.DateTime.Now, SmallFont = true, SpecialCharacter = "~`!@#$%^&*(){}[]:;',?<>/\\-\"_+=", StartMonth = 1, StartPageNo = 1, EmailSMSNotificationSendToParty = true, AnyStartDateCr = CompSettings.CurFY, AnyEndDateCr = new System.DateTime(CompSettings.CurFY.Year + 1, 3, 31), WinFonts = true, UnitText = "Units", BlockCallRcptBodyInReportForCustomCol = true, BlockCallAllocationBodyInReportForCustomCol = true, SVMType = 5, TranType = -1, SummaryType = 2, tmpCurTranCode = -1, BusyAppThruReports = true, tmpVchSeriesCode = 0, tmpVchSeriesGrpCode = 0, tmpMCCode = 0, tmpMCGRPCode = 0, tmpBranchCode = 0, tmpMastSeriesGrpCode = 0, DoNotLoadSavedRepopt = true, VchPurcBillDateChs = "V", Text1Len = 20, Text2Len = 20, Text3Len = 20, Text4Len = 20, Text5Len = 20, Text6Len = 20, Text7Len = 20, Text8Len = 20, Text9Len = 20, Text10Len = 20, UnitTextLen = 10, UsedForSyteRia = true, tmpRecType = 0, tmpMasterType1 = 0, tmpRecType1 = 0, tmpMasterType2 = 0, tmpRecType2 = 0, tmpMasterType3 = 0, tmpRecType3 = 0, tmpMasterType4 = 0, tmpRecType4 = 0, tmpMasterType5 = 0, tmpRecType5 = 0, tmpMasterType6 = 0, tmpRecType6 = 0, tmpAGRPCode = 0L, tmpMasterCode1 = 0L, tmpMasterCode2 = 0L, tmpMasterCode3 = 0L, tmpMasterCode4 = 0L, tmpMasterCode5 = 0L, tmpMasterCode6 = 0L, tmpAccCode = 0L, tmpOFMasterType1 = 0, tmpOFMasterType2 = 0, tmpRefGroupCode = 0, tmpRefcode = 0L, tmpVchCode = 0L, tmpItemCategoryCode = 0, tmpAccCategoryCode = 0, tmpOrgRepID = RepIDs.RID_GST_EINVOICE_AUDIT_DET, tmpAmtType = 0, RepOptions = new System.Collections.Generic.List<int> { 275, 1, 2 }, tmpPOType = 0, tmpVchType = 0, tmpOpTrial = false, tmpGenralListPos = 1 };
                }
                // Sales and purchase registers are seeded from the registry entry for their menu
                // code, then given the dashboard period, caption, voucher series group and Bool4.
                // Any other vchType breaks out to the default return.
                case RepIDs.RID_ACC_REGISTER:
                    if (vchType == VoucherConstants.SALE)
                    {
                        var options = new RepOptionsDTO { RepID = repid };
                        ReportRegistry.GetByMenuCode("M09-02-05")?.InitializeOptions?.Invoke(options);
                        options.StartDate = currStartDate;
                        options.EndDate = currEndDate;
                        options.AnyStartDate = currStartDate;
                        options.AnyEndDate = currEndDate;
                        options.Caption = "Sales Register";
                        options.tmpVchSeriesGrpCode = vchSeriesGrpDefault;
                        options.Bool4 = true;
                        return options;
                    }
                    else if (vchType == VoucherConstants.PURCHASE)
                    {
                        var options = new RepOptionsDTO { RepID = repid };
                        ReportRegistry.GetByMenuCode("M09-02-06")?.InitializeOptions?.Invoke(options);
                        options.StartDate = currStartDate;
                        options.EndDate = currEndDate;
                        options.AnyStartDate = currStartDate;
                        options.AnyEndDate = currEndDate;
                        options.Caption = "Purchase Register";
                        options.tmpVchSeriesGrpCode = vchSeriesGrpDefault;
                        options.Bool4 = true;
                        return options;
                    }
                    break;

                // Same pattern as the sales and purchase registers, but without Bool4.
                case RepIDs.RID_ACC_REGISTER_PYMT_RCPT:
                    if (vchType == VoucherConstants.RECEIPT)
                    {
                        var options = new RepOptionsDTO { RepID = repid };
                        ReportRegistry.GetByMenuCode("M09-02-10")?.InitializeOptions?.Invoke(options);
                        options.StartDate = currStartDate;
                        options.EndDate = currEndDate;
                        options.AnyStartDate = currStartDate;
                        options.AnyEndDate = currEndDate;
                        options.Caption = "Receipt Register";
                        options.tmpVchSeriesGrpCode = vchSeriesGrpDefault;
                        return options;
                    }
                    else if (vchType == VoucherConstants.PAYMENT)
                    {
                        var options = new RepOptionsDTO { RepID = repid };
                        ReportRegistry.GetByMenuCode("M09-02-09")?.InitializeOptions?.Invoke(options);
                        options.StartDate = currStartDate;
                        options.EndDate = currEndDate;
                        options.AnyStartDate = currStartDate;
                        options.AnyEndDate = currEndDate;
                        options.Caption = "Payment Register";
                        options.tmpVchSeriesGrpCode = vchSeriesGrpDefault;
                        return options;
                    }
                    break;

                default:
                    return new RepOptionsDTO();
            }

            // Reached only through the break of the two register cases.
            return new RepOptionsDTO();
        }
        /// <summary>
        /// Carries launch-specific choices into createRepoptions: accGrpCode for report 15, and
        /// isPayable and isPending for the receivable and payable reports.
        /// </summary>
        public class OptionsDTO
        {
            public int accGrpCode { get; set; }
            public bool isPayable { get; set; }
            public bool isPending { get; set; }
        }
        // Resolve the voucher series group code from the user's permission policy.
        private void setVchSeriesGrpCode()
        {
            // Resolves the policy's group name to a code through MasterHelper. It runs only from
            // the constructor, so a later policy change takes effect only in a new view model.
            vchSeriesGrpCode = MasterHelper.masterName2CodeIfExist(GeneralPermissionPolicy.vchSeriesGrpName().Invoke(), MasterConstants.VCH_SERIES_GRP_MAST);
        }
    }
}
