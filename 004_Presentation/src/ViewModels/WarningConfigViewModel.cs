/*
 * Loads the company's warning and alert settings from CompanyService for the country in
 * CompSettings and shows them as editable values. Stored numeric codes become the WarningOptions
 * strings and the stock-basis strings, and populateDTO turns them back into codes on save. Several
 * warning setters call a check method that recomputes which dependent options are enabled. Those
 * results also depend on company feature flags in CompSettings. ClearedCheques and PDCEnabled are
 * kept as opposites through their setters. Saving raises start and complete progress events around
 * a queued dispatcher call that writes the DTO and reports the outcome in a popup.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class WarningConfigViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// Set true when saveExecute starts and cleared in its finally block, so it is false again
        /// even when the save throws.
        /// </summary>
        private bool _isSaving;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        #endregion

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool IsSaving
        {
            get { return _isSaving; }
            set { _isSaving = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Raised with a 10-second span as a save begins. CompleteProgressRequested is raised when
        /// the queued save work ends, whether it succeeded or threw.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        public event EventHandler RequestClose;

        // ── Menu ─────────────────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Save Command ─────────────────────────────────────────────────
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// Holds one of the WarningOptions strings. Any other text, including null, is saved as
        /// code 1 by getIntFromWarning.
        /// </summary>
        private string _negativeCashWarning;
        public string NegativeCashWarning
        {
            get { return _negativeCashWarning; }
            set { _negativeCashWarning = value; OnPropertyChanged(); }
        }

        private string _negativeStockWarning;
        public string NegativeStockWarning
        {
            get { return _negativeStockWarning; }
            set 
            {
                // The equality guard stops checkNegativeStockWarning from running when the same
                // value is assigned again.
                if (_negativeStockWarning != value)
                {
                    _negativeStockWarning = value;
                    OnPropertyChanged();
                    // Also runs while loadFieldsFromDTO fills the field, so
                    // IsNegativeStockBasisEnabled is already computed before loadData assigns it
                    // again.
                    checkNegativeStockWarning();
                }
            }
        }
        private string _minimumLevelWarning;
        public string MinimumLevelWarning
        {
            get { return _minimumLevelWarning; }
            set { _minimumLevelWarning = value; OnPropertyChanged(); }
        }

        private string _reorderLevelWarning;
        public string ReorderLevelWarning
        {
            get { return _reorderLevelWarning; }
            set { _reorderLevelWarning = value; OnPropertyChanged(); }
        }
        private string _invalidTaxRateWarning;
        public string InvalidTaxRateWarning
        {
            get { return _invalidTaxRateWarning; }
            set { _invalidTaxRateWarning = value; OnPropertyChanged(); }
        }
        private string _salesPriceGreaterThanMRPWarning;
        public string SalesPriceGreaterThanMRPWarning
        {
            get { return _salesPriceGreaterThanMRPWarning; }
            set { _salesPriceGreaterThanMRPWarning = value; OnPropertyChanged(); }
        }
        private string _withoutPANWarning;
        public string WithoutPANWarning
        {
            get { return _withoutPANWarning; }
            set 
            {
                // Only a real change reaches checkWithoutPANWarning, which toggles
                // IsPANLimitEnabled.
                if (_withoutPANWarning != value)
                {
                    _withoutPANWarning = value;
                    OnPropertyChanged();
                    checkWithoutPANWarning();
                }
            }
        }
        private string _cashTransactionWarning;
        public string CashTransactionWarning
        {
            get { return _cashTransactionWarning; }
            set 
            {
                // Only a real change reaches checkCashTransactionWarning, which toggles
                // IsCashLimitEnabled.
                if (_cashTransactionWarning != value)
                {
                    _cashTransactionWarning = value;
                    OnPropertyChanged();
                    checkCashTransactionWarning();
                }
            }
        }
        private string _minimumSalesPriceWarning;
        public string MinimumSalesPriceWarning
        {
            get { return _minimumSalesPriceWarning; }
            set { _minimumSalesPriceWarning = value; OnPropertyChanged(); }
        }
        private string _creditLimitWarning;
        public string CreditLimitWarning
        {
            get { return _creditLimitWarning; }
            set 
            {
                // A change here can reset ClearedCheques and PDCEnabled through
                // checkCreditLimitWarning when the new value is "No Action".
                if (_creditLimitWarning != value)
                {
                    _creditLimitWarning = value;
                    OnPropertyChanged();
                    checkCreditLimitWarning();
                }
            }
        }
        private string _dueBillsWarning;
        public string DueBillsWarning
        {
            get { return _dueBillsWarning; }
            set 
            {
                // A change here recomputes IsOrderProcessingEnabled and
                // IsPDCIncludeSalesOrderEnabled through checkDueBillsWarning.
                if (_dueBillsWarning != value)
                {
                    _dueBillsWarning = value;
                    OnPropertyChanged();
                    checkDueBillsWarning();
                }
            }
        }
        private string _deletionAutoVoucherWarning;
        public string DeletionAutoVoucherWarning
        {
            get { return _deletionAutoVoucherWarning; }
            set { _deletionAutoVoucherWarning = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Saved as BackDateEntry 2 when true and 1 when false. On load, any stored value other
        /// than 1 reads as true.
        /// </summary>
        private bool _autoBackDateAlert;
        public bool AutoBackDateAlert
        {
            get { return _autoBackDateAlert; }
            set { _autoBackDateAlert = value; OnPropertyChanged(); }
        }
        private bool _startupPDCEntry;
        public bool StartupPDCEntry
        {
            get { return _startupPDCEntry; }
            set { _startupPDCEntry = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Unlike the other startup flags, this one is stored as 1/0 rather than 2/1. On load, any
        /// nonzero value reads as true.
        /// </summary>
        private bool _startupNegativeCashAlert;
        public bool StartupNegativeCashAlert
        {
            get { return _startupNegativeCashAlert; }
            set { _startupNegativeCashAlert = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Holds one of the four basis strings from getStringFromStockBasis. Unknown text is saved
        /// as 0, the same code as "Main Qty".
        /// </summary>
        private string _negativeStockBasis;
        public string NegativeStockBasis
        {
            get { return _negativeStockBasis; }
            set { _negativeStockBasis = value; OnPropertyChanged(); }
        }
        private string _maximumLevelWarning;
        public string MaximumLevelWarning
        {
            get { return _maximumLevelWarning; }
            set { _maximumLevelWarning = value; OnPropertyChanged(); }
        }
        private string _saleWithoutDLWarning;
        public string SaleWithoutDLWarning
        {
            get { return _saleWithoutDLWarning; }
            set { _saleWithoutDLWarning = value; OnPropertyChanged(); }
        }
        private string _budgetLimitWarning;
        public string BudgetLimitWarning
        {
            get { return _budgetLimitWarning; }
            set { _budgetLimitWarning = value; OnPropertyChanged(); }
        }
        private string _hSNBlankWarning;
        public string HSNBlankWarning
        {
            get { return _hSNBlankWarning; }
            set { _hSNBlankWarning = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Shown as text formatted with "0.00". On save it is parsed as a double, and text that
        /// does not parse leaves dto.SRAmt unassigned.
        /// </summary>
        private string _panLimit;
        public string PANLimit
        {
            get { return _panLimit; }
            set { _panLimit = value; OnPropertyChanged(); }
        }
        private string _cashLimit;
        public string CashLimit
        {
            get { return _cashLimit; }
            set { _cashLimit = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// A plain auto-property with no change notification, like the four flags at the end of the
        /// property list. A value set in code after a view has read it is not pushed to that view.
        /// </summary>
        public bool PurchasePriceAsMSP { get; set; }

        private bool _clearedCheques;
        public bool ClearedCheques
        {
            get { return _clearedCheques; }
            set
            {
                // The guard ends the ping-pong with PDCEnabled. Setting true when PDCEnabled is
                // true sets PDCEnabled false. That setter then assigns ClearedCheques true again,
                // which equals the current value, so the chain stops after one round.
                if (_clearedCheques != value)
                {
                    _clearedCheques = value;
                    OnPropertyChanged();
                    if (_clearedCheques)
                    {
                        PDCEnabled = false;
                    }
                    else
                    {
                        PDCEnabled = true;
                    }
                }
            }
        }

        private bool _pdcEnabled;
        public bool PDCEnabled
        {
            get { return _pdcEnabled; }
            set
            {
                // The mirror of ClearedCheques. Each setter forces the other to the opposite
                // value, so after any assignment through the setters exactly one of the two is
                // true.
                if (_pdcEnabled != value)
                {
                    _pdcEnabled = value;
                    OnPropertyChanged();
                    if (_pdcEnabled)
                    {
                        ClearedCheques = false;
                    }
                    else
                    {
                        ClearedCheques = true;
                    }
                }
            }
        }
        public bool IncludeSalesOrder { get; set; }
        public bool PDCIncludeSalesOrder { get; set; }
        public bool TrialDifferenceAlert { get; set; }
        public bool TreatBlockAsWarningOnly { get; set; }
        /// <summary>
        /// These exact strings are what getIntFromWarning and getStringFromWarning match on.
        /// Renaming an entry here without changing those switches makes it save as code 1.
        /// </summary>
        public List<string> WarningOptions { get; } = new List<string>
{ "No Action", "Warning Only", "Don't Allow" };


        /// <summary>
        /// Builds the menu and command, then loads from the service synchronously, so constructing
        /// the view model performs the data read.
        /// </summary>
        public WarningConfigViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // The back arrow calls backCommandExecute, which needs the clicked element as
                    // its command parameter.
                    TitleText           = "Warning Configuration",
                    UsedForListing      = false,
                    StarSource          = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand         = new RelayCommand(backCommandExecute)
                }
            };

            SaveCommand = new RelayCommand(saveExecute);
            loadData();
        }

        #region startUP

        /// <summary>
        /// Each enable flag notifies only on a real change. They are assigned in loadData and
        /// recomputed by the check methods when the related warning changes.
        /// </summary>
        private bool _isBudgetLimitEnabled;
        public bool IsBudgetLimitEnabled
        {
            get { return _isBudgetLimitEnabled; }
            set
            {
                if (_isBudgetLimitEnabled != value)
                {
                    _isBudgetLimitEnabled = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool _isCreditLimitEnabled;
        public bool IsCreditLimitEnabled
        {
            get { return _isCreditLimitEnabled; }
            set
            {
                if (_isCreditLimitEnabled != value)
                {
                    _isCreditLimitEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isDueBillsEnabled;
        public bool IsDueBillsEnabled
        {
            get { return _isDueBillsEnabled; }
            set
            {
                if (_isDueBillsEnabled != value)
                {
                    _isDueBillsEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isInvalidTaxRateEnabled;
        public bool IsInvalidTaxRateEnabled
        {
            get { return _isInvalidTaxRateEnabled; }
            set
            {
                if (_isInvalidTaxRateEnabled != value)
                {
                    _isInvalidTaxRateEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isPDCWarningEnabled;
        public bool IsPDCWarningEnabled
        {
            get { return _isPDCWarningEnabled; }
            set
            {
                if (_isPDCWarningEnabled != value)
                {
                    _isPDCWarningEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isDLNoEnabled;
        public bool IsDLNoEnabled
        {
            get { return _isDLNoEnabled; }
            set
            {
                if (_isDLNoEnabled != value)
                {
                    _isDLNoEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isClearedChequesEnabled;
        public bool IsClearedChequesEnabled
        {
            get { return _isClearedChequesEnabled; }
            set
            {
                if (_isClearedChequesEnabled != value)
                {
                    _isClearedChequesEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isOrderProcessingEnabled;
        public bool IsOrderProcessingEnabled
        {
            get { return _isOrderProcessingEnabled; }
            set
            {
                if (_isOrderProcessingEnabled != value)
                {
                    _isOrderProcessingEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isPDCIncludeSalesOrderEnabled;
        public bool IsPDCIncludeSalesOrderEnabled
        {
            get { return _isPDCIncludeSalesOrderEnabled; }
            set
            {
                if (_isPDCIncludeSalesOrderEnabled != value)
                {
                    _isPDCIncludeSalesOrderEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isNegativeStockBasisEnabled;
        public bool IsNegativeStockBasisEnabled
        {
            get { return _isNegativeStockBasisEnabled; }
            set
            {
                if (_isNegativeStockBasisEnabled != value)
                {
                    _isNegativeStockBasisEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isHSNBlankEnabled;
        public bool IsHSNBlankEnabled
        {
            get { return _isHSNBlankEnabled; }
            set
            {
                if (_isHSNBlankEnabled != value)
                {
                    _isHSNBlankEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isIncludePDCEnabled;
        public bool IsIncludePDCEnabled
        {
            get { return _isIncludePDCEnabled; }
            set
            {
                if (_isIncludePDCEnabled != value)
                {
                    _isIncludePDCEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isPANLimitEnabled;
        public bool IsPANLimitEnabled
        {
            get { return _isPANLimitEnabled; }
            set
            {
                if (_isPANLimitEnabled != value)
                {
                    _isPANLimitEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        private bool _isCashLimitEnabled;
        public bool IsCashLimitEnabled
        {
            get { return _isCashLimitEnabled; }
            set
            {
                if (_isCashLimitEnabled != value)
                {
                    _isCashLimitEnabled = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// Reads the settings for the current country and fills every field. It then derives the
        /// enable flags from CompSettings feature switches and the just-loaded warning values.
        /// </summary>
        private void loadData()
        {
            CompanyService service = new CompanyService();
            int countryId = Controller.Constants.CompSettings.Country;

            WarningAlarmDTO warningAlarmDTO = service.loadWarningAlarm(countryId, true);

            // Must run before the flag assignments below, because several of them read the warning
            // strings it sets.
            loadFieldsFromDTO(warningAlarmDTO);
            // These assignments overwrite whatever the setter-triggered check methods computed
            // during loadFieldsFromDTO, so the values set here are the ones the view starts with.
            IsBudgetLimitEnabled = Controller.Constants.CompSettings.Budgets;
            IsCreditLimitEnabled = Controller.Constants.CompSettings.CreditLimits;
            IsDueBillsEnabled = Controller.Constants.CompSettings.BillByBill;
            // Only country id 1 enables the invalid-tax-rate and blank-HSN options.
            bool isIndia = Controller.Constants.CompSettings.Country == 1;
            IsInvalidTaxRateEnabled = isIndia;
            IsHSNBlankEnabled = isIndia;
            IsPDCWarningEnabled = Controller.Constants.CompSettings.EnablePDC;
            IsDLNoEnabled = Controller.Constants.CompSettings.EnableDrugLicence;
            // Both CompSettings switches must be on. For example, CreditLimits true with
            // EnableBankReco false leaves the cleared-cheques option disabled.
            IsClearedChequesEnabled = Controller.Constants.CompSettings.CreditLimits && Controller.Constants.CompSettings.EnableBankReco;
            IsIncludePDCEnabled = Controller.Constants.CompSettings.EnablePDC && Controller.Constants.CompSettings.CreditLimits;
            // Order processing is enabled only when the company has it and the due-bills warning
            // is anything but "No Action". The PDC sales-order option additionally needs
            // EnablePDC.
            IsOrderProcessingEnabled = Controller.Constants.CompSettings.OrderProcessing && DueBillsWarning != getStringFromWarning(1);
            IsPDCIncludeSalesOrderEnabled = IsOrderProcessingEnabled && Controller.Constants.CompSettings.EnablePDC;
            // Compares with the literal "No Action", which is the same text
            // getStringFromWarning(1) returns.
            IsNegativeStockBasisEnabled = Controller.Constants.CompSettings.AlternateUnit && NegativeStockWarning != "No Action";
            IsPANLimitEnabled = WithoutPANWarning != getStringFromWarning(1);
            IsCashLimitEnabled = CashTransactionWarning != getStringFromWarning(1);
        }

        /// <summary>
        /// Queues the save at Background priority, which is below WPF's render priority, so the
        /// IsSaving change and progress start can be drawn first. The work still runs on the UI
        /// thread, so the service call blocks the UI while it runs.
        /// </summary>
        private void saveExecute(object obj)
        {
            IsSaving = true;
            StartProgressRequested?.Invoke(TimeSpan.FromSeconds(10));
            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(() =>
                {
                    try
                    {
                        WarningAlarmDTO warningAlarmDTO = populateDTO();
                        CompanyService service = new CompanyService();
                        string msg = "";
                        // The service fills msg through ref, and that text is appended to the
                        // error popup when the save fails.
                        if (service.saveWarningAlarm(warningAlarmDTO, ref msg))
                        {
                            // Navigation back happens only after the user dismisses the success
                            // popup, and only if the application NavigationService has history.
                            PopupService.Instance.ShowSuccess("Success", "Warning Configuration saved successfully!", () =>
                            {
                                if (NavigationService.Instance.CanGoBack)
                                    NavigationService.Instance.GoBack();
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Error", $"Failed to save Warning Configuration. {msg}");
                        }
                    }
                    finally
                    {
                        // Runs even when populateDTO or the service throws. The exception itself
                        // is not caught here.
                        IsSaving = false;
                        CompleteProgressRequested?.Invoke();
                    }
                }));
        }

        /// <summary>
        /// Builds a fresh DTO from the current field values. Example: "Don't Allow" becomes 3,
        /// "Warning Only" becomes 2, and anything else, including null, becomes 1.
        /// </summary>
        private WarningAlarmDTO populateDTO()
        {
            WarningAlarmDTO dto = new WarningAlarmDTO();
            dto.NegativeCash = getIntFromWarning(NegativeCashWarning);
            dto.NegativeStock = getIntFromWarning(NegativeStockWarning);
            dto.MinimumLevel = getIntFromWarning(MinimumLevelWarning);
            dto.ReorderLevel = getIntFromWarning(ReorderLevelWarning);
            dto.InvalidTaxRate = getIntFromWarning(InvalidTaxRateWarning);
            dto.SalePriceGreaterThanMRP = getIntFromWarning(SalesPriceGreaterThanMRPWarning);
            dto.SaleReceiptPAN = getIntFromWarning(WithoutPANWarning);
            dto.CashTranGreaterThanSpecifiedAmt = getIntFromWarning(CashTransactionWarning);
            dto.MinSalePrice = getIntFromWarning(MinimumSalesPriceWarning);
            dto.CreditLimit = getIntFromWarning(CreditLimitWarning);
            dto.PendingBills = getIntFromWarning(DueBillsWarning);
            dto.AutoVchNumVchs = getIntFromWarning(DeletionAutoVoucherWarning);
            // On/off flags here are stored as 2 for on and 1 for off. OBDifferenceStartup below
            // uses the same encoding.
            dto.BackDateEntry = AutoBackDateAlert ? 2 : 1;
            dto.PDCStartup = StartupPDCEntry ? 2 : 1;
            dto.NegativeCashStartup = StartupNegativeCashAlert ? 1 : 0; // 0 = no, 1 = yes
            dto.NegStockUnit = getIntFromStockBasis(NegativeStockBasis);
            dto.MaximumLevel = getIntFromWarning(MaximumLevelWarning);
            dto.DrugLiceNo = getIntFromWarning(SaleWithoutDLWarning);
            dto.BudgetLimit = getIntFromWarning(BudgetLimitWarning);
            dto.BlankHSNinItem = getIntFromWarning(HSNBlankWarning);
            double panLimitValue;
            // TryParse uses the current culture, so the decimal separator must match the one
            // ToString("0.00") produced on load.
            if (double.TryParse(PANLimit, out panLimitValue))
            {
                dto.SRAmt = panLimitValue;
            }
            double cashLimitValue;
            if (double.TryParse(CashLimit, out cashLimitValue))
            {
                dto.CashAmt = cashLimitValue;
            }
            dto.TreatPurcPriceAsMSP = PurchasePriceAsMSP;
            dto.CreditLimitForClearedCheque = ClearedCheques;
            dto.IncludePDC = PDCEnabled;
            dto.DueBillWarningForOrder = IncludeSalesOrder;
            // Stored inverted. Ticking the option clears ExcludePDCDueBills, and loadFieldsFromDTO
            // inverts it back.
            dto.ExcludePDCDueBills = !PDCIncludeSalesOrder;
            dto.TreatDontAllowAsAllowWithWarnForSuperUser = TreatBlockAsWarningOnly;
            dto.OBDifferenceStartup = TrialDifferenceAlert ? 2 : 1;
            // These three fields are always written as 0, whatever the service returned when the
            // settings were loaded.
            dto.TaxInvoice2URD = 0;
            dto.RetInvoice2RD = 0;
            dto.BeforeAfterGSTAppDate = 0;
            return dto;
        }

        /// <summary>
        /// "No Action" disables the order-processing option. The PDC sales-order option follows it
        /// and also needs EnablePDC.
        /// </summary>
        private void checkDueBillsWarning()
        {
            bool isEnabled = DueBillsWarning != getStringFromWarning(1);
            IsOrderProcessingEnabled = Controller.Constants.CompSettings.OrderProcessing && isEnabled;
            IsPDCIncludeSalesOrderEnabled = IsOrderProcessingEnabled && Controller.Constants.CompSettings.EnablePDC;
        }

        /// <summary>
        /// The stock-basis choice is enabled only with AlternateUnit on and a negative-stock
        /// warning other than "No Action".
        /// </summary>
        private void checkNegativeStockWarning()
        {
            bool isEnabled = NegativeStockWarning != "No Action";
            IsNegativeStockBasisEnabled = Controller.Constants.CompSettings.AlternateUnit && isEnabled;
        }

        /// <summary>
        /// Recomputes both credit-limit sub-options. When the credit-limit warning becomes "No
        /// Action", it also forces ClearedCheques false and PDCEnabled true. It writes the fields
        /// directly and raises each notification itself, skipping the setters' cross-updates.
        /// </summary>
        private void checkCreditLimitWarning()
        {
            bool isEnabled = CreditLimitWarning != getStringFromWarning(1);
            IsClearedChequesEnabled = Controller.Constants.CompSettings.CreditLimits && Controller.Constants.CompSettings.EnableBankReco && isEnabled;
            IsIncludePDCEnabled = Controller.Constants.CompSettings.EnablePDC && Controller.Constants.CompSettings.CreditLimits && isEnabled;
            if (!isEnabled)
            {
                if (_clearedCheques)
                {
                    _clearedCheques = false;
                    OnPropertyChanged(nameof(ClearedCheques));
                }
                if (!_pdcEnabled)
                {
                    _pdcEnabled = true;
                    OnPropertyChanged(nameof(PDCEnabled));
                }
            }
        }

        private void checkWithoutPANWarning()
        {
            // Any value other than "No Action" lets the PAN amount be edited.
            bool isEnabled = WithoutPANWarning != getStringFromWarning(1);
            IsPANLimitEnabled = isEnabled;
        }

        private void checkCashTransactionWarning()
        {
            // Any value other than "No Action" lets the cash limit amount be edited.
            bool isEnabled = CashTransactionWarning != getStringFromWarning(1);
            IsCashLimitEnabled = isEnabled;
        }

        /// <summary>
        /// Codes 2 and 3 map to their strings, and every other code, such as 0 or 1, maps to "No
        /// Action". A stored 0 therefore loads as "No Action" and is saved back as 1.
        /// </summary>
        private string getStringFromWarning(int value)
        {
            switch (value)
            {
                case 2: return "Warning Only";
                case 3: return "Don't Allow";
                default: return "No Action";
            }
        }

        /// <summary>
        /// The inverse of getStringFromWarning for the three WarningOptions strings. Anything else
        /// falls to 1.
        /// </summary>
        private int getIntFromWarning(string value)
        {
            switch (value)
            {
                case "Warning Only": return 2;
                case "Don't Allow": return 3;
                default: return 1;
            }
        }

        /// <summary>
        /// Codes 1 to 3 map to alternate-unit choices, and 0 or any unknown code shows "Main Qty".
        /// An unknown stored code is therefore saved back as 0.
        /// </summary>
        private string getStringFromStockBasis(int value)
        {
            switch (value)
            {
                case 1: return "Alt. Qty";
                case 2: return "Main and Alt. Qty";
                case 3: return "Main or Alt. Qty";
                default: return "Main Qty";
            }
        }

        private int getIntFromStockBasis(string value)
        {
            switch (value)
            {
                case "Alt. Qty": return 1;
                case "Main and Alt. Qty": return 2;
                case "Main or Alt. Qty": return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// Expects the clicked element as its parameter. It goes back through the element's WPF
        /// navigation host if that host has history, and otherwise closes the element's window. A
        /// parameter that is not a DependencyObject does nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject element)
            {
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }

                var window = Window.GetWindow(element);
                window?.Close();
            }
        }

        /// <summary>
        /// Assigns through the public setters, so the check methods fire as each warning is filled.
        /// The order matters: CreditLimitWarning is set before the cheque and PDC fields, so its
        /// reset is overwritten by the stored values.
        /// </summary>
        private void loadFieldsFromDTO(WarningAlarmDTO warningAlarmDTO)
        {
            NegativeCashWarning = getStringFromWarning(warningAlarmDTO.NegativeCash);
            NegativeStockWarning = getStringFromWarning(warningAlarmDTO.NegativeStock);
            MinimumLevelWarning = getStringFromWarning(warningAlarmDTO.MinimumLevel);
            ReorderLevelWarning = getStringFromWarning(warningAlarmDTO.ReorderLevel);
            InvalidTaxRateWarning = getStringFromWarning(warningAlarmDTO.InvalidTaxRate);
            SalesPriceGreaterThanMRPWarning = getStringFromWarning(warningAlarmDTO.SalePriceGreaterThanMRP);
            WithoutPANWarning = getStringFromWarning(warningAlarmDTO.SaleReceiptPAN);
            CashTransactionWarning = getStringFromWarning(warningAlarmDTO.CashTranGreaterThanSpecifiedAmt);
            MinimumSalesPriceWarning = getStringFromWarning(warningAlarmDTO.MinSalePrice);
            CreditLimitWarning = getStringFromWarning(warningAlarmDTO.CreditLimit);
            DueBillsWarning = getStringFromWarning(warningAlarmDTO.PendingBills);
            DeletionAutoVoucherWarning = getStringFromWarning(warningAlarmDTO.AutoVchNumVchs);
            // Any stored value other than 1 turns the alert on, matching the 2/1 encoding used by
            // populateDTO.
            AutoBackDateAlert = !(warningAlarmDTO.BackDateEntry == 1);
            StartupPDCEntry = !(warningAlarmDTO.PDCStartup == 1);
            StartupNegativeCashAlert = (warningAlarmDTO.NegativeCashStartup != 0);
            TrialDifferenceAlert = !(warningAlarmDTO.OBDifferenceStartup == 1);
            NegativeStockBasis = getStringFromStockBasis(warningAlarmDTO.NegStockUnit);
            MaximumLevelWarning = getStringFromWarning(warningAlarmDTO.MaximumLevel);
            SaleWithoutDLWarning = getStringFromWarning(warningAlarmDTO.DrugLiceNo);
            BudgetLimitWarning = getStringFromWarning(warningAlarmDTO.BudgetLimit);
            HSNBlankWarning = getStringFromWarning(warningAlarmDTO.BlankHSNinItem);
            // Formats with the current culture. For example, 200000 becomes "200000.00", with the
            // culture's decimal separator.
            PANLimit = warningAlarmDTO.SRAmt.ToString("0.00");
            CashLimit = warningAlarmDTO.CashAmt.ToString("0.00");
            PurchasePriceAsMSP = warningAlarmDTO.TreatPurcPriceAsMSP;
            // Written to the backing fields directly, so the two mutually opposite setters do not
            // flip each other. The stored pair is kept as it is, even if both values are equal.
            _clearedCheques = warningAlarmDTO.CreditLimitForClearedCheque;
            OnPropertyChanged(nameof(ClearedCheques));
            _pdcEnabled = warningAlarmDTO.IncludePDC;
            OnPropertyChanged(nameof(PDCEnabled));
            IncludeSalesOrder = warningAlarmDTO.DueBillWarningForOrder;
            PDCIncludeSalesOrder = !warningAlarmDTO.ExcludePDCDueBills;
            TreatBlockAsWarningOnly = warningAlarmDTO.TreatDontAllowAsAllowWithWarnForSuperUser;
        }
        #endregion
    }
}
