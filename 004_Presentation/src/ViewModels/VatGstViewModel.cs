/*
 * Backs a full-screen form that edits VAT/GST tax settings either for the company, held in the
 * static Controller.Constants.CompSettings, or for one branch, held in a BranchDTO. The
 * constructor builds the dropdown lists and loads company values through LoadData. When the
 * current user has a branch code whose branch row is found, it then switches to branch mode
 * through SetBranchData and LoadDataForBranch. Property setters raise change notifications for
 * their own name and for the derived visibility flags that read them. Saving runs validation
 * checks and then either copies values into the BranchDTO or writes CompSettings and persists them
 * through CompanyService in a deferred dispatcher call, while the configure commands open child
 * pages in an overlay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Helpers;
using Controller.DTOs;
using Controller.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Acts as both the WPF binding source and the key-handler target of the host form; the
    /// IKeyHandler members below tell the host which record actions this form supports.
    /// </summary>
    public class VatGstViewModel: INotifyPropertyChanged, IKeyHandler
    {
        /// <summary>
        /// Backing field for IsSaving, set for the duration of the deferred company save in OnSave.
        /// </summary>
        private bool _isSaving = false;
        /// <summary>
        /// Set only while LoadData or LoadDataForBranch copies stored values into the properties;
        /// the AdvanceReceipts setter reads it so that loading a stored false value is not blocked
        /// by its guard.
        /// </summary>
        private bool _isLoading = false;
        /// <summary>
        /// Null in company mode. Every member that reads it either checks _mainBranch first or is
        /// reached only after SetBranchData has assigned it.
        /// </summary>
        private BranchDTO _branchDet;
        /// <summary>
        /// SetBranchData resets this to false, so the constructor sets it to true only after
        /// calling SetBranchData.
        /// </summary>
        private bool _branchUserMode = false; // true when invoked from User Configuration (F7)
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; OnPropertyChanged(nameof(IsSaving)); }
        }

        /// <summary>
        /// Raised by OnSave before the deferred company save with a 10-second duration;
        /// CompleteProgressRequested is raised in the finally block of that save, so it fires even
        /// when the save throws.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;

        /// <summary>
        /// Fixed answers to the host: a full-screen form with no add/edit retrieval, and copy,
        /// previous, next and print turned off.
        /// </summary>
        public string FormTag => "FULLFORM";
        public int FormState => 0; // 0:Full Screen Form, 1:Half Screen Form, 2: Pop-up Window
        public int InputMode => 2; // 0: Add, 1 : Edit, 2: Form without Add/Edit Data retrieval options
        public bool KeyPressed { get; set; } = false;
        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        /// <summary>
        /// Lets the host know a child page is showing in the overlay.
        /// </summary>
        public bool IsPopupOpen => IsPopupOverlayOpen;

        /// <summary>
        /// Keyboard save goes through the same command as the Save button, so both take the same
        /// validation path.
        /// </summary>
        public void saveRec()
        {
            if (SaveCommand != null && SaveCommand.CanExecute(null))
                SaveCommand.Execute(null);
        }
        /// <summary>
        /// These record actions do nothing on this form; the Allow* flags above keep copy,
        /// previous, next and print from being offered.
        /// </summary>
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        public void quitRec() { }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Explicit-name notifier used by members that raise changes for properties other than the
        /// one being set.
        /// </summary>
        private void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

      
        /// <summary>
        /// With no argument, CallerMemberName fills in the calling property's name, so a bare
        /// Raise() inside a setter notifies that property.
        /// </summary>
        private void Raise([CallerMemberName] string? name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Raised by the back button, after a branch save, after leaving branch-configuration mode,
        /// and from the success popup callback of a company save.
        /// </summary>
        public event EventHandler? RequestClose;

       // 1 = Company configuration (Master > Company), 0 = Branch configuration (User > Configuration)
        private bool _mainBranch = true;
        /// <summary>
        /// _mainBranch starts true and is set to false only by SetBranchData; nothing in this class
        /// sets it back, so a view model stays in branch mode once it has been given a branch.
        /// </summary>
        public bool IsCompanyMode      => _mainBranch;
        public bool IsBranchMode       => !_mainBranch;
        public bool IsBranchUserMode   => _branchUserMode;
        public string BranchName       => _branchDet?.BranchName ?? "";
        /// <summary>
        /// The branch name is shown only when a caller configures a branch; it is hidden when the
        /// branch was detected from the current user.
        /// </summary>
        public bool IsBranchNameVisible => IsBranchMode && !_branchUserMode;

        /// <summary>Fired when User Configuration mode saves so the caller can open the next branch page.</summary>
        public event Action<BranchDTO>? BranchConfigDone;



        // ========== PROPERTIES - VAT/GST ==========
        private bool _enableReporting = true;
        /// <summary>
        /// Controls whether the Enable Reporting toggle can be edited; checkVchTranExist turns it
        /// off when vouchers of the checked types exist, and branch loading always turns it off.
        /// </summary>
        private bool _canChangeEnableReporting = true;
        /// <summary>
        /// Cleared by checkVchTranExist when an advance receipt voucher exists; the AdvanceReceipts
        /// setter then refuses to switch that option off.
        /// </summary>
        private bool _canChangeAdvanceReceipts = true;
        private string _selectedVatGst = "";
        private string _dealerType = "";
        private string _tanGstin = "";
        private string _gstin = "";
        private string _fillingFrequency = "";
        private string _gstPortalUserName = "";
        private string _gstPortalPassword = "";
        private string _defaultTaxCategory = "";
        private string _defaultHsn = "";
        private string _defaultHsnDigit = "";
        private string _cessCaption = "";
        private string _additionalCessCaption = "";
        private string _signatoryName = "";
        private string _signatoryDesignation = "";
        private string _signatoryEmail = "";
        private string _signatoryRelation = "";
        private string _signatoryMobile = "";
        private string _signatoryPan = "";
        /// <summary>
        /// The selected DropdownItem objects are the source of truth for the three dropdowns; the
        /// matching *Text properties are derived from them.
        /// </summary>
        private DropdownItem? _selectedVatGstItem;
        private DropdownItem? _selectedDealerTypeItem;
        private DropdownItem? _selectedFillingFrequencyItem;
        private bool _eInvoiceEnabled;
        private bool _eWayBillEnabled;
        private bool _localDeliveryDetails;
        private bool _b2cQRCode;
        private bool _itcTagging;
        private bool _advanceReceipts;
        private bool _cessEnabled;
        private bool _additionalCessEnabled;
        private bool _salesAsTaxable;
        /// <summary>
        /// Bound directly to the Composition Scheme tax rate field and copied as is on load and
        /// save.
        /// </summary>
        private double _compositionTaxRate;

        // ========== PROPERTIES - POPUP ==========
        private bool _isPopupOverlayOpen;
        /// <summary>
        /// Holds the child page currently shown in the overlay, or null when none is open.
        /// </summary>
        private Page? _currentPopupPage;

        // ========== METHODS ==========
        public VatGstViewModel()
        {
            // Single top-bar entry whose back button raises RequestClose through
            // BackCommandExecute.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {new TopBarMenuMasterViewModel
                {
                    TitleText = "GST / VAT",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(BackCommandExecute)
                }
            };

            // Initialize dropdowns
            InitializeDropdowns();

            // Initialize commands
            SaveCommand = new RelayCommand(_ => OnSave());
            // Each command wraps a private handler; when ValidateGstin runs through its command,
            // its bool result is discarded and only the popup it shows reaches the user.
            CreateDefaultGstMastersCommand = new RelayCommand(_ => OnCreateDefaultGstMasters());
            ConfigureEInvoiceCommand = new RelayCommand(_ => OnConfigureEInvoice());
            ConfigureEWayCommand = new RelayCommand(_ => OnConfigureEWay());
            ConfigureB2CQRCodeCommand = new RelayCommand(_ => OnConfigureB2CQRCode());
            GspConfigurationCommand = new RelayCommand(_ => OnGspConfiguration());
            ValidateGstinCommand = new RelayCommand(_ => ValidateGstin());
            

            // Load saved configuration
            LoadData();

            // ── Detect branch user: if a branch code is stored, find and configure that branch only.
            // If the branch row is missing, fall back to normal company setup.
            long bCode = MasterHelper.getBranchCodeForCurUser();
            // A code of 0 means the current user has no branch, so the form stays in company mode
            // with the values LoadData has just loaded.
            if (bCode != 0)
            {
                // The branch is looked up by its name, so the code is first turned into a name;
                // BranchService.getBranch takes that name.
                string bName = MasterHelper.masterCode2NameIfExist(bCode);
                var branchSvc = new BranchService();
                var branchDTO = branchSvc.getBranch(bName);
                if (branchDTO != null)
                {
                    // The name is copied into the DTO because BranchName is read later for display
                    // and as the key passed to modifyBranch on save.
                    branchDTO.BranchName = bName;
                    // SetBranchData switches to branch mode and reloads every field from the
                    // branch, replacing the company values loaded above.
                    SetBranchData(branchDTO);
                    _branchUserMode = true;
                    OnPropertyChanged(nameof(IsBranchNameVisible));
                }
                // If branchDTO is null the branch row doesn't exist yet —
                // fall through to company / normal mode silently.
            }
        }

        /// <summary>
        /// Must run before LoadData, which looks up saved codes in these collections; the Code
        /// values are what get stored, and Code 1 in DealerTypeOptions is what the composition
        /// flags test for.
        /// </summary>
        private void InitializeDropdowns()
        {
            // VAT/GST Type options
            VatGstTypeOptions = new ObservableCollection<DropdownItem>
            {
                new DropdownItem { Code = 1, Name = "GST" }
            };

            // Dealer Type options
            DealerTypeOptions = new ObservableCollection<DropdownItem>
            {
                new DropdownItem { Code = 0, Name = "Regular" },
                new DropdownItem { Code = 1, Name = "Composition" }
            };

            // Filing Frequency options
            FillingFrequencyOptions = new ObservableCollection<DropdownItem>
            {
                new DropdownItem { Code = 0, Name = "Default" },
                new DropdownItem { Code = 1, Name = "Monthly" },
                new DropdownItem { Code = 2, Name = "Quarterly" }
            };
        }

        /// <summary>
        /// Raises RequestClose without saving, so any edits on the form are discarded.
        /// </summary>
        private void BackCommandExecute(object obj)
        {
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Copies company values from CompSettings into the bound properties, replacing null
        /// strings with "" so the text fields never bind null.
        /// </summary>
        private void LoadData()
        {
            // Lifts the AdvanceReceipts guard while stored values are applied; reset to false at
            // the end of the method.
            _isLoading = true;

            // Load from Config. settings
            EnableReporting = Controller.Constants.CompSettings.SalesTaxReports;
            // Runs before the rest of the load so the two CanChange flags are set before any field
            // that depends on them is assigned.
            checkVchTranExist();
            // A stored code with no matching option falls back to the first entry; for example a
            // stored SalesTaxType of 0 selects "GST", the only option with Code 1.
            SelectedVatGstItem = VatGstTypeOptions.FirstOrDefault(x => x.Code == Controller.Constants.CompSettings.SalesTaxType)
                        ?? VatGstTypeOptions.FirstOrDefault();

            SelectedDealerTypeItem = DealerTypeOptions.FirstOrDefault(x => x.Code == Controller.Constants.CompSettings.TypeOfDealer)
                        ?? DealerTypeOptions.FirstOrDefault();

            TanGstin = Controller.Constants.CompSettings.TANBasedGSTIN ?? "";
            Gstin = Controller.Constants.CompSettings.GSTNo ?? "";
            CompositionTaxRate = Controller.Constants.CompSettings.CompositionTaxRate;

            SelectedFillingFrequencyItem = FillingFrequencyOptions.FirstOrDefault(x => x.Code == Controller.Constants.CompSettings.ReturnFillingMode)
                                        ?? FillingFrequencyOptions.FirstOrDefault();

            GstPortalUserName = Controller.Constants.CompSettings.GSTR2AUserName ?? "";
            GstPortalPassword = Controller.Constants.CompSettings.GSTR2APassword ?? "";
            EInvoiceEnabled = Controller.Constants.CompSettings.EInvoiceReq;
            EWayBillEnabled = Controller.Constants.CompSettings.EWayBillReqd;
            LocalDeliveryDetails = Controller.Constants.CompSettings.TransportDetailsInLocalSales;
            B2CQRCode = Controller.Constants.CompSettings.B2CQRCodeReq;
            ItcTagging = Controller.Constants.CompSettings.ITCTaggingReq;
            AdvanceReceipts = Controller.Constants.CompSettings.GSTOnAdvanceReceipt;
            DefaultTaxCategory = Controller.Constants.CompSettings.TaxCategory ?? "";
            DefaultHsn = Controller.Constants.CompSettings.DefaultHSNCode ?? "";
            // MinHSNCodeDigits is held as text for the text box; CheckData and both save paths
            // parse it back with int.TryParse.
            DefaultHsnDigit = Controller.Constants.CompSettings.MinHSNCodeDigits.ToString(); ;
            CessEnabled = Controller.Constants.CompSettings.STSurcharge;
            CessCaption = Controller.Constants.CompSettings.SurchargeCaption ?? "";
            AdditionalCessEnabled = Controller.Constants.CompSettings.SurchargeEnableAddCess;
            // An empty stored caption shows "ACess" instead of a blank field, and that text is
            // then saved back on the next save.
            AdditionalCessCaption = string.IsNullOrEmpty(Controller.Constants.CompSettings.SurchargeAddCessCaption)
                                    ? "ACess" : Controller.Constants.CompSettings.SurchargeAddCessCaption;
            SalesAsTaxable = Controller.Constants.CompSettings.TreatSaleAmtAsTaxableAmt;
            SignatoryName = Controller.Constants.CompSettings.VATPersonName ?? "";
            SignatoryDesignation = Controller.Constants.CompSettings.VATDesignation ?? "";
            SignatoryEmail = Controller.Constants.CompSettings.VATEmailID ?? "";
            SignatoryRelation = Controller.Constants.CompSettings.VATGuardianName ?? "";
            SignatoryMobile = Controller.Constants.CompSettings.VATMobileNo ?? "";
            SignatoryPan = Controller.Constants.CompSettings.VATPANNo ?? "";

            _isLoading = false;
        }
        /// <summary>
        /// Checks whether any voucher of the listed voucher types exists. If so, GST reporting can
        /// no longer be toggled, and if an advance voucher exists, advance receipts can no longer
        /// be switched off.
        /// </summary>
        private void checkVchTranExist()
        {
            // The base voucher-type list; when Country is 3, six more types are added before the
            // lookup.
            List<int> vTypes = new() { 9, 3, 2, 10 };
            if (Controller.Constants.CompSettings.Country == 3)
            {
                vTypes.Add(5);
                vTypes.Add(6);
                vTypes.Add(7);
                vTypes.Add(8);
                vTypes.Add(11);
                vTypes.Add(4);
            }
            string msg = "";
            var tran = new Controller.Services.TranServices();
            // tranExistForVchTypes reports failures through msg rather than its return value, so
            // msg is checked before yes is used.
            bool yes = tran.tranExistForVchTypes(vTypes, out msg);
            // On a lookup error the method returns after the popup, leaving both CanChange flags
            // at their previous values, which are true at construction.
            if(!string.IsNullOrEmpty(msg))
            {
                PopupService.Instance.ShowError("Error", msg, null);
                return;
            }
            // Any existing voucher of the listed types locks the Enable Reporting toggle; none
            // unlocks it.
            if (yes)
            {
                CanChangeEnableReporting = false;
            }
            else
            {
                CanChangeEnableReporting = true;
            }
            // Set even when the voucher lookup found nothing, by a separate check for advance
            // receipt vouchers.
            CanChangeAdvanceReceipts = !tran.checkIfAdvanceTranExists();
        }

        /// <summary>
        /// Loads the held branch's own settings, except Enable Reporting, which always comes from
        /// CompSettings and is locked.
        /// </summary>
        private void LoadDataForBranch()
        {
            // A branch not marked ConfigureVAT shows the company values instead; LoadData unlocks
            // the toggle through checkVchTranExist, so it is locked again here.
            if (!_branchDet.ConfigureVAT)
            {
                LoadData();
                CanChangeEnableReporting = false;
                return;
            }
            _isLoading = true;

            // Load from Current branch active config. settings
            EnableReporting = Controller.Constants.CompSettings.SalesTaxReports;
            // In branch mode reporting follows the company, so the toggle is read-only.
            CanChangeEnableReporting = false;
            SelectedVatGstItem = VatGstTypeOptions.FirstOrDefault(x => x.Code == _branchDet.SalesTaxType)
                        ?? VatGstTypeOptions.FirstOrDefault();

            SelectedDealerTypeItem = DealerTypeOptions.FirstOrDefault(x => x.Code == _branchDet.TypeOfDealer)
                        ?? DealerTypeOptions.FirstOrDefault();

            // Branch DTO field names differ from the CompSettings ones used in LoadData, for
            // example GST here for GSTNo and SchgCaption for SurchargeCaption.
            TanGstin = _branchDet.TANBasedGSTIN ?? "";
            Gstin = _branchDet.GST ?? "";
            CompositionTaxRate = _branchDet.CompositionTaxRate;

            SelectedFillingFrequencyItem = FillingFrequencyOptions.FirstOrDefault(x => x.Code == _branchDet.ReturnFilingMode)
                                        ?? FillingFrequencyOptions.FirstOrDefault();

            GstPortalUserName = _branchDet.GSTR2AUserName ?? "";
            GstPortalPassword = _branchDet.GSTR2APassword ?? "";
            EInvoiceEnabled = _branchDet.EInvoiceReq;
            EWayBillEnabled = _branchDet.EWayBillReq;
            LocalDeliveryDetails = _branchDet.TransDetInLocalSales;
            B2CQRCode = _branchDet.B2CQRCodeReq;
            ItcTagging = _branchDet.ITCTaggingReq;
            DefaultHsn = _branchDet.DefaultHSNCode ?? "";
            DefaultHsnDigit = _branchDet.MinHSNCodeDigits.ToString(); ;
            CessEnabled = _branchDet.STSurcharge;
            CessCaption = _branchDet.SchgCaption ?? "";
            AdditionalCessEnabled = _branchDet.EnableAddCess;
            // Same "ACess" default as the company load when the branch caption is empty.
            AdditionalCessCaption = string.IsNullOrEmpty(_branchDet.AddCessCaption) ? "ACess" : _branchDet.AddCessCaption;
            SalesAsTaxable = _branchDet.TreatSaleAmtAsTaxableAmt;
            SignatoryName = _branchDet.VATPersonName ?? "";
            SignatoryDesignation = _branchDet.VATDesignation ?? "";
            SignatoryEmail = _branchDet.VATEmailID ?? "";
            SignatoryRelation = _branchDet.VATGuardianName ?? "";
            SignatoryMobile = _branchDet.VATMobileNo ?? "";
            SignatoryPan = _branchDet.VATPANNo ?? "";

            _isLoading = false;
        }

        /// <summary>
        /// Writes the form values into the held BranchDTO only; nothing is persisted here. OnSave
        /// then either calls modifyBranch or hands the object to the BranchConfigDone handler.
        /// </summary>
        private void SaveForBranch()
        {
            // Save to Branch
            if (EnableReporting)
            {
                // All the other branch fields are written only while reporting is on.
                _branchDet.SalesTaxReport = true;

                if (SelectedVatGstItem != null)
                    _branchDet.SalesTaxType = SelectedVatGstItem.Code;

                if (SelectedDealerTypeItem != null)
                    _branchDet.TypeOfDealer = SelectedDealerTypeItem.Code;

                _branchDet.CompositionTaxRate = CompositionTaxRate;
                // Gstin is already uppercased by its setter; this call uppercases again and turns
                // null into "".
                _branchDet.GST = (Gstin ?? "").ToUpper();
                _branchDet.TANBasedGSTIN = (TanGstin ?? "");
                _branchDet.GSTR2AUserName = (GstPortalUserName ?? "");
                _branchDet.GSTR2APassword = (GstPortalPassword ?? "");
                _branchDet.EInvoiceReq = EInvoiceEnabled;
                _branchDet.EWayBillReq = EWayBillEnabled;
                _branchDet.TransDetInLocalSales = LocalDeliveryDetails;

                if (SelectedFillingFrequencyItem != null)
                    _branchDet.ReturnFilingMode = SelectedFillingFrequencyItem.Code;

                int mval;
                // A non-numeric entry leaves the stored minimum unchanged; for example "6" stores
                // 6, while "" or "six" keeps the previous value.
                if (int.TryParse(DefaultHsnDigit, out mval))
                    _branchDet.MinHSNCodeDigits = mval;

                _branchDet.ITCTaggingReq = ItcTagging;
                _branchDet.DefaultHSNCode = DefaultHsn ?? "";
                // B2C QR code is stored as on only when E-Invoice is also on; for example
                // B2CQRCode true with EInvoiceEnabled false stores false.
                _branchDet.B2CQRCodeReq = EInvoiceEnabled && B2CQRCode;
                _branchDet.STSurcharge = CessEnabled;
                _branchDet.SchgCaption = (CessCaption ?? "");
                // Surcharge on central tax follows the cess toggle; there is no separate field for
                // it on this form.
                _branchDet.SchgOnCentral = CessEnabled;
                _branchDet.EnableAddCess = AdditionalCessEnabled;
                _branchDet.AddCessCaption = (AdditionalCessCaption ?? "");
                _branchDet.TreatSaleAmtAsTaxableAmt = SalesAsTaxable;
                _branchDet.VATPersonName = (SignatoryName ?? "");
                _branchDet.VATDesignation = (SignatoryDesignation ?? "");
                _branchDet.VATGuardianName = (SignatoryRelation ?? "");
                _branchDet.VATMobileNo = (SignatoryMobile ?? "");
                _branchDet.VATEmailID = (SignatoryEmail ?? "");
                _branchDet.VATPANNo = (SignatoryPan ?? "");
            }
            else
            {
                // With reporting off only this flag changes; every other branch field keeps its
                // earlier value, so switching reporting back on later shows those values again.
                _branchDet.SalesTaxReport = false;
            }
        }

        /// <summary>
        /// Set branch data for per-branch mode
        /// </summary>
        public void SetBranchData(BranchDTO branchDet)
        {
            // Resets the user-mode flag; the constructor sets it to true afterwards when the
            // branch came from the current user, so a caller-supplied branch stays in plain branch
            // mode.
            _branchUserMode = false;
            _branchDet = branchDet;
            _mainBranch = false;
            OnPropertyChanged(nameof(IsCompanyMode));
            OnPropertyChanged(nameof(IsBranchMode));
            OnPropertyChanged(nameof(BranchName));
            OnPropertyChanged(nameof(IsBranchNameVisible));
            // Now load branch data into the UI
            LoadDataForBranch();
        }

        /// <summary>
        /// Get branch data after user edits (for per-branch mode)
        /// </summary>
        public BranchDTO GetBranchData()
        {
            // Returns the same object that SetBranchData received, now carrying any values
            // SaveForBranch wrote into it.
            return _branchDet;
        }

        // ========== COLLECTIONS ==========
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        
        /// <summary>
        /// Assigned once in InitializeDropdowns; LoadData and the Text setters look items up in
        /// these lists.
        /// </summary>
        public ObservableCollection<DropdownItem> VatGstTypeOptions { get; set; }
        
        public ObservableCollection<DropdownItem> DealerTypeOptions { get; set; }
        
        public ObservableCollection<DropdownItem> FillingFrequencyOptions { get; set; }

        // ========== DROPDOWN SELECTED ITEMS ==========
        public DropdownItem? SelectedVatGstItem
        {
            // Setting the item also notifies SelectedVatGstText, so a text-bound control updates
            // along with an item-bound one.
            get => _selectedVatGstItem;
            set
            {
                _selectedVatGstItem = value;
                Raise();
                Raise(nameof(SelectedVatGstText));
            }
        }

        public DropdownItem? SelectedDealerTypeItem
        {
            get => _selectedDealerTypeItem;
            set
            {
                _selectedDealerTypeItem = value;
                // Dealer type drives every composition-related flag, so each dependent visibility
                // property is notified as well.
                Raise();
                Raise(nameof(SelectedDealerTypeText));
                Raise(nameof(IsNotComposition));
                Raise(nameof(IsComposition));
                Raise(nameof(IsB2CQRCodeVisible));
                Raise(nameof(ShowFillingFreq));
                Raise(nameof(ShowEInvoice));
            }
        }

        /// <summary>True when GST reporting is on AND dealer is not Composition (for Return Filing Frequency).</summary>
        public bool IsNotComposition => EnableReporting && (_selectedDealerTypeItem == null || _selectedDealerTypeItem.Code != 1);

        /// <summary>True when GST reporting is on AND dealer is not Composition — show Return Filing Frequency.</summary>
        public bool ShowFillingFreq => IsNotComposition;

        /// <summary>
        /// True when BMG_EWB_E_INVOICE is enabled — E-Invoice section's "Configure E-Invoice" button.
        /// </summary>
        public bool ShowEwbEInvoice => global::Controller.Constants.FeatureGate.IsEnabled("BMG_EWB_E_INVOICE");

        /// <summary>True when E-Invoice should be visible in the UI.</summary>
        public bool ShowEInvoice => IsNotComposition && ShowEwbEInvoice;

        /// <summary>True when Dealer type is Composition and GST reporting on (for Comp Scheme Tax Rate and Filing Frequency).</summary>
        public bool IsComposition => EnableReporting && (_selectedDealerTypeItem != null && _selectedDealerTypeItem.Code == 1);

        /// <summary>
        /// Same pattern as the other dropdowns: storing the item refreshes its text view.
        /// </summary>
        public DropdownItem? SelectedFillingFrequencyItem
        {
            get => _selectedFillingFrequencyItem;
            set
            {
                _selectedFillingFrequencyItem = value;
                Raise();
                Raise(nameof(SelectedFillingFrequencyText));
            }
        }

        // ========== DROPDOWN TEXT PROPERTIES ==========
        public string SelectedVatGstText
        {
            // The getter yields "" when nothing is selected; the setter ignores any text that
            // matches no option name, leaving the current selection in place.
            get => _selectedVatGstItem?.Name ?? "";
            set
            {
                // The null-conditional guards a text binding that fires before InitializeDropdowns
                // has filled the list.
                if (VatGstTypeOptions?.FirstOrDefault(x => x.Name == value) is DropdownItem item)
                    SelectedVatGstItem = item;
            }
        }

        public string SelectedDealerTypeText
        {
            get => _selectedDealerTypeItem?.Name ?? "";
            set
            {
                // Selecting "Composition" by text goes through SelectedDealerTypeItem, so the
                // composition flags are refreshed too.
                if (DealerTypeOptions?.FirstOrDefault(x => x.Name == value) is DropdownItem item)
                    SelectedDealerTypeItem = item;
            }
        }

        public string SelectedFillingFrequencyText
        {
            get => _selectedFillingFrequencyItem?.Name ?? "";
            set
            {
                if (FillingFrequencyOptions?.FirstOrDefault(x => x.Name == value) is DropdownItem item)
                    SelectedFillingFrequencyItem = item;
            }
        }

        // ========== REGULAR PROPERTIES ==========
        public bool EnableReporting
        {
            // Every visibility flag that tests EnableReporting is notified, so turning reporting
            // off hides the composition, filing frequency, E-Invoice, B2C QR and portal login
            // sections in one step.
            get => _enableReporting;
            set
            {
                _enableReporting = value;
                Raise();
                Raise(nameof(IsNotComposition));
                Raise(nameof(IsComposition));
                Raise(nameof(IsB2CQRCodeVisible));
                Raise(nameof(ShowGstPortalUserName));
                Raise(nameof(ShowFillingFreq));
                Raise(nameof(ShowEInvoice));
            }
        }
        /// <summary>
        /// Bound to the IsEnabled state of the Enable Reporting toggle.
        /// </summary>
        public bool CanChangeEnableReporting
        {
            get => _canChangeEnableReporting;
            set
            {
                _canChangeEnableReporting = value;
                Raise();
            }
        }

        public bool EInvoiceEnabled
        {
            get => _eInvoiceEnabled;
            set 
            { 
                // B2C QR code visibility depends on E-Invoice, so it is notified with this
                // property.
                _eInvoiceEnabled = value;
                Raise();
                Raise(nameof(IsB2CQRCodeVisible));
            }
        }

        /// <summary>True when B2C QR Code checkbox should be visible (Dealer Type Regular + E-Invoice on).</summary>
        public bool IsB2CQRCodeVisible => IsNotComposition && EInvoiceEnabled; 

        /// <summary>
        /// The E-Way Bill toggle takes part in CheckGSPCredentialsForEInvAndEWB and in CheckData's
        /// transport-details rule.
        /// </summary>
        public bool EWayBillEnabled
        {
            get => _eWayBillEnabled;
            set { _eWayBillEnabled = value; Raise(); }
        }

        
        /// <summary>
        /// Must stay on whenever E-Invoice or E-Way Bill is on in countries other than 16;
        /// CheckData rejects the save otherwise.
        /// </summary>
        public bool LocalDeliveryDetails
        {
            get => _localDeliveryDetails;
            set { _localDeliveryDetails = value; Raise(); }
        }

        public bool B2CQRCode
        {
            get => _b2cQRCode;
            set { _b2cQRCode = value; Raise(); }
        }

        public bool ItcTagging
        {
            get => _itcTagging;
            set { _itcTagging = value; Raise(); }
        }

        public bool AdvanceReceipts
        {
            get => _advanceReceipts;
            set 
            {
                // Switching the option off is refused once an advance receipt voucher exists,
                // unless a load is applying stored values; switching it on is never blocked.
                if(!_canChangeAdvanceReceipts && !_isLoading && !value)
                {
                    PopupService.Instance.ShowWarning("Can't Change !", "This option can not be changed if any Advance Receipt voucher has been entered.", null);
                    // Re-raising the unchanged value makes the bound checkbox read the field again
                    // and return to checked.
                    Raise(nameof(AdvanceReceipts));
                    return;
                }
                _advanceReceipts = value;
                Raise(); 
            }
        }

        /// <summary>
        /// Set from checkVchTranExist; it is read by the AdvanceReceipts setter through its backing
        /// field.
        /// </summary>
        public bool CanChangeAdvanceReceipts
        {
            get => _canChangeAdvanceReceipts;
            set
            {
                _canChangeAdvanceReceipts = value;
                Raise();
            }
        }

        /// <summary>
        /// Drives both the surcharge flag and the surcharge-on-central flag on save.
        /// </summary>
        public bool CessEnabled
        {
            get => _cessEnabled;
            set { _cessEnabled = value; Raise(); }
        }

        public bool AdditionalCessEnabled
        {
            get => _additionalCessEnabled;
            set { _additionalCessEnabled = value; Raise(); }
        }

        public bool SalesAsTaxable
        {
            get => _salesAsTaxable;
            set { _salesAsTaxable = value; Raise(); }
        }

        public string SelectedVatGst
        {
            get => _selectedVatGst;
            set { _selectedVatGst = value; Raise(); }
        }

        public string DealerType
        {
            get => _dealerType;
            set { _dealerType = value; Raise(); }
        }

        public string TanGstin
        {
            get => _tanGstin;
            set { _tanGstin = value; Raise(); }
        }

        public string Gstin
        {
            get => _gstin;
            // Uppercases as it stores, so lower-case input shows and saves in upper case; a null
            // value stays null.
            set { _gstin = value?.ToUpper(); Raise(); }
        }

        public double CompositionTaxRate
        {
            get => _compositionTaxRate;
            set { _compositionTaxRate = value; Raise(); }
        }

        public string FillingFrequency
        {
            get => _fillingFrequency;
            set { _fillingFrequency = value; Raise(); }
        }

        public string GstPortalUserName
        {
            get => _gstPortalUserName;
            set { _gstPortalUserName = value; Raise(); }
        }

        /// <summary>
        /// True when BMG_GST_PORTAL_LOGIN is enabled.
        /// Controls visibility of the "GST Portal Login Details" section.
        /// </summary>
        public bool ShowGstPortalLogin => global::Controller.Constants.FeatureGate.IsEnabled("BMG_GST_PORTAL_LOGIN");

        /// <summary>True when GST reporting is ON and the portal login feature is enabled.</summary>
        public bool ShowGstPortalUserName => EnableReporting && ShowGstPortalLogin;

        /// <summary>
        /// Loaded from and saved to the GSTR2A password setting as plain text through this
        /// property.
        /// </summary>
        public string GstPortalPassword
        {
            get => _gstPortalPassword;
            set { _gstPortalPassword = value; Raise(); }
        }

        public string DefaultTaxCategory
        {
            get => _defaultTaxCategory;
            set { _defaultTaxCategory = value; Raise(); }
        }

        public string DefaultHsn
        {
            get => _defaultHsn;
            set { _defaultHsn = value; Raise(); }
        }

        /// <summary>
        /// Kept as text for the text box; both save paths and CheckData parse it with int.TryParse.
        /// </summary>
        public string DefaultHsnDigit
        {
            get => _defaultHsnDigit;
            set { _defaultHsnDigit = value; Raise(); }
        }

        public string CessCaption
        {
            get => _cessCaption;
            set { _cessCaption = value; Raise(); }
        }

        public string AdditionalCessCaption
        {
            get => _additionalCessCaption;
            set { _additionalCessCaption = value; Raise(); }
        }

        public string SignatoryName
        {
            get => _signatoryName;
            set { _signatoryName = value; Raise(); }
        }

        public string SignatoryDesignation
        {
            get => _signatoryDesignation;
            set { _signatoryDesignation = value; Raise(); }
        }

        public string SignatoryEmail
        {
            get => _signatoryEmail;
            set { _signatoryEmail = value; Raise(); }
        }

        public string SignatoryRelation
        {
            get => _signatoryRelation;
            set { _signatoryRelation = value; Raise(); }
        }

        public string SignatoryMobile
        {
            get => _signatoryMobile;
            set { _signatoryMobile = value; Raise(); }
        }

        public string SignatoryPan
        {
            get => _signatoryPan;
            set { _signatoryPan = value; Raise(); }
        }

        // ========== POPUP PROPERTIES ==========
        public bool IsPopupOverlayOpen
        {
            // Bound to the overlay's visibility; the child page is assigned to CurrentPopupPage
            // before this is set to true.
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; Raise(); }
        }

        /// <summary>
        /// The host shows this page in the overlay; ClosePopupOverlay sets it back to null.
        /// </summary>
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; Raise(); }
        }

        // ========== COMMANDS ==========
        public ICommand SaveCommand { get; }
        /// <summary>
        /// Bound to the buttons of the E-Invoice, E-Way Bill, B2C QR code, GSP and GSTIN sections.
        /// </summary>
        public ICommand CreateDefaultGstMastersCommand { get; }
        public ICommand ConfigureEInvoiceCommand { get; }
        public ICommand ConfigureEWayCommand { get; }
        public ICommand ConfigureB2CQRCodeCommand { get; }
        public ICommand GspConfigurationCommand { get; }
        public ICommand ValidateGstinCommand { get; }

        // ========== COMMAND IMPLEMENTATIONS ==========
        
        private void OnSave()
        {
            // In branch mode the save validates, copies the values into the DTO, and then either
            // persists and closes or hands the DTO to the caller; it never writes CompSettings.
            if(!_mainBranch)
            {
                // Branch configuration mode
                if (!CheckGSPCredentialsForEInvAndEWB())
                    return;
                // The GSP and pin checks may ask the user to confirm, and a "No" stops the save
                // before CheckData runs.
                if(!CheckData())
                    return;
                // The DTO is changed only after both checks pass, so a rejected save leaves the
                // branch object untouched.
                SaveForBranch();
                // Mode for a branch detected from the current user: this view model persists the
                // branch itself.
                if (_branchUserMode)
                {
                    // Save the branch and close (single-branch edit via F7)
                    string errMsg = "";
                    // modifyBranch is keyed by the branch name set in the constructor; on failure
                    // the form stays open and shows errMsg, or a default text when errMsg is
                    // blank.
                    if (!new Controller.Services.BranchService().modifyBranch(_branchDet.BranchName, _branchDet, ref errMsg))
                    {
                        string displayMsg = string.IsNullOrWhiteSpace(errMsg) ? "Branch could not be saved." : errMsg;
                        PopupService.Instance.FieldInvalidMsg(displayMsg, "Invalid Data !!");
                        return;
                    }
                    // Refresh config so FeatureGate/currentBranch reads show the new values immediately
                    (new Controller.Services.CompanyService()).loadCompSettings();
                    // The main window refreshes its menus from the reloaded settings when its
                    // DataContext is the main view model.
                    if (System.Windows.Application.Current.MainWindow?.DataContext is MainWindowViewModel mw)
                        mw.RefreshAfterUserSwitch();
                    // Closes only after a successful modify.
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Creating mode: notify caller to open next branch page, then close
                    BranchConfigDone?.Invoke(_branchDet);
                    // In caller-supplied branch mode nothing is persisted here; the
                    // BranchConfigDone handler receives the updated DTO.
                    RequestClose?.Invoke(this, EventArgs.Empty);
                }
                // Keeps the branch path from falling through to the company save below.
                return;
            }
            // Company path order: GSP credentials, field rules, then the signatory PAN check,
            // which runs only on this path; any failure or "No" ends the save before IsSaving is
            // set.
            if (!CheckGSPCredentialsForEInvAndEWB())
                return;
            if (!CheckData())
                return;
            if (!ValidateSignatoryPan())
                return;

            // Set before the deferred work starts and cleared in its finally block.
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));

            // Defer the actual save work with BeginInvoke so the progress overlay can render first.
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    // The finally block clears IsSaving and ends the progress overlay even if a
                    // CompSettings write or the database save throws.
                    try
                    {
                        string ret = "";

                        // Save to Config settings
                        // Save VAT/GST settings
                        Controller.Constants.CompSettings.SalesTaxReports = EnableReporting;
                        // A null dropdown selection leaves the stored code as it was.
                        if (SelectedVatGstItem != null)
                            Controller.Constants.CompSettings.SalesTaxType = SelectedVatGstItem.Code;

                        if (SelectedDealerTypeItem != null)
                            Controller.Constants.CompSettings.TypeOfDealer = SelectedDealerTypeItem.Code;

                        // Unlike the branch save, strings go to CompSettings without null
                        // replacement; Gstin is already uppercase from its setter.
                        Controller.Constants.CompSettings.TANBasedGSTIN = TanGstin;
                        Controller.Constants.CompSettings.GSTNo = Gstin;
                        Controller.Constants.CompSettings.CompositionTaxRate = CompositionTaxRate;

                        if (SelectedFillingFrequencyItem != null)
                            Controller.Constants.CompSettings.ReturnFillingMode = SelectedFillingFrequencyItem.Code;

                        Controller.Constants.CompSettings.GSTR2AUserName = GstPortalUserName;
                        Controller.Constants.CompSettings.GSTR2APassword = GstPortalPassword;
                        Controller.Constants.CompSettings.EInvoiceReq = EInvoiceEnabled;
                        Controller.Constants.CompSettings.EWayBillReqd = EWayBillEnabled;
                        Controller.Constants.CompSettings.TransportDetailsInLocalSales = LocalDeliveryDetails;
                        Controller.Constants.CompSettings.B2CQRCodeReq = B2CQRCode;
                        Controller.Constants.CompSettings.ITCTaggingReq = ItcTagging;
                        Controller.Constants.CompSettings.GSTOnAdvanceReceipt = AdvanceReceipts;
                        Controller.Constants.CompSettings.TaxCategory = DefaultTaxCategory;
                        Controller.Constants.CompSettings.DefaultHSNCode = DefaultHsn;
                        int tmp;
                        // As in the branch save, a non-numeric digit count keeps the stored
                        // minimum.
                        if (int.TryParse(DefaultHsnDigit, out tmp))
                            Controller.Constants.CompSettings.MinHSNCodeDigits = tmp;

                        Controller.Constants.CompSettings.STSurcharge = CessEnabled;
                        Controller.Constants.CompSettings.SurchargeCaption = CessCaption;
                        // Surcharge on central tax mirrors the cess toggle, matching SchgOnCentral
                        // in the branch save.
                        Controller.Constants.CompSettings.SurchargeApplyOnCentral = CessEnabled;
                        Controller.Constants.CompSettings.SurchargeEnableAddCess = AdditionalCessEnabled;
                        Controller.Constants.CompSettings.SurchargeAddCessCaption = AdditionalCessCaption;
                        Controller.Constants.CompSettings.TreatSaleAmtAsTaxableAmt = SalesAsTaxable;
                        Controller.Constants.CompSettings.VATPersonName = SignatoryName;
                        Controller.Constants.CompSettings.VATDesignation = SignatoryDesignation;
                        Controller.Constants.CompSettings.VATEmailID = SignatoryEmail;
                        Controller.Constants.CompSettings.VATGuardianName = SignatoryRelation;
                        Controller.Constants.CompSettings.VATMobileNo = SignatoryMobile;
                        Controller.Constants.CompSettings.VATPANNo = SignatoryPan;

                        // Save to database
                        var svc = new CompanyService();
                        string step = "";
                        // ret carries the failure text shown below; step carries a message about
                        // refreshing API headers, which is reported even though the save itself
                        // succeeded.
                        if (svc.saveCompSettings(ref ret, ref step))
                        {
                            // A non-empty step shows an error popup but does not stop the rest of
                            // the success path.
                            if (!string.IsNullOrEmpty(step))
                                PopupService.Instance.ShowError("API Headers Refresh", "Failed to refresh API headers: " + step);

                            // Hide margin buttons and GST Configuration home item if reporting was turned off
                            if (System.Windows.Application.Current.MainWindow?.DataContext is MainWindowViewModel mw)
                                mw.RefreshAfterUserSwitch();

                            // The form closes from the popup's callback, not right away.
                            PopupService.Instance.ShowSuccess("Success", "VAT/GST settings saved successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            // On failure the form stays open and the new values remain in
                            // CompSettings in memory.
                            PopupService.Instance.ShowError("Error", "Failed to save settings: " + ret);
                        }
                    }
                    finally
                    {
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        /// <summary>
        /// Only available for the company; in branch mode the command returns without any prompt.
        /// </summary>
        private void OnCreateDefaultGstMasters()
        {
            if (!_mainBranch)
                return;
            var ans = PopupService.Instance.GetOption2("Create Default Masters required for GST ?",
                           "No", "Yes", "Create Default Masters for GST !");
            // GetOption2 returns 2 for its second option, "Yes"; any other answer cancels.
            if (ans != 2) // if it's not Yes
                return;
            // The page's view model is found through its DataContext; if that is not a
            // frmGetTextViewModel, the overlay still opens but no close handler is attached.
            CurrentPopupPage = new frmGetText(GetTextFormType.CreateDefaultGSTMasters, true);
            if (CurrentPopupPage.DataContext is frmGetTextViewModel textVM)
            {
                // Closing the child page clears the overlay through ClosePopupOverlay.
                textVM.RequestClose += (s, e) => ClosePopupOverlay();
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Opens the shared E-Way Bill configuration page as an E-Invoice page. FormType is set
        /// before LoadFormTypeSpecificData, and branch data is passed afterwards only in branch
        /// mode.
        /// </summary>
        private void OnConfigureEInvoice()
        {
            CurrentPopupPage = new frmEWayBillConfig();
            if (CurrentPopupPage.DataContext is EWayBillConfigurationViewModel vm)
            {
                vm.FormType = EWayBillFormType.EInvoice;
                vm.LoadFormTypeSpecificData();
                if(!_mainBranch)
                    vm.SetBranchData(_branchDet);
                vm.ShowTopBar = false;
                vm.RequestClose += (s, e) => ClosePopupOverlay();
            }
            IsPopupOverlayOpen = true;
        }
        
        /// <summary>
        /// Same page and call order as OnConfigureEInvoice, with FormType set to E-Way Bill.
        /// </summary>
        private void OnConfigureEWay()
        {
            CurrentPopupPage = new frmEWayBillConfig();
            if (CurrentPopupPage.DataContext is EWayBillConfigurationViewModel vm)
            {
                vm.FormType = EWayBillFormType.EWayBill;
                vm.LoadFormTypeSpecificData();
                if (!_mainBranch)
                    vm.SetBranchData(_branchDet);
                vm.ShowTopBar = false;
                vm.RequestClose += (s, e) => ClosePopupOverlay();
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Opens the text-entry page in its B2C QR code mode, given the held branch in branch mode.
        /// </summary>
        private void OnConfigureB2CQRCode()
        {
            CurrentPopupPage = new frmGetText(GetTextFormType.B2CQRCode, true);
            if (CurrentPopupPage.DataContext is frmGetTextViewModel vm)
            {
                if (!_mainBranch)
                    vm.SetBranchData(_branchDet);
                vm.RequestClose += (s, e) => ClosePopupOverlay();
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Opens the GSP credential page; in branch mode it receives the held branch so edits land
        /// on that DTO.
        /// </summary>
        private void OnGspConfiguration()
        {
            CurrentPopupPage = new frmEInvEWBCred();
            if (CurrentPopupPage.DataContext is frmEInvEWBCredViewModel vm)
            {
                if (!_mainBranch)
                    vm.SetBranchData(_branchDet);
                vm.RequestClose += (s, e) => ClosePopupOverlay();
            }
            IsPopupOverlayOpen = true;
        }
        /// <summary>
        /// Validates the entered GSTIN. Returns false if invalid.
        /// </summary>
        public bool ValidateGstin()
        {
            // A blank GSTIN counts as valid, so no validator call or popup happens.
            if (string.IsNullOrWhiteSpace(Gstin))
                return true; // Optional field

            try
            {
                var validator = new Controller.Services.GSTINValidationService();
                string custName = "";
                // CheckGSTIN takes a Microsoft.VisualBasic.Collection; an empty one is passed and
                // its contents are not read afterwards.
                var stateOfSupply = new Microsoft.VisualBasic.Collection();

                bool isValid = validator.CheckGSTIN(Gstin.Trim(), ref custName, 0, stateOfSupply);

                // Any text returned in custName is treated as a failure as well, so a call
                // returning true with a non-empty custName still shows the error.
                if (!isValid || !string.IsNullOrWhiteSpace(custName))
                {
                    PopupService.Instance.ShowError("Invalid GSTIN !!", "GSTIN specified is Invalid.", null);
                    return false;
                }
                return true;
            }
            catch
            {
                // Any exception from the validator is reported as an invalid GSTIN rather than
                // being passed on.
                PopupService.Instance.ShowError("Invalid GSTIN !!", "GSTIN specified is Invalid.", null);
                return false;
            }
        }
        /// <summary>
        /// Hides the overlay and drops the page reference; used as the RequestClose handler of
        /// every child page opened here.
        /// </summary>
        public void ClosePopupOverlay()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        /// <summary>
        /// Validates the Signatory PAN: must be 10 chars, ABCDE1234F format.
        /// Returns false when invalid.
        /// </summary>
        public bool ValidateSignatoryPan(bool showMessage = true)
        {
            // A blank PAN is accepted, since the field is optional.
            string pan = (SignatoryPan ?? "");
            if (string.IsNullOrWhiteSpace(pan))
                return true; // optional

            // The length is checked before the pattern so each failure gets its own message; for
            // example "ABCDE123" fails here with the 10-character message.
            if (pan.Length != 10)
            {
                if (showMessage)
                    PopupService.Instance.ShowWarning("Validation Error", "Pan number must be exactly 10 characters long.", null);
                return false;
            }

            // Five capital letters, four digits, one capital letter: "ABCDE1234F" matches, while
            // "abcde1234f" fails because SignatoryPan is not uppercased.
            string regPattern = @"^[A-Z]{5}[0-9]{4}[A-Z]{1}$";
            if (!Regex.IsMatch(pan, regPattern))
            {
                if (showMessage)
                    PopupService.Instance.ShowWarning("Validation Error", "Invalid PAN format. Expected format: ABCDE1234F", null);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Only acts when GST reporting applies for country 1. It warns about missing GSP
        /// credentials for E-Invoice and E-Way Bill, then checks the pin codes and the E-Invoice
        /// place, and returns false as soon as the user declines a prompt or a pin code is invalid.
        /// </summary>
        private bool CheckGSPCredentialsForEInvAndEWB()
        {
            bool okay = true;
            // Outside country 1 with the GST type selected and reporting on, the method returns
            // true with no prompts.
            if (ApplicableGstIndiaLive)
            {
                string einvOrEWBCap = "";
                // Caption used in the prompts; it stays "" when neither feature is on, and then
                // none of the prompts below can fire.
                if (EWayBillEnabled && EInvoiceEnabled)
                    einvOrEWBCap = "E-Invoice & E-Way Bill";
                else if (EWayBillEnabled)
                    einvOrEWBCap = "E-Way Bill";
                else if (EInvoiceEnabled)
                    einvOrEWBCap = "E-Invoice";

                // GSP selection and credentials from company or branch
                int gspEWB  = _mainBranch ? Controller.Constants.CompSettings.GSPSelectForEWB  : _branchDet.GSPSelectForEWB;
                // Each value comes from CompSettings in company mode or from the branch DTO in
                // branch mode; a GSP code of 0 means none is selected.
                int gspEInv = _mainBranch ? Controller.Constants.CompSettings.GSPSelectForEInv : _branchDet.GSPSelectForEInv;
                string eInvWebtelUser = _mainBranch ? Controller.Constants.CompSettings.EInvoiceWebtelUserName     : _branchDet.EInvoiceWebtelUserName;
                string eInvWebtelPass = _mainBranch ? Controller.Constants.CompSettings.EInvoiceWebtelPassword      : _branchDet.EInvoiceWebtelPassword;
                string eInvGstCafeUser= _mainBranch ? Controller.Constants.CompSettings.EInvoiceGSTCafeUserName     : _branchDet.EInvoiceGSTCafeUserName;
                string eInvGstCafePass= _mainBranch ? Controller.Constants.CompSettings.EInvoiceGSTCafePassword     : _branchDet.EInvoiceGSTCafePassword;

                // True when an enabled feature has no GSP selected.
                bool ewbNoGsp  = EWayBillEnabled  && gspEWB  == 0;
                bool einvNoGsp = EInvoiceEnabled  && gspEInv == 0;
                // True only when all four credential strings are blank, across both GSP codes.
                bool bothEmpty = String.IsNullOrWhiteSpace(eInvWebtelUser) && String.IsNullOrWhiteSpace(eInvWebtelPass) &&
                                 String.IsNullOrWhiteSpace(eInvGstCafeUser) && String.IsNullOrWhiteSpace(eInvGstCafePass);

                // No GSP selected for an enabled feature together with no credentials at all gives
                // one combined prompt; otherwise each selected GSP's own pair is checked below.
                if ((ewbNoGsp || einvNoGsp) && bothEmpty)
                {
                    okay = PopupService.Instance.AskYesNo(
                        "For Automatic generation / Printing of " + einvOrEWBCap + ", " +
                        "GSP credentials (i.e. GSP User Id and Password) are mandatory. " +
                        "Kindly provide your valid GSP User Id and Password for seamless processing. " +
                        "Do you want to continue ?", "Warning !!");
                }
                else
                {
                    // okay is still true here, so the GSP code 1 check always runs in this branch;
                    // the GSP code 2 check runs only if the user did not decline.
                    if (okay)
                    {
                        // GSP = 1 → Webtel selected
                        if (((EWayBillEnabled && gspEWB == 1) || (EInvoiceEnabled && gspEInv == 1)) &&
                            (String.IsNullOrWhiteSpace(eInvWebtelUser) || String.IsNullOrWhiteSpace(eInvWebtelPass)))
                        {
                            okay = PopupService.Instance.AskYesNo(
                                "In GSP Configuration, Kindly provide your valid GSP User Id and Password for " +
                                "'Webtel Electrosoft Private Limited' for seamless processing of " + einvOrEWBCap + ". " +
                                "Do you want to continue ?", "Warning !!");
                        }
                    }
                    // For example, E-Invoice on with gspEInv 2 and a blank password for that GSP
                    // asks the user, and "No" ends the check.
                    if (okay)
                    {
                        // GSP = 2 → GST Cafe selected
                        if (((EWayBillEnabled && gspEWB == 2) || (EInvoiceEnabled && gspEInv == 2)) &&
                            (String.IsNullOrWhiteSpace(eInvGstCafeUser) || String.IsNullOrWhiteSpace(eInvGstCafePass)))
                        {
                            okay = PopupService.Instance.AskYesNo(
                                "In GSP Configuration, Kindly provide your valid GSP User Id and Password for " +
                                "'Pinnacle Finserv Advisors Private Limited' for seamless processing of " + einvOrEWBCap + ". " +
                                "Do you want to continue ?", "Warning !!");
                        }
                    }
                }

                // Each later check runs only while okay is still true, so the first "No" or
                // invalid value skips the rest.
                if (okay && EWayBillEnabled)
                {
                    var pin = _mainBranch ? Controller.Constants.CompSettings.EWayBillPinCode : _branchDet.Pincode;
                    okay = CheckPincode(pin, "In E-Way Bill");
                }
                // E-Invoice uses its own from-pin field, separate from the E-Way Bill pin.
                if (okay && EInvoiceEnabled)
                {
                    var pin = _mainBranch ? Controller.Constants.CompSettings.EInvoiceFromPINCode : _branchDet.EInvoiceFromPINCode;
                    okay = CheckPincode(pin, "In E-Invoice");
                }
                // The place check runs only after the E-Invoice pin check has passed.
                if (okay && EInvoiceEnabled)
                {
                    var place = _mainBranch ? Controller.Constants.CompSettings.EInvoiceFromPlace : _branchDet.EInvoiceFromPlace;
                    okay = ValidateFromPlaceInput(place, "In E-Invoice");
                }
            }
            // true lets OnSave continue; false stops the save with nothing written.
            return okay;
        }

        /// <summary>
        /// True only for country 1 with the Code 1 type selected, and then only while reporting is
        /// on; CheckData and CheckGSPCredentialsForEInvAndEWB use it.
        /// </summary>
        private bool ApplicableGstIndiaLive
        {
            get
            {
                if (Controller.Constants.CompSettings.Country == 1)
                {
                    if (SelectedVatGstItem?.Code == 1) // GST
                        return EnableReporting;
                }
                return false;
            }
        }

        /// <summary>
        /// A blank pin asks the user whether to continue, while a malformed one is a hard stop; for
        /// example "" asks, "12345" or "56000A" fails, and "560001" passes.
        /// </summary>
        private bool CheckPincode(string? pinCode, string type)
        {
            if (Controller.Constants.CompSettings.Country != 1)
                return true;
            pinCode = pinCode ?? "";
            string msg = "";
            bool fieldInvalid = false;
            if (string.IsNullOrWhiteSpace(pinCode))
            {
                msg = type + " Configuration, PIN Code is not specified.";
            }
            else if (pinCode.Length != 6 || !pinCode.All(char.IsDigit))
            {
                msg = type + " Configuration PIN Code must be a 6-digit and  numeric value only.";
                fieldInvalid = true;
            }
            // Empty msg means the pin passed both checks.
            if (string.IsNullOrEmpty(msg)) return true;
            if (fieldInvalid)
            {
                PopupService.Instance.FieldInvalidMsg(msg, "Can't proceed !");
                return false;
            }
            // A missing pin only warns; the user's "Yes" lets the save continue.
            return PopupService.Instance.AskYesNo(msg + " Would you like to Continue?", "Warning !!");
        }

        /// <summary>
        /// A place shorter than 3 non-blank characters, or blank, asks the user whether to
        /// continue; for example "AB" asks and "Pune" passes. Outside country 1 it always passes.
        /// </summary>
        private bool ValidateFromPlaceInput(string? place, string type)
        {
            if (Controller.Constants.CompSettings.Country != 1)
                return true;
            place = place ?? "";
            string msg = "";
            if (string.IsNullOrWhiteSpace(place))
                msg = type + " Configuration Place is not specified.";
            else if (place.Trim().Length < 3)
                msg = type + " Configuration Place must be at least 3 characters.";

            if (string.IsNullOrEmpty(msg)) return true;
            return PopupService.Instance.AskYesNo(msg + " Would you like to Continue?", "Warning !!");
        }
        /// <summary>
        /// Field rules shared by the company and branch saves. Each failure shows a message and
        /// returns false, and the first failing rule ends the check.
        /// </summary>
        private bool CheckData()
        {
            if (EnableReporting)
            {
                // The tax type is required only while reporting is on.
                if (SelectedVatGstItem == null || string.IsNullOrWhiteSpace(SelectedVatGstItem.Name))
                {
                    PopupService.Instance.FieldInvalidMsg("Tax Type can not be left blank !", "Invalid Data !!");
                    return false;
                }
            }
            // Outside country 16, E-Invoice or E-Way Bill requires transport details in local
            // sales to be on.
            if (Controller.Constants.CompSettings.Country != 16)
            {
                if (EInvoiceEnabled || EWayBillEnabled)
                {
                    if (!LocalDeliveryDetails)
                    {
                        PopupService.Instance.FieldInvalidMsg("'Transport Details in Local Sales/Purchase' option can not be set as 'OFF', if 'E-Way Bill/E-Invoice' feature is ON.", "Invalid Data !!");
                        return false;
                    }
                }
            }
            // The HSN length rule applies only when GST reporting applies, a default HSN is
            // entered, and the digit count parses; for example HSN "1234" with "6" fails, while
            // "123456" passes.
            int minDigits;
            if (ApplicableGstIndiaLive && !string.IsNullOrWhiteSpace(DefaultHsn)
                && int.TryParse(DefaultHsnDigit, out minDigits)
                && DefaultHsn.Trim().Length < minDigits)
            {
                PopupService.Instance.FieldInvalidMsg($"Default HSN code should be of minimum {minDigits} digits.", "Invalid Data !!");
                return false;
            }
            // A branch stores this flag as a number, where nonzero means on. Having it on while
            // E-Invoice is off blocks the save for the company and for a branch alike.
            if ((_mainBranch ? Controller.Constants.CompSettings.GenerateEWayBillByIRN
                             : _branchDet.GenEWBBYIRNReq != 0) && !EInvoiceEnabled)
            {
                PopupService.Instance.FieldInvalidMsg("You can't set 'Generate E-Way Bill with E-Invoice/IRN details for B2B & Export Invoices' option as 'ON' in E-Way Bill config., because E-Invoice is not enabled in the company. Please set this option as 'OFF' for configuration saving.", "Invalid Data !!");
                return false;
            }

            // Reaching here means every rule passed.
            return true;
        }
    }
}
