/*
 * Drives a paged, searchable WPF listing of master records for one master type. The constructor
 * stores the type and optional group filters, loads the per-type config, title and saved sort, and
 * builds the top bar. Loading starts only when RefreshData, LoadNextPage or a filter setter runs.
 * RefreshData bumps a load epoch, clears rows and counts, and loads 30-row pages from
 * MastListingService on a thread-pool thread, behind a static semaphore. After each page, a
 * background prefetch fetches the next one so the following load can append it without a query;
 * the epoch discards results from a superseded query. Selection combines per-row flags with an
 * across-pages flag that covers rows not yet fetched, and deletes route each code to the short or
 * full master service.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmMastListingViewModel : ViewModelBase
    {
        // Services
        private readonly MastListingService _service;
        /// <summary>
        /// Used only by the delete paths, for codes that are not routed to the short master
        /// service.
        /// </summary>
        private readonly MasterService _masterService;
        /// <summary>
        /// Used by the delete paths when the row or listing type is one of the short master types.
        /// </summary>
        private readonly ShortMasterService _shortMasterService;

        // Commands
        public ICommand SelectTabCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand OpenColumnChooserCommand { get; }
        public ICommand OpenItemCommand { get; }
        public ICommand LoadMoreCommand { get; }
        public ICommand DeleteItemCommand { get; }
        public ICommand DeleteSelectedCommand { get; }
        public ICommand CreateMasterCommand { get; }

        // Events
        public event Action<ReportRowsDTO>? ItemOpened;
        /// <summary>
        /// Raised by CreateMasterCommand, which is also the top bar's action button, so the view
        /// decides how a new master is created.
        /// </summary>
        public event Action? CreateMasterRequested;
        public event Action<TimeSpan>? StartProgressRequested;
        /// <summary>
        /// Raised on the dispatcher when a bulk delete finishes, whether it succeeded, partly
        /// failed or the task faulted.
        /// </summary>
        public event Action? CompleteProgressRequested;

        // Bulk delete progress events
        /// <summary>
        /// Fires when bulk delete begins. The parameter is the number of items to be deleted.
        /// </summary>
        public event Action<int>? StartBulkProgress;

        /// <summary>
        /// Fires during bulk delete. The parameter is the current processed count.
        /// </summary>
        public event Action<int>? UpdateBulkProgress;

        // --- Helper Item Class ---

        public class MasterRowItem : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing flag for IsSelected; rows start unselected unless LoadNextPageAsync marks
            /// them while select-all-across-pages is on.
            /// </summary>
            private bool _isSelected = false;
            /// <summary>
            /// The delete paths read the row's code from L1, and deleteItem reads its master type
            /// from L2. The view model stamps L2 with the listing's master type before it wraps the
            /// row.
            /// </summary>
            public ReportRowsDTO RowData { get; private set; }

            /// <summary>
            /// Holds the DTO by reference, so the L2 value the view model stamps on the DTO is
            /// visible through RowData.
            /// </summary>
            public MasterRowItem(ReportRowsDTO data) { RowData = data; }

            // Expose properties for XAML
            public string C1 => RowData.C1;
            /// <summary>
            /// C2 to C28 are nullable and are passed through unchanged, so a column the config does
            /// not fill simply binds to null.
            /// </summary>
            public string? C2 => RowData.C2;
            public string? C3 => RowData.C3;
            public string? C4 => RowData.C4;
            public string? C5 => RowData.C5;
            public string? C6 => RowData.C6;
            public string? C7 => RowData.C7;
            public string? C8 => RowData.C8;
            public string? C9 => RowData.C9;
            public string? C10 => RowData.C10;
            public string? C11 => RowData.C11;
            public string? C12 => RowData.C12;
            public string? C13 => RowData.C13;
            public string? C14 => RowData.C14;
            public string? C15 => RowData.C15;
            public string? C16 => RowData.C16;
            public string? C17 => RowData.C17;
            public string? C18 => RowData.C18;
            public string? C19 => RowData.C19;
            public string? C20 => RowData.C20;
            public string? C21 => RowData.C21;
            public string? C22 => RowData.C22;
            public string? C23 => RowData.C23;
            public string? C24 => RowData.C24;
            public string? C25 => RowData.C25;
            public string? C26 => RowData.C26;
            public string? C27 => RowData.C27;
            public string? C28 => RowData.C28;

            // Selection binding
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    // Notifies only on a real change, so setting a row to its current state does
                    // not reach Item_PropertyChanged.
                    if (_isSelected != value) { _isSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected))); }
                }
            }

            /// <summary>
            /// The view model subscribes Item_PropertyChanged here for every row it appends,
            /// whether fetched directly or taken from the prefetched page.
            /// </summary>
            public event PropertyChangedEventHandler? PropertyChanged;
        }

        // --- Properties ---
        private string _titleText = "Master Listing";
        /// <summary>
        /// Set by InitializeConfig from the master type and copied once into the top bar by
        /// initializeTopMenu. A later change does not update the top bar's copy.
        /// </summary>
        public string TitleText { get => _titleText; set => SetProperty(ref _titleText, value); }

        /// <summary>
        /// Rows are appended page by page and cleared by RefreshData. The row handlers are attached
        /// only to rows added through LoadNextPageAsync.
        /// </summary>
        private ObservableCollection<MasterRowItem> _viewList = new ObservableCollection<MasterRowItem>();
        public ObservableCollection<MasterRowItem> ViewList
        {
            get => _viewList;
            set => SetProperty(ref _viewList, value);
        }

        /// <summary>
        /// Acts as the single-flight gate for LoadNextPageAsync. While it is true, further page
        /// loads, including the one started by RefreshData, return at once.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

        private int _totalCount;
        /// <summary>
        /// Rows requested per page, for both direct loads and prefetches.
        /// </summary>
        private const int _pageSize = 30;
        /// <summary>
        /// Active and inactive counts come from the most recent fetched page result and feed the
        /// tab badges and filteredTotalCount.
        /// </summary>
        private int _activeCount;
        private int _inactiveCount;

        private string _activeFilter = "All";
        public string ActiveFilter
        {
            get => _activeFilter;
            // Re-queries only when the value actually changes. The tab names "All", "Active" and
            // "Inactive" are also the keys that filteredTotalCount and getTabCount match.
            set { if (SetProperty(ref _activeFilter, value)) RefreshData(); }
        }

        private string _searchTerm = "";
        public string SearchTerm
        {
            get => _searchTerm;
            // Search changes are debounced instead of re-querying on every keystroke; RunSearch
            // can skip the wait.
            set { if (SetProperty(ref _searchTerm, value)) DebouncedRefreshData(); }
        }

        // =========================== FEATURE 1: Dynamic Search Placeholder ===========================
        public string SearchPlaceholder => _config?.SearchPlaceholder ?? "Search...";

        private int _selectedCount;
        public int SelectedCount
        {
            get => _selectedCount;
            // Also notifies ShowBulkActions and SelectionLabel, because both are computed from
            // this count.
            private set { if (SetProperty(ref _selectedCount, value)) { OnPropertyChanged(nameof(ShowBulkActions)); OnPropertyChanged(nameof(SelectionLabel)); } }
        }

        /// <summary>
        /// The bulk actions bar shows as soon as one row is selected and collapses at zero.
        /// </summary>
        public Visibility ShowBulkActions => SelectedCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        private bool _isSelectAllAcrossPages;
        public bool IsSelectAllAcrossPages
        {
            get => _isSelectAllAcrossPages;
            // Flipping this flag switches SelectionLabel between the per-row count and the
            // filtered total.
            private set { if (SetProperty(ref _isSelectAllAcrossPages, value)) OnPropertyChanged(nameof(SelectionLabel)); }
        }

        // Selection indicator for the bulk actions bar (e.g. "5 Selected" / "All 250 selected").
        public string SelectionLabel => IsSelectAllAcrossPages
            ? $"All {filteredTotalCount()} selected"
            : $"{SelectedCount} Selected";

        private bool _isHeaderChecked;
        public bool IsHeaderChecked
        {
            get => _isHeaderChecked;
            // SelectAll runs only when the bound value changes. UpdateHeaderSelectAllState writes
            // the backing field directly, so syncing the header after row clicks never re-triggers
            // SelectAll.
            set { if (SetProperty(ref _isHeaderChecked, value)) SelectAll(_isHeaderChecked); }
        }

        // Add convenient select-all property using nullable bool (used by bindings like IsAllSelected)
        public bool? IsAllSelected
        {
            get
            {
                // An empty or missing list reads as unselected, not as indeterminate.
                if (ViewList == null || !ViewList.Any()) return false;
                // For example, with 3 loaded rows and 2 selected, both checks are false and the
                // getter returns null. With all 3 selected it returns true.
                var allSelected = ViewList.All(i => i.IsSelected);
                var noneSelected = ViewList.All(i => !i.IsSelected);
                if (allSelected) return true;
                if (noneSelected) return false;
                return null; // indeterminate
            }
        }


        private bool _isColumnPopupOpen;
        public bool IsColumnPopupOpen
        {
            get => _isColumnPopupOpen;
            set => SetProperty(ref _isColumnPopupOpen, value);
        }

        // Config for the popup to read
        public List<ReportHeaderDTO>? ColumnHeaders => _config?.ColumnHeaders;
        /// <summary>
        /// Without a config, the tabs fall back to the three names that filteredTotalCount and
        /// getTabCount recognise.
        /// </summary>
        public List<string> StatusTabs => _config?.StatusTabs ?? new List<string> { "All", "Active", "Inactive" };
        public int AllCount => _totalCount;
        public int ActiveCount => _activeCount;
        public int InactiveCount => _inactiveCount;

        /// <summary>
        /// Set only by InitializeConfig; every reader uses null-conditional access and falls back
        /// to a default.
        /// </summary>
        private Mast_ListingConfig _config;
        private int _currentMasterType;
        // Current master type
        public int CurrentMasterType => _currentMasterType;

        // Filter applied by caller
        private int? _groupCode;
        /// <summary>
        /// Passed unchanged to every page, export and code query. It is fixed by the constructor.
        /// </summary>
        private List<int>? _excludingGroups;
        // Optional Msg Code filter. Null = no filter.
        private long? _mastSeriesGrpCode;
        public long? MastSeriesGrpCode
        {
            get => _mastSeriesGrpCode;
            // Writing the field, notifying and re-querying happen only on a change.
            // applyInitialSubUserFilter assigns the field directly, so that default does not
            // trigger a query.
            set { if (_mastSeriesGrpCode != value) { _mastSeriesGrpCode = value; OnPropertyChanged(nameof(MastSeriesGrpCode)); OnPropertyChanged(nameof(IsMsgFilterActive)); RefreshData(); } }
        }
        private string? _mastSeriesGrpName;
        public string? MastSeriesGrpName
        {
            get => _mastSeriesGrpName;
            set => SetProperty(ref _mastSeriesGrpName, value);
        }
        /// <summary>
        /// A code of 0 counts as active, so the rows-with-no-Msg filter that
        /// applyInitialSubUserFilter can set is shown as a filter in effect.
        /// </summary>
        public bool IsMsgFilterActive => _mastSeriesGrpCode.HasValue;

        // Whether the Msg filter applies to this master type.
        public bool IsFilterAvailable => _service?.isFilterAvailableForMasterType(_currentMasterType) == true;

        // Default the Msg filter from the cur-user's Msg Code (or Branch fallback) when
        // msg-reporting is not relaxed.
        public void applyInitialSubUserFilter()
        {
            // Any exception leaves the filter as it was and is swallowed, so the listing still
            // opens.
            try
            {
                // This is skipped entirely when the master type has no Msg filter or when
                // reporting is relaxed.
                if (!IsFilterAvailable) return;
                if (ListingFilterOptionsBuilder.isMsgReportingRelaxed()) return;
                // A positive code filters to that Msg and looks up its display name. Otherwise a
                // user with a branch falls back to code 0, and a user with neither keeps no
                // filter.
                long msgCode = ListingFilterOptionsBuilder.resolveMsgCodeForCurUser();
                if (msgCode > 0)
                {
                    _mastSeriesGrpCode = msgCode;
                    _mastSeriesGrpName = MasterHelper.masterCode2NameIfExist(msgCode);
                }
                else if (MasterHelper.getBranchCodeForCurUser() > 0)
                {
                    _mastSeriesGrpCode = 0; // show rows with no Msg assigned
                    _mastSeriesGrpName = null;
                }
                // The properties are notified after the direct field writes. No RefreshData
                // happens here, so the filter applies to whichever load comes next.
                OnPropertyChanged(nameof(MastSeriesGrpCode));
                OnPropertyChanged(nameof(MastSeriesGrpName));
                OnPropertyChanged(nameof(IsMsgFilterActive));
            }
            catch (Exception) { }
        }

        // Sort state
        private string _sortColumn = "Name";
        /// <summary>
        /// ApplySort and InitializeConfig write the backing field directly and raise notifications
        /// themselves where needed.
        /// </summary>
        public string SortColumn { get => _sortColumn; private set => SetProperty(ref _sortColumn, value); }

        private bool _sortAscending = true;
        public bool SortAscending { get => _sortAscending; private set => SetProperty(ref _sortAscending, value); }

        public void InitializeConfig(int masterType, int? groupCode)
        {
            // Notifications go out right after the config is replaced, because the header list,
            // placeholder and tabs all read from it.
            _config = Mast_ListingConfig.getConfig(masterType);
            OnPropertyChanged(nameof(ColumnHeaders));
            OnPropertyChanged(nameof(SearchPlaceholder));
            OnPropertyChanged(nameof(StatusTabs));

            // A missing group code is treated as 0 when choosing the account title.
            int gc = groupCode ?? 0;
            // A master type not listed here keeps the current title, which starts as "Master
            // Listing".
            switch (masterType)
            {
                case MasterConstants.ACC_MAST:
                    if (gc == 0) TitleText = "Account Master Listing"; // default when no group context
                    // For account masters, group 116 gives "Customers", 117 gives "Suppliers" and
                    // any other group the generic title.
                    if (gc == 116) TitleText = "Customers";
                    else if (gc == 117) TitleText = "Suppliers";
                    else TitleText = "Account Master Listing";
                    break;

                case MasterConstants.ITEM_MAST: TitleText = "Item Master Listing"; break;
                case MasterConstants.AGRP_MAST: TitleText = "Account Group Listing"; break;
                case MasterConstants.IGRP_MAST: TitleText = "Item Group Listing"; break;
                case MasterConstants.UNIT_MAST: TitleText = "Unit Listing"; break;
                case MasterConstants.ACC_CATEGORY_MAST: TitleText = "Account Category Listing"; break;
                case MasterConstants.ITEM_CATEGORY_MAST: TitleText = "Item Category Listing"; break;
                case MasterConstants.BILL_REFGRP_MAST: TitleText = "Reference Group Listing"; break;
                case MasterConstants.MAST_SERIES_GRP_MAST: TitleText = "Master Series Group Listing"; break;
                case MasterConstants.MC_MAST: TitleText = "Warehouse Listing"; break;
                case MasterConstants.MCGRP_MAST: TitleText = "Warehouse Group Listing"; break;
                case MasterConstants.STATE_MAST: TitleText = "State Listing"; break;
                case MasterConstants.COUNTRY_MAST: TitleText = "Country Listing"; break;
                case MasterConstants.DS_MAST: TitleText = "Discount Structure Listing"; break;
                case MasterConstants.MS_MAST: TitleText = "Markup Structure Listing"; break;
                case MasterConstants.ST_MAST: TitleText = "Sale Type Listing"; break;
                case MasterConstants.PT_MAST: TitleText = "Purchase Type Listing"; break;
                case MasterConstants.BS_MAST: TitleText = "Bill Sundry Listing"; break;
                case MasterConstants.CC_MAST: TitleText = "Cost Centre Listing"; break;
                case MasterConstants.CCGRP_MAST: TitleText = "Cost Centre Group Listing"; break;
                case MasterConstants.TAX_CATEGORY_MAST: TitleText = "Tax Category Listing"; break;
                case MasterConstants.BROKER_MAST: TitleText = "Broker Listing"; break;
                // The TDS title uses the company's configured caption instead of fixed text.
                case MasterConstants.TDS_MAST: TitleText = $"{CompSettings.TDSCaption} Category Listing"; break;
                case MasterConstants.SCHEME_MAST: TitleText = "Scheme Listing"; break;
            }

            // Re-apply user's persisted sort preference for this master's listing.
            try
            {
                // Only the sort is restored here; the filter state is not.
                var saved = Controller.Services.ListingFiltersService.loadFilters(
                    1,
                    masterType,
                    dateRangeTypeCode: 0);
                // A saved record without a column keeps the "Name" ascending default, and a
                // missing direction counts as ascending. The fields are written without
                // notification and without a re-query.
                if (saved != null && !string.IsNullOrEmpty(saved.SortColumn))
                {
                    _sortColumn = saved.SortColumn!;
                    _sortAscending = saved.SortAscending ?? true;
                }
            }
            catch (Exception) { }
        }

        // Called by the view's sort handler — re-queries with the new sort and persists it.
        public void ApplySort(string columnBindingPath, bool ascending)
        {
            // The view passes a binding path such as "C2", which is turned into a key the service
            // can sort by before it is stored.
            string dbColumn = mapBindingPathToSortColumn(columnBindingPath);
            _sortColumn = dbColumn;
            _sortAscending = ascending;
            OnPropertyChanged(nameof(SortColumn));
            OnPropertyChanged(nameof(SortAscending));
            // The grid is re-queried before the preference is saved, so a failed save, which is
            // swallowed, never blocks the reload.
            RefreshData();

            try
            {
                Controller.Services.ListingFiltersService.saveFilters(
                    1,
                    _currentMasterType,
                    dateRangeTypeCode: 0,
                    sortColumn: _sortColumn,
                    sortAscending: _sortAscending);
            }
            catch (Exception) { }
        }

        // Maps the view's column binding paths (C1..C28) to the sort keys in MastListingService.
        // C1 is always the Name column. C2 sorts by "C1" for State, Country and TDS listings and by Alias otherwise.
        // The layout's status column sorts by Status. Unknown columns fall back to Name.
        private string mapBindingPathToSortColumn(string bindingPath)
        {
            // Example: on a State listing "C2" returns "C1", while on an item listing "C2" returns
            // "Alias".
            switch (bindingPath)
            {
                case "C1": return "Name";
                case "C2":
                    return (_currentMasterType == MasterConstants.STATE_MAST
                        || _currentMasterType == MasterConstants.COUNTRY_MAST
                        || _currentMasterType == MasterConstants.TDS_MAST) ? "C1" : "Alias";
                // Other columns the service cannot sort by map to Name.
                default:
                    // This returns "Status" only when the config has a header with this exact
                    // binding path and the column type "Status". A missing config or an unknown
                    // path yields "Name".
                    return _config?.ColumnHeaders?.Any(h => h.BindingPath == bindingPath && h.ColumnType == "Status") == true ? "Status" : "Name";
            }
        }

        // Returns ALL filtered rows for export — no paging, ignores ViewList
        public List<MasterRowItem> getAllRowsForExport()
        {
            // Pass matching sort so export ordering matches the current grid.
            var dbRows = _service.getAllMastList(_currentMasterType, SearchTerm, ActiveFilter,
                _groupCode, _excludingGroups, _sortColumn, _sortAscending, _mastSeriesGrpCode);
            // The export uses the same filters and Msg code as the grid but fetches every row in
            // one synchronous call on the caller's thread.
            var items = new List<MasterRowItem>(dbRows.Count);
            foreach (var r in dbRows)
            {
                // Stamps the master type on each DTO, as the page loads do, so exported rows carry
                // the same L2 as grid rows.
                r.L2 = _currentMasterType; // constant for this listing view
                items.Add(new MasterRowItem(r));
            }
            return items;
        }

        public void RefreshData()
        {
            // Invalidate prefetch cache (search/filter changed)
            _loadEpoch++;
            // Dropping the prefetched page is needed because it belongs to the old query. The
            // epoch bump also makes any in-flight fetch discard its result.
            _preloadedNextPage = null;
            // Search/status filter changes redefine the result set — drop any prior
            // "Select All Across Pages" selection so SelectedCount doesn't go stale.
            IsSelectAllAcrossPages = false;

            // Counts are zeroed without notifications. The tab badges keep their old values until
            // the next fetched page reports new counts.
            ViewList.Clear();
            _totalCount = 0;

            _activeCount = 0;
            _inactiveCount = 0;
            // Started without awaiting. If a load is already running, this call returns at once,
            // and that load's finally block sees the changed epoch and starts the new first page.
            LoadNextPageAsync();
        }

        // =========================== FEATURE 2: Debounced Search ===========================
        private const int SearchDebounceMs = 300;

        /// <summary>
        /// This is async void, so nothing awaits it. Each keystroke replaces the token source, and
        /// only the last keystroke in a 300 ms window reaches RefreshData.
        /// </summary>
        private async void DebouncedRefreshData()
        {
            // Cancelling the previous delay makes its Task.Delay throw TaskCanceledException,
            // which the catch below absorbs.
            _searchDebounceTokenSource?.Cancel();
            _searchDebounceTokenSource = new System.Threading.CancellationTokenSource();
            var token = _searchDebounceTokenSource.Token;
            // Marks that a query is still owed, so RunSearch can run it at once instead of waiting
            // for the timer.
            _searchPending = true;

            try
            {
                // Example: typing "a" then "b" 100 ms apart cancels the first delay. A single
                // refresh runs 300 ms after "b".
                await System.Threading.Tasks.Task.Delay(SearchDebounceMs, token);
                if (!token.IsCancellationRequested)
                {
                    _searchPending = false;
                    RefreshData();
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                // Search was cancelled by a newer keystroke — ignore
            }
        }

        // Forces a search to happen immediately, bypassing debounce timer.
        // Called when the user presses Enter or Tab in the search box.
        public void RunSearch()
        {
            // The focus request is set first, so whichever path finally loads rows, whether this
            // one, an in-flight load or the debounce, moves focus to the first row.
            RequestFocusFirstRowAfterLoad();
            if (_searchPending)
            {
                // The pending debounce is cancelled so it cannot run a second, duplicate refresh
                // after this one.
                _searchDebounceTokenSource?.Cancel();
                _searchPending = false;
                RefreshData();
                return;
            }
            // The running load checks the focus flag when it completes, so nothing more is needed
            // here.
            if (IsLoading) return;
            // With no query pending and rows already present, the search is current, so focus
            // moves right away.
            if (_focusFirstRowAfterLoad && ViewList?.Count > 0)
            {
                _focusFirstRowAfterLoad = false;
                FocusFirstRowRequested?.Invoke();
            }
        }

        /// <summary>
        /// The task is discarded, so exceptions from the load are not observed by callers.
        /// </summary>
        public void LoadNextPage() => LoadNextPageAsync();

        private async Task LoadNextPageAsync()
        {
            // Rejected calls are not queued. A caller that hits this returns without loading.
            if (IsLoading) return;
            IsLoading = true;

            // Capture epoch before awaiting — if RefreshData changes it, we must not add
            // the fetched page (it belongs to the old query).
            int currentEpoch = _loadEpoch;

            try
            {
                // Use prefetched page if available
                if (_preloadedNextPage != null && _preloadedNextPage.Count > 0)
                {
                    // A prefetched page is appended without a new query. The counts from the fetch
                    // that preceded it stay in place, because the epoch check ensured both belong
                    // to the same query.
                    _suppressSelectionChanged = true;
                    foreach (var item in _preloadedNextPage)
                    {
                        // Rows arriving while select-all-across-pages is on are checked on
                        // arrival, so they match the flag.
                        if (IsSelectAllAcrossPages)
                            item.IsSelected = true;
                        item.PropertyChanged += Item_PropertyChanged;
                        ViewList.Add(item);
                    }
                    _suppressSelectionChanged = false;
                    // Cleared so the same page cannot be appended twice.
                    _preloadedNextPage = null;
                    UpdateHeaderSelectAllState();
                    // Fall through to the focus / preload-next check below
                }
                else
                {
                    // The number of rows already loaded is the offset, so each page continues
                    // where the grid ends.
                    int skip = ViewList.Count;
                    // The query inputs are copied to locals so the background lambda uses the
                    // values in effect when the request was made.
                    int mtype = _currentMasterType;
                    int psize = _pageSize;
                    string search = SearchTerm;
                    string filter = ActiveFilter;
                    int? gcode = _groupCode;
                    List<int>? excl = _excludingGroups;
                    string sortCol = _sortColumn;
                    bool sortAsc = _sortAscending;
                    long? msgCode = _mastSeriesGrpCode;

                    var result = await Task.Run(() =>
                    {
                        // The semaphore is static and allows one holder, so page loads and
                        // prefetches from every listing instance run their queries one at a time.
                        _dbAccessGate.Wait();
                        try
                        {
                            return _service.getMastListPage(
                                mtype, skip, psize, search, filter, gcode, excl, sortCol, sortAsc, msgCode);
                        }
                        finally { _dbAccessGate.Release(); }
                    });

                    // Returning here still runs the finally, which clears IsLoading and loads the
                    // first page of the new query.
                    if (currentEpoch != _loadEpoch) return; // query changed while awaiting

                    // Item1 holds the rows, and Item2 to Item4 the total, active and inactive
                    // counts for the whole filtered set.
                    _totalCount = result.Item2;
                    _activeCount = result.Item3;
                    _inactiveCount = result.Item4;
                    OnPropertyChanged(nameof(AllCount));
                    OnPropertyChanged(nameof(ActiveCount));
                    OnPropertyChanged(nameof(InactiveCount));

                    // A null row list still updates the counts but adds nothing.
                    if (result.Item1 != null)
                    {
                        _suppressSelectionChanged = true;
                        foreach (var dbItem in result.Item1)
                        {
                            // The master type is stamped on each DTO because deleteItem routes
                            // deletes by L2.
                            dbItem.L2 = _currentMasterType;
                            var uiItem = new MasterRowItem(dbItem);
                            if (IsSelectAllAcrossPages)
                                uiItem.IsSelected = true;
                            uiItem.PropertyChanged += Item_PropertyChanged;
                            ViewList.Add(uiItem);
                        }
                        _suppressSelectionChanged = false;
                    }

                    // Syncs the header checkbox and SelectedCount with the rows just added.
                    UpdateHeaderSelectAllState();
                }
            }
            finally
            {
                // IsLoading is cleared on every exit, including the stale-epoch return and
                // exceptions, so later loads are never blocked.
                IsLoading = false;
                // A RefreshData during the fetch was turned away by IsLoading; load its first page now.
                if (currentEpoch != _loadEpoch) _ = LoadNextPageAsync();
            }

            // Reached only after a page was applied. A stale return or an exception skips the
            // focus request and the prefetch.
            if (_focusFirstRowAfterLoad && ViewList?.Count > 0)
            {
                _focusFirstRowAfterLoad = false;
                FocusFirstRowRequested?.Invoke();
            }

            // Fire-and-forget. It fetches the page after the one just shown, so the next
            // scroll-triggered load can use it.
            preloadNextPageAsync();
        }

        // --- Handle Events ---

        // Single handler shared by all loaded items — handles both header state AND "all across pages" reset
        // when the user manually unchecks a row while select-all is engaged.
        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only selection changes matter, and bulk updates that set the suppress flag are
            // ignored here, since their callers resync once at the end.
            if (e.PropertyName != nameof(MasterRowItem.IsSelected)) return;
            if (_suppressSelectionChanged) return;

            // Unchecking any single row ends across-pages mode, because the selection no longer
            // covers every filtered row.
            if (IsSelectAllAcrossPages && sender is MasterRowItem changed && !changed.IsSelected)
                IsSelectAllAcrossPages = false;

            UpdateHeaderSelectAllState();
        }

        // --- Logic Methods ---

        /// <summary>
        /// Gets the record count for a specific status tab name.
        /// Used by the XAML binding to avoid reflection.
        /// </summary>
        public int getTabCount(string tabName)
        {
            // Any tab name other than the three known ones yields 0.
            if (tabName == "All") return AllCount;
            if (tabName == "Active") return ActiveCount;
            if (tabName == "Inactive") return InactiveCount;
            return 0;
        }

        /// <summary>
        /// Per-row events are suppressed during the loop, so checking many rows does not resync the
        /// header once per row.
        /// </summary>
        private void SelectAll(bool isChecked)
        {
            _suppressSelectionChanged = true;
            foreach (var item in ViewList) item.IsSelected = isChecked;
            _suppressSelectionChanged = false;
            // Checking or unchecking everything also switches across-pages mode, so the header
            // checkbox selects every filtered row, not just the loaded ones.
            IsSelectAllAcrossPages = isChecked;
            UpdateHeaderSelectAllState();
        }

        /// <summary>Clears selection across all loaded master items and resets select-all state.</summary>
        public void ClearSelection()
        {
            // SelectAll(false) also clears the across-pages flag.
            SelectAll(false);
        }

        private void UpdateHeaderSelectAllState()
        {
            // An empty list always reads as unchecked.
            if (ViewList.Count == 0)
            {
                _isHeaderChecked = false;
            }
            else
            {
                // "Across-pages" mode: IsSelectAllAcrossPages flag covers items not yet fetched.
                // Loaded-items check is insufficient since page 1 just repopulated ViewList and its
                // rows would read as unselected even though the user selected everything.
                bool allSelected = IsSelectAllAcrossPages || ViewList.All(x => x.IsSelected);
                // The backing field is written directly with a manual notification, which avoids
                // the IsHeaderChecked setter calling SelectAll.
                if (_isHeaderChecked != allSelected)
                {
                    _isHeaderChecked = allSelected;
                    OnPropertyChanged(nameof(IsHeaderChecked));
                }
            }

            // IsAllSelected is computed, so it is notified on every resync.
            OnPropertyChanged(nameof(IsAllSelected));
            // Example: in across-pages mode with the "Active" tab and 40 active rows, the count is
            // 40 even if only 30 are loaded.
            SelectedCount = IsSelectAllAcrossPages ? filteredTotalCount() : ViewList.Count(x => x.IsSelected);
        }

        // Total count matching the current search + status filter (used when "Select All Across Pages" is active)
        private int filteredTotalCount() => _activeFilter switch
        {
            "Active" => _activeCount,
            "Inactive" => _inactiveCount,
            _ => _totalCount,
        };

        /// <summary>
        /// Holds the single top bar entry that initializeTopMenu builds for this listing.
        /// </summary>
        private ObservableCollection<TopBarMenuMasterViewModel> _topMenu;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        // Constructor stores the context
        public FrmMastListingViewModel(int masterType, int? groupCode = null, List<int>? excludingGroups = null)
        {
            _service = new MastListingService();
            _masterService = new MasterService();
            _shortMasterService = new ShortMasterService();

            // A null parameter selects the "All" tab.
            SelectTabCommand = new RelayCommand(param => ActiveFilter = param?.ToString() ?? "All");
            // An indeterminate or empty selection selects everything. The command clears only when
            // every loaded row is already checked.
            SelectAllCommand = new RelayCommand(param =>
            {
                if (IsAllSelected == true)
                    SelectAll(false);
                else
                    SelectAll(true);
            });

            OpenColumnChooserCommand = new RelayCommand(_ => IsColumnPopupOpen = !IsColumnPopupOpen);
            // Only MasterRowItem parameters open. The handler receives the DTO, not the wrapper.
            OpenItemCommand = new RelayCommand(param =>
            {
                if (param is MasterRowItem item)
                    this.ItemOpened?.Invoke(item.RowData);
            });
            // deleteItem expects the DTO itself as the command parameter and does nothing for any
            // other type.
            DeleteItemCommand = new RelayCommand(deleteItem);
            DeleteSelectedCommand = new RelayCommand(_ => deleteSelectedItems());
            LoadMoreCommand = new RelayCommand(_ => LoadNextPage());
            CreateMasterCommand = new RelayCommand(_ => CreateMasterRequested?.Invoke());

            // The context fields are set before InitializeConfig, because the saved-sort lookup,
            // sort mapping and deletes read the master type from them.
            _currentMasterType = masterType;
            _groupCode = groupCode;
            _excludingGroups = excludingGroups;

            InitializeConfig(masterType, groupCode);
            // This must follow InitializeConfig, because the top bar takes the title it computed
            // and the CreateMasterCommand created above.
            initializeTopMenu(TitleText);
        }


        /// <summary>
        /// With cloud sync on, the master's data as read before it is deleted: it can no longer be
        /// fetched once the record is gone. Empty when sync is off or the read fails.
        /// </summary>
        private static string masterDataForCloudSync(int code)
        {
            // This is skipped when cloud sync is off. Any exception from the read also gives "",
            // so the delete itself is never blocked.
            if (!CompSettings.EnableCloudSync) return "";
            try
            {
                // The read has to happen before the delete, because the record cannot be read once
                // it is gone.
                return (string)BusyObj.fi1.GetMastJSON(code);
            }
            catch { return ""; }
        }

        /// <summary>
        /// Queues a deleted master's data, read before the delete, as Deleted for cloud sync; with
        /// no data no sync record is written. A failure never reverses the delete.
        /// </summary>
        private static void queueDeletedMasterForCloudSync(int masterType, int code, string masterXmlData)
        {
            // With no captured data, nothing is queued, so a read that failed earlier silently
            // skips syncing.
            if (!CompSettings.EnableCloudSync || string.IsNullOrEmpty(masterXmlData)) return;
            try
            {
                string errorMessage = "";
                // Called only after a successful delete. Its error message is not checked, and any
                // exception is swallowed.
                CommonFnc.SaveVchMastDataForCloudSync(
                    dataType: 3, // Master
                    vchType: masterType,
                    guid: (long)code,
                    operationType: 3, // Deleted
                    syncStatus: true,
                    ioXml: masterXmlData,
                    errorMessage: ref errorMessage,
                    2,
                    isApiCall: "",
                    isOfflineCache: true
                );
            }
            catch { }
        }

        private void deleteItem(object? obj)
        {
            // The policy returns a delegate that is invoked on the spot. A denied user sees an
            // error, and nothing is read or deleted.
            if (!Domain.Users.Policies.MasterPolicy.canDelete(this._currentMasterType).Invoke())
            {
                Services.PopupService.Instance.ShowError("Can't Proceed !!",
                    "You are not allowed to delete this master.");
                return;
            }
            if (obj is ReportRowsDTO rowItem)
            {
                string errMsg = "";
                bool success = false;
                // Capture master data before deletion
                string masterXmlData = masterDataForCloudSync((int)rowItem.L1);
                // Account Category, Item Category, Reference Group and Master Series Group are short masters
                if (rowItem.L2 == 70L
                    || rowItem.L2 == 69L
                    || rowItem.L2 == 52L
                    || rowItem.L2 == 26L)
                {
                    success = _shortMasterService.deleteShortMaster(rowItem.L1, (short)rowItem.L2, ref errMsg);
                }
                else
                {
                    success = _masterService.deleteMasterByCode((int)rowItem.L1, ref errMsg);
                }

                if (success)
                {
                    // After deletion: push master data as Deleted
                    queueDeletedMasterForCloudSync(rowItem.L2, (int)rowItem.L1, masterXmlData);
                    Services.PopupService.Instance.ShowSuccess("Success", $"{rowItem.C1} deleted successfully.");
                    // After a success the whole listing reloads from the first page, which also
                    // clears any selection.
                    RefreshData();
                }
                else
                {
                    // The service's error message is shown as is. The grid is not refreshed on
                    // failure.
                    Services.PopupService.Instance.ShowError("Error", errMsg);
                }
            }
        }

        private void deleteSelectedItems()
        {
            if (!MasterPolicy.canDelete(this._currentMasterType).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!",
                    "You are not allowed to delete this master.");
                return;
            }

            // ── Step 1: Resolve the set of (code, name) pairs to delete ──
            // IsSelectAllAcrossPages: page 1 only loads 30 rows but select-all means ALL filtered rows need deletion.
            // Fetch the full code set from DB, then look up names from currently-loaded rows and fall back when missing.
            List<(long Code, string Name)> targets;
            if (IsSelectAllAcrossPages)
            {
                // Grouping by code first keeps ToDictionary from throwing if the same code was
                // loaded twice.
                var loadedNames = ViewList
                    .GroupBy(x => x.RowData.L1)
                    .ToDictionary(g => g.Key, g => g.First().RowData.C1);

                // The same filters as the grid are passed, without sort, so the codes cover every
                // matching row, not just loaded pages.
                var allCodes = _service.getAllMatchingCodes(
                    _currentMasterType, SearchTerm, ActiveFilter, _groupCode, _excludingGroups, _mastSeriesGrpCode);

                // Codes with no loaded row get a placeholder name built from the code.
                targets = allCodes
                    .Select(c => (
                        Code: (long)c,
                        Name: loadedNames.TryGetValue((long)c, out var nm) ? nm : $"Code {c}"))
                    .ToList();
            }
            else
            {
                // Outside across-pages mode, only checked loaded rows are deleted.
                targets = ViewList
                    .Where(x => x.IsSelected)
                    .Select(x => (x.RowData.L1, x.RowData.C1))
                    .ToList();
            }

            // With nothing to delete, no confirmation is shown.
            if (targets.Count == 0) return;

            int count = targets.Count;
            int masterType = _currentMasterType;
            // Bulk routing uses the listing's master type for every target, unlike deleteItem,
            // which reads each row's L2.
            bool isShortMaster = masterType == MasterConstants.ACC_CATEGORY_MAST
                || masterType == MasterConstants.ITEM_CATEGORY_MAST
                || masterType == MasterConstants.BILL_REFGRP_MAST
                || masterType == MasterConstants.MAST_SERIES_GRP_MAST;

            string itemWord = count == 1 ? "master" : "masters";
            // The count and the routing flag are captured before the dialog, so later changes to
            // the listing cannot alter what the answer applies to.
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete Masters",
                $"Are you sure you want to delete {count} selected {itemWord}?",
                "Yes", "No",
                onResult: result =>
                {
                    // Only a result of 1 proceeds. Any other answer cancels without starting
                    // progress.
                    if (result != 1) return;

                    StartBulkProgress?.Invoke(count);

                    // Deletes run off the UI thread, one target at a time. A failed delete is
                    // recorded and the loop moves on.
                    Task.Run(() =>
                    {
                        int successCount = 0;
                        var failedItems = new List<string>();
                        int processed = 0;

                        foreach (var target in targets)
                        {
                            string errMsg = "";
                            bool success;
                            // Capture master data before deletion
                            string masterXmlData = masterDataForCloudSync((int)target.Code);
                            if (isShortMaster)
                                success = _shortMasterService.deleteShortMaster(target.Code, (short)masterType, ref errMsg);
                            else
                                success = _masterService.deleteMasterByCode((int)target.Code, ref errMsg);

                            if (success)
                            {
                                successCount++;
                                // After deletion: push master data as Deleted
                                queueDeletedMasterForCloudSync(masterType, (int)target.Code, masterXmlData);
                            }
                            else failedItems.Add(errMsg);

                            // Progress is raised on the background thread after every attempt,
                            // successful or not, so the values run from 1 to the target count.
                            processed++;
                            UpdateBulkProgress?.Invoke(processed);
                        }

                        // The summary and refresh are marshalled to the dispatcher because they
                        // touch popups and the bound ViewList.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CompleteProgressRequested?.Invoke();

                            string itemWordResult = count == 1 ? "master" : "masters";
                            // Example: with 5 targets and 3 successes this shows "Partial Success"
                            // with "3 deleted, 2 failed" and the two messages. Zero successes
                            // shows only the errors.
                            if (failedItems.Count == 0)
                            {
                                PopupService.Instance.ShowSuccess("Success",
                                    $"{successCount} {itemWordResult} deleted successfully.");
                            }
                            else if (successCount > 0)
                            {
                                PopupService.Instance.ShowWarning("Partial Success",
                                    $"{successCount} deleted, {failedItems.Count} failed:\n" + string.Join("\n", failedItems));
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Error", string.Join("\n", failedItems));
                            }

                            // Refreshing rebuilds the list from page one and clears any
                            // across-pages selection.
                            RefreshData();
                        });
                    }).ContinueWith(t =>
                    {
                        // Runs only if the task faulted, for example from an exception thrown by a
                        // service call or the summary block. It closes the progress display and
                        // shows the root exception's message.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CompleteProgressRequested?.Invoke();
                            PopupService.Instance.ShowError("Error", t.Exception?.GetBaseException().Message);
                        });
                    }, TaskContinuationOptions.OnlyOnFaulted);
                });
        }

        private void backCmdExectute(object obj)
        {
            // Bound to the top bar's back button.
            NavigationService.Instance.GoBack();
        }

        private void initializeTopMenu(string titleText)
        {
            // The image paths are loaded once here. The action button shares CreateMasterCommand,
            // so it raises CreateMasterRequested.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = titleText,
                    UsedForListing = true,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute, null),
                    Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png"),
                    Export2Source = ImageLoader.LoadImage("Assets/Icons/Blue_Color_Icons/printer.png"),
                    Export3Source = ImageLoader.LoadImage("Assets/Icons/Green_Color_Icons/download.png"),
                    ActionButtonCaption = "Create Master",
                    ActionButtonWidth = 120,
                    ActionButtonCommand = CreateMasterCommand
                }
            };
        }

        /// <summary>
        /// Static, so one semaphore is shared by every instance of this view model, and the initial
        /// count of one admits a single query at a time.
        /// </summary>
        static readonly SemaphoreSlim _dbAccessGate = new SemaphoreSlim(1, 1);

        // Search debounce cancellation
        private System.Threading.CancellationTokenSource? _searchDebounceTokenSource;
        /// <summary>
        /// True between a search keystroke and the moment its debounced refresh runs or is
        /// cancelled.
        /// </summary>
        private bool _searchPending;

        // Page prefetching
        private List<MasterRowItem>? _preloadedNextPage; // prefetched NEXT page ready to append
        /// <summary>
        /// Prevents overlapping prefetches. A second call returns while one is running.
        /// </summary>
        private bool _isPreloading;                      // is prefetch in-flight?
        /// <summary>
        /// Every fetch compares its captured value with this one to tell whether its query is still
        /// current.
        /// </summary>
        private int _loadEpoch = 0;                      // generation counter: bumped by RefreshData
        /// <summary>
        /// Consumed, and reset to false, by whichever path first sees rows after a search.
        /// </summary>
        private bool _focusFirstRowAfterLoad = false;    // focus first row after server returns results
        /// <summary>
        /// Row handlers return early while this is set, and the bulk loops resync once afterwards.
        /// </summary>
        private bool _suppressSelectionChanged = false;  // avoid thousands of PropertyChanged events during bulk checks
        /// <summary>
        /// Sets the flag only. The focus happens after the next page is applied, or right away from
        /// RunSearch if the list is current.
        /// </summary>
        public void RequestFocusFirstRowAfterLoad() => _focusFirstRowAfterLoad = true;

        public event Action<string, bool>? SortChanged;
        /// <summary>
        /// Raised from RunSearch and after a page load, at most once per focus request.
        /// </summary>
        public event Action? FocusFirstRowRequested;

        // Prefetch NEXT page in background while the user is browsing current data
        private async Task preloadNextPageAsync()
        {
            // Only one prefetch runs at a time.
            if (_isPreloading) return;
            // Example: with a total of 75 and 60 loaded, the prefetch asks for skip 60 and gets
            // the last 15 rows. With 75 loaded it stops here.
            if (ViewList.Count >= _totalCount) return; // last page already reached

            _isPreloading = true;
            // The epoch is captured before the await so a RefreshData during the fetch can be
            // detected.
            int currentEpoch = _loadEpoch;

            try
            {
                // As in LoadNextPageAsync, the inputs are snapshotted so the background query sees
                // the state at the time of the request.
                int skip = ViewList.Count;
                int mtype = _currentMasterType;
                int psize = _pageSize;
                string search = SearchTerm;
                string filter = ActiveFilter;
                int? gcode = _groupCode;
                List<int>? excl = _excludingGroups;
                string sortCol = _sortColumn;
                bool sortAsc = _sortAscending;
                long? msgCode = _mastSeriesGrpCode;

                var result = await Task.Run(() =>
                {
                    // This waits on the same static semaphore as page loads, so a prefetch and a
                    // direct load never query at the same time.
                    _dbAccessGate.Wait();
                    try
                    {
                        return _service.getMastListPage(
                            mtype, skip, psize, search, filter, gcode, excl, sortCol, sortAsc, msgCode);
                    }
                    finally { _dbAccessGate.Release(); }
                });

                // A refresh during the fetch means these rows belong to the old query, so they are
                // dropped.
                if (currentEpoch != _loadEpoch) return; // query changed mid-flight
                // If a direct load appended rows while this fetch ran, the offset no longer
                // matches, and storing the rows would duplicate that page.
                if (skip != ViewList.Count) return;     // user already loaded this page

                // An empty page is not stored, so the next load queries directly.
                if (result.Item1 != null && result.Item1.Count > 0)
                {
                    var preloaded = new List<MasterRowItem>(result.Item1.Count);
                    foreach (var dbItem in result.Item1)
                    {
                        // L2 is stamped here as in the direct load. Handlers and select-all
                        // marking are applied only when LoadNextPageAsync appends these rows.
                        dbItem.L2 = _currentMasterType;
                        preloaded.Add(new MasterRowItem(dbItem));
                    }
                    _preloadedNextPage = preloaded;
                }
            }
            catch (Exception) { }
            finally
            {
                // Cleared on every exit, including stale results and swallowed exceptions, so
                // later prefetches can run.
                _isPreloading = false;
            }
        }
    }
}
