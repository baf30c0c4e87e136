/*
 * Runs the approval and rejection list page for either masters or vouchers, in either the
 * to-be-approved or the rejected-for-user mode. The constructor fixes the entity type and mode and
 * reads the saved options. Masters are then loaded at once; for vouchers the filter dialog opens,
 * and its Go step (applyVoucherFilter) checks the dates, resolves the type and series codes and
 * calls loadRows. loadRows fills _allRows from the repository, and applyFilter copies the visible
 * subset into ApprovalRows with every selection cleared. Approve, approve-with-remarks and reject
 * all start from the checked parent rows, pass them through a per-group rights check, call the
 * repository, save the Include Rejected option and reload. The _isWorking flag, together with the
 * open state of the filter dialog and the reason prompt, gates the keys, row opening and reloads
 * so that only one action runs at a time.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    // View model for the Approval / Rejection list page (M02-07-06).
    //
    // One page, two behaviours:
    //
    //   Master                                pending[ApprovalMode.ToBeApproved] or
    //                                         rejected[RejectedForUser] masters of the current user;
    //                                         no date range, no voucher filter.
    //   Voucher                               pending[ToBeApproved] or rejected[RejectedForUser] vouchers
    //                                         of the chosen voucher type and series, inside the
    //                                         chosen date range.
    //
    // Each top-level row (isParent == true) is a master header or a voucher header; voucher headers are
    // followed by their child rows (account lines and additional-detail lines).
    public class frmApprovalViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Raised by the property setters; some setters also raise it for dependent computed
        /// properties such as IsSeriesEnabled or IsDateRangeEnabled.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument; computed properties must be named explicitly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Both IDataErrorInfo members always return null, so bindings never report a validation
        /// error; date checks happen in validateFilterDates when Go is pressed instead.
        /// </summary>
        public string Error => null;
        public string this[string columnName] => null;

        // A super user (or a missing user repository / profile) sees everything.
        public static bool IsCurrentUserSuperUser()
        {
            try
            {
                // Resolve runs inside the try, so any exception it throws ends in the catch below.
                var userRepo = ServiceRegistry.Resolve<IUserRepository>();
                if (userRepo == null) { return true; }
                // A null current user is replaced by an empty string before the lookup; the out
                // message is not used.
                var userProfile = userRepo.getUserProfileByUserName(GlobalVars.currUser ?? "", out string profileMessage);
                return userProfile == null || userProfile.isSuperUser;
            }
            catch { return true; }
        }

        /// <summary>
        /// Assigned once by initializeTopMenu during construction; the setter raises no change
        /// notification.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// The same instance is kept for the page's lifetime; applyFilter clears and refills it so
        /// existing bindings stay attached.
        /// </summary>
        public ObservableCollection<ApprovalRow> ApprovalRows { get; } = new ObservableCollection<ApprovalRow>();

        // Full set (parents + children) loaded for the current mode; ApprovalRows is the filtered/visible view.
        private readonly List<ApprovalRow> _allRows = new List<ApprovalRow>();

        public bool ShowLongNarration { get; set; } = true;

        private readonly ApprovalEntityType _entityType;
        private readonly ApprovalMode _mode;
        private readonly string _userName;
        private readonly IMasterServiceRepository _repo;
        /// <summary>
        /// Computed once in the constructor and passed to every repository query and rights check,
        /// so a profile change made while the page is open is not picked up.
        /// </summary>
        private readonly bool _isSuperUser;

        private string _dateRangeText;
        private bool _showDateRange;
        private bool _isVoucherFilterOpen;
        /// <summary>
        /// Both sentinels are stored with code 0 in their maps, and code 0 is what the queries
        /// receive as "no type filter" or "no series filter".
        /// </summary>
        private const string ALL_VCH_TYPES = "-- ALL --";
        private const string ALL_VCH_SERIES = "<<-ALL->>";
        // Code-keyed lookups for the chosen filter (display names alone are not unique across categories).
        private int _filterVchType;
        private int _filterVchSeriesCode;

        public frmApprovalViewModel(
            ApprovalEntityType entityType = ApprovalEntityType.Master,
            ApprovalMode mode = ApprovalMode.ToBeApproved,
            string userName = "A" /* kept for old call sites; the current user takes precedence */)
        {
            _entityType = entityType;
            _mode = mode;
            _userName = userName;
            // Must be set before loadRows runs below, since the first master load passes it to the
            // repository.
            _isSuperUser = IsCurrentUserSuperUser();
            // A null repository leaves the page working in an empty state: loadRows shows no rows,
            // actions report the service as unavailable, and the options below fall back to false.
            // It is resolved first because the silent-config and checklist reads that follow go
            // through it.
            try { _repo = ServiceRegistry.Resolve<IMasterServiceRepository>(); } catch { _repo = null; }

            // Seed from the silent-config option (2 = include rejected) so the toggle
            // reflects the saved preference; it is saved back after each approval / rejection.
            try { _includeRejected = _repo != null && _repo.getSilentConfig(0).IncludeRejectedOptForApproval == 2; }
            catch { _includeRejected = false; }

            // Labels per mode.
            PageTitle = IsRejectedView
                ? (IsMaster ? "List of Masters Rejected for User" : "List of Vouchers Rejected for User")
                : (IsMaster ? "Master Approval" : "Voucher Approval");
            // Also used as the title of every warning shown by validateFilterDates.
            FilterTitle = IsRejectedView ? PageTitle : "Voucher Approval Details";
            IncludeRejectedLabel = IsMaster ? "Include Rejected Masters" : "Include Rejected Vouchers";
            // Built from the constructor argument, not from currentUser(); a blank argument leaves
            // it empty, which hides the user label on both sides.
            HeaderUserText = string.IsNullOrWhiteSpace(userName) ? string.Empty : "User - " + userName;

            // Read once here; the get-only property raises no notification, so the column
            // visibility is fixed for the page's lifetime.
            try { ShowCheckListColumns = _repo != null && _repo.maintainCheckList(); }
            catch { ShowCheckListColumns = false; }

            // The order matters: commands and the top menu must exist before the first load, and
            // the top menu reads PageTitle, which is set above.
            writeUsageLog();
            initializeCommands();
            initializeTopMenu();

            // Masters load straight away; vouchers open the filter dialog first.
            if (IsMaster)
            {
                // Master lists have no date range, so the date label stays hidden for the page's
                // lifetime.
                ShowDateRange = false;
                // Loads through the IncludeRejected backing field that was seeded above.
                loadRows();
            }
            else
            {
                // Only the filter is prepared here; no voucher rows are loaded until Go, and
                // IncludeRejected toggles make no reload while the dialog is open.
                initializeVoucherFilter();
                // Opening the dialog also blocks OpenRow, the F2 approval, F4 and reloadOnReturn
                // until it closes.
                IsVoucherFilterOpen = true;
            }
        }

        public string PageTitle { get; }
        public string FilterTitle { get; }
        public string HeaderUserText { get; }
        public string IncludeRejectedLabel { get; }
        public bool IsRejectedView => _mode == ApprovalMode.RejectedForUser;
        public bool IsApprovalView => _mode == ApprovalMode.ToBeApproved;
        // Approval actions are only offered on ToBeApproved.
        public bool ShowApprovalActions => IsApprovalView;
        /// <summary>
        /// The user label sits on the left in the approval view and on the right in the rejected
        /// view; neither shows when HeaderUserText is empty.
        /// </summary>
        public bool ShowUserOnLeft => !IsRejectedView && !string.IsNullOrEmpty(HeaderUserText);
        public bool ShowUserOnRight => IsRejectedView && !string.IsNullOrEmpty(HeaderUserText);
        // The filter trigger is shown only for vouchers.
        public bool ShowFilterIcon => IsVoucher;
        // Extra checklist columns are shown when the company maintains the checklist.
        public bool ShowCheckListColumns { get; }

        /// <summary>
        /// Called once per page construction.
        /// </summary>
        private void writeUsageLog()
        {
            try
            {
                // The null-conditional skips the write when Resolve returns null.
                ServiceRegistry.Resolve<IUserLogRepository>()?.writeUtilitiesLog(
                    "M02-07-06",
                    IsMaster ? "Master Approval" : "Voucher Approval");
            }
            catch { /* usage logging is best-effort */ }
        }

        /// <summary>
        /// Set only by applyVoucherFilter; on master pages it stays unset.
        /// </summary>
        public string DateRangeText
        {
            get { return _dateRangeText; }
            set { _dateRangeText = value; onPropertyChanged(); }
        }

        public bool ShowDateRange
        {
            get { return _showDateRange; }
            set { _showDateRange = value; onPropertyChanged(); }
        }

        public bool IsMaster => _entityType == ApprovalEntityType.Master;
        public bool IsVoucher => !IsMaster;

        public bool IsVoucherFilterOpen
        {
            get { return _isVoucherFilterOpen; }
            set { _isVoucherFilterOpen = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Raised at the end of every buildVchSeriesList, after the list is refilled and the
        /// selection is reset to the all-series entry, so the view can refresh its series combo.
        /// </summary>
        public event EventHandler VchSeriesListChanged;

        // --- Voucher filter bindings ---------------------------------------------------------

        private string _selectedVchType = "";
        private string _selectedVchSeries = "<<-ALL->>";
        private bool _showDateRangeFilter;
        private string _startDateText;
        private string _endDateText;
        // Name->code maps built when the filter loads.
        private readonly Dictionary<string, int> _vchTypeCodes =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, int> _vchSeriesCodes =
            new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public ObservableCollection<string> VchTypeList { get; } = new ObservableCollection<string>();
        public ObservableCollection<string> VchSeriesList { get; } = new ObservableCollection<string>();

        public string SelectedVchType
        {
            get { return _selectedVchType; }
            set
            {
                // Setting the same value again returns early and does not rebuild the series list.
                if (_selectedVchType == value) { return; }
                _selectedVchType = value;
                onPropertyChanged();
                // IsSeriesEnabled is derived from this value, so it is re-announced on every
                // change.
                onPropertyChanged(nameof(IsSeriesEnabled));
                // The series list is rebuilt only for names present in _vchTypeCodes, so typed
                // text that matches no type keeps the previous series list. Choosing the all-types
                // sentinel (code 0) rebuilds it with only the all-series entry.
                if (!string.IsNullOrWhiteSpace(value) && _vchTypeCodes.ContainsKey(value))
                {
                    buildVchSeriesList();
                }
            }
        }

        // Only a specific voucher type enables the series combo.
        public bool IsSeriesEnabled => vchTypeCode(SelectedVchType) != 0;

        /// <summary>
        /// In the rejected view this flag decides three things: whether validateFilterDates checks
        /// the dates, whether getRejectedForUserVouchers applies the range, and whether the date
        /// label is shown after Go.
        /// </summary>
        public bool ShowDateRangeFilter
        {
            get { return _showDateRangeFilter; }
            // IsDateRangeEnabled depends on this flag, so it is re-announced with it.
            set { _showDateRangeFilter = value; onPropertyChanged(); onPropertyChanged(nameof(IsDateRangeEnabled)); }
        }

        // Dates stay editable on ToBeApproved; on Rejected they are editable only with the date-range checkbox.
        public bool IsDateRangeEnabled => !IsRejectedView || ShowDateRangeFilter;

        // Report options are only shown for rejected vouchers.
        public bool ShowRejectionReportOptions => IsRejectedView && IsVoucher;
        /// <summary>
        /// Plain auto-properties with no change notification.
        /// </summary>
        public bool ShowOptionalFields { get; set; }
        public bool ShowBillReferences { get; set; }

        // The report options stay visible but disabled, with this explanation.
        public string ReportOptionsDisabledHint =>
            "Not available yet — voucher narration, optional fields and bill references are not ported into the data layer.";

        /// <summary>
        /// Reset to the all-series sentinel each time the series list is rebuilt.
        /// </summary>
        public string SelectedVchSeries
        {
            get { return _selectedVchSeries; }
            set { _selectedVchSeries = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Dates are held as text; tryParseDate reads them both when Go is pressed and again in
        /// loadRows.
        /// </summary>
        public string StartDateText
        {
            get { return _startDateText; }
            set { _startDateText = value; onPropertyChanged(); }
        }

        public string EndDateText
        {
            get { return _endDateText; }
            set { _endDateText = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Called once, from the constructor, and only for voucher pages; it sets the default dates
        /// and the default type, which in turn rebuilds the series list.
        /// </summary>
        private void initializeVoucherFilter()
        {
            // Rejected view defaults to today; ToBeApproved runs from the start of the current FY to the last voucher date.
            if (IsRejectedView) { DateTime rj = System.DateTime.Today; StartDateText = rj.ToString("dd-MM-yyyy"); EndDateText = rj.ToString("dd-MM-yyyy"); } else { DateTime fy = CompSettings.CurFY; fy = fy.Date; StartDateText = fy.ToString("dd-MM-yyyy"); fy = CommonFnc.getLastVchDate(); EndDateText = fy.ToString("dd-MM-yyyy"); }

            // The type map must be filled before SelectedVchType is set, because both the setter's
            // rebuild and the lookup of the type named by code 12 read _vchTypeCodes.
            buildVchTypeList();
            if (IsRejectedView)
            {
                // Picks all types; the setter then rebuilds the series list with only the
                // all-series entry.
                SelectedVchType = ALL_VCH_TYPES;
            }
            else
            {
                // The name of type code 12 is preselected only when the user's list holds it;
                // otherwise the all-types sentinel is used.
                string sales = CommonFnc.vchType2FullName(12, 0, false);
                SelectedVchType = (!string.IsNullOrWhiteSpace(sales) && _vchTypeCodes.ContainsKey(sales))
                    ? sales : ALL_VCH_TYPES;
            }
            // Guarantees the series combo holds at least its sentinel if the setter did not
            // trigger a rebuild.
            if (VchSeriesList.Count == 0) { buildVchSeriesList(); }
        }

        // Fills the combo with "-- ALL --" (code 0) then each voucher type the current user holds,
        // mapped back to its code through the fixed list of known voucher types.
        private void buildVchTypeList()
        {
            // Both collections are cleared first, so repeated calls never duplicate entries.
            _vchTypeCodes.Clear();
            VchTypeList.Clear();
            VchTypeList.Add(ALL_VCH_TYPES);
            _vchTypeCodes[ALL_VCH_TYPES] = 0;
            // The order of this array decides which code a display name maps to when two codes
            // share a name, because only the first one is kept.
            int[] knownVchTypes = new int[] { 31, 26, 27, 12, 13, 9, 2, 3, 10, 19, 14, 16, 15, 17, 18, 5, 8, 11, 4 };
            var typeCodeByName = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            // Builds a name-to-code reverse lookup so the user's type names can be turned back
            // into codes.
            foreach (int vt in knownVchTypes)
            {
                string tName = CommonFnc.vchType2FullName(vt, 0, false);
                if (!string.IsNullOrWhiteSpace(tName) && !typeCodeByName.ContainsKey(tName))
                {
                    typeCodeByName[tName] = vt;
                }
            }
            // Only the types the current user holds rights for.
            foreach (string tName in CommonFnc.getAllVoucherTypesList(false))
            {
                // Blank and repeated names are skipped; names with no known code are dropped, and
                // the combo keeps the order of getAllVoucherTypesList.
                if (string.IsNullOrWhiteSpace(tName) || _vchTypeCodes.ContainsKey(tName)) { continue; }
                if (typeCodeByName.TryGetValue(tName, out int tCode))
                {
                    VchTypeList.Add(tName);
                    _vchTypeCodes[tName] = tCode;
                }
            }
        }

        // Always the "-ALL-" sentinel first, then each series of the chosen voucher type.
        private void buildVchSeriesList()
        {
            // The collection and its name-to-code map are cleared together so they stay in step.
            VchSeriesList.Clear();
            _vchSeriesCodes.Clear();
            VchSeriesList.Add(ALL_VCH_SERIES);
            _vchSeriesCodes[ALL_VCH_SERIES] = 0;
            // Code 0 (the sentinel or an unknown name) leaves only the all-series entry, which is
            // why IsSeriesEnabled is false in that case.
            int vt = vchTypeCode(SelectedVchType);
            if (vt != 0)
            {
                try
                {
                    // Every series code of the chosen type is turned into a display name; the loop
                    // runs inside a try so a failing lookup cannot break the filter dialog.
                    foreach (int seriesCode in MasterHelper.getAllVchSeriesCodes(vt))
                    {
                        string name = seriesDisplayName(seriesCode);
                        // Blank names are skipped, and when two codes share a display name the
                        // first code is kept.
                        if (!string.IsNullOrWhiteSpace(name) && !_vchSeriesCodes.ContainsKey(name))
                        {
                            VchSeriesList.Add(name);
                            _vchSeriesCodes[name] = seriesCode;
                        }
                    }
                }
                catch { /* leave only the ALL entry */ }
            }
            // Changing the voucher type always drops the series choice back to all series.
            SelectedVchSeries = ALL_VCH_SERIES;
            VchSeriesListChanged?.Invoke(this, EventArgs.Empty);
        }

        // The stored master name carries a two-character prefix that is stripped for display.
        private string seriesDisplayName(int seriesCode)
        {
            // A null repository or a null name gives an empty string, which buildVchSeriesList
            // then skips.
            string fullName = _repo?.getMasterName(seriesCode) ?? "";
            // A 5-character name returns its last 3 characters; names shorter than 2 characters
            // come back whole, and a 2-character name becomes empty.
            return fullName.Length < 2 ? fullName : fullName.Substring(2);
        }

        /// <summary>
        /// Blank, unknown and sentinel names all give 0, which means "no voucher-type filter".
        /// </summary>
        private int vchTypeCode(string name)
        {
            return (!string.IsNullOrWhiteSpace(name) && _vchTypeCodes.TryGetValue(name, out int c)) ? c : 0;
        }
        /// <summary>
        /// Same rule for series: blank, unknown and sentinel names give 0, which means all series.
        /// </summary>
        private int vchSeriesCode(string name)
        {
            return (!string.IsNullOrWhiteSpace(name) && _vchSeriesCodes.TryGetValue(name, out int c)) ? c : 0;
        }

        // --- Approval list toolbar bindings -------------------------------------------------

        private bool _selectAll;
        /// <summary>
        /// Read by loadRows and applyFilter; the constructor writes this field directly so that no
        /// reload runs before the commands exist.
        /// </summary>
        private bool _includeRejected;
        private bool _isReasonPromptOpen;
        private string _reasonPromptTitle;
        private string _reasonPromptLabel;
        private string _reasonText;
        /// <summary>
        /// Remembers which prompt was opened until confirmReasonPrompt reads it on OK.
        /// </summary>
        private bool _reasonForReject;
        /// <summary>
        /// Re-entrancy guard set for the duration of approve and reject work; while it is true,
        /// keys, selection, row opening and reloads are ignored.
        /// </summary>
        private bool _isWorking;
        /// <summary>
        /// Created lazily on first use by masterTypeDisplay and then reused for every row.
        /// </summary>
        private Controller.Services.MastConfigService _mastConfig;

        /// <summary>
        /// The setter pushes the value to every visible parent row; applyFilter's reset to false
        /// unticks the old rows before they are replaced.
        /// </summary>
        public bool SelectAll
        {
            get { return _selectAll; }
            set
            {
                _selectAll = value;
                onPropertyChanged();
                // Only the parent rows (isParent == true) are checked.
                foreach (var r in ApprovalRows)
                {
                    if (r.IsParent) { r.IsSelected = value; }
                }
            }
        }

        /// <summary>
        /// Toggling reloads from the repository instead of refiltering _allRows, because the
        /// pending query itself takes IncludeRejected. The choice is saved only after a successful
        /// approval or rejection.
        /// </summary>
        public bool IncludeRejected
        {
            get { return _includeRejected; }
            set
            {
                _includeRejected = value;
                onPropertyChanged();
                // Reload the grid on toggle.
                if (IsMaster || !IsVoucherFilterOpen) { loadRows(); }
            }
        }

        /// <summary>
        /// While the prompt is open, F2 means OK and Escape closes it; row opening, F4 and reloads
        /// are ignored.
        /// </summary>
        public bool IsReasonPromptOpen
        {
            get { return _isReasonPromptOpen; }
            set { _isReasonPromptOpen = value; onPropertyChanged(); }
        }

        public string ReasonPromptTitle
        {
            get { return _reasonPromptTitle; }
            set { _reasonPromptTitle = value; onPropertyChanged(); }
        }

        public string ReasonPromptLabel
        {
            get { return _reasonPromptLabel; }
            set { _reasonPromptLabel = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Cleared each time the prompt opens and trimmed when OK is pressed.
        /// </summary>
        public string ReasonText
        {
            get { return _reasonText; }
            set { _reasonText = value; onPropertyChanged(); }
        }

        // Double-click on a row opens its record: the modify page for masters, the voucher form
        // in modify mode for vouchers; the list reloads on return.
        public void OpenRow(ApprovalRow row)
        {
            // Ignored while work is running or while a dialog or the prompt covers the grid.
            if (row == null || _isWorking || IsVoucherFilterOpen || IsReasonPromptOpen) { return; }
            try
            {
                if (IsMaster)
                {
                    // A row without a master code is not a record - nothing to open.
                    if (row.MasterCode <= 0 || string.IsNullOrWhiteSpace(row.MasterName)) { return; }
                    // The helper returns an object; only a Page result is navigated to, and any
                    // other result leaves the page unchanged.
                    object page = MasterFormHelper.GetModifyPage(row.MasterTypeInt, row.MasterName);
                    if (page is System.Windows.Controls.Page modifyPage)
                    {
                        // reloadOnReturn runs when the opened page navigates back, so the grid
                        // refreshes with any changes.
                        NavigationService.Instance.NavigateToAndOnReturn(modifyPage, reloadOnReturn);
                    }
                }
                else if (row.VchCode > 0)
                {
                    // Child rows carry their parent's VchCode, so double-clicking an account or
                    // detail line opens the same voucher.
                    openVoucherByCode(row.VchCode);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or navigating to the form is shown as a popup, and
                // the list is left as it was.
                PopupService.Instance.ShowError(EntityWord + " Approval", "Could not open the entry: " + ex.Message);
            }
        }

        // Opens the voucher's own form (invoice, single-entry or double-entry accounts voucher)
        // in modify mode with the row's vchCode.
        private void openVoucherByCode(int vchCode)
        {
            int vchType = 0;
            string vchNoStr = "";
            DateTime vchDate = DateTime.MinValue;
            // The ref values are filled from the code; a false result or a type of 0 means there
            // is nothing to open.
            if (!VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref vchType, ref vchNoStr, ref vchDate) || vchType == 0)
            {
                return;//voucher no longer exists (deleted since the list was loaded)
            }
            // Form choice: invoice types first; payment and receipt use the single-entry form only
            // when the company is not double-entry; every other type uses the double-entry form.
            // The type is cast to short for the form constructors.
            if (CommonFnc.invVch(vchType))
            {
                NavigationService.Instance.NavigateToAndOnReturn(new CreateInvoice((short)vchType, 2, vchCode), reloadOnReturn);
            }
            else if ((vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT) && !CompSettings.DoubleEntry)
            {
                NavigationService.Instance.NavigateToAndOnReturn(
                    new CreateAccVchSingleEntry((short)vchType, 2, vchCode), reloadOnReturn);
            }
            else
            {
                NavigationService.Instance.NavigateToAndOnReturn(
                    new CreateAccVchDoubleEntry((short)vchType, 2, vchCode), reloadOnReturn);
            }
        }

        private void reloadOnReturn()
        {
            // The list must reflect whatever was approved / rejected / modified while the form was open.
            // Not while the page is under the filter dialog or a reason prompt, though.
            if (_isWorking || IsVoucherFilterOpen || IsReasonPromptOpen) { return; }
            // Reloads with the filter codes captured at the last Go, not with the combos' current
            // values.
            loadRows();
        }

        // Select/deselect the focused header row.
        public void ToggleRowSelection(ApprovalRow row)
        {
            // Child rows have no checkbox, so they are never toggled.
            if (row == null || !row.IsParent || _isWorking) { return; }
            if (!ShowApprovalActions) { return; }//rejected rows carry no action checkbox
            row.IsSelected = !row.IsSelected;
        }

        // ---- Toolbar / footer actions ------------------------------------------------------

        // F2: the reason prompt is open -> OK, the filter dialog is open -> Go, otherwise (ToBeApproved)
        // the same approval with confirmation.
        public void HandleF2()
        {
            if (_isWorking) { return; }
            // The prompt is checked before the filter dialog, so OK on an open prompt wins even if
            // the dialog is also open.
            if (IsReasonPromptOpen) { confirmReasonPrompt(); return; }
            if (IsVoucherFilterOpen) { applyVoucherFilter(); return; }
            if (!ShowApprovalActions) { return; }//rejected grid: no approve action
            // Unlike the toolbar Approve command, F2 asks for confirmation first.
            approve(confirmFirst: true);
        }

        // F4: ToBeApproved only, and only while the filter dialog is closed.
        public void HandleF4()
        {
            // F4 does nothing while busy or while a dialog or the prompt is open.
            if (_isWorking || IsVoucherFilterOpen || IsReasonPromptOpen) { return; }
            // Only the approval view with at least one visible row can show the choice.
            if (!IsApprovalView || ApprovalRows.Count == 0) { return; }
            if (selectedRows().Count == 0)
            {
                PopupService.Instance.ShowWarning(EntityWord + " Approval/Rejection !",
                    "No " + EntityWord + " has been selected. Please select at least one "
                    + EntityWord.ToLower() + " for Approval/Rejection.", null);
                return;
            }
            // Choice: Approve, Approve with Remarks, or Reject.
            int answer = PopupService.Instance.GetOption3("Approve/Reject this " + EntityWord + " ?",
                "Approve", "Approve with Remarks", "Reject", "Approve/Reject Entries !", 1);//GetOption3: 1=first,2=second,3=third
            // Any answer other than 1, 2 or 3 (for example a dismissed popup) does nothing.
            if (answer == 1) { approve(confirmFirst: false); }
            else if (answer == 2) { openReasonPrompt(false); }
            else if (answer == 3) { openReasonPrompt(true); }
        }

        // Escape closes the reason prompt; true = handled.
        public bool HandleEscape()
        {
            // Returns true so the caller knows the key was consumed.
            if (IsReasonPromptOpen) { IsReasonPromptOpen = false; return true; }
            return false;// the filter dialog keeps its own Cancel binding
        }

        // Announces an empty result on the approval list.
        public void AnnounceEmptyIfNeeded()
        {
            // Called after each Go; an empty grid gets an info popup only in the approval view.
            if (ApprovalRows.Count > 0) { return; }
            if (IsRejectedView) { return; }//nothing to announce for "Rejected for User" lists
            PopupService.Instance.ShowInfo(EntityWord + " Approval !",
                "No New " + EntityWord + " for Approval.", null);
        }

        /// <summary>
        /// Created by initializeCommands inside the constructor; the private setters raise no
        /// notification, so they must exist before the view binds.
        /// </summary>
        public ICommand FilterOkCommand { get; private set; }
        public ICommand OpenFilterCommand { get; private set; }
        public ICommand CloseFilterCommand { get; private set; }
        public ICommand SelectAllCommand { get; private set; }
        public ICommand DeselectAllCommand { get; private set; }
        public ICommand ApproveCommand { get; private set; }
        public ICommand ApproveWithRemarksCommand { get; private set; }
        public ICommand RejectCommand { get; private set; }
        public ICommand ReasonOkCommand { get; private set; }
        public ICommand ReasonCancelCommand { get; private set; }

        private void initializeCommands()
        {
            // Same path as F2 while the dialog is open: validate the dates, then load.
            FilterOkCommand = new RelayCommand(o => applyVoucherFilter());
            OpenFilterCommand = new RelayCommand(o => { IsVoucherFilterOpen = true; });
            // Closing without Go keeps the previous rows and the previous filter codes.
            CloseFilterCommand = new RelayCommand(o => { IsVoucherFilterOpen = false; });
            SelectAllCommand = new RelayCommand(o => setAllSelected(true));
            DeselectAllCommand = new RelayCommand(o => setAllSelected(false));
            // The toolbar Approve skips the confirmation that F2 asks for.
            ApproveCommand = new RelayCommand(o => approve(confirmFirst: false));
            // "Approve With Remarks" / "Reject" both open the reason prompt.
            ApproveWithRemarksCommand = new RelayCommand(o => openReasonPrompt(forReject: false));
            RejectCommand = new RelayCommand(o => openReasonPrompt(forReject: true));
            ReasonOkCommand = new RelayCommand(o => confirmReasonPrompt());
            // Cancel keeps the row selection and the typed text, though the text is cleared the
            // next time the prompt opens.
            ReasonCancelCommand = new RelayCommand(o => { IsReasonPromptOpen = false; });
        }

        private void initializeTopMenu()
        {
            // A single top-bar entry that reuses PageTitle, so PageTitle must be set before this
            // runs.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = PageTitle,
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(o =>
                    {
                        // Back does nothing when there is no navigation history.
                        if (NavigationService.Instance.CanGoBack) { NavigationService.Instance.GoBack(); }
                    })
                }
            };
        }

        /// <summary>
        /// Sequence on Go: validate the dates, capture the codes, set the date label, close the
        /// dialog, load, then announce an empty result.
        /// </summary>
        private void applyVoucherFilter()
        {
            // Invalid dates keep the dialog open with the warning, and nothing is loaded.
            if (!validateFilterDates()) { return; }

            _filterVchType = vchTypeCode(SelectedVchType);
            // A series is honoured only together with a specific type; with all types the series
            // code is forced to 0 whatever the series combo shows.
            _filterVchSeriesCode = _filterVchType == 0 ? 0 : vchSeriesCode(SelectedVchSeries);

            if (IsRejectedView)
            {
                // In the rejected view the label appears only when the date-range checkbox is
                // ticked.
                DateRangeText = "Rejected between " + StartDateText + " and " + EndDateText;
                ShowDateRange = ShowDateRangeFilter;
            }
            else
            {
                DateRangeText = "From " + StartDateText + " to " + EndDateText;
                ShowDateRange = true;
            }

            // The dialog closes before loading because loadRows and the reload guards run
            // regardless, and AnnounceEmptyIfNeeded must see the fresh rows.
            IsVoucherFilterOpen = false;
            loadRows();
            AnnounceEmptyIfNeeded();
        }

        // Reuse one service instance.
        private string masterTypeDisplay(int masterType)
        {
            // The service is created on the first call and kept; any exception leaves the
            // master-type column blank for that row.
            try { return (_mastConfig ?? (_mastConfig = new Controller.Services.MastConfigService())).MasterType2Name(masterType); }
            catch { return ""; }
        }

        // ---- Data loading ------------------------------------------------------------------

        private static string fmtDate(DateTime? d) { return d.HasValue ? d.Value.ToString("dd-MM-yyyy") : null; }
        /// <summary>
        /// Both helpers return null for a missing value, so the cell stays empty.
        /// </summary>
        private static string fmtDateTime(DateTime? d) { return d.HasValue ? d.Value.ToString("dd-MM-yyyy HH:mm:ss") : null; }

        // Invoices -> absolute amount, accounts vouchers -> amount with D/C suffix,
        // other types -> units (raw sign for some types), blank for zero.
        private static string formatApprovalAmount(int vchType, double amt)
        {
            // The company's decimal places are used for every voucher kind.
            int dec = CompSettings.CurDecimal;
            // Invoice amounts lose their sign: -1250.5 is shown as 1250.5, formatted 16 wide and
            // then trimmed.
            if (CommonFnc.invVch(vchType)) { return CommonFnc.FormatNum(Math.Abs(amt), 16, dec).Trim(); }
            // Accounts vouchers keep their sign through the D/C suffix that formatAmountWithDC
            // adds.
            if (isAccVch(vchType)) { return CommonFnc.formatAmountWithDC(amt, 16, dec).Trim(); }
            // The 1e-9 zero test applies only to the remaining types; invoices and accounts
            // vouchers still format a zero amount.
            if (Math.Abs(amt) < 0.000000001d) { return ""; }
            // For the four stock types the signed value is kept, so -3 stays negative; other types
            // show 3. Every result in this branch gets the " Units" suffix.
            bool useRaw = vchType == VoucherConstants.STOCK_TRANSFER || vchType == VoucherConstants.STOCK_JOURNAL || vchType == VoucherConstants.UNASSEMBLE || vchType == VoucherConstants.PRODUCTION;
            return (CommonFnc.FormatNum(useRaw ? amt : Math.Abs(amt), 16, dec) + " Units").Trim();
        }
        /// <summary>
        /// The codes listed here decide which types get the D/C formatting above.
        /// </summary>
        private static bool isAccVch(int vt)
        {
            return vt == 9 || vt == 2 || vt == 3 || vt == 10 || vt == 19
                || vt == 14 || vt == 16 || vt == 15 || vt == 17 || vt == 18;
        }

        /// <summary>
        /// Always clears first and always ends in applyFilter, even with no repository or after an
        /// exception, so the grid shows whatever was collected.
        /// </summary>
        private void loadRows()
        {
            _allRows.Clear();
            if (_repo == null)
            {
                applyFilter();
                return;
            }
            try
            {
                if (IsMaster)
                {
                    // The rejected-for-user master query does not take IncludeRejected; the
                    // pending query does.
                    foreach (var m in IsRejectedView
                        ? _repo.getRejectedForUserMasters(currentUser(), _isSuperUser)
                        : _repo.getPendingApprovalMasters(IncludeRejected, currentUser(), _isSuperUser))
                    {
                        _allRows.Add(new ApprovalRow
                        {
                            MasterCode = m.MasterCode,
                            MasterTypeInt = m.MasterTypeInt,
                            MasterName = m.MasterName,
                            MasterType = masterTypeDisplay(m.MasterTypeInt),
                            AddedBy = m.AddedBy,
                            AdditionTime = fmtDateTime(m.AdditionTime),
                            ModifiedBy = m.ModifiedBy,
                            ModificationTime = fmtDateTime(m.ModificationTime),
                            IsRejected = m.IsRejected,
                            HighlightRejected = m.IsRejected && !IsRejectedView,
                            RejectedBy = m.RejectedBy,
                            RejectionDateTime = fmtDateTime(m.RejectionDateTime),
                            RejectionReason = m.RejectionReason
                        });
                    }
                }
                else
                {
                    // An unparseable start date falls back to 1 April of GlobalVars.curFy, and an
                    // unparseable end date falls back to the start date.
                    DateTime sd = parseDate(StartDateText, new DateTime(GlobalVars.curFy, 4, 1));
                    DateTime ed = parseDate(EndDateText, sd);
                    // An end date of day D becomes D 23:59:59, so vouchers timed later on the last
                    // day are included.
                    ed = ed.Date; ed = ed.AddDays(1).AddSeconds(-1);//the end date runs to 23:59:59
                    // The rejected query receives ShowDateRangeFilter to decide whether sd and ed
                    // apply at all; the pending query always applies them and also takes
                    // IncludeRejected.
                    foreach (var v in IsRejectedView
                        ? _repo.getRejectedForUserVouchers(_filterVchType, _filterVchSeriesCode,
                              ShowDateRangeFilter, sd, ed, currentUser(), _isSuperUser)
                        : _repo.getPendingApprovalVouchers(_filterVchType, _filterVchSeriesCode,
                              sd, ed, IncludeRejected, currentUser(), _isSuperUser))
                    {
                        // The parent row is added first and its children follow at once;
                        // applyFilter keeps this order, so children appear under their header.
                        _allRows.Add(new ApprovalRow
                        {
                            IsParent = true,
                            VchCode = v.VchCode,
                            VchTypeInt = v.VchTypeInt,
                            VchSeriesCode = v.VchSeriesCode,
                            VchDate = fmtDate(v.VchDate),
                            VchType = v.VchType,
                            VchSeries = v.VchSeries,
                            VchNo = v.VchNo,
                            Particulars = v.Particulars,
                            Amount = formatApprovalAmount(v.VchTypeInt, v.Amount),
                            ShortNarration = v.ShortNarration,
                            AddedBy = v.AddedBy,
                            AdditionTime = fmtDateTime(v.AdditionTime),
                            ModifiedBy = v.ModifiedBy,
                            ModificationTime = fmtDateTime(v.ModificationTime),
                            IsRejected = v.IsRejected,
                            HighlightRejected = v.IsRejected && !IsRejectedView,
                            RejectedBy = v.RejectedBy,
                            RejectionDateTime = fmtDateTime(v.RejectionDateTime),
                            RejectionReason = v.RejectionReason
                        });
                        // Report-only child rows (no checkbox): one per account line,
                        // then one per additional-detail line.
                        if (v.AccountLines != null)
                        {
                            // Child rows copy the parent's rejection state, so applyFilter hides
                            // or shows them together with their parent.
                            foreach (var line in v.AccountLines)
                            {
                                _allRows.Add(new ApprovalRow
                                {
                                    IsParent = false,
                                    VchCode = v.VchCode,
                                    VchTypeInt = v.VchTypeInt,
                                    Particulars = line.AccountName,
                                    Amount = formatApprovalAmount(v.VchTypeInt, line.Amount),
                                    IsRejected = v.IsRejected,
                                    HighlightRejected = v.IsRejected && !IsRejectedView
                                });
                            }
                        }
                        // Detail lines are text only and carry no amount or type.
                        if (v.DetailLines != null)
                        {
                            foreach (string detail in v.DetailLines)
                            {
                                _allRows.Add(new ApprovalRow
                                {
                                    IsParent = false,
                                    IsAdditionalDetail = true,
                                    VchCode = v.VchCode,
                                    Particulars = detail,
                                    IsRejected = v.IsRejected,
                                    HighlightRejected = v.IsRejected && !IsRejectedView
                                });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Rows added before the failure stay in _allRows and are still shown by
                // applyFilter below.
                PopupService.Instance.ShowError(EntityWord + " Approval",
                    "Could not load approval data: " + ex.Message);
            }
            // Runs on every path except the early return above, which calls it itself.
            applyFilter();
        }

        private static DateTime parseDate(string text, DateTime fallback)
        {
            // Callers that must reject bad input use tryParseDate directly; this wrapper
            // substitutes the fallback silently.
            return tryParseDate(text, out DateTime d) ? d : fallback;
        }

        private static bool tryParseDate(string text, out DateTime date)
        {
            // Null becomes empty, which fails both parses.
            text = (text ?? "").Trim();
            if (DateTime.TryParseExact(text, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return true;
            }
            // The second attempt parses with the current culture, so formats other than dd-MM-yyyy
            // are also accepted.
            return DateTime.TryParse(text, out date);
        }

        // Refuses unparseable dates; on ToBeApproved both dates must lie in the current FY;
        // the end date must not precede the start date.
        private bool validateFilterDates()
        {
            // In the rejected view without the checkbox no dates are used, so any text passes.
            if (IsRejectedView && !ShowDateRangeFilter) { return true; }//no date range in use
            if (!tryParseDate(StartDateText, out DateTime sd))
            {
                PopupService.Instance.ShowWarning(FilterTitle, "Please enter a valid Starting Date.");
                return false;
            }
            if (!tryParseDate(EndDateText, out DateTime ed))
            {
                PopupService.Instance.ShowWarning(FilterTitle, "Please enter a valid Ending Date.");
                return false;
            }
            if (!IsRejectedView)
            {
                // Only the approval view requires both dates to lie in the current financial year.
                if (!CommonFunctions.ValidDateInCurFY(sd))
                {
                    PopupService.Instance.ShowWarning(FilterTitle, "Starting Date is out of range in current financial year.");
                    return false;
                }
                if (!CommonFunctions.ValidDateInCurFY(ed))
                {
                    PopupService.Instance.ShowWarning(FilterTitle, "Ending Date is out of range in current financial year.");
                    return false;
                }
            }
            // Only the date parts are compared, so equal start and end dates are allowed.
            if (ed.Date < sd.Date)
            {
                PopupService.Instance.ShowWarning(FilterTitle, "Ending date should not be before the starting date.");
                return false;
            }
            return true;
        }

        private string currentUser()
        {
            // Returns GlobalVars.currUser untrimmed when it has any non-space text, otherwise the
            // constructor's userName, otherwise "Admin".
            return (GlobalVars.currUser != null && GlobalVars.currUser.Trim().Length > 0) ? GlobalVars.currUser : (_userName ?? "Admin");
        }

        private void applyFilter()
        {
            // SelectAll's setter loops over the old ApprovalRows, so they are unticked before the
            // list is cleared.
            SelectAll = false;//clears the check-all header and re-checks nothing on reload
            // Rows of rejected entries hide while 'Include Rejected' is unchecked (ToBeApproved).
            ApprovalRows.Clear();
            foreach (var r in _allRows)
            {
                // In the approval view, rejected parents and their children are dropped while
                // Include Rejected is off; the rejected view shows everything.
                if (!IsRejectedView && r.IsRejected && !IncludeRejected) { continue; }
                // Every visible row starts unticked after a load, so a reload never carries over
                // the old selection.
                r.IsSelected = false;
                ApprovalRows.Add(r);
            }
        }

        /// <summary>
        /// Ignored while an approval or rejection is running.
        /// </summary>
        private void setAllSelected(bool selected)
        {
            if (_isWorking) { return; }
            // Only isParent rows are checked.
            foreach (var r in ApprovalRows)
            {
                if (r.IsParent) { r.IsSelected = selected; }
            }
            // The field is set directly and then announced, so the setter's loop does not run a
            // second time.
            _selectAll = selected;
            onPropertyChanged(nameof(SelectAll));
        }

        private List<ApprovalRow> selectedRows()
        {
            // Only ticked parent rows count; child rows are never part of an action.
            return ApprovalRows.Where(r => r.IsParent && r.IsSelected).ToList();
        }

        /// <summary>
        /// Used in every popup title and message, lower-cased inside sentences.
        /// </summary>
        private string EntityWord => IsMaster ? "Master" : "Voucher";

        // Saves the 'Include Rejected' option: checked ? 2 : 1.
        private void persistIncludeRejected()
        {
            // Only the approval view saves the option, and only when a repository exists.
            if (_repo == null || !ShowApprovalActions) { return; }
            try { _repo.updateSilentConfigIncludeRejected(IncludeRejected ? 2 : 1); }
            catch (Exception ex)
            {
                // The innermost exception's message is shown, since outer wrappers tend to hide
                // the cause.
                while (ex.InnerException != null) { ex = ex.InnerException; }
                PopupService.Instance.ShowError(EntityWord + " Approval",
                    "Could not save the 'Include Rejected' setting: " + ex.Message);
            }
        }

        // Approves the selected entries, optionally after a confirmation question.
        private void approve(bool confirmFirst = false)
        {
            // The empty-selection check comes before the optional confirmation.
            var selected = selectedRows();
            if (selected.Count == 0)
            {
                PopupService.Instance.ShowWarning(EntityWord + " Approval !",
                    "No " + EntityWord + " has been selected. Please select at least one "
                    + EntityWord.ToLower() + " for Approval.");
                return;
            }
            if (confirmFirst && !PopupService.Instance.AskYesNo("Save " + EntityWord + " Approval Details ?", EntityWord + " Approval !")) { return; }
            // A plain approval passes a null remark, while approve-with-remarks passes the trimmed
            // text.
            runApproval(selected, null, "approved successfully");
        }

        // Checks the current user's approval rights once per group (master type, or voucher type and
        // series). Entries without rights are skipped; the user is asked whether to continue, and
        // answering No stops the check there.
        private List<ApprovalRow> applyApprovalRightsVeto(List<ApprovalRow> selected)
        {
            // Holds, in selection order, the rows that pass the rights check.
            var result = new List<ApprovalRow>();
            string user = currentUser();
            var criteriaByGroup = new Dictionary<string, bool>();
            foreach (var row in selected)
            {
                // Rows are grouped by a key such as "M5" for master type 5 or "V12:40" for voucher
                // type 12 with series 40, and the repository is asked once per key.
                string groupKey = IsMaster
                    ? string.Format("M{0}", row.MasterTypeInt)
                    : string.Format("V{0}:{1}", row.VchTypeInt, row.VchSeriesCode);
                if (!criteriaByGroup.TryGetValue(groupKey, out bool hasApprovalCriteria))
                {
                    hasApprovalCriteria = IsMaster
                        ? _repo.isUserAuthorisedForMaster(row.MasterTypeInt, user, _isSuperUser)
                        : _repo.isUserAuthorisedForVoucher(row.VchTypeInt, row.VchSeriesCode, user, _isSuperUser);
                    criteriaByGroup[groupKey] = hasApprovalCriteria;
                }
                if (hasApprovalCriteria) { result.Add(row); continue; }
                string message = IsMaster
                    ? "You do not have 'Approval Rights' to modify this master. - ( Master Type: " + row.MasterType + "; Master Name: " + row.MasterName + " ). Do you want to continue ? "
                    : "You do not have 'Approval Rights' to modify this voucher. - (VchType - " + row.VchType + "; VchSeries - " + row.VchSeries + "; Date - " + row.VchDate + "; VchNo - " + row.VchNo + "). Do you want to continue ? ";
                // No stops the loop, but rows that passed before that point are still returned and
                // processed; the rows after it are never checked.
                if (!PopupService.Instance.AskYesNo(message, "Warning !")) { break; }
            }
            return result;
        }

        // Approves the entries that pass the rights check, saves the option, reloads the grid and
        // reports how many were approved.
        private void runApproval(List<ApprovalRow> selected, string remark, string successVerb)
        {
            // The repository is checked before the busy flag, so an unavailable service is always
            // reported.
            if (_repo == null) { PopupService.Instance.ShowError(EntityWord + " Approval", "Approval service is unavailable."); return; }
            if (_isWorking) { return; }
            // Set before the rights check because its Yes/No popups could otherwise let other
            // actions start.
            _isWorking = true;
            try
            {
                var approved = applyApprovalRightsVeto(selected);
                // Returning here still runs the finally block, so the flag is reset, and no
                // success popup appears.
                if (approved.Count == 0) { return; }//nothing approved
                string user = currentUser();
                // The shown count comes from the repository, not from the number of rows sent.
                int count = IsMaster
                    ? _repo.approveMasters(approved.Select(r => r.MasterCode), user, remark)
                    : _repo.approveVouchers(approved.Select(r => r.VchCode), user, remark);
                // The option is saved only after a successful call, then the grid is reloaded so
                // approved entries drop out.
                persistIncludeRejected();
                loadRows();
                // The message shows after the grid re-populated.
                PopupService.Instance.ShowSuccess(EntityWord + " Approval",
                    string.Format("{0} {1}(s) {2}.", count, EntityWord.ToLower(), successVerb));
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError(EntityWord + " Approval", "Approval failed: " + ex.Message);
            }
            finally { _isWorking = false; }
        }

        private void openReasonPrompt(bool forReject)
        {
            // The same empty-selection warning as approve, worded for rejection or approval.
            if (selectedRows().Count == 0)
            {
                string verb = forReject ? "Rejection" : "Approval";
                string title = forReject ? EntityWord + " Rejection !" : EntityWord + " Approval !";
                PopupService.Instance.ShowWarning(title,
                    "No " + EntityWord + " has been selected. Please select at least one "
                    + EntityWord.ToLower() + " for " + verb + ".");
                return;
            }
            // Remembered for confirmReasonPrompt, which decides between reject and
            // approve-with-remarks from it.
            _reasonForReject = forReject;
            ReasonText = string.Empty;
            ReasonPromptTitle = forReject ? "Reject " + EntityWord : "Approve With Remarks";
            ReasonPromptLabel = forReject ? "Reason for Rejection" : "Remarks";
            IsReasonPromptOpen = true;
        }

        // OK on "Approve With Remarks" (shared remark stamped on every selected entry) or
        // "Reject" (a reason is required).
        private void confirmReasonPrompt()
        {
            // The selection is read again when OK is pressed, since rows may have been re-ticked
            // while the prompt was open.
            var selected = selectedRows();
            // With nothing selected, the prompt simply closes.
            if (selected.Count == 0) { IsReasonPromptOpen = false; return; }
            string reason = (ReasonText ?? string.Empty).Trim();
            if (_reasonForReject)
            {
                // An empty reason keeps the prompt open so the user can type one.
                if (reason.Length == 0)
                {
                    PopupService.Instance.ShowWarning(EntityWord + " Rejection !", "Please enter a reason for rejection.");
                    return;
                }
                // The prompt closes before the work starts, so reloadOnReturn and the other guards
                // no longer see it open.
                IsReasonPromptOpen = false;
                if (_repo == null) { PopupService.Instance.ShowError(EntityWord + " Rejection", "Approval service is unavailable."); return; }
                if (_isWorking) { return; }
                // The same busy guard as runApproval, set before the rights popups.
                _isWorking = true;
                try
                {
                    // The same per-group rights check as approval, including the option to stop at
                    // the first refusal.
                    var rejected = applyApprovalRightsVeto(selected);
                    if (rejected.Count == 0) { return; }//nothing rejected
                    string user = currentUser();
                    int count = IsMaster
                        ? _repo.rejectMasters(rejected.Select(r => r.MasterCode), user, reason)
                        : _repo.rejectVouchers(rejected.Select(r => r.VchCode), user, reason);
                    // After a rejection the option is saved and the grid reloads, just as after
                    // approval.
                    persistIncludeRejected();
                    loadRows();
                    PopupService.Instance.ShowSuccess(EntityWord + " Rejection", string.Format("{0} {1}(s) rejected.", count, EntityWord.ToLower()));
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError(EntityWord + " Rejection", "Rejection failed: " + ex.Message);
                }
                finally { _isWorking = false; }
            }
            else
            {
                // An empty remark is passed as an empty string rather than null, unlike the plain
                // approve path.
                IsReasonPromptOpen = false;
                runApproval(selected, reason, "approved with remarks");
            }
        }
    }
}
