/*
 * Backs a WPF window that regenerates accounting data for chosen voucher types, narrowed by
 * series, date range and one optional master filter. Bound properties hold the user's choices.
 * executeProceed validates them, checks the company freeze settings, asks for confirmation and
 * turns the choices into a SQL SELECT over Tran1. That query and the voucher collection it yields
 * go to BusyObj COM objects on a dedicated STA thread, whose events update progress through the UI
 * dispatcher. Start and finish are written to a text file and the admin task log, and RequestClose
 * is raised at the end of executeProceed.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.Services;
using Controller.BusyObjects;
using Domain;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmRegenDualVchViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        // Raised when the window should be closed.
        public event System.EventHandler RequestClose;

        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses object.Equals, so an equal value, including two nulls or equal strings, leaves the
        /// field alone and returns false. Setters rely on the true result to raise notifications
        /// for dependent computed properties only when something actually changed.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion

        #region Event Handler Delegates

        /// <summary>
        /// Signatures for the COM events that executeProceed attaches by name to the ComEventSink;
        /// each anonymous handler is wrapped in one of these before being attached.
        /// </summary>
        private delegate void ClosingHandler(string strMsg);
        /// <summary>
        /// The ref result lets the handler pass the user's chosen option back to the event raiser;
        /// when the handler leaves it untouched, the raiser keeps whatever value it passed in.
        /// </summary>
        private delegate void Option3Handler(string msg, string opt1, string opt2, string opt3, string title, ref int result);
        private delegate void ProcessedHandler(string strMsg);
        private delegate void ProcessingHandler(string strMsg, double dblPercent);
        private delegate void StartingHandler(string strMsg);

        #endregion

        #region Top Menu

        /// <summary>
        /// A single entry drives the window's top bar; initializeTopMenu builds it once.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region Filter

        private string filterBasis;
        public string FilterBasis
        {
            get => filterBasis;
            set
            {
                // On a real change the select list and SelectValue are cleared, so a value chosen
                // under one basis never carries over to another. IsSelectValueVisible is raised by
                // hand because it is computed from FilterBasis.
                if (setProperty(ref filterBasis, value))
                {
                    updateSelectValueList();
                    onPropertyChanged(nameof(IsSelectValueVisible));
                }
            }
        }

        /// <summary>
        /// Collapsed only for the exact text None; a null basis still shows the value selector.
        /// </summary>
        public Visibility IsSelectValueVisible => (FilterBasis == "None") ? Visibility.Collapsed : Visibility.Visible;

        private string selectValue;
        public string SelectValue
        {
            get => selectValue;
            set => setProperty(ref selectValue, value);
        }

        private bool filterDateRange;
        public bool FilterDateRange
        {
            get => filterDateRange;
            set
            {
                if (setProperty(ref filterDateRange, value))
                    onPropertyChanged(nameof(IsDateRangeVisible));
            }
        }

        /// <summary>
        /// Computed from FilterDateRange, whose setter raises this change.
        /// </summary>
        public Visibility IsDateRangeVisible => FilterDateRange ? Visibility.Visible : Visibility.Collapsed;

        private string startDate;
        public string StartDate
        {
            get => startDate;
            set => setProperty(ref startDate, value);
        }

        private string endDate;
        public string EndDate
        {
            get => endDate;
            set => setProperty(ref endDate, value);
        }

        /// <summary>
        /// Typed range bounds read by the freeze check and the SQL builder; the query gets a date
        /// condition only when both are set.
        /// </summary>
        public DateTime? StartDateVal { get; set; }
        public DateTime? EndDateVal { get; set; }

        #endregion

        #region Voucher Type Selection

        private bool allVouchers;
        public bool AllVouchers
        {
            get => allVouchers;
            set
            {
                // IsVoucherSelectionEnabled is derived from this flag, so it is raised here. With
                // AllVouchers on, validation and query building both ignore the per-type
                // checkboxes and their series.
                if (setProperty(ref allVouchers, value))
                    onPropertyChanged(nameof(IsVoucherSelectionEnabled));
            }
        }

        public bool IsVoucherSelectionEnabled => !AllVouchers;

        private bool sale;
        public bool Sale
        {
            get => sale;
            set => setProperty(ref sale, value);
        }

        private string saleSeries;
        public string SaleSeries
        {
            get => saleSeries;
            set => setProperty(ref saleSeries, value);
        }

        private bool saleReturn;
        public bool SaleReturn
        {
            get => saleReturn;
            set => setProperty(ref saleReturn, value);
        }

        private string saleReturnSeries;
        public string SaleReturnSeries
        {
            get => saleReturnSeries;
            set => setProperty(ref saleReturnSeries, value);
        }

        private bool purchase;
        public bool Purchase
        {
            get => purchase;
            set => setProperty(ref purchase, value);
        }

        private string purchaseSeries;
        public string PurchaseSeries
        {
            get => purchaseSeries;
            set => setProperty(ref purchaseSeries, value);
        }

        private bool purchaseReturn;
        public bool PurchaseReturn
        {
            get => purchaseReturn;
            set => setProperty(ref purchaseReturn, value);
        }

        private string purchaseReturnSeries;
        public string PurchaseReturnSeries
        {
            get => purchaseReturnSeries;
            set => setProperty(ref purchaseReturnSeries, value);
        }

        private bool matIssued;
        public bool MatIssued
        {
            get => matIssued;
            set => setProperty(ref matIssued, value);
        }

        private string matIssuedSeries;
        public string MatIssuedSeries
        {
            get => matIssuedSeries;
            set => setProperty(ref matIssuedSeries, value);
        }

        private bool matReceived;
        public bool MatReceived
        {
            get => matReceived;
            set => setProperty(ref matReceived, value);
        }

        private string matReceivedSeries;
        public string MatReceivedSeries
        {
            get => matReceivedSeries;
            set => setProperty(ref matReceivedSeries, value);
        }

        private bool stockTransfer;
        public bool StockTransfer
        {
            get => stockTransfer;
            set => setProperty(ref stockTransfer, value);
        }

        private string stockTransferSeries;
        public string StockTransferSeries
        {
            get => stockTransferSeries;
            set => setProperty(ref stockTransferSeries, value);
        }

        private bool salaryCalc;
        public bool SalaryCalc
        {
            get => salaryCalc;
            set => setProperty(ref salaryCalc, value);
        }

        private string salaryCalcSeries;
        public string SalaryCalcSeries
        {
            get => salaryCalcSeries;
            set => setProperty(ref salaryCalcSeries, value);
        }

        private bool dontUpdateMasterBal;
        public bool DontUpdateMasterBal
        {
            get => dontUpdateMasterBal;
            set => setProperty(ref dontUpdateMasterBal, value);
        }

        /// <summary>
        /// This flag and IsDontUpdateMasterBalVisible stay Collapsed until loadFeatureFlags sets
        /// them from company settings.
        /// </summary>
        private Visibility isSalaryCalcVisible = Visibility.Collapsed;
        public Visibility IsSalaryCalcVisible { get => isSalaryCalcVisible; set => setProperty(ref isSalaryCalcVisible, value); }

        private Visibility isDontUpdateMasterBalVisible = Visibility.Collapsed;
        public Visibility IsDontUpdateMasterBalVisible { get => isDontUpdateMasterBalVisible; set => setProperty(ref isDontUpdateMasterBalVisible, value); }

        #endregion

        #region State Flags

        /// <summary>
        /// Set when the user picks option 2 in an Option3 prompt, after which no further prompts
        /// are shown in that run; reset before each run.
        /// </summary>
        private bool _skipAll = false;

        #endregion

        #region Processing & Progress

        private bool isProcessing;
        public bool IsProcessing
        {
            get => isProcessing;
            set
            {
                // IsProceedEnabled mirrors this flag, so the Proceed button is disabled while a
                // run is in progress.
                if (setProperty(ref isProcessing, value))
                    onPropertyChanged(nameof(IsProceedEnabled));
            }
        }

        public bool IsProceedEnabled => !IsProcessing;

        private double progressPercentage;
        public double ProgressPercentage
        {
            get => progressPercentage;
            set => setProperty(ref progressPercentage, value);
        }

        private string progressText = "";
        public string ProgressText
        {
            get => progressText;
            set => setProperty(ref progressText, value);
        }

        private string messageText = "";
        public string MessageText
        {
            get => messageText;
            set => setProperty(ref messageText, value);
        }

        private Visibility progressBarVisibility = Visibility.Collapsed;
        public Visibility ProgressBarVisibility
        {
            get => progressBarVisibility;
            set => setProperty(ref progressBarVisibility, value);
        }

        /// <summary>
        /// Written on the STA worker and read inside dispatcher callbacks to build the progress
        /// message; _count1 counts Processing events and is reset to 0 before each run.
        /// </summary>
        private int _vchColCount;
        private int _count1;

        #endregion

        #region ComboBox Lists

        /// <summary>
        /// FilterBasisList starts with every basis and is rebuilt by buildFilterBasisList; the
        /// series lists stay empty until populateSeriesList fills them.
        /// </summary>
        public ObservableCollection<string> FilterBasisList { get; set; }
        public ObservableCollection<string> SelectValueList { get; set; }
        public ObservableCollection<string> SaleSeriesList { get; set; }
        public ObservableCollection<string> SaleReturnSeriesList { get; set; }
        public ObservableCollection<string> PurchaseSeriesList { get; set; }
        public ObservableCollection<string> PurchaseReturnSeriesList { get; set; }
        public ObservableCollection<string> MatIssuedSeriesList { get; set; }
        public ObservableCollection<string> MatReceivedSeriesList { get; set; }
        public ObservableCollection<string> StockTransferSeriesList { get; set; }
        public ObservableCollection<string> SalaryCalcSeriesList { get; set; }

        #endregion

        #region Commands

        public ICommand ProceedCommand { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: initializeLists must run before initializeDefaults, because setting
        /// FilterBasis calls updateSelectValueList, which clears SelectValueList and would throw on
        /// a null collection.
        /// </summary>
        public FrmRegenDualVchViewModel()
        {
            initializeTopMenu();
            initializeLists();
            initializeDefaults();
            initializeCommands();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Regenerate Accounting Information for Dual Voucher",
                    UsedForListing = false,
                    ShowStarButton = false,

                    BackCommandSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource        = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        /// <summary>
        /// Closing is refused while a run is in progress; otherwise RequestClose leaves the actual
        /// close to whoever handles the event.
        /// </summary>
        private void backCommandExecute(object parameter)
        {
            if (IsProcessing)
            {
                PopupService.Instance.ShowWarning("Process Running", "Please wait for the regeneration process to complete.");
                return;
            }

            // Raise RequestClose so the window can close itself
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        private void initializeLists()
        {
            // The full set of bases; loadFeatureFlags replaces it with a list trimmed by company
            // settings.
            FilterBasisList = new ObservableCollection<string>
            {
                "None",
                "Sale Type",
                "Purchase Type",
                "Bill Sundry",
                "Account",
                "Warehouse",
                "Item",
                "Broker",
                "Discount Structure",
                "Markup Structure",
            };

            SelectValueList = new ObservableCollection<string>();
            SaleSeriesList = new ObservableCollection<string>();
            SaleReturnSeriesList = new ObservableCollection<string>();
            PurchaseSeriesList = new ObservableCollection<string>();
            PurchaseReturnSeriesList = new ObservableCollection<string>();
            MatIssuedSeriesList = new ObservableCollection<string>();
            MatReceivedSeriesList = new ObservableCollection<string>();
            StockTransferSeriesList = new ObservableCollection<string>();
            SalaryCalcSeriesList = new ObservableCollection<string>();
        }

        /// <summary>
        /// FilterBasis moves from null to None here, which triggers the setter's list reset.
        /// AllVouchers starts on, so a run without further input uses the fixed voucher type list
        /// in executeProceed.
        /// </summary>
        private void initializeDefaults()
        {
            FilterBasis = "None";
            FilterDateRange = false;
            AllVouchers = true;

            Sale = false;
            SaleReturn = false;
            Purchase = false;
            PurchaseReturn = false;
            MatIssued = false;
            MatReceived = false;
            StockTransfer = false;
            SalaryCalc = false;
            DontUpdateMasterBal = false;

            // -All- is the marker that writeData2Object turns into series code 0, meaning no
            // series restriction.
            SaleSeries = "-All-";
            SaleReturnSeries = "-All-";
            PurchaseSeries = "-All-";
            PurchaseReturnSeries = "-All-";
            MatIssuedSeries = "-All-";
            MatReceivedSeries = "-All-";
            StockTransferSeries = "-All-";
            SalaryCalcSeries = "-All-";
        }

        private void initializeCommands()
        {
            ProceedCommand = new RelayCommand(executeProceed);
        }

        /// <summary>
        /// Reads feature flags from CompSettings.
        /// </summary>
        public void loadFeatureFlags()
        {
            // The constructor does not call this method, so until it runs the salary and
            // master-balance options stay Collapsed and FilterBasisList holds the full fixed list.
            // Any exception is swallowed here, which can leave the list only partly rebuilt.
            try
            {
                // Show salary calculation only if payroll is enabled
                IsSalaryCalcVisible = Controller.Constants.CompSettings.EnablePayroll ? Visibility.Visible : Visibility.Collapsed;

                try
                {
                    // The value is cast to bool; if reading or casting it throws, the option is
                    // simply hidden and the rest of the flag loading goes on.
                    IsDontUpdateMasterBalVisible = (bool)BusyObj.cl.CheckCLNetSecurityFile ? Visibility.Visible : Visibility.Collapsed;
                }
                catch
                {
                    IsDontUpdateMasterBalVisible = Visibility.Collapsed;
                }

                buildFilterBasisList();
            }
            catch (Exception)
            {
                // Handle error silently
            }
        }

        private void buildFilterBasisList()
        {
            // Clearing and re-adding keeps the same collection instance, so existing bindings see
            // the change. None always comes first; the other bases appear only when the matching
            // company setting is on, and the two structure bases only when their type setting is
            // non-zero.
            FilterBasisList.Clear();
            FilterBasisList.Add("None");

            if (Controller.Constants.CompSettings.SalesTaxReports)
            {
                FilterBasisList.Add("Sale Type");
                FilterBasisList.Add("Purchase Type");
            }

            FilterBasisList.Add("Bill Sundry");
            FilterBasisList.Add("Account");

            if (Controller.Constants.CompSettings.MultiGodown)
            {
                FilterBasisList.Add("Warehouse");
            }

            FilterBasisList.Add("Item");

            if (Controller.Constants.CompSettings.BrokerageInVch)
            {
                FilterBasisList.Add("Broker");
            }

            if (Controller.Constants.CompSettings.ItemWiseDiscountType != 0)
            {
                FilterBasisList.Add("Discount Structure");
            }

            if (Controller.Constants.CompSettings.ItemWiseMarkupType != 0)
            {
                FilterBasisList.Add("Markup Structure");
            }
        }

        /// <summary>
        /// Populate series combo-box items from DB for the given voucher type
        /// </summary>
        public void populateSeriesList(int vchType, ObservableCollection<string> seriesList)
        {
            // Cleared first, so a failed lookup leaves the list empty rather than stale.
            seriesList.Clear();
            try
            {
                var svc = new Controller.Services.InvoiceService();
                var series = svc.GetSeriesList(vchType);
                foreach (var s in series)
                    seriesList.Add(s);

                // -All- is added only when there are at least two series. With exactly one, that
                // single name is the only choice, and with none the list stays empty.
                if (seriesList.Count > 1)
                    seriesList.Insert(0, "-All-");
            }
            catch (Exception)
            {
                // Silently handle - series is optional
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Returns an empty string when the choices are usable, otherwise the first message found.
        /// A basis other than None needs a non-blank SelectValue. With AllVouchers off, at least
        /// one voucher type must be ticked, and SalaryCalc counts only while its option is visible.
        /// Example: basis Item with SelectValue of only spaces gives 'Item name is blank.'
        /// </summary>
        private string checkValidations()
        {
            if (!string.IsNullOrEmpty(FilterBasis) && FilterBasis != "None")
            {
                if (string.IsNullOrWhiteSpace(SelectValue))
                {
                    switch (FilterBasis)
                    {
                        case "Sale Type": return "Sale Type is blank.";
                        case "Purchase Type": return "Purchase Type is blank.";
                        case "Bill Sundry": return "Bill Sundry is blank.";
                        case "Account": return "Account name is blank.";
                        case "Warehouse": return "Warehouse name is blank.";
                        case "Item": return "Item name is blank.";
                        case "Broker": return "Broker name is blank.";
                        case "Discount Structure": return "Discount Structure is blank.";
                        case "Markup Structure": return "Markup Structure is blank.";
                        // Any basis text not listed above gets a message built from the basis
                        // itself.
                        default: return FilterBasis + " is blank.";
                    }
                }
            }

            if (!AllVouchers)
            {
                bool anyChecked = Sale || SaleReturn || Purchase || PurchaseReturn
                                  || MatIssued || MatReceived || StockTransfer
                                  || (IsSalaryCalcVisible == Visibility.Visible && SalaryCalc);
                if (!anyChecked)
                    return "No Voucher Type Selected.";
            }

            return "";
        }

        #endregion

        #region Data Mapping

        /// <summary>
        /// Returns a dictionary of VchType -> SeriesCode (0 means all series),
        /// or null when a selected voucher type has a blank series name
        /// </summary>
        private System.Collections.Generic.Dictionary<int, int> writeData2Object()
        {
            // Each ticked type adds one entry keyed by its voucher type number. Example: Sale
            // ticked with -All- and Purchase ticked with a named series give {9: 0, 2: the code
            // looked up for that series}; unticked types add nothing.
            var result = new System.Collections.Generic.Dictionary<int, int>();

            // Pairs each checkbox with a voucher type number and its series text; the same numbers
            // appear in the all-vouchers query in executeProceed.
            var mappings = new[]
            {
                (Sale,          9,  SaleSeries),
                (Purchase,      2,  PurchaseSeries),
                (SaleReturn,    3,  SaleReturnSeries),
                (PurchaseReturn,10, PurchaseReturnSeries),
                (MatIssued,     11, MatIssuedSeries),
                (MatReceived,   4,  MatReceivedSeries),
                (StockTransfer, 5,  StockTransferSeries)
            };

            var mlist = new System.Collections.Generic.List<(bool flag, int vchType, string series)>(mappings);

            // Type 28 joins only when payroll is enabled, the same setting that loadFeatureFlags
            // uses for IsSalaryCalcVisible.
            if (Controller.Constants.CompSettings.EnablePayroll)
                mlist.Add((SalaryCalc, 28, SalaryCalcSeries));

            foreach (var m in mlist)
            {
                if (!m.flag) continue;

                // The series text is trimmed and compared to -All- ignoring case, so ' -all- '
                // also means every series.
                var serName = (m.series ?? "").Trim();
                bool isAll = string.Equals(serName, "-All-", StringComparison.OrdinalIgnoreCase);

                // A ticked type with a null or blank series stops the whole mapping: null is
                // returned, and executeProceed then aborts the run.
                if (!isAll && string.IsNullOrEmpty(serName))
                    return null;

                int serCode = 0;
                if (!string.IsNullOrEmpty(serName) && !isAll)
                {
                    // The series name is first turned into its master name for this voucher type,
                    // then resolved to a code in the series master.
                    serCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(
                                  Controller.Helpers.MasterHelper.series2MasterName(m.vchType, serName),
                                  MasterConstants.SERIES_MAST);
                }
                // Indexer assignment; the type numbers in the list are distinct, so no entry is
                // overwritten.
                result[m.vchType] = serCode;
            }

            return result;
        }

        #endregion

        #region Build SQL Sub-query

        /// <summary>
        /// Appends one 'VchCode in (subquery)' condition for the chosen basis, followed by tmpStr;
        /// with basis None or empty nothing is appended, not even tmpStr. The select value is
        /// resolved to an integer master code first, and only that number goes into the SQL text.
        /// Example: basis Item resolving to code 57 appends the Tran2.Mastercode1=57 subquery and
        /// then tmpStr.
        /// </summary>
        private void appendFilterSubquery(ref string sqlQuery, string tmpStr)
        {
            if (string.IsNullOrEmpty(FilterBasis) || FilterBasis == "None")
                return;

            // Trimmed so leading or trailing spaces in the selection do not affect the master
            // lookup.
            string sv = (SelectValue ?? "").Trim();

            switch (FilterBasis)
            {
                // Sale Type and Purchase Type both match Tran1.CM1 and differ only in which master
                // the name is resolved against.
                case "Sale Type":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.ST_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT Tran1.VchCode From Tran1 WHERE Tran1.CM1=" + code + ")" + tmpStr;
                    break;
                }
                case "Purchase Type":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.PT_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT Tran1.VchCode From Tran1 WHERE Tran1.CM1=" + code + ")" + tmpStr;
                    break;
                }
                // Account and Warehouse share one join and match the code against either master
                // column of either Tran1 or Tran2 for the same voucher.
                case "Account":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.ACC_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT Tran1.VchCode From Tran1, Tran2 WHERE "
                              + "((Tran1.Mastercode1=" + code + ") OR (Tran1.Mastercode2=" + code + ") "
                              + "OR (Tran2.Mastercode1=" + code + ") OR (Tran2.Mastercode2=" + code + ")) "
                              + "AND (Tran1.VchCode = Tran2.VchCode) ) " + tmpStr;
                    break;
                }
                case "Item":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.ITEM_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT VchCode From Tran2 WHERE (Tran2.Mastercode1=" + code + ")) " + tmpStr;
                    break;
                }
                case "Warehouse":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.MC_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT Tran1.VchCode From Tran1, Tran2 WHERE "
                              + "((Tran1.Mastercode1=" + code + ") OR (Tran1.Mastercode2=" + code + ") "
                              + "OR (Tran2.Mastercode1=" + code + ") OR (Tran2.Mastercode2=" + code + ")) "
                              + "AND (Tran1.VchCode = Tran2.VchCode) ) " + tmpStr;
                    break;
                }
                case "Bill Sundry":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.BS_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT VchCode From Tran2 WHERE (Tran2.Mastercode1=" + code + ")) " + tmpStr;
                    break;
                }
                // Broker matches Tran1.CM4 or Tran2.CM6 within the Tran1 and Tran2 join.
                case "Broker":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.BROKER_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT Tran1.VchCode From Tran1, Tran2 WHERE "
                              + "((Tran1.CM4=" + code + ") OR (Tran2.CM6=" + code + ") AND (Tran1.VchCode = Tran2.VchCode) )) " + tmpStr;
                    break;
                }
                // Discount and markup structures match Tran2.CM7 and Tran2.CM8 respectively.
                case "Discount Structure":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.DS_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT VchCode From Tran2 WHERE (Tran2.CM7=" + code + ")) " + tmpStr;
                    break;
                }
                case "Markup Structure":
                {
                    int code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(sv, MasterConstants.MS_MAST);
                    sqlQuery += "VchCode in (SELECT DISTINCT VchCode From Tran2 WHERE (Tran2.CM8=" + code + ")) " + tmpStr;
                    break;
                }
            }
        }

        #endregion

        #region Proceed Logic

        /// <summary>
        /// The stages run in order: validate, confirm, freeze check, then build the SQL and
        /// regenerate; each stage runs only while isValid is still true. Because this is async
        /// void, the UI thread stays free during the await, and the IsProcessing guard ignores a
        /// second Proceed until the first run finishes.
        /// </summary>
        private async void executeProceed(object parameter)
        {
            if (IsProcessing) return;

            // tmpStr follows the filter subquery in the final SQL, so it appears only when a
            // filter basis is chosen.
            string tmpStr = " or VchType = " + 28;

            string tmpEventLogStr = "";
            string compName2 = Controller.Constants.GlobalVars.compName;
            string compCode2 = Controller.Constants.GlobalVars.compCode;
            int fy2 = Controller.Constants.GlobalVars.curFy;
            // yearStr2 is curFy, a hyphen, then curFy + 1; it is used in the log file name and in
            // the log lines.
            string yearStr2 = fy2 + "-" + (fy2 + 1);
            // The log file name combines the export folder, the company code and the year string.
            // When the folder lookup reports an error the run still continues, and the later
            // writes to this file ignore any failure.
            string filePath = Controller.Helpers.GSTFunc.GetAppPathForExport(out string errMsg) + "\\REGENERATEDUALVOUCHERS" + compCode2 + "(" + yearStr2 + ").TXT";
            if (!string.IsNullOrEmpty(errMsg)) PopupService.Instance.ShowWarning("Export Path", errMsg);

            // Set before validation and cleared at the end of the method, and also cleared
            // separately before the early return when the series mapping fails.
            MainWindowViewModel.Instance.BulkProcessStarted = true;

            string sqlQuery = "";

            string delStrData = "";
            // delStrData starts as tmpStr and may gain a closing parenthesis below to pair with
            // the ' AND (' opened before the filter.
            delStrData = tmpStr;

            bool isValid = false;

            // An empty message means the choices are valid; otherwise the message is shown and
            // every later stage is skipped.
            string validationMsg = checkValidations();
            if (string.IsNullOrEmpty(validationMsg)) isValid = true;
            else
            {
                isValid = false;
                PopupService.Instance.ShowWarning("Regenerate Vouchers !", validationMsg);
            }

            if (isValid)
            {
                // Declining leaves isValid false, so nothing else runs, but the window is still
                // asked to close at the end.
                isValid = PopupService.Instance.AskYesNo("You are going to Regenerate Accounting information as per the selection. Would you like to continue ?", "Please Confirm");
            }

            // ------------------------------------------------------------------
            // Freeze Config Validation
            // ------------------------------------------------------------------
            if (isValid)
            {
                // Freeze settings are checked only when they exist and DataFreezed is set;
                // otherwise the run goes ahead.
                var freezCfg = Controller.Constants.CompSettings.FreezConfig;
                if (freezCfg != null && freezCfg.DataFreezed)
                {
                    // minDate is the earliest date the run can touch: the range start when a date
                    // range with a start is chosen, otherwise CompSettings.BegFY.
                    System.DateTime minDate = (FilterDateRange && StartDateVal.HasValue)
                        ? StartDateVal.Value
                        : Controller.Constants.CompSettings.BegFY;

                    if (freezCfg.FreezeType == Controller.DTOs.FreezeType.FreezeAll)
                    {
                        // A freeze date on or after minDate blocks the run. Example: with data
                        // frozen up to the 10th of a month, a range starting on the 5th is refused
                        // and one starting on the 11th passes.
                        if (minDate <= freezCfg.FreezeDate)
                        {
                            isValid = false;
                            PopupService.Instance.ShowWarning("Could not Regenerate !",
                                "Data has been frozen upto - " + freezCfg.FreezeDate.ToString("dd-MM-yyyy"));
                        }
                    }
                    else if (freezCfg.FreezeType == Controller.DTOs.FreezeType.FreezeSelected)
                    {
                        // minFreezDate ends as the earliest active freeze date that is not before
                        // minDate. Example: minDate on the 10th with entries on the 5th, 15th and
                        // 20th ignores the 5th and reports the 15th.
                        System.DateTime? minFreezDate = null;
                        if (freezCfg.PartialFreezConfig != null)
                        {
                            foreach (var kv in freezCfg.PartialFreezConfig)
                            {
                                var freezeConfig = kv.Value;
                                if (freezeConfig != null && freezeConfig.Frze)
                                {
                                    // Only entries with Frze set count. A single-date entry adds
                                    // one date, and a multiple-date entry adds each non-null date
                                    // in FrzeCol.
                                    if (freezeConfig.FrzeType == Controller.DTOs.PartialFreezeMode.SingleDate)
                                    {
                                        if (minDate <= freezeConfig.FrzeDate)
                                        {
                                            if (minFreezDate == null || freezeConfig.FrzeDate < minFreezDate.Value)
                                                minFreezDate = freezeConfig.FrzeDate;
                                        }
                                    }
                                    else if (freezeConfig.FrzeType == Controller.DTOs.PartialFreezeMode.MultipleDate)
                                    {
                                        if (freezeConfig.FrzeCol != null)
                                        {
                                            foreach (var dateConfig in freezeConfig.FrzeCol)
                                            {
                                                if (dateConfig != null && minDate <= dateConfig.FrzeDate)
                                                {
                                                    if (minFreezDate == null || dateConfig.FrzeDate < minFreezDate.Value)
                                                        minFreezDate = dateConfig.FrzeDate;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (minFreezDate != null)
                        {
                            isValid = false;
                            PopupService.Instance.ShowWarning("Could not Regenerate !",
                                "Data has been frozen upto - " + minFreezDate.Value.ToString("dd-MM-yyyy"));
                        }
                    }
                }
            }

            // Capture result info to show AFTER the overlay closes
            string resultTitle = null;
            string resultMsg = null;
            // Starts true; only the no-voucher and error paths turn it off, which selects the
            // warning popup instead of the success one.
            bool resultIsSuccess = true;

            if (isValid)
            {
                // All of the run's UI state is set on the UI thread before the overlay and the
                // wait cursor appear.
                IsProcessing = true;
                ProgressPercentage = 0;
                ProgressText = "0%";
                ProgressBarVisibility = Visibility.Visible;
                MessageText = "Regenerating vouchers... Please wait.";

                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                PopupService.Instance.ShowBusyOverlay("Regenerate Dual Vouchers process is running. Please wait...");

                // Converted to 0 or 1 for the integer parameter of the COM regeneration call.
                int dontUpdMasterBalValue = DontUpdateMasterBal ? 1 : 0;

                int vchColCount = 0;
                bool hasVouchers = false;

                try
                {
                    // Date and time text captured for the start entries in the file and in the
                    // admin task log.
                    string str = BusyObj.cl.FormatDate(System.DateTime.Now.ToString(), true);
                    string TimeStr = System.DateTime.Now.ToString("HH:mm:ss");

                    try
                    {
                        // Opened in append mode, so each run adds lines to the same file for this
                        // company and year string.
                        using (var sw = new StreamWriter(filePath, true))
                        {
                            sw.WriteLine("Regeneration of Dual Vouchers started on company '"
                                         + compName2 + "', F.Y. " + yearStr2
                                         + ", on " + str + "\r");
                        }
                    }
                    catch { /* ignore if file can not be opened */ }

                    string eventLogStr = "'Regeneration of Dual Vouchers' started on "
                                         + str + " at " + TimeStr;
                    // The same text is passed as both description arguments of the admin task log.
                    BusyObj.os.SaveAdminTaskUserLog("M06-08", eventLogStr,
                                                    "", 3, eventLogStr);

                    //----------- Building SQL per selections -------------
                    if (!AllVouchers)
                    {
                        // Selected-types path: optional date bounds, then the type and series
                        // clause, then an optional filter group.
                        sqlQuery = "SELECT VchCode,Date,vchtype,vchno,vchseriescode,approvalstatus FROM Tran1 WHERE ";

                        if (FilterDateRange)
                        {
                            if (StartDateVal != null && EndDateVal != null)
                            {
                                // The bounds are added only when both typed dates are set, and the
                                // text ends in And so that the type clause can follow directly.
                                sqlQuery += " Date >=" + BusyObj.cl.DateStr(StartDateVal.Value)
                                          + " and  Date <=" + BusyObj.cl.DateQryStr(EndDateVal.Value) + "And";
                            }
                        }

                        // Build "(VchType=X and VchSeriesCode=Y) or ..." clause from dictionary
                        var seriesQry = writeData2Object();
                        // A ticked type with a blank series aborts here. This return is inside the
                        // try, so the finally still hides the overlay and clears IsProcessing, but
                        // no result popup appears because resultTitle is null. The flag and the
                        // cursor are reset by hand because the tail of the method is skipped.
                        if (seriesQry == null)
                        {
                            PopupService.Instance.ShowWarning("Regenerate Vouchers !", "Please specify a valid Series Name.");
                            MainWindowViewModel.Instance.BulkProcessStarted = false;
                            System.Windows.Input.Mouse.OverrideCursor = null;
                            RequestClose?.Invoke(this, System.EventArgs.Empty);
                            return;
                        }

                        // Builds one bracketed OR group. Example: {9: 0, 2: 5} gives '((VchType=9)
                        // OR (VchType=2 AND VchSeriesCode=5))'; series code 0 drops the series
                        // condition.
                        if (seriesQry != null && seriesQry.Count > 0)
                        {
                            sqlQuery += "(";
                            int cnt = 0;
                            foreach (var kv in seriesQry)
                            {
                                sqlQuery += "(";
                                sqlQuery += "VchType=" + kv.Key;
                                if (kv.Value != 0)
                                    sqlQuery += " AND VchSeriesCode=" + kv.Value;
                                sqlQuery += ")";
                                cnt++;
                                // The OR separator is skipped after the last entry, which closes
                                // the outer bracket instead.
                                if (cnt != seriesQry.Count) sqlQuery += " OR ";
                                else sqlQuery += ")";
                            }
                        }

                        // Opens a group for the filter; the ')' added to delStrData closes it
                        // after the subquery and tmpStr.
                        if (!string.IsNullOrEmpty(FilterBasis) && FilterBasis != "None")
                        {
                            sqlQuery += " AND (";
                            delStrData += ")";
                        }
                    }
                    else
                    {
                        // All-types path: a fixed list of voucher type numbers, with 28 added only
                        // when payroll is enabled, then optional date bounds and an optional
                        // filter.
                        sqlQuery = "SELECT VchCode,Date,vchtype,vchno,vchseriescode,approvalstatus FROM Tran1 ";
                        sqlQuery += "WHERE (vchtype = " + 9 +
                                           " or vchtype = " + 2 +
                                           " or vchtype = " + 10 +
                                           " or vchtype = " + 3 +
                                           " or vchtype = " + 11 +
                                           " or vchtype = " + 4 +
                                           " or vchtype = " + 5;

                        if (Controller.Constants.CompSettings.EnablePayroll)
                            sqlQuery += " or vchtype = " + 28;

                        sqlQuery += ") ";

                        if (FilterDateRange)
                        {
                            if (StartDateVal != null && EndDateVal != null)
                            {
                                sqlQuery += " and Date>=" + BusyObj.cl.DateStr(StartDateVal.Value)
                                          + " and Date <= " + BusyObj.cl.DateStr(EndDateVal.Value) + "";
                            }
                        }

                        // The connecting 'and ' is added under the same condition that lets
                        // appendFilterSubquery get past its early return.
                        if (!string.IsNullOrEmpty(FilterBasis) && FilterBasis != "None")
                            sqlQuery += "and ";
                    }

                    // Example, all types with basis Account: the WHERE clause ends with ') and
                    // VchCode in (...)' followed by ' or VchType = 28'.
                    appendFilterSubquery(ref sqlQuery, delStrData);
                    // Per-run state is reset before the worker starts, so a new run inherits
                    // neither the skip choice nor the count.
                    _skipAll = false;
                    _count1 = 0;

                    // ---------------------------------------------------------
                    // Regenerate on STA background thread
                    // ---------------------------------------------------------
                    await runOnStaThreadAsync(() =>
                    {
                        // COM events are raised on this worker thread, so every handler that
                        // changes bound state goes through Dispatcher.Invoke, which blocks the
                        // worker until the UI update has finished.
                        var eventSink = new Presentation.Helpers.ComEventSink(BusyObj.cPWE);

                        eventSink.Attach("Option3", new Option3Handler(delegate (string msg, string opt1, string opt2, string opt3, string title, ref int result) {
                            // Once the user has picked option 2, later prompts are not shown and
                            // result is left as the raiser passed it.
                            if (!_skipAll)
                            {
                                int choice = 0;
                                System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                    // Dispatcher.Invoke is synchronous, so choice is already set
                                    // when it is read below.
                                    choice = PopupService.Instance.GetOption3(msg, opt1, opt2, opt3, title, 1, false);
                                });
                                
                                if (choice == 2)
                                {
                                    _skipAll = true;
                                }
                                result = choice;
                            }
                        }));

                        eventSink.Attach("Starting", new StartingHandler(delegate(string strMsg) {
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                ProgressBarVisibility = Visibility.Visible;
                                ProgressPercentage = 0;
                                ProgressText = "0%";
                                MessageText = strMsg;
                            });
                        }));

                        eventSink.Attach("Processing", new ProcessingHandler(delegate(string strMsg, double dblPercent) {
                            // Counted on the worker before the UI update, so the message includes
                            // this event in its count.
                            _count1++;
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                ProgressPercentage = dblPercent;
                                // The cast truncates, so 42.7 is shown as 42%.
                                ProgressText = ((int)dblPercent) + "%";
                                // Example: with 120 vouchers found, the 30th Processing event
                                // shows 'Vouchers to regenerate - 120; Vouchers regenerated - 30'.
                                MessageText = "Vouchers to regenerate - " + _vchColCount
                                            + "; Vouchers regenerated - " + _count1;
                            });
                        }));

                        eventSink.Attach("Processed", new ProcessedHandler(delegate(string strMsg) {
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                ProgressPercentage = 100;
                                ProgressText = "100%";
                            });
                        }));

                        // Both Processed and Closing force the bar to 100%; Closing also clears
                        // the message.
                        eventSink.Attach("Closing", new ClosingHandler(delegate(string strMsg) {
                            System.Windows.Application.Current.Dispatcher.Invoke(() => {
                                ProgressPercentage = 100;
                                ProgressText = "100%";
                                MessageText = "";
                            });
                        }));

                        try
                        {
                            // Each of the four code holders starts as a DispatchWrapper around
                            // null, which marshals as a null IDispatch. It is passed by ref to
                            // FlushCol and then handed to both the voucher query and the
                            // regeneration.
                            object particularCodes = new DispatchWrapper(null);
                            BusyObj.cl.FlushCol(ref particularCodes);
                            object catagoryCodes = new DispatchWrapper(null);
                            BusyObj.cl.FlushCol(ref catagoryCodes);
                            object groupCodes = new DispatchWrapper(null);
                            BusyObj.cl.FlushCol(ref groupCodes);
                            object productCodes = new DispatchWrapper(null);
                            BusyObj.cl.FlushCol(ref productCodes);

                            // Runs sqlQuery to gather the vouchers to regenerate; the Count of the
                            // result decides whether regeneration runs at all.
                            var vch = BusyObj.os1.GetVchCodeColForRegeneration(
                                         sqlQuery, particularCodes,
                                         catagoryCodes, groupCodes, productCodes);
                            vchColCount = (int)vch.Count;
                            // Copied to the field before regeneration so that the Processing
                            // handler can show the total.
                            _vchColCount = vchColCount;
                            hasVouchers = vchColCount > 0;

                            if (hasVouchers)
                            {
                                // The regeneration routine receives the log text by ref, and
                                // whatever it leaves there is appended to the completion log
                                // entry.
                                string tmpLog = tmpEventLogStr;
                                BusyObj.cPWE.RegenerateInventoryVoucher(
                                     vch, particularCodes, catagoryCodes,
                                     groupCodes, productCodes,
                                     ref tmpLog, filePath, dontUpdMasterBalValue);
                                tmpEventLogStr = tmpLog;
                            }
                        }
                        finally
                        {
                            // Disposed in finally, so the sink is released whether the query and
                            // regeneration succeed or throw.
                            eventSink.Dispose();
                        }
                    });

                    // After the await the code is back on the UI thread, so bound properties are
                    // set directly, without the dispatcher.
                    ProgressPercentage = 100;
                    ProgressText = "100%";
                    System.Windows.Input.Mouse.OverrideCursor = null;

                    // Fresh date and time text for the completion entries.
                    str = BusyObj.cl.FormatDate(System.DateTime.Now.ToString(), true);
                    TimeStr = System.DateTime.Now.ToString("HH:mm:ss");

                    try
                    {
                        using (var sw = new StreamWriter(filePath, true))
                        {
                            sw.WriteLine("Regeneration of Dual Vouchers completed on company '"
                                         + compName2 + "', F.Y. " + yearStr2
                                         + ", on " + str + "\r");
                        }
                    }
                    catch { /* ignore if file can not be opened */ }

                    eventLogStr = "'Regeneration of Dual Vouchers' completed on "
                                  + str + " at " + TimeStr;
                    // tmpEventLogStr starts empty, so only text produced by the regeneration call
                    // is appended.
                    if (!string.IsNullOrEmpty(tmpEventLogStr))
                        eventLogStr += tmpEventLogStr;

                    BusyObj.os.SaveAdminTaskUserLog("M06-08", eventLogStr,
                                                    "", 3, eventLogStr);

                    // SaveActionData runs only when at least one voucher was regenerated; an empty
                    // selection is reported as a warning, not as an error.
                    if (hasVouchers)
                    {
                        new Controller.Services.MastConfigService().SaveActionData(13, false);
                        MessageText = "Regeneration completed successfully. "
                                    + vchColCount + " voucher(s) processed.";
                        resultTitle = "Vouchers Regenerated !!";
                        resultMsg = "Accounting information for selected vouchers Regenerated successfully.";
                    }
                    else
                    {
                        MessageText = "No vouchers found for regeneration.";
                        resultTitle = "Regenerate Vouchers !";
                        resultMsg = "No Voucher found for regeneration.";
                        resultIsSuccess = false;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Input.Mouse.OverrideCursor = null;
                    // A TargetInvocationException is unwrapped one level so that the underlying
                    // message is shown; exceptions thrown on the STA worker reach this handler
                    // through the awaited task.
                    string errorText = ex is System.Reflection.TargetInvocationException && ex.InnerException != null
                        ? ex.InnerException.Message : ex.Message;
                    MessageText = "Error: " + errorText;
                    resultTitle = "Error";
                    resultMsg = "Error during regeneration: " + errorText;
                    resultIsSuccess = false;
                }
                finally
                {
                    // Dismiss overlay and show result popup after it closes
                    PopupService.Instance.HideBusyOverlay();

                    // Both are null only after the early return for a blank series, and in that
                    // case no popup follows.
                    if (resultTitle != null && resultMsg != null)
                    {
                        if (resultIsSuccess)
                            PopupService.Instance.ShowSuccess(resultTitle, resultMsg);
                        else
                            PopupService.Instance.ShowWarning(resultTitle, resultMsg);
                    }
                    
                    // Cleared last, which re-enables Proceed once the popup call has returned.
                    IsProcessing = false;
                }
            }

            // Reached after invalid input, a declined prompt, a freeze refusal or a finished run;
            // each of these ends with the window asked to close.
            MainWindowViewModel.Instance.BulkProcessStarted = false;

            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }

        // ------------------------------------------------------------------
        // Helper: run the action on a STA thread and await completion
        // ------------------------------------------------------------------
        private Task runOnStaThreadAsync(Action action)
        {
            // Bridges a raw thread to a task: the action's completion or exception is moved into
            // the TaskCompletionSource, so awaiting the task rethrows a failure in the caller.
            var tcs = new TaskCompletionSource<bool>();
            var thread = new System.Threading.Thread(() => {
                try { action(); tcs.SetResult(true); }
                catch (Exception ex) { tcs.SetException(ex); }
            });
            // The apartment state has to be set before Start; the COM regeneration objects are
            // then called from this STA thread.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Runs on every FilterBasis change. It empties the choices and sets SelectValue to an
        /// empty string, so validation reports the basis as blank until a value is chosen.
        /// </summary>
        private void updateSelectValueList()
        {
            SelectValueList.Clear();
            SelectValue = string.Empty;

            if (string.IsNullOrEmpty(FilterBasis) || FilterBasis == "None") return;
        }

        #endregion
    }
}
