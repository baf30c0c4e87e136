using Presentation.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.Constants;
using Controller.Services;
using System.Collections.ObjectModel;
using Controller.Helpers;
using Presentation.Views;
using System.Windows.Controls;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.ViewModels
{
    /// <summary>Backing ViewModel for the Search Party page: searches parties by mobile no / name / email in the party masters and the billing details, and lists a party's transactions.</summary>
    public class frmSearchPartyViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// This text describes the capped billing search that ShowAllCommand lifts. Only
        /// response.ShowAll decides whether it appears.
        /// </summary>
        private const string showAllNotice = "For Billing Details, only first 10 records are checked. Click 'Show All Records' button to view all records.";
        private const string showTransactionsCaption = "Show Transactions";
        private const string backToSearchCaption = "Back to Search";
        private const string partyCaptionPrefix = "Party : ";

        private bool _hasSearched;
        /// <summary>
        /// This is true once Show All has run for the current cap. It disables the button and hides
        /// the notice until a new capped search resets it.
        /// </summary>
        private bool _showAllClicked;
        /// <summary>
        /// This comes from the repository response of the last capped search and says whether more
        /// billing records exist.
        /// </summary>
        private bool _showAllAvailable;
        /// <summary>
        /// This remembers whether the last search was uncapped, so autoSearchOnShown repeats it in
        /// the same mode.
        /// </summary>
        private bool _showAllActive;

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _titleText;

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(); }
        }

        private bool _searchInPartyMaster;
        public bool SearchInPartyMaster { get => _searchInPartyMaster; set { _searchInPartyMaster = value; onPropertyChanged(); } }

        private bool _searchInBillingDetails;
        public bool SearchInBillingDetails { get => _searchInBillingDetails; set { _searchInBillingDetails = value; onPropertyChanged(); } }

        private string _mobileNo;
        /// <summary>
        /// Every change updates Error through validateProperty, so Error reflects only the field
        /// edited last.
        /// </summary>
        public string MobileNo { get => _mobileNo; set { _mobileNo = value; onPropertyChanged(); validateProperty(); } }

        private string _nameAlias;
        public string NameAlias { get => _nameAlias; set { _nameAlias = value; onPropertyChanged(); validateProperty(); } }

        private string _email;
        public string Email { get => _email; set { _email = value; onPropertyChanged(); validateProperty(); } }

        /// <summary>
        /// Grid of matching rows — one row per (result, line) so multi-line values
        /// render over continuation rows. Columns (in View order):
        ///   [0] Details           — the found-in tag, or the voucher type + " No. " + number for billing rows
        ///   [1] Party Name
        ///   [2] Mobile No.
        ///   [3] Address Details   — address lines and email
        ///   [4] ITPan / Gst / Tin / Cst
        ///   [5] Aadhaar           — single value, empty on continuation rows
        /// </summary>
        public ObservableCollection<string[]> SearchResults { get; set; }
        /// <summary>
        /// This index refers to grid rows, including continuation rows, and is matched against
        /// _rowIdentity by position.
        /// </summary>
        public int SelectedRow { get; set; }

        /// <summary>Transaction grid — one row per voucher. Columns: Date, Vchtype, Vchno, Amount, BillAmt.</summary>
        public ObservableCollection<string[]> TransactionResults { get; set; }

        private bool _isTransactionsView;

        /// <summary>True while the Show Transactions results are the current.</summary>
        public bool IsTransactionsView
        {
            get => _isTransactionsView;
            set
            {
                _isTransactionsView = value;
                onPropertyChanged();
                onPropertyChanged(nameof(IsSearchResultsView));
                onPropertyChanged(nameof(ShowTransactionsText));
                // applyViewState reads _isTransactionsView, so the field must already hold the new
                // value when this runs.
                applyViewState();
            }
        }

        /// <summary>True while the SearchResults grid is shown (the inverse of IsTransactionsView).</summary>
        public bool IsSearchResultsView => !_isTransactionsView;

        private string _partyCaption;

        /// <summary>Shown over the transactions grid only: "Party : " + the selected search-result row's Name.</summary>
        public string PartyCaption
        {
            get => _partyCaption;
            set { _partyCaption = value; onPropertyChanged(); }
        }

        private bool _isPartyCaptionVisible;
        public bool IsPartyCaptionVisible { get => _isPartyCaptionVisible; set { _isPartyCaptionVisible = value; onPropertyChanged(); } }

        private string _totalRecordsText;
        public string TotalRecordsText { get => _totalRecordsText; set { _totalRecordsText = value; onPropertyChanged(); } }
        private bool _isTotalRecordsVisible;
        public bool IsTotalRecordsVisible { get => _isTotalRecordsVisible; set { _isTotalRecordsVisible = value; onPropertyChanged(); } }

        private string _totalTransactionsText;
        public string TotalTransactionsText { get => _totalTransactionsText; set { _totalTransactionsText = value; onPropertyChanged(); } }
        private bool _isTotalTransactionsVisible;
        public bool IsTotalTransactionsVisible { get => _isTotalTransactionsVisible; set { _isTotalTransactionsVisible = value; onPropertyChanged(); } }

        private string _totalAmtText;
        public string TotalAmtText { get => _totalAmtText; set { _totalAmtText = value; onPropertyChanged(); } }
        private string _totalBillAmtText;
        public string TotalBillAmtText { get => _totalBillAmtText; set { _totalBillAmtText = value; onPropertyChanged(); } }

        private bool _areTotalsVisible;
        public bool AreTotalsVisible { get => _areTotalsVisible; set { _areTotalsVisible = value; onPropertyChanged(); } }

        public string ShowAllNoticeText => showAllNotice;

        private bool _isShowAllNoticeVisible;
        public bool IsShowAllNoticeVisible { get => _isShowAllNoticeVisible; set { _isShowAllNoticeVisible = value; onPropertyChanged(); } }

        private bool _isShowAllVisible;
        public bool IsShowAllVisible { get => _isShowAllVisible; set { _isShowAllVisible = value; onPropertyChanged(); } }

        private bool _isShowAllEnabled;
        public bool IsShowAllEnabled { get => _isShowAllEnabled; set { _isShowAllEnabled = value; onPropertyChanged(); } }

        /// <summary>
        /// Visibility of the Update Billing button; kept hidden by applyViewState.
        /// </summary>
        private bool _isUpdateBillingVisible;
        public bool IsUpdateBillingVisible { get => _isUpdateBillingVisible; set { _isUpdateBillingVisible = value; onPropertyChanged(); } }

        /// <summary>Show Transactions / Back to Search toggle caption.</summary>
        public string ShowTransactionsText => _isTransactionsView ? backToSearchCaption : showTransactionsCaption;

        public ICommand SearchCommand { get; }
        /// <summary>Closes the window.</summary>
        public ICommand QuitCommand { get; }
        /// <summary>Runs the search again with no record cap.</summary>
        public ICommand ShowAllCommand { get; }
        /// <summary>Tells the user that updating billing details is not available here.</summary>
        public ICommand UpdateBillingCommand { get; }
        /// <summary>Toggles the transactions grid of the selected row's party, and back.</summary>
        public ICommand ToggleTransactionsCommand { get; }

        public frmSearchPartyViewModel()
        {
            TitleText = "Search Party";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Search Party",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => executeQuit(), null)
                }
            };
            SearchResults = new ObservableCollection<string[]>();
            TransactionResults = new ObservableCollection<string[]>();

            // Both search options are ticked by default; the user can untick either of them.
            SearchInPartyMaster = true;
            SearchInBillingDetails = true;
            MobileNo = "";
            NameAlias = "";
            Email = "";

            SearchCommand = new RelayCommand(_ => executeSearch(), null);
            QuitCommand = new RelayCommand(_ => executeQuit(), null);
            // Show All is enabled only while IsShowAllEnabled is true, meaning the last capped
            // search reported more records and Show All has not yet been used.
            ShowAllCommand = new RelayCommand(_ => executeShowAll(), _ => IsShowAllEnabled);
            UpdateBillingCommand = new RelayCommand(_ => executeUpdateBilling(), null);
            ToggleTransactionsCommand = new RelayCommand(_ => executeToggleTransactions(), null);

            // This runs after the collections are created, because applyViewState reads their
            // counts.
            resetResultsState();
        }

        private void executeSearch()
        {
            // A fresh search always goes back to capped mode, so later automatic refreshes also
            // stay capped.
            _showAllActive = false;
            runSearch(showAll: false);
        }

        private void executeShowAll()
        {
            // The flags are set before the search runs, because buildResultsGrid skips cap updates
            // when showAll is set and applyViewState reads _showAllClicked.
            _showAllClicked = true;
            _showAllActive = true;
            runSearch(showAll: true);
        }

        private void runSearch(bool showAll, bool silent = false)
        {
            // Field-length errors come first; each check below returns without searching. In
            // silent mode they return with no message.
            string fieldError = firstValidationError();
            if (fieldError != null)
            {
                if (!silent) PopupService.Instance.FieldInvalidMsg(fieldError, "Invalid data!");
                return;
            }

            string mobNo = (MobileNo ?? "").Trim();
            string nameAlias = (NameAlias ?? "").Trim();
            string email = (Email ?? "").Trim();

            // Form-level rule shared across all three fields.
            if (mobNo.Length <= 1 && nameAlias.Length <= 1 && email.Length <= 1)
            {
                if (!silent) PopupService.Instance.FieldInvalidMsg("Please enter atleast two characters in Mobile No. or Name or Email.", "Invalid data!");
                return;
            }

            if (!SearchInPartyMaster && !SearchInBillingDetails)
            {
                if (!silent) PopupService.Instance.FieldInvalidMsg("Please select atleast one 'Search on' option.", "Invalid data!");
                return;
            }

            SearchPartyResponseDTO response;
            // The previous override cursor is saved and restored in finally, so a nested wait
            // cursor is not lost on success or failure.
            Cursor previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                response = ServiceRegistry.Resolve<ISearchPartyRepository>().searchMobileNoAndParty(mobNo, nameAlias, email, SearchInPartyMaster, SearchInBillingDetails, showAll);
            }
            catch (System.Exception)
            {
                if (!silent) PopupService.Instance.ShowError("Search Party", "Could not complete the search. Please try again.");
                // When the repository call fails, the grid, its identities and the cap state stay
                // as they were before this search.
                return;
            }
            finally
            {
                Mouse.OverrideCursor = previous;
            }

            // The cap state is refreshed only by capped searches. An uncapped search keeps
            // _showAllAvailable, so the Show All button stays visible but disabled.
            buildResultsGrid(response, updateCap: !showAll);

            // The no-data message is shown after the grid is cleared, so the empty grid is already
            // in place when the popup appears.
            if (response.Rows.Count == 0 && !silent)
            {
                PopupService.Instance.ShowInfo("Search Party", "No Data found related to this Mobile No./Name/Email.");
            }
        }

        /// <summary>
        /// Re-runs the last search silently when the page is shown again after a search, unless the transactions grid is shown. When a row was opened for editing, the batch controller is ended first and the cursor is restored afterwards.
        /// </summary>
        public void autoSearchOnShown()
        {
            if (!_hasSearched) return;    // no search has run yet — nothing to refresh       
            if (IsTransactionsView) return;   // user is viewing the transactions grid, not the search results
            // The remembered row is cleared before the refresh so it is used only once.
            RowIdentity opened = _lastOpenedRow;
            _lastOpenedRow = null;
            int previousRow = SelectedRow;
            // The batch is ended only after a row was opened from this page. A refresh without an
            // opened row leaves the batch untouched.
            if (opened != null)
                ServiceRegistry.Resolve<IDbContextBatchController>()?.EndBatch(true);

            // If validation fails here, nothing happens: the old grid stays and no message is
            // shown.
            runSearch(showAll: _showAllActive, silent: true);   // silent=true so the no-data prompt doesn't pop here
            restoreCursorAfterRefresh(opened, previousRow);
        }

        /// <summary>
        /// Restores the grid's selected row after an autoSearchOnShown refresh: prefers the row of the record most recently opened (matched by code, master type and voucher type), otherwise falls back to the same index the cursor occupied before the refresh, clamped to the grid.
        /// </summary>
        private void restoreCursorAfterRefresh(RowIdentity opened, int previousRow)
        {
            // The cursor is restored only after a record was opened; a plain refresh leaves the
            // selection to the view.
            if (opened == null) return;
            if (SearchResults.Count == 0) return;
            int target = -1;
            // The match skips the name and year flag. The first matching grid row wins, which is
            // the first line of that result.
            for (int i = 0; i < _rowIdentity.Count; i++)
            {
                RowIdentity ri = _rowIdentity[i];
                if (ri != null && ri.Code == opened.Code && ri.MasterType == opened.MasterType && ri.VchType == opened.VchType) { target = i; break; }
            }
            // If the record is gone, the old index is clamped into range. For example, 7 with 5
            // rows becomes 4, and -1 becomes 0.
            if (target < 0) target = System.Math.Min(System.Math.Max(previousRow, 0), SearchResults.Count - 1);
            SelectedRow = target;
            SelectRowRequested?.Invoke(this, target);
        }

        /// <summary>Fills SearchResults from a repository response and applies the results state; updateCap=false leaves the Show All cap untouched.</summary>
        private void buildResultsGrid(SearchPartyResponseDTO response, bool updateCap)
        {
            SearchResults.Clear();
            _rowIdentity.Clear();
            // _rowIdentity is built in step with SearchResults, one entry per grid row, so the two
            // lists always have equal counts.
            foreach (SearchPartyResultDTO r in response.Rows)
            {
                string detailsCell = r.IsBilling
                    ? Controller.Helpers.MasterHelper.VchType2ShortName(r.VchType) + " No. " + r.VchNo
                    : r.FoundInTag;
                List<string> addressLines = nonBlank(r.Address1, r.Address2, r.Address3, r.Address4, r.Address5, r.Email);
                List<string> itLines = nonBlank(r.ITPan, r.GstOrTin, r.Cst);
                // The result takes as many grid rows as its longer wrapped column needs, and at
                // least one. For example, three address lines and one tax id give three rows.
                int lineCount = System.Math.Max(1, System.Math.Max(addressLines.Count, itLines.Count));
                RowIdentity rowId = new RowIdentity
                {
                    MasterType = r.MasterType,
                    Code = r.Code,
                    VchType = r.VchType,
                    YearFlag = r.YearFlag,
                    Name = r.Name,
                    MobileNo = r.MobileNo,
                    Email = r.Email,
                    VchDate = r.VchDate
                };
                for (int i = 0; i < lineCount; i++)
                {
                    SearchResults.Add(new[]
                    {
                        i == 0 ? detailsCell : "",
                        i == 0 ? r.Name : "",
                        i == 0 ? r.MobileNo : "",
                        i < addressLines.Count ? addressLines[i] : "",
                        i < itLines.Count ? itLines[i] : "",
                        i == 0 ? r.Aadhaar : ""
                    });
                    // Every continuation row shares the same RowIdentity instance, so a click on
                    // any of its lines opens the same record.
                    _rowIdentity.Add(rowId);
                }
            }

            ResultsChanged?.Invoke(this, EventArgs.Empty);

            // A new search drops the transactions view.
            TransactionResults.Clear();
            _tranIdentity.Clear();
            TransactionResultsChanged?.Invoke(this, EventArgs.Empty);

            _hasSearched = true;
            if (updateCap)
            {
                _showAllAvailable = response.ShowAll;
                _showAllClicked = false;
            }
            // IsTransactionsView's setter already calls applyViewState. The explicit call below
            // covers the case where the view was already false, and it also picks up the new cap
            // flags.
            IsTransactionsView = false;
            applyViewState();
        }

        /// <summary>The non-blank trimmed values of the given list box lines, preserving order.</summary>
        private static List<string> nonBlank(params string[] values)
        {
            var result = new List<string>();
            foreach (var v in values)
                if (!string.IsNullOrWhiteSpace(v)) result.Add(v.Trim());
            return result;
        }

        private void executeQuit()
        {
            NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Updating billing details is not offered from this page; the user is told so.
        /// </summary>
        private void executeUpdateBilling()
        {
            PopupService.Instance.ShowInfo("Search Party", "Updating billing details is not available from here.");
        }

        private int currentFieldType()
        {
            string m = (MobileNo ?? "").Trim();
            string n = (NameAlias ?? "").Trim();
            string e = (Email ?? "").Trim();
            // This returns 0 unless exactly one field is non-blank. Otherwise it returns 1 for
            // name, 2 for mobile and 3 for email, and that code is passed to getAllTran.
            if ((m.Length > 0 ? 1 : 0) + (n.Length > 0 ? 1 : 0) + (e.Length > 0 ? 1 : 0) != 1) return 0;
            if (n.Length > 0) return 1;
            if (m.Length > 0) return 2;
            return 3;
        }

        /// <summary>
        /// Toggles the transactions grid of the selected search-result row's party; a second
        /// toggle returns to the search results without re-searching. Requires exactly one
        /// filled criterion.
        /// </summary>
        private void executeToggleTransactions()
        {
            // Going back only flips the view; the search results kept in memory are shown again
            // without a new search.
            if (IsTransactionsView)
            {
                IsTransactionsView = false;
                return;
            }

            int fieldType = currentFieldType();
            if (fieldType == 0)
            {
                PopupService.Instance.FieldInvalidMsg("Fill exactly one of Mobile No. / Name / Email to show transactions.", "Invalid data!");
                return;
            }
            int row = SelectedRow;
            // A null identity is also checked, although buildResultsGrid never adds one.
            if (row < 0 || row >= _rowIdentity.Count || _rowIdentity[row] == null)
            {
                PopupService.Instance.ShowInfo("Search Party", "Please select a row first.");
                return;
            }
            RowIdentity target = _rowIdentity[row];

            List<SearchPartyTranDTO> trans;
            Cursor previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                trans = ServiceRegistry.Resolve<ISearchPartyRepository>().getAllTran(target.Code, target.MasterType, 0, fieldType, target.Name ?? "", target.MobileNo ?? "", target.Email ?? "", true);
            }
            catch (System.Exception)
            {
                PopupService.Instance.ShowError("Search Party", "Could not load transactions. Please try again.");
                return;
            }
            finally
            {
                Mouse.OverrideCursor = previous;
            }

            buildTransactionsGrid(trans);
            PartyCaption = partyCaptionPrefix + target.Name;
            // This is set last so the caption and totals are ready before applyViewState shows
            // them.
            IsTransactionsView = true;
        }

        /// <summary>Fills TransactionResults from a getAllTran response — one row per voucher — and raises TransactionResultsChanged. The totals are summed with the amounts of voucher types 3 and 10 negated.</summary>
        private void buildTransactionsGrid(List<SearchPartyTranDTO> trans)
        {
            TransactionResults.Clear();
            _tranIdentity.Clear();
            double amtSum = 0, billAmtSum = 0;
            foreach (SearchPartyTranDTO t in trans)
            {
                double amt = t.SalePurcAmt, bill = t.BillAmt;
                // These voucher types are subtracted in the totals, but the grid cells below still
                // show the unsigned amounts.
                if (t.VchType == VoucherConstants.SALE_RETURN || t.VchType == VoucherConstants.PURCHASE_RETURN) { amt = -amt; bill = -bill; }
                amtSum += amt;
                billAmtSum += bill;
                TransactionResults.Add(new[]
                {
                    t.VchDate == System.DateTime.MinValue ? "" : t.VchDate.ToString("dd-MM-yyyy"),
                    Controller.Helpers.MasterHelper.VchType2ShortName(t.VchType),
                    t.VchNo,
                    t.SalePurcAmt.ToString("N2"),
                    t.BillAmt.ToString("N2")
                });
                _tranIdentity.Add(new TranIdentity { VchCode = t.VchCode, VchType = t.VchType, YearFlag = t.YearFlag, VchDate = t.VchDate });
            }
            TotalAmtText = amtSum.ToString("N2");
            TotalBillAmtText = billAmtSum.ToString("N2");
            TransactionResultsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the master or voucher for the selected search-result row in its modify page. Opening a previous-year master is blocked.
        /// </summary>
        public void openSelectedRow()
        {
            int row = SelectedRow;
            if (row < 0 || row >= _rowIdentity.Count) return;
            RowIdentity r = _rowIdentity[row];
            if (r == null) return;
            // A YearFlag of -1 marks a previous-year record. Such masters are refused, while
            // vouchers open in previous-year mode.
            bool prevYear = r.YearFlag == -1;
            if (r.MasterType == MasterConstants.ACC_MAST)
            {
                if (prevYear)
                {
                    PopupService.Instance.ShowInfo("Search Party", "This master belongs to Previous Year. Can't Open.");
                    return;
                }
                // This row is remembered before navigation so the refresh on return can put the
                // cursor back on it.
                _lastOpenedRow = r;
                MasterFormHelper.OpenModifyMasterForm(r.MasterType, r.Name);
            }
            else
            {
                _lastOpenedRow = r;
                openVoucherByCode(r.Code, r.VchType, r.VchDate, prevYear);
            }
        }

        /// <summary>Double-click on a transactions-grid row — opens the transaction's own voucher.</summary>
        public void openTranRow(int gridRow)
        {
            if (gridRow < 0 || gridRow >= _tranIdentity.Count) return;
            TranIdentity t = _tranIdentity[gridRow];
            if (t == null) return;
            openVoucherByCode(t.VchCode, t.VchType, t.VchDate, t.YearFlag == -1);
        }

        /// <summary>
        /// Routes a voucher to its modify page. For a previous-year voucher the financial year is taken from its date, or the year before the current one when the date is unknown.
        /// </summary>
        private void openVoucherByCode(long vchCode, int vchType, System.DateTime date, bool prevYear)
        {
            // A zero code or voucher type cannot be routed and is ignored without a message.
            if (vchCode == 0 || vchType == 0) return;
            int fyForPrevYear = 0;
            // If the date is unknown, the year before the current financial year is used. For
            // example, a current year of 2024 gives 2023.
            if (prevYear) fyForPrevYear = date != System.DateTime.MinValue ? Controller.Helpers.VchHelper.getFyFromDate(date) : CompSettings.CurFY.Year - 1;
            Page page;
            if (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.JOURNAL || vchType == VoucherConstants.CONTRA || vchType == VoucherConstants.DR_NOTE || vchType == VoucherConstants.CR_NOTE)
            {
                // Single entry is used only when double entry is off and the type is 19 or 14.
                page = (!CompSettings.DoubleEntry && (vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT))
                    ? (Page)new CreateAccVchSingleEntry((short)vchType, 2, vchCode, prevYear, fyForPrevYear, null)
                    : (Page)new CreateAccVchDoubleEntry((short)vchType, 2, vchCode, prevYear, fyForPrevYear, null);
            }
            else if (vchType == VoucherConstants.STOCK_JOURNAL)
                page = new frmStockJournalVch(2, vchCode, prevYear, fyForPrevYear);
            else
                page = new CreateInvoice((short)vchType, 2, vchCode, false, prevYear, fyForPrevYear, false, null);
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>Shows/hides the result-area labels (party caption, totals, show-all notice) based on the current grid — called after every search and toggle.</summary>
        private void applyViewState()
        {
            bool showingTransactions = _isTransactionsView;
            IsPartyCaptionVisible = showingTransactions;
            IsTotalRecordsVisible = !showingTransactions && _hasSearched;
            IsTotalTransactionsVisible = showingTransactions;
            TotalRecordsText = "Total Records Displayed : " + SearchResults.Count;
            TotalTransactionsText = "Total No. of Transactions : " + TransactionResults.Count;
            AreTotalsVisible = showingTransactions;
            // Nothing here ever sets this to true, so the Update Billing button always stays
            // hidden.
            IsUpdateBillingVisible = false;

            bool noticeAvailable = !showingTransactions && _hasSearched && _showAllAvailable;
            IsShowAllVisible = noticeAvailable;
            // After Show All, the button stays visible but is disabled, and the notice is hidden.
            IsShowAllEnabled = noticeAvailable && !_showAllClicked;
            IsShowAllNoticeVisible = noticeAvailable && !_showAllClicked;
        }

        /// <summary>Resets the results state back to a fresh-open page (no search run).</summary>
        private void resetResultsState()
        {
            _hasSearched = false;
            _showAllClicked = false;
            _showAllAvailable = false;
            _showAllActive = false;
            // The prefix alone is shown until a party is picked.
            PartyCaption = partyCaptionPrefix;
            TotalAmtText = "";
            TotalBillAmtText = "";
            applyViewState();
        }

        #region actions

        /// <summary>Fires whenever SearchResults should refresh — after a search. The code-behind rebuilds the grid from SearchResults.</summary>
        public event EventHandler ResultsChanged;

        /// <summary>Fires when TransactionResults changes — the code-behind rebuilds the transactions grid.</summary>
        public event EventHandler TransactionResultsChanged;

        /// <summary>Fires when autoSearchOnShown wants the results grid's selected row restored to this absolute index after a rebuild.</summary>
        public event EventHandler<int> SelectRowRequested;

        #endregion actions

        /// <summary>
        /// Identity captured per displayed results grid row; continuation rows share the identity of their result.
        /// </summary>
        private sealed class RowIdentity
        {
            public int MasterType;
            public long Code;
            public int VchType;
            public int YearFlag;
            public string Name;
            public string MobileNo;
            public string Email;
            public System.DateTime VchDate;
        }

        /// <summary>Identity captured per transactions-grid row.</summary>
        private sealed class TranIdentity
        {
            public long VchCode;
            public int VchType;
            public int YearFlag;
            public System.DateTime VchDate;
        }

        // Identity captured per displayed SearchResults grid row.
        private readonly List<RowIdentity> _rowIdentity = new System.Collections.Generic.List<RowIdentity>();
        private readonly List<TranIdentity> _tranIdentity = new System.Collections.Generic.List<TranIdentity>();

        // Identity of the result row most recently opened, so autoSearchOnShown can restore the cursor to that same record after the refresh.
        private RowIdentity _lastOpenedRow;

        public string Error { get { return _error; } }

        private string _error;

        public string this[string columnName]
        {
            get
            {
                string retResult = null;
                switch (columnName)
                {
                    case "MobileNo":
                        // Blank values pass without a length check; only non-blank text longer
                        // than the limit is flagged.
                        if (!string.IsNullOrWhiteSpace(MobileNo) && MobileNo.Length > 15)
                        {
                            retResult = "Mobile No. cannot be longer than 15 characters.";
                        }
                        break;
                    case "NameAlias":
                        if (!string.IsNullOrWhiteSpace(NameAlias) && NameAlias.Length > 100)
                        {
                            retResult = "Name/Alias cannot be longer than 100 characters.";
                        }
                        break;
                    case "Email":
                        if (!string.IsNullOrWhiteSpace(Email) && Email.Length > 100)
                        {
                            retResult = "Email cannot be longer than 100 characters.";
                        }
                        break;
                }
                return retResult;
            }
        }

        private string firstValidationError()
        {
            // Fields are checked in this order, so a too-long mobile number is reported before
            // name or email errors.
            string[] fields = { "MobileNo", "NameAlias", "Email" };
            foreach (string f in fields)
            {
                string msg = this[f];
                if (!string.IsNullOrEmpty(msg)) return msg;
            }
            return null;
        }

        private void validateProperty([CallerMemberName] string propertyName = null)
        {
            // This stores only the error of the property that just changed, so an earlier error on
            // another field is replaced.
            _error = this[propertyName];
        }
    }
}
