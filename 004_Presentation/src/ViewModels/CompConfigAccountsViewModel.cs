/*
 * Backs the accounts settings form by copying the company settings held in CompSettings into
 * bindable toggles and copying them back on save. The constructor builds the top menu, fills the
 * MSME and balance-sheet option lists, creates the commands and then runs LoadData. LoadData
 * raises the _isLoading flag so that loading values does not fire the popups that several toggle
 * setters open when switched on. Each configuration page opens in an in-form overlay through
 * CurrentPopupPage and IsPopupOverlayOpen. That page's SettingsSaved handler writes either
 * straight to CompSettings or to this view model's bill reference properties. Saving copies every
 * property to CompSettings, then persists them through CompanyService in a dispatcher callback
 * bracketed by the progress events.
 */
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Serves as the form's key handler as well as its view model; of the record actions, only save
    /// does anything, and copy, previous, next and print are reported as unavailable.
    /// </summary>
    public class CompConfigAccountsViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Null when the parameterless constructor is used; it is only ever read with a
        /// null-conditional call.
        /// </summary>
        private readonly INavigationService _navigationService;
        /// <summary>
        /// True while values are assigned in code (LoadData, the images/notes close handler), so
        /// setters that open popups on a change to true stay quiet; must be reset afterwards or
        /// user toggles stop opening their pages.
        /// </summary>
        private bool _isLoading;


        /// <summary>
        /// Fixed values handed to the key-handler contract; they do not vary with the form's state.
        /// </summary>
        public string FormTag => "FULLFORM";
        public int FormState => 0;
        public int InputMode => 2;
        public bool KeyPressed { get; set; }

        public bool AllowCopyRec => false;
        public bool AllowPrevRec => false;
        public bool AllowNextRec => false;
        public bool AllowPrintRec => false;
        /// <summary>
        /// Reports only the page overlay; the MSME and balance-sheet dropdown popups are not
        /// included.
        /// </summary>
        public bool IsPopupOpen => IsPopupOverlayOpen;

        /// <summary>
        /// Routes through SaveCommand so a key-driven save takes the same progress-wrapped path as
        /// the button; skipped if the command is missing or refuses to execute.
        /// </summary>
        public void saveRec()
        {
            if (SaveCommand != null && SaveCommand.CanExecute(null))
                SaveCommand.Execute(null);
        }
        public void deleteRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }
        public void quitRec() { }

        private bool _isSaving;
        /// <summary>
        /// True from the start of ExecuteSaveWithProgress until the queued save returns or throws,
        /// because it is reset in a finally block.
        /// </summary>
        public bool IsSaving
        {
            get => _isSaving;
            set => SetProperty(ref _isSaving, value);
        }

        /// <summary>
        /// Raised with a ten-second span just before the save is queued; CompleteProgressRequested
        /// is raised from the finally block after the save runs.
        /// </summary>
        public event Action<TimeSpan>? StartProgressRequested;
        public event Action? CompleteProgressRequested;

        public ObservableCollection<TopBarMenuMasterViewModel>? TopMenu { get; set; }
        /// <summary>
        /// Each of these reads its feature gate on every get and nothing here raises change
        /// notification for them, so a binding sees the gate state as of its last read.
        /// </summary>
        public bool ShowBillByBill => FeatureGate.IsEnabled("BMG_BILL_BY_BILL");
        public bool ShowCreditLimit => FeatureGate.IsEnabled("BMG_CREDIT_LIMITS");
        public bool ShowSalesmanReporting => FeatureGate.IsEnabled("BMG_SALESMAN_BROKER_REPORTS");
        public bool ShowMsme => FeatureGate.IsEnabled("BMG_UDYAM_MSME_TYPE");
        public bool ShowBankReconciliation => FeatureGate.IsEnabled("BMG_MANUAL_BANK_RECON");
        public bool ShowInstrumentDetails => FeatureGate.IsEnabled("BMG_BANK_INSTRUMENT_DETAILS");
        public bool ShowPostDatedCheque => FeatureGate.IsEnabled("BMG_PDC_MGMT");
        public bool ShowCostCentres => FeatureGate.IsEnabled("BMG_COST_CENTRES");
        public bool ShowSingleEntryMode => FeatureGate.IsEnabled("BMG_SINGLE_ENTRY_PAYMENT_RECEIPT");
        /// <summary>
        /// Uses the same gate key as ShowAccountCategory, so the two always show or hide together.
        /// </summary>
        public bool ShowSubLedgers => FeatureGate.IsEnabled("BMG_ACCOUNT_CATEGORIES_SUB_LEDGERS");
        public bool ShowCompanyActDepreciation => FeatureGate.IsEnabled("BMG_DEPRECIATION_IT_COMPANY_ACT");
        public bool ShowAccountCategory => FeatureGate.IsEnabled("BMG_ACCOUNT_CATEGORIES_SUB_LEDGERS");
        public bool ShowMultipleAliases => FeatureGate.IsEnabled("BMG_MULTIPLE_ACCOUNT_ALIASES");
        public bool ShowMaintainNotes => FeatureGate.IsEnabled("BMG_NOTES_WITH_MASTERS_VOUCHERS");
        public bool ShowLedgerReconciliation => FeatureGate.IsEnabled("BMG_LEDGER_RECONCILIATION");
        public bool ShowScheduleIIIAccounts => FeatureGate.IsEnabled("BMG_SCHEDULE_III_NON_CORPORATE_REPORTS");
        /// <summary>
        /// Needs both the Schedule III gate and a CompSettings.Country value of 1.
        /// </summary>
        public bool ShowScheduleIIIRow => ShowScheduleIIIAccounts && CompSettings.Country == 1;

        private bool _isMoreFeaturesExpanded;
        public bool IsMoreFeaturesExpanded
        {
            get => _isMoreFeaturesExpanded;
            set => SetProperty(ref _isMoreFeaturesExpanded, value);
        }

        private bool _billByBillDetails;
        /// <summary>
        /// Opens the bill reference group page only when the value actually changes to true outside
        /// loading; switching off, or assigning the value it already has, opens nothing.
        /// </summary>
        public bool BillByBillDetails
        {
            get => _billByBillDetails;
            set
            {
                if (SetProperty(ref _billByBillDetails, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        OpenBillByBill();
                    }
                }
            }
        }

        private bool _salesmanReporting;
        /// <summary>
        /// Same pattern as BillByBillDetails: a user change to true opens the broker configuration
        /// page in the overlay.
        /// </summary>
        public bool SalesmanReporting
        {
            get => _salesmanReporting;
            set
            {
                if (SetProperty(ref _salesmanReporting, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        ExecuteConfigureSalesmanReporting();
                    }
                }
            }
        }

        private bool _bankReconciliation;
        public bool BankReconciliation
        {
            get => _bankReconciliation;
            set => SetProperty(ref _bankReconciliation, value);
        }

        private bool _postDatedCheque;
        public bool PostDatedCheque
        {
            get => _postDatedCheque;
            set => SetProperty(ref _postDatedCheque, value);
        }

        private bool _costCentres;
        /// <summary>
        /// A user change to true opens the cost-centre options page; a change to false opens
        /// nothing.
        /// </summary>
        public bool CostCentres
        {
            get => _costCentres;
            set
            {
                if (SetProperty(ref _costCentres, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        OpenCostCentres();
                    }
                }
            }
        }

        private bool _showAccCurBal;
        public bool ShowAccCurBal
        {
            get => _showAccCurBal;
            set => SetProperty(ref _showAccCurBal, value);
        }

        private bool _singleEntryMode;
        /// <summary>
        /// Stored inverted: on here means CompSettings.DoubleEntry is false, both on load and on
        /// save.
        /// </summary>
        public bool SingleEntryMode
        {
            get => _singleEntryMode;
            set => SetProperty(ref _singleEntryMode, value);
        }

        private bool _canChangeSingleEntryMode = true;
        /// <summary>
        /// Starts true and only checkPaymentReceiptExist can turn it off, when payment or receipt
        /// vouchers already exist.
        /// </summary>
        public bool CanChangeSingleEntryMode
        {
            get => _canChangeSingleEntryMode;
            set => SetProperty(ref _canChangeSingleEntryMode, value);
        }

        private bool _canChangeSubLedger = true;
        /// <summary>
        /// Starts true; only checkSubLedgerExist turns it off, and only after a lookup that
        /// succeeds.
        /// </summary>
        public bool CanChangeSubLedger
        {
            get => _canChangeSubLedger;
            set => SetProperty(ref _canChangeSubLedger, value);
        }

        private bool _canChangePDC = true;
        /// <summary>
        /// Starts true; only checkPDCExist turns it off, when post-dated cheque transactions are
        /// found.
        /// </summary>
        public bool CanChangePDC
        {
            get => _canChangePDC;
            set => SetProperty(ref _canChangePDC, value);
        }

        private bool _targets;
        public bool Targets
        {
            get => _targets;
            set => SetProperty(ref _targets, value);
        }

        private bool _companyActDepreciation;
        public bool CompanyActDepreciation
        {
            get => _companyActDepreciation;
            set => SetProperty(ref _companyActDepreciation, value);
        }

        private bool _accountCategory;
        public bool AccountCategory
        {
            get => _accountCategory;
            set => SetProperty(ref _accountCategory, value);
        }

        private string _accountCategoryCaption = string.Empty;
        /// <summary>
        /// If AccountCategory is on and this is blank or whitespace at save, ExecuteSave replaces
        /// it with "Account Category" before storing it.
        /// </summary>
        public string AccountCategoryCaption
        {
            get => _accountCategoryCaption;
            set => SetProperty(ref _accountCategoryCaption, value);
        }

        private bool _balanceSheetStockUpdation;
        /// <summary>
        /// LoadData sets this to true; ExecuteSave writes the balance-sheet stock option only while
        /// it is true.
        /// </summary>
        public bool BalanceSheetStockUpdation
        {
            get => _balanceSheetStockUpdation;
            set => SetProperty(ref _balanceSheetStockUpdation, value);
        }

        private bool _isBalanceSheetPopupOpen;
        public bool IsBalanceSheetPopupOpen
        {
            get => _isBalanceSheetPopupOpen;
            set => SetProperty(ref _isBalanceSheetPopupOpen, value);
        }

        private ObservableCollection<string>? _balanceSheetOptions;
        public ObservableCollection<string>? BalanceSheetOptions
        {
            get => _balanceSheetOptions;
            set => SetProperty(ref _balanceSheetOptions, value);
        }

        private string? _selectedBalanceSheetOption;
        /// <summary>
        /// Picking a different option closes the dropdown; picking the value already selected
        /// leaves it open, because SetProperty reports no change.
        /// </summary>
        public string? SelectedBalanceSheetOption
        {
            get => _selectedBalanceSheetOption;
            set
            {
                if (SetProperty(ref _selectedBalanceSheetOption, value))
                {
                    IsBalanceSheetPopupOpen = false;
                }
            }
        }

        private bool _maintainImagesNotes;
        /// <summary>
        /// Summary toggle: on when any of four image/notes flags is on. A user change to true opens
        /// the images/notes page; leaving it off at save makes ExecuteSave clear five flags.
        /// </summary>
        public bool MaintainImagesNotes
        {
            get => _maintainImagesNotes;
            set
            {
                if (SetProperty(ref _maintainImagesNotes, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        ExecuteMaintainImagesNotes();
                    }
                }
            }
        }

        private bool _creditLimit;
        /// <summary>
        /// A user change to true opens the credit-limit options page, which edits CompSettings
        /// directly.
        /// </summary>
        public bool CreditLimit
        {
            get => _creditLimit;
            set
            {
                if (SetProperty(ref _creditLimit, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        ExecuteConfigureCreditLimit();
                    }
                }
            }
        }

        private bool _msme;
        public bool MSME
        {
            get => _msme;
            set => SetProperty(ref _msme, value);
        }

        private bool _isMsmePopupOpen;
        public bool IsMsmePopupOpen
        {
            get => _isMsmePopupOpen;
            set => SetProperty(ref _isMsmePopupOpen, value);
        }

        private ObservableCollection<string>? _msmeOptions;
        public ObservableCollection<string>? MsmeOptions
        {
            get => _msmeOptions;
            set => SetProperty(ref _msmeOptions, value);
        }

        private string? _selectedMsmeOption;
        /// <summary>
        /// As with the balance-sheet option, only a real change of selection closes the MSME
        /// dropdown.
        /// </summary>
        public string? SelectedMsmeOption
        {
            get => _selectedMsmeOption;
            set
            {
                if (SetProperty(ref _selectedMsmeOption, value))
                {
                    IsMsmePopupOpen = false;
                }
            }
        }

        private string _udyamNo = string.Empty;
        public string UdyamNo
        {
            get => _udyamNo;
            set => SetProperty(ref _udyamNo, value);
        }

        private bool _instrumentDetails;
        public bool InstrumentDetails
        {
            get => _instrumentDetails;
            set => SetProperty(ref _instrumentDetails, value);
        }

        private bool _chequePrinting;
        public bool ChequePrinting
        {
            get => _chequePrinting;
            set => SetProperty(ref _chequePrinting, value);
        }

        private bool _ledgerReconciliation;
        public bool LedgerReconciliation
        {
            get => _ledgerReconciliation;
            set => SetProperty(ref _ledgerReconciliation, value);
        }

        private bool _subLedgers;
        public bool SubLedgers
        {
            get => _subLedgers;
            set => SetProperty(ref _subLedgers, value);
        }

        private bool _budgets;
        public bool Budgets
        {
            get => _budgets;
            set => SetProperty(ref _budgets, value);
        }

        private bool _royaltyCalculation;
        public bool RoyaltyCalculation
        {
            get => _royaltyCalculation;
            set => SetProperty(ref _royaltyCalculation, value);
        }

        private bool _accountWiseInterest;
        public bool AccountWiseInterest
        {
            get => _accountWiseInterest;
            set => SetProperty(ref _accountWiseInterest, value);
        }

        private bool _multipleAliases;
        /// <summary>
        /// A user change to true opens the page for the multiple-alias address option.
        /// </summary>
        public bool MultipleAliases
        {
            get => _multipleAliases;
            set
            {
                if (SetProperty(ref _multipleAliases, value))
                {
                    // Trigger command when toggled ON
                    if (value && !_isLoading)
                    {
                        OpenMultipleAliases();
                    }
                }
            }
        }

        private bool _enableEPayment;
        public bool EnableEPayment
        {
            get => _enableEPayment;
            set => SetProperty(ref _enableEPayment, value);
        }

        private bool _scheduleIIIAccounts;
        public bool ScheduleIIIAccounts
        {
            get => _scheduleIIIAccounts;
            set => SetProperty(ref _scheduleIIIAccounts, value);
        }

        #region Bill Reference Group Properties

        /// <summary>
        /// Plain auto-properties with no change notification. In this class they are set by
        /// LoadData and by the bill-by-bill page's SettingsSaved handler, and ExecuteSave writes
        /// them back.
        /// </summary>
        public bool EnableGroupingOfReference { get; set; }
        public bool EnforceFullAmtAllocationToRef { get; set; }
        public bool ShowPendingRefTillVchDate { get; set; }
        public bool EnableBillRefNarration { get; set; }
        public bool EnableBillByBillForAllAccounts { get; set; }
        public bool AutoCreatePartyRefInSales { get; set; }
        public bool AutoCreatePartyRefInPurchase { get; set; }
        /// <summary>
        /// Holds a display name; LoadData converts the stored code to a name with CommonFnc, and
        /// ExecuteSave converts it back.
        /// </summary>
        public string? TagBillRefGroupWith { get; set; }

        #endregion

        #region Popup Properties

        private bool _isPopupOverlayOpen;
        /// <summary>
        /// Set true by each page-opening method and false by ClosePopupOverlay, together with
        /// CurrentPopupPage.
        /// </summary>
        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set => SetProperty(ref _isPopupOverlayOpen, value);
        }

        private Page? _currentPopupPage;
        /// <summary>
        /// Each opening replaces any previous page; the close and save handlers are attached to the
        /// new page's view model.
        /// </summary>
        public Page? CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        #endregion

        /// <summary>
        /// All of these are built in InitializeCommands; each ignores its command parameter.
        /// </summary>
        public ICommand? SaveCommand { get; set; }
        public ICommand? ConfigureBillByBillCommand { get; set; }
        public ICommand? ConfigureSalesmanReportingCommand { get; set; }
        public ICommand? CaptionAccountCategoryCommand { get; set; }
        public ICommand? ToggleBalanceSheetPopupCommand { get; set; }
        /// <summary>
        /// Same action as ConfigureMaintainImagesNotesCommand; both open the images/notes page.
        /// </summary>
        public ICommand? MaintainImagesNotesCommand { get; set; }
        public ICommand? ConfigureMaintainImagesNotesCommand { get; set; }
        public ICommand? ConfigureCreditLimitCommand { get; set; }
        public ICommand? ConfigureMsmeSizeCommand { get; set; }
        public ICommand? ToggleMsmePopupCommand { get; set; }
        public ICommand? ConfigureCostCentresCommand { get; set; }
        public ICommand? ConfigureMultipleAliasesCommand { get; set; }
        public ICommand? ConfigureBillByBillDetailsCommand { get; set; }
        
        public CompConfigAccountsViewModel()
            : this(null)
        {
        }

        /// <summary>
        /// The option lists and commands are set up before LoadData, so the loaded selections
        /// replace the "None" and "Ask Me" defaults and the commands already exist when a guarded
        /// setter could fire.
        /// </summary>
        public CompConfigAccountsViewModel(INavigationService? navigationService)
        {
            _navigationService = navigationService;
            IsMoreFeaturesExpanded = false;
            initializeTopMenu();
            InitializeMsmeOptions();
            InitializeCommands();
            LoadData();
        }

        /// <summary>
        /// Builds a single top-bar entry whose back command calls backCmdExecute; the image loader
        /// result is asserted non-null.
        /// </summary>
        void initializeTopMenu()
        {

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Accounts Settings",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png")!,
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png")!,
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")!,
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        /// <summary>
        /// Expects the command parameter to be an element in the visual tree. If its navigation
        /// host has back history, the form goes back; otherwise the containing window is closed. A
        /// null or non-element parameter does nothing.
        /// </summary>
        void backCmdExecute(object? obj)
        {
            var depObj = obj as System.Windows.DependencyObject;

            if (depObj != null)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);

                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = System.Windows.Window.GetWindow(depObj);
                window?.Close();
            }
        }

        /// <summary>
        /// Setting the defaults here also closes both dropdowns through the selection setters;
        /// LoadData later replaces both selections with names converted from CompSettings codes.
        /// </summary>
        private void InitializeMsmeOptions()
        {
            MsmeOptions = new ObservableCollection<string>
            {
                "Micro",
                "Small",
                "Medium",
                "None"
            };
            SelectedMsmeOption = "None";

            BalanceSheetOptions = new ObservableCollection<string>
            {
                "Ask Me",
                "Manually",
                "Stock Status"
            };
            SelectedBalanceSheetOption = "Ask Me";
        }

        /// <summary>
        /// Some commands share a target with a toggle setter, so the same page can open either from
        /// a button or from switching the toggle on.
        /// </summary>
        private void InitializeCommands()
        {
            SaveCommand = new RelayCommand(_ => ExecuteSaveWithProgress());
            ConfigureBillByBillCommand = new RelayCommand(_ => ExecuteConfigureBillByBill());
            ConfigureSalesmanReportingCommand = new RelayCommand(_ => ExecuteConfigureSalesmanReporting());
            CaptionAccountCategoryCommand = new RelayCommand(_ => ExecuteCaptionAccountCategory());
            ToggleBalanceSheetPopupCommand = new RelayCommand(_ => ToggleBalanceSheetPopup());
            MaintainImagesNotesCommand = new RelayCommand(_ => ExecuteMaintainImagesNotes());
            ConfigureMaintainImagesNotesCommand = new RelayCommand(_ => ExecuteMaintainImagesNotes());
            ConfigureCreditLimitCommand = new RelayCommand(_ => ExecuteConfigureCreditLimit());
            ConfigureMsmeSizeCommand = new RelayCommand(_ => ExecuteConfigureMsmeSize());
            ToggleMsmePopupCommand = new RelayCommand(_ => ToggleMsmePopup());
            ConfigureCostCentresCommand = new RelayCommand(_ => OpenCostCentres());
            ConfigureMultipleAliasesCommand = new RelayCommand(_ => OpenMultipleAliases());
            ConfigureBillByBillDetailsCommand = new RelayCommand(_ => OpenBillByBill());
        }

        private void ToggleMsmePopup()
        {
            IsMsmePopupOpen = !IsMsmePopupOpen;
        }

        /// <summary>
        /// Copies CompSettings into the properties with popup side effects suppressed. The lock
        /// checks interleaved here read CompSettings directly, not the properties just set.
        /// </summary>
        private void LoadData()
        {
            _isLoading = true;

            // Load existing settings values from CompConfig
            BillByBillDetails = CompSettings.BillByBill;
            SalesmanReporting = CompSettings.Brokers;
            BankReconciliation = CompSettings.EnableBankReco;
            PostDatedCheque = CompSettings.EnablePDC;
            ShowAccCurBal = CompSettings.ShowAccCurBal;
            // Sets CanChangePDC only when post-dated cheques are already enabled in CompSettings.
            checkPDCExist(); // CanChangePDC is set here
            CostCentres = CompSettings.CostCentres;
            SingleEntryMode = !CompSettings.DoubleEntry; // Toggle is ON = Single Entry (opposite of DoubleEntry)
            // Looks for vouchers only when the company is currently in double-entry mode.
            checkPaymentReceiptExist(); // CanChangeSingleEntryMode is set here
            Targets = CompSettings.Targets;
            CompanyActDepreciation = CompSettings.CompDep;
            AccountCategory = CompSettings.MaintainAccCategory;
            AccountCategoryCaption = CompSettings.AccCategoryCaption;
            SelectedBalanceSheetOption = CommonFnc.balSheetStockCode2Name(CompSettings.UpdateBalSheetStockOption);
            // Set true on every load, so unless the form turns it off, save writes the
            // balance-sheet option.
            BalanceSheetStockUpdation = true;
            // For example, if only EnableAccMastImage is true, the toggle loads as on.
            // EnableAccNotesInDataEntry is not part of this check, though save clears it.
            MaintainImagesNotes = CompSettings.EnableAccMastNotes || 
                                  CompSettings.EnableNotesInAccVch || 
                                  CompSettings.EnableAccMastImage || 
                                  CompSettings.EnableImagesInAccVch;
            CreditLimit = CompSettings.CreditLimits;
            MSME = CompSettings.EnableUdyamNo;
            UdyamNo = CompSettings.UdyamNo;
            // The stored integer type is turned into one of the option names for the dropdown
            // selection.
            SelectedMsmeOption = CommonFnc.getMSMETypeInt2Str(CompSettings.MSMEType);
            InstrumentDetails = CompSettings.MaintainBankInstrumentDet;
            ChequePrinting = CompSettings.EnableChequePrinting;
            LedgerReconciliation = CompSettings.EnableLedgerReco;
            SubLedgers = CompSettings.MaintainSubLedger;
            // Only looks for sub-ledgers when sub-ledgers are already enabled.
            checkSubLedgerExist(); // CanChangeSubLedger is set here
            Budgets = CompSettings.Budgets;
            RoyaltyCalculation = CompSettings.Royality;
            AccountWiseInterest = CompSettings.AccountWiseInterestRate;
            MultipleAliases = CompSettings.MaintainAccMultipleAlias;
            EnableEPayment = CompSettings.EnableEPayment;
            ScheduleIIIAccounts = CompSettings.ScheduleIIIAccounts;

            // Bill Reference Group settings
            EnableGroupingOfReference = CompSettings.BillByBillRefGroup;
            EnforceFullAmtAllocationToRef = CompSettings.EnableFullAdj;
            ShowPendingRefTillVchDate = CompSettings.ShowPendRefsTillDate;
            EnableBillRefNarration = CompSettings.BillByBillRefNarration;
            EnableBillByBillForAllAccounts = CompSettings.BillByBillForAllAcc;
            AutoCreatePartyRefInSales = CompSettings.AutoCreatePartyRefInSalesVch;
            AutoCreatePartyRefInPurchase = CompSettings.AutoCreatePartyRefInPurcVch;
            TagBillRefGroupWith = CommonFnc.billRefGroupCode2Name(CompSettings.BillRefGroupWith);

            // From here on, a user switching a guarded toggle to true opens its configuration
            // page.
            _isLoading = false;
        }

        /// <summary>
        /// Locks the single-entry toggle when payment or receipt vouchers exist. In single-entry
        /// mode it returns at once and the toggle stays changeable. If the lookup reports an error,
        /// an error popup is shown and the flag keeps its current value.
        /// </summary>
        private void checkPaymentReceiptExist()
        {
            // Only check if DoubleEntry is currently true (Single Entry mode not active)
            if (!CompSettings.DoubleEntry)
                return;

            // Check for Payment and Receipt vouchers
            var vchTypeCodes = new List<int> { VoucherConstants.PAYMENT, VoucherConstants.RECEIPT };
            string errStr = "";
            var service = new TranServices();
            // The service reports failure through errStr rather than an exception; a non-empty
            // errStr is treated as failure whatever the returned bool.
            bool vchesExist = service.tranExistForVchTypes(vchTypeCodes, out errStr);

            if (!string.IsNullOrEmpty(errStr))
            {
                PopupService.Instance.ShowError("Error", errStr);
                return;
            }

            // Disable toggle if vouchers exist (cannot change)
            CanChangeSingleEntryMode = !vchesExist;
        }

        /// <summary>
        /// Locks the sub-ledger toggle when any sub-ledger exists; it is skipped when sub-ledgers
        /// are off.
        /// </summary>
        private void checkSubLedgerExist()
        {
            // Only check if SubLedgers is enabled
            if (!CompSettings.MaintainSubLedger)
                return;

            try
            {
                var slService = new SubLedgerService();
                bool subLedgersExist = slService.IfAnySLExist();

                // Disable toggle if sub-ledgers exist (cannot change)
                CanChangeSubLedger = !subLedgersExist;
            }
            catch (Exception)
            {
                // On error, leave CanChangeSubLedger as true to allow user to try
            }
        }

        /// <summary>
        /// Locks the post-dated cheque toggle when PDC transactions exist; it is skipped when the
        /// feature is off.
        /// </summary>
        private void checkPDCExist()
        {
            // Only check if PostDatedCheque is enabled
            if (!CompSettings.EnablePDC)
                return;

            try
            {
                var service = new TranServices();
                bool pdcExist = service.tranExistForPDC();

                // Disable toggle if PDC transactions exist (cannot change)
                CanChangePDC = !pdcExist;
            }
            catch (Exception)
            {
                // On error, leave CanChangePDC as true to allow user to try
            }
        }

        /// <summary>
        /// Marks saving, requests progress, then queues ExecuteSave on the UI dispatcher at
        /// Background priority, which runs after pending render work such as the progress display.
        /// The method returns before the save runs, and it needs Application.Current to be
        /// non-null.
        /// </summary>
        private void ExecuteSaveWithProgress()
        {
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    try
                    {
                        ExecuteSave();
                    }
                    finally
                    {
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        private void ExecuteConfigureBillByBill()
        {
        }

        /// <summary>
        /// Shows the broker configuration page in the overlay and closes the overlay when that page
        /// asks to close. No save handler is attached here, so the SalesmanReporting toggle stays
        /// on whatever the page does.
        /// </summary>
        private void ExecuteConfigureSalesmanReporting()
        {
            CurrentPopupPage = new FrmBrokerConfig(isPopupMode: true);
            if (CurrentPopupPage.DataContext is FrmBrokerConfigViewModel vm)
            {
                vm.RequestClose += (s, e) =>
                {
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        private void ExecuteCaptionAccountCategory()
        {
        }

        private void ToggleBalanceSheetPopup()
        {
            IsBalanceSheetPopupOpen = !IsBalanceSheetPopupOpen;
        }

        /// <summary>
        /// Shows the images/notes options page. On close, the summary toggle is recomputed from the
        /// four CompSettings flags with _isLoading raised, so the recompute cannot reopen the page.
        /// </summary>
        private void ExecuteMaintainImagesNotes()
        {
            CurrentPopupPage = new OptionsImagesNotes(OptionsFormType.Account, true);
            if (CurrentPopupPage.DataContext is OptionsImagesNotesViewModel vm)
            {
                vm.RequestClose += (s, e) =>
                {
                    _isLoading = true;
                    // For example, if the user switches the toggle on but leaves all four flags
                    // off in the page, the toggle falls back to off here.
                    MaintainImagesNotes = CompSettings.EnableAccMastNotes ||
                                          CompSettings.EnableNotesInAccVch ||
                                          CompSettings.EnableAccMastImage ||
                                          CompSettings.EnableImagesInAccVch;
                    _isLoading = false;
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Seeds the credit-limit page from CompSettings. On SettingsSaved, the value is assigned
        /// straight to CompSettings rather than to a property here, so ExecuteSave has nothing of
        /// its own to copy for it.
        /// </summary>
        private void ExecuteConfigureCreditLimit()
        {
            CurrentPopupPage = new ConfigSettingsPopup(ConfigSettingsFormType.CreditLimitOptions, isPopupMode: true);
            var vm = CurrentPopupPage.DataContext as ConfigSettingsPopupViewModel;
            if (vm != null)
            {
                // If the page's view model is not the expected type, no values are seeded and no
                // handlers are attached, but the overlay still opens.
                vm.ApplyCreditLimitInOrdersAlso = CompSettings.ApplyCreditLimitInOrders;

                vm.SettingsSaved += (s, e) =>
                {
                    CompSettings.ApplyCreditLimitInOrders = vm.ApplyCreditLimitInOrdersAlso;
                };

                vm.RequestClose += (s, e) =>
                {
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Opens the MSME dropdown only; unlike ToggleMsmePopup, calling it again never closes it.
        /// </summary>
        private void ExecuteConfigureMsmeSize()
        {
            IsMsmePopupOpen = true;
        }

        /// <summary>
        /// Same seed-and-write-back pattern as the credit-limit page, for four cost-centre flags
        /// read from and written to CompSettings.
        /// </summary>
        private void OpenCostCentres()
        {
            CurrentPopupPage = new ConfigSettingsPopup(ConfigSettingsFormType.CostCentres, isPopupMode: true);
            var vm = CurrentPopupPage.DataContext as ConfigSettingsPopupViewModel;
            if (vm != null)
            {
                vm.CarryClosingBalNonRevenue = CompSettings.CarryCCBalNonRev;
                vm.AffectCostCentresNonAccVch = CompSettings.CCInNonAccVch;
                vm.EnsureCompleteAmtAdj = CompSettings.CCCompAmtAdjustment;
                vm.MaintainAccWiseOpBal = CompSettings.MaintainCCAccWiseOpBal;

                vm.SettingsSaved += (s, e) =>
                {
                    CompSettings.CarryCCBalNonRev = vm.CarryClosingBalNonRevenue;
                    CompSettings.CCInNonAccVch = vm.AffectCostCentresNonAccVch;
                    CompSettings.CCCompAmtAdjustment = vm.EnsureCompleteAmtAdj;
                    CompSettings.MaintainCCAccWiseOpBal = vm.MaintainAccWiseOpBal;
                };

                vm.RequestClose += (s, e) =>
                {
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Seeds and writes back a single CompSettings flag for alias addresses and contacts.
        /// </summary>
        private void OpenMultipleAliases()
        {
            CurrentPopupPage = new ConfigSettingsPopup(ConfigSettingsFormType.MultipleAccountAliases, isPopupMode: true);
            var vm = CurrentPopupPage.DataContext as ConfigSettingsPopupViewModel;
            if (vm != null)
            {
                vm.SpecifyDiffAddressMultiAlias = CompSettings.DiffAddContactInAccMulAlias;

                vm.SettingsSaved += (s, e) =>
                {
                    CompSettings.DiffAddContactInAccMulAlias = vm.SpecifyDiffAddressMultiAlias;
                };

                vm.RequestClose += (s, e) =>
                {
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Seeds the page from this view model's bill reference properties rather than from
        /// CompSettings, so edits from an earlier opening in the same session reappear.
        /// SettingsSaved writes back to those properties, and ExecuteSave later commits them to
        /// CompSettings.
        /// </summary>
        private void OpenBillByBill()
        {
            CurrentPopupPage = new ConfigSettingsPopup(ConfigSettingsFormType.BillReferenceGroup, isPopupMode: true);
            var vm = CurrentPopupPage.DataContext as ConfigSettingsPopupViewModel;
            if (vm != null)
            {
                vm.EnableGroupingOfReference = EnableGroupingOfReference;
                vm.EnforceFullAmtAllocationToRef = EnforceFullAmtAllocationToRef;
                vm.ShowPendingRefTillVchDate = ShowPendingRefTillVchDate;
                vm.EnableBillRefNarration = EnableBillRefNarration;
                vm.EnableBillByBillForAllAccounts = EnableBillByBillForAllAccounts;
                vm.AutoCreatePartyRefInSales = AutoCreatePartyRefInSales;
                vm.AutoCreatePartyRefInPurchase = AutoCreatePartyRefInPurchase;
                vm.TagBillRefGroupWith = TagBillRefGroupWith;

                vm.SettingsSaved += (s, e) =>
                {
                    EnableGroupingOfReference = vm.EnableGroupingOfReference;
                    EnforceFullAmtAllocationToRef = vm.EnforceFullAmtAllocationToRef;
                    ShowPendingRefTillVchDate = vm.ShowPendingRefTillVchDate;
                    EnableBillRefNarration = vm.EnableBillRefNarration;
                    EnableBillByBillForAllAccounts = vm.EnableBillByBillForAllAccounts;
                    AutoCreatePartyRefInSales = vm.AutoCreatePartyRefInSales;
                    AutoCreatePartyRefInPurchase = vm.AutoCreatePartyRefInPurchase;
                    TagBillRefGroupWith = vm.TagBillRefGroupWith;
                };

                vm.RequestClose += (s, e) =>
                {
                    ClosePopupOverlay();
                };
            }
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Clears both the flag and the page reference; the handlers attached to the old page's
        /// view model are only reachable through that page.
        /// </summary>
        private void ClosePopupOverlay()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        private void OpenBillRefGroup()
        {
            _navigationService?.NavigateTo(new ConfigSettingsPopup(ConfigSettingsFormType.BillReferenceGroup));
        }

        /// <summary>
        /// Copies every property to CompSettings in one pass, then persists them with a single
        /// saveCompSettings call. Values the popup pages already wrote to CompSettings are saved
        /// along with them.
        /// </summary>
        private void ExecuteSave()
        {
            CompSettings.BillByBill = BillByBillDetails;
            CompSettings.Brokers = SalesmanReporting;
            CompSettings.EnableBankReco = BankReconciliation;
            CompSettings.EnablePDC = PostDatedCheque;
            CompSettings.ShowAccCurBal = ShowAccCurBal;
            CompSettings.CostCentres = CostCentres;
            CompSettings.DoubleEntry = !SingleEntryMode;
            CompSettings.Targets = Targets;
            CompSettings.CompDep = CompanyActDepreciation;
            CompSettings.MaintainAccCategory = AccountCategory;
            // For example, AccountCategory on with a caption of "  " stores "Account Category",
            // and the form's caption field updates to match.
            if (AccountCategory && string.IsNullOrWhiteSpace(AccountCategoryCaption))
            {
                AccountCategoryCaption = "Account Category";
            }
            CompSettings.AccCategoryCaption = AccountCategoryCaption;
            if (BalanceSheetStockUpdation)
            {
                // The selected name is converted back to a stored code; with
                // BalanceSheetStockUpdation off, the stored option is left as it was.
                CompSettings.UpdateBalSheetStockOption = CommonFnc.balSheetStockName2Code(SelectedBalanceSheetOption);
            }
            
            // If MaintainImagesNotes is disabled, ensure all image/notes settings are off.
            if (!MaintainImagesNotes)
            {
                // When the toggle is on, these flags are left as the images/notes page set them;
                // EnableAccNotesInDataEntry is cleared here even though LoadData does not read it.
                CompSettings.EnableAccMastNotes = false;
                CompSettings.EnableAccNotesInDataEntry = false;
                CompSettings.EnableNotesInAccVch = false;
                CompSettings.EnableAccMastImage = false;
                CompSettings.EnableImagesInAccVch = false;
            }
            CompSettings.CreditLimits = CreditLimit;
            CompSettings.EnableUdyamNo = MSME;
            CompSettings.UdyamNo = UdyamNo;
            // The selected dropdown name goes back to the stored integer type, reversing the
            // conversion done in LoadData.
            CompSettings.MSMEType = CommonFnc.getMSMETypeStr2Int(SelectedMsmeOption);
            CompSettings.MaintainBankInstrumentDet = InstrumentDetails;
            CompSettings.EnableChequePrinting = ChequePrinting;
            CompSettings.EnableLedgerReco = LedgerReconciliation;
            CompSettings.MaintainSubLedger = SubLedgers;
            CompSettings.Budgets = Budgets;
            CompSettings.Royality = RoyaltyCalculation;
            CompSettings.AccountWiseInterestRate = AccountWiseInterest;
            CompSettings.MaintainAccMultipleAlias = MultipleAliases;
            CompSettings.EnableEPayment = EnableEPayment;
            CompSettings.ScheduleIIIAccounts = ScheduleIIIAccounts;
            
            // Bill Reference Group settings handling
            CompSettings.BillByBillRefGroup = EnableGroupingOfReference;
            CompSettings.EnableFullAdj = EnforceFullAmtAllocationToRef;
            CompSettings.ShowPendRefsTillDate = ShowPendingRefTillVchDate;
            CompSettings.BillByBillRefNarration = EnableBillRefNarration;
            CompSettings.BillByBillForAllAcc = EnableBillByBillForAllAccounts;
            CompSettings.AutoCreatePartyRefInSalesVch = AutoCreatePartyRefInSales;
            CompSettings.AutoCreatePartyRefInPurcVch = AutoCreatePartyRefInPurchase;
            // The display name from the bill-by-bill page is converted back to its stored code.
            CompSettings.BillRefGroupWith = CommonFnc.billRefGroupName2Code(TagBillRefGroupWith);

            // Now save all accumulated properties via CompanyService
            string errStr = "";
            var companyService = new CompanyService();
            // errStr is filled by the service through the ref parameter and is shown to the user
            // on failure.
            bool result = companyService.saveCompSettings(ref errStr);

            if (result)
            {
                // Any exception from the cache refresh is ignored, so the success message is still
                // shown.
                try { CompSettings.refreshImageFolderExistCache(); } catch { }
                PopupService.Instance.ShowSuccess("Success", "Account settings saved successfully.", () =>
                {
                    // Goes back through the shared NavigationService instance once the user
                    // dismisses the message, not through the injected service or the back button's
                    // frame lookup.
                    if (NavigationService.Instance.CanGoBack)
                        NavigationService.Instance.GoBack();
                });
            }
            else
            {
                // The values assigned to CompSettings above are not undone when the save fails.
                PopupService.Instance.ShowError("Error", $"Failed to save settings: {errStr}");
            }
        }
    }
}
