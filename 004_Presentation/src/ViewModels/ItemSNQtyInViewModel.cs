/*
 * Backs a popup grid where the user enters one serial number per unit of an item, then checks the
 * list and hands it back to the caller. A SetData overload must run first. It fills _inputData,
 * sizes the grid to the absolute main quantity, works out unit prices, loads or auto-generates
 * serials into SerialDetails, and records the starting alt total. While the popup is open, the
 * View pushes edits through UpdateSerialDetailFromGrid, OnColumnEntryDone and SetCurrentGridRow.
 * Commands fill rows by auto numbering, by a continuous range from a child popup, or by repeating
 * a serial. OK runs SaveRecord, which turns the grid into DTOs, validates and prices them through
 * ItemSerialNoService, then raises RequestClose; the caller reads SerialNoInput or GetData
 * afterwards.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Controller.Interfaces;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CfgConstants = Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Item Serial Number Quantity Input Popup (SCR159)
    /// Handles grid behavior, auto/manual numbering, and all validations
    /// </summary>
    public partial class ItemSNQtyInViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fields

        private Controller.DTOs.ItemDTO _itemDto;
        private Controller.DTOs.OPMCStockDetail _mcStockDetail;
        private double _requiredMainQty;
        private double _requiredAltQty;
        private string _mcName;
        
        // Processing flags
        private bool _loadingDb;
        /// <summary>
        /// Set true while LoadDataFromInput and SaveRecord run; the OK, generate, pick-last and
        /// generate-next predicates return false while it is set, so these commands can't start in
        /// the middle of a load or a save.
        /// </summary>
        private bool _processing;
        
        // Row management
        private int _maxRows;
        
        // Pricing
        private double _mainPrice;
        /// <summary>
        /// This and _mainPrice are computed once in SetData from Amount and the quantities, then
        /// passed to PrepareForSave on save. When Amount is zero SetData leaves both untouched.
        /// </summary>
        private double _altPrice;
        
        // Totals
        private double _totalAltQty;
        private double _totalQty;
        
        // Tracking old values for modification detection
        private double _oldTotalQty;
        private DateTime _oldDate;
        private int _oldColInGridSrNo;
        
        // Item serial number input configuration
        private ItemSerialNoInput _serialNoInput;
        
        // Master Service Repository for fresh data queries
        private IMasterServiceRepository _masterRepository;
        
        // Item serial number collection (to pass back)
        private List<ItemSerialNoDetail> _itemSrNo;
        
        // Current row at cursor position (set from View when cursor moves)
        private int _currentGridRow;
        
        // Nested popup state (prevents Cancel from closing parent when child popup is open)
        private bool _isNestedPopupOpen;

        // SCR159 additions — typed service + DTO fields
        private readonly ItemSerialNoService _serialNoService;
        /// <summary>
        /// The working input every method reads; it is null until a SetData overload runs.
        /// SerialNoInput exposes this same instance, and SaveRecord replaces its ItemSerialNoArr
        /// with the priced list.
        /// </summary>
        private ItemSerialNoInputDTO? _inputData;
        /// <summary>
        /// Set only by the ItemSerialNoInput overload of SetData; SaveRecord writes the saved rows
        /// back into its ItemSerialNoArr so a caller holding that model sees the result.
        /// </summary>
        private ItemSerialNoInput? _originalInput;
        private ItemDTO? _itemMast;
        private VchConfigDTO? _vchConfig;
        /// <summary>
        /// Recomputed by UpdateTotalAltQty from every grid row; isFullyAdjusted compares it with
        /// the requested main quantity.
        /// </summary>
        private double _totalMainQty;
        /// <summary>
        /// True only while the main SetData runs; it stops UpdateSerialDetailFromGrid from forcing
        /// MainQty to 1 on rows written during loading.
        /// </summary>
        private bool _loadingData;
        private bool _isConfirmed;
        private bool _entryDone;
        
        // Display-only properties
        private string _srNoInfo;
        private string _mainQtyInfo;
        private string _totalDisplay;
        private bool _enableBarcodeReading;
        private string _warrantyMonths;
        private string _statusBarText;
        private string _barcodeNote;
        
        // Column visibility
        private bool _showAltQtyColumn;
        private bool _showMRPColumn;
        private bool _showSalePriceColumn;
        private bool _showDescriptionColumns;
        private bool _showBarcodeCheckbox;

        // Numbering state
        private bool _isAutoNumbering;
      
        // Button texts
        private string _generateButtonText = "Generate Serial No";
       
        // Edit permissions
        private bool _canEditGrid;
        private bool _canGenerateSerialNo;
        private bool _showWarrantySection;
        private bool _showWarrantyMessage;
        private bool _canGenerateSerial;
        private string _cantChangeMsg;
        #endregion

        #region Events

        public event PropertyChangedEventHandler? PropertyChanged;
        public event EventHandler? AfterSetData;
        public event EventHandler? BeforeSave;
        public event EventHandler? RequestGenerateSerialNo;
        public event EventHandler<RowNavigationEventArgs>? RequestRowNavigation;
        /// <summary>
        /// Raised by generateSerialNoExecute in manual mode so the window can show the range popup;
        /// the window reports back through HandleAutoGenPopupResult with the same row index.
        /// </summary>
        public event EventHandler<GenerateSerialNoEventArgs>? RequestOpenAutoGenPopup;

        /// <summary>
        /// CallerMemberName would fill the name when a setter calls this with no argument; the
        /// setters here pass nameof explicitly, which yields the same string.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Gets or sets whether a nested popup (ItemSerialNumberFrm or AddDescPreScr) is currently open.
        /// This is used to disable Cancel button in parent when child popup is open.
        /// </summary>
        public bool IsNestedPopupOpen
        {
            get => _isNestedPopupOpen;
            set
            {
                // Notifies only on a real change, so bindings that disable Cancel are not
                // re-evaluated when the same value is set twice.
                if (_isNestedPopupOpen != value)
                {
                    _isNestedPopupOpen = value;
                    onPropertyChanged(nameof(IsNestedPopupOpen));
                }
            }
        }

        /// <summary>
        /// Sets the current row at cursor position.
        /// Called by the View when the row cursor moves.
        /// </summary>
        public void SetCurrentGridRow(int row)
        {
            // Out-of-range indexes such as -1 are ignored and the previous row is kept;
            // GetCurrentRow consults this stored row first.
            if (row >= 0 && row < SerialDetails.Count)
            {
                _currentGridRow = row;
            }
        }

        /// <summary>
        /// Indicates whether the user confirmed the entry (Save was successful).
        /// False means Cancel was clicked or popup was closed without saving.
        /// </summary>
        public bool IsConfirmed
        {
            // Set to true only at the end of a successful SaveRecord; Cancel does not change it.
            get => _isConfirmed;
            private set
            {
                if (_isConfirmed != value)
                {
                    _isConfirmed = value;
                    onPropertyChanged(nameof(IsConfirmed));
                }
            }
        }

      
        /// <summary>
        /// Indicates if entry has been successfully processed and serial nos are filled.
        /// </summary>
        public bool EntryDone
        {
            get => _entryDone;
            private set
            {
                if (_entryDone != value)
                {
                    _entryDone = value;
                    onPropertyChanged(nameof(EntryDone));
                }
            }
        }

        /// <summary>
        /// Gets the serial number input data with GridToCollection() called.
        /// Use this after dialog is closed to retrieve serial numbers instead of MyCollection().
        ///
        /// Usage:
        ///   popup.ShowDialog();
        ///   var serialNoInput = popup.ViewModel.SerialNoInput;
        ///   if (serialNoInput.EntryDone) { /* serial numbers saved */ }
        /// </summary>
        public ItemSerialNoInputDTO? SerialNoInput => _inputData;

        #endregion

        #region Display Properties

        /// <summary>
        /// TopMenu for the TopBarMenu UserControl in XAML header
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; } = default!;

        /// <summary>
        /// The text properties from here on raise PropertyChanged on every assignment, even when
        /// the value is unchanged; SetupDisplayInfo, SetupStatusBar and the grid loaders assign
        /// them.
        /// </summary>
        public string SrNoInfo
        {
            get => _srNoInfo;
            set
            {
                _srNoInfo = value;
                onPropertyChanged(nameof(SrNoInfo));
            }
        }

        public string MainQtyInfo
        {
            get => _mainQtyInfo;
            set
            {
                _mainQtyInfo = value;
                onPropertyChanged(nameof(MainQtyInfo));
            }
        }

        public string TotalDisplay
        {
            get => _totalDisplay;
            set
            {
                _totalDisplay = value;
                onPropertyChanged(nameof(TotalDisplay));
            }
        }

        /// <summary>
        /// Compared before assignment, so the change handler runs only when the flag flips.
        /// ValidateRow passes this flag to ValidateSingleRow, so toggling it changes how single
        /// rows are checked.
        /// </summary>
        public bool EnableBarcodeReading
        {
            get => _enableBarcodeReading;
            set
            {
                if (_enableBarcodeReading != value)
                {
                    _enableBarcodeReading = value;
                    onPropertyChanged(nameof(EnableBarcodeReading));
                    OnBarcodeReadingChanged();
                }
            }
        }

        public string WarrantyMonths
        {
            get => _warrantyMonths;
            set
            {
                _warrantyMonths = value;
                onPropertyChanged(nameof(WarrantyMonths));
            }
        }

        public string StatusBarText
        {
            get => _statusBarText;
            set
            {
                _statusBarText = value;
                onPropertyChanged(nameof(StatusBarText));
            }
        }

        public string BarcodeNote
        {
            get => _barcodeNote;
            set
            {
                _barcodeNote = value;
                onPropertyChanged(nameof(BarcodeNote));
            }
        }

        public string GenerateButtonText
        {
            get => _generateButtonText;
            set
            {
                _generateButtonText = value;
                onPropertyChanged(nameof(GenerateButtonText));
            }
        }

        public bool ShowAltQtyColumn
        {
            get => _showAltQtyColumn;
            set
            {
                _showAltQtyColumn = value;
                onPropertyChanged(nameof(ShowAltQtyColumn));
            }
        }

        public bool ShowMRPColumn
        {
            get => _showMRPColumn;
            set
            {
                _showMRPColumn = value;
                onPropertyChanged(nameof(ShowMRPColumn));
            }
        }

        public bool ShowSalePriceColumn
        {
            get => _showSalePriceColumn;
            set
            {
                _showSalePriceColumn = value;
                onPropertyChanged(nameof(ShowSalePriceColumn));
            }
        }

        public bool ShowDescriptionColumns
        {
            get => _showDescriptionColumns;
            set
            {
                _showDescriptionColumns = value;
                onPropertyChanged(nameof(ShowDescriptionColumns));
            }
        }

        public bool ShowBarcodeCheckbox
        {
            get => _showBarcodeCheckbox;
            set
            {
                _showBarcodeCheckbox = value;
                onPropertyChanged(nameof(ShowBarcodeCheckbox));
            }
        }

        /// <summary>
        /// Also raises IsManualNumbering, because that property is derived from the same field and
        /// has no setter of its own to notify.
        /// </summary>
        public bool IsAutoNumbering
        {
            get => _isAutoNumbering;
            set
            {
                _isAutoNumbering = value;
                onPropertyChanged(nameof(IsAutoNumbering));
                onPropertyChanged(nameof(IsManualNumbering));
            }
        }

        public bool IsManualNumbering => !_isAutoNumbering;

        public bool CanEditGrid
        {
            get => _canEditGrid;
            set
            {
                _canEditGrid = value;
                onPropertyChanged(nameof(CanEditGrid));
            }
        }

        public bool CanGenerateSerialNo
        {
            get => _canGenerateSerialNo;
            set
            {
                _canGenerateSerialNo = value;
                onPropertyChanged(nameof(CanGenerateSerialNo));
            }
        }

        /// <summary>
        /// One element per grid row, rebuilt by InitializeGrid. Afterwards the row count stays at
        /// _maxRows, because deleting a row shifts contents up and blanks the last row rather than
        /// removing it.
        /// </summary>
        public ObservableCollection<SerialDetailViewModel> SerialDetails { get; set; }

        public bool ShowWarrantySection
        {
            get => _showWarrantySection;
            set
            {
                if (_showWarrantySection != value)
                {
                    _showWarrantySection = value;
                    onPropertyChanged(nameof(ShowWarrantySection));
                }
            }
        }

        public bool ShowWarrantyMessage
        {
            get => _showWarrantyMessage;
            set
            {
                if (_showWarrantyMessage != value)
                {
                    _showWarrantyMessage = value;
                    onPropertyChanged(nameof(ShowWarrantyMessage));
                }
            }
        }

        public bool CanGenerateSerial
        {
            get => _canGenerateSerial;
            set
            {
                if (_canGenerateSerial != value)
                {
                    _canGenerateSerial = value;
                    onPropertyChanged(nameof(CanGenerateSerial));
                }
            }
        }

        public string CantChangeMsg
        {
            get => _cantChangeMsg;
            set
            {
                if (_cantChangeMsg != value)
                {
                    _cantChangeMsg = value;
                    onPropertyChanged(nameof(CantChangeMsg));
                }
            }
        }

        private void updateVisibilityProperties()
        {
            if (_serialNoInput == null)
            {
                ShowWarrantySection = true;
                ShowWarrantyMessage = true;
                ShowBarcodeCheckbox = true;
                CanEditGrid = true;
                CanGenerateSerial = true;
                return;
            }

            ShowWarrantySection = _serialNoInput.WarrantyRequired;
            ShowWarrantyMessage = _serialNoInput.WarrantyRequired && _serialNoInput.VchType != (int)VchType.PurchaseChallan;

            // Previous year pending PC - restrict editing
            bool restricted = CfgConstants.CompSettings.BegFY != CfgConstants.CompSettings.CurFY &&
                              _serialNoInput.VchType == (int)VchType.PurchaseChallan;
            ShowBarcodeCheckbox = !restricted;
            CanEditGrid = !restricted;
            CanGenerateSerial = !restricted;

            if (restricted)
            {
                CantChangeMsg = CommonFnc.getCantChangeOpDetMsg();
                return;
            }
            CantChangeMsg = "";
        }

        #endregion

        #region Command Properties

        public ICommand OkCommand { get; set; } = default!;
        public ICommand CancelCommand { get; set; } = default!;
        public ICommand GenerateSerialNoCommand { get; set; } = default!;
        public ICommand PickLastSerialNoCommand { get; set; } = default!;
        public ICommand GenerateNextSerialNoCommand { get; set; } = default!;
        public ICommand DeleteRowCommand { get; set; } = default!;
        public ICommand SwitchToManualCommand { get; set; } = default!;

        #endregion

        #region Events for View Communication

        /// <summary>
        /// Event to request closing the popup window.
        /// True = user clicked OK/Save, False = user clicked Cancel.
        /// </summary>
        public event EventHandler<bool>? RequestClose;

        /// <summary>
        /// Event to request showing a message to the user.
        /// </summary>
        public event EventHandler<string>? ShowMessage;

        /// <summary>
        /// Event to request user confirmation (Yes/No). Returns true if user clicks Yes.
        /// </summary>
        public event Func<string, string, bool>? AskConfirmation;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the service without a repository and leaves _masterRepository null, so
        /// RepeatItemSerialNumber on row 0 can only use LastSerialNo unless the third SetData
        /// overload supplies a repository later.
        /// </summary>
        public ItemSNQtyInViewModel()
        {
            _serialNoService = new ItemSerialNoService();
            SerialDetails = new ObservableCollection<SerialDetailViewModel>();
            initializeTopMenu();
            initializeCommands();
            initializeDefaults();
        }

        /// <summary>
        /// Shares the repository with the service and keeps it for the fresh last-serial lookup in
        /// RepeatItemSerialNumber.
        /// </summary>
        public ItemSNQtyInViewModel(IMasterServiceRepository masterRepository)
        {
            _masterRepository = masterRepository;
            _serialNoService = new ItemSerialNoService(masterRepository);
            SerialDetails = new ObservableCollection<SerialDetailViewModel>();
            initializeTopMenu();
            initializeCommands();
            initializeDefaults();
        }

        private void initializeTopMenu()
        {
            // The header's back arrow is wired to the same handler as CancelCommand, so it closes
            // the popup with RequestClose(false).
            this.TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Input Serial No. wise Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(cancelCommandExecute)
                }
            };
        }

        private void initializeCommands()
        {
            // Each command pairs an action with a predicate. Several predicates read
            // _inputData.AutoNumReq, so the commands should only be queried after a SetData
            // overload has filled _inputData.
            OkCommand = new RelayCommand(okExecute, canOkExecute);
            CancelCommand = new RelayCommand(cancelCommandExecute);
            GenerateSerialNoCommand = new RelayCommand(generateSerialNoExecute, canGenerateSerialNoExecute);
            PickLastSerialNoCommand = new RelayCommand(pickLastSerialNoExecute, canPickLastSerialNoExecute);
            GenerateNextSerialNoCommand = new RelayCommand(generateNextSerialNoExecute, canGenerateNextSerialNoExecute);
            DeleteRowCommand = new RelayCommand(deleteRowExecute, canDeleteRowExecute);
            SwitchToManualCommand = new RelayCommand(switchToManualExecute, canSwitchToManualExecute);
        }

        private void initializeDefaults()
        {
            // Flags are written to their fields, so no notification is raised for them.
            // Permissions go through their properties, so bound controls start enabled.
            _entryDone = false;
            _processing = false;
            _loadingData = false;

            // Initialize permission defaults
            CanEditGrid = true;
            CanGenerateSerialNo = true;
            CanGenerateSerial = true;

            // Initialize barcode note
            BarcodeNote = "(To paste data from Excel, above option should be disabled)";
        }

        #endregion

        #region SCR159 - Data Binding Methods

        /// <summary>
        /// Sets the data for the Item Serial Number Input popup (SCR159 version).
        /// </summary>
        /// <param name="input">Serial number input data from calling module</param>
        /// <param name="itemMast">Item master data</param>
        /// <param name="vchConfig">Voucher configuration</param>
        public void SetData(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig)
        {
            // _loadingData is raised first and cleared as the last step, so grid writes made
            // during loading are not treated as user edits.
            _loadingData = true;
            _inputData = input;
            _itemMast = itemMast;
            _vchConfig = vchConfig;
            // Clears the done flag for this run. The next statement sizes the grid to the absolute
            // MainQty truncated to int, so -3 gives 3 rows and 2.7 gives 2.
            _entryDone = false;

            // Calculate max rows
            _maxRows = (int)Math.Abs(_inputData.MainQty);
            
            // Calculate prices
            if (!CommonFnc.ifZero(_inputData.Amount))
            {
                // Example: Amount 500 with MainQty 5 gives a main price of 100; with alt tracking
                // and AltQty 10 the alt price is 50; without alt tracking the alt price equals the
                // main price. Abs keeps prices positive for negative quantities.
                _mainPrice = Math.Abs(CommonFnc.divideNum(_inputData.Amount, _inputData.MainQty));
                if (_inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso)
                {
                    _altPrice = Math.Abs(CommonFnc.divideNum(_inputData.Amount, _inputData.AltQty));
                }
                else
                {
                    _altPrice = _mainPrice;
                }
            }

            // Adjust max rows if more serial numbers than main qty
            if (_inputData.ItemSerialNoArr.Count > _maxRows)
            {
                // When saved serials outnumber the quantity, the grid widens to hold them all. For
                // example, MainQty 3 with 5 saved serials shows 5 rows, so LoadCollectionToGrid's
                // Math.Min drops none.
                _maxRows = _inputData.ItemSerialNoArr.Count;
            }

            // Initialize LastSerialNo if null
            if (_inputData.LastSerialNo == null)
            {
                // Created empty so the later Clear, Add and Count calls on LastSerialNo need no
                // null checks.
                _inputData.LastSerialNo = new List<ItemSerialNoDataDTO>();
            }

            // For sales vouchers, disable auto numbering if numbering is manual
            if (_inputData.ManualNumbering)
            {
                // Manual numbering overrides the auto flag before the display setup reads
                // AutoNumReq, so the column flags, status bar and generate button all start in
                // manual mode.
                _inputData.AutoNumReq = false;
            }

            // Setup display info
            SetupDisplayInfo();
            
            // Setup column visibility
            SetupColumnVisibility();
            
            // Setup status bar hints
            SetupStatusBar();

            // Initialize grid with empty rows
            InitializeGrid();

            // Load existing serial number data
            LoadDataFromInput();
            
            // Track old quantity for change detection
            _oldTotalQty = _totalAltQty;

            // Setup edit permissions based on financial year and voucher type
            if (!IsCurrentFinancialYear() && _inputData.VchType == (int)VchType.PurchaseChallan)
            {
                // Previous year pending PC - restrict editing
                CanEditGrid = false;
                CanGenerateSerialNo = false;
                CanGenerateSerial = false;
            }
            else
            {
                CanGenerateSerial = true;
                CanGenerateSerialNo = true;
            }

            // Enable barcode scanning if configured
            EnableBarcodeReading = _inputData.PickFromBarCode && 
                                   _inputData.VchType != (int)VchType.PurchaseChallan;

            // Barcode reading was enabled just above only when the input asks for it and the
            // voucher is not a purchase challan. Clearing _loadingData here ends the load, so
            // later column edits count as user input.
            _loadingData = false;
        }

        /// <summary>
        /// Sets the data for the Item Serial Number Input popup (legacy overload with ItemMast).
        /// </summary>
        /// <param name="input">Serial number input data</param>
        /// <param name="itemMast">Item master data</param>
        public void SetData(ItemSerialNoInput input, ItemDTO itemMast)
        {
            // Convert to DTO for internal processing
            var inputDTO = new ItemSerialNoInputDTO
            {
                ItemName = input.ItemName,
                ItemAlias = input.ItemAlias,
                MCName = input.MCName,
                MainCurUnitName = input.MainCurUnitName,
                AltCurUnitName = input.AltCurUnitName,
                AltCurUnitReq = input.AltCurUnitReq,
                InputMode = input.InputMode,
                VchDate = input.VchDate,
                VchItemSN = input.VchItemSN,
                VchNo = input.VchNo,
                VchType = input.VchType,
                ManualNumbering = input.ManualNumbering,
                DefaultPricesAppliedOnSales = input.DefaultPricesAppliedOnSales,
                DefaultPricesAppliedOnPurc = input.DefaultPricesAppliedOnPurc,
                AutoNumReq = input.AutoNumReq,
                AutoNumStructure = input.AutoNumStructure,
                AutoNumVal = input.AutoNumVal,
                AutoNumFreq = input.AutoNumFreq,
                MainQty = input.MainQty,
                AltQty = input.AltQty,
                Amount = input.Amount,
                CFMode = input.CFMode,
                ConFactor = input.ConFactor,
                ItemMRP = input.ItemMRP,
                SalesPrice = input.SalesPrice,
                SerialNoChanged = input.SerialNoChanged,
                PickFromBarCode = input.PickFromBarCode,
                WarrantyRequired = input.WarrantyRequired,
                WarrantyMonths = input.WarrantyMonths
            };

            // Convert ItemSerialNoArr
            if (input.ItemSerialNoArr != null)
            {
                // Descriptions become an 11-slot array with slot 0 unused, the same layout
                // SetDescriptions and GetDescriptionsFromDetail use. A null ItemSerialNoArr or
                // LastSerialNo on the source is not copied.
                inputDTO.ItemSerialNoArr = input.ItemSerialNoArr.Select(d => new ItemSerialNoDataDTO
                {
                    Date = d.Date,
                    VchType = d.VchType,
                    VchNo = d.VchNo,
                    ItemCode = d.ItemCode,
                    MCCode = d.MCCode,
                    SerialNo = d.SerialNo,
                    VchItemSN = d.VchItemSN,
                    GridSN = d.GridSN,
                    AutoSrNo = d.AutoSrNo,
                    MainQty = d.MainQty,
                    AltQty = d.AltQty,
                    MRP = d.MRP,
                    SalesPrice = d.SalesPrice,
                    MainUnitPrice = d.MainUnitPrice,
                    AltUnitPrice = d.AltUnitPrice,
                    WarrantyMonth = d.WarrantyMonth,
                    WarrantyExpDate = d.WarrantyExpDate,
                    Remark = d.Remark,
                    Desc = ConvertDescriptionsToArray(d.Descriptions)
                }).ToList();
            }

            // Convert LastSerialNo
            if (input.LastSerialNo != null)
            {
                inputDTO.LastSerialNo = input.LastSerialNo.Select(d => new ItemSerialNoDataDTO
                {
                    Date = d.Date,
                    VchType = d.VchType,
                    VchNo = d.VchNo,
                    ItemCode = d.ItemCode,
                    MCCode = d.MCCode,
                    SerialNo = d.SerialNo,
                    VchItemSN = d.VchItemSN,
                    GridSN = d.GridSN,
                    AutoSrNo = d.AutoSrNo,
                    MainQty = d.MainQty,
                    AltQty = d.AltQty,
                    MRP = d.MRP,
                    SalesPrice = d.SalesPrice,
                    MainUnitPrice = d.MainUnitPrice,
                    AltUnitPrice = d.AltUnitPrice,
                    WarrantyMonth = d.WarrantyMonth,
                    WarrantyExpDate = d.WarrantyExpDate,
                    Remark = d.Remark,
                    Desc = ConvertDescriptionsToArray(d.Descriptions)
                }).ToList();
            }

            // The original object is kept so SaveRecord can write the saved rows back into it;
            // vchConfig is passed as null and is only stored by the main overload.
            _originalInput = input;
            SetData(inputDTO, itemMast, null);
        }

        /// <summary>
        /// Sets data from individual fields (called from other modules).
        /// </summary>
        public void SetData(ItemDTO itemMast, double mainQty, double altQty, string mcName, 
                           IMasterServiceRepository masterRepository)
        {
            // Builds the input from item master fields as a new purchase challan dated
            // CompSettings.CurFY. Auto numbering is the inverse of the item's manual-generation
            // flag. No Amount or existing serials are set here.
            var inputDTO = new ItemSerialNoInputDTO
            {
                ItemName = itemMast.Name ?? "",
                ItemAlias = itemMast.Alias ?? "",
                MCName = mcName ?? "",
                MainCurUnitName = itemMast.MainUnitName ?? "",
                AltCurUnitName = itemMast.AltUnitName ?? "",
                AltCurUnitReq = itemMast.AltUnitReq,
                InputMode = (int)SaveMode.New,
                VchDate = CfgConstants.CompSettings.CurFY,
                VchType = (int)VchType.PurchaseChallan,
                ManualNumbering = itemMast.SrNoManualGeneration,
                DefaultPricesAppliedOnSales = (int)itemMast.DefaultPricesAppliedOnSales,
                DefaultPricesAppliedOnPurc = (int)itemMast.DefaultPricesAppliedOnPurc,
                AutoNumReq = !itemMast.SrNoManualGeneration,
                MainQty = mainQty,
                AltQty = altQty,
                CFMode = itemMast.CFMode,
                ConFactor = itemMast.ConFactor,
                ItemMRP = itemMast.MRP,
                SalesPrice = itemMast.SalePrice,
                WarrantyRequired = itemMast.WarrantyRequired,
                WarrantyMonths = itemMast.WarrantyMonths
            };

            // Stored for the database lookup in RepeatItemSerialNumber; the service created in the
            // constructor is not rebuilt with it.
            _masterRepository = masterRepository;
            SetData(inputDTO, itemMast, null);
        }

        /// <summary>
        /// Gets the edited serial number data (SCR159 version).
        /// </summary>
        public List<ItemSerialNoDataDTO> GetData(out ItemSerialNoInputDTO updatedInput)
        {
            // Returns the same _inputData instance through the out parameter after overwriting its
            // totals. MainQty becomes the serial count and ConFactor the alt total per serial, so
            // 4 serials with an alt total of 10 give 2.5. ItemSerialNoArr is refreshed from the
            // grid only in SaveRecord, so call this after a successful save.
            updatedInput = _inputData;
            updatedInput.AltQty = _totalAltQty;
            updatedInput.MainQty = _inputData.ItemSerialNoArr.Count;
            updatedInput.ConFactor = CommonFnc.divideNum(_totalAltQty, updatedInput.MainQty);
            updatedInput.SerialNoChanged = _inputData.SerialNoChanged;
            return _inputData.ItemSerialNoArr;
        }

        #endregion

        #region SCR159 - Display Setup Methods

        private void SetupDisplayInfo()
        {
            // Item info line
            string srNoInfo = "";
            // With VchItemSN 3 the line reads "Sr. No.: 3 ; Item : " followed by the name;
            // otherwise only the item is shown. Multi-godown companies get the warehouse name
            // appended.
            if (_inputData.VchItemSN > 0)
            {
                srNoInfo = string.Format("Sr. No.: {0} ; Item : {1}", _inputData.VchItemSN, _inputData.ItemName);
            }
            else
            {
                srNoInfo = "Item : " + _inputData.ItemName;
            }
            if (CfgConstants.CompSettings.MultiGodown)
            {
                srNoInfo += " ; WH : " + _inputData.MCName;
            }
            SrNoInfo = srNoInfo;

            // Main qty line
            string mainQtyInfo = "Main Qty. : " + CommonFnc.formatNum(_inputData.MainQty, CfgConstants.CompSettings.QtyDecimal) + " " + _inputData.MainCurUnitName;
            // Alt quantity is added only when alt units are tracked for serials and AltQty is
            // non-zero; both figures use the company's quantity decimals.
            if (_inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso && 
                !CommonFnc.ifZero(_inputData.AltQty))
            {
                mainQtyInfo += " ; Alt Qty. : " + CommonFnc.formatNum(_inputData.AltQty, CfgConstants.CompSettings.QtyDecimal) + " " + _inputData.AltCurUnitName;
            }
            MainQtyInfo = mainQtyInfo;
        }

        private void SetupColumnVisibility()
        {
            // Column flags follow company settings; the alt column also needs the item to use an
            // alt unit. The warranty message is hidden for purchase challans, while the warranty
            // section follows WarrantyRequired alone.
            ShowAltQtyColumn = _inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso;
            ShowMRPColumn = CfgConstants.CompSettings.MaintainMRPwithSrNo;
            ShowSalePriceColumn = CfgConstants.CompSettings.MaintainSalesPricewithSrNo;
            ShowDescriptionColumns = CfgConstants.CompSettings.MaintainItemSerialNoDescAlso;
            ShowWarrantySection = _inputData.WarrantyRequired;
            ShowWarrantyMessage = _inputData.WarrantyRequired && _inputData.VchType != (int)VchType.PurchaseChallan;
            IsAutoNumbering = _inputData.AutoNumReq;
            ShowBarcodeCheckbox = IsCurrentFinancialYear() || _inputData.VchType != (int)VchType.PurchaseChallan;
        }

        private void SetupStatusBar()
        {
            // Manual mode offers continuous-number generation and shows hints for deleting rows,
            // picking the last serial and generating the next one. Auto mode offers regeneration
            // and the switch to manual. switchToManualExecute calls this again so the texts follow
            // the mode.
            if (!_inputData.AutoNumReq)
            {
                GenerateButtonText = "Generate Continuous No.";
                string statusBarText = "F9=>Del. Row   ";
                if (IsCurrentFinancialYear() || _inputData.VchType != (int)VchType.PurchaseChallan)
                {
                    statusBarText += "F7=>Pick Last S.N.   Alt+F7=>Gen. Next S.N.";
                }
                StatusBarText = statusBarText;
            }
            else
            {
                GenerateButtonText = "Regenerate Serial No.";
                StatusBarText = "Alt+M=>Change to Manual Numbering";
            }
        }

        private void InitializeGrid()
        {
            // Clears and rebuilds every row, discarding earlier entries. A zero quantity still
            // yields one row, and _maxRows itself is raised to 1 so LoadCollectionToGrid sees the
            // same count. New rows start with MainQty 0 and AltQty "0", so they add nothing to the
            // totals.
            SerialDetails.Clear();

            if (_maxRows == 0)
            {
                _maxRows = 1;
            }

            for (int i = 0; i < _maxRows; i++)
            {
                var row = new SerialDetailViewModel
                {
                    RowNumber = i + 1,
                    MainQty = 0,
                    AltQty = "0",
                    MRP = "",
                    SalePrice = ""
                };
                SerialDetails.Add(row);
            }
        }

        private void LoadDataFromInput()
        {
            // _processing is held true so commands stay disabled while rows load. The zero-row
            // guard does not trigger after SetData, because InitializeGrid has already raised
            // _maxRows to at least 1.
            _processing = true;

            if (_maxRows == 0)
            {
                _processing = false;
                return;
            }

            if (_inputData.ItemSerialNoArr.Count > 0)
            {
                _oldDate = _inputData.ItemSerialNoArr[0].Date;

                // Auto-generate remaining serial numbers if needed
                if (IsCurrentFinancialYear() || _inputData.VchType != (int)VchType.PurchaseChallan)
                {
                    // Offers to top up a partly numbered auto set. This happens only when the
                    // first saved serial carries an auto number and there are fewer serials than
                    // rows. With no AskConfirmation handler the answer counts as No.
                    if (_inputData.AutoNumReq && 
                        _inputData.ItemSerialNoArr[0].AutoSrNo != 0 && 
                        _inputData.ItemSerialNoArr.Count < _maxRows)
                    {
                        
                        if (AskConfirmation?.Invoke("Do you want to generate remaining Item - Serial Numbers automatically?", 
                                                    "Generate Auto Item - Serial Number") ?? false)
                        {
                            // Works on a clone so clearing LastSerialNo does not empty the input's
                            // own list. With 5 rows and 2 saved serials, the clone asks for 3 more
                            // and is seeded with the last saved serial as its LastSerialNo entry.
                            var tmpDTO = CloneInput(_inputData);
                            tmpDTO.MainQty = _maxRows - _inputData.ItemSerialNoArr.Count;
                            tmpDTO.LastSerialNo.Clear();
                            var lastSerialDTO = _inputData.ItemSerialNoArr.Last();
                            tmpDTO.LastSerialNo.Add(lastSerialDTO);
                            
                            var generatedDetails = _serialNoService.GenerateAutoSerialNumbers(tmpDTO);
                            foreach (var detail in generatedDetails)
                            {
                                _inputData.ItemSerialNoArr.Add(detail);
                            }
                        }
                    }
                }

                // Shows saved plus any newly generated serials; LoadCollectionToGrid skips entries
                // beyond _maxRows.
                LoadCollectionToGrid(_inputData.ItemSerialNoArr);
            }
            else
            {
                // Generate new auto serial numbers
                if (_inputData.AutoNumReq)
                {
                    if (IsCurrentFinancialYear() || _inputData.VchType != (int)VchType.PurchaseChallan)
                    {
                        // With nothing saved and auto numbering on, a full set for MainQty is
                        // generated and shown. It is not added to ItemSerialNoArr here; SaveRecord
                        // later rebuilds that list from the grid.
                        var serials = _serialNoService.GenerateAutoSerialNumbers(_inputData);
                        LoadCollectionToGrid(serials);
                    }
                }

                // Runs after any generated rows load, so the input's default warranty replaces a
                // value LoadCollectionToGrid took from those rows.
                WarrantyMonths = _inputData.WarrantyMonths.ToString();
            }

            _processing = false;
        }

        private void LoadCollectionToGrid(List<ItemSerialNoDataDTO> serials)
        {
            // Copies at most _maxRows serials into the existing rows in order; surplus serials are
            // ignored and rows past the end of the list keep their contents.
            int rowCount = Math.Min(serials.Count, _maxRows);
            for (int i = 0; i < rowCount; i++)
            {
                var serial = serials[i];
                var detail = SerialDetails[i];

                detail.ItemSerialNumber = serial.SerialNo;
                detail.MainQty = serial.MainQty;
                detail.AutoSrNo = serial.AutoSrNo;

                // A single row with AutoSrNo 0 switches the whole popup to manual mode; later
                // auto-numbered rows do not switch it back.
                if (serial.AutoSrNo == 0)
                {
                    _inputData.AutoNumReq = false;
                    IsAutoNumbering = false;
                }

                if (_inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso)
                {
                    detail.AltQty = CommonFnc.formatNum(serial.AltQty, CfgConstants.CompSettings.QtyDecimal);
                }

                if (CfgConstants.CompSettings.MaintainMRPwithSrNo)
                {
                    // A zero MRP or sales price on a saved serial falls back to the item default,
                    // formatted with currency decimals.
                    double mrp = CommonFnc.ifZero(serial.MRP) ? _inputData.ItemMRP : serial.MRP;
                    detail.MRP = CommonFnc.formatNum(mrp, CfgConstants.CompSettings.CurDecimal);
                }

                if (CfgConstants.CompSettings.MaintainSalesPricewithSrNo)
                {
                    double salesPrice = CommonFnc.ifZero(serial.SalesPrice) ? _inputData.SalesPrice : serial.SalesPrice;
                    detail.SalePrice = CommonFnc.formatNum(salesPrice, CfgConstants.CompSettings.CurDecimal);
                }

                if (CfgConstants.CompSettings.MaintainItemSerialNoDescAlso)
                {
                    SetDescriptions(detail, serial.Desc);
                }

                // Each row overwrites WarrantyMonths, so the value shown comes from the last
                // loaded serial.
                if (_inputData.WarrantyRequired)
                {
                    WarrantyMonths = serial.WarrantyMonth.ToString();
                }
            }

            // Totals are recomputed once, after all rows are written.
            UpdateTotalAltQty();
        }

        /// <summary>
        /// Called by the View with a zero-based row and column. _itemSrNo is padded with empty
        /// details up to the edited row, so editing row 3 of an empty list adds four entries. Only
        /// MRP and sale price are mirrored into that list; other columns update just the row view
        /// model.
        /// </summary>
        public void UpdateSerialDetailFromGrid(int row, int col, string value)
        {
            if (row < 0 || row >= SerialDetails.Count)
                return;

            var detail = SerialDetails[row];

            // Initialize _itemSrNo if needed
           if (_itemSrNo == null)
            {
                _itemSrNo = new List<ItemSerialNoDetail>();
            }
            while (_itemSrNo.Count <= row)
            {
                _itemSrNo.Add(new ItemSerialNoDetail());
            }

            // Map DataGrid columns: 0=Sr No, 1=ItemSerialNumber, 2=AltQty, 3=MRP, 4=SalePrice, 5-14=Descriptions

            switch (col)
            {
                // Serial text is trimmed. Outside loading, any non-blank entry sets the row's
                // MainQty to 1, which UpdateTotalAltQty and isFullyAdjusted count; totals refresh
                // later in OnColumnEntryDone.
                case 1: // Item Serial Number
                    detail.ItemSerialNumber = value?.Trim() ?? "";
                    // Auto-set main qty to 1 when serial number is entered
                    if (!_loadingData && !string.IsNullOrWhiteSpace(value))
                        detail.MainQty = 1;
                        break;

                // Alt qty is kept as the typed text and parsed by text2Dbl when totals are summed.
                case 2: // Alt Qty
                    detail.AltQty = value;
                    UpdateTotalAltQty();
                    break;

                case 3: // MRP
                    detail.MRP = value;
                    _itemSrNo[row].MRP = CommonFnc.text2Dbl(value);
                    break;

                case 4: // Sale Price
                    detail.SalePrice = value;
                    _itemSrNo[row].SalesPrice = CommonFnc.text2Dbl(value);
                    break;

                // Column 5 maps to Description1 and column 14 to Description10; other columns not
                // handled above, including 0, are ignored.
                default:
                    // Descriptions: columns 5-14 map to Desc1-Desc10
                    if (col >= 5 && col <= 14)
                    {
                        int descIndex = col - 4; // col 5 = Desc1, col 6 = Desc2, etc.
                        SetDescriptionByIndex(detail, descIndex, value);
                    }
                    break;
            }
        }

        /// <summary>
        /// When the serial column is left, blank columns are filled with item defaults. Alt qty
        /// becomes the conversion factor if it parses as zero. MRP and sale price are filled only
        /// when empty and the item default is non-zero. Totals refresh for every column, which also
        /// picks up alt qty edits.
        /// </summary>
        public void OnColumnEntryDone(int row, int col)
        {
            if (row < 0 || row >= SerialDetails.Count)
                return;

            var detail = SerialDetails[row];

            // When serial number is entered/finished, copy defaults to other columns
            if (col == 1) // Item Serial Number column
            {
                if (_inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso &&
                    CommonFnc.ifZero(CommonFnc.text2Dbl(detail.AltQty)))
                {
                    detail.AltQty = CommonFnc.formatNum(_inputData.ConFactor, CfgConstants.CompSettings.QtyDecimal);
                }

                if (CfgConstants.CompSettings.MaintainMRPwithSrNo && 
                    string.IsNullOrWhiteSpace(detail.MRP) && 
                    !CommonFnc.ifZero(_inputData.ItemMRP))
                {
                    detail.MRP = CommonFnc.formatNum(_inputData.ItemMRP, CfgConstants.CompSettings.CurDecimal);
                }

                if (CfgConstants.CompSettings.MaintainSalesPricewithSrNo && 
                    string.IsNullOrWhiteSpace(detail.SalePrice) && 
                    !CommonFnc.ifZero(_inputData.SalesPrice))
                {
                    detail.SalePrice = CommonFnc.formatNum(_inputData.SalesPrice, CfgConstants.CompSettings.CurDecimal);
                }
            }

            UpdateTotalAltQty();
        }

        private void UpdateTotalAltQty()
        {
            // Sums every row, filled or blank: three rows of MainQty 1 and AltQty "2.5" give a
            // main total of 3 and an alt total of 7.5. The footer shows the alt total when alt
            // units are tracked for serials, otherwise the main total.
            _totalAltQty = 0;
            _totalMainQty = 0;
            foreach (var detail in SerialDetails)
            {
                _totalMainQty += detail.MainQty;
                _totalAltQty += CommonFnc.text2Dbl(detail.AltQty);
            }

            if (CfgConstants.CompSettings.MaintainItemSNAltUnitAlso && _inputData.AltCurUnitReq)
            {
                TotalDisplay = CommonFnc.formatNum(_totalAltQty, CfgConstants.CompSettings.QtyDecimal);
            }
            else
            {
                TotalDisplay = CommonFnc.formatNum(_totalMainQty, CfgConstants.CompSettings.QtyDecimal);
            }
        }

        /// <summary>
        /// Checks if totalMainQty equals main qty — mandatory ItemSN check.
        /// </summary>
        public bool isFullyAdjusted()
        {
            // Compares against the absolute quantity, so a return with MainQty -4 is fully
            // adjusted once four rows have MainQty 1. Before SetData it returns false.
            if (_inputData == null) return false;
            return CommonFnc.EqualNums(_totalMainQty, Math.Abs(_inputData.MainQty));
        }

        #endregion

        #region SCR159 - Command Implementations

        private void okExecute(object? obj)
        {
            SaveRecord();
        }

        private bool canOkExecute(object? obj)
        {
            // Blocked only while a load or save is running.
            return !_processing;
        }

        private void cancelCommandExecute(object? obj)
        {
            // Closes with false and leaves _inputData's serial list as it was.
            _entryDone = false;
            RequestClose?.Invoke(this, false);
        }

        private void generateSerialNoExecute(object? obj)
        {
            if (_inputData == null) return;

            // In manual mode no serials are generated here. The current row's values are packed
            // into the event args, and the window's popup reports back through
            // HandleAutoGenPopupResult.
            if (!_inputData.AutoNumReq)
            {
                // Manual mode: Open GenerateSerialNoPopup via event
                int currentRow = GetCurrentRow();
                
                // Get current row data to pass to popup
                var currentData = new ItemSerialNoDataDTO();
                if (currentRow >= 0 && currentRow < SerialDetails.Count)
                {
                    var row = SerialDetails[currentRow];
                    currentData.SerialNo = row.ItemSerialNumber ?? "";
                    currentData.AltQty = CommonFnc.text2Dbl(row.AltQty);
                    currentData.MRP = CommonFnc.text2Dbl(row.MRP);
                    currentData.SalesPrice = CommonFnc.text2Dbl(row.SalePrice);
                }

                // Trigger event for Window to handle popup
                RequestOpenAutoGenPopup?.Invoke(this, new GenerateSerialNoEventArgs(currentRow, currentData, _inputData));
                return;
            }

            // Auto mode: Generate all serial numbers automatically
            _inputData.LastSerialNo?.Clear();
            // Auto mode empties LastSerialNo so no earlier serial is passed to the service as a
            // starting point, then replaces ItemSerialNoArr with the newly generated set.
            _oldDate = _inputData.VchDate;

            var serials = _serialNoService.GenerateAutoSerialNumbers(_inputData);
            
            _inputData.ItemSerialNoArr.Clear();
            foreach (var serial in serials)
            {
                _inputData.ItemSerialNoArr.Add(serial);
            }

            // The grid is rebuilt before loading so rows from an earlier, longer set do not
            // survive.
            InitializeGrid();
            LoadCollectionToGrid(_inputData.ItemSerialNoArr);

            // In new mode with generated rows, warranty comes from the first generated serial;
            // otherwise the input's default is shown.
            if (_inputData.InputMode == (int)SaveMode.New && _inputData.ItemSerialNoArr.Count > 0)
            {
                WarrantyMonths = _inputData.ItemSerialNoArr[0].WarrantyMonth.ToString();
            }
            else
            {
                WarrantyMonths = _inputData.WarrantyMonths.ToString();
            }
        }

        /// <summary>
        /// Handles the result from GenerateSerialNoPopup by filling the grid.
        /// Called by Window after popup closes with confirmed data.
        /// </summary>
        public void HandleAutoGenPopupResult(AutoSerialNoGenResult result, int currentRow)
        {
            // A null result or blank starting serial fills nothing. The popup's Count becomes the
            // seed's MainQty, which GenerateSerialNumberManually uses as the number of rows to
            // fill rather than as a per-row quantity.
            if (result == null || string.IsNullOrWhiteSpace(result.StartingSerialNo))
                return;

            var temp = new ItemSerialNoDataDTO
            {
                SerialNo = result.StartingSerialNo,
                MainQty = result.Count,
                AltQty = result.AltQty,
                MRP = result.MRP,
                SalesPrice = result.SalePrice
            };

            GenerateSerialNumberManually(temp, currentRow);
        }

        private void GenerateSerialNumberManually(ItemSerialNoDataDTO serialData, int startRow)
        {
            // Fills rows from startRow on, incrementing the serial for each following row and
            // stopping at the grid end. For example, startRow 2, count 5 and a 4-row grid give
            // endRow 4, so rows 2 and 3 are filled. serialData.SerialNo is advanced in place, so
            // the seed ends up holding the last serial written.
            int rowCount = (int)serialData.MainQty;
            int gridRowCount = SerialDetails.Count;
            int endRow;
            
            if ((rowCount + startRow) > gridRowCount)
                endRow = gridRowCount;
            else
                endRow = rowCount + startRow;

            // Fill the starting row
            if (startRow >= 0 && startRow < SerialDetails.Count)
            {
                FillSerialNumberDetails(serialData, startRow);
            }

            // Fill subsequent rows with incremented serial numbers
            for (int i = startRow + 1; i < endRow; i++)
            {
                serialData.SerialNo = _serialNoService.GetIncrementedSerialNo(serialData.SerialNo);
                FillSerialNumberDetails(serialData, i);
            }

            // Set after the loop, however many rows were written.
            _inputData.SerialNoChanged = true;
        }

        private bool canGenerateSerialNoExecute(object? obj)
        {
            // Needs the permission flag that SetData sets, and no load or save in progress.
            return CanGenerateSerialNo && !_processing;
        }

        private void pickLastSerialNoExecute(object? obj)
        {
            RepeatItemSerialNumber(false);
        }

        private bool canPickLastSerialNoExecute(object? obj)
        {
            // Picking and incrementing apply only in manual mode with an editable grid, and not
            // while a load or save runs.
            return !_inputData.AutoNumReq && !_processing && CanEditGrid;
        }

        private void generateNextSerialNoExecute(object? obj)
        {
            RepeatItemSerialNumber(true);
        }

        private bool canGenerateNextSerialNoExecute(object? obj)
        {
            return !_inputData.AutoNumReq && !_processing && CanEditGrid;
        }

        private void deleteRowExecute(object? obj)
        {
            // Expects the zero-based row index as the command parameter; other parameter types do
            // nothing. Rows below move up one place and the last row is blanked, so the grid keeps
            // its size: deleting row 1 of 4 moves rows 2 and 3 up and clears row 3.
            if (obj is int rowIndex)
            {
                int row = rowIndex;
                if (row >= 0 && row < SerialDetails.Count)
                {
                    for (int i = row; i < SerialDetails.Count - 1; i++)
                    {
                        CopySerialDetail(SerialDetails[i + 1], SerialDetails[i]);
                    }

                    ClearSerialDetail(SerialDetails[SerialDetails.Count - 1]);
                    UpdateTotalAltQty();
                }
            }
        }

        private bool canDeleteRowExecute(object? obj)
        {
            return !_inputData.AutoNumReq && CanEditGrid;
        }

        private void switchToManualExecute(object? obj)
        {
            // Needs confirmation; with no AskConfirmation handler the mode stays auto. Existing
            // rows keep their serials, and GridToCollection later zeroes their AutoSrNo because
            // AutoNumReq is now false.
            if (AskConfirmation?.Invoke("Do you want to switch Auto Numbering to Manual Numbering?", 
                                        "Change Numbering Type") ?? false)
            {
                _inputData.AutoNumReq = false;
                IsAutoNumbering = false;
                SetupStatusBar();
            }
        }

        private bool canSwitchToManualExecute(object? obj)
        {
            // Offered only while auto numbering is on.
            return _inputData.AutoNumReq;
        }

        private void SaveRecord()
        {
            // Each check below returns early with _processing reset and the popup left open. Only
            // a list that passes every check reaches PrepareForSave and RequestClose(true).
            _processing = true;

            // Convert grid data to serial number collection
            var serialNoCollection = GridToCollection();

            // Validate
            var validationResult = _serialNoService.ValidateSerialNumbers(serialNoCollection, _inputData);
            if (!validationResult.IsValid)
            {
                ShowMessage?.Invoke(this, validationResult.ErrorMessage);
                _processing = false;
                return;
            }

            // The service may accept a list and still ask the user; declining, or having no
            // handler, cancels the save.
            if (validationResult.RequiresUserConfirmation)
            {
                if (!(AskConfirmation?.Invoke(validationResult.ConfirmationMessage, "Save!") ?? false))
                {
                    _processing = false;
                    return;
                }
            }

            // Check blank rows between serial numbers
            var blankRowCheck = _serialNoService.ValidateNoBlankRowsInBetween(serialNoCollection);
            // The collection skips blank rows but keeps each serial's 1-based grid position in
            // GridSN, so serials in rows 1 and 3 carry 1 and 3.
            if (!blankRowCheck.IsValid)
            {
                ShowMessage?.Invoke(this, blankRowCheck.ErrorMessage);
                _processing = false;
                return;
            }

            // Check for existing SN with zero stock
            string existingSerialNo = default;
            // The database check runs only for a non-zero tmpVchCode or a purchase challan, and
            // only with at least one serial; && short-circuits, so no query is made otherwise. The
            // service fills existingSerialNo through ref for the message.
            if ((_inputData.tmpVchCode != 0 || _inputData.VchType == (int)VchType.PurchaseChallan) && 
                serialNoCollection.Count > 0 && _serialNoService.CheckSerialNumberExistsInDb(
                _inputData.tmpItemCode, serialNoCollection, _inputData.tmpVchCode, ref existingSerialNo))
            {
                if (!(AskConfirmation?.Invoke($"Item - Serial Number {existingSerialNo} already exists with zero stock. Do you want to continue?", 
                                              "Item - Serial Number!") ?? false))
                {
                    _processing = false;
                    return;
                }
            }

            // Check if quantity changed
            if (_inputData.SerialNoChanged || !CommonFnc.ifZero(_totalAltQty - _oldTotalQty))
            {
                // A change already flagged is kept. Otherwise any difference between the current
                // alt total and the value captured in SetData marks a change, for example 10 at
                // load and 12 now.
                _inputData.SerialNoChanged = true;
            }
            else
            {
                _inputData.SerialNoChanged = false;
            }

            // Parse warranty months
            int warrantyMonths = int.TryParse(WarrantyMonths, out int wm) ? wm : 0;

            // Prepare serial numbers with pricing
            _inputData.ItemSerialNoArr = _serialNoService.PrepareForSave(
                serialNoCollection, _inputData, _mainPrice, _altPrice, warrantyMonths);

            //convert back to old Dto
            if (_originalInput != null)//safety check
            {
                // Only the ItemSerialNoInput overload of SetData sets _originalInput. Its list is
                // cleared and refilled from the priced DTOs, with AutoSrNo and ItemCode cast to
                // int and Descriptions copied into a new object. Warranty text that is not an
                // integer was passed to PrepareForSave as 0.
                _originalInput.ItemSerialNoArr.Clear();
                foreach (var dto in _inputData.ItemSerialNoArr)
                {
                    _originalInput.ItemSerialNoArr.Add(new ItemSerialNoDetail
                    {
                        SerialNo = dto.SerialNo,
                        MainQty = dto.MainQty,
                        AltQty = dto.AltQty,
                        MainUnitPrice = dto.MainUnitPrice,
                        AltUnitPrice = dto.AltUnitPrice,
                        MRP = dto.MRP,
                        SalesPrice = dto.SalesPrice,
                        Date = dto.Date,
                        WarrantyMonth = dto.WarrantyMonth,
                        GridSN = dto.GridSN,
                        AutoSrNo = (int)dto.AutoSrNo,
                        VchType = dto.VchType,
                        VchNo = dto.VchNo,
                        ItemCode = (int)dto.ItemCode,
                        MCCode = dto.MCCode,
                        VchItemSN = dto.VchItemSN,
                        Descriptions = dto.Descriptions == null ? null : new Descriptions
                        {
                            Desc1 = dto.Descriptions.Desc1,
                            Desc2 = dto.Descriptions.Desc2,
                            Desc3 = dto.Descriptions.Desc3,
                            Desc4 = dto.Descriptions.Desc4,
                            Desc5 = dto.Descriptions.Desc5,
                            Desc6 = dto.Descriptions.Desc6,
                            Desc7 = dto.Descriptions.Desc7,
                            Desc8 = dto.Descriptions.Desc8,
                            Desc9 = dto.Descriptions.Desc9,
                            Desc10 = dto.Descriptions.Desc10
                        }
                    });
                }
            }

            // Flags are set before RequestClose, so a handler that closes the window already sees
            // IsConfirmed true.
            _entryDone = true;
            IsConfirmed = true;

            _processing = false;
            RequestClose?.Invoke(this, true);
        }

        private List<ItemSerialNoDataDTO> GridToCollection()
        {
            // Walks bottom to top and inserts each serial at index 0, so the result ends up in
            // grid order. Blank rows are skipped and serials trimmed. A MainQty of 0 or less
            // becomes 1. In manual mode AutoSrNo is zeroed, so hand-entered serials carry no auto
            // number.
            var result = new List<ItemSerialNoDataDTO>();
            
            for (int i = SerialDetails.Count - 1; i >= 0; i--)
            {
                var detail = SerialDetails[i];
                if (!string.IsNullOrWhiteSpace(detail.ItemSerialNumber))
                {
                    var dto = new ItemSerialNoDataDTO
                    {
                        SerialNo = detail.ItemSerialNumber.Trim(),
                        MainQty = detail.MainQty > 0 ? detail.MainQty : 1,
                        AltQty = CommonFnc.text2Dbl(detail.AltQty),
                        MRP = CommonFnc.text2Dbl(detail.MRP),
                        SalesPrice = CommonFnc.text2Dbl(detail.SalePrice),
                        GridSN = i + 1,
                        AutoSrNo = detail.AutoSrNo
                    };

                    if (_inputData != null && !_inputData.AutoNumReq)
                    {
                        dto.AutoSrNo = 0;
                    }

                    dto.Desc = GetDescriptionsFromDetail(detail);
                    result.Insert(0, dto);
                }
            }

            return result;
        }

        public SerialNoValidationResult ValidateRow(int rowIndex)
        {
            // An out-of-range row counts as valid. Duplicates are looked for only among rows 0 to
            // rowIndex, trimmed and case-insensitive: "ab1" in row 1 and "AB1 " in row 3 report
            // "Row No. 1 - 3". The first pair found is returned, and every pair up to rowIndex is
            // compared on each call.
            if (rowIndex < 0 || rowIndex >= SerialDetails.Count)
                return new SerialNoValidationResult { Success = true };

            var detail = SerialDetails[rowIndex];

            // Check for duplicate serial numbers within grid
            for (int i = 0; i <= rowIndex; i++)
            {
                string serialNo = (SerialDetails[i].ItemSerialNumber ?? "").Trim();
                if (!string.IsNullOrEmpty(serialNo))
                {
                    for (int j = i + 1; j <= rowIndex; j++)
                    {
                        string serialNo2 = (SerialDetails[j].ItemSerialNumber ?? "").Trim();
                        if (!string.IsNullOrEmpty(serialNo2) && 
                            string.Equals(serialNo, serialNo2, StringComparison.OrdinalIgnoreCase))
                        {
                            return SerialNoValidationResult.Error(
                                $"Duplicate Item Serial Number is not allowed. ( Row No. {i + 1} - {j + 1} )",
                                SerialNoValidationType.DuplicateInGrid);
                        }
                    }
                }
            }

            // Validate with service
            var serial = new ItemSerialNoDataDTO { SerialNo = detail.ItemSerialNumber };
            // Only the serial text, the 1-based row number and the barcode flag go to the service.
            return _serialNoService.ValidateSingleRow(serial, rowIndex + 1, EnableBarcodeReading);
        }

        #endregion

        #region SCR159 - Private Helper Methods

        private void RepeatItemSerialNumber(bool increment)
        {
            // Writes a serial into the current row, either unchanged or advanced one step by the
            // service when increment is true.
            int currentRow = GetCurrentRow();

            if (currentRow < 0 || currentRow >= SerialDetails.Count)
                return;

            ItemSerialNoDataDTO? lastSerialData = null;

            // Row 0 has no row above it. The source is the first entry of LastSerialNo, or, when
            // that list is empty and a repository exists, a database lookup keyed by tmpItemCode.
            if (currentRow == 0)
            {
                // Pick last serial from LastSerialNo list
                if (_inputData.LastSerialNo != null && _inputData.LastSerialNo.Count > 0)
                {
                    lastSerialData = _inputData.LastSerialNo[0];
                }
                else if (_masterRepository != null)
                {
                    // Query fresh last serial number from database
                    var lastSerial = _masterRepository.getLastItemSerialNumberDet(
                        (int)_inputData.tmpItemCode, 
                        true 
                    );
                    
                    if (lastSerial != null && !CommonFnc.blankStr(lastSerial.SerialNo))
                    {
                        lastSerialData = new ItemSerialNoDataDTO
                        {
                            SerialNo = lastSerial.SerialNo,
                            MainQty = lastSerial.MainQty,
                            AltQty = lastSerial.AltQty,
                            MRP = lastSerial.MRP,
                            SalesPrice = lastSerial.SalesPrice
                        };
                        
                        // Copy description if exists
                        if (lastSerial.Descriptions != null)
                        {
                            // Index 0 of the 11-slot array stays empty, matching SetDescriptions.
                            lastSerialData.Desc = new string[11];
                            lastSerialData.Desc[1] = lastSerial.Descriptions.Desc1 ?? "";
                            lastSerialData.Desc[2] = lastSerial.Descriptions.Desc2 ?? "";
                            lastSerialData.Desc[3] = lastSerial.Descriptions.Desc3 ?? "";
                            lastSerialData.Desc[4] = lastSerial.Descriptions.Desc4 ?? "";
                            lastSerialData.Desc[5] = lastSerial.Descriptions.Desc5 ?? "";
                            lastSerialData.Desc[6] = lastSerial.Descriptions.Desc6 ?? "";
                            lastSerialData.Desc[7] = lastSerial.Descriptions.Desc7 ?? "";
                            lastSerialData.Desc[8] = lastSerial.Descriptions.Desc8 ?? "";
                            lastSerialData.Desc[9] = lastSerial.Descriptions.Desc9 ?? "";
                            lastSerialData.Desc[10] = lastSerial.Descriptions.Desc10 ?? "";
                        }
                    }
                }
            }
            else
            {
                // Get serial from previous row
                var previousRow = SerialDetails[currentRow - 1];
                // Other rows copy the row above; its MainQty is not carried over, since
                // FillSerialNumberDetails sets MainQty to 1 anyway.
                lastSerialData = new ItemSerialNoDataDTO
                {
                    SerialNo = previousRow.ItemSerialNumber,
                    AltQty = CommonFnc.text2Dbl(previousRow.AltQty),
                    MRP = CommonFnc.text2Dbl(previousRow.MRP),
                    SalesPrice = CommonFnc.text2Dbl(previousRow.SalePrice)
                };
                lastSerialData.Desc = GetDescriptionsFromDetail(previousRow);
            }

            // Nothing is written when there is no source serial or it is blank, for example on row
            // 0 with an empty LastSerialNo and no repository.
            if (lastSerialData == null || string.IsNullOrWhiteSpace(lastSerialData.SerialNo))
                return;

            // Increment serial number if requested
            if (increment)
            {
                lastSerialData.SerialNo = _serialNoService.GetIncrementedSerialNo(lastSerialData.SerialNo);
            }

            FillSerialNumberDetails(lastSerialData, currentRow);
        }

        private void FillSerialNumberDetails(ItemSerialNoDataDTO serial, int row)
        {
            // Ignores bad rows and blank serials. Each filled row counts as one unit. A zero alt
            // qty, MRP or sales price in the source falls back to the conversion factor, item MRP
            // or item sales price. A null description array leaves the row's descriptions as they
            // are.
            if (row < 0 || row >= SerialDetails.Count || string.IsNullOrWhiteSpace(serial.SerialNo))
                return;

            var detail = SerialDetails[row];

            detail.ItemSerialNumber = serial.SerialNo;
            detail.MainQty = 1;

            if (_inputData.AltCurUnitReq && CfgConstants.CompSettings.MaintainItemSNAltUnitAlso)
            {
                double altQty = CommonFnc.ifZero(serial.AltQty) ? _inputData.ConFactor : serial.AltQty;
                detail.AltQty = CommonFnc.formatNum(altQty, CfgConstants.CompSettings.QtyDecimal);
            }

            if (CfgConstants.CompSettings.MaintainMRPwithSrNo)
            {
                double mrp = CommonFnc.ifZero(serial.MRP) ? _inputData.ItemMRP : serial.MRP;
                detail.MRP = CommonFnc.formatNum(mrp, CfgConstants.CompSettings.CurDecimal);
            }

            if (CfgConstants.CompSettings.MaintainSalesPricewithSrNo)
            {
                double salesPrice = CommonFnc.ifZero(serial.SalesPrice) ? _inputData.SalesPrice : serial.SalesPrice;
                detail.SalePrice = CommonFnc.formatNum(salesPrice, CfgConstants.CompSettings.CurDecimal);
            }

            if (CfgConstants.CompSettings.MaintainItemSerialNoDescAlso)
            {
                SetDescriptions(detail, serial.Desc);
            }

            UpdateTotalAltQty();
        }

      
        #endregion

        #region SCR159 - Additional Methods (called by module)

        /// <summary>
        /// Takes a 1-based row, so row 1 updates _itemSrNo[0]. Defaults are filled in the _itemSrNo
        /// detail list from _serialNoInput, not in the grid rows. Nothing happens unless the column
        /// is 1 and _serialNoInput is set.
        /// </summary>
        public void myColEntryDone(int row, int col)
        {
            // 1-based row index version
            if (row > 0 && row <= _itemSrNo.Count)
            {
                int zeroBasedRow = row - 1;
                if (col == 1 && _serialNoInput != null) // ItemSerialNumber column
                {
                    if (_serialNoInput.AltCurUnitReq && _itemSrNo[zeroBasedRow].AltQty == 0)
                        _itemSrNo[zeroBasedRow].AltQty = _serialNoInput.ConFactor;
                    if (_itemSrNo[zeroBasedRow].MRP == 0 && _serialNoInput.ItemMRP > 0)
                        _itemSrNo[zeroBasedRow].MRP = _serialNoInput.ItemMRP;
                    if (_itemSrNo[zeroBasedRow].SalesPrice == 0 && _serialNoInput.SalesPrice > 0)
                        _itemSrNo[zeroBasedRow].SalesPrice = _serialNoInput.SalesPrice;
                }
            }
        }

        private void OnBarcodeReadingChanged()
        {
        }

        /// <summary>
        /// _currentGridRow starts at 0 and SetCurrentGridRow stores only valid indexes. The first
        /// branch therefore answers whenever the stored index still fits the grid. The empty-row
        /// and last-row fallbacks apply only otherwise, and an empty grid yields 0.
        /// </summary>
        private int GetCurrentRow()
        {
            // Priority 1: Use row set by View when cursor moved (most reliable)
            if (_currentGridRow >= 0 && _currentGridRow < SerialDetails.Count)
            {
                return _currentGridRow;
            }
            
            // Priority 2: Fallback to first empty row search
            for (int i = 0; i < SerialDetails.Count; i++)
            {
                if (string.IsNullOrWhiteSpace(SerialDetails[i].ItemSerialNumber))
                    return i;
            }
            
            // Priority 3: All rows filled - return last row
            return SerialDetails.Count > 0 ? SerialDetails.Count - 1 : 0;
        }

        private bool IsCurrentFinancialYear()
        {
            return true;
        }

        /// <summary>
        /// Copies the numbering, unit, price, warranty and code fields used for generation.
        /// MainQty, ItemSerialNoArr and ManualNumbering are not copied, and LastSerialNo is a new
        /// list, so changes to the clone's list never reach the original.
        /// </summary>
        private ItemSerialNoInputDTO CloneInput(ItemSerialNoInputDTO input)
        {
            // Create a lightweight clone with an empty LastSerialNo list
            return new ItemSerialNoInputDTO
            {
                ItemName = input.ItemName,
                ItemAlias = input.ItemAlias,
                MCName = input.MCName,
                MainCurUnitName = input.MainCurUnitName,
                AltCurUnitName = input.AltCurUnitName,
                AltCurUnitReq = input.AltCurUnitReq,
                VchDate = input.VchDate,
                VchNo = input.VchNo,
                VchType = input.VchType,
                VchItemSN = input.VchItemSN,
                InputMode = input.InputMode,
                AutoNumReq = input.AutoNumReq,
                AutoNumStructure = input.AutoNumStructure,
                AutoNumVal = input.AutoNumVal,
                AutoNumFreq = input.AutoNumFreq,
                ConFactor = input.ConFactor,
                ItemMRP = input.ItemMRP,
                SalesPrice = input.SalesPrice,
                WarrantyMonths = input.WarrantyMonths,
                WarrantyRequired = input.WarrantyRequired,
                tmpItemCode = input.tmpItemCode,
                tmpMCCode = input.tmpMCCode,
                tmpVchCode = input.tmpVchCode,
                LastSerialNo = new List<ItemSerialNoDataDTO>()
            };
        }

        /// <summary>
        /// Copies serial, quantities, prices and all ten descriptions from source to target; row
        /// deletion uses it to shift rows up.
        /// </summary>
        private void CopySerialDetail(SerialDetailViewModel source, SerialDetailViewModel target)
        {
            target.ItemSerialNumber = source.ItemSerialNumber;
            target.MainQty = source.MainQty;
            target.AltQty = source.AltQty;
            target.MRP = source.MRP;
            target.SalePrice = source.SalePrice;
            target.Description1 = source.Description1;
            target.Description2 = source.Description2;
            target.Description3 = source.Description3;
            target.Description4 = source.Description4;
            target.Description5 = source.Description5;
            target.Description6 = source.Description6;
            target.Description7 = source.Description7;
            target.Description8 = source.Description8;
            target.Description9 = source.Description9;
            target.Description10 = source.Description10;
        }

        /// <summary>
        /// Blanks a row, setting AltQty to an empty string instead of the "0" InitializeGrid uses;
        /// UpdateTotalAltQty reads both through text2Dbl.
        /// </summary>
        private void ClearSerialDetail(SerialDetailViewModel detail)
        {
            detail.ItemSerialNumber = "";
            detail.MainQty = 0;
            detail.AltQty = "";
            detail.MRP = "";
            detail.SalePrice = "";
            detail.Description1 = "";
            detail.Description2 = "";
            detail.Description3 = "";
            detail.Description4 = "";
            detail.Description5 = "";
            detail.Description6 = "";
            detail.Description7 = "";
            detail.Description8 = "";
            detail.Description9 = "";
            detail.Description10 = "";
        }

        private void SetDescriptions(SerialDetailViewModel detail, string[] desc)
        {
            // Reads slots 1 to 10 and leaves slot 0 unused. A shorter array blanks the missing
            // descriptions: length 4 fills Description1 to 3 and clears the rest. A null array
            // leaves the row untouched.
            if (desc == null) return;

            detail.Description1 = desc.Length > 1 ? desc[1] : "";
            detail.Description2 = desc.Length > 2 ? desc[2] : "";
            detail.Description3 = desc.Length > 3 ? desc[3] : "";
            detail.Description4 = desc.Length > 4 ? desc[4] : "";
            detail.Description5 = desc.Length > 5 ? desc[5] : "";
            detail.Description6 = desc.Length > 6 ? desc[6] : "";
            detail.Description7 = desc.Length > 7 ? desc[7] : "";
            detail.Description8 = desc.Length > 8 ? desc[8] : "";
            detail.Description9 = desc.Length > 9 ? desc[9] : "";
            detail.Description10 = desc.Length > 10 ? desc[10] : "";
        }

        private string[] GetDescriptionsFromDetail(SerialDetailViewModel detail)
        {
            // Builds the same 11-slot layout with an empty slot 0 and turns null descriptions into
            // empty strings, so the result round-trips through SetDescriptions.
            return new string[]
            {
                string.Empty, // Index 0
                detail.Description1 ?? "",
                detail.Description2 ?? "",
                detail.Description3 ?? "",
                detail.Description4 ?? "",
                detail.Description5 ?? "",
                detail.Description6 ?? "",
                detail.Description7 ?? "",
                detail.Description8 ?? "",
                detail.Description9 ?? "",
                detail.Description10 ?? ""
            };
        }

        private static string[] ConvertDescriptionsToArray(Controller.DTOs.Descriptions desc)
        {
            // Returns 11 slots. For a null source every slot is null; otherwise slot 0 stays null
            // and slots 1 to 10 get the descriptions, with nulls turned into empty strings.
            var arr = new string[11];
            if (desc == null) return arr;
            arr[1] = desc.Desc1 ?? "";
            arr[2] = desc.Desc2 ?? "";
            arr[3] = desc.Desc3 ?? "";
            arr[4] = desc.Desc4 ?? "";
            arr[5] = desc.Desc5 ?? "";
            arr[6] = desc.Desc6 ?? "";
            arr[7] = desc.Desc7 ?? "";
            arr[8] = desc.Desc8 ?? "";
            arr[9] = desc.Desc9 ?? "";
            arr[10] = desc.Desc10 ?? "";
            return arr;
        }

        private void SetDescriptionByIndex(SerialDetailViewModel detail, int index, string value)
        {
            // Indexes outside 1 to 10 are ignored.
            switch (index)
            {
                case 1: detail.Description1 = value; break;
                case 2: detail.Description2 = value; break;
                case 3: detail.Description3 = value; break;
                case 4: detail.Description4 = value; break;
                case 5: detail.Description5 = value; break;
                case 6: detail.Description6 = value; break;
                case 7: detail.Description7 = value; break;
                case 8: detail.Description8 = value; break;
                case 9: detail.Description9 = value; break;
                case 10: detail.Description10 = value; break;
            }
        }

        #endregion

        #region IDataErrorInfo Implementation

        /// <summary>
        /// No object-level error is reported; validation is per property through the indexer.
        /// </summary>
        public string Error => null!;

        public string this[string columnName] => GetError(columnName);

        /// <summary>
        /// Only WarrantyMonths is validated, and blank text is accepted. Anything that is not a
        /// whole number gives the message, so "12" passes while "1.5" and "abc" fail. Every other
        /// column returns null, meaning no error.
        /// </summary>
        private string GetError(string columnName)
        {
            string result = null!;

            switch (columnName)
            {
                case nameof(WarrantyMonths) when !string.IsNullOrWhiteSpace(WarrantyMonths):
                    if (!int.TryParse(WarrantyMonths, out int _))
                    {
                        result = "Warranty months must be a valid number.";
                    }
                    break;
            }

            return result;
        }

        #endregion
    }
}
