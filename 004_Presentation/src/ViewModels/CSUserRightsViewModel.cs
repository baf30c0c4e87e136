/*
 * Holds one cloud-sync user's rights and warning levels for editing, as "Y"/"N" strings and as
 * warning option strings that the view binds to. SetData turns a CloudSyncUserDTO into these
 * properties, and GetData writes them back into that same DTO object. Whether a sub-option is
 * enabled depends on company settings in CompSettings and on the Credit Limit or Due Bills level;
 * the setters apply these rules only once _isLoaded is set at the end of SetData. Save either
 * hands the result to a popup caller through EntryDone and CloseAction, or persists it through
 * MobileUserHelper for the user that loadOwnUser loaded.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.DTOs;
using Controller.Constants;
using Controller.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class CSUserRightsViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set to true by save when the popup path is taken or the cloud save succeeds, and to
        /// false by the back command. A popup caller reads it after CloseAction to learn whether
        /// the entry was completed.
        /// </summary>
        private bool _entryDone;
        public bool EntryDone
        {
            get { return _entryDone; }
            set
            {
                _entryDone = value;
                onPropertyChanged(nameof(EntryDone));
            }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Warning options
        public ObservableCollection<string> WarningOptionsList { get; set; }

        // Popup support
        private bool _isPopupMode;
        /// <summary>
        /// Setting this also raises ShowTopBar, whose value is derived from it, so the top bar
        /// hides in popup mode without a separate notification.
        /// </summary>
        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                _isPopupMode = value;
                onPropertyChanged(nameof(IsPopupMode));
                onPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !IsPopupMode;

        /// <summary>
        /// Invoked after a completed save and after back; when it is left null, only EntryDone
        /// changes.
        /// </summary>
        public Action CloseAction { get; set; }

        // ==================== ENABLED FLAGS (UI-driven) ====================
        private bool _isDiscountChangeEnabled = true;
        /// <summary>
        /// The enable flags start true and are recomputed from CompSettings by setInputControls
        /// inside SetData. After load, the sub-option flags are also switched by the CreditLimit,
        /// ClearedChequesOnly, PDC1 and DueBillsOfParty setters.
        /// </summary>
        public bool IsDiscountChangeEnabled
        {
            get { return _isDiscountChangeEnabled; }
            set { _isDiscountChangeEnabled = value; onPropertyChanged(nameof(IsDiscountChangeEnabled)); }
        }

        private bool _isCreditLimitEnabled = true;
        public bool IsCreditLimitEnabled
        {
            get { return _isCreditLimitEnabled; }
            set { _isCreditLimitEnabled = value; onPropertyChanged(nameof(IsCreditLimitEnabled)); }
        }

        private bool _isClearedChequesEnabled = true;
        public bool IsClearedChequesEnabled
        {
            get { return _isClearedChequesEnabled; }
            set { _isClearedChequesEnabled = value; onPropertyChanged(nameof(IsClearedChequesEnabled)); }
        }

        private bool _isPDC1Enabled = true;
        public bool IsPDC1Enabled
        {
            get { return _isPDC1Enabled; }
            set { _isPDC1Enabled = value; onPropertyChanged(nameof(IsPDC1Enabled)); }
        }

        private bool _isDueBillsEnabled = true;
        public bool IsDueBillsEnabled
        {
            get { return _isDueBillsEnabled; }
            set { _isDueBillsEnabled = value; onPropertyChanged(nameof(IsDueBillsEnabled)); }
        }

        private bool _isApplyInSalesOrderEnabled = true;
        public bool IsApplyInSalesOrderEnabled
        {
            get { return _isApplyInSalesOrderEnabled; }
            set { _isApplyInSalesOrderEnabled = value; onPropertyChanged(nameof(IsApplyInSalesOrderEnabled)); }
        }

        private bool _isPDC2Enabled = true;
        public bool IsPDC2Enabled
        {
            get { return _isPDC2Enabled; }
            set { _isPDC2Enabled = value; onPropertyChanged(nameof(IsPDC2Enabled)); }
        }

        // ==================== PROPERTIES ====================
        private string _allowPriceChange = "Y";
        /// <summary>
        /// Rights are held as "Y"/"N" strings for binding. GetData treats only an exact "Y" as
        /// true, so any other text, including null, saves as false.
        /// </summary>
        public string AllowPriceChange
        {
            get { return _allowPriceChange; }
            set { _allowPriceChange = value; onPropertyChanged(nameof(AllowPriceChange)); }
        }

        private string _allowDiscountChange = "Y";
        public string AllowDiscountChange
        {
            get { return _allowDiscountChange; }
            set { _allowDiscountChange = value; onPropertyChanged(nameof(AllowDiscountChange)); }
        }

        private string _allowSharingInvoice = "Y";
        public string AllowSharingInvoice
        {
            get { return _allowSharingInvoice; }
            set { _allowSharingInvoice = value; onPropertyChanged(nameof(AllowSharingInvoice)); }
        }

        private string _allowSharingReports = "Y";
        public string AllowSharingReports
        {
            get { return _allowSharingReports; }
            set { _allowSharingReports = value; onPropertyChanged(nameof(AllowSharingReports)); }
        }

        private string _restrictBackDateEntries = "Y";
        public string RestrictBackDateEntries
        {
            get { return _restrictBackDateEntries; }
            set { _restrictBackDateEntries = value; onPropertyChanged(nameof(RestrictBackDateEntries)); }
        }

        // Warning fields
        private string _negativeStock;
        /// <summary>
        /// The warning fields start null and receive one of the WarningOptionsList strings in
        /// SetData. Null or unknown text saves as level 1 through convertWarningStringToLevel.
        /// </summary>
        public string NegativeStock
        {
            get { return _negativeStock; }
            set { _negativeStock = value; onPropertyChanged(nameof(NegativeStock)); }
        }

        private string _minimumSalesPrice;
        public string MinimumSalesPrice
        {
            get { return _minimumSalesPrice; }
            set { _minimumSalesPrice = value; onPropertyChanged(nameof(MinimumSalesPrice)); }
        }

        private string _salesPriceGreaterThanMRP;
        public string SalesPriceGreaterThanMRP
        {
            get { return _salesPriceGreaterThanMRP; }
            set { _salesPriceGreaterThanMRP = value; onPropertyChanged(nameof(SalesPriceGreaterThanMRP)); }
        }

        private string _creditLimit;
        /// <summary>
        /// The equality check stops a repeated selection from re-running the sub-option rules. The
        /// _isLoaded gate keeps SetData from triggering those rules while it is still assigning
        /// values.
        /// </summary>
        public string CreditLimit
        {
            get { return _creditLimit; }
            set
            {
                if (_creditLimit == value) return;
                _creditLimit = value;
                onPropertyChanged(nameof(CreditLimit));

                if (!_isLoaded)
                    return;
                updateCreditLimitSubOptions();
            }
        }

        private string _clearedChequesOnly = "N";
        /// <summary>
        /// A "Y" here and a "Y" in PDC1 exclude each other: each setter clears the other value and
        /// disables its control. The equality guards end the chain, because clearing PDC1 to "N"
        /// runs its setter only if PDC1 was "Y", and on "N" that setter never assigns
        /// ClearedChequesOnly.
        /// </summary>
        public string ClearedChequesOnly
        {
            get { return _clearedChequesOnly; }
            set
            {
                if (_clearedChequesOnly == value) return;
                _clearedChequesOnly = value;
                onPropertyChanged(nameof(ClearedChequesOnly));

                if (!_isLoaded)
                    return;

                if (value == "Y")
                {
                    // ClearedChequesOnly == Y forces PDC1 = N (mutual exclusion)
                    PDC1 = "N";
                    IsPDC1Enabled = false;
                }
                else if (CompSettings.EnablePDC)
                {
                    // On "N", PDC1 is re-enabled only when the company PDC setting is on; the
                    // Credit Limit check that follows can still turn it off again.
                    IsPDC1Enabled = true;
                }

                // When Credit Limit is "No Action", PDC1 is disabled regardless
                if (CreditLimit == "No Action")
                    IsPDC1Enabled = false;
            }
        }

        private string _pdc1 = "N";
        /// <summary>
        /// Mirror of ClearedChequesOnly: a "Y" here clears and disables the cleared-cheques option.
        /// On "N", that option is re-enabled when CompSettings.EnableBankReco is set.
        /// </summary>
        public string PDC1
        {
            get { return _pdc1; }
            set
            {
                if (_pdc1 == value) return;
                _pdc1 = value;
                onPropertyChanged(nameof(PDC1));

                if (!_isLoaded)
                    return;
                if (value == "Y")
                {
                    // PDC1 == Y forces ClearedChequesOnly = N (mutual exclusion)
                    ClearedChequesOnly = "N";
                    IsClearedChequesEnabled = false;
                }
                else if (CompSettings.EnableBankReco)
                {
                    IsClearedChequesEnabled = true;
                }
            }
        }

        private string _dueBillsOfParty;
        /// <summary>
        /// Uses the same equality guard and load gate as CreditLimit; after load, a change re-runs
        /// updateDueBillsSubOptions.
        /// </summary>
        public string DueBillsOfParty
        {
            get { return _dueBillsOfParty; }
            set
            {
                if (_dueBillsOfParty == value)
                    return;
                _dueBillsOfParty = value;
                onPropertyChanged(nameof(DueBillsOfParty));

                if (!_isLoaded)
                    return;
                updateDueBillsSubOptions();
            }
        }

        private string _applyInSalesOrder = "Y";
        /// <summary>
        /// ApplyInSalesOrder and PDC2 have no equality guard or cascade, and the two may both be
        /// "Y" at once. Apart from user edits, only SetData and updateDueBillsSubOptions assign
        /// them.
        /// </summary>
        public string ApplyInSalesOrder
        {
            get { return _applyInSalesOrder; }
            set { _applyInSalesOrder = value; onPropertyChanged(nameof(ApplyInSalesOrder)); }
        }

        private string _pdc2 = "Y";
        public string PDC2
        {
            get { return _pdc2; }
            set { _pdc2 = value; onPropertyChanged(nameof(PDC2)); }
        }

        // ==================== COMMANDS ====================
        public ICommand SaveCommand { get; }

        // ==================== CONSTRUCTOR ====================
        public CSUserRightsViewModel()
        {
            // WarningOptionsList must exist before any binding queries the IDataErrorInfo indexer,
            // which looks values up in it. SetData is not called here, so a new instance holds the
            // field defaults until the caller loads a user.
            SaveCommand = new RelayCommand(save);
            initializeWarningOptions();
            initializeTopMenu();
        }

        // ==================== INIT ====================
        private void initializeWarningOptions()
        {
            WarningOptionsList = new ObservableCollection<string>
            {
                "No Action",
                "Warning Only",
                "Don't Allow"
            };
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "User Rights & Warning Alarms",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        /// <summary>
        /// setInputControls runs first, and because _isLoaded is still false, none of the setters
        /// below cascade. The enable flags therefore reflect only CompSettings, and each sub-option
        /// value comes from its own expression. A null dto returns at once, leaving the defaults,
        /// _originalDto and _isLoaded unchanged.
        /// </summary>
        public void SetData(CloudSyncUserDTO dto)
        {
            if (dto == null)
                return;

            // Keeping this instance lets GetData write back into it, so fields this screen does
            // not edit, such as the UserName that save reads, survive the round trip.
            _originalDto = dto;

            // Set Input controls based on the CompSettings
            setInputControls();

            // Rights
            AllowPriceChange = dto.PriceChange ? "Y" : "N";
            AllowDiscountChange = dto.DiscChange ? "Y" : "N";
            AllowSharingInvoice = dto.ShareInv ? "Y" : "N";
            AllowSharingReports = dto.ShareReport ? "Y" : "N";
            RestrictBackDateEntries = dto.BackDateEntry ? "Y" : "N";

            // Warning fields - convert from int (1,2,3) to string
            NegativeStock = convertWarningLevelToString(dto.NegativeStock);
            MinimumSalesPrice = convertWarningLevelToString(dto.MinSalePrice);
            SalesPriceGreaterThanMRP = convertWarningLevelToString(dto.SPGreaterThanMRP);

            // Credit Limit and Due Bills of Party, then their sub-options
            CreditLimit = convertWarningLevelToString(dto.CreditLimit);

            // Due Bills of Party
            DueBillsOfParty = convertWarningLevelToString(dto.PendingBills);

            // A sub-option loads as "Y" only when the parent level is 2 or 3 and both company
            // settings allow it. For example, with dto.CreditLimit = 1, ClearedChequesOnly loads
            // as "N" even if dto.CrLimitForClrCheq is true. The two values are computed
            // independently, so both can load as "Y".
            bool creditActionIsAlert = (dto.CreditLimit == 2 || dto.CreditLimit == 3);
            ClearedChequesOnly = (CompSettings.CreditLimits && CompSettings.EnableBankReco && dto.CrLimitForClrCheq && creditActionIsAlert) ? "Y" : "N";
            PDC1 = (CompSettings.CreditLimits && CompSettings.EnablePDC && dto.PDCForCrLimit && creditActionIsAlert) ? "Y" : "N";

            // The due-bills pair follows the same rule, keyed on PendingBills being 2 or 3.
            bool dueBillsActionEnabled = (dto.PendingBills == 2 || dto.PendingBills == 3);
            ApplyInSalesOrder = (CompSettings.BillByBill && CompSettings.OrderProcessing && dto.DueBillsForOrder && dueBillsActionEnabled) ? "Y" : "N";
            PDC2 = (CompSettings.BillByBill && CompSettings.EnablePDC && dto.PDCForDueBills && dueBillsActionEnabled) ? "Y" : "N";

            // Set last so that user edits from here on cascade. A second SetData call starts with
            // the flag already true, so its assignments do trigger the sub-option rules.
            _isLoaded = true;
        }

        /// <summary>
        /// Writes into and returns the same object SetData received, creating a new one when none
        /// was loaded. Sub-option flags are gated again by the company settings: with
        /// CompSettings.CreditLimits false, CrLimitForClrCheq and PDCForCrLimit save as false
        /// whatever the checkboxes show. The parent warning level is not consulted here.
        /// </summary>
        public CloudSyncUserDTO GetData()
        {
            if (_originalDto == null)
                _originalDto = new CloudSyncUserDTO();

            // Rights
            _originalDto.PriceChange = (AllowPriceChange == "Y");
            _originalDto.DiscChange = (AllowDiscountChange == "Y");
            _originalDto.ShareInv = (AllowSharingInvoice == "Y");
            _originalDto.ShareReport = (AllowSharingReports == "Y");
            _originalDto.BackDateEntry = (RestrictBackDateEntries == "Y");

            // Warning fields - convert from string to int (1,2,3)
            _originalDto.NegativeStock = convertWarningStringToLevel(NegativeStock);
            _originalDto.MinSalePrice = convertWarningStringToLevel(MinimumSalesPrice);
            _originalDto.SPGreaterThanMRP = convertWarningStringToLevel(SalesPriceGreaterThanMRP);
            _originalDto.CreditLimit = convertWarningStringToLevel(CreditLimit);
            _originalDto.PendingBills = convertWarningStringToLevel(DueBillsOfParty);

            // Also save SubOptions property values:
            _originalDto.CrLimitForClrCheq = CompSettings.CreditLimits && CompSettings.EnableBankReco && ClearedChequesOnly == "Y";
            _originalDto.PDCForCrLimit     = CompSettings.CreditLimits && CompSettings.EnablePDC && PDC1 == "Y";

            _originalDto.DueBillsForOrder = CompSettings.BillByBill && CompSettings.OrderProcessing && ApplyInSalesOrder == "Y";
            _originalDto.PDCForDueBills   = CompSettings.BillByBill && CompSettings.EnablePDC && PDC2 == "Y";

            return _originalDto;
        }

        /// <summary>
        /// The returned strings must match WarningOptionsList exactly, because the indexer and the
        /// sub-option rules compare against them. Any level outside 1 to 3, such as 0, loads as "No
        /// Action".
        /// </summary>
        private string convertWarningLevelToString(int level)
        {
            switch (level)
            {
                case 1: return "No Action";
                case 2: return "Warning Only";
                case 3: return "Don't Allow";
                default: return "No Action";
            }
        }

        /// <summary>
        /// Inverse of convertWarningLevelToString. Null or unrecognised text falls to level 1, so a
        /// stored 0 round-trips as 1.
        /// </summary>
        private int convertWarningStringToLevel(string warningStr)
        {
            switch (warningStr)
            {
                case "No Action": return 1;
                case "Warning Only": return 2;
                case "Don't Allow": return 3;
                default: return 1;
            }
        }

        /// <summary>
        /// Each sub-option needs both its own company feature and its parent feature. For example,
        /// PDC1 needs EnablePDC and CreditLimits, while PDC2 needs EnablePDC and BillByBill.
        /// </summary>
        private void setInputControls()
        {
            // Disc. Change: ItemWiseDiscountType: 1=Auto, 2=Mixed, 3=Manual > ManualOnlyDiscount
            IsDiscountChangeEnabled = (CompSettings.ItemWiseDiscountType != 3);
            IsCreditLimitEnabled = CompSettings.CreditLimits;
            IsClearedChequesEnabled = CompSettings.EnableBankReco && CompSettings.CreditLimits;
            IsPDC1Enabled = CompSettings.EnablePDC && CompSettings.CreditLimits;
            IsDueBillsEnabled = CompSettings.BillByBill;
            IsApplyInSalesOrderEnabled = CompSettings.OrderProcessing && CompSettings.BillByBill;
            IsPDC2Enabled = CompSettings.EnablePDC && CompSettings.BillByBill;
        }
        /// <summary>
        /// Called from the CreditLimit setter only after load. Clearing values here goes through
        /// their setters, which can adjust the enable flags again as they run.
        /// </summary>
        private void updateCreditLimitSubOptions()
        {
            // When Credit Limit is "No Action" warning propagation has no meaning -> disable and clear all sub-options
            if (CreditLimit == "No Action")
            {
                IsClearedChequesEnabled = false;
                ClearedChequesOnly = "N";
                IsPDC1Enabled = false;
                PDC1 = "N";
                return;
            }

            // Credit Limit is Warning Only or Don't Allow:
            // - ClearedChequesOnly is enabled when EnableBankReco is true AND CreditLimits is true
            // - PDC1 is enabled when EnablePDC is true AND CreditLimits is true
            if (CompSettings.CreditLimits)
            {
                // mutual exclusion: check current PDC1 value first
                if (PDC1 == "Y")
                {
                    // PDC1 is on so ClearedChequesOnly must be disabled to prevent both being active
                    IsClearedChequesEnabled = false;
                    // If both values were "Y", as SetData can leave them, PDC1 is checked first:
                    // it is kept and ClearedChequesOnly is cleared. With CompSettings.CreditLimits
                    // off, this block does not run and the controls stay as setInputControls left
                    // them.
                    ClearedChequesOnly = "N";
                }
                else if (CompSettings.EnableBankReco)
                {
                    IsClearedChequesEnabled = true;
                }

                // check current ClearedChequesOnly before enabling PDC1
                if (ClearedChequesOnly == "Y")
                {
                    IsPDC1Enabled = false;
                    PDC1 = "N";
                }
                else if (CompSettings.EnablePDC)
                {
                    IsPDC1Enabled = true;
                }
            }
        }

        /// <summary>
        /// Above "No Action", this method only enables controls. Values cleared to "N" earlier stay
        /// "N" until the user ticks them again, and with CompSettings.BillByBill off nothing is
        /// enabled.
        /// </summary>
        private void updateDueBillsSubOptions()
        {
            // When Due Bills of Party is "No Action" - warning propagation has no meaning
            // so Apply In SalesOrder and PDC2 are both disabled and cleared to N
            if (DueBillsOfParty == "No Action")
            {
                IsApplyInSalesOrderEnabled = false;
                ApplyInSalesOrder = "N";
                IsPDC2Enabled = false;
                PDC2 = "N";
                return;
            }

            // Due Bills is Warning Only or Don't Allow:
            // - ApplyInSalesOrder is enabled when BillByBill is true AND OrderProcessing is true
            // - PDC2 is enabled when EnablePDC is true AND BillByBill is true
            if (CompSettings.BillByBill)
            {
                if (CompSettings.OrderProcessing)
                    IsApplyInSalesOrderEnabled = true;

                if (CompSettings.EnablePDC)
                    IsPDC2Enabled = true;
            }
        }

        /// <summary>
        /// In a popup, values are not checked or copied here; the caller reads EntryDone and then
        /// GetData. Opened from the menu, the rights are saved to the cloud-sync user loaded by
        /// loadOwnUser, through the same user repository the mobile user form saves with.
        /// </summary>
        private void save(object obj)
        {
            // When not in popup mode, a load error recorded by loadOwnUser short-circuits the
            // condition, so SaveCloudSyncUser is not called and that error is shown. Arguments are
            // evaluated left to right, so the user name is read before GetData runs, and it is
            // null when no user was loaded. On failure the method returns before EntryDone and
            // CloseAction, so the window stays open.
            if (!IsPopupMode)
            {
                string errMsg = _ownUserError ?? "";
                if (_ownUserError != null || !MobileUserHelper.SaveCloudSyncUser(2, _originalDto?.UserName, GetData(), ref errMsg))
                {
                    PopupService.Instance.ShowError("Failure", string.IsNullOrEmpty(errMsg) ? "User rights could not be saved." : errMsg);
                    return;
                }
                PopupService.Instance.ShowSuccess("Success", "User rights saved successfully.");
            }
            EntryDone = true;
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Set only by loadOwnUser; once set, every non-popup save stops with this message.
        /// </summary>
        private string _ownUserError;

        /// <summary>
        /// Opened from the menu: loads the rights of the cloud-sync user of the logged-in user's name;
        /// when there is none, save reports it and writes nothing.
        /// </summary>
        public void loadOwnUser()
        {
            string errMsg = "";
            // A null current user is looked up as an empty name. If no error is reported but the
            // result is null, SetData ignores it and the screen keeps its defaults.
            CloudSyncUserDTO dto = MobileUserHelper.LoadCloudSyncUser(GlobalVars.currUser ?? "", ref errMsg);
            if (!string.IsNullOrEmpty(errMsg)) { _ownUserError = errMsg; return; }
            SetData(dto);
        }

        private bool validate(out string error)
        {
            error = "";
            return true;
        }

        private void backCmdExecute(object obj)
        {
            // Marks the entry as not completed before closing; this is the same flag a popup
            // caller reads after save.
            EntryDone = false;
            CloseAction?.Invoke();
        }

        private CloudSyncUserDTO _originalDto = null;
        private bool _isLoaded = false;

        #region IDataErrorInfo Members

        /// <summary>
        /// There is no object-level error; all checks are per property.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Only the five warning fields are checked. An empty or null value passes, and any other
        /// text must equal one of WarningOptionsList's entries exactly, so "warning only" in lower
        /// case is rejected. Any other column name returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string _ErrorInfo = null;

                switch (columnName)
                {
                    case "NegativeStock":
                        if (!string.IsNullOrEmpty(NegativeStock) && !WarningOptionsList.Contains(NegativeStock))
                            _ErrorInfo = "Invalid selection for Negative Stock";
                        break;
                    case "MinimumSalesPrice":
                        if (!string.IsNullOrEmpty(MinimumSalesPrice) && !WarningOptionsList.Contains(MinimumSalesPrice))
                            _ErrorInfo = "Invalid selection for Minimum Sales Price";
                        break;
                    case "SalesPriceGreaterThanMRP":
                        if (!string.IsNullOrEmpty(SalesPriceGreaterThanMRP) && !WarningOptionsList.Contains(SalesPriceGreaterThanMRP))
                            _ErrorInfo = "Invalid selection for Sales Price greater than MRP";
                        break;
                    case "CreditLimit":
                        if (!string.IsNullOrEmpty(CreditLimit) && !WarningOptionsList.Contains(CreditLimit))
                            _ErrorInfo = "Invalid selection for Credit Limit";
                        break;
                    case "DueBillsOfParty":
                        if (!string.IsNullOrEmpty(DueBillsOfParty) && !WarningOptionsList.Contains(DueBillsOfParty))
                            _ErrorInfo = "Invalid selection for Due Bills of Party";
                        break;
                    default:
                        break;
                }

                return _ErrorInfo;
            }
        }

        #endregion
    }
}
