/*
 * Drives a WPF window that creates (mode 1) or modifies (mode 2) an account master under a parent
 * group. The constructor builds its services and, in modify mode, works out the parent group from
 * the stored account. It then sets the title, commands, dropdown lists and top menu, loads the
 * stored record into the bound properties in modify mode, and sets visibility last. Visibility
 * goes last because InitVisibility reads _accountCode, which only loadFieldsFromDTO fills in.
 * loadFieldsFromDTO copies an AccountDTO into the bound properties with validation popups switched
 * off, and records the original name, alias, group and balance for later comparison.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Services;
using Controller.Registry;
using Domain;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for CustomerMast. Thin orchestration layer over AccountService and MasterValidatorService.
    /// </summary>
    partial class CustomerMastViewModel : ViewModelBase, Services.IKeyHandler
    {
        /// <summary>
        /// The three services are created in the constructor before anything else, because the
        /// parent-group lookup and the dropdowns call them straight away.
        /// </summary>
        private readonly IMasterValidatorService _validatorService;
        private readonly AccountService accountService;
        private readonly MasterService _masterService;

        // ---------- State ----------
        private int _mode;                    // 1=Add, 2=Modify
        private string _headTitle;
        private string _modifyAccName;
        private string _oldAccName;
        private string _oldAlias;
        private bool _isShowingMessage;         // guards against re-entrancy in validation popups
        private bool _suppressValidation;       // true during loadFieldsFromDTO to suppress popups
        private bool _whatsAppContinueAck;      // whatsapp same mobile acknowledged
        /// <summary>
        /// Stays 0 unless loadFieldsFromDTO runs in mode 2; the image load and the sub-ledger
        /// transaction check both read it.
        /// </summary>
        private int _accountCode;               // account code of the master being edited
        /// <summary>
        /// loadFieldsFromDTO sets this to the loaded name in every mode, so a freshly loaded name
        /// counts as already validated.
        /// </summary>
        private string _lastValidatedAccName;   // last name validated — prevent repeat popups
        private string _lastValidatedGstin_State; // "gstin_stateCode" combo last validated — prevent repeat popups

        private string _invalidMsg = "";
        private string _oldGroupName = "";
        private string _defaultDCType = "";
        private string _cloudSyncOriginalJson = "";
        public bool _isProcessingValidationPopups = false;
        private string _lastAutoValidatedGstin = "";
        private Queue<Action> _validationPopupQueue = new Queue<Action>();

        private bool _dealerTypeSet;
        private bool _stateChangeSet;
        private bool _countryDefaultSet;
        private bool _tdsTcsAppGrSet;
        private bool _tdsEntered;
        private bool _loadDataFromPreDefinedUDT;
        private double _oldOpBal;
        private bool _isCloudSyncReview;
        private int _cloudSyncAutoCode;
        private int _cloudSyncMasterCode;
        private int _cloudSyncSelectedIndex;

        private string iTpan;
        private string contactPerson;
        private string aadhaarNo;

        // Full address details of the account
        private Controller.DTOs.AddressDTO _addressDTO = new Controller.DTOs.AddressDTO();
        private long _grpCode = 0;
        private bool _updateAccDetsOnF4 = false;

        // ── Visibility flags ──

        private List<AddressDTO> multiAliasCol;
        /// <summary>
        /// Filled from the DTO only when multi-branch details are kept; otherwise it is reset to an
        /// empty list, so after a load it is never null.
        /// </summary>
        private List<AccOpBalMultiCurrDTO> _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();

        // ---------- Window / Title ----------
        object currentPopupPage;
        bool isPopupOpen;

        public event EventHandler RequestClose;
        public event EventHandler<string> FocusRequested;
        public event Action<int, int, int> OnCloudSyncMasterSaved;
        /// <summary>
        /// Captured once, when the view model is constructed.
        /// </summary>
        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();

        /// <summary>Parent group code (Sundry Debtors / Sundry Creditors) the account belongs to.</summary>
        public int? ParentGrpCode { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public bool UpdateAccDetsOnF4
        {
            get => _updateAccDetsOnF4;
            set => _updateAccDetsOnF4 = value;
        }

        string _cautionMsg;
        string titleText;

        // ---------- General Tab Fields ----------
        string accName;
        string alias;
        string _imagePath;
        bool _isImageInDb;
        string printName;
        string gstin_pan;

        private bool _isAutoValidatingGSTIN;
        string _gstInfoText;

        string mobile;
        string email;
        private string address;
        string selectedGroup;
        string selectedState;
        string selectedCountry;

        // Interest & Pricing

        // MSME / Udyam

        // Default Sale / Purchase Types

        // WhatsApp


        // ========== CONDITIONAL VISIBILITY FIELDS ==========






        double m_LastBal = 0;




        private string _accCatCol = "";
        private string _masterSeriesGroupCol = "";

        /// <summary>Sub-ledger name combo list.</summary>
        public ObservableCollection<string> LedgerNames { get; set; } = new ObservableCollection<string>();

        bool _isSavingFromPopup;
        object _saveCommandParam;






        // ---------- Broker Settings Tab ----------

        // ---------- Additional Details Tab ----------

        bool _brokerDetailsConfirmed;
        bool _scheduleIIITaggingConfirmed;
        bool _bbDetailsConfirmed;
        bool _creditLimitConfirmed;
        bool _notesConfirmed;
        string _balanceSheetTaggingValue;
        string _profitLossTaggingValue;
        bool _costCenterConfirmed;
        bool _ccApplicableDefaultVal;
        bool _tagSeriesConfirmed;
        bool _optionalFieldsConfirmed;


        private Action _onPopupClosed;

        private string _maximumCreditAllowed = "";

        private string _accountNotes = "";

        private string _modifyRemarks = "";

        private string _tagBalanceSheet = "";
        private string _tagProfitLoss = "";

        // ========== SCHEDULE III BUDGET / TARGET ==========
        private BudgetTargetData _budgetTargetData = new BudgetTargetData();

        // ========== DEPRECIATION DATA ==========
        private DepreciationData _depreciationData = new DepreciationData();

        // ========== TDS INFO DATA ==========
        private TDSInfoData _tdsInfoData = new TDSInfoData();

        // ========== TDS INFO EXPENSE ACC DATA ==========
        private TDSInfoExpenseAccData _tdsInfoExpenseAccData = new TDSInfoExpenseAccData();

        // ========== SEARCH HSN DATA ==========
        private SearchHSNData _searchHSNData = new SearchHSNData();

        // ========== HSN DETAIL DATA ==========
        private HSNDetData _hsnDetData = new HSNDetData();

        // ========== BILL BY BILL DATA ==========
        private List<BillByBillDetDto> _bbDetailsData = new List<BillByBillDetDto>();

        // ========== BILL BY BILL ITEMS ==========
        private ObservableCollection<BBDetailItem> _bbDetails = new ObservableCollection<BBDetailItem>();
        /// <summary>
        /// Defaults for the bill-by-bill total and its side before any detail rows exist.
        /// </summary>
        private string _bbTotalAmount = "0.00";
        private string _bbTotalDC = "D";

        // ========== BLOCKED STATUS ==========
        private string _blockedStatusText = "";

        /// <summary>True when the master is blocked.</summary>
        private bool _masterBlocked = false;

        /// <summary>True when the master is deactivated.</summary>
        private bool _masterDeactive = false;

        // ========== USER TRACKING ==========
        private string _userDetailsText = "";

        // ========== COMMANDS ==========
        public ICommand SaveCommand { get; set; }
        public ICommand MoreDetCommand { get; set; }
        public ICommand CheckDistanceCommand { get; set; }
        public ICommand CheckGSTINCommand { get; set; }
        public ICommand RegulatoryCommand { get; set; }
        public ICommand OpenCategoryPopupCommand { get; set; }
        public ICommand OpenMultiAliasCommand { get; set; }

        private FrmCreditLimits _creditLimitsPage;
        private FrmBBDetOfOpBal _bbDetOfOpBalPage;
        private FrmNotes _notesPage;
        private FrmTagSch3Acc _tagSch3AccPage;
        private FrmBudgetTarget _budgetTargetPage;
        private FrmDepreciation _depreciationPage;
        private FrmTDSInfo _tdsInfoPage;
        private FrmTDSInfoExpenseAcc _tdsInfoExpenseAccPage;
        private frmSearchHSN _searchHSNPage;
        private frmHSNDet _hsnDetPage;

        bool _keyPressed = false;

        // =====================================================================
        // MASTER BLOCKED / DEACTIVE STATUS
        // =====================================================================

        private bool _isBlockedStatusVisible;

        private bool _isUserDetailsVisible;

        // =====================================================================
        // CONSTRUCTION
        // =====================================================================

        public CustomerMastViewModel(string title, int mode, string modifyAccName = "", int? groupCode = null)
        {
            // These services must exist before the parent-group lookup below, which queries
            // accountService.
            accountService = new AccountService();
            _validatorService = new MasterValidatorService();
            _masterService = new MasterService();
            _mode = mode;
            _headTitle = title;
            _modifyAccName = modifyAccName;
            ParentGrpCode = groupCode;

            // Modify mode without a parent group: derive it (116/117) from the account's own group
            if (_mode == 2 && !ParentGrpCode.HasValue && !string.IsNullOrWhiteSpace(_modifyAccName))
            {
                // This lookup runs only in mode 2 with no group passed in and a non-blank name.
                // Group 116 is tested before 117, so a group that passes both tests gets 116. If
                // the account is missing, has no parent group, or passes neither test,
                // ParentGrpCode stays null.
                AccountDTO existing = accountService.getAccountByName(_modifyAccName);
                if (!(existing is null) && !string.IsNullOrEmpty(existing.ParentGroup))
                {
                    long parentCode = CommonFnc.masterName2Code(existing.ParentGroup, MasterConstants.AGRP_MAST);
                    if (MasterHelper.ifChild(parentCode, 116L))
                        ParentGrpCode = 116;
                    else if (MasterHelper.ifChild(parentCode, 117L))
                        ParentGrpCode = 117;
                }
            }

            // Order matters here. The title must be set before TopMenu copies TitleText, and
            // InitDropdowns reads ParentGrpCode, so it runs after that value has been worked out.
            SetupTitle();
            SetupCommands();
            InitDropdowns();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // This copies the current title string. loadFieldsFromDTO later writes
                    // TopMenu[0].TitleText again when it changes the title.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute, null)
                }
            };

            // Any mode other than 2 skips the load and defaults the ledger type to the string for
            // index 0.
            if (_mode == 2)
                LoadFieldsFromDTO();
            else
                SelectedLedgerType = MasterHelper.getLedgerTypeStr(0);

            // Runs last because the transaction check inside it needs _accountCode, which the load
            // above sets.
            InitVisibility();
        }

        private void SetupTitle()
        {
            // Only mode 1 gives "Create"; every other mode value gives "Modify".
            TitleText = _mode == 1 ? "Create " + _headTitle : "Modify " + _headTitle;
        }

        private void InitDropdowns()
        {
            // Indices 0 and 1 match the values loadFieldsFromDTO passes through getLedgerTypeStr
            // for dto.TypeOfLedger.
            LedgerTypes = new ObservableCollection<string>
            {
                MasterHelper.getLedgerTypeStr(0),
                MasterHelper.getLedgerTypeStr(1)
            };

            // Display order follows the listed codes 1, 0, 2, 5, 3 rather than their numeric
            // order.
            DealerTypes = new ObservableCollection<string>
            {
                CommonFnc.getDealerStr(1),
                CommonFnc.getDealerStr(0),
                CommonFnc.getDealerStr(2),
                CommonFnc.getDealerStr(5),
                CommonFnc.getDealerStr(3)
            };

            // These three strings must match the values loadFieldsFromDTO assigns for filing
            // periods 1, 2 and anything else.
            FillingFreq = new ObservableCollection<string> { "Not Known", "Monthly", "Quarterly" };
            CountryList = CommonFnc.getCountryList();

            MSMETypeItems = new ObservableCollection<string>();
            foreach (int msmeType in CommonFnc.getMSMETypeCol())
                MSMETypeItems.Add(CommonFnc.getMSMETypeInt2Str(msmeType));

            DefaultTypeItems = new ObservableCollection<string> { "A", "B", "C" };

            // In mode 2 the list holds groups under both 116 and 117, so the account can be moved
            // between them. In mode 1 it holds only groups under ParentGrpCode, and it stays empty
            // when no parent group is known.
            Groups = new ObservableCollection<string>();
            var rootGroups = new List<int>();
            if (_mode == 2)
            {
                rootGroups.Add(116);
                rootGroups.Add(117);
            }
            else if (ParentGrpCode.HasValue)
            {
                rootGroups.Add(ParentGrpCode.Value);
            }

            // A group reached from both roots is added once, at its first position. Codes that
            // resolve to an empty name are skipped.
            var seenNames = new HashSet<string>();
            foreach (int rootGroup in rootGroups)
            {
                foreach (int groupCode in _masterService.getGroupCodeList(rootGroup))
                {
                    string groupName = CommonFnc.masterCode2Name(groupCode);
                    if (!string.IsNullOrEmpty(groupName) && seenNames.Add(groupName))
                        Groups.Add(groupName);
                }
            }

            // The parent group is preselected only if its name made it into the list. For example,
            // if ParentGrpCode is 116 but its name is empty or missing from Groups, SelectedGroup
            // becomes "".
            if (_mode == 1 && ParentGrpCode.HasValue)
            {
                string parentName = CommonFnc.masterCode2Name(ParentGrpCode.Value);
                SelectedGroup = Groups.Contains(parentName) ? parentName : "";
            }
        }

        private void InitVisibility()
        {
            if (CompSettings.MaintainSubLedger)
            {
                IsLedgerTypeVisible = true;
                if (_mode == 2)
                {
                    string tranMsg = "";
                    // If transactions exist for this account code, the ledger type is locked. Any
                    // message returned through tranMsg is shown as the caution text. New accounts
                    // always get an editable ledger type.
                    if (_masterService.ifTranExistForSL(_accountCode, ref tranMsg))
                    {
                        IsLedgerTypeEnabled = false;
                        if (!string.IsNullOrEmpty(tranMsg))
                            CautionMsg = tranMsg;
                    }
                    else
                    {
                        IsLedgerTypeEnabled = true;
                    }
                }
                else
                {
                    IsLedgerTypeEnabled = true;
                }
            }
            else
            {
                IsLedgerTypeVisible = false;
                IsLedgerTypeEnabled = false;
            }

            // The dealer-type and category fields follow their company settings directly.
            IsTypeOfDealerVisible = CompSettings.ApplicableGST;
            IsCategoryVisible = CompSettings.MaintainAccCategory;

            // A blank caption falls back to "Account Category". A caption that trims to exactly
            // "Account Category" is shortened to "Category", and any other caption is shown
            // unchanged and untrimmed.
            string caption = CompSettings.AccCategoryCaption;
            if (string.IsNullOrWhiteSpace(caption))
                caption = "Account Category";
            CategoryLabel = caption.Trim() == "Account Category" ? "Category" : caption;
        }

        private void LoadFieldsFromDTO()
        {
            // Returns quietly on a blank name or an unknown account, which leaves every field at
            // its constructor default.
            if (string.IsNullOrWhiteSpace(_modifyAccName))
                return;

            AccountDTO dto = accountService.getAccountByName(_modifyAccName);
            if (dto is null)
                return;

            loadFieldsFromDTO(dto);
        }

        public void loadFieldsFromDTO(AccountDTO dto)
        {
            // This is called before the null check, so it also receives a null dto.
            updateUserDetailsLabel(dto);
            if (dto is null)
                return;

            // The wait cursor and suppressed validation stay on for the whole load; the finally
            // block restores both even if a step throws.
            Mouse.OverrideCursor = Cursors.Wait;
            _suppressValidation = true;
            try
            {
                // In mode 2 the original name, alias and account code are kept here so later steps
                // can compare edits against the stored record.
                if (_mode == 2)
                {
                    _oldAccName = dto.Name;
                    _accountCode = CommonFnc.masterName2Code(dto.Name, MasterConstants.ACC_MAST);
                    _oldAlias = dto.Alias;
                    _lastValidatedAccName = dto.Name;
                }

                // A null alias collection becomes an empty list.
                MultiAliasCol = dto.MultipleAccAlias?.Cast<AddressDTO>().ToList() ?? new List<AddressDTO>();
                AccName = dto.Name;
                // In mode 2 the validated name was already set above. Here the other modes catch
                // up, so both paths end with it equal to dto.Name.
                if (_mode != 2)
                    _lastValidatedAccName = dto.Name;

                // When image saving is enabled, the image comes from the repository into a temp
                // file using _accountCode, which is 0 outside mode 2. A missing repository, a null
                // result or any exception leaves ImagePath as "".
                if (CompSettings.EnableAccMastImageSaving)
                {
                    try
                    {
                        var imageRepository = ServiceRegistry.Resolve<IImageRepository>();
                        ImagePath = imageRepository?.loadImageToTempFile(_accountCode, 1, dto.Name) ?? "";
                    }
                    catch
                    {
                        ImagePath = "";
                    }
                }
                else
                {
                    ImagePath = dto.ImagePath ?? "";
                }

                // A null Address is replaced with an empty AddressDTO, so none of the field reads
                // below can hit a null address.
                _addressDTO = dto.Address ?? new AddressDTO();
                // The four stored address lines are joined into the single Address text.
                Address = CommonFunctions.combineAddress(_addressDTO.Address1, _addressDTO.Address2, _addressDTO.Address3, _addressDTO.Address4);
                SelectedCountry = _addressDTO.CountryName;
                SelectedState = _addressDTO.StateName;
                Gstin_Pan = _addressDTO.GSTNo;
                Station = _addressDTO.Station;
                Transport = _addressDTO.Transport;
                Mobile = _addressDTO.Mobile;
                Whatsapp = _addressDTO.WhatsAppNo;
                Email = _addressDTO.Email;
                PinCode = _addressDTO.PINCode;
                // Distance is numeric in the DTO and shown as text without formatting, e.g. 12
                // becomes "12".
                Distance = _addressDTO.Distance.ToString();
                AccountNo = _addressDTO.AccNo;
                AadhaarNo = _addressDTO.AadharNo;
                // The bank, IFSC, SWIFT, FSSAI and Udyam fields are stored in the generic C4–C8
                // slots of the address record.
                BankName = _addressDTO.C4;
                IFSCCode = _addressDTO.C5;
                SwiftCode = _addressDTO.C8;
                FSSAILicNo = _addressDTO.C6;
                UdyamNo = _addressDTO.C7;
                Ward = _addressDTO.ITWard;
                CSTNo = _addressDTO.CST;
                LSTNo = _addressDTO.LST;
                IECode = _addressDTO.IECode;
                DLNo1 = _addressDTO.DLNo;
                DLNo2 = _addressDTO.DLNo2;
                TIN = _addressDTO.TINNo;
                TelNo = _addressDTO.TelNo;
                Fax = _addressDTO.Fax;
                BdepId = dto.BDEPID;

                // Rates are shown with two decimals, e.g. 1.5 becomes "1.50".
                InterestReceivable = dto.DebitInterestRate.ToString("F2");
                InterestPayable = dto.CreditInterestRate.ToString("F2");
                // A stored "@" price level is shown as an empty selection.
                PriceCategorySale = dto.PriceLevel == "@" ? "" : dto.PriceLevel;
                PriceCategoryPurc = dto.PriceLevelForPurc == "@" ? "" : dto.PriceLevelForPurc;

                DefaultSaleTypeName = dto.DefaultSTName;
                DefaultSaleTypeEnabled = dto.SpecifyDefST;
                FreezeSaleType = dto.FreezeDefST;
                DefaultPurcTypeName = dto.DefaultPTName;
                DefaultPurcTypeEnabled = dto.SpecifyDefPT;
                FreezePurcType = dto.FreezeDefPT;
                SelectedMSMEType = CommonFnc.getMSMETypeInt2Str(dto.MSMEType);

                Alias = dto.Alias;
                // Outside mode 2 the old alias is taken from the loaded value, so a record loaded
                // in add mode starts with no alias change.
                if (_mode != 2)
                    _oldAlias = Alias;
                PrintName = dto.PrintName;
                AccCatCol = dto.AccCatCol;
                MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
                SelectedGroup = dto.ParentGroup;
                // The original group and opening balance are kept only when modifying.
                if (_mode == 2)
                {
                    _oldGroupName = dto.ParentGroup ?? "";
                    _oldOpBal = dto.OPBal;
                }

                // The sub-ledger name is applied only when the ledger type is 1.
                SelectedLedgerType = MasterHelper.getLedgerTypeStr(dto.TypeOfLedger);
                if (dto.TypeOfLedger == 1)
                    SelectedLedgerName = dto.GLName;

                SelectedDealerType = dto.TypeOfDealerGST;
                AccountNotes = dto.MasterNotes;
                _modifyRemarks = dto.ModifyRemarks ?? "";

                // Period 1 gives "Monthly", 2 gives "Quarterly", and 0, negative or any other
                // value gives "Not Known".
                switch (dto.GSTReturnFilingPeriod)
                {
                    case 1:
                        SelectedFillingFreq = "Monthly";
                        break;
                    case 2:
                        SelectedFillingFreq = "Quarterly";
                        break;
                    default:
                        SelectedFillingFreq = "Not Known";
                        break;
                }

                ITPAN = _addressDTO.ITPAN;
                ContactPerson = _addressDTO.Contact;

                // Opening balance: stored signed, positive = credit
                OpBal = Math.Abs(dto.OPBal).ToString("F2");
                // The sign picks the side and the field shows the magnitude. For example, -250.5
                // gives OpBal "250.50" with "D", and 100 gives "100.00" with "C". Zero gives
                // "0.00" with "D".
                DrCr = dto.OPBal > 0 ? "C" : "D";
                SelectedBillByBill = dto.BillByBillBalancing ? "Y" : "N";

                // Each branch balance gets its branch code resolved from its name, so later steps
                // can work with codes.
                if (CompSettings.MaintainMultiBranchDet)
                {
                    BranchwiseBalReq = dto.BranchwiseBalReq ? "Y" : "N";
                    _opBalsBranchwise = dto.OpBalsBranchwise ?? new List<AccOpBalMultiCurrDTO>();
                    foreach (AccOpBalMultiCurrDTO branchBal in _opBalsBranchwise)
                        branchBal.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(branchBal.BranchName, MasterConstants.BRANCH_MAST);
                }
                else
                {
                    BranchwiseBalReq = "N";
                    _opBalsBranchwise = new List<AccOpBalMultiCurrDTO>();
                }

                BrokerSpecifyDefault = dto.BrokerAssigned;
                BrokerName = dto.BrokerName ?? "";
                BrokerFreeze = dto.FreezeBroker;
                BrokerSpecifyComm = dto.DefaultBrokerage;
                // Only BrokerageMode 1 shows "Amount"; every other value shows "Percentage".
                BrokerMode = dto.BrokerageMode == 1 ? "Amount" : "Percentage";
                BrokerComm = dto.Brokerage.ToString("F2");
                BrokerFreezeComm = dto.FreezeBrokerage;
                CostCenterApplicable = dto.CostCenterApplicable;

                // Zero or negative credit days, and a credit limit that is not above zero, show as
                // empty text rather than "0".
                CreditDaysSale = dto.CreditDaysForSale > 0 ? dto.CreditDaysForSale.ToString() : "";
                CreditDaysPurc = dto.CreditDaysForPurc > 0 ? dto.CreditDaysForPurc.ToString() : "";
                WantToSetCreditLimit = dto.DefineCreditLimit;
                MaximumCreditAllowed = dto.MaxCrdtLmt > 0 ? dto.MaxCrdtLmt.ToString("F2") : "";

                _balanceSheetTaggingValue = dto.BSScheduleIIIAc;
                _profitLossTaggingValue = dto.PLScheduleIIIAc;

                // The DTO's list is taken as is and may be null. Branch codes are filled in only
                // where none is set yet and a branch name exists.
                _bbDetailsData = dto.BillByBillDetail;
                if (_bbDetailsData != null)
                {
                    foreach (BillByBillDetDto bill in _bbDetailsData)
                    {
                        if (bill.tmpBranchCode == 0 && !string.IsNullOrEmpty(bill.BranchName))
                            bill.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(bill.BranchName, MasterConstants.BRANCH_MAST);
                    }
                }
                // The bill-by-bill details count as confirmed only when at least one row was
                // loaded; the load never clears an earlier true.
                if (_bbDetailsData != null && _bbDetailsData.Count > 0)
                    _bbDetailsConfirmed = true;

                // Both TDS objects are rebuilt on every load, and both take their on-expense flag
                // from dto.TDSApplicable.
                _tdsInfoExpenseAccData = new TDSInfoExpenseAccData
                {
                    TDSOnExpense = dto.TDSApplicable ? "Y" : "N",
                    TDSCategory = dto.TDSCatName ?? ""
                };
                _tdsInfoData = new TDSInfoData
                {
                    TDSOnExpenseBooking = dto.TDSApplicable ? "Y" : "N",
                    ZeroAmtTDSReferences = dto.MaintainZeroAmtTDSRef ? "Y" : "N",
                    PayeeCategory = tdsDeducteeCatCode2Name(dto.TDSDeducteeCatCode),
                    IncomeTaxReturnNotFiled = dto.ITReturnNotFiled ? "Y" : "N",
                    TaxationApplicable115BAC = dto.TxnApplicable115BAC ? "Y" : "N"
                };

                // Called once every field is set, so it sees the fully loaded values.
                UpdateControlsVisibility();

                // Blocked and deactivated status is shown only when modifying. Otherwise the title
                // is reset to "Create", and the top menu copy is updated too, because it holds its
                // own string.
                if (_mode == 2)
                {
                    _masterBlocked = dto.MasterBlocked;
                    _masterDeactive = dto.MasterDeactive;
                    UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
                }
                else
                {
                    TitleText = "Create " + _headTitle;
                    if (TopMenu != null && TopMenu.Count > 0)
                        TopMenu[0].TitleText = TitleText;
                }
            }
            finally
            {
                // Runs even after an exception, so the cursor is never left as a wait cursor and
                // popups are never left switched off.
                Mouse.OverrideCursor = null;
                _suppressValidation = false;
            }
        }
    }
}
