/*
 * Backs the inventory settings screen by copying company inventory options from the static
 * CompSettings into bindable properties. The user edits them on the page or in popup pages shown
 * in an overlay, and on save they are written back to CompSettings before CompanyService is asked
 * to persist them. LoadData runs with _isLoading raised, and the toggle setters open their
 * configuration popup only on a user's false-to-true change, so stored values load without opening
 * anything. Options edited only inside popups (orders, challans, parameter options, item pricing)
 * wait in private fields until applyAndSaveSettings writes them. The overlay is driven by
 * CurrentPopupPage and IsPopupOverlayOpen, with a stack of parent pages consulted whenever a popup
 * closes.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using Presentation.Views;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged is served by setProperty and onPropertyChanged at the end of the
    /// class. The IKeyHandler members near the top expose fixed form flags and route saveRec to
    /// SaveCommand.
    /// </summary>
    public class CompConfigInvViewModel : INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Each option's array index is its stored price-picking code: "Automatic(Default)" is 0,
        /// quotation is 1 and pricing mode is 2. pricePickingModeCode2Name and
        /// pricePickingModeName2Code both index this array, so reordering it changes what saved
        /// codes mean. The "Automatic(Default)" fallbacks in the quotation popups must also keep
        /// matching element 0.
        /// </summary>
        private static readonly string[] PricePickOptions = { "Automatic(Default)", "Always from Quotation", "Always from Pricing Mode" };

        /// <summary>
        /// Title and text of the one warning shown from both DateWisePricingEnabled and
        /// CalculateItemSalePriceEnabled whenever the two options would end up on together.
        /// </summary>
        private const string DATEWISE_PRICING_TITLE = "Date-wise Pricing !!";
        private const string DATEWISE_PRICING_CONFLICT_MSG = "If Date-wise Pricing is enabled then  \" Update Prices in Item Master  \"  and  \" Calculate Item Sale Price from Purc. Price  \"  features can't be used.";

        // Backing fields
        private bool _isLoading;
        private bool _isShowMoreFeaturesExpanded;
        private double _arrowRotationAngle;
        private string _showMoreFeaturesButtonText;
        private bool _batchDetailsEnabled;
        private bool _serialNoDetailsEnabled;
        private bool _salesQuotationEnabled;
        private bool _ordersEnabled;
        /// <summary>
        /// Combo selections such as this one hold display text, not codes. They are converted to
        /// CompSettings codes only inside applyAndSaveSettings, and converted back from codes in
        /// LoadData.
        /// </summary>
        private string _stockValueMethodText;
        private ObservableCollection<string> _stockValueMethodOptions;
        private bool _alternateUnitsEnabled;
        private bool _multiWarehouseEnabled;
        private bool _itemCategoryEnabled;
        private string _itemCategoryCaption;
        private bool _parameterizedDetailsEnabled;

        // Parameterized details (values from parameter options page stored here for save)
        private int _paramNoOfStockParam;
        /// <summary>
        /// These _param fields have no bound properties. LoadData fills them from CompSettings, the
        /// parameter options popup reads and replaces them, and applyAndSaveSettings writes them
        /// back only while ParameterizedDetailsEnabled is true. With that toggle off, popup edits
        /// held here are not saved.
        /// </summary>
        private bool _paramEnableParamStockAdjDropdown;
        private bool _paramPickParameterDropdown;
        private bool _paramMaintainMRPwithParam;
        private bool _paramMaintainSalesPricewithParam;
        private bool _paramGroupParamOnSalePrice;
        private bool _paramInputPriceValueForParam;
        private bool _paramEnableParamDisc;
        private bool _paramMarkup;
        private bool _paramEnforceFullQtyAllocationParam;
        private bool _paramMaintainAltQtyWithParam;
        private bool _paramDisallowNegativeParam;
        private int _paramBCNNegativeStock;
        private int _paramBCNSourceDeletion;
        private bool _paramEnableParamBCNGeneration;
        private bool _paramBCNUnique;
        private bool _paramBCNDuplication;
        private bool _paramMaintainMultipleMRPwithBCN;
        private bool _paramBCNImage;
        private int _paramBCNGenerationMode;
        private string _paramBCNPrefix;
        private int _paramBCNAutoNoChar;
        private int _paramBCNFormat;
        private string _paramBCNItemParamStructure;
        private string _paramBCNBasis;
        /// <summary>
        /// Holds a private copy of the stock parameter list made in LoadData, so the popup can
        /// replace it without touching CompSettings.StockParamCol before save. Its Count is checked
        /// against _paramNoOfStockParam when saving.
        /// </summary>
        private List<StockParamDetail> _paramStockParamCol;

        private bool _mrpDetailsEnabled;
        private bool _purchaseQuotationEnabled;
        private bool _challansEnabled;
        private bool _stockValueWarehouseBasisEnabled;
        private bool _packagingUnitEnabled;
        private bool _enableFreeQtyEnabled;
        private bool _schemeEnabled;
        /// <summary>
        /// The decimal-place settings are strings for text binding. Their setters accept only empty
        /// text or a single digit, and save turns them into ints with CommonFnc.convertStringToInt.
        /// </summary>
        private string _qtyDecimal;
        private string _itemWiseDiscDecimal;
        private string _altQtyDecimal;
        private string _salesPurcAccountWithText;
        private ObservableCollection<string> _salesPurcAccountWithOptions;
        private string _stockAccountWithText;
        private ObservableCollection<string> _stockAccountWithOptions;
        private string _discountTypeText;
        private ObservableCollection<string> _discountTypeOptions;
        private bool _itemWiseValuationMethodEnabled;
        private bool _itemSizingInfoEnabled;
        private bool _allowReturnInSalesEnabled;
        private bool _validateReturnsInSalesEnabled;
        private bool _showLastTransInSalesEnabled;
        private bool _showItemCurBalEnabled;
        private bool _drugLicenseEnabled;
        private bool _fssaiLicenceEnabled;
        private bool _maintainImagesNotesEnabled;
        private bool _dateWisePricingEnabled;
        private bool _calculateItemSalePriceEnabled;
        private string _markupTypeText;
        private ObservableCollection<string> _markupTypeOptions;
        private bool _multipleAliasesEnabled;
        private bool _carryPendingMaterialEnabled;
        private bool _allowReturnInPurchaseEnabled;
        private bool _validateReturnsInPurchaseEnabled;
        private bool _showLastTransInPurcEnabled;
        private string _dlNo1;
        private string _dlNo2;
        private string _fssaiNo;
        private string _dontMaintainStockBalText;
        private ObservableCollection<string> _dontMaintainStockBalOptions;

        // Batch details
        private string _batchMfrDateFormat;
        /// <summary>
        /// Batch values are kept in popup-friendly form: date formats and the three warning choices
        /// as display names, warn days as text, and the rest as bools. configureBatchDetails
        /// converts the bools to "Y"/"N" strings for the batch popup.
        /// </summary>
        private string _batchExpiryDateFormat;
        private string _batchWarnDays;
        private bool _batchMRP;
        private bool _batchSalePrice;
        private bool _batchZeroBatchInList;
        private bool _batchExpiredAdjustment;
        private bool _batchPendingBatchTillDate;
        private bool _batchDisallowNegativeBatchNextFY;
        private bool _batchAllocateFullQty;
        private bool _batchDisallowExpiredNextFY;
        private bool _batchNarration;
        private string _batchIssueExpiredBatch;
        private string _batchNegativeStockWarning;
        private string _batchDuplicateBatchWarning;

        // Quotations
        private bool _salesQuotationAutoCreateRef;
        /// <summary>
        /// Quotation price-picking modes are kept as PricePickOptions names. Orders and challans,
        /// by contrast, keep the integer code in _orderPricePickingMode and
        /// _challanPricePickingMode.
        /// </summary>
        private bool _salesQuotationShowPendingTillVchDate;
        private string _salesQuotationPricePickingMode;
        private bool _purchaseQuotationAutoCreateRef;
        private bool _purchaseQuotationShowPendingTillVchDate;
        private string _purchaseQuotationPricePickingMode;

        // Save state
        private bool _isSaving = false;
        /// <summary>
        /// saveSettings sets this to true. The finally block of applyAndSaveSettings clears it on
        /// every path, including an early return from validation and a caught exception.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); }
        }

        /// <summary>
        /// Raised with a ten-second estimate when saving starts, and paired with
        /// CompleteProgressRequested once the save attempt ends. Both are null-checked, so saving
        /// works with no subscriber.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;

        //Top Menu Bar
        public string FormTag => "FULLFORM";
        public int FormState => 0;
        public int InputMode => 2;
        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => IsPopupOverlayOpen;

        /// <summary>
        /// Top-menu save goes through SaveCommand when CanExecute allows it. This is the same path
        /// as the "Save" button in ActionItems.
        /// </summary>
        public void saveRec() { if (SaveCommand?.CanExecute(null) == true) SaveCommand.Execute(null); }
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        public void quitRec() { }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Builds the single top-bar entry. Its BackCommand navigates back through the shared
        /// NavigationService without writing anything to CompSettings.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Inventory Settings",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void executeBackCommand(object obj)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Expanding rotates the arrow to 180 degrees and swaps the caption; collapsing restores 0
        /// and "Show More Features". Both happen only when the value really changes. That is why
        /// the constructor sets the angle and caption explicitly after assigning false to a field
        /// that is already false.
        /// </summary>
        public bool IsShowMoreFeaturesExpanded
        {
            get => _isShowMoreFeaturesExpanded;
            set
            {
                if (setProperty(ref _isShowMoreFeaturesExpanded, value))
                {
                    ArrowRotationAngle = value ? 180 : 0;
                    ShowMoreFeaturesButtonText = value ? "Show Less Features" : "Show More Features";
                }
            }
        }

        public double ArrowRotationAngle
        {
            get => _arrowRotationAngle;
            set => setProperty(ref _arrowRotationAngle, value);
        }

        public string ShowMoreFeaturesButtonText
        {
            get => _showMoreFeaturesButtonText;
            set => setProperty(ref _showMoreFeaturesButtonText, value);
        }

        /// <summary>
        /// All feature toggles here follow one rule: the popup opens only when setProperty reports
        /// a change, the new value is true, and _isLoading is false. Switching on opens
        /// configureBatchDetails. Switching off, or assigning true again, does nothing. Values
        /// copied in by LoadData never open popups because _isLoading is raised there.
        /// </summary>
        public bool BatchDetailsEnabled
        {
            get => _batchDetailsEnabled;
            set
            {
                if (setProperty(ref _batchDetailsEnabled, value) && value && !_isLoading)
                {
                    configureBatchDetails();
                }
            }
        }

        /// <summary>
        /// Switching serial number tracking on opens the serial number popup straight away, so its
        /// options can be set before saving.
        /// </summary>
        public bool SerialNoDetailsEnabled
        {
            get => _serialNoDetailsEnabled;
            set
            {
                if (setProperty(ref _serialNoDetailsEnabled, value) && value && !_isLoading)
                {
                    configureSerialNoDetails();
                }
            }
        }

        /// <summary>
        /// Switching sales quotations on opens the quotation options popup at once.
        /// ConfigureSalesQuotationCommand opens the same popup later on demand.
        /// </summary>
        public bool SalesQuotationEnabled
        {
            get => _salesQuotationEnabled;
            set
            {
                if (setProperty(ref _salesQuotationEnabled, value) && value && !_isLoading)
                {
                    openSalesQuotation();
                }
            }
        }

        /// <summary>
        /// Switching orders on opens the order options popup, whose values are held in the _order
        /// fields until save.
        /// </summary>
        public bool OrdersEnabled
        {
            get => _ordersEnabled;
            set
            {
                if (setProperty(ref _ordersEnabled, value) && value && !_isLoading)
                {
                    openOrders();
                }
            }
        }

        public string StockValueMethodText
        {
            get => _stockValueMethodText;
            set => setProperty(ref _stockValueMethodText, value);
        }

        public ObservableCollection<string> StockValueMethodOptions
        {
            get => _stockValueMethodOptions;
            set => setProperty(ref _stockValueMethodOptions, value);
        }

        /// <summary>
        /// Switching alternate units on opens the voucher settings popup for alternate units.
        /// </summary>
        public bool AlternateUnitsEnabled
        {
            get => _alternateUnitsEnabled;
            set
            {
                if (setProperty(ref _alternateUnitsEnabled, value) && value && !_isLoading)
                {
                    openAlternateUnits();
                }
            }
        }

        /// <summary>
        /// Switching multi warehouse on opens the warehouse popup. IsMultiWarehouseToggleEnabled
        /// can lock this switch once data exists.
        /// </summary>
        public bool MultiWarehouseEnabled
        {
            get => _multiWarehouseEnabled;
            set
            {
                if (setProperty(ref _multiWarehouseEnabled, value) && value && !_isLoading)
                {
                    openMultiWarehouse();
                }
            }
        }

        /// <summary>
        /// LoadData clears this when multi warehouse is stored on and either
        /// TranServices.ifMultiMCExist or ifMCWiseInventoryTranExists returns true. Otherwise it
        /// stays true for the whole session.
        /// </summary>
        private bool _isMultiWarehouseToggleEnabled = true;
        public bool IsMultiWarehouseToggleEnabled
        {
            get => _isMultiWarehouseToggleEnabled;
            set => setProperty(ref _isMultiWarehouseToggleEnabled, value);
        }

        private bool _isMultiWarehouseConfigEnabled = true;
        /// <summary>
        /// ConfigureMultiWarehouseCommand's can-execute predicate reads this property. On a change,
        /// InvalidateRequerySuggested asks WPF's CommandManager to raise RequerySuggested, so bound
        /// controls query CanExecute again instead of keeping a stale enabled state.
        /// </summary>
        public bool IsMultiWarehouseConfigEnabled
        {
            get => _isMultiWarehouseConfigEnabled;
            set { if (setProperty(ref _isMultiWarehouseConfigEnabled, value)) CommandManager.InvalidateRequerySuggested(); }
        }

        public bool ItemCategoryEnabled
        {
            get => _itemCategoryEnabled;
            set => setProperty(ref _itemCategoryEnabled, value);
        }

        public string ItemCategoryCaption
        {
            get => _itemCategoryCaption;
            set => setProperty(ref _itemCategoryCaption, value);
        }

        /// <summary>
        /// Switching parameterized details on opens the parameter options popup. That popup is the
        /// only place the _param fields change.
        /// </summary>
        public bool ParameterizedDetailsEnabled
        {
            get => _parameterizedDetailsEnabled;
            set
            {
                if (setProperty(ref _parameterizedDetailsEnabled, value) && value && !_isLoading)
                {
                    configureParameterizedDetails();
                }
            }
        }

        /// <summary>
        /// Switching MRP-wise stock on opens the MRP popup, which edits the Mrp* properties.
        /// </summary>
        public bool MRPDetailsEnabled
        {
            get => _mrpDetailsEnabled;
            set
            {
                if (setProperty(ref _mrpDetailsEnabled, value) && value && !_isLoading)
                {
                    openMRPDetails();
                }
            }
        }

        /// <summary>
        /// Switching purchase quotations on opens the same quotation popup used for sales, set up
        /// for the purchase side.
        /// </summary>
        public bool PurchaseQuotationEnabled
        {
            get => _purchaseQuotationEnabled;
            set
            {
                if (setProperty(ref _purchaseQuotationEnabled, value) && value && !_isLoading)
                {
                    openPurchaseQuotation();
                }
            }
        }
        /// <summary>
        /// Switching challans on opens the challan options popup, whose values are held in the
        /// _challan fields.
        /// </summary>
        public bool ChallansEnabled
        {
            get => _challansEnabled;
            set
            {
                if (setProperty(ref _challansEnabled, value) && value && !_isLoading)
                {
                    openChallans();
                }
            }
        }

        /// <summary>
        /// LoadData clears this when challans are stored on and
        /// TranServices.ifChallanAdjustmentExist returns true.
        /// </summary>
        private bool _isChallansToggleEnabled = true;
        public bool IsChallansToggleEnabled
        {
            get => _isChallansToggleEnabled;
            set => setProperty(ref _isChallansToggleEnabled, value);
        }

        public bool StockValueWarehouseBasisEnabled
        {
            get => _stockValueWarehouseBasisEnabled;
            set
            {
                // The housekeeping warning fires only on a true-to-false change outside loading.
                // It is shown before the value is stored, and the change is applied regardless.
                if (_stockValueWarehouseBasisEnabled && !value && !_isLoading)
                {
                    PopupService.Instance.ShowWarning("Update Required", "Please run 'Update Master Balances' from 'Housekeeping' menu for correct Stock Valuation after disabling this option.");
                }
                setProperty(ref _stockValueWarehouseBasisEnabled, value);
            }
        }

        public bool PackagingUnitEnabled
        {
            get => _packagingUnitEnabled;
            set => setProperty(ref _packagingUnitEnabled, value);
        }

        /// <summary>
        /// Switching free quantity on opens its popup, which edits FreeQtyCalculateVatOnFreeQty.
        /// </summary>
        public bool EnableFreeQtyEnabled
        {
            get => _enableFreeQtyEnabled;
            set
            {
                if (setProperty(ref _enableFreeQtyEnabled, value) && value && !_isLoading)
                {
                    openEnableFreeQty();
                }
            }
        }

        public bool SchemeEnabled
        {
            get => _schemeEnabled;
            set => setProperty(ref _schemeEnabled, value);
        }

        public string QtyDecimal
        {
            get => _qtyDecimal;
            // Rejected input is dropped without notification. For example, "7" or "" is stored,
            // while "12" or "a" leaves the previous value in place.
            set { if (isValidSingleDigit(value)) setProperty(ref _qtyDecimal, value); }
        }

        public string ItemWiseDiscDecimal
        {
            get => _itemWiseDiscDecimal;
            set { if (isValidSingleDigit(value)) setProperty(ref _itemWiseDiscDecimal, value); }
        }

        public string AltQtyDecimal
        {
            get => _altQtyDecimal;
            set { if (isValidSingleDigit(value)) setProperty(ref _altQtyDecimal, value); }
        }

        public string SalesPurcAccountWithText
        {
            get => _salesPurcAccountWithText;
            set => setProperty(ref _salesPurcAccountWithText, value);
        }

        public ObservableCollection<string> SalesPurcAccountWithOptions
        {
            get => _salesPurcAccountWithOptions;
            set => setProperty(ref _salesPurcAccountWithOptions, value);
        }

        public string StockAccountWithText
        {
            get => _stockAccountWithText;
            set => setProperty(ref _stockAccountWithText, value);
        }

        public ObservableCollection<string> StockAccountWithOptions
        {
            get => _stockAccountWithOptions;
            set => setProperty(ref _stockAccountWithOptions, value);
        }

        public string DiscountTypeText
        {
            get => _discountTypeText;
            set => setProperty(ref _discountTypeText, value);
        }

        public ObservableCollection<string> DiscountTypeOptions
        {
            get => _discountTypeOptions;
            set => setProperty(ref _discountTypeOptions, value);
        }

        public bool ItemWiseValuationMethodEnabled
        {
            get => _itemWiseValuationMethodEnabled;
            set => setProperty(ref _itemWiseValuationMethodEnabled, value);
        }

        public bool ItemSizingInfoEnabled
        {
            get => _itemSizingInfoEnabled;
            set => setProperty(ref _itemSizingInfoEnabled, value);
        }

        // Feature Gate flags — expose named convenience properties for XAML visibility bindings
        public bool ShowBatchDetails => FeatureGate.IsEnabled("BMG_BATCH");
        /// <summary>
        /// Each of these flags is re-read from FeatureGate on every get and raises no change
        /// notification. A binding therefore shows the value it read when it was last evaluated.
        /// </summary>
        public bool ShowSerialNoDetails => FeatureGate.IsEnabled("BMG_SERIAL_NO");
        public bool ShowStockValueMethod => FeatureGate.IsEnabled("BMG_STOCK_VALUATION_METHOD");
        public bool ShowScheme => FeatureGate.IsEnabled("BMG_SCHEME_MGMT_FMCG_RETAIL");
        public bool ShowEnableFreeQty => FeatureGate.IsEnabled("BMG_FREE_QUANTITY_VOUCHERS");
        public bool ShowDontMaintainStock => FeatureGate.IsEnabled("BMG_DO_NOT_MAINTAIN_STOCK_ITEM_LEVEL");
        public bool ShowMrpDetails => FeatureGate.IsEnabled("BMG_MRP_WISE_STOCK_MGMT");
        public bool ShowParameterizedDetails => FeatureGate.IsEnabled("BMG_PARAMETERIZED_ITEMS");
        public bool ShowItemSizingInfo => FeatureGate.IsEnabled("BMG_PICK_ITEM_SIZING_INFO");
        public bool ShowMultipleUnits => FeatureGate.IsEnabled("BMG_MULTIPLE_UNITS_PER_ITEM");
        public bool ShowItemCategory => FeatureGate.IsEnabled("BMG_ITEM_CATEGORIES");
        public bool ShowMultipleItemAliases => FeatureGate.IsEnabled("BMG_MULTIPLE_ITEM_ALIASES");
        public bool ShowMultiWarehouse => FeatureGate.IsEnabled("BMG_MATERIAL_CENTERS_WAREHOUSES");
        public bool ShowStockValueWarehouseBasis => ShowMultiWarehouse; // Same setting group as Multiple Warehouse
        public bool ShowDrugLicense => FeatureGate.IsEnabled("BMG_MAINTAIN_DRUG_LICENSE");
        public bool ShowFssaiLicence => FeatureGate.IsEnabled("BMG_MAINTAIN_FSSAI_LICENCE");
        public bool ShowDateWisePricing => FeatureGate.IsEnabled("BMG_DATE_WISE_PRICING");
        public bool ShowAllowReturnInSales => FeatureGate.IsEnabled("BMG_ALLOW_SALE_PUR_RETURN");
        /// <summary>
        /// Sales and purchase returns share one feature key, so both sections show or hide
        /// together.
        /// </summary>
        public bool ShowAllowReturnInPurchase => FeatureGate.IsEnabled("BMG_ALLOW_SALE_PUR_RETURN");
        public bool ShowLastTransactionsFeature => FeatureGate.IsEnabled("BMG_SHOW_LAST_TRANSACTIONS");
        public bool ShowItemPricing => FeatureGate.IsEnabled("BMG_DIFFERENT_PRICING_MODE_VOUCHER");
        public bool ShowMaintainNotes => FeatureGate.IsEnabled("BMG_NOTES_WITH_MASTERS_VOUCHERS");

        // Sales controls
        public bool AllowReturnInSalesEnabled
        {
            get => _allowReturnInSalesEnabled;
            set => setProperty(ref _allowReturnInSalesEnabled, value);
        }

        /// <summary>
        /// LoadData clears this when returns in sales are stored on and
        /// TranServices.ifSaleReturnQtyTranExist returns true.
        /// </summary>
        private bool _isAllowReturnInSalesToggleEnabled = true;
        public bool IsAllowReturnInSalesToggleEnabled
        {
            get => _isAllowReturnInSalesToggleEnabled;
            set => setProperty(ref _isAllowReturnInSalesToggleEnabled, value);
        }

        public bool ValidateReturnsInSalesEnabled
        {
            get => _validateReturnsInSalesEnabled;
            set => setProperty(ref _validateReturnsInSalesEnabled, value);
        }

        public bool ShowLastTransInSalesEnabled
        {
            get => _showLastTransInSalesEnabled;
            set => setProperty(ref _showLastTransInSalesEnabled, value);
        }

        public bool ShowItemCurBalEnabled
        {
            get => _showItemCurBalEnabled;
            set => setProperty(ref _showItemCurBalEnabled, value);
        }

        private string _noOfLastTranForSale = "5";
        public string NoOfLastTranForSale
        {
            get => _noOfLastTranForSale;
            set => setProperty(ref _noOfLastTranForSale, value);
        }

        public bool DrugLicenseEnabled
        {
            get => _drugLicenseEnabled;
            set => setProperty(ref _drugLicenseEnabled, value);
        }

        public bool FssaiLicenceEnabled
        {
            get => _fssaiLicenceEnabled;
            set => setProperty(ref _fssaiLicenceEnabled, value);
        }

        /// <summary>
        /// Switching images and notes on opens that popup. The toggle's own value is later
        /// recomputed from CompSettings flags after a saved close, and again on load.
        /// </summary>
        public bool MaintainImagesNotesEnabled
        {
            get => _maintainImagesNotesEnabled;
            set
            {
                if (setProperty(ref _maintainImagesNotesEnabled, value) && value && !_isLoading)
                {
                    configureMaintainImagesNotes();
                }
            }
        }

        public bool DateWisePricingEnabled
        {
            get => _dateWisePricingEnabled;
            // Switching date-wise pricing on while calculated sale price is on clears that option
            // first and then warns. Clearing it assigns false through its setter, so the conflict
            // branch there does not run. Both values coming from CompSettings during load are left
            // as stored because _isLoading is raised.
            set
            {
                if (setProperty(ref _dateWisePricingEnabled, value) && value && !_isLoading)
                {
                    if (CalculateItemSalePriceEnabled)
                    {
                        CalculateItemSalePriceEnabled = false;
                        PopupService.Instance.ShowWarning(DATEWISE_PRICING_TITLE, DATEWISE_PRICING_CONFLICT_MSG);
                    }
                }
            }
        }

        public bool CalculateItemSalePriceEnabled
        {
            get => _calculateItemSalePriceEnabled;
            set
            {
                // A refused true still needs a notification when the field is already false.
                // setProperty below would see no change, and the bound switch would keep showing
                // on. Example: date-wise is on, the field is false, and the user flips the switch:
                // the warning appears, the value is forced to false, and PropertyChanged is raised
                // here.
                if (value && DateWisePricingEnabled && !_isLoading)
                {
                    PopupService.Instance.ShowWarning(DATEWISE_PRICING_TITLE, DATEWISE_PRICING_CONFLICT_MSG);
                    value = false;
                    if (!_calculateItemSalePriceEnabled) onPropertyChanged(nameof(CalculateItemSalePriceEnabled));
                }

                // The calculation popup opens only for an accepted false-to-true change, so a
                // refused request never reaches configureCalculateItemSalePrice.
                if (setProperty(ref _calculateItemSalePriceEnabled, value) && value && !_isLoading)
                {
                    configureCalculateItemSalePrice();
                }
            }
        }

        private bool _showSPFromPPAtVchSaving;
        public bool ShowSPFromPPAtVchSaving
        {
            get => _showSPFromPPAtVchSaving;
            set => setProperty(ref _showSPFromPPAtVchSaving, value);
        }

        public string MarkupTypeText
        {
            get => _markupTypeText;
            set => setProperty(ref _markupTypeText, value);
        }

        public ObservableCollection<string> MarkupTypeOptions
        {
            get => _markupTypeOptions;
            set => setProperty(ref _markupTypeOptions, value);
        }

        public bool MultipleAliasesEnabled
        {
            get => _multipleAliasesEnabled;
            set
            {
                // Before aliases are turned off, TranServices.ifMultipleItemAliasExist is checked.
                // Existing aliases only produce a warning; the toggle still goes off.
                if (_multipleAliasesEnabled && !value && !_isLoading)
                {
                    var tranService = new TranServices();
                    if (tranService.ifMultipleItemAliasExist())
                    {
                        PopupService.Instance.ShowWarning("Warning", "Multiple Item Aliases exist. Disabling this option will not delete existing aliases, but they will no longer be accessible. Please delete aliases manually if needed.");
                    }
                }

                if (setProperty(ref _multipleAliasesEnabled, value) && value && !_isLoading)
                {
                    openMultipleAliasesItem();
                }
            }
        }

        public bool CarryPendingMaterialEnabled
        {
            get => _carryPendingMaterialEnabled;
            set => setProperty(ref _carryPendingMaterialEnabled, value);
        }

        public bool AllowReturnInPurchaseEnabled
        {
            get => _allowReturnInPurchaseEnabled;
            set => setProperty(ref _allowReturnInPurchaseEnabled, value);
        }

        private bool _isAllowReturnInPurchaseToggleEnabled = true;
        public bool IsAllowReturnInPurchaseToggleEnabled
        {
            get => _isAllowReturnInPurchaseToggleEnabled;
            set => setProperty(ref _isAllowReturnInPurchaseToggleEnabled, value);
        }

        public bool ValidateReturnsInPurchaseEnabled
        {
            get => _validateReturnsInPurchaseEnabled;
            set => setProperty(ref _validateReturnsInPurchaseEnabled, value);
        }

        public bool ShowLastTransInPurcEnabled
        {
            get => _showLastTransInPurcEnabled;
            set => setProperty(ref _showLastTransInPurcEnabled, value);
        }

        private string _noOfLastTransInPurc = "";
        public string NoOfLastTransInPurc
        {
            get => _noOfLastTransInPurc;
            set => setProperty(ref _noOfLastTransInPurc, value);
        }

        public string DLNo1
        {
            get => _dlNo1;
            set => setProperty(ref _dlNo1, value);
        }

        public string DLNo2
        {
            get => _dlNo2;
            set => setProperty(ref _dlNo2, value);
        }

        public string FssaiNo
        {
            get => _fssaiNo;
            set => setProperty(ref _fssaiNo, value);
        }

        /// <summary>
        /// -1 marks "not yet loaded". DontMaintainStockBalText ignores changes until LoadData
        /// stores the real code here, which keeps the constructor's blank assignment from starting
        /// the confirmation flow.
        /// </summary>
        private int _oldDoNotMaintainStkBal = -1;

        public string DontMaintainStockBalText
        {
            get => _dontMaintainStockBalText;
            set
            {
                // Changes made while _isLoading is raised skip the handler. This includes the
                // reverts inside handleDontMaintainStockBalChange, so a revert cannot prompt
                // again.
                if (setProperty(ref _dontMaintainStockBalText, value) && !_isLoading && _oldDoNotMaintainStkBal != -1)
                {
                    handleDontMaintainStockBalChange();
                }
            }
        }

        public ObservableCollection<string> DontMaintainStockBalOptions
        {
            get => _dontMaintainStockBalOptions;
            set => setProperty(ref _dontMaintainStockBalOptions, value);
        }

        public string BatchMfrDateFormat
        {
            get => _batchMfrDateFormat;
            set => setProperty(ref _batchMfrDateFormat, value);
        }

        public string BatchExpiryDateFormat
        {
            get => _batchExpiryDateFormat;
            set => setProperty(ref _batchExpiryDateFormat, value);
        }

        public string BatchWarnDays
        {
            get => _batchWarnDays;
            set => setProperty(ref _batchWarnDays, value);
        }

        public bool BatchMRP
        {
            get => _batchMRP;
            set => setProperty(ref _batchMRP, value);
        }

        public bool BatchSalePrice
        {
            get => _batchSalePrice;
            set => setProperty(ref _batchSalePrice, value);
        }

        public bool BatchZeroBatchInList
        {
            get => _batchZeroBatchInList;
            set => setProperty(ref _batchZeroBatchInList, value);
        }

        public bool BatchExpiredAdjustment
        {
            get => _batchExpiredAdjustment;
            set => setProperty(ref _batchExpiredAdjustment, value);
        }

        public bool BatchPendingBatchTillDate
        {
            get => _batchPendingBatchTillDate;
            set => setProperty(ref _batchPendingBatchTillDate, value);
        }

        public bool BatchDisallowNegativeBatchNextFY
        {
            get => _batchDisallowNegativeBatchNextFY;
            set => setProperty(ref _batchDisallowNegativeBatchNextFY, value);
        }

        public bool BatchAllocateFullQty
        {
            get => _batchAllocateFullQty;
            set => setProperty(ref _batchAllocateFullQty, value);
        }

        public bool BatchDisallowExpiredNextFY
        {
            get => _batchDisallowExpiredNextFY;
            set => setProperty(ref _batchDisallowExpiredNextFY, value);
        }

        public bool BatchNarration
        {
            get => _batchNarration;
            set => setProperty(ref _batchNarration, value);
        }

        public string BatchIssueExpiredBatch
        {
            get => _batchIssueExpiredBatch;
            set => setProperty(ref _batchIssueExpiredBatch, value);
        }

        public string BatchNegativeStockWarning
        {
            get => _batchNegativeStockWarning;
            set => setProperty(ref _batchNegativeStockWarning, value);
        }

        public string BatchDuplicateBatchWarning
        {
            get => _batchDuplicateBatchWarning;
            set => setProperty(ref _batchDuplicateBatchWarning, value);
        }

        public bool SalesQuotationAutoCreateRef
        {
            get => _salesQuotationAutoCreateRef;
            set => setProperty(ref _salesQuotationAutoCreateRef, value);
        }

        public bool SalesQuotationShowPendingTillVchDate
        {
            get => _salesQuotationShowPendingTillVchDate;
            set => setProperty(ref _salesQuotationShowPendingTillVchDate, value);
        }

        public string SalesQuotationPricePickingMode
        {
            get => _salesQuotationPricePickingMode;
            set => setProperty(ref _salesQuotationPricePickingMode, value);
        }

        public bool PurchaseQuotationAutoCreateRef
        {
            get => _purchaseQuotationAutoCreateRef;
            set => setProperty(ref _purchaseQuotationAutoCreateRef, value);
        }

        public bool PurchaseQuotationShowPendingTillVchDate
        {
            get => _purchaseQuotationShowPendingTillVchDate;
            set => setProperty(ref _purchaseQuotationShowPendingTillVchDate, value);
        }

        public string PurchaseQuotationPricePickingMode
        {
            get => _purchaseQuotationPricePickingMode;
            set => setProperty(ref _purchaseQuotationPricePickingMode, value);
        }

        /// <summary>
        /// Order and challan options have no bound properties; they reach the UI only through
        /// openOrders and openChallans. Their price-picking modes are stored as integer codes,
        /// which those methods translate through PricePickOptions.
        /// </summary>
        private bool _orderConsolidateItems;
        private bool _orderRestrictSalesWithoutOrder;
        private bool _orderRestrictPurchaseWithoutOrder;
        private bool _orderRestrictSaleOrderMod;
        private bool _orderRestrictPurcOrderMod;
        private bool _orderAutoCreateRef;
        private bool _orderShowPendingTillVchDate;
        private int _orderPricePickingMode;

        private bool _challanConsolidateItems;
        private bool _challanRestrictSalesWithoutChallan;
        private bool _challanRestrictPurchaseWithoutChallan;
        private bool _challanRestrictSRWithoutChallan;
        private bool _challanRestrictPRWithoutChallan;
        private bool _challanSkipDefaultPriceSales;
        private bool _challanSkipDefaultPricePurchase;
        private bool _challanAutoCreateRef;
        private bool _challanShowPendingTillVchDate;
        private int _challanPricePickingMode;

        private bool _freeQtyCalculateVatOnFreeQty;
        public bool FreeQtyCalculateVatOnFreeQty
        {
            get => _freeQtyCalculateVatOnFreeQty;
            set => setProperty(ref _freeQtyCalculateVatOnFreeQty, value);
        }

        private bool _multipleAliasSpecifyDiffMrpQty;
        public bool MultipleAliasSpecifyDiffMrpQty
        {
            get => _multipleAliasSpecifyDiffMrpQty;
            set => setProperty(ref _multipleAliasSpecifyDiffMrpQty, value);
        }

        // SerialNo properties
        private bool _srNoMaintainSalesPrice;
        /// <summary>
        /// The serial number fields mirror the serial number popup's options. The string selections
        /// are display names converted by the srNo...Name2Code helpers at save.
        /// </summary>
        private bool _srNoMaintainMRP;
        private bool _srNoMaintainWarranty;
        private bool _srNoMaintainInstallation;
        private bool _srNoPickFromAllWarehouse;
        private bool _srNoMaintainAltUnit;
        private bool _srNoMaintainDescription;
        private bool _srNoEnforceFullQtyAllocation;
        private bool _srNoCarryNegativeToNextYear;
        private string _srNoSelectedAction;
        private string _srNoSelectedMode;
        private bool _srNoMaintainImage;
        private string _srNoSelectedBasis;
        private string _srNoImagePath;
        private int _srNoItemSNDescLines;
        /// <summary>
        /// Eleven slots let indexes 1 to 10 be used directly. The copy loops in this class never
        /// read or write slot 0.
        /// </summary>
        private string[] _srNoItemSNDesc = new string[11];
        private float[] _srNoItemSNDescWidth = new float[11];

        public bool SrNoMaintainSalesPrice
        {
            get => _srNoMaintainSalesPrice;
            set => setProperty(ref _srNoMaintainSalesPrice, value);
        }

        public bool SrNoMaintainMRP
        {
            get => _srNoMaintainMRP;
            set => setProperty(ref _srNoMaintainMRP, value);
        }

        public bool SrNoMaintainWarranty
        {
            get => _srNoMaintainWarranty;
            set => setProperty(ref _srNoMaintainWarranty, value);
        }

        public bool SrNoMaintainInstallation
        {
            get => _srNoMaintainInstallation;
            set => setProperty(ref _srNoMaintainInstallation, value);
        }

        public bool SrNoPickFromAllWarehouse
        {
            get => _srNoPickFromAllWarehouse;
            set => setProperty(ref _srNoPickFromAllWarehouse, value);
        }

        public bool SrNoMaintainAltUnit
        {
            get => _srNoMaintainAltUnit;
            set => setProperty(ref _srNoMaintainAltUnit, value);
        }

        public bool SrNoMaintainDescription
        {
            get => _srNoMaintainDescription;
            set => setProperty(ref _srNoMaintainDescription, value);
        }

        public bool SrNoEnforceFullQtyAllocation
        {
            get => _srNoEnforceFullQtyAllocation;
            set => setProperty(ref _srNoEnforceFullQtyAllocation, value);
        }

        public bool SrNoCarryNegativeToNextYear
        {
            get => _srNoCarryNegativeToNextYear;
            set => setProperty(ref _srNoCarryNegativeToNextYear, value);
        }

        public string SrNoSelectedAction
        {
            get => _srNoSelectedAction;
            set => setProperty(ref _srNoSelectedAction, value);
        }

        public string SrNoSelectedMode
        {
            get => _srNoSelectedMode;
            set => setProperty(ref _srNoSelectedMode, value);
        }

        public bool SrNoMaintainImage
        {
            get => _srNoMaintainImage;
            set => setProperty(ref _srNoMaintainImage, value);
        }

        public string SrNoSelectedBasis
        {
            get => _srNoSelectedBasis;
            set => setProperty(ref _srNoSelectedBasis, value);
        }

        public string SrNoImagePath
        {
            get => _srNoImagePath;
            set => setProperty(ref _srNoImagePath, value);
        }

        // AlternateUnits VchSettings properties
        private bool _altUnitHideDetailsVch;
        /// <summary>
        /// Alternate-unit voucher options are edited only through openAlternateUnits and saved to
        /// HideAltQtyDet, ChangeAltQtyInVch and ChangeAltCFInVch.
        /// </summary>
        private bool _altUnitAllowQtyChangeVch;
        private bool _altUnitInputConFactorVch;

        public bool AltUnitHideDetailsVch
        {
            get => _altUnitHideDetailsVch;
            set => setProperty(ref _altUnitHideDetailsVch, value);
        }

        public bool AltUnitAllowQtyChangeVch
        {
            get => _altUnitAllowQtyChangeVch;
            set => setProperty(ref _altUnitAllowQtyChangeVch, value);
        }

        public bool AltUnitInputConFactorVch
        {
            get => _altUnitInputConFactorVch;
            set => setProperty(ref _altUnitInputConFactorVch, value);
        }

        // MultiWarehouse Settings properties
        private bool _multiWarehouseAtItemLevel;

        public bool MultiWarehouseAtItemLevel
        {
            get => _multiWarehouseAtItemLevel;
            set => setProperty(ref _multiWarehouseAtItemLevel, value);
        }

        // MRP & Stock properties
        private bool _mrpMaintainSalesPriceWithMrp;
        /// <summary>
        /// The MRP popup edits these values. MrpAdjustmentWoStock holds one of the three names
        /// known to mrpAdjustmentWoStockName2Code.
        /// </summary>
        private bool _mrpShowZeroQty;
        private bool _mrpGroupOnSalesPrice;
        private string _mrpAdjustmentWoStock;

        public bool MrpMaintainSalesPriceWithMrp
        {
            get => _mrpMaintainSalesPriceWithMrp;
            set => setProperty(ref _mrpMaintainSalesPriceWithMrp, value);
        }

        public bool MrpShowZeroQty
        {
            get => _mrpShowZeroQty;
            set => setProperty(ref _mrpShowZeroQty, value);
        }

        public bool MrpGroupOnSalesPrice
        {
            get => _mrpGroupOnSalesPrice;
            set => setProperty(ref _mrpGroupOnSalesPrice, value);
        }

        public string MrpAdjustmentWoStock
        {
            get => _mrpAdjustmentWoStock;
            set => setProperty(ref _mrpAdjustmentWoStock, value);
        }

        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set => setProperty(ref _isPopupOverlayOpen, value);
        }

        /// <summary>
        /// The page shown in the overlay. Every configure or open method builds a fresh page, wires
        /// its close event, assigns it here, and then raises IsPopupOverlayOpen.
        /// </summary>
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set => setProperty(ref _currentPopupPage, value);
        }

        /// <summary>
        /// Set once in the constructor to the Save, Save &amp; New and Cancel buttons, each bound
        /// to its command.
        /// </summary>
        public IEnumerable<ButtonItem> ActionItems
        {
            get => _actionItems;
            set => setProperty(ref _actionItems, value);
        }

        // Commands
        public ICommand ToggleShowMoreFeaturesCommand { get; }
        public ICommand ItemPricingCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand SaveAndNewCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand ConfigureBatchDetailsCommand { get; }
        public ICommand ConfigureSerialNoDetailsCommand { get; }
        public ICommand ConfigureSalesQuotationCommand { get; }
        public ICommand ConfigureOrdersCommand { get; }
        public ICommand ConfigureAlternateUnitsCommand { get; }
        public ICommand ConfigureMultiWarehouseCommand { get; }
        public ICommand ConfigureParameterizedDetailsCommand { get; }
        public ICommand ConfigureMRPDetailsCommand { get; }
        public ICommand ConfigurePurchaseQuotationCommand { get; }
        public ICommand ConfigureChallansCommand { get; }
        public ICommand ConfigurePackagingUnitCommand { get; }
        public ICommand ConfigureEnableFreeQtyCommand { get; }
        public ICommand ConfigureMaintainImagesNotesCommand { get; }
        public ICommand ConfigureCalculateItemSalePriceCommand { get; }
        public ICommand ConfigureMultipleAliasesCommand { get; }
        /// <summary>
        /// Opens the confirmation that rewrites the stock-balance default in all items for the
        /// currently selected mode.
        /// </summary>
        public ICommand UpdateDontMaintainStockBalCommand { get; }

        // Pricing Mode settings (values from the item pricing page stored here for save)
        private int _pricingMode;
        /// <summary>
        /// Item pricing values arrive only from the Config_Generic popup. Until that popup is saved
        /// once, _pricingModeDataReceived stays false and applyAndSaveSettings leaves every
        /// CompSettings pricing field as it was.
        /// </summary>
        private int _pricingModeForPurc;
        private bool _makeMRPAsSalePrice;
        private int _pricingModeApplicableTo;
        private int _pricingModeApplicableToForPurc;
        private int _pirPriceMode;
        private int _pirPriceModeForPurc;
        private bool _updatePIRPriceDiscFromSaleVch;
        private bool _updatePIRPriceDiscFromPurcVch;
        private bool _autoUpdateSelectedPIR;
        private bool _autoUpdateSelectedPIRForPurc;
        private bool _checkTransactionUnitWise;
        private bool _checkTransactionUnitWiseForPurc;
        private bool _priceListAfterParty;
        private bool _priceListAfterItem;
        private bool _priceCategoryAtUserLevel;
        private bool _priceListAfterPartyForPurc;
        private bool _priceListAfterItemForPurc;
        private bool _priceCategoryAtUserLevelForPurc;
        private bool _pricingModeDataReceived = false;

        /// <summary>
        /// The order of steps matters here. First the top menu and the combo option lists are
        /// built. The toggles then get defaults equal to their fields' defaults, so no popup or
        /// warning fires even though _isLoading is still false. Commands and action buttons come
        /// next. LoadData runs last because it matches stored names against the option lists.
        /// </summary>
        public CompConfigInvViewModel()
        {
            initializeTopMenu();
            IsShowMoreFeaturesExpanded = false;
            ArrowRotationAngle = 0;
            ShowMoreFeaturesButtonText = "Show More Features";

            // This must run before LoadData, which falls back to the first entry when a stored
            // account choice is missing from these lists.
            initializePopupOptions();

            // Default values for all toggles
            BatchDetailsEnabled = false;
            SerialNoDetailsEnabled = false;
            SalesQuotationEnabled = false;
            OrdersEnabled = false;
            StockValueMethodText = "";
            AlternateUnitsEnabled = false;
            MultiWarehouseEnabled = false;
            ItemCategoryEnabled = false;
            ItemCategoryCaption = "";
            ParameterizedDetailsEnabled = false;
            MRPDetailsEnabled = false;
            PurchaseQuotationEnabled = false;
            ChallansEnabled = false;
            StockValueWarehouseBasisEnabled = false;
            PackagingUnitEnabled = false;
            EnableFreeQtyEnabled = false;
            SchemeEnabled = false;
            QtyDecimal = "2";
            ItemWiseDiscDecimal = "2";
            AltQtyDecimal = "3";
            SalesPurcAccountWithText = "";
            StockAccountWithText = "";
            DiscountTypeText = "";
            ItemWiseValuationMethodEnabled = false;
            ItemSizingInfoEnabled = false;
            AllowReturnInSalesEnabled = false;
            ValidateReturnsInSalesEnabled = false;
            ShowLastTransInSalesEnabled = false;
            ShowItemCurBalEnabled = false;
            NoOfLastTranForSale = "";
            DrugLicenseEnabled = false;
            FssaiLicenceEnabled = false;
            MaintainImagesNotesEnabled = false;
            DateWisePricingEnabled = false;
            CalculateItemSalePriceEnabled = false;
            MarkupTypeText = "";
            MultipleAliasesEnabled = false;
            CarryPendingMaterialEnabled = false;
            AllowReturnInPurchaseEnabled = false;
            ValidateReturnsInPurchaseEnabled = false;
            ShowLastTransInPurcEnabled = false;
            NoOfLastTransInPurc = "";
            DLNo1 = "";
            DLNo2 = "";
            FssaiNo = "";
            DontMaintainStockBalText = "";

            // RelayCommand wrappers ignore their parameter and call the private methods below.
            ToggleShowMoreFeaturesCommand = new RelayCommand(_ => toggleShowMoreFeatures());
            ItemPricingCommand = new RelayCommand(_ => onItemPricing());
            SaveCommand = new RelayCommand(_ => saveSettings());
            SaveAndNewCommand = new RelayCommand(_ => saveAndNew());
            CancelCommand = new RelayCommand(_ => cancel());
            ConfigureBatchDetailsCommand = new RelayCommand(_ => configureBatchDetails());
            ConfigureSerialNoDetailsCommand = new RelayCommand(_ => configureSerialNoDetails());
            ConfigureSalesQuotationCommand = new RelayCommand(_ => configureSalesQuotation());
            ConfigureOrdersCommand = new RelayCommand(_ => configureOrders());
            ConfigureAlternateUnitsCommand = new RelayCommand(_ => configureAlternateUnits());
            // This is the only command with a can-execute predicate, tied to
            // IsMultiWarehouseConfigEnabled.
            ConfigureMultiWarehouseCommand = new RelayCommand(_ => configureMultiWarehouse(), _ => IsMultiWarehouseConfigEnabled);
            ConfigureParameterizedDetailsCommand = new RelayCommand(_ => configureParameterizedDetails());
            ConfigureMRPDetailsCommand = new RelayCommand(_ => configureMRPDetails());
            ConfigurePurchaseQuotationCommand = new RelayCommand(_ => configurePurchaseQuotation());
            ConfigureChallansCommand = new RelayCommand(_ => configureChallans());
            ConfigurePackagingUnitCommand = new RelayCommand(_ => configurePackagingUnit());
            ConfigureEnableFreeQtyCommand = new RelayCommand(_ => configureEnableFreeQty());
            ConfigureMaintainImagesNotesCommand = new RelayCommand(_ => configureMaintainImagesNotes());
            ConfigureCalculateItemSalePriceCommand = new RelayCommand(_ => configureCalculateItemSalePrice());
            ConfigureMultipleAliasesCommand = new RelayCommand(_ => configureMultipleAliases());
            UpdateDontMaintainStockBalCommand = new RelayCommand(_ => updateDontMaintainStockBal());

            // The buttons reuse the same command instances, so the top-menu saveRec and the "Save"
            // button share one path.
            ActionItems = new List<ButtonItem>
            {
                new ButtonItem { Label = "Save", Command = SaveCommand },
                new ButtonItem { Label = "Save & New", Command = SaveAndNewCommand },
                new ButtonItem { Label = "Cancel", Command = CancelCommand }
            };

            // Loads stored settings into every property. Errors are shown in a popup rather than
            // thrown out of the constructor.
            LoadData();
        }

        private bool isValidSingleDigit(string input)
        {
            if (string.IsNullOrEmpty(input)) return true;
            // The anchored pattern accepts exactly one ASCII digit, so "3" passes while "03", " 3"
            // and "-1" fail.
            return Regex.IsMatch(input, @"^[0-9]$");
        }

        private void initializePopupOptions()
        {
            // Options come from CommonFnc.stockValInt2Str in a fixed display order that is not
            // numeric order. Load and save both match on the resulting text, not on position.
            StockValueMethodOptions = new ObservableCollection<string>
            {
                CommonFnc.stockValInt2Str(7),
                CommonFnc.stockValInt2Str(6),
                CommonFnc.stockValInt2Str(1),
                CommonFnc.stockValInt2Str(3),
                CommonFnc.stockValInt2Str(2),
                CommonFnc.stockValInt2Str(8),
                CommonFnc.stockValInt2Str(5),
                CommonFnc.stockValInt2Str(9),
                CommonFnc.stockValInt2Str(10)
            };

            SalesPurcAccountWithOptions = new ObservableCollection<string>();
            // With CompSettings.SalesTaxReports on, "Sale/Purc Type" is the first sales/purchase
            // account option and so becomes the load-time fallback. The same flag appends "Tax
            // Category" to the stock account options.
            if (CompSettings.SalesTaxReports)
            {
                SalesPurcAccountWithOptions.Add("Sale/Purc Type");
            }
            SalesPurcAccountWithOptions.Add("Item");
            SalesPurcAccountWithOptions.Add("Item Group");
            SalesPurcAccountWithOptions.Add("Warehouse");

            StockAccountWithOptions = new ObservableCollection<string>();
            StockAccountWithOptions.Add("Warehouse");
            StockAccountWithOptions.Add("Item Group");
            if (CompSettings.SalesTaxReports)
            {
                StockAccountWithOptions.Add("Tax Category");
            }

            DiscountTypeOptions = new ObservableCollection<string>
            {
                "Not Required", "Simple Discount", "Compound Discount"
            };

            MarkupTypeOptions = new ObservableCollection<string>
            {
                "Not Required", "Simple Markup", "Compound Markup"
            };

            // Positions follow codes 0, 1 and 2 of dontMaintainStockBalCode2Name.
            DontMaintainStockBalOptions = new ObservableCollection<string>
            {
                "At Item Level", "In All Items", "Not Applicable"
            };
        }

        private void toggleShowMoreFeatures()
        {
            IsShowMoreFeaturesExpanded = !IsShowMoreFeaturesExpanded;
        }

        /// <summary>
        /// Seeds the pricing popup with discount and markup type codes computed from the current,
        /// possibly unsaved, combo text. The popup therefore reflects choices made on this screen
        /// before saving.
        /// </summary>
        private void onItemPricing()
        {
            var pricingPage = new Config_Generic(true);
            if (pricingPage.DataContext is ConfigGenericViewModel vm)
            {
                vm.SetItemWiseDiscMarkupTypes(CommonFnc.getDiscountTypeCode(DiscountTypeText), CommonFnc.getMarkupTypeCode(MarkupTypeText));
                // On a saved close, every pricing value is copied into private fields and
                // _pricingModeDataReceived is set. Nothing is written to CompSettings until
                // applyAndSaveSettings runs. An unsaved close keeps values received from an
                // earlier saved visit.
                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved)
                    {
                        // Store values safely before closing
                        _pricingMode = e.PricingMode;
                        _makeMRPAsSalePrice = e.MakeMRPAsSalePrice;
                        _pricingModeApplicableTo = e.PricingModeApplicableTo;
                        _pirPriceMode = e.PIRPriceMode;
                        _updatePIRPriceDiscFromSaleVch = e.UpdatePIRPriceDiscFromSaleVch;
                        _autoUpdateSelectedPIR = e.AutoUpdateSelectedPIR;
                        _checkTransactionUnitWise = e.CheckTransactionUnitWise;
                        _priceListAfterParty = e.PriceListAfterParty;
                        _priceListAfterItem = e.PriceListAfterItem;
                        _priceCategoryAtUserLevel = e.PriceCategoryAtUserLevel;
                        _pricingModeForPurc = e.PricingModeForPurc;
                        _pricingModeApplicableToForPurc = e.PricingModeApplicableToForPurc;
                        _pirPriceModeForPurc = e.PIRPriceModeForPurc;
                        _updatePIRPriceDiscFromPurcVch = e.UpdatePIRPriceDiscFromPurcVch;
                        _autoUpdateSelectedPIRForPurc = e.AutoUpdateSelectedPIRForPurc;
                        _checkTransactionUnitWiseForPurc = e.CheckTransactionUnitWiseForPurc;
                        _priceListAfterPartyForPurc = e.PriceListAfterPartyForPurc;
                        _priceListAfterItemForPurc = e.PriceListAfterItemForPurc;
                        _priceCategoryAtUserLevelForPurc = e.PriceCategoryAtUserLevelForPurc;
                        _pricingModeDataReceived = true;
                    }
                    closePopupOverlay();
                };
            }
            // The page is shown even if its DataContext is not the expected view model. In that
            // case no close handler is attached.
            CurrentPopupPage = pricingPage;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Saving is split in two. This part flags the save and requests progress, then queues
        /// applyAndSaveSettings on the dispatcher at Background priority. WPF runs that priority
        /// after pending rendering, so the progress state can appear before the synchronous save
        /// blocks the UI thread.
        /// </summary>
        private void saveSettings()
        {
            // Set loading state via parent
            IsSaving = true;
            // The ten-second span is only an estimate handed to subscribers. Completion is
            // signalled separately through CompleteProgressRequested.
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // Let the UI update before saving
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(applyAndSaveSettings));
        }

        /// <summary>
        /// Copies every screen value into CompSettings, then calls CompanyService.saveCompSettings
        /// and reports the result through PopupService. The DbContextLifecycle scope opened first
        /// is disposed in finally. IsSaving and CompleteProgressRequested are also reset there on
        /// every path.
        /// </summary>
        private void applyAndSaveSettings()
        {
            // Opened before any CompSettings access and disposed in the finally block below.
            IDisposable scope = DbContextLifecycle.openFormLoadScope();
            try
            {
                // This rule is advisory only. With alternate units on and QtyDecimal at "1", the
                // warning appears and the save continues with 1.
                if (AlternateUnitsEnabled && CommonFnc.convertStringToInt(QtyDecimal) < 2)
                {
                    PopupService.Instance.ShowWarning("Warning", "Qty. Decimal Places should be at least 2 when Alternate Units are enabled. Please review the Qty. Decimal setting.");
                }

                // Map properties back.
                CompSettings.BatchByBatch = BatchDetailsEnabled;
                CompSettings.EnableSerialNoTracking = SerialNoDetailsEnabled;
                CompSettings.EnableSaleQuotation = SalesQuotationEnabled;
                CompSettings.EnablePurchaseQuotation = PurchaseQuotationEnabled;
                CompSettings.OrderProcessing = OrdersEnabled;
                CompSettings.AlternateUnit = AlternateUnitsEnabled;
                CompSettings.MultiGodown = MultiWarehouseEnabled;
                CompSettings.MaintainItemCategory = ItemCategoryEnabled;

                // If Item Category is enabled but caption is blank, default to "Item Category"
                if (ItemCategoryEnabled && string.IsNullOrWhiteSpace(ItemCategoryCaption))
                    ItemCategoryCaption = "Item Category";

                // By this point, a blank or whitespace caption with categories on has been
                // replaced by "Item Category" both on screen and here. With categories off, the
                // caption is saved as typed.
                CompSettings.ItemCategoryCaption = ItemCategoryCaption;
                CompSettings.EnableMultiParamStock = ParameterizedDetailsEnabled;

                // Validate: if ParameterizedDetails is enabled, check if StockParamCol count matches NoOfStockParam
                if (ParameterizedDetailsEnabled)
                {
                    // Only a positive parameter count is checked. Example: a count of 3 with 2
                    // configured parameters shows "only 2 parameter(s)" and returns before
                    // saveCompSettings. A null list counts as 0 through the ?. and ?? operators.
                    if (_paramNoOfStockParam > 0)
                    {
                        if (_paramStockParamCol == null || _paramStockParamCol.Count < _paramNoOfStockParam)
                        {
                            PopupService.Instance.ShowWarning("Validation Error",
                                $"No. of Stock Parameters is {_paramNoOfStockParam} but only {_paramStockParamCol?.Count ?? 0} parameter(s) are configured. Please configure the stock parameters.");
                            return;
                        }
                    }

                    // Save parameterized details from stored values
                    CompSettings.NoOfStockParam = _paramNoOfStockParam;
                    // Parameter values are written only when parameterized details are enabled.
                    // With the toggle off, CompSettings keeps its existing parameter values.
                    CompSettings.EnableParamStockAdjDropdown = _paramEnableParamStockAdjDropdown;
                    CompSettings.EnableParamStockQtyInDropdown = _paramPickParameterDropdown;
                    CompSettings.MaintainMRPwithParam = _paramMaintainMRPwithParam;
                    CompSettings.MaintainSalesPricewithParam = _paramMaintainSalesPricewithParam;
                    CompSettings.GroupParamOnSalePrice = _paramGroupParamOnSalePrice;
                    CompSettings.InputPriceValueForParam = _paramInputPriceValueForParam;
                    CompSettings.EnableParamDisc = _paramEnableParamDisc;
                    CompSettings.EnableParamMarkup = _paramMarkup;
                    CompSettings.EnforceFullQtyAllocationParam = _paramEnforceFullQtyAllocationParam;
                    CompSettings.MaintainAltQtyWithParam = _paramMaintainAltQtyWithParam;
                    // The popup shows a disallow flag while CompSettings stores the opposite carry
                    // flag. LoadData inverts in the same way, so a value round-trips unchanged.
                    CompSettings.CarryNegativeParamStock = !_paramDisallowNegativeParam;
                    CompSettings.BCNNegativeStock = _paramBCNNegativeStock;
                    CompSettings.BCNSourceDeletion = _paramBCNSourceDeletion;
                    CompSettings.EnableParamBCNGeneration = _paramEnableParamBCNGeneration;
                    CompSettings.BCNDuplication = _paramBCNDuplication;
                    // _paramBCNUnique is stored as BCNForEachQty, matching the reverse assignment
                    // in LoadData.
                    CompSettings.BCNForEachQty = _paramBCNUnique;
                    CompSettings.MaintainMultipleMRPwithBCN = _paramMaintainMultipleMRPwithBCN;
                    CompSettings.BCNGenerationMode = _paramBCNGenerationMode;
                    CompSettings.BCNPrefix = _paramBCNPrefix ?? "";
                    CompSettings.BCNAutoNoChar = _paramBCNAutoNoChar;
                    CompSettings.BCNFormat = _paramBCNFormat;
                    CompSettings.BCNItemParamStructure = _paramBCNItemParamStructure ?? "";
                    CompSettings.BCNGenerationBasis = _paramBCNBasis ?? "";
                    CompSettings.MaintainBCNImage = _paramBCNImage;
                    // Null strings and a null list are replaced with empty values, so CompSettings
                    // does not receive null for these fields from here.
                    CompSettings.StockParamCol = _paramStockParamCol ?? new List<StockParamDetail>();
                }

                CompSettings.EnableMRPWiseStock = MRPDetailsEnabled;
                CompSettings.EnableChallan = ChallansEnabled;

                CompSettings.StockValMCWise = StockValueWarehouseBasisEnabled;
                CompSettings.PackagingUnit = PackagingUnitEnabled;
                CompSettings.EnableFreeQty = EnableFreeQtyEnabled;
                CompSettings.EnableScheme = SchemeEnabled;

                CompSettings.QtyDecimal = CommonFnc.convertStringToInt(QtyDecimal);
                CompSettings.ItemwiseDiscDecimal = CommonFnc.convertStringToInt(ItemWiseDiscDecimal);
                CompSettings.AltQtyConDecimal = CommonFnc.convertStringToInt(AltQtyDecimal);

                // Warehouse as the sales/purchase account basis is saved as Item when multi
                // warehouse is off. Only the saved code changes; the on-screen text is left as
                // selected.
                string saveSalesPurcAccText = SalesPurcAccountWithText;
                if (saveSalesPurcAccText == "Warehouse" && !MultiWarehouseEnabled)
                {
                    saveSalesPurcAccText = "Item";
                }
                CompSettings.SalePurcAccWith = CommonFnc.salePurcAccWithName2Code(saveSalesPurcAccText);
                CompSettings.StockAccWith = CommonFnc.stockAccWithName2Code(StockAccountWithText);
                CompSettings.StockValMethod = CommonFnc.stockValMethodName2Code(StockValueMethodText);
                CompSettings.ItemWiseDiscountType = CommonFnc.getDiscountTypeCode(DiscountTypeText);
                CompSettings.ItemWiseMarkupType = CommonFnc.getMarkupTypeCode(MarkupTypeText);
                CompSettings.SepSVMForItems = ItemWiseValuationMethodEnabled;
                CompSettings.EnableItemSizingInfo = ItemSizingInfoEnabled;

                CompSettings.EnableSalesReturnInSales = AllowReturnInSalesEnabled;
                CompSettings.SalesBillDetInSalesRet = ValidateReturnsInSalesEnabled;
                CompSettings.ShowLastTranForSale = ShowLastTransInSalesEnabled;
                CompSettings.ShowItemCurBal = ShowItemCurBalEnabled;
                CompSettings.NoOfLastTranForSale = CommonFnc.convertStringToInt(NoOfLastTranForSale);
                CompSettings.EnableDrugLicence = DrugLicenseEnabled;
                CompSettings.EnableFSSAINo = FssaiLicenceEnabled;
                CompSettings.EnableDatewisePricing = DateWisePricingEnabled;
                CompSettings.EnableItemSPFromPP = CalculateItemSalePriceEnabled;

                // With images and notes off, every image, notes and storage flag is cleared and
                // both character limits are set to 0. With it on, those CompSettings values are
                // left as they are.
                if (!MaintainImagesNotesEnabled)
                {
                    CompSettings.EnableItemMastImage = false;
                    CompSettings.EnableItemMastImageSaving = false;
                    CompSettings.EnableItemMastDocsInGoogleDrive = false;
                    CompSettings.EnableImagesInInvVch = false;
                    CompSettings.EnableInvVchImageSaving = false;
                    CompSettings.EnableItemVchImgInGoogleDrive = false;
                    CompSettings.EnableItemMastNotes = false;
                    CompSettings.EnableItemNotesInDataEntry = false;
                    CompSettings.EnableNotesInInvVch = false;
                    CompSettings.MaxCharForItemMastNotes = 0;
                    CompSettings.MaxCharForInvVchNotes = 0;
                }

                CompSettings.MultipleItemAlias = MultipleAliasesEnabled;
                CompSettings.CarryPendingMaterial = CarryPendingMaterialEnabled;

                CompSettings.EnablePurcReturnInPurchase = AllowReturnInPurchaseEnabled;
                CompSettings.PurcBillDetInPurcRet = ValidateReturnsInPurchaseEnabled;
                CompSettings.ShowLastTranForPurc = ShowLastTransInPurcEnabled;
                CompSettings.NoOfLastTranForPurc = CommonFnc.convertStringToInt(NoOfLastTransInPurc);
                CompSettings.CompDrugLicenceNo = DLNo1;
                CompSettings.CompDrugLicenceNo2 = DLNo2;
                CompSettings.FSSAINo = FssaiNo;
                // dontMaintainStockBalName2Code maps anything unrecognised, including blank text,
                // to 2.
                CompSettings.DoNotMaintainStkBal = dontMaintainStockBalName2Code(DontMaintainStockBalText);

                // An unknown or null date format name falls back to code 0.
                CompSettings.BatchMfgDateFormat = batchDateFormatName2Code(BatchMfrDateFormat);
                CompSettings.BatchExpDateFormat = batchDateFormatName2Code(BatchExpiryDateFormat);
                CompSettings.MaintainMRPwithBatch = BatchMRP;
                CompSettings.MaintainSalesPricewithBatch = BatchSalePrice;
                CompSettings.AllowAppendToBlankBatch = BatchZeroBatchInList;
                CompSettings.DisallowCarryNegStockBatch = BatchDisallowNegativeBatchNextFY;
                CompSettings.FullQtyAdjToBatchRef = BatchAllocateFullQty;
                // The same CommonFnc mapping is reused for the expired, negative-stock and
                // duplicate batch choices.
                CompSettings.TreatExpiredBatch = CommonFnc.expiredBatchAdjustmentName2Code(BatchIssueExpiredBatch);
                CompSettings.TreatNegativeStock = CommonFnc.expiredBatchAdjustmentName2Code(BatchNegativeStockWarning);
                CompSettings.TreatDuplicateBatches = CommonFnc.expiredBatchAdjustmentName2Code(BatchDuplicateBatchWarning);
                CompSettings.MaintainNarrationWithBatch = BatchNarration;

                CompSettings.ShowPendingBatchesTillDate = BatchPendingBatchTillDate;
                CompSettings.DontShowExpiredBatches = BatchExpiredAdjustment;
                CompSettings.DontCarryExpiredItemToNextFY = BatchDisallowExpiredNextFY;
                // A non-numeric warn-days entry, such as empty text or "ten", is skipped and the
                // stored ExpiryNoOfDays is kept.
                if (int.TryParse(BatchWarnDays, out int daysVal))
                {
                    CompSettings.ExpiryNoOfDays = daysVal;
                }

                CompSettings.AutoCreateSaleQuotationRefInAddMode = SalesQuotationAutoCreateRef;
                CompSettings.ShowSaleQtnRefsTillVchDate = SalesQuotationShowPendingTillVchDate;
                // A name not found in PricePickOptions, including null, saves as code 0.
                CompSettings.SaleQtnRefPricePickingMode = pricePickingModeName2Code(SalesQuotationPricePickingMode);

                CompSettings.AutoCreatePurchaseQuotationRefInAddMode = PurchaseQuotationAutoCreateRef;
                CompSettings.ShowPurcQtnRefsTillVchDate = PurchaseQuotationShowPendingTillVchDate;
                CompSettings.PurcQtnRefPricePickingMode = pricePickingModeName2Code(PurchaseQuotationPricePickingMode);

                CompSettings.ConsolidateOrderItems = _orderConsolidateItems;
                CompSettings.RestrictSalewithoutOrder = _orderRestrictSalesWithoutOrder;
                CompSettings.RestrictPurcwithoutOrder = _orderRestrictPurchaseWithoutOrder;
                CompSettings.RestrictSaleOrderModification = _orderRestrictSaleOrderMod;
                CompSettings.RestrictPurcOrderModification = _orderRestrictPurcOrderMod;
                CompSettings.AutoCreateOrderRefInAddMode = _orderAutoCreateRef;
                CompSettings.ShowOrderRefsTillVchDate = _orderShowPendingTillVchDate;
                CompSettings.OrderRefPricePickingMode = _orderPricePickingMode;

                CompSettings.ConsolidateChallanItems = _challanConsolidateItems;
                CompSettings.RestrictSalewithoutChallan = _challanRestrictSalesWithoutChallan;
                CompSettings.RestrictPurcwithoutChallan = _challanRestrictPurchaseWithoutChallan;
                CompSettings.RestrictSRwithoutChallan = _challanRestrictSRWithoutChallan;
                CompSettings.RestrictPRwithoutChallan = _challanRestrictPRWithoutChallan;
                CompSettings.SkipDefaultPriceInSaleChallan = _challanSkipDefaultPriceSales;
                CompSettings.SkipDefaultPriceInPurcChallan = _challanSkipDefaultPricePurchase;
                CompSettings.AutoCreateChallanRefInAddMode = _challanAutoCreateRef;
                CompSettings.ShowChallanRefsTillVchDate = _challanShowPendingTillVchDate;
                CompSettings.ChallanRefPricePickingMode = _challanPricePickingMode;

                CompSettings.TaxOnFreeQty = FreeQtyCalculateVatOnFreeQty;

                CompSettings.SpecifyDiffMrpQtyMultiAlias = MultipleAliasSpecifyDiffMrpQty;

                // MRP & Stock
                CompSettings.MaintainSalesPriceAlso = MrpMaintainSalesPriceWithMrp;
                CompSettings.ShowZeroQtyMRPAlso = MrpShowZeroQty;
                CompSettings.GrpMRPwiseStkOnSalePrice = MrpGroupOnSalesPrice;
                CompSettings.MRPNegativeStock = mrpAdjustmentWoStockName2Code(MrpAdjustmentWoStock);

                // SerialNo settings
                CompSettings.MaintainSalesPricewithSrNo = SrNoMaintainSalesPrice;
                CompSettings.MaintainMRPwithSrNo = SrNoMaintainMRP;
                CompSettings.MaintainItemSNWarrantyAlso = SrNoMaintainWarranty;
                CompSettings.MaintainItemSNInstallationDet = SrNoMaintainInstallation;
                CompSettings.PickSrNoFromAllMC = SrNoPickFromAllWarehouse;
                CompSettings.MaintainItemSNAltUnitAlso = SrNoMaintainAltUnit;
                CompSettings.MaintainItemSerialNoDescAlso = SrNoMaintainDescription;
                CompSettings.EnforceFullQtyAllocationSrNo = SrNoEnforceFullQtyAllocation;
                CompSettings.CarryNegSerialNos = SrNoCarryNegativeToNextYear;
                CompSettings.SrNoAdjWithoutSrNoStock = srNoActionName2Code(SrNoSelectedAction);
                CompSettings.SrNoAdjustmentMode = srNoModeName2Code(SrNoSelectedMode);
                CompSettings.MaintainSerialNoImage = SrNoMaintainImage;
                CompSettings.SerialNoImagePath = SrNoImagePath;
                CompSettings.SerialNoImageNameType = srNoBasisName2Code(SrNoSelectedBasis);
                CompSettings.ItemSNDescLines = _srNoItemSNDescLines;
                // The target arrays are replaced when missing or shorter than 11 entries, so that
                // index 10 is valid. Replacing one drops its previous contents, which the loop
                // then refills for indexes 1 to 10.
                if (CompSettings.ItemSNDesc == null || CompSettings.ItemSNDesc.Length < 11)
                    CompSettings.ItemSNDesc = new string[11];
                if (CompSettings.ItemSNDescWidth == null || CompSettings.ItemSNDescWidth.Length < 11)
                    CompSettings.ItemSNDescWidth = new float[11];
                // All ten slots are copied regardless of _srNoItemSNDescLines. Slots past the line
                // count carry whatever was loaded or last received from the popup.
                for (int i = 1; i <= 10; i++)
                {
                    CompSettings.ItemSNDesc[i] = _srNoItemSNDesc[i];
                    CompSettings.ItemSNDescWidth[i] = _srNoItemSNDescWidth[i];
                }

                // AlternateUnits VchSettings
                CompSettings.HideAltQtyDet = AltUnitHideDetailsVch;
                CompSettings.ChangeAltQtyInVch = AltUnitAllowQtyChangeVch;
                CompSettings.ChangeAltCFInVch = AltUnitInputConFactorVch;

                // Save Pricing Mode settings (from the stored item pricing values)
                if (_pricingModeDataReceived)
                {
                    // These assignments run only after the pricing popup has been saved during
                    // this session.
                    CompSettings.PricingMode = _pricingMode;
                    CompSettings.MakeMRPAsSalePrice = _makeMRPAsSalePrice;
                    CompSettings.PricingModeApplicableTo = _pricingModeApplicableTo;
                    CompSettings.PIRPriceMode = _pirPriceMode;
                    CompSettings.UpdatePIRPriceDiscFromSaleVch = _updatePIRPriceDiscFromSaleVch;
                    CompSettings.AutoUpdateSelectedPIR = _autoUpdateSelectedPIR;
                    CompSettings.CheckTransactionUnitWise = _checkTransactionUnitWise;
                    CompSettings.InputPCWithParty = _priceListAfterParty;
                    CompSettings.InputPCWithItem = _priceListAfterItem;
                    CompSettings.CategoryTypeSales = _priceCategoryAtUserLevel ? 1 : 0;
                    CompSettings.PricingModeForPurc = _pricingModeForPurc;
                    CompSettings.PricingModeApplicableToForPurc = _pricingModeApplicableToForPurc;
                    CompSettings.PIRPriceModeForPurc = _pirPriceModeForPurc;
                    CompSettings.UpdatePIRPriceDiscFromPurcVch = _updatePIRPriceDiscFromPurcVch;
                    CompSettings.AutoUpdateSelectedPIRForPurc = _autoUpdateSelectedPIRForPurc;
                    CompSettings.CheckTransactionUnitWiseForPurc = _checkTransactionUnitWiseForPurc;
                    CompSettings.InputPCWithPartyForPurc = _priceListAfterPartyForPurc;
                    CompSettings.InputPCWithItemForPurc = _priceListAfterItemForPurc;
                    CompSettings.CategoryTypePurc = _priceCategoryAtUserLevelForPurc ? 1 : 0;
                }

                // When both the item-wise discount and markup codes are 3, PricingModeApplicableTo
                // is forced to 2 for sales and purchase before the save. This overrides what the
                // pricing popup sent.
                if (CompSettings.ItemWiseDiscountType == 3 && CompSettings.ItemWiseMarkupType == 3)
                {
                    if (CompSettings.PricingModeApplicableTo != 2)
                    {
                        CompSettings.PricingModeApplicableTo = 2;
                    }
                    if (CompSettings.PricingModeApplicableToForPurc != 2)
                    {
                        CompSettings.PricingModeApplicableToForPurc = 2;
                    }
                }

                CompSettings.MCAtItemLevel = MultiWarehouseAtItemLevel;
                CompSettings.ShowSPFromPPAtVchSaving = ShowSPFromPPAtVchSaving;

                CompanyService service = new CompanyService();
                string errMsg = "";
                // saveCompSettings reports failure by returning false with a message in errMsg.
                // Exceptions thrown from it are caught below and shown the same way. On success,
                // failures while refreshing the image-folder cache are swallowed, so they cannot
                // turn a completed save into an error popup.
                if (service.saveCompSettings(ref errMsg))
                {
                    // Refresh CompSettings image folder exist cache
                    try { CompSettings.refreshImageFolderExistCache(); } catch { }

                    // Re-apply dialog-managed pricing settings after saving
                    if (_pricingModeDataReceived)
                    {
                        // After a successful save the pricing fields are assigned again from the
                        // private copies. Whatever saveCompSettings did to them in memory,
                        // CompSettings ends up holding the values the pricing popup returned.
                        CompSettings.PricingMode = _pricingMode;
                        CompSettings.MakeMRPAsSalePrice = _makeMRPAsSalePrice;
                        CompSettings.PricingModeApplicableTo = _pricingModeApplicableTo;
                        CompSettings.PIRPriceMode = _pirPriceMode;
                        CompSettings.UpdatePIRPriceDiscFromSaleVch = _updatePIRPriceDiscFromSaleVch;
                        CompSettings.AutoUpdateSelectedPIR = _autoUpdateSelectedPIR;
                        CompSettings.CheckTransactionUnitWise = _checkTransactionUnitWise;
                        CompSettings.InputPCWithParty = _priceListAfterParty;
                        CompSettings.InputPCWithItem = _priceListAfterItem;
                        CompSettings.CategoryTypeSales = _priceCategoryAtUserLevel ? 1 : 0;

                        CompSettings.PricingModeForPurc = _pricingModeForPurc;
                        CompSettings.PricingModeApplicableToForPurc = _pricingModeApplicableToForPurc;
                        CompSettings.PIRPriceModeForPurc = _pirPriceModeForPurc;
                        CompSettings.UpdatePIRPriceDiscFromPurcVch = _updatePIRPriceDiscFromPurcVch;
                        CompSettings.AutoUpdateSelectedPIRForPurc = _autoUpdateSelectedPIRForPurc;
                        CompSettings.CheckTransactionUnitWiseForPurc = _checkTransactionUnitWiseForPurc;
                        CompSettings.InputPCWithPartyForPurc = _priceListAfterPartyForPurc;
                        CompSettings.InputPCWithItemForPurc = _priceListAfterItemForPurc;
                        CompSettings.CategoryTypePurc = _priceCategoryAtUserLevelForPurc ? 1 : 0;
                    }

                    // Navigation back happens only after the user dismisses the success popup, and
                    // only when NavigationService reports history to return to.
                    PopupService.Instance.ShowSuccess("Success", "Configuration saved successfully.", () =>
                    {
                        if (NavigationService.Instance.CanGoBack) NavigationService.Instance.GoBack();
                    });
                }
                else
                {
                    PopupService.Instance.ShowError("Error", "Error saving configuration: " + errMsg);
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error saving configuration: " + ex.Message);
            }
            finally
            {
                // Dispose errors are swallowed, so IsSaving is reset and progress completed even
                // if the scope fails to close.
                try { scope.Dispose(); } catch { }
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }
        }

        /// <summary>
        /// Codes 0 and 1 have their own names; 2 and any other value read as "Not Applicable".
        /// Paired with dontMaintainStockBalName2Code, an out-of-range stored code such as 5 is
        /// saved back as 2.
        /// </summary>
        private string dontMaintainStockBalCode2Name(int code)
        {
            switch (code)
            {
                case 0: return "At Item Level";
                case 1: return "In All Items";
                case 2: return "Not Applicable";
                default: return "Not Applicable";
            }
        }

        private int dontMaintainStockBalName2Code(string name)
        {
            switch (name)
            {
                case "At Item Level": return 0;
                case "In All Items": return 1;
                case "Not Applicable": return 2;
                default: return 2;
            }
        }

        /// <summary>
        /// Example: a stored 7 shows "Full Date Format" and saves back as 0. Code 2 shows "Not
        /// Required".
        /// </summary>
        private string batchDateFormatCode2Name(int code)
        {
            switch (code)
            {
                case 0: return "Full Date Format";
                case 1: return "Month Year Format";
                case 2: return "Not Required";
                default: return "Full Date Format";
            }
        }

        private int batchDateFormatName2Code(string name)
        {
            switch (name)
            {
                case "Full Date Format": return 0;
                case "Month Year Format": return 1;
                case "Not Required": return 2;
                default: return 0;
            }
        }

        /// <summary>
        /// The range check guards the array index. Code 2 gives "Always from Pricing Mode", while
        /// -1 or 3 give "Automatic(Default)".
        /// </summary>
        private string pricePickingModeCode2Name(int code)
        {
            if (code >= 0 && code < PricePickOptions.Length) return PricePickOptions[code];
            return PricePickOptions[0];
        }

        /// <summary>
        /// Array.IndexOf returns -1 for null or unknown text, which maps to code 0.
        /// </summary>
        private int pricePickingModeName2Code(string name)
        {
            int idx = Array.IndexOf(PricePickOptions, name);
            return idx < 0 ? 0 : idx;
        }

        /// <summary>
        /// Defaults favour "Allow" (code 1) in both directions. Code 0 is reached only from the
        /// exact text "Don't Allow".
        /// </summary>
        private string mrpAdjustmentWoStockCode2Name(int code)
        {
            switch (code)
            {
                case 0: return "Don't Allow";
                case 1: return "Allow";
                case 2: return "Allow with Warning";
                default: return "Allow";
            }
        }

        private int mrpAdjustmentWoStockName2Code(string name)
        {
            switch (name)
            {
                case "Don't Allow": return 0;
                case "Allow": return 1;
                case "Allow with Warning": return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// Uses the same three names and default as the MRP adjustment mapping above, but kept
        /// separate for serial numbers.
        /// </summary>
        private string srNoActionCode2Name(int code)
        {
            switch (code)
            {
                case 0: return "Don't Allow";
                case 1: return "Allow";
                case 2: return "Allow with Warning";
                default: return "Allow";
            }
        }

        /// <summary>
        /// Accepts both "Allow with Warning" and "Allow With Warning", so either capitalisation
        /// coming back from the serial number popup saves as 2.
        /// </summary>
        private int srNoActionName2Code(string name)
        {
            switch (name)
            {
                case "Don't Allow": return 0;
                case "Allow": return 1;
                case "Allow with Warning": return 2;
                case "Allow With Warning": return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// Only code 0 reads as "Continuous". Every other code, and every unknown name in the
        /// reverse method, means "Discrete" (code 1).
        /// </summary>
        private string srNoModeCode2Name(int code)
        {
            switch (code)
            {
                case 0: return "Continuous";
                case 1: return "Discrete";
                default: return "Discrete";
            }
        }

        private int srNoModeName2Code(string name)
        {
            switch (name)
            {
                case "Continuous": return 0;
                case "Discrete": return 1;
                default: return 1;
            }
        }

        /// <summary>
        /// Basis codes start at 1. Code 0, or anything out of range, displays as "Only Serial No."
        /// and is saved back as 1.
        /// </summary>
        private string srNoBasisCode2Name(int code)
        {
            switch (code)
            {
                case 1: return "Only Serial No.";
                case 2: return "Item Name + Serial No.";
                case 3: return "Item Alias + Serial No.";
                default: return "Only Serial No.";
            }
        }

        private int srNoBasisName2Code(string name)
        {
            switch (name)
            {
                case "Only Serial No.": return 1;
                case "Item Name + Serial No.": return 2;
                case "Item Alias + Serial No.": return 3;
                default: return 1;
            }
        }

        /// <summary>
        /// Runs the same save flow as SaveCommand.
        /// </summary>
        private void saveAndNew()
        {
            saveSettings();
        }

        private void cancel()
        {
        }

        /// <summary>
        /// The batch popup takes its boolean options as "Y"/"N" strings but returns them as bools
        /// in its close arguments. The Batch* properties change only on a saved close and reach
        /// CompSettings at the next save.
        /// </summary>
        private void configureBatchDetails()
        {
            var page = new BatchDetailsPage(true);
            if (page.DataContext is BatchDetailsViewModel vm)
            {
                vm.MfrDate = BatchMfrDateFormat;
                vm.ExpiryDate = BatchExpiryDateFormat;
                vm.WarnDays = BatchWarnDays;
                vm.MRP = BatchMRP ? "Y" : "N";
                vm.SalePrice = BatchSalePrice ? "Y" : "N";
                vm.ZeroBatchInList = BatchZeroBatchInList ? "Y" : "N";
                vm.ExpiredAdjustment = BatchExpiredAdjustment ? "Y" : "N";
                vm.PendingBatchTillDate = BatchPendingBatchTillDate ? "Y" : "N";
                vm.DisallowNegativeBatchNextFY = BatchDisallowNegativeBatchNextFY ? "Y" : "N";
                vm.AllocateFullQty = BatchAllocateFullQty ? "Y" : "N";
                vm.DisallowExpiredNextFY = BatchDisallowExpiredNextFY ? "Y" : "N";
                vm.Narration = BatchNarration ? "Y" : "N";
                vm.IssueExpiredBatch = BatchIssueExpiredBatch;
                vm.NegativeStockWarning = BatchNegativeStockWarning;
                vm.DuplicateBatchWarning = BatchDuplicateBatchWarning;

                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved)
                    {
                        BatchMfrDateFormat = e.MfrDate;
                        BatchExpiryDateFormat = e.ExpiryDate;
                        BatchWarnDays = e.WarnDays;
                        BatchMRP = e.MRP;
                        BatchSalePrice = e.SalePrice;
                        BatchZeroBatchInList = e.ZeroBatchInList;
                        BatchExpiredAdjustment = e.ExpiredAdjustment;
                        BatchPendingBatchTillDate = e.PendingBatchTillDate;
                        BatchDisallowNegativeBatchNextFY = e.DisallowNegativeBatchNextFY;
                        BatchAllocateFullQty = e.AllocateFullQty;
                        BatchDisallowExpiredNextFY = e.DisallowExpiredNextFY;
                        BatchNarration = e.Narration;
                        BatchIssueExpiredBatch = e.IssueExpiredBatch;
                        BatchNegativeStockWarning = e.NegativeStockWarning;
                        BatchDuplicateBatchWarning = e.DuplicateBatchWarning;
                    }
                    closePopupOverlay();
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Along with its own options, the popup is told whether multi warehouse and alternate
        /// units are on, using the current and possibly unsaved toggles.
        /// </summary>
        private void configureSerialNoDetails()
        {
            var page = new SerialNumberConfig(true);
            if (page.DataContext is SerialNumberConfigViewModel vm)
            {
                vm.MaintainSalesPrice = SrNoMaintainSalesPrice;
                vm.MaintainMRP = SrNoMaintainMRP;
                vm.MaintainWarranty = SrNoMaintainWarranty;
                vm.MaintainInstallation = SrNoMaintainInstallation;
                vm.PickFromAllWarehouse = SrNoPickFromAllWarehouse;
                vm.MaintainAltUnit = SrNoMaintainAltUnit;
                vm.MaintainDescription = SrNoMaintainDescription;
                vm.EnforceFullQtyAllocation = SrNoEnforceFullQtyAllocation;
                vm.CarryNegativeToNextYear = SrNoCarryNegativeToNextYear;

                vm.SelectedAction = SrNoSelectedAction;
                vm.SelectedMode = SrNoSelectedMode;
                vm.MaintainImage = SrNoMaintainImage;
                vm.SelectedBasis = SrNoSelectedBasis;
                vm.ImagePath = SrNoImagePath;
                vm.IsMultiGodownEnabled = MultiWarehouseEnabled;
                vm.IsAlternateUnitEnabled = AlternateUnitsEnabled;

                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved)
                    {
                        SrNoMaintainSalesPrice = e.MaintainSalesPrice;
                        SrNoMaintainMRP = e.MaintainMRP;
                        SrNoMaintainWarranty = e.MaintainWarranty;
                        SrNoMaintainInstallation = e.MaintainInstallation;
                        SrNoPickFromAllWarehouse = e.PickFromAllWarehouse;
                        SrNoMaintainAltUnit = e.MaintainAltUnit;
                        SrNoMaintainDescription = e.MaintainDescription;
                        SrNoEnforceFullQtyAllocation = e.EnforceFullQtyAllocation;
                        SrNoCarryNegativeToNextYear = e.CarryNegativeToNextYear;
                        SrNoSelectedAction = e.SelectedAction;
                        SrNoSelectedMode = e.SelectedMode;
                        SrNoMaintainImage = e.MaintainImage;
                        SrNoSelectedBasis = e.SelectedBasis;
                        SrNoImagePath = e.ImagePath;
                        _srNoItemSNDescLines = e.ItemSNDescLines;
                        // Description lines are copied for indexes 1 up to the returned line
                        // count, capped at 10. Example: ItemSNDescLines of 3 copies slots 1 to 3
                        // and leaves slots 4 to 10 as they were.
                        for (int i = 1; i <= e.ItemSNDescLines && i <= 10; i++)
                        {
                            _srNoItemSNDesc[i] = e.ItemSNDesc[i];
                            _srNoItemSNDescWidth[i] = e.ItemSNDescWidth[i];
                        }
                    }
                    closePopupOverlay();
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureSalesQuotation()
        {
            openSalesQuotation();
        }

        private void configureOrders()
        {
            openOrders();
        }

        private void configureAlternateUnits()
        {
            openAlternateUnits();
        }

        private void configureMultiWarehouse()
        {
            openMultiWarehouse();
        }

        /// <summary>
        /// Opens the parameter options popup seeded from the _param fields. Alternate-unit
        /// availability is passed at once; every other value is applied when the page loads. A
        /// saved close replaces all _param fields and the parameter list.
        /// </summary>
        private void configureParameterizedDetails()
        {
            var page = new Config_ParameterOptions(true);
            var dataContext = page.DataContext;
            if (dataContext is Config_ParameterOptionsViewModel vm)
            {
                vm.IsAlternateUnitsEnabled = AlternateUnitsEnabled;

                // Values are pushed in the page's Loaded event rather than immediately. The
                // handler unsubscribes itself first, because WPF can raise Loaded again when a
                // page re-enters the visual tree, and a second run would overwrite the user's
                // edits.
                RoutedEventHandler? onLoaded = null;
                onLoaded = (s, ev) =>
                {
                    page.Loaded -= onLoaded;
                    vm.NoOfParameters = _paramNoOfStockParam.ToString();
                    vm.IsParameterAdjDropdown = _paramEnableParamStockAdjDropdown;
                    vm.IsPickParameterDropdown = _paramPickParameterDropdown;
                    vm.IsSalesPrice = _paramMaintainSalesPricewithParam;
                    vm.IsGroupStockBySalesPrice = _paramGroupParamOnSalePrice;
                    vm.IsMRP = _paramMaintainMRPwithParam;
                    vm.IsTranPrice = _paramInputPriceValueForParam;
                    vm.IsDiscount = _paramEnableParamDisc;
                    vm.IsMarkup = _paramMarkup;
                    vm.IsAllocateFullQty = _paramEnforceFullQtyAllocationParam;
                    vm.IsGroupStockByAltQty = _paramMaintainAltQtyWithParam;
                    vm.IsDisallowNegativeParams = _paramDisallowNegativeParam;
                    // Stored integer codes are turned into display names by the popup's own
                    // Get...Name helpers, and they come back as codes in the close arguments.
                    vm.SelectedAdjWarning = vm.GetAdjWarningName(_paramBCNNegativeStock);
                    vm.SelectedBCNSourceDeletion = vm.GetBCNSourceDeletionName(_paramBCNSourceDeletion);
                    vm.IsBarcodeEnabled = _paramEnableParamBCNGeneration;
                    vm.IsDuplicateBCN = _paramBCNDuplication;
                    vm.IsUniqueBCN = _paramBCNUnique;
                    vm.IsMultipleMRP = _paramMaintainMultipleMRPwithBCN;
                    vm.SelectedMode = vm.GetModeName(_paramBCNGenerationMode);
                    vm.Prefix = _paramBCNPrefix ?? "";
                    vm.BcnLength = _paramBCNAutoNoChar.ToString();
                    vm.SelectedBCNFormat = vm.GetBCNFormatName(_paramBCNFormat);
                    vm.SelectedStructure = _paramBCNItemParamStructure ?? "";
                    // A blank basis, or the stored spelling "Continous", is shown as "Continuous".
                    // Any other stored basis is passed through unchanged.
                    vm.SelectedBasis = string.IsNullOrEmpty(_paramBCNBasis) || _paramBCNBasis == "Continous" ? "Continuous" : _paramBCNBasis;
                    vm.IsBCNImage = _paramBCNImage;
                    vm.SetStockParamCol(_paramStockParamCol);
                };
                page.Loaded += onLoaded;

                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved)
                    {
                        // On a saved close, the popup's list replaces the private copy (an empty
                        // list if null), and every option field is overwritten from the close
                        // arguments, ready for applyAndSaveSettings.
                        _paramStockParamCol = e.StockParamCol ?? new List<StockParamDetail>();
                        _paramNoOfStockParam = e.NoOfParameters;
                        _paramEnableParamStockAdjDropdown = e.IsParameterAdjDropdown;
                        _paramPickParameterDropdown = e.IsPickParameterDropdown;
                        _paramMaintainSalesPricewithParam = e.IsSalesPrice;
                        _paramMaintainMRPwithParam = e.IsMRP;
                        _paramGroupParamOnSalePrice = e.IsGroupStockBySalesPrice;
                        _paramInputPriceValueForParam = e.IsTranPrice;
                        _paramEnableParamDisc = e.IsDiscount;
                        _paramMarkup = e.IsMarkup;
                        _paramEnforceFullQtyAllocationParam = e.IsAllocateFullQty;
                        _paramMaintainAltQtyWithParam = e.IsGroupStockByAltQty;
                        _paramDisallowNegativeParam = e.IsDisallowNegativeParam;
                        _paramBCNNegativeStock = e.SelectedAdjWarningCode;
                        _paramBCNSourceDeletion = e.SelectedBCNSourceDeletionCode;
                        _paramEnableParamBCNGeneration = e.IsBarcodeEnabled;
                        _paramBCNDuplication = e.IsDuplicateBCN;
                        _paramBCNUnique = e.IsUniqueBCN;
                        _paramMaintainMultipleMRPwithBCN = e.IsMultipleMRP;
                        _paramBCNGenerationMode = e.SelectedModeCode;
                        _paramBCNPrefix = e.Prefix ?? "";
                        _paramBCNAutoNoChar = e.BcnLength;
                        _paramBCNFormat = e.SelectedBCNFormatCode;
                        _paramBCNItemParamStructure = e.SelectedStructure ?? "";
                        _paramBCNBasis = e.SelectedBasis ?? "";
                        _paramBCNImage = e.IsBCNImage;
                    }
                    closePopupOverlay();
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureMRPDetails()
        {
            openMRPDetails();
        }

        private void configurePurchaseQuotation()
        {
            openPurchaseQuotation();
        }

        private void configureChallans()
        {
            openChallans();
        }

        /// <summary>
        /// Shows an information message only. No page is placed in the overlay.
        /// </summary>
        private void configurePackagingUnit()
        {
            PopupService.Instance.ShowInfo("Coming Soon", "Packaging Unit configuration is not available yet.");
        }

        private void configureEnableFreeQty()
        {
            openEnableFreeQty();
        }

        /// <summary>
        /// Unlike the other popups, this one is seeded straight from CompSettings rather than from
        /// view-model fields. It always shows the stored values, and a stored character limit of 0
        /// is shown as "80".
        /// </summary>
        private void configureMaintainImagesNotes()
        {
            var page = new OptionsImagesNotes(OptionsFormType.Item, true);
            if (page.DataContext is OptionsImagesNotesViewModel vm)
            {
                vm.MaintainImageItemMaster = CompSettings.EnableItemMastImage;
                vm.ImageFolder = CompSettings.ItemMastImageFolderPath ?? "";
                vm.SaveItemMasterImageDB = CompSettings.EnableItemMastImageSaving;
                vm.SaveItemMasterImageGoogleDrive = CompSettings.EnableItemMastDocsInGoogleDrive;
                vm.MaintainNotesItemMaster = CompSettings.EnableItemMastNotes;
                int charCount2 = CompSettings.MaxCharForItemMastNotes;
                vm.MaxCharOneLineItem = charCount2 == 0 ? "80" : charCount2.ToString();
                vm.ShowItemNotesDataEntry = CompSettings.EnableItemNotesInDataEntry;
                vm.MaintainImageInventoryVouchers = CompSettings.EnableImagesInInvVch;
                vm.SaveInventoryVouchersImageDB = CompSettings.EnableInvVchImageSaving;
                vm.SaveInventoryVouchersImageGoogleDrive = CompSettings.EnableItemVchImgInGoogleDrive;
                vm.MaintainNotesInventoryVouchers = CompSettings.EnableNotesInInvVch;
                int charCount3 = CompSettings.MaxCharForInvVchNotes;
                vm.MaxCharOneLineVouchers = charCount3 == 0 ? "80" : charCount3.ToString();

                vm.RequestClose += (s, e) =>
                {
                    if (e.Saved)
                    {
                        // After a saved close, the toggle is recomputed from the four CompSettings
                        // image and notes flags. _isLoading is raised around the assignment so the
                        // setter does not reopen this popup when the result is true.
                        _isLoading = true;
                        MaintainImagesNotesEnabled = CompSettings.EnableItemMastNotes || CompSettings.EnableNotesInInvVch ||
                                                     CompSettings.EnableItemMastImage || CompSettings.EnableImagesInInvVch;
                        _isLoading = false;
                    }

                    closePopupOverlay();
                };
            }

            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureMultipleAliases()
        {
            openMultipleAliasesItem();
        }

        /// <summary>
        /// Offers to rewrite the stock-balance default in all items, with a different button set
        /// for each mode. "Not Applicable" offers Not Applicable/Cancel, "At Item Level" offers
        /// Applicable/Not Applicable/Cancel, and "In All Items" offers Applicable/Cancel.
        /// </summary>
        private void updateDontMaintainStockBal()
        {
            // The mode is taken from the on-screen text, so an unsaved selection decides which
            // buttons appear.
            int currentValue = dontMaintainStockBalName2Code(DontMaintainStockBalText);
            Page? confirmPage = null;

            if (currentValue == 2) // Not Applicable
            {
                confirmPage = new FrmOptions("Update default value in all items for not maintaining stock as", "Not Applicable", "Cancel", "", true);
            }
            else if (currentValue == 0) // At Item Level
            {
                confirmPage = new FrmOptions("Update default value in all items for not maintaining stock as", "Applicable", "Not Applicable", "Cancel", true);
            }
            else if (currentValue == 1) // In All Items
            {
                confirmPage = new FrmOptions("Update default value in all items for not maintaining stock as", "Applicable", "Cancel", "", true);
            }

            if (confirmPage != null)
            {
                object confirmPageData = confirmPage.DataContext;

                if (confirmPageData is FrmOptionsViewModel vm)
                {
                    vm.RequestClose += (s, e) =>
                    {
                        bool saveToDb = false;
                        bool targetIsTrue = false;

                        // SelectedOption is the 1-based button number. Mode 2 with option 1 writes
                        // false. Mode 0 with option 1 writes true, and with option 2 writes false.
                        // Mode 1 with option 1 writes true. Every other answer, including each
                        // Cancel button, changes nothing.
                        if (currentValue == 2 && vm.SelectedOption == 1)
                        {
                            saveToDb = true;
                            targetIsTrue = false;
                        }
                        else if (currentValue == 0)
                        {
                            if (vm.SelectedOption == 1)
                            {
                                saveToDb = true;
                                targetIsTrue = true;
                            }
                            else if (vm.SelectedOption == 2)
                            {
                                saveToDb = true;
                                targetIsTrue = false;
                            }
                        }
                        else if (currentValue == 1 && vm.SelectedOption == 1)
                        {
                            saveToDb = true;
                            targetIsTrue = true;
                        }

                        // The item update runs immediately through CompanyService, independent of
                        // the screen's Save. A failure is reported, and the overlay still closes.
                        if (saveToDb)
                        {
                            try
                            {
                                var companyService = new CompanyService();
                                companyService.updateDoNotMaintainStkBalDefaultValue(targetIsTrue);
                                PopupService.Instance.ShowInfo("Don't maintain stock !", "Default Values updated successfully. Also it is recommended to run 'Update Master Balances' from 'Housekeeping' menu.");
                            }
                            catch (Exception ex)
                            {
                                PopupService.Instance.ShowError("Error", "Error updating default value: " + ex.Message);
                            }
                        }

                        closePopupOverlay();
                    };
                }
            }

            if (confirmPage != null)
            {
                CurrentPopupPage = confirmPage;
                IsPopupOverlayOpen = true;
            }
        }

        /// <summary>
        /// Runs after the user picks a new mode. Moving to "Not Applicable" needs confirmation and
        /// an immediate item update. Any other new mode is simply recorded as the new baseline in
        /// _oldDoNotMaintainStkBal.
        /// </summary>
        private void handleDontMaintainStockBalChange()
        {
            int currentValue = dontMaintainStockBalName2Code(DontMaintainStockBalText);
            // A change back to the baseline, for example re-picking the loaded mode, does nothing.
            if (_oldDoNotMaintainStkBal == currentValue) return;

            if (currentValue == 2) // Changed to Not Applicable
            {
                var confirmPage = new FrmOptions("Update default value in all items for not maintaining stock as", "Not Applicable", "Cancel", "", true);
                object confirmPageData = confirmPage.DataContext;

                if (confirmPageData is FrmOptionsViewModel vm)
                {
                    vm.RequestClose += (s, e) =>
                    {
                        // Option 1 is the first button ("Not Applicable"). Any other answer, including
                        // cancel, restores the previous selection.
                        if (vm.SelectedOption == 1) // Not Applicable
                        {
                            try
                            {
                                var companyService = new CompanyService();
                                companyService.updateDoNotMaintainStkBalDefaultValue(false);
                                PopupService.Instance.ShowInfo("Don't maintain stock !", "Default Values updated successfully. Also it is recommended to run 'Update Master Balances' from 'Housekeeping' menu.");
                                // The baseline moves only after the item update succeeds.
                                _oldDoNotMaintainStkBal = currentValue;
                            }
                            catch (Exception ex)
                            {
                                PopupService.Instance.ShowError("Error", "Error updating default value: " + ex.Message);
                                // The revert runs with _isLoading raised, so the text setter does
                                // not call this method again.
                                _isLoading = true;
                                DontMaintainStockBalText = dontMaintainStockBalCode2Name(_oldDoNotMaintainStkBal);
                                _isLoading = false;
                            }
                        }
                        else
                        {
                            _isLoading = true;
                            DontMaintainStockBalText = dontMaintainStockBalCode2Name(_oldDoNotMaintainStkBal);
                            _isLoading = false;
                        }

                        closePopupOverlay();
                    };

                    // The overlay opens only when the confirmation page exposes the expected view
                    // model. Otherwise the new selection stays without a prompt.
                    CurrentPopupPage = confirmPage;
                    IsPopupOverlayOpen = true;
                }
            }
            else
            {
                _oldDoNotMaintainStkBal = currentValue;
            }
        }

        /// <summary>
        /// Copies every stored CompSettings value into the view model inside a form-load scope,
        /// with _isLoading raised so setters skip popups and warnings. Some toggles are locked when
        /// TranServices checks return true. An exception shows an error popup and leaves properties
        /// not yet reached at their constructor defaults.
        /// </summary>
        private void LoadData()
        {
            _isLoading = true;
            // The scope is disposed in finally, and any error from disposing it is swallowed.
            IDisposable scope = DbContextLifecycle.openFormLoadScope();
            try
            {
                // Data loaded - Map properties
                BatchDetailsEnabled = CompSettings.BatchByBatch;
                SerialNoDetailsEnabled = CompSettings.EnableSerialNoTracking;
                SalesQuotationEnabled = CompSettings.EnableSaleQuotation;
                PurchaseQuotationEnabled = CompSettings.EnablePurchaseQuotation;
                OrdersEnabled = CompSettings.OrderProcessing;

                AlternateUnitsEnabled = CompSettings.AlternateUnit;
                MultiWarehouseEnabled = CompSettings.MultiGodown;

                // Disable toggle if Multi Warehouse entries exist
                if (MultiWarehouseEnabled)
                {
                    // The lock checks run only when the option is already on, so a switched-off
                    // option is never locked here.
                    var tranService = new TranServices();
                    if (tranService.ifMultiMCExist() || tranService.ifMCWiseInventoryTranExists())
                    {
                        IsMultiWarehouseToggleEnabled = false;
                    }
                    // Disable config link if MC at item level and vouchers with it exist
                    if (CompSettings.MCAtItemLevel)
                    {
                        // IsMultiWarehouseConfigEnabled goes false only when
                        // warehouse-at-item-level is stored on and isVchWithMCAtItemLevelExist
                        // returns true. That disables ConfigureMultiWarehouseCommand through its
                        // can-execute predicate.
                        if (tranService.isVchWithMCAtItemLevelExist())
                        {
                            IsMultiWarehouseConfigEnabled = false;
                        }
                    }
                }

                ItemCategoryEnabled = CompSettings.MaintainItemCategory;
                ItemCategoryCaption = CompSettings.ItemCategoryCaption;
                ParameterizedDetailsEnabled = CompSettings.EnableMultiParamStock;

                // Load ParameterizedDetails data
                _paramNoOfStockParam = CompSettings.NoOfStockParam;
                _paramEnableParamStockAdjDropdown = CompSettings.EnableParamStockAdjDropdown;
                _paramPickParameterDropdown = CompSettings.EnableParamStockQtyInDropdown;
                _paramMaintainMRPwithParam = CompSettings.MaintainMRPwithParam;
                _paramMaintainSalesPricewithParam = CompSettings.MaintainSalesPricewithParam;
                _paramGroupParamOnSalePrice = CompSettings.GroupParamOnSalePrice;
                _paramInputPriceValueForParam = CompSettings.InputPriceValueForParam;
                _paramEnableParamDisc = CompSettings.EnableParamDisc;
                _paramMarkup = CompSettings.EnableParamMarkup;
                _paramEnforceFullQtyAllocationParam = CompSettings.EnforceFullQtyAllocationParam;
                _paramMaintainAltQtyWithParam = CompSettings.MaintainAltQtyWithParam;
                _paramDisallowNegativeParam = !CompSettings.CarryNegativeParamStock;
                _paramBCNNegativeStock = CompSettings.BCNNegativeStock;
                _paramBCNSourceDeletion = CompSettings.BCNSourceDeletion;
                _paramEnableParamBCNGeneration = CompSettings.EnableParamBCNGeneration;
                _paramBCNDuplication = CompSettings.BCNDuplication;
                _paramBCNUnique = CompSettings.BCNForEachQty;
                _paramMaintainMultipleMRPwithBCN = CompSettings.MaintainMultipleMRPwithBCN;
                _paramBCNGenerationMode = CompSettings.BCNGenerationMode;
                _paramBCNPrefix = CompSettings.BCNPrefix ?? "";
                _paramBCNAutoNoChar = CompSettings.BCNAutoNoChar;
                _paramBCNFormat = CompSettings.BCNFormat;
                _paramBCNItemParamStructure = CompSettings.BCNItemParamStructure ?? "";
                _paramBCNBasis = CompSettings.BCNGenerationBasis ?? "";
                _paramBCNImage = CompSettings.MaintainBCNImage;
                // A shallow copy, so the parameter popup can replace this list without changing
                // CompSettings.StockParamCol before save.
                _paramStockParamCol = CompSettings.StockParamCol != null ? new List<StockParamDetail>(CompSettings.StockParamCol) : new List<StockParamDetail>();

                MRPDetailsEnabled = CompSettings.EnableMRPWiseStock;

                ChallansEnabled = CompSettings.EnableChallan;
                if (ChallansEnabled)
                {
                    var tranService = new TranServices();
                    if (tranService.ifChallanAdjustmentExist())
                    {
                        IsChallansToggleEnabled = false;
                    }
                }

                StockValueWarehouseBasisEnabled = CompSettings.StockValMCWise;
                PackagingUnitEnabled = CompSettings.PackagingUnit;
                EnableFreeQtyEnabled = CompSettings.EnableFreeQty;
                SchemeEnabled = CompSettings.EnableScheme;

                // Stored ints become text here. A value of two or more digits, such as 10, fails
                // isValidSingleDigit and leaves the property at its constructor default.
                QtyDecimal = CompSettings.QtyDecimal.ToString();
                ItemWiseDiscDecimal = CompSettings.ItemwiseDiscDecimal.ToString();
                AltQtyDecimal = CompSettings.AltQtyConDecimal.ToString();

                string salesPurcAccText = CommonFnc.salePurcAccWithCode2DisplayName(CompSettings.SalePurcAccWith);
                // A display name not among the options built in initializePopupOptions falls back
                // to the first option. The same applies to the stock account basis below.
                if (SalesPurcAccountWithOptions.Contains(salesPurcAccText))
                {
                    SalesPurcAccountWithText = salesPurcAccText;
                }
                else if (SalesPurcAccountWithOptions.Count > 0)
                {
                    SalesPurcAccountWithText = SalesPurcAccountWithOptions[0];
                }

                string stkAccText = CommonFnc.stockAccWithCode2Name(CompSettings.StockAccWith);
                if (StockAccountWithOptions.Contains(stkAccText))
                {
                    StockAccountWithText = stkAccText;
                }
                else if (StockAccountWithOptions.Count > 0)
                {
                    StockAccountWithText = StockAccountWithOptions[0];
                }

                string stockValMethodText = CommonFnc.stockValMethodCode2Name(CompSettings.StockValMethod);
                // Unlike the account combos, an unmatched stock valuation name has no fallback.
                // StockValueMethodText keeps its constructor value of empty text.
                int idx = StockValueMethodOptions.IndexOf(stockValMethodText);
                if (idx >= 0)
                {
                    StockValueMethodText = StockValueMethodOptions[idx];
                }

                DiscountTypeText = CommonFnc.getDiscountTypeName(CompSettings.ItemWiseDiscountType);
                ItemWiseValuationMethodEnabled = CompSettings.SepSVMForItems;
                ItemSizingInfoEnabled = CompSettings.EnableItemSizingInfo;

                AllowReturnInSalesEnabled = CompSettings.EnableSalesReturnInSales;
                if (AllowReturnInSalesEnabled)
                {
                    var tranService = new TranServices();
                    if (tranService.ifSaleReturnQtyTranExist())
                    {
                        IsAllowReturnInSalesToggleEnabled = false;
                    }
                }
                ValidateReturnsInSalesEnabled = CompSettings.SalesBillDetInSalesRet;
                ShowLastTransInSalesEnabled = CompSettings.ShowLastTranForSale;
                ShowItemCurBalEnabled = CompSettings.ShowItemCurBal;
                // Counts are shown as text. Save parses them back with
                // CommonFnc.convertStringToInt.
                NoOfLastTranForSale = CompSettings.NoOfLastTranForSale.ToString();
                DrugLicenseEnabled = CompSettings.EnableDrugLicence;
                FssaiLicenceEnabled = CompSettings.EnableFSSAINo;
                DateWisePricingEnabled = CompSettings.EnableDatewisePricing;
                CalculateItemSalePriceEnabled = CompSettings.EnableItemSPFromPP;
                ShowSPFromPPAtVchSaving = CompSettings.ShowSPFromPPAtVchSaving;
                // The images and notes toggle is derived, not stored: it is on when any of the
                // four item master or inventory voucher image or notes flags is on.
                MaintainImagesNotesEnabled = CompSettings.EnableItemMastNotes || CompSettings.EnableNotesInInvVch ||
                                             CompSettings.EnableItemMastImage || CompSettings.EnableImagesInInvVch;
                MarkupTypeText = CommonFnc.getMarkupTypeName(CompSettings.ItemWiseMarkupType);
                MultipleAliasesEnabled = CompSettings.MultipleItemAlias;
                CarryPendingMaterialEnabled = CompSettings.CarryPendingMaterial;

                AllowReturnInPurchaseEnabled = CompSettings.EnablePurcReturnInPurchase;
                if (AllowReturnInPurchaseEnabled)
                {
                    var tranService = new TranServices();
                    if (tranService.ifPurcReturnQtyTranExist())
                    {
                        IsAllowReturnInPurchaseToggleEnabled = false;
                    }
                }
                ValidateReturnsInPurchaseEnabled = CompSettings.PurcBillDetInPurcRet;
                ShowLastTransInPurcEnabled = CompSettings.ShowLastTranForPurc;
                NoOfLastTransInPurc = CompSettings.NoOfLastTranForPurc.ToString();
                DLNo1 = CompSettings.CompDrugLicenceNo;
                DLNo2 = CompSettings.CompDrugLicenceNo2;
                FssaiNo = CompSettings.FSSAINo;
                // The baseline is stored before the text, so the text setter compares against the
                // loaded code once loading ends.
                _oldDoNotMaintainStkBal = CompSettings.DoNotMaintainStkBal;
                DontMaintainStockBalText = dontMaintainStockBalCode2Name(CompSettings.DoNotMaintainStkBal);

                BatchMfrDateFormat = batchDateFormatCode2Name(CompSettings.BatchMfgDateFormat);
                BatchExpiryDateFormat = batchDateFormatCode2Name(CompSettings.BatchExpDateFormat);
                BatchMRP = CompSettings.MaintainMRPwithBatch;
                BatchSalePrice = CompSettings.MaintainSalesPricewithBatch;
                BatchZeroBatchInList = CompSettings.AllowAppendToBlankBatch;
                BatchDisallowNegativeBatchNextFY = CompSettings.DisallowCarryNegStockBatch;
                BatchAllocateFullQty = CompSettings.FullQtyAdjToBatchRef;
                BatchIssueExpiredBatch = CommonFnc.expiredBatchAdjustmentCode2Name(CompSettings.TreatExpiredBatch);
                BatchNegativeStockWarning = CommonFnc.expiredBatchAdjustmentCode2Name(CompSettings.TreatNegativeStock);
                BatchDuplicateBatchWarning = CommonFnc.expiredBatchAdjustmentCode2Name(CompSettings.TreatDuplicateBatches);
                BatchNarration = CompSettings.MaintainNarrationWithBatch;
                BatchPendingBatchTillDate = CompSettings.ShowPendingBatchesTillDate;
                BatchExpiredAdjustment = CompSettings.DontShowExpiredBatches;
                BatchDisallowExpiredNextFY = CompSettings.DontCarryExpiredItemToNextFY;
                // Warn days become text here. On save, a value that no longer parses keeps the
                // stored number.
                BatchWarnDays = CompSettings.ExpiryNoOfDays.ToString();

                SalesQuotationAutoCreateRef = CompSettings.AutoCreateSaleQuotationRefInAddMode;
                SalesQuotationShowPendingTillVchDate = CompSettings.ShowSaleQtnRefsTillVchDate;
                // Out-of-range stored codes show as "Automatic(Default)" and save back as 0.
                SalesQuotationPricePickingMode = pricePickingModeCode2Name(CompSettings.SaleQtnRefPricePickingMode);

                PurchaseQuotationAutoCreateRef = CompSettings.AutoCreatePurchaseQuotationRefInAddMode;
                PurchaseQuotationShowPendingTillVchDate = CompSettings.ShowPurcQtnRefsTillVchDate;
                PurchaseQuotationPricePickingMode = pricePickingModeCode2Name(CompSettings.PurcQtnRefPricePickingMode);

                _orderConsolidateItems = CompSettings.ConsolidateOrderItems;
                _orderRestrictSalesWithoutOrder = CompSettings.RestrictSalewithoutOrder;
                _orderRestrictPurchaseWithoutOrder = CompSettings.RestrictPurcwithoutOrder;
                _orderRestrictSaleOrderMod = CompSettings.RestrictSaleOrderModification;
                _orderRestrictPurcOrderMod = CompSettings.RestrictPurcOrderModification;
                _orderAutoCreateRef = CompSettings.AutoCreateOrderRefInAddMode;
                _orderShowPendingTillVchDate = CompSettings.ShowOrderRefsTillVchDate;
                _orderPricePickingMode = CompSettings.OrderRefPricePickingMode;

                _challanConsolidateItems = CompSettings.ConsolidateChallanItems;
                _challanRestrictSalesWithoutChallan = CompSettings.RestrictSalewithoutChallan;
                _challanRestrictPurchaseWithoutChallan = CompSettings.RestrictPurcwithoutChallan;
                _challanRestrictSRWithoutChallan = CompSettings.RestrictSRwithoutChallan;
                _challanRestrictPRWithoutChallan = CompSettings.RestrictPRwithoutChallan;
                _challanSkipDefaultPriceSales = CompSettings.SkipDefaultPriceInSaleChallan;
                _challanSkipDefaultPricePurchase = CompSettings.SkipDefaultPriceInPurcChallan;
                _challanAutoCreateRef = CompSettings.AutoCreateChallanRefInAddMode;
                _challanShowPendingTillVchDate = CompSettings.ShowChallanRefsTillVchDate;
                _challanPricePickingMode = CompSettings.ChallanRefPricePickingMode;

                FreeQtyCalculateVatOnFreeQty = CompSettings.TaxOnFreeQty;

                MultipleAliasSpecifyDiffMrpQty = CompSettings.SpecifyDiffMrpQtyMultiAlias;

                // MRP & Stock
                MrpMaintainSalesPriceWithMrp = CompSettings.MaintainSalesPriceAlso;
                MrpShowZeroQty = CompSettings.ShowZeroQtyMRPAlso;
                MrpGroupOnSalesPrice = CompSettings.GrpMRPwiseStkOnSalePrice;
                // An unknown stored code shows as "Allow" and saves back as 1.
                MrpAdjustmentWoStock = mrpAdjustmentWoStockCode2Name(CompSettings.MRPNegativeStock);

                // SerialNo settings
                SrNoMaintainSalesPrice = CompSettings.MaintainSalesPricewithSrNo;
                SrNoMaintainMRP = CompSettings.MaintainMRPwithSrNo;
                SrNoMaintainWarranty = CompSettings.MaintainItemSNWarrantyAlso;
                SrNoMaintainInstallation = CompSettings.MaintainItemSNInstallationDet;
                SrNoPickFromAllWarehouse = CompSettings.PickSrNoFromAllMC;
                SrNoMaintainAltUnit = CompSettings.MaintainItemSNAltUnitAlso;
                SrNoMaintainDescription = CompSettings.MaintainItemSerialNoDescAlso;
                SrNoEnforceFullQtyAllocation = CompSettings.EnforceFullQtyAllocationSrNo;
                SrNoCarryNegativeToNextYear = CompSettings.CarryNegSerialNos;
                SrNoSelectedAction = srNoActionCode2Name(CompSettings.SrNoAdjWithoutSrNoStock);
                SrNoSelectedMode = srNoModeCode2Name(CompSettings.SrNoAdjustmentMode);
                SrNoMaintainImage = CompSettings.MaintainSerialNoImage;
                SrNoImagePath = CompSettings.SerialNoImagePath;
                SrNoSelectedBasis = srNoBasisCode2Name(CompSettings.SerialNoImageNameType);
                _srNoItemSNDescLines = CompSettings.ItemSNDescLines;
                // Indexes 1 to 10 are copied only as far as the stored array reaches. With a
                // shorter or null array, the remaining slots keep their default null or 0 values.
                if (CompSettings.ItemSNDesc != null)
                    for (int i = 1; i <= 10 && i < CompSettings.ItemSNDesc.Length; i++)
                        _srNoItemSNDesc[i] = CompSettings.ItemSNDesc[i];
                if (CompSettings.ItemSNDescWidth != null)
                    for (int i = 1; i <= 10 && i < CompSettings.ItemSNDescWidth.Length; i++)
                        _srNoItemSNDescWidth[i] = CompSettings.ItemSNDescWidth[i];

                // AlternateUnits VchSettings
                AltUnitHideDetailsVch = CompSettings.HideAltQtyDet;
                AltUnitAllowQtyChangeVch = CompSettings.ChangeAltQtyInVch;
                AltUnitInputConFactorVch = CompSettings.ChangeAltCFInVch;

                // MultiWarehouse Settings
                MultiWarehouseAtItemLevel = CompSettings.MCAtItemLevel;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error loading configuration: " + ex.Message);
            }
            finally
            {
                try { scope.Dispose(); } catch { }
                // _isLoading is cleared even after a failure, so later user changes trigger their
                // popups again.
                _isLoading = false;
            }
        }

        // Popup Management
        private bool _isPopupOverlayOpen;
        private Page? _currentPopupPage;
        private IEnumerable<ButtonItem>? _actionItems;
        /// <summary>
        /// Each entry pairs a parent page with an optional action to run when returning to it.
        /// While entries exist, closePopupOverlay pops one instead of hiding the overlay.
        /// </summary>
        private Stack<(Page Page, Action? RestoreAction)> _popupStack = new Stack<(Page Page, Action? RestoreAction)>();

        /// <summary>
        /// Shows a ConfigSettingsPopup of the given type, optionally retitled, and closes the
        /// overlay on RequestClose without copying any values back.
        /// </summary>
        private void openPopup(ConfigSettingsFormType formType, string customTitle = null)
        {
            CurrentPopupPage = new ConfigSettingsPopup(formType, true);
            if (CurrentPopupPage.DataContext is ConfigSettingsPopupViewModel vm)
            {
                if (!string.IsNullOrEmpty(customTitle))
                {
                    vm.TopMenu.TitleText = customTitle;
                }
                vm.RequestClose += (s, e) =>
                {
                    closePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Every popup's close handler ends here. With a parent on the stack, that page is shown
        /// again and its restore action runs. With an empty stack, the overlay is hidden and the
        /// page cleared.
        /// </summary>
        private void closePopupOverlay()
        {
            if (_popupStack.Count > 0)
            {
                var (parentPage, restoreAction) = _popupStack.Pop();
                CurrentPopupPage = parentPage;
                restoreAction?.Invoke();
            }
            else
            {
                IsPopupOverlayOpen = false;
                CurrentPopupPage = null;
                _popupStack.Clear();
            }
        }

        /// <summary>
        /// Public entry for closing the current popup, following the same stack rules as the
        /// internal close.
        /// </summary>
        public void ClosePopup()
        {
            closePopupOverlay();
        }

        /// <summary>
        /// The same QuotationProcessing popup serves both sales and purchase; IsSalesQuotation and
        /// the title select the side. Values come back only when the close arguments report
        /// IsSaved. The purchase version below mirrors this method field for field.
        /// </summary>
        private void openSalesQuotation()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.QuotationProcessing, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.TopMenu.TitleText = "Options for Sales Quotation";
                vm.IsSalesQuotation = true;
                vm.AutoCreateAdjQuotationRef = SalesQuotationAutoCreateRef;
                vm.ShowPendingQuotationTillVchDate = SalesQuotationShowPendingTillVchDate;
                // A null mode is shown as the first PricePickOptions entry, which is also what a
                // save of null would store.
                vm.WhilePickingQuotationPrice = SalesQuotationPricePickingMode ?? "Automatic(Default)";

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        SalesQuotationAutoCreateRef = vm.AutoCreateAdjQuotationRef;
                        SalesQuotationShowPendingTillVchDate = vm.ShowPendingQuotationTillVchDate;
                        SalesQuotationPricePickingMode = vm.WhilePickingQuotationPrice;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void openPurchaseQuotation()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.QuotationProcessing, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.TopMenu.TitleText = "Options for Purchase Quotation";
                vm.IsSalesQuotation = false;
                vm.AutoCreateAdjQuotationRef = PurchaseQuotationAutoCreateRef;
                vm.ShowPendingQuotationTillVchDate = PurchaseQuotationShowPendingTillVchDate;
                vm.WhilePickingQuotationPrice = PurchaseQuotationPricePickingMode ?? "Automatic(Default)";

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        PurchaseQuotationAutoCreateRef = vm.AutoCreateAdjQuotationRef;
                        PurchaseQuotationShowPendingTillVchDate = vm.ShowPendingQuotationTillVchDate;
                        PurchaseQuotationPricePickingMode = vm.WhilePickingQuotationPrice;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Order codes are turned into PricePickOptions names for the popup and back into codes on
        /// a saved close. An unrecognised name returns as 0.
        /// </summary>
        private void openOrders()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.OrderProcessing, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.ConsolidateItemsFromOrders = _orderConsolidateItems;
                vm.RestrictSalesWithoutOrder = _orderRestrictSalesWithoutOrder;
                vm.RestrictPurchaseWithoutOrder = _orderRestrictPurchaseWithoutOrder;
                vm.RestrictSalesOrderModAfterSales = _orderRestrictSaleOrderMod;
                vm.RestrictPurchaseOrderModAfterPurchase = _orderRestrictPurcOrderMod;
                vm.AutoCreateAdjOrderRef = _orderAutoCreateRef;
                vm.ShowPendingOrderTillVchDate = _orderShowPendingTillVchDate;
                vm.WhilePickingOrderPrice = pricePickingModeCode2Name(_orderPricePickingMode);

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        _orderConsolidateItems = vm.ConsolidateItemsFromOrders;
                        _orderRestrictSalesWithoutOrder = vm.RestrictSalesWithoutOrder;
                        _orderRestrictPurchaseWithoutOrder = vm.RestrictPurchaseWithoutOrder;
                        _orderRestrictSaleOrderMod = vm.RestrictSalesOrderModAfterSales;
                        _orderRestrictPurcOrderMod = vm.RestrictPurchaseOrderModAfterPurchase;
                        _orderAutoCreateRef = vm.AutoCreateAdjOrderRef;
                        _orderShowPendingTillVchDate = vm.ShowPendingOrderTillVchDate;
                        _orderPricePickingMode = pricePickingModeName2Code(vm.WhilePickingOrderPrice);
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Works like openOrders, for the challan fields, with the price-picking code converted
        /// both ways through PricePickOptions.
        /// </summary>
        private void openChallans()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.SalePurchaseChallan, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.ConsolidateItemsFromChallans = _challanConsolidateItems;
                vm.RestrictSalesWithoutChallan = _challanRestrictSalesWithoutChallan;
                vm.RestrictPurchaseWithoutChallan = _challanRestrictPurchaseWithoutChallan;
                vm.RestrictSalesReturnWithoutChallan = _challanRestrictSRWithoutChallan;
                vm.RestrictPurchaseReturnWithoutChallan = _challanRestrictPRWithoutChallan;
                vm.SkipDefaultPriceSalesChallan = _challanSkipDefaultPriceSales;
                vm.SkipDefaultPricePurchaseChallan = _challanSkipDefaultPricePurchase;
                vm.AutoCreateAdjChallanRef = _challanAutoCreateRef;
                vm.ShowPendingChallanTillVchDate = _challanShowPendingTillVchDate;
                vm.WhilePickingChallanPrice = pricePickingModeCode2Name(_challanPricePickingMode);

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        _challanConsolidateItems = vm.ConsolidateItemsFromChallans;
                        _challanRestrictSalesWithoutChallan = vm.RestrictSalesWithoutChallan;
                        _challanRestrictPurchaseWithoutChallan = vm.RestrictPurchaseWithoutChallan;
                        _challanRestrictSRWithoutChallan = vm.RestrictSalesReturnWithoutChallan;
                        _challanRestrictPRWithoutChallan = vm.RestrictPurchaseReturnWithoutChallan;
                        _challanSkipDefaultPriceSales = vm.SkipDefaultPriceSalesChallan;
                        _challanSkipDefaultPricePurchase = vm.SkipDefaultPricePurchaseChallan;
                        _challanAutoCreateRef = vm.AutoCreateAdjChallanRef;
                        _challanShowPendingTillVchDate = vm.ShowPendingChallanTillVchDate;
                        _challanPricePickingMode = pricePickingModeName2Code(vm.WhilePickingChallanPrice);
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// The three voucher options are copied in and, on a saved close, copied back. They reach
        /// CompSettings only at the next save.
        /// </summary>
        private void openAlternateUnits()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.AlternateUnitOfItems, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.HideAltUnitDetailsVch = AltUnitHideDetailsVch;
                vm.AllowAltQtyChangeVch = AltUnitAllowQtyChangeVch;
                vm.InputConFactorVch = AltUnitInputConFactorVch;
                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        AltUnitHideDetailsVch = vm.HideAltUnitDetailsVch;
                        AltUnitAllowQtyChangeVch = vm.AllowAltQtyChangeVch;
                        AltUnitInputConFactorVch = vm.InputConFactorVch;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// The item-level flag is assigned while the popup view model's IsLoading is raised, then
        /// copied back on a saved close.
        /// </summary>
        private void openMultiWarehouse()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.MultipleGodownInventory, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.IsLoading = true;
                vm.WarehouseAtItemLevel = MultiWarehouseAtItemLevel;
                vm.IsLoading = false;
                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        MultiWarehouseAtItemLevel = vm.WarehouseAtItemLevel;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void configureCalculateItemSalePrice()
        {
            openCalculateItemSalePrice();
        }

        /// <summary>
        /// This popup reports its value through SettingsSaved rather than the close arguments.
        /// ShowSPFromPPAtVchSaving changes as soon as that event fires, and RequestClose only
        /// closes the overlay.
        /// </summary>
        private void openCalculateItemSalePrice()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.CalculateItemSalePrice, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.ShowSalesPriceAtVchSaving = ShowSPFromPPAtVchSaving;
                vm.SettingsSaved += (s, e) => { ShowSPFromPPAtVchSaving = vm.ShowSalesPriceAtVchSaving; };

                vm.RequestClose += (s, e) =>
                {
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// The popup's GST field feeds FreeQtyCalculateVatOnFreeQty, which applyAndSaveSettings
        /// stores as CompSettings.TaxOnFreeQty.
        /// </summary>
        private void openEnableFreeQty()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.FreeQuantityInVoucher, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.CalculateGstOnFreeQty = FreeQtyCalculateVatOnFreeQty;

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        FreeQtyCalculateVatOnFreeQty = vm.CalculateGstOnFreeQty;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// The one option edited here is saved as CompSettings.SpecifyDiffMrpQtyMultiAlias.
        /// </summary>
        private void openMultipleAliasesItem()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.MultipleItemAliases, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.SpecifyDiffMrpQtyMultiAlias = MultipleAliasSpecifyDiffMrpQty;

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        MultipleAliasSpecifyDiffMrpQty = vm.SpecifyDiffMrpQtyMultiAlias;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        private void openMRPDetails()
        {
            var page = new ConfigSettingsPopup(ConfigSettingsFormType.MrpWiseDetails, true);
            if (page.DataContext is ConfigSettingsPopupViewModel vm)
            {
                vm.MaintainSalesPriceWithMrp = MrpMaintainSalesPriceWithMrp;
                vm.ShowMrpWiseStockZeroQty = MrpShowZeroQty;
                vm.GroupMrpWiseStockOnSalesPrice = MrpGroupOnSalesPrice;
                // A null adjustment choice is shown as "Allow", matching the default of
                // mrpAdjustmentWoStockName2Code.
                vm.AdjustmentWoStock = MrpAdjustmentWoStock ?? "Allow";

                vm.RequestClose += (s, e) =>
                {
                    if (e.IsSaved)
                    {
                        MrpMaintainSalesPriceWithMrp = vm.MaintainSalesPriceWithMrp;
                        MrpShowZeroQty = vm.ShowMrpWiseStockZeroQty;
                        MrpGroupOnSalesPrice = vm.GroupMrpWiseStockOnSalesPrice;
                        MrpAdjustmentWoStock = vm.AdjustmentWoStock;
                    }
                    closePopupOverlay();
                };
            }
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;
        }

        #region Property Change Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the property name when called from a setter.
        /// CalculateItemSalePriceEnabled passes it explicitly to force a refresh without a value
        /// change.
        /// </summary>
        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns whether the value changed, and raises PropertyChanged only then. Setters rely on
        /// the return value: a toggle assigned its current value gets false, so no popup opens and
        /// no notification is sent.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer gives value equality for bools and ints and ordinal equality
            // for strings, so "2" assigned over "2" is no change.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
        #endregion
    }
}
