/*
 * Drives a batch-allocation grid for one item line of a stock or voucher entry. A caller loads it
 * through SetData (stock detail) or SetDataForVoucher (voucher input), which copy quantities,
 * prices, unit names and auto-numbering settings, fetch candidate batches from the item
 * repository, choose a starting entry mode and fill BatchRows. The view then routes cell edits
 * through UpdateGridCell, OnBatchNoEntryDone, SelectPendingBatch and the negative-stock and expiry
 * checks, which keep the rows, the signed totals and the on-account label in step. DataEntryMode
 * decides which candidate list (_pendingBatches or _addBatches) every lookup, display string and
 * balance calculation reads. On OK the grid is validated, turned into signed BatchReference
 * records by CollectGridData and raised through ResultConfirmed before RequestClose.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Controller.Interfaces;
using Domain.Users.Policies;

namespace Presentation.ViewModels {
    public partial class BatchAtItemEntryViewModel : INotifyPropertyChanged {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propName with the calling property's name, so each setter can
        /// call OnPropertyChanged() with no argument.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));

        public event EventHandler? RequestClose;
        /// <summary>
        /// Carries the list built by CollectGridData; raised only from OnOk, and only after
        /// ValidateData passes.
        /// </summary>
        public event EventHandler<List<BatchReference>>? ResultConfirmed;
        /// <summary>
        /// Raised at the end of both loading paths, after the mode is chosen and the grid is
        /// filled, so listeners see final rows and totals.
        /// </summary>
        public event EventHandler? AfterSetData;
        /// <summary>
        /// Raised only from the DataEntryMode setter, and only when the value really changes.
        /// </summary>
        public event EventHandler? ModeChanged;
        /// <summary>
        /// Raised before any validation or collection in OnOk, so handlers run while the grid still
        /// holds whatever the user last typed.
        /// </summary>
        public event EventHandler? BeforeOk;
        /// <summary>
        /// Carries the grid row index whenever code writes cells of that row other than the one the
        /// user edited, so the view can refresh them.
        /// </summary>
        public event EventHandler<int>? RowAutoFilled;

        public bool IsPopupMode { get; set; }
        /// <summary>
        /// Set to true only in OnOk after validation; cancel and back paths leave it false.
        /// </summary>
        public bool IsConfirmed { get; private set; }
        
        public bool UsedForRM => _usedForRM;
        public int BatchSpecifyDate => _batchSpecifyDate;
        public short VchType => _vchType;

        #region Fields

        /// <summary>
        /// These codes are also written back to BatchInputData.tmpBatchDataEntryMode and compared
        /// with the caller's stored mode, so they must keep these values.
        /// </summary>
        public const int DATA_ENTRY_MODE_MANUAL = 1;
        public const int DATA_ENTRY_MODE_APPEND = 2;
        public const int DATA_ENTRY_MODE_ADJUST = 3;

        /// <summary>
        /// Assigned only by SetData; the voucher loading path never sets it.
        /// </summary>
        private OPMCStockDetail? _mcStock;
        private short _vchType;
        private long _mcCode;
        private long _itemCode;
        /// <summary>
        /// Rows shown in the grid when loading; the stock path also copies them into
        /// _pendingBatches, and the voucher path takes them from BatchInputData.References.
        /// </summary>
        private List<BatchReference>? _existingBatchEntries;
        
        /// <summary>
        /// Candidate batches used by manual and adjust modes, and by GetAdjustedPendingBalance in
        /// any mode.
        /// </summary>
        private List<BatchReference>? _pendingBatches;
        /// <summary>
        /// Candidate batches used only while DataEntryMode is append; filled only by the voucher
        /// path.
        /// </summary>
        private List<BatchReference>? _addBatches;
        /// <summary>
        /// Batch references the voucher held before this edit; their quantities are added back into
        /// available balances for matching batch names.
        /// </summary>
        private List<BatchReference>? _prevRefArr;
        private long _vchCode;
        
        private bool _qtyIn;
        private bool _usedForRM;
        private int _currentMode;
        
        /// <summary>
        /// Signed voucher quantity; in the voucher path its sign decides the fetch mode, and in
        /// both paths it decides whether collected quantities are negated.
        /// </summary>
        private double _mainQty;
        private double _altQty;
        private bool _autoNumReq;
        private string _autoNumStructure;
        private long _autoNumVal;
        private int _autoNumFreq;
        private string _itemAlias;
        private long _tmpIGRPCode;
        private long _tmpPartyCode;
        private long _tmpPGRPCode;
        private int _inputMode;
        /// <summary>
        /// Mode supplied by the caller; DetermineInitialModeForVoucher overwrites it with the mode
        /// it picks, and LoadExistingDataToGrid reads it to decide on auto-numbering.
        /// </summary>
        private int _tmpBatchDataEntryMode;
        private DateTime _vchDate;
        private double _listPrice;
        private double _itemMRP;
        private double _itemSalesPrice;
        private int _expDays;
        private int _expMonth;
        private int _batchSpecifyDate;
        private string _vchNo;
        private int _cfMode;
        /// <summary>
        /// Alternate units per main unit; the voucher path replaces a zero or negative factor with
        /// 1.0, and CalculateAltQty returns its input unchanged when the factor is not positive.
        /// </summary>
        private double _conFactor = 1.0;
        /// <summary>
        /// Snapshot of TotalKgs and of the sum of Pcs × SalePrice, taken right after the voucher
        /// grid loads; the stock path never sets them, so they stay 0 there.
        /// </summary>
        private double _initialTotalAltQty;
        private double _initialTotalAmt;

        private double _amount;
        private double _mainPrice;
        private double _altPrice;
        private int _tranType;
        private int _itemSrNo;
        private double _salesPrice;

        // Mode flags
        private int _dataEntryMode = DATA_ENTRY_MODE_MANUAL;
        private bool _isManualMode = true;
        private bool _isAppendMode;
        private bool _isAdjustMode;

        // UI State
        private string _modeText = "Manual Mode";
        private Visibility _manualButtonVisibility = Visibility.Visible;
        private Visibility _appendButtonVisibility = Visibility.Visible;
        private Visibility _adjustButtonVisibility = Visibility.Visible;
        private ObservableCollection<string>? _pendingBatchStrings;
        /// <summary>
        /// -1 means no selection in the pending list; SelectPendingBatch resets it to -1 after
        /// filling a row.
        /// </summary>
        private int _selectedPendingBatchIndex = -1;
        private Visibility _pendingListVisibility = Visibility.Collapsed;
        private string _TitleText;

        // Header Strings
        private string _formTitle;
        private string _itemName = "Item A";
        private string _warehouse = "Main Store";
        private string _qtyPcs = "20.00";
        private string _qtyKgs = "400.00";
        private string _mainUnitName = "";
        private string _altUnitName = "";
        private short _defaultPricesAppliedOnSales;
        private bool _altCurUnitReq;

        // Summary Strings
        private string _stockInfo = "Stock : 100.00 pcs.    740.00 kgs.";
        private string _onAccountText = "";

        // Totals bindings
        private decimal _totalPcs;
        private decimal _totalKgs;

        #endregion

        #region Properties

        /// <summary>
        /// The setter does its work only on a real change: it notifies, refreshes labels and the
        /// pending list through UpdateModeLabels, then raises ModeChanged. Assigning the current
        /// value does nothing, which is why the mode commands call UpdateModeLabels themselves as
        /// well.
        /// </summary>
        public int DataEntryMode
        {
            get => _dataEntryMode;
            set
            {
                if (_dataEntryMode != value)
                {
                    _dataEntryMode = value;
                    OnPropertyChanged();
                    UpdateModeLabels();
                    ModeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// These flags do not change DataEntryMode when set; UpdateModeLabels derives all three
        /// from it, so exactly one of them is true after that call.
        /// </summary>
        public bool IsManualMode
        {
            get => _isManualMode;
            set { _isManualMode = value; OnPropertyChanged(); }
        }

        public bool IsAppendMode
        {
            get => _isAppendMode;
            set { _isAppendMode = value; OnPropertyChanged(); }
        }

        public bool IsAdjustMode
        {
            get => _isAdjustMode;
            set { _isAdjustMode = value; OnPropertyChanged(); }
        }

        public string ModeText
        {
            get => _modeText;
            set { _modeText = value; OnPropertyChanged(); }
        }

        public bool IsQtyIn
        {
            get => _qtyIn;
            set { _qtyIn = value; OnPropertyChanged(); }
        }



        /// <summary>
        /// PopulatePendingBatchList clears and refills this collection in place, so it must be
        /// non-null before UpdateModeLabels runs; both loading paths assign a new collection before
        /// choosing a mode.
        /// </summary>
        public ObservableCollection<string>? PendingBatchStrings
        {
            get => _pendingBatchStrings;
            set { _pendingBatchStrings = value; OnPropertyChanged(); }
        }

        public int SelectedPendingBatchIndex
        {
            get => _selectedPendingBatchIndex;
            set { _selectedPendingBatchIndex = value; OnPropertyChanged(); }
        }

        public Visibility PendingListVisibility
        {
            get => _pendingListVisibility;
            set { _pendingListVisibility = value; OnPropertyChanged(); }
        }

        public Visibility ManualButtonVisibility
        {
            get => _manualButtonVisibility;
            set { _manualButtonVisibility = value; OnPropertyChanged(); }
        }

        public Visibility AppendButtonVisibility
        {
            get => _appendButtonVisibility;
            set { _appendButtonVisibility = value; OnPropertyChanged(); }
        }

        public Visibility AdjustButtonVisibility
        {
            get => _adjustButtonVisibility;
            set { _adjustButtonVisibility = value; OnPropertyChanged(); }
        }

        public string TitleText
        {
            get => _TitleText;
            set
            {
                _TitleText = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; }

        public string FormTitle
        {
            get => _formTitle;
            set { _formTitle = value; OnPropertyChanged(); }
        }

        public string ItemName
        {
            get => _itemName;
            set { _itemName = value; OnPropertyChanged(); }
        }

        public string Warehouse
        {
            get => _warehouse;
            set { _warehouse = value; OnPropertyChanged(); }
        }

        public string QtyPcs
        {
            get => _qtyPcs;
            set { _qtyPcs = value; OnPropertyChanged(); }
        }

        public string QtyKgs
        {
            get => _qtyKgs;
            set { _qtyKgs = value; OnPropertyChanged(); }
        }

        public string MainUnitName
        {
            get => _mainUnitName;
            set { _mainUnitName = value; OnPropertyChanged(); }
        }

        public string AltUnitName
        {
            get => _altUnitName;
            set { _altUnitName = value; OnPropertyChanged(); }
        }

        public short DefaultPricesAppliedOnSales
        {
            get => _defaultPricesAppliedOnSales;
            set
            {
                _defaultPricesAppliedOnSales = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// ShowAltQtyHeader depends on this flag, so its change is announced too.
        /// </summary>
        public bool AltCurUnitReq
        {
            get => _altCurUnitReq;
            set
            {
                _altCurUnitReq = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowAltQtyHeader));
            }
        }

        /// <summary>
        /// Compares the formatted text, which works because both loading paths write QtyKgs with
        /// ToString("0.00"); a required alternate unit with quantity text "0.00" hides the header.
        /// </summary>
        public bool ShowAltQtyHeader => _altCurUnitReq && !string.IsNullOrEmpty(QtyKgs) && QtyKgs != "0.00";
        /// <summary>
        /// Reads the company setting on each get and raises no change notification.
        /// </summary>
        public bool ShowWarehouseHeader => CompSettings.MultiGodown;

        /// <summary>
        /// When sales prices are applied per the code 1 setting and an alternate unit is required,
        /// prices are in the alternate unit; otherwise in the main unit.
        /// </summary>
        public string SalesPriceUnitStr
        {
            get
            {
                if (DefaultPricesAppliedOnSales == 1 && AltCurUnitReq)
                {
                    return AltUnitName;
                }
                return MainUnitName;
            }
        }

        /// <summary>
        /// Empty under the code 1 price setting or when no main unit name is known; otherwise a
        /// unit suffix such as " (pcs)" for a main unit named pcs.
        /// </summary>
        public string MRPUnitStr
        {
            get
            {
                if (DefaultPricesAppliedOnSales == 1)
                {
                    return "";
                }
                if (string.IsNullOrEmpty(MainUnitName))
                {
                    return "";
                }
                return " (" + MainUnitName + ")";
            }
        }

        /// <summary>
        /// Starts with seven blank rows from the constructor; LoadExistingDataToGrid clears it and
        /// refills it from entries, auto-numbering or nothing.
        /// </summary>
        public ObservableCollection<BatchRow> BatchRows { get; set; }

        public decimal TotalPcs 
        { 
            get => _totalPcs; 
            set { _totalPcs = value; OnPropertyChanged(); } 
        }

        public decimal TotalKgs 
        { 
            get => _totalKgs; 
            set { _totalKgs = value; OnPropertyChanged(); } 
        }

        /// <summary>
        /// Compares magnitudes with the EqualNums tolerance, so a voucher quantity of -20 and a
        /// signed total of 20 count as fully adjusted.
        /// </summary>
        public bool isFullyAdjusted()
        {
            return CommonFnc.EqualNums(Math.Abs((double)TotalPcs), Math.Abs(_mainQty));
        }

        /// <summary>
        /// Sums the magnitude of every row, using newPcs in place of the given row, without
        /// changing the grid. Example: rows of 5 and 10, main quantity 20, row 1 set to 15 gives 5
        /// + 15 = 20, so true; an index outside the grid gives false.
        /// </summary>
        public bool wouldBeFullyAdjustedIf(int rowIndex, decimal newPcs)
        {
            if (rowIndex < 0 || rowIndex >= BatchRows.Count) return false;
            
            decimal tempTotal = 0;
            for(int i=0; i<BatchRows.Count; i++)
            {
                var pcs = (i == rowIndex) ? newPcs : BatchRows[i].Pcs;
                tempTotal += Math.Abs(pcs);
            }
            return CommonFnc.EqualNums((double)tempTotal, Math.Abs(_mainQty));
        }

        /// <summary>
        /// True when p_Row is the last row, or when only the very next row is blank (no batch
        /// number and zero pieces); rows after that are not checked.
        /// </summary>
        public bool isLastEntry(int p_Row)
        {
            if (p_Row + 1 >= BatchRows.Count) return true;
            // Check next row
            var next = BatchRows[p_Row + 1];
            return (string.IsNullOrEmpty(next.BatchNo) && next.Pcs == 0);
        }

        public string StockInfo
        {
            get => _stockInfo;
            set { _stockInfo = value; OnPropertyChanged(); }
        }

        public string OnAccountText
        {
            get => _onAccountText;
            set { _onAccountText = value; OnPropertyChanged(); }
        }

        public ICommand OkCommand { get; }
        public ICommand AppendCommand { get; }
        public ICommand ManualCommand { get; }
        public ICommand AdjustmentCommand { get; }
        public ICommand CancelCommand { get; }

        #endregion

        public BatchAtItemEntryViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Batch Details",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };

            BatchRows = new ObservableCollection<BatchRow>();
            // Seeds seven empty rows numbered 1 to 7 so the grid has editable lines before any
            // data is loaded.
            for (int i = 1; i <= 7; i++)
            {
                BatchRows.Add(new BatchRow { SN = i });
            }

            // Each command ignores its parameter and calls the matching private handler.
            OkCommand = new RelayCommand(_ => OnOk());
            AppendCommand = new RelayCommand(_ => OnAppend());
            ManualCommand = new RelayCommand(_ => OnManual());
            AdjustmentCommand = new RelayCommand(_ => OnAdjustment());
            CancelCommand = new RelayCommand(_ => OnCancel());
        }

        /// <summary>
        /// Order matters here: direction must be set before the pending list and mode are built,
        /// and the mode must be set before LoadExistingDataToGrid, because row edit rights depend
        /// on both.
        /// </summary>
        public void SetData(OPMCStockDetail mcStock, string itemName, short vchType, long mcCode, long itemCode = 0)
        {
            _mcStock = mcStock;
            _vchType = vchType;
            _mcCode = mcCode;
            _itemCode = itemCode;
            _mainQty = mcStock.OPStockMainUnit;
            _altQty = mcStock.OPStockAltUnit;
            _amount = mcStock.Amount;

            // Prices are derived only for opening stock; other types keep whatever _mainPrice and
            // _altPrice already held. Example: amount 1000 over 20 main units gives 50; with no
            // alternate quantity the alternate price falls back to 1000 / 20 as well.
            if (vchType == (int)VchTypes.StockItemOpening)
            {
                _mainPrice = Math.Abs(CommonFnc.divideNum(_amount, _mainQty));
                _altPrice = Math.Abs(CommonFnc.divideNum(_amount, _altQty != 0 ? _altQty : _mainQty));
            }
            if (vchType == (int)VchTypes.StockItemOpening)
            {
                _mainPrice = Math.Abs(CommonFnc.divideNum(_amount, _mainQty));
                _altPrice = Math.Abs(CommonFnc.divideNum(_amount, _altQty != 0 ? _altQty : _mainQty));
            }

            ItemName = itemName;
            Warehouse = mcStock.MCName;
            // The stock path keeps the sign of the opening quantities in the header text, unlike
            // the voucher path, which shows magnitudes.
            QtyPcs = mcStock.OPStockMainUnit.ToString("0.00");
            QtyKgs = mcStock.OPStockAltUnit.ToString("0.00");
            MainUnitName = !string.IsNullOrEmpty(mcStock.MainCurUnitName) ? mcStock.MainCurUnitName.Trim() : "";
            AltUnitName = !string.IsNullOrEmpty(mcStock.AltCurUnitName) ? mcStock.AltCurUnitName.Trim() : "";
            DefaultPricesAppliedOnSales = mcStock.DefaultPricesAppliedOnSales;
            AltCurUnitReq = mcStock.AltCurUnitReq;

            _autoNumReq = mcStock.AutoNumReq;
            _autoNumStructure = mcStock.AutoNumStructure ?? "";
            _autoNumVal = mcStock.AutoNumVal;
            _autoNumFreq = mcStock.AutoNumFreq;
            _itemAlias = mcStock.ItemAlias ?? "";
            _tmpIGRPCode = mcStock.tmpIGRPCode;
            _inputMode = mcStock.InputMode;
            _tmpBatchDataEntryMode = mcStock.tmpBatchDataEntryMode;
            _vchDate = mcStock.VchDate;
            _listPrice = mcStock.ListPrice;
            _itemMRP = mcStock.ItemMRP;
            _itemSalesPrice = mcStock.SalesPrice;
            _expDays = mcStock.ExpDays;
            // When no month count is given it is derived from days: 100 days gives 100 / 30 =
            // 3.33, which rounds to 3 months.
            _expMonth = mcStock.ExpMonth > 0 ? mcStock.ExpMonth : (int)Math.Round((double)_expDays / 30);
            _batchSpecifyDate = mcStock.BatchSpecifyDate;

            var tranServices = new TranServices();
            var vchTypeName = tranServices.VchType2FullName(vchType);

            // Voucher types get the word Voucher after the type name in the title; opening stock
            // shows the bare type name.
            if (vchType != (int)VchTypes.StockItemOpening)
            {
                FormTitle = $"Item Batch Details ({vchTypeName} Voucher)";
            }
            else
            {
                FormTitle = $"Item Batch Details ({vchTypeName})";
            }

            DetermineQtyDirection();

            // Entries set by the other overload win; the stock's own pending list is used only
            // when nothing or an empty list was supplied.
            if (_existingBatchEntries == null || _existingBatchEntries.Count == 0)
            {
                _existingBatchEntries = mcStock.PendingBatches ?? new List<BatchReference>();
            }

            InitializePendingBatches();
            DetermineInitialMode();
            UpdateButtonVisibility();
            LoadExistingDataToGrid();

            AfterSetData?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the supplied references first so the overload it calls keeps them; a null or
        /// empty list still lets mcStock.PendingBatches take over there.
        /// </summary>
        public void SetData(OPMCStockDetail mcStock, string itemName, short vchType, long mcCode, List<BatchReference> existingRefs, long itemCode = 0)
        {
            _existingBatchEntries = existingRefs ?? new List<BatchReference>();
            SetData(mcStock, itemName, vchType, mcCode, itemCode);
        }

        /// <summary>
        /// Unlike SetData, direction comes from the qtyIn argument instead of the quantity's sign,
        /// and existing references always replace earlier ones.
        /// </summary>
        public void SetDataForVoucher(BatchInputData batchInput, bool qtyIn)
        {
            _vchType = batchInput.tmpVchType;
            _mcCode = batchInput.tmpMasterCode2;
            _itemCode = batchInput.tmpMasterCode1;
            _mainQty = batchInput.Value1;
            _altQty = batchInput.Value2;
            _qtyIn = qtyIn;
            _inputMode = batchInput.InputMode;
            _vchDate = batchInput.VchDate;
            _vchNo = batchInput.VchNo;
            _vchCode = batchInput.tmpVchCode;
            _tranType = batchInput.TranType;
            _itemSrNo = batchInput.ItemSrNo;
            _itemMRP = batchInput.ItemMRP;
            _salesPrice = batchInput.SalesPrice;
            _usedForRM = batchInput.UsedForRM;
            _amount = batchInput.TotalAmt;
            // With no alternate unit the alternate price simply equals the main price, so
            // CollectGridData writes the same price into both fields.
            _mainPrice = CommonFnc.divideNum(batchInput.TotalAmt, batchInput.Value1);
            if (batchInput.AltCurUnitReq)
            {
                _altPrice = CommonFnc.divideNum(batchInput.TotalAmt, batchInput.Value2);
            }
            else
            {
                _altPrice = _mainPrice;
            }

            ItemName = batchInput.MasterName1;
            Warehouse = batchInput.MasterName2;
            // Header quantities are stored as magnitudes, so later parses of QtyPcs and QtyKgs in
            // this path never see a sign.
            QtyPcs = Math.Abs(batchInput.Value1).ToString("0.00");
            QtyKgs = Math.Abs(batchInput.Value2).ToString("0.00");
            MainUnitName = batchInput.MainCurUnitName ?? "";
            AltUnitName = batchInput.AltCurUnitName ?? "";
            DefaultPricesAppliedOnSales = batchInput.DefaultPricesAppliedOnSales;
            AltCurUnitReq = batchInput.AltCurUnitReq;

            _autoNumReq = batchInput.AutoNumReq;
            _autoNumStructure = batchInput.AutoNumStructure ?? "";
            _autoNumVal = batchInput.AutoNumVal;
            _autoNumFreq = batchInput.AutoNumFreq;
            _itemAlias = batchInput.ItemAlias ?? "";
            _tmpIGRPCode = batchInput.tmpIGRPCode;
            _tmpPartyCode = batchInput.tmpPartyCode;
            _tmpPGRPCode = batchInput.tmpPGRPCode;
            _tmpBatchDataEntryMode = batchInput.tmpBatchDataEntryMode;
            _listPrice = batchInput.ListPrice;
            _expDays = batchInput.tmpExpDays;
            _expMonth = batchInput.tmpExpMonth;
            _batchSpecifyDate = batchInput.tmpBatchSpecifyDate;
            // A zero or negative factor from the caller becomes 1.0, so alternate quantity equals
            // main quantity in conversions.
            _conFactor = batchInput.ConFactor > 0 ? batchInput.ConFactor : 1.0;
            _cfMode = batchInput.CFMode;

            // When the caller passed equal magnitudes for both units but the factor is above 1,
            // only the header text is recomputed: 10 units with factor 2.5 shows "25.00"; _altQty
            // keeps the caller's value.
            if (AltCurUnitReq && _conFactor > 1.0 && Math.Abs(batchInput.Value2) == Math.Abs(batchInput.Value1))
            {
                var altValue = CalculateAltQty((decimal)Math.Abs(batchInput.Value1));
                QtyKgs = altValue.ToString("0.00");
            }

            _existingBatchEntries = batchInput.References ?? new List<BatchReference>();
            _prevRefArr = batchInput.tmpPrevRefArr ?? new List<BatchReference>();

            var tranServices = new TranServices();
            var vchTypeName = tranServices.VchType2FullName(batchInput.tmpVchType);

            if (batchInput.tmpVchType != (int)VchTypes.StockItemOpening)
            {
                FormTitle = $"Item Batch Details ({vchTypeName} Voucher)";
            }
            else
            {
                FormTitle = $"Item Batch Details ({vchTypeName})";
            }

            // Both candidate lists must exist before the mode is chosen, because the mode logic
            // checks _pendingBatches and UpdateModeLabels fills the display list from the chosen
            // one.
            FetchPendingBatchesForVoucher(batchInput);
            FetchAddBatchesForVoucher();

            DetermineInitialModeForVoucher();
            UpdateButtonVisibility();
            LoadExistingDataToGrid();

            // Snapshot taken after the grid is loaded; GetBatchInputDataResult, AltQtyChanged and
            // IsBatchDataChanged compare the current grid against it.
            _initialTotalAltQty = (double)TotalKgs;
            _initialTotalAmt = (double)BatchRows.Sum(r => r.Pcs * r.SalePrice);

            AfterSetData?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts from empty lists, so any exception from the repository call leaves no pending
        /// batches and adjust mode will not be picked on that account.
        /// </summary>
        private void FetchPendingBatchesForVoucher(BatchInputData batchInput)
        {
            _pendingBatches = new List<BatchReference>();
            PendingBatchStrings = new ObservableCollection<string>();

            try
            {
                int syncMode;
                bool isOutwardVch = IsOutwardVoucherType(_vchType);

                // A negative voucher quantity selects fetch mode 1 and a positive one mode 2; only
                // a zero quantity falls back to the voucher type, with outward types using mode 1.
                if (Math.Abs(batchInput.Value1) > 0.000000001)
                {
                    syncMode = batchInput.Value1 < -0.000000001 ? 1 : 2;
                }
                else
                {
                    syncMode = isOutwardVch ? 1 : 2;
                }

                // Expired batches are excluded only when the company setting asks for it, the
                // voucher is neither a branch transfer in nor a sales return, and
                // _batchSpecifyDate is neither 2 nor 3.
                bool dontIncludeExpiredBatches = false;
                if (CompSettings.DontShowExpiredBatches)
                {
                    if (_vchType != (int)VchTypes.BranchTransferIn && _vchType != (int)VchTypes.SalesReturn)
                    {
                        if (_batchSpecifyDate == 2 || _batchSpecifyDate == 3)
                        {
                            dontIncludeExpiredBatches = false;
                        }
                        else
                        {
                            dontIncludeExpiredBatches = true;
                        }
                    }
                }

                // DateTime.MinValue is passed when no cut-off applies; the voucher date becomes
                // the cut-off only for fetch mode 1 with the till-date setting on.
                DateTime tillDate = DateTime.MinValue;
                if (syncMode == 1 && CompSettings.ShowPendingBatchesTillDate)
                {
                    tillDate = batchInput.VchDate;
                }

                // The last argument is false here; the append fetch passes AllowAppendToBlankBatch
                // in that position.
                var refs = ServiceRegistry.Resolve<IItemRepository>().GetItemBatchesPendingRefs(
                    batchInput.tmpMasterCode1,
                    batchInput.tmpMasterCode2,
                    batchInput.tmpVchCode,
                    syncMode,
                    tillDate,
                    batchInput.VchDate,
                    dontIncludeExpiredBatches,
                    false);

                if (refs != null)
                {
                    ShiftExpiredToEnd(refs);
                    _pendingBatches = refs;
                    // PopulatePendingBatchList is already called by UpdateModeLabels()
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sorts in place so that batches whose expiry is set and falls on or before the voucher
        /// date come after all others; List.Sort does not promise to keep the repository order
        /// within each group.
        /// </summary>
        private void ShiftExpiredToEnd(List<BatchReference> batches)
        {
            if (batches == null || batches.Count <= 1) return;
            batches.Sort((a, b) =>
            {
                bool aExpired = (a.ExpiryDate != DateTime.MinValue && a.ExpiryDate <= _vchDate);
                bool bExpired = (b.ExpiryDate != DateTime.MinValue && b.ExpiryDate <= _vchDate);
                // false sorts before true, so non-expired batches come first.
                return aExpired.CompareTo(bExpired);
            });
        }

        /// <summary>
        /// The fetch mode here follows _qtyIn (inward 1, outward 2), which is not the same mapping
        /// as the pending fetch: a positive, inward quantity uses 2 there but 1 here.
        /// </summary>
        private void FetchAddBatchesForVoucher()
        {
            _addBatches = new List<BatchReference>();

            try
            {
                int syncMode = _qtyIn ? 1 : 2;

                bool dontIncludeExpiredBatches = false;
                if (CompSettings.DontShowExpiredBatches)
                {
                    if (_vchType != (int)VchTypes.BranchTransferIn && _vchType != (int)VchTypes.SalesReturn)
                    {
                        if (_batchSpecifyDate == 2 || _batchSpecifyDate == 3)
                        {
                            dontIncludeExpiredBatches = false;
                        }
                        else
                        {
                            dontIncludeExpiredBatches = true;
                        }
                    }
                }

                bool includeBlankBatches = CompSettings.AllowAppendToBlankBatch;

                // Only order-booking adjustments pass the voucher code to exclude; every other
                // input mode passes -1.
                long exclVchCode = (_inputMode == (int)InputModes.OrderBookingAdjustment) ? _vchCode : -1;

                var refs = ServiceRegistry.Resolve<IItemRepository>().GetItemBatchesPendingRefs(
                    _itemCode,
                    _mcCode,
                    exclVchCode,
                    syncMode,
                    DateTime.MinValue,
                    _vchDate,
                    dontIncludeExpiredBatches,
                    includeBlankBatches);

                if (refs != null)
                {
                    ShiftExpiredToEnd(refs);
                    _addBatches = refs;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Consulted only when the voucher's main quantity is zero, to choose the pending fetch
        /// mode.
        /// </summary>
        private bool IsOutwardVoucherType(short vchType)
        {
            return vchType == (int)VchTypes.Sales ||
                   vchType == (int)VchTypes.MaterialIssue ||
                   vchType == (int)VchTypes.PurchaseReturn ||
                   vchType == (int)VchTypes.StockJournal;
        }

        /// <summary>
        /// Order-booking adjustments always start in manual mode. Otherwise, with no stored mode or
        /// with pending batches present, inward sales returns and material receipts with _tranType
        /// 4 start in append mode and the rest start in adjust when pending batches exist, manual
        /// when not. Example: a stored manual mode on an outward voucher with three pending batches
        /// still becomes adjust.
        /// </summary>
        private void DetermineInitialModeForVoucher()
        {
            bool hasPendingBatches = _pendingBatches != null && _pendingBatches.Count > 0;

            if (_inputMode == (int)InputModes.OrderBookingAdjustment)
            {
                DataEntryMode = DATA_ENTRY_MODE_MANUAL;
                _tmpBatchDataEntryMode = DATA_ENTRY_MODE_MANUAL;
                // Called explicitly because the setter refreshes labels only when the value
                // changes.
                UpdateModeLabels();
                return;
            }

            if (_tmpBatchDataEntryMode == 0 || hasPendingBatches)
            {
                if (_qtyIn)
                {
                    if (_vchType == (int)VchTypes.SalesReturn || (_vchType == (int)VchTypes.MaterialReceipt && _tranType == 4))
                    {
                        DataEntryMode = DATA_ENTRY_MODE_APPEND;
                    }
                    else
                    {
                        DataEntryMode = hasPendingBatches ? DATA_ENTRY_MODE_ADJUST : DATA_ENTRY_MODE_MANUAL;
                    }
                }
                else
                {
                    DataEntryMode = hasPendingBatches ? DATA_ENTRY_MODE_ADJUST : DATA_ENTRY_MODE_MANUAL;
                }
            }
            else if (_tmpBatchDataEntryMode == DATA_ENTRY_MODE_ADJUST && !hasPendingBatches)
            {
                DataEntryMode = DATA_ENTRY_MODE_MANUAL;
            }
            else
            {
                DataEntryMode = _tmpBatchDataEntryMode;
            }

            // The chosen mode is written back so LoadExistingDataToGrid and later saves see it.
            _tmpBatchDataEntryMode = DataEntryMode;
            UpdateModeLabels();
        }

        /// <summary>
        /// Recollects the grid, so it reflects edits made after OK as well. ConFactor is
        /// recalculated only when the alternate total or the amount differs from the load snapshot:
        /// 25 alternate units over 10 main units gives 2.5; otherwise the input's factor is left as
        /// is.
        /// </summary>
        public BatchInputData GetBatchInputDataResult(BatchInputData originalInput)
        {
            var result = originalInput;
            result.References = CollectGridData();
            result.tmpBatchDataEntryMode = DataEntryMode;

            double currentAmt = UpdateAvgPrice(result.References);
            double currentAltQty = (double)TotalKgs;
            double currentPcs = (double)TotalPcs;

            if (Math.Abs(currentAltQty - _initialTotalAltQty) > 0.000000001 || Math.Abs(currentAmt - _initialTotalAmt) > 0.000000001)
            {
                result.AltQtyChanged = true;
                result.ConFactor = Math.Abs(CommonFnc.divideNum(currentAltQty, currentPcs));
            }
            else
            {
                result.AltQtyChanged = false;
            }

            return result;
        }

        /// <summary>
        /// Sums |qty × sales price| when batch sales prices are kept, otherwise |qty × MRP| when
        /// MRP is the sale price, otherwise 0 per entry. Example: quantity -4 at 12.5 adds 50.
        /// </summary>
        private double UpdateAvgPrice(List<BatchReference> entries)
        {
            double totalAmt = 0;
            foreach (var entry in entries)
            {
                if (CompSettings.MaintainSalesPricewithBatch)
                {
                    totalAmt += Math.Abs(entry.Qty * entry.SalesPrice);
                }
                else if (CompSettings.MakeMRPAsSalePrice)
                {
                    totalAmt += Math.Abs(entry.Qty * entry.ItemMRP);
                }
            }
            return totalAmt;
        }

        /// <summary>
        /// A main quantity beyond ±0.0001 decides direction by its sign; a zero quantity counts as
        /// inward only for purchase, sales return, material receipt, production and opening stock.
        /// </summary>
        private void DetermineQtyDirection()
        {
            if (Math.Abs(_mainQty) > 0.0001)
            {
                _qtyIn = _mainQty > 0;
            }
            else
            {
                _qtyIn = _vchType == (int)VchTypes.Purchase
                         || _vchType == (int)VchTypes.SalesReturn
                         || _vchType == (int)VchTypes.MaterialReceipt
                         || _vchType == (int)VchTypes.Production
                         || _vchType == (int)VchTypes.StockItemOpening;
            }
        }

        /// <summary>
        /// Used by the stock path, where _pendingBatches is the copy of existing entries: opening
        /// stock is always manual, inward sales returns and material receipts use append when
        /// entries exist, and everything else uses adjust when entries exist, otherwise manual.
        /// </summary>
        private void DetermineInitialMode()
        {
            if (_vchType == (int)VchTypes.StockItemOpening)
            {
                DataEntryMode = DATA_ENTRY_MODE_MANUAL;
            }
            else if (_qtyIn)
            {
                if (_vchType == (int)VchTypes.SalesReturn || _vchType == (int)VchTypes.MaterialReceipt)
                {
                    DataEntryMode = (_pendingBatches != null && _pendingBatches.Count > 0) 
                        ? DATA_ENTRY_MODE_APPEND 
                        : DATA_ENTRY_MODE_MANUAL;
                }
                else
                {
                    DataEntryMode = (_pendingBatches != null && _pendingBatches.Count > 0) 
                        ? DATA_ENTRY_MODE_ADJUST 
                        : DATA_ENTRY_MODE_MANUAL;
                }
            }
            else
            {
                DataEntryMode = (_pendingBatches != null && _pendingBatches.Count > 0) 
                    ? DATA_ENTRY_MODE_ADJUST 
                    : DATA_ENTRY_MODE_MANUAL;
            }

            UpdateModeLabels();
        }

        /// <summary>
        /// Besides the flags and text, this collapses the pending list and rebuilds its strings
        /// from the list for the current mode, which is how a mode switch swaps the candidates
        /// shown.
        /// </summary>
        private void UpdateModeLabels()
        {
            IsManualMode = (DataEntryMode == DATA_ENTRY_MODE_MANUAL);
            IsAppendMode = (DataEntryMode == DATA_ENTRY_MODE_APPEND);
            IsAdjustMode = (DataEntryMode == DATA_ENTRY_MODE_ADJUST);

            switch (DataEntryMode)
            {
                case DATA_ENTRY_MODE_MANUAL:
                    ModeText = "Manual Mode";
                    break;
                case DATA_ENTRY_MODE_APPEND:
                    ModeText = "Append Mode";
                    break;
                case DATA_ENTRY_MODE_ADJUST:
                    ModeText = "Adjust Mode";
                    break;
            }

            PendingListVisibility = Visibility.Collapsed;
            PopulatePendingBatchList();
        }

        /// <summary>
        /// Opening stock gets no candidates; other types get a new list holding the existing
        /// entries.
        /// </summary>
        private void InitializePendingBatches()
        {
            _pendingBatches = new List<BatchReference>();
            PendingBatchStrings = new ObservableCollection<string>();

            if (_vchType == (int)VchTypes.StockItemOpening)
            {
                return;
            }

            // Existing entries from Voucher
            if (_existingBatchEntries != null)
            {
                foreach (var entry in _existingBatchEntries)
                {
                    _pendingBatches.Add(entry);
                }
            }
        }

        /// <summary>
        /// The display strings are added in the same order as GetBatchesForCurrentMode, so a list
        /// index maps straight back to a batch in SelectPendingBatch and GetPendingBatchIndex.
        /// </summary>
        private void PopulatePendingBatchList()
        {
            PendingBatchStrings.Clear();
            foreach (var batch in GetBatchesForCurrentMode())
            {
                string display = GetBatchDisplayString(batch);
                PendingBatchStrings.Add(display);
            }
        }

        /// <summary>
        /// The batch number is padded to 20 characters but never cut, so longer names push the
        /// columns right. Example: batch B001 with quantity 12.5 and only MRP tracking shows B001
        /// followed by 16 spaces, " Qty: 12.50 MRP: …".
        /// </summary>
        private string GetBatchDisplayString(BatchReference batch)
        {
            string result = (batch.BatchNo ?? "").PadRight(20);
            result += $" Qty: {batch.Qty:0.00}";

            if (CompSettings.AlternateUnit)
            {
                result += $" Alt: {batch.QtyAltUnit:0.00}";
            }

            if (CompSettings.MaintainMRPwithBatch)
            {
                result += $" MRP: {batch.ItemMRP:0.00}";
            }

            if (CompSettings.MaintainSalesPricewithBatch)
            {
                result += $" SP: {batch.SalesPrice:0.00}";
            }

            // DateTime.MinValue marks an unset expiry, so no Exp part is added for it.
            if (batch.ExpiryDate != DateTime.MinValue)
            {
                result += $" Exp: {batch.ExpiryDate:dd-MM-yyyy}";
            }

            return result;
        }

        /// <summary>
        /// Opening stock hides all mode buttons and the pending list; other types show the three
        /// buttons but leave the list visibility to UpdateModeLabels.
        /// </summary>
        private void UpdateButtonVisibility()
        {
            if (_vchType == (int)VchTypes.StockItemOpening)
            {
                ManualButtonVisibility = Visibility.Collapsed;
                AppendButtonVisibility = Visibility.Collapsed;
                AdjustButtonVisibility = Visibility.Collapsed;
                PendingListVisibility = Visibility.Collapsed;
            }
            else
            {
                ManualButtonVisibility = Visibility.Visible;
                AppendButtonVisibility = Visibility.Visible;
                AdjustButtonVisibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns the entries as loaded, not the grid's current contents; use CollectGridData for
        /// edits.
        /// </summary>
        public List<BatchReference> GetBatchEntries()
        {
            return _existingBatchEntries!;
        }

        /// <summary>
        /// Opening stock ignores the batch-status flag and asks only the voucher policy; other
        /// types need both the flag and the policy. allowPriceChange returns a delegate, which is
        /// invoked at once.
        /// </summary>
        private bool CanEditMRPBasedOnPermissions(bool canEditFromBatchStatus)
        {
            if (_vchType == (int)VchTypes.StockItemOpening)
            {
                return VoucherPolicy.allowPriceChange(_vchType)();
            }

            if (!canEditFromBatchStatus)
            {
                return false;
            }

            return VoucherPolicy.allowPriceChange(_vchType)();
        }

        private void LoadExistingDataToGrid()
        {
            BatchRows.Clear();

            if (_existingBatchEntries != null && _existingBatchEntries.Count > 0)
            {
                bool canEdit;
                
                // Opening stock asks the opening-balance permission; adjust mode lets only inward
                // rows edit dates, and any other mode lets only outward rows edit them. Example:
                // an outward sale in adjust mode loads with dates locked.
                if (_vchType == (int)VchTypes.StockItemOpening)
                {
                    canEdit = CommonFnc.CanChangeOpBal(MasterConstants.ITEM_MAST, out string _);
                }
                else if (DataEntryMode == DATA_ENTRY_MODE_ADJUST)
                {
                    canEdit = _qtyIn;
                }
                else
                {
                    canEdit = !_qtyIn;
                }

                int sn = 1;
                foreach (var entry in _existingBatchEntries)
                {
                    var row = new BatchRow { SN = sn++ };
                    row.LoadFromBatchReference(entry);
                    row.CanEditDates = canEdit;
                    row.CanEditMRP = CanEditMRPBasedOnPermissions(canEdit);
                    BatchRows.Add(row);
                }
            }
            else if (_inputMode != (int)InputModes.OrderBookingAdjustment && _autoNumReq && _qtyIn && _tmpBatchDataEntryMode == DATA_ENTRY_MODE_MANUAL)
            {
                var batchInput = new BatchInputData
                {
                    AutoNumStructure = _autoNumStructure,
                    ItemAlias = _itemAlias,
                    tmpIGRPCode = _tmpIGRPCode,
                    tmpMasterCode2 = _mcCode,
                    tmpPartyCode = _tmpPartyCode,
                    tmpPGRPCode = _tmpPGRPCode,
                    ListPrice = _listPrice,
                    Value1 = _mainQty,
                    Value2 = _altQty,
                    VchDate = _vchDate,
                    VchNo = _vchNo ?? ""
                };

                var autoGenRefs = new MasterService().getAutoGeneratedItemBatchNumbers(batchInput);
                if (autoGenRefs != null && autoGenRefs.Count > 0)
                {
                    int sn = 1;
                    foreach (var refItem in autoGenRefs)
                    {
                        var row = new BatchRow { SN = sn++ };
                        row.LoadFromBatchReference(refItem);
                        BatchRows.Add(row);
                    }
                }
            }

            // For inward manual entry with both date format settings at 2 and a voucher number
            // known, the voucher number becomes the first row's batch number, creating that row if
            // the grid is empty; a batch number already in the first row is kept.
            if (_qtyIn
                && DataEntryMode == DATA_ENTRY_MODE_MANUAL
                && CompSettings.BatchMfgDateFormat == 2
                && CompSettings.BatchExpDateFormat == 2
                && !string.IsNullOrEmpty(_vchNo))
            {
                if (BatchRows.Count == 0 || string.IsNullOrEmpty(BatchRows[0].BatchNo))
                {
                    if (BatchRows.Count == 0)
                    {
                        BatchRows.Add(new BatchRow { SN = 1 });
                    }
                    BatchRows[0].BatchNo = _vchNo;
                }
            }

            CalculateTotals();
        }

        /// <summary>
        /// Keeps only rows that have a batch number, pieces or alternate quantity, and numbers them
        /// consecutively, so grid rows 1 and 3 with a blank row 2 come out as SrNo 1 and 2.
        /// </summary>
        public List<BatchReference> CollectGridData()
        {
            var refs = new List<BatchReference>();
            int sn = 1;
            foreach (var row in BatchRows)
            {
                if (!string.IsNullOrEmpty(row.BatchNo) || row.Pcs != 0 || row.Kgs != 0)
                {
                    var reference = row.ToBatchReference(_mainPrice, _altPrice, _vchDate);
                    reference.SrNo = sn++;
                    reference.ItemCode = _itemCode;
                    reference.MCCode = _mcCode;
                    reference.VchType = _vchType;
                    reference.ItemSrNo = _itemSrNo;

                    // A missing expiry or manufacturing date takes the reference's own Date
                    // instead of staying at DateTime.MinValue.
                    if (reference.ExpiryDate == DateTime.MinValue)
                    {
                        reference.ExpiryDate = reference.Date;
                    }

                    if (reference.MfgDate == DateTime.MinValue)
                    {
                        reference.MfgDate = reference.Date;
                    }

                    // Non-opening vouchers always get the loaded prices; opening stock gets them
                    // only when the current financial year is the first one, otherwise the prices
                    // from ToBatchReference stay.
                    if (_vchType != (int)VchTypes.StockItemOpening)
                    {
                        reference.MainUnitPrice = _mainPrice;
                        reference.AltUnitPrice = _altPrice;
                    }
                    else if (CompSettings.CurFY == CompSettings.BegFY)
                    {
                        reference.MainUnitPrice = _mainPrice;
                        reference.AltUnitPrice = _altPrice;
                    }

                    // Without an alternate unit the alternate quantity simply mirrors the main
                    // quantity.
                    if (!AltCurUnitReq)
                    {
                        reference.QtyAltUnit = reference.Qty;
                    }

                    // Amounts use the grid's positive quantity, before any sign flip below: inward
                    // 4 units at a main price of 50 gives 200; outward uses the reference's own
                    // main unit price.
                    if (_qtyIn)
                    {
                        reference.NewRefAmount = Math.Abs(_mainPrice) * reference.Qty;
                    }
                    else
                    {
                        reference.NewRefAmount = Math.Abs(reference.MainUnitPrice) * reference.Qty;
                    }

                    // Opening stock keeps the grid's signs; other vouchers are made negative when
                    // the main quantity is negative, or when it is zero and the direction is
                    // outward. Example: main quantity -20 and a row of 5 give -5.
                    if (_vchType != (int)VchTypes.StockItemOpening)
                    {
                        bool isQtyOut = false;
                        if (Math.Abs(_mainQty) > 0.000000001)
                        {
                            isQtyOut = _mainQty < -0.000000001;
                        }
                        else
                        {
                            isQtyOut = !_qtyIn;
                        }

                        if (isQtyOut)
                        {
                            reference.Qty = -Math.Abs(reference.Qty);
                            reference.QtyAltUnit = -Math.Abs(reference.QtyAltUnit);
                        }
                    }

                    refs.Add(reference);
                }
            }
            return refs;
        }

        /// <summary>
        /// Both names return a fresh collection of the grid, identical to CollectGridData.
        /// </summary>
        public List<BatchReference> GetCollectedData() => CollectGridData();
        public List<BatchReference> GetBatchReferences() => CollectGridData();

        /// <summary>
        /// Tracks only the alternate total; IsBatchDataChanged also compares the amount.
        /// </summary>
        public bool AltQtyChanged => Math.Abs((double)TotalKgs - _initialTotalAltQty) > 0.000000001;

        /// <summary>
        /// The amount is rebuilt with UpdateAvgPrice from the given batches and compared with the
        /// load snapshot using a 1e-9 tolerance.
        /// </summary>
        public bool IsBatchDataChanged(List<BatchReference> collectedBatches)
        {
            double currentAmt = UpdateAvgPrice(collectedBatches);
            double currentAltQty = (double)TotalKgs;
            return Math.Abs(currentAltQty - _initialTotalAltQty) > 0.000000001 || Math.Abs(currentAmt - _initialTotalAmt) > 0.000000001;
        }

        /// <summary>
        /// The ratio of grid totals, as a magnitude: 30 over 12 gives 2.5; with no pieces the
        /// stored factor is returned.
        /// </summary>
        public double CalculatedConFactor => Math.Abs((double)TotalPcs) > 0.000000001 ? Math.Abs((double)TotalKgs / (double)TotalPcs) : _conFactor;

        /// <summary>
        /// An out-of-range index removes nothing, but serial numbers and totals are still
        /// refreshed.
        /// </summary>
        public void OnRowDeleted(int rowNo)
        {
            if (rowNo >= 0 && rowNo < BatchRows.Count)
            {
                BatchRows.RemoveAt(rowNo);
            }

            // Serial numbers are rebuilt from 1 so they stay consecutive after a removal.
            for (int i = 0; i < BatchRows.Count; i++)
            {
                BatchRows[i].SN = i + 1;
            }

            CalculateTotals();
        }

        /// <summary>
        /// Totals are signed sums of the row values, and the on-account label is refreshed each
        /// time from the new piece total.
        /// </summary>
        private void CalculateTotals()
        {
            decimal pcsTotal = 0;
            decimal kgsTotal = 0;

            foreach (var row in BatchRows)
            {
                pcsTotal += row.Pcs;
                kgsTotal += row.Kgs;
            }

            TotalPcs = pcsTotal;
            TotalKgs = kgsTotal;

            UpdateOnAccountLabel();
        }

        /// <summary>
        /// An unparseable header quantity counts as 0. Example: header 20 and a row total of 15
        /// shows "( On Account : 5.00 )"; a total of 22 shows -2.00; an exact match clears the
        /// text.
        /// </summary>
        private void UpdateOnAccountLabel()
        {
            double.TryParse(QtyPcs, out double voucherPcs);
            // Opening stock keeps the sign of its header quantity, so a header of -20 against rows
            // of 20 gives a difference of -40.
            if (_vchType != (int)VchTypes.StockItemOpening)
            {
                voucherPcs = Math.Abs(voucherPcs);
            }

            double batchPcs = (double)TotalPcs;
            double diff = voucherPcs - Math.Abs(batchPcs);

            if (Math.Abs(diff) > 0.0001)
            {
                OnAccountText = $"( On Account : {diff:0.00} )";
            }
            else
            {
                OnAccountText = "";
            }
        }

        /// <summary>
        /// Column numbers map to cells: 0 serial number (ignored), 1 batch number, 2 pieces, 3
        /// alternate quantity, 4 MRP, 5 sale price, 6 mfg date, 7 expiry date, 8 narration. Numeric
        /// text that fails to parse leaves the cell unchanged.
        /// </summary>
        public void UpdateGridCell(int row, int col, string value)
        {
            if (row < 0) return;

            // Editing past the last row first appends numbered blank rows up to and including that
            // index, even when the column is then ignored.
            while (row >= BatchRows.Count)
            {
                BatchRows.Add(new BatchRow { SN = BatchRows.Count + 1 });
            }

            var batchRow = BatchRows[row];

            if (col == 0) return;

            switch (col)
            {
                case 1:
                    // Batch numbers longer than 20 characters are cut to 20 and then trimmed;
                    // shorter ones are just trimmed, so "  ABC  " becomes "ABC".
                    string newBatchNo = value;
                    if (!string.IsNullOrEmpty(value) && value.Length > 20)
                    {
                        newBatchNo = value.Substring(0, 20).Trim();
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        newBatchNo = value.Trim();
                    }

                    // Clearing a filled batch number wipes the whole row and unlocks its dates, so
                    // no values from the previous batch stay behind.
                    if (string.IsNullOrEmpty(newBatchNo) && !string.IsNullOrEmpty(batchRow.BatchNo))
                    {
                        batchRow.BatchNo = "";
                        batchRow.Pcs = 0;
                        batchRow.Kgs = 0;
                        batchRow.MRP = 0;
                        batchRow.SalePrice = 0;
                        batchRow.MfgDate = "";
                        batchRow.ExpDate = "";
                        batchRow.BatchNarration = "";
                        batchRow.OriginalPendingQty = 0;
                        batchRow.OriginalPendingAltQty = 0;
                        batchRow.CanEditDates = true;
                        batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(true);
                        RowAutoFilled?.Invoke(this, row);
                        CalculateTotals();
                    }
                    else if (string.IsNullOrEmpty(newBatchNo) || string.IsNullOrEmpty(batchRow.BatchNo) ||
                             !batchRow.BatchNo.Equals(newBatchNo, StringComparison.OrdinalIgnoreCase))
                    {
                        // A different batch name (case-insensitive) zeroes the old quantities
                        // before the new name is stored; a name differing only in case matches no
                        // branch and keeps the old spelling.
                        if (!string.IsNullOrEmpty(batchRow.BatchNo) && !batchRow.BatchNo.Equals(newBatchNo, StringComparison.OrdinalIgnoreCase))
                        {
                            batchRow.Pcs = 0;
                            batchRow.Kgs = 0;
                            CalculateTotals();
                        }

                        batchRow.BatchNo = newBatchNo;
                        // Only adjust and append modes fill the row here; manual entry is filled
                        // later through OnBatchNoEntryDone.
                        if (!string.IsNullOrEmpty(newBatchNo))
                        {
                            if (DataEntryMode == DATA_ENTRY_MODE_ADJUST || DataEntryMode == DATA_ENTRY_MODE_APPEND)
                            {
                                AutoFillFromPendingBatch(row, batchRow, newBatchNo);
                            }
                        }
                    }
                    break;
                case 2: // Pieces
                    if (decimal.TryParse(value, out decimal newPcs))
                    {
                        decimal oldPcs = batchRow.Pcs;
                        batchRow.Pcs = newPcs;
                        // The alternate quantity follows the pieces only when an alternate unit is
                        // required and the piece value really changed: 4 pieces at factor 2.5 give
                        // 10.
                        if (AltCurUnitReq && _conFactor > 0 && !CommonFnc.EqualNums((double)oldPcs, (double)batchRow.Pcs))
                        {
                            batchRow.Kgs = CalculateAltQty(batchRow.Pcs);
                            RowAutoFilled?.Invoke(this, row);
                        }
                        CalculateTotals();
                    }
                    break;
                // Setting the alternate quantity does not recompute pieces.
                case 3: // Kilos
                    if (decimal.TryParse(value, out decimal newKgs))
                    {
                        batchRow.Kgs = newKgs;
                        CalculateTotals();
                    }
                    break;
                case 4: // MRP
                    if (decimal.TryParse(value, out decimal newMrp))
                    {
                        batchRow.MRP = newMrp;
                    }
                    break;
                case 5: // Price
                    if (decimal.TryParse(value, out decimal newPrice))
                    {
                        batchRow.SalePrice = newPrice;
                    }
                    break;
                case 6: // Mfg Date
                    // The text is stored even if it does not parse. With a parsed date, format 0
                    // sets expiry to mfg plus _expDays − 1 days (30 days gives 29 days later) and
                    // format 1 adds _expMonth − 1 months.
                    batchRow.MfgDate = value;
                    if (TryParseBatchDate(value, CompSettings.BatchMfgDateFormat, out var mfgParsedDate))
                    {
                        if (CompSettings.BatchExpDateFormat == 0)
                        {
                            if (_expDays > 0)
                            {
                                var newExpDateDay = mfgParsedDate.AddDays(_expDays - 1);
                                batchRow.ExpDate = formatBatchDate(newExpDateDay, 0);
                                RowAutoFilled?.Invoke(this, row);
                            }
                        }
                        else if (CompSettings.BatchExpDateFormat == 1)
                        {
                            if (_expMonth > 0)
                            {
                                var newExpDateMonth = mfgParsedDate.AddMonths(_expMonth - 1);
                                batchRow.ExpDate = formatBatchDate(newExpDateMonth, 1);
                                RowAutoFilled?.Invoke(this, row);
                            }
                        }
                    }
                    break;
                case 7: // Exp Date
                    // The expiry text is kept even when it is earlier than the mfg date; the user
                    // only sees a warning here, and ValidateEntry blocks it on save.
                    batchRow.ExpDate = value;
                    if (TryParseBatchDate(value, CompSettings.BatchExpDateFormat, out var expParsedDate))
                    {
                        if (TryParseBatchDate(batchRow.MfgDate, CompSettings.BatchMfgDateFormat, out var mfgDateForValidation))
                        {
                            if (expParsedDate < mfgDateForValidation)
                            {
                                PopupService.Instance.FieldInvalidMsg(
                                    $"Expiry date cannot be less than Mfg. Date ({batchRow.MfgDate}).", "Invalid Date");
                            }
                        }
                    }
                    break;
                case 8: // Batch Narration
                    batchRow.BatchNarration = value;
                    break;
            }

            // Runs after every column, including those that already recalculated, so the
            // on-account label always matches the grid.
            CalculateTotals();
        }

        /// <summary>
        /// Rounded to four decimals: 3 at factor 0.3333 gives 0.9999; a non-positive factor returns
        /// the input unchanged.
        /// </summary>
        public decimal CalculateAltQty(decimal mainQty)
        {
            if (_conFactor <= 0) return mainQty;
            return Math.Round(mainQty * (decimal)_conFactor, 4);
        }

        /// <summary>
        /// Inverse of CalculateAltQty with the same rounding: 10 alternate units at factor 2.5 give
        /// 4.
        /// </summary>
        private decimal CalculateMainQty(decimal altQty)
        {
            if (_conFactor <= 0) return altQty;
            return Math.Round(altQty / (decimal)_conFactor, 4);
        }

        /// <summary>
        /// Empty text returns false with DateTime.MinValue. For format 1 the month-year patterns
        /// are tried first with the invariant culture; any other format, or a failed month-year
        /// parse, falls back to DateTime.TryParse with the current culture.
        /// </summary>
        private bool TryParseBatchDate(string value, int dateFormat, out DateTime result)
        {
            result = DateTime.MinValue;
            if (string.IsNullOrEmpty(value)) return false;

            if (dateFormat == 1)
            {
                string[] formats = { "MMM/yyyy", "MMM-yyyy", "MM/yyyy", "MM-yyyy" };
                if (DateTime.TryParseExact(value, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                {
                    return true;
                }
            }
            return DateTime.TryParse(value, out result);
        }

        /// <summary>
        /// MinValue or format 2 gives empty text; format 1 gives month-year text with trailing
        /// spaces trimmed; anything else uses the standard date format.
        /// </summary>
        private static string formatBatchDate(DateTime date, int dateFormat)
        {
            if (date == DateTime.MinValue || dateFormat == 2) return "";
            if (dateFormat == 1) return CommonFnc.convertDate2MonthYear(date).TrimEnd();
            return CommonFnc.formatDate(date);
        }

        /// <summary>
        /// Looks the name up in the list for the current mode; a match copies its prices, dates,
        /// narration and original quantities into the row, and no match falls back to
        /// AutoFillRowDefaults.
        /// </summary>
        private void AutoFillFromPendingBatch(int rowIndex, BatchRow batchRow, string batchNo)
        {
            var pendingItem = LookupBatchFromPending(batchNo);
            if (pendingItem != null)
            {
                double totalPcsSoFar = (double)TotalPcs;
                double voucherPcs = Math.Abs(_mainQty);
                double batchQty = Math.Abs(pendingItem.Qty);

                double qtyToAssign = 0;

                // With a voucher quantity the row gets what is still unallocated, or 0 when the
                // grid already covers it, and outward rows are capped at the batch's quantity.
                // Example: voucher 20, rows so far 12, batch 5, outward gives min(8, 5) = 5. With
                // no voucher quantity only adjust mode takes the whole batch quantity.
                if (Math.Abs(_mainQty) > 0.0001)
                {
                    if (totalPcsSoFar <= voucherPcs)
                    {
                        qtyToAssign = voucherPcs - totalPcsSoFar;
                    }
                    if (!_qtyIn && qtyToAssign > batchQty)
                    {
                        qtyToAssign = batchQty;
                    }
                }
                else if (DataEntryMode == DATA_ENTRY_MODE_ADJUST)
                {
                    qtyToAssign = batchQty;
                }

                batchRow.Pcs = (decimal)qtyToAssign;
                if (_conFactor > 0 && Math.Abs(qtyToAssign) > 0.0001)
                {
                    batchRow.Kgs = CalculateAltQty((decimal)qtyToAssign);
                }
                else
                {
                    batchRow.Kgs = 0;
                }

                batchRow.MRP = (decimal)pendingItem.ItemMRP;
                batchRow.SalePrice = (decimal)pendingItem.SalesPrice;
                batchRow.MfgDate = formatBatchDate(pendingItem.MfgDate, CompSettings.BatchMfgDateFormat);
                batchRow.ExpDate = formatBatchDate(pendingItem.ExpiryDate, CompSettings.BatchExpDateFormat);
                batchRow.BatchNarration = pendingItem.BatchNarration;

                // The batch's original quantities are kept on the row so RestoreBatchToPending can
                // rebuild the batch later.
                batchRow.OriginalPendingQty = (decimal)pendingItem.Qty;
                batchRow.OriginalPendingAltQty = (decimal)pendingItem.QtyAltUnit;

                // Same edit rule as grid loading: adjust mode lets inward rows edit dates, other
                // modes let outward rows edit them.
                bool canEdit = (DataEntryMode == DATA_ENTRY_MODE_ADJUST) ? _qtyIn : !_qtyIn;

                batchRow.CanEditDates = canEdit;
                batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(canEdit);
                RowAutoFilled?.Invoke(this, rowIndex);
            }
            else
            {
                AutoFillRowDefaults(rowIndex, batchRow);
            }

        }

        /// <summary>
        /// Auto-fills qty and dates for a row with default/database logic.
        /// Called when batch No. is entered and we need to fill defaults.
        /// </summary>
        private void AutoFillRowDefaults(int rowIndex, BatchRow batchRow)
        {
            // First, try to auto-allocate remaining qty if this is a new row
            if (batchRow.Pcs == 0)
            {
                // Rows already holding pieces are left alone. Remaining quantity is the header
                // magnitude minus all other rows: header "20.00" with 8 elsewhere gives 12;
                // over-allocation gives 0, never a negative.
                double.TryParse(QtyPcs, out double mainQty);
                double.TryParse(QtyKgs, out double altQty);

                decimal alreadyAllocatedPcs = 0;
                decimal alreadyAllocatedKgs = 0;
                for (int i = 0; i < BatchRows.Count; i++)
                {
                    if (i != rowIndex)
                    {
                        alreadyAllocatedPcs += BatchRows[i].Pcs;
                        alreadyAllocatedKgs += BatchRows[i].Kgs;
                    }
                }

                decimal remainingPcs = (decimal)Math.Abs(mainQty) - alreadyAllocatedPcs;
                decimal remainingKgs = (decimal)Math.Abs(altQty) - alreadyAllocatedKgs;

                batchRow.Pcs = remainingPcs > 0 ? remainingPcs : 0;
                batchRow.Kgs = remainingKgs > 0 ? remainingKgs : 0;

                // Item MRP and sales price defaults fill only cells that are still zero, and the
                // sales price only when batch sales prices are kept.
                if (!CommonFnc.IfZero(_itemMRP) && batchRow.MRP == 0)
                {
                    batchRow.MRP = (decimal)_itemMRP;
                }

                if (!CommonFnc.IfZero(_itemSalesPrice) && batchRow.SalePrice == 0 && CompSettings.MaintainSalesPricewithBatch)
                {
                    batchRow.SalePrice = (decimal)_itemSalesPrice;
                }

                // With no voucher date the mfg date falls back to the current date, while expiry
                // is still built from _vchDate.
                DateTime mfgDate = _vchDate != DateTime.MinValue ? _vchDate : DateTime.Now;
                batchRow.MfgDate = formatBatchDate(mfgDate, CompSettings.BatchMfgDateFormat);

                // Expiry defaults to the voucher date, moved by _expDays − 1 days for format 0 or
                // _expMonth − 1 months for format 1 when those counts are positive.
                DateTime expDate = _vchDate;
                if (CompSettings.BatchExpDateFormat == 0 && _expDays > 0)
                {
                    expDate = _vchDate.AddDays(_expDays - 1);
                }
                else if (CompSettings.BatchExpDateFormat == 1 && _expMonth > 0)
                {
                    expDate = _vchDate.AddMonths(_expMonth - 1);
                }
                batchRow.ExpDate = formatBatchDate(expDate, CompSettings.BatchExpDateFormat);

                RowAutoFilled?.Invoke(this, rowIndex);
            }
        }

        /// <summary>
        /// Ignores a bad index or a blank batch number; otherwise looks the batch up in the
        /// database whatever the current mode, then refreshes totals.
        /// </summary>
        public void OnBatchNoEntryDone(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= BatchRows.Count)
                return;

            var batchRow = BatchRows[rowIndex];
            if (string.IsNullOrEmpty(batchRow.BatchNo))
                return;

            AutoFillFromDbOrDefaults(rowIndex, batchRow, batchRow.BatchNo);
            CalculateTotals();
        }

        /// <summary>
        /// Auto-fills qty and dates for a row by querying the DB for existing batch details.
        /// If batch exists in DB, uses DB values. Otherwise, uses defaults.
        /// </summary>
        private void AutoFillFromDbOrDefaults(int rowIndex, BatchRow batchRow, string batchNo)
        {
            try
            {
                var itemRepo = ServiceRegistry.Resolve<IItemRepository>();
                // Only order-booking adjustments exclude the current voucher from the lookup;
                // other modes pass -1.
                long exclVchCode = (_inputMode == (int)InputModes.OrderBookingAdjustment) ? _vchCode : -1;
                var batchRef = itemRepo.GetBatchRefDetailsIfExist(_itemCode, _mcCode, batchNo, exclVchCode);

                if (batchRef != null)
                {
                    // Dates are copied only when the stored batch has them; MRP and sales price
                    // are always overwritten, and narration only fills an empty cell.
                    if (batchRef.MfgDate != DateTime.MinValue)
                    {
                        batchRow.MfgDate = formatBatchDate(batchRef.MfgDate, CompSettings.BatchMfgDateFormat);
                    }

                    if (batchRef.ExpiryDate != DateTime.MinValue)
                    {
                        batchRow.ExpDate = formatBatchDate(batchRef.ExpiryDate, CompSettings.BatchExpDateFormat);
                    }

                    batchRow.MRP = (decimal)batchRef.ItemMRP;
                    batchRow.SalePrice = (decimal)batchRef.SalesPrice;

                    if (string.IsNullOrEmpty(batchRow.BatchNarration))
                    {
                        batchRow.BatchNarration = batchRef.BatchNarration;
                    }

                    // An existing batch locks its dates, and MRP editing then follows the same
                    // locked status.
                    batchRow.CanEditDates = false;
                    batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(false);

                    // Quantity is filled only for an empty row, using the same remaining-quantity
                    // and outward-cap rule as the pending auto-fill, measured against the header
                    // text QtyPcs.
                    if (batchRow.Pcs == 0)
                    {
                        double.TryParse(QtyPcs, out double totalPcs);
                        double allocatedPcs = 0;
                        for (int i = 0; i < BatchRows.Count; i++)
                        {
                            if (i != rowIndex)
                            {
                                allocatedPcs += (double)BatchRows[i].Pcs;
                            }
                        }

                        double remainingPcs = 0;
                        if (Math.Abs(totalPcs) > 0.0001)
                        {
                            if (allocatedPcs <= Math.Abs(totalPcs))
                            {
                                remainingPcs = Math.Abs(totalPcs) - allocatedPcs;
                            }
                            if (!_qtyIn && remainingPcs > Math.Abs(batchRef.Qty))
                            {
                                remainingPcs = Math.Abs(batchRef.Qty);
                            }
                        }

                        batchRow.Pcs = (decimal)remainingPcs;
                        if (_conFactor > 0 && Math.Abs(remainingPcs) > 0.0001)
                        {
                            batchRow.Kgs = CalculateAltQty((decimal)remainingPcs);
                        }
                        else
                        {
                            batchRow.Kgs = 0;
                        }
                    }

                    RowAutoFilled?.Invoke(this, rowIndex);
                }
                else
                {
                    // An unknown batch, or any exception from the lookup, unlocks the row and
                    // falls back to default values.
                    batchRow.CanEditDates = true;
                    batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(true);
                    AutoFillRowDefaults(rowIndex, batchRow);
                }
            }
            catch (Exception)
            {
                batchRow.CanEditDates = true;
                batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(true);
                AutoFillRowDefaults(rowIndex, batchRow);
            }
        }

        private void OnOk()
        {
            // Listeners run first, then validation; on failure the dialog stays open, no result is
            // raised and IsConfirmed stays false.
            BeforeOk?.Invoke(this, EventArgs.Empty);

            if (!ValidateData())
            {
                return;
            }

            // The grid is collected again after validation, so the result reflects the same rows
            // that were checked.
            var result = CollectGridData();
           

            IsConfirmed = true;
            ResultConfirmed?.Invoke(this, result);
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private bool ValidateData()
        {
            // Checks stop at the first failure in this order: gaps between rows, each entry,
            // duplicate batches, then full quantity allocation. Only the allocation step leaves
            // its message to this method.
            var batchEntries = CollectGridData();
            if (!ValidateNoBlankEntries(batchEntries))
            {
                return false;
            }

            foreach (var entry in batchEntries)
            {
                if (!ValidateEntry(entry))
                {
                    return false;
                }
            }

            if (!ValidateDuplicateBatches(batchEntries))
                return false;

            if (!ValidateQtyAllocation(out bool dontShowMsg))
            {
                // The generic message is skipped when the user already declined a yes/no prompt
                // inside ValidateQtyAllocation.
                if (!dontShowMsg) PopupService.Instance.FieldInvalidMsg("Please allocate full Qty. to Batches.", "Can't Proceed!");
                return false;
            }

            return true;
        }

        private bool ValidateEntry(BatchReference entry)
        {
            // 1. Mandatory batch name
            if (string.IsNullOrWhiteSpace(entry.BatchNo))
            {
                // SrNo here is the collected numbering, which skips blank rows, so it can differ
                // from the grid row.
                PopupService.Instance.FieldInvalidMsg($"Batch can not be blank at S.No. - {entry.SrNo}", "Can't Save!");
                return false;
            }

            // 2. Qty must not be 0
            if (Math.Abs(entry.Qty) < 0.0001)
            {
                PopupService.Instance.FieldInvalidMsg($"Batch Qty. can not be 0 at S.No - {entry.SrNo}", "Can't Save!");
                return false;
            }

            // Which date checks apply depends on _batchSpecifyDate: mfg checks for 0 or 2, expiry
            // checks for 0 or 1. The mfg-after-voucher-date rule also skips purchase orders and
            // opening stock.
            bool dateEntryRequired = (_batchSpecifyDate == 0 || _batchSpecifyDate == 2);

            // 3. Mfg Date cannot be greater than voucher date
            if (dateEntryRequired && entry.MfgDate != DateTime.MinValue && entry.MfgDate > _vchDate
                && _vchType != (int)VchTypes.PurchaseOrder && _vchType != (int)VchTypes.StockItemOpening)
            {
                PopupService.Instance.FieldInvalidMsg($"Mfr. Date can not be greater than voucher date at S.No - {entry.SrNo}", "Can't Save!");
                return false;
            }

            bool expiryDateEntryRequired = (_batchSpecifyDate == 0 || _batchSpecifyDate == 1);

            // 4. Expiry Date cannot be less than Mfg Date
            if (expiryDateEntryRequired && dateEntryRequired && entry.MfgDate != DateTime.MinValue && entry.ExpiryDate != DateTime.MinValue && entry.ExpiryDate < entry.MfgDate)
            {
                PopupService.Instance.FieldInvalidMsg($"Expiry date can not be less than Mfg. Date at S.No - {entry.SrNo}", "Can't Save!");
                return false;
            }

            // 5. Expired batch sale prevention
            if (expiryDateEntryRequired && CompSettings.TreatExpiredBatch == 3 && !_qtyIn && !IsExpiredBatchAllowedByVchType() && entry.ExpiryDate != DateTime.MinValue && entry.ExpiryDate <= _vchDate)
            {
                PopupService.Instance.FieldInvalidMsg($"Batch No. - '{entry.BatchNo}' at S.No. - '{entry.SrNo}' has expired on '{entry.ExpiryDate:dd-MM-yyyy}'.", "Can't Save!");
                return false;
            }

            // 6. Negative stock check
            if (!CheckNegativeStock(entry))
            {
                return false;
            }

            return true;
        }

        private bool ValidateDuplicateBatches(List<BatchReference> entries)
        {
            // The duplicate setting is compared with the TreatNegativeStock values: Allow skips
            // every check, AlertAsError blocks and AlertAndAsk lets the user continue.
            int treatDuplicate = CompSettings.TreatDuplicateBatches;
            if (treatDuplicate == (int)TreatNegativeStock.Allow)
            {
                return true;
            }

            // Only inward, non-opening vouchers of the types listed below with a positive main
            // quantity are checked; all others pass.
            if (!_qtyIn || _vchType == (int)VchTypes.StockItemOpening)
            {
                return true;
            }

            bool incrQty = (
                    _vchType == (int)VchTypes.Purchase ||
                    _vchType == (int)VchTypes.Production ||
                    _vchType == (int)VchTypes.BranchTransferIn ||
                    (_vchType == (int)VchTypes.MaterialReceipt && !VchHelper.ifSRChallan(_vchType, _tranType) && _tranType != 5)
                )
                && _mainQty > 0.000000001;

            if (!incrQty)
            {
                return true;
            }

            // Check against database
            try
            {
                // Blank names are dropped, and the repository's result is a 1-based index into
                // this filtered list, with 0 meaning no match; an exception skips the database
                // check and continues with the in-grid comparison.
                var batchNos = entries.Select(e => e.BatchNo?.Trim())
                                      .Where(b => !string.IsNullOrEmpty(b))
                                      .ToList();

                if (batchNos.Count > 0)
                {
                    int dupIdx = ServiceRegistry.Resolve<IItemRepository>().CheckIfBatchExist(_itemCode, batchNos, _vchCode);
                    if (dupIdx > 0)
                    {
                        string dupBatchNo = batchNos[dupIdx - 1];
                        string dbMsg = $"Batch No. '{dupBatchNo}' already exists in the database.";

                        if (treatDuplicate == (int)TreatNegativeStock.AlertAsError)
                        {
                            PopupService.Instance.FieldInvalidMsg(dbMsg, "Duplicate Batches!");
                            return false;
                        }
                        else if (treatDuplicate == (int)TreatNegativeStock.AlertAndAsk)
                        {
                            if (!PopupService.Instance.AskYesNo(dbMsg + " Do you want to continue?", "Duplicate Batches!"))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            catch { }

            // Every pair in the grid is compared by trimmed, case-insensitive name, so three rows
            // with one name raise three prompts under AlertAndAsk; i + 1 and j + 1 equal the
            // collected SrNo values.
            for (int i = 0; i < entries.Count - 1; i++)
            {
                for (int j = i + 1; j < entries.Count; j++)
                {
                    if (string.Equals(entries[i].BatchNo?.Trim(), entries[j].BatchNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        string msg = $"Duplicate Batch at SrNo. {i + 1} and SrNo. {j + 1}.";

                        if (treatDuplicate == (int)TreatNegativeStock.AlertAsError)
                        {
                            PopupService.Instance.FieldInvalidMsg(msg, "Duplicate Batches!");
                            return false;
                        }
                        else if (treatDuplicate == (int)TreatNegativeStock.AlertAndAsk)
                        {
                            if (!PopupService.Instance.AskYesNo(msg + " Do you want to continue?", "Duplicate Batches!"))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Works on BatchRows, not on the entries passed in. Example: rows A, blank, B, blank scan
        /// upward from the bottom, skip the trailing blank, find B and then stop on row 2 with "Row
        /// No. - 2 is blank.".
        /// </summary>
        private bool ValidateNoBlankEntries(List<BatchReference> entries)
        {
            bool validLineFound = false;

            // Iterate backwards from the last row to the first
            for (int i = BatchRows.Count - 1; i >= 0; i--)
            {
                var row = BatchRows[i];

                // Determine if the row is completely blank
                bool isRowBlank = string.IsNullOrEmpty(row.BatchNo) && row.Pcs == 0 && row.Kgs == 0;

                // If we find the first valid (non-blank) row from the bottom, 
                // we stop flagging blanks. (Any blanks below this point are totally fine/ignored)
                if (!isRowBlank && !validLineFound)
                {
                    validLineFound = true;
                }
                // If we already found a valid line below, and we encounter a blank row here,
                // it means there's a gap in the middle of the grid! Block the save.
                else if (isRowBlank && validLineFound)
                {
                    PopupService.Instance.FieldInvalidMsg($"Row No. - {i + 1} is blank.", "Can't Save!");
                    return false;
                }
            }
            return true;
        }

        private bool ValidateQtyAllocation(out bool dontShowMsg)
        {
            dontShowMsg = false;
            // Unparseable header text counts as 0; every quantity is compared as a magnitude
            // rounded to the company's quantity decimals.
            if (!double.TryParse(QtyPcs, out double totalMainPcsNeeded))
                totalMainPcsNeeded = 0;
            if (!double.TryParse(QtyKgs, out double totalAltKgsNeeded))
                totalAltKgsNeeded = 0;

            double currentMainPcs = (double)Math.Round(Math.Abs(TotalPcs), CompSettings.QtyDecimal);
            double currentAltKgs = (double)Math.Round(Math.Abs(TotalKgs), CompSettings.QtyDecimal);
            double requiredMainPcs = Math.Round(Math.Abs(totalMainPcsNeeded), CompSettings.QtyDecimal);
            double requiredAltKgs = Math.Round(Math.Abs(totalAltKgsNeeded), CompSettings.QtyDecimal);

            // With full allocation required, non-opening vouchers with a nonzero quantity must
            // match exactly, alternate totals too when alternate units are on; a zero voucher
            // quantity skips the check.
            if (CompSettings.FullQtyAdjToBatchRef && _vchType != (int)VchTypes.StockItemOpening && !CommonFnc.IfZero(totalMainPcsNeeded))
            {
                if (!CommonFnc.EqualNums(requiredMainPcs, currentMainPcs))
                {
                    return false;
                }
                if (CompSettings.AlternateUnit && !CommonFnc.EqualNums(requiredAltKgs, currentAltKgs))
                {
                    return false;
                }
            }

            // Opening stock entry mismatch warnings
            if (_vchType == (int)VchTypes.StockItemOpening && CompSettings.CurFY == CompSettings.BegFY)
            {
                if (CompSettings.FullQtyAdjToBatchRef)
                {
                    if (requiredMainPcs != currentMainPcs || (CompSettings.AlternateUnit && requiredAltKgs != currentAltKgs))
                    {
                        return false;
                    }
                }
                else
                {
                    if (requiredMainPcs > currentMainPcs || (CompSettings.AlternateUnit && requiredAltKgs > currentAltKgs))
                    {
                        if (!PopupService.Instance.AskYesNo("Adjusted quantity is less than available quantity. Do you want to continue?", "Save!"))
                        {
                            dontShowMsg = true;
                            return false;
                        }
                    }
                    else if (requiredMainPcs < currentMainPcs || (CompSettings.AlternateUnit && requiredAltKgs < currentAltKgs))
                    {
                        if (!PopupService.Instance.AskYesNo("Adjusted quantity is more than available quantity. Do you want to continue?", "Save!"))
                        {
                            dontShowMsg = true;
                            return false;
                        }
                    }
                }
                return true;
            }
            return true;
        }

        /// <summary>
        /// Sales returns, purchase returns, and material issue or receipt with _tranType 4 may
        /// carry expired batches.
        /// </summary>
        private bool IsExpiredBatchAllowedByVchType()
        {
            return _vchType == (int)VchTypes.SalesReturn
                || _vchType == (int)VchTypes.PurchaseReturn
                || ((_vchType == (int)VchTypes.MaterialIssue || _vchType == (int)VchTypes.MaterialReceipt) && _tranType == 4);
        }

        /// <summary>
        /// The balance applies every grid row, so each row using a batch sees that batch's final
        /// balance. Example: 10 pending and 12 entered across rows gives -2 and an error; a batch
        /// missing from the current-mode list also counts as negative.
        /// </summary>
        private bool CheckNegativeStock(BatchReference entry)
        {
            if (_qtyIn)
            {
                return true; // No issue if stock is being added/coming in
            }

            // Setting: stock going negative is a hard error
            if (CompSettings.TreatNegativeStock != (int)TreatNegativeStock.AlertAsError)
            {
                return true; // Settings allow it or throw warning (which is checked on cell exit), no error blocking save
            }

            // Get available pending balance calculations internally
            var balances = GetBatchesWithAdjustedBalances(-1, true);
            var match = balances.FirstOrDefault(b => string.Equals(b.batch.BatchNo?.Trim(), entry.BatchNo?.Trim(), StringComparison.OrdinalIgnoreCase));

            if (match.batch == null || Math.Round(match.adjustedQty, CompSettings.QtyDecimal) < 0)
            {
                PopupService.Instance.FieldInvalidMsg($"Stock is going negative at S.No - {entry.SrNo}", "Can't Save!");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only warns, and only for outward entry with the AlertAndAsk setting. Only rows above
        /// currentRow are applied: 10 pending, 6 used above and 5 entered gives 4 &lt; 5, so the
        /// warning shows.
        /// </summary>
        public void CheckNegativeStockOnCellEntry(string batchNo, double enteredQty, int currentRow = -1)
        {
            if (_qtyIn) return;

            if (CompSettings.TreatNegativeStock != (int)TreatNegativeStock.AlertAndAsk)
            {
                return;
            }

            double adjustedQty = GetAdjustedPendingBalance(batchNo, currentRow);

            if (Math.Round(adjustedQty, CompSettings.QtyDecimal) < Math.Abs(enteredQty) || adjustedQty <= 0)
            {
                PopupService.Instance.ShowWarning("Warning !", $"Stock of this batch is going negative.");
            }
        }

        /// <summary>
        /// Same test as the cell warning but with no direction or setting checks; on failure it
        /// fills errorMessage, which is null otherwise.
        /// </summary>
        public bool ValidateNegativeStockForCell(string batchNo, double enteredQty, out string errorMessage, int currentRow = -1)
        {
            errorMessage = null;
            double adjustedQty = GetAdjustedPendingBalance(batchNo, currentRow);

            if (Math.Round(adjustedQty, CompSettings.QtyDecimal) < Math.Abs(enteredQty) || adjustedQty <= 0)
            {
                errorMessage = "Stock of this batch is going negative.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Always reads _pendingBatches, even in append mode. An unknown or blank batch returns 0,
        /// which the callers treat as going negative.
        /// </summary>
        private double GetAdjustedPendingBalance(string batchNo, int currentRow)
        {
            if (string.IsNullOrWhiteSpace(batchNo) || _pendingBatches == null) return 0;

            var batch = _pendingBatches.FirstOrDefault(b => string.Equals(b.BatchNo?.Trim(), batchNo?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (batch == null) return 0;

            double adjustedQty = batch.Qty;

            // 1. Apply quantity already entered by user in grid prior to current row
            int upToRow = currentRow >= 0 ? currentRow : BatchRows.Count;

            for (int i = 0; i < upToRow && i < BatchRows.Count; i++)
            {
                var row = BatchRows[i];
                // Grid names are matched case-insensitively without trimming, while the pending
                // lookup above trims; a row counts only when its MRP and sale price equal the
                // batch's at the currency decimals.
                if (!string.IsNullOrEmpty(row.BatchNo) && row.BatchNo.Equals(batch.BatchNo, StringComparison.OrdinalIgnoreCase))
                {
                    // Batch must have same MRP and Sales Price
                    if (Math.Round((decimal)batch.ItemMRP, CompSettings.CurDecimal) != Math.Round(row.MRP, CompSettings.CurDecimal))
                        continue;
                    if (Math.Round((decimal)batch.SalesPrice, CompSettings.CurDecimal) != Math.Round(row.SalePrice, CompSettings.CurDecimal))
                        continue;

                    if (!_qtyIn)
                    {
                        // Outward types consume pending batch stock
                        adjustedQty -= (double)row.Pcs;
                    }
                    else
                    {
                        // Inward: stock returns to pending
                        adjustedQty += (double)row.Pcs;
                    }
                }
            }

            // 2. Include quantity from previous references of the same batch
            if (_prevRefArr != null && _prevRefArr.Count > 0)
            {
                var prevBatch = _prevRefArr.FirstOrDefault(p => string.Equals(p.BatchNo?.Trim(), batch.BatchNo?.Trim(), StringComparison.OrdinalIgnoreCase));
                if (prevBatch != null)
                {
                    // Previous references are added back when multiple-location tracking at item
                    // level is off, or when the first matching reference belongs to this location.
                    if (!CompSettings.MCAtItemLevel || prevBatch.MCCode == _mcCode)
                    {
                        adjustedQty += GetTotalQtyFromPrevRefs(batch.BatchNo);
                    }
                }
            }

            return adjustedQty;
        }

        public void CheckExpiredBatchWarning(string batchNo, string expDateStr, Action? onClose = null)
        {
            // Inward vouchers are checked only when they are purchases; setting value 0 turns the
            // check off, and only batches found in the current-mode list are checked.
            if (_qtyIn && _vchType != (int)VchTypes.Purchase) return;

            if (CompSettings.TreatExpiredBatch == 0)
            {
                return;
            }

            var batch = LookupBatchFromPending(batchNo);
            if (batch == null)
            {
                return;
            }

            if (CompSettings.BatchExpDateFormat == (int)ExpDateFormat.NoExpiry) return;
            // Skipped when expiry dates are not kept for the item, and when the expiry text is
            // empty or does not parse.
            if (_batchSpecifyDate != 0 && _batchSpecifyDate != 1)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(expDateStr) || !TryParseBatchDate(expDateStr, CompSettings.BatchExpDateFormat, out DateTime expiryDate))
            {
                return;
            }

            // With a warning window of 0 only expired batches warn; otherwise batches inside the
            // window warn as well. Example: a 30-day window and expiry 10 days after the voucher
            // date shows "(10 days)".
            int noOfDaysCollapsed = CompSettings.ExpiryNoOfDays;
            if (noOfDaysCollapsed == 0)
            {
                if (expiryDate <= _vchDate)
                {
                    PopupService.Instance.ShowWarning("Warning !", $"Batch No. - '{batchNo!.Trim()}' has expired on '{expiryDate:dd-MM-yyyy}'.", onClose);
                    return;
                }
            }
            else
            {
                if (expiryDate <= _vchDate)
                {
                    PopupService.Instance.ShowWarning("Warning !", $"Batch No. - '{batchNo!.Trim()}' has expired on '{expiryDate:dd-MM-yyyy}'.", onClose);
                    return;
                }

                var expiresOn = expiryDate.AddDays(-noOfDaysCollapsed);
                if (expiresOn <= _vchDate)
                {
                    int remDays = (expiryDate - _vchDate).Days;
                    string daysDesc = remDays == 1 ? "day" : "days";
                    PopupService.Instance.ShowWarning("Warning !", $"Batch No. - '{batchNo!.Trim()}' will expire on '{expiryDate:dd-MM-yyyy}' ({remDays} {daysDesc}).", onClose);
                    return;
                }
            }
        }

        private void OnAppend()
        {
            // The explicit refresh rebuilds the displayed list even when the mode was already
            // append; grid rows are not touched by a mode switch.
            DataEntryMode = DATA_ENTRY_MODE_APPEND;
            UpdateModeLabels();
        }

        private void OnManual()
        {
            DataEntryMode = DATA_ENTRY_MODE_MANUAL;
            UpdateModeLabels();
        }

        private void OnAdjustment()
        {
            DataEntryMode = DATA_ENTRY_MODE_ADJUST;
            UpdateModeLabels();
        }

        private void OnCancel()
        {
            // Closes without raising ResultConfirmed, so IsConfirmed stays false.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public void SelectPendingBatch(int index)
        {
            // The index refers to the current-mode list, which is also the order of
            // PendingBatchStrings.
            var currentList = GetBatchesForCurrentMode();
            if (index < 0 || currentList == null || index >= currentList.Count)
                return;

            var selectedBatch = currentList[index];

            int targetRowIndex = -1;
            // The scan stops at the first row that either already names this batch with zero
            // pieces or is blank with zero pieces; when none is found a new row is appended.
            for (int i = 0; i < BatchRows.Count; i++)
            {
                if (!string.IsNullOrEmpty(BatchRows[i].BatchNo) && BatchRows[i].BatchNo.Equals(selectedBatch.BatchNo, StringComparison.OrdinalIgnoreCase) && BatchRows[i].Pcs == 0)
                {
                    targetRowIndex = i;
                    break;
                }
                if (string.IsNullOrEmpty(BatchRows[i].BatchNo) && BatchRows[i].Pcs == 0)
                {
                    targetRowIndex = i;
                    break;
                }
            }

            if (targetRowIndex == -1)
            {
                BatchRows.Add(new BatchRow { SN = BatchRows.Count + 1 });
                targetRowIndex = BatchRows.Count - 1;
            }

            var batchRow = BatchRows[targetRowIndex];
            batchRow.BatchNo = selectedBatch.BatchNo;

            // Same allocation as the pending auto-fill: voucher 20 with 15 already allocated and a
            // batch of 8 gives 5; a zero voucher quantity takes the whole batch only in adjust
            // mode.
            double totalPcsSoFar = (double)TotalPcs;
            double voucherPcs = Math.Abs(_mainQty);
            double batchQty = Math.Abs(selectedBatch.Qty);

            double qtyToAssign = 0;

            if (Math.Abs(_mainQty) > 0.0001)
            {
                if (totalPcsSoFar <= voucherPcs)
                {
                    qtyToAssign = voucherPcs - totalPcsSoFar;
                }
                if (!_qtyIn && qtyToAssign > batchQty)
                {
                    qtyToAssign = batchQty;
                }
            }
            else if (DataEntryMode == DATA_ENTRY_MODE_ADJUST)
            {
                qtyToAssign = batchQty;
            }

            batchRow.Pcs = (decimal)qtyToAssign;
            if (_conFactor > 0 && Math.Abs(qtyToAssign) > 0.0001)
            {
                batchRow.Kgs = CalculateAltQty((decimal)qtyToAssign);
            }
            else
            {
                batchRow.Kgs = 0;
            }

            batchRow.MRP = (decimal)selectedBatch.ItemMRP;
            batchRow.SalePrice = (decimal)selectedBatch.SalesPrice;
            batchRow.MfgDate = formatBatchDate(selectedBatch.MfgDate, CompSettings.BatchMfgDateFormat);
            batchRow.ExpDate = formatBatchDate(selectedBatch.ExpiryDate, CompSettings.BatchExpDateFormat);
            batchRow.BatchNarration = selectedBatch.BatchNarration;

            batchRow.OriginalPendingQty = (decimal)selectedBatch.Qty;
            batchRow.OriginalPendingAltQty = (decimal)selectedBatch.QtyAltUnit;

            bool canEdit = (DataEntryMode == DATA_ENTRY_MODE_ADJUST) ? _qtyIn : !_qtyIn;

            batchRow.CanEditDates = canEdit;
            batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(canEdit);

            // The list selection is cleared after each pick so the same entry can be picked again.
            SelectedPendingBatchIndex = -1;
            CalculateTotals();
            RowAutoFilled?.Invoke(this, targetRowIndex);
        }

        /// <summary>
        /// Case-insensitive match against the current-mode list, without trimming; returns null for
        /// an empty name or no match.
        /// </summary>
        public BatchReference LookupBatchFromPending(string batchNo)
        {
            var currentList = GetBatchesForCurrentMode();
            if (currentList == null || string.IsNullOrEmpty(batchNo))
                return null;

            return currentList.FirstOrDefault(b => b.BatchNo != null && b.BatchNo.Equals(batchNo, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the manual and adjust list whatever the current mode; a missing list comes back
        /// as a new empty one.
        /// </summary>
        public List<BatchReference> GetPendingBatches()
        {
            return _pendingBatches ?? new List<BatchReference>();
        }

        /// <summary>
        /// Append mode reads _addBatches and any other mode reads _pendingBatches; a null list
        /// comes back as a new empty list that is not stored, so additions to it are lost.
        /// </summary>
        public List<BatchReference> GetBatchesForCurrentMode()
        {
            if (DataEntryMode == DATA_ENTRY_MODE_APPEND)
            {
                return _addBatches ?? new List<BatchReference>();
            }
            {
                return _pendingBatches ?? new List<BatchReference>();
            }
        }

        /// <summary>
        /// Starts each batch from its stored quantities, applies grid rows above currentGridRow (or
        /// all rows when it is -1) and adds previous references. Example, outward: 10 pieces and 25
        /// alternate units, a row of 4 and 10, and a previous reference of 3 and 7.5 give 9 and
        /// 22.5.
        /// </summary>
        public List<(BatchReference batch, double adjustedQty, double adjustedAltQty)> GetBatchesWithAdjustedBalances(int currentGridRow = -1, bool includeAll = false)
        {
            bool isAppend = (DataEntryMode == DATA_ENTRY_MODE_APPEND);
            var list = GetBatchesForCurrentMode();
            var result = new List<(BatchReference, double, double)>();

            foreach (var batch in list)
            {
                double adjustedQty = batch.Qty;
                double adjustedAltQty = batch.QtyAltUnit;

                // Apply quantity already entered by user in grid prior to current row
                int upToRow = currentGridRow >= 0 ? currentGridRow : BatchRows.Count;

                for (int i = 0; i < upToRow && i < BatchRows.Count; i++)
                {
                    var row = BatchRows[i];
                    if (!string.IsNullOrEmpty(row.BatchNo) && row.BatchNo.Equals(batch.BatchNo, StringComparison.OrdinalIgnoreCase))
                    {
                        // Outside append mode a row is applied only when its MRP and sale price
                        // match the batch at the currency decimals; append mode applies any row
                        // with the same name.
                        if (!isAppend)
                        {
                            if (Math.Round((decimal)batch.ItemMRP, CompSettings.CurDecimal) == Math.Round(row.MRP, CompSettings.CurDecimal)
                                && Math.Round((decimal)batch.SalesPrice, CompSettings.CurDecimal) == Math.Round(row.SalePrice, CompSettings.CurDecimal))
                            {
                                if (!_qtyIn)
                                {
                                    // Outward — reduces available pending batch qty
                                    adjustedQty -= (double)row.Pcs;
                                    adjustedAltQty -= (double)row.Kgs;
                                }
                                else
                                {
                                    // Inward — return to pending
                                    adjustedQty += (double)row.Pcs;
                                    adjustedAltQty += (double)row.Kgs;
                                }
                            }
                        }
                        else
                        {
                            if (!_qtyIn)
                            {
                                // Outward — reduces available pending batch qty
                                adjustedQty -= (double)row.Pcs;
                                adjustedAltQty -= (double)row.Kgs;
                            }
                            else
                            {
                                adjustedQty += (double)row.Pcs;
                                adjustedAltQty += (double)row.Kgs;
                            }
                        }
                    }
                }

                // Include quantity from previous references of the same batch
                if (_prevRefArr != null && _prevRefArr.Count > 0)
                {
                    var prevBatch = _prevRefArr.FirstOrDefault(p => string.Equals(p.BatchNo?.Trim(), batch.BatchNo?.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (prevBatch != null)
                    {
                        if (!CompSettings.MCAtItemLevel || prevBatch.MCCode == _mcCode)
                        {
                            double prevQty = GetTotalQtyFromPrevRefs(batch.BatchNo);
                            double prevAltQty = GetTotalAltQtyFromPrevRefs(batch.BatchNo);
                            adjustedQty += prevQty;
                            adjustedAltQty += prevAltQty;
                        }
                    }
                }

                // includeAll returns every batch; otherwise outward lists keep only batches with a
                // positive balance, while inward lists keep all of them.
                if (includeAll)
                {
                    result.Add((batch, adjustedQty, adjustedAltQty));
                }
                else if (!_qtyIn)
                {
                    if (adjustedQty > 0.000000001)
                    {
                        result.Add((batch, adjustedQty, adjustedAltQty));
                    }
                }
                else
                {
                    result.Add((batch, adjustedQty, adjustedAltQty));
                }
            }
            return result;
        }

        /// <summary>
        /// Sums matching previous references by trimmed, case-insensitive name, with signs as
        /// stored; for stock journals each one counts as -|qty|, so 3 and -2 give -5.
        /// </summary>
        private double GetTotalQtyFromPrevRefs(string? batchNo)
        {
            if (_prevRefArr == null) return 0;
            double total = 0;
            foreach (var p in _prevRefArr)
            {
                if (string.Equals(p.BatchNo?.Trim(), batchNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (_vchType != (int)VchTypes.StockJournal) total += p.Qty;
                    else total += -Math.Abs(p.Qty);
                }
            }
            return total;
        }

        /// <summary>
        /// Same rule as GetTotalQtyFromPrevRefs, applied to alternate quantities.
        /// </summary>
        private double GetTotalAltQtyFromPrevRefs(string? batchNo)
        {
            if (_prevRefArr == null) return 0;
            double total = 0;
            foreach (var p in _prevRefArr)
            {
                if (string.Equals(p.BatchNo?.Trim(), batchNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    if (_vchType != (int)VchTypes.StockJournal) total += p.QtyAltUnit;
                    else total += -Math.Abs(p.QtyAltUnit);
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the position in the current-mode list, which matches the position of the same
        /// batch in PendingBatchStrings, or -1 when not found.
        /// </summary>
        public int GetPendingBatchIndex(string batchNo)
        {
            var currentList = GetBatchesForCurrentMode();
            if (currentList == null || string.IsNullOrEmpty(batchNo))
                return -1;

            for (int i = 0; i < currentList.Count; i++)
            {
                if (currentList[i].BatchNo != null && currentList[i].BatchNo.Equals(batchNo, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Acts only for rows that came from a pending batch with a positive original quantity. The
        /// batch is rebuilt from that original quantity plus the row's current prices and
        /// narration, and is appended both to the current-mode list and to the display strings so
        /// their indices stay aligned.
        /// </summary>
        private void RestoreBatchToPending(BatchRow batchRow)
        {
            if (string.IsNullOrEmpty(batchRow.BatchNo) || batchRow.OriginalPendingQty <= 0)
                return;

            var restoredBatch = new BatchReference
            {
                BatchNo = batchRow.BatchNo,
                Qty = (double)batchRow.OriginalPendingQty,
                QtyAltUnit = (double)batchRow.OriginalPendingAltQty,
                ItemMRP = (double)batchRow.MRP,
                SalesPrice = (double)batchRow.SalePrice,
                BatchNarration = batchRow.BatchNarration
            };

            // DateTime.TryParse reads the row text with the current culture; text it cannot read
            // leaves that date at its default.
            if (DateTime.TryParse(batchRow.MfgDate, out DateTime mfgDate))
                restoredBatch.MfgDate = mfgDate;
            if (DateTime.TryParse(batchRow.ExpDate, out DateTime expDate))
                restoredBatch.ExpiryDate = expDate;

            if (DataEntryMode == DATA_ENTRY_MODE_APPEND)
            {
                if (_addBatches == null)
                    _addBatches = new List<BatchReference>();
                _addBatches.Add(restoredBatch);
            }
            else
            {
                if (_pendingBatches == null)
                    _pendingBatches = new List<BatchReference>();
                _pendingBatches.Add(restoredBatch);
            }

            string display = GetBatchDisplayString(restoredBatch);
            PendingBatchStrings.Add(display);

            // Clearing the originals keeps the same row from restoring the batch a second time,
            // and the row's dates and MRP become editable again.
            batchRow.OriginalPendingQty = 0;
            batchRow.OriginalPendingAltQty = 0;
            batchRow.CanEditDates = true;
            batchRow.CanEditMRP = CanEditMRPBasedOnPermissions(true);
        }

        private void BackCommandExecute(object obj)
        {
            // Behaves like Cancel: closes with no result and IsConfirmed left false.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
