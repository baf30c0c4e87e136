/*
 * Backs a WPF screen where stock for one item is split across several parameter rows, each with
 * optional BCN, price, quantity and amount columns. Raw input DTOs, voucher-context flags and
 * BCN-generation flags are kept in private fields. Bindable properties with change notification
 * present that state to the view. Grid edits are sent out through Action events that the view
 * handles. updateButtonVisibility works out which mode buttons to show from voucher type, input
 * mode and BCN flags, then calls SetFormsControl to refresh the header labels.
 * CalculateTotalMargins sizes the grid columns from the parameter count and company settings. The
 * context fields must be set before either method runs, because both read them directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class MultiStockParamInputViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // Raw DTO storage
        private List<ParamStockDetails>? _existingParamStockArr;
        /// <summary>
        /// A nested list of parameter rows, one inner list per group. Unlike _tmpItemMastArr below
        /// it is nullable, so code that reads it has to handle the unset case.
        /// </summary>
        private List<List<ParamStockDetails>>? _otherItemsParamStockArr;
        private List<List<ParamStockDetails>> _tmpItemMastArr;
        private OPMCStockDetail? _mcStock;
        private MultiParamStockInput? _paramStockInput;
        private double _mainQty;
        private double _altQty;
        /// <summary>
        /// Voucher type code. updateButtonVisibility and SetFormsControl compare it with
        /// VoucherConstants values and with a literal 1 to decide which buttons and labels are
        /// shown.
        /// </summary>
        private short _vchType;
        private long _mcCode;

        private bool _enableBCN;
        private List<StockParamDetail>? _stockParamCol;

        // Param values popup
        private bool _isStockParamValuesPopupOpen;
        private Page? _currentStockParamValuesPage;

        // BCN generation
        private bool _ifJobWorkOpening;
        private bool _ifConsumedGoods;
        private bool _qtyIn;
        private bool _loadingDb;
        private bool _entryDone;
        private bool _processing;
        /// <summary>
        /// Master switch for BCN generation on parameter rows. It gates the BCN image button, the
        /// manual-mode and regenerate buttons, and, in quantity-in mode, whether the dropdown
        /// button appears.
        /// </summary>
        private bool _enableParamBCNGeneration;
        private bool _showAIB;
        /// <summary>
        /// Also feeds DropdownModeButtonText, so the button reads "Disable Dropdown" while this is
        /// true, even if DropdownMode is false.
        /// </summary>
        private bool _dropdownModeQtyIn;
        /// <summary>
        /// SetFormsControl maps this flag directly to RefreshButtonVisibility.
        /// </summary>
        private bool _refreshBtn;
        /// <summary>
        /// When true, updateButtonVisibility hides the dropdown button whatever the other flags
        /// are.
        /// </summary>
        private bool _pickFromBarCode;
        private bool _bcnUtilityConfigExists;
        private bool _paramUtilityConfigExists;
        private int _inputMode;
        private long _tmpItemCode;
        private string _tmpJobID;
        private long _tmpVchCode;
        private long _tmpPartyCode;
        private short _tranType;
        private DateTime _vchDate;
        private bool _allocateUniqueBCN;
        private bool _amtBeingChanged;
        private ItemDetail? _itemData;

        /// <summary>
        /// Raised through onPropertyChanged. A view bound to this model sees a change only when a
        /// name matching the property is raised.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Carries the MultiParamStockResult to whoever opened the screen. It sits beside
        /// IsConfirmed, which only this class can set.
        /// </summary>
        public event EventHandler<MultiParamStockResult>? ResultConfirmed;
        public event EventHandler? RequestClose;
        public event EventHandler? AfterSetData;
        public event EventHandler? BeforeSave;
        /// <summary>
        /// These grid-update requests are raised as events so that a subscriber, not the view
        /// model, changes the grid cells. If no handler is attached, a null-conditional raise does
        /// nothing.
        /// </summary>
        public event Action<int>? OnUpdateRowInGridRequested;
        public event Action<int, int, string, string, string>? OnUpdateDiscountGridRequested;
        public event Action<int, int, string, string, string>? OnUpdateMarkupGridRequested;
        public event Action<int>? OnInitGridRowRequested;
        public event Action<int, int>? OnSetGridFocusRequested;
        public event Action<int, int, string>? OnSetGridTextRequested;
        public event Action<int, int>? OnUpdateBCNInGridRequested;

        /// <summary>
        /// CallerMemberName fills name with the calling property's name when it is called with no
        /// argument, as the total and width setters do. Setters that pass a literal string must
        /// keep that string equal to the property name, or bound controls will not refresh.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Public and settable with a default of false, so the opener decides whether the screen
        /// runs as a popup.
        /// </summary>
        public bool IsPopupMode { get; set; } = false;
        /// <summary>
        /// Private setter: outside code can read whether the user confirmed but cannot mark it
        /// confirmed.
        /// </summary>
        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// Returns the stored list itself, so callers read and change the same instance the view
        /// model holds. It is null until it is assigned.
        /// </summary>
        public List<StockParamDetail>? StockParamCol => _stockParamCol;

        /// <summary>Current item group code; used by the Param Values popup to filter values.</summary>
        public long ItemGroupCode => _paramStockInput?.tmpItemGrpCode ?? 0;

        /// <summary>Item group name shown in the Param Values popup header.</summary>
        public string ItemGroupName => _paramStockInput?.ItemGroupName ?? string.Empty;

        /// <summary>True while the Param Values popup should be open.</summary>
        public bool IsStockParamValuesPopupOpen
        {
            get => _isStockParamValuesPopupOpen;
            // Raises PropertyChanged on every assignment, even when the value is unchanged, so a
            // bound popup gets a notification each time it is set.
            set { _isStockParamValuesPopupOpen = value; onPropertyChanged(); }
        }

        /// <summary>Page handed to the Param Values popup window's ContentFrame.</summary>
        public Page? CurrentStockParamValuesPage
        {
            get => _currentStockParamValuesPage;
            // Assigning a new Page notifies the popup's frame binding. Assigning null clears it.
            set { _currentStockParamValuesPage = value; onPropertyChanged(); }
        }

        // Pending param rows
        private List<ParamStockDetails> _masterPendingParamStock;
        /// <summary>
        /// Nullable, unlike _masterPendingParamStock above. PendingParamStock exposes this field
        /// directly, so readers must expect null.
        /// </summary>
        private List<ParamStockDetails>? _pendingParamStock;

        public List<ParamStockDetails>? PendingParamStock => _pendingParamStock;

        /// <summary>
        /// A plain accessor. Nothing here checks the index against PendingParamStock, and no change
        /// notification is raised.
        /// </summary>
        public int GetSelectedPendingParamIndex()
        {
            return _selectedPendingParamIndex;
        }

        /// <summary>
        /// Stores the index as given, with no range check. Negative or out-of-range values reach
        /// any code that indexes the pending list with it.
        /// </summary>
        public void SetSelectedPendingParamIndex(int index)
        {
            _selectedPendingParamIndex = index;
        }

        // Tracks which dropdown field values have been changed (bool is only used as a marker).
        private Dictionary<string, bool>? _fontChangedInControlsCol;
        /// <summary>
        /// Parameter configuration flags. They are exposed read-only through ParamConfigOpen and
        /// ParamConfigRestricted, which raise no notification when they change.
        /// </summary>
        private bool _paramConfigOpen;
        private bool _paramConfigRestricted;
        /// <summary>
        /// Lookup tables keyed by string. Their contents are filled by other members of this
        /// partial class.
        /// </summary>
        private Dictionary<string, int>? _captionTypeCol;
        private Dictionary<string, object>? _defaultInfoCol;
        /// <summary>
        /// Input box kind for each parameter column and for the BCN column. BoxType1 to BoxType5
        /// expose the first five read-only.
        /// </summary>
        private int _boxType1, _boxType2, _boxType3, _boxType4, _boxType5, _boxTypeBCN;
        /// <summary>
        /// Sign rules for quantity, alternate quantity and amount entry, exposed through the
        /// matching AllowNegative properties.
        /// </summary>
        private bool _qtyAllowNegative;
        private bool _altQtyAllowNegative;
        private bool _amountAllowNegative;
        private int _discBoxType;
        private int _markupBoxType;

        /// <summary>
        /// These expression-bodied properties raise no PropertyChanged of their own. A bound
        /// control picks up a new value only when a notification with the property's name is raised
        /// elsewhere.
        /// </summary>
        public bool ParamConfigOpen            => _paramConfigOpen;
        public bool ParamConfigRestricted      => _paramConfigRestricted;
        public List<string> Param1Values       => _param1Values;
        public List<string> Param2Values       => _param2Values;
        public List<string> Param3Values       => _param3Values;
        public List<string> Param4Values       => _param4Values;
        public List<string> Param5Values       => _param5Values;
        public int BoxType1                    => _boxType1;
        public int BoxType2                    => _boxType2;
        public int BoxType3                    => _boxType3;
        public int BoxType4                    => _boxType4;
        public int BoxType5                    => _boxType5;
        public bool QtyAllowNegative           => _qtyAllowNegative;
        public bool AltQtyAllowNegative        => _altQtyAllowNegative;
        public bool AmountAllowNegative        => _amountAllowNegative;
        public int DiscBoxType                 => _discBoxType;
        public int MarkupBoxType               => _markupBoxType;
        public bool BCNPurcCanBeChanged        => _bcnPurcCanBeChanged;
        public string BCNPurcCantChangeMsg     => _bcnPurcCantChangeMsg;
        public bool BCNSaleTabStop             => _bcnSaleTabStop;
        public bool BCNPurcTabStop             => _bcnPurcTabStop;

        /// <summary>
        /// Starts as false, so the BCN purchase column is read-only by default and
        /// BCNPurcCantChangeMsg supplies the text explaining why.
        /// </summary>
        private bool _bcnPurcCanBeChanged = false;
        private string _bcnPurcCantChangeMsg = "BCN Purchase column based on the BCN Generation Basis selected.";
        /// <summary>
        /// Default tab behaviour: the BCN sale column is skipped by Tab and the BCN purchase column
        /// is a tab stop.
        /// </summary>
        private bool _bcnSaleTabStop = false;
        private bool _bcnPurcTabStop = true;
        
        // BCN Image and Label visibility
        private bool _bcnImageVisible = false;
        private bool _bcnLabelVisible = false;
        /// <summary>
        /// Setter raises with an explicit name, so renaming the property also means changing this
        /// string.
        /// </summary>
        public bool BCNImageVisible 
        { 
            get => _bcnImageVisible; 
            set { _bcnImageVisible = value; onPropertyChanged("BCNImageVisible"); } 
        }
        public bool BCNLabelVisible 
        { 
            get => _bcnLabelVisible; 
            set { _bcnLabelVisible = value; onPropertyChanged("BCNLabelVisible"); } 
        }

        /// <summary>
        /// Enable flags for each parameter column. Each setter raises with a literal name that
        /// matches the property.
        /// </summary>
        public bool Param1Enabled { get => _param1Enabled; set { _param1Enabled = value; onPropertyChanged("Param1Enabled"); } }
        public bool Param2Enabled { get => _param2Enabled; set { _param2Enabled = value; onPropertyChanged("Param2Enabled"); } }
        public bool Param3Enabled { get => _param3Enabled; set { _param3Enabled = value; onPropertyChanged("Param3Enabled"); } }
        public bool Param4Enabled { get => _param4Enabled; set { _param4Enabled = value; onPropertyChanged("Param4Enabled"); } }
        public bool Param5Enabled { get => _param5Enabled; set { _param5Enabled = value; onPropertyChanged("Param5Enabled"); } }

        private bool _manualMode;
        private bool _dropdownMode;
        /// <summary>
        /// Both buttons and both labels start Visible until updateButtonVisibility or
        /// SetFormsControl collapses them.
        /// </summary>
        private Visibility _manualModeButtonVisibility = Visibility.Visible;
        private Visibility _curStockLabelVisibility = Visibility.Visible;
        private Visibility _totalAmtLabelVisibility = Visibility.Visible;

        /// <summary>
        /// Setting this raises ManualModeButtonText too, because that text is derived from it. It
        /// then reruns updateButtonVisibility, because the manual-mode branch picks different
        /// button visibilities.
        /// </summary>
        public bool ManualMode
        {
            get => _manualMode;
            set
            {
                _manualMode = value;
                onPropertyChanged("ManualMode");
                onPropertyChanged("ManualModeButtonText");
                updateButtonVisibility();
            }
        }

        /// <summary>
        /// Unlike ManualMode, this setter does not rerun updateButtonVisibility. It only refreshes
        /// the flag and the derived button text.
        /// </summary>
        public bool DropdownMode
        {
            get => _dropdownMode;
            set
            {
                _dropdownMode = value;
                onPropertyChanged("DropdownMode");
                onPropertyChanged("DropdownModeButtonText");
            }
        }

        /// <summary>
        /// Derived text. true gives "Disable Manual Mode" and false gives "Enable Manual Mode".
        /// </summary>
        public string ManualModeButtonText => ManualMode ? "Disable Manual Mode" : "Enable Manual Mode";

        /// <summary>
        /// Either dropdown flag switches the text. With DropdownMode false and _dropdownModeQtyIn
        /// true it still reads "Disable Dropdown".
        /// </summary>
        public string DropdownModeButtonText => (_dropdownMode || _dropdownModeQtyIn) ? "Disable Dropdown" : "Enable Dropdown";

        public bool DropdownModeQtyIn => _dropdownModeQtyIn;

        /// <summary>
        /// Written by updateButtonVisibility. Each of these visibility setters raises
        /// PropertyChanged on every assignment.
        /// </summary>
        public Visibility DropdownButtonVisibility
        {
            get => _dropdownButtonVisibility;
            set { _dropdownButtonVisibility = value; onPropertyChanged("DropdownButtonVisibility"); }
        }

        public Visibility ManualModeButtonVisibility
        {
            get => _manualModeButtonVisibility;
            set { _manualModeButtonVisibility = value; onPropertyChanged("ManualModeButtonVisibility"); }
        }

        public Visibility RegenerateBCNButtonVisibility
        {
            get => _regenerateBCNButtonVisibility;
            set { _regenerateBCNButtonVisibility = value; onPropertyChanged("RegenerateBCNButtonVisibility"); }
        }

        public Visibility BCNImageButtonVisibility
        {
            get => _bcnImageButtonVisibility;
            set { _bcnImageButtonVisibility = value; onPropertyChanged("BCNImageButtonVisibility"); }
        }

        /// <summary>
        /// Image path and label text for the BCN image area. Their visibility is controlled
        /// separately by BCNImageVisible and BCNLabelVisible.
        /// </summary>
        public string BCNImagePath
        {
            get => _bcnImagePath;
            set { _bcnImagePath = value; onPropertyChanged("BCNImagePath"); }
        }

        public string BCNLabelText
        {
            get => _bcnLabelText;
            set { _bcnLabelText = value; onPropertyChanged("BCNLabelText"); }
        }

        public Visibility CurStockLabelVisibility
        {
            get => _curStockLabelVisibility;
            set { _curStockLabelVisibility = value; onPropertyChanged("CurStockLabelVisibility"); }
        }

        public Visibility TotalAmtLabelVisibility
        {
            get => _totalAmtLabelVisibility;
            set { _totalAmtLabelVisibility = value; onPropertyChanged("TotalAmtLabelVisibility"); }
        }

        public Visibility RefreshButtonVisibility
        {
            get => _refreshButtonVisibility;
            set { _refreshButtonVisibility = value; onPropertyChanged("RefreshButtonVisibility"); }
        }
        
        // BCN-related properties
        private static long _autoBCNCounter;
        private string _bcnImagePath;
        private string _bcnLabelText;
        private BCNAutoGenConfig? _bcnAutoGenConfig;

        // ====================================================================
        // COLUMN INDEX CONSTANTS
        // ====================================================================
        public const int CONTROL_SR_NO = 0;
        public const int CONTROL_BCN_SALE = 1;
        public const int CONTROL_PARAM1 = 2;
        public const int CONTROL_PARAM2 = 3;
        public const int CONTROL_PARAM3 = 4;
        public const int CONTROL_PARAM4 = 5;
        public const int CONTROL_PARAM5 = 6;
        public const int CONTROL_MRP = 7;
        public const int CONTROL_SALE_PRICE = 8;
        public const int CONTROL_MAIN_QTY = 9;
        public const int CONTROL_ALT_QTY = 10;
        public const int CONTROL_LIST_PRICE = 11;
        public const int CONTROL_DISC = 12;
        public const int CONTROL_MARKUP = 13;
        public const int CONTROL_PRICE = 14;
        public const int CONTROL_AMOUNT = 15;
        public const int CONTROL_BCN_PURC = 16;

        // Header display properties
        private string _itemName;
        private string _itemAlias;
        private string _warehouseName;
        /// <summary>
        /// Held as decimal for display, separate from the double _mainQty and _altQty kept with the
        /// raw input.
        /// </summary>
        private decimal _qty;
        private decimal _altQtyHeader;
        private string _voucherType;
        
        // Formatted text properties
        private string _itemWarehouseText;
        private string _qtyText;
        private string _currentStockText;
        private string _totalQtyText;
        private string _totalAltQtyText;
        private string _totalAmountText;

        // Totals
        private decimal _totalQty;
        private decimal _totalAltQty;
        private decimal _totalAmount;
        private decimal _totalListAmount;
        private decimal _mainPrice;
        private decimal _altPrice;
        private decimal _salesPrice;
        private decimal _itemMRP;

        // Total visibility
        private Visibility _totalQtyVis;
        private Visibility _totalLabelVis;

        /// <summary>
        /// Earlier totals held as double, apart from the decimal totals shown in the footer.
        /// </summary>
        private double _oldTotalQty;
        private double _oldTotalAltQty;
        private double _oldTotAmt;
        /// <summary>
        /// Discount and markup structures. Both are nullable until they are loaded.
        /// </summary>
        private DSMastDTO? _discountStructure;
        private DSMastDTO? _markupStructure;

        /// <summary>
        /// Recomputes the dropdown, manual-mode, regenerate and BCN image button visibilities from
        /// the voucher and BCN fields, then refreshes the labels. Call it after any of those fields
        /// change. The ManualMode setter already calls it.
        /// </summary>
        private void updateButtonVisibility()
        {
            // The image button needs both the company-level MaintainBCNImage setting and BCN
            // generation for this input to be on.
            BCNImageButtonVisibility = CompSettings.MaintainBCNImage && _enableParamBCNGeneration 
                ? Visibility.Visible : Visibility.Collapsed;

            // Dropdown button: visible when NOT picking from barcode, NOT opening balance (vchType!=1), NOT creating new JW.
            if (!_pickFromBarCode && _vchType != VoucherConstants.OP_BAL && !_ifJobWorkOpening)
            {
                // When inputMode is QtyIn: show only if BCN generation is off OR if ifConsumedGoods.
                if (!IsQtyIn())
                {
                    // Quantity-out path (IsQtyIn false): the dropdown is always offered here.
                    DropdownButtonVisibility = Visibility.Visible;
                }
                else if (!_enableParamBCNGeneration || _ifConsumedGoods)
                {
                    // Quantity in: the dropdown is offered when BCN generation is off or the goods
                    // are consumed goods, because then no BCNs are generated for these rows.
                    DropdownButtonVisibility = Visibility.Visible;
                }
                else
                {
                    // Example: quantity in, BCN generation on, not consumed goods. Both earlier
                    // tests fail, so the dropdown is hidden.
                    DropdownButtonVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                // Reached when picking from barcode, when the voucher is opening balance, or for
                // job-work opening.
                DropdownButtonVisibility = Visibility.Collapsed;
            }

            // ENABLE MANUAL MODE / REGENERATE BUTTON visibility
            // These buttons should only be visible when:
            // 1. enableParamBCNGeneration is true AND
            // 2. NOT discount or markup voucher AND
            // 3. NOT ifJobWorkOpening AND
            // 4. NOT ifConsumedGoods
            bool isDiscVchType = (_vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION);
            // Purchase orders are treated as markup vouchers. Both this flag and isDiscVchType
            // exclude the manual and regenerate buttons.
            bool isMarkupVchType = (_vchType == VoucherConstants.PURCHASE_ORDER);

            // All five conditions must hold for the manual and regenerate buttons to be
            // considered. Otherwise the else branch hides both.
            if (_enableParamBCNGeneration && 
                !isDiscVchType && 
                !isMarkupVchType && 
                !_ifConsumedGoods &&
                !_ifJobWorkOpening) 
            {
                // Manual mode already on: the company BCNGenerationMode decides, and only mode 0
                // shows the buttons so the user can switch back or regenerate.
                if (ManualMode)
                {
                    // Manual Mode on — both buttons shown only for generation mode 0
                    if (Controller.Constants.CompSettings.BCNGenerationMode == 0)
                    {
                        ManualModeButtonVisibility = Visibility.Visible;
                        RegenerateBCNButtonVisibility = Visibility.Visible;
                    }
                    else
                    {
                        ManualModeButtonVisibility = Visibility.Collapsed;
                        RegenerateBCNButtonVisibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Manual mode off: what shows next depends on whether the input is quantity in
                    // or out.
                    if (!IsQtyIn())
                    {
                        // Quantity out — hide both buttons
                        ManualModeButtonVisibility = Visibility.Collapsed;
                        RegenerateBCNButtonVisibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Quantity in with manual mode off shows both buttons, then the generation
                        // basis may hide Regenerate.
                        ManualModeButtonVisibility = Visibility.Visible;
                        RegenerateBCNButtonVisibility = Visibility.Visible;
                        // The basis name from company settings is turned into a code by CommonFnc.
                        // Example: a basis mapping to 1 keeps the manual-mode button visible and
                        // collapses Regenerate.
                        if (CommonFnc.bcnGenerationBasisName2Code(Controller.Constants.CompSettings.BCNGenerationBasis) == 1)
                        {
                            // Basis code 1 → ManualModeButton only, Regenerate hidden
                            RegenerateBCNButtonVisibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            else
            {
                // NOT enableParamBCNGeneration OR is discount/markup voucher OR ifJobWorkOpening OR isConsumedGoods: hide.
                ManualModeButtonVisibility = Visibility.Collapsed;
                RegenerateBCNButtonVisibility = Visibility.Collapsed;
            }

            // Regenerate is hidden when existing param stock is present
            if (_existingParamStockArr != null && _existingParamStockArr.Count > 0)
            {
                // Applied after every branch above, so existing parameter stock always hides
                // Regenerate, whatever the earlier outcome.
                RegenerateBCNButtonVisibility = Visibility.Collapsed;
            }

            // Labels are refreshed on every call, so a change in mode or flags updates buttons and
            // labels together.
            SetFormsControl();
        }

        /// <summary>
        /// Both labels are first reset to Visible and each later rule can only collapse them. The
        /// rules therefore combine as an OR, and their order does not matter.
        /// </summary>
        private void SetFormsControl()
        {
            bool isDiscVchType = (_vchType == VoucherConstants.SALE_ORDER || _vchType == VoucherConstants.SALE_QUOTATION);
            bool isMarkupVchType = (_vchType == VoucherConstants.PURCHASE_ORDER);

            CurStockLabelVisibility = Visibility.Visible;
            TotalAmtLabelVisibility = Visibility.Visible;

            // Order, quotation and job-work opening inputs do not show current stock.
            if (isDiscVchType || isMarkupVchType || _ifJobWorkOpening)
            {
                CurStockLabelVisibility = Visibility.Collapsed;
            }

            if (_vchType == 1) // Sales Return
            {
                CurStockLabelVisibility = Visibility.Collapsed;
                TotalAmtLabelVisibility = Visibility.Collapsed;
            }

            // Example: _vchType 1 together with consumed goods collapses both labels. The
            // consumed-goods rule alone would collapse only the amount label.
            if (_ifConsumedGoods)
            {
                TotalAmtLabelVisibility = Visibility.Collapsed;
            }

            // With neither amount nor sales price kept per parameter row there is no amount to
            // total, so the amount label is hidden.
            if (!CompSettings.MaintainAmtWithParam && !CompSettings.MaintainSalesPricewithParam)
            {
                TotalAmtLabelVisibility = Visibility.Collapsed;
            }

            // Unlike the labels, this is set from the flag on every call, not reset and then
            // collapsed.
            RefreshButtonVisibility = _refreshBtn ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Menu items for the top bar. The settable auto-property stays null until it is assigned.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #region Header Display Properties

        /// <summary>Item name displayed in header</summary>
        public string ItemName
        {
            get => _itemName;
            // Calls updateItemWarehouseText after notifying, so ItemWarehouseText follows name
            // changes. WarehouseName does the same.
            set { _itemName = value; onPropertyChanged("ItemName"); updateItemWarehouseText(); }
        }

        /// <summary>Item alias</summary>
        public string ItemAlias
        {
            get => _itemAlias;
            set { _itemAlias = value; onPropertyChanged("ItemAlias"); }
        }

        /// <summary>Warehouse name displayed in header</summary>
        public string WarehouseName
        {
            get => _warehouseName;
            set { _warehouseName = value; onPropertyChanged("WarehouseName"); updateItemWarehouseText(); }
        }

        /// <summary>Main Quantity displayed in header</summary>
        public decimal Qty
        {
            get => _qty;
            // Any change to quantity, alternate quantity or either unit name rebuilds QtyText
            // through updateQtyText.
            set { _qty = value; onPropertyChanged("Qty"); updateQtyText(); }
        }

        /// <summary>Alternative Quantity displayed in header</summary>
        public decimal AltQtyHeader
        {
            get => _altQtyHeader;
            set { _altQtyHeader = value; onPropertyChanged("AltQtyHeader"); updateQtyText(); }
        }

        /// <summary>Main Unit name formatted suffix for Qty</summary>
        public string MainUnitName
        {
            get => _mainUnitName;
            set { _mainUnitName = value; onPropertyChanged("MainUnitName"); updateQtyText(); }
        }

        /// <summary>Alt Unit name formatted suffix for AltQty</summary>
        public string AltUnitName
        {
            get => _altUnitName;
            set { _altUnitName = value; onPropertyChanged("AltUnitName"); updateQtyText(); }
        }

        /// <summary>Voucher type caption</summary>
        public string VoucherType
        {
            get => _voucherType;
            set { _voucherType = value; onPropertyChanged("VoucherType"); }
        }

        // --- Formatted display text properties ---

        /// <summary>Formatted item/warehouse name combined string</summary>
        public string ItemWarehouseText
        {
            // The combined text is normally set by updateItemWarehouseText when the name or
            // warehouse changes. It can also be assigned directly.
            get => _itemWarehouseText;
            set { _itemWarehouseText = value; onPropertyChanged("ItemWarehouseText"); }
        }

        /// <summary>Formatted Qty with units string — updated when Qty/AltQty change</summary>
        public string QtyText
        {
            get => _qtyText;
            set { _qtyText = value; onPropertyChanged("QtyText"); }
        }

        /// <summary>Current Stock formatted label text</summary>
        public string CurrentStockText
        {
            get => _currentStockText;
            set { _currentStockText = value; onPropertyChanged("CurrentStockText"); }
        }

        /// <summary>Total Qty formatted text</summary>
        public string TotalQtyText
        {
            get => _totalQtyText;
            set { _totalQtyText = value; onPropertyChanged("TotalQtyText"); }
        }

        /// <summary>Total AltQty formatted text</summary>
        public string TotalAltQtyText
        {
            get => _totalAltQtyText;
            set { _totalAltQtyText = value; onPropertyChanged("TotalAltQtyText"); }
        }

        /// <summary>Total Amount label text</summary>
        public string TotalAmountText
        {
            get => _totalAmountText;
            set { _totalAmountText = value; onPropertyChanged("TotalAmountText"); }
        }

        #endregion
        #region Column Visibility Properties

        /// <summary>
        /// Visibility flags for each grid column, in the same order as the column constants except
        /// the serial number.
        /// </summary>
        public bool ColVisibleBCNSale { get => _colVisibleBCNSale; set { _colVisibleBCNSale = value; onPropertyChanged("ColVisibleBCNSale"); } }
        public bool ColVisibleParam1 { get => _colVisibleParam1; set { _colVisibleParam1 = value; onPropertyChanged("ColVisibleParam1"); } }
        public bool ColVisibleParam2 { get => _colVisibleParam2; set { _colVisibleParam2 = value; onPropertyChanged("ColVisibleParam2"); } }
        public bool ColVisibleParam3 { get => _colVisibleParam3; set { _colVisibleParam3 = value; onPropertyChanged("ColVisibleParam3"); } }
        public bool ColVisibleParam4 { get => _colVisibleParam4; set { _colVisibleParam4 = value; onPropertyChanged("ColVisibleParam4"); } }
        public bool ColVisibleParam5 { get => _colVisibleParam5; set { _colVisibleParam5 = value; onPropertyChanged("ColVisibleParam5"); } }
        public bool ColVisibleMRP { get => _colVisibleMRP; set { _colVisibleMRP = value; onPropertyChanged("ColVisibleMRP"); } }
        public bool ColVisibleSalePrice { get => _colVisibleSalePrice; set { _colVisibleSalePrice = value; onPropertyChanged("ColVisibleSalePrice"); } }
        public bool ColVisibleMainQty { get => _colVisibleMainQty; set { _colVisibleMainQty = value; onPropertyChanged("ColVisibleMainQty"); } }
        public bool ColVisibleAltQty { get => _colVisibleAltQty; set { _colVisibleAltQty = value; onPropertyChanged("ColVisibleAltQty"); } }
        public bool ColVisibleListPrice { get => _colVisibleListPrice; set { _colVisibleListPrice = value; onPropertyChanged("ColVisibleListPrice"); } }
        public bool ColVisibleDisc { get => _colVisibleDisc; set { _colVisibleDisc = value; onPropertyChanged("ColVisibleDisc"); } }
        public bool ColVisibleMarkup { get => _colVisibleMarkup; set { _colVisibleMarkup = value; onPropertyChanged("ColVisibleMarkup"); } }
        public bool ColVisiblePrice { get => _colVisiblePrice; set { _colVisiblePrice = value; onPropertyChanged("ColVisiblePrice"); } }
        public bool ColVisibleAmount { get => _colVisibleAmount; set { _colVisibleAmount = value; onPropertyChanged("ColVisibleAmount"); } }
        public bool ColVisibleBCNPurc { get => _colVisibleBCNPurc; set { _colVisibleBCNPurc = value; onPropertyChanged("ColVisibleBCNPurc"); } }

        #endregion
        #region Totals and Column Widths

        /// <summary>
        /// Setting the total also rewrites TotalQtyText using the company quantity decimals.
        /// Example: with QtyDecimal 2, a value of 12.5 gives the format "F2" and the text "12.50".
        /// </summary>
        public decimal TotalQty
        {
            get => _totalQty;
            set
            {
                _totalQty = value;
                onPropertyChanged();
                TotalQtyText = value.ToString("F" + CompSettings.QtyDecimal);
            }
        }

        /// <summary>
        /// The alternate total is formatted with the same QtyDecimal as the main quantity, not a
        /// separate setting.
        /// </summary>
        public decimal TotalAltQty
        {
            get => _totalAltQty;
            set
            {
                _totalAltQty = value;
                onPropertyChanged();
                TotalAltQtyText = value.ToString("F" + CompSettings.QtyDecimal);
            }
        }

        /// <summary>
        /// Formatted with CurDecimal. Example: with CurDecimal 2, 100 becomes "100.00".
        /// </summary>
        public decimal TotalAmount
        {
            get => _totalAmount;
            set
            {
                _totalAmount = value;
                onPropertyChanged();
                TotalAmountText = value.ToString("F" + CompSettings.CurDecimal);
            }
        }

        /// <summary>
        /// Kept without a formatted text companion, unlike the other totals.
        /// </summary>
        public decimal TotalListAmount
        {
            get => _totalListAmount;
            set { _totalListAmount = value; onPropertyChanged(); }
        }
        
        /// <summary>
        /// A width of zero is how CalculateTotalMargins hides a column. Visible columns get fixed
        /// pixel widths.
        /// </summary>
        public System.Windows.GridLength ColWidthBCN { get => _colWidthBCN; set { _colWidthBCN = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthParam1 { get => _colWidthParam1; set { _colWidthParam1 = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthParam2 { get => _colWidthParam2; set { _colWidthParam2 = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthParam3 { get => _colWidthParam3; set { _colWidthParam3 = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthParam4 { get => _colWidthParam4; set { _colWidthParam4 = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthParam5 { get => _colWidthParam5; set { _colWidthParam5 = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthMRP { get => _colWidthMRP; set { _colWidthMRP = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthSalesPrice { get => _colWidthSalesPrice; set { _colWidthSalesPrice = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthQty { get => _colWidthQty; set { _colWidthQty = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthAltQty { get => _colWidthAltQty; set { _colWidthAltQty = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthListPrice { get => _colWidthListPrice; set { _colWidthListPrice = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthDisc { get => _colWidthDisc; set { _colWidthDisc = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthPrice { get => _colWidthPrice; set { _colWidthPrice = value; onPropertyChanged(); } }
        public System.Windows.GridLength ColWidthAmount { get => _colWidthAmount; set { _colWidthAmount = value; onPropertyChanged(); } }

        // Total visibility and labels
        public Visibility TotalQtyVis { get => _totalQtyVis; set { _totalQtyVis = value; onPropertyChanged(); } }
        /// <summary>
        /// Footer visibility for each total, set by CalculateTotalMargins together with the column
        /// widths.
        /// </summary>
        public Visibility TotalAltQtyVis { get => _totalAltQtyVis; set { _totalAltQtyVis = value; onPropertyChanged(); } }
        public Visibility TotalAmountVis { get => _totalAmountVis; set { _totalAmountVis = value; onPropertyChanged(); } }
        public Visibility TotalLabelVis { get => _totalLabelVis; set { _totalLabelVis = value; onPropertyChanged(); } }

        #endregion
        #region Header Caption Properties

        /// <summary>
        /// Caption text for the price and amount headers. Each setter raises with its own literal
        /// name.
        /// </summary>
        public string ColHeaderMRP { get => _colHeaderMRP; set { _colHeaderMRP = value; onPropertyChanged("ColHeaderMRP"); } }
        public string ColHeaderSalePrice { get => _colHeaderSalePrice; set { _colHeaderSalePrice = value; onPropertyChanged("ColHeaderSalePrice"); } }
        public string ColHeaderListPrice { get => _colHeaderListPrice; set { _colHeaderListPrice = value; onPropertyChanged("ColHeaderListPrice"); } }
        public string ColHeaderPrice { get => _colHeaderPrice; set { _colHeaderPrice = value; onPropertyChanged("ColHeaderPrice"); } }
        public string ColHeaderAmount { get => _colHeaderAmount; set { _colHeaderAmount = value; onPropertyChanged("ColHeaderAmount"); } }

        #endregion
        /// <summary>
        /// Sizes every grid column and the footer totals from the parameter count and company
        /// settings. Call it after _stockParamCol is loaded so the loaded count takes precedence.
        /// </summary>
        public void CalculateTotalMargins()
        {
            // Param column count comes from the loaded param DTOs, falling back to NoOfStockParam.
            int paramCount = (_stockParamCol != null && _stockParamCol.Count > 0)
                ? _stockParamCol.Count
                : CompSettings.NoOfStockParam;
            // At least one parameter column is always shown. A count of zero or less, whether
            // loaded or from settings, becomes 1.
            if (paramCount <= 0) paramCount = 1;

            // The BCN column width follows GetEnableBCN(), not the individual column visibility
            // flags.
            ColWidthBCN = GetEnableBCN() ? new GridLength(100) : new GridLength(0);
            // Example: paramCount 3 gives Param1 to Param3 a width of 120 and collapses Param4 and
            // Param5 to zero.
            ColWidthParam1 = paramCount >= 1 ? new GridLength(120) : new GridLength(0);
            ColWidthParam2 = paramCount >= 2 ? new GridLength(120) : new GridLength(0);
            ColWidthParam3 = paramCount >= 3 ? new GridLength(120) : new GridLength(0);
            ColWidthParam4 = paramCount >= 4 ? new GridLength(120) : new GridLength(0);
            ColWidthParam5 = paramCount >= 5 ? new GridLength(120) : new GridLength(0);
            ColWidthMRP = CompSettings.MaintainMRPwithParam ? new GridLength(100) : new GridLength(0);
            ColWidthSalesPrice = CompSettings.MaintainSalesPricewithParam ? new GridLength(100) : new GridLength(0);
            // The main quantity column and its total are always visible.
            ColWidthQty = new GridLength(90);
            TotalQtyVis = Visibility.Visible;
            TotalLabelVis = Visibility.Visible;

            bool showAlt = CompSettings.AlternateUnit;
            ColWidthAltQty = showAlt ? new GridLength(90) : new GridLength(0);
            TotalAltQtyVis = showAlt ? Visibility.Visible : Visibility.Collapsed;

            // Price and amount columns exist only when prices are entered per parameter row. List
            // price and discount additionally need EnableParamDisc.
            if (CompSettings.InputPriceValueForParam)
            {
                bool showDisc = CompSettings.EnableParamDisc;
                ColWidthListPrice = showDisc ? new GridLength(100) : new GridLength(0);
                ColWidthDisc = showDisc ? new GridLength(80) : new GridLength(0);
                ColWidthPrice = new GridLength(100);
                ColWidthAmount = new GridLength(100);
                TotalAmountVis = Visibility.Visible;
            }
            else
            {
                // With price input off, all four price-related columns collapse and the amount
                // total is hidden.
                ColWidthListPrice = new GridLength(0);
                ColWidthDisc = new GridLength(0);
                ColWidthPrice = new GridLength(0);
                ColWidthAmount = new GridLength(0);
                TotalAmountVis = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Row view models for the grid. The settable auto-property is null until it is assigned.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ParamRowViewModel> ParamRows { get; set; }

        // ========== COMMANDS ==========
        public ICommand BCNImageCommand { get; set; }
        /// <summary>
        /// Commands with public setters. Each is null until assigned, so a bound button has no
        /// action before that.
        /// </summary>
        public ICommand EnableDropdownCommand { get; set; }
        public ICommand EnableManualModeCommand { get; set; }
        public ICommand RegenerateBCNCommand { get; set; }
    }
}
