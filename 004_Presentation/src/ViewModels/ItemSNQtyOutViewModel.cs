/*
 * Drives the dialog in which the user picks which serial numbers of one item go out on a voucher
 * line. SetData loads the caller's input DTO and builds one row per serial number into a master
 * list, `_allSerialDetails`. Already assigned serials come first and are checked; stock serials
 * from the repository, or from the previous selection when there is no repository, follow
 * unchecked. The user then checks rows by typing or scanning, generating a range, pasting lines,
 * or selecting or clearing all, and every row change refreshes the count labels. OK validates the
 * count against MainQty and against stock, rewrites the input DTO's serial list, and closes; the
 * caller then reads the result with GetData.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

using BasicIfc = Controller;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Adjust Item Serial Numbers - Item (Outward Entry)
    /// Allows selection/adjustment of serial numbers for items in outward transactions
    /// </summary>
    public class ItemSNQtyOutViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name. Every caller in this class passes nameof
        /// explicitly, so the caller-name default only applies to a call made without an argument.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Raised with true only after saveRec has accepted the selection and rewritten the serial
        /// list. Cancel, Escape and the top-bar back arrow raise it with false.
        /// </summary>
        public event EventHandler<bool> RequestClose;
        /// <summary>
        /// Validation failures and clipboard errors are reported through this event instead of
        /// being thrown, so the view must subscribe to it or they pass silently.
        /// </summary>
        public event EventHandler<string> ShowMessage;
        /// <summary>
        /// Raised by updateItemDesc with the row's current descriptions. The view is expected to
        /// hand the edited values back through HandleDescPopupResult with the same RowIndex.
        /// </summary>
        public event EventHandler<UpdateItemDescEventArgs> RequestOpenDescPopup;

        /// <summary>
        /// Delegate to ask confirmation from the user. Returns true for Yes/OK, false for No.
        /// Set this from the View/Dialog code-behind.
        /// </summary>
        public Func<string, string, bool> AskConfirmation;

        #endregion

        #region Top Menu

        /// <summary>
        /// Top menu bar for navigation and window controls
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region Private Fields

        /// <summary>
        /// This is the caller's own DTO, held by reference. SetData creates missing lists on it,
        /// listView2Col rewrites its ItemSerialNoArr and SerialNoChanged, and GetData returns this
        /// same object.
        /// </summary>
        private ItemSerialNoInputDTO _inputData;
        /// <summary>
        /// Only read in setupFormControls to decide the MRP header's unit suffix. It may be null,
        /// in which case the suffix is always added.
        /// </summary>
        private ItemDTO _itemMast;
        private VchConfigDTO _vchConfig;
        /// <summary>
        /// Null when the parameterless constructor is used. In that case the pending pool falls
        /// back to LastSerialNo, and repeatItemSerialNumber cannot look up the item's last serial
        /// number.
        /// </summary>
        private BasicIfc.Interfaces.IMasterServiceRepository _masterRepository;
        /// <summary>
        /// Supplies the next serial number after a given one, for range generation and the "next"
        /// command. The repository constructor replaces the instance that the chained parameterless
        /// constructor created.
        /// </summary>
        private readonly ItemSerialNoService _serialNoService;

        /// <summary>
        /// Set for the whole of SetData so that assigning ItemSerialNumber during loading does not
        /// rebuild the grid while rows are still being added.
        /// </summary>
        private bool _loadingData;
        private double _requiredMainQty;
        /// <summary>
        /// Pool of stock serials that are available for this line. selectItemSerialNumbers also
        /// appends placeholders to it for serials added without stock. saveRec and listView2Col
        /// look up selected rows here to get the DTO that is written back.
        /// </summary>
        private List<ItemSerialNoDataDTO> _pendingSerialNo;
        /// <summary>
        /// Serials that were assigned when the dialog opened, plus any rows added without stock. It
        /// is a second lookup source on save, and it is the baseline for SerialNoChanged.
        /// </summary>
        private List<ItemSerialNoDataDTO> _oldItemSerialNoCol;
        /// <summary>
        /// Holds the alt-qty sum of the loaded assigned rows until a save. listView2Col then
        /// recomputes it from the chosen DTOs, and GetData returns it. This differs from
        /// getTotalAltQty, which parses the grid's formatted text.
        /// </summary>
        private double _totalAltQty;
        /// <summary>
        /// Holds the most recently checked serial from selectItemSerialNumbers, or the last
        /// assigned row loaded. repeatItemSerialNumber uses it once at least one row is selected.
        /// </summary>
        private string _lastSerialNo;

        // For Total Serial Nos generation
        private long _totSrNoOldVal;
        /// <summary>
        /// Both fields snapshot the range inputs after the last generation. totalSerialNoValidate
        /// compares them to skip regenerating when nothing has changed.
        /// </summary>
        private string _srNoOldVal;

        #endregion

        #region Info Labels - Header

        /// <summary>
        /// Built in setupInputControls, for example "Sr. No.: 3 ; Item : Pen ; WH : Main" when the
        /// line has a serial position and warehouses are shown.
        /// </summary>
        private string _srNoInfo;
        /// <summary>
        /// Serial number info in header: Sr. No., Item, WH (read-only label)
        /// </summary>
        public string SrNoInfo
        {
            get => _srNoInfo;
            set { if (_srNoInfo != value) { _srNoInfo = value; onPropertyChanged(nameof(SrNoInfo)); } }
        }

        /// <summary>
        /// Formatted with QtyDecimal. The alt-qty part appears only when the line needs an alt
        /// unit, alt units are kept with serials, and AltQty is non-zero.
        /// </summary>
        private string _mainQtyInfo;
        /// <summary>
        /// Main qty and alt qty info in header (read-only label)
        /// </summary>
        public string MainQtyInfo
        {
            get => _mainQtyInfo;
            set { if (_mainQtyInfo != value) { _mainQtyInfo = value; onPropertyChanged(nameof(MainQtyInfo)); } }
        }

        #endregion

        #region Serial Number Input Fields

        private string _itemSerialNumber;
        /// <summary>
        /// Serial number input / Starting Serial No
        /// </summary>
        public string ItemSerialNumber
        {
            get => _itemSerialNumber;
            set
            {
                // Besides notifying the view, typing into this field narrows the grid to matching
                // rows, except during SetData. Enter reads it as a serial to pick, and range
                // generation reads it as the starting serial.
                if (_itemSerialNumber != value)
                {
                    _itemSerialNumber = value;
                    onPropertyChanged(nameof(ItemSerialNumber));
                    if (!_loadingData) filterSerialDetails();
                }
            }
        }

        /// <summary>
        /// Parsed with text2Long by totalSerialNoValidate as the number of serials to generate.
        /// loadDataFromObject sets it to "1" in mode 1 and to the truncated MainQty otherwise.
        /// </summary>
        private string _totalSerialNoInput;
        /// <summary>
        /// User input for generating serial numbers
        /// </summary>
        public string TotalSerialNoInput
        {
            get => _totalSerialNoInput;
            set { if (_totalSerialNoInput != value) { _totalSerialNoInput = value; onPropertyChanged(nameof(TotalSerialNoInput)); } }
        }

        /// <summary>
        /// Formatted sum of AltQty over the selected rows. It stays at zero when alt units are not
        /// kept with serials, because getTotalAltQty then returns 0.
        /// </summary>
        private string _totalDisplay;
        /// <summary>
        /// Total alt qty display (read-only)
        /// </summary>
        public string TotalDisplay
        {
            get => _totalDisplay;
            set { if (_totalDisplay != value) { _totalDisplay = value; onPropertyChanged(nameof(TotalDisplay)); } }
        }

        private string _availableSrNoDisplay;
        /// <summary>
        /// "Available Sr.No. - X" label
        /// </summary>
        public string AvailableSrNoDisplay
        {
            get => _availableSrNoDisplay;
            set { if (_availableSrNoDisplay != value) { _availableSrNoDisplay = value; onPropertyChanged(nameof(AvailableSrNoDisplay)); } }
        }

        private string _selectedSrNoDisplay;
        /// <summary>
        /// "Selected Sr.No. - X ; Alt Qty. - Y" label
        /// </summary>
        public string SelectedSrNoDisplay
        {
            get => _selectedSrNoDisplay;
            set { if (_selectedSrNoDisplay != value) { _selectedSrNoDisplay = value; onPropertyChanged(nameof(SelectedSrNoDisplay)); } }
        }

        /// <summary>
        /// Kept as text so that IDataErrorInfo can flag non-numeric input. On save it is parsed
        /// once with text2Int and the same value is applied to every selected serial.
        /// </summary>
        private string _warrantyMonths;
        /// <summary>
        /// Warranty months input
        /// </summary>
        public string WarrantyMonths
        {
            get => _warrantyMonths;
            set { if (_warrantyMonths != value) { _warrantyMonths = value; onPropertyChanged(nameof(WarrantyMonths)); } }
        }

        #endregion

        #region Visibility Flags

        private bool _showWarrantyMonths;
        public bool ShowWarrantyMonths
        {
            get => _showWarrantyMonths;
            set { if (_showWarrantyMonths != value) { _showWarrantyMonths = value; onPropertyChanged(nameof(ShowWarrantyMonths)); } }
        }

        private bool _showTotalSerialNoInput;
        /// <summary>
        /// Show Total Quantity for Sr. No. Gen. field (visible when SrNoAdjustmentMode is not 1 and not PickFromBarCode)
        /// </summary>
        public bool ShowTotalSerialNoInput
        {
            get => _showTotalSerialNoInput;
            set { if (_showTotalSerialNoInput != value) { _showTotalSerialNoInput = value; onPropertyChanged(nameof(ShowTotalSerialNoInput)); } }
        }

        private bool _showPasteFromExcel;
        /// <summary>
        /// Show Paste From Excel button (visible when SrNoAdjustmentMode==1)
        /// </summary>
        public bool ShowPasteFromExcel
        {
            get => _showPasteFromExcel;
            set { if (_showPasteFromExcel != value) { _showPasteFromExcel = value; onPropertyChanged(nameof(ShowPasteFromExcel)); } }
        }

        private string _serialNoLabel;
        /// <summary>
        /// Label for serial number input: "Starting Item Serial Number" or "Item Serial Number"
        /// </summary>
        public string SerialNoLabel
        {
            get => _serialNoLabel;
            set { if (_serialNoLabel != value) { _serialNoLabel = value; onPropertyChanged(nameof(SerialNoLabel)); } }
        }

        // Column visibility flags
        private bool _showAltQtyColumn;
        /// <summary>
        /// Uses the same two conditions that gate alt-qty totals in col2ListView, getTotalAltQty
        /// and the selected-count label.
        /// </summary>
        public bool ShowAltQtyColumn
        {
            get => _showAltQtyColumn;
            set { if (_showAltQtyColumn != value) { _showAltQtyColumn = value; onPropertyChanged(nameof(ShowAltQtyColumn)); } }
        }

        private bool _showMRPColumn;
        public bool ShowMRPColumn
        {
            get => _showMRPColumn;
            set { if (_showMRPColumn != value) { _showMRPColumn = value; onPropertyChanged(nameof(ShowMRPColumn)); } }
        }

        private bool _showSalePriceColumn;
        public bool ShowSalePriceColumn
        {
            get => _showSalePriceColumn;
            set { if (_showSalePriceColumn != value) { _showSalePriceColumn = value; onPropertyChanged(nameof(ShowSalePriceColumn)); } }
        }

        private bool _showWMColumn;
        public bool ShowWMColumn
        {
            get => _showWMColumn;
            set { if (_showWMColumn != value) { _showWMColumn = value; onPropertyChanged(nameof(ShowWMColumn)); } }
        }

        private bool _showDescriptionColumns;
        /// <summary>
        /// The computed ShowDescriptionN properties read this flag, but their change notifications
        /// are raised only from DescriptionLineCount's setter. For that reason setupFormControls
        /// assigns this flag first and the line count after it.
        /// </summary>
        public bool ShowDescriptionColumns
        {
            get => _showDescriptionColumns;
            set { if (_showDescriptionColumns != value) { _showDescriptionColumns = value; onPropertyChanged(nameof(ShowDescriptionColumns)); } }
        }

        private int _descriptionLineCount;
        public int DescriptionLineCount
        {
            get => _descriptionLineCount;
            set
            {
                // The ten ShowDescriptionN properties have no backing fields, so this setter is
                // the only place that tells the view to re-read them.
                if (_descriptionLineCount != value)
                {
                    _descriptionLineCount = value;
                    onPropertyChanged(nameof(DescriptionLineCount));
                    // Notify all description ShowDescription properties
                    onPropertyChanged(nameof(ShowDescription1));
                    onPropertyChanged(nameof(ShowDescription2));
                    onPropertyChanged(nameof(ShowDescription3));
                    onPropertyChanged(nameof(ShowDescription4));
                    onPropertyChanged(nameof(ShowDescription5));
                    onPropertyChanged(nameof(ShowDescription6));
                    onPropertyChanged(nameof(ShowDescription7));
                    onPropertyChanged(nameof(ShowDescription8));
                    onPropertyChanged(nameof(ShowDescription9));
                    onPropertyChanged(nameof(ShowDescription10));
                }
            }
        }

        /// <summary>
        /// Each column shows only when description columns are on and its index is within the line
        /// count. For example, a count of 3 shows columns 1 to 3 and hides 4 to 10.
        /// </summary>
        public bool ShowDescription1 => _showDescriptionColumns && _descriptionLineCount >= 1;
        public bool ShowDescription2 => _showDescriptionColumns && _descriptionLineCount >= 2;
        public bool ShowDescription3 => _showDescriptionColumns && _descriptionLineCount >= 3;
        public bool ShowDescription4 => _showDescriptionColumns && _descriptionLineCount >= 4;
        public bool ShowDescription5 => _showDescriptionColumns && _descriptionLineCount >= 5;
        public bool ShowDescription6 => _showDescriptionColumns && _descriptionLineCount >= 6;
        public bool ShowDescription7 => _showDescriptionColumns && _descriptionLineCount >= 7;
        public bool ShowDescription8 => _showDescriptionColumns && _descriptionLineCount >= 8;
        public bool ShowDescription9 => _showDescriptionColumns && _descriptionLineCount >= 9;
        public bool ShowDescription10 => _showDescriptionColumns && _descriptionLineCount >= 10;

        // Column header texts
        private string _mrpHeader = "MRP";
        /// <summary>
        /// Starts as "MRP"; setupFormControls may append the main unit, as in "MRP (Nos)". Unlike
        /// most setters here, this one notifies even when the value is unchanged.
        /// </summary>
        public string MRPHeader
        {
            get => _mrpHeader;
            set { _mrpHeader = value; onPropertyChanged(nameof(MRPHeader)); }
        }

        private string _salePriceHeader = "Sale Price";
        public string SalePriceHeader
        {
            get => _salePriceHeader;
            set { _salePriceHeader = value; onPropertyChanged(nameof(SalePriceHeader)); }
        }

        /// <summary>
        /// The ten defaults stay in place unless CompSettings.ItemSNDesc holds a non-empty text at
        /// the matching 1-based index.
        /// </summary>
        private string _descriptionHeader1 = "Description 1";
        public string DescriptionHeader1
        {
            get => _descriptionHeader1;
            set { _descriptionHeader1 = value; onPropertyChanged(nameof(DescriptionHeader1)); }
        }

        private string _descriptionHeader2 = "Description 2";
        public string DescriptionHeader2
        {
            get => _descriptionHeader2;
            set { _descriptionHeader2 = value; onPropertyChanged(nameof(DescriptionHeader2)); }
        }

        private string _descriptionHeader3 = "Description 3";
        public string DescriptionHeader3
        {
            get => _descriptionHeader3;
            set { _descriptionHeader3 = value; onPropertyChanged(nameof(DescriptionHeader3)); }
        }

        private string _descriptionHeader4 = "Description 4";
        public string DescriptionHeader4
        {
            get => _descriptionHeader4;
            set { _descriptionHeader4 = value; onPropertyChanged(nameof(DescriptionHeader4)); }
        }

        private string _descriptionHeader5 = "Description 5";
        public string DescriptionHeader5
        {
            get => _descriptionHeader5;
            set { _descriptionHeader5 = value; onPropertyChanged(nameof(DescriptionHeader5)); }
        }

        private string _descriptionHeader6 = "Description 6";
        public string DescriptionHeader6
        {
            get => _descriptionHeader6;
            set { _descriptionHeader6 = value; onPropertyChanged(nameof(DescriptionHeader6)); }
        }

        private string _descriptionHeader7 = "Description 7";
        public string DescriptionHeader7
        {
            get => _descriptionHeader7;
            set { _descriptionHeader7 = value; onPropertyChanged(nameof(DescriptionHeader7)); }
        }

        private string _descriptionHeader8 = "Description 8";
        public string DescriptionHeader8
        {
            get => _descriptionHeader8;
            set { _descriptionHeader8 = value; onPropertyChanged(nameof(DescriptionHeader8)); }
        }

        private string _descriptionHeader9 = "Description 9";
        public string DescriptionHeader9
        {
            get => _descriptionHeader9;
            set { _descriptionHeader9 = value; onPropertyChanged(nameof(DescriptionHeader9)); }
        }

        private string _descriptionHeader10 = "Description 10";
        public string DescriptionHeader10
        {
            get => _descriptionHeader10;
            set { _descriptionHeader10 = value; onPropertyChanged(nameof(DescriptionHeader10)); }
        }

        #endregion

        #region Serial Details Grid

        /// <summary>
        /// Filtered / visible serial details shown in the grid.
        /// Held in sync with _allSerialDetails by filterSerialDetails().
        /// </summary>
        public ObservableCollection<SerialDetailOutViewModel> SerialDetails { get; set; }

        /// <summary>
        /// Master list of every row, which filtering never narrows. Selection counts, saving,
        /// select or clear all, and description RowIndex all work on this list, while SerialDetails
        /// is only the visible subset.
        /// </summary>
        private List<SerialDetailOutViewModel> _allSerialDetails;

        #endregion

        #region Flags

        private bool _entryDone;
        /// <summary>
        /// True after OK has been accepted and the dialog is closing
        /// </summary>
        public bool EntryDone
        {
            get => _entryDone;
            // Set to true only by saveRec after a successful save, and reset by SetData and
            // cancel.
            private set { if (_entryDone != value) { _entryDone = value; onPropertyChanged(nameof(EntryDone)); } }
        }

        #endregion

        #region Commands

        /// <summary>
        /// SaveRecCommand below shares the ok and canOk handlers, and EscapeCommand shares cancel,
        /// so keyboard shortcuts behave exactly like the buttons.
        /// </summary>
        public ICommand OkCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand PasteFromExcelCommand { get; set; }
        public ICommand SelectAllCommand { get; set; }
        public ICommand ClearAllCommand { get; set; }
        /// <summary>
        /// Used in barcode or mode 1 to pick serials one entry at a time. See serialNoEnter.
        /// </summary>
        public ICommand SerialNoEnterCommand { get; set; }
        /// <summary>
        /// Generates and checks a run of serials from ItemSerialNumber. It acts only in mode 0.
        /// </summary>
        public ICommand TotalSerialNoValidateCommand { get; set; }
        public ICommand RepeatSerialNoCommand { get; set; }
        public ICommand GenerateNextSerialNoCommand { get; set; }
        public ICommand SaveRecCommand { get; set; }
        public ICommand EscapeCommand { get; set; }
        public ICommand UpdateItemDescCommand { get; set; }

        #endregion

        #region Nested Popup Properties

        /// <summary>
        /// Together with CurrentPopupPage, this holds the state of a popup hosted inside this
        /// dialog. ClosePopup resets both.
        /// </summary>
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                if (_isPopupOpen != value)
                {
                    _isPopupOpen = value;
                    onPropertyChanged(nameof(IsPopupOpen));
                }
            }
        }

        private object _currentPopupPage;
        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set
            {
                if (_currentPopupPage != value)
                {
                    _currentPopupPage = value;
                    onPropertyChanged(nameof(CurrentPopupPage));
                }
            }
        }

        /// <summary>
        /// A read-only alias for IsPopupOpen with no change notification of its own.
        /// </summary>
        public bool IsNestedPopupOpen => IsPopupOpen;

        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        #endregion

        #region Constructor

        public ItemSNQtyOutViewModel()
        {
            // The collections must exist before initializeDefaults runs. Setting ItemSerialNumber
            // from null to "" there triggers filterSerialDetails, which clears SerialDetails and
            // reads _allSerialDetails.
            initializeTopMenu();
            SerialDetails = new ObservableCollection<SerialDetailOutViewModel>();
            _allSerialDetails = new List<SerialDetailOutViewModel>();
            _pendingSerialNo = new List<ItemSerialNoDataDTO>();
            _oldItemSerialNoCol = new List<ItemSerialNoDataDTO>();
            _serialNoService = new ItemSerialNoService();

            initializeCommands();
            initializeDefaults();
        }

        /// <summary>
        /// Constructor with master repository
        /// </summary>
        public ItemSNQtyOutViewModel(BasicIfc.Interfaces.IMasterServiceRepository masterRepository) : this()
        {
            // this() has already run, so the collections, commands and defaults exist. This only
            // records the repository and swaps in a service built with it.
            _masterRepository = masterRepository;
            _serialNoService = new ItemSerialNoService(masterRepository);
        }

        private void initializeTopMenu()
        {
            // A single title-bar entry. Its back arrow closes the dialog with false, the same
            // result as cancel.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Adjust Item - Serial Numbers",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
            RequestClose?.Invoke(this, false);
        }

        private void initializeCommands()
        {
            // Paste is enabled only while ShowPasteFromExcel is true, and description editing only
            // while the company setting allows it. OK and Cancel are always enabled because canOk
            // and canCancel return true.
            OkCommand = new RelayCommand(ok, canOk);
            CancelCommand = new RelayCommand(cancel, canCancel);
            PasteFromExcelCommand = new RelayCommand(pasteFromExcel, canPasteFromExcel);
            SelectAllCommand = new RelayCommand(selectAll, null);
            ClearAllCommand = new RelayCommand(clearAll, null);
            SerialNoEnterCommand = new RelayCommand(serialNoEnter, null);
            TotalSerialNoValidateCommand = new RelayCommand(totalSerialNoValidate, null);
            RepeatSerialNoCommand = new RelayCommand(repeatSerialNo, null);
            GenerateNextSerialNoCommand = new RelayCommand(generateNextSerialNo, null);
            SaveRecCommand = new RelayCommand(ok, canOk);
            EscapeCommand = new RelayCommand(cancel, canCancel);
            UpdateItemDescCommand = new RelayCommand(updateItemDesc, canUpdateItemDesc);
        }

        private void initializeDefaults()
        {
            // Gives the labels sensible values before SetData is called. SetData and its helpers
            // overwrite most of them from the input and CompSettings.
            SrNoInfo = "";
            MainQtyInfo = "";
            TotalDisplay = "0.00";
            AvailableSrNoDisplay = "Available Sr.No. - 0";
            SelectedSrNoDisplay = "Selected Sr.No. - 0";
            WarrantyMonths = "0";
            ItemSerialNumber = "";
            TotalSerialNoInput = "1";
            ShowWarrantyMonths = false;
            ShowTotalSerialNoInput = false;
            ShowPasteFromExcel = false;
            SerialNoLabel = "Item Serial Number";
            EntryDone = false;
            ShowAltQtyColumn = false;
            ShowMRPColumn = false;
            ShowSalePriceColumn = false;
            ShowWMColumn = false;
            ShowDescriptionColumns = false;
            DescriptionLineCount = 0;
        }

        #endregion

        #region Data Loading

        /// <summary>
        /// Set data from the ItemSNQty dialog context
        /// </summary>
        public void SetData(ItemSerialNoInputDTO input, ItemDTO itemMast, VchConfigDTO vchConfig)
        {
            // Suppresses grid filtering until loading is done. Any ItemSerialNumber assignment
            // inside this method therefore leaves SerialDetails as built by col2ListView.
            _loadingData = true;
            _inputData = input;
            _itemMast = itemMast;
            _vchConfig = vchConfig;

            // Clearing all four lists first means calling SetData again on the same instance
            // reloads rather than appends. The DTO's own lists are not cleared here.
            EntryDone = false;

            // Clear collections
            _pendingSerialNo.Clear();
            _oldItemSerialNoCol.Clear();
            _allSerialDetails.Clear();
            SerialDetails.Clear();

            // Ensure the input collections exist
            if (_inputData.LastSerialNo == null) _inputData.LastSerialNo = new List<ItemSerialNoDataDTO>();
            // Later code calls Count, Clear and lookups on these lists without null checks, so
            // missing lists are created on the caller's DTO itself.
            if (_inputData.ItemSerialNoArr == null) _inputData.ItemSerialNoArr = new List<ItemSerialNoDataDTO>();

            // Stores the size of the requested quantity regardless of sign, for example -5 becomes
            // 5.
            _requiredMainQty = Math.Abs(input.MainQty);
            _totalAltQty = 0;

            // Setup info labels (driven by CompSettings flags)
            setupInputControls();

            // Set visibility flags
            setupFormControls();

            // Load data into list views
            loadDataFromObject();

            // Filtering was suppressed during loading, so the grid now shows every row even though
            // ItemSerialNumber may hold the first serial. Filtering applies from the next edit
            // onwards.
            _loadingData = false;
        }

        private void setupInputControls()
        {
            string srNoInfo = "";

            // Serial No
            if (_inputData.VchItemSN > 0)
            {
                // For example, VchItemSN 3 and item "Pen" give "Sr. No.: 3 ; Item : Pen". A zero
                // or negative position shows only the item.
                srNoInfo = string.Format("Sr. No.: {0} ; Item : {1}", _inputData.VchItemSN, _inputData.ItemName);
            }
            else
            {
                srNoInfo = "Item : " + _inputData.ItemName;
            }

            // WH
            if (BasicIfc.Constants.CompSettings.MultiGodown && !BasicIfc.Constants.CompSettings.PickSrNoFromAllMC)
            {
                // The warehouse is shown only when serials come from the line's own location. With
                // PickSrNoFromAllMC set, getPendingItemSerialNumbers passes location 0 for every
                // voucher type except stock transfer.
                srNoInfo = srNoInfo + " ; WH : " + _inputData.MCName;
            }

            SrNoInfo = srNoInfo;

            // Main qty and alt qty info
            string qtyInfo = "Main Qty. : " +
                BasicIfc.Helpers.CommonFnc.formatNum(_inputData.MainQty, BasicIfc.Constants.CompSettings.QtyDecimal)
                + " " + _inputData.MainCurUnitName;

            // All three conditions must hold. A line with an alt unit but a zero AltQty shows only
            // the main quantity.
            if (_inputData.AltCurUnitReq && BasicIfc.Constants.CompSettings.MaintainItemSNAltUnitAlso
                && !BasicIfc.Helpers.CommonFnc.ifZero(_inputData.AltQty))
            {
                qtyInfo = qtyInfo + " ; Alt Qty. : " + BasicIfc.Helpers.CommonFnc.formatNum(_inputData.AltQty, BasicIfc.Constants.CompSettings.QtyDecimal) + " " + _inputData.AltCurUnitName;
            }

            MainQtyInfo = qtyInfo;

            // Serial No Label
            if (BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
            {
                // Mode 1 takes serial numbers one at a time. Other modes treat the field as the
                // start of a generated run.
                SerialNoLabel = "Item Serial Number";
            }
            else
            {
                SerialNoLabel = "Starting Item Serial Number";
            }
        }

        private void setupFormControls()
        {
            // The warranty field and the WM column both follow WarrantyRequired. The item-level
            // months are shown first and may be replaced by the first assigned serial's months in
            // loadDataFromObject.
            ShowWarrantyMonths = _inputData.WarrantyRequired;
            if (_inputData.WarrantyRequired)
            {
                WarrantyMonths = _inputData.WarrantyMonths.ToString();
            }

            // Paste from Excel visible when SrNoAdjustmentMode is 1
            if (BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
            {
                // Pasting is offered only in mode 1, which is also the only mode in which
                // canPasteFromExcel allows the command.
                ShowPasteFromExcel = true;
            }
            else
            {
                ShowPasteFromExcel = false;
            }

            // Total Serial No Input visible when SrNoAdjustmentMode is not 1 and not PickFromBarCode
            if (_inputData.PickFromBarCode || BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
            {
                // With barcode picking or mode 1, serials are picked per entry through
                // serialNoEnter, and totalSerialNoValidate acts only in mode 0, so the count field
                // would have no effect.
                ShowTotalSerialNoInput = false;
            }
            else
            {
                ShowTotalSerialNoInput = true;
            }

            ShowAltQtyColumn = _inputData.AltCurUnitReq && BasicIfc.Constants.CompSettings.MaintainItemSNAltUnitAlso;
            ShowMRPColumn = BasicIfc.Constants.CompSettings.MaintainMRPwithSrNo;
            ShowSalePriceColumn = BasicIfc.Constants.CompSettings.MaintainSalesPricewithSrNo;

            // Sale Price header with unit - uses AltCurUnitName if DefaultPricesAppliedOnSales == 1 and AltCurUnitReq
            string salePriceUnit = _inputData.MainCurUnitName;
            // For example, DefaultPricesAppliedOnSales 1 with an alt unit "Box" gives "Sales Price
            // (Box)". Any other combination uses the main unit.
            if (_inputData.DefaultPricesAppliedOnSales == 1 && _inputData.AltCurUnitReq)
            {
                salePriceUnit = _inputData.AltCurUnitName;
            }

            // MRP header with unit
            string mrpUnit = "";
            // The main unit is appended unless DefaultPricesAppliedOnSales is 1, or it is 2 and
            // the item's SalePrice is zero while SalePriceDU is not. For example, with value 2,
            // SalePrice 0 and SalePriceDU 12.5 the header stays "MRP". Without an item master the
            // unit is always appended.
            if (_itemMast != null)
            {
                bool salePriceIfZero = BasicIfc.Helpers.CommonFnc.ifZero(_itemMast.SalePrice);
                bool salePriceDUIfZero = BasicIfc.Helpers.CommonFnc.ifZero(_itemMast.SalePriceDU);

                if (_inputData.DefaultPricesAppliedOnSales != 1
                    && !(_inputData.DefaultPricesAppliedOnSales == 2 && salePriceIfZero && !salePriceDUIfZero))
                {
                    mrpUnit = " (" + _inputData.MainCurUnitName + ")";
                }
            }
            else
            {
                mrpUnit = " (" + _inputData.MainCurUnitName + ")";
            }

            MRPHeader = "MRP" + mrpUnit;
            SalePriceHeader = "Sales Price (" + salePriceUnit + ")";

            // Warranty months visible when WarrantyRequired
            ShowWMColumn = _inputData.WarrantyRequired;
            // The line count must be assigned after this flag because its setter raises the
            // ShowDescriptionN notifications that read both values.
            ShowDescriptionColumns = BasicIfc.Constants.CompSettings.MaintainItemSerialNoDescAlso;
            DescriptionLineCount = BasicIfc.Constants.CompSettings.ItemSNDescLines;

            // Update column headers from CompSettings.ItemSNDesc
            // Only update header text for visible columns
            if (ShowDescriptionColumns && BasicIfc.Constants.CompSettings.ItemSNDesc != null)
            {
                // ItemSNDesc is read 1-based and its index 0 is never used. The Length check keeps
                // short arrays in range: for example, a length of 4 with 5 lines replaces headers
                // 1 to 3 and leaves 4 and 5 at their defaults.
                if (DescriptionLineCount >= 1 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 1 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[1]))
                    DescriptionHeader1 = BasicIfc.Constants.CompSettings.ItemSNDesc[1];
                if (DescriptionLineCount >= 2 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 2 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[2]))
                    DescriptionHeader2 = BasicIfc.Constants.CompSettings.ItemSNDesc[2];
                if (DescriptionLineCount >= 3 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 3 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[3]))
                    DescriptionHeader3 = BasicIfc.Constants.CompSettings.ItemSNDesc[3];
                if (DescriptionLineCount >= 4 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 4 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[4]))
                    DescriptionHeader4 = BasicIfc.Constants.CompSettings.ItemSNDesc[4];
                if (DescriptionLineCount >= 5 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 5 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[5]))
                    DescriptionHeader5 = BasicIfc.Constants.CompSettings.ItemSNDesc[5];
                if (DescriptionLineCount >= 6 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 6 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[6]))
                    DescriptionHeader6 = BasicIfc.Constants.CompSettings.ItemSNDesc[6];
                if (DescriptionLineCount >= 7 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 7 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[7]))
                    DescriptionHeader7 = BasicIfc.Constants.CompSettings.ItemSNDesc[7];
                if (DescriptionLineCount >= 8 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 8 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[8]))
                    DescriptionHeader8 = BasicIfc.Constants.CompSettings.ItemSNDesc[8];
                if (DescriptionLineCount >= 9 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 9 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[9]))
                    DescriptionHeader9 = BasicIfc.Constants.CompSettings.ItemSNDesc[9];
                if (DescriptionLineCount >= 10 && BasicIfc.Constants.CompSettings.ItemSNDesc.Length > 10 && !string.IsNullOrEmpty(BasicIfc.Constants.CompSettings.ItemSNDesc[10]))
                    DescriptionHeader10 = BasicIfc.Constants.CompSettings.ItemSNDesc[10];
            }
        }

        private void loadDataFromObject()
        {
            // The order matters. The pool is fetched first because loading the assigned rows looks
            // each one up in it. Assigned rows are then added checked at the top, and pool rows
            // follow unchecked, skipping any serial already present.
            _totalAltQty = 0;

            // Get pending item serial numbers
            _pendingSerialNo = getPendingItemSerialNumbers();

            // Add existing ones from ItemSerialNoArr (to check them - IsSelected = true)
            col2ListView(_inputData.ItemSerialNoArr, true);

            // Add pending ones (to show as unchecked/available)
            col2ListView(_pendingSerialNo, false);

            // Default to the first available serial number instead of empty
            if (_allSerialDetails.Count > 0 && !_inputData.PickFromBarCode)
            {
                // The first row is an assigned serial when any exist, otherwise the first pool
                // row. With barcode picking the field stays empty, ready for a scan.
                ItemSerialNumber = _allSerialDetails[0].ItemSerialNumber;
            }

            // Warranty
            if (_inputData.ItemSerialNoArr.Count > 0 && _inputData.WarrantyRequired)
            {
                // The first assigned serial's months take precedence over the item default,
                // because save writes one value back to every serial.
                WarrantyMonths = _inputData.ItemSerialNoArr[0].WarrantyMonth.ToString();
            }
            else if (_inputData.WarrantyRequired)
            {
                WarrantyMonths = _inputData.WarrantyMonths.ToString();
            }

            // Total serial no input
            if (BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
            {
                TotalSerialNoInput = "1";
            }
            else
            {
                // The cast truncates toward zero, so a MainQty of 5.0 gives "5". A zero or
                // negative quantity gives a count that totalSerialNoValidate ignores.
                TotalSerialNoInput = ((long)_inputData.MainQty).ToString();
            }

            // Update totals
            updateTotalAndCounts();

            // Store initial values
            if (BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 0)
            {
                // The snapshot is taken only in mode 0, since only mode 0 runs range generation. A
                // first validate with the loaded values then does nothing if enough rows are
                // already checked.
                _totSrNoOldVal = BasicIfc.Helpers.CommonFnc.text2Long(TotalSerialNoInput);
                _srNoOldVal = ItemSerialNumber;
            }
        }

        /// <summary>
        /// Adds rows in one of two ways. With checkItems true, the rows are assigned serials: each
        /// is matched against the pool so that the stock record is reused, then added checked. With
        /// false, the rows come from the pool and are skipped if the serial is already assigned or
        /// was in the previous selection.
        /// </summary>
        private void col2ListView(List<ItemSerialNoDataDTO> col, bool checkItems)
        {
            // A null list adds nothing, so callers need not check for one.
            if (col == null) return;

            foreach (var serialData in col)
            {
                bool isSelected = false;
                ItemSerialNoDataDTO foundItem = null;

                // A pool serial found in ItemSerialNoArr or LastSerialNo sets isSelected, which
                // here means it is already covered and must not get a second, unchecked row.
                if (!checkItems)
                {
                    // Loading pending items - check if already in input list
                    isSelected = checkItemInColIfExists(_inputData.ItemSerialNoArr, serialData.SerialNo, out foundItem);

                    if (!isSelected)
                    {
                        // Check in LastSerialNo
                        isSelected = checkItemInColIfExists(_inputData.LastSerialNo, serialData.SerialNo, out foundItem);
                    }

                    // When the serial is not in either list, the pool record itself backs the row.
                    if (foundItem == null)
                    {
                        foundItem = serialData;
                    }
                }
                else
                {
                    // Loading input items
                    isSelected = checkItemInColIfExists(_pendingSerialNo, serialData.SerialNo, out foundItem);
                    // If the assigned serial is in the pool, the pool record backs the row, so the
                    // grid shows current stock data and save writes back that shared object.
                    if (!isSelected)
                    {
                        foundItem = serialData;
                    }
                    // isSelected only recorded whether the serial was found in the pool. It is
                    // reset so the skip test below never drops an assigned row.
                    isSelected = false;
                }

                // Skip pending rows already assigned and duplicate rows for the same serial number.
                var alreadyAdded = _allSerialDetails.FirstOrDefault(d =>
                    string.Equals(d.ItemSerialNumber, serialData.SerialNo, StringComparison.OrdinalIgnoreCase));
                // The duplicate test compares case-insensitively against rows already added. A
                // serial listed twice, or present both as assigned and in the pool, therefore
                // yields one row.
                if (isSelected || alreadyAdded != null)
                {
                    continue;
                }

                // The row displays the matched record when there is one, and otherwise the record
                // being loaded.
                SerialDetailOutViewModel detailVM = createSerialDetailViewModel(foundItem ?? serialData);
                detailVM.IsSelected = checkItems; // select already-assigned rows, keep pending rows unchecked
                if (checkItems)
                {
                    // Assigned rows form the baseline for change detection. _lastSerialNo ends up
                    // as the last of them in list order, which repeatItemSerialNumber may reuse.
                    _oldItemSerialNoCol.Add(serialData);
                    _lastSerialNo = serialData.SerialNo;
                }

                if (_inputData.AltCurUnitReq && BasicIfc.Constants.CompSettings.MaintainItemSNAltUnitAlso)
                {
                    // Alt quantities are added as absolute values. For example, rows with -2 and 3
                    // give 5.
                    _totalAltQty = _totalAltQty + Math.Abs((foundItem?.AltQty ?? serialData.AltQty));
                }

                // Every row is subscribed so that checking a box or editing its alt qty refreshes
                // the totals and labels immediately.
                detailVM.PropertyChanged += serialDetail_PropertyChanged;
                _allSerialDetails.Add(detailVM);
                // The row goes straight into the visible grid without passing through the current
                // filter.
                this.SerialDetails.Add(detailVM);
            }
        }

        private SerialDetailOutViewModel createSerialDetailViewModel(ItemSerialNoDataDTO sn)
        {
            // A null serial becomes an empty string and whitespace is trimmed, so lookups and
            // duplicate checks see the cleaned value.
            string serialNo = (sn.SerialNo ?? "").Trim();
            var detailVM = new SerialDetailOutViewModel
            {
                IsSelected = false,
                ItemSerialNumber = serialNo,
                Date = sn.Date == default(DateTime) ? "" : sn.Date.ToString("dd-MM-yyyy"),
                AltQty = BasicIfc.Helpers.CommonFnc.formatNum(Math.Abs(sn.AltQty), BasicIfc.Constants.CompSettings.QtyDecimal),
                MRP = BasicIfc.Helpers.CommonFnc.formatNum(sn.MRP, BasicIfc.Constants.CompSettings.PriceDecimal),
                SalePrice = BasicIfc.Helpers.CommonFnc.formatNum(sn.SalesPrice, BasicIfc.Constants.CompSettings.PriceDecimal),
                WM = sn.WarrantyMonth.ToString()
            };

            // Fill description lines
            if (sn.Desc != null)
            {
                // Desc is used as a 1-based array with index 0 unused, matching the 11-element
                // array that listView2Col writes back. A short array fills only the lines it has.
                if (sn.Desc.Length > 1) detailVM.Description1 = sn.Desc[1];
                if (sn.Desc.Length > 2) detailVM.Description2 = sn.Desc[2];
                if (sn.Desc.Length > 3) detailVM.Description3 = sn.Desc[3];
                if (sn.Desc.Length > 4) detailVM.Description4 = sn.Desc[4];
                if (sn.Desc.Length > 5) detailVM.Description5 = sn.Desc[5];
                if (sn.Desc.Length > 6) detailVM.Description6 = sn.Desc[6];
                if (sn.Desc.Length > 7) detailVM.Description7 = sn.Desc[7];
                if (sn.Desc.Length > 8) detailVM.Description8 = sn.Desc[8];
                if (sn.Desc.Length > 9) detailVM.Description9 = sn.Desc[9];
                if (sn.Desc.Length > 10) detailVM.Description10 = sn.Desc[10];
            }

            return detailVM;
        }

        /// <summary>
        /// Returns the data after closing. Use with '.ShowDialog' (modal)
        /// </summary>
        public List<ItemSerialNoDataDTO> GetData(out ItemSerialNoInputDTO updatedInput)
        {
            // Returns the caller's own DTO rather than a copy. After a save, AltQty is the
            // recomputed total and MainQty the number of serials chosen. ConFactor is alt qty per
            // serial: for example, 3 serials with alt total 7.5 give 2.5. After a cancel, AltQty
            // is the sum taken at load time.
            updatedInput = _inputData;
            updatedInput.AltQty = _totalAltQty;
            updatedInput.SerialNoChanged = _inputData.SerialNoChanged;

            updatedInput.MainQty = _inputData.ItemSerialNoArr.Count;
            updatedInput.ConFactor = BasicIfc.Helpers.CommonFnc.divideNum(_totalAltQty, updatedInput.MainQty);

            return _inputData.ItemSerialNoArr;
        }

        #endregion

        #region Pending Serial Numbers

        /// <summary>
        /// Gets pending item serial numbers from the master repository,
        /// falling back to previously selected serial numbers.
        /// </summary>
        private List<ItemSerialNoDataDTO> getPendingItemSerialNumbers()
        {
            // Returns the repository's list whenever the query succeeds, even if it is empty. Only
            // when there is no repository, or the query throws, does it fall back to the previous
            // selection.
            var retCol = new List<ItemSerialNoDataDTO>();
            long tmpMCCode = _inputData.tmpMCCode;

            // With PickSrNoFromAllMC set, the query is made with location 0 instead of the line's
            // location, except for stock transfers, which keep the line's location.
            if (BasicIfc.Constants.CompSettings.PickSrNoFromAllMC && _inputData.VchType != VoucherConstants.STOCK_TRANSFER) tmpMCCode = 0;

            if (_masterRepository != null)
            {
                try
                {
                    // The long codes are narrowed to int for the repository call.
                    var details = _masterRepository.getPendingItemSerialNumbers(
                        (int)_inputData.tmpItemCode,
                        (int)tmpMCCode,
                        (int)_inputData.tmpVchCode,
                        _inputData.VchDate
                    );

                    foreach (var d in details)
                    {
                        // Each result is copied into a new DTO carrying the line's item code and
                        // the result's own location code. These copies are the objects that save
                        // later modifies and returns.
                        var slNoData = new ItemSerialNoDataDTO
                        {
                            SerialNo = d.SerialNo,
                            MainQty = d.MainQty,
                            AltQty = d.AltQty,
                            Date = d.Date,
                            MRP = d.MRP,
                            SalesPrice = d.SalesPrice,
                            WarrantyMonth = d.WarrantyMonth,
                            tmpItemCode = _inputData.tmpItemCode,
                            tmpMCCode = (long)d.MCCode
                        };

                        if (d.Descriptions != null)
                        {
                            slNoData.Descriptions = new Descriptions
                            {
                                Desc1 = d.Descriptions.Desc1,
                                Desc2 = d.Descriptions.Desc2,
                                Desc3 = d.Descriptions.Desc3,
                                Desc4 = d.Descriptions.Desc4,
                                Desc5 = d.Descriptions.Desc5,
                                Desc6 = d.Descriptions.Desc6,
                                Desc7 = d.Descriptions.Desc7,
                                Desc8 = d.Descriptions.Desc8,
                                Desc9 = d.Descriptions.Desc9,
                                Desc10 = d.Descriptions.Desc10
                            };
                        }

                        retCol.Add(slNoData);
                    }
                    // A successful query returns here, so LastSerialNo entries are not merged into
                    // the pool.
                    return retCol;
                }
                catch (Exception)
                {
                    // If repository fails, fall back to previously selected items
                }
            }

            // Previously selected items not already in the current list
            if (_inputData.LastSerialNo != null)
            {
                // Fallback pool: previously selected serials that are not already assigned,
                // matched trimmed and case-insensitively.
                foreach (var item in _inputData.LastSerialNo)
                {
                    ItemSerialNoDataDTO foundItem;
                    if (!checkItemInColIfExists(_inputData.ItemSerialNoArr, item.SerialNo, out foundItem))
                    {
                        retCol.Add(item);
                    }
                }
            }

            return retCol;
        }

        #endregion

        #region Command Handlers

        private void ok(object obj)
        {
            saveRec();
        }

        private bool canOk(object obj)
        {
            return true;
        }

        /// <summary>
        /// Validates the selected serial numbers and saves them
        /// </summary>
        private bool saveRec()
        {
            // Counts checked rows across the master list, including rows hidden by the filter. For
            // example, with MainQty 5, selecting 3 either fails when full allocation is enforced
            // (except on opening balance vouchers) or asks for confirmation. Selecting 6 always
            // fails, and exactly 5 passes. A missing AskConfirmation counts as No.
            bool retVal = true;

            long tmpCountSrNo = getTotalSerialNo();
            if (_inputData.MainQty > tmpCountSrNo)
            {
                if (BasicIfc.Constants.CompSettings.EnforceFullQtyAllocationSrNo && _inputData.VchType != VoucherConstants.OP_BAL)
                {
                    retVal = false;
                    ShowMessage?.Invoke(this, "Adjusted Serial No. is less than available quantity.");
                }
                else
                {
                    // Ask confirmation from user
                    retVal = AskConfirmation?.Invoke(
                                "Adjusted Serial No. is less than available quantity. Do you want to continue?",
                                "Adjusted Serial No !") ?? false;
                }
            }
            else if (_inputData.MainQty < tmpCountSrNo)
            {
                retVal = false;
                ShowMessage?.Invoke(this, "Adjusted Serial No. quantity is more than available quantity.");
            }

            // Check if selected serial nos exist in available pool
            if (retVal && _inputData.ItemSerialNoArr.Count > 0 && BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock == 0)
            {
                // Runs only when the DTO had serials on entry and stock is required, which is
                // SrNoAdjWithoutSrNoStock 0. Each checked row must be in the pool or the original
                // set, and the first missing serial stops the save with a message.
                foreach (var sd in _allSerialDetails)
                {
                    if (sd.IsSelected)
                    {
                        ItemSerialNoDataDTO foundItem;
                        bool flg = checkItemInColIfExists(_pendingSerialNo, sd.ItemSerialNumber, out foundItem);
                        bool flg2 = checkItemInColIfExists(_oldItemSerialNoCol, sd.ItemSerialNumber, out foundItem);
                        if (!flg && !flg2)
                        {
                            ShowMessage?.Invoke(this, "Selected Item - Serial Number '" + sd.ItemSerialNumber + "' does not exist.");
                            retVal = false;
                            break;
                        }
                    }
                }
            }

            // listView2Col runs before RequestClose, so a handler that calls GetData when the
            // dialog closes already sees the new list.
            if (retVal)
            {
                // Convert ListView data back to ItemSerialNoArr
                listView2Col();

                EntryDone = true;
                RequestClose?.Invoke(this, true);
            }

            return retVal;
        }
        /// <summary>
        /// Converts checked rows back to the ItemSerialNoArr collection
        /// </summary>
        private void listView2Col()
        {
            // Rebuilds ItemSerialNoArr from scratch in grid order. GridSN counts only the rows
            // that are written: for example, with rows A unchecked and B and C checked, B gets 1
            // and C gets 2.
            int gridSN = 1;
            _totalAltQty = 0;
            _inputData.ItemSerialNoArr.Clear();

            foreach (var sd in _allSerialDetails)
            {
                if (sd.IsSelected)
                {
                    ItemSerialNoDataDTO foundItem = null;
                    bool flg = false;
                    // With stock required only the pool is searched. Otherwise the original set is
                    // searched as well. A checked row found in neither is left out of the result.
                    if (BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock == 0)
                        flg = checkItemInColIfExists(_pendingSerialNo, sd.ItemSerialNumber, out foundItem);
                    else
                    {
                        flg = checkItemInColIfExists(_pendingSerialNo, sd.ItemSerialNumber, out foundItem);
                        if (!flg)
                            flg = checkItemInColIfExists(_oldItemSerialNoCol, sd.ItemSerialNumber, out foundItem);
                    }

                    if (flg && foundItem != null)
                    {
                        // The total uses the absolute alt qty before the record is overwritten.
                        // The record is the same object held in the pool or the original set, so
                        // those lists see these changes too.
                        _totalAltQty = _totalAltQty + Math.Abs(foundItem.AltQty);
                        foundItem.MainQty = BasicIfc.Helpers.CommonFnc.negative(Math.Abs(foundItem.MainQty));
                        foundItem.AltQty = BasicIfc.Helpers.CommonFnc.negative(Math.Abs(foundItem.AltQty));
                        foundItem.VchItemSN = _inputData.VchItemSN;
                        foundItem.Date = _inputData.VchDate;
                        foundItem.VchNo = _inputData.VchNo;
                        foundItem.GridSN = gridSN;
                        foundItem.tmpVchCode = _inputData.tmpVchCode;
                        foundItem.VchType = _inputData.VchType;
                        foundItem.AutoSrNo = 0;

                        // With MCAtItemLevel the line's location overwrites the record's.
                        // Otherwise the location the record came with stays.
                        if (BasicIfc.Constants.CompSettings.MCAtItemLevel)
                        {
                            foundItem.tmpMCCode = _inputData.tmpMCCode;
                        }

                        // Warranty
                        if (_inputData.WarrantyRequired)
                        {
                            // One warranty value, parsed from the text field, is applied to every
                            // chosen serial and narrowed to short.
                            foundItem.WarrantyMonth = (short)BasicIfc.Helpers.CommonFnc.text2Int(WarrantyMonths);
                        }
                        else
                        {
                            foundItem.WarrantyMonth = 0;
                        }

                        gridSN = gridSN + 1;

                        // Descriptions
                        foundItem.Desc = new string[11];
                        // Index 0 is left blank so the 1-based layout read by
                        // createSerialDetailViewModel holds, and null descriptions become empty
                        // strings.
                        foundItem.Desc[0] = "";
                        foundItem.Desc[1] = sd.Description1 ?? "";
                        foundItem.Desc[2] = sd.Description2 ?? "";
                        foundItem.Desc[3] = sd.Description3 ?? "";
                        foundItem.Desc[4] = sd.Description4 ?? "";
                        foundItem.Desc[5] = sd.Description5 ?? "";
                        foundItem.Desc[6] = sd.Description6 ?? "";
                        foundItem.Desc[7] = sd.Description7 ?? "";
                        foundItem.Desc[8] = sd.Description8 ?? "";
                        foundItem.Desc[9] = sd.Description9 ?? "";
                        foundItem.Desc[10] = sd.Description10 ?? "";

                        _inputData.ItemSerialNoArr.Add(foundItem);
                    }
                }
            }

            // Check if anything changed
            if (_oldItemSerialNoCol.Count > 0)
            {
                // The flag is set only when a saved serial is missing from the original set.
                // Keeping a subset of the original serials does not set it here, and nothing in
                // this class resets it to false.
                foreach (var item in _inputData.ItemSerialNoArr)
                {
                    ItemSerialNoDataDTO foundItem;
                    if (!checkItemInColIfExists(_oldItemSerialNoCol, item.SerialNo, out foundItem))
                    {
                        _inputData.SerialNoChanged = true;
                        break;
                    }
                }
            }
            else
            {
                // With no serials assigned on entry, every save counts as a change, even one that
                // selects nothing.
                _inputData.SerialNoChanged = true;
            }
        }

        private void cancel(object obj)
        {
            // Cancel leaves ItemSerialNoArr as it was, because only listView2Col rewrites it.
            EntryDone = false;
            RequestClose?.Invoke(this, false);
        }

        private bool canCancel(object obj)
        {
            return true;
        }

        /// <summary>
        /// Selects all serial numbers
        /// </summary>
        private void selectAll(object obj)
        {
            // An empty list selects by position, so a limit equal to the row count checks every
            // row, including rows hidden by the filter.
            var serialNoCol = new List<string>();
            selectItemSerialNumbers(serialNoCol, _allSerialDetails.Count, true);
        }

        /// <summary>
        /// Clears all selected serial numbers
        /// </summary>
        private void clearAll(object obj)
        {
            // In clear mode only rows that were checked count toward the limit, so using the row
            // count as the limit unchecks all of them.
            var serialNoCol = new List<string>();
            selectItemSerialNumbers(serialNoCol, _allSerialDetails.Count, false);
        }

        /// <summary>
        /// Paste serial numbers from clipboard (copied from Excel)
        /// </summary>
        private void pasteFromExcel(object obj)
        {
            try
            {
                // The text must contain a line break, so a single copied cell is refused. Lines
                // are split on CRLF, CR or LF with blanks dropped, and a tab-separated line gives
                // its first column. For example, "SN1\tRed\r\nSN2\r\n" yields SN1 and SN2.
                if (System.Windows.Clipboard.ContainsText())
                {
                    string clipboardText = System.Windows.Clipboard.GetText();

                    if (!clipboardText.Contains("\r\n") && !clipboardText.Contains("\n"))
                    {
                        ShowMessage?.Invoke(this, "Multiple line data not found in clipboard.");
                        return;
                    }

                    string[] lines = clipboardText.Split(
                        new[] { "\r\n", "\r", "\n" },
                        StringSplitOptions.RemoveEmptyEntries
                    );

                    var serialNoCol = new List<string>();

                    foreach (string line in lines)
                    {
                        var trimmedLine = line.Trim();
                        if (!string.IsNullOrEmpty(trimmedLine))
                        {
                            if (trimmedLine.Contains("\t"))
                            {
                                string[] cols = trimmedLine.Split('\t');
                                if (cols.Length > 0 && !string.IsNullOrEmpty(cols[0].Trim()))
                                {
                                    serialNoCol.Add(cols[0].Trim());
                                }
                            }
                            else
                            {
                                serialNoCol.Add(trimmedLine);
                            }
                        }
                    }

                    if (serialNoCol.Count > 0)
                    {
                        // A missing AskConfirmation counts as No. Each serial is passed on its
                        // own, so in strict mode every missing serial shows its own message
                        // without stopping the rest, and in confirm-without-stock mode each one
                        // asks separately.
                        if (AskConfirmation?.Invoke("Found " + serialNoCol.Count + " serial number(s) in clipboard. Paste and select them?",
                                "Clipboard Data !!") == true)
                        {
                            foreach (var serialNo in serialNoCol)
                            {
                                var singleList = new List<string> { serialNo };
                                selectItemSerialNumbers(singleList, 1, true);
                            }
                        }
                    }
                    else
                    {
                        ShowMessage?.Invoke(this, "No valid serial numbers found in clipboard data.");
                    }
                }
                else
                {
                    ShowMessage?.Invoke(this, "No text data in clipboard.");
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the clipboard or selecting is reported as a message
                // rather than thrown.
                ShowMessage?.Invoke(this, "Error pasting from clipboard: " + ex.Message);
            }
        }

        private bool canPasteFromExcel(object obj)
        {
            // Mirrors the mode-1 visibility flag, so the command is disabled whenever the button
            // is hidden.
            return ShowPasteFromExcel;
        }

        /// <summary>
        /// Open description editor popup for editing serial no descriptions
        /// </summary>
        private void updateItemDesc(object obj)
        {
            // The command parameter must be the row view model. Anything else is ignored, and the
            // company setting is checked again in case the command is run directly.
            var sd = obj as SerialDetailOutViewModel;
            if (sd != null)
            {
                if (!BasicIfc.Constants.CompSettings.MaintainItemSerialNoDescAlso)
                {
                    ShowMessage?.Invoke(this, "Description editing is not enabled in company settings.");
                    return;
                }

                // Find the row index in _allSerialDetails
                int rowIndex = _allSerialDetails.IndexOf(sd);
                // The index is taken in the master list, not the filtered grid, so
                // HandleDescPopupResult can find the row even if the filter changes while the
                // popup is open.
                if (rowIndex < 0) return;

                // Create event args with all description data from the selected row
                var eventArgs = new UpdateItemDescEventArgs
                {
                    SerialNo = sd.ItemSerialNumber,
                    RowIndex = rowIndex,
                    Description1 = sd.Description1 ?? "",
                    Description2 = sd.Description2 ?? "",
                    Description3 = sd.Description3 ?? "",
                    Description4 = sd.Description4 ?? "",
                    Description5 = sd.Description5 ?? "",
                    Description6 = sd.Description6 ?? "",
                    Description7 = sd.Description7 ?? "",
                    Description8 = sd.Description8 ?? "",
                    Description9 = sd.Description9 ?? "",
                    Description10 = sd.Description10 ?? "",
                    DescLineCount = BasicIfc.Constants.CompSettings.ItemSNDescLines
                };

                // Fire event to open the popup
                RequestOpenDescPopup?.Invoke(this, eventArgs);
            }
        }

        private bool canUpdateItemDesc(object obj)
        {
            return BasicIfc.Constants.CompSettings.MaintainItemSerialNoDescAlso;
        }

        /// <summary>
        /// Handle the result from the description popup (called after popup closes with OK)
        /// </summary>
        public void HandleDescPopupResult(UpdateItemDescEventArgs result)
        {
            // A null result or an index outside the master list is ignored. Rows are only ever
            // appended outside SetData, so an index taken earlier still points to the same row.
            if (result == null) return;
            if (result.RowIndex < 0 || result.RowIndex >= _allSerialDetails.Count) return;

            var sd = _allSerialDetails[result.RowIndex];
            sd.Description1 = result.Description1;
            sd.Description2 = result.Description2;
            sd.Description3 = result.Description3;
            sd.Description4 = result.Description4;
            sd.Description5 = result.Description5;
            sd.Description6 = result.Description6;
            sd.Description7 = result.Description7;
            sd.Description8 = result.Description8;
            sd.Description9 = result.Description9;
            sd.Description10 = result.Description10;
        }

        private void repeatSerialNo(object obj)
        {
            // Copies the last serial back into the input without incrementing it.
            repeatItemSerialNumber(false);
        }

        private void generateNextSerialNo(object obj)
        {
            // Puts the serial after the last one into the input, ready to be entered.
            repeatItemSerialNumber(true);
        }

        /// <summary>
        /// Repeats the last serial number, or the next one when increase is true
        /// </summary>
        private void repeatItemSerialNumber(bool increase)
        {
            string tmpSrNo = "";

            // With nothing selected, the source is the last entry of LastSerialNo. If that list is
            // empty, the repository's last serial for the item is used. With any row selected,
            // _lastSerialNo is used. A failed repository call leaves the input unchanged.
            if ((int)getTotalSerialNo() == 0)
            {
                if (_inputData.LastSerialNo == null || _inputData.LastSerialNo.Count == 0)
                {
                    if (_masterRepository != null)
                    {
                        try
                        {
                            var lastSrNoDet = _masterRepository.getLastItemSerialNumberDet((int)_inputData.tmpItemCode, false);
                            if (lastSrNoDet != null)
                            {
                                tmpSrNo = lastSrNoDet.SerialNo;
                            }
                        }
                        catch (Exception)
                        {
                            // Silent fail - keep empty
                        }
                    }
                }
                else
                {
                    var lastItem = _inputData.LastSerialNo[_inputData.LastSerialNo.Count - 1];
                    tmpSrNo = lastItem.SerialNo;
                }
            }
            else
            {
                tmpSrNo = _lastSerialNo;
            }

            if (!string.IsNullOrWhiteSpace(tmpSrNo))
            {
                if (increase)
                {
                    // The service computes the successor. An empty source skips this and leaves
                    // ItemSerialNumber as it was; assigning it also re-filters the grid.
                    tmpSrNo = _serialNoService.GetIncrementedSerialNo(tmpSrNo);
                }

                ItemSerialNumber = tmpSrNo;
            }
        }

        private void serialNoEnter(object obj)
        {
            if (string.IsNullOrWhiteSpace(ItemSerialNumber))
                return;

            // Enter acts only with barcode picking or mode 1. In mode 0, runs are selected through
            // TotalSerialNoValidateCommand.
            if (_inputData.PickFromBarCode || BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
            {
                string searchStr = ItemSerialNumber.Trim();
                if (searchStr.Length > 0)
                {
                    // Only the first character is uppercased, for example "ab12" becomes "Ab12".
                    // Matching is case-insensitive anyway, so this affects only the text used when
                    // no row matches.
                    searchStr = char.ToUpper(searchStr[0]) + searchStr.Substring(1);
                }

                // For example, with rows AB1, AB10 and AB11, typing "ab1" hits the exact row AB1,
                // the search returns nothing, and the typed text selects AB1 alone. Typing "AB"
                // finds three rows and asks before selecting them all. Text that matches nothing
                // is passed on as-is.
                var partialSrNoCol = partialSearchSrNo(searchStr);
                if (partialSrNoCol.Count == 0)
                {
                    partialSrNoCol.Add(searchStr);
                }

                if (partialSrNoCol.Count == 1)
                {
                    selectItemSerialNumbers(partialSrNoCol, 1, true);
                }
                else if (partialSrNoCol.Count > 1)
                {
                    if (AskConfirmation?.Invoke(
                            "There are multiple Serial Nos. found related to entered Sr. No. string. Would you like to Select All?",
                            "Multiple Sr. No. !") == true)
                    {
                        selectItemSerialNumbers(partialSrNoCol, partialSrNoCol.Count, true);
                    }
                }

                if (_inputData.PickFromBarCode || BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
                {
                    // Clearing the field readies it for the next scan and also shows every row
                    // again.
                    ItemSerialNumber = "";
                }
            }
        }

        private void totalSerialNoValidate(object obj)
        {
            // Range generation exists only in mode 0.
            if (BasicIfc.Constants.CompSettings.SrNoAdjustmentMode != 0) return;

            long tempVal = BasicIfc.Helpers.CommonFnc.text2Long(TotalSerialNoInput);
            // Zero or negative counts are ignored.
            if (tempVal <= 0) return;

            // Skips regeneration when neither input changed since the last run and the selection
            // already covers MainQty.
            if (TotalSerialNoInput == _totSrNoOldVal.ToString() &&
                ItemSerialNumber == _srNoOldVal &&
                getTotalSerialNo() >= (long)_inputData.MainQty)
                return;

            // A blank starting serial yields an empty list. selectItemSerialNumbers then checks
            // the first tempVal rows in grid order instead.
            var serialNoCol = generateItemSerialNoForQty(ItemSerialNumber, tempVal);

            if (_inputData.ItemSerialNoArr.Count > 0 || getTotalSerialNo() > 0)
            {
                // For example, with MainQty 10, 4 checked and a request for 8, the total of 12
                // exceeds 10, so the user is asked to discard. Yes clears all selections and
                // selects the new run; No changes nothing, although the snapshot below is still
                // updated.
                if (getTotalSerialNo() + tempVal > (long)_inputData.MainQty)
                {
                    if (AskConfirmation?.Invoke("Do you want to discard previous adjusted Serial No.?", "Discard !") == true)
                    {
                        discardAllSelectedSerialNo();
                        selectItemSerialNumbers(serialNoCol, tempVal, true);
                    }
                }
                else
                {
                    selectItemSerialNumbers(serialNoCol, tempVal, true);
                }
            }
            else
            {
                selectItemSerialNumbers(serialNoCol, tempVal, true);
            }

            _totSrNoOldVal = BasicIfc.Helpers.CommonFnc.text2Long(TotalSerialNoInput);
            _srNoOldVal = ItemSerialNumber;
        }

        /// <summary>
        /// Generate serial numbers for a quantity. Uses service for incrementing.
        /// </summary>
        private List<string> generateItemSerialNoForQty(string startSerialNo, long qty)
        {
            // Returns the start followed by qty minus 1 successive results of
            // GetIncrementedSerialNo. A qty of 1 returns just the start. Empty increments are
            // dropped, so the list may be shorter than qty.
            var retCol = new List<string>();
            if (string.IsNullOrWhiteSpace(startSerialNo)) return retCol;

            retCol.Add(startSerialNo);
            string currentSrNo = startSerialNo;

            for (long i = 2; i <= qty; i++)
            {
                currentSrNo = _serialNoService.GetIncrementedSerialNo(currentSrNo);
                if (!string.IsNullOrEmpty(currentSrNo))
                    retCol.Add(currentSrNo);
            }

            return retCol;
        }

        /// <summary>
        /// Unselects all selected serial numbers
        /// </summary>
        private void discardAllSelectedSerialNo()
        {
            // Each uncheck already refreshes the labels through the row handler. The final call
            // covers the case where nothing was checked.
            foreach (var sd in _allSerialDetails)
            {
                if (sd.IsSelected)
                {
                    sd.IsSelected = false;
                }
            }

            updateTotalAndCounts();
        }

        /// <summary>
        /// Finds serial numbers containing the search string; returns none on an exact match
        /// </summary>
        private List<string> partialSearchSrNo(string searchStr)
        {
            // An exact match anywhere returns an empty list, even if partial matches were
            // collected before it. serialNoEnter relies on this to select the exact row alone.
            var retVal = new List<string>();

            foreach (var sd in _allSerialDetails)
            {
                if (sd.ItemSerialNumber.IndexOf(searchStr, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // If exact match found, clear results
                    if (string.Equals(sd.ItemSerialNumber, searchStr, StringComparison.OrdinalIgnoreCase))
                    {
                        retVal.Clear();
                        return retVal;
                    }
                    retVal.Add(sd.ItemSerialNumber);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Selects or unselects the given serial numbers, or the first totalToSelect rows when none are given
        /// </summary>
        private void selectItemSerialNumbers(List<string> serialNos, long totalToSelect, bool select)
        {
            // doNotContinue starts true and turns false when a strict-mode miss must block adding
            // placeholder rows. With an explicit list, totalToSelect is ignored and each serial is
            // matched case-insensitively against the master list.
            bool doNotContinue = true;
            var foundItemCol = new List<ItemSerialNoDataDTO>();

            if (serialNos.Count > 0)
            {
                foreach (var serialNo in serialNos)
                {
                    var sd = _allSerialDetails.FirstOrDefault(d =>
                        string.Equals(d.ItemSerialNumber, serialNo, StringComparison.OrdinalIgnoreCase));

                    if (sd != null)
                    {
                        sd.IsSelected = select;
                        _lastSerialNo = serialNo;
                    }
                    else
                    {
                        // Check in various collections
                        ItemSerialNoDataDTO foundItem;

                        // With barcode or mode 1 and stock required, the first unknown serial
                        // shows a message and the remaining serials are not processed. Without
                        // that requirement, the unknown serial becomes a placeholder unless it
                        // appears in LastSerialNo.
                        if (_inputData.PickFromBarCode || BasicIfc.Constants.CompSettings.SrNoAdjustmentMode == 1)
                        {
                            if (BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock == 0)
                            {
                                doNotContinue = false;
                                ShowMessage?.Invoke(this, "Item - Serial Number does not exist.");
                                break;
                            }
                            else
                            {
                                if (!checkItemInColIfExists(_inputData.LastSerialNo, serialNo, out foundItem))
                                {
                                    foundItemCol.Add(getSerialNoData(serialNo));
                                }
                            }
                        }
                        else
                        {
                            // In mode 0 an unknown serial is skipped silently when stock is
                            // required, and becomes a placeholder otherwise.
                            if (BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock != 0)
                            {
                                if (!checkItemInColIfExists(_inputData.LastSerialNo, serialNo, out foundItem))
                                {
                                    foundItemCol.Add(getSerialNoData(serialNo));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Selection by position follows master-list order. Selecting counts every visited
                // row, even one already checked, while clearing counts only rows actually
                // unchecked.
                int count = 0;
                foreach (var sd in _allSerialDetails)
                {
                    if (count >= totalToSelect) break;

                    if (!select)
                    {
                        if (sd.IsSelected)
                        {
                            sd.IsSelected = false;
                            count++;
                        }
                    }
                    else
                    {
                        sd.IsSelected = true;
                        count++;
                    }
                }
            }

            // If adjusting without stock
            if (BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock != 0 && foundItemCol.Count > 0 && doNotContinue)
            {
                // Setting 2 asks first, and a missing delegate counts as No. Any other non-zero
                // setting adds the placeholders without asking.
                bool confirm = true;
                if (BasicIfc.Constants.CompSettings.SrNoAdjWithoutSrNoStock == 2)
                {
                    confirm = AskConfirmation?.Invoke("You are adjusting Serial No. without available Serial No. stock. Do you want to continue?", "Serial No. Adjustment !") == true;
                }

                if (confirm)
                {
                    // The rows are added checked before the placeholders join the pool, so
                    // col2ListView backs each row with its own placeholder. Adding them to the
                    // pool afterwards lets save find them.
                    col2ListView(foundItemCol, true);
                    foreach (var item in foundItemCol)
                    {
                        _pendingSerialNo.Add(item);
                    }
                }
            }

            updateTotalAndCounts();
        }

        private ItemSerialNoDataDTO getSerialNoData(string serialNo)
        {
            // Builds a stock-less record for a typed serial: one unit on the voucher date and line
            // location. With an alt unit, AltQty is ConFactor, for example 12 per serial;
            // otherwise it is 1.
            var retVal = new ItemSerialNoDataDTO
            {
                MainQty = 1,
                Date = _inputData.VchDate,
                SerialNo = serialNo,
                tmpMCCode = _inputData.tmpMCCode
            };

            if (_inputData.AltCurUnitReq)
            {
                retVal.AltQty = retVal.MainQty * _inputData.ConFactor;
            }
            else
            {
                retVal.AltQty = 1;
            }

            return retVal;
        }

        #endregion

        #region Helper Methods

        private bool checkItemInColIfExists(List<ItemSerialNoDataDTO> col, string serialNo, out ItemSerialNoDataDTO foundItem)
        {
            // Matches trimmed and case-insensitively and returns the first hit, so " sn01 " finds
            // "SN01". A null list or no match gives false with foundItem null.
            foundItem = null;
            if (col == null) return false;
            string target = (serialNo ?? "").Trim();
            foundItem = col.FirstOrDefault(s =>
                string.Equals((s.SerialNo ?? "").Trim(), target, StringComparison.OrdinalIgnoreCase));
            return foundItem != null;
        }

        private long getTotalSerialNo()
        {
            // Counts checked rows in the master list, so rows hidden by the filter still count
            // toward MainQty.
            return _allSerialDetails.Count(d => d.IsSelected);
        }

        private double getTotalAltQty()
        {
            // Sums the formatted AltQty text of the checked rows, so an edit to a row's AltQty
            // counts here, but not in the _totalAltQty that save computes from the records.
            if (!_inputData.AltCurUnitReq || !BasicIfc.Constants.CompSettings.MaintainItemSNAltUnitAlso) return 0;

            double total = 0;
            foreach (var sd in _allSerialDetails)
            {
                if (sd.IsSelected)
                {
                    total += BasicIfc.Helpers.CommonFnc.text2Dbl(sd.AltQty);
                }
            }
            return total;
        }

        private void filterSerialDetails()
        {
            // Rebuilds the visible grid from the master list as a case-insensitive substring
            // match; selection is not touched. For example, the filter "10" keeps A10 and B101,
            // and an empty filter shows every row.
            if (_loadingData) return;

            SerialDetails.Clear();
            string filter = ItemSerialNumber?.ToLower() ?? "";

            foreach (var sd in _allSerialDetails)
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    if (!(sd.ItemSerialNumber?.ToLower().Contains(filter) ?? false))
                        continue;
                }
                SerialDetails.Add(sd);
            }
        }

        private void serialDetail_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection and alt-qty edits change the totals; other row property changes are
            // ignored.
            if (e.PropertyName == nameof(SerialDetailOutViewModel.IsSelected) ||
                e.PropertyName == nameof(SerialDetailOutViewModel.AltQty))
            {
                updateTotalAndCounts();
            }
        }

        private void updateTotalAndCounts()
        {
            double totalAltQty = getTotalAltQty();
            int selectedCount = (int)getTotalSerialNo();
            // Available means every row in the master list, whether checked or not and whether
            // visible or not.
            int availableCount = _allSerialDetails.Count;

            TotalDisplay = BasicIfc.Helpers.CommonFnc.formatNum(totalAltQty, BasicIfc.Constants.CompSettings.QtyDecimal);
            AvailableSrNoDisplay = $"Available Sr.No. - {availableCount}";
            string sel = $"Selected Sr.No. - {selectedCount}";
            // The null check covers calls made before SetData has supplied an input.
            if (_inputData != null && _inputData.AltCurUnitReq && BasicIfc.Constants.CompSettings.MaintainItemSNAltUnitAlso)
            {
                sel += " ; Alt Qty. - " + BasicIfc.Helpers.CommonFnc.formatNum(totalAltQty, BasicIfc.Constants.CompSettings.QtyDecimal);
            }
            SelectedSrNoDisplay = sel;
        }

        #endregion

        #region IDataErrorInfo

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only WarrantyMonths is validated, and empty text passes. saveRec does not
                // consult this indexer; it parses the field with text2Int.
                if (columnName == "WarrantyMonths" && !string.IsNullOrEmpty(WarrantyMonths))
                {
                    if (!int.TryParse(WarrantyMonths, out _))
                        result = "Warranty months must be a valid number";
                }
                return result;
            }
        }

        #endregion
    }
}
