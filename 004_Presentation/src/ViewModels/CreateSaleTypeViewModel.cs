/*
 * Backs a WPF form that creates or modifies one sale-type master, or a purchase-type master for
 * any other master type, in add or modify mode. Property setters act as a rule engine. Changing
 * Region, TaxationType, TaxCalculationType or a few Y/N flags re-runs update methods that rebuild
 * dropdown lists and flip visibility and label properties, and some of those assignments cascade
 * into further setters. Modify mode loads a DTO by name through the sale/purchase master service.
 * Saving runs permission checks, validateInputs, an optional master-series tagging popup that
 * blocks on a nested dispatcher frame, then populateDTO and the service's save or modify call. A
 * multi-tax account popup exchanges its row list and default accounts with the shared
 * _multiTaxAccCol and default-account fields, and the IKeyHandler members drive keyboard save,
 * delete, copy and record navigation.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Policies;

using Controller.BusyObjects;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements IKeyHandler so the host's key handling can call saveRec, deleteRec, copyRec,
    /// prevRec and nextRec, read the Allow flags and InputMode, and show the master-series popup
    /// through IsPopupOpen and CurrentPopupPage.
    /// </summary>
    public class CreateSaleTypeViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Guards against stacked popups. It is set while a warning, success or error popup is open
        /// and cleared in that popup's callback. While it is set, showValidationMessage and the
        /// save result messages drop any further message without showing it.
        /// </summary>
        private bool _isShowingMessage = false;
        /// <summary>
        /// Set once a modify has saved, just before the success popup appears. From then on
        /// validateSaleTypeName returns true without checking, so any name validation that runs
        /// after that point passes without a second popup.
        /// </summary>
        private bool _suppressValidation = false;

        // ── Identity ─────────────────────────────────────────────────────────
        private readonly short    _masterType;          // 13=Sale Type
        /// <summary>
        /// Only the values 1 and 2 are acted on. AllowCopyRec and the navigation handlers test for
        /// 2, and InputMode reports 1 for any value other than 2.
        /// </summary>
        private int               _mode;                // 1=Add, 2=Modify
        /// <summary>
        /// The name the record was loaded under. It is passed to the name validator and to
        /// modifyStPtMaster to identify the stored record, and it is reassigned after prev/next
        /// navigation so that those calls target the record now shown.
        /// </summary>
        private string            _oldName;
        /// <summary>
        /// Stored code of the loaded master, captured only in modify mode. populateDTO sends it as
        /// Code when modifying and 0 when adding, and deleteRec, copyRec and refreshTranExistState
        /// act only when it is positive.
        /// </summary>
        private long              _originalCode = 0;
        /// <summary>
        /// After a successful add this callback receives the new name. If it reports true, the form
        /// closes instead of showing the success popup and clearing for another entry.
        /// </summary>
        private readonly Action<string> _masterReturn;

        // ── Services ──────────────────────────────────────────────────────────
        private readonly STPTMastService         _stptService;
        private readonly MasterValidatorService  _validator;

        // ── Form state ────────────────────────────────────────────────────────
        private bool    _stateCessToBeApplied = false;
        private string _name;
        private string _region;
        private string _type;
        private string _taxationType;
        private string _mrpMode;
        /// <summary>
        /// Held with a trailing percent sign. populateDTO and updateMRPCalcTypeVisibility strip the
        /// sign before parsing, e.g. "100%" becomes 100.
        /// </summary>
        private string _calculateTaxOn      = "100%";
        /// <summary>
        /// Yes/no options are held as the strings "Y" and "N". Every consumer compares against "Y",
        /// so any other value, null included, counts as no.
        /// </summary>
        private string _calcTaxOnMRP        = "N";
        private string _adjustTaxInSalesAcc = "N";
        private string _skipInGST           = "N";
        private string _taxInclPrice        = "N";
        private string _tagSalesAccount;
        private string _accountNameGoods;
        private string _accountNameService;
        private string _cgstAccount;
        private string _sgstAccount;
        private string _invoiceHeading;
        private string _invoiceDescription;
        private string _taxCalculationType;
        private string _rate;
        private string _isECommerceSale   = "N";
        private string _suppliesU95       = "N";
        private string _eCommercePortal;
        private string _freezeTaxSales    = "N";
        private string _freezeTaxReturns  = "N";
        private string _cessPercent;
        private string _addCessPercent;
        // Account names — stored as strings for display
        private List<MultiTaxAccInfo> _multiTaxAccCol = new List<MultiTaxAccInfo>();
        /// <summary>
        /// Records whether a non-empty multi-tax row list is held. It is set on load, on a saved
        /// popup result and on clear.
        /// </summary>
        private bool _mtConfigFound = false;
        /// <summary>
        /// _defSchgAcc and _defAddSchgAcc back CessAccount and AddCessAccount. Together with
        /// _defStateCessAcc they are the default cess account names sent to the multi-tax popup,
        /// written to the DTO by fillAccountConfig, and checked by the fallback branch of
        /// validateMultitaxConfiguration.
        /// </summary>
        private string _defSchgAcc     = "";
        private string _defAddSchgAcc  = "";
        private string _defStateCessAcc = "";
        private string _singleBSForMultiRate = "N";
        // ── Multi-tax popup state ─────────────────────────────────────────
        private bool _isMultiTaxPopupOpen = false;
        /// <summary>
        /// Holds the multi-tax page while it is shown. openMultiTaxAccConfig sets it together with
        /// IsMultiTaxPopupOpen, and closeMultiTaxPopup clears both.
        /// </summary>
        private object _multiTaxPopupPage;
        private string _showDeemedTax = "N";
        private bool _isShowDeemedTaxVisible = false;

        // ── Visibility (rule engine) ──────────────────────────────────────────
        private bool _isRateVisible        = true;
        private bool _isTaxAccountVisible  = true;
        /// <summary>
        /// Turned off by refreshTranExistState when the loaded master already has transactions.
        /// </summary>
        private bool _areOptionsEnabled    = true;
        private string _tranExistMsg       = "";
        private bool _isECommerceSectionVisible = false;
        private bool _isECommercePortalVisible  = false;
        private bool _isMRPCalcTypeVisible      = false;
        private bool _isSGSTVisible             = false;
        private bool _isCessVisible             = false;
        private bool _isAddCessVisible          = false;
        private bool _isCessAccountVisible      = false;
        private bool _isAddCessAccountVisible   = false;
        private bool _isStateCessVisible        = false;
        private bool _isCalcTaxOnMRPVisible     = false;
        private bool _isTaxInclPriceVisible     = false;
        private bool _isCalculateTaxOnVisible   = false;
        private bool _isAdjustTaxInSalesAccVisible = false;
        /// <summary>
        /// These two start true to match the add-mode defaults of "Taxable (Vch. wise)" with
        /// "Single Tax Rate": the calculation selector hides only for item-wise, and freeze tax
        /// shows only for that exact pair.
        /// </summary>
        private bool _isTaxCalculationVisible   = true;
        private bool _isFreezeTaxVisible        = true;
        private bool _isApplyConsolidatedTaxVisible = false;
        private bool _isAccountNamesVisible     = false;
        private bool _isServiceAccountVisible   = false;
        private bool _isTagSalesAccSectionVisible = false;
        private string _titleText;

        // ── Dynamic label properties ──────────────────────────────────────────
        private string _taxAccountLabel           = "CGST Account";
        /// <summary>
        /// These are initial texts only. updateDynamicLabels, called from the constructor and from
        /// every regional update, replaces most of them according to the master type and company
        /// tax settings.
        /// </summary>
        private string _tagSalesAccLabel          = "Tag Sales Acc.";
        private string _freezeTaxSalesLabel       = "Freeze Tax in Sales";
        private string _freezeTaxReturnsLabel     = "Freeze Tax in Returns";
        private string _adjustTaxLabel            = "Adjust Tax in Sales Account";
        private string _skipInGSTLabel            = "Skip in GST Report";
        private string _rateLabel                 = "Rate";
        private string _cessLabel                 = "Cess";
        private string _sgstAccountLabel          = "SGST Account";

        // ── Tag Sales Acc configuration state ─────────────────────────────────
        private bool _isTagSalesMultiAccount     = false;

        // ── Current key value ─────────────────────────────────────────────────
        private bool _keyPressed = false;

        // ── Popup state ───────────────────────────────────────────────────────
        private bool _isPopupOpen        = false;
        /// <summary>
        /// Hosts the master-series tagging page shown by showMasterSeriesGroup.
        /// </summary>
        private object _currentPopupPage;
        /// <summary>
        /// Master series group text. It is loaded from the DTO, replaced by the tagging popup or by
        /// the current user's group in add mode, and copied back into the DTO by populateDTO.
        /// </summary>
        private string _masterSeriesGroupCol = "";
        private string _blockedStatusText = "";
        private bool _isBlockedStatusVisible = false;
        /// <summary>
        /// _masterBlocked is taken from the DTO only in modify mode, while _masterDeactive is taken
        /// from any loaded DTO. Nothing else in this class changes either one, and populateDTO
        /// writes both back as they are.
        /// </summary>
        private bool _masterBlocked = false;
        private bool _masterDeactive = false;
        private string _userDetailsText = "";
        private bool _isUserDetailsVisible = false;

        // ── Constructor ───────────────────────────────────────────────────────
        public CreateSaleTypeViewModel(short mastertype, int mode, string name = "")
        {
            _masterReturn = MasterFormHelper.CaptureReturnCallback();
            _masterType = mastertype;
            _mode       = mode;
            _oldName    = name;

            _stptService  = new STPTMastService();
            _validator    = new MasterValidatorService();

            // Any mode other than 1 is titled Modify. Any master type other than the sale type is
            // titled as a purchase type.
            var modeStr1 = (_mode == 1) ? "Create" : "Modify";
            if (_masterType == MasterConstants.ST_MAST)
                TitleText = modeStr1 + " Sale Type";
            else
                TitleText = modeStr1 + " Purchase Type";

            // Populate tag sales acc list
            TagSalesAcc = new ObservableCollection<string>
            {
                "Single Account", "Multiple Account", "Specify in Vch."
            };

            // Populate region list
            RegionList = new ObservableCollection<string>
            {
                "Local", "Central"
            };
            // Left empty here; the Region setter fills it through updateTypeListBasedOnRegion.
            TypeList = new ObservableCollection<string>();

            TaxationTypeList = new ObservableCollection<string>
            {
                "Taxable (Vch. wise)", "Taxable (item-wise)", "Exempt",
                "Non GST", "Zero Rated", "Reverse Charge"
            };
            // "Composition" is offered for purchase types everywhere, and for sale types only
            // outside India. "Nil Rated" is appended when GST India applies, so the list's length
            // and order depend on these settings.
            if (_masterType != MasterConstants.ST_MAST || CompSettings.Country != COUNTRY.INDIA) TaxationTypeList.Add("Composition");
            if (CompSettings.ApplicableGSTIndia) TaxationTypeList.Add("Nil Rated");

            TaxCalculationTypeList = new ObservableCollection<string>
            {
                "Single Tax Rate", "Multi Tax Rate"
            };
            
            // The two MRP configurations come from CommonFnc's number-to-text conversion.
            // populateDTO converts the choice back and treats configuration 2 as MRPOverNAbove.
            MrpModeList = new ObservableCollection<string>
            {
                CommonFnc.getMRPConfigNum2Str(1), 
                CommonFnc.getMRPConfigNum2Str(2)
            };
            // Add mode starts at configuration 1; loadFieldsFromDTO replaces it from the DTO in
            // modify mode.
            MrpMode = CommonFnc.getMRPConfigNum2Str(1); // Default to Exclusive of Discount

            // Both commands take the command parameter but ignore it.
            SaveCommand = new RelayCommand(save);
            OpenConfigCommand = new RelayCommand(openMultiTaxAccConfig);

            // Set initial visibility for both modes (Add and Modify)
            IsTagSalesAccSectionVisible = (CompSettings.SalePurcAccWith == 0);
            // IsTagSalesAccSectionVisible is set just above, before the add defaults below,
            // because the TagSalesAccount setter reads it to derive IsAccountNamesVisible. The
            // e-commerce section exists only for sale types under GST India.
            IsECommerceSectionVisible = (_masterType == MasterConstants.ST_MAST && CompSettings.ApplicableGSTIndia);

            // Each default runs its setter's rule updates. Region fills TypeList and clears Type.
            // TaxationType triggers updateTaxCalculationTypeList, which finds no previous
            // calculation type and selects the first entry, "Single Tax Rate", before the explicit
            // assignment sets the same value again.
            if (_mode == 1)
            {
                Region = "Local";
                TagSalesAccount = "Single Account";
                TaxationType = "Taxable (Vch. wise)";
                TaxCalculationType = "Single Tax Rate";
                AccountNameService = "Sales";
                Rate = "0";
            }

            // Modify mode loads by name through the string overload. refreshTranExistState must
            // follow the load because it needs the _originalCode captured there.
            if (_mode == 2) loadFieldsFromDTO(_oldName);

            if (_mode == 2) refreshTranExistState();

            // Runs again for both modes. updateApplyConsolidatedTaxVisibility depends on
            // IsTaxCalculationVisible, which the setters above may have changed after their own
            // calls.
            updateDynamicLabels();
            updateApplyConsolidatedTaxVisibility();

            // Initialize Top Menu bar as seen in other masters
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The title string is copied into the menu item once, so later changes to this
                    // view model's TitleText do not reach the menu.
                    TitleText = this.TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };
        }

        public short MastType
        {
            get { return _masterType; }
        }

        // ── Form Properties ───────────────────────────────────────────────────

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        /// <summary>
        /// Setting Region always rebuilds TypeList and blanks Type. Any code that sets both must
        /// set Region first, as loadFieldsFromDTO and clearFields do. The setter then refreshes
        /// tax-account, cess and state-cess visibility.
        /// </summary>
        public string Region
        {
            get => _region;
            set
            {
                _region = value;
                OnPropertyChanged(nameof(Region));
                updateTypeListBasedOnRegion();
                updateRegionalTaxAccountVisibility();
                updateStateCessVisibility();
            }
        }

        public string Type
        {
            get => _type;
            set { _type = value; OnPropertyChanged(nameof(Type)); }
        }

        /// <summary>
        /// onTaxationTypeChanged may itself set TaxCalculationType and TagSalesAccount, and each of
        /// those runs its own updates before updateTaxAccountVisibility runs last.
        /// </summary>
        public string TaxationType
        {
            get => _taxationType;
            set
            {
                _taxationType = value;
                OnPropertyChanged(nameof(TaxationType));
                onTaxationTypeChanged();
                updateTaxAccountVisibility();
            }
        }

        // Helper collections for dropdowns
        public ObservableCollection<string> RegionList { get; set; }
        public ObservableCollection<string> TypeList { get; set; }
        public ObservableCollection<string> TaxationTypeList { get; set; }
        public ObservableCollection<string> TaxCalculationTypeList { get; set; }
        public ObservableCollection<string> MrpModeList { get; set; }

        public string MrpMode
        {
            get => _mrpMode;
            set { _mrpMode = value; OnPropertyChanged(nameof(MrpMode)); }
        }

        /// <summary>Returns the appropriate label for the "normal" INTRA/IMPORT export type.</summary>
        private string normalExportImportCaption =>
            _masterType == MasterConstants.ST_MAST ? "Export(Normal)" : "Import(Normal)";

        /// <summary>
        /// For Local the list is Stock Transfer, Deemed Export (sale types under GST India only)
        /// and Others. For Central it is Stock Transfer, Deemed Export, the export/import caption,
        /// SEZ Unit and Others. Any other non-empty region leaves the list empty. The region
        /// comparisons ignore case.
        /// </summary>
        private void updateTypeListBasedOnRegion()
        {
            TypeList.Clear();
            // Type is cleared before the early return, so an empty region also leaves Type empty.
            Type = string.Empty;

            if (string.IsNullOrEmpty(_region)) return;

            if (_region.Equals("Local", StringComparison.OrdinalIgnoreCase))
            {
                TypeList.Add("Stock Transfer");
                if (_masterType == MasterConstants.ST_MAST && CompSettings.ApplicableGSTIndia) TypeList.Add("Deemed Export");
                TypeList.Add("Others");
            }
            else if (_region.Equals("Central", StringComparison.OrdinalIgnoreCase))
            {
                TypeList.Add("Stock Transfer");
                TypeList.Add("Deemed Export");
                TypeList.Add(normalExportImportCaption);   // Export(Normal) for Sale / Import(Normal) for Purchase
                TypeList.Add("SEZ Unit");
                TypeList.Add("Others");
            }
            // Lets the view discard any filtered view of the Type list that it built from the old
            // entries. Nothing happens when no handler is attached.
            ResetTypeFilterCache?.Invoke();
        }

        public string AccountNameGoods
        {
            get => _accountNameGoods;
            set { _accountNameGoods = value; OnPropertyChanged(nameof(AccountNameGoods)); }
        }

        public string AccountNameService
        {
            get => _accountNameService;
            set { _accountNameService = value; OnPropertyChanged(nameof(AccountNameService)); }
        }

        public string CGSTAccount
        {
            get => _cgstAccount;
            set { _cgstAccount = value; OnPropertyChanged(nameof(CGSTAccount)); }
        }

        public string SGSTAccount
        {
            get => _sgstAccount;
            set { _sgstAccount = value; OnPropertyChanged(nameof(SGSTAccount)); }
        }

        public string InvoiceHeading
        {
            get => _invoiceHeading;
            set { _invoiceHeading = value; OnPropertyChanged(nameof(InvoiceHeading)); }
        }

        public string InvoiceDescription
        {
            get => _invoiceDescription;
            set { _invoiceDescription = value; OnPropertyChanged(nameof(InvoiceDescription)); }
        }

        /// <summary>
        /// Each assignment reruns seven updates, even when the value is unchanged.
        /// updateTagSalesAccountList, one of them, can set TagSalesAccount, which in turn updates
        /// IsAccountNamesVisible and the service account's visibility.
        /// </summary>
        public string TaxCalculationType
        {
            get => _taxCalculationType;
            set
            {
                _taxCalculationType = value;
                OnPropertyChanged(nameof(TaxCalculationType));
                updateRateVisibility();
                updateTaxAccountVisibility();
                updateTagSalesAccountList();
                updateStateCessVisibility();
                updateServiceAccountVisibility();
                updateApplyConsolidatedTaxVisibility();
                updateFreezeTaxVisibility();
            }
        }

        public string Rate
        {
            get => _rate;
            set { _rate = value; OnPropertyChanged(nameof(Rate)); }
        }

        /// <summary>
        /// CalculateTaxOn and CalcTaxOnMRP both feed updateMRPCalcTypeVisibility.
        /// </summary>
        public string CalculateTaxOn
        {
            get => _calculateTaxOn;
            set 
            { 
                _calculateTaxOn = value; 
                OnPropertyChanged(nameof(CalculateTaxOn));
                updateMRPCalcTypeVisibility();
            }
        }

        public string ECommercePortal
        {
            get => _eCommercePortal;
            set { _eCommercePortal = value; OnPropertyChanged(nameof(ECommercePortal)); }
        }

        public string CalcTaxOnMRP
        {
            get => _calcTaxOnMRP;
            set
            {
                _calcTaxOnMRP = value;
                OnPropertyChanged(nameof(CalcTaxOnMRP));
                updateMRPCalcTypeVisibility();
            }
        }

        /// <summary>
        /// "Y" hides the tax account fields through updateTaxAccountVisibility. The flag is also
        /// passed to the multi-tax popup, and it relaxes the per-row tax account checks in
        /// validateMultitaxConfiguration.
        /// </summary>
        public string AdjustTaxInSalesAcc
        {
            get => _adjustTaxInSalesAcc;
            set
            {
                _adjustTaxInSalesAcc = value;
                OnPropertyChanged(nameof(AdjustTaxInSalesAcc));
                updateTaxAccountVisibility();
            }
        }

        public string SkipInGST
        {
            get => _skipInGST;
            set { _skipInGST = value; OnPropertyChanged(nameof(SkipInGST)); }
        }

        /// <summary>
        /// "Y" hides Calculate Tax On through updateCalculateTaxOnVisibility.
        /// </summary>
        public string TaxInclPrice
        {
            get => _taxInclPrice;
            set
            {
                _taxInclPrice = value;
                OnPropertyChanged(nameof(TaxInclPrice));
                updateCalculateTaxOnVisibility();
            }
        }

        /// <summary>
        /// Either e-commerce flag set to "Y" shows the portal field. validateInputs rejects both
        /// being "Y" for sale types under GST India.
        /// </summary>
        public string IsECommerceSale
        {
            get => _isECommerceSale;
            set { _isECommerceSale = value; OnPropertyChanged(nameof(IsECommerceSale)); updateECommercePortalVisibility(); }
        }

        public string SuppliesU95
        {
            get => _suppliesU95;
            set { _suppliesU95 = value; OnPropertyChanged(nameof(SuppliesU95)); updateECommercePortalVisibility(); }
        }

        public string FreezeTaxSales
        {
            get => _freezeTaxSales;
            set { _freezeTaxSales = value; OnPropertyChanged(nameof(FreezeTaxSales)); }
        }

        public string FreezeTaxReturns
        {
            get => _freezeTaxReturns;
            set { _freezeTaxReturns = value; OnPropertyChanged(nameof(FreezeTaxReturns)); }
        }

        public string CessPercent
        {
            get => _cessPercent;
            set { _cessPercent = value; OnPropertyChanged(nameof(CessPercent)); }
        }

        public string AddCessPercent
        {
            get => _addCessPercent;
            set { _addCessPercent = value; OnPropertyChanged(nameof(AddCessPercent)); }
        }

        /// <summary>
        /// Reads and writes the shared default cess account field rather than a backing field of
        /// its own. A value entered here is the one sent to the multi-tax popup and saved by
        /// fillAccountConfig.
        /// </summary>
        public string CessAccount
        {
            get => _defSchgAcc;
            set { _defSchgAcc = value; OnPropertyChanged(nameof(CessAccount)); }
        }

        public string AddCessAccount
        {
            get => _defAddSchgAcc;
            set { _defAddSchgAcc = value; OnPropertyChanged(nameof(AddCessAccount)); }
        }

        public bool IsMultiTaxPopupOpen
        {
            get => _isMultiTaxPopupOpen;
            set { _isMultiTaxPopupOpen = value; OnPropertyChanged(nameof(IsMultiTaxPopupOpen)); }
        }

        public object MultiTaxPopupPage
        {
            get => _multiTaxPopupPage;
            set { _multiTaxPopupPage = value; OnPropertyChanged(nameof(MultiTaxPopupPage)); }
        }

        public string SingleBSForMultiRate
        {
            get => _singleBSForMultiRate;
            set { _singleBSForMultiRate = value; OnPropertyChanged(nameof(SingleBSForMultiRate)); }
        }

        public string ShowDeemedTax
        {
            get => _showDeemedTax;
            set { _showDeemedTax = value; OnPropertyChanged(nameof(ShowDeemedTax)); }
        }

        public bool IsShowDeemedTaxVisible
        {
            get => _isShowDeemedTaxVisible;
            set { _isShowDeemedTaxVisible = value; OnPropertyChanged(nameof(IsShowDeemedTaxVisible)); }
        }

        // ── Visibility properties ─────────────────────────────────────────────
        public bool IsRateVisible
        {
            get => _isRateVisible;
            set { _isRateVisible = value; OnPropertyChanged(nameof(IsRateVisible)); }
        }
        public bool IsTaxAccountVisible
        {
            get => _isTaxAccountVisible;
            set
            {
                _isTaxAccountVisible = value;
                OnPropertyChanged(nameof(IsTaxAccountVisible));
                // IsSGSTAccountVisible is computed from this property and IsSGSTVisible, so both
                // setters raise its change notification as well.
                OnPropertyChanged(nameof(IsSGSTAccountVisible));
            }
        }
        public bool AreOptionsEnabled
        {
            get => _areOptionsEnabled;
            set { _areOptionsEnabled = value; OnPropertyChanged(nameof(AreOptionsEnabled)); }
        }
        public bool IsECommerceSectionVisible
        {
            get => _isECommerceSectionVisible;
            set { _isECommerceSectionVisible = value; OnPropertyChanged(nameof(IsECommerceSectionVisible)); }
        }
        public bool IsECommercePortalVisible
        {
            get => _isECommercePortalVisible;
            set { _isECommercePortalVisible = value; OnPropertyChanged(nameof(IsECommercePortalVisible)); }
        }
        public bool IsMRPCalcTypeVisible
        {
            get => _isMRPCalcTypeVisible;
            set { _isMRPCalcTypeVisible = value; OnPropertyChanged(nameof(IsMRPCalcTypeVisible)); }
        }
        public bool IsSGSTVisible
        {
            get => _isSGSTVisible;
            set { _isSGSTVisible = value; OnPropertyChanged(nameof(IsSGSTVisible)); OnPropertyChanged(nameof(IsSGSTAccountVisible)); }
        }
        /// <summary>Show SGST account only when tax account section is visible (respects Adjust Tax in Sales Acc)</summary>
        public bool IsSGSTAccountVisible => IsTaxAccountVisible && IsSGSTVisible;
        public bool IsCessVisible
        {
            get => _isCessVisible;
            set { _isCessVisible = value; OnPropertyChanged(nameof(IsCessVisible)); }
        }
        public bool IsAddCessVisible
        {
            get => _isAddCessVisible;
            set { _isAddCessVisible = value; OnPropertyChanged(nameof(IsAddCessVisible)); }
        }
        public bool IsCessAccountVisible
        {
            get => _isCessAccountVisible;
            set { _isCessAccountVisible = value; OnPropertyChanged(nameof(IsCessAccountVisible)); }
        }
        public bool IsAddCessAccountVisible
        {
            get => _isAddCessAccountVisible;
            set { _isAddCessAccountVisible = value; OnPropertyChanged(nameof(IsAddCessAccountVisible)); }
        }
        public bool IsStateCessVisible
        {
            get => _isStateCessVisible;
            set { _isStateCessVisible = value; OnPropertyChanged(nameof(IsStateCessVisible)); }
        }
        public bool IsCalcTaxOnMRPVisible
        {
            get => _isCalcTaxOnMRPVisible;
            set { _isCalcTaxOnMRPVisible = value; OnPropertyChanged(nameof(IsCalcTaxOnMRPVisible)); }
        }
        public bool IsTaxInclPriceVisible
        {
            get => _isTaxInclPriceVisible;
            set { _isTaxInclPriceVisible = value; OnPropertyChanged(nameof(IsTaxInclPriceVisible)); }
        }
        public bool IsCalculateTaxOnVisible
        {
            get => _isCalculateTaxOnVisible;
            set { _isCalculateTaxOnVisible = value; OnPropertyChanged(nameof(IsCalculateTaxOnVisible)); }
        }
        public bool IsAdjustTaxInSalesAccVisible
        {
            get => _isAdjustTaxInSalesAccVisible;
            set { _isAdjustTaxInSalesAccVisible = value; OnPropertyChanged(nameof(IsAdjustTaxInSalesAccVisible)); }
        }
        public bool IsApplyConsolidatedTaxVisible
        {
            get => _isApplyConsolidatedTaxVisible;
            set { _isApplyConsolidatedTaxVisible = value; OnPropertyChanged(nameof(IsApplyConsolidatedTaxVisible)); }
        }
        public bool IsAccountNamesVisible
        {
            get => _isAccountNamesVisible;
            // Changing this recomputes IsServiceAccountVisible, which depends on it.
            set { _isAccountNamesVisible = value; OnPropertyChanged(nameof(IsAccountNamesVisible)); updateServiceAccountVisibility(); }
        }

        public bool IsServiceAccountVisible
        {
            get => _isServiceAccountVisible;
            set { _isServiceAccountVisible = value; OnPropertyChanged(nameof(IsServiceAccountVisible)); }
        }

        public bool IsTagSalesAccSectionVisible
        {
            get => _isTagSalesAccSectionVisible;
            set { _isTagSalesAccSectionVisible = value; OnPropertyChanged(nameof(IsTagSalesAccSectionVisible)); }
        }

        public bool IsTaxCalculationVisible
        {
            get => _isTaxCalculationVisible;
            set { _isTaxCalculationVisible = value; OnPropertyChanged(nameof(IsTaxCalculationVisible)); }
        }

        public bool IsFreezeTaxVisible
        {
            get => _isFreezeTaxVisible;
            set { _isFreezeTaxVisible = value; OnPropertyChanged(nameof(IsFreezeTaxVisible)); }
        }

        public string TaxAccountLabel
        {
            get => _taxAccountLabel;
            set { _taxAccountLabel = value; OnPropertyChanged(nameof(TaxAccountLabel)); }
        }

        public string TagSalesAccLabel
        {
            get => _tagSalesAccLabel;
            set { _tagSalesAccLabel = value; OnPropertyChanged(nameof(TagSalesAccLabel)); }
        }
        public string FreezeTaxSalesLabel
        {
            get => _freezeTaxSalesLabel;
            set { _freezeTaxSalesLabel = value; OnPropertyChanged(nameof(FreezeTaxSalesLabel)); }
        }
        public string FreezeTaxReturnsLabel
        {
            get => _freezeTaxReturnsLabel;
            set { _freezeTaxReturnsLabel = value; OnPropertyChanged(nameof(FreezeTaxReturnsLabel)); }
        }
        public string AdjustTaxLabel
        {
            get => _adjustTaxLabel;
            set { _adjustTaxLabel = value; OnPropertyChanged(nameof(AdjustTaxLabel)); }
        }
        public string SkipInGSTLabel
        {
            get => _skipInGSTLabel;
            set { _skipInGSTLabel = value; OnPropertyChanged(nameof(SkipInGSTLabel)); }
        }
        public string RateLabel
        {
            get => _rateLabel;
            set { _rateLabel = value; OnPropertyChanged(nameof(RateLabel)); }
        }
        public string CessLabel
        {
            get => _cessLabel;
            set { _cessLabel = value; OnPropertyChanged(nameof(CessLabel)); }
        }
        public string SGSTAccountLabel
        {
            get => _sgstAccountLabel;
            set { _sgstAccountLabel = value; OnPropertyChanged(nameof(SGSTAccountLabel)); }
        }

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; OnPropertyChanged(nameof(TitleText)); }
        }

        /// <summary>
        /// Declared with new, so it hides any same-named event on the base type. This class raises
        /// it only after a successful delete, while a successful save raises CloseRequested
        /// instead.
        /// </summary>
        public new event EventHandler RequestClose;
        /// <summary>
        /// The view supplies this to move focus to a named control such as "TxtName".
        /// showValidationMessage calls it after the warning is dismissed.
        /// </summary>
        public Action<string> RequestFocusField { get; set; }
        /// <summary>
        /// Raised after an add has been saved and the form cleared for the next entry.
        /// </summary>
        public event EventHandler FocusNameRequested;

        public ObservableCollection<string> TagSalesAcc { get; set; }
        
        /// <summary>
        /// Each set derives two flags. IsTagSalesMultiAccount is true for "Multiple Account".
        /// IsAccountNamesVisible is true only for "Single Account" while the tag section is shown.
        /// Both comparisons ignore case, and a null or empty value sets both flags false.
        /// </summary>
        public string TagSalesAccount
        {
            get => _tagSalesAccount;
            set 
            { 
                _tagSalesAccount = value; 
                OnPropertyChanged(nameof(TagSalesAccount));
                IsTagSalesMultiAccount = !string.IsNullOrEmpty(value) && 
                                         value.Equals("Multiple Account", StringComparison.OrdinalIgnoreCase);
                IsAccountNamesVisible = IsTagSalesAccSectionVisible &&
                                        !string.IsNullOrEmpty(value) &&
                                        value.Equals("Single Account", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>True when tag sales acc = "Multiple Account" → show config button instead of single acc fields</summary>
        public bool IsTagSalesMultiAccount
        {
            get => _isTagSalesMultiAccount;
            set { _isTagSalesMultiAccount = value; OnPropertyChanged(nameof(IsTagSalesMultiAccount)); }
        }

        /// <summary>Visibility for the Multi-Tax Config button row in the Tax section.</summary>
        public Visibility TagSalesConfigVisibility =>
            IsTagSalesMultiAccount ? Visibility.Visible : Visibility.Collapsed;

        public event EventHandler CloseRequested;

        /// <summary>
        /// Set by the view, and called after the Type and Tag Sales Acc lists are rebuilt.
        /// </summary>
        public Action ResetTypeFilterCache { get; set; }
        public Action ResetTagSalesAccFilterCache { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Commands ──────────────────────────────────────────────────────────
        public ICommand SaveCommand { get; }
        public ICommand OpenConfigCommand { get; }

        /// <summary>
        /// Opens the multi-tax account page in the embedded popup. It passes the mode text, the
        /// master type, the region state, whether tags use Multiple Account, whether tax is
        /// adjusted in the sales account, the current row list and the default account names, with
        /// nulls turned into empty strings. Results come back only through onMultiTaxPopupClosed.
        /// </summary>
        private void openMultiTaxAccConfig(object parameter)
        {
            // Determine state from Region: Central Region = Inter-State
            int state = 0; // 0 = Intra-State (Local region), 1 = Inter-State (Central region)
            // The region comparison ignores case; a blank or Local region keeps state 0.
            if (!string.IsNullOrEmpty(Region) && Region.Equals("Central", StringComparison.OrdinalIgnoreCase))
            {
                state = 1; // Inter-State
            }
            var modeStr = (_mode == 2) ? "Modify" : "Add";

            // Check if tag sales acc is Multiple Account
            bool isMultipleTagSales = (TagSalesAccount == "Multiple Account");
            bool adjustTaxInSalesAcc = (AdjustTaxInSalesAcc == "Y");
            
            // Pass current account names from textboxes
            string defaultSalesAccStr   = AccountNameGoods ?? "";
            string defaultCGSTAccStr    = CGSTAccount ?? "";
            string defaultSGSTAccStr    = SGSTAccount ?? "";
            string defaultCessAccStr    = _defSchgAcc ?? "";
            string defaultAddCessAccStr = _defAddSchgAcc ?? "";
            string defaultStateCessAccStr = _defStateCessAcc ?? "";
            string defaultServAccStr    = AccountNameService ?? "";

            var multiTaxPage = new FrmSTPTMultiTaxAcc(modeStr,
                                _masterType, state, isMultipleTagSales, adjustTaxInSalesAcc,
                                _multiTaxAccCol,
                                defaultSalesAccStr, defaultCGSTAccStr, defaultSGSTAccStr,
                                defaultCessAccStr, defaultAddCessAccStr, defaultStateCessAccStr,
                                defaultServAccStr);

            // If the page's DataContext has some other type, no close handler is attached, and the
            // popup stays open until closeMultiTaxPopup is called from elsewhere.
            var vm = multiTaxPage.DataContext as STPTMultiTaxAccViewModel;
            if (vm != null)
            {
                vm.RequestClose += onMultiTaxPopupClosed;
            }

            MultiTaxPopupPage = multiTaxPage;
            IsMultiTaxPopupOpen = true;
        }

        /// <summary>
        /// Detaches itself first, so the closed page's view model no longer references this
        /// handler. Only a save with EntryDone set copies results back. The popup is closed in
        /// every case, including when the sender is not the expected view model.
        /// </summary>
        private void onMultiTaxPopupClosed(object sender, MultiTaxPopupResultEventArgs e)
        {
            var vm = sender as STPTMultiTaxAccViewModel;
            if (vm != null)
            {
                vm.RequestClose -= onMultiTaxPopupClosed;

                if (e.IsSaved && vm.EntryDone)
                {
                    // Read again at close time, so it reflects the tag choice now rather than when
                    // the popup opened. With "Multiple Account" the default tax and cess accounts
                    // are taken; otherwise only the service account is taken, alongside the goods
                    // account.
                    bool isMultipleTagSales = (TagSalesAccount == "Multiple Account");
                    // User clicked Save — pull the collection and default accounts back
                    _multiTaxAccCol = vm.MultiTaxAccCol ?? new List<MultiTaxAccInfo>();
                    // "Config set" = user explicitly saved a non-empty config
                    _mtConfigFound  = _multiTaxAccCol.Count > 0;
                    
                    // Update the text properties with the chosen account names
                    AccountNameGoods = vm.DefaultSalesAccount;
                    if (isMultipleTagSales)
                    {
                        CGSTAccount = vm.DefaultCGSTAccount;
                        // SGST is copied only under GST India. The cess defaults are written
                        // straight to their fields.
                        if (CompSettings.ApplicableGSTIndia)
                            SGSTAccount = vm.DefaultSGSTAccount;
                        _defSchgAcc       = vm.DefaultCessAccount ?? "";
                        _defAddSchgAcc    = vm.DefaultAddCessAccount ?? "";
                        _defStateCessAcc  = vm.DefaultStateCessAccount ?? "";
                    }
                    else
                        AccountNameService= vm.DefaultServiceAccount;
                }
                // If cancelled/closed without saving: discard popup data;
                // ViewModel fields (AccNameGoods etc.) are unchanged
            }

            closeMultiTaxPopup();
        }

        public void closeMultiTaxPopup()
        {
            IsMultiTaxPopupOpen = false;
            MultiTaxPopupPage = null;
        }

        // ── Methods ───────────────────────────────────────────────────────────
        public void loadFieldsFromDTO(STPTMastDTO dto)
        {
            updateUserDetailsLabel(dto); // Must run even if dto is null
            // A null DTO leaves every field as it was, after the user details label has been
            // updated.
            if (dto == null) return;

            // Only modify mode takes the stored code and name. A DTO loaded into an add-mode form,
            // as copyRec does, therefore keeps Code 0 and saves as a new record.
            if (_mode == 2)
            {
                _originalCode = dto.Code;
                _oldName = dto.Name;
            }
            
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";

            Name = dto.Name;
            InvoiceHeading = dto.InvoiceHeading;
            InvoiceDescription = dto.DocumentDescription;

            // Determine Region & Type
            if (dto.Type == 1) // Central
            {
                // Region is set before Type because the Region setter clears Type. The flags are
                // tested in a fixed order, so a DTO with both ExportSalePurchase and StockTransfer
                // set shows the export/import caption.
                Region = "Central";
                if (dto.ExportSalePurchase)
                    Type = normalExportImportCaption;
                else if (dto.StockTransfer)
                    Type = "Stock Transfer";
                else if (dto.SEZUnit)
                    Type = "SEZ Unit";
                else if (dto.DeemedExport)
                    Type = "Deemed Export";
                else
                    Type = "Others";
            }
            else // Local
            {
                // Any stored Type other than 1 is read as Local. Here LocalStkTransfer, not
                // StockTransfer, selects "Stock Transfer".
                Region = "Local";
                if (dto.LocalStkTransfer)
                    Type = "Stock Transfer";
                else if (dto.DeemedExport)
                    Type = "Deemed Export";
                else
                    Type = "Others";
            }

            // Taxation
            if (dto.Taxable) TaxationType = "Taxable (Vch. wise)";
            else if (dto.MultiTax) TaxationType = "Taxable (item-wise)";
            else if (dto.Exempted) TaxationType = "Exempt";
            else if (dto.FirstPointTaxPaid) TaxationType = "Non GST";
            else if (dto.TaxFree) TaxationType = "Zero Rated";
            else if (dto.UnRegDealer) TaxationType = "Reverse Charge";
            else if (dto.LumpSumDealer) TaxationType = "Composition";
            else if (dto.NilRated) TaxationType = "Nil Rated";

            // Tag Sales / Purchase Accounts
            if (dto.SpecifySalePurcAccType == 0) TagSalesAccount = "Single Account";
            else if (dto.SpecifySalePurcAccType == 1) TagSalesAccount = "Multiple Account";
            else TagSalesAccount = "Specify in Vch.";

            // The first tax account feeds the CGST/IGST field and the second feeds the SGST field,
            // whatever the region.
            CGSTAccount = dto.TaxAccName;
            SGSTAccount = dto.TaxAccName1;
            // Purchase types read the purchase account into the same goods field that sale types
            // fill from the sale account.
            if (_masterType == MasterConstants.ST_MAST) AccountNameGoods = dto.SaleAccount;
            else AccountNameGoods = dto.PurchaseAccount;
            AccountNameService = dto.ServiceAccName;
            // A blank service account falls back to the name of a fixed master code, one code for
            // sale types and another for purchase types. It becomes empty when that lookup returns
            // null.
            if (string.IsNullOrWhiteSpace(AccountNameService))
                AccountNameService = new MasterService().MasterCode2Name(_masterType == MasterConstants.ST_MAST ? 4 : 5) ?? "";

            // Rate
            if (dto.Type == 0 /* LOCAL */)
            {
                // Local: TaxPercent is CGST, TaxPercent1 is SGST
                Rate = (dto.TaxPercent + dto.TaxPercent1).ToString();
            }
            else
            {
                // Central: TaxPercent holds IGST
                Rate = (dto.TaxPercent).ToString();
            }

            // Prices
            CalcTaxOnMRP = dto.TaxOnMRP ? "Y" : "N";
            // MRPOverNAbove maps to configuration 2 and otherwise to 1, the reverse of
            // populateDTO.
            MrpMode = CommonFnc.getMRPConfigNum2Str(dto.MRPOverNAbove ? 2 : 1);
            AdjustTaxInSalesAcc = dto.AdjustTaxInSalesAcc ? "Y" : "N";
            SkipInGST = dto.SkipInVAT ? "Y" : "N";
            TaxInclPrice = dto.TaxInclusive ? "Y" : "N";
            // The stored number is shown with a percent sign, e.g. 100 becomes "100%" and 62.5
            // becomes "62.5%".
            CalculateTaxOn = dto.PercentOfAmount.ToString() + "%";
            ShowDeemedTax = dto.ShowDeemedTax ? "Y" : "N";

            // E-Commerce & Freeze
            IsECommerceSale = dto.ApplicableForECommerce ? "Y" : "N";
            SuppliesU95 = dto.AppForECommSuppliesUnderSec9_5 ? "Y" : "N";
            ECommercePortal = dto.EComPortalName;
            FreezeTaxSales = dto.FreezeTaxInSalePurchase ? "Y" : "N";
            FreezeTaxReturns = dto.FreezeTaxInSRPR ? "Y" : "N";

            // Cess / Surcharge
            CessPercent = dto.SchgPercent.ToString();
            AddCessPercent = dto.AddSchgPercent.ToString();
            CessAccount = dto.SchgAccName ?? "";
            AddCessAccount = dto.AddSchgAccName ?? "";
            // The state cess default has no bound property and is held only in the field.
            _defStateCessAcc = dto.StateCessAccName ?? "";

            // Multi-tax Configuration
            if (dto.MultiTaxAccConfig != null && dto.MultiTaxAccConfig.Count > 0)
            {
                // The loaded list becomes the shared row list, and each row's account names are
                // resolved to codes. validateMultitaxConfiguration treats code 0 as an invalid
                // account, so a row whose name resolves to 0 fails on save.
                _multiTaxAccCol = dto.MultiTaxAccConfig;
                _mtConfigFound = true;

                foreach (var mt in _multiTaxAccCol)
                {
                    mt.SalePurcAccCode    = MasterHelper.MasterName2CodeIfExist(mt.AccName, MasterType.ACCOUNT_MASTER);
                    mt.TaxAccCode         = MasterHelper.MasterName2CodeIfExist(mt.TaxAccName, MasterType.ACCOUNT_MASTER);
                    mt.TaxAccCode1        = MasterHelper.MasterName2CodeIfExist(mt.TaxAccName1, MasterType.ACCOUNT_MASTER);
                    mt.SchgAccCode        = MasterHelper.MasterName2CodeIfExist(mt.SchgAccName, MasterType.ACCOUNT_MASTER);
                    mt.AddSchgAccCode     = MasterHelper.MasterName2CodeIfExist(mt.AddSchgAccName, MasterType.ACCOUNT_MASTER);
                    mt.StateCessAccCode   = MasterHelper.MasterName2CodeIfExist(mt.StateCessAccName, MasterType.ACCOUNT_MASTER);
                }
            }
            else
            {
                _multiTaxAccCol = new List<MultiTaxAccInfo>();
                _mtConfigFound = false;
            }
            
            SingleBSForMultiRate = dto.SingleBSForMultiRate ? "Y" : "N";

            // Determine Calc Type
            if (dto.TaxPercent == 0 && (dto.Taxable || dto.MultiTax))
            {
                // Taxable or item-wise masters stored with TaxPercent 0 are read as Multi Tax
                // Rate, matching fillTaxPercentage, which stores 0 for that choice. Exempt with 0,
                // for example, stays Single Tax Rate. This assignment overrides the value chosen
                // when TaxationType was set above.
                TaxCalculationType = "Multi Tax Rate";
            }
            else
            {
                TaxCalculationType = "Single Tax Rate";
            }
            // These lists are rebuilt after TaxCalculationType is set, so the loaded value stays
            // selected if the new list allows it. Otherwise it falls back to the list's first entry.
            updateTaxCalculationTypeList();
            updateTagSalesAccountList();

            // Force visibility updates for both mode and reactive properties
            updateRateVisibility();
            updateTaxAccountVisibility();
            updateECommercePortalVisibility();
            updateMRPCalcTypeVisibility();

            // Re-evaluate state-dependent tax account visibility after all fields populated
            updateStateCessVisibility();

            if (_mode == 2)
            {
                _masterBlocked = dto.MasterBlocked;
            }
            _masterDeactive = dto.MasterDeactive;
            UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
        }

        /// <summary>
        /// A name that returns no DTO leaves the form unchanged, with no message.
        /// </summary>
        private void loadFieldsFromDTO(string name)
        {
            STPTMastDTO dto = _stptService.getStPtMasterByName(_masterType, name);
            if (dto != null) loadFieldsFromDTO(dto);
        }

        /// <summary>
        /// Builds the DTO from the current property values; the fill methods then add accounts,
        /// type flags, taxation flags and percentages. fillAccountConfig must run before
        /// fillTaxPercentage because it sets dto.Type from Region, and dto.Type decides how the
        /// rate is split.
        /// </summary>
        private STPTMastDTO populateDTO()
        {
            // Unparsable cess percents save as 0, and an unparsable Calculate Tax On saves as 100.
            // ShowDeemedTax is saved as true only while its checkbox is visible.
            var dto = new STPTMastDTO
            {
                MasterType    = _masterType,
                Name          = Name,
                Code          = (_mode == 2) ? _originalCode : 0,
                VATGSTType    = CompSettings.SalesTaxType,
                InvoiceHeading     = this.InvoiceHeading,
                DocumentDescription= this.InvoiceDescription,

                // Pricing & E-Commerce
                TaxOnMRP    = (CalcTaxOnMRP == "Y"),
                MRPOverNAbove = (CommonFnc.getMRPConfigStr2Num(MrpMode) == 2),
                TaxInclusive = (TaxInclPrice == "Y"),
                SkipInVAT   = (SkipInGST == "Y"),
                ApplicableForECommerce    = (IsECommerceSale == "Y"),
                AppForECommSuppliesUnderSec9_5 = (SuppliesU95 == "Y"),
                EComPortalName            = this.ECommercePortal,
                PercentOfAmount           = double.TryParse(CalculateTaxOn.Replace("%",""), out double pa) ? pa : 100,
                FreezeTaxInSalePurchase   = (FreezeTaxSales == "Y"),
                FreezeTaxInSRPR           = (FreezeTaxReturns == "Y"),

                // Cess / Surcharge
                SchgPercent    = double.TryParse(CessPercent, out double sp) ? sp : 0,
                AddSchgPercent = double.TryParse(AddCessPercent, out double adp) ? adp : 0,
                SingleBSForMultiRate = (this.SingleBSForMultiRate == "Y"),
                AdjustTaxInSalesAcc = (AdjustTaxInSalesAcc == "Y"),
                ShowDeemedTax = (IsShowDeemedTaxVisible && ShowDeemedTax == "Y"),
            };
            
            fillAccountConfig(dto);
            fillTypeAndTransferFlags(dto);
            fillTaxationFlags(dto);
            fillTaxPercentage(dto);

            // Preserve blocked/deactive state across modify saves
            dto.MasterBlocked = _masterBlocked;
            dto.MasterDeactive = _masterDeactive;
            
            dto.MasterSeriesGroup = MasterSeriesGroupCol;

            return dto;
        }

        /// <summary>
        /// Local stores half the rate in each of the two percentages, and Central stores the whole
        /// rate in the first. Rate "18" saves 9 and 9 locally, or 18 and 0 centrally, and
        /// loadFieldsFromDTO sums them back to "18". Multi Tax Rate stores 0 and 0.
        /// </summary>
        private void fillTaxPercentage(STPTMastDTO dto)
        {
            if (TaxCalculationType == "Multi Tax Rate")
            {
                dto.TaxPercent = 0;
                dto.TaxPercent1 = 0;
            }
            else
            {
                // TryParse writes 0 on failure, so a blank or non-numeric Rate saves as zero tax.
                double.TryParse(Rate, out double rateVal);
                
                if (dto.Type == 0) // LOCAL
                {
                    dto.TaxPercent = rateVal / 2.0; // CGST
                    dto.TaxPercent1 = rateVal / 2.0;  // SGST
                }
                else // CENTRAL
                {
                    dto.TaxPercent = rateVal; // IGST
                    dto.TaxPercent1 = 0;
                }
            }
            // Tax account names are written whatever the calculation type.
            dto.TaxAccName = CGSTAccount;
            dto.TaxAccName1 = SGSTAccount;
        }

        /// <summary>
        /// Public so that the view can check the name on its own. A blank name fails first. Any
        /// failure from the master validator is reported as "Master already exists." with focus
        /// sent to the name box.
        /// </summary>
        public bool validateSaleTypeName()
        {
            if (_suppressValidation) return true;   // modify-save in progress — no re-validation
            if (string.IsNullOrWhiteSpace(Name))
            {
                showValidationMessage("Master name is blank.", "TxtName");
                return false;
            }

            string errMsg;
            if (!_validator.validateMasterName(_masterType, Name, _oldName, _mode, 0, out errMsg, "Name"))
            {
                showValidationMessage("Master already exists.", "TxtName");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so each save attempt shows at
        /// most one warning. The order is name, tag section, region, type, calculation type,
        /// e-commerce rules, nonzero rate, account-name existence, then multi-tax configuration.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateSaleTypeName()) return false;

            // Account name fields are only present in the UI when the tag sales acc section is visible.
            // When hidden, skip mandatory account checks.
            if (IsTagSalesAccSectionVisible)
            {
                if (string.IsNullOrWhiteSpace(TagSalesAccount))
                {
                    showValidationMessage("Please select Tag Sales Account configuration.", "TxtTagSalesAcc");
                    return false;
                }

                // The goods account is mandatory only while the single-account fields are shown,
                // and the service account only while it is shown as well.
                if (IsAccountNamesVisible)
                {
                    if (string.IsNullOrWhiteSpace(AccountNameGoods))
                    {
                        showValidationMessage("Please select Account Name (Goods).", "TxtAccountNameGoods");
                        return false;
                    }
                    if (IsServiceAccountVisible && string.IsNullOrWhiteSpace(AccountNameService))
                    {
                        showValidationMessage("Please select Account Name (Service).", "TxtAccountNameService");
                        return false;
                    }
                }
            }

            // Region and Type are both required. Changing Region blanks Type, so a changed region
            // needs a new type.
            if (string.IsNullOrWhiteSpace(Region))
            {
                showValidationMessage("Please select a Region.", "TxtRegion");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Type))
            {
                showValidationMessage("Please select a Type.", "TxtType");
                return false;
            }

            if (string.IsNullOrWhiteSpace(TaxCalculationType))
            {
                showValidationMessage("Please select Tax Calculation type.", "TxtTaxCalculationType");
                return false;
            }

            // Both e-commerce rules apply only to sale types under GST India. Supplies notified
            // u/s 9(5) must also be Exempt.
            if (CompSettings.ApplicableGSTIndia && _masterType == MasterConstants.ST_MAST)
            {
                if (IsECommerceSale == "Y" && SuppliesU95 == "Y")
                {
                    showValidationMessage(
                        "Select either 'Sales through E-Commerce Portal' or 'Supplies notified u/s 9(5)' option",
                        "TxtIsECommerceSale");
                    return false;
                }
                if (SuppliesU95 == "Y" && TaxationType != "Exempt")
                {
                    showValidationMessage(
                        "Taxation Type must be 'Exempt', as Sale Type belongs to 'Supplies notified u/s 9(5)'.",
                        "TxtTaxationType");
                    return false;
                }
            }

            // The rate must parse and be nonzero only for Vch.-wise taxable, single-rate masters
            // with the rate shown; "0", "" and "abc" all fail. Under GST type the check runs only
            // when the region is Local or Central.
            if (TaxationType == "Taxable (Vch. wise)" && TaxCalculationType == "Single Tax Rate" && IsRateVisible)
            {
                if ((CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE))
                {
                    if ((Region == "Local") && (!double.TryParse(Rate, out double rVat) || rVat == 0))
                    {
                        showValidationMessage("Tax Rate percentage can not be zero.", "TxtRate");
                        return false;
                    }
                    else if (Region == "Central" && (!double.TryParse(Rate, out double rCentralVat) || rCentralVat == 0))
                    {
                        showValidationMessage("Tax Rate percentage can not be zero.", "TxtRate");
                        return false;
                    }
                }
                else
                {
                    if (!double.TryParse(Rate, out double rGst) || rGst == 0)
                    {
                        showValidationMessage("Tax Rate percentage can not be zero.", "TxtRate");
                        return false;
                    }
                }
            }

            // These are existence checks on names. Each one skips fields that are hidden or blank,
            // since whether a field is required is settled above.
            if (!validateAccountNameGoods()) return false;
            if (!validateAccountNameService()) return false;
            if (!validateCGSTAccount()) return false;
            if (!validateSGSTAccount()) return false;
            if (!validateECommercePortal()) return false;

            // Multi-Tax Rate / Multi-Tax Acc Detail(Item Wise) validation
            if (!validateMultitaxConfiguration()) return false;

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }

        /// <summary>
        /// Shows a warning unless one is already open, in which case the new message is dropped.
        /// After dismissal it asks the view to focus the named field. Multi-tax messages pass no
        /// field, so focus does not move.
        /// </summary>
        private void showValidationMessage(string validationError, string focusFieldName = null)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", validationError, () =>
                {
                    _isShowingMessage = false;
                    if (!string.IsNullOrEmpty(focusFieldName))
                    {
                        RequestFocusField?.Invoke(focusFieldName);
                    }
                });
            }
        }

        /// <summary>
        /// Permission checks come first, and each aborts on failure. Validation follows, then the
        /// master-series tagging step, which may show a popup and wait. Only when all pass is the
        /// DTO built and sent to the service.
        /// </summary>
        private void save(object obj)
        {
            // canCreate and canModify return a delegate, which is invoked here to get the answer.
            if (_mode == 1 && !MasterPolicy.canCreate(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !MasterPolicy.canModify(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            // Returns silently when the rights check fails.
            if (_mode == 2 && !HoBoMasterRights.canSaveModify(_masterType, _oldName)) return;

            if (!validateInputs()) return;

            if (!validateAgainstDataSource()) return;

            // Returns false only when the tagging popup was shown and closed without saving, which
            // cancels the save.
            if(!showMasterSeriesGroup())
                return;

            STPTMastDTO dto = populateDTO();
            bool success = false;
            string errMsg = "";

            if (_mode == 1)
            {
                success = _stptService.saveStPtMaster(dto, ref errMsg);
            }
            else if (_mode == 2)
            {
                // Modify identifies the stored record by the old name, while the DTO carries the
                // possibly edited Name.
                success = _stptService.modifyStPtMaster(_masterType, _oldName, dto, ref errMsg);
            }

            // In modify mode a success turns off name validation and closes the form after the
            // success popup. In add mode the creation callback gets the first chance: if it
            // reports true the form closes at once, otherwise the success popup clears the form
            // and refocuses the name.
            if (success)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    if (_mode == 2)
                    {
                        _suppressValidation = true;
                        PopupService.Instance.ShowSuccess("Success", "Modified successfully.", () =>
                        {
                            _isShowingMessage = false;
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                        });
                    }
                    else
                    {
                        // Released at once in add mode, so the success popup below is shown
                        // without the guard held.
                        _isShowingMessage = false;
                        if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, this.Name))
                        {
                            CloseRequested?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            PopupService.Instance.ShowSuccess("Success", "Saved successfully.", () =>
                            {
                                clearFields();
                                FocusNameRequested?.Invoke(this, EventArgs.Empty);
                            });
                        }
                    }
                }
            }
            else
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    // The service's error text is appended to the failure message.
                    PopupService.Instance.ShowError("Error", "Failed to Save: " + errMsg, () => { _isShowingMessage = false; });
                }
            }
        }

        /// <summary>
        /// Restores the add-mode defaults. Each assignment runs its setter, so the type list,
        /// calculation type list, tag list and visibility flags are rebuilt along the way. The
        /// multi-tax rows and default cess accounts are reset through their fields at the end.
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty;
            // Region is set before Type; the Region setter clears Type in any case.
            Region = "Local";
            Type = null;
            TaxationType = "Taxable (Vch. wise)";
            TagSalesAccount = "Single Account";
            AccountNameGoods = string.Empty;
            AccountNameService = "Sales";
            CGSTAccount = string.Empty;
            SGSTAccount = string.Empty;
            InvoiceHeading = string.Empty;
            InvoiceDescription = string.Empty;
            TaxCalculationType = "Single Tax Rate";
            Rate = "0";
            CalculateTaxOn = "100%";
            CalcTaxOnMRP = "N";
            MrpMode = CommonFnc.getMRPConfigNum2Str(1);
            AdjustTaxInSalesAcc = "N";
            SkipInGST = "N";
            TaxInclPrice = "N";
            ShowDeemedTax = "N";
            IsECommerceSale = "N";
            SuppliesU95 = "N";
            ECommercePortal = string.Empty;
            FreezeTaxSales = "N";
            FreezeTaxReturns = "N";
            CessPercent = string.Empty;
            AddCessPercent = string.Empty;
            SingleBSForMultiRate = "N";
            
            _multiTaxAccCol = new List<MultiTaxAccInfo>();
            _mtConfigFound = false;
            _defSchgAcc = "";
            _defAddSchgAcc = "";
            _defStateCessAcc = "";
        }

        /// <summary>
        /// The tag choice maps to 0, 1 or 2, the inverse of loadFieldsFromDTO; any other text
        /// leaves the DTO's value as this method found it. An empty row list is saved as null
        /// rather than as an empty list. dto.Type is set only for Local (0) or Central (1).
        /// </summary>
        private void fillAccountConfig(STPTMastDTO dto)
        {
            if (TagSalesAccount == "Single Account") 
                dto.SpecifySalePurcAccType = 0;
            else if (TagSalesAccount == "Multiple Account") 
                dto.SpecifySalePurcAccType = 1;
            else if (TagSalesAccount == "Specify in Vch.") 
                dto.SpecifySalePurcAccType = 2;
            
            // The goods account goes to the sale or the purchase account field by master type; the
            // service account is written for both.
            if (_masterType == MasterConstants.ST_MAST)
            {
                dto.SaleAccount = AccountNameGoods ?? "";
                dto.ServiceAccName = AccountNameService ?? "";
            }
            else
            {
                dto.PurchaseAccount = AccountNameGoods ?? "";
                dto.ServiceAccName = AccountNameService ?? "";
            }

            dto.SchgAccName = _defSchgAcc ?? "";
            dto.AddSchgAccName = _defAddSchgAcc ?? "";
            dto.StateCessAccName = _defStateCessAcc ?? "";
            
            if (_multiTaxAccCol != null && _multiTaxAccCol.Count > 0)
            {
                dto.MultiTaxAccConfig = _multiTaxAccCol;
            }
            else
            {
                dto.MultiTaxAccConfig = null;
            }

            if (Region == "Local")
            {
                dto.Type = 0; // Local
            }
            else if (Region == "Central")
            {
                dto.Type = 1; // Central
            }
        }

        /// <summary>
        /// Clears the export, high-sea, stock transfer, in-transit and local stock transfer flags,
        /// then sets one flag from the Type text. Matching on Type is case-sensitive, and both
        /// export captions are accepted for Central. "Others" or an unlisted type sets nothing.
        /// </summary>
        private void fillTypeAndTransferFlags(STPTMastDTO dto)
        {
            dto.ExportSalePurchase   = false;
            dto.ExportHighSeaSalePurc= false;
            dto.StockTransfer        = false;
            dto.SaleInTransit        = false;
            dto.LocalStkTransfer     = false;

            if (string.IsNullOrWhiteSpace(Type)) return;

            if (string.Equals(Region, "Central", StringComparison.OrdinalIgnoreCase))
            {
                switch (Type)
                {
                    case "Export(Normal)":
                    case "Import(Normal)": 
                        dto.ExportSalePurchase = true; 
                        break;
                    // Central uses StockTransfer and Local uses LocalStkTransfer, mirroring how
                    // loadFieldsFromDTO reads them back.
                    case "Stock Transfer":
                        dto.StockTransfer = true;
                        break;
                    case "SEZ Unit": dto.SEZUnit = true; break;
                    case "Deemed Export": dto.DeemedExport = true; break;
                }
            }
            else if (string.Equals(Region, "Local", StringComparison.OrdinalIgnoreCase))
            {
                switch (Type)
                {
                    case "Stock Transfer":
                        dto.LocalStkTransfer = true;
                        break;
                    case "Deemed Export": dto.DeemedExport = true; break;
                }
            }
        }

        /// <summary>
        /// Clears all nine flags, then sets the one matching the taxation type, the reverse of the
        /// load mapping. RegDealer is never set here, and a blank or unknown type leaves every flag
        /// false.
        /// </summary>
        private void fillTaxationFlags(STPTMastDTO dto)
        {
            dto.FirstPointTaxPaid = false;
            dto.Exempted          = false;
            dto.MultiTax          = false;
            dto.RegDealer         = false;
            dto.UnRegDealer       = false;
            dto.TaxFree           = false;
            dto.LumpSumDealer     = false;
            dto.Taxable           = false;
            dto.NilRated          = false;

            if (string.IsNullOrWhiteSpace(TaxationType)) return;

            switch (TaxationType)
            {
                case "Taxable (Vch. wise)": dto.Taxable = true; break;
                case "Taxable (item-wise)": dto.MultiTax = true; break;
                case "Exempt":              dto.Exempted = true; break;
                case "Non GST":             dto.FirstPointTaxPaid = true; break;
                case "Zero Rated":          dto.TaxFree = true; break;
                case "Reverse Charge":      dto.UnRegDealer = true; break;
                case "Composition":         dto.LumpSumDealer = true; break;
                case "Nil Rated":           dto.NilRated = true; break;
            }
        }

        /// <summary>
        /// Queued at Background priority, so navigation runs after the dispatcher has handled
        /// pending higher-priority work. Nothing happens when there is no page to go back to.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        // ── Freeze tax visibility: Taxable (Vch. wise) with single tax rate only ────
        private void updateFreezeTaxVisibility()
        {
            IsFreezeTaxVisible = (TaxationType == "Taxable (Vch. wise)" && TaxCalculationType == "Single Tax Rate");
        }

        /// <summary>
        /// A blank type resets the calculation selector, freeze tax, rate and calculation list.
        /// Otherwise deemed tax applies to Exempt, Zero Rated, Non GST and Nil Rated, and is forced
        /// to "N" when hidden so a stale "Y" is not kept. The list updates may change
        /// TaxCalculationType and TagSalesAccount, whose setters run their own updates before the
        /// remaining calls.
        /// </summary>
        private void onTaxationTypeChanged()
        {
            if (string.IsNullOrWhiteSpace(TaxationType))
            {
                IsShowDeemedTaxVisible = false;
                IsTaxCalculationVisible = true;
                updateFreezeTaxVisibility();
                updateRateVisibility();
                updateTaxCalculationTypeList();
                return;
            }

            IsShowDeemedTaxVisible = (TaxationType == "Exempt" || TaxationType == "Zero Rated" || TaxationType == "Non GST" || TaxationType == "Nil Rated");
            if (!IsShowDeemedTaxVisible) ShowDeemedTax = "N";

            // Item-wise hides the calculation type selector and is the only type that shows the
            // MRP, tax-inclusive and adjust-tax options.
            bool isMultiTax = (TaxationType == "Taxable (item-wise)");

            // Tax type "Taxable (item-wise)" hides Tax Calc Type entirely (shows Multi Tax Rate only)
            IsTaxCalculationVisible = !isMultiTax;
            updateFreezeTaxVisibility();

            // MRP, Tax Incl, Adjust Tax show only for "Taxable (item-wise)"
            IsCalcTaxOnMRPVisible = isMultiTax;
            IsTaxInclPriceVisible = isMultiTax;
            IsAdjustTaxInSalesAccVisible = isMultiTax;
            updateCalculateTaxOnVisibility();

            updateRateVisibility();
            updateTaxCalculationTypeList();
            updateTagSalesAccountList();
            updateTaxAccountVisibility();
            updateServiceAccountVisibility();
            updateStateCessVisibility();
            updateApplyConsolidatedTaxVisibility();
        }

        private void updateCalculateTaxOnVisibility()
        {
            bool isMultiTax = (TaxationType == "Taxable (item-wise)");
            IsCalculateTaxOnVisible = isMultiTax && TaxInclPrice != "Y";
        }

        /// <summary>
        /// Requires India, GST tax type, Multi Tax Rate and a visible calculation selector.
        /// Item-wise hides that selector, so item-wise masters never show this option.
        /// </summary>
        private void updateApplyConsolidatedTaxVisibility()
        {
            bool isIndia      = CompSettings.Country == COUNTRY.INDIA;
            bool isInterState = CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE;
            bool isMultiRate  = (TaxCalculationType == "Multi Tax Rate");

            IsApplyConsolidatedTaxVisible = isIndia && isInterState && isMultiRate && IsTaxCalculationVisible;
        }

        /// <summary>
        /// Item-wise offers only Multi Tax Rate, Vch.-wise offers both rates, and every other type
        /// offers only Single Tax Rate. The previous choice is captured before the list is cleared
        /// and kept if still offered; otherwise the first entry is chosen. Switching a Vch.-wise,
        /// single-rate master to item-wise therefore selects Multi Tax Rate. Every path assigns
        /// TaxCalculationType and runs its setter cascade.
        /// </summary>
        private void updateTaxCalculationTypeList()
        {
            string prevCalcType = TaxCalculationType;
            TaxCalculationTypeList.Clear();

            if (TaxationType == "Taxable (item-wise)")
            {
                TaxCalculationTypeList.Add("Multi Tax Rate");
            }
            else if (TaxationType == "Taxable (Vch. wise)")
            {
                TaxCalculationTypeList.Add("Single Tax Rate");
                TaxCalculationTypeList.Add("Multi Tax Rate");
            }
            else
            {
                TaxCalculationTypeList.Add("Single Tax Rate");
                if (prevCalcType == "Multi Tax Rate")
                {
                    TaxCalculationType = "Single Tax Rate";
                    return;
                }
            }

            if (TaxCalculationTypeList.Contains(prevCalcType))
                TaxCalculationType = prevCalcType;
            else
                TaxCalculationType = TaxCalculationTypeList[0];
        }

        /// <summary>
        /// Rate is hidden for Multi Tax Rate and for the six non-taxable taxation types. It is
        /// shown for a blank taxation type or for either taxable type under Single Tax Rate.
        /// </summary>
        private void updateRateVisibility()
        {
            if (TaxCalculationType == "Multi Tax Rate")
            {
                IsRateVisible = false;
                return;
            }

            if (string.IsNullOrWhiteSpace(TaxationType))
            {
                IsRateVisible = true;
                return;
            }

            bool hideRate = (TaxationType == "Exempt" || TaxationType == "Non GST" 
                            || TaxationType == "Zero Rated" || TaxationType == "Reverse Charge" 
                            || TaxationType == "Composition" || TaxationType == "Nil Rated");
            
            IsRateVisible = !hideRate;
        }

        /// <summary>
        /// Only item-wise offers Multiple Account; every other taxation type, blank included,
        /// offers Single Account and Specify in Vch. A prior Multiple Account that is no longer
        /// offered falls back to Single Account and returns without resetting the view's filter
        /// cache. Otherwise the prior choice is kept if listed, or becomes Single Account.
        /// </summary>
        private void updateTagSalesAccountList()
        {
            string prevTag = TagSalesAccount;
            TagSalesAcc.Clear();
            bool isExemptLike = false;

            if (TaxationType == "Exempt" || TaxationType == "Non GST"
                || TaxationType == "Zero Rated" || TaxationType == "Reverse Charge"
                || TaxationType == "Composition" || TaxationType == "Nil Rated")
            {
                isExemptLike = true;
            }

            if (TaxationType != "Taxable (item-wise)")
            {
                isExemptLike = true;
            }

            if (isExemptLike)
            {
                TagSalesAcc.Add("Single Account");
                TagSalesAcc.Add("Specify in Vch.");
                if (prevTag == "Multiple Account") { TagSalesAccount = "Single Account"; return; }
            }
            else
            {
                TagSalesAcc.Add("Single Account");
                TagSalesAcc.Add("Multiple Account");
                TagSalesAcc.Add("Specify in Vch.");
            }

            if (TagSalesAcc.Contains(prevTag)) TagSalesAccount = prevTag;
            else TagSalesAccount = "Single Account";
            ResetTagSalesAccFilterCache?.Invoke();
        }

        private void updateServiceAccountVisibility()
        {
            // Mirror Service Account visibility to master account names visibility combined with multi-tax calculation type
            IsServiceAccountVisible = IsAccountNamesVisible && 
                                      TaxCalculationType == "Multi Tax Rate" && 
                                      TaxationType != "Taxable (item-wise)";
        }

        /// <summary>
        /// "Y" for Adjust Tax hides the tax account fields and returns before the regional update,
        /// so the tax account label and cess flags keep their last values. Otherwise only item-wise
        /// shows the tax account fields.
        /// </summary>
        private void updateTaxAccountVisibility()
        {
            if (AdjustTaxInSalesAcc == "Y") 
            { 
                IsTaxAccountVisible = false; 
                return; 
            }

            IsTaxAccountVisible = (TaxationType == "Taxable (item-wise)");
            updateRegionalTaxAccountVisibility();
        }

        /// <summary>
        /// By region, sets SGST visibility and the tax account label: CGST for Local, IGST for
        /// Central. It then recomputes the cess flags and refreshes the labels.
        /// </summary>
        private void updateRegionalTaxAccountVisibility()
        {
            if (string.IsNullOrWhiteSpace(Region))
            {
                IsSGSTVisible = false;
                TaxAccountLabel = "CGST Account";
                IsCessVisible = false;
                IsAddCessVisible = false;
                IsCessAccountVisible = false;
                IsAddCessAccountVisible = false;
                return;
            }

            bool isLocal = false;
            if (Region.Equals("Local", StringComparison.OrdinalIgnoreCase))
            {
                IsSGSTVisible = true;
                TaxAccountLabel = "CGST Account";
                isLocal = true;
            }
            else if (Region.Equals("Central", StringComparison.OrdinalIgnoreCase))
            {
                IsSGSTVisible = false;
                TaxAccountLabel = "IGST Account";
            }

            // A region that is neither Local nor Central leaves SGST visibility and the label as
            // they were, but the cess flags are still recomputed, treating the region as
            // non-local.
            bool isSingleRate = (TaxCalculationType == "Single Tax Rate");
            bool isSingleTagSales = (TagSalesAccount == "Single Account");
            bool isItemWise = (TaxationType == "Taxable (item-wise)");
            bool isTaxableVch = (TaxationType == "Taxable (Vch. wise)");

            // Cess and Add-Cess: visible for local region by default,
            // central region only when surcharge applies on central.
            // Shown only for single-rate "Taxable (Vch. wise)" type.
            
            IsCessVisible = (isTaxableVch && isSingleRate && CompSettings.STSurcharge
                             && (isLocal || CompSettings.SurchargeApplyOnCentral));
            // For example, a Central, Vch.-wise, single-rate master with surcharge on shows Cess
            // only if SurchargeApplyOnCentral is set. Add Cess ignores region and needs only the
            // additional cess setting.
            IsAddCessVisible = (isTaxableVch && isSingleRate && CompSettings.SurchargeEnableAddCess);

            // Item-wise: cess per item sub-account; central only when SurchargeApplyOnCentral
            IsCessAccountVisible = (isItemWise && isSingleTagSales && CompSettings.STSurcharge
                                    && (isLocal || CompSettings.SurchargeApplyOnCentral));
            // The account-level versions apply to item-wise masters tagged Single Account, with
            // the same regional rule for cess.
            IsAddCessAccountVisible = (isItemWise && isSingleTagSales && CompSettings.SurchargeEnableAddCess);
            updateDynamicLabels();
        }

        /// <summary>
        /// Labels depend only on the master type and company settings: sale versus purchase
        /// wording, and GST, surcharge or plain wording for the adjust-tax label. The skip-report
        /// label changes only when SalesTaxReports is on; otherwise it keeps its initial text.
        /// </summary>
        private void updateDynamicLabels()
        {
            bool isGst = (CompSettings.Country == COUNTRY.INDIA && CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE);
            bool isSale = (_masterType == MasterConstants.ST_MAST);

            TagSalesAccLabel = isSale ? "Tag Sales Acc." : "Tag Purchase Acc.";
            FreezeTaxSalesLabel = isSale ? "Freeze Tax in Sales" : "Freeze Tax in Purchase";
            FreezeTaxReturnsLabel = isSale ? "Freeze Tax in Sales Return" : "Freeze Tax in Purchase Return";

            if (isGst)
            {
                AdjustTaxLabel = isSale ? "Adjust Tax/Cess in Sales Account" : "Adjust Tax/Cess in Purc. Account";
            }
            else if (CompSettings.STSurcharge)
            {
                AdjustTaxLabel = isSale ? "Adjust Tax/Schg. in Sales Account" : "Adjust Tax/Schg. in Purc. Account";
            }
            else
            {
                AdjustTaxLabel = isSale ? "Adjust Tax in Sales Account" : "Adjust Tax in Purc. Account";
            }

            if (CompSettings.SalesTaxReports)
            {
                if (isGst) SkipInGSTLabel = "Skip in GST Reports";
                else if (CompSettings.Country == COUNTRY.INDIA && !isGst) SkipInGSTLabel = CompSettings.SalesTaxType == VAT_GST_TYPE.CST_TYPE ? "Skip in VAT/CST Reports" : "Skip in Sales Tax Reports";
                else if (CompSettings.Country != COUNTRY.INDIA) SkipInGSTLabel = "Skip in VAT Reports";
            }

            if (isGst)
            {
                RateLabel = "Rate"; // For GST, rate regardless of region is still "Rate" (Base Tax), plus the "Cess %" field below.
            }
            else // CST or Non-India
            {
                RateLabel = "Tax ( in % )";
            }

            CessLabel = isGst ? "Cess %" : "Surcharge %";
            SGSTAccountLabel = "SGST Account";
        }

        private void updateECommercePortalVisibility()
        {
            // Either e-commerce flag set to "Y" shows the portal field.
            IsECommercePortalVisible = ((IsECommerceSale == "Y") || (SuppliesU95 == "Y"));
        }

        /// <summary>
        /// Shown only when Calc Tax on MRP is "Y" and Calculate Tax On is at least 100: "100%"
        /// shows it and "60%" hides it. A blank value keeps the default 100 and shows it, but
        /// unparsable text makes TryParse write 0 and hides it.
        /// </summary>
        private void updateMRPCalcTypeVisibility()
        {
            if (CalcTaxOnMRP != "Y")
            {
                IsMRPCalcTypeVisible = false;
                return;
            }

            double calcPercent = 100;
            if (!string.IsNullOrWhiteSpace(CalculateTaxOn))
            {
                double.TryParse(CalculateTaxOn.Replace("%", ""), out calcPercent);
            }

            // Only show MRP Calc Type when CalcTaxOn >= 100
            IsMRPCalcTypeVisible = calcPercent >= 100;
        }

        /// <summary>
        /// Determines whether state cess should be applied for this master.
        /// </summary>
        private void checkIfStateCessApplied()
        {
            // Recomputed on each call from CompSettings and Region. validateMultitaxConfiguration
            // and validateCGSTAccount read the result, so it is only as current as the last
            // updateStateCessVisibility call.
            _stateCessToBeApplied = false;
            if (!CompSettings.StateCess) return;

            if (CompSettings.State == 18)
            {
                // State 18: only Local region of a Sale Type
                if (_masterType == MasterConstants.ST_MAST &&
                    !string.IsNullOrEmpty(Region) &&
                    Region.Equals("Local", StringComparison.OrdinalIgnoreCase))
                    _stateCessToBeApplied = true;
            }
            else
            {
                // Other states: always
                _stateCessToBeApplied = true;
            }
        }

        /// <summary>
        /// Shows State Cess account field when: India GST + single tax rate + state cess to be applied.
        /// </summary>
        private void updateStateCessVisibility()
        {
            // Shown only under India GST with Single Tax Rate. The first branch uses the computed
            // flag. The second branch also shows the field for state code 18 with state cess on
            // when the flag is off, for example with a Central region there.
            checkIfStateCessApplied();

            bool isGst       = (CompSettings.Country == COUNTRY.INDIA && CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE);
            bool isSingleRate = (TaxCalculationType == "Single Tax Rate");

            if (isGst && _stateCessToBeApplied)
            {
                IsStateCessVisible = isSingleRate;
            }
            else if (isGst && CompSettings.State == 18 && CompSettings.StateCess)
            {
                IsStateCessVisible = isSingleRate;
            }
            else
            {
                IsStateCessVisible = false;
            }
        }

        // ── Validation (bAccChk equivalent) ───────────────────────────────────
        private bool validateMultitaxConfiguration()
        {
            // Applies only to item-wise or Multi Tax Rate masters tagged Multiple Account; any
            // other combination passes at once.
            bool isItemWise = (TaxationType == "Taxable (item-wise)");
            bool isMultiTaxOrRate = (isItemWise || TaxCalculationType == "Multi Tax Rate");
            if (!isMultiTaxOrRate) return true;

            bool isMultipleTagSales = (TagSalesAccount == "Multiple Account");
            if (!isMultipleTagSales) return true;

            bool isIndiaGst = (CompSettings.Country == COUNTRY.INDIA && CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE);
            bool isLocal = !string.IsNullOrEmpty(Region) && Region.Equals("Local", StringComparison.OrdinalIgnoreCase);
            bool adjustTaxInSales = (AdjustTaxInSalesAcc == "Y");

            var masterService = new MasterService();

            // When rows exist, each row must name a resolvable sale/purchase account. Tax, cess
            // and additional cess accounts are required per row only for item-wise masters that
            // are not adjusting tax, and only where the row's TaxRate is nonzero (TaxRate1 for the
            // SGST account).
            if (_multiTaxAccCol != null && _multiTaxAccCol.Count > 0)
            {
                foreach (var mt in _multiTaxAccCol)
                {
                    if (mt.SalePurcAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.SalePurcAccCode)))
                    {
                        showValidationMessage("Invalid account name in Multi-Tax configuration.");
                        return false;
                    }

                    if (isIndiaGst && isItemWise && !adjustTaxInSales)
                    {
                        if (isLocal)
                        {
                            if (mt.TaxRate != 0 && (mt.TaxAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.TaxAccCode)))) 
                            { showValidationMessage("Invalid CGST Tax Account name in Multi-Tax configuration."); return false; }
                            
                            if (mt.TaxRate1 != 0 && (mt.TaxAccCode1 == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.TaxAccCode1)))) 
                            { showValidationMessage("Invalid SGST Tax Account name in Multi-Tax configuration."); return false; }

                            // Inside this Local branch isLocal is true, so the cess check here
                            // depends only on STSurcharge.
                            if (CompSettings.STSurcharge && (isLocal || CompSettings.SurchargeApplyOnCentral))
                            {
                                if (mt.TaxRate != 0 && (mt.SchgAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.SchgAccCode)))) 
                                { showValidationMessage("Invalid Cess account name in Multi-Tax configuration."); return false; }
                            }
                            
                            if (CompSettings.SurchargeEnableAddCess && mt.TaxRate != 0)
                            {
                                if (mt.AddSchgAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.AddSchgAccCode))) 
                                { showValidationMessage("Invalid Additional Cess account name in Multi-Tax configuration."); return false; }
                            }
                        }
                        else
                        {
                            // Central needs only an IGST account per taxed row, plus a cess
                            // account when SurchargeApplyOnCentral is set.
                            if (mt.TaxRate != 0 && (mt.TaxAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.TaxAccCode)))) 
                            { showValidationMessage("Invalid IGST Tax Account name in Multi-Tax configuration."); return false; }
                            
                            if (CompSettings.STSurcharge && (isLocal || CompSettings.SurchargeApplyOnCentral))
                            {
                                if (mt.TaxRate != 0 && (mt.SchgAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.SchgAccCode)))) 
                                { showValidationMessage("Invalid Cess account name in Multi-Tax configuration."); return false; }
                            }
                            
                            if (CompSettings.SurchargeEnableAddCess && mt.TaxRate != 0)
                            {
                                if (mt.AddSchgAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.AddSchgAccCode))) 
                                { showValidationMessage("Invalid Additional Cess account name in Multi-Tax configuration."); return false; }
                            }
                        }
                    }
                    else if (!isIndiaGst && isItemWise && !adjustTaxInSales)
                    {
                        // Outside GST India, a single tax account and a surcharge account are
                        // checked per taxed row.
                        if (mt.TaxRate != 0 && (mt.TaxAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.TaxAccCode)))) 
                        { showValidationMessage("Invalid tax account name in Multi-Tax configuration."); return false; }
                            
                        if (CompSettings.STSurcharge && (isLocal || CompSettings.SurchargeApplyOnCentral))
                        {
                            if (mt.TaxRate != 0 && (mt.SchgAccCode == 0 || string.IsNullOrEmpty(masterService.MasterCode2Name(mt.SchgAccCode)))) 
                            { showValidationMessage("Invalid surcharge account name in Multi-Tax configuration."); return false; }
                        }
                    }
                }
            }
            else
            {
                // Without rows, the default accounts stand in. The goods account is always
                // required. Unless tax is adjusted in the sales account, the tax account, SGST
                // (GST India Local), cess, additional cess and state cess accounts are required
                // where their settings apply. For example, Multiple Account with a blank CGST
                // account fails with the Config message.
                bool fallbackFail = false;
                if (string.IsNullOrWhiteSpace(AccountNameGoods)) fallbackFail = true;
                else if (!adjustTaxInSales)
                {
                    if (string.IsNullOrWhiteSpace(CGSTAccount)) fallbackFail = true;
                    if (isIndiaGst && isLocal && !fallbackFail && string.IsNullOrWhiteSpace(SGSTAccount)) fallbackFail = true;
                    if (!fallbackFail && CompSettings.STSurcharge && (isLocal || CompSettings.SurchargeApplyOnCentral))
                    {
                        if (string.IsNullOrWhiteSpace(_defSchgAcc)) fallbackFail = true;
                    }
                    if (!fallbackFail && CompSettings.SurchargeEnableAddCess && string.IsNullOrWhiteSpace(_defAddSchgAcc)) fallbackFail = true;
                    if (!fallbackFail && _stateCessToBeApplied && string.IsNullOrWhiteSpace(_defStateCessAcc)) fallbackFail = true;
                }

                if (fallbackFail)
                {
                    showValidationMessage("Please configure Multi-Tax accounts using the Config button.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Public with optional text, so the view can check text not yet pushed into the property;
        /// null uses the property. Passes when the field is hidden or blank, and fails when no
        /// account master has that name.
        /// </summary>
        public bool validateAccountNameGoods(string currentText = null)
        {
            string textToValidate = currentText ?? AccountNameGoods;
            if (IsAccountNamesVisible && !string.IsNullOrWhiteSpace(textToValidate))
            {
                if (!MasterHelper.MasterNameExist(textToValidate, MasterType.ACCOUNT_MASTER))
                {
                    showValidationMessage("Invalid Account Name (Goods).", "TxtAccountNameGoods");
                    return false;
                }
            }
            return true;
        }

        public bool validateAccountNameService(string currentText = null)
        {
            string textToValidate = currentText ?? AccountNameService;
            if (IsAccountNamesVisible && !string.IsNullOrWhiteSpace(textToValidate))
            {
                if (!MasterHelper.MasterNameExist(textToValidate, MasterType.ACCOUNT_MASTER))
                {
                    showValidationMessage("Invalid Account Name (Service).", "TxtAccountNameService");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fails when the name resolves to code 0, labelled CGST for Local and IGST otherwise.
        /// Under GST India the account's tax type must be CGST for Local and IGST otherwise. With
        /// surcharge on, the default cess, additional cess and state cess accounts must also carry
        /// their matching tax types. Those cess checks skip names that resolve to 0 and report
        /// without a focus field.
        /// </summary>
        public bool validateCGSTAccount(string currentText = null)
        {
            string textToValidate = currentText ?? CGSTAccount;
            if (IsTaxAccountVisible && !string.IsNullOrWhiteSpace(textToValidate))
            {
                bool isIndiaGst = (CompSettings.Country == COUNTRY.INDIA && CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE);
                bool isLocal = !string.IsNullOrEmpty(Region) && Region.Equals("Local", StringComparison.OrdinalIgnoreCase);

                int taxAccCode = MasterHelper.MasterName2CodeIfExist(textToValidate, MasterType.ACCOUNT_MASTER);
                if (taxAccCode == 0)
                {
                    string custLabel = isLocal ? "CGST" : "IGST";
                    showValidationMessage($"Invalid {custLabel} Account!", "TxtCGSTAccount");
                    return false;
                }

                if (isIndiaGst)
                {
                    var service = ServiceRegistry.Resolve<IMasterServiceRepository>();
                    int accTaxType = service.getTaxTypeFromAccCode(taxAccCode);

                    if (isLocal)
                    {
                        if (accTaxType != Controller.Constants.TAX_TYPE.CGST_TYPE)
                        {
                            showValidationMessage("Account 'Tax Type' should be CGST.", "TxtCGSTAccount");
                            return false;
                        }
                    }
                    else
                    {
                        if (accTaxType != Controller.Constants.TAX_TYPE.IGST_TYPE)
                        {
                            showValidationMessage("Account 'Tax Type' should be IGST.", "TxtCGSTAccount");
                            return false;
                        }
                    }

                    if (CompSettings.STSurcharge)
                    {
                        if (!string.IsNullOrWhiteSpace(_defSchgAcc))
                        {
                            int cessCode = MasterHelper.MasterName2CodeIfExist(_defSchgAcc, MasterType.ACCOUNT_MASTER);
                            if (cessCode > 0 && service.getTaxTypeFromAccCode(cessCode) != Controller.Constants.TAX_TYPE.CESS_ON_GST_TYPE)
                            {
                                showValidationMessage("Account 'Tax Type' should be Cess on GST.", null); return false;
                            }
                        }
                        if (CompSettings.SurchargeEnableAddCess && !string.IsNullOrWhiteSpace(_defAddSchgAcc))
                        {
                            int addCessCode = MasterHelper.MasterName2CodeIfExist(_defAddSchgAcc, MasterType.ACCOUNT_MASTER);
                            if (addCessCode > 0 && service.getTaxTypeFromAccCode(addCessCode) != Controller.Constants.TAX_TYPE.ADDL_CESS_ON_GST_TYPE)
                            {
                                showValidationMessage("Account 'Tax Type' should be Additional Cess on GST.", null); return false;
                            }
                        }
                        if (_stateCessToBeApplied && !string.IsNullOrWhiteSpace(_defStateCessAcc))
                        {
                            int stateCessCode = MasterHelper.MasterName2CodeIfExist(_defStateCessAcc, MasterType.ACCOUNT_MASTER);
                            if (stateCessCode > 0 && service.getTaxTypeFromAccCode(stateCessCode) != Controller.Constants.TAX_TYPE.CESS_STATE_TYPE)
                            {
                                showValidationMessage("Account 'Tax Type' should be 'State Cess'.", null); return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checked only while IsSGSTAccountVisible is true, which needs the tax accounts shown and
        /// a Local region. Under GST India the account's tax type must be SGST.
        /// </summary>
        public bool validateSGSTAccount(string currentText = null)
        {
            string textToValidate = currentText ?? SGSTAccount;
            if (IsSGSTAccountVisible && !string.IsNullOrWhiteSpace(textToValidate))
            {
                int taxAccCode = MasterHelper.MasterName2CodeIfExist(textToValidate, MasterType.ACCOUNT_MASTER);
                if (taxAccCode == 0)
                {
                    showValidationMessage("Invalid SGST Account!", "TxtSGSTAccount");
                    return false;
                }

                if (CompSettings.Country == COUNTRY.INDIA && CompSettings.SalesTaxType == VAT_GST_TYPE.GST_TYPE)
                {
                    var service = ServiceRegistry.Resolve<IMasterServiceRepository>();
                    int accTaxType = service.getTaxTypeFromAccCode(taxAccCode);
                    
                    if (accTaxType != Controller.Constants.TAX_TYPE.SGST_TYPE)
                    {
                        showValidationMessage("Account 'Tax Type' should be SGST.", "TxtSGSTAccount");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The portal must name an existing account master, and is checked only while shown and
        /// non-blank.
        /// </summary>
        public bool validateECommercePortal(string currentText = null)
        {
            string textToValidate = currentText ?? ECommercePortal;
            if (IsECommercePortalVisible && !string.IsNullOrWhiteSpace(textToValidate))
            {
                if (!MasterHelper.MasterNameExist(textToValidate, MasterType.ACCOUNT_MASTER))
                {
                    showValidationMessage("Invalid E-Commerce Portal Name.", "TxtECommercePortal");
                    return false;
                }
            }
            return true;
        }

        // ── IKeyHandler properties ───────────────────────────────────────────
        public string FormTag => "MASTER";

        public int FormState => 0;

        // InputMode: 1=Add, 2=Modify
        int IKeyHandler.InputMode => (_mode == 2) ? 2 : 1;

        // KeyPressed flag – prevents re-entrant key handling
        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        // Button-enable flags
        public bool AllowCopyRec  => _mode == 2;
        /// <summary>
        /// Copy and record navigation are offered only in modify mode; printing is never offered.
        /// </summary>
        public bool AllowPrevRec  => _mode == 2;
        public bool AllowNextRec  => _mode == 2;
        public bool AllowPrintRec => false;

        // ── Popup properties for master series group (IKeyHandler) ────────────
        public bool IsPopupOpen
        {
            // Setting this to false ends the nested wait in showMasterSeriesGroup, which watches
            // this property's change notification.
            get => _isPopupOpen;
            set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }

        /// <summary>
        /// Called by the tagging popup's result handler; the IsPopupOpen change releases the
        /// waiting save.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
        }

        public string MasterSeriesGroupCol
        {
            get => _masterSeriesGroupCol;
            set { _masterSeriesGroupCol = value; OnPropertyChanged(nameof(MasterSeriesGroupCol)); }
        }

        /// <summary>
        /// Shows Master Series Group tagging popup if required.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            // Case: master series group disabled → nothing to do
            if (!Controller.Constants.CompSettings.EnableMasterSeriesGroup) return true;

            // Tagging is requested only when it is enabled for this master type. Any exception
            // from that query counts as disabled and lets the save go ahead.
            bool taggingEnabled = false;
            try { taggingEnabled = (bool)BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(_masterType); }
            catch { taggingEnabled = false; }

            if (!taggingEnabled) return true;

            long masCodeCur = 0;
            try { masCodeCur = (long)BusyObj.ms.GetMasterSeriesGrpCodeForCurUser(); }
            catch { masCodeCur = 0; }

            // A current-user group code other than 0 means no popup is shown. In add mode that
            // group's name, when found, becomes the group text.
            if (masCodeCur != 0)
            {
                // Case: Create → preload from session cache; Case: Modify → DTO already populated, keep current value
                if (_mode == 1)
                {
                    string name = MasterHelper.masterCode2NameIfExist(masCodeCur);
                    if (!string.IsNullOrWhiteSpace(name)) MasterSeriesGroupCol = name;
                }
                return true;
            }

            // Case: No tagging → open FrmTagMasterSeries popup; wait for result
            bool isConfirmed = false;
            FrmTagMasterSeries popupPage;
            // If the page cannot be built or its view model cannot be obtained, the save continues
            // with the group text unchanged.
            try { popupPage = new FrmTagMasterSeries(3); }
            catch (Exception) { return true; }

            var pageVm = popupPage.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            // The page's grid starts from the current group text.
            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            popupPage.reloadGridFromViewModel();

            // PushFrame runs a nested message loop and blocks this method until the frame's
            // Continue becomes false, which happens when IsPopupOpen turns false. A saved result
            // copies the page's text and sets isConfirmed before ClosePopup. Any other close
            // leaves isConfirmed false, so the save stops.
            var waitFrame = new System.Windows.Threading.DispatcherFrame();
            PropertyChangedEventHandler handlePropChanged = (s, ev) =>
            {
                if (ev.PropertyName == nameof(IsPopupOpen) && !IsPopupOpen)
                    waitFrame.Continue = false;
            };

            EventHandler<TagMasterSeriesResultEventArgs> handleResult = (s, e) =>
            {
                if (e.IsSaved)
                {
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                ClosePopup();
            };

            this.PropertyChanged += handlePropChanged;
            pageVm.RequestClose += handleResult;

            CurrentPopupPage = popupPage;
            IsPopupOpen = true;

            try
            {
                System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            }
            finally
            {
                // Detached even if the loop throws, so later IsPopupOpen changes are no longer
                // watched.
                this.PropertyChanged -= handlePropChanged;
            }

            return isConfirmed;
        }

        // ── IKeyHandler implementations ───────────────────────────────────────
        public void saveRec() => save(null);

        /// <summary>
        /// Checks the delete policy and rights, and needs a loaded record in modify mode with a
        /// positive code. It refuses when transactions exist, showing the service's reason or a
        /// default text, then asks for confirmation. Only a callback result of 1 deletes by code. A
        /// successful delete raises RequestClose after the success popup.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete(_masterType, _oldName)) return;
            if (_mode != 2 || _originalCode <= 0) return;

            string reason = "";
            if (new MasterService().isTranExistForMaster((int)_originalCode, _masterType, ref reason))
            {
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(reason) ? "Transactions exist for this master." : reason);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention, "Delete ?", "Delete this master ?", "Yes", "No", (result) =>
                {
                    if (result == 1)
                    {
                        string errMsg = "";
                        if (new MasterService().deleteMasterByCode((int)_originalCode, ref errMsg))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Deleted successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", errMsg);
                        }
                    }
                });
        }

        public void quitRec() { }

        /// <summary>
        /// Reloads the record by its old name into a new add-mode form; codes from 1 to 999 are
        /// refused with the pre-defined message. Because the new form is in add mode, loading keeps
        /// its Code at 0 and takes no blocked flag, so saving creates a new master. The name is
        /// copied as well. This page is left with GoBack before the copy is shown.
        /// </summary>
        public void copyRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            if (_originalCode > 0 && _originalCode < 1000)
            {
                PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }
            var dto = _stptService.getStPtMasterByName(_masterType, _oldName);
            if (dto == null) return;
            var copyPage = new CreateSaleType(_masterType, 1, "");
            ((CreateSaleTypeViewModel)copyPage.DataContext).loadFieldsFromDTO(dto);
            NavigationService.Instance.GoBack();
            NavigationService.Instance.NavigateTo(copyPage);
        }

        /// <summary>
        /// Works only in modify mode, and a returned code of 0 means there is no earlier record.
        /// The neighbour is loaded by name; then _oldName takes the shown name and the transaction
        /// state is refreshed, so later saves and deletes target that record.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            var code = new MasterService().getPrevMaster(_oldName, _masterType);
            if (code != 0)
            {
                string name = Controller.Helpers.CommonFnc.masterCode2Name((int)code);
                if (!string.IsNullOrEmpty(name)) { loadFieldsFromDTO(name); _oldName = Name; refreshTranExistState(); }
            }
            else PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
        }

        /// <summary>
        /// Same flow as prevRec, for the following record.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            var code = new MasterService().getNextMaster(_oldName, _masterType);
            if (code != 0)
            {
                string name = Controller.Helpers.CommonFnc.masterCode2Name((int)code);
                if (!string.IsNullOrEmpty(name)) { loadFieldsFromDTO(name); _oldName = Name; refreshTranExistState(); }
            }
            else PopupService.Instance.ShowWarning("Navigation", "No more next records.");
        }

        /// <summary>
        /// Only a positive code is looked up. Options are enabled when no transactions exist, and
        /// the reason, or a default text, is kept in _tranExistMsg.
        /// </summary>
        private void refreshTranExistState()
        {
            string reason = "";
            bool tranExists = _originalCode > 0 && new MasterService().isTranExistForMaster((int)_originalCode, _masterType, ref reason);
            _tranExistMsg = tranExists ? (string.IsNullOrEmpty(reason) ? "Transactions exist for this master." : reason) : "";
            AreOptionsEnabled = !tranExists;
        }

        public void printRec() { }

        // Blocked status display
        public string BlockedStatusText { get => _blockedStatusText; set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); } }
        public bool IsBlockedStatusVisible { get => _isBlockedStatusVisible; set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); } }

        /// <summary>
        /// Both flags together produce one combined message; the label is hidden only when neither
        /// flag is set.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive) { BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]"; IsBlockedStatusVisible = true; }
            else if (masterBlocked) { BlockedStatusText = "[This master has been BLOCKED.]"; IsBlockedStatusVisible = true; }
            else if (masterDeactive) { BlockedStatusText = "[This master has been DE-ACTIVATED.]"; IsBlockedStatusVisible = true; }
            else { BlockedStatusText = ""; IsBlockedStatusVisible = false; }
        }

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
        /// Only modify mode shows approval details. A null DTO passes null to the caption builder,
        /// and an empty caption hides the label.
        /// </summary>
        private void updateUserDetailsLabel(STPTMastDTO dto)
        {
            string label = _mode == 2 ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false) : "";
            UserDetailsText = label;
            IsUserDetailsVisible = !string.IsNullOrEmpty(label);
        }
    }
}
