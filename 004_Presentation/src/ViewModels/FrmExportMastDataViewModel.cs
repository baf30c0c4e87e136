/*
 * Backs the Export Masters form. It holds the checkbox, scope, date and path state the view binds
 * to, checks that state and turns it into an XmlMastersExportInfoDTO, and passes that to
 * DataExchangeXMLService for the export. The constructor builds a table of MastRow entries that
 * links each master type to its checkbox and optional group name, then applies company-setting
 * defaults and restores the last saved choices through loadVars, which needs that table. Several
 * setters cascade: ticking Account or Item recomputes the detail options and ticks them, and
 * changing a scope clears or seeds its dependent fields. The export runs synchronously from the
 * command: it locks the form and the main window chrome, reports throttled progress, listens for
 * Esc to cancel, and saves the choices back to the config only when the export succeeds.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmExportMastDataViewModel : ViewModelBase
    {
        private bool _accountEnabled;
        private string _accountSelect;
        private string _accountSelectGroup;
        private bool _warehouseEnabled;
        private string _warehouseSelect;
        private string _warehouseSelectGroup;
        private bool _itemEnabled;
        private string _itemSelect;
        private string _itemSelectGroup;
        private bool _enableAll;

        private bool _accountGroupEnabled;
        private bool _itemGroupEnabled;
        private bool _tdsCategoryEnabled;
        private bool _taxCategoryEnabled;
        private bool _warehouseGroupEnabled;
        private bool _billSundryEnabled;
        private bool _salesmanEnabled;
        private bool _discStructureEnabled;
        private bool _schemeEnabled;
        private bool _markupStructureEnabled;
        private bool _unitEnabled;
        private bool _salesTypeEnabled;
        private bool _purchaseTypeEnabled;
        // Parameters
        private string _startDate;
        private string _endDate;
        private bool _masterCreated;
        private bool _masterModified;
        private string _balanceDate;
        private bool _billByBillReference;
        private bool _batchDetails;
        private bool _parametrizeDetails;
        private bool _serialNoDetails;
        private bool _unclearBankEntries;
        private bool _mrpDetails;
        private string _exportPath;
        private bool _compressExportedFile;

        // Export process state
        private bool _isProcessing;
        private double _progressPercent;
        /// <summary>
        /// Created fresh for each export run and disposed and set to null in onExportAsync's
        /// finally block. The Esc handler cancels through it, and uses a null-conditional call in
        /// case it is already gone.
        /// </summary>
        private CancellationTokenSource _cts;

        // Conditional availability
        private bool _billByBillAvailable;
        private bool _unclearBankAvailable;
        private bool _batchAvailable;
        private bool _mrpAvailable;
        private bool _paramAvailable;
        private bool _serialAvailable;

        /// <summary>
        /// Holds the single top-bar entry built in the constructor, whose back command raises
        /// CloseRequested.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public bool AccountEnabled
        {
            get => _accountEnabled;
            set
            {
                // The cascade runs only when SetProperty returns true, so assigning the same value
                // again leaves the user's detail ticks as they are.
                if (SetProperty(ref _accountEnabled, value))
                {
                    // Each account detail is available only when accounts are exported and the
                    // company setting allows it. For example, with BillByBill off, ticking Account
                    // still leaves BillByBillAvailable false.
                    BillByBillAvailable = value && CompSettings.BillByBill;
                    UnclearBankAvailable = value && CompSettings.EnableBankReco;
                    // The detail checkboxes are reset to their availability on every toggle. An
                    // option the user unticked is therefore ticked again when Account is switched
                    // off and back on.
                    BillByBillReference = BillByBillAvailable;
                    UnclearBankEntries = UnclearBankAvailable;
                    // IsAccountGroupVisible is computed from AccountEnabled, so it must be
                    // announced here for the group box to show or hide.
                    OnPropertyChanged(nameof(IsAccountGroupVisible));
                }
            }
        }

        public string AccountSelect
        {
            get => _accountSelect;
            set => SetProperty(ref _accountSelect, value);
        }

        public string AccountSelectGroup
        {
            get => _accountSelectGroup;
            set => SetProperty(ref _accountSelectGroup, value);
        }

        public bool WarehouseEnabled
        {
            get => _warehouseEnabled;
            set
            {
                if (SetProperty(ref _warehouseEnabled, value))
                {
                    // The warehouse group box depends on this flag as well as on the scope, so its
                    // visibility is re-announced.
                    OnPropertyChanged(nameof(IsWarehouseGroupVisible));
                }
            }
        }

        public string WarehouseSelect
        {
            get => _warehouseSelect;
            set => SetProperty(ref _warehouseSelect, value);
        }

        public string WarehouseSelectGroup
        {
            get => _warehouseSelectGroup;
            set => SetProperty(ref _warehouseSelectGroup, value);
        }

        public bool ItemEnabled
        {
            get => _itemEnabled;
            set
            {
                if (SetProperty(ref _itemEnabled, value))
                {
                    // Same pattern as AccountEnabled. Each item detail needs Item ticked and its
                    // company setting on, and the matching checkbox is then reset to that
                    // availability.
                    BatchAvailable = value && CompSettings.BatchByBatch;
                    MrpAvailable = value && CompSettings.EnableMRPWiseStock;
                    ParamAvailable = value && CompSettings.EnableMultiParamStock;
                    SerialAvailable = value && CompSettings.EnableSerialNoTracking;
                    BatchDetails = BatchAvailable;
                    MrpDetails = MrpAvailable;
                    ParametrizeDetails = ParamAvailable;
                    SerialNoDetails = SerialAvailable;
                    // IsItemGroupVisible reads ItemEnabled, so it must be re-announced when the
                    // flag changes.
                    OnPropertyChanged(nameof(IsItemGroupVisible));
                }
            }
        }

        public string ItemSelect
        {
            get => _itemSelect;
            set => SetProperty(ref _itemSelect, value);
        }

        public string ItemSelectGroup
        {
            get => _itemSelectGroup;
            set => SetProperty(ref _itemSelectGroup, value);
        }

        public bool EnableAll
        {
            get => _enableAll;
            set
            {
                // Only a real change fans out to every row. Assigning the current value again does
                // not re-tick rows the user changed.
                if (SetProperty(ref _enableAll, value))
                    onEnableAllChanged(value);
            }
        }

        // Masters-section flags
        public bool AccountGroupEnabled { get => _accountGroupEnabled; set => SetProperty(ref _accountGroupEnabled, value); }
        public bool ItemGroupEnabled { get => _itemGroupEnabled; set => SetProperty(ref _itemGroupEnabled, value); }
        public bool TdsCategoryEnabled { get => _tdsCategoryEnabled; set => SetProperty(ref _tdsCategoryEnabled, value); }
        public bool TaxCategoryEnabled { get => _taxCategoryEnabled; set => SetProperty(ref _taxCategoryEnabled, value); }
        public bool WarehouseGroupEnabled { get => _warehouseGroupEnabled; set => SetProperty(ref _warehouseGroupEnabled, value); }
        public bool BillSundryEnabled { get => _billSundryEnabled; set => SetProperty(ref _billSundryEnabled, value); }
        public bool SalesmanEnabled { get => _salesmanEnabled; set => SetProperty(ref _salesmanEnabled, value); }
        public bool DiscStructureEnabled { get => _discStructureEnabled; set => SetProperty(ref _discStructureEnabled, value); }
        public bool SchemeEnabled { get => _schemeEnabled; set => SetProperty(ref _schemeEnabled, value); }
        public bool MarkupStructureEnabled { get => _markupStructureEnabled; set => SetProperty(ref _markupStructureEnabled, value); }
        public bool UnitEnabled { get => _unitEnabled; set => SetProperty(ref _unitEnabled, value); }
        public bool SalesTypeEnabled { get => _salesTypeEnabled; set => SetProperty(ref _salesTypeEnabled, value); }
        public bool PurchaseTypeEnabled { get => _purchaseTypeEnabled; set => SetProperty(ref _purchaseTypeEnabled, value); }

        // ---- Parameters ----
        public string StartDate { get => _startDate; set => SetProperty(ref _startDate, value); }
        /// <summary>
        /// Dates are held as text in the form's own format. They are parsed by parseDate only at
        /// validation, save and browse time.
        /// </summary>
        public string EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }
        public bool MasterCreated { get => _masterCreated; set => SetProperty(ref _masterCreated, value); }
        public bool MasterModified { get => _masterModified; set => SetProperty(ref _masterModified, value); }
        public string BalanceDate { get => _balanceDate; set => SetProperty(ref _balanceDate, value); }
        public bool BillByBillReference { get => _billByBillReference; set => SetProperty(ref _billByBillReference, value); }
        public bool BatchDetails { get => _batchDetails; set => SetProperty(ref _batchDetails, value); }
        public bool ParametrizeDetails { get => _parametrizeDetails; set => SetProperty(ref _parametrizeDetails, value); }
        public bool SerialNoDetails { get => _serialNoDetails; set => SetProperty(ref _serialNoDetails, value); }
        public bool UnclearBankEntries { get => _unclearBankEntries; set => SetProperty(ref _unclearBankEntries, value); }
        public bool MrpDetails { get => _mrpDetails; set => SetProperty(ref _mrpDetails, value); }
        /// <summary>
        /// Assigning ExportPath does not run syncExportPathExtension; only the compression toggle
        /// does. loadVars, onBrowse and writeData2Object can therefore set a full path without it
        /// being rewritten.
        /// </summary>
        public string ExportPath
        {
            get => _exportPath;
            set => SetProperty(ref _exportPath, value);
        }

        public bool CompressExportedFile
        {
            get => _compressExportedFile;
            set
            {
                // Keeps the export file name's extension in sync with the compression
                // choice (a .ZIP checkbox implies a .ZIP file, and vice versa).
                if (SetProperty(ref _compressExportedFile, value))
                    syncExportPathExtension();
            }
        }

        /// <summary>
        /// Switches a full export path's extension to the one the compression checkbox
        /// implies: .ZIP when compressed, .DAT when not, replacing the other if present.
        /// A path without any '.' gets the implied extension appended.
        /// </summary>
        private void syncExportPathExtension()
        {
            // A null or whitespace-only path is left untouched, so toggling compression on an
            // empty box does nothing.
            string p = ExportPath?.Trim() ?? "";
            if (p.Length == 0)
                return;
            // The '.' test looks at the whole path, so a dot anywhere sends it to the replace
            // branch. That branch swaps only a trailing .DAT or .ZIP, and any other ending stays
            // as typed.
            if (p.IndexOf('.') >= 0)
            {
                // Example: C:\Exp\m.dat with compression on becomes C:\Exp\m.ZIP. The four
                // characters cut off are the old extension and its dot.
                if (CompressExportedFile && p.EndsWith(".DAT", StringComparison.OrdinalIgnoreCase))
                    ExportPath = p.Substring(0, p.Length - 4) + ".ZIP";
                else if (!CompressExportedFile && p.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase))
                    ExportPath = p.Substring(0, p.Length - 4) + ".DAT";
            }
            else
            {
                // Example: C:\Exp\m becomes C:\Exp\m.DAT when uncompressed, or C:\Exp\m.ZIP when
                // compressed.
                ExportPath = p + (CompressExportedFile ? ".ZIP" : ".DAT");
            }
        }

        // ---- Export process state ----

        /// <summary>True while the export runs; locks the form's inputs.</summary>
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                // CanExport and IsFormEnabled are computed from this flag, so both are
                // re-announced whenever it changes.
                if (SetProperty(ref _isProcessing, value))
                {
                    OnPropertyChanged(nameof(CanExport));
                    OnPropertyChanged(nameof(IsFormEnabled));
                }
            }
        }

        /// <summary>False while exporting — the whole form goes read-only during export.</summary>
        public bool IsFormEnabled => !IsProcessing;

        /// <summary>Progress status line shown above the progress bar while exporting.</summary>
        public string ProgressStatus
        {
            // Set to "Exporting Masters Data" at the start of an export, then replaced by the
            // service's messages through the throttled progress handler.
            get => _progressStatus;
            set => SetProperty(ref _progressStatus, value);
        }

        /// <summary>
        /// Runs from 0 to 100 over one export. It covers 0 to 8 while BuildWorkList runs, is set to
        /// 9 before the profit and loss report, and covers 10 to 100 while records are written.
        /// </summary>
        public double ProgressPercent
        {
            get => _progressPercent;
            set => SetProperty(ref _progressPercent, value);
        }

        /// <summary>True when no export is running.</summary>
        public bool CanExport => !IsProcessing;

        /// <summary>
        /// Bound to onExportAsync with no CanExecute delegate. A second run is blocked by the
        /// IsProcessing check at the top of that method.
        /// </summary>
        public ICommand ExportCommand { get; }
        public ICommand BrowseCommand { get; }
        /// <summary>
        /// Raised by the back command and by the success popup's callback after an export; nothing
        /// in this class closes the form itself.
        /// </summary>
        public event EventHandler CloseRequested;

        // Setting-visibility flags taken from the company settings.
        public bool MultiGodownAvailable { get; private set; }
        /// <summary>
        /// These flags are read from CompSettings once, in initializeDefaults. Their private
        /// auto-setters raise no change notification, so later setting changes are not reflected.
        /// </summary>
        public bool SalesTaxAvailable { get; private set; }
        public bool BrokersAvailable { get; private set; }
        public bool TdsReportsAvailable { get; private set; }
        public bool DiscTypeAvailable { get; private set; }
        public bool MarkupTypeAvailable { get; private set; }
        public bool SchemeAvailable { get; private set; }
        public bool AuditTrailAvailable { get; private set; }

        // ---- Conditionally-available optional fields ----
        public bool BillByBillAvailable
        {
            get => _billByBillAvailable;
            // Only the AccountEnabled setter changes this, which keeps it equal to "Account ticked
            // and BillByBill on".
            private set => SetProperty(ref _billByBillAvailable, value);
        }

        public bool UnclearBankAvailable
        {
            get => _unclearBankAvailable;
            // Only the AccountEnabled setter changes this, which keeps it equal to "Account ticked
            // and EnableBankReco on".
            private set => SetProperty(ref _unclearBankAvailable, value);
        }

        public bool BatchAvailable
        {
            get => _batchAvailable;
            // Only the ItemEnabled setter changes this and the other three item-detail
            // availability flags below.
            private set => SetProperty(ref _batchAvailable, value);
        }

        public bool MrpAvailable
        {
            get => _mrpAvailable;
            private set => SetProperty(ref _mrpAvailable, value);
        }

        public bool ParamAvailable
        {
            get => _paramAvailable;
            private set => SetProperty(ref _paramAvailable, value);
        }

        public bool SerialAvailable
        {
            get => _serialAvailable;
            private set => SetProperty(ref _serialAvailable, value);
        }

        // ---- Account / Item / Warehouse scope selectors ----
        public ObservableCollection<string> AccountScopeList { get; } = new ObservableCollection<string> { "All", "Group" };
        /// <summary>
        /// The scope setters compare case-insensitively against "Group", so this exact entry is
        /// what brings up the group name box.
        /// </summary>
        public ObservableCollection<string> ItemScopeList { get; } = new ObservableCollection<string> { "All", "Group" };
        public ObservableCollection<string> WarehouseScopeList { get; } = new ObservableCollection<string> { "All", "Group" };

        /// <summary>
        /// All three scopes start at "All", so no group box shows until the user picks Group or
        /// loadVars restores a saved group.
        /// </summary>
        private string _selectedAccountScope = "All";
        private string _selectedItemScope = "All";
        private string _selectedWarehouseScope = "All";
        /// <summary>
        /// Starts as an empty string rather than null, so the status line binds to text from the
        /// start.
        /// </summary>
        private string _progressStatus = "";

        /// <summary>Account scope — "All" or "Group".</summary>
        public string SelectedAccountScope
        {
            get => _selectedAccountScope;
            set
            {
                if (SetProperty(ref _selectedAccountScope, value))
                {
                    // The visibility is computed, so it must be re-announced before it is tested
                    // on the next line.
                    OnPropertyChanged(nameof(IsAccountGroupVisible));
                    // Clear the textbox only when Group isn't active.
                    if (!IsAccountGroupVisible) AccountSelectGroup = "";
                }
            }
        }

        /// <summary>Visibility of the Account group name box — only when scope is "Group" and the Account row itself is enabled.</summary>
        public bool IsAccountGroupVisible =>
            AccountEnabled && string.Equals(SelectedAccountScope, "Group", StringComparison.OrdinalIgnoreCase);

        /// <summary>Item scope — "All" or "Group".</summary>
        public string SelectedItemScope
        {
            get => _selectedItemScope;
            set
            {
                if (SetProperty(ref _selectedItemScope, value))
                {
                    OnPropertyChanged(nameof(IsItemGroupVisible));
                    // Leaving Group, or changing scope while Item is unticked, empties the name so
                    // a stale group is not kept in the hidden box.
                    if (!IsItemGroupVisible) ItemSelectGroup = "";
                }
            }
        }

        /// <summary>
        /// Both conditions are needed. The name box shows, and writeData2Object reads the group
        /// name, only when Item is ticked and the scope is Group.
        /// </summary>
        public bool IsItemGroupVisible =>
            ItemEnabled && string.Equals(SelectedItemScope, "Group", StringComparison.OrdinalIgnoreCase);

        /// <summary>Warehouse scope — "All" or "Group".</summary>
        public string SelectedWarehouseScope
        {
            get => _selectedWarehouseScope;
            set
            {
                if (SetProperty(ref _selectedWarehouseScope, value))
                {
                    OnPropertyChanged(nameof(IsWarehouseGroupVisible));
                    // Same clearing rule as the account and item scopes: a name survives only
                    // while its box is visible.
                    if (!IsWarehouseGroupVisible) WarehouseSelectGroup = "";
                }
            }
        }

        /// <summary>
        /// Both conditions are needed, so an unticked Warehouse row never supplies a group name
        /// even if the scope is Group.
        /// </summary>
        public bool IsWarehouseGroupVisible =>
            WarehouseEnabled && string.Equals(SelectedWarehouseScope, "Group", StringComparison.OrdinalIgnoreCase);

        // ---- Time span scope ----
        public ObservableCollection<string> MasterScopeList { get; } = new ObservableCollection<string>
        {
            "All Above Mentioned Masters",
            "Filter on Basis of Entry Date"
        };

        /// <summary>
        /// The default exports masters with no entry-date filter. This text must match one of
        /// MasterScopeList's entries and the string IsEntryDateFilter compares against.
        /// </summary>
        private string _selectedMasterScope = "All Above Mentioned Masters";
        public string SelectedMasterScope
        {
            get => _selectedMasterScope;
            set
            {
                if (SetProperty(ref _selectedMasterScope, value))
                {
                    OnPropertyChanged(nameof(IsEntryDateFilter));
                    // Leaving the filter clears the created and modified flags and both dates.
                    // Switching back then starts from seeded dates rather than old ones.
                    if (!IsEntryDateFilter)
                    {
                        MasterCreated = false;
                        MasterModified = false;
                        StartDate = "";
                        EndDate = "";
                    }
                    else
                    {
                        // Entering the filter fills only the dates that are blank; dates already
                        // typed are kept.
                        seedEntryDatesToFY();
                    }
                }
            }
        }

        /// <summary>
        /// writeData2Object reads this to decide whether to check and send the entry-date range,
        /// and writeConfigData saves it as DateType 2 or 1.
        /// </summary>
        public bool IsEntryDateFilter => string.Equals(SelectedMasterScope, "Filter on Basis of Entry Date", StringComparison.OrdinalIgnoreCase);

        /// <summary>Seeds blank entry dates from CompSettings.CurFY in dd-MM-yyyy.</summary>
        private void seedEntryDatesToFY()
        {
            // A blank StartDate takes CompSettings.CurFY formatted as dd-MM-yyyy. A blank EndDate
            // then copies StartDate, so a freshly seeded filter covers a single day until edited.
            if (string.IsNullOrWhiteSpace(StartDate))
                StartDate = CompSettings.CurFY.ToString("dd-MM-yyyy");
            if (string.IsNullOrWhiteSpace(EndDate))
                EndDate = StartDate;
        }

        // ---- Closing-balance scope ----
        public ObservableCollection<string> BalanceTypeList { get; } = new ObservableCollection<string>
        {
            "Opening Balances",
            "Closing Balances"
        };

        /// <summary>
        /// Opening balances is the default, which maps to ExportMastersClosingBal false in both the
        /// export DTO and the saved config.
        /// </summary>
        private string _selectedBalanceType = "Opening Balances";
        /// <summary>"Opening Balances" encodes ExportMastersClosingBal = false; "Closing Balances" = true.</summary>
        public string SelectedBalanceType
        {
            get => _selectedBalanceType;
            set
            {
                if (SetProperty(ref _selectedBalanceType, value))
                {
                    OnPropertyChanged(nameof(IsClosingBalance));
                    // Switching to opening balances clears the date and the revenue-account flag,
                    // so writeConfigData does not save values left over from closing-balance mode.
                    if (!IsClosingBalance)
                    {
                        BalanceDate = "";
                        ExportRevenueAccount = false;
                    }
                    else if (string.IsNullOrWhiteSpace(BalanceDate))
                    {
                        // Default to today (dd-MM-yyyy).
                        BalanceDate = System.DateTime.Now.ToString("dd-MM-yyyy");
                    }
                }
            }
        }

        /// <summary>
        /// When true, writeData2Object requires a valid As-on date within the current financial
        /// year and marks the DTO for a closing-balance export.
        /// </summary>
        public bool IsClosingBalance => string.Equals(SelectedBalanceType, "Closing Balances", StringComparison.OrdinalIgnoreCase);

        /// <summary>Export revenue accounts. Only meaningful when IsClosingBalance.</summary>
        private bool _exportRevenueAccount;
        /// <summary>
        /// When this is true together with closing balances, onExportAsync skips
        /// populatePLReportValues.
        /// </summary>
        public bool ExportRevenueAccount
        {
            get => _exportRevenueAccount;
            set => SetProperty(ref _exportRevenueAccount, value);
        }

        /// <summary>
        /// The order of steps matters. buildMastRows must fill _mastRows before initializeDefaults,
        /// because loadVars looks rows up in it.
        /// </summary>
        public FrmExportMastDataViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = "Export Masters",
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(backCommandExecute)
                }
            };

            // The command wraps the call and discards the command parameter. onExportAsync returns
            // void and runs on the caller's thread.
            ExportCommand = new RelayCommand(_ => onExportAsync());
            BrowseCommand = new RelayCommand(_ => onBrowse());
            buildMastRows();
            initializeDefaults();
        }

        /// <summary>
        /// Close is signalled only through the event; this method takes no other action.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void initializeDefaults()
        {
            // These flags use the same settings onEnableAllChanged checks before ticking a row.
            // For example, MultiGodown off both clears MultiGodownAvailable and keeps
            // WarehouseEnabled false.
            MultiGodownAvailable    = CompSettings.MultiGodown;
            SalesTaxAvailable       = CompSettings.SalesTaxReports;
            BrokersAvailable        = CompSettings.Brokers;
            TdsReportsAvailable     = CompSettings.TDSReports;
            // Discount and markup structures count as available for every ItemWise type except 3,
            // matching the test in onEnableAllChanged.
            DiscTypeAvailable       = CompSettings.ItemWiseDiscountType != 3;
            MarkupTypeAvailable     = CompSettings.ItemWiseMarkupType  != 3;
            SchemeAvailable         = CompSettings.EnableScheme;
            AuditTrailAvailable     = CompSettings.MaintainCheckList;

            // _enableAll starts false, so this assignment is a change and runs onEnableAllChanged.
            // That ticks every row the company settings allow before loadVars overrides the rows
            // with saved choices.
            EnableAll          = true;
            MasterCreated      = false;
            MasterModified     = false;
            // The path is unaffected: either the value is unchanged, or the sync finds ExportPath
            // still null and returns.
            CompressExportedFile = false;

            // Runs last so that restored values overwrite the defaults set above.
            loadVars();
        }

        // -------- checkbox-row table --------

        private List<MastRow> _mastRows;

        /// <summary>
        /// One entry per exportable master. It binds the master type to getters and setters for its
        /// checkbox and, for Account, Item and Warehouse, its group name, so loadVars and
        /// writeConfigData can loop over rows instead of naming each property.
        /// </summary>
        private sealed class MastRow
        {
            public int         MasterType;
            /// <summary>
            /// The master type used to resolve the group name to a code; it is 0 on rows without a
            /// group selector.
            /// </summary>
            public int         GroupMasterType;
            public Func<bool>  GetChecked;
            public Action<bool> SetChecked;
            /// <summary>
            /// Null on rows without a group. Otherwise it returns "" while the group box is hidden,
            /// so writeConfigData stores code 0 for that row.
            /// </summary>
            public Func<string> GetGroup;
            /// <summary>
            /// Switches the scope to Group before assigning the name, so the row shows the name as
            /// a group filter.
            /// </summary>
            public Action<string> SetGroup;
        }

        private void buildMastRows()
        {
            // Sixteen rows, one per master type. Row order is the order of the MastDetail entries
            // written by writeConfigData. Each of the three group-capable rows pairs its master
            // type with the matching group master type.
            _mastRows = new List<MastRow>
            {
                mrow(MasterConstants.ACC_MAST,   () => AccountEnabled,           v => AccountEnabled = v,           () => IsAccountGroupVisible ? AccountSelectGroup : "", g => { SelectedAccountScope = "Group"; AccountSelectGroup = g; }, MasterConstants.AGRP_MAST),
                mrow(MasterConstants.ITEM_MAST,   () => ItemEnabled,             v => ItemEnabled = v,             () => IsItemGroupVisible    ? ItemSelectGroup : "",    g => { SelectedItemScope    = "Group"; ItemSelectGroup    = g; }, MasterConstants.IGRP_MAST),
                mrow(MasterConstants.MC_MAST,  () => WarehouseEnabled,        v => WarehouseEnabled = v,        () => IsWarehouseGroupVisible ? WarehouseSelectGroup : "", g => { SelectedWarehouseScope = "Group"; WarehouseSelectGroup = g; }, MasterConstants.MCGRP_MAST),
                mrow(MasterConstants.AGRP_MAST,   () => AccountGroupEnabled,      v => AccountGroupEnabled = v,     null, null, 0),
                mrow(MasterConstants.IGRP_MAST,   () => ItemGroupEnabled,        v => ItemGroupEnabled = v,        null, null, 0),
                mrow(MasterConstants.MCGRP_MAST,  () => WarehouseGroupEnabled,   v => WarehouseGroupEnabled = v,   null, null, 0),
                mrow(MasterConstants.BS_MAST,   () => BillSundryEnabled,       v => BillSundryEnabled = v,       null, null, 0),
                mrow(MasterConstants.BROKER_MAST,  () => SalesmanEnabled,         v => SalesmanEnabled = v,         null, null, 0),
                mrow(MasterConstants.DS_MAST,  () => DiscStructureEnabled,    v => DiscStructureEnabled = v,    null, null, 0),
                mrow(MasterConstants.SCHEME_MAST,  () => SchemeEnabled,           v => SchemeEnabled = v,           null, null, 0),
                mrow(MasterConstants.MS_MAST,  () => MarkupStructureEnabled,  v => MarkupStructureEnabled = v,  null, null, 0),
                mrow(MasterConstants.UNIT_MAST,   () => UnitEnabled,             v => UnitEnabled = v,             null, null, 0),
                mrow(MasterConstants.ST_MAST,  () => SalesTypeEnabled,        v => SalesTypeEnabled = v,        null, null, 0),
                mrow(MasterConstants.PT_MAST,  () => PurchaseTypeEnabled,     v => PurchaseTypeEnabled = v,     null, null, 0),
                mrow(MasterConstants.TDS_MAST,  () => TdsCategoryEnabled,      v => TdsCategoryEnabled = v,      null, null, 0),
                mrow(MasterConstants.TAX_CATEGORY_MAST,  () => TaxCategoryEnabled,      v => TaxCategoryEnabled = v,      null, null, 0)
            };
        }

        /// <summary>
        /// Rows without a group pass null for both group accessors and 0 for the group type.
        /// loadVars and writeConfigData test those accessors for null before calling them.
        /// </summary>
        private static MastRow mrow(int masterType,
                                    Func<bool> getC, Action<bool> setC,
                                    Func<string> getG, Action<string> setG,
                                    int groupMasterType = 0)
        {
            return new MastRow
            {
                MasterType       = masterType,
                GroupMasterType  = groupMasterType,
                GetChecked       = getC,
                SetChecked       = setC,
                GetGroup         = getG,
                SetGroup         = setG
            };
        }

        // -------- persistence --------

        private void loadVars()
        {
            XMLExportImportConfigDTO dto;
            try { dto = new DataExchangeXMLService().LoadExportConfig(); }
            catch { return; } // config file unreadable → keep defaults

            // A config with no master entries counts as nothing saved, so even its file name,
            // dates and balance settings are ignored.
            if (dto == null || dto.MastDetail == null || dto.MastDetail.Count == 0)
                return;

            if (!string.IsNullOrWhiteSpace(dto.FileName))
            {
                // assign the false-default backing field directly so the extension
                // sync can't rewrite the loaded path.
                _compressExportedFile = dto.FileName.EndsWith(".ZIP", StringComparison.OrdinalIgnoreCase);
                OnPropertyChanged(nameof(CompressExportedFile));
                // The ExportPath setter does not sync, so the saved extension is kept exactly as
                // loaded.
                ExportPath = dto.FileName;
            }

            foreach (MastDet2ExportDTO md in dto.MastDetail)
            {
                // Saved entries are matched by MasterType, so their order in the file does not
                // matter.
                MastRow row = _mastRows.FirstOrDefault(r => r.MasterType == md.MasterType);
                if (row == null)
                    continue; // master type not supported in this build → ignore safely

                // Checking Account or Item here also runs that setter's cascade, which resets the
                // detail options to their availability.
                row.SetChecked(md.MastApplicable);
                // Code 0 is what writeConfigData stores when no group was chosen, so it leaves the
                // scope at All.
                if (row.SetGroup != null && md.tmpParentGrpCode != 0)
                {
                    // Resolve the saved group name from its code.
                    string name = MasterHelper.masterCode2NameIfExist(md.tmpParentGrpCode);
                    // A code that no longer resolves to a name is skipped, leaving that row's
                    // scope at All.
                    if (!string.IsNullOrWhiteSpace(name))
                        row.SetGroup(name);
                }
            }

            // ---- Closing-balance scope ----
            SelectedBalanceType = dto.ExportMastersClosingBal ? "Closing Balances" : "Opening Balances";
            // The balance type is assigned first so its setter can seed today's date. A saved date
            // with a real year then replaces it.
            if (dto.ExportMastersClosingBal)
            {
                ExportRevenueAccount = dto.ExportRevenueAccounts;
                // A year of 1, the year of a default DateTime, is read as no saved date.
                if (dto.ExportDate.Year > 1)
                    BalanceDate = dto.ExportDate.ToString("dd-MM-yyyy");
            }

            // ---- Entry-date filter ----
            // DateType drives the "Filter on Basis of Entry Date" sub-scope; the
            // master-created/modified flags are read from the first list item.
            if (dto.DateType == 2)
            {
                // DateType 2 is the value writeConfigData writes for the entry-date filter.
                // Setting the scope seeds the dates from CurFY before saved ones replace them.
                SelectedMasterScope = "Filter on Basis of Entry Date";
                // Index 0 is within range because the empty-list case returned earlier.
                // writeConfigData copies the same two flags onto every entry, so the first entry
                // is enough.
                MastDet2ExportDTO one = dto.MastDetail[0];
                MasterCreated  = one.MastCreated;
                MasterModified = one.MastModified;
                if (dto.StartDate.Year > 1)
                    StartDate = dto.StartDate.ToString("dd-MM-yyyy");
                if (dto.EndDate.Year > 1)
                    EndDate   = dto.EndDate.ToString("dd-MM-yyyy");
            }
        }

        private void writeConfigData()
        {
            // Persist the user's checkbox + group + date selections so the next
            // launch restores them: one MastDetail entry per row, regardless of
            // state, with groups stored as codes.
            try
            {
                // FileName stores ExportPath as shown, with its .ZIP or .DAT extension, which
                // loadVars reads back to set the compression checkbox.
                XMLExportImportConfigDTO dto = new XMLExportImportConfigDTO
                {
                    FileName = ExportPath ?? ""
                };
                foreach (MastRow row in _mastRows)
                {
                    // A hidden group box returns "" and a row without a group has no getter; both
                    // end with code 0 and no lookup.
                    string g = row.GetGroup != null ? (row.GetGroup() ?? "").Trim() : "";
                    long grpCode = g.Length > 0
                        ? MasterHelper.MasterName2CodeIfExist(g, row.GroupMasterType)
                        : 0;
                    dto.MastDetail.Add(new MastDet2ExportDTO
                    {
                        MasterType       = row.MasterType,
                        MastApplicable   = row.GetChecked(),
                        tmpParentGrpCode = grpCode,
                        MastCreated      = MasterCreated,
                        MastModified     = MasterModified
                    });
                }
                dto.ExportMastersClosingBal = IsClosingBalance;
                dto.ExportRevenueAccounts = ExportRevenueAccount;
                // Blank or unparseable dates fall back to CompSettings.BegDate, so every saved
                // date field holds a date. loadVars reapplies them only when their year is above 1
                // and the matching mode is on.
                dto.ExportDate = parseDate(BalanceDate) ?? CompSettings.BegDate;
                // 1 means no entry-date filter; loadVars acts only on 2.
                dto.DateType = IsEntryDateFilter ? 2 : 1;
                dto.StartDate = parseDate(StartDate) ?? CompSettings.BegDate;
                dto.EndDate = parseDate(EndDate) ?? CompSettings.BegDate;
                new DataExchangeXMLService().SaveExportConfig(dto);
            }
            catch { /* silent: persisting the config never blocks export */ }
        }

        /// <summary>
        /// Ticks or clears every master row. A master that depends on a company setting is ticked
        /// only when that setting allows it; for example, TdsCategoryEnabled stays false when
        /// TDSReports is off, even with enabled true.
        /// </summary>
        private void onEnableAllChanged(bool enabled)
        {
            // AccountEnabled and ItemEnabled run their own cascades, so this also resets the bill,
            // bank, batch, MRP, parameter and serial detail ticks.
            AccountEnabled          = enabled;
            ItemEnabled             = enabled;
            WarehouseEnabled        = enabled && CompSettings.MultiGodown;
            AccountGroupEnabled     = enabled;
            ItemGroupEnabled        = enabled;
            TdsCategoryEnabled      = enabled && CompSettings.TDSReports;
            TaxCategoryEnabled      = enabled && CompSettings.SalesTaxReports;
            WarehouseGroupEnabled   = enabled && CompSettings.MultiGodown;
            BillSundryEnabled       = enabled;
            SalesmanEnabled         = enabled && CompSettings.Brokers;
            DiscStructureEnabled    = enabled && CompSettings.ItemWiseDiscountType != 3;
            SchemeEnabled           = enabled && CompSettings.EnableScheme;
            MarkupStructureEnabled  = enabled && CompSettings.ItemWiseMarkupType != 3;
            UnitEnabled             = enabled;
            // Sales and purchase types are tied to SalesTaxReports, the same setting as the tax
            // category row.
            SalesTypeEnabled        = enabled && CompSettings.SalesTaxReports;
            PurchaseTypeEnabled     = enabled && CompSettings.SalesTaxReports;
        }

        /// <summary>
        /// Runs the Export Masters flow: validates, asks, then performs the export with a
        /// live progress readout and Esc-to-cancel, surfacing the skip/abort prompt for
        /// failed records and offering the error log on completion.
        /// </summary>
        private void onExportAsync()
        {
            if (IsProcessing) return; // re-entrancy guard (double-click / impatient click)

            // Move focus off the current input so pending edits are committed before the form is read.
            if (Keyboard.FocusedElement is FrameworkElement focused)
                focused.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

            // Checking the form may also append an extension to ExportPath and ask about
            // overwriting. A null result means it has already stopped and told the user why.
            XmlMastersExportInfoDTO dto = writeData2Object();
            if (dto == null) return; // validation prompt already shown

            // Declining here shows the stop message and returns before anything is locked, so no
            // cleanup is needed.
            if (!PopupService.Instance.AskYesNo(
                    "Export process is going to start. Do you wish to continue ?",
                    "Start Data Export ?"))
            {
                PopupService.Instance.ShowError("Could not Export Data !", "Data Export stopped by user.");
                return;
            }

            // These steps are undone in the finally block at the end of the method.
            IsProcessing = true;
            ProgressStatus = "Exporting Masters Data";
            ProgressPercent = 0;
            // A new token source is made for each run; its token is handed to
            // ExportMastersData2XML and the Esc handler cancels it.
            _cts = new CancellationTokenSource();

            // Lock the main app chrome (sidebar + top bar) while exporting.
            var mainWindow = System.Windows.Application.Current?.MainWindow as MainWindow;
            // The sidebar and top bar are disabled through their view models, so the user cannot
            // navigate away mid-export.
            setShellChromeEnabled(false);

            var svc = new DataExchangeXMLService();
            // The service calls this callback for a failed record. The popup offers Skip, Skip All
            // and Abort Export, and its result is returned to the service.
            svc.ExportErrorPrompt = msg =>
                PopupService.Instance.GetOption3("Could not Export " + msg,
                    "Skip", "Skip All", "Abort Export", "Could Not Export !!!", 1);

            // Updates are throttled: the handler changes the bar only when at least 40 ms have
            // passed since the last update it applied.
            var progressSw = Stopwatch.StartNew();
            svc.ExportProgress += (cur, total, message) =>
            {
                if (progressSw.ElapsedMilliseconds >= 40)
                {
                    // Writing spans 10 to 100 percent. With cur 50 of total 200, the bar shows 10
                    // + 50 × 90 / 200 = 32.5, and a zero total holds it at 10.
                    ProgressPercent = total > 0 ? 10 + cur * 90.0 / total : 10;
                    ProgressStatus = message;
                    ComEventSink.DoEvents();
                    progressSw.Restart();
                }
            };

            // Esc with focus in the main window asks to stop the export.
            bool stopPromptOpen = false;
            // stopPromptOpen blocks a second stop prompt while the first is open. The finally
            // block resets the flag even if the popup throws.
            KeyEventHandler escHandler = (s, e) =>
            {
                if (e.Key != Key.Escape || !IsProcessing || stopPromptOpen) return;
                e.Handled = true;
                stopPromptOpen = true;
                try
                {
                    // Confirming only cancels the token passed to ExportMastersData2XML; how soon
                    // the export stops depends on that method.
                    if (PopupService.Instance.AskYesNo(
                            "Are you sure you want to stop Data Export? ", "Stop Data Export"))
                        _cts?.Cancel();
                }
                finally { stopPromptOpen = false; }
            };
            // The handler is attached to the main window's PreviewKeyDown and removed in the
            // finally block. Without a main window, Esc cancellation is not wired.
            if (mainWindow != null) mainWindow.PreviewKeyDown += escHandler;
            ComEventSink.DoEvents();

            // success stays false unless ExportMastersData2XML returns true, and exportLog gets
            // the service's message through its ref parameter.
            bool success = false;
            string exportLog = "";
            try
            {
                CancellationToken token = _cts.Token;

                // Build the records up front; this fills the first part of the progress bar.
                List<DataExchangeXMLService.MasterBatch> batches;
                try
                {
                    // Build progress maps onto 0 to 8 percent; for example, 30 of 120 gives 30 × 8
                    // / 120 = 2.
                    batches = svc.BuildWorkList(dto, (doneT, totalT) =>
                    {
                        ProgressPercent = totalT > 0 ? doneT * 8.0 / totalT : 0;
                        ComEventSink.DoEvents();
                    });
                }
                catch (Exception ex)
                {
                    PopupService.Instance.ShowError("Could not Export Data", "Could not read masters: " + ex.Message);
                    // Returning here still runs the outer finally, so the form and chrome are
                    // unlocked after a failed build.
                    return;
                }

                // Profit and loss figures are needed when closing balances are exported.
                if (dto.ExportMastersClosingBal && !dto.ExportRevenueAccounts)
                {
                    // The bar is set to 9 while the report runs. populatePLReportValues catches
                    // its own errors, so a report failure does not stop the export.
                    ProgressPercent = 9;
                    ComEventSink.DoEvents();
                    populatePLReportValues(dto);
                }

                // Register and Revoke are paired in try/finally, so Revoke runs even if the export
                // throws.
                ComMessageFilter.Register();
                try
                {
                    success = svc.ExportMastersData2XML(dto, batches, token, ref exportLog);
                }
                finally
                {
                    ComMessageFilter.Revoke();
                }

                if (success)
                {
                    // The form's choices are saved only after a successful export; a failed export
                    // keeps the previous config.
                    writeConfigData(); // persist form selections

                    if (CompressExportedFile)
                    {
                        try
                        {
                            // Compression starts from the .DAT file the service wrote. A failure
                            // is shown, but the export is still reported as a success below.
                            DataExchangeXMLService.CompressToZip(dto.FileName);
                        }
                        catch (Exception zex)
                        {
                            PopupService.Instance.ShowError("Could not Export Data !",
                                "Could not Compress Exported File ! " + zex.Message);
                        }
                    }

                    // Audit log entry for the export.
                    try
                    {
                        BusyObj.os.SaveDataImportExportUserLog("M02-05-02-01-01", "", 3, "");
                    }
                    catch { /* audit log must never affect the user-visible export result */ }

                    // Capture the error log path for the success callback.
                    string capturedLog = svc.Errors.Count > 0 ? writeExportErrorLog(svc.Errors) : null;

                    // The callback passed to ShowSuccess offers the error log when one was
                    // written, then raises CloseRequested. capturedLog is null when there were no
                    // errors or the log could not be written, which skips the question.
                    PopupService.Instance.ShowSuccess(
                        "Data Exported !", "Data Exported Successfully !!!",
                        () =>
                        {
                            // Offer the error file before closing the tab.
                            if (!string.IsNullOrEmpty(capturedLog) &&
                                PopupService.Instance.AskYesNo(
                                    "Some Errors Have Been Encountered During Export Process. Would You Like to View the Error File ?",
                                    "Show Errors !"))
                            {
                                try { Process.Start(capturedLog); } catch { /* file access only */ }
                            }
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                        });
                }
                else
                {
                    // exportLog, filled by the service, is shown as the reason when it is not
                    // empty.
                    PopupService.Instance.ShowError("Could not Export Data", string.IsNullOrEmpty(exportLog) ? "Export failed." : exportLog);
                }
            }
            catch (Exception ex)
            {
                // Any other exception from the export path is reported here instead of leaving the
                // command.
                PopupService.Instance.ShowError("Could not Export Data", ex.Message);
            }
            finally
            {
                // Cleanup reverses the setup: it detaches Esc, unlocks the chrome, releases the
                // form and disposes the token source. This also runs after the early return on a
                // build failure.
                if (mainWindow != null) mainWindow.PreviewKeyDown -= escHandler;
                setShellChromeEnabled(true); // always unlock the chrome, even on cancel/failure
                IsProcessing = false;
                _cts?.Dispose();
                _cts = null;
            }
        }

        /// <summary>Enables or disables the main window's sidebar and top bar.</summary>
        private static void setShellChromeEnabled(bool enabled)
        {
            // Missing view models are skipped, so this does nothing when the main window's view
            // model or its bars are not available.
            MainWindowViewModel vm = MainWindowViewModel.Instance;
            if (vm?.sideBarViewModel != null) vm.sideBarViewModel.IsSidebarEnabled = enabled;
            if (vm?.topBarViewModel != null) vm.topBarViewModel.IsTopBarEnabled = enabled;
        }

        /// <summary>Collects closing stock per account and the nett profit or loss from the profit and loss report.</summary>
        private void populatePLReportValues(XmlMastersExportInfoDTO dto)
        {
            // Any exception leaves ClosingStockByAcc, NettProfitLoss and PLReportRan unassigned,
            // because all three are set only after the report has been read in full.
            try
            {
                // Map the export date to its financial-year month.
                int finMonthNo = CommonFnc.Actual2FinMonth(dto.ExportDate.Month, CompSettings.BegDate, 0);

                // The options request a profit and loss run from month 1 up to the export date's
                // financial month, ending on the export date itself.
                Controller.DTOs.RepOptionsDTO repOpt = new Controller.DTOs.RepOptionsDTO();
                CommonFnc.initRepOptFields(repOpt, false);
                repOpt.ProjectName = "BM2LA";
                repOpt.CsrName = "CSR_ProfitLoss";
                repOpt.RepID = 1;
                repOpt.Int1 = 1;
                repOpt.ReportDateMode = 1;
                repOpt.StartMonth = 1;
                repOpt.EndMonth = finMonthNo;
                repOpt.FinMonthNo = finMonthNo;
                repOpt.EndDate = dto.ExportDate;
                repOpt.ShowBifurcation = true;
                repOpt.UpdateStock = true;

                // Closing stock keyed by account code; a later row with the same code overwrites
                // the earlier value.
                Dictionary<long, double> plStockMap = new Dictionary<long, double>();
                // Positive for profit and negative for loss. It stays 0 if neither label appears
                // in the report.
                double plNettProfitLoss = 0;

                // The recordset is dynamic, so its member names are bound, and any errors in them
                // surface, only at run time.
                dynamic rsPL = new Controller.Reports.ReportsService().getRecordsetFromBusyScreenReport(repOpt);
                if (rsPL != null)
                {
                    // Some providers return RecordCount=-1 until the rows are walked.
                    try { rsPL.MoveLast(); }
                    catch { /* empty recordset/provider quirks: carry on */ }
                    try { rsPL.MoveFirst(); }
                    catch { }

                    // RecordCount is read after the moves above; a count of 0 or less skips
                    // reading altogether.
                    int rowCount = (int)rsPL.RecordCount;
                    if (rowCount > 0)
                    {
                        rsPL.MoveFirst();
                        // Map field names onto their column index for the row reader's lookups.
                        int fieldCount = (int)rsPL.Fields.Count;
                        // Names are matched case-insensitively, and the first column wins when a
                        // name repeats.
                        Dictionary<string, int> fieldIndex = new Dictionary<string, int>(fieldCount, StringComparer.OrdinalIgnoreCase);
                        for (int f = 0; f < fieldCount; f++)
                        {
                            string fname = (string)rsPL.Fields[f].Name;
                            if (!fieldIndex.ContainsKey(fname)) fieldIndex[fname] = f;
                        }
                        // GetRows(rowCount) takes every row into a two-dimensional array, which
                        // DaoRowReader walks by field name through fieldIndex.
                        var reader = new Controller.Reports.DaoRowReader((object[,])rsPL.GetRows(rowCount), fieldIndex);
                        while (!reader.EOF)
                        {
                            // Rows matching both test values are stock rows. Every other row is
                            // checked for the profit or loss label instead.
                            if (reader.GetInt("I3") == -1 && reader.GetLong("L3") == 115)
                            {
                                // L2=AccCode, D2=closing stock for that account
                                plStockMap[reader.GetLong("L2")] = reader.GetDouble("D2");
                            }
                            else
                            {
                                string d1 = (reader.GetString("C1") ?? "").Trim();
                                string d2 = (reader.GetString("C2") ?? "").Trim();
                                // Profit is read from D1 when C1 says "Nett Profit", and a loss
                                // from D2 when C2 says "Nett Loss", negated, so a D2 of 500 yields
                                // -500. Across rows, the last match wins.
                                if (d1 == "Nett Profit")
                                    plNettProfitLoss = reader.GetDouble("D1");
                                else if (d2 == "Nett Loss")
                                    plNettProfitLoss = -reader.GetDouble("D2");
                            }
                            reader.MoveNext();
                        }
                    }
                }

                // The figures are stored only at this point, so the export sees either complete
                // values or none.
                dto.ClosingStockByAcc = plStockMap;
                dto.NettProfitLoss = plNettProfitLoss;
                dto.PLReportRan = true;
            }
            catch (Exception) { /* report failure: export continues without P&L figures */ }
        }

        /// <summary>
        /// Builds the export DTO from form state, running the validation rules
        /// (path present, at least one master, entry-date logic, closing date in window).
        /// Returns null — after showing the field-invalid prompt — when validation fails.
        /// </summary>
        private XmlMastersExportInfoDTO writeData2Object()
        {
            // Checks run in a fixed order and the first failure shows its message and returns
            // null, so the user sees only one problem at a time.
            if (string.IsNullOrWhiteSpace(ExportPath))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid file name.", "Could Not Export !!");
                return null;
            }
            // The trimmed copy is used for every later check on the name; ExportPath itself is
            // rewritten only if an extension is appended.
            string expPath = ExportPath.Trim();
            // A folder path with no file name is never a valid export destination.
            if (expPath.EndsWith("\\") || expPath.EndsWith("/") || Directory.Exists(expPath))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid file name.", "Could Not Export !!");
                return null;
            }
            // Only the part after the last slash is tested for a dot. For example, C:\Exp\data
            // gets .DAT, or .ZIP when compressed, and ExportPath is updated so the form shows the
            // final name.
            if (expPath.Substring(expPath.LastIndexOfAny(new[] { '\\', '/' }) + 1).IndexOf('.') < 0)
                ExportPath = expPath += CompressExportedFile ? ".ZIP" : ".DAT";

            // The service is always given a .DAT name. For a compressed export the .ZIP is made
            // from it afterwards, so C:\Exp\m.ZIP becomes C:\Exp\m.DAT here.
            var dto = new XmlMastersExportInfoDTO
            {
                FileName = forceDatExtension(expPath)
            };

            // Account — group is optional, validated when scope = Group.
            if (!addMaster(dto, AccountEnabled, MasterConstants.ACC_MAST, IsAccountGroupVisible ? AccountSelectGroup : null, MasterConstants.AGRP_MAST, "Account group"))
                return null;
            // Account Group master has no parent-group choice.
            if (!addMaster(dto, AccountGroupEnabled, MasterConstants.AGRP_MAST, null, 0, null)) return null;
            // The salesman row uses BROKER_MAST and has no group selector.
            if (!addMaster(dto, SalesmanEnabled, MasterConstants.BROKER_MAST, null, 0, null)) return null;

            // Item — group is optional, validated when scope = Group.
            if (!addMaster(dto, ItemEnabled, MasterConstants.ITEM_MAST, IsItemGroupVisible ? ItemSelectGroup : null, MasterConstants.IGRP_MAST, "Item Group")) return null;
            // Item Group has no parent-group choice, so it is added with code 0 whenever ticked.
            if (!addMaster(dto, ItemGroupEnabled, MasterConstants.IGRP_MAST, null, 0, null)) return null;

            // Warehouse — group is optional, validated when scope = Group.
            if (!addMaster(dto, WarehouseEnabled, MasterConstants.MC_MAST, IsWarehouseGroupVisible ? WarehouseSelectGroup : null, MasterConstants.MCGRP_MAST, "Material Center Group")) return null;
            // Warehouse Group likewise has no group of its own.
            if (!addMaster(dto, WarehouseGroupEnabled, MasterConstants.MCGRP_MAST, null, 0, null)) return null;

            // Each call adds one XmlMastDetDTO when its checkbox is ticked. The order of these
            // calls is the order of MasterDetCol, which differs from the MastRow order used for
            // the saved config.
            if (!addMaster(dto, BillSundryEnabled, MasterConstants.BS_MAST, null, 0, null)) return null;
            if (!addMaster(dto, UnitEnabled, MasterConstants.UNIT_MAST, null, 0, null)) return null;
            if (!addMaster(dto, SalesTypeEnabled, MasterConstants.ST_MAST, null, 0, null)) return null;
            if (!addMaster(dto, PurchaseTypeEnabled, MasterConstants.PT_MAST, null, 0, null)) return null;
            if (!addMaster(dto, TdsCategoryEnabled, MasterConstants.TDS_MAST, null, 0, null)) return null;
            if (!addMaster(dto, TaxCategoryEnabled, MasterConstants.TAX_CATEGORY_MAST, null, 0, null)) return null;
            if (!addMaster(dto, DiscStructureEnabled, MasterConstants.DS_MAST, null, 0, null)) return null;
            if (!addMaster(dto, MarkupStructureEnabled, MasterConstants.MS_MAST, null, 0, null)) return null;
            if (!addMaster(dto, SchemeEnabled, MasterConstants.SCHEME_MAST, null, 0, null)) return null;

            // Unticked masters add nothing, so an empty collection means no master was ticked.
            if (dto.MasterDetCol.Count < 1)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Please select at least one master to export data.",
                    "Can't Proceed !");
                return null;
            }

            if (IsEntryDateFilter)
            {
                // Filtering by entry date requires MaintainCheckList, the same setting exposed as
                // AuditTrailAvailable.
                if (!CompSettings.MaintainCheckList)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "'Maintain Audit Trail' option is not enabled, so the masters data can not be exported on the basis of 'Entry Date'.",
                        "Could Not Export !!");
                    return null;
                }
                // At least one of created or modified must be chosen; either one alone is enough.
                if (!MasterCreated && !MasterModified)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Please select either 'Masters Created' or 'Masters Modified' option, otherwise there is nothing to be exported in masters.",
                        "Could Not Export !!");
                    return null;
                }
                // Blank and unparseable text both give null, and both are reported as a blank
                // date.
                DateTime? start = parseDate(StartDate);
                DateTime? end = parseDate(EndDate);
                if (!start.HasValue)
                {
                    PopupService.Instance.FieldInvalidMsg("Entry Start Date is Blank.", "Invalid Date !!");
                    return null;
                }
                if (!end.HasValue)
                {
                    PopupService.Instance.FieldInvalidMsg("Entry End Date is Blank.", "Invalid Date !!");
                    return null;
                }
                // Equal dates are allowed; only a start date after the end date is rejected.
                if (start.Value > end.Value)
                {
                    PopupService.Instance.FieldInvalidMsg("Ending date should not be before the starting date.", "Invalid Date !!");
                    return null;
                }
                dto.EntryDateSelected    = true;
                dto.StartDate            = start.Value;
                dto.EndDate              = end.Value;
                dto.IncludeMastersCreated  = MasterCreated;
                dto.IncludeMastersModified = MasterModified;
            }

            if (IsClosingBalance)
            {
                // A missing date shows a generic message. A parsed date that ValidDateInCurFY
                // rejects shows the message that method returns in msg.
                DateTime? balanceDate = parseDate(BalanceDate);
                string msg = "";
                if (!balanceDate.HasValue ||
                    !CommonFunctions.ValidDateInCurFY(balanceDate.Value, "Date", out msg))
                {
                    PopupService.Instance.FieldInvalidMsg(
                        balanceDate.HasValue ? msg : "Please enter a valid 'As on Date'.",
                        "Invalid Data !");
                    return null;
                }
                dto.ExportMastersClosingBal = true;
                dto.ExportRevenueAccounts   = ExportRevenueAccount;
                dto.ExportDate              = balanceDate.Value;
            }
            else
            {
                // In opening-balance mode, ExportDate and ExportRevenueAccounts are not set on the
                // DTO.
                dto.ExportMastersClosingBal = false;
            }

            // Detail options are copied as they stand; the Account and Item setter cascades are
            // what tie them to availability.
            dto.ExportBills              = BillByBillReference;
            dto.ExportUnclearedEntries   = UnclearBankEntries;
            dto.ExportBatch              = BatchDetails;
            dto.ExportParam              = ParametrizeDetails;
            dto.ExportSerialNo           = SerialNoDetails;
            dto.ExportMRP                = MrpDetails;

            // A plain file name without a folder is rejected.
            if (ExportPath.IndexOf('\\') < 0)
            {
                // Checks ExportPath for a backslash after any extension was appended. Because it
                // comes after the master and date checks, those messages appear first.
                PopupService.Instance.FieldInvalidMsg("Please specify complete path for the file.", "Could Not Export !!");
                return null;
            }

            string folderPath;
            try { folderPath = Path.GetDirectoryName(dto.FileName); }
            catch { folderPath = null; } // unparsable path → reported as invalid below
            // The folder is taken from the .DAT name and must already exist; it is not created
            // here.
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                PopupService.Instance.FieldInvalidMsg("Please specify a valid file path.", "Could Not Export !!");
                return null;
            }
            // For a compressed export the existence check targets the final .ZIP, not the .DAT
            // made on the way: C:\Exp\m.DAT is tested as C:\Exp\m.ZIP.
            if (File.Exists(CompressExportedFile ? dto.FileName.Substring(0, dto.FileName.Length - 4) + ".ZIP" : dto.FileName)
                && !PopupService.Instance.AskYesNo(
                    "The specified file already exists. If you continue, the file will be overwritten. Would you like to continue?",
                    "File Already Exists"))
            {
                // Declining the overwrite shows a stop message, and the null return keeps
                // onExportAsync from asking its start question.
                PopupService.Instance.FieldInvalidMsg("Data Export stopped by user.", "Could Not Export !!");
                return null;
            }

            return dto;
        }

        /// <summary>
        /// Returns true when the master is skipped or added. It returns false only when a group
        /// name was given but does not resolve, and callers stop at the first false.
        /// </summary>
        private bool addMaster(XmlMastersExportInfoDTO dto, bool enabled, int masterType, string groupName, int groupMasterType, string label)
        {
            // An unticked master is skipped but counts as valid, so the chain of calls goes on.
            if (!enabled) return true;
            long grpCode = 0;
            if (!string.IsNullOrWhiteSpace(groupName))
            {
                // The lookup uses the group's own master type, such as AGRP_MAST for an account
                // group, and a result of 0 is treated as not found.
                grpCode = MasterHelper.MasterName2CodeIfExist(groupName.Trim(), groupMasterType);
                if (grpCode == 0)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "Please specify a valid " + label + " name.",
                        "Invalid Data !!");
                    return false;
                }
            }
            // GrpCode 0 means the master is exported without a group restriction.
            dto.MasterDetCol.Add(new XmlMastDetDTO { MasterType = masterType, GrpCode = grpCode });
            return true;
        }

        /// <summary>Parses dates in dd-MM-yyyy, d-M-yyyy or dd/MM/yyyy format.</summary>
        private static DateTime? parseDate(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            // The formats are exact and culture-invariant: a single-digit day and month are
            // accepted only with dashes, and the slash form needs two digits for each.
            string[] fmts = { "dd-MM-yyyy", "d-M-yyyy", "dd/MM/yyyy" };
            // Any text that fits no format gives null, which callers treat as blank or fall back
            // from.
            return DateTime.TryParseExact(s.Trim(), fmts, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                ? d
                : (DateTime?)null;
        }

        /// <summary>
        /// Writes the export errors to a log file, one error per line. Returns the path of the
        /// written file, or null if writing failed (the caller still shows the success popup).
        /// </summary>
        private static string writeExportErrorLog(System.Collections.Generic.IReadOnlyList<string> errors)
        {
            try
            {
                // The using block disposes the logger after FilePath is read. Any exception,
                // including one from Begin or WriteLine, returns null instead.
                using (var logger = new ImportErrorLogger("ExportLog",
                           " List of Errors Encountered During Data Export "))
                {
                    logger.Begin();
                    foreach (string e in errors)
                        logger.WriteLine(e);
                    // This path is what the success popup opens through Process.Start when the
                    // user asks to see the errors.
                    return logger.FilePath;
                }
            }
            catch { return null; }
        }

        /// <summary>Replaces a .ZIP or .DAT extension with .DAT, or appends .DAT otherwise.</summary>
        private static string forceDatExtension(string path)
        {
            // Matches case-insensitively and writes the result in uppercase, so m.zip or m.dat
            // become m.DAT. Any other name gets .DAT appended, so m.txt becomes m.txt.DAT.
            path = path.Trim();
            if (path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                || path.EndsWith(".dat", StringComparison.OrdinalIgnoreCase))
                return path.Substring(0, path.Length - 4) + ".DAT";
            return path + ".DAT";
        }

        private void onBrowse()
        {
            // Only a folder is chosen in the dialog; the file name is then generated from the
            // company name, today's date and the filter mode.
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "Select export destination folder";
                dialog.ShowNewFolderButton = true;

                // Pre-select the current path's folder if it exists.
                try
                {
                    // Path.GetDirectoryName can throw on a malformed path, which the catch below
                    // turns into the dialog's default start folder.
                    string currentDir = Path.GetDirectoryName(ExportPath ?? "");
                    if (!string.IsNullOrWhiteSpace(currentDir) && Directory.Exists(currentDir))
                        dialog.SelectedPath = currentDir;
                }
                catch { /* path no longer valid → fall back to default */ }

                // Cancelling the dialog leaves ExportPath exactly as it was.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string folder = dialog.SelectedPath;
                    // A trailing backslash is added so that folder plus file name form a full
                    // path, which writeData2Object later requires.
                    if (!folder.EndsWith("\\")) folder += "\\";

                    // Default filename: <company>_<yyyyMMdd>_MS<ddMMyyyy or All><ext>.
                    string company = CompSettings.CompanyShortName;
                    // With a blank company short name, the prefix is just today's date as yyyyMMdd
                    // followed by an underscore.
                    string prefix  = (string.IsNullOrWhiteSpace(company) ? "" : company.Trim() + "_")
                                     + DateTime.Now.ToString("yyyyMMdd") + "_";
                    // The extension follows the current compression choice, so it matches what
                    // syncExportPathExtension would set.
                    string ext     = CompressExportedFile ? ".ZIP" : ".DAT";
                    string suffix;
                    if (IsEntryDateFilter)
                    {
                        // In filter mode the file is named after the start date, or today's date
                        // when the start date does not parse; otherwise the suffix is MSAll.
                        DateTime startDt = parseDate(StartDate) ?? DateTime.Now;
                        suffix = "MS" + startDt.ToString("ddMMyyyy") + ext;
                    }
                    else
                    {
                        suffix = "MSAll" + ext;
                    }

                    string fileName = prefix + suffix;
                    // This replaces the whole typed path, including any file name the user had
                    // entered.
                    ExportPath = folder + fileName;
                }
            }
        }
    }
}
