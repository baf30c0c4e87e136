/*
 * Drives a WPF dashboard page. It shows headline sales, purchases, margin and cash figures, a
 * receipts-versus-payments waterfall, receivable and payable ageing donuts, a receivables/payables
 * bar pair, an unmoved-stock gauge, pending e-document counts and a low-stock scale, all as
 * LiveCharts series, axes and frozen brushes bound through INotifyPropertyChanged. The constructor
 * builds a light or dark palette, reads the ageing slabs, draws every tile from fixed figures and
 * then blanks the changing values with dashes. ReloadForPeriod stores the period and calls
 * loadLiveFinancials, which runs one query per tile on a background task, optionally against a
 * previous period too, and publishes the results through the dispatcher into the same build and
 * apply methods. The click commands reuse the stored period and filter key to open reports whose
 * options createRepoptions assembles.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Presentation.Models;
using Controller;
using Domain.DTOs;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Services;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Controls;
using System.Windows.Input;
using Presentation.Services;
using SkiaSharp;
using Presentation.Views.Reports;
using Controller.Helpers;
using Controller.Reports;
using Controller.Reports.ReportRegistry;
using Controller.DTOs;
using Domain.Users.Policies;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    public partial class frmDashboardGraphViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Per-click choices handed to createRepoptions: accGrpCode is read by report 15, while
        /// isPayable and isPending are read by reports 200 and 201. Those cases dereference the
        /// object, so they need a non-null instance.
        /// </summary>
        public class OptionsDTO
        {
            public int accGrpCode { get; set; }
            public bool isPayable { get; set; }
            public bool isPending { get; set; }
        }

        /// <summary>
        /// Bound content of a KPI trend badge. trendBadgeFor fills it with ▲ or ▼ and the matching
        /// frozen foreground and tinted background; initEmptyState uses an empty glyph with muted
        /// ink on transparent.
        /// </summary>
        public class TrendBadgeInfo
        {
            public string Glyph { get; set; }
            public Brush Foreground { get; set; }
            public Brush Background { get; set; }
        }

        /// <summary>
        /// Period of the last ReloadForPeriod call, after the Last 7/30 Days shift. The report
        /// launches read it. Until the first reload these hold default(DateTime).
        /// </summary>
        private DateTime currStartDate;
        private DateTime currEndDate;
        /// <summary>
        /// Voucher-series group code resolved once by setVchSeriesGrpCode. createRepoptions passes
        /// it to reports only while the policy flag allows it, and passes 0 otherwise.
        /// </summary>
        private int vchSeriesGrpCode;
        /// <summary>
        /// Filter key of the current period. It decides whether loadLiveFinancials loads a
        /// comparison period, and it is saved for every report launched from a tile.
        /// </summary>
        private DateFilterKey _currentDateFilterKey;
        /// <summary>
        /// Null until the first receivables or payables report is opened. After that,
        /// getTran3OldestDate reuses the cached value.
        /// </summary>
        private DateTime? _tran3OldestDate;
        /// <summary>
        /// Label and range of the date filter. The constructor initialises them to the current
        /// month up to today; ReloadForPeriod does not change them.
        /// </summary>
        private string _dateFilterLabel;
        private DateTime? _filterFrom;
        private DateTime? _filterTo;
        private string _salesValue;
        private string _purchasesValue;
        private string _marginValue;
        private string _cashValue;
        private TrendBadgeInfo _salesTrendBadge;
        private TrendBadgeInfo _purchasesTrendBadge;
        private TrendBadgeInfo _marginTrendBadge;
        private TrendBadgeInfo _cashTrendBadge;
        private Brush _salesRailBrush;
        private Brush _purchasesRailBrush;
        private Brush _marginRailBrush;
        private Brush _cashRailBrush;
        private Brush _cashValueBrush;
        private ISeries[] _salesSparkSeries;
        private ISeries[] _cashSparkSeries;
        private ISeries[] _purchasesSparkSeries;
        private ISeries[] _marginSparkSeries;
        private ISeries[] _waterfallSeries;
        private Axis[] _waterfallXAxes;
        private Axis[] _waterfallYAxes;
        private string _netFlowValue;
        private string _netFlowBadge;
        private string _netFlowCaption;
        private ISeries[] _receivablesDonutSeries;
        private ISeries[] _payablesDonutSeries;
        private string _receivablesCentreValue;
        private double _receivablesCentreFontSize;
        private string _payablesCentreValue;
        private double _payablesCentreFontSize;
        private AgeingLegendRow[] _receivablesLegend;
        private AgeingLegendRow[] _payablesLegend;
        private ISeries[] _liquiditySeries;
        private Axis[] _liquidityYAxes;
        private ISeries[] _unmovedGaugeSeries;
        private string _unmovedCount;
        private string _unmovedShare;
        private ISeries[] _pendingDocsSeries;
        private Axis[] _pendingDocsXAxes;
        private Axis[] _pendingDocsYAxes;
        private string _pendingDocsBadge;
        /// <summary>
        /// Shows the refresh indicator while loadLiveFinancials runs. Every exit path of that load
        /// sets it back to Collapsed on the UI thread.
        /// </summary>
        private Visibility _refreshingVisibility;
        private string _lowStockValue;

        #region "Common palette (used by the Graph Page sections)"
        // One restrained palette for every section of the dashboard — the hue carries the meaning,
        // not decoration. LiveChart takes these as an SKColor; the bound shapes (ticks, badges,
        // tile strips) go through toBrush(), which returns frozen brushes.
        private readonly bool isDark;
        private readonly SKColor colBlue;     // positive trends / net column
        private readonly SKColor colIndigo;   // e-invoice tab
        private readonly SKColor colTeal;     // receipts column
        private readonly SKColor colCoral;    // payments / negative
        private readonly SKColor colAmber;    // unmoved-stock arc
        private readonly SKColor colGreen;
        private readonly SKColor colViolet;   // e-way bill tab
        private readonly SKColor colInk;      // primary ink
        private readonly SKColor colMuted;    // secondary ink
        private readonly SKColor colGrid;     // faint rails / gridlines
        private readonly SKColor colTrack;    // gauge track
        /// <summary>
        /// Tooltip paints follow the theme: a dark surface or white behind the primary ink colour.
        /// </summary>
        public LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint TooltipBackground { get; private set; }
        public LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint TooltipText { get; private set; }
        private const float axisTextSize = 11f;
        private const double gaugeRingWidth = 14;    // a specification ring — reads as an instrument arc
        private const double donutRingWidth = 24;    // share-of-whole donuts: a fatter ring inside the fixed radius

        // Ageing ramp: every slab gets its own hue, blending evenly across blue → teal → amber → coral,
        // so the donut and its legend swatches stay one list. Computed once in the constructor.
        private readonly SKColor[] ageingRamp;
        /// <summary>
        /// Fixed grey for the single ring drawn when a total exists but its ageing buckets give no
        /// positive sum to split into shares.
        /// </summary>
        private static readonly SKColor ageingNeutral = new SKColor(100, 116, 139);
        #endregion

        #region "Ageing slabs"
        /// <summary>
        /// The upper day boundary of each ageing slab, ascending, one per setting line.
        /// </summary>
        private int[] _ageingToThresholds;

        /// <summary>Bucket labels derived from the setting — one slab per setting line, plus the overflow bucket for anything older than the last one.</summary>
        private string[] _ageingLabels;

        /// <summary>
        /// Reads the ageing slabs in a single call: slot 11 carries the line count and each line is
        /// a (from, till) pair. Falls back to five 30-day slabs when the settings cannot be read.
        /// </summary>
        private void loadAgeingSlabs()
        {
            // Collects the from and till day for each slab line. lines starts at 5 so the label
            // loop still has a count if only the catch path runs.
            var fromDays = new List<int>();
            var toDays = new List<int>();
            int lines = 5;
            try
            {
                // The setting arrives as a late-bound array. A cast failure or any other exception
                // here drops to the catch and the fixed five-slab default.
                dynamic arr = BusyObj.os.GetAgeingSlabs(9, 0);
                var a = (Array)arr;
                int lb = a.GetLowerBound(0);
                // Reads a 1-based slot relative to the array's own lower bound. Any unreadable or
                // non-numeric slot counts as 0 instead of aborting the whole read.
                int gv(int idx) { try { return Convert.ToInt32(a.GetValue(lb + idx - 1)); } catch { return 0; } }
                lines = gv(11);
                // The line count is only trusted from 1 to 5 inclusive. Zero, negative or larger
                // counts fall back to 5 lines.
                if (lines < 1 || lines > 5) lines = 5;
                for (int i = 0; i < lines; i++)
                {
                    fromDays.Add(gv(1 + i * 2));
                    toDays.Add(gv(2 + i * 2));
                }
            }
            catch
            {
                // Both lists are cleared first because the try block may have added some lines
                // before it failed. The default then gives 0–30, 31–60, 61–90, 91–120 and 121–150.
                fromDays.Clear(); toDays.Clear(); lines = 5;
                var fb = new[] { 0, 31, 61, 91, 121 }; var tb = new[] { 30, 60, 90, 120, 150 };
                for (int i = 0; i < 5; i++) { fromDays.Add(fb[i]); toDays.Add(tb[i]); }
            }

            // The till days become the thresholds passed to the ageing query. With the default
            // slabs, the labels are the five ranges plus "≥151 d", so there is always one more
            // label than threshold.
            _ageingToThresholds = toDays.ToArray();
            var labels = new List<string>();
            for (int i = 0; i < lines; i++) labels.Add($"{fromDays[i]}–{toDays[i]} d");
            labels.Add($"≥{toDays[lines - 1] + 1} d"); // the overflow bucket
            _ageingLabels = labels.ToArray();
        }

        /// <summary>Evenly spreads the ramp hues along the bucket count: 4 buckets get the four palette
        /// hues exactly, any other count interpolates along the same path.</summary>
        private SKColor[] buildRamp(int n)
        {
            // The four palette hues form the path the ramp runs along. They have to be assigned
            // before this is called, which the constructor's order ensures.
            var corners = new[] { colBlue, colTeal, colAmber, colCoral };
            // A single bucket gets plain blue. This also avoids the division by n−1 = 0 below.
            if (n <= 1) return new[] { corners[0] };
            var ramp = new SKColor[n];
            for (int i = 0; i < n; i++)
            {
                // Position along the three corner-to-corner segments. For n = 6 the positions are
                // 0, 0.6, 1.2, 1.8, 2.4 and 3.0.
                double pos = (double)i / (n - 1) * (corners.Length - 1);
                // Clamping to the last segment keeps the final position (3.0) in segment 2 with
                // fraction 1, so the last bucket is exactly coral instead of reading past the
                // corners array.
                int seg = Math.Min((int)pos, corners.Length - 2);
                ramp[i] = lerp(corners[seg], corners[seg + 1], pos - seg);
            }
            return ramp;
        }

        private static SKColor lerp(SKColor a, SKColor b, double f)
        {
            // Interpolates each channel separately and rounds it. f is 0 for colour a and 1 for
            // colour b. Alpha is always fully opaque.
            byte L(byte x, byte y) => (byte)Math.Round(x + (y - x) * f);
            return new SKColor(L(a.Red, b.Red), L(a.Green, b.Green), L(a.Blue, b.Blue), 255);
        }
        #endregion

        /// <summary>
        /// Builds the palette, reads the ageing slabs and paints placeholder figures; the live
        /// figures arrive through <see cref="ReloadForPeriod"/>.
        /// </summary>
        public frmDashboardGraphViewModel()
        {
            // The starting filter is the current month from its first day to today. Both centre
            // font sizes and the refresh indicator get values before any binding reads them.
            _currentDateFilterKey = DateFilterKey.ThisMonth;
            _dateFilterLabel = "Current Month";
            _filterFrom = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            _filterTo = DateTime.Today;
            _receivablesCentreFontSize = 19;
            _payablesCentreFontSize = 19;
            _refreshingVisibility = Visibility.Collapsed;

            // The theme is read once, so a theme change after construction does not recolour this
            // instance. Every palette colour has a dark and a light variant, except the muted ink.
            isDark = ThemeManager.IsDarkMode;
            colBlue = SKColor.Parse(isDark ? "#5A93CC" : "#4785C9");
            colIndigo = SKColor.Parse(isDark ? "#8482CC" : "#6E6CBE");
            colTeal = SKColor.Parse(isDark ? "#74B4CE" : "#5BA7C9");
            colCoral = SKColor.Parse(isDark ? "#E07385" : "#DD6072");
            colAmber = SKColor.Parse(isDark ? "#E0A85A" : "#DD9E45");
            colGreen = SKColor.Parse(isDark ? "#6BC088" : "#5DAF79");
            colViolet = SKColor.Parse(isDark ? "#B085CE" : "#9E75C2");
            colInk = SKColor.Parse(isDark ? "#F5F5F7" : "#1D1D1F");
            colMuted = SKColor.Parse("#8E8E93");
            colGrid = SKColor.Parse(isDark ? "#3A3A3C" : "#EDEDF0");
            colTrack = SKColor.Parse(isDark ? "#3A3A3C" : "#E5E5EA");
            loadAgeingSlabs();  // ageingRamp and every ageing axis need the slabs below
            // The ramp has one hue per ageing label (slab lines plus overflow), so ageingDonut and
            // ageingLegend can index it in step with _ageingLabels.
            ageingRamp = buildRamp(_ageingLabels.Length);

            // The tooltip text uses colInk, so it must come after the palette is set.
            TooltipBackground = new SolidColorPaint(isDark ? SKColor.Parse("#2C2C2E") : SKColors.White);
            TooltipText = new SolidColorPaint(colInk);

            // The build methods run first because they also create axes, sparkline axes and
            // low-stock weights that initEmptyState leaves alone. initEmptyState then overwrites
            // only the changing values and series.
            buildKpiText();             // comma-formatted amounts + ▲/▼ trend badges + coloured rails
            buildSparklines();          // trend sparkline series
            buildWaterfall(33482185.81, 13673439.42); // display values until the loader wires the real figures
            buildAgeingDonuts();        // share-of-total donuts + legends
            buildLiquidityCoverage(12946155.24, 11988301.8);
            buildUnmovedGauge(212, 900); // display values until the loader wires the real figures
            buildPendingDocuments(75, 3); // display values until the loader wires e-invoice / e-way counts
            buildLowStock();            // display value until the loader wires the real figure
            initEmptyState();           // blank every tile until the live load lands

            // The e-documents tile is shown only when e-way bills or e-invoices are enabled.
            bool ewayVisible = CompSettings.EWayBillReqd || CompSettings.EInvoiceReq;
            // PendingDocsVisibility, the LowStock column settings and HelplineRow are plain
            // auto-properties with no change notification. They are set once here, before the view
            // binds to them.
            PendingDocsVisibility = ewayVisible ? Visibility.Visible : Visibility.Collapsed;
            LowStockColumn = 3;
            LowStockColumnSpan = 1;
            HelplineRow = ewayVisible ? 3 : 2;   // the helpline row depends on whether the e-documents tile takes a slot

            // The group code has to be resolved before any command can build report options.
            setVchSeriesGrpCode();
            initClickCommands();

        }
        /// <summary>
        /// Puts every changing tile in an empty state: dashes for amounts, no glyph, faint rails,
        /// empty series and legends. The sparkline series and all axes keep what the constructor's
        /// build calls produced.
        /// </summary>
        void initEmptyState()
        {
            SalesValue = PurchasesValue = MarginValue = CashValue = "—";
            var emptyBadge = new TrendBadgeInfo { Glyph = "", Foreground = toBrush(colMuted), Background = toBrush(SKColors.Transparent) };
            SalesTrendBadge = PurchasesTrendBadge = MarginTrendBadge = CashTrendBadge = emptyBadge;
            var faintRail = toBrush(colGrid);
            SalesRailBrush = PurchasesRailBrush = MarginRailBrush = CashRailBrush = faintRail;
            CashValueBrush = toBrush(colInk);
            WaterfallSeries = new ISeries[0];
            NetFlowValue = "—"; NetFlowBadge = "Net —"; NetFlowCaption = "";
            ReceivablesDonutSeries = new ISeries[0]; PayablesDonutSeries = new ISeries[0];
            PayablesCentreValue = ReceivablesCentreValue = "—";
            ReceivablesLegend = new AgeingLegendRow[0]; PayablesLegend = new AgeingLegendRow[0];
            // The unmoved gauge shows a full grey track instead of an empty chart, so the ring
            // outline stays visible.
            UnmovedGaugeSeries = singleRing(colTrack);
            UnmovedCount = "—"; UnmovedShare = "";
            LiquiditySeries = new ISeries[0]; LowStockValue = "—";
            PendingDocsSeries = new ISeries[0]; PendingDocsBadge = "";
        }

        /// <summary>
        /// Entry point for a period change. It records the period and key and then starts the
        /// background load; the call returns before any figure changes.
        /// </summary>
        public void ReloadForPeriod(DateTime from, DateTime to, DateFilterKey key = DateFilterKey.ThisMonth)
        {
            // The Last 7/30 Days presets start one day earlier here.
            if (key == DateFilterKey.Last7Days || key == DateFilterKey.Last30Days)
            {
                from = from.AddDays(-1);
            }
            // These stored dates feed every report opened from a tile, so the reports match the
            // period the tiles show.
            currStartDate = from;
            currEndDate = to;
            _currentDateFilterKey = key;
            loadLiveFinancials(from, to);
        }
        /// <summary>
        /// Tile click commands, created in initClickCommands during construction.
        /// </summary>
        public ICommand ViewSalesReportCommand { get; private set; }
        public ICommand ViewPurchasesReportCommand { get; private set; }
        public ICommand ViewCashCommand { get; private set; }
        public ICommand ViewBankCommand { get; private set; }
        public ICommand ViewReceivablesCommand { get; private set; }
        public ICommand ViewPayablesCommand { get; private set; }
        public ICommand ViewStockUnmovedCommand { get; private set; }
        public ICommand ViewLowStockCommand { get; private set; }
        /// <summary>
        /// Each command maps to a parameterless handler that launches one report with options from
        /// createRepoptions.
        /// </summary>
        void initClickCommands()
        {
            ViewSalesReportCommand = new RelayCommand(viewSalesReport);
            ViewPurchasesReportCommand = new RelayCommand(viewPurchasesReport);
            ViewCashCommand = new RelayCommand(viewCash);
            ViewBankCommand = new RelayCommand(viewBank);
            ViewReceivablesCommand = new RelayCommand(viewReceivablesAlert);
            ViewPayablesCommand = new RelayCommand(viewPayablesAlert);
            ViewStockUnmovedCommand = new RelayCommand(viewStockUnmoved);
            ViewLowStockCommand = new RelayCommand(viewLowStock);
        }
        /// <summary>
        /// Every handler saves the dashboard's filter key through ReportGridView before launching,
        /// and then passes a report id together with the options built for that same id.
        /// </summary>
        private void viewSalesReport()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            ReportLauncher.LaunchSubReport(21, createRepoptions(21, null, 9));
        }
        private void viewPurchasesReport()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            ReportLauncher.LaunchSubReport(21, createRepoptions(21, null, 2));
        }
        private void viewCash()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            // Report 15 is opened with account group code 111 here and 112 in viewBank. Otherwise
            // the options are identical.
            ReportLauncher.LaunchSubReport(15, createRepoptions(15, new OptionsDTO() { accGrpCode = 111 }));
        }
        private void viewBank()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            ReportLauncher.LaunchSubReport(15, createRepoptions(15, new OptionsDTO() { accGrpCode = 112 }));
        }
        private void viewReceivablesAlert()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            // With CompSettings.BillByBill the pending-bills report 201 opens; without it, the
            // amount report 200 opens. The payables handler makes the same choice with isPayable
            // set.
            if(CompSettings.BillByBill)
            {
                ReportLauncher.LaunchSubReport(201, createRepoptions(201, new OptionsDTO() { isPayable = false, isPending = true }));
            }
            else
            {
                ReportLauncher.LaunchSubReport(200, createRepoptions(200, new OptionsDTO() { isPayable = false }));
            }
        }
        private void viewPayablesAlert()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            if (CompSettings.BillByBill)
            {
                ReportLauncher.LaunchSubReport(201, createRepoptions(201, new OptionsDTO() { isPayable = true, isPending = true }));
            }
            else
            {
                ReportLauncher.LaunchSubReport(200, createRepoptions(200, new OptionsDTO() { isPayable = true }));
            }
        }
        /// <summary>
        /// The two stock reports take no extra options, so createRepoptions works from the report
        /// id and the stored period alone.
        /// </summary>
        private void viewStockUnmoved()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            ReportLauncher.LaunchSubReport(1061, createRepoptions(1061, null));
        }

        private void viewLowStock()
        {
            ReportGridView.SaveDateFilterKey(_currentDateFilterKey);
            ReportLauncher.LaunchSubReport(1065, createRepoptions(1065, null));
        }
        /// <summary>
        /// Turns the name returned by the permission policy into a voucher-series group master
        /// code, using the IfExist lookup of MasterHelper.
        /// </summary>
        private void setVchSeriesGrpCode()
        {
            vchSeriesGrpCode = MasterHelper.masterName2CodeIfExist(GeneralPermissionPolicy.vchSeriesGrpName().Invoke(), MasterConstants.VCH_SERIES_GRP_MAST);
        }

        // Oldest Tran3 date, fetched once and cached for the VM's lifetime.
        private DateTime getTran3OldestDate()
        {
            // Reports 200 and 201 call this twice per build. The service is only asked once per
            // view-model instance.
            if (_tran3OldestDate == null)
            {
                _tran3OldestDate = new DashboardService().getOldestTran3Date();
            }
            return _tran3OldestDate.Value;
        }

        /// <summary>
        /// Builds the options for one report id. Ids 15, 200 and 201 need a non-null optionsDTO,
        /// and id 21 uses vchType to choose between the purchase and sale registers.
        /// </summary>
        private RepOptionsDTO createRepoptions(int repid, OptionsDTO optionsDTO = null, int vchType = 0)
        {
            // When the policy returns true, reports get the stored group code; when it returns
            // false, they get 0.
            int localVchSeriesGrpCode = GeneralPermissionPolicy.disableVchSeriesGrpFilterOnReports().Invoke() ? vchSeriesGrpCode : 0;
            switch (repid)
            {
                // Report 15 covers the stored period, with optionsDTO.accGrpCode as the first
                // master code and MasterRange 2.
                case 15:
                    return new RepOptionsDTO
                    {
                        RepID = repid, StartDate = currStartDate, EndDate = currEndDate, RepDate = currEndDate, AnyStartDate = currStartDate,
                        AnyEndDate = currEndDate, MasterRange = 2, tmpMasterCode1 = optionsDTO.accGrpCode, tmpVchSeriesGrpCode = localVchSeriesGrpCode
                    };
                // Report 200 runs from the oldest Tran3 date rather than the period start, so it
                // covers all outstanding amounts up to the period end. isPayable switches the
                // caption, the prompt text and tmpAmtType (2 for payable, 1 for receivable).
                case 200:
                    return new RepOptionsDTO {
                        RepID = repid, Caption = optionsDTO.isPayable ? "Amount Payable": "Amount Receivable", StartDate = getTran3OldestDate(), EndDate = currEndDate, RepDate=currEndDate,
                        AnyStartDate = getTran3OldestDate(), AnyEndDate = currEndDate, AnyRepDate = currEndDate, AccRange = 3, ShowVal = true,
                        FixFilterAmtType = true, StrCustomAction1 = optionsDTO.isPayable ? "Amount Payable for": "Amount Receivable for", CustomAction1Value = 1,
                        CustomAction1Items = new List<string> { "All Accounts", "Group of Accounts" }, CustomAction1Values = new List<int> { 1, 2 },
                        tmpAmtType = optionsDTO.isPayable ? 2 : 1, tmpMasterType1 = MasterConstants.AGRP_MAST, tmpRecType1 = 2, tmpVchSeriesGrpCode = localVchSeriesGrpCode
                    };
                // Report 201 also starts at the oldest Tran3 date. isPayable chooses the caption,
                // tmpAmtType and tmpVchType (2 or 9). isPending gives EntryStatus 1, otherwise 2.
                // The record type follows CompSettings.BillByBillForAllAcc (205 or 204).
                case 201:
                    return new RepOptionsDTO
                    {
                        RepID = repid, Caption = optionsDTO.isPayable ? "Bills Payable" : "Bills Receivable", StartDate = getTran3OldestDate(), EndDate = currEndDate,RepDate = currEndDate,
                        AnyStartDate = getTran3OldestDate(), AnyEndDate = currEndDate, AnyRepDate = currEndDate, MasterRange = 3, ShowVal = true,
                        CustomAction1Value = 3,  CustomAction1Items = new List<string> { "One Account", "Group of Account", "All Account" },
                         CustomAction2Value = 1, Bool5 = false, Bool7 = false,
                        tmpMasterType1 = MasterConstants.AGRP_MAST, tmpRecType1 = CompSettings.BillByBillForAllAcc ? 205 : 204,
                        tmpMasterType3 = MasterConstants.STATE_MAST ,tmpRecType3 = 56,
                        tmpAmtType = optionsDTO.isPayable ? 2 : 1, tmpVchType = optionsDTO.isPayable ? 2 : 9,
                        EntryStatus = optionsDTO.isPending ? 1 : 2, Chs1 = "D", tmpVchSeriesGrpCode = localVchSeriesGrpCode
                    };
                // Report 1061 runs over the stored period with zero rows included and the three
                // custom-column blocks set.
                case 1061:
                    return new RepOptionsDTO
                    {
                        RepID = repid, StartDate = currStartDate, EndDate = currEndDate, RepDate = currEndDate, AnyStartDate = currStartDate,
                        AnyEndDate = currEndDate, ItemRange = 1, Int1 = 1, ItemRangeItems = new List<string> { "All Items", "Group of Items" }, ItemRangeValues = new List<int> { 1, 2 },
                        MCRange = 3, MasterRange = 3, IncludeZero = true, BlockAccMastInReportForCustomColumn = true,
                        BlockInvVchInReportForCustomColumn = true, BlockAccVchInReportForCustomColumn = true, tmpVchSeriesGrpCode = localVchSeriesGrpCode
                    };
                // Report 1065 uses format 1 with item-group and warehouse choices, and the same
                // custom-column blocks as 1061.
                case 1065:
                    return new RepOptionsDTO
                    {
                        RepID = repid, StartDate = currStartDate, EndDate = currEndDate, RepDate = currEndDate, AnyStartDate = currStartDate,
                        AnyEndDate = currEndDate, FormatType = 1, CustomAction1Value = 1, CustomAction1Items = new List<string> { "All Items", "Group of Items", "Selected Items" },
                        CustomAction1Values = new List<int> { 1, 2, 3 }, Int1 = 1, CustomAction2Value = 3, CustomAction2Items = new List<string> { "One WH", "Group of WH", "All WH" },
                        CustomAction2Values = new List<int> { 1, 2, 3 }, MasterRange = 3, tmpMasterType1 = MasterConstants.IGRP_MAST, tmpRecType1 = 4, tmpMasterType2 = MasterConstants.MC_MAST, tmpRecType2 = 10,
                        Chs1 = "T", tmpChsList = "TtBb", BlockAccMastInReportForCustomColumn = true, BlockInvVchInReportForCustomColumn = true,
                        BlockAccVchInReportForCustomColumn = true, tmpVchSeriesGrpCode = localVchSeriesGrpCode
                    };
                // Report 21 starts from the options the registry entry for a menu code
                // initialises, then overrides the dates, caption, group code and Bool4. If the
                // entry or its initializer is missing, the null-conditional calls skip the
                // initialisation and only the overrides apply.
                case 21:
                    if(vchType == VoucherConstants.PURCHASE)
                    {
                        RepOptionsDTO purchaseRegOptionsDTO = new RepOptionsDTO { RepID = repid};
                        // The registry entry has to be looked up before the dates are set, because
                        // InitializeOptions could otherwise overwrite them.
                        var grepPurchaseRegisterStruct = ReportRegistry.GetByMenuCode("M09-02-06");
                        grepPurchaseRegisterStruct?.InitializeOptions?.Invoke(purchaseRegOptionsDTO);
                        purchaseRegOptionsDTO.StartDate = currStartDate;
                        purchaseRegOptionsDTO.EndDate = currEndDate;
                        purchaseRegOptionsDTO.AnyStartDate = currStartDate;
                        purchaseRegOptionsDTO.AnyEndDate = currEndDate;
                        purchaseRegOptionsDTO.Caption = "Purchase Register";
                        purchaseRegOptionsDTO.tmpVchSeriesGrpCode = localVchSeriesGrpCode;
                        purchaseRegOptionsDTO.Bool4 = true;
                        return purchaseRegOptionsDTO;
                    }
                    else if(vchType == VoucherConstants.SALE)
                    {
                        RepOptionsDTO salesRegOptionsDTO = new RepOptionsDTO { RepID = repid };
                        var grepSaleRegisterStruct = ReportRegistry.GetByMenuCode("M09-02-05");
                        grepSaleRegisterStruct?.InitializeOptions?.Invoke(salesRegOptionsDTO);
                        salesRegOptionsDTO.StartDate = currStartDate;
                        salesRegOptionsDTO.EndDate = currEndDate;
                        salesRegOptionsDTO.AnyStartDate = currStartDate;
                        salesRegOptionsDTO.AnyEndDate = currEndDate;
                        salesRegOptionsDTO.Caption = "Sales Register";
                        salesRegOptionsDTO.tmpVchSeriesGrpCode = localVchSeriesGrpCode;
                        salesRegOptionsDTO.Bool4 = true;
                        return salesRegOptionsDTO;
                    }
                    // A vchType matching neither constant leaves the switch, like an unknown id,
                    // and gets the default options below.
                    break;
            }
            // Fallback for unrecognised ids and vchTypes: a fresh RepOptionsDTO with no fields set
            // here.
            return new RepOptionsDTO();
        }

        /// <summary>
        /// One pass feeding every graph-page tile — Sales, Purchases, Receipts, Payments,
        /// Cash + Bank, Receivables, Payables and Ageing together. Runs the queries off the UI
        /// thread and publishes the finished figures in one go.
        /// </summary>
        void loadLiveFinancials(DateTime cStart, DateTime cEnd)
        {
            // Set on the calling thread before the task starts, so the indicator shows at once.
            // Every later path collapses it through the dispatcher.
            RefreshingVisibility = Visibility.Visible;
            // The key and thresholds are copied before Task.Run so that the background work reads
            // one consistent snapshot even if a later reload changes the fields.
            var key = _currentDateFilterKey;
            var thresholds = _ageingToThresholds;
            // Every value is computed on one task; the UI thread only publishes the finished figures.
            Task.Run(() =>
            {
                // In parallel mode each tile runs on its own scoped service; otherwise every tile
                // shares the main one.
                var scoped = new List<Controller.Services.DashboardService>();
                // The parallel flag is read once per load. It decides both how next() hands out
                // services and whether the tiles run concurrently or one after another.
                bool scopedMode = Controller.Services.DashboardService.ShouldRunParallel;
                Controller.Services.DashboardService main = null;
                // In sequential mode every tile gets main, which is assigned before any tile runs.
                // In parallel mode each call creates a scoped service and records it for disposal.
                Controller.Services.DashboardService next()
                {
                    if (!scopedMode)
                    {
                        return main;
                    }
                    var fresh = Controller.Services.DashboardService.CreateScoped();
                    // Tiles call next() from several pool threads at once, so the shared list is
                    // only changed under its lock.
                    lock (scoped)
                    {
                        scoped.Add(fresh);
                    }
                    return fresh;
                }
                try
                {
                    var timings = new ConcurrentBag<(string label, long ms)>();

                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    // The main service's setup is timed on its own.
                    var setupWatch = System.Diagnostics.Stopwatch.StartNew();
                    // main is built and timed on every load, in either mode. Its timing is the
                    // "setup" entry of the log.
                    main = new Controller.Services.DashboardService();
                    main.setPrivateFields();
                    setupWatch.Stop();
                    timings.Add(("setup(cold-init, first open only)", setupWatch.ElapsedMilliseconds));
                    // Each tile writes only its own variables, and they are read only after every
                    // tile has finished, so the tiles need no locking among themselves.
                    double sales = 0, purchases = 0, receipts = 0, payments = 0, cash = 0, bank = 0;
                    int unmoved = 0, totalItems = 0, lowStock = 0, eInvoice = 0, eWay = 0;
                    Domain.DTOs.ReceivablesPayablesDTO recPay = null;
                    Domain.DTOs.ReceivablesAgeingDTO ageing = null;
                    double pSales = 0, pPurch = 0, pCash = 0, pBank = 0;

                    // A comparison filter also loads the previous period, so the headline basis
                    // becomes the change against it.
                    bool compare = isCompareMode(key);
                    var pStart = cStart;
                    var pEnd = cEnd;
                    // For example, with ThisMonth starting on the 1st, pStart and pEnd become the
                    // previous calendar month. For keys without comparison they stay equal to the
                    // current period and are never queried.
                    if (compare)
                    {
                        previousPeriod(key, cStart, cEnd, out pStart, out pEnd);
                    }

                    var work = new List<Action>();
                    // Each tile times itself; a failing tile still records its timing.
                    Action task(string label, Action work_) => () =>
                    {
                        var t = System.Diagnostics.Stopwatch.StartNew();
                        try { work_(); } finally { t.Stop(); timings.Add((label, t.ElapsedMilliseconds)); }
                    };
                    // The second getSalePurchaseNet call over the previous period only happens in
                    // compare mode, and on the same service as the current call.
                    work.Add(task("sales+purchase", () =>
                    {
                        var d = next();
                        double s = 0, p = 0;
                        d.getSalePurchaseNet(cStart, cEnd, ref s, ref p);
                        sales = s; purchases = p;
                        double ps = 0, pp = 0;
                        if (compare)
                        {
                            d.getSalePurchaseNet(pStart, pEnd, ref ps, ref pp);
                            pSales = ps; pPurch = pp;
                        }
                    }));
                    // Receipts and payments cover the current period only; the waterfall has no
                    // comparison.
                    work.Add(task("receipts+payments", () =>
                    {
                        var d = next();
                        receipts = d.getTotalReceiptAmtAsDouble(cStart, cEnd);
                        payments = d.getTotalPaymentAmtAsDouble(cStart, cEnd);
                    }));
                    // Balances are taken at the period end, and in compare mode also at the
                    // previous period's end, so cashBasis can be a change in closing balance.
                    work.Add(task("cash+bank", () =>
                    {
                        var d = next();
                        // Closing balances are negated for display.
                        cash = d.getClosingBalanceOfCashAccounts(cEnd) * -1;
                        bank = d.getClosingBalanceOfBankAccounts(cEnd) * -1;
                        // Same computation dated at the end of the comparison period.
                        if (compare)
                        {
                            pCash = d.getClosingBalanceOfCashAccounts(pEnd) * -1;
                            pBank = d.getClosingBalanceOfBankAccounts(pEnd) * -1;
                        }
                    }));
                    work.Add(task("receivables+ageing", () =>
                    {
                        var d = next();
                        // The thresholds snapshot defines the buckets. includeZeroBalance is
                        // passed as true, and the bucket sums become the headline totals when
                        // either is non-zero.
                        ageing = d.getReceivablesPayablesAgeing(cEnd, thresholds, includeZeroBalance: true);
                        double ar = ageing.receivable.Sum();
                        double ap = ageing.payable.Sum();
                        // Headline totals come from the ageing buckets; the plain query is the
                        // fallback when the buckets are empty.
                        recPay = ar == 0.0 && ap == 0.0
                            ? d.getReceivablesAndPayables(cStart, cEnd)
                            : new Domain.DTOs.ReceivablesPayablesDTO { receivables = ar, payables = ap };
                    }));
                    // The unmoved count covers the period, and the total item count is the gauge's
                    // denominator; buildUnmovedGauge clamps the ratio.
                    work.Add(task("unmoved+itemCount", () =>
                    {
                        var d = next();
                        unmoved = d.getTotalUnmovedItemsFast(cStart, cEnd);
                        totalItems = d.getTotalItemsCount();
                    }));
                    work.Add(task("lowStock", () =>
                    {
                        var d = next();
                        lowStock = d.getTotalItemBelowMinQty(cEnd);
                    }));
                    // The e-document tiles are only queued when the matching setting is on. A
                    // disabled type keeps a count of 0 for the pending-documents chart.
                    if (CompSettings.EWayBillReqd)
                    {
                        work.Add(task("eway", () => { var d = next(); eWay = d.getEwayBillCount(cStart, cEnd); }));
                    }
                    if (CompSettings.EInvoiceReq)
                    {
                        work.Add(task("einvoice", () => { var d = next(); eInvoice = d.getEinvoiceCount(cStart, cEnd); }));
                    }

                    if (scopedMode)
                    {
                        // WaitAll throws an AggregateException if any tile failed. Control then
                        // goes to the outer catch, so none of the figures from this run are
                        // published.
                        Task.WaitAll(work.Select(w => Task.Run(w)).ToArray());
                    }
                    else
                    {
                        // Without parallel mode the tiles run one after another on the main service.
                        foreach (var w in work)
                        {
                            w();
                        }
                    }

                    sw.Stop();
                    // Timings go to dashboard_timing.log, falling back to the temp folder.
                    try
                    {
                        // Entries are sorted slowest first under a header with the total and the
                        // mode. Writing goes to the application folder, then to the temp folder,
                        // and any failure in either is swallowed.
                        var detail = timings.OrderByDescending(t => t.ms).Select(t => $"    {t.label} = {t.ms} ms");
                        string line = $"[{DateTime.Now:HH:mm:ss}] total={sw.ElapsedMilliseconds} ms  parallel={scopedMode}\r\n" + string.Join("\r\n", detail) + "\r\n";
                        string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dashboard_timing.log");
                        try { System.IO.File.AppendAllText(path, line); }
                        catch { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dashboard_timing.log"), line); }
                    }
                    catch { /* diagnostics only */ }

                    // Margin uses the raw sales − purchases figure before any headline
                    // change-versus-previous-period substitution below.
                    double margin = sales - purchases;
                    double cashBank = cash + bank;
                    double salesBasis = sales, purchasesBasis = purchases, marginBasis = margin, cashBasis = cashBank;
                    // Example: sales 100, purchases 60, pSales 80, pPurch 50. Then margin is 40,
                    // salesBasis 20, purchasesBasis 10, and marginBasis 40 − 30 = 10. The tiles
                    // still show 100, 60 and 40, while the badges show ▲.
                    if (compare)
                    {
                        salesBasis = sales - pSales;
                        purchasesBasis = purchases - pPurch;
                        marginBasis = margin - (pSales - pPurch);
                        cashBasis = cashBank - (pCash + pBank);
                    }

                    // Property setters and brush creation run on the UI thread. If there is no
                    // Application or dispatcher, nothing is published and the indicator is left as
                    // it is.
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            SalesValue = DashboardGraphData.ShortAmount(sales);
                            PurchasesValue = DashboardGraphData.ShortAmount(purchases);
                            MarginValue = DashboardGraphData.ShortAmount(margin);
                            CashValue = DashboardGraphData.ShortAmount(cashBank);
                            // Rail, ▲/▼ badge and the cash accent all follow the headline basis above.
                            applyKpiTrend(salesBasis, purchasesBasis, marginBasis, cashBasis);
                            buildWaterfall(receipts, payments);
                            // toSharePercent returns null when the buckets sum to zero or less.
                            // The apply methods then fall back to a neutral ring or an empty
                            // chart, depending on the headline total.
                            applyReceivablesAgeing(toSharePercent(ageing.receivable), recPay.receivables);
                            applyPayablesAgeing(toSharePercent(ageing.payable), recPay.payables);
                            buildLiquidityCoverage(recPay.receivables, recPay.payables);
                            buildUnmovedGauge(unmoved, totalItems);
                            LowStockValue = lowStock.ToString("N0");
                            buildPendingDocuments(eInvoice, eWay);
                        }
                        catch (Exception uiEx)
                        {
                            try
                            {
                                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dashboard_timing.log");
                                System.IO.File.AppendAllText(path, $"[{DateTime.Now:HH:mm:ss}] UI_UPDATE_ERROR: {uiEx}\r\n");
                            }
                            catch { /* diagnostics only */ }
                        }
                        finally
                        {
                            RefreshingVisibility = Visibility.Collapsed;
                        }
                    }));
                }
                catch
                {
                    // Non-critical dashboard figures can fail without a dialog box.
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() =>
                    {
                        RefreshingVisibility = Visibility.Collapsed;
                    }));
                }
                finally
                {
                    // The scoped services are released once every tile has finished.
                    foreach (var d in scoped)
                    {
                        try { d.disposeDashboardRepository(); } catch { }
                    }
                }
            });
        }

        #region "Shared bindings / value helpers"

        /// <summary>
        /// Filter bindings that notify on every set, including assignments from the view.
        /// </summary>
        public string DateFilterLabel { get => _dateFilterLabel; set { _dateFilterLabel = value; onPropertyChanged(nameof(DateFilterLabel)); } }
        public DateTime? FilterFrom { get => _filterFrom; set { _filterFrom = value; onPropertyChanged(nameof(FilterFrom)); } }
        public DateTime? FilterTo { get => _filterTo; set { _filterTo = value; onPropertyChanged(nameof(FilterTo)); } }


        
        #endregion

        #region "Headline KPI strip (KPI strip value binding)"
        /// <summary>
        /// Headline amounts formatted by DashboardGraphData.ShortAmount. The setters are private,
        /// so only this class changes them, and each set raises PropertyChanged.
        /// </summary>
        public string SalesValue { get => _salesValue; private set { _salesValue = value; onPropertyChanged(nameof(SalesValue)); } }
        public string PurchasesValue { get => _purchasesValue; private set { _purchasesValue = value; onPropertyChanged(nameof(PurchasesValue)); } }
        public string MarginValue { get => _marginValue; private set { _marginValue = value; onPropertyChanged(nameof(MarginValue)); } }
        public string CashValue { get => _cashValue; private set { _cashValue = value; onPropertyChanged(nameof(CashValue)); } }

        // Trend badge per KPI tile.
        public TrendBadgeInfo SalesTrendBadge { get => _salesTrendBadge; private set { _salesTrendBadge = value; onPropertyChanged(nameof(SalesTrendBadge)); } }
        public TrendBadgeInfo PurchasesTrendBadge { get => _purchasesTrendBadge; private set { _purchasesTrendBadge = value; onPropertyChanged(nameof(PurchasesTrendBadge)); } }
        public TrendBadgeInfo MarginTrendBadge { get => _marginTrendBadge; private set { _marginTrendBadge = value; onPropertyChanged(nameof(MarginTrendBadge)); } }
        public TrendBadgeInfo CashTrendBadge { get => _cashTrendBadge; private set { _cashTrendBadge = value; onPropertyChanged(nameof(CashTrendBadge)); } }

        // Accent rail per KPI tile: blue when the basis is up, coral when it is down.
        public Brush SalesRailBrush { get => _salesRailBrush; private set { _salesRailBrush = value; onPropertyChanged(nameof(SalesRailBrush)); } }
        public Brush PurchasesRailBrush { get => _purchasesRailBrush; private set { _purchasesRailBrush = value; onPropertyChanged(nameof(PurchasesRailBrush)); } }
        public Brush MarginRailBrush { get => _marginRailBrush; private set { _marginRailBrush = value; onPropertyChanged(nameof(MarginRailBrush)); } }
        public Brush CashRailBrush { get => _cashRailBrush; private set { _cashRailBrush = value; onPropertyChanged(nameof(CashRailBrush)); } }

        // Cash KPI figure colour: ink normally, coral when the cash basis is negative.
        public Brush CashValueBrush { get => _cashValueBrush; private set { _cashValueBrush = value; onPropertyChanged(nameof(CashValueBrush)); } }

        /// <summary>
        /// Formats fixed literal sales and purchases figures, plus the margin and cash figures from
        /// DashboardGraphData. It then applies their trend styling, which initEmptyState replaces
        /// with dashes straight afterwards.
        /// </summary>
        void buildKpiText()
        {
            SalesValue = DashboardGraphData.ShortAmount(110591486.11);
            PurchasesValue = DashboardGraphData.ShortAmount(97013005.01);
            MarginValue = DashboardGraphData.ShortAmount(DashboardGraphData.GrossMargin);
            CashValue = DashboardGraphData.ShortAmount(DashboardGraphData.CashAndBank);

            applyKpiTrend(110591486.11, 97013005.01, DashboardGraphData.GrossMargin, DashboardGraphData.CashAndBank);
        }

        // Sets badge, rail and sparkline of every KPI tile from its basis. Called when the page is
        // built and again once loadLiveFinancials has the real figures.
        void applyKpiTrend(double salesBasis, double purchasesBasis, double marginBasis, double cashBasis)
        {
            // Each tile is styled from its own basis. A basis of exactly zero counts as upward, so
            // it gets ▲ and blue.
            SalesTrendBadge = trendBadgeFor(salesBasis);
            SalesRailBrush = railFor(salesBasis);

            PurchasesTrendBadge = trendBadgeFor(purchasesBasis);
            PurchasesRailBrush = railFor(purchasesBasis); // purchases rail follows PURCHASES sign, not margin's

            MarginTrendBadge = trendBadgeFor(marginBasis);
            MarginRailBrush = railFor(marginBasis);

            CashTrendBadge = trendBadgeFor(cashBasis);
            CashRailBrush = railFor(cashBasis);
            // In compare mode cashBasis is the change in closing balance. A positive cash figure
            // that fell against the previous period is therefore drawn in coral.
            CashValueBrush = toBrush(cashBasis >= 0 ? colInk : colCoral); // negative cash IS a warning — read by colour alone

            // Until trend history exists, direction is mirrored to headline basis. The live
            // app passes current-minus-previous deltas when a comparison filter is active.
            SalesSparkSeries = directionalSpark(DashboardGraphData.SalesTrend, salesBasis >= 0);
            // The sparkline data is the fixed DashboardGraphData trend arrays; only the direction
            // and colour come from the live basis.
            PurchasesSparkSeries = directionalSpark(DashboardGraphData.PurchasesTrend, purchasesBasis >= 0);
            MarginSparkSeries = directionalSpark(DashboardGraphData.MarginTrend, marginBasis >= 0);
            CashSparkSeries = directionalSpark(DashboardGraphData.CashTrend, cashBasis >= 0);
        }

        /// <summary>
        /// The background uses the foreground hue at alpha 36 out of 255, giving a faint tint of
        /// the same colour behind the glyph.
        /// </summary>
        TrendBadgeInfo trendBadgeFor(double basis)
        {
            bool up = basis >= 0;
            var fore = up ? colBlue : colCoral;
            return new TrendBadgeInfo { Glyph = up ? "▲" : "▼", Foreground = toBrush(fore), Background = toBrush(fore.WithAlpha(36)) };
        }

        /// <summary>
        /// Uses the same zero-is-up rule as trendBadgeFor, so a tile's rail and badge always agree.
        /// </summary>
        Brush railFor(double basis) => toBrush(basis >= 0 ? colBlue : colCoral);
        #endregion

        #region "Wave 5A — KPI comparison mode + sparklines"

        /// <summary>
        /// Modes for which the previous period can be derived from the chosen span.
        /// </summary>
        private static bool isCompareMode(DateFilterKey key) =>
            key == DateFilterKey.ThisMonth || key == DateFilterKey.ThisFinYear || key == DateFilterKey.Last7Days
            || key == DateFilterKey.ThisQuarter || key == DateFilterKey.ThisWeek;

        /// <summary>
        /// The period to compare against: the whole previous calendar month for This Month, and the
        /// equal-length span just before the chosen one for every other mode.
        /// </summary>
        private static void previousPeriod(DateFilterKey key, DateTime cStart, DateTime cEnd, out DateTime pStart, out DateTime pEnd)
        {
            // This Month compares against the whole previous month. The day before cStart gives
            // that month's last day, and its first day gives pStart, whatever the month's length.
            if (key == DateFilterKey.ThisMonth)
            {
                pEnd = cStart.AddDays(-1);
                pStart = new DateTime(pEnd.Year, pEnd.Month, 1);
                return;
            }
            // Other keys use a span of equal length just before. For example, an 8-day span from
            // day d to d+7 gives pStart = d−8 and pEnd = d−1. The dates are compared without the
            // time of day.
            int length = (int)(cEnd.Date - cStart.Date).TotalDays + 1;
            pEnd = cStart.AddDays(-1);
            pStart = cStart.AddDays(-length);
        }

        /// <summary>
        /// Direction of a series: its last point against its first. Series too short to compare count as rising.
        /// </summary>
        private static bool isRising(double[] series)
        {
            if (series == null || series.Length < 2)
            {
                return true;
            }
            return series[series.Length - 1] >= series[0];
        }

        #endregion

        #region "Sparklines (sparkline visibility switch) — compact trend series inside each KPI tile"

        /// <summary>Sparkline series bindings, always for the current period.</summary>
        public ISeries[] SalesSparkSeries { get => _salesSparkSeries; private set { _salesSparkSeries = value; onPropertyChanged(nameof(SalesSparkSeries)); } }
        public ISeries[] CashSparkSeries { get => _cashSparkSeries; private set { _cashSparkSeries = value; onPropertyChanged(nameof(CashSparkSeries)); } }
        public ISeries[] PurchasesSparkSeries { get => _purchasesSparkSeries; private set { _purchasesSparkSeries = value; onPropertyChanged(nameof(PurchasesSparkSeries)); } }
        public ISeries[] MarginSparkSeries { get => _marginSparkSeries; private set { _marginSparkSeries = value; onPropertyChanged(nameof(MarginSparkSeries)); } }

        public Axis[] SalesSparkXAxes { get; private set; }
        public Axis[] SalesSparkYAxes { get; private set; }
        public Axis[] PurchasesSparkXAxes { get; private set; }
        public Axis[] PurchasesSparkYAxes { get; private set; }
        public Axis[] MarginSparkXAxes { get; private set; }
        public Axis[] MarginSparkYAxes { get; private set; }
        public Axis[] CashSparkXAxes { get; private set; }
        public Axis[] CashSparkYAxes { get; private set; }
        static Axis[] hiddenAxis() => new[] { new Axis { IsVisible = false } };

        /// <summary>
        /// Runs once from the constructor. The axis properties have no change notification, so they
        /// have to exist before the view binds.
        /// </summary>
        void buildSparklines()
        {
            // Sparklines need hidden axes too — a default LiveCharts axis still draws its labels.
            SalesSparkXAxes = hiddenAxis();
            SalesSparkYAxes = hiddenAxis();
            PurchasesSparkXAxes = hiddenAxis();
            PurchasesSparkYAxes = hiddenAxis();
            MarginSparkXAxes = hiddenAxis();
            MarginSparkYAxes = hiddenAxis();
            CashSparkXAxes = hiddenAxis();
            CashSparkYAxes = hiddenAxis();

            // applyKpiTrend redraws these with the live bases once the load finishes.
            SalesSparkSeries = directionalSpark(DashboardGraphData.SalesTrend, true);
            PurchasesSparkSeries = directionalSpark(DashboardGraphData.PurchasesTrend, true);
            // Margin and cash take their starting direction from the sign of the
            // DashboardGraphData figures, while sales and purchases start upward.
            MarginSparkSeries = directionalSpark(DashboardGraphData.MarginTrend, DashboardGraphData.GrossMargin >= 0);
            CashSparkSeries = directionalSpark(DashboardGraphData.CashTrend, DashboardGraphData.CashAndBank >= 0);
        }

        /// <summary>One trace per series — a single trace is a directional cue, two competing curves are noise.</summary>
        ISeries[] directionalSpark(double[] values, bool up)
        {
            // The trace is oriented to follow the basis direction.
            var ordered = orientTrend(values, up);
            // A falling basis draws a bare coral line.
            if (!up)
            {
                return new ISeries[] { bareLineSpark(ordered, colCoral) };
            }
            // A rising basis draws a blue line over a fading area, lifted above zero first.
            return new ISeries[] { areaSpark(toPositiveBand(ordered), colBlue) };
        }

        /// <summary>Values unchanged when already non-negative; otherwise shifted so the minimum sits at one,
        /// which keeps every relative change on the trace.</summary>
        static double[] toPositiveBand(double[] values)
        {
            // Example: [-2, 1, 4] has a minimum of −2, so it becomes [1, 4, 7]. The gaps stay the
            // same, and the lowest point sits at 1 above the zero baseline of the area fill. Null
            // and empty arrays are returned unchanged.
            if (values == null || values.Length == 0)
            {
                return values;
            }
            double min = values[0];
            foreach (double v in values)
            {
                if (v < min) { min = v; }
            }
            if (min >= 0)
            {
                return values;
            }
            var shifted = new double[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                shifted[i] = values[i] - min + 1.0;
            }
            return shifted;
        }

        /// <summary>A series whose own direction disagrees with the basis is drawn reversed, so the trace
        /// always runs the way the badge points.</summary>
        static double[] orientTrend(double[] values, bool up)
        {
            if (values == null || values.Length < 2)
            {
                return values;
            }
            // >= binds tighter than ==, so this compares the series' own rise with up. For
            // example, [3,5,4,8] with up false does not match and is returned reversed as
            // [8,4,5,3]. The reversed copy comes from Clone, so the source array is not changed.
            if (values[values.Length - 1] >= values[0] == up)
            {
                return values;
            }
            var reversed = (double[])values.Clone();
            Array.Reverse(reversed);
            return reversed;
        }

        /// <summary>Coloured 2px stroke, no area fill, no markers, no hover.</summary>
        private LiveChartsCore.SkiaSharpView.LineSeries<double> bareLineSpark(double[] values, SKColor colour) => new LiveChartsCore.SkiaSharpView.LineSeries<double>
        {
            Values = values,
            Stroke = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(colour) { StrokeThickness = 2 },
            Fill = null,
            GeometrySize = 0,
            LineSmoothness = 0.4,
            IsHoverable = false
        };

        /// <summary>Coloured 2px stroke over a fill that fades to transparent at the baseline.</summary>
        private LiveChartsCore.SkiaSharpView.LineSeries<double> areaSpark(double[] values, SKColor colour) => new LiveChartsCore.SkiaSharpView.LineSeries<double>
        {
            Values = values,
            Stroke = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(colour) { StrokeThickness = 2 },
            Fill = new LiveChartsCore.SkiaSharpView.Painting.LinearGradientPaint(
                new[] { colour.WithAlpha(90), colour.WithAlpha(0) },
                new SKPoint(0.5f, 0f), new SKPoint(0.5f, 1f)),
            GeometrySize = 0,
            LineSmoothness = 0.6,
            IsHoverable = false
        };
        #endregion

        #region "Waterfall — Receipts minus Payments = Net movement"

        /// <summary>
        /// Receipts, payments and net movement columns on one category axis.
        /// </summary>
        public ISeries[] WaterfallSeries { get => _waterfallSeries; private set { _waterfallSeries = value; onPropertyChanged(nameof(WaterfallSeries)); } }
        public Axis[] WaterfallXAxes { get => _waterfallXAxes; private set { _waterfallXAxes = value; onPropertyChanged(nameof(WaterfallXAxes)); } }
        public Axis[] WaterfallYAxes { get => _waterfallYAxes; private set { _waterfallYAxes = value; onPropertyChanged(nameof(WaterfallYAxes)); } }
        public string NetFlowValue { get => _netFlowValue; private set { _netFlowValue = value; onPropertyChanged(nameof(NetFlowValue)); } }
        public string NetFlowBadge { get => _netFlowBadge; private set { _netFlowBadge = value; onPropertyChanged(nameof(NetFlowBadge)); } }
        public string NetFlowCaption { get => _netFlowCaption; private set { _netFlowCaption = value; onPropertyChanged(nameof(NetFlowCaption)); } }

        /// <summary>
        /// Also runs with the live receipts and payments on every load. The series, both axes and
        /// all three texts are rebuilt in the same unit.
        /// </summary>
        private void buildWaterfall(double receiptsRupees, double paymentsRupees)
        {
            double net = receiptsRupees - paymentsRupees;
            double divisor;
            string unit;
            // The unit is chosen from the largest of receipts, payments and net. For receipts
            // 33,482,185.81 and payments 13,673,439.42 that is Cr, giving 3.35, 1.37 and 1.98 on
            // the axis scale.
            pickMoneyScale(Math.Max(Math.Abs(receiptsRupees), Math.Max(Math.Abs(paymentsRupees), Math.Abs(net))), out divisor, out unit);
            double receipts = receiptsRupees / divisor;
            double payments = paymentsRupees / divisor;
            double netValue = net / divisor;
            // For the figures above the net text is "+₹1.98 Cr", and the caption reads "net inflow
            // · ₹3.35 Cr in, ₹1.37 Cr out".
            string netShort = moneyInUnit(net, divisor, unit, forcePlus: true);

            NetFlowValue = netShort;
            NetFlowBadge = "Net " + netShort;
            // The caption carries in and out as well as the direction of the net.
            NetFlowCaption = (net >= 0 ? "net inflow · " : "net outflow · ")
                + moneyInUnit(receiptsRupees, divisor, unit, forcePlus: false) + " in, "
                + moneyInUnit(paymentsRupees, divisor, unit, forcePlus: false) + " out";

            // The four series stack on the same three categories: riser, receipts, payments and
            // net. Each visible series is non-zero in only one column.
            WaterfallSeries = new ISeries[]
            {
                // An invisible riser lifts the Payments column by the net, so the columns step like a waterfall.
                new StackedColumnSeries<double>
                {
                    // With receipts 10 and payments 4, the net is 6. The transparent riser fills
                    // 0–6 in the Payments column, so the payments bar spans 6–10 and its top lines
                    // up with the receipts bar.
                    Name = "riser", Values = new double[] { 0, netValue, 0 }, Fill = new SolidColorPaint(SKColors.Transparent),
                    MaxBarWidth = 92, IsHoverable = false, IsVisibleAtLegend = false
                },
                waterfallBar("Receipts", new[] { receipts, 0, 0 }, colTeal, unit),
                waterfallBar("Payments", new[] { 0, payments, 0 }, colCoral, unit),
                waterfallBar("Net", new[] { 0, 0, netValue }, colBlue, unit),
            };

            // The labels follow the category order of the value arrays: index 0 is Receipts, 1 is
            // Payments and 2 is Net.
            WaterfallXAxes = new Axis[] { new Axis
            {
                Labels = new[] { "Receipts", "Payments", "Net" }, LabelsPaint = new SolidColorPaint(colMuted), TextSize = 13.0,
                SeparatorsPaint = null // no X gridlines
            } };
            // The axis starts at 0, and tick labels reuse fmtCompact with the unit chosen above.
            WaterfallYAxes = new Axis[] { new Axis
            {
                // Y labels in the unit chosen for this period.
                Labeler = v => fmtCompact(v) + unit,
                LabelsPaint = new SolidColorPaint(colMuted), TextSize = 11.0,
                SeparatorsPaint = new SolidColorPaint(colGrid) { StrokeThickness = 1 },
                MinLimit = 0
            } };
        }

        // Axis labels show the money unit a reader means — ₹ Cr/L/K.
        static void pickMoneyScale(double maxAbsRupees, out double divisor, out string unit)
        {
            // The divisors are 10,000,000 for Cr, 100,000 for L and 1,000 for K. Values below
            // 1,000 keep a divisor of 1 and no unit.
            if (maxAbsRupees >= 10000000) { divisor = 10000000; unit = "Cr"; return; }
            if (maxAbsRupees >= 100000) { divisor = 100000; unit = "L"; return; }
            if (maxAbsRupees >= 1000) { divisor = 1000; unit = "K"; return; }
            divisor = 1; unit = "";
        }
        static string moneyInUnit(double rupees, double divisor, string unit, bool forcePlus)
        {
            // Example: −250,000 with divisor 100,000 and unit "L" gives "−₹2.50 L". With no unit,
            // the whole amount is shown without decimals, such as "₹750".
            string sign = rupees < 0 ? "−" : (forcePlus ? "+" : "");
            double scaled = Math.Abs(rupees) / divisor;
            return unit == "" ? sign + "₹" + scaled.ToString("N0") : sign + "₹" + scaled.ToString("N2") + " " + unit;
        }

        // One decimal when the value is not a whole number.
        static string fmtCompact(double v) => v == Math.Floor(v) ? v.ToString("N0") : v.ToString("N1");

        /// <summary>Waterfall column — 7px rounded corners, with a signed ₹ data label on its own column only.</summary>
        LiveChartsCore.SkiaSharpView.StackedColumnSeries<double> waterfallBar(string name, double[] values, SKColor colour, string unit)
        {
            // The label belongs to the first non-zero column. An all-zero series gets index −1 and
            // an empty label. Payments always read "−"; other bars read "+" unless negative. For
            // example, 3.348 in Cr gives "+₹3.3Cr".
            int labelIndex = Array.FindIndex(values, x => x != 0);
            double amount = labelIndex >= 0 ? values[labelIndex] : 0;
            string label = amount == 0 ? string.Empty
                : (name == "Payments" || amount < 0 ? "−" : "+") + "₹" + fmtCompact(Math.Abs(amount)) + unit;
            return new StackedColumnSeries<double>
            {
                Name = name, Values = values, Fill = new SolidColorPaint(colour),
                Rx = 7, Ry = 7, MaxBarWidth = 92,
                DataLabelsPaint = new SolidColorPaint(colour) { SKTypeface = SKTypeface.FromFamilyName("Segoe UI") },
                DataLabelsSize = gaugeRingWidth,
                DataLabelsPosition = LiveChartsCore.Measure.DataLabelsPosition.Left,
                DataLabelsFormatter = point => (int)Math.Round(point.Coordinate.SecondaryValue) != labelIndex ? string.Empty : label
            };
        }


        #endregion

        #region "Ageing donuts — Receivables & Payables"

        public ISeries[] ReceivablesDonutSeries { get => _receivablesDonutSeries; private set { _receivablesDonutSeries = value; onPropertyChanged(nameof(ReceivablesDonutSeries)); } }
        public ISeries[] PayablesDonutSeries { get => _payablesDonutSeries; private set { _payablesDonutSeries = value; onPropertyChanged(nameof(PayablesDonutSeries)); } }
        /// <summary>
        /// Setting the value also recomputes the centre font size from the new text. The payables
        /// property below works the same way.
        /// </summary>
        public string ReceivablesCentreValue
        {
            get => _receivablesCentreValue;
            private set { _receivablesCentreValue = value; onPropertyChanged(nameof(ReceivablesCentreValue)); ReceivablesCentreFontSize = DashboardGraphData.CentreFontSize(value); }
        }
        public double ReceivablesCentreFontSize { get => _receivablesCentreFontSize; private set { _receivablesCentreFontSize = value; onPropertyChanged(nameof(ReceivablesCentreFontSize)); } }
        public string PayablesCentreValue
        {
            get => _payablesCentreValue;
            private set { _payablesCentreValue = value; onPropertyChanged(nameof(PayablesCentreValue)); PayablesCentreFontSize = DashboardGraphData.CentreFontSize(value); }
        }
        public double PayablesCentreFontSize { get => _payablesCentreFontSize; private set { _payablesCentreFontSize = value; onPropertyChanged(nameof(PayablesCentreFontSize)); } }
        public AgeingLegendRow[] ReceivablesLegend { get => _receivablesLegend; private set { _receivablesLegend = value; onPropertyChanged(nameof(ReceivablesLegend)); } }
        public AgeingLegendRow[] PayablesLegend { get => _payablesLegend; private set { _payablesLegend = value; onPropertyChanged(nameof(PayablesLegend)); } }

        /// <summary>
        /// One legend line: a bucket label, its rounded percentage and a frozen swatch in the same
        /// ramp colour as the donut slice.
        /// </summary>
        public class AgeingLegendRow
        {
            public string Label { get; set; }
            public string Percent { get; set; }
            public Brush Swatch { get; set; }
        }

        /// <summary>Equal shares for every bucket — the placeholder donut before the live load.</summary>
        private static double[] evenShare(int n)
        {
            // Returns null for zero or fewer buckets. Six buckets each get 100/6 ≈ 16.67.
            if (n <= 0)
            {
                return null;
            }
            var share = new double[n];
            for (int i = 0; i < n; i++)
            {
                share[i] = 100.0 / n;
            }
            return share;
        }

        void buildAgeingDonuts()
        {
            // Draws an even split under fixed literal totals; initEmptyState clears both donuts
            // right afterwards.
            var share = evenShare(_ageingLabels.Length);
            applyReceivablesAgeing(share, 12946155.24);
            applyPayablesAgeing(share, 11988301.8);
        }

        // With shares the donut shows the buckets; with a total but no shares a neutral ring; otherwise nothing.
        void applyReceivablesAgeing(double[] share, double total)
        {
            // Shares draw one slice per bucket with a legend. Without shares, a positive total
            // gives a neutral ring with no legend, and anything else gives an empty chart. In
            // every case the centre shows the total.
            if (share != null)
            {
                ReceivablesDonutSeries = ageingDonut(share);
                ReceivablesLegend = ageingLegend(share);
            }
            else if (total > 0)
            {
                ReceivablesDonutSeries = singleRing(ageingNeutral);
                ReceivablesLegend = new AgeingLegendRow[0];
            }
            else
            {
                ReceivablesDonutSeries = new ISeries[0];
                ReceivablesLegend = new AgeingLegendRow[0];
            }
            ReceivablesCentreValue = DashboardGraphData.ShortAmount(total);
        }

        void applyPayablesAgeing(double[] share, double total)
        {
            if (share != null)
            {
                PayablesDonutSeries = ageingDonut(share);
                PayablesLegend = ageingLegend(share);
            }
            else if (total > 0)
            {
                PayablesDonutSeries = singleRing(ageingNeutral);
                PayablesLegend = new AgeingLegendRow[0];
            }
            else
            {
                PayablesDonutSeries = new ISeries[0];
                PayablesLegend = new AgeingLegendRow[0];
            }
            PayablesCentreValue = DashboardGraphData.ShortAmount(total);
        }

        /// <summary>Bucket amounts as percentages of their sum; null when the sum is not positive.</summary>
        private static double[] toSharePercent(double[] buckets)
        {
            // Example: [200, 300, 500] sums to 1,000 and gives [20, 30, 50]. A sum of zero or less
            // gives null, which the apply methods treat as having no shares.
            double total = 0;
            foreach (double v in buckets)
            {
                total += v;
            }
            if (total <= 0)
            {
                return null;
            }
            var share = new double[buckets.Length];
            for (int i = 0; i < buckets.Length; i++)
            {
                share[i] = buckets[i] / total * 100.0;
            }
            return share;
        }

        /// <summary>
        /// A single value of 100 fills the whole ring in one colour. It is used for the empty
        /// unmoved gauge and for the neutral ageing ring.
        /// </summary>
        ISeries[] singleRing(SKColor colour) => new ISeries[]
        {
            new PieSeries<double>
            {
                Values = new double[] { 100 }, Fill = new SolidColorPaint(colour), MaxRadialColumnWidth = donutRingWidth,
                Stroke = null, DataLabelsPaint = null
            }
        };

        /// <summary>
        /// One PieSeries per bucket gives each slice its own ramp fill and tooltip. The percentages
        /// must not outnumber _ageingLabels and ageingRamp, because both are indexed by position.
        /// </summary>
        ISeries[] ageingDonut(double[] percentages) => percentages.Select((share, i) => (ISeries)new PieSeries<double>
        {
            Name = _ageingLabels[i], Values = new[] { share }, Fill = new SolidColorPaint(ageingRamp[i]),
            MaxRadialColumnWidth = donutRingWidth, Stroke = null, DataLabelsPaint = null,
            ToolTipLabelFormatter = point => _ageingLabels[i] + " · " + point.Coordinate.PrimaryValue.ToString("N0") + "%"
        }).ToArray();

        /// <summary>
        /// Percentages are rounded separately, so the legend can total slightly more or less than
        /// 100%. Three equal shares, for example, each read 33%.
        /// </summary>
        AgeingLegendRow[] ageingLegend(double[] percentages) => percentages.Select((share, i) => new AgeingLegendRow
        {
            Label = _ageingLabels[i], Percent = share.ToString("N0") + "%", Swatch = toBrush(ageingRamp[i])
        }).ToArray();

        /// <summary>
        /// Freezing makes the WPF brush read-only, so it can be shared between the bindings and
        /// passed between threads.
        /// </summary>
        static Brush toBrush(SKColor c)
        {
            var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.Alpha, c.Red, c.Green, c.Blue));
            brush.Freeze();
            return brush;
        }
        #endregion


        #region "Liquidity coverage card"

        /// <summary>
        /// Two horizontal bars built from pendingStick: receivables in row 0 and payables in row 1,
        /// each zero in the other row.
        /// </summary>
        public ISeries[] LiquiditySeries { get => _liquiditySeries; private set { _liquiditySeries = value; onPropertyChanged(nameof(LiquiditySeries)); } }

        public LiveChartsCore.SkiaSharpView.Axis[] LiquidityXAxes { get; private set; }
        public Axis[] LiquidityYAxes { get => _liquidityYAxes; private set { _liquidityYAxes = value; onPropertyChanged(nameof(LiquidityYAxes)); } }

        /// <summary>
        /// Receivables against payables: one bar each in the money unit of the larger of the two.
        /// </summary>
        void buildLiquidityCoverage(double receivables, double payables)
        {
            double divisor;
            string unit;
            // Both bars are divided by the unit of the larger absolute amount, so their lengths
            // stay comparable.
            pickMoneyScale(Math.Max(Math.Abs(receivables), Math.Abs(payables)), out divisor, out unit);
            LiquiditySeries = new ISeries[]
            {
                pendingStick("Receivables", new double[] { receivables / divisor, 0 }, colTeal),
                pendingStick("Payables", new double[] { 0, payables / divisor }, colCoral),
            };
            // Row labels on the category axis follow the value order: index 0 is receivables, 1 is
            // payables.
            LiquidityYAxes = new Axis[] { new Axis
            {
                Labels = new[] { "RECEIVABLES", "PAYABLES" }, LabelsPaint = new SolidColorPaint(colMuted), TextSize = 11.5, SeparatorsPaint = null
            } };
            // The value axis starts at 0 and is hidden, so its labeler never shows. LiquidityXAxes
            // itself raises no change notification.
            LiquidityXAxes = new Axis[] { new Axis { MinLimit = 0, Labeler = v => fmtCompact(v) + unit, IsVisible = false } };
        }

        #endregion

        #region "Unmoved-stock gauge"



        public ISeries[] UnmovedGaugeSeries { get => _unmovedGaugeSeries; private set { _unmovedGaugeSeries = value; onPropertyChanged(nameof(UnmovedGaugeSeries)); } }
        public string UnmovedCount { get => _unmovedCount; private set { _unmovedCount = value; onPropertyChanged(nameof(UnmovedCount)); } }
        public string UnmovedShare { get => _unmovedShare; private set { _unmovedShare = value; onPropertyChanged(nameof(UnmovedShare)); } }

        /// <summary>
        /// Gauge: the share of the catalogue that did not move in the period — an amber arc over
        /// the grey track.
        /// </summary>
        void buildUnmovedGauge(int count, int totalItems)
        {
            // The ratio is clamped to 0–1, and no items gives 0. For 212 of 900 items the ratio is
            // 0.2356, so the arc fills 23.56 of 100 and the text reads "≈24% of catalogue".
            double share = totalItems > 0 ? count / (double)totalItems : 0.0;
            if (share < 0)
            {
                share = 0;
            }
            if (share > 1)
            {
                share = 1;
            }
            double filled = share * 100.0;
            // The two slices always add up to 100, so the amber arc and the grey track together
            // close the ring.
            UnmovedGaugeSeries = new ISeries[]
            {
                new PieSeries<double>
                {
                    Name = "Unmoved", Values = new[] { filled }, Fill = new SolidColorPaint(colAmber),
                    MaxRadialColumnWidth = gaugeRingWidth, DataLabelsPaint = null, IsHoverable = false
                },
                new PieSeries<double>
                {
                    Name = "Rest of catalogue", Values = new[] { 100.0 - filled }, Fill = new SolidColorPaint(colTrack),
                    MaxRadialColumnWidth = gaugeRingWidth, DataLabelsPaint = null, IsHoverable = false
                }
            };
            UnmovedCount = count.ToString("N0");
            // The share text is empty when there is no item count, which avoids a misleading 0%.
            UnmovedShare = totalItems > 0 ? "≈" + (share * 100.0).ToString("N0") + "% of catalogue" : "";
        }

        #endregion

        #region "Pending documents (GST tile) — e-Invoice + e-Way Bill counts"

        /// <summary>
        /// One thin bar per document type with a round count head at its end.
        /// </summary>
        public ISeries[] PendingDocsSeries { get => _pendingDocsSeries; private set { _pendingDocsSeries = value; onPropertyChanged(nameof(PendingDocsSeries)); } }

        // X axis = the count (hidden), Y axis = the two document types.
        public LiveChartsCore.SkiaSharpView.Axis[] PendingDocsXAxes { get => _pendingDocsXAxes; private set { _pendingDocsXAxes = value; onPropertyChanged(nameof(PendingDocsXAxes)); } }
        public LiveChartsCore.SkiaSharpView.Axis[] PendingDocsYAxes { get => _pendingDocsYAxes; private set { _pendingDocsYAxes = value; onPropertyChanged(nameof(PendingDocsYAxes)); } }
        public string PendingDocsBadge { get => _pendingDocsBadge; private set { _pendingDocsBadge = value; onPropertyChanged(nameof(PendingDocsBadge)); } }
        /// <summary>
        /// Plain auto-properties without notification, set only in the constructor.
        /// </summary>
        public Visibility PendingDocsVisibility { get; private set; }
        public Visibility RefreshingVisibility { get => _refreshingVisibility; private set { _refreshingVisibility = value; onPropertyChanged(nameof(RefreshingVisibility)); } }
        public int LowStockColumn { get; private set; }
        public int LowStockColumnSpan { get; private set; }
        public int HelplineRow { get; private set; }

        /// <summary>
        /// Builds the e-Way Bill and e-Invoice rows and the "N open" badge.
        /// </summary>
        void buildPendingDocuments(double eInvoice, double eWay)
        {
            // Row 0 is e-way bills and row 1 is e-invoices, matching the Y labels. Each row has a
            // thin bar plus a round head at the same count. The first parameter is the e-invoice
            // count, so the constructor's (75, 3) means 75 e-invoices and 3 e-way bills.
            PendingDocsSeries = new ISeries[]
            {
                pendingStick("E-Way Bill", new double[] { eWay, 0 }, colViolet),
                pendingStick("E-Invoice", new double[] { 0, eInvoice }, colIndigo),
                pendingHead(eWay, 0, colViolet),
                pendingHead(eInvoice, 1, colIndigo),
            };
            PendingDocsYAxes = new Axis[] { new Axis
            {
                Labels = new[] { "E-WAY BILL", "E-INVOICE" },
                LabelsPaint = new SolidColorPaint(colMuted) { SKTypeface = SKTypeface.FromFamilyName("Segoe UI Variable", SKFontStyle.Bold) },
                TextSize = 11.5, SeparatorsPaint = null
            } };
            // The hidden axis runs from −6% to +118% of the larger count, leaving room for the
            // 34-pixel heads. With 75 and 3 that is −4.5 to 88.5. With both counts at zero the
            // span is 1, so the axis keeps a width.
            double scale = Math.Max(eInvoice, eWay);
            double span = scale > 0 ? scale : 1;
            PendingDocsXAxes = new Axis[] { new Axis { MinLimit = -span * 0.06, MaxLimit = span * 1.18, IsVisible = false } };
            // The badge adds both counts. For 75 and 3 it reads "78 open".
            PendingDocsBadge = (eInvoice + eWay).ToString("N0") + " open";
        }

        // One thin bar per document type in the document's own colour.
        LiveChartsCore.SkiaSharpView.StackedRowSeries<double> pendingStick(string name, double[] values, SKColor colour) => new LiveChartsCore.SkiaSharpView.StackedRowSeries<double>
        {
            Name = name, Values = values, Fill = new SolidColorPaint(colour), Rx = 2, Ry = 2, MaxBarWidth = 5,
            IsHoverable = false, IsVisibleAtLegend = false
        };

        // A round head at the end of the bar labelled with the count.
        LiveChartsCore.SkiaSharpView.ScatterSeries<LiveChartsCore.Defaults.ObservablePoint> pendingHead(double value, int row, SKColor colour) => new LiveChartsCore.SkiaSharpView.ScatterSeries<LiveChartsCore.Defaults.ObservablePoint>
        {
            Name = "Count", Values = new[] { new LiveChartsCore.Defaults.ObservablePoint(value, row) },
            Fill = new SolidColorPaint(colour), GeometrySize = 34, IsVisibleAtLegend = false,
            DataLabelsPaint = new SolidColorPaint(SKColors.White), DataLabelsSize = 12, DataLabelsPosition = LiveChartsCore.Measure.DataLabelsPosition.Right,
            DataLabelsFormatter = _ => value.ToString("N0")
        };

        #endregion


        #region "Low-stock scale"

        /// <summary>
        /// Three-band threshold scale (critical / watch / safe) with a tick at twice the reorder
        /// level; the count reads 0 until the live load arrives.
        /// </summary>
        void buildLowStock()
        {
            // Fixed band limits on a 40-unit scale. They do not change on reload; only
            // LowStockValue receives the live count.
            double critical = 10.0;
            double watch = 22.0;
            double scale = 40.0;
            int reorder = 12;
            // Star widths of 10, 12 and 18 split the scale into critical, watch and safe bands.
            // The tick columns of 24 and 16 put the tick at 24/40, 60% along.
            LowStockCriticalWeight = new System.Windows.GridLength(critical, System.Windows.GridUnitType.Star);
            LowStockWatchWeight = new System.Windows.GridLength(watch - critical, System.Windows.GridUnitType.Star);
            LowStockSafeWeight = new System.Windows.GridLength(scale - watch, System.Windows.GridUnitType.Star);
            LowStockTickLeftWeight = new System.Windows.GridLength(reorder * 2, System.Windows.GridUnitType.Star);
            LowStockTickRightWeight = new System.Windows.GridLength(scale - reorder * 2, System.Windows.GridUnitType.Star);
            // Reads "0" until initEmptyState replaces it with a dash. The reorder text is fixed
            // from the literal 12.
            LowStockValue = 0.ToString("N0");
            LowStockReorderText = "minimum ≥" + reorder.ToString();
        }
        public System.Windows.GridLength LowStockCriticalWeight { get; private set; }
        public System.Windows.GridLength LowStockWatchWeight { get; private set; }
        public System.Windows.GridLength LowStockSafeWeight { get; private set; }
        public System.Windows.GridLength LowStockTickLeftWeight { get; private set; }
        public System.Windows.GridLength LowStockTickRightWeight { get; private set; }
        public string LowStockValue { get => _lowStockValue; private set { _lowStockValue = value; onPropertyChanged(nameof(LowStockValue)); } }
        public string LowStockReorderText { get; private set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every property in this class passes nameof explicitly, so CallerMemberName only applies
        /// when a caller leaves the argument out.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
