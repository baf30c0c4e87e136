using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Microsoft.VisualBasic;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class BillingShippingViewModel : INotifyPropertyChanged
    {
        #region Events & Dependencies

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<bool> RequestClose;

        /// <summary>
        /// Raised to ask the host to show the GSTIN status view (GSTIN, mode, dealer type, party data)
        /// </summary>
        public event Action<string, int, int, Microsoft.VisualBasic.Collection> RequestShowGSTINStatus;
        public event Action<Microsoft.VisualBasic.Collection, bool> GSTINValidationCompleted;
        public event EventHandler MsmeNoFocusRequested;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(name);
            return true;
        }

        #endregion

        #region UI Labels

        public string Title { get; set; } = "Billing / Shipping Details";
        public string GstReportBasisLabel { get; set; } = "GST Report Basis";
        public string GstReportBasisHint { get; set; } = "Select basis";
        public string GstinLabel { get; set; } = "GSTIN";
        public string GstinHint { get; set; } = "Enter GSTIN";
        public string CustomerNameLabel { get; set; } = "Customer Name";
        public string CustomerNameHint { get; set; } = "Enter name";
        public string MobileLabel { get; set; } = "Mobile";
        public string MobileHint { get; set; } = "Enter mobile";
        public string EmailLabel { get; set; } = "Email";
        public string EmailHint { get; set; } = "Enter email";
        public string AddressLabel { get; set; } = "Address";
        public string AddressHint { get; set; } = "Enter address";
        public string StateLabel { get; set; } = "State";
        public string StateHint { get; set; } = "Select State";
        public string PanLabel { get; set; } = "PAN";
        public string PanHint { get; set; } = "Enter PAN";
        public string AadhaarLabel { get; set; } = "Aadhaar";
        public string AadhaarHint { get; set; } = "Enter Aadhaar";
        public string MsmeTypeLabel { get; set; } = "MSME Type";
        public string MsmeNoLabel { get; set; } = "No.";
        public string MsmeNoHint { get; set; } = "Enter Udyam No";
        public string DlNo1Label { get; set; } = "DL No 1";
        public string DlNo1Hint { get; set; } = "Enter DL No";
        public string DlNo2Label { get; set; } = "No 2";
        public string DlNo2Hint { get; set; } = "Enter DL No";
        public string FssaiLabel { get; set; } = "FSSAI Lic. No.";
        public string FssaiHint { get; set; } = "Enter FSSAI No";
        public string MsmeTypeHint { get; set; } = "Select MSME Type";
        public string SaveBtn { get; set; } = "Save";
        public string ValidateBtn { get; set; } = "Validate";

        #endregion

        #region Lists

        public ObservableCollection<string> GstReportBasisList { get; } = new ObservableCollection<string>
        {
            CommonFnc.gstRepBasisType2Str(0),  // B2C
            CommonFnc.gstRepBasisType2Str(1)   // B2B
        };

        public ObservableCollection<string> MsmeTypes { get; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion

        #region Private Fields

        private Controller.DTOs.BillingDetDTO _billingData;
        private int _inputMode;
        private int _repBasisConfig;  // 0=Both, 1=B2C only, 2=B2B only
        private int _vchType;
        private bool _ignoreExcise;
        private int _keyField;
        private long _partyCode;
        private long _partyStateCode;
        private int _oldRepBasis;  // Store old basis for confirmation dialog
        private bool _isMoreVisible;
        private bool _isInitializing = true;
        private string _keyFieldText = "";
        private string _selectedGstReportBasis = "";
        private string _gstin = "";
        private string _customerName = "";
        private string _mobile = "";
        private string _email = "";
        private string _address = "";
        private string _selectedState = "";
        private string _pan = "";
        private string _aadhaar = "";
        private string _dlNo1 = "";
        private string _dlNo2 = "";
        private string _fssaiNo = "";
        private string _gstInfoText = "";
        private string _typeOfDealerStr = "";
        private DateTime _vchDate = DateTime.Now;
        private string _stateCodeDisplay = "";
        private string _creditWarningText = "";
        private bool _isCreditWarningVisible;
        private string _selectedMsmeType = "";
        private string _msmeNo = "";

        /// <summary>
        /// Controls field enable/disable state (populated by SetControls())
        /// </summary>
        private bool _isCustomerNameEnabled = true;
        private bool _isAddressEnabled = true;
        private bool _isMobileEnabled = true;
        private bool _isEmailEnabled = true;
        private bool _isStateEnabled = true;
        private bool _isGstinEnabled = true;
        private bool _isPanEnabled = true;
        private bool _isAadhaarEnabled = true;
        private bool _isMsmeTypeEnabled = true;
        private bool _isMsmeNoEnabled = true;
        private bool _isDlNo1Enabled = true;
        private bool _isDlNo2Enabled = true;
        private bool _isFssaiEnabled = true;
        private bool _isGstReportBasisEnabled = true;

        #endregion

        #region Properties

        public int KeyField
        {
            get => _keyField;
        }

        public string SelectedGstReportBasis
        {
            get => _selectedGstReportBasis;
            set
            {
                // Report-basis changes made during InitializeForm or SetData are applied without
                // the confirmation or the DTO write-back; only user edits after loading go through
                // HandleRepBasisChange.
                if (Set(ref _selectedGstReportBasis, value) && _billingData != null && !_isInitializing)
                {
                    if (!HandleRepBasisChange(value))
                    {
                        // The backing field is written directly so that Set does not fire this
                        // setter again. The extra notification moves the dropdown back to the
                        // previous basis.
                        _selectedGstReportBasis = CommonFnc.gstRepBasisType2Str(_oldRepBasis);
                        OnPropertyChanged(nameof(SelectedGstReportBasis));
                        return;
                    }

                    // The DTO and _oldRepBasis are updated only after the change is accepted, so
                    // the next comparison in HandleRepBasisChange starts from the basis that is
                    // actually in effect.
                    _billingData.GSTRepBasis = (short)CommonFnc.gstRepBasisStr2Type(value);
                    _oldRepBasis = _billingData.GSTRepBasis;
                    SetControls();
                    UpdateCreditWarning();
                }
            }
        }

        public string Gstin
        {
            get => _gstin;
            set => Set(ref _gstin, value);
        }

        public string CustomerName
        {
            get => _customerName;
            set => Set(ref _customerName, value);
        }

        public string Mobile
        {
            get => _mobile;
            set => Set(ref _mobile, value);
        }

        public string Email
        {
            get => _email;
            set => Set(ref _email, value);
        }

        public string Address
        {
            get => _address;
            set => Set(ref _address, value);
        }

        public string SelectedState
        {
            get => _selectedState;
            set
            {
                if (Set(ref _selectedState, value))
                    UpdateStateCodeDisplay();
            }
        }

        public string Pan
        {
            get => _pan;
            set => Set(ref _pan, value);
        }

        public string Aadhaar
        {
            get => _aadhaar;
            set => Set(ref _aadhaar, value);
        }

        public string DlNo1
        {
            get => _dlNo1;
            set => Set(ref _dlNo1, value);
        }

        public string DlNo2
        {
            get => _dlNo2;
            set => Set(ref _dlNo2, value);
        }

        public string FssaiNo
        {
            get => _fssaiNo;
            set => Set(ref _fssaiNo, value);
        }

        public string GstInfoText
        {
            get => _gstInfoText;
            set => Set(ref _gstInfoText, value);
        }

        public string TypeOfDealerStr
        {
            get => _typeOfDealerStr;
            set
            {
                if (Set(ref _typeOfDealerStr, value) && _billingData != null && !_isInitializing)
                {
                    _billingData.TypeOfDealer = (short)CommonFnc.GetDealerType(value);
                }
            }
        }

        public DateTime VchDate
        {
            get => _vchDate;
            set => Set(ref _vchDate, value);
        }

        public bool IsMoreVisible
        {
            get => _isMoreVisible;
            set
            {
                Set(ref _isMoreVisible, value);
                OnPropertyChanged(nameof(ShowMoreText));
            }
        }

        /// <summary>
        /// Computed from IsMoreVisible; the IsMoreVisible setter raises the change notification for
        /// it.
        /// </summary>
        public string ShowMoreText => IsMoreVisible ? "Show Less ▲" : "Show More ▼";

        public string StateCodeDisplay
        {
            get => _stateCodeDisplay;
            set => Set(ref _stateCodeDisplay, value);
        }

        public string CreditWarningText
        {
            get => _creditWarningText;
            set => Set(ref _creditWarningText, value);
        }

        public bool IsCreditWarningVisible
        {
            get => _isCreditWarningVisible;
            set => Set(ref _isCreditWarningVisible, value);
        }

        public string SelectedMsmeType
        {
            get => _selectedMsmeType;
            set
            {
                if (Set(ref _selectedMsmeType, value))
                {
                    UpdateMsmeNoVisibility();
                    OnPropertyChanged(nameof(IsMsmeNoVisible));
                    // The MSME number field gets focus only when a real type is chosen. A blank
                    // type or "None" (in any case) hides it.
                    if (IsMsmeNoVisible)
                        MsmeNoFocusRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsMsmeNoVisible =>
            !string.IsNullOrWhiteSpace(SelectedMsmeType) &&
            !string.Equals(SelectedMsmeType, "None", StringComparison.OrdinalIgnoreCase);

        public string MsmeNo
        {
            get => _msmeNo;
            set => Set(ref _msmeNo, value);
        }

        public bool IsCustomerNameEnabled
        {
            get => _isCustomerNameEnabled;
            set => Set(ref _isCustomerNameEnabled, value);
        }

        public bool IsAddressEnabled
        {
            get => _isAddressEnabled;
            set => Set(ref _isAddressEnabled, value);
        }

        public bool IsMobileEnabled
        {
            get => _isMobileEnabled;
            set => Set(ref _isMobileEnabled, value);
        }

        public bool IsEmailEnabled
        {
            get => _isEmailEnabled;
            set => Set(ref _isEmailEnabled, value);
        }

        public bool IsStateEnabled
        {
            get => _isStateEnabled;
            set => Set(ref _isStateEnabled, value);
        }

        public bool IsGstinEnabled
        {
            get => _isGstinEnabled;
            set => Set(ref _isGstinEnabled, value);
        }

        public bool IsPanEnabled
        {
            get => _isPanEnabled;
            set => Set(ref _isPanEnabled, value);
        }

        public bool IsAadhaarEnabled
        {
            get => _isAadhaarEnabled;
            set => Set(ref _isAadhaarEnabled, value);
        }

        public bool IsMsmeTypeEnabled
        {
            get => _isMsmeTypeEnabled;
            set => Set(ref _isMsmeTypeEnabled, value);
        }

        public bool IsMsmeNoEnabled
        {
            get => _isMsmeNoEnabled;
            set => Set(ref _isMsmeNoEnabled, value);
        }

        public bool IsDlNo1Enabled
        {
            get => _isDlNo1Enabled;
            set => Set(ref _isDlNo1Enabled, value);
        }

        public bool IsDlNo2Enabled
        {
            get => _isDlNo2Enabled;
            set => Set(ref _isDlNo2Enabled, value);
        }

        public bool IsFssaiEnabled
        {
            get => _isFssaiEnabled;
            set => Set(ref _isFssaiEnabled, value);
        }

        public bool IsMsmeTypeVisible =>
            Controller.Constants.CompSettings.Country == 1 && Controller.Constants.CompSettings.EnableUdyamNo;

        public bool IsDlNo1Visible => Controller.Constants.CompSettings.EnableDrugLicence;

        public bool IsDlNo2Visible => Controller.Constants.CompSettings.EnableDrugLicence;

        public bool IsFssaiVisible => Controller.Constants.CompSettings.EnableFSSAINo;

        public bool IsGstReportBasisEnabled
        {
            get => _isGstReportBasisEnabled;
            set => Set(ref _isGstReportBasisEnabled, value);
        }

        public bool ShowGstReportBasis =>
            Controller.Constants.CompSettings.ApplicableGSTIndia &&
            (_vchType == VoucherConstants.SALE || _vchType == VoucherConstants.SALE_RETURN || _vchType == VoucherConstants.PURCHASE || _vchType == VoucherConstants.PURCHASE_RETURN);

        #endregion

        #region Commands

        public ICommand ToggleMoreCommand { get; }
        public ICommand SaveCommand { get; }
        public ICommand ValidateGstinCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand PickPartyCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor for Designer
        /// </summary>
        public BillingShippingViewModel()
        {
            // Initialize configuration to safe defaults (same as non-GST mode)
            _repBasisConfig = 0;  // 0=Both allowed
            // Set before InitializeForm so that ShowGstReportBasis already has a valid voucher
            // type on the first binding.
            _vchType = VoucherConstants.SALE;         // Sale vchtype (safe default - used for default values)
            _ignoreExcise = false;
            _keyField = 0;

            MsmeTypes = new ObservableCollection<string>();
            InitializeMsmeTypes();
            InitializeTopMenu();

            ToggleMoreCommand = new RelayCommand(_ => IsMoreVisible = !IsMoreVisible);
            SaveCommand = new RelayCommand(_ => ProcessAtSaving());
            ValidateGstinCommand = new RelayCommand(_ => OnValidateClicked());
            PickPartyCommand = new RelayCommand(_ => PickBillingDetails());
            BackCommand = new RelayCommand(_ => RequestClose?.Invoke(this, false));
            InitializeForm();
        }

        /// <summary>
        /// Constructor with initialization configuration - sets up form from passed data
        /// </summary>
        public BillingShippingViewModel(
            Controller.DTOs.BillingDetDTO billingData,
            int inputMode = 0,
            int repBasisConfig = 0,
            int vchType = 0,
            bool ignoreExcise = false,
            int keyField = 0,
            long partyCode = 0,
            long partyStateCode = 0,
            string accMultiAliasName = null) : this()
        {
            _billingData = billingData;
            _inputMode = inputMode;

            // Derive optional configuration from business data if not passed
            _repBasisConfig = repBasisConfig > 0 ? repBasisConfig : 0;
            // A vchType of zero or less falls back to 9. ShowGstReportBasis reads this value, so
            // the default keeps the basis picker available.
            _vchType = vchType > 0 ? vchType : 9;
            _ignoreExcise = ignoreExcise;
            _keyField = keyField;
            _partyCode = partyCode;
            _partyStateCode = partyStateCode;

            // InitializeForm runs a second time here, because the parameterless constructor
            // already ran it before _billingData was assigned. This second pass applies the real
            // configuration and report basis to the DTO that was passed in.
            InitializeForm();

            // Pre-fill with party master data if available.
            // For AccMultAlias sales flows, apply AccMAMode alias override after master fill.
            if (_partyCode > 0 && _billingData != null)
            {
                var masterRepo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (masterRepo != null)
                {
                    // Only pre-fill party name if NOT already set
                    if (string.IsNullOrEmpty(_billingData.PartyName))
                    {
                        string partyName = masterRepo.getMasterName(_partyCode);
                        if (!string.IsNullOrEmpty(partyName))
                        {
                            updateBillingDet(partyName, _billingData, false, 0,
                                true, Controller.Constants.CompSettings.EnableDrugLicence,
                                Controller.Constants.CompSettings.EnableFSSAINo,
                                Controller.Constants.CompSettings.EnableUdyamNo);
                        }
                    }

                    // tmpFound marks details that were already saved by this screen. In that case
                    // a blank GSTIN is treated as the user's choice and is not filled from the
                    // master.
                    if (string.IsNullOrEmpty(_billingData.GSTNo) && !_billingData.tmpFound)
                    {
                        string gstin = masterRepo.getGSTINForPartyCode(_partyCode);
                        if (!string.IsNullOrEmpty(gstin))
                            _billingData.GSTNo = gstin;
                    }

                    // Populate StateCode from passed state info
                    // before form display is prepared.
                    if (_billingData.StateCode == 0 && !string.IsNullOrWhiteSpace(_billingData.tmpStateName))
                    {
                        _billingData.StateCode = masterRepo.getMasterCode(_billingData.tmpStateName.Trim(), MasterConstants.STATE_MAST);
                    }
                    else if (_billingData.StateCode == 0 && _partyStateCode > 0)
                    {
                        _billingData.StateCode = _partyStateCode;
                    }
                    else if (_billingData.StateCode == 0)
                    {
                        _billingData.StateCode = masterRepo.getStateCodeFromParty((int)_partyCode);
                    }

                    // Runs last so that alias values replace what was filled from the master
                    // above.
                    updateBillingDetWithAccMultiAliasData(masterRepo, accMultiAliasName);
                }
            }

            SetData();
        }

        /// <summary>
        /// AccMAMode alias merge:
        /// when the alias row has mode 11, replace selected
        /// billing/shipping fields from AccMultipleAlias row.
        /// </summary>
        private void updateBillingDetWithAccMultiAliasData(IMasterServiceRepository repository, string aliasName)
        {
            if (!Controller.Constants.CompSettings.MaintainAccMultipleAlias)
                return;
            if (string.IsNullOrWhiteSpace(aliasName))
                return;
            if (_billingData == null)
                return;

            var aliasData = repository.getDetailsFromMultipleAliasofAccount(_partyCode, aliasName);
            if (aliasData == null)
                return;

            // PartyName is set unconditionally from alias AccName.
            if (!string.IsNullOrWhiteSpace(aliasData.AccName))
                _billingData.PartyName = aliasData.AccName;

            int modeValue = 0;
            int.TryParse(aliasData.Mode, out modeValue);
            // A Mode that does not parse leaves modeValue at 0, so it is handled like any mode
            // other than 11.
            if (modeValue != 11)
                return;

            if (!Controller.Constants.CompSettings.DiffAddContactInAccMulAlias)
                return;

            // A null BlankAddressLines counts as false, so the alias address lines are copied.
            // Alias lines that are null become empty strings and replace the master address.
            if (!(aliasData.BlankAddressLines ?? false))
            {
                _billingData.Address1 = aliasData.Address1 ?? "";
                _billingData.Address2 = aliasData.Address2 ?? "";
                _billingData.Address3 = aliasData.Address3 ?? "";
                _billingData.Address4 = aliasData.Address4 ?? "";
            }

            // Apart from the address, alias fields replace master values only when they are
            // non-blank or non-zero, so a blank alias field keeps the master value.
            if (!string.IsNullOrWhiteSpace(aliasData.GSTNo))
                _billingData.GSTNo = aliasData.GSTNo;

            if (aliasData.StateCode != 0)
            {
                _billingData.StateCode = aliasData.StateCode;
                _billingData.tmpStateName = repository.getMasterName(aliasData.StateCode);
            }

            if (!string.IsNullOrWhiteSpace(aliasData.Mobile))
                _billingData.MobileNo = aliasData.Mobile;
            if (!string.IsNullOrWhiteSpace(aliasData.Email))
                _billingData.Email = aliasData.Email;
            if (!string.IsNullOrWhiteSpace(aliasData.ITPAN))
                _billingData.ITPAN = aliasData.ITPAN;
            if (!string.IsNullOrWhiteSpace(aliasData.AadharNo))
                _billingData.AdharNo = aliasData.AadharNo;
        }

        #endregion

        #region Helper Methods

        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Billing / Shipping Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };
        }

        private void BackCommandExecute(object parameter)
        {
        }

        /// <summary>
        /// Fill the MSME type list from the available MSME types
        /// </summary>
        private void InitializeMsmeTypes()
        {
            foreach (int msmeType in CommonFnc.getMSMETypeCol())
            {
                MsmeTypes.Add(CommonFnc.getMSMETypeInt2Str(msmeType));
            }
        }

        /// <summary>
        /// Initialize form with billing data from constructor or defaults.
        /// Configuration already set in constructor: _repBasisConfig, _vchType, _keyField etc.
        /// Called from constructor.
        /// </summary>
        private void InitializeForm()
        {
            // Keeps the report-basis and dealer-type setters from treating the values loaded here
            // as user edits.
            _isInitializing = true;

            if (_billingData == null)
            {
                // The fallback DTO uses dealer type 1, B2C basis 0 and MSME type 0. The designer
                // constructor always reaches this path.
                _billingData = new Controller.DTOs.BillingDetDTO
                {
                    TypeOfDealer = 1,
                    GSTRepBasis = 0,
                    MSMEType = 0
                };
            }

            // Apply configuration rules based on repBasisConfig
            ApplyConfigurationRules();

            // Set report basis first before initializing controls and state
            SelectedGstReportBasis = CommonFnc.gstRepBasisType2Str(_billingData.GSTRepBasis);

            // Initialize MSME type
            SelectedMsmeType = CommonFnc.getMSMETypeInt2Str(_billingData.MSMEType);

            _isInitializing = false;
        }

        /// <summary>
        /// Populate ViewModel properties from Controller.DTOs.BillingDetDTO
        /// </summary>
        private void SetData()
        {
            if (_billingData == null) return;

            // The try/finally clears the flag even if loading throws. Note that it clears it to
            // false rather than restoring whatever it was before.
            _isInitializing = true;

            try
            {
                // Load text fields from Controller.DTOs.BillingDetDTO
                CustomerName = _billingData.PartyName ?? "";
                Address = CombineAddress(_billingData.Address1, _billingData.Address2, _billingData.Address3, _billingData.Address4);
                Mobile = _billingData.MobileNo ?? "";
                Email = _billingData.Email ?? "";

                // Resolve state name from StateCode before SetControls so the
                // state field has its value when the enabled-state logic runs.
                var masterRepo = Controller.Registry.ServiceRegistry
                    .Resolve<Controller.Interfaces.IMasterServiceRepository>();
                if (masterRepo != null)
                {
                    if (_billingData.StateCode != 0)
                        SelectedState = masterRepo.getMasterName(_billingData.StateCode);
                    else
                        SelectedState = masterRepo.getMasterName(302L);
                }

                Gstin = _billingData.GSTNo ?? "";

                // Report Basis must be set BEFORE SetControls() so it can read it
                SelectedGstReportBasis = CommonFnc.gstRepBasisType2Str(_billingData.GSTRepBasis);

                Pan = _billingData.ITPAN ?? "";
                Aadhaar = _billingData.AdharNo ?? "";

                // Load MSME fields
                SelectedMsmeType = CommonFnc.getMSMETypeInt2Str(_billingData.MSMEType);
                MsmeNo = _billingData.UdyamNo ?? "";

                // Load Indian-specific fields
                DlNo1 = _billingData.DrugLicenceNo1 ?? "";
                DlNo2 = _billingData.DrugLicenceNo2 ?? "";
                FssaiNo = _billingData.FSSAINo ?? "";

                // Apply config-based field enabling/disabling
                // Must happen after all field values are set
                SetControls();

                // Update display properties
                UpdateStateCodeDisplay();
                UpdateCreditWarning();
            }
            finally
            {
                _isInitializing = false;
            }
        }

        /// <summary>
        /// Process save operation - validate and update _billingData
        /// </summary>
        private void ProcessAtSaving()
        {
            // Anything thrown while saving is shown as an error and the popup stays open. Fields
            // copied before the failure remain in _billingData.
            try
            {
                // Validate inputs
                if (!ValidateInputs())
                    return;

                // EXPLICIT GSTIN-STATE VALIDATION
                // For GST-enabled companies, validate that the actual GSTIN in text field matches the selected state
                if (Controller.Constants.CompSettings.ApplicableGSTIndia)
                {
                    // Runs after ValidateInputs, so the GSTIN passed in here is either blank or 15
                    // characters long.
                    if (!ValidateGSTINStateMismatch())
                    {
                        return; // User declined - go back to form without saving
                    }
                }

                // Copy validated data back to _billingData
                _billingData.PartyName = CustomerName?.Trim() ?? "";

                // Split address text into Address1-4
                var addrParts = Controller.Helpers.CommonFnc.splitAddress(Address ?? "", 40, 4);
                _billingData.Address1 = addrParts[0];
                _billingData.Address2 = addrParts[1];
                _billingData.Address3 = addrParts[2];
                _billingData.Address4 = addrParts[3];

                _billingData.MobileNo = Mobile?.Trim() ?? "";
                _billingData.Email = Email?.Trim() ?? "";

                // Get state code from state name
                if (!string.IsNullOrWhiteSpace(SelectedState))
                {
                    var masterRepo = Controller.Registry.ServiceRegistry
                        .Resolve<Controller.Interfaces.IMasterServiceRepository>();
                    if (masterRepo != null)
                    {
                        _billingData.StateCode = masterRepo.getMasterCode(SelectedState.Trim(), MasterConstants.STATE_MAST);
                        // Store state name alongside the code
                        _billingData.tmpStateName = SelectedState.Trim();
                    }
                }

                _billingData.GSTNo = Gstin?.Trim() ?? "";
                _billingData.GSTRepBasis = (short)CommonFnc.gstRepBasisStr2Type(SelectedGstReportBasis);

                // If user selected B2B but left GSTIN blank, downgrade dealer to unregistered (B2C intent)
                if (_billingData.GSTRepBasis == 1
                    && string.IsNullOrWhiteSpace(_billingData.GSTNo))
                {
                    _billingData.TypeOfDealer = 0;
                }

                _billingData.ITPAN = Pan?.Trim() ?? "";
                _billingData.AdharNo = Aadhaar?.Trim() ?? "";
                _billingData.MSMEType = (short)CommonFnc.getMSMETypeStr2Int(SelectedMsmeType);
                _billingData.UdyamNo = MsmeNo?.Trim() ?? "";
                _billingData.DrugLicenceNo1 = DlNo1?.Trim() ?? "";
                _billingData.DrugLicenceNo2 = DlNo2?.Trim() ?? "";
                _billingData.FSSAINo = FssaiNo?.Trim() ?? "";

                // Mark as processed
                _billingData.tmpFound = true;

                // Return to parent with success
                RequestClose?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error saving data: " + ex.Message);
            }
        }

        /// <summary>
        /// Validate form inputs - basic validations
        /// </summary>
        private bool ValidateInputs()
        {
            // Check name is filled
            if (string.IsNullOrWhiteSpace(CustomerName))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", "Please enter customer name");
                return false;
            }

            // Check GSTIN format if provided (basic length check)
            if (!string.IsNullOrWhiteSpace(Gstin) && Gstin.Trim().Length != 15)
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", "GSTIN must be 15 characters");
                return false;
            }

            // Check PAN format if provided (basic length check)
            if (!string.IsNullOrWhiteSpace(Pan) && Pan.Trim().Length != 10)
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", "PAN must be 10 characters");
                return false;
            }

            // Aadhaar, if given, must be 12 digits
            if (!ValidateAadhaarCnic(Aadhaar))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation Error", "Aadhaar must be 12 digits");
                return false;
            }

            return true;
        }

        /// <summary>
        /// EXPLICIT GSTIN-STATE MISMATCH VALIDATION
        /// Called in ProcessAtSaving() to ensure the GSTIN in text field actually matches the selected state
        /// before committing to save. Prevents user from saving with wrong state while GSTIN belongs to different state.
        /// Returns: true if validation passed or user confirmed, false if user declined (go back to form)
        /// </summary>
        private bool ValidateGSTINStateMismatch()
        {
            // A null DTO gives dealer type 0, so the check follows the unregistered path.
            int dealerType = _billingData?.TypeOfDealer ?? 0;
            int repBasis = CommonFnc.gstRepBasisStr2Type(SelectedGstReportBasis);

            // An unregistered dealer with a linked party is checked against the master account's
            // own dealer type. Which GSTIN is checked depends on the basis: for B2C (0) it is the
            // master GSTIN with the party state, for B2B it is the form GSTIN with the form state.
            if (dealerType == 0 && _partyCode > 0)
            {
                // When GSTIN source is the master party, determine validation from master party's own DealerType
                string partyNameWrongState = Controller.Registry.ServiceRegistry
                    .Resolve<Controller.Interfaces.IMasterServiceRepository>()?.getMasterName(_partyCode) ?? "";

                var accountServiceWrongState = new Controller.Services.AccountService();
                AccountDTO accountForDealerTypeWrongState = !string.IsNullOrEmpty(partyNameWrongState)
                    ? accountServiceWrongState.getAccountByName(partyNameWrongState)
                    : null;

                if (accountForDealerTypeWrongState != null)
                {
                    int masterDealerTypeWrongState = accountForDealerTypeWrongState.TypeOfDealer;
                    if (masterDealerTypeWrongState == 0)
                    {
                        // Master party is truly Unregistered → skip GSTIN validation
                        return true;
                    }
                    if (repBasis == 0)
                    {
                        // B2C: validate master party's own GSTIN
                        string masterGSTIN = accountForDealerTypeWrongState.Address?.GSTNo ?? "";
                        if (!ValidateGSTINAgainstState(masterGSTIN, _partyStateCode, masterDealerTypeWrongState))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // B2B: validate text field GSTIN against selected state
                        string formGSTIN = (Gstin ?? "").Trim();
                        long formStateCode = GetFormStateCode();
                        if (!ValidateGSTINAgainstState(formGSTIN, formStateCode, masterDealerTypeWrongState))
                        {
                            return false;
                        }
                    }
                }
                // Else: partyName empty OR account not found → skip validation
            }
            else
            {
                // An unregistered dealer with no linked party is never checked.
                if (dealerType == 0)
                {
                    // Unregistered without a master party - skip validation
                    return true;
                }
                else
                {
                    // Dealer type IS NOT Unregistered → validate GSTIN
                    if (repBasis == 0)
                    {
                        // B2C: master party's own GSTIN
                        if (_partyCode > 0)
                        {
                            var masterRepoWrong = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                            if (masterRepoWrong != null)
                            {
                                string masterGSTIN = masterRepoWrong.getGSTINForPartyCode(_partyCode);
                                if (!ValidateGSTINAgainstState(masterGSTIN, _partyStateCode, dealerType))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // B2B: text field GSTIN
                        string sourceGSTIN = (Gstin ?? "").Trim();
                        long sourceStateCode = GetFormStateCode();
                        if (!ValidateGSTINAgainstState(sourceGSTIN, sourceStateCode, dealerType))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Get the state code from selected state name in the form
        /// </summary>
        private long GetFormStateCode()
        {
            if (!string.IsNullOrWhiteSpace(SelectedState))
            {
                // Returns the result of masterName2CodeIfExist for the trimmed name.
                // ValidateGSTINAgainstState skips the check for any code of 0 or less.
                return Controller.Helpers.MasterHelper.masterName2CodeIfExist(SelectedState.Trim(), MasterConstants.STATE_MAST);
            }
            return 0;
        }

        /// <summary>
        /// Validate a specific GSTIN against a state code using GSTINValidation()
        /// </summary>
        private bool ValidateGSTINAgainstState(string gstin, long stateCode, int dealerType)
        {
            // A blank GSTIN or a state code of 0 or less passes without a check.
            if (string.IsNullOrWhiteSpace(gstin) || stateCode <= 0)
                return true; // No GSTIN or no state = nothing to validate

            if (!Controller.Helpers.MasterHelper.GSTINValidation(gstin, stateCode, out string msg, false, dealerType))
            {
                // If validation fails but gives no message, the method still returns true, so the
                // save goes ahead without a prompt.
                if (!string.IsNullOrEmpty(msg))
                {
                    // User can override - ask for confirmation
                    bool confirm = Presentation.Services.PopupService.Instance.AskYesNo(msg, "Warning !");
                    if (!confirm)
                        return false; // User declined - go back to form
                }
            }

            return true;
        }

        /// <summary>
        /// Set control properties (enable/disable) based on configuration.
        /// Populates view properties: Is*Enabled for each field.
        /// </summary>
        private void SetControls()
        {
            // Set field enable/disable states based on view properties
            IsCustomerNameEnabled = true; // ALWAYS enabled - allow name modification
            IsAddressEnabled = true; // Address always editable
            IsMobileEnabled = true; // ALWAYS enabled - allow mobile modification  
            IsEmailEnabled = true; // ALWAYS enabled - allow email modification
            IsStateEnabled = true; // State enabled - user can select state for billing
            IsGstinEnabled = true; // GSTIN always editable

            IsPanEnabled = true; // PAN always editable
            IsAadhaarEnabled = true; // Aadhaar always editable

            IsMsmeTypeEnabled = true; // MSME type editable
            IsMsmeNoEnabled = true; // MSME No editable
            IsDlNo1Enabled = true; // DL No 1 always editable (UI controls visibility)
            IsDlNo2Enabled = true; // DL No 2 always editable (UI controls visibility)
            IsFssaiEnabled = true; // FSSAI always editable (UI controls visibility)
            // IsGstReportBasisEnabled is managed by ApplyConfigurationRules() - NEVER overwrite it here
        }

        /// <summary>
        /// Handle party account picking via the account selection view shown as a popup
        /// </summary>
        private void PickBillingDetails()
        {
            try
            {
                // Load SelectOF view in popup mode
                var popupView = new Presentation.Views.FrmSelectOF();
                var viewModel = popupView.DataContext as FrmSelectOFViewModel;
                if (viewModel == null)
                {
                    Presentation.Services.PopupService.Instance.ShowWarning("Error", "Unable to initialize account picker.");
                    return;
                }

                // Configure for Account Master selection
                viewModel.MasterType = MasterConstants.ACC_MAST;  // Account master
                viewModel.RecType = 104;   // Select2 mode
                viewModel.SearchHint = "Select Party Account";
                viewModel.MaxElmt = 10;
                viewModel.ShowListAtStartup = true;
                viewModel.IsPopupMode = true; // Signal popup mode

                viewModel.RequestClose += (sender, e) =>
                {
                    // SelectedValue is read before ClosePopup clears CurrentPopupPage, so the
                    // selection is captured first.
                    string selectedAccount = viewModel.SelectedValue;
                    ClosePopup();

                    // If the picker closes with nothing selected, the form is left unchanged.
                    if (!string.IsNullOrWhiteSpace(selectedAccount))
                    {
                        // Get compute settings
                        bool enableDrugLicence = Controller.Constants.CompSettings.EnableDrugLicence;
                        bool enableFSSAINo = Controller.Constants.CompSettings.EnableFSSAINo;
                        bool enableUdyamNo = Controller.Constants.CompSettings.EnableUdyamNo;
                        bool applicableGSTIndia = Controller.Constants.CompSettings.ApplicableGSTIndia;

                        // Clearing tmpFound lets updateBillingDet overwrite every field with the
                        // new party's data. Clearing the state forces it to be resolved again from
                        // the new party.
                        _billingData.tmpFound  = false;  // We are picking a NEW party name, not updating separate fields of existing one
                        _billingData.StateCode = 0;      // Clear state so updateBillingDet overwrites with new party's state
                        _billingData.tmpStateName = "";  // Clear state name so updateBillingDet re-populates it from new party's master

                        // Update _billingData with party details
                        updateBillingDet(
                            selectedAccount,
                            _billingData,
                            true,  // salesTaxReports = true (pick always syncs GST/ST/CST)
                            1,     // salesTaxType
                            applicableGSTIndia,
                            enableDrugLicence,
                            enableFSSAINo,
                            enableUdyamNo
                        );

                        // Reload data to form
                        SetData();
                    }
                };

                // OPEN AS POPUP OVERLAY — no window close/reopen
                OpenPopup(popupView);
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error picking party: " + ex.Message);
            }
        }

        /// <summary>
        /// Handle validate button click - ask the host to show the GSTIN status for the entered GSTIN
        /// </summary>
        private void OnValidateClicked()
        {
            string demoBls = "";

            // An expired licence stops validation here, before any data is sent to the host.
            if (Controller.Helpers.CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref demoBls))
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Can't Proceed !", demoBls);
                return;
            }

            if (!string.IsNullOrWhiteSpace(Gstin))
            {
                // Check if GSTIN validation is allowed in demo mode
                var gstinValiad = new Controller.Services.GSTINValidationService();
                if (!gstinValiad.ChkToValidateGSTIN_HSNInDemoMode())
                    return;

                // Prepare Microsoft.VisualBasic.Collection to pass to the GSTIN status view
                Microsoft.VisualBasic.Collection oCol = new Microsoft.VisualBasic.Collection();
                oCol.Add(CustomerName ?? "");          // [0] PartyName
                oCol.Add((Gstin ?? "").Trim());       // [1] GSTIN to validate
                oCol.Add("");                         // [2] Address
                oCol.Add("");                         // [3] Address2
                oCol.Add("");                         // [4] Address3
                oCol.Add("");                         // [5] Address4
                oCol.Add("");                         // [6] State
                oCol.Add("");                         // [7] Country
                oCol.Add("");                         // [8] PIN
                oCol.Add(Mobile ?? "");               // [9] Mobile
                oCol.Add("");                         // [10] STRegNo
                oCol.Add(Email ?? "");                // [11] Email
                oCol.Add("");                         // [12] ITPAN

                // Determine dealer type
                int dealerType = _billingData?.TypeOfDealer ?? 0;

                // Ask the host to fetch GSTIN data
                RequestShowGSTINStatus?.Invoke((Gstin ?? "").Trim(), 0, dealerType, oCol);
            }
        }

        public void ProcessGSTINValidationResult(Microsoft.VisualBasic.Collection oCol, bool updatePinStateDT)
        {
            try
            {
                if (oCol != null && oCol.Count > 0)
                {
                    // Collection indexing is 1-based, so this reads the first item. A first item
                    // of another type throws InvalidCastException, which the catch below reports.
                    var dataCol = (Controller.DTOs.udtGeneral)oCol[1];

                    if (dataCol != null)
                    {
                        // Name
                        if (string.IsNullOrWhiteSpace(CustomerName))
                        {
                            CustomerName = dataCol.S1; // businessName
                        }

                        // Address - only if not updating pin/state DT
                        if (!updatePinStateDT && !string.IsNullOrWhiteSpace(dataCol.S2))
                        {
                            string fullAddress = dataCol.S2;
                            if (!string.IsNullOrWhiteSpace(dataCol.S3)) fullAddress += "\n" + dataCol.S3;
                            if (!string.IsNullOrWhiteSpace(dataCol.S4)) fullAddress += "\n" + dataCol.S4;
                            if (!string.IsNullOrWhiteSpace(dataCol.S5)) fullAddress += "\n" + dataCol.S5;
                            Address = fullAddress;
                        }

                        // State
                        if (!string.IsNullOrWhiteSpace(dataCol.S6))
                        {
                            SelectedState = dataCol.S6;
                            UpdateStateCodeDisplay();
                        }

                        // Dealer Type
                        int dealerType = dataCol.I2;
                        // While not initializing, the setter also writes the dealer type to the
                        // DTO, so the assignment below repeats that.
                        TypeOfDealerStr = CommonFnc.getDealerStr(dealerType);

                        if (_billingData != null)
                        {
                            _billingData.TypeOfDealer = (short)dealerType;
                        }

                        // Extract PAN from GSTIN
                        if (!string.IsNullOrWhiteSpace(Gstin) && dealerType != 3 &&
                            dealerType != 5 && string.IsNullOrWhiteSpace(Pan) && Gstin.Length >= 12)
                        {
                            Pan = Gstin.Substring(2, 10);
                        }
                    }
                }

                UpdateGSTLabelInfo();

                // If B2B report basis, validate GSTIN is not Cancelled/Suspended
                if (CommonFnc.gstRepBasisStr2Type(SelectedGstReportBasis) == 1)
                {
                    var gstService = new Controller.Services.GSTINValidationService();
                    string activityStatus;
                    bool isActive = gstService.Check4ActiveGSTIN((Gstin ?? "").Trim(), false, VchDate, out activityStatus);
                    // Whatever the user answers, this only warns; the answer is ignored and saving
                    // still goes ahead.
                    if (!isActive)
                    {
                        // Show warning to user
                        Presentation.Services.PopupService.Instance.AskYesNo(
                            $"GSTIN of party has been {activityStatus}. Do you want to continue?", "GSTIN Status Warning");
                        // The user may save billing details regardless of the answer
                    }
                }
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error processing GSTIN validation: " + ex.Message);
            }
        }

        /// <summary>
        /// Update GST information label with validation status and type.
        /// Displays: Status (Active/Cancelled), Type (Regular/Composition), Last validated date.
        /// </summary>
        public void UpdateGSTLabelInfo()
        {
            try
            {
                string demoBls = "";
                // In demo mode, or when the licence has expired, the status label is always
                // cleared.
                if (Controller.Helpers.CommonFnc.DemoOrBLSExpired(ref demoBls))
                {
                    GstInfoText = "";
                    return;
                }

                if (!string.IsNullOrWhiteSpace(Gstin))
                {
                    var gstService = new Controller.Services.GSTINValidationService();
                    string gstState = "";
                    int dateAvailable = 0;
                    string gstType = "";

                    string validatedDate = Controller.Helpers.CommonFnc.formatDate(
                        gstService.GetGSTInValidatedDate(Gstin.Trim(), ref gstState, ref dateAvailable, ref gstType), true);

                    // dateAvailable equal to 1 means a validation date was found, and only then
                    // are the type and date shown. Otherwise the status is shown only if the
                    // formatted date is non-blank.
                    if (dateAvailable == 1)
                    {
                        GstInfoText = $"(Status : {gstState}; Type : {gstType}; Validated on : {validatedDate} )";
                    }
                    else if (!string.IsNullOrWhiteSpace(validatedDate))
                    {
                        GstInfoText = $"(Status : {gstState} )";
                    }
                    else
                    {
                        GstInfoText = "";
                    }
                }
                else
                {
                    GstInfoText = "";
                }
            }
            catch
            {
                GstInfoText = "";
            }
        }

        /// <summary>
        /// Combine 4 address parts into single string
        /// </summary>
        private string CombineAddress(string addr1, string addr2, string addr3, string addr4)
        {
            // Blank lines are dropped, so empty Address2 and Address3 values leave no blank rows.
            // After splitAddress on save, the remaining lines move up into the earlier slots.
            var parts = new[] { addr1, addr2, addr3, addr4 }
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Select(s => s.Trim());
            return string.Join("\n", parts);
        }

        /// <summary>
        /// Get the updated Controller.DTOs.BillingDetDTO for return to the caller
        /// </summary>
        public Controller.DTOs.BillingDetDTO GetBillingData()
        {
            return _billingData;
        }

        /// <summary>
        /// Update MSME No field visibility based on MSME Type selection
        /// If MSME Type is null/empty/None, hide the MSME No field
        /// </summary>
        private void UpdateMsmeNoVisibility()
        {
            // Notify UI that visibility may have changed
            OnPropertyChanged(nameof(IsMsmeNoVisible));
        }

        /// <summary>
        /// Update state code display based on selected state.
        /// Shows state code in parentheses like "(06)",
        /// or nothing when no code is found.
        /// </summary>
        private void UpdateStateCodeDisplay()
        {
            if (string.IsNullOrWhiteSpace(SelectedState))
            {
                StateCodeDisplay = "";
                return;
            }

            try
            {
                // Get state code from state name
                string tinNo = Controller.Helpers.CommonFnc.stateName2TinDigit(SelectedState);

                // If it's an Indian state with valid code, show it
                if (!string.IsNullOrWhiteSpace(tinNo))
                {
                    StateCodeDisplay = $"({tinNo})";
                }
                else
                {
                    // Non-Indian state or not found
                    StateCodeDisplay = "";
                }
            }
            catch
            {
                StateCodeDisplay = "";
            }
        }

        /// <summary>
        /// Update credit warning display based on current state.
        /// Shows a note for B2C (Unregistered) or B2B (Registered).
        /// </summary>
        private void UpdateCreditWarning()
        {
            try
            {
                if (_billingData == null)
                {
                    IsCreditWarningVisible = false;
                    return;
                }

                int repBasis = _billingData.GSTRepBasis;
                int dealerType = _billingData.TypeOfDealer;

                // Check if B2C transaction (Unregistered)
                bool isB2C = (repBasis == 0 && dealerType == 0);
                // Check if B2B transaction (Registered)
                bool isB2B = (repBasis == 1 && dealerType == 1);

                if (isB2C)
                {
                    IsCreditWarningVisible = true;
                    CreditWarningText = "Note: This is a B2C transaction (Unregistered Dealer)";
                }
                else if (isB2B)
                {
                    IsCreditWarningVisible = true;
                    CreditWarningText = "Note: This is a B2B transaction (Registered Dealer)";
                }
                else
                {
                    IsCreditWarningVisible = false;
                    CreditWarningText = "";
                }
            }
            catch
            {
                IsCreditWarningVisible = false;
                CreditWarningText = "";
            }
        }

        /// <summary>
        /// Handle report basis change:
        /// When switching from B2B to B2C, show confirmation dialog since it disables editing.
        /// </summary>
        /// <returns>true if change should proceed, false if user cancelled</returns>
        private bool HandleRepBasisChange(string newRepBasisStr)
        {
            try
            {
                int newRepBasis = CommonFnc.gstRepBasisStr2Type(newRepBasisStr);

                // Check if switching from B2B to B2C
                if (_oldRepBasis != newRepBasis && _oldRepBasis == 1 && newRepBasis == 0)
                {
                    // Only show confirmation if there's data that would be lost
                    bool hasData = !string.IsNullOrWhiteSpace(CustomerName) || 
                                   !string.IsNullOrWhiteSpace(Address) || 
                                   !string.IsNullOrWhiteSpace(Mobile) ||
                                   !string.IsNullOrWhiteSpace(Email) ||
                                   !string.IsNullOrWhiteSpace(Gstin);

                    if (hasData)
                    {
                        // Remember old basis so it can be restored if user cancels
                        int oldRepBasisForRevert = _oldRepBasis;

                        // Show confirmation using centralized PopupService with callback handlers
                        Presentation.Services.PopupService.Instance.ShowMessage(
                            Presentation.ViewModels.MessageBoxType.Information,
                            "Confirm Change",
                            "Changing to 'As Per Party Master' will disable editing of billing details.\n" +
                            "The current data will be retained but you'll need to pick a party.\n\n" +
                            "Do you want to continue?",
                            "Yes",
                            "No",
                            () =>
                            {
                                // Proceed - the caller applies the change
                            },
                            () =>
                            {
                                // Revert to old basis in dropdown
                                _selectedGstReportBasis = CommonFnc.gstRepBasisType2Str(oldRepBasisForRevert);
                                OnPropertyChanged(nameof(SelectedGstReportBasis));
                            }
                        );

                        // Dialog result handling is asynchronous - the dialog reverts if No is clicked
                        return true;
                    }
                }

                // All other changes proceed without additional confirmation
                return true;
            }
            catch
            {
                // If anything fails while deciding, the change goes ahead rather than being
                // blocked.
                return true; // On error, allow change to proceed
            }
        }

        /// <summary>
        /// Handle keyField field entry trigger (name, mobile or email lookup)
        /// </summary>
        public void onKeyFieldEntryDone()
        {
            try
            {
                // Only key fields 0 (name), 1 (mobile) and 2 (email) trigger a lookup.
                if (_keyField != 0 && _keyField != 1 && _keyField != 2) return;

                string fieldValue;
                if (_keyField == 0)
                {
                    // Name
                    fieldValue = (CustomerName ?? "").Trim();
                    // The name "Cash" in any letter case is treated as a walk-in customer and
                    // never looked up.
                    if (string.Equals(fieldValue, "Cash", StringComparison.OrdinalIgnoreCase)) return;
                }
                else if (_keyField == 1)
                {
                    fieldValue = (Mobile ?? "").Trim();
                }
                else
                {
                    // Email ID
                    fieldValue = (Email ?? "").Trim().ToLowerInvariant();
                    Email = fieldValue;  // Write normalized lowercase back to field
                }

                if (string.IsNullOrEmpty(fieldValue)) return;
                // Skips the lookup when the value matches the last one looked up, ignoring case,
                // so repeated focus changes do not refill the form.
                if (string.Equals(_keyFieldText, fieldValue,
                    StringComparison.OrdinalIgnoreCase)) return;

                var repo = Controller.Registry.ServiceRegistry
                    .Resolve<Controller.Interfaces.IInvoiceRepository>();
                if (repo == null) return;

                var src = repo.getDataAccToBillingKeyField(_keyField, fieldValue,
                    _partyCode, 0, 0); // vchCode and vchNo not available in BillingShippingViewModel

                if (src == null || !src.tmpFound)
                {
                    // A value with no match is remembered too, so the same miss is not queried
                    // again.
                    _keyFieldText = fieldValue;
                    return;
                }

                updateDataAccToKeyField(src);

                _keyFieldText = fieldValue;  // save key and block re-fire
            }
            catch { }
        }

        /// <summary>
        /// Fill the form from billing details found by key field
        /// </summary>
        private void updateDataAccToKeyField(Controller.DTOs.BillingDetDTO src)
        {
            bool wasInitializing = _isInitializing;
            // Setting the flag stops TypeOfDealerStr from writing to _billingData while the form
            // is filled. The previous value is restored afterwards, so this is safe to call during
            // initialization.
            _isInitializing = true;
            try
            {
                CustomerName = src.PartyName ?? "";
                Address = CombineAddress(
                    src.Address1, src.Address2, src.Address3, src.Address4);
                Mobile = src.MobileNo ?? "";
                Email = (src.Email ?? "").ToLowerInvariant();

                // GST/VAT: when GSTNo is blank, fall back to STNo
                Gstin = src.GSTNo ?? "";
                // For parties without GST, the sales-tax number goes into the GSTIN field.
                if (!string.IsNullOrEmpty(src.STNo) && string.IsNullOrEmpty(Gstin))
                    Gstin = src.STNo;

                Pan = (src.ITPAN ?? "").ToUpperInvariant();
                Aadhaar = src.AdharNo ?? "";

                // State
                if (Controller.Constants.CompSettings.ApplicableGSTIndia && src.StateCode > 0)
                {
                    var masterRepo = Controller.Registry.ServiceRegistry
                        .Resolve<Controller.Interfaces.IMasterServiceRepository>();
                    if (masterRepo != null)
                        SelectedState = masterRepo.getMasterName(src.StateCode);
                }

                // Compute settings
                if (Controller.Constants.CompSettings.EnableDrugLicence)
                {
                    DlNo1 = src.DrugLicenceNo1 ?? "";
                    DlNo2 = src.DrugLicenceNo2 ?? "";
                }
                if (Controller.Constants.CompSettings.EnableFSSAINo)
                {
                    FssaiNo = src.FSSAINo ?? "";
                }
                // An MSME type of 0 or a dealer type of 0 in the source leaves the current
                // selections unchanged.
                if (src.MSMEType > 0)
                {
                    SelectedMsmeType = CommonFnc.getMSMETypeInt2Str(src.MSMEType);
                    MsmeNo = src.UdyamNo ?? "";
                }

                // Dealer type
                if (src.TypeOfDealer > 0)
                {
                    TypeOfDealerStr = CommonFnc.getDealerStr(src.TypeOfDealer);
                }

                UpdateStateCodeDisplay();
            }
            finally
            {
                _isInitializing = wasInitializing;
            }
        }

        private void AutoPopulateKeyField()
        {
            // Returns at once when _keyField is 0, so case 0 below can never run.
            if (_keyField == 0 || _billingData == null) return;

            try
            {
                if (_billingData.GSTRepBasis == 0)
                {
                    // Mode: B2C (unregistered/non-GST party)

                    // Enable only the selected field
                    switch (_keyField)
                    {
                        case 0:
                            IsCustomerNameEnabled = true;
                            break;
                        case 1:
                            IsMobileEnabled = true;
                            break;
                        case 2:
                            IsEmailEnabled = true;
                            break;
                    }
                }
            }
            catch
            {
                // Silently continue if auto-population fails
            }
        }

        /// <summary>
        /// Validate Aadhaar (12 digits). Empty is allowed (optional field).
        /// </summary>
        private bool ValidateAadhaarCnic(string aadhaarNo)
        {
            if (string.IsNullOrWhiteSpace(aadhaarNo))
                return true; // Empty is allowed

            // Spaces and hyphens are removed first, so "1234 5678 9012" counts as 12 digits.
            string cleaned = aadhaarNo.Trim().Replace(" ", "").Replace("-", "");

            // Check if it's 12 digits (Indian Aadhaar)
            if (cleaned.Length == 12 && cleaned.All(char.IsDigit))
                return true;

            return false;
        }

        /// <summary>
        /// Get party state code from master database using party code
        /// </summary>
        private int GetPartyStateCode(long partyCode)
        {
            try
            {
                if (partyCode <= 0)
                    return 0;

                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>();
                return repo?.getStateCodeFromParty((int)partyCode) ?? 0;
            }
            catch
            {
                // Silently handle DB errors - return 0 if party not found
                return 0;
            }
        }

        // ========== CONFIGURATION-BASED FIELD ENABLING ==========
        private void ApplyConfigurationRules()
        {
            try
            {
                // Configuration 1 forces B2C and 2 forces B2B, and both lock the picker. Any other
                // value unlocks it.
                if (_repBasisConfig == 1)
                {
                    // B2C only: force B2C
                    _billingData.GSTRepBasis = 0;
                    // This is called while _isInitializing is true, so the setter only updates the
                    // text and the DTO is written directly above it.
                    SelectedGstReportBasis = CommonFnc.gstRepBasisType2Str(0);
                    IsGstReportBasisEnabled = false;
                }
                else if (_repBasisConfig == 2)
                {
                    // B2B only: force B2B
                    _billingData.GSTRepBasis = 1;
                    SelectedGstReportBasis = CommonFnc.gstRepBasisType2Str(1);
                    IsGstReportBasisEnabled = false;
                }
                else
                {
                    // Default: If repBasisConfig == 0, ALWAYS ENABLE ReportBasis
                    IsGstReportBasisEnabled = true;
                }

                // Sets the baseline that HandleRepBasisChange compares against, so it must come
                // after any forced basis.
                _oldRepBasis = _billingData.GSTRepBasis;

                // Apply form-level field enabling/disabling
                SetControls();

                // Update credit warning based on current state
                UpdateCreditWarning();
            }
            catch
            {
                // Silently continue - don't crash form for configuration errors
            }
        }

        /// <summary>
        /// Populate billing details (Controller.DTOs.BillingDetDTO) from Account Master
        /// </summary>
        /// <param name="partyName">Party name to find in account master</param>
        /// <param name="billingDet">Billing details DTO to populate (modified in place)</param>
        /// <param name="salesTaxReports">Whether sales tax reports are needed</param>
        /// <param name="salesTaxType">Sales tax type for report columns</param>
        /// <param name="applicableGSTIndia">Whether GST in India is applicable</param>
        /// <param name="enableDrugLicence">Whether to populate drug license fields</param>
        /// <param name="enableFSSAINo">Whether to populate FSSAI number field</param>
        /// <param name="enableUdyamNo">Whether to populate MSME/Udyam fields</param>
        private void updateBillingDet(
            string partyName,
            Controller.DTOs.BillingDetDTO billingDet,
            bool salesTaxReports = false,
            int salesTaxType = 0,
            bool applicableGSTIndia = true,
            bool enableDrugLicence = false,
            bool enableFSSAINo = false,
            bool enableUdyamNo = false)
        {
            if (billingDet == null || string.IsNullOrWhiteSpace(partyName))
                return;

            try
            {
                // Named here because the lookup below may return null; a new party's name is kept
                // even if the account is not found.
                if (!billingDet.tmpFound)
                {
                    // Force update PartyName if party changed (fix for stale autofill names)
                    billingDet.PartyName = partyName;
                }

                // Fetch account from master
                var accountService = new Controller.Services.AccountService();
                var account = accountService.getAccountByName(partyName);

                // If the account is not found, nothing beyond the name changes.
                if (account == null) return;

                // Only update if not already set from DB (tmpFound flag)
                if (!billingDet.tmpFound)
                {
                    // PartyName update
                    if (!string.IsNullOrWhiteSpace(account.PrintName))
                    {
                        billingDet.PartyName = account.PrintName;
                    }

                    // Address and contact details
                    if (account.Address != null)
                    {
                        billingDet.Address1 = account.Address.Address1 ?? "";
                        billingDet.Address2 = account.Address.Address2 ?? "";
                        billingDet.Address3 = account.Address.Address3 ?? "";
                        billingDet.Address4 = account.Address.Address4 ?? "";
                        billingDet.MobileNo = account.Address.Mobile ?? "";
                        billingDet.Email = account.Address.Email ?? "";
                        billingDet.ITPAN = account.Address.ITPAN ?? "";

                        // Populate Drug License fields
                        if (enableDrugLicence)
                        {
                            billingDet.DrugLicenceNo1 = account.Address.DLNo ?? "";
                            billingDet.DrugLicenceNo2 = account.Address.DLNo2 ?? "";
                        }

                        // Populate FSSAI field
                        if (enableFSSAINo)
                            billingDet.FSSAINo = account.Address.C6 ?? "";

                        // Populate Udyam No
                        if (enableUdyamNo)
                            billingDet.UdyamNo = account.Address.C7 ?? "";

                        billingDet.AdharNo = account.Address.C3 ?? "";
                    }

                    // Populate MSMEType from account master
                    if (enableUdyamNo && account.MSMEType > 0)
                        billingDet.MSMEType = (short)account.MSMEType;

                    // Populate StateCode for Indian GST
                    if (applicableGSTIndia)
                    {
                        // Use Address.StateCode if available, fallback to state name lookup
                        long stateCode = account.Address?.StateCode ?? 0;
                        
                        if (stateCode == 0)
                        {
                            // Fallback: lookup state code from state name
                            if (!string.IsNullOrWhiteSpace(account.Address?.StateName))
                            {
                                // Used only when the address has no state code. A name that is not
                                // found keeps stateCode at 0, so the DTO's state is left alone.
                                stateCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(
                                    account.Address.StateName, 
                                    MasterConstants.STATE_MAST);
                            }
                        }

                        if (stateCode > 0)
                        {
                            billingDet.StateCode = stateCode;
                            billingDet.tmpStateName = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IMasterServiceRepository>()
                                                        ?.getMasterName((long)(int)stateCode) ?? "";
                        }
                    }

                    // Update dealer type
                    if (account.TypeOfDealer > 0)
                    {
                        billingDet.TypeOfDealer = (short)account.TypeOfDealer;
                    }
                }

                // Populate ST/GST/CST no for sales tax reports
                if (salesTaxReports && !billingDet.tmpFound && account.Address != null)
                {
                    if (applicableGSTIndia)
                    {
                        // For GST India: GSTNo is the primary GST field
                        billingDet.GSTNo = account.Address.GSTNo ?? "";
                    }
                    else
                    {
                        // For other countries: use sales tax type to determine field
                        if (salesTaxType == 1)
                        {
                            // GST field (for countries with GST)
                            billingDet.STNo = account.Address.GSTNo ?? "";
                        }
                        else
                        {
                            // TIN field (Tax Identification Number)
                            billingDet.STNo = account.Address.TINNo ?? "";
                        }
                    }

                    // Always populate CST field (Central Sales Tax - India specific)
                    billingDet.CSTNo = account.Address.LST ?? "";
                }
            }
            catch (Exception)
            {
                // Silently handle errors - don't crash the form
            }
        }

        /// <summary>
        /// Check if all Controller.DTOs.BillingDetDTO fields are blank/zero
        /// </summary>
        private bool ifBlankBillingDet(Controller.DTOs.BillingDetDTO billingDet)
        {
            if (billingDet == null) return true;

            // Only name, address, contacts and tax IDs count. Licence, MSME and state fields are
            // ignored.
            return string.IsNullOrWhiteSpace(billingDet.PartyName) &&
                   string.IsNullOrWhiteSpace(billingDet.Address1) &&
                   string.IsNullOrWhiteSpace(billingDet.Address2) &&
                   string.IsNullOrWhiteSpace(billingDet.Address3) &&
                   string.IsNullOrWhiteSpace(billingDet.Address4) &&
                   string.IsNullOrWhiteSpace(billingDet.MobileNo) &&
                   string.IsNullOrWhiteSpace(billingDet.Email) &&
                   string.IsNullOrWhiteSpace(billingDet.GSTNo) &&
                   string.IsNullOrWhiteSpace(billingDet.ITPAN) &&
                   string.IsNullOrWhiteSpace(billingDet.AdharNo);
        }

        #endregion
        #region ModernMenuTop
        private bool isPopupOpen;
        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set => Set(ref isPopupOpen, value);
        }

        private object currentPopupPage;
        public object CurrentPopupPage
        {
            get => currentPopupPage;
            set => Set(ref currentPopupPage, value);
        }

        public void ClosePopup()
        {
            // The flag is cleared before the content is removed.
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public void OpenPopup(object page)
        {
            // The page is set before IsPopupOpen, so a view reacting to the flag already finds
            // content to show.
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }
        #endregion ModernMenuTop

    }
}
