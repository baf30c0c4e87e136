/*
 * Backs an item master form that creates an item (mode 1) or modifies one (mode 2). The
 * constructor runs in a fixed order. It sets up the services and loads the warning-alarm settings,
 * with a fallback. It builds the title bar and the option lists, and fills the text fields with
 * zeros formatted to the company's decimal settings. It turns on at most one stock-tracking option
 * and wires the commands. In mode 2 it then loads the named item. Validation messages go through
 * ShowValidationMessage, which skips a repeat of the same text within one second.
 * GetTagMasterSeriesDet either asks the view to open the series-tagging step or, during a save,
 * marks that step done and moves to the next queued validation popup.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Models;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Controller.Helpers;
using System.Drawing;

namespace Presentation.ViewModels
{
    public partial class ItemMastViewModel : ViewModelBase, IKeyHandler
    {
        #region Fields
        /// <summary>
        /// True only while ShowValidationMessage is inside its PopupService call; read from outside
        /// through IsShowingMessage.
        /// </summary>
        private bool _isShowingMessage = false;
        private bool _suppressValidation = false;
        private readonly IMasterValidatorService _validatorService;
        private readonly ItemService _itemService;
        private readonly MasterService _masterService;
        private WarningAlarmDTO _warningAlarms;
        /// <summary>
        /// Assigned once, when the instance is built, from MasterFormHelper.CaptureReturnCallback.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        /// <summary>
        /// 1 gives the "Create Item" title. 2 makes the constructor call LoadExistingItem. Any
        /// other value gets the "Modify Item" title but loads nothing.
        /// </summary>
        private int _mode;
        private int _code = 0;
        /// <summary>
        /// Item name passed to the constructor and handed to LoadExistingItem when the mode is 2;
        /// defaults to empty.
        /// </summary>
        private string _modifyName = "";
        private string _oldAccName;
        private string _oldAlias;
        private string _oldMainUnitName;
        private string _masterNotes;
        private string _lockedUnitOnLoad;
        private string _lockedAltUnitOnLoad;
        private string _lockedPackagingUnitOnLoad;
        private string _blockedStatusText = "";
        private bool _tranExist = false;
        private bool _controlMaster = false;
        private bool _canChangeBCN = true;
        /// <summary>
        /// Pending validation popups, run one after another; GetTagMasterSeriesDet advances this
        /// sequence through ProcessNextValidationPopup while saving.
        /// </summary>
        private Queue<Action> _validationPopupQueue = new Queue<Action>();
        private string _invalidMsg;
        private bool _isProcessingValidationPopups = false;
        private bool _isValidatingGroup = false;  
        private bool _focusNextAfterOptionalFieldsClose = false;
        /// <summary>
        /// Ten slots, each starting as null until filled.
        /// </summary>
        private string[] _oldOFValues = new string[10];
         private string _oldGroupName = "";
        private bool _criticalLevels = false;
        private double _minimumLevel = 0.0;
        private double _reorderLevel = 0.0;
        private double _maximumLevel = 0.0;
        private int _minimumDays = 0;
        private int _reorderDays = 0;
        private int _maximumDays = 0;
        private List<MCWiseCriticalInfo> _mcWiseCriticalLevel;
        private List<ParamStockDetails> _multiParamStockOpDet = new List<ParamStockDetails>();
        private List<BranchWisePriceInfo> _branchWisePriceInfo;
        private List<BranchWisePriceInfo> _branchWisePriceCol;
        private BranchWisePriceInfo _hoPriceInfo;
        private bool _dateWiseEntry = false;
        private bool _branchWiseEntry = false;
        private List<DateWiseHSN> _dateWiseHSN = new List<DateWiseHSN>();
        private List<OPMCStockDetail> _opStockDetails;
         private List<MultiPriceDateWiseUI> _saleMultiPrices;
        private List<MultiPriceDateWiseUI> _purcMultiPrices;
        private List<MultipleAlias> _multipleItemAliases;
        private int _itemAutoSrNum = 0;
        private string _itemSrNoStructure;
        private int _itemSrNoFrequency = 0;
        private bool _trackPurcWarranty = false;
        private int _purcWarrMonth = 0;
        private bool _trackSaleWarranty = false;
        private int _saleWarrMonth = 0;
        private bool _trackInstallWarranty = false;
        private int _installWarrMonth = 0;
        private int _itemAutoBatchNum = 0;
        private string _itemBatchNoStructure;
        private int _itemBatchNoFrequency = 0;
        private bool _brokerAssigned = false;
        private bool _freezeBroker = false;
        private bool _defaultBrokerage = false;
        private double _brokerage = 0.00;
        private int _brokerageMode = 0;
        private bool _freezeBrokerage = false;
        private string _brokerName = "";
        private int _tmpBrokerCode = 0;
        private AddressDTO _addressDTO = new AddressDTO();
        private bool _isCloudSyncReview = false;
        private int _cloudSyncAutoCode = 0;
        private int _cloudSyncMasterCode = 0;
        private int _cloudSyncSelectedIndex = 0;
        private string _itemCatCol;
        private bool _isBlockedStatusVisible = false;
        private bool _masterBlocked = false;
        private bool _masterDeactive = false;
         private int _spFromPPLevel = 0;
        private int _spFromPPMode = 0;
        private double _spFromPPValue = 0.00;
        private int _spFromPPRoundOffLimit = 0;
        private int _spFromPPRoundOffNearestTo = 0;
        private int _spFromPPBasis = 0;
        /// <summary>
        /// Together with the next field, remembers the last validation text and when it was shown,
        /// so ShowValidationMessage can skip repeats. Starting at DateTime.MinValue makes the first
        /// message always pass the one-second check, because the elapsed time is enormous.
        /// </summary>
        private string _lastShownValidationMessage = "";
        private DateTime _lastValidationMessageTime = DateTime.MinValue;
        private string _masterSeriesGroupCol = "";
        private string _TitleText;
        private string _selectedUnit;
        private string _selectedGroup;
        private string _selectedTaxCategory;
        private int _gsType;
        private string _selectedAltUnit;
        private string _selectedConFactType;
        private bool _conFactTypeChanged;
        private bool _isUnitPopupOpen;
        private bool _isGroupPopupOpen;
        private bool _isTaxCatPopupOpen;
        private bool _isAltUnitPopupOpen;
        private bool _isConFactTypePopupOpen;
        private string _name;
        private string _alias;
        private string _printName;
        private string _imagePath;
        private bool _isImageInDb;
        private string _salesPrice;
        private string _purcPrice;
        private string _mRP;
        private string _minSalePrice;
        private string _selfVal;
        private string _itemHSN;
        private string _opStockMainUnit;
        private string _opAmount;
        private string _conFactor;
        private bool _conFactorChanged;
        private string _opStockAltUnit;
        private string _description;
        private bool _isBatchEnabled;
        private string _expiryDateReq;
        private string _expiryDays;
        private string _paramDet;
        private string _maintainBCN;
        private string _srNoDet;
        private string _mrpDet;
        private string _batchDet;
        private bool _isParameterEnabled;
        private bool _isBCNEnabled;
        private bool _isSerialNoEnabled;
        private bool _isMRPDetEnabled;
        private string _salePriceAppliedOn;
        private string _purcPriceAppliedOn;
        private string _altSalePrice;
        private string _altPurcPrice;
        private string _altMinSalePrice;
        private string _saleDisc;
        private string _purcDisc;
        private bool _isSaleDiscStructure;
        private string _saleDiscStructure;
        private bool _isPurcDiscStructure;
        private string _purcDiscStructure;
        private string _saleMarkupStructure;
        private string _purcMarkupStructure;
        private string _packagingUnit;
        private string _pkgConFactor;
        private string _pkgSalesPrice;
        private string _pkgPurcPrice;
        private string _defaultUnitForSale;
        private string _defaultUnitForPurc;
        private bool _isTaxInclusiveForSale;
        private bool _isTaxInclusiveForPurc;
        private string _accPostingOptionForSale;
        private string _accPostingOptionForPurc;
        private string _accPostingForSale;
        private string _accPostingForPurc;
        private string _warehouseName;
        private bool _isFreezeWarehouse;
        private bool _isSkipInGST;
        private bool _isDontMaintainStock;
        private bool _isItemSizingInfo;
        private string _itemSizingApplicable;
        private bool _isCriticalLevel;
        private bool _packingUnitReq;
        private string _packingUnitName;
        private string _conFactorPU;
        private string _salePricePU;
        private string _purcPricePU;
        private string _stockValMethod;
        private string _purchaseAccount;
        private string _salesAccount;
        private bool _isBatchAndExpiryVisible;
        private bool _isParamVisible;
        private bool _isBCNVisible;
        private bool _isSerialNoVisible;
        private bool _isMRPVisible;
        private bool _batchByBatchDetails;
        private bool _maintainSerialNoTracking;
        private short _defaultPricesAppliedOnSales;
        private short _defaultPricesAppliedOnPurc;
        private string _salePriceDU;
        private string _purchasePriceDU;
        private string _minSalePriceDU;
        private string _salesDiscount;
        private string _purcDiscount;
        private string _compoundSalesDisc;
        private string _compoundPurcDisc;
        private bool _specifyDiscStructureTaggingForSale;
        private List<SaleDiscStructTaggingInfo> _saleDiscStructTagging;
        private bool _specifyDiscStructureTaggingForPurc;
        private List<PurcDiscStructTaggingInfo> _purcDiscStructTagging;
        private string _saleMarkup;
        private string _purcMarkup;
        private string _compoundSalesMarkup;
        private string _compoundPurcMarkup;
        private bool _specifyMarkupStructureTaggingForSale;
        private List<SaleMarkupStructTaggingInfo> _saleMarkupStructTagging;
        private bool _specifyMarkupStructureTaggingForPurc;
        private List<PurcMarkupStructTaggingInfo> _purcMarkupStructTagging;
        private bool _multiplePriceListForSale;
        private bool _taxInclSalePrice;
        private bool _taxInclPurcPrice;
        private string _taxRateLocal;
        private string _taxRateLocal1;
        private string _taxRateCentral;
        private bool _assignDefaultMC;
        private string _defaultMCName;
        private bool _freezeDefaultMC;
        private bool _skipInGST;
        private bool _doNotMaintainStkBal;
        private bool _enableItemSizingInfo;
        private short _sizingInfoAppliedOn;
        private bool _isPopupOverlayOpen;
        private object _currentPopupPage;
        private MastConfigDTO _mastConfig;
        private bool _isSaving;
        private bool _oldMaintainMRPDet;
        private bool _keyPressed;
        private bool _isUserDetailsVisible;
        private string _userDetailsText = "";
        #endregion

        #region Warnings
        /// <summary>
        /// Lets other code see whether a validation popup call is in progress, for example to avoid
        /// reacting to focus or key events it triggers.
        /// </summary>
        public bool IsShowingMessage => _isShowingMessage;

        /// <summary>
        /// A message is skipped only when its text equals the last one and under 1000 ms have
        /// passed. The time is stamped again after the popup returns, so the window counts from
        /// when the popup closed. Example: "X" is shown at t=0 and closed at t=3s, so the stamp
        /// becomes 3s. "X" again at 3.5s is skipped (500 ms), but at 4.2s it is shown. A different
        /// text is always shown.
        /// </summary>
        private void ShowValidationMessage(string message, string title = "Invalid Data !!")
        {
            // Prevent duplicate popups - check if same message was shown recently (within 1 second)
            if (_lastShownValidationMessage == message &&
                (DateTime.Now - _lastValidationMessageTime).TotalMilliseconds < 1000)
            {
                return; // Skip duplicate validation popup
            }

            // Recorded before the popup opens, so a repeat raised while it is still open is
            // already caught by the check above.
            _lastShownValidationMessage = message;
            _lastValidationMessageTime = DateTime.Now;

            // The flag is raised just around the FieldInvalidMsg call, so IsShowingMessage is true
            // only until that call returns.
            _isShowingMessage = true;
            PopupService.Instance.FieldInvalidMsg(message, title);
            _isShowingMessage = false;

            // Reset the time after popup is closed so future popups can be shown
            _lastValidationMessageTime = DateTime.Now;
        }

        #endregion

        #region ItemCatCol Property
        /// <summary>
        /// Raises a change notification on every set, even when the value is unchanged.
        /// </summary>
        public string ItemCatCol
        {
            get => _itemCatCol;
            set 
            { 
                _itemCatCol = value; 
                OnPropertyChanged("ItemCatCol"); 
            }
        }
        /// <summary>
        /// Set to true by GetTagMasterSeriesDet when it skips the tagging step during a save.
        /// </summary>
        public bool ItemCatEntryDone { get; set; }
         #endregion

        #region Sets and Gets
        /// <summary>
        /// Like ItemCatCol, notifies on every assignment without comparing old and new values.
        /// </summary>
        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set
            {
                _masterSeriesGroupCol = value;
                OnPropertyChanged("MasterSeriesGroupCol");
            }
        }


        /// <summary>
        /// A callback the view may assign; it stays null until then.
        /// </summary>
        public Action<string> RequestFocusField { get; set; }

        #endregion

        #region Command
        /// <summary>
        /// Raised by GetTagMasterSeriesDet outside a save; with no subscriber, invoking it does
        /// nothing.
        /// </summary>
        public event Action RequestGetTagMasterSeriesDet;
        public void GetTagMasterSeriesDet()
        {
            // Don't open GetTagMasterSeriesDets when saving - just mark validation as done and continue
            if (_isSaving)
            {
                // Treats the tagging step as done, so the save's validation sequence does not wait
                // for a dialog that was never opened.
                ItemCatEntryDone = true;
                // Hands control to the next queued validation popup so the save-time checks keep
                // going after this step.
                ProcessNextValidationPopup();
                return;
            }

            // The null-conditional call means nothing opens unless the view has subscribed.
            RequestGetTagMasterSeriesDet?.Invoke();
        }

        #endregion

        /// <summary>
        /// Holds a single entry built in the constructor; its TitleText follows the same mode rule
        /// as TitleText.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel>? TopMenu { get; set; }

        // Level 3 popup option lists
        public ObservableCollection<string> ConFactTypes { get; } = null!;
        /// <summary>
        /// Get-only properties can be set only in a constructor. The null! initializer is what each
        /// holds until the constructor replaces it, so any list the constructor leaves unassigned
        /// stays null at runtime.
        /// </summary>
        public ObservableCollection<string> AltUnits { get; } = null!;
        public ObservableCollection<string> PriceAppliedOnOptions { get; } = null!;
        public ObservableCollection<string> DiscountStructureNames { get; } = null!;
        public ObservableCollection<string> MarkupStructureNames { get; } = null!;
        public ObservableCollection<string> DefaultUnitOptions { get; } = null!;
        public ObservableCollection<string> AccPostingOptions { get; } = null!;
        public ObservableCollection<string> ItemSizingApplicableOptions { get; } = null!;
        public ObservableCollection<string> WarehouseList { get; } = null!;

        /// <summary>
        /// mode picks create (1) or modify (2); itemName is only used for modify. Every default
        /// below is set before LoadExistingItem runs last, so loaded values overwrite the defaults
        /// rather than the other way round.
        /// </summary>
        public ItemMastViewModel(int mode, string itemName = "")
        {
            _mode = mode;
            _modifyName = itemName;

            _itemService = new ItemService();
            _masterService = new MasterService();
            _validatorService = new MasterValidatorService();

            // Any exception while reading the warning-alarm settings is swallowed and replaced
            // with a new WarningAlarmDTO, so a failure there never stops the form from opening.
            try
            {
                var warningAlarmService = new WarningAlarmService();
                _warningAlarms = warningAlarmService.loadWarningAlarmConfiguration(CompSettings.Country, false);
            }
            catch
            {
                _warningAlarms = new WarningAlarmDTO();
            }

            // ⭐ TITLE EARLY LOAD (VERY IMPORTANT)
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>{ new TopBarMenuMasterViewModel
                {
                    // Only 1 counts as create; 2 and any other mode value show "Modify Item".
                    TitleText = _mode == 1 ? "Create Item" : "Modify Item",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };


            // ---- OLD title kept for safety ----
            TitleText = _mode == 1 ? "Create Item" : "Modify Item";

            // initialize option lists (options depend on loaded unit names)
            ConFactTypes = new ObservableCollection<string>
            {
                $"{SelectedAltUnit}/{SelectedUnit}",
                $"{SelectedUnit}/{SelectedAltUnit}"
            };
            // Two choices, main or alternate unit, used as the choices for the applied-on fields,
            // whose defaults of "Main Unit" match the first entry.
            PriceAppliedOnOptions = new ObservableCollection<string>
            {
                "Main Unit",
                "Alt. Unit"
            };
            DiscountStructureNames = new ObservableCollection<string>();
            // The collection is created first so the loader runs against a real instance; the same
            // order is kept for the markup names next.
            LoadDiscountStructureNames();
            MarkupStructureNames = new ObservableCollection<string>();
            LoadMarkupStructureNames();
            // Four choices for the default sale and purchase unit, with "Not Req." meaning none.
            DefaultUnitOptions = new ObservableCollection<string>
            {
                "Not Req.",
                "Main Unit",
                "Alt. Unit",
                "Pckg. Unit"
            };
            // Account-posting choices: none, set on the item, or set per voucher.
            AccPostingOptions = new ObservableCollection<string>
            {
                "Not Req.",
                "Specify Here",
                "Specify in Vch."
            };
            ItemSizingApplicableOptions = new ObservableCollection<string>
            {
                "Main Unit",
                "Alt. Unit"
            };
            // Starts empty; nothing here adds warehouse names.
            WarehouseList = new ObservableCollection<string>();
            // intVal is reused only to format zero or one with a "F{n}" pattern built from the
            // company's decimal counts. With CurDecimal = 2, the format is "F2" and the result is
            // "0.00"; with CurDecimal = 0 it is "0".
            int intVal = 0;
            SalesPrice = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 0;
            PurcPrice = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 0;
            MRP = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 0;
            MinSalePrice = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 0;
            SelfVal = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 0;
            // Quantities use QtyDecimal rather than the currency count; QtyDecimal = 3 gives
            // "0.000".
            OpStockMainUnit = intVal.ToString($"F{Controller.Constants.CompSettings.QtyDecimal}");
            intVal = 0;
            OpAmount = intVal.ToString($"F{Controller.Constants.CompSettings.CurDecimal}");
            intVal = 1;
            // The conversion factor starts at 1, not 0, formatted with AltQtyConDecimal; with 4 it
            // becomes "1.0000".
            ConFactor = intVal.ToString($"F{Controller.Constants.CompSettings.AltQtyConDecimal}");
            intVal = 0;
            OpStockAltUnit = intVal.ToString($"F{Controller.Constants.CompSettings.QtyDecimal}");
            ExpiryDays = "0";
            ParamDet = "0";
            MaintainBCN = "0";
            SrNoDet = "0";
            MRPDet = "0";
            BatchDet = "0";
            PackingUnitName = "";
            // These packing-unit values are fixed "0.00" strings and do not follow CurDecimal,
            // unlike the prices above.
            ConFactorPU = "0.00";
            SalePricePU = "0.00";
            PurcPricePU = "0.00";
            StockValMethod = "0";
            PurchaseAccount = "";
            SalesAccount = "";
            // A null company default becomes an empty string, so the bound text never holds null.
            ItemHSN = CompSettings.DefaultHSNCode ?? "";
            SelectedTaxCategory = CompSettings.TaxCategory ?? "";
            IsMRPDetEnabled = false;
            IsBCNEnabled = false;
            // Item Details initialization
            IsBatchEnabled = (CompSettings.BatchByBatch && !CompSettings.EnableSerialNoTracking && !CompSettings.EnableMultiParamStock && !CompSettings.EnableMRPWiseStock);
            // Each tracking mode is enabled only when its own company setting is on and the other
            // three are off, so at most one can be true. If two settings are on, none is. Example:
            // BatchByBatch and EnableMRPWiseStock both true makes batch, serial and parameter all
            // false.
            IsSerialNoEnabled = (!CompSettings.BatchByBatch && CompSettings.EnableSerialNoTracking && !CompSettings.EnableMultiParamStock && !CompSettings.EnableMRPWiseStock);
            IsParameterEnabled = (CompSettings.EnableMultiParamStock && !CompSettings.BatchByBatch && !CompSettings.EnableSerialNoTracking && !CompSettings.EnableMRPWiseStock);
            // Overrides the earlier false: BCN is available only in parameter mode and only when
            // parameter BCN generation is also switched on.
            IsBCNEnabled = (IsParameterEnabled && CompSettings.EnableParamBCNGeneration);
            // The Save button's enabled state follows CanSave; the action itself is Save.
            SaveCommand = new RelayCommand(Save, _ => CanSave());
            // Closing only raises RequestClose with this view model as sender; with no subscriber
            // nothing happens.
            CloseCommand = new RelayCommand(_ => RequestClose?.Invoke(this, EventArgs.Empty));
            ConfigureFieldsCommand = new RelayCommand(_ => ConfigureFields());
            ValidateCommand = new RelayCommand(_ => Validate());
            SearchCommand = new RelayCommand(_ => Search());
            CriticalLevelCommand = new RelayCommand(_ => CriticalLevel());
            HSNBrowseCommand = new RelayCommand(_ => HSNBrowse());
            SaveImageCommand = new RelayCommand(saveImage);
            // The enlarge, extract and delete image commands are enabled only when _isImageInDb is
            // true, while SaveImageCommand is always enabled.
            EnlargeImageCommand = new RelayCommand(enlargeImage, _ => _isImageInDb);
            ExtractImageCommand = new RelayCommand(extractImage, _ => _isImageInDb);
            DeleteImageCommand = new RelayCommand(deleteImage, _ => _isImageInDb);
            // Item Prices
            AltSalePrice = "0.00";
            // Fixed "0.00" strings, not formatted with CurDecimal like the main prices.
            AltPurcPrice = "0.00";
            AltMinSalePrice = "0.00";
            SaleDisc = "0.00";
            PurcDisc = "0.00";
            // Compound discounts start empty rather than as a zero value.
            CompoundSalesDisc = "";
            CompoundPurcDisc = "";
            SalePriceAppliedOn = "Main Unit";
            PurcPriceAppliedOn = "Main Unit";

            // Item Details - defaults already set at top (IsBatchEnabled etc.)
            // Only confirm ExpiryDateReq for controls that are visible
            bool expOnly = Controller.Constants.CompSettings.BatchExpDateFormat != 2;
            // A date format value of 2 turns that date off. Example: expiry format 0 and
            // manufacturing format 2 give "Exp. Only"; both 2 give an empty string.
            bool mfgOnly = Controller.Constants.CompSettings.BatchMfgDateFormat != 2;
            if (expOnly && mfgOnly) ExpiryDateReq = "Both";
            else if (expOnly) ExpiryDateReq = "Exp. Only";
            else if (mfgOnly) ExpiryDateReq = "Mfg. Only";
            else ExpiryDateReq = "";

            // Item Alternative Units defaults
            PkgConFactor = "0.00";
            // Packaging-unit values start as fixed "0.00" strings, like the conversion factor on
            // the line before.
            PkgSalesPrice = "0.00";
            PkgPurcPrice = "0.00";

            // These collections start empty, so create mode has non-null lists to work with, and
            // modify mode has them ready before LoadExistingItem fills them.
            _saleMultiPrices = new List<MultiPriceDateWiseUI>();
            _purcMultiPrices = new List<MultiPriceDateWiseUI>();
            _opStockDetails = new List<OPMCStockDetail>();
            _branchWisePriceInfo = new List<BranchWisePriceInfo>();
            _mcWiseCriticalLevel = new List<MCWiseCriticalInfo>();
            _multipleItemAliases = new List<MultipleAlias>();

            // Loading runs last so the item's stored values replace every default set above; mode
            // 1 keeps the defaults.
            if (_mode == 2)
                LoadExistingItem(_modifyName);
        }
    }


}
