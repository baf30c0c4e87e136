/*
 * Backs the warehouse master form: it holds the bound field values, labels and hints, loads an
 * existing record by name in modify mode (2) or fills the default sales and purchase accounts in
 * create mode (1), and saves through MCMastService. A save runs in a fixed order: permission
 * checks, field validation, the question about group changes in other financial years, the
 * optional series-group tagging popup, and then building the DTO and calling create or modify.
 * Popups share one CurrentPopupPage/IsPopupOpen pair, and the _isShowingMessage flag stops a
 * second message from opening over one that is already shown. The IKeyHandler members give
 * keyboard actions for save, delete, copy and previous/next navigation, most of them only in
 * modify mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
namespace Presentation.ViewModels
{
    public partial class Mast_MCViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Raised after a create whose return callback was consumed, and after the success popup of
        /// a delete is dismissed.
        /// </summary>
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised after the create-success popup is dismissed and the fields are cleared, so the
        /// next entry starts at Name.
        /// </summary>
        public event EventHandler RequestFocusName;
        /// <summary>
        /// Raised when the blank-group warning from validateInputs is dismissed.
        /// </summary>
        public event EventHandler RequestFocusGroup;
        /// <summary>
        /// Raised when the blank-stock-account warning is dismissed.
        /// </summary>
        public event EventHandler RequestFocusStockAcc;

        private readonly MCMastService _mcService;
        private readonly MasterValidatorService _validator;
        /// <summary>
        /// Captured when the object is built; after a create it goes to InvokeMasterCreatedCallback
        /// with the new name, and a true result closes the form instead of clearing it for another
        /// entry.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();
        /// <summary>
        /// Set to the warehouse type in the parameterless constructor; every service call, config
        /// load, rights check and code lookup in this class passes it.
        /// </summary>
        private readonly short _masterType;
        /// <summary>
        /// 1 is create and 2 is modify. With any other value save skips both permission checks,
        /// calls neither service method, and so ends in the failure popup with an empty message.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Name of the record being modified; the duplicate-name check excludes it, and modify,
        /// delete and the rights check find the record by it.
        /// </summary>
        private string _oldName;
        private string _oldGroupName = "";
        private readonly string _TitleText;
        private string _oldAlias;
        /// <summary>
        /// When true, every validate method returns true at once; it is set on back navigation,
        /// after a modify succeeds and when a create is handed to a caller, so validation that runs
        /// while the form is leaving shows no warnings.
        /// </summary>
        private bool _suppressValidation;
        /// <summary>
        /// Record code taken in modify mode; askChangeGrpName treats codes from 1 to 999 as
        /// predefined masters.
        /// </summary>
        private int _code;
        /// <summary>
        /// Outcome of askChangeGrpName, copied into the DTO as ChangeGrpNameInOtherFY.
        /// </summary>
        private bool _changeGrpNameInOtherFY;
        /// <summary>
        /// True while a warning, error or success popup raised by this class is open;
        /// showValidationMessage and both save result branches check it so that a second popup is
        /// not opened.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// Address loaded from the record or returned by the optional fields popup; populateDTO
        /// takes only its OF value, and every other address value comes from the bound fields.
        /// </summary>
        private AddressDTO _addressDTO;
        /// <summary>
        /// Steps run one at a time after a group is chosen; ClosePopup starts the next step while
        /// _isProcessingValidationPopups is true.
        /// </summary>
        private Queue<Action> _validationPopupQueue = new Queue<Action>();
        private bool _isProcessingValidationPopups;
        private bool _optionalFieldsConfirmed;
        /// <summary>
        /// Loaded once in the constructor; only IsPrintNameReadOnly reads it.
        /// </summary>
        private MastConfigDTO _mastConfig;
        private object _currentPopupPage;
        private bool _isPopupOpen;
        private string _titleText;
        /// <summary>
        /// Label texts for the view; StateLabel is replaced for UAE in the constructor.
        /// </summary>
        public string NameLabel { get; set; } = "Name";
        public string GroupLabel { get; set; } = "Group";
        public string StockAccLabel { get; set; } = "Stock Account";
        public string AliasLabel { get; set; } = "Alias";
        public string PrintNameLabel { get; set; } = "Print Name";
        public string AddressLabel { get; set; } = "Address";
        public string ShowStockLabel { get; set; } = "Show Stock in Balance Sheet";
        public string FromPlaceLabel { get; set; } = "From Place";
        public string PinCodeLabel { get; set; } = "Pin Code";
        public string StateLabel { get; set; } = "From State";
        public string SalesAccLabel { get; set; } = "Sales Account";
        public string PurchaseAccLabel { get; set; } = "Purchase Account";
        public string StockTransferAccLabel { get; set; } = "Accounting in Stock Transfer";

        /// <summary>
        /// Hint texts shown for the input fields.
        /// </summary>
        public string NameHint { get; set; } = "Enter warehouse name";
        public string GroupHint { get; set; } = "Select group";
        public string StockAccHint { get; set; } = "Select stock account";
        public string AliasHint { get; set; } = "Enter alias";
        public string PrintNameHint { get; set; } = "Enter print name";
        public string ShowStockHint { get; set; } = "Y / N";
        public string AddressHint { get; set; } = "Enter complete address";
        public string FromPlaceHint { get; set; } = "Enter place";
        public string PinCodeHint { get; set; } = "Enter pin";
        public string StateHint { get; set; } = "Select state";
        public string SalesAccHint { get; set; } = "Select sales account";
        public string PurchaseAccHint { get; set; } = "Select purchase account";
        public string StockTransferFlagHint { get; set; } = "Y / N";
        public string StockTransferAccHint { get; set; } = "Select account";

        private string _name = "";
        private string _groupName = "";
        private string _stockAccount = "";
        private string _alias = "";
        private string _printName = "";
        /// <summary>
        /// A new record starts with stock shown in the balance sheet.
        /// </summary>
        private bool _showStockInBalanceSheet = true;
        private string _address = "";
        private string _address2 = "";
        private string _address3 = "";
        private string _address4 = "";
        private string _fromPlace = "";
        private string _pinCode = "";
        private string _stateName = "";
        private string _salesAccount = "";
        private string _purchaseAccount = "";
        private bool _stockTransferFlag;
        private string _stockTransferAccount = "";
        private string _fullAddress = "";

        // ============ Properties ============
        public bool SuppressValidation
        {
            get => _suppressValidation;
            set => _suppressValidation = value;
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }
        // ----- TopBar Methods- --------
        private void initializeTopMenu()
        {
            // Builds a one-item top menu whose title is read from TitleText at call time, so
            // TitleText must be set before this runs.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText      = TitleText,
                    UsedForListing = false,
                    StarSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand    = new RelayCommand(backCmdExectute),
                }
            };
        }

        public string TitleText
        {
            get => _titleText;
            set
            {
                // Only a real change is pushed into the first menu item, because that item keeps
                // its own copy of the title.
                if (SetProperty(ref _titleText, value))
                {
                    if (TopMenu != null && TopMenu.Count > 0)
                        TopMenu[0].TitleText = value;
                }
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        // ----- TopBar Methods- --------

        public string Name
        {
            get => _name;
            set
            {
                // Every change to Name, loads included, overwrites PrintName with the same text;
                // loadFieldsFromDTO assigns PrintName after Name so the stored print name wins.
                if (SetProperty(ref _name, value))
                {
                    PrintName = value;
                }
            }
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        public string StockAccount
        {
            get => _stockAccount;
            set => SetProperty(ref _stockAccount, value);
        }

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public string PrintName
        {
            get => _printName;
            set => SetProperty(ref _printName, value);
        }

        public bool ShowStockInBalanceSheet
        {
            get => _showStockInBalanceSheet;
            set => SetProperty(ref _showStockInBalanceSheet, value);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        public string Address2
        {
            get => _address2;
            set => SetProperty(ref _address2, value);
        }

        public string Address3
        {
            get => _address3;
            set => SetProperty(ref _address3, value);
        }

        public string Address4
        {
            get => _address4;
            set => SetProperty(ref _address4, value);
        }

        public string FullAddress
        {
            get => _fullAddress;
            set => SetProperty(ref _fullAddress, value);
        }

        public string FromPlace
        {
            get => _fromPlace;
            set => SetProperty(ref _fromPlace, value);
        }
        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value);
        }

        public string StateName
        {
            get => _stateName;
            set => SetProperty(ref _stateName, value);
        }

        public string SalesAccount
        {
            get => _salesAccount;
            set => SetProperty(ref _salesAccount, value);
        }

        public string PurchaseAccount
        {
            get => _purchaseAccount;
            set => SetProperty(ref _purchaseAccount, value);
        }

        public bool StockTransferFlag
        {
            get => _stockTransferFlag;
            set => SetProperty(ref _stockTransferFlag, value);
        }

        public string StockTransferAccount
        {
            get => _stockTransferAccount;
            set => SetProperty(ref _stockTransferAccount, value);
        }

        // ============ VISIBILITY FLAGS ============
        public bool IsStockAccVisible => CompSettings.StockAccWith == 0;
        public bool IsSalesAccVisible => CompSettings.SalePurcAccWith == 2;
        public bool IsPurchaseAccVisible => CompSettings.SalePurcAccWith == 2;
        public bool IsAccInStkTfrVisible => CompSettings.AccountingInStkTransfer;
        /// <summary>
        /// Visible when GST India applies together with e-way bill or e-invoice, or when the
        /// country is UAE; for example GST on, e-way bill off and e-invoice on makes it visible.
        /// </summary>
        public bool IsFromPlacePinVisible => (CompSettings.ApplicableGSTIndia && (CompSettings.EWayBillReqd || CompSettings.EInvoiceReq)) || CompSettings.Country == (int)Countries.UAE;
        public bool IsStateVisible => IsFromPlacePinVisible;

        // FreezePrintName check
        public bool IsPrintNameReadOnly => _mastConfig != null && _mastConfig.AutoGeneratePrintName && _mastConfig.FreezePrintName;
        public ICommand SaveCommand { get; }
        // ==================== COMBO OPTIONS ====================

        public ObservableCollection<string> Groups { get; set; }
        public ObservableCollection<string> StockAccounts { get; set; }
        public ObservableCollection<string> ShowStocks { get; set; }
        public ObservableCollection<string> States { get; set; }
        public ObservableCollection<string> SalesAccounts { get; set; }
        public ObservableCollection<string> PurchaseAccounts { get; set; }
        public ObservableCollection<string> AccountingStockTransfer { get; set; }


        // ==================== CONSTRUCTORS ====================

        public Mast_MCViewModel()
        {
            // Initialize lists
            ShowStocks = new ObservableCollection<string> { "Y", "N" };
            AccountingStockTransfer = new ObservableCollection<string> { "Y", "N" };

            // The master type is set before the config load below, which uses it; _mode stays 0
            // until the two-argument constructor sets it.
            _masterType = (short)MastType.Warehouses;
            _mcService = new MCMastService();
            _validator = new MasterValidatorService();
            var configService = new MastConfigService();
            _mastConfig = configService.Load(_masterType);

            // Adjust label for UAE
            if (CompSettings.Country == (int)Countries.UAE)
            {
                // Only the label text changes for UAE; the bound StateName field stays the same.
                StateLabel = "Emirates ( Place of Supply )";
            }

            // Initialize commands
            SaveCommand = new RelayCommand(save);
        }
        private string _masterSeriesGroupCol = "";
        /// <summary>
        /// Chains to this() first, so the services, master type and config exist before any record
        /// is loaded.
        /// </summary>
        public Mast_MCViewModel(int mode, string oldName = "") : this()
        {
            _mode = mode;
            _oldName = oldName;
            // This title is used only for the first menu item built here.
            _TitleText = _mode == 1 ? "Create Warehouse" : "Modify Warehouse";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText      = _TitleText,
                    UsedForListing = false,
                    StarSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand    = new RelayCommand(backCmdExectute),
                }
            };

            // Setting TitleText and then calling initializeTopMenu leaves a freshly built
            // single-item menu that carries the same title.
            TitleText = _mode == 1 ? "Create Warehouse" : "Modify Warehouse";
            initializeTopMenu();
            // In modify mode the record is loaded by name; when it is not found the fields keep
            // their defaults and _oldName keeps the name that was passed in.
            if (_mode == 2)
            {
                loadFieldsFromDTO(_oldName);
            }
            else
            {
                // Any mode other than modify starts with the default sales and purchase accounts,
                // when those fields are visible.
                if (IsSalesAccVisible)
                {
                    SalesAccount = CommonFnc.masterCode2Name((int)DefaultMasters.SalesAccount);
                }
                if (IsPurchaseAccVisible)
                {
                    PurchaseAccount = CommonFnc.masterCode2Name((int)DefaultMasters.PurchaseAccount);
                }
            }
        }

        // ==================== METHODS ====================

        public void loadFieldsFromDTO(MCMastDTO dto)
        {
            // Runs before the null check, so even a null dto refreshes the approval caption.
            updateUserDetailsLabel(dto);
            if (dto == null)
                return;
            // Only in modify mode do the old alias, old group and code come from the dto; a dto
            // loaded in create mode only fills the fields, so the duplicate checks and the group
            // question do not treat it as an existing record.
            if (_mode == 2)
            {
                _oldAlias = dto.Alias;
                _oldGroupName = dto.ParentGroup ?? "";
                _code = dto.Code;
            }

            // Name is set before PrintName because the Name setter copies its value into
            // PrintName.
            Name = dto.Name;
            Alias = dto.Alias;
            PrintName = dto.PrintName;
            GroupName = dto.ParentGroup;
            StockAccount = dto.StockAccount;
            ShowStockInBalanceSheet = dto.StockBelongsToYou;
            SalesAccount = dto.SalesAccount;
            PurchaseAccount = dto.PurchaseAccount;
            StockTransferFlag = dto.AccInSTkTfr;
            StockTransferAccount = dto.AccNameAffectedBYMC;
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";

            if (dto.Address != null)
            {

                Address = dto.Address.Address1;
                Address2 = dto.Address.Address2;
                Address3 = dto.Address.Address3;
                Address4 = dto.Address.Address4;
                // FullAddress joins the four lines, and populateDTO splits FullAddress back, so on
                // save the four separate Address properties are not read.
                FullAddress = CommonFunctions.combineAddress(dto.Address.Address1, dto.Address.Address2, dto.Address.Address3, dto.Address.Address4);
                // A stored "---Others---" station is shown blank, so saving the record back sends
                // an empty Station.
                FromPlace = IsDefaultFromPlace(dto.Address.Station) ? string.Empty : dto.Address.Station;
                PinCode = dto.Address.PINCode;
                StateName = dto.Address.StateName;
                // The loaded address is kept so its OF value survives a save and so the optional
                // fields popup starts from it.
                _addressDTO = dto.Address;
            }
            else
                clearAddress();
            // The blocked flag is taken only in modify mode, while the de-activated flag is taken
            // in every mode; populateDTO sends both back as they are.
            if (_mode == 2)
            {
                _masterBlocked = dto.MasterBlocked;
            }
            _masterDeactive = dto.MasterDeactive;
            UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);

        }

        /// <summary>
        /// Used by the constructor and by prevRec/nextRec; when the lookup returns null nothing
        /// changes, not even _oldName.
        /// </summary>
        private void loadFieldsFromDTO(string name)
        {
            var dto = _mcService.getMCMasterByName(_masterType, name);
            if (dto != null)
            {
                _oldName = name;
                loadFieldsFromDTO(dto);
            }
        }

        private static bool IsDefaultAccountValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return string.Equals(value.Trim(), "Purchase", StringComparison.OrdinalIgnoreCase)
                || string.Equals(value.Trim(), "Sales", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares the trimmed text without case, so "  ---others--- " counts as the default
        /// place; blank or null text does not.
        /// </summary>
        private static bool IsDefaultFromPlace(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return string.Equals(value.Trim(), "---Others---", StringComparison.OrdinalIgnoreCase);
        }
        public bool validateName()
        {
            // Returns true at once while validation is suppressed.
            if (_suppressValidation) return true;

            // Auto-strip bad chars from name field
            if (!string.Equals((_oldName ?? "").Trim(), (Name ?? "").Trim(), StringComparison.Ordinal))
            {
                var stripped = GroupMastViewModel.stripBlockedChars(Name);
                // Assigning the stripped text also updates PrintName through the Name setter.
                if (stripped != Name) Name = stripped;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                showValidationMessage("Warehouse Name cannot be blank.");
                return false;
            }

            // Passing _oldName and _mode lets a modified record keep its own name; the service's
            // message is discarded and a fixed text is shown.
            if (!_validator.validateMasterName((int)_masterType, Name, _oldName, _mode, 0, out string _, "Name"))
            {
                showValidationMessage("Warehouse Name already exists.");
                return false;
            }

            return true;
        }

        public bool validateAlias()
        {
            // Returns true at once while validation is suppressed.
            if (_suppressValidation) return true;
            // With a blank Name the alias is not checked, and a blank alias always passes.
            if (string.IsNullOrWhiteSpace(Name))
                return true;

            if (!string.IsNullOrWhiteSpace(Alias))
            {
                // The comparison ignores case, so "Store" and "STORE" fail; the alias is cleared
                // before the warning is returned.
                if (string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                {
                    showValidationMessage("Warehouse Name and Alias cannot be the same.");
                    Alias = "";
                    return false;
                }

                // The alias is checked as a name, with _oldAlias as the exclusion, and failure
                // uses the same message as a duplicate name.
                if (!_validator.validateMasterName((int)_masterType, Alias, _oldAlias, _mode, 0, out string _, "Name"))
                {
                    showValidationMessage("Warehouse Name already exists.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks run in the order name, group, stock account (only when visible) and alias, and
        /// stop at the first failure; each failing check shows its own popup, and the group popup
        /// is raised here because validateGroup is called without showMessage.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateName())
                return false;

            if (!validateGroup())
            {
                showValidationMessage("Group cannot be blank.", onClose: () => { RequestFocusGroup?.Invoke(this, EventArgs.Empty); });
                return false;
            }

            if (IsStockAccVisible && !validateStockAccount())
                return false;

            if (!validateAlias())
                return false;

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }
        /// <summary>
        /// When another message is already open, this message and its onClose action are dropped,
        /// not queued.
        /// </summary>
        private void showValidationMessage(string message, Action onClose = null)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                // The flag is reset only in the dismissal callback, so it covers the whole time
                // the popup is open.
                PopupService.Instance.ShowWarning("Validation Error", message, () =>
                {
                    _isShowingMessage = false;
                    onClose?.Invoke();
                });
            }
        }

        /// <summary>
        /// Builds the record to save from the bound fields; fields hidden by company settings are
        /// sent as empty or false whatever they hold.
        /// </summary>
        private MCMastDTO populateDTO()
        {
            // The code reads exactly four parts from the split result, and each blank part is
            // stored as null.
            string[] addressParts = CommonFnc.splitAddress(FullAddress ?? "", 40, 4);
            // Every text value is trimmed, and the blocked, de-activated, group-change and
            // series-group values come from fields that save and the loaders set.
            return new MCMastDTO
            {
                MasterType = _masterType,
                Name = Name?.Trim(),
                Alias = Alias?.Trim(),
                PrintName = PrintName?.Trim(),
                ParentGroup = GroupName?.Trim(),
                StockAccount = IsStockAccVisible ? StockAccount?.Trim() : "",
                StockBelongsToYou = ShowStockInBalanceSheet,
                SalesAccount = IsSalesAccVisible ? SalesAccount?.Trim() : "",
                PurchaseAccount = IsPurchaseAccVisible ? PurchaseAccount?.Trim() : "",
                AccInSTkTfr = IsAccInStkTfrVisible ? StockTransferFlag : false,
                AccNameAffectedBYMC = IsAccInStkTfrVisible ? StockTransferAccount?.Trim() : "",
                Address = new AddressDTO
                {
                    Address1 = !string.IsNullOrWhiteSpace(addressParts[0]) ? addressParts[0] : null,
                    Address2 = !string.IsNullOrWhiteSpace(addressParts[1]) ? addressParts[1] : null,
                    Address3 = !string.IsNullOrWhiteSpace(addressParts[2]) ? addressParts[2] : null,
                    Address4 = !string.IsNullOrWhiteSpace(addressParts[3]) ? addressParts[3] : null,
                    Station = FromPlace?.Trim(),          // FROMPLACE
                    PINCode = PinCode?.Trim(),
                    StateName = StateName?.Trim(),
                    OF = _addressDTO?.OF                 // preserve O.F. selection
                },
                MasterBlocked = _masterBlocked,
                MasterDeactive = _masterDeactive,
                ChangeGrpNameInOtherFY = _changeGrpNameInOtherFY,
                MasterSeriesGroup = MasterSeriesGroupCol,
            };
        }

        /// <summary>
        /// Returns true without asking when the group is unchanged, when no other financial year
        /// exists, or when not modifying. Codes 1 to 999 force the change with an info message; for
        /// other codes the user chooses, and No returns false, which stops the save before anything
        /// is written.
        /// </summary>
        private bool askChangeGrpName()
        {
            // CompareStr gives a non-zero result when the old and new group names differ under its
            // comparison rules.
            bool bChangeIgpNameInDiffFY = CommonFunctions.CompareStr(_oldGroupName, GroupName, false) != 0;
            CompanyService compSrvc = new CompanyService();
            // Other financial years are looked up before the conditions below are checked, so this
            // call runs on every save.
            bool bOtherFinyrsFound = compSrvc.checkIfOtherFinYearsExist();
            if (!bChangeIgpNameInDiffFY || !bOtherFinyrsFound || _mode != 2)
            {
                _changeGrpNameInOtherFY = false;
                return true;
            }
            // For example a record with code 5 whose group changed always sets the flag and only
            // informs the user.
            if (_code > 0 && _code < 1000)
            {
                _changeGrpNameInOtherFY = true;
                PopupService.Instance.ShowInfo(
                    "Group Name Change Will Be Reflected!",
                    "You have changed the group name of this master. Since it is a predefined master, this change will be reflected compulsorily in other financial years also."
                );
                return true;

            }
            else
            {
                bool result = PopupService.Instance.ToChangeName(
                    "Group Name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                    "Reflect Group Name Change?");
                if (!result)
                {
                    _changeGrpNameInOtherFY = false;
                    return false;
                }
                else
                {
                    _changeGrpNameInOtherFY = true;
                    return true;
                }

            }
        }
        /// <summary>
        /// Without showMessage, as validateInputs calls it, only blankness is checked. With
        /// showMessage and a group chosen, the popup queue is rebuilt and started, so the optional
        /// fields popup opens when the config has such fields.
        /// </summary>
        public bool validateGroup(bool showMessage = false)
        {
            // Returns true at once while validation is suppressed.
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(GroupName))
            {
                if (showMessage)
                    showValidationMessage("Group cannot be blank.");
                return false;
            }
            else
            {
                if (showMessage)
                {
                    // The queue is cleared first so that repeated calls do not stack duplicate
                    // steps.
                    _validationPopupQueue.Clear();
                    var configSvc = new MastConfigService();
                    bool hasOptionalFields = configSvc.HasOptionalFields(_masterType);
                    if (hasOptionalFields)
                        _validationPopupQueue.Enqueue(() => OpenOptionalFields());

                    ProcessNextValidationPopup();
                }

            }
            return true;
        }

        /// <summary>
        /// Returns true at once while validation is suppressed. Opens its warning directly, without
        /// going through showValidationMessage, and moves focus to the stock account field when it
        /// is dismissed.
        /// </summary>
        public bool validateStockAccount()
        {
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(StockAccount))
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", "Stock Account cannot be blank.", () =>
                {
                    _isShowingMessage = false;
                    RequestFocusStockAcc?.Invoke(this, EventArgs.Empty);
                });
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs one queued step per call; the processing flag stays true while steps remain, so
        /// ClosePopup continues the chain. For example, with one optional-fields step the first
        /// call opens that popup, and when it closes the next call finds the queue empty and clears
        /// the flag.
        /// </summary>
        public void ProcessNextValidationPopup()
        {
            if (_validationPopupQueue.Count > 0)
            {
                _isProcessingValidationPopups = true;
                var action = _validationPopupQueue.Dequeue();
                action?.Invoke();
            }
            else
            {
                _isProcessingValidationPopups = false;
            }
        }
        /// <summary>
        /// Order: create or modify permission, branch rights in modify mode, field validation, the
        /// group change question, series group tagging, then the service call; a failed step ends
        /// the save with nothing written.
        /// </summary>
        private void save(object obj)
        {
            if (_mode == 1 && !MasterPolicy.canCreate((int)_masterType).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !MasterPolicy.canModify((int)_masterType).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            // A failed rights check returns here without any popup from this class.
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(_masterType, _oldName))
            {
                return;
            }

            if (!validateInputs())
                return;

            if (!validateAgainstDataSource())
                return;

            // Answering No to the group question cancels the save.
            if (!askChangeGrpName())
                return;

            // Closing the series-group popup without saving cancels the save.
            if (!showMasterSeriesGroup())
                return;

            // The DTO is built only after every question, so the group-change flag and the series
            // group it carries are the final values.
            var dto = populateDTO();
            string errorMessage = "";
            bool success = false;

            if (_mode == 1)
            {
                success = _mcService.saveMCMaster(dto, ref errorMessage);
            }
            else if (_mode == 2)
            {
                success = _mcService.modifyMCMaster(_masterType, _oldName, dto, ref errorMessage);
            }

            if (success)
            {

                // When a popup is already open after a successful save, no result message is shown
                // and the form stays as it is.
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;

                    if (_mode == 2)
                    {
                        // Validation is suppressed before the success popup, and the form
                        // navigates back once that popup is dismissed.
                        _suppressValidation = true;
                        PopupService.Instance.ShowSuccess("Success", "Warehouse modified successfully!", () =>
                        {
                            _isShowingMessage = false;
                            backCmdExectute(obj);
                        });
                    }
                    else
                    {
                        // The flag is cleared at once because the create path either closes the
                        // form or opens a popup whose callback does not use the flag.
                        _isShowingMessage = false;
                        // When the caller's return callback takes the new name, the form closes
                        // without a success message.
                        if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name))
                        {
                            _suppressValidation = true;
                            RequestClose?.Invoke(this, EventArgs.Empty);
                            return;
                        }
                        // Stay on page, clear fields for next entry
                        PopupService.Instance.ShowSuccess("Success", "Warehouse saved successfully!", () =>
                        {
                            // Clearing the fields resets the form for the next warehouse, then
                            // focus returns to Name.
                            clearFields();
                            RequestFocusName?.Invoke(this, EventArgs.Empty);
                        });
                    }
                }

            }
            else
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    // The flag is cleared when the error popup is dismissed.
                    PopupService.Instance.ShowError("Error", $"Failed to save warehouse: {errorMessage}", () =>
                    {
                        _isShowingMessage = false;
                    });
                }
            }
        }

        /// <summary>
        /// Opens the optional fields popup when the warehouse master has optional fields configured
        /// and keeps the updated address with its optional field values.
        /// </summary>
        private void OpenOptionalFields()
        {
            try
            {
                var configSvc = new MastConfigService();
                // The config is loaded again here instead of reusing _mastConfig, and nothing
                // opens when it is missing or has no fields.
                MastConfigDTO optCnfg = configSvc.Load(_masterType);

                if (optCnfg == null || optCnfg.NoOfFld == 0)
                    return;
                // The popup always gets a non-null address to edit.
                if (_addressDTO == null) _addressDTO = new AddressDTO();
                var optFieldsPage = OptionalFieldsViewModel.getMastOFInfo(
                        _masterType, optCnfg, _addressDTO, Name,
                        (updatedAddress) =>
                        {
                            // The returned address replaces the kept one as a whole; populateDTO
                            // later reads only its OF value.
                            _addressDTO = updatedAddress;
                            _optionalFieldsConfirmed = true;
                        });

                if (optFieldsPage is OptionalFields optPage)
                {
                    if (optPage.DataContext is OptionalFieldsViewModel optVm)
                    {
                        // Tying the popup's close request to ClosePopup lets the validation queue
                        // move on to its next step.
                        optVm.CloseRequested += (s, e) => ClosePopup();
                    }
                    OpenPopup(optPage);
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The page is set before the flag, so the view has content when the popup opens.
        /// </summary>
        public void OpenPopup(object page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// The flag is cleared before the page; showMasterSeriesGroup waits for the IsPopupOpen
        /// change that this raises.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;

            // Continues the validation queue only while a chain started by
            // ProcessNextValidationPopup is running.
            if (_isProcessingValidationPopups)
            {
                ProcessNextValidationPopup();
            }
        }
        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set => SetProperty(ref _masterSeriesGroupCol, value);
        }

        /// <summary>
        /// Asks for the master series group tagging when it is enabled for this master type.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            // Returns true, so the save continues, when the feature is off, when tagging is off
            // for this type or its check throws, when the user has a series group code, or when
            // the page cannot be built; it returns false only when the popup closes without
            // saving.
            if (!CompSettings.EnableMasterSeriesGroup)
                return true;

            bool bMastSeriesEnableInMast = false;
            try
            {
                // An exception leaves the value false, which skips tagging.
                bMastSeriesEnableInMast = BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(_masterType);
            }
            catch { }

            if (!bMastSeriesEnableInMast)
                return true;

            long lMasterSeriesGrpCode = 0;
            // An exception leaves the code at 0, which leads on to the tagging popup.
            try { lMasterSeriesGrpCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser(); }
            catch { }

            // With a user-level series group no popup opens; a create is tagged with that group's
            // name when it resolves, and a modify keeps its current value.
            if (lMasterSeriesGrpCode != 0)
            {
                if (_mode == 1)
                {
                    string strMasterSrsName = MasterHelper.masterCode2NameIfExist(lMasterSeriesGrpCode);
                    if (!string.IsNullOrWhiteSpace(strMasterSrsName))
                        MasterSeriesGroupCol = strMasterSrsName;
                }
                return true;
            }

            bool isConfirmed = false;
            FrmTagMasterSeries pageElem;

            // A failure to build the page lets the save continue untagged.
            try { pageElem = new FrmTagMasterSeries(3); }
            catch { return true; }

            if (!(pageElem.DataContext is FrmTagMasterSeriesViewModel pageVm))
                return true;

            // The grid starts from the current tagged value and is then reloaded from the view
            // model.
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            pageElem.reloadGridFromViewModel();

            // A nested dispatcher frame keeps the UI running while save() waits here, and it ends
            // once Continue is set to false.
            var waitFrame = new System.Windows.Threading.DispatcherFrame();

            // Ends the wait when IsPopupOpen becomes false by any path; if the page did not save
            // first, isConfirmed stays false and the save stops.
            PropertyChangedEventHandler onPopupClosed = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    waitFrame.Continue = false;
            };

            EventHandler<TagMasterSeriesResultEventArgs> onClose = null;
            // On save the tagged value is copied back and marked confirmed, then closing the popup
            // ends the frame through the handler above.
            onClose = (_, e) =>
            {
                if (e.IsSaved)
                {
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                this.ClosePopup(); // IsPopupOpen = false → onPopupClosed fires → frame done
            };

            PropertyChanged += onPopupClosed;
            pageVm.RequestClose += onClose;

            CurrentPopupPage = pageElem;
            IsPopupOpen = true;

            try
            {
                // Blocks here until ClosePopup() fires, then pops back to save()
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                // The handler is removed in finally so that later popup closes do not touch a
                // frame that has already ended.
                PropertyChanged -= onPopupClosed;
            }

            return isConfirmed;
        }

        /// <summary>
        /// Resets the form after a create for the next entry; ShowStockInBalanceSheet,
        /// MasterSeriesGroupCol and the blocked flags are left as they were.
        /// </summary>
        private void clearFields()
        {
            // Clearing Name also clears PrintName through its setter.
            Name = string.Empty;
            Alias = string.Empty;
            PrintName = string.Empty;
            // Group and stock account are set to null, not empty, so the combo selections reset.
            GroupName = null;
            StockAccount = null;
            // The sales and purchase accounts go back to the default masters when visible, as in a
            // new form.
            SalesAccount = IsSalesAccVisible ? CommonFnc.masterCode2Name((int)DefaultMasters.SalesAccount) : null;
            PurchaseAccount = IsPurchaseAccVisible ? CommonFnc.masterCode2Name((int)DefaultMasters.PurchaseAccount) : null;
            StockTransferFlag = false;
            StockTransferAccount = string.Empty;
            clearAddress();
            _optionalFieldsConfirmed = false;  // reset OF confirmation
        }

        /// <summary>
        /// Also used when a loaded record has no address; dropping _addressDTO discards any
        /// optional field values as well.
        /// </summary>
        private void clearAddress()
        {
            Address = string.Empty;
            Address2 = string.Empty;
            Address3 = string.Empty;
            Address4 = string.Empty;
            FullAddress = string.Empty;
            FromPlace = string.Empty;          // FROMPLACE (station) field
            PinCode = string.Empty;            // PINCODE field
            StateName = null;                  // STATENAME — null so combo resets
            _addressDTO = null;                // clear O.F. fields
        }


        private string _blockedStatusText = "";
        private bool _isBlockedStatusVisible = false;
        private bool _masterBlocked = false;
        private bool _masterDeactive = false;
        private bool _keyPressed;
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            // Raises a change notification on every assignment, even when the value is the same.
            set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); }
        }

        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); }
        }

        /// <summary>
        /// Both flags together give the combined text; either flag alone gives its own text;
        /// neither hides the label.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }
        /// <summary>
        /// Validation is suppressed first, and navigation is queued at Background priority so the
        /// current input handling finishes before the page is left; nothing happens when there is
        /// no back entry.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            _suppressValidation = true;
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                    NavigationService.Instance.GoBack();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        // ==========================
        // IKeyHandler
        // ==========================

        public string FormTag => "MASTER";
        public int FormState => 0;

        int IKeyHandler.InputMode
        {
            // Any mode other than 2, including 0, reports create input mode.
            get { return (_mode == 2) ? 2 : 1; }
        }
        public bool KeyPressed
        {
            get => _keyPressed;
            set { _keyPressed = value; }
        }
        /// <summary>
        /// Copy, previous and next are allowed only in modify mode.
        /// </summary>
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;  // master forms have no print
        // ---------- IKeyHandler -----------
        public void saveRec()
        {
            save(null);
        }
        /// <summary>
        /// Order: delete permission, branch rights, modify mode, code lookup, predefined check,
        /// transaction check, then a Yes/No confirmation.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete((int)_masterType).Invoke())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete(_masterType, _oldName))
            {
                return;
            }

            if (_mode != 2)
                return;

            // The code is looked up by _oldName, so an unsaved rename does not change which
            // master is deleted.
            long code = MasterHelper.masterName2CodeIfExist(_oldName, (int)_masterType);

            // A name that does not resolve to a code ends the delete with no message.
            if (code <= 0)
                return;
            // Codes below 1000 are predefined and cannot be deleted; for example code 12 is
            // refused.
            if (code < 1000)
            {
                PopupService.Instance.ShowError("Cannot Delete", "It is a pre-defined master and cannot be deleted.");
                return;
            }

            string alStatus = "";
            var masterService = new MasterService();
            // When transactions exist, the service's status text is shown, or a default text when
            // it gives none.
            if (masterService.isTranExistForMaster((int)code, _masterType, ref alStatus))
            {
                PopupService.Instance.ShowError(
                    "Cannot Delete",
                    string.IsNullOrEmpty(alStatus) ? "Transactions exist for this master." : alStatus);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention, "Delete ?", "Delete this master ?",
                "Yes", "No", (result) =>
                {
                    // Only a result of 1 deletes; any other result does nothing.
                    if (result == 1)
                    {
                        string errorMessage = "";
                        if (masterService.deleteMasterByCode((int)code, ref errorMessage))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Warehouse deleted successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", errorMessage);
                        }
                    }
                });
        }

        public void quitRec()
        {
        }

        /// <summary>
        /// Works from the current Name and rereads the record from the store, so unsaved edits are
        /// not copied; the new page replaces this one in navigation.
        /// </summary>
        public void copyRec()
        {
            if (_mode != 2) return;
            if (string.IsNullOrEmpty(Name)) return;

            long code = MasterHelper.masterName2CodeIfExist(Name, (int)_masterType);
            // Codes 1 to 999 cannot be copied; a code of 0 passes this check and the lookup below
            // then decides.
            if (code > 0 && code < 1000)
            {
                PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }

            var dto = _mcService.getMCMasterByName(_masterType, Name);
            if (dto == null) return;

            var newPage = new Mast_MC(1, "");
            var newVm = (Mast_MCViewModel)newPage.DataContext;
            newVm.loadFieldsFromDTO(dto);
            // Going back before navigating makes the new create form replace this page instead of
            // stacking on top of it.
            NavigationService.Instance.GoBack();
            NavigationService.Instance.NavigateTo(newPage);
        }

        /// <summary>
        /// Finds the record before the current Name and loads it, which discards unsaved edits; a
        /// code of 0 shows a warning, while a code whose name does not resolve leaves the form
        /// unchanged.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(Name)) return;

            var masterService = new MasterService();
            long prevCode = masterService.getPrevMaster(Name, _masterType);

            if (prevCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    loadFieldsFromDTO(prevName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Works like prevRec in the other direction, using getNextMaster and its own end-of-list
        /// warning.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(Name)) return;

            var masterService = new MasterService();
            long nextCode = masterService.getNextMaster(Name, _masterType);

            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    loadFieldsFromDTO(nextName);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        // Master forms have no print action — F8 does nothing.
        public void printRec()
        {
        }
        private string _userDetailsText = "";
        private bool _isUserDetailsVisible = false;

        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        /// <summary>
        /// The caption is built only in modify mode; an empty caption hides the label.
        /// </summary>
        private void updateUserDetailsLabel(MCMastDTO dto)
        {
            string caption = (_mode == 2)  // shown only in modify mode
                ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false)
                : "";
            UserDetailsText = caption;
            IsUserDetailsVisible = !string.IsNullOrEmpty(caption);
        }
    }
}
