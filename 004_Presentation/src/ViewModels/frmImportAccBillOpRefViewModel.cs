/*
 * Backs a WPF screen that imports bill-by-bill opening references for accounts from an Excel
 * workbook or a Google Sheet link, then creates or updates the matching account masters. The
 * constructor loads option lists and the last saved configuration while _loading is true, so
 * property setters neither swap values nor show popups; after that, changing ImportFrom swaps file
 * path and row values between the two modes. The user builds a list of field-to-column mappings.
 * import then checks rights, asks for confirmation, runs validateForm, saves the configuration and
 * reads the sheet through a COM reader or a Google Sheet memory reader. Both readers feed
 * processDataRows, which groups rows by account name and saves each group through AccountService,
 * logging failures to an error file. IsProcessing is shared state: it disables the import command,
 * and when abortImport clears it, the row loop stops.
 */
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model bound by the screen; every settable property raises PropertyChanged so bindings
    /// refresh, and the ImportFrom, ImportBranchWise and IsProcessing setters also drive other
    /// properties.
    /// </summary>
    public class frmImportAccBillOpRefViewModel : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// True while the Google Sheet instructions popup is waiting on the dispatcher, so
        /// switching to Google Sheet several times before it runs queues only one popup.
        /// </summary>
        private bool _googleSheetPopupQueued = false;

        private bool _isExcelMode = true;

        private bool _isGoogleSheetMode;

        private string _importFrom;

        private string _filePathLabel = "Excel File Path";

        private string _billReferencesField;

        private string _excelField;

        private string _parentGroup;

        private string _excelFilePath;

        private string _excelSheetNo = "1";

        /// <summary>
        /// Rows and sheet number are kept as strings for binding; an EndRow of "0" means read up to
        /// the last data row, which the import detects.
        /// </summary>
        private string _startRow = "1";

        private string _endRow = "0";

        private bool _updateTotalsAsOpeningBalance = true;

        private bool _importBranchWise = false;

        private string _branch;

        private bool _isBranchDropdownVisible = false;

        private bool _isBranchSectionVisible = false; // Track if Branch section should be visible

        /// <summary>
        /// True during construction; the ImportFrom setter checks it, so loading the saved config
        /// neither swaps per-mode values nor queues the Google Sheet popup.
        /// </summary>
        private bool _loading;

        private int _configImportType = 0; // 0=Excel, 1=GoogleSheet

        /// <summary>
        /// Cache of the last saved values for each mode, filled by loadConfigFromDb and refreshed
        /// by saveConfigToDb; the row values belong only to the mode in _configImportType, which
        /// the apply*ToggleValues methods rely on.
        /// </summary>
        private string _configExcelFilePath = "";

        private string _configGoogleSheetLink = "";

        private string _configStartRow = "1";

        private string _configEndRow = "0";
        #endregion

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling member's name when none is passed; the
        /// setters here pass nameof explicitly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string ImportFrom
        {
            get => _importFrom;
            set
            {
                _importFrom = value;
                onPropertyChanged(nameof(ImportFrom));
                // Visibility is updated before the value swap, so IsExcelMode and
                // IsGoogleSheetMode already match the new choice when the swap runs.
                updateVisibilityBasedOnImportFrom();

                // Swap the Start Row / End Row / Excel File Path values between the
                // Excel and Google Sheet modes once the user's config has been loaded.
                if (!_loading)
                {
                    // Values must match the strings in ImportFromOptions exactly; any other value
                    // leaves the row and path fields unchanged.
                    if (_importFrom == "Excel")
                        applyExcelToggleValues();
                    else if (_importFrom == "Google Sheet")
                    {
                        applyGoogleSheetToggleValues();
                        if (!_googleSheetPopupQueued)
                        {
                            _googleSheetPopupQueued = true;
                            // ContextIdle priority defers the popup until the dispatcher has
                            // finished higher-priority work such as input and layout, so the
                            // selection change completes before the message appears.
                            Application.Current.Dispatcher.BeginInvoke(
                                System.Windows.Threading.DispatcherPriority.ContextIdle,
                                new Action(() =>
                                {
                                    // Cleared before the popup is shown, so a later switch back to
                                    // Google Sheet can queue a new one.
                                    _googleSheetPopupQueued = false;
                                    PopupService.Instance.ShowInfo(
                                        "Import Google Sheet!!",
                                        "To Import from Google Sheet. Please refer to the following steps :-\n\n" +
                                        "1. Go to your Google Drive and open 'Busy Images and Documents' folder.\n" +
                                        "2. Open the 'Company Code' folder in 'Busy Import Files' folder followed by Sheet named 'Import Sheet'.\n" +
                                        "3. Access sheet named 'Import Sheet' available in respective company folder.\n" +
                                        "4. Now Copy Google Sheet URL path from the address bar of your browser and paste it in the Google Sheet path in Busy.\n" +
                                        "5. Specify Start and End rows and Press Import Button.");
                                    // Raised after ShowInfo returns so the view can focus the URL
                                    // box; the null-conditional call does nothing when no handler
                                    // is attached.
                                    FocusUrlFieldRequested?.Invoke();
                                }));
                        }
                    }
                }
            }
        }

        public bool IsExcelMode
        {
            get => _isExcelMode;
            set
            {
                _isExcelMode = value;
                onPropertyChanged(nameof(IsExcelMode));
            }
        }

        public bool IsGoogleSheetMode
        {
            get => _isGoogleSheetMode;
            set
            {
                _isGoogleSheetMode = value;
                onPropertyChanged(nameof(IsGoogleSheetMode));
            }
        }

        public string FilePathLabel
        {
            get => _filePathLabel;
            set
            {
                _filePathLabel = value;
                onPropertyChanged(nameof(FilePathLabel));
            }
        }

        public string BillReferencesField
        {
            get => _billReferencesField;
            set
            {
                _billReferencesField = value;
                onPropertyChanged(nameof(BillReferencesField));
            }
        }

        public string ExcelField
        {
            get => _excelField;
            set
            {
                _excelField = value;
                onPropertyChanged(nameof(ExcelField));
            }
        }

        public string ParentGroup
        {
            get => _parentGroup;
            set
            {
                _parentGroup = value;
                onPropertyChanged(nameof(ParentGroup));
            }
        }

        public string ExcelFilePath
        {
            get => _excelFilePath;
            set
            {
                _excelFilePath = value;
                onPropertyChanged(nameof(ExcelFilePath));
            }
        }

        public string ExcelSheetNo
        {
            get => _excelSheetNo;
            set
            {
                _excelSheetNo = value;
                onPropertyChanged(nameof(ExcelSheetNo));
            }
        }

        public string StartRow
        {
            get => _startRow;
            set
            {
                _startRow = value;
                onPropertyChanged(nameof(StartRow));
            }
        }

        public string EndRow
        {
            get => _endRow;
            set
            {
                _endRow = value;
                onPropertyChanged(nameof(EndRow));
            }
        }

        public bool UpdateTotalsAsOpeningBalance
        {
            get => _updateTotalsAsOpeningBalance;
            set
            {
                _updateTotalsAsOpeningBalance = value;
                onPropertyChanged(nameof(UpdateTotalsAsOpeningBalance));
            }
        }

        public bool ImportBranchWise
        {
            get => _importBranchWise;
            set
            {
                _importBranchWise = value;
                onPropertyChanged(nameof(ImportBranchWise));
                // Keeps the branch dropdown in step with the checkbox; turning the option off also
                // clears Branch.
                updateVisibilityBasedOnBranchWise();
            }
        }

        public string Branch
        {
            get => _branch;
            set
            {
                _branch = value;
                onPropertyChanged(nameof(Branch));
            }
        }

        public bool IsBranchDropdownVisible
        {
            get => _isBranchDropdownVisible;
            set
            {
                _isBranchDropdownVisible = value;
                onPropertyChanged(nameof(IsBranchDropdownVisible));
            }
        }

        public bool IsBranchSectionVisible
        {
            get => _isBranchSectionVisible;
            set
            {
                _isBranchSectionVisible = value;
                onPropertyChanged(nameof(IsBranchSectionVisible));
            }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                _isProcessing = value;
                onPropertyChanged(nameof(IsProcessing));
                // IsNotProcessing is computed, so it needs its own notification whenever the flag
                // changes; the cast tolerates ImportCommand still being null, which it is while
                // the constructor runs.
                onPropertyChanged(nameof(IsNotProcessing));
                (ImportCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }
        public bool IsNotProcessing => !_isProcessing;

        /// <summary>
        /// The constructor sets this to false when CompSettings.CurFY differs from
        /// CompSettings.BegFY.
        /// </summary>
        private bool _isUpdateTotalsEnabled = true;
        public bool IsUpdateTotalsEnabled
        {
            get => _isUpdateTotalsEnabled;
            set
            {
                _isUpdateTotalsEnabled = value;
                onPropertyChanged(nameof(IsUpdateTotalsEnabled));
            }
        }

        /// <summary>
        /// Set by updateVisibilityBasedOnImportFrom: true only in Excel mode and when
        /// GlobalVars.BusyOnline is false.
        /// </summary>
        private bool _isBrowseButtonVisible = true;
        public bool IsBrowseButtonVisible
        {
            get => _isBrowseButtonVisible;
            set
            {
                _isBrowseButtonVisible = value;
                onPropertyChanged(nameof(IsBrowseButtonVisible));
            }
        }

        private bool _isGoogleSheetEnabled = true;
        public bool IsGoogleSheetEnabled
        {
            get => _isGoogleSheetEnabled;
            set
            {
                _isGoogleSheetEnabled = value;
                onPropertyChanged(nameof(IsGoogleSheetEnabled));
            }
        }

        public ObservableCollection<string> ImportFromOptions { get; set; }

        public ObservableCollection<string> BillReferencesFieldOptions { get; set; }

        public ObservableCollection<string> ExcelFieldOptions { get; set; }

        public ObservableCollection<string> ParentGroupOptions { get; set; }

        public ObservableCollection<string> BranchOptions { get; set; }

        /// <summary>
        /// Ordered field-to-column mappings; saved by saveConfigToDb, restored by loadConfigFromDb,
        /// and read by GetColumnIndexForField during import.
        /// </summary>
        public ObservableCollection<PickedFieldItem> PickedFields { get; set; }

        public ICommand ImportCommand { get; }
        #endregion

        /// <summary>
        /// Raised after the Google Sheet instructions popup closes so the view can put focus on the
        /// URL input.
        /// </summary>
        public event Action FocusUrlFieldRequested;

        /// <summary>
        /// Upper bound on PickedFields, enforced by TryAddPickedField.
        /// </summary>
        public const int MaxPickedFields = 10;

        private readonly AccountService _accountService;
        private readonly MasterService _masterService;
        /// <summary>
        /// Set by abortImport and reset at the start of each run; it decides whether the final
        /// summary reports termination or completion.
        /// </summary>
        private bool _wasAborted;

        #region Constructor
        public frmImportAccBillOpRefViewModel()
        {
            _loading = true; // Set flag to prevent popups and value swaps during initialization
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Import Bill References from Excel/Google Sheet",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)                    
                }
            };
            // The services are created before loadConfigFromDb, which turns the saved parent group
            // code into a name through _masterService.
            _accountService = new Controller.Services.AccountService();
            _masterService = new Controller.Services.MasterService();
            initializeCollections();

            // Update Totals checkbox is editable only on the current financial year.
            bool isCurrentFY = CompSettings.CurFY == CompSettings.BegFY;
            // Outside that year the checkbox is locked and also cleared, so an import there leaves
            // new accounts at a zero opening balance and does not recompute existing ones.
            IsUpdateTotalsEnabled = isCurrentFY;
            if (!isCurrentFY) UpdateTotalsAsOpeningBalance = false;

            // The config is loaded before applyGoogleSheetRestrictions, so a saved Google Sheet
            // choice is switched back to Excel when Drive documents are disabled.
            loadConfigFromDb();
            applyGoogleSheetRestrictions();

            // Branch section visibility logic
            if (CompSettings.MaintainMultiBranchDet)
            {
                // Super users, or a company with no users, may choose any branch; other users get
                // the section hidden and, when they have a branch of their own, are tied to it.
                if (UserPolicy.isSuperUser().Invoke() || UserPolicy.isNoUserExists().Invoke())
                {
                    IsBranchSectionVisible = true;
                }
                else
                {
                    IsBranchSectionVisible = false;
                    var curUserBranchCode = MasterHelper.getBranchCodeForCurUser();
                    if (curUserBranchCode != 0)
                    {
                        // The setter also shows the dropdown through
                        // updateVisibilityBasedOnBranchWise, while IsBranchSectionVisible stays
                        // false.
                        ImportBranchWise = true;
                        try
                        {
                            // A failed lookup leaves Branch empty, and validateForm then refuses
                            // the import because ImportBranchWise is on.
                            var branchName = _masterService.MasterCode2Name((int)curUserBranchCode);
                            if (!string.IsNullOrEmpty(branchName)) Branch = branchName;
                        }
                        catch { }
                    }
                }
            }
            else
            {
                IsBranchSectionVisible = false;
            }

            // The command is created after loading so CanExecute follows IsProcessing; _loading is
            // cleared last so later ImportFrom changes swap values and show the popup.
            ImportCommand = new RelayCommand(import, _ => !IsProcessing);
            _loading = false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The back arrow goes through quitRec, so a running import asks for abort instead of
        /// navigating away.
        /// </summary>
        private void backCommandExecute(object obj)
        { quitRec(); }

        /// <summary>
        /// Loads the saved import configuration for bill references.
        /// </summary>
        private void loadConfigFromDb()
        {
            // Any failure, including a missing repository or record, leaves the defaults from the
            // field declarations.
            try
            {
                var svc = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (svc == null) return;

                // Reads the record under the same ACC_MAST and 174 key that saveConfigToDb writes
                // to.
                var c = svc.Read(MasterConstants.ACC_MAST, 174);
                if (c == null) return;

                // A non-positive saved start row or sheet number falls back to 1; the end row is
                // used as stored, and 0 means up to the last row.
                StartRow = c.StartingRow > 0 ? ((int)c.StartingRow).ToString() : "1";
                EndRow = ((int)c.EndingRow).ToString();
                ExcelSheetNo = c.ExcelSheetNo > 0 ? c.ExcelSheetNo.ToString() : "1";
                if (!string.IsNullOrEmpty(c.ExcelFilePath)) ExcelFilePath = c.ExcelFilePath;

                // Stash per-mode config values so that toggling between Excel and Google Sheet
                // can swap the Start Row / End Row / Excel File Path fields without losing data.
                _configImportType = c.ImportType;
                // The single stored path belongs to whichever mode was saved, so only that mode's
                // cache slot is filled and the other stays empty.
                if (c.ImportType == 0)
                {
                    _configExcelFilePath = c.ExcelFilePath ?? "";
                }
                else
                {
                    _configGoogleSheetLink = c.ExcelFilePath ?? "";
                }
                // Rows are cached after the defaulting above, so a stored start row of 0 is cached
                // as "1".
                _configStartRow = StartRow;
                // ImportFrom is set next while _loading is still true, so its setter only updates
                // visibility.
                _configEndRow = EndRow;

                // ImportFrom: 0=Excel, 1=Google Sheet.
                if (c.ImportType == 1) { ImportFrom = "Google Sheet"; IsExcelMode = false; IsGoogleSheetMode = true; }
                else           { ImportFrom = "Excel";        IsExcelMode = true;  IsGoogleSheetMode = false; }

                // Parent group: numeric master code stored in DB -> display name.
                if (c.ParentGroup > 0)
                {
                    // The stored code is turned into a display name; a failed lookup or empty name
                    // leaves ParentGroup unset, so validateForm will ask for one.
                    try
                    {
                        string pgName = _masterService?.MasterCode2Name(c.ParentGroup);
                        if (!string.IsNullOrEmpty(pgName)) ParentGroup = pgName;
                    }
                    catch { }
                }

                // Stored lines use the layout saveConfigToDb writes: comma-separated tokens, each
                // a field name padded to 28 characters followed by a two-character right-aligned
                // column.
                if (c.ConnectedStrings != null && c.ConnectedStrings.Count > 0 && PickedFields != null)
                {
                    PickedFields.Clear();
                    foreach (var storedLine in c.ConnectedStrings)
                        if (!string.IsNullOrWhiteSpace(storedLine))
                            foreach (var token in storedLine.Split(','))
                                if (!string.IsNullOrWhiteSpace(token))
                                {
                                    // The field name ends at the first space and the column is the
                                    // last two characters trimmed; for example "AMOUNT" padded to
                                    // 28 plus " B" gives AMOUNT and B, and "REF_NO" plus "AA"
                                    // gives column AA.
                                    int sp = token.IndexOf(' ');
                                    // A token with no space, or one starting with a space, is
                                    // dropped rather than added half-filled.
                                    if (sp > 0)
                                    {
                                        string pf = token.Substring(0, sp).Trim();
                                        string col = token.Length >= 2 ? token.Substring(token.Length - 2).Trim() : "";
                                        if (!string.IsNullOrEmpty(pf) && !string.IsNullOrEmpty(col))
                                        {
                                            PickedFields.Add(new PickedFieldItem
                                            {
                                                PickedField = pf,
                                                Col = col
                                            });
                                        }
                                    }
                                }
                }
            }
            catch { /* non-fatal — defaults remain */ }
        }

        /// <summary>Persists the current Excel/Google-Sheet import configuration for next time.</summary>
        private void saveConfigToDb()
        {
            try
            {
                var svc = ServiceRegistry.Resolve<IImportExcelConfigRepository>();
                if (svc == null) return;

                // Mappings are packed eight per stored line so loadConfigFromDb can split them
                // back; ten mappings become one line of eight tokens and one of two.
                var storage = new List<string>();
                if (PickedFields != null && PickedFields.Count > 0)
                {
                    var sb = new StringBuilder();
                    int inLine = 0;
                    foreach (var p in PickedFields)
                    {
                        string f = (p.PickedField ?? "").PadRight(28);
                        string c = (p.Col ?? "").PadLeft(2);
                        if (sb.Length > 0) sb.Append(',');
                        sb.Append(f).Append(c);
                        inLine++;
                        if (inLine == 8) { storage.Add(sb.ToString()); sb.Clear(); inLine = 0; }
                    }
                    if (sb.Length > 0) storage.Add(sb.ToString());
                }

                // The parent group is stored as a numeric code; an empty name or a failed lookup
                // stores 0.
                int parentGroupCode = 0;
                if (!string.IsNullOrWhiteSpace(ParentGroup))
                {
                    try { parentGroupCode = _masterService.getMasterCodeByNameOrAlias(ParentGroup.Trim(), MasterConstants.AGRP_MAST); }
                    catch { parentGroupCode = 0; }
                }

                // Unparsable inputs store 0 through TryParse; import calls this only after
                // validateForm has passed, so the values are normally numeric here.
                int.TryParse(StartRow, out var documentNoStart);
                int.TryParse(EndRow, out var documentNoEnd);
                short.TryParse(ExcelSheetNo, out var ignoreErr);
                var dto = new ImportExcelConfigDTO
                {
                    MasterType = MasterConstants.ACC_MAST,
                    StartingRow = documentNoStart,
                    EndingRow = documentNoEnd,
                    ParentGroup = parentGroupCode,
                    ExcelSheetNo = ignoreErr,
                    ExcelFilePath = ExcelFilePath ?? "",
                    ImportType = IsGoogleSheetMode ? (short)1 : (short)0,
                    DocName = "",
                    ConnectedStrings = storage
                };
                // After the write, the per-mode cache is updated so switching modes later restores
                // what was just saved.
                svc.Write(dto, 174);

                _configImportType = dto.ImportType;
                if (IsExcelMode) _configExcelFilePath = dto.ExcelFilePath;
                else if (IsGoogleSheetMode) _configGoogleSheetLink = dto.ExcelFilePath;
                _configStartRow = StartRow;
                _configEndRow = EndRow;
            }
            catch { /* non-fatal */ }
        }

        private void initializeCollections()
        {
            // The option lists are built before loadConfigFromDb and applyGoogleSheetRestrictions,
            // which set ImportFrom, fill PickedFields and may remove the Google Sheet option.
            ImportFromOptions = new ObservableCollection<string>
            {
                "Excel",
                "Google Sheet"
            };

            // These names must match the literals that processDataRows and validateForm look up,
            // such as "PARTY_NAME/PARTY_ALIAS" and "AMOUNT".
            BillReferencesFieldOptions = new ObservableCollection<string>();
            BillReferencesFieldOptions.Add("PARTY_NAME/PARTY_ALIAS");
            BillReferencesFieldOptions.Add("REF_NO");
            BillReferencesFieldOptions.Add("AMOUNT");
            BillReferencesFieldOptions.Add("D/C");
            BillReferencesFieldOptions.Add("DUE_DATE");
            BillReferencesFieldOptions.Add("BILL_REFERENCE_GROUP");
            BillReferencesFieldOptions.Add("BILL_REFERENCE_DATE");
            BillReferencesFieldOptions.Add("BROKER_NAME");
            BillReferencesFieldOptions.Add("BILL_REFERENCE_NARRATION");
            ExcelFieldOptions = new ObservableCollection<string>();
            // Only single letters A to Z are offered, though ExcelColumnToIndex also accepts
            // two-letter columns such as AA from saved config.
            for (char c = 'A'; c <= 'Z'; c++) ExcelFieldOptions.Add(c.ToString());

            ParentGroupOptions = new ObservableCollection<string>(loadAccountGroupNames());
            BranchOptions = new ObservableCollection<string>(loadBranchNames());
            PickedFields = new ObservableCollection<PickedFieldItem>();
        }

        private List<string> loadAccountGroupNames()
        {
            try
            {
                // Fetches up to 5000 account groups in one page sorted by name; any error yields
                // an empty list so construction still succeeds.
                var svc = new Controller.Services.MastListingService();
                var rows = svc.getMastListPaged(
                    mastType: MasterConstants.AGRP_MAST,
                    page: 0, pageSize: 5000,
                    searchText: null, nameStartsWith: null, categoryFilter: null,
                    mastTypes: null, orderBy: "Name", asc: true).Item1;
                // When CompSettings.BillByBillForAllAcc is off, only groups whose L1 value
                // MasterHelper.ifChildInArr matches against billByBillPickup are offered.
                bool showAll = CompSettings.BillByBillForAllAcc;
                // Groups offered when bill-by-bill is not enabled for all accounts.
                long[] billByBillPickup = new[] {
                    116L,
                    117L,
                    0L
                };
                var list = new List<string>();
                foreach (var r in rows)
                {
                    if (string.IsNullOrWhiteSpace(r.C1)) continue;
                    if (showAll || MasterHelper.ifChildInArr(r.L1, billByBillPickup))
                        list.Add(r.C1);
                }
                // The list is sorted again with the default string comparer, so the final order is
                // culture-aware rather than the service's own ordering.
                list.Sort();
                return list;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        private List<string> loadBranchNames()
        {
            try
            {
                // Same single-page fetch as for groups; validateForm checks the chosen Branch
                // against these names, ignoring case.
                var svc = new Controller.Services.MastListingService();
                var rows = svc.getMastListPaged(
                    mastType: MasterConstants.BRANCH_MAST,
                    page: 0, pageSize: 5000,
                    searchText: null, nameStartsWith: null, categoryFilter: null,
                    mastTypes: null, orderBy: "Name", asc: true).Item1;
                var list = new List<string>();
                foreach (var r in rows)
                {
                    if (!string.IsNullOrWhiteSpace(r.C1))
                        list.Add(r.C1);
                }
                list.Sort();
                return list;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Swaps Start Row / End Row / Excel File Path to the values stored for Excel mode.
        /// </summary>
        private void applyExcelToggleValues()
        {
            // Saved rows belong to the mode saved last, so they are reused only when that mode was
            // Excel; otherwise the path is cleared, sheet number and start row become 1, and end
            // row 0.
            if (_configImportType == 0)
            {
                ExcelFilePath = _configExcelFilePath ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
            }
            else
            {
                // No saved Excel config -> leave blank/reset defaults.
                ExcelFilePath = "";
                ExcelSheetNo = "1";
                StartRow = "1";
                EndRow = "0";
            }
        }

        /// <summary>
        /// Swaps Start Row / End Row / Excel File Path (where File Path holds the Google
        /// Sheets link) to the values stored for Google Sheet mode.
        /// </summary>
        private void applyGoogleSheetToggleValues()
        {
            // Same rule for Google Sheet: the saved link and rows come back only when the last
            // save was in Google Sheet mode, and this branch leaves ExcelSheetNo unchanged.
            if (_configImportType == 1)
            {
                ExcelFilePath = _configGoogleSheetLink ?? "";
                StartRow = _configStartRow;
                EndRow = _configEndRow;
            }
            else
            {
                ExcelFilePath = "";
                StartRow = "1";
                EndRow = "0";
            }
        }

        private void applyGoogleSheetRestrictions()
        {
            // Google Sheet import is offered only when CompSettings.EnableDocsInGoogleDrive is on;
            // otherwise ImportFrom is forced to Excel and the option is removed from the list.
            if (CompSettings.EnableDocsInGoogleDrive)
            {
                IsGoogleSheetEnabled = true;
            }
            else
            {
                IsGoogleSheetEnabled = false;
                // This runs during construction while _loading is true, so the assignment changes
                // visibility but swaps no values.
                ImportFrom = "Excel";
            }

            if (!IsGoogleSheetEnabled)
                ImportFromOptions?.Remove("Google Sheet");
        }

        /// <summary>
        /// Controls Branch dropdown visibility: when Import Branch Wise is turned off, hide the dropdown and clear the value.
        /// </summary>
        private void updateVisibilityBasedOnBranchWise()
        {
            IsBranchDropdownVisible = _importBranchWise;
            if (!_importBranchWise)
                Branch = "";
        }

        // Update Visibility Based on Import From Selection
        private void updateVisibilityBasedOnImportFrom()
        {
            // An empty choice falls back to the Excel flags and label and returns early, leaving
            // IsBrowseButtonVisible unchanged.
            if (string.IsNullOrEmpty(_importFrom))
            {
                IsExcelMode = true;
                IsGoogleSheetMode = false;
                FilePathLabel = "Excel File Path";
                return;
            }

            if (_importFrom == "Excel")
            {
                IsExcelMode = true;
                IsGoogleSheetMode = false;
                FilePathLabel = "Excel File Path";
            }
            else if (_importFrom == "Google Sheet")
            {
                IsExcelMode = false;
                IsGoogleSheetMode = true;
                FilePathLabel = "Google Sheet URL";
            }

            // Browse button hidden for Google Sheet mode
            IsBrowseButtonVisible = IsExcelMode && !GlobalVars.BusyOnline;
        }

        private void import(object obj)
        {
            try
            {
                // Either create or modify rights on the account master is enough, since an import
                // can both create and modify accounts.
                if (!MasterPolicy.canCreate(MasterConstants.ACC_MAST).Invoke() && !MasterPolicy.canModify(MasterConstants.ACC_MAST).Invoke())
                {
                    PopupService.Instance.ShowWarning("Access Denied", "You are not allowed to import bill references (no create or modify rights on Account master).");
                    return;
                }

                // The confirmation comes before validation, so the user answers it even when the
                // form then fails a check.
                if (!PopupService.Instance.AskYesNo("Start Data Import ?", "Data Import !"))
                    return;
                // The config is saved only after validation passes and before any data is read, so
                // the entered values persist even if the import itself fails.
                if (!validateForm()) return;

                // Persist the current values so they are the default next time the screen is opened.
                saveConfigToDb();

                // The wait cursor is restored in finally, even when the import throws to the outer
                // catch.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    if (IsExcelMode) importFromExcel();
                    else if (IsGoogleSheetMode) importFromGoogleSheet();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {
                // IsProcessing is cleared so the Import command becomes usable again, and any
                // exception is reported as a failure to read the input file.
                IsProcessing = false;
                PopupService.Instance.ShowError("Could Not Import !", "Could not read/open input file (" + ex.Message + ").");
            }
        }

        private bool validateForm()
        {
            var popup = PopupService.Instance;

            // Checks run in screen order and stop at the first failure, so each attempt shows at
            // most one message.
            if (!IsExcelMode && !IsGoogleSheetMode)
            {
                popup.FieldInvalidMsg("Please select Import from Excel or Google Sheet.", "Invalid Data !!");
                return false;
            }

            // File path or Google Sheet URL required
            if (string.IsNullOrWhiteSpace(ExcelFilePath))
            {
                string label = IsGoogleSheetMode ? "Google Sheet URL" : "Excel file path";
                popup.FieldInvalidMsg("Please specify " + label + ".", "Invalid Data !!");
                return false;
            }

            // Validate and normalize file path (only for Excel mode)
            if (IsExcelMode)
            {
                // An Excel path with no extension gets ".xls" appended before the existence check,
                // so "bills" becomes "bills.xls", and the bound ExcelFilePath changes too.
                if (!Path.HasExtension(ExcelFilePath))
                    ExcelFilePath += ".xls";
                if (!File.Exists(ExcelFilePath)) { popup.ShowWarning("Invalid File Path", "File Specified Does Not Exist"); return false; }
                // The length limit is checked after existence, so a path longer than 200
                // characters is refused even when the file exists.
                if (ExcelFilePath.Length > 200) { popup.ShowWarning("Validation", "File path exceeds maximum length of 200 characters."); return false; }
            }

            // Validate Google Sheet URL format
            if (IsGoogleSheetMode && !string.IsNullOrEmpty(ExcelFilePath))
            {
                // Only the form of the link is checked here; the sheet itself is not fetched until
                // importFromGoogleSheet.
                string spreadSheetId = GoogleSheetHelpers.GetSpreadSheetIdFromLink(ExcelFilePath);
                if (string.IsNullOrEmpty(spreadSheetId))
                {
                    popup.ShowWarning("Validation", "Please provide a valid Google Sheet URL.");
                    return false;
                }
            }

            // Validate Excel Sheet Number
            if (int.TryParse(ExcelSheetNo, out int sheetNo))
            {
                // Zero passes this range check; importFromExcel later reads sheet 1 for a sheet
                // number of 0.
                if (sheetNo < 0 || sheetNo > 99999) { popup.ShowWarning("Validation", "Excel Sheet Number must be between 0 and 99999."); return false; }
            }
            else
            {
                popup.FieldInvalidMsg("Excel Sheet No. must be a valid number.", "Invalid Data !!");
                return false;
            }

            // Validate start/end rows — reject bad inputs rather than silently substituting defaults.
            if (!int.TryParse(StartRow, out int sRow) || sRow <= 0) { popup.FieldInvalidMsg("Starting Row Can Not Be Zero.", "Invalid Data !!"); return false; }
            // The start row must be 1 to 99999 and the end row 0 to 99999, where 0 means read to
            // the last data row; with start 5, an end of 3 is refused while 0 or 5 is accepted.
            if (sRow > 99999) { popup.ShowWarning("Validation", "Start Row must be between 0 and 99999."); return false; }
            if (!int.TryParse(EndRow, out int eRow) || eRow < 0 || eRow > 99999) { popup.ShowWarning("Validation", "End Row must be between 0 and 99999."); return false; }
            if (eRow > 0 && eRow < sRow) { popup.FieldInvalidMsg("EndRow Should Be Greater Than Starting Row.", "Invalid Data !!"); return false; }

            // Mappings required
            if (PickedFields == null || PickedFields.Count == 0)
            {
                popup.FieldInvalidMsg("No Field To Be Imported.", "Invalid Data !!");
                return false;
            }
            // PARTY_NAME and AMOUNT are the two essential columns for a bill reference.
            bool hasParty = false, hasAmount = false;
            foreach (var it in PickedFields)
            {
                // Names compare ignoring case, the same way TryAddPickedField detects duplicates.
                if (string.Equals(it.PickedField, "PARTY_NAME/PARTY_ALIAS", StringComparison.OrdinalIgnoreCase)) hasParty = true;
                if (string.Equals(it.PickedField, "AMOUNT", StringComparison.OrdinalIgnoreCase)) hasAmount = true;
            }
            if (!hasParty || !hasAmount)
            {
                popup.FieldInvalidMsg("Mappings must include both PARTY_NAME/PARTY_ALIAS and AMOUNT.", "Invalid Data !!");
                return false;
            }

            // Validate Parent Group is specified
            if (string.IsNullOrWhiteSpace(ParentGroup))
            {
                popup.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
                return false;
            }

            // Resolve name/alias -> numeric master code. 0 = name not found.
            int parentGroupCode = 0;
            try
            {
                // The parent group name must resolve to an account-group code; an unknown name and
                // a lookup exception both give 0 and the same message as an empty group.
                parentGroupCode = _masterService.getMasterCodeByNameOrAlias(ParentGroup.Trim(), MasterConstants.AGRP_MAST);
            }
            catch
            {
                parentGroupCode = 0;
            }
            if (parentGroupCode == 0)
            {
                popup.FieldInvalidMsg("Specify Parent Group.", "Invalid Data !!");
                return false;
            }

            // Validate Branch if Import Branch Wise is checked
            if (ImportBranchWise)
            {
                if (string.IsNullOrWhiteSpace(Branch))
                {
                    popup.FieldInvalidMsg("Please select a Branch for branch-wise import.", "Invalid Data !!");
                    return false;
                }
                // Branch must match one of the loaded branch names, ignoring case and any spaces
                // around the entered value.
                if (BranchOptions == null || !BranchOptions.Any(b =>
                    string.Equals(b, Branch.Trim(), StringComparison.OrdinalIgnoreCase)))
                {
                    popup.FieldInvalidMsg("Branch '" + Branch + "' does not exist in the Branch master.", "Invalid Data !!");
                    return false;
                }
            }

            return true;
        }

        private void importFromExcel()
        {
            // IsProcessing stays true for the run and is cleared in finally, which disables and
            // then re-enables the Import command; _wasAborted is reset so an earlier abort does
            // not change this run's summary.
            IsProcessing = true;
            _wasAborted = false;
            try
            {
                int sheetNo = 1;
                // A sheet number of 0 or an unparsable one reads sheet 1; the rows already passed
                // validateForm, so int.Parse does not fail here.
                if (int.TryParse(ExcelSheetNo, out var sn) && sn > 0) sheetNo = sn;
                int sRow = int.Parse(StartRow);
                int eRow = int.Parse(EndRow);

                importFromExcelViaCom(sheetNo, sRow, eRow);
                return;
            }
            finally
            {
                IsProcessing = false;
            }
        }

        private void importFromExcelViaCom(int sheetNo, int startRow, int endRow)
        {
            // Determine the highest mapped column to bulk-read.
            int maxCol = 1;
            // maxCol becomes the widest mapped column, so the bulk read covers every mapped cell;
            // mappings on A, C and AA give 27.
            foreach (var p in PickedFields)
            {
                int idx = ExcelColumnToIndex(p.Col);
                if (idx > maxCol) maxCol = idx;
            }
            if (maxCol < 1) maxCol = MaxPickedFields;

            using (var comReader = new ExcelComReader())
            {
                comReader.Open(ExcelFilePath, sheetNo);
                // Open is called with the requested sheet number, and a number above the
                // workbook's sheet count then stops the import with a warning.
                if (sheetNo > comReader.SheetCount)
                {
                    PopupService.Instance.ShowWarning("Import", "Invalid Excel Sheet No.");
                    return;
                }

                // An end row of 0 asks the reader for the last data row from startRow across the
                // mapped columns; a result below startRow means there is nothing to import.
                if (endRow == 0)
                {
                    endRow = comReader.DetectEndRow(startRow, maxCol);
                    if (endRow < startRow)
                    {
                        PopupService.Instance.ShowInfo("Import", "No data rows found starting from specified Start Row.");
                        return;
                    }
                }

                // The block is copied to memory in one read, and processDataRows then takes cells
                // from it by row and column through the delegate.
                using (var mem = comReader.ReadAllToMemory(startRow, endRow, maxCol))
                {
                    processDataRows(
                        (r, c) => mem.GetCell(r, c),
                        startRow, endRow);
                }
            }
        }

        private void importFromGoogleSheet()
        {
            IsProcessing = true;
            _wasAborted = false;
            try
            {
                int sRow = int.Parse(StartRow);
                int eRow = int.Parse(EndRow);
                string googleErr = "";

                // Yes/no prompt used by the Google Sheet fetch.
                Func<string, string, bool> asker = (msg, title) => PopupService.Instance.AskYesNo(msg, title);

                // eRow is passed by reference so the helper can set the end row it found, and
                // asker lets it ask the user yes/no questions; a null reader means the fetch
                // failed, with googleErr holding any message.
                using (var memReader = GoogleSheetHelpers.FetchAsMemoryReader(
                    ExcelFilePath, sRow, ref eRow, ref googleErr, asker))
                {
                    if (memReader == null)
                    {
                        PopupService.Instance.ShowError("Google Sheet Import",
                            string.IsNullOrEmpty(googleErr) ? "Unable to read data from the specified Google Sheet URL." : googleErr);
                        return;
                    }

                    // Same empty-range check as on the Excel path, applied to the end row the
                    // helper returned.
                    if (eRow < sRow)
                    {
                        PopupService.Instance.ShowInfo("Import", "No data rows found starting from specified Start Row.");
                        return;
                    }

                    processDataRows(
                        (r, c) => memReader.GetCell(r, c),
                        sRow, eRow);
                }
            }
            finally
            {
                IsProcessing = false;
            }
        }

        // Shared row loop: reads each mapped row, groups by account, then creates or updates each account
        private void processDataRows(Func<int, int, string> readCell, int startRow, int endRow)
        {
            // Column numbers are resolved once before the loop, and 0 means the field is not
            // mapped; validateForm requires the party and amount mappings.
            int colAccount = GetColumnIndexForField("PARTY_NAME/PARTY_ALIAS");
            int colAmount = GetColumnIndexForField("AMOUNT");
            int colDC = GetColumnIndexForField("D/C");
            int colRefNo = GetColumnIndexForField("REF_NO");
            int colDueDate = GetColumnIndexForField("DUE_DATE");
            int colRefDate = GetColumnIndexForField("BILL_REFERENCE_DATE");
            int colNarration = GetColumnIndexForField("BILL_REFERENCE_NARRATION");
            int colRefGroup = GetColumnIndexForField("BILL_REFERENCE_GROUP");
            int colBroker = GetColumnIndexForField("BROKER_NAME");

            // Rows are grouped by account name ignoring case, so "X" and "x" land in one list and
            // are saved as one account.
            var groupedData = new Dictionary<string, List<BillByBillDetDto>>(StringComparer.OrdinalIgnoreCase);
            string lastAccountName = null;

            for (int row = startRow; row <= endRow; row++)
            {
                // abortImport clears IsProcessing; the loop checks it before each row and stops,
                // keeping the rows already grouped.
                if (!IsProcessing) break;

                string accountName = readCell(row, colAccount)?.Trim();
                // A blank party cell repeats the previous row's party, so one name can head
                // several bill rows; rows before the first named party are skipped.
                if (string.IsNullOrEmpty(accountName)) accountName = lastAccountName;
                else lastAccountName = accountName;
                if (string.IsNullOrWhiteSpace(accountName)) continue;

                string amountText = readCell(row, colAmount)?.Trim() ?? "";
                // Rows without an amount are skipped without an error-log entry.
                if (string.IsNullOrEmpty(amountText)) continue;

                // Trailing "D"/"C" in the amount string indicates debit/credit.
                string dcFromAmount = "";
                // A trailing D or C in either case is removed and taken as the side, so "1500 c"
                // gives amount 1500 and side C.
                if (amountText.EndsWith("D", StringComparison.OrdinalIgnoreCase))
                { dcFromAmount = "D"; amountText = amountText.Substring(0, amountText.Length - 1).Trim(); }
                else if (amountText.EndsWith("C", StringComparison.OrdinalIgnoreCase))
                { dcFromAmount = "C"; amountText = amountText.Substring(0, amountText.Length - 1).Trim(); }

                double amount;
                // Zero, negative or unparsable amounts skip the row; this TryParse overload uses
                // the current culture's number format.
                if (!double.TryParse(amountText, out amount) || amount <= 0) continue;

                // Optional D/C column; D when not mapped. An amount suffix overrides it.
                string dcLiteral;
                // Without a D/C column every row is a debit; with one, a blank cell gives an empty
                // side, which the sign rule below treats as credit, and an amount suffix overrides
                // the column.
                if (colDC <= 0) dcLiteral = "D";
                else dcLiteral = (readCell(row, colDC)?.Trim().ToUpperInvariant()) ?? "";
                string dc = dcLiteral;
                if (!string.IsNullOrEmpty(dcFromAmount)) dc = dcFromAmount;

                // Debits are stored negative and everything else positive: 1000 with D gives
                // -1000, and 300 with C gives 300.
                double signedAmount = dc == "D" ? -Math.Abs(amount) : Math.Abs(amount);

                // An unparsed date comes back as DateTime.MinValue; the reference date is
                // defaulted below, and the due date may later be filled from credit days.
                DateTime refDate = ParseDateOrDefault(readCell(row, colRefDate));
                DateTime dueDate = ParseDateOrDefault(readCell(row, colDueDate));
                string narration = colNarration > 0 ? (readCell(row, colNarration) ?? "").Trim() : "";
                string refNo = colRefNo > 0 ? (readCell(row, colRefNo) ?? "").Trim() : "";
                // The reference number falls back to the narration, then to the party name and
                // row, such as "Party-ROW12"; the modify path matches existing bills on this
                // value.
                string actualRefNo = !string.IsNullOrEmpty(refNo) ? refNo : !string.IsNullOrEmpty(narration) ? narration : $"{accountName}-ROW{row}";

                string refGroup = colRefGroup > 0 ? (readCell(row, colRefGroup) ?? "").Trim() : "";
                if (refGroup.Length > MaxPickedFields) refGroup = refGroup.Substring(0, MaxPickedFields);

                string brokerName = colBroker > 0 ? (readCell(row, colBroker) ?? "").Trim() : "";

                // A missing reference date takes CompSettings.CurFY, and MfgDate copies the final
                // reference date.
                if (refDate == DateTime.MinValue) refDate = CompSettings.CurFY;

                // Each row becomes an opening-balance bill entry, and when branch-wise import is
                // on the branch code is looked up again for every row.
                var entry = new BillByBillDetDto
                {
                    Method = 1, VchType = VoucherConstants.OP_BAL, tmpRecType = 5,
                    RefNo = actualRefNo, Date = refDate, DueDate = dueDate,
                    Value1 = signedAmount, RefNarration = narration, RefGroup = refGroup,
                    tmpBrokerName = brokerName,
                    BranchName = ImportBranchWise ? Branch : "",
                    tmpBranchCode = ImportBranchWise && !string.IsNullOrEmpty(Branch) ? _masterService.getMasterCodeByNameOrAlias(Branch, MasterConstants.BRANCH_MAST) : 0,
                    MfgDate = refDate
                };

                List<BillByBillDetDto> list;
                if (!groupedData.TryGetValue(accountName, out list))
                {
                    list = new List<BillByBillDetDto>();
                    groupedData[accountName] = list;
                }
                list.Add(entry);
            }

            // When no row survives the checks, nothing is saved and no user log entry is written.
            if (groupedData.Count == 0)
            {
                PopupService.Instance.ShowInfo("Import", "No valid rows found to import.");
                return;
            }

            int accCreated = 0, accUpdated = 0;
                // Failed account saves write lines to this logger between Begin and End, and the
                // result of End decides whether the error file is offered.
                using (var errLog = new ImportErrorLogger())
                {
                errLog.Begin();

                foreach (var kvp in groupedData)
                {
                    string accountName = kvp.Key;
                    var billRecords = kvp.Value;

                    // The account's opening balance is the signed sum of its new rows, so -1000
                    // and 300 give -700, a debit balance.
                    double totalAmount = 0;
                    foreach (var rec in billRecords) totalAmount += rec.Value1;
                    double accOpBal = totalAmount;

                    string statusMsg = "";
                    // The name lookup decides between create and modify; a result with an empty
                    // Name counts as not found.
                    var existingAccount = _accountService.getAccountByName(accountName);
                    var _brokerSvc = new BrokerMastService();
                    var _shortSvc = new ShortMasterService();

                    // Back-fill DueDate when the import omits DUE_DATE, using the account's credit days.
                    int creditDaysForSale = existingAccount?.CreditDaysForSale ?? 0;
                    // Credit days come from the existing account; a new account uses 0, so its
                    // back-filled due dates equal the reference dates.
                    int creditDaysForPurc = existingAccount?.CreditDaysForPurc ?? 0;
                    foreach (var rec in billRecords)
                    {
                        if (!string.IsNullOrWhiteSpace(rec.tmpBrokerName))
                        {
                            // Brokers and reference groups named in the sheet are created when not
                            // found, before the account itself is saved.
                            BrokerMastDTO existingBroker = _brokerSvc.getBrokerByName(rec.tmpBrokerName);
                            if (existingBroker == null || string.IsNullOrWhiteSpace(existingBroker.Name))
                            {
                                string returnStatus = "";
                                var newBroker = new BrokerMastDTO
                                {
                                    Name = rec.tmpBrokerName,
                                    PrintName = rec.tmpBrokerName
                                };
                                _brokerSvc.createBroker(newBroker, ref returnStatus);
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(rec.RefGroup))
                        {
                            ShortMasterDTO existingGlSh = _shortSvc.getShortMasterByName(rec.RefGroup, MasterConstants.BILL_REFGRP_MAST);
                            if (existingGlSh == null || string.IsNullOrWhiteSpace(existingGlSh.Name))
                            {
                                string returnStatus = "";
                                var newGlSh = new ShortMasterDTO
                                {
                                    Name = rec.RefGroup,
                                    MasterType = MasterConstants.BILL_REFGRP_MAST
                                };
                                _shortSvc.createShortMaster(newGlSh, ref returnStatus);
                            }
                        }
                        // Debit rows use the sale credit days and credit rows the purchase credit
                        // days, so a debit dated 1 April with 30 sale days gets a due date of 1
                        // May.
                        if (rec.DueDate == DateTime.MinValue && rec.Date != DateTime.MinValue)
                        {
                            int days = rec.Value1 < 0 ? creditDaysForSale : creditDaysForPurc;
                            rec.DueDate = rec.Date.AddDays(days);
                        }
                    }

                    // A new account gets bill-by-bill balancing, the chosen parent group name and
                    // all its rows, and the opening balance only when UpdateTotalsAsOpeningBalance
                    // is set.
                    if (existingAccount == null || string.IsNullOrWhiteSpace(existingAccount.Name))
                    {
                        // ---- Create Account ----
                        var newAccount = new AccountDTO
                        {
                            MasterType = MasterConstants.ACC_MAST,
                            Name = accountName,
                            Alias = "",
                            PrintName = accountName,
                            ParentGroup = ParentGroup,
                            BillByBillBalancing = true,
                            BranchwiseBalReq = ImportBranchWise,
                            OPBal = UpdateTotalsAsOpeningBalance ? accOpBal : 0,                            
                            BillByBillDetail = billRecords
                        };

                        // Create the Branch-wise Op Bal from the total of all records
                        if (ImportBranchWise && !string.IsNullOrEmpty(Branch))
                        {
                            // The branch-wise balance is attached only when the branch code
                            // resolves; its total is the same signed sum as accOpBal.
                            int branchCode = _masterService.getMasterCodeByNameOrAlias(Branch, MasterConstants.BRANCH_MAST);
                            if (branchCode != 0)
                            {
                                double totalBranchOpBal = 0;
                                foreach (var rec in billRecords) totalBranchOpBal += rec.Value1;
                                newAccount.OpBalsBranchwise = new List<AccOpBalMultiCurrDTO>
                                {
                                    new AccOpBalMultiCurrDTO
                                    {
                                        // A non-negative total is marked C and a negative one D,
                                        // in line with debits being stored negative, so -700
                                        // becomes D.
                                        Name = CompSettings.CurSymbol,
                                        BranchName = Branch,
                                        tmpBranchCode = branchCode,
                                        BaseCurOpBal = totalBranchOpBal,
                                        DCType = totalBranchOpBal >= 0 ? "C" : "D"
                                    }
                                };
                            }
                        }

                        if (_accountService.createAccount(newAccount, ref statusMsg))
                        {
                            accCreated++;
                        }
                        else
                        {
                            // A failed create logs the status and moves on to the next account.
                            errLog.WriteLine("Account -" + statusMsg + "( Row for '" + accountName + "' Of Excel)");
                            continue;
                        }
                    }
                    else
                    {
                        // ---- Modify Existing Account ----
                        existingAccount.BillByBillBalancing = true;
                        // Existing accounts are switched to bill-by-bill balancing, and their
                        // branch-wise flag follows this import's setting.
                        existingAccount.BranchwiseBalReq = ImportBranchWise;

                        // Replace BillByBillDetail by (RefNo, BranchCode) instead of blind append,
                        // so re-running the import updates in place instead of duplicating.
                        var oldDetail = existingAccount.BillByBillDetail != null
                            ? new List<BillByBillDetDto>(existingAccount.BillByBillDetail)
                            : new List<BillByBillDetDto>();
                        foreach (var newRec in billRecords)
                        {
                            // A new bill replaces an existing one with the same reference number
                            // (ignoring case) and branch code, and is appended otherwise, so
                            // re-running the same sheet does not duplicate bills.
                            int existing = oldDetail.FindIndex(x =>
                                string.Equals(x.RefNo, newRec.RefNo, StringComparison.OrdinalIgnoreCase) &&
                                x.tmpBranchCode == newRec.tmpBranchCode);
                            if (existing >= 0) oldDetail[existing] = newRec;
                            else oldDetail.Add(newRec);
                        }
                        existingAccount.BillByBillDetail = oldDetail;

                        // When totals are updated, the opening balance becomes the signed sum of
                        // the whole merged list, older bills included, so an old 200 plus a new
                        // -700 gives -500.
                        if (UpdateTotalsAsOpeningBalance)
                        {
                            // Replace rather than accumulate so re-runs don't double-count.
                            if (oldDetail.Count > 0) existingAccount.OPBal = 0;
                            foreach (var rec in oldDetail) existingAccount.OPBal += rec.Value1;
                        }

                        // Always update Branch-wise Op Bal from all records if branch import is enabled
                        if (ImportBranchWise && !string.IsNullOrEmpty(Branch))
                        {
                            // Branch totals are rebuilt from the merged list by branch code,
                            // skipping code 0; existing branch balances are replaced only when at
                            // least one bill has a code.
                            var branchTotals = new Dictionary<int, double>();
                            foreach (var rec in oldDetail)
                            {
                                if (rec.tmpBranchCode != 0)
                                {
                                    if (branchTotals.ContainsKey(rec.tmpBranchCode))
                                        branchTotals[rec.tmpBranchCode] += rec.Value1;
                                    else
                                        branchTotals[rec.tmpBranchCode] = rec.Value1;
                                }
                            }
                            if (branchTotals.Count > 0)
                            {
                                existingAccount.OpBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
                                foreach (var branchTotal in branchTotals)
                                {
                                    string branchName = "";
                                    // A failed name lookup leaves BranchName empty but keeps the
                                    // code and the total.
                                    try { branchName = _masterService.MasterCode2Name(branchTotal.Key); } catch { }
                                    existingAccount.OpBalsBranchwise.Add(new AccOpBalMultiCurrDTO
                                    {
                                        Name = CompSettings.CurSymbol,
                                        BranchName = branchName,
                                        tmpBranchCode = branchTotal.Key,
                                        BaseCurOpBal = branchTotal.Value,
                                        DCType = branchTotal.Value >= 0 ? "C" : "D"
                                    });
                                }
                            }
                        }

                        // The account is saved under its current name; a failed save is logged and
                        // counts toward neither total.
                        if (_accountService.modifyAccount(existingAccount.Name, existingAccount, ref statusMsg))
                        {
                            accUpdated++;
                        }
                        else
                        {
                            errLog.WriteLine("Account -" + statusMsg + "( Row for '" + accountName + "' Of Excel)");
                        }
                    }
                    }

                // End is called after all accounts and before the summary, so the log file is
                // complete when it is offered.
                bool hasErrors = errLog.End(false);

                try
                {
                    string paramValue = $"Bill References - Processed:{accCreated + accUpdated} " +
                        $"Created:{accCreated} Updated:{accUpdated}";
                    // Records the processed, created and updated counts in the user import log;
                    // any failure here is ignored.
                    BusyObj.os.SaveDataImportExportUserLog("M02-05-10-02", "", 3, paramValue);
                }
                catch { }

                // Final summary message
                if (_wasAborted)
                {
                    // After an abort the summary only reports termination, although accounts from
                    // rows read before the abort have still been saved.
                    PopupService.Instance.ShowSuccess("Data Import", "Data Import Terminated");
                }
                else
                {
                    PopupService.Instance.ShowSuccess("Data Import!!",
                        "Import completed.\n" +
                        $"New accounts: {accCreated}\n" +
                        $"Updated accounts: {accUpdated}");
                }

                // The error file is offered only when errors were written and the file exists, and
                // it is opened through Process.Start with any failure ignored.
                if (hasErrors && !string.IsNullOrEmpty(errLog.FilePath) && File.Exists(errLog.FilePath))
                {
                    if (PopupService.Instance.AskYesNo("Some Errors Have Been Encountered During Import Process. Would You Like to View the Error File ?",
                        "Show Errors !"))
                    {
                        try { Process.Start(errLog.FilePath); } catch { }
                    }
                }
            }    
        }

        public void abortImport()
        {
            // Has an effect only during a run; clearing IsProcessing stops the row loop at its
            // next check and re-enables the Import command.
            if (!IsProcessing) return;
            if (PopupService.Instance.AskYesNo("Do you want to abort the operation",
                    "Abort confirmation !"))
            {
                IsProcessing = false;
                _wasAborted = true;
            }
        }

        public void quitRec()
        {
            // During a run, leaving asks to abort instead of navigating, so another back press is
            // needed after the run stops.
            if (IsProcessing)
            {
                abortImport();
                return;
            }
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }
        #endregion

        #region Picked Fields
        // Returns null on success, or an error message string (the caller shows it).
        public string TryAddPickedField(string fieldName, string excelField)
        {
            // Both values are trimmed, and a field or column already mapped, compared ignoring
            // case, is refused; with AMOUNT on B, adding REF_NO on b returns the column message
            // naming AMOUNT.
            fieldName = fieldName?.Trim();
            excelField = excelField?.Trim();
            if (string.IsNullOrEmpty(fieldName) || string.IsNullOrEmpty(excelField))
            {
                return "Please select both Bill References Field and Excel Field.";
            }
            // The limit is checked before duplicates, so an eleventh mapping is refused even when
            // it would also be a duplicate.
            if (PickedFields.Count >= MaxPickedFields)
            {
                return string.Format("Maximum {0} fields can be picked.", MaxPickedFields);
            }
            foreach (var item in PickedFields)
            {
                if (string.Equals(item.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return "'" + fieldName + "' is already mapped.";
                }
                if (string.Equals(item.Col, excelField, StringComparison.OrdinalIgnoreCase))
                {
                    return "Column '" + excelField + "' is already mapped to '" + item.PickedField + "'.";
                }
            }
            PickedFields.Add(new PickedFieldItem { PickedField = fieldName, Col = excelField });
            return null;
        }

        public string TryRemovePickedField(int rowIndex)
        {
            if (PickedFields.Count == 0) return "No fields to remove.";
            // A negative index removes the last mapping, so -1 with three rows removes the row at
            // index 2.
            if (rowIndex < 0) rowIndex = PickedFields.Count - 1;
            if (rowIndex >= PickedFields.Count) return "Invalid row.";
            PickedFields.RemoveAt(rowIndex);
            return null;
        }

        private int GetColumnIndexForField(string fieldName)
        {
            // The first mapping with the name wins; TryAddPickedField keeps names unique, while
            // mappings restored by loadConfigFromDb are added without that check.
            foreach (var pick in PickedFields)
            {
                if (string.Equals(pick.PickedField, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return ExcelColumnToIndex(pick.Col);
                }
            }
            return 0; // not mapped
        }

        // Converts an Excel column label (A, B, ..., Z, AA, AB, ...) to the 1-based
        // positional index used by GetCell. Returns 0 if the input is unrecognisable
        // so callers can treat it as "not mapped".
        private static int ExcelColumnToIndex(string col)
        {
            if (string.IsNullOrWhiteSpace(col)) return 0;
            col = col.Trim().ToUpperInvariant();
            int idx = 0;
            foreach (char c in col)
            {
                if (c < 'A' || c > 'Z') return 0;
                // Base 26 with A as 1: "C" gives 3, "AA" gives 1*26+1 = 27, "AB" gives 28, and any
                // non-letter such as a digit returns 0.
                idx = idx * 26 + (c - 'A' + 1);
            }
            return idx;
        }
        #endregion

        private static DateTime ParseDateOrDefault(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return DateTime.MinValue;
            text = text.Trim();
            // Day-first patterns come before month-first ones, so an ambiguous "03/04/2024" is
            // read as 3 April, while "25/12/2024" fits only day-first; two-digit years are
            // accepted only in day-first forms.
            string[] formats = new[]
            {
                "dd-MM-yyyy","dd/MM/yyyy","d-M-yyyy","d/M/yyyy","dd-MM-yy","dd/MM/yy",
                "MM-dd-yyyy","MM/dd/yyyy","M-d-yyyy","M/d/yyyy"
            };
            DateTime dt;
            // InvariantCulture fixes the separators to the pattern text; a value that matches no
            // pattern returns MinValue, which callers treat as no date.
            if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out dt))
                return dt;
            return DateTime.MinValue;
        }

    }
}
