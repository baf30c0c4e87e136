using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.ReportClass;
using Presentation.Commands;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// The data behind ReportGridView: the rows of one screen report (run through the report class
    /// named by the options and the engine's recordset), or rows a caller hands over (error lists),
    /// with the header lines, the date filter, the footer and the proceed/secondary buttons.
    /// </summary>
    public partial class ReportGridViewModel : INotifyPropertyChanged
    {
        /// <summary>One grid column: ColumnName is the DataTable column, ColumnID is 1-based.</summary>
        public class ReportColumnDefinition
        {
            public int ColumnID { get; set; }
            public string ColumnName { get; set; }
            public string Header { get; set; }
            public int Width { get; set; }
            public int DataType { get; set; }
            public bool ShowTotal { get; set; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        private DataTable m_FullData;
        private DataView m_ReportData;
        private string m_FooterMessage;
        private string m_EWayBillStatusMessage;
        private DateTime m_FilterFromDate;
        private DateTime m_FilterToDate;
        private string m_ProceedButtonText = "Proceed";
        private bool m_ShowProceedButton;
        private bool m_ShowSecondaryButton;
        private string m_SecondaryButtonText;
        private bool m_ShowFilterBar = true;
        private bool m_IsLoading;
        private readonly Func<Task> m_OnProceed;
        private readonly Func<Task<DataTable>> m_OnRefresh;

        public ReportGridViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> { new TopBarMenuMasterViewModel() };
            OnEnterData = new List<SROnEnterInfoDTO>();
            ColumnDefinitions = new List<ReportColumnDefinition>();
            SelectedItems = new List<object>();
            RefreshCommand = new RelayCommand(o => RefreshData(), o => !m_IsLoading && !CommandLocked);
            ProceedCommand = new RelayCommand(o => Proceed(), o => !CommandLocked);
        }

        public ReportGridViewModel(RepOptionsDTO repOpt, int repID, List<int> options) : this()
        {
            RepOpt = repOpt;
            RepID = repID;
            Options = options;
            setTitle(repOpt?.RepTitle ?? repOpt?.Caption);
            if (repOpt != null)
            {
                FilterFromDate = repOpt.StartDate;
                FilterToDate = repOpt.EndDate;
            }
        }

        /// <summary>
        /// A grid over rows the caller already has (an error list). Proceed runs onProceed and
        /// closes the grid; Refresh takes fresh rows from onRefresh.
        /// </summary>
        public ReportGridViewModel(DataTable data, List<ReportColumnInfo> columns, string title, int repID, Func<Task> onProceed, Func<Task<DataTable>> onRefresh) : this()
        {
            RepID = repID;
            DataSuppliedByCaller = true;
            m_OnProceed = onProceed;
            m_OnRefresh = onRefresh;
            ShowProceedButton = onProceed != null;
            setTitle(title);
            List<ReportColumnDefinition> defs = new List<ReportColumnDefinition>();
            if (columns != null)
                for (int i = 0; i < columns.Count; i++)
                    defs.Add(new ReportColumnDefinition { ColumnID = i + 1, ColumnName = columns[i].SourceColumn, Header = columns[i].Header, Width = columns[i].PrintWidth, ShowTotal = columns[i].PrintTotals });
            ColumnDefinitions = defs;
            setRows(data);
        }

        // ── Options and data ──────────────────────────────────────────────
        public RepOptionsViewModel RepOptionsVM { get; set; }
        public RepOptionsDTO RepOpt { get; set; }
        public int RepID { get; set; }
        public List<int> Options { get; set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public List<ReportColumnDefinition> ColumnDefinitions { get; private set; }
        /// <summary>Per row (same index as FullData's rows) the on-enter info of the report class.</summary>
        public List<SROnEnterInfoDTO> OnEnterData { get; private set; }
        public DataTable FullData { get { return m_FullData; } }
        public DataView ReportData { get { return m_ReportData; } private set { m_ReportData = value; OnPropertyChanged(); OnPropertyChanged(nameof(RecordCount)); OnPropertyChanged(nameof(TotalsText)); } }
        public int RecordCount { get { return m_ReportData?.Count ?? 0; } }

        /// <summary>
        /// The totals row the grid, its CSV and its PDF end with: for each shown column (its data column name), the
        /// sum over the rows shown of a column whose definition has ShowTotal, else "" ("Total" in the first column);
        /// null when none of them is totalled.
        /// </summary>
        public string[] TotalRow(IList<string> columnNames) => TotalRow(m_ReportData, ColumnDefinitions, columnNames);

        public static string[] TotalRow(DataView rows, IEnumerable<ReportColumnDefinition> definitions, IList<string> columnNames)
        {
            var totalled = new HashSet<string>(definitions.Where(d => d.ShowTotal && rows != null && rows.Table.Columns.Contains(d.ColumnName)).Select(d => d.ColumnName));
            if (!columnNames.Any(totalled.Contains)) return null;
            return columnNames.Select((name, i) => totalled.Contains(name)
                ? rows.Cast<DataRowView>().Sum(r => double.TryParse(Convert.ToString(r[name]), out double v) ? v : 0).ToString()
                : i == 0 ? "Total" : "").ToArray();
        }

        /// <summary>The totals of the columns marked ShowTotal, shown under the grid ("Amount: 350").</summary>
        public string TotalsText
        {
            get
            {
                var names = ColumnDefinitions.Select(d => d.ColumnName).ToList();
                string[] totals = TotalRow(names);
                if (totals == null) return "";
                return string.Join("   ", ColumnDefinitions.Select((d, i) => d.ShowTotal && totals[i] != "" ? (d.Header ?? d.ColumnName) + ": " + totals[i] : null).Where(t => t != null));
            }
        }
        public object SelectedItem { get; set; }
        public IList SelectedItems { get; set; }
        public bool DataSuppliedByCaller { get; set; }
        public bool SubReportDataModified { get; set; }
        public long LastModifiedVchCode { get; set; }
        public bool IsEmailed { get; set; }
        public bool IsNavigatingBack { get; private set; }
        public bool IsLoading { get { return m_IsLoading; } private set { m_IsLoading = value; OnPropertyChanged(); } }

        // ── Header and filters ────────────────────────────────────────────
        public string ReportHeaderLine1 { get; set; }
        public string ReportHeaderLine2 { get; set; }
        public string ReportHeaderLine3 { get; set; }
        public string ReportHeaderLine4 { get; set; }
        public string ReportHeaderLine5 { get; set; }
        public string ReportSubTitle { get; set; }
        public bool IsSingleDateReport { get; set; }
        public bool HideDateFilter { get; set; }
        public bool ShowDateRangeFilter { get { return ShowFilterBar && !HideDateFilter && !IsSingleDateReport; } }
        public bool ShowSingleDateFilter { get { return ShowFilterBar && !HideDateFilter && IsSingleDateReport; } }
        public bool ShowFilterBar { get { return m_ShowFilterBar; } set { m_ShowFilterBar = value; OnPropertyChanged(); } }
        public DateTime FilterFromDate { get { return m_FilterFromDate; } set { m_FilterFromDate = value; OnPropertyChanged(); } }
        public DateTime FilterToDate { get { return m_FilterToDate; } set { m_FilterToDate = value; OnPropertyChanged(); } }

        // ── Footer and buttons ────────────────────────────────────────────
        public string FooterMessage { get { return m_FooterMessage; } set { m_FooterMessage = value; OnPropertyChanged(); } }
        public ICommand FooterMessageCommand { get; set; }
        public string EWayBillStatusMessage { get { return m_EWayBillStatusMessage; } set { m_EWayBillStatusMessage = value; OnPropertyChanged(); } }
        public bool ShowProceedButton { get { return m_ShowProceedButton; } set { m_ShowProceedButton = value; OnPropertyChanged(); } }
        public string ProceedButtonText { get { return m_ProceedButtonText; } set { m_ProceedButtonText = value; OnPropertyChanged(); } }
        public ICommand ProceedCommand { get; set; }
        public bool ShowSecondaryButton { get { return m_ShowSecondaryButton; } set { m_ShowSecondaryButton = value; OnPropertyChanged(); } }
        public string SecondaryButtonText { get { return m_SecondaryButtonText; } set { m_SecondaryButtonText = value; OnPropertyChanged(); } }
        public ICommand SecondaryButtonCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        /// <summary>While set, Proceed and Refresh do nothing (a long action of the caller runs).</summary>
        public bool CommandLocked { get; set; }
        /// <summary>After Proceed the grid stays open instead of closing.</summary>
        public bool SuppressAutoCloseAfterProceed { get; set; }

        // ── Callbacks set by callers ──────────────────────────────────────
        // The grid runs them: Esc closes it going back (OnBackNavigation, then PostCloseAction), Enter on a row
        // runs OnModifyReturnCallback, F4 OnUpdateIMSStatus, and the IMS buttons the other IMS callbacks.
        public Action PostCloseAction { get; set; }
        public Action OnModifyReturnCallback { get; set; }
        public Action OnBackNavigation { get; set; }
        public Action OnUploadIMS { get; set; }
        public Action OnDownloadIMS { get; set; }
        public Action OnGenerateGSTR2B { get; set; }
        public Action OnUpdateIMSStatus { get; set; }
        public Action OnIMSSummary { get; set; }

        /// <summary>
        /// Runs the report of the options view model: the report class named by the options
        /// (CsrName) builds one row per record of the engine's recordset. onLoading runs before,
        /// onLoaded after the rows are set, onError with the failure.
        /// </summary>
        public async Task LoadDataAsync(RepOptionsViewModel repOptVM, Action onLoading = null, Action onLoaded = null, Action<Exception> onError = null)
        {
            if (repOptVM != null) RepOptionsVM = repOptVM;
            RepOptionsDTO repOpt = repOptVM?.RepOpt ?? RepOpt;
            if (repOpt == null) return;
            RepOpt = repOpt;
            if (repOptVM != null) { RepID = repOptVM.RepID; Options = repOptVM.Options; }
            if (FilterFromDate != default(DateTime)) repOpt.StartDate = FilterFromDate;
            if (FilterToDate != default(DateTime)) repOpt.EndDate = FilterToDate;
            setTitle(repOpt.RepTitle ?? repOpt.Caption);
            IsLoading = true;
            onLoading?.Invoke();
            try
            {
                List<SRFieldInfoDTO> fields = null;
                List<SRRepDataDTO> rows = null;
                await Task.Run(() => runReport(repOpt, out fields, out rows));
                buildTable(fields, rows);
                onLoaded?.Invoke();
            }
            catch (Exception ex)
            {
                if (onError == null) throw;
                onError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private static void runReport(RepOptionsDTO repOpt, out List<SRFieldInfoDTO> fields, out List<SRRepDataDTO> rows)
        {
            IScreenReport report = ScreenReportFactory.Create(repOpt.CsrName);
            if (report == null) throw new InvalidOperationException("No screen report named '" + repOpt.CsrName + "'.");
            report.init(repOpt);
            rows = new List<SRRepDataDTO>();
            if (!report.generateReport()) { fields = report.getFieldsInfo(); return; }
            fields = report.getFieldsInfo();
            dynamic rs = new ReportsService().getRecordsetFromBusyScreenReport(repOpt);
            if (rs == null) return;
            if (!(bool)rs.EOF) rs.MoveFirst();
            while (!(bool)rs.EOF)
            {
                SRRepDataDTO row = report.getSRRepData((object)rs);
                if (row != null) rows.Add(row);
                rs.MoveNext();
            }
        }

        /// <summary>Shows rows already produced (DataTable and field layout) under the given title and dates.</summary>
        public void SetData(DataTable data, List<SRFieldInfoDTO> fieldsInfo, string title, DateTime? fromDate = null, DateTime? toDate = null)
        {
            setTitle(title);
            if (fromDate.HasValue) FilterFromDate = fromDate.Value;
            if (toDate.HasValue) FilterToDate = toDate.Value;
            ColumnDefinitions = toDefinitions(fieldsInfo);
            // the rows' on-enter info, which RunReport keeps with its table (for Enter on a row)
            OnEnterData = data?.ExtendedProperties["OnEnterData"] as List<SROnEnterInfoDTO> ?? new List<SROnEnterInfoDTO>();
            setRows(data);
        }

        /// <summary>
        /// Runs the report of the options (as LoadDataAsync does) and returns its field layout,
        /// rows (DataTable), on-enter data and title, for callers that show the rows themselves.
        /// </summary>
        public static ReportDataResultDTO RunReport(RepOptionsDTO repOpt)
        {
            runReport(repOpt, out List<SRFieldInfoDTO> fields, out List<SRRepDataDTO> rows);
            DataTable dt = makeTable(fields, rows, out List<ReportColumnDefinition> defs, out List<SROnEnterInfoDTO> onEnter);
            return new ReportDataResultDTO { FieldsInfo = fields, OnEnterData = onEnter, DataTable = dt, ReportTitle = repOpt.RepTitle ?? repOpt.Caption };
        }

        private void buildTable(List<SRFieldInfoDTO> fields, List<SRRepDataDTO> rows)
        {
            DataTable dt = makeTable(fields, rows, out List<ReportColumnDefinition> defs, out List<SROnEnterInfoDTO> onEnter);
            ColumnDefinitions = defs;
            OnEnterData = onEnter;
            setRows(dt);
        }

        private static DataTable makeTable(List<SRFieldInfoDTO> fields, List<SRRepDataDTO> rows, out List<ReportColumnDefinition> defs, out List<SROnEnterInfoDTO> onEnter)
        {
            defs = toDefinitions(fields);
            DataTable dt = new DataTable();
            foreach (ReportColumnDefinition d in defs)
                dt.Columns.Add(d.ColumnName, d.DataType == ScreenReportData.TYPE_TEXT ? typeof(string) : typeof(object));
            dt.Columns.Add("_VchCode", typeof(long));
            dt.Columns.Add("_ControlCode", typeof(long));
            dt.Columns.Add("_Long1", typeof(long));
            dt.Columns.Add("_Long2", typeof(long));
            dt.Columns.Add("_Long3", typeof(long));
            dt.Columns.Add("_Long4", typeof(long));
            dt.Columns.Add("_Int1", typeof(int));
            dt.Columns.Add("_Int2", typeof(int));
            dt.Columns.Add("_Int3", typeof(int));
            dt.Columns.Add("_Date1", typeof(DateTime));
            dt.Columns.Add("_Bool1", typeof(bool));
            dt.Columns.Add("_D1", typeof(double));
            for (int s = 1; s <= 7; s++) dt.Columns.Add("_Str" + s, typeof(string));

            onEnter = new List<SROnEnterInfoDTO>();
            foreach (SRRepDataDTO row in rows ?? new List<SRRepDataDTO>())
            {
                DataRow r = dt.NewRow();
                for (int i = 0; i < defs.Count && row.RepFields != null && i < row.RepFields.Count; i++)
                    r[i] = row.RepFields[i] ?? (object)DBNull.Value;
                SROnEnterInfoDTO oe = row.OnEnterInfo ?? new SROnEnterInfoDTO();
                r["_VchCode"] = oe.VchCode;
                r["_ControlCode"] = oe.ControlCode;
                r["_Long1"] = oe.Long1; r["_Long2"] = oe.Long2; r["_Long3"] = oe.Long3; r["_Long4"] = oe.Long4;
                r["_Int1"] = oe.Int1; r["_Int2"] = oe.Int2; r["_Int3"] = oe.Int3;
                r["_Date1"] = oe.Date1; r["_Bool1"] = oe.Bool1; r["_D1"] = oe.D1;
                r["_Str1"] = oe.Str1; r["_Str2"] = oe.Str2; r["_Str3"] = oe.Str3; r["_Str4"] = oe.Str4;
                r["_Str5"] = oe.Str5; r["_Str6"] = oe.Str6; r["_Str7"] = oe.Str7;
                dt.Rows.Add(r);
                onEnter.Add(oe);
            }
            dt.ExtendedProperties["OnEnterData"] = onEnter;
            return dt;
        }

        private static List<ReportColumnDefinition> toDefinitions(List<SRFieldInfoDTO> fields)
        {
            List<ReportColumnDefinition> defs = new List<ReportColumnDefinition>();
            if (fields == null) return defs;
            foreach (SRFieldInfoDTO f in fields)
            {
                string name = string.IsNullOrEmpty(f.Name) ? "Col" + f.ColumnID : f.Name;
                if (defs.Exists(d => d.ColumnName == name)) continue;
                defs.Add(new ReportColumnDefinition { ColumnID = f.ColumnID, ColumnName = name, Header = f.Heading, Width = f.Width, DataType = f.DataType, ShowTotal = f.ShowTotal });
            }
            return defs;
        }

        private void setRows(DataTable data)
        {
            m_FullData = data;
            OnPropertyChanged(nameof(FullData));
            ReportData = data?.DefaultView;
        }

        private void setTitle(string title)
        {
            if (string.IsNullOrEmpty(title)) return;
            ReportHeaderLine1 = title;
            if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = title;
        }

        /// <summary>Tells the grid its rows changed in place (FullData edited by a caller).</summary>
        public void RefreshView()
        {
            OnPropertyChanged(nameof(ReportData));
            OnPropertyChanged(nameof(RecordCount));
            OnPropertyChanged(nameof(TotalsText));
        }

        /// <summary>Drops the rows when the grid's page leaves the navigation history.</summary>
        public void ClearReportData()
        {
            SelectedItem = null;
            SelectedItems = new List<object>();
            OnEnterData = new List<SROnEnterInfoDTO>();
            setRows(null);
        }

        private async void RefreshData()
        {
            if (CommandLocked) return;
            if (m_OnRefresh != null)
            {
                DataTable dt = await m_OnRefresh();
                if (dt != null) setRows(dt);
            }
            else if (!DataSuppliedByCaller && RepOptionsVM != null)
                await LoadDataAsync(RepOptionsVM);
        }

        private async void Proceed()
        {
            if (CommandLocked || m_OnProceed == null) return;
            await m_OnProceed();
            if (!SuppressAutoCloseAfterProceed) Close(false);
        }

        /// <summary>Closes the grid: back navigation runs OnBackNavigation, then RequestClose and PostCloseAction.</summary>
        public void Close(bool navigatingBack)
        {
            IsNavigatingBack = navigatingBack;
            if (navigatingBack) OnBackNavigation?.Invoke();
            RequestClose?.Invoke(this, EventArgs.Empty);
            PostCloseAction?.Invoke();
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
