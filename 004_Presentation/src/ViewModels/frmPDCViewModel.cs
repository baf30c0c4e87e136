/*
 * Drives a screen for regularizing post-dated cheques (PDCs). It loads PDC rows from a screen
 * report described by one shared RepOptionsDTO (_repOpt) and shows them as selectable
 * PdcItemViewModel rows with issued and received totals. It then sends the chosen vouchers to a
 * late-bound update call. The constructor sets up the menu, commands, defaults, report options and
 * stored checkbox states in that order, but loads no rows; rows appear only when the public
 * loadData is called, directly or through applyFilter or applyDateFilter. Row selection changes
 * feed updateBankNameSelectorVisibility, whose result executeSave checks before saving. The
 * checkbox flags are kept as "Y"/"N" strings and turned into bools only at save time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports;
using Controller.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class frmPDCViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Used only to read the account list from which the bank name choices are built.
        /// </summary>
        private readonly AccountService _accountService = new AccountService();

        /// <summary>
        /// True only while the constructor runs; the IDataErrorInfo indexer checks it first.
        /// </summary>
        private bool _suppressValidation = false;
        /// <summary>
        /// The one set of report options for this screen. loadData reads it,
        /// buildFilterRepOptionsVM copies it for the filter popup, and applyFilter and
        /// applyDateFilter write the user's choices back into it.
        /// </summary>
        private RepOptionsDTO _repOpt;
        private string _bankAccountName;
        private DateTime _filterFromDate;
        private DateTime _filterToDate;
        private string _pdcAmountText;
        private string _savePdcDateInNarration;
        private string _saveChqRcvdDateInNarration;
        private string _retainVoucherDate;
        private PdcItemViewModel _selectedPdcItem;
        private bool _isAllSelected;
        /// <summary>
        /// Y/N flag as a string; starts as "N", so assigning "N" again in initializeDefaults is not
        /// a change.
        /// </summary>
        private string _useSelectBankName = "N";
        /// <summary>
        /// Starts true to match the initial Bool1 = false (all banks); loadData resets it on every
        /// load.
        /// </summary>
        private bool _showBankNameColumn = true;
        private bool _showInstrumentColumns = false;
        private string _selectedBankName;
        private bool _showBankNameSelector = false;
        private bool _showSelectBankNameToggle = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by requestFocus with a field name, so the View can move keyboard focus.
        /// </summary>
        public event Action<string> FocusRequested;
        /// <summary>
        /// Raised by executeFilter; the View is expected to open the filter popup in response.
        /// </summary>
        public event Action FilterRequested;

        // INotifyPropertyChanged helper methods
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns true only when the value really changed, and then raises PropertyChanged under
        /// the caller's name. Setters use the return value to chain follow-up work, such as
        /// notifying ShowBankAccount or recomputing selector visibility, only on a real change.
        /// </summary>
        private bool setProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
                return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        // ---- IDataErrorInfo (Validation) ----

        /// <summary>
        /// Error summary - returns null (no object-level errors)
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Column-level validation
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Both branches return null, so no column reports a validation error.
                if (_suppressValidation) return null;
                return null;
            }
        }

        // Master popup properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string BankAccountName
        {
            get => _bankAccountName;
            // ShowBankAccount has no setter and is computed from the same field, so its change is
            // raised here by hand.
            set { if (setProperty(ref _bankAccountName, value)) onPropertyChanged(nameof(ShowBankAccount)); }
        }

        /// <summary>
        /// True for any non-empty name, including one made only of spaces.
        /// </summary>
        public bool ShowBankAccount => !string.IsNullOrEmpty(_bankAccountName);

        // Filter properties
        public DateTime FilterFromDate
        {
            get => _filterFromDate;
            set => setProperty(ref _filterFromDate, value);
        }

        public DateTime FilterToDate
        {
            get => _filterToDate;
            set => setProperty(ref _filterToDate, value);
        }

        // PDC Amount text
        public string PdcAmountText
        {
            get => _pdcAmountText;
            set => setProperty(ref _pdcAmountText, value);
        }

        // Save PDC Date in Narration
        public string SavePdcDateInNarration
        {
            get => _savePdcDateInNarration;
            set => setProperty(ref _savePdcDateInNarration, value);
        }

        // Save Chq Rcvd Date in Narration
        public string SaveChqRcvdDateInNarration
        {
            get => _saveChqRcvdDateInNarration;
            set => setProperty(ref _saveChqRcvdDateInNarration, value);
        }

        // Retain Voucher Date
        public string RetainVoucherDate
        {
            get => _retainVoucherDate;
            set => setProperty(ref _retainVoucherDate, value);
        }

        // Use Select Bank Name
        public string UseSelectBankName
        {
            get => _useSelectBankName;
            set 
            { 
                // Visibility is recomputed only on a real change; assigning the same Y/N value
                // again does nothing.
                if (setProperty(ref _useSelectBankName, value)) 
                { 
                    updateBankNameSelectorVisibility(); 
                } 
            }
        }

        // PDC items collection
        public ObservableCollection<PdcItemViewModel> PdcList { get; set; }

        // Selected PDC item
        public PdcItemViewModel SelectedPdcItem
        {
            get => _selectedPdcItem;
            set => setProperty(ref _selectedPdcItem, value);
        }

        // Select All checkbox
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                // Pushes the new header checkbox value into every row. A row changed on its own
                // does not update this property back.
                if (setProperty(ref _isAllSelected, value))
                {
                    foreach (var item in PdcList)
                    {
                        item.IsSelected = value;
                    }
                }
            }
        }

        // Column visibility - Bank Name column visible when rptOpt.Bool1 = false
        public bool ShowBankNameColumn
        {
            get => _showBankNameColumn;
            set => setProperty(ref _showBankNameColumn, value);
        }

        // Show Instrument Type/No columns
        public bool ShowInstrumentColumns
        {
            get => _showInstrumentColumns;
            set => setProperty(ref _showInstrumentColumns, value);
        }

        // Available bank names from account master
        public ObservableCollection<string> BankNameList { get; set; }

        // Selected bank name for regularization
        public string SelectedBankName
        {
            get => _selectedBankName;
            // Unlike the setProperty-backed setters, this one raises PropertyChanged on every
            // assignment, even when the value is unchanged.
            set { _selectedBankName = value; onPropertyChanged(nameof(SelectedBankName)); }
        }

        // Visibility of bank name selector - visible when UseSelectBankName = "Y"
        public bool ShowBankNameSelector
        {
            get => _showBankNameSelector;
            set => setProperty(ref _showBankNameSelector, value);
        }

        // Visibility of the Use Select Bank Name toggle control
        public bool ShowSelectBankNameToggle
        {
            get => _showSelectBankNameToggle;
            set => setProperty(ref _showSelectBankNameToggle, value);
        }

        // Commands
        public ICommand SelectAllCommand { get; private set; }
        public ICommand DeselectAllCommand { get; private set; }
        public ICommand RegularizeCommand { get; private set; }
        public ICommand QuitCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand OpenVoucherCommand { get; private set; }
        public ICommand FilterCommand { get; private set; }

        /// <summary>
        /// Order matters. PdcList must exist before anything reads it, and loadCheckboxStates runs
        /// after initializeDefaults so the stored flag values replace the "N" defaults.
        /// </summary>
        public frmPDCViewModel()
        {
            _suppressValidation = true;
            PdcList = new ObservableCollection<PdcItemViewModel>();
            initializeTopMenu();
            initializeCommands();
            initializeDefaults();
            initializeRepOpt();
            // If reading the stored states throws, the "N" defaults from initializeDefaults stay
            // in place.
            loadCheckboxStates();
            _suppressValidation = false;
        }

        private void initializeTopMenu()
        {
            // A single menu entry whose back arrow runs executeBack.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "PDC Regularization",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(executeBack)
                }
            };
        }

        private void initializeCommands()
        {
            SelectAllCommand = new Commands.RelayCommand(executeSelectAll);
            DeselectAllCommand = new Commands.RelayCommand(executeDeselectAll);
            RegularizeCommand = new Commands.RelayCommand(executeRegularize);
            QuitCommand = new Commands.RelayCommand(executeQuit);
            SaveCommand = new Commands.RelayCommand(executeSave);
            OpenVoucherCommand = new Commands.RelayCommand(executeOpenVoucher);
            FilterCommand = new Commands.RelayCommand(executeFilter);
        }

        private void initializeDefaults()
        {
            BankAccountName = string.Empty;
            // Placeholder text until loadData rebuilds it through updatePdcAmountText using the
            // company's decimal places.
            PdcAmountText = "PDC Amount - 0.00 Issued ; 0.00 Received";
            SavePdcDateInNarration = "N";
            SaveChqRcvdDateInNarration = "N";
            RetainVoucherDate = "N";
            // _useSelectBankName already holds "N", so setProperty returns false here and
            // visibility is not recomputed.
            UseSelectBankName = "N";
            SelectedBankName = string.Empty;
            
            // Use global setting for instrument columns visibility
            ShowInstrumentColumns = CompSettings.MaintainBankInstrumentDet;
            
            // The bank list is built once at construction; later filter reloads do not refresh it.
            initializeBankNameList();
        }

        /// <summary>
        /// Initialize RepOptionsDTO (_repOpt) with the defaults for the PDC report.
        /// </summary>
        private void initializeRepOpt()
        {
            // Bool1 and CustomAction1Value move together. They start as false and 2 (All Banks),
            // and applyFilter later sets Bool1 true exactly when CustomAction1Value is 1 (One
            // Bank).
            _repOpt = new RepOptionsDTO();
            _repOpt.ProjectName = "BMBR1";
            _repOpt.CsrName = "CSR_PDCDet";
            _repOpt.RepID = 65;    // PDC Report
            _repOpt.Bool1 = false; // All banks
            _repOpt.CustomAction1Value = 2; // PDC details to be shown for "All Banks"

            _repOpt.StartDate = CompSettings.BegDate;
            // EndDate is the last voucher date. AnyEndDate is the last PDC voucher date, and when
            // that lookup returns null it falls back to BegDate, which makes the PDC range start
            // and end on the same day.
            _repOpt.EndDate = CommonFnc.getLastVchDate();
            _repOpt.AnyStartDate = CompSettings.BegDate;
            _repOpt.AnyEndDate = OtherServices.getLastPDCVchDate() ?? CompSettings.BegDate;
            _repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;   // PDC Bank A/c Master Type
            _repOpt.tmpRecType1 = 108;

            _repOpt.BypassMasterControlReporting = true;
            // Same global setting as ShowInstrumentColumns; loadData uses it to pick which field
            // layout to read for each row.
            _repOpt.PrintInstDet = CompSettings.MaintainBankInstrumentDet;
            _repOpt.ShowOnLV = true;
            _repOpt.lvwAllowSorting = true;
            _repOpt.UsedForScrRepOnly = true;
            _repOpt.BlockItemMastInReportForCustomColumn = true;
            _repOpt.BlockInvVchInReportForCustomColumn = true;

            // Initialize filter dates from rep options
            FilterFromDate = _repOpt.AnyStartDate;
            // The filter date properties only mirror the report range for display; loadData reads
            // the range from _repOpt itself.
            FilterToDate = _repOpt.AnyEndDate;
        }

        // Initialize bank name list from account master
        private void initializeBankNameList()
        {
            // Keeps accounts with a non-blank name that ifCashBank reports as cash or bank, trims
            // the names, drops case-only duplicates and sorts the rest. For example, "Main Bank "
            // and "main bank" become one entry, "Main Bank", because Distinct keeps the first
            // spelling it meets.
            var banks = safeGetAccounts()
                .Where(a => a != null && !string.IsNullOrWhiteSpace(a.Name))
                .Where(a => MasterHelper.ifCashBank(a.Code) == true)
                .Select(a => a.Name.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(x => x)
                .ToList();

            BankNameList = new ObservableCollection<string>(banks);
        }

        /// <summary>
        /// A null result or any exception yields an empty list, so construction goes on with no
        /// bank choices instead of failing.
        /// </summary>
        private List<AccountDTO> safeGetAccounts()
        {
            try
            {
                return _accountService.getAccountList() ?? new List<AccountDTO>();
            }
            catch
            {
                return new List<AccountDTO>();
            }
        }

        // Update visibility of the bank name selector and the toggle control
        private void updateBankNameSelectorVisibility()
        {
            // Show the toggle only when at least one selected item is a Receipt
            ShowSelectBankNameToggle = PdcList.Any(x => x.IsSelected && string.Equals(x.Type, "Rcpt", StringComparison.OrdinalIgnoreCase));

            // When the toggle is set to "Y" show the selector; otherwise hide it.
            ShowBankNameSelector = (UseSelectBankName == "Y");
        }

        // Handle per-item property changes to react to selection/receipt changes
        private void pdcItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other row property are ignored.
            if (e.PropertyName == nameof(PdcItemViewModel.IsSelected))
            {
                updateBankNameSelectorVisibility();
            }
        }

        /// <summary>
        /// Load PDC data from the screen report using the current report options.
        /// </summary>
        public void loadData()
        {
            // Rows and totals are reset before each load, so a failed load leaves no rows from the
            // previous load.
            PdcList.Clear();
            double amtIssued = 0;
            double amtReceipt = 0;

            try
            {
                // Get PDC data from the screen report
                ReportsService repSrv = new ReportsService();
                // The recordset is late-bound (dynamic), so MoveLast, RecordCount, EOF and Fields
                // are all resolved at run time.
                dynamic rs = repSrv.getRecordsetFromBusyScreenReport(_repOpt);

                // Move to last to get record count
                if (rs != null)
                {
                    // Moving to the end and back is done so RecordCount covers every row. Failures
                    // are swallowed so an empty recordset does not stop the load here.
                    try { rs.MoveLast(); } catch { }
                    try { rs.MoveFirst(); } catch { }
                }

                // A null recordset counts as zero rows.
                int recordCount = (rs != null) ? (int)rs.RecordCount : 0;

                // Show or hide Bank Name column based on rptOpt.Bool1
                // If Bool1=true, hide Bank Name column (PDC of single bank selected)
                // If Bool1=false, show Bank Name column (Multiple banks)
                bool showBankName = !_repOpt.Bool1;
                // Bool1 true means one bank was chosen in the filter, so the Bank Name column is
                // hidden; false shows it.
                ShowBankNameColumn = showBankName;

                // Show or hide Instrument Type/No columns based on user settings
                bool printInstDet = _repOpt.PrintInstDet;

                // This early return still shows zero totals, and it skips the final
                // updatePdcAmountText call below.
                if (recordCount == 0)
                {
                    updatePdcAmountText(0, 0);
                    return;
                }

                // Generate the PDC report
                var dbClass = new Controller.Reports.ReportClass.CSR_PDCDet();
                // The report has to be initialized and generated before the loop, because
                // getSRRepData below reads each row through it.
                dbClass.init(_repOpt);
                dbClass.generateReport();

                // Reset rs to first record after generateReport
                rs.MoveFirst();

                // EOF is cast because it comes from the dynamic recordset.
                while (!(bool)rs.EOF)
                {
                    // Get report row data for the current record
                    dynamic srData = dbClass.getSRRepData(rs);
                    dynamic fields = srData.RepFields;

                    // Parse PDC date from the first field
                    DateTime? pdcDate = null;
                    // Field layout per row: 0 date, 1 type, 2 voucher number, 3 account, 4 issued,
                    // 5 received, then instrument or narration fields. Each read checks Count, so
                    // a short row yields "" or 0 instead of throwing.
                    string dateStr = fields.Count > 0 ? Convert.ToString(fields[0]) : "";
                    // A blank or unparsable date leaves PdcDate null. TryParse reads the date
                    // using the current culture.
                    if (!string.IsNullOrEmpty(dateStr) &&
                        DateTime.TryParse(dateStr, out DateTime parsedDate))
                    {
                        pdcDate = parsedDate;
                    }

                    // PDC Amount Issued and Receipt
                    double amtIss = fields.Count > 4 ? text2Dbl(Convert.ToString(fields[4])) : 0;
                    double amtRcv = fields.Count > 5 ? text2Dbl(Convert.ToString(fields[5])) : 0;

                    amtIssued += amtIss;
                    amtReceipt += amtRcv;

                    // Bank name is read from the recordset when the Bank Name column is shown
                    string bankName = "";
                    if (showBankName)
                    {
                        try
                        {
                            // The bank name comes from the raw recordset column C10, not from the
                            // report fields. A missing column, null or DBNull leaves the name
                            // empty.
                            dynamic bankNameObj = rs.Fields["C10"].Value;
                            if (bankNameObj != null && !Convert.IsDBNull(bankNameObj))
                            {
                                bankName = Convert.ToString(bankNameObj);
                            }
                        }
                        catch { }
                    }

                    // VchCode comes from the row's OnEnterInfo; rows with a VchCode of 0 or less
                    // are later left out of saving and opening.
                    var item = new PdcItemViewModel
                    {
                        IsSelected = false,
                        BankName = bankName,
                        PdcDate = pdcDate,
                        Type = fields.Count > 1 ? Convert.ToString(fields[1]) : "",
                        VchNo = fields.Count > 2 ? Convert.ToString(fields[2]) : "",
                        Account = fields.Count > 3 ? Convert.ToString(fields[3]) : "",
                        PdcIssued = amtIss,
                        PdcReceipt = amtRcv,
                        VchCode = srData.OnEnterInfo.VchCode
                    };

                    // Instrument details
                    if (printInstDet)
                    {
                        // With instrument details, fields 6 to 9 are instrument type, instrument
                        // number and the two narrations. Without them the layout shifts down by
                        // one: 6 is the short narration and 7 to 8 are the narrations.
                        item.InstType = fields.Count > 6 ? Convert.ToString(fields[6]) : "";
                        item.InstNo = fields.Count > 7 ? Convert.ToString(fields[7]) : "";
                        item.Narration1 = fields.Count > 8 ? Convert.ToString(fields[8]) : "";
                        item.Narration2 = fields.Count > 9 ? Convert.ToString(fields[9]) : "";
                    }
                    else
                    {
                        item.ShortNarration = fields.Count > 6 ? Convert.ToString(fields[6]) : "";
                        item.Narration1 = fields.Count > 7 ? Convert.ToString(fields[7]) : "";
                        item.Narration2 = fields.Count > 8 ? Convert.ToString(fields[8]) : "";
                    }

                    // Subscribe to per-item PropertyChanged to react to selection/receipt changes
                    item.PropertyChanged += pdcItem_PropertyChanged;

                    // Each row is subscribed before it is added, so its selection changes can
                    // update the receipt toggle.
                    PdcList.Add(item);
                    rs.MoveNext();
                }
            }
            catch (Exception ex)
            {
                // Rows added before the failure stay in the list, and the totals gathered so far
                // are still shown by the next line.
                Presentation.Services.PopupService.Instance.ShowError("Error", "PDC Load Error: " + ex.Message);
            }

            // Runs after a full load or after an error, but not after the zero-row early return.
            updatePdcAmountText(amtIssued, amtReceipt);
        }

        private void updatePdcAmountText(double amtIssued, double amtReceipt)
        {
            // The format is built from the company's decimal places. For example, CurDecimal 2
            // gives "N2", so 1234.5 issued and 0 received show as "PDC Amount - 1,234.50 Issued ;
            // 0.00 Received", with separators taken from the current culture.
            int decPlaces = CompSettings.CurDecimal;
            string fmt = "N" + decPlaces.ToString();
            PdcAmountText = "PDC Amount - " + amtIssued.ToString(fmt) + " Issued ; " + amtReceipt.ToString(fmt) + " Received";
        }

        /// <summary>
        /// Parses with the current culture. Null, empty or unparsable text gives 0.0 rather than an
        /// error.
        /// </summary>
        private double text2Dbl(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0.0;

            if (double.TryParse(text, out double result))
                return result;

            return 0.0;
        }

        // Command Handlers
        private void executeSelectAll(object parameter)
        {
            // Each row is set directly, and then the header flag is set. When the header flag
            // changes, its setter loops over the rows again.
            foreach (var item in PdcList)
            {
                item.IsSelected = true;
            }
            IsAllSelected = true;
            // Called explicitly so the toggle reflects the new selection even when the header flag
            // did not change.
            updateBankNameSelectorVisibility();
        }

        private void executeDeselectAll(object parameter)
        {
            foreach (var item in PdcList)
            {
                item.IsSelected = false;
            }
            IsAllSelected = false;
            updateBankNameSelectorVisibility();
        }

        private void executeRegularize(object parameter)
        {
            // Regularize and Save run the same code path.
            executeSave(parameter);
        }

        private void executeQuit(object parameter)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        private void executeSave(object parameter)
        {
            // Checks run in this order: a bank name is required when the flag is Y, that bank must
            // not be blocked for receipts, at least one selected row must have a positive VchCode,
            // and the user must confirm when no receipt row is selected.
            bool useSelectBankName = (UseSelectBankName == "Y");

            // Validate: required when useSelectBankName == "Y"
            if (useSelectBankName && string.IsNullOrWhiteSpace(SelectedBankName))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("PDC Regularization", "Please Select Bank Name.");
                return;
            }

            // Validate selected bank (if applicable)
            if (useSelectBankName && !string.IsNullOrWhiteSpace(SelectedBankName))
            {
                // A return of 0 means no account has this name; the block check is then skipped
                // and saving goes on.
                int bankCode = MasterHelper.MasterName2CodeIfExist(SelectedBankName, (int)BusyEnums.enumUniMaster.Account);
                if (bankCode != 0)
                {
                    AccountDTO acc = MasterHelper.getAccountDTO(bankCode);
                    if (acc != null
                        && acc.MasterBlocked
                        && !string.IsNullOrEmpty(acc.BlockedVchType))
                    {
                        // The block is found by searching BlockedVchType for the Receipt voucher
                        // type number as text.
                        if (acc.BlockedVchType.Contains(((int)BusyEnums.enumVchType.Receipt).ToString()))
                        {
                            Presentation.Services.PopupService.Instance.ShowWarning("PDC Regularization", "Bank is blocked for Receipt vouchers.");
                            return;
                        }
                    }
                }
            }

            // Validate selected items
            var selectedItems = PdcList.Where(x => x.IsSelected && x.VchCode > 0).ToList();
            if (selectedItems.Count == 0 )
            {
                Presentation.Services.PopupService.Instance.ShowWarning("PDC Regularization", "No items selected for regularization.");
                return;
            }
            // The toggle is hidden only when no selected row is a receipt, so the user must
            // confirm before the chosen bank name is sent anyway; answering No stops the save.
            if (useSelectBankName && ShowSelectBankNameToggle == false)
            {
                if(!Presentation.Services.PopupService.Instance.AskYesNo("No Receipt Voucher Selected, continue?", "PDC Regularization"))
                {
                   return;
                }
            }

            // Save PDC details per voucher
            bool savePdcDateInNarration = SavePdcDateInNarration == "Y";
            bool saveChqRcvdDateInNarration = SaveChqRcvdDateInNarration == "Y";
            bool retainVchDate = RetainVoucherDate == "Y";

            try
            {
                // Two VB Collections filled in step, so the same position holds a voucher code and
                // its record type. Only the type from the lookup is kept; the number and date are
                // discarded.
                var collVchCode = new Microsoft.VisualBasic.Collection();
                var collVchType = new Microsoft.VisualBasic.Collection();

                for (int i = 0; i < selectedItems.Count; i++)
                {
                    PdcItemViewModel item = selectedItems[i];

                    int recType = 0;
                    string vchNo = "";
                    DateTime vchDate = DateTime.MinValue;
                    VchHelper.getVchTypeNoDateFromVchCode(item.VchCode, ref recType, ref vchNo, ref vchDate);

                    collVchCode.Add(item.VchCode);
                    collVchType.Add(recType);
                }

                // Save PDC date retention settings first
                saveRetainPDCDateForVch(savePdcDateInNarration, saveChqRcvdDateInNarration, retainVchDate);

                // Update PDC details; the third argument (ByRef) returns an error message
                // Note: BusyObj signature expects retainVchDate; we pass current checkbox state '!RetainVoucherDate'
                string useSelectBankNameText = useSelectBankName? (SelectedBankName ?? ""): "";
                var methodArgs = new object[] { collVchCode, collVchType, "", (object)useSelectBankNameText, savePdcDateInNarration, saveChqRcvdDateInNarration, !retainVchDate };
                // Seven modifier slots match the seven arguments. Marking index 2 as by-reference
                // lets the late-bound call write its message back into methodArgs[2].
                var param = new System.Reflection.ParameterModifier(7);
                param[2] = true; // mark the 3rd parameter (index 2) as ByRef
                // The method is found by name at run time on the object held in BusyObj.fi1.
                object obj = Controller.BusyObjects.BusyObj.fi1;
                obj.GetType().InvokeMember("UpdatePDCDetailsForSyteRia", System.Reflection.BindingFlags.InvokeMethod, null, obj, methodArgs, new[] { param }, null, null);
                string invokeResult = Convert.ToString(methodArgs[2]);
                // A non-empty message means the update failed. An error is shown and the screen
                // stays open.
                if (!string.IsNullOrEmpty(invokeResult))
                {
                    Presentation.Services.PopupService.Instance.ShowError("Could Not Save!", invokeResult);
                    return;
                }

                // The screen navigates back only after the user closes the success popup.
                Presentation.Services.PopupService.Instance.ShowSuccess("Regularization Done!!", "Vouchers regularized successfully.", () =>
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                });
            }
            catch (Exception ex)
            {
                // The checkbox flags may already be stored even when this error appears.
                Presentation.Services.PopupService.Instance.ShowError("Error", "Save Error: " + ex.Message);
            }
        }

        private void executeOpenVoucher(object parameter)
        {
            var selectedItem = SelectedPdcItem;
            // Nothing happens when no row is focused or the row has no valid voucher code.
            if (selectedItem == null || selectedItem.VchCode <= 0)
                return;

            modifyVoucherByCode(selectedItem.VchCode);
        }

        /// <summary>
        /// Open the voucher with the given code in Create Vch.
        /// </summary>
        private void modifyVoucherByCode(long vchCode)
        {
            int recType = 0;
            string vchNo = "";
            DateTime vchDate = DateTime.MinValue;
            VchHelper.getVchTypeNoDateFromVchCode(vchCode, ref recType, ref vchNo, ref vchDate);

            // A record type of 0 means the lookup found no voucher, so nothing is opened.
            if (recType == 0)
                return;

            // Journal and Receipt vouchers open the single-entry page only when the company is not
            // in double-entry mode. DoubleEntry vouchers and every other type open the
            // double-entry page.
            if (recType == (int)BusyEnums.enumVchType.DoubleEntry)
            {
                var page = new Presentation.Views.CreateAccVchDoubleEntry((short)recType, 2, vchCode);
                Presentation.Services.NavigationService.Instance.NavigateTo(page);
            }
            else if (recType == (int)BusyEnums.enumVchType.Journal || recType == (int)BusyEnums.enumVchType.Receipt)
            {
                if (!CompSettings.DoubleEntry)
                {
                    var page = new Presentation.Views.CreateAccVchSingleEntry((short)recType, 2, vchCode);
                    Presentation.Services.NavigationService.Instance.NavigateTo(page);
                }
                else
                {
                    var page = new Presentation.Views.CreateAccVchDoubleEntry((short)recType, 2, vchCode);
                    Presentation.Services.NavigationService.Instance.NavigateTo(page);
                }
            }
            else
            {
                var page = new Presentation.Views.CreateAccVchDoubleEntry((short)recType, 2, vchCode);
                Presentation.Services.NavigationService.Instance.NavigateTo(page);
            }
        }

        private void executeBack(object parameter)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Fire the FilterRequested event so the View can open the filter window.
        /// </summary>
        private void executeFilter(object parameter)
        {
            FilterRequested?.Invoke();
        }

        /// <summary>
        /// Build RepOptionsViewModel configured for the PDC report filter popup.
        /// </summary>
        public Presentation.ViewModels.Reports.RepOptionsViewModel buildFilterRepOptionsVM()
        {
            // Only these four filter kinds are offered in the popup.
            var avlbFilters = new List<int>
            {
                (int)BusyEnums.enumAllowedRepFilters.AnyDateFilter,
                (int)BusyEnums.enumAllowedRepFilters.CustomAction1,
                (int)BusyEnums.enumAllowedRepFilters.Master1,
                (int)BusyEnums.enumAllowedRepFilters.Master2
            };

            // A fresh copy is built so edits in the popup do not touch _repOpt. Only the fields
            // that applyFilter reads are copied back later.
            var rptOptToPass = new RepOptionsDTO();
            rptOptToPass.ProjectName = _repOpt.ProjectName;
            rptOptToPass.CsrName = _repOpt.CsrName;
            rptOptToPass.RepID = _repOpt.RepID;
            rptOptToPass.Bool1 = _repOpt.Bool1;
            rptOptToPass.CustomAction1Value = _repOpt.CustomAction1Value;
            rptOptToPass.AnyStartDate = _repOpt.AnyStartDate;
            rptOptToPass.AnyEndDate = _repOpt.AnyEndDate;
            rptOptToPass.StartDate = _repOpt.StartDate;
            rptOptToPass.EndDate = _repOpt.EndDate;
            rptOptToPass.tmpMasterType1 = _repOpt.tmpMasterType1;
            rptOptToPass.tmpRecType1 = _repOpt.tmpRecType1;
            rptOptToPass.tmpMasterCode1 = _repOpt.tmpMasterCode1;
            rptOptToPass.MasterName1 = _repOpt.MasterName1;
            rptOptToPass.BypassMasterControlReporting = _repOpt.BypassMasterControlReporting;
            rptOptToPass.PrintInstDet = _repOpt.PrintInstDet;
            rptOptToPass.ShowOnLV = _repOpt.ShowOnLV;
            rptOptToPass.lvwAllowSorting = _repOpt.lvwAllowSorting;
            rptOptToPass.UsedForScrRepOnly = _repOpt.UsedForScrRepOnly;
            rptOptToPass.BlockItemMastInReportForCustomColumn = _repOpt.BlockItemMastInReportForCustomColumn;
            rptOptToPass.BlockInvVchInReportForCustomColumn = _repOpt.BlockInvVchInReportForCustomColumn;

            // Value 1 pairs with "One Bank" and 2 with "All Banks"; applyFilter relies on 1
            // meaning one bank.
            rptOptToPass.StrCustomAction1 = "PDC Details to be shown for";
            rptOptToPass.CustomAction1Items = new List<string> { "One Bank", "All Banks" };
            rptOptToPass.CustomAction1Values = new List<int> { 1, 2 };
            rptOptToPass.strMasterName1 = "Bank Name";
            rptOptToPass.strAnyStartDate = "PDC Start Date";
            rptOptToPass.strAnyEndDate = "PDC End Date";
            // Set so the popup starts from the values copied here.
            rptOptToPass.DoNotLoadSavedRepopt = true;

            var repOptionsVM = new Presentation.ViewModels.Reports.RepOptionsViewModel();
            repOptionsVM.showFormScrRep(avlbFilters, rptOptToPass, rptOptToPass.RepID);
            return repOptionsVM;
        }

        /// <summary>
        /// Apply filter values back into _repOpt and reload PDC data.
        /// View calls this with the RepOptionsViewModel after the user confirms the filter popup.
        /// </summary>
        public void applyFilter(Presentation.ViewModels.Reports.RepOptionsViewModel repOptionsVM)
        {
            // Only the date range, bank mode and bank master are copied back; every other option
            // in _repOpt stays as it was.
            var rptOptRet = repOptionsVM.RepOpt;
            _repOpt.AnyStartDate = rptOptRet.AnyStartDate;
            _repOpt.AnyEndDate = rptOptRet.AnyEndDate;
            _repOpt.CustomAction1Value = rptOptRet.CustomAction1Value;
            // For example, choosing One Bank gives value 1, so Bool1 is true and loadData hides
            // the Bank Name column. Choosing All Banks gives 2, so Bool1 is false and the column
            // is shown.
            _repOpt.Bool1 = rptOptRet.CustomAction1Value == 1; // One Bank
            _repOpt.tmpMasterCode1 = rptOptRet.tmpMasterCode1;
            _repOpt.MasterName1 = rptOptRet.MasterName1;

            FilterFromDate = _repOpt.AnyStartDate;
            FilterToDate = _repOpt.AnyEndDate;

            // The header shows the bank name only in one-bank mode with a name set; otherwise it
            // is cleared, which also hides it through ShowBankAccount.
            if (_repOpt.Bool1 && !string.IsNullOrEmpty(_repOpt.MasterName1))
            {
                BankAccountName = _repOpt.MasterName1;
            }
            else
            {
                BankAccountName = string.Empty;
            }

            // Reloads rows and totals with the updated options.
            loadData();
        }

        /// <summary>
        /// Apply date-only filter and reload PDC data.
        /// </summary>
        public void applyDateFilter(DateTime from, DateTime to)
        {
            // Changes only the date range; the bank mode and bank stay as they are, and the order
            // of from and to is not checked.
            _repOpt.AnyStartDate = from;
            _repOpt.AnyEndDate = to;
            FilterFromDate = from;
            FilterToDate = to;
            loadData();
        }

        // Load checkbox states from database
        private void loadCheckboxStates()
        {
            try
            {
                // Read where saveRetainPDCDateForVch saves them: Save PDC Date, Chq Rcvd Date and
                // Retain Voucher Date, in that order.
                new MastConfigService().LoadRetainPDCDateForVch(out bool res, out bool d1, out bool d2);

                SavePdcDateInNarration = res ? "Y" : "N";
                SaveChqRcvdDateInNarration = d1 ? "Y" : "N";
                RetainVoucherDate = d2 ? "Y" : "N";
            }
            catch
            {
                // If they cannot be read, default to N
            }
        }

        // Save checkbox states to database
        private void saveRetainPDCDateForVch(bool retainPDCDate, bool retainRcvdDate, bool retainVchDate)
        {
            // Any exception from the save reaches executeSave's catch, which stops the update call
            // from running.
            var mastConfigSrvRepoObj = new MastConfigService();
            mastConfigSrvRepoObj.SaveRetainPDCDateForVch(retainPDCDate, retainRcvdDate, retainVchDate);
        }

        // Request focus for field when tabbing
        public void requestFocus(string fieldName)
        {
            // The field name is passed through unchanged for the View to act on.
            FocusRequested?.Invoke(fieldName);
        }
    }
}
