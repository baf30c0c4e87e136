/*
 * Drives a dialog that edits either e-way bill or e-invoice settings, selected by FormType. The
 * settings come from the company-wide CompSettings or, after SetBranchData, from a BranchDTO. Each
 * load sets _loadingData, so the restriction-flag setters skip both the lock popup and the
 * print-flag cascade. SaveCommand validates the form, writes the values back to the active target
 * and then raises RequestClose. Setting FormType only changes the mode flags and the title, so
 * callers must call LoadFormTypeSpecificData or SetBranchData after it to load fields for that
 * mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Presentation.Commands;
using Controller.Constants;
using Controller.DTOs;
using Presentation.Services;
using Domain.Users.Core;
using Domain.Users.Policies;

namespace Presentation.ViewModels
{
    public class EWayBillConfigurationViewModel : ViewModelBase
    {
        // Backing fields
        private EWayBillFormType _formType;
        private string _fromPlace;
        private string _pinCode;
        private string _amountB2BB2C;
        private bool _isRequiredForLocal;
        private string _applicableTransaction;
        private string _amountB2BB2C2;
        private string _distanceKM;
        private string _amountApplicableType;
        private string _printFormat;
        private bool _generateWithEInvoice;
        /// <summary>
        /// When true and no load is running, user edits to the three restriction flags are refused
        /// with _restrictFlagsLockMsg.
        /// </summary>
        private bool _restrictFlagsLocked;
        private string _restrictFlagsLockMsg = "";
        /// <summary>
        /// True only inside LoadFormTypeSpecificData and SetBranchData, so that code can assign
        /// restriction flags past the lock.
        /// </summary>
        private bool _loadingData;
        private bool _restrictChangeApplicability;
        private bool _restrictModifyDelete;
        private bool _restrictPrintIfNoEInvoice;
        private string _titleText;
        private bool _showTopBar = true;
        /// <summary>
        /// Non-null switches saving into branch mode, where only this DTO is written and
        /// CompSettings is left untouched.
        /// </summary>
        private BranchDTO _branchDet;

        /// <summary>
        /// Raised only after validation passes and the values have been written back.
        /// </summary>
        public event EventHandler RequestClose;

        public EWayBillFormType FormType
        {
            get => _formType;
            // The SetProperty result is ignored, so the mode flags and the title are refreshed
            // even when the value is unchanged; the fields are not reloaded here.
            set
            {
                SetProperty(ref _formType, value);
                OnPropertyChanged(nameof(IsEWayBillMode));
                OnPropertyChanged(nameof(IsEInvoiceMode));
                UpdateTitleForFormType();
            }
        }

        public bool IsEWayBillMode => _formType == EWayBillFormType.EWayBill;
        public bool IsEInvoiceMode => _formType == EWayBillFormType.EInvoice;

        public bool ShowTopBar
        {
            get => _showTopBar;
            set => SetProperty(ref _showTopBar, value);
        }

        private void UpdateTitleForFormType()
        {
            TitleText = _formType == EWayBillFormType.EWayBill
                ? "E-Way Bill Configuration"
                : "E-Invoice Configuration";
        }

        // Form Fields
        public string FromPlace
        {
            get => _fromPlace;
            set => SetProperty(ref _fromPlace, value);
        }

        public string PinCode
        {
            get => _pinCode;
            set
            {
                // Accepts null, empty or up to six digits, so partial typing such as "560" is
                // allowed; any other value, such as "56001a" or a stored seven-digit code, is
                // dropped and the previous value stays.
                if (string.IsNullOrEmpty(value) || Regex.IsMatch(value, @"^\d{0,6}$"))
                {
                    SetProperty(ref _pinCode, value);
                }
            }
        }

        public string AmountB2BB2C
        {
            get => _amountB2BB2C;
            set => SetProperty(ref _amountB2BB2C, value);
        }

        public bool IsRequiredForLocal
        {
            get => _isRequiredForLocal;
            set => SetProperty(ref _isRequiredForLocal, value);
        }

        public string ApplicableTransaction
        {
            get => _applicableTransaction;
            set => SetProperty(ref _applicableTransaction, value);
        }

        public string AmountB2BB2C2
        {
            get => _amountB2BB2C2;
            set => SetProperty(ref _amountB2BB2C2, value);
        }

        public string DistanceKM
        {
            get => _distanceKM;
            set => SetProperty(ref _distanceKM, value);
        }

        public string AmountApplicableType
        {
            get => _amountApplicableType;
            set => SetProperty(ref _amountApplicableType, value);
        }

        public string PrintFormat
        {
            get => _printFormat;
            set => SetProperty(ref _printFormat, value);
        }

        public bool GenerateWithEInvoice
        {
            get => _generateWithEInvoice;
            set => SetProperty(ref _generateWithEInvoice, value);
        }

        // Restrict Sub Users Checkboxes with lock enforcement
        private bool BlockRestrictFlagChange()
        {
            // Returns true after showing the warning, which tells the caller to cancel its change;
            // during loads it never blocks.
            if (_restrictFlagsLocked && !_loadingData)
            {
                PopupService.Instance.ShowWarning("Can't Change !", _restrictFlagsLockMsg);
                return true;
            }
            return false;
        }

        public bool RestrictChangeApplicability
        {
            get => _restrictChangeApplicability;
            set
            {
                // The value is compared first so a binding that rewrites the same value raises no
                // popup; on a block, re-raising PropertyChanged makes the checkbox fall back to
                // the stored value.
                if (value != _restrictChangeApplicability && BlockRestrictFlagChange())
                { OnPropertyChanged(nameof(RestrictChangeApplicability)); return; }
                SetProperty(ref _restrictChangeApplicability, value);
                // If Change Applicability is unchecked, Print restriction is also cleared
                if (!_loadingData && _formType == EWayBillFormType.EInvoice && !value && _restrictPrintIfNoEInvoice)
                {
                    // Writes the field directly, so the print flag is cleared even when the lock
                    // is set; this happens only in EInvoice mode and outside loads.
                    _restrictPrintIfNoEInvoice = false;
                    OnPropertyChanged(nameof(RestrictPrintIfNoEInvoice));
                }
            }
        }

        public bool RestrictModifyDelete
        {
            get => _restrictModifyDelete;
            set
            {
                if (value != _restrictModifyDelete && BlockRestrictFlagChange())
                { OnPropertyChanged(nameof(RestrictModifyDelete)); return; }
                SetProperty(ref _restrictModifyDelete, value);
            }
        }

        public bool RestrictPrintIfNoEInvoice
        {
            get => _restrictPrintIfNoEInvoice;
            set
            {
                if (value != _restrictPrintIfNoEInvoice && BlockRestrictFlagChange())
                { OnPropertyChanged(nameof(RestrictPrintIfNoEInvoice)); return; }
                SetProperty(ref _restrictPrintIfNoEInvoice, value);
            }
        }

        // Title
        public string TitleText
        {
            get => _titleText;
            set
            {
                // Raises the change notification on every assignment, even for the same text.
                _titleText = value;
                OnPropertyChanged(nameof(TitleText));
            }
        }

        // Dropdown Lists
        public ObservableCollection<string> ApplicableTransactionList { get; set; }
        public ObservableCollection<string> AmountApplicableTypeList { get; set; }
        public ObservableCollection<string> PrintFormatList { get; set; }

        // Commands
        public ICommand SaveCommand { get; }

        public EWayBillConfigurationViewModel()
        {
            // This first title is replaced by UpdateTitleForFormType whenever FormType is set.
            TitleText = "E-Way Bill Configuration";
            SaveCommand = new RelayCommand(_ => SaveConfiguration());

            LoadDropdownData();
            // The load runs before the lock is set, and _loadingData also bypasses the lock, so
            // company values always reach the checkboxes.
            LoadDataFromCompSettings();

            // Restrict flag lock: when users exist, only the super user can change these flags
            if (UserSession.isInitialized && !UserPolicy.isNoUserExists()() && !UserPolicy.isSuperUser()())
            {
                // The lock applies only when a session is initialized, users exist and the current
                // user is not the super user; branch mode later overrides the message.
                _restrictFlagsLocked = true;
                _restrictFlagsLockMsg = "This option can be changed by Super User only.";
            }
        }

        /// <summary>
        /// These literal strings are compared exactly in the load and save code: the first entry of
        /// each list maps to 0 and the second to 1, so renaming an entry breaks that mapping.
        /// </summary>
        private void LoadDropdownData()
        {
            ApplicableTransactionList = new ObservableCollection<string>
            {
                "Both (B2B / B2C)",
                "Only B2B"
            };

            AmountApplicableTypeList = new ObservableCollection<string>
            {
                "Bill Amount",
                "Taxable Amount"
            };

            PrintFormatList = new ObservableCollection<string>
            {
                "Summary",
                "Detailed"
            };
        }

        /// <summary>Opened straight from the menu: the e-way bill settings the company keeps (FormType starts as EWayBill).</summary>
        private void LoadDataFromCompSettings()
        {
            LoadFormTypeSpecificData();
        }

        /// <summary>
        /// The try/finally resets _loadingData even if reading a setting throws, so the lock check
        /// is never left disabled.
        /// </summary>
        public void LoadFormTypeSpecificData()
        {
            _loadingData = true;
            try { LoadFormTypeSpecificDataCore(); }
            finally { _loadingData = false; }
        }

        private void LoadFormTypeSpecificDataCore()
        {
            // Any value other than EWayBill takes the e-invoice branch.
            if (_formType == EWayBillFormType.EWayBill)
            {
                FromPlace = CompSettings.EWayBillFromPlace ?? "";
                PinCode = CompSettings.EWayBillPinCode ?? "";
                // Amounts are shown with two decimals, so 50000 becomes "50000.00"; ToString and
                // TryParse on save both use the current culture.
                AmountB2BB2C = CompSettings.EWayBillApplicableOnAmt.ToString("0.00");
                AmountB2BB2C2 = CompSettings.EWayBillLocalAmt.ToString("0.00");
                DistanceKM = CompSettings.EWayBillApplicableOnLocalDist.ToString("0.00");
                IsRequiredForLocal = CompSettings.EWayBillRequiredInLocal;
                GenerateWithEInvoice = CompSettings.GenerateEWayBillByIRN;
                // A stored 0 gives the first list entry; any other number gives "Only B2B".
                ApplicableTransaction = CompSettings.EWayBillLocalTranApplicableOn == 0
                    ? "Both (B2B / B2C)"
                    : "Only B2B";
                AmountApplicableType = CompSettings.EWayBillAmtType == 0
                    ? "Bill Amount"
                    : "Taxable Amount";
                PrintFormat = CompSettings.EWayBillPrintMode == 0
                    ? "Summary"
                    : "Detailed";
                // In EWayBill mode the print restriction flag is not loaded, so it keeps its
                // earlier value.
                RestrictChangeApplicability = CompSettings.RestrictSubUsersToChangeEWayBill;
                RestrictModifyDelete = CompSettings.RestrictSubUsersToModifyDeleteEWayBill;
            }
            else // EInvoice
            {
                // E-invoice mode loads only the place, the PIN and the three restriction flags;
                // the e-way bill amount fields keep whatever they held before.
                FromPlace = CompSettings.EInvoiceFromPlace ?? "";
                PinCode = CompSettings.EInvoiceFromPINCode ?? "";
                RestrictPrintIfNoEInvoice = CompSettings.RestrictSubUsersToPrintVchWithoutEInv;
                RestrictChangeApplicability = CompSettings.RestrictSubUsersToChangeEInvoice;
                RestrictModifyDelete = CompSettings.RestrictSubUsersToModifyDeleteEInvoice;
            }
        }

        /// <summary>
        /// A null argument clears _branchDet, so saving goes to CompSettings and the fields keep
        /// the company values.
        /// </summary>
        public void SetBranchData(BranchDTO branchDet)
        {
            _branchDet = branchDet;
            if (_branchDet == null) return;

            _loadingData = true;
            try
            {
                if (_formType == EWayBillFormType.EWayBill)
                {
                    FromPlace = _branchDet.FromPlace ?? "";
                    PinCode = _branchDet.Pincode ?? "";
                    AmountB2BB2C = _branchDet.EWayBillApplicableOnAmt.ToString("0.00");
                    AmountB2BB2C2 = _branchDet.EWayBillLocalAmt.ToString("0.00");
                    DistanceKM = _branchDet.EWayBillApplicableOnLocalDist.ToString("0.00");
                    IsRequiredForLocal = _branchDet.EWayBillRequiredInLocal;
                    // Any non-zero value counts as enabled.
                    GenerateWithEInvoice = _branchDet.GenEWBBYIRNReq != 0;
                    ApplicableTransaction = _branchDet.EWayBillLocalTranApplicableOn == 0
                        ? "Both (B2B / B2C)" : "Only B2B";
                    AmountApplicableType = _branchDet.EWayBillAmtType == 0
                        ? "Bill Amount" : "Taxable Amount";
                    PrintFormat = _branchDet.EWayBillPrintMode == 0
                        ? "Summary" : "Detailed";
                }
                else
                {
                    FromPlace = _branchDet.EInvoiceFromPlace ?? "";
                    PinCode = _branchDet.EInvoiceFromPINCode ?? "";
                }

                // Branch level: company-level restrictions are cleared
                RestrictChangeApplicability = false;
                RestrictModifyDelete = false;
                // All three flags are cleared even in EWayBill mode; they pass the setters because
                // _loadingData is still true.
                RestrictPrintIfNoEInvoice = false;
            }
            finally
            {
                _loadingData = false;
            }

            // Branch context: restrict flags cannot be changed at branch level
            _restrictFlagsLocked = true;
            // The lock is set after the finally block, so later user edits are refused with this
            // message for the rest of the instance's life.
            _restrictFlagsLockMsg = "This option can not be changed in Branch Configuration.";
        }

        /// <summary>
        /// When validation fails or the user answers No, nothing is written and the dialog stays
        /// open.
        /// </summary>
        private void SaveConfiguration()
        {
            if (!ValidateConfiguration())
                return;

            UpdateCompSettings();

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateCompSettings()
        {
            // In branch mode the restriction flags are never written, and storing the DTO is left
            // to whoever supplied it.
            if (_branchDet != null)
            {
                // Branch mode - save to BranchDTO only
                if (_formType == EWayBillFormType.EWayBill)
                {
                    _branchDet.FromPlace = FromPlace ?? "";
                    _branchDet.Pincode = PinCode ?? "";
                    // A failed parse keeps the old stored amount: entering "abc" leaves
                    // EWayBillApplicableOnAmt unchanged, and no error is shown.
                    if (double.TryParse(AmountB2BB2C, out double amt1))
                        _branchDet.EWayBillApplicableOnAmt = amt1;
                    if (double.TryParse(AmountB2BB2C2, out double amt2))
                        _branchDet.EWayBillLocalAmt = amt2;
                    if (double.TryParse(DistanceKM, out double dist))
                        _branchDet.EWayBillApplicableOnLocalDist = dist;
                    _branchDet.EWayBillRequiredInLocal = IsRequiredForLocal;
                    _branchDet.GenEWBBYIRNReq = GenerateWithEInvoice ? 1 : 0;
                    // This reverses the load mapping: any text other than the first literal,
                    // including null, is stored as 1.
                    _branchDet.EWayBillLocalTranApplicableOn = ApplicableTransaction == "Both (B2B / B2C)" ? 0 : 1;
                    _branchDet.EWayBillAmtType = AmountApplicableType == "Bill Amount" ? 0 : 1;
                    _branchDet.EWayBillPrintMode = PrintFormat == "Summary" ? 0 : 1;
                }
                else
                {
                    _branchDet.EInvoiceFromPlace = FromPlace ?? "";
                    _branchDet.EInvoiceFromPINCode = PinCode ?? "";
                }
                return;
            }

            // Company mode - save to CompSettings
            if (_formType == EWayBillFormType.EWayBill)
            {
                // Company mode writes the e-way bill fields and both e-way bill restriction flags
                // straight into CompSettings.
                CompSettings.EWayBillFromPlace = FromPlace ?? "";
                CompSettings.EWayBillPinCode = PinCode ?? "";
                if (double.TryParse(AmountB2BB2C, out double a)) CompSettings.EWayBillApplicableOnAmt = a;
                if (double.TryParse(AmountB2BB2C2, out double b)) CompSettings.EWayBillLocalAmt = b;
                if (double.TryParse(DistanceKM, out double d)) CompSettings.EWayBillApplicableOnLocalDist = d;
                CompSettings.EWayBillRequiredInLocal = IsRequiredForLocal;
                CompSettings.GenerateEWayBillByIRN = GenerateWithEInvoice;
                CompSettings.EWayBillLocalTranApplicableOn = ApplicableTransaction == "Both (B2B / B2C)" ? 0 : 1;
                CompSettings.EWayBillAmtType = AmountApplicableType == "Bill Amount" ? 0 : 1;
                CompSettings.EWayBillPrintMode = PrintFormat == "Summary" ? 0 : 1;
                CompSettings.RestrictSubUsersToChangeEWayBill = RestrictChangeApplicability;
                CompSettings.RestrictSubUsersToModifyDeleteEWayBill = RestrictModifyDelete;
            }
            else
            {
                CompSettings.EInvoiceFromPlace = FromPlace ?? "";
                CompSettings.EInvoiceFromPINCode = PinCode ?? "";
                // E-invoice mode leaves the e-way bill amounts and flags in CompSettings
                // unchanged.
                CompSettings.RestrictSubUsersToPrintVchWithoutEInv = RestrictPrintIfNoEInvoice;
                CompSettings.RestrictSubUsersToChangeEInvoice = RestrictChangeApplicability;
                CompSettings.RestrictSubUsersToModifyDeleteEInvoice = RestrictModifyDelete;
            }
        }

        /// <summary>
        /// Checks run in order, and the first hard failure or No answer stops the save; a Yes
        /// answer lets the next check run.
        /// </summary>
        private bool ValidateConfiguration()
        {
            // PIN Code validation: if provided, must be exactly 6 digits
            if (!string.IsNullOrWhiteSpace(PinCode))
            {
                // The PinCode setter already blocks non-digits, so this only catches codes shorter
                // than six digits, such as "5600".
                if (!Regex.IsMatch(PinCode.Trim(), @"^\d{6}$"))
                {
                    PopupService.Instance.FieldInvalidMsg("The entered PIN Code must be a 6-digit and  numeric value only.", "Can't proceed !");
                    return false;
                }
            }
            else if (CompSettings.Country != 16)
            {
                // When the country code is 16, an empty PIN is accepted without a prompt.
                if (!PopupService.Instance.AskYesNo("PIN Code is not specified. Would you like to Continue?", "Warning !"))
                    return false;
            }

            // Place validation for India: if provided, must be >= 3 chars
            if (CompSettings.Country == 1 && _formType == EWayBillFormType.EInvoice)
            {
                // E-way bill mode skips the place checks; a two-letter place such as "AB" only
                // prompts, and Yes lets the save go on.
                if (string.IsNullOrWhiteSpace(FromPlace))
                {
                    if (!PopupService.Instance.AskYesNo("The Place is not specified. Would you like to Continue?", "Warning !"))
                        return false;
                }
                else if (FromPlace.Trim().Length < 3)
                {
                    if (!PopupService.Instance.AskYesNo("The Place name must be at least 3 characters. Would you like to Continue?", "Warning !"))
                        return false;
                }
            }

            if (_formType == EWayBillFormType.EWayBill)
            {
                // Loads always set one of the list literals, so these checks fail only if the
                // bound selection has been cleared.
                if (string.IsNullOrWhiteSpace(ApplicableTransaction))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Please select Applicable for Transactions.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(AmountApplicableType))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Please select Amount on which E-Way Bill is applicable.");
                    return false;
                }

                if (string.IsNullOrWhiteSpace(PrintFormat))
                {
                    PopupService.Instance.ShowWarning("Validation Error", "Please select E-Way Bill Print Format.");
                    return false;
                }
            }

            // Reached only when every check passed or every prompt was answered Yes.
            return true;
        }
    }
}
