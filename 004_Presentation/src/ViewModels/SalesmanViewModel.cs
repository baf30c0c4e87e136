/*
 * Drives a WPF form that creates (mode 1) or modifies (mode 2) a salesman master record. The
 * constructor builds the title menu and the option lists. In mode 2 it then loads the record by
 * name; in any other mode it blanks the fields. Bound properties hold the form's state, and
 * several setters update dependent properties: Name sets PrintName, CommissionMode sets the
 * decimal count, and each debit mode sets an account field's enabled flag. Saving checks rights,
 * validates, copies the properties into the shared _dto and calls the service to create or modify.
 * The IKeyHandler members expose save, delete, copy and previous/next navigation, and the last
 * three only act in modify mode.
 */
#nullable disable

using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Domain.Enums;
using Domain.Helper;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.Helpers;
using System.Data;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Inherits SetProperty, ClearErrors and OnPropertyChanged from ViewModelBase. Its IKeyHandler
    /// flags and record methods appear near the end of the class.
    /// </summary>
    public class SalesmanViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Allows only one popup at a time. It is set before a popup opens and reset in that
        /// popup's close callback, so a second message raised while one is open is dropped, not
        /// queued.
        /// </summary>
        private bool _isShowingMessage = false;
        /// <summary>
        /// While true, validateAccName and validateAlias return true without checking. It is raised
        /// when a popup closes and lowered later at Background dispatcher priority, so focus moves
        /// caused by closing the popup do not trigger validation again at once.
        /// </summary>
        private bool _suppressValidation = false;
        public bool SuppressValidation { get => _suppressValidation; set => _suppressValidation = value; }
        private readonly IMasterValidatorService _validatorService;
        private readonly BrokerMastService _service;
        private BrokerMastDTO _dto;
        /// <summary>
        /// 1 means create and 2 means modify. The title, the IKeyHandler flags, the save branch and
        /// the record navigation all test this value.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Name and alias as loaded in modify mode. Both go to the name validator, and modifyBroker
        /// uses _oldName to identify the record even after the user renames it.
        /// </summary>
        private string _oldName;
        private string _oldAlias;
        /// <summary>
        /// Blocked and deactivated flags carried from the loaded record through to save. The form
        /// never edits them; they only feed the status label and populateDTO.
        /// </summary>
        private bool _masterBlocked;
        private bool _masterDeactive;

        public event EventHandler RequestClose;

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            // Also copies the title into the first top-menu item, if the menu has been built.
            set { if (SetProperty(ref _titleText, value)) { if (TopMenu != null && TopMenu.Count > 0) TopMenu[0].TitleText = value; } }
        }

        public ObservableCollection<string> CommissionDebitModeSaleList { get; set; }
        public ObservableCollection<string> CommissionDebitModePurcList { get; set; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _name;
        public string Name
        {
            get => _name;
            // Every change to Name overwrites PrintName. That is why loadFieldsFromDTO assigns
            // PrintName after Name; otherwise the stored print name would be lost.
            set { if (SetProperty(ref _name, value)) PrintName = value; }
        }

        private string _alias;
        public string Alias { get => _alias; set => SetProperty(ref _alias, value); }

        private string _printName;
        public string PrintName { get => _printName; set => SetProperty(ref _printName, value); }

        private string _address;
        public string Address { get => _address; set => SetProperty(ref _address, value); }

        private string _creditAccount;
        public string CreditAccount { get => _creditAccount; set => SetProperty(ref _creditAccount, value); }

        private string _telNo;
        public string TelNo { get => _telNo; set => SetProperty(ref _telNo, value); }

        private string _mobile;
        public string Mobile { get => _mobile; set => SetProperty(ref _mobile, value); }

        private string _whatsapp;
        public string WhatsApp { get => _whatsapp; set => SetProperty(ref _whatsapp, value); }

        private string _email;
        public string Email { get => _email; set => SetProperty(ref _email, value); }

        private string _debitAccountSales;
        public string DebitAccountSales { get => _debitAccountSales; set => SetProperty(ref _debitAccountSales, value); }

        private string _debitAccountPurchase;
        public string DebitAccountPurchase { get => _debitAccountPurchase; set => SetProperty(ref _debitAccountPurchase, value); }

        private string _commissionYN;
        public string CommissionYN { get => _commissionYN; set => SetProperty(ref _commissionYN, value); }

        private string _commissionMode;
        public string CommissionMode
        {
            get => _commissionMode;
            set { if (SetProperty(ref _commissionMode, value)) { UpdateCommissionValueMaxDecimal(); } }
        }
        /// <summary>
        /// Starts at 2 and is recalculated whenever CommissionMode changes.
        /// </summary>
        private int _commissionValueMaxDecimal = 2;
        public int CommissionValueMaxDecimal { get => _commissionValueMaxDecimal; set => SetProperty(ref _commissionValueMaxDecimal, value); }
        /// <summary>
        /// The on-selected-amounts mode allows three decimals; every other mode uses the company's
        /// currency decimal setting.
        /// </summary>
        private void UpdateCommissionValueMaxDecimal()
        {
            if (CommonFnc.getBrokerageStr2Type(CommissionMode) == (int)Domain.Enums.bmBrokerageMode.bmbOnSelectedAmounts) CommissionValueMaxDecimal = 3;
            else CommissionValueMaxDecimal = CompSettings.CurDecimal;
        }

        private string _commissionValue;
        public string CommissionValue { get => _commissionValue; set => SetProperty(ref _commissionValue, value); }

        private string _commissionFreeze;
        public string CommissionFreeze { get => _commissionFreeze; set => SetProperty(ref _commissionFreeze, value); }

        private string _commissionDebitModeInSales;
        public string CommissionDebitModeInSales
        {
            get => _commissionDebitModeInSales;
            // The sales debit account field is enabled only when the chosen mode maps to 0.
            // populateDTO keeps the account name under the same condition.
            set { if (SetProperty(ref _commissionDebitModeInSales, value)) IsSalesDebitAccountEnabled = CommonFnc.getBrokerageDebitAccFromStr2Num(value) == 0; }
        }

        private string _commissionDebitModeInPurchase;
        public string CommissionDebitModeInPurchase
        {
            get => _commissionDebitModeInPurchase;
            // Same rule as the sales side, applied to the purchase debit account field.
            set { if (SetProperty(ref _commissionDebitModeInPurchase, value)) IsPurchaseDebitAccountEnabled = CommonFnc.getBrokerageDebitAccFromStr2Num(value) == 0; }
        }

        private bool _isSalesDebitAccountEnabled = false;
        public bool IsSalesDebitAccountEnabled { get => _isSalesDebitAccountEnabled; set => SetProperty(ref _isSalesDebitAccountEnabled, value); }

        private bool _isPurchaseDebitAccountEnabled = false;
        public bool IsPurchaseDebitAccountEnabled { get => _isPurchaseDebitAccountEnabled; set => SetProperty(ref _isPurchaseDebitAccountEnabled, value); }

        private ObservableCollection<string> _commissionModeList;
        public ObservableCollection<string> CommissionModeList { get => _commissionModeList; set => SetProperty(ref _commissionModeList, value); }

        private bool _isCommissionSettingsVisible = false;
        public bool IsCommissionSettingsVisible { get => _isCommissionSettingsVisible; set => SetProperty(ref _isCommissionSettingsVisible, value); }

        private bool _isSaleBrokerageVisible = false;
        public bool IsSaleBrokerageVisible { get => _isSaleBrokerageVisible; set => SetProperty(ref _isSaleBrokerageVisible, value); }

        private bool _isPurchaseBrokerageVisible = false;
        public bool IsPurchaseBrokerageVisible { get => _isPurchaseBrokerageVisible; set => SetProperty(ref _isPurchaseBrokerageVisible, value); }

        public ICommand SaveCommand { get; set; }

        private readonly Action<string> _masterReturn = MasterFormHelper.CaptureReturnCallback();

        /// <summary>
        /// brokerName is used only in mode 2, to load the existing record. A name that is not found
        /// leaves the fields unset, because clearFields is not called on that path.
        /// </summary>
        public SalesmanViewModel(int mode, string brokerName)
        {
            _validatorService = new MasterValidatorService();
            _service = new BrokerMastService();
            _dto = new BrokerMastDTO();

            SaveCommand = new RelayCommand(save);
            _mode = mode;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    // Any mode other than 1 gets the modify title.
                    TitleText = (_mode == 1) ? "Create Salesman" : "Modify Salesman",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute),
                }
            };

            // Fills the option lists before any field is assigned.
            listImplementation();

            // The string overload of loadFieldsFromDTO looks the record up through the service and
            // does nothing when it is not found.
            if (_mode == 2) loadFieldsFromDTO(brokerName);
            else clearFields();
        }

        /// <summary>
        /// Each debit mode list offers codes 0 to 2. The second argument differs, 9 for sales and 2
        /// for purchase, so the two lists may carry different captions. The commission mode list
        /// always has three entries, plus one for alternate units and one for packaging units when
        /// the company enables them.
        /// </summary>
        private void listImplementation()
        {
            CommissionDebitModeSaleList = new ObservableCollection<string>()
    {
        CommonFnc.getBrokerageDebitAccFromNum2Str(0,9),
        CommonFnc.getBrokerageDebitAccFromNum2Str(1,9),
        CommonFnc.getBrokerageDebitAccFromNum2Str(2,9),
    };
            CommissionDebitModePurcList = new ObservableCollection<string>()
    {
        CommonFnc.getBrokerageDebitAccFromNum2Str(0,2),
        CommonFnc.getBrokerageDebitAccFromNum2Str(1,2),
        CommonFnc.getBrokerageDebitAccFromNum2Str(2,2),
    };
            CommissionModeList = new ObservableCollection<string>()
            {
                CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbOnSelectedAmounts),
                CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbProductWiseRate),
                CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbDefaultRate),
            };
            if (CompSettings.AlternateUnit)
            {
                CommissionModeList.Add(CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbPerAlternateUnit));
            }
            if (CompSettings.PackagingUnit)
            {
                CommissionModeList.Add(CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbPerPackagingUnit));
            }
            // These visibility flags are read from company settings once, at construction, and are
            // not refreshed later.
            IsCommissionSettingsVisible = CompSettings.DefaultBrokerageSpecified && CompSettings.DefaultBrokerageSpecifiedAt == 0 ? true : false;
            IsSaleBrokerageVisible = CompSettings.PostBrokerage && CompSettings.BrokerageEnableInSales ? true : false;
            IsPurchaseBrokerageVisible = CompSettings.PostBrokerage && CompSettings.BrokerageEnableInpurchase ? true : false;
        }

        public event EventHandler<string> FocusRequested;

        /// <summary>
        /// onClose runs after the flag is reset and validation is suppressed, so its usual job,
        /// requesting focus on the bad field, cannot trigger a second popup.
        /// </summary>
        private void showMessage(string message, Action onClose = null)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                Services.PopupService.Instance.ShowWarning("Validation Error", message, () =>
                {
                    _isShowingMessage = false;
                    _suppressValidation = true;
                    onClose?.Invoke();
                    // Queued at Background priority so the reset runs after the focus change that
                    // onClose started.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => _suppressValidation = false), DispatcherPriority.Background);
                });
            }
        }

        /// <summary>
        /// Asks the validator to check the name as master type 19, passing the old name and the
        /// mode. It then rejects a name that equals the alias ignoring case, so "ABC" and "abc"
        /// clash. On failure it sends focus to the field to correct.
        /// </summary>
        public bool validateAccName()
        {
            if (_suppressValidation) return true;
            ClearErrors(nameof(Name));
            string msg;
            if (!_validatorService.validateMasterName(19, Name, _oldName, _mode, 0, out msg, "Salesman Name"))
            {
                showMessage(msg, () => FocusRequested?.Invoke(this, nameof(Name)));
                return false;
            }
            if (!string.IsNullOrWhiteSpace(Alias) && string.Equals(Name, Alias, StringComparison.OrdinalIgnoreCase))
            {
                showMessage("Name and Alias cannot be the same.", () => FocusRequested?.Invoke(this, nameof(Alias)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// A blank Name skips the check, and a blank alias is always valid. An alias that equals
        /// the name is cleared after the message is queued. Otherwise the validator checks it
        /// against _oldAlias just as it checks the name.
        /// </summary>
        public bool validateAlias()
        {
            if (_suppressValidation) return true;
            ClearErrors(nameof(Alias));
            if (string.IsNullOrWhiteSpace(Name)) return true;
            if (!string.IsNullOrWhiteSpace(Alias))
            {
                if (string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                {
                    showMessage("Name and Alias cannot be the same.", () => FocusRequested?.Invoke(this, nameof(Alias)));
                    Alias = "";
                    return false;
                }
                string msg;
                if (!_validatorService.validateMasterName(19, Alias, _oldAlias, _mode, 0, out msg, "Alias"))
                {
                    showMessage(msg, () => FocusRequested?.Invoke(this, nameof(Alias)));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Public because copyRec calls it on a new mode-1 view model. In that case _dto, _oldName
        /// and _oldAlias are not taken from the argument, so saving creates a new record with the
        /// copied values. The approval caption is updated before the null check.
        /// </summary>
        public void loadFieldsFromDTO(BrokerMastDTO brokerDto)
        {
            updateUserDetailsLabel(brokerDto);
            if (brokerDto == null) return;
            if (_mode == 2)
            {
                _dto = brokerDto;
                _oldName = brokerDto.Name;
                _oldAlias = brokerDto.Alias;
            }
            Name = brokerDto.Name;
            Alias = brokerDto.Alias;
            PrintName = brokerDto.PrintName;
            // Only non-blank address lines are kept, joined with CRLF. For example, "Line A",
            // null, "Line C" becomes two lines. populateDTO splits them back into four slots.
            Address = string.Join("\r\n", new[]
    {
        brokerDto.Address?.Address1,
        brokerDto.Address?.Address2,
        brokerDto.Address?.Address3,
        brokerDto.Address?.Address4
    }.Where(s => !string.IsNullOrWhiteSpace(s)));

            CreditAccount = brokerDto.BrokerCrAccName;
            // If the credit account resolves to the first Open-type account code, the field is
            // blanked. Any exception during the lookup is swallowed and the loaded name is kept.
            if (!string.IsNullOrWhiteSpace(CreditAccount))
            {
                try
                {
                    long crAccCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(CreditAccount, (int)Domain.Enums.bmMasterCodeType.bmctOfAccount);
                    long openAccCode = Convert.ToInt64(BusyObj.os.GetFirstMasterCode(
                        (short)Domain.Enums.bmMasterCodeType.bmctOfAccount,
                        (int)bmMasterCode.bmc_Open));

                    if (crAccCode != 0 && crAccCode == openAccCode)
                        CreditAccount = string.Empty;
                }
                catch { }
            }
            TelNo = brokerDto.Address?.TelNo;
            Mobile = brokerDto.Address?.Mobile;
            WhatsApp = brokerDto.Address?.WhatsAppNo;
            Email = brokerDto.Address?.Email;
            DebitAccountSales = brokerDto.SalesBrokerageDebitAccName;
            DebitAccountPurchase = brokerDto.PurcBrokerageDebitAccName;
            CommissionYN = brokerDto.BrokerageConfigured ? "Y" : "N";
            // CommissionMode must be set before the value is formatted, because its setter
            // recalculates CommissionValueMaxDecimal. For example, 2.5 in on-selected-amounts mode
            // becomes "2.500".
            CommissionMode = CommonFnc.getBrokerageType2Str(brokerDto.BrokerageMode);
            double commissionValue = brokerDto.Brokerage; CommissionValue = commissionValue.ToString("F" + CommissionValueMaxDecimal.ToString());
            CommissionFreeze = brokerDto.FreezeBrokerage ? "Y" : "N";
            // These setters also set IsSalesDebitAccountEnabled and IsPurchaseDebitAccountEnabled.
            CommissionDebitModeInSales = CommonFnc.getBrokerageDebitAccFromNum2Str(brokerDto.SalesBrokerageDebitAccFrom, 9);
            CommissionDebitModeInPurchase = CommonFnc.getBrokerageDebitAccFromNum2Str(brokerDto.PurcBrokerageDebitAccFrom, 2);
            // _masterBlocked is refreshed only in mode 2, but _masterDeactive is always read from
            // _dto. In mode 1, _dto is the form's own new DTO, not brokerDto.
            if (_mode == 2)
            {
                _masterBlocked = _dto.MasterBlocked;
            }
            _masterDeactive = _dto.MasterDeactive;
            UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);
        }

        private void loadFieldsFromDTO(string name)
        {
            var brokerDto = _service.getBrokerByName(name);
            if (brokerDto == null) return;
            loadFieldsFromDTO(brokerDto);
        }

        /// <summary>
        /// MasterPolicy returns a delegate, which is invoked at once. Order of work: rights, the
        /// HoBo rights check (which returns silently when it fails), field validation, copying into
        /// _dto, then the service call. A failed service call shows its message and leaves the form
        /// as it is.
        /// </summary>
        private void save(object obj)
        {
            if (_mode == 1 && !MasterPolicy.canCreate((int)bmMaster.bmSalesman)())
            {
                Services.PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }
            if (_mode == 2 && !MasterPolicy.canModify((int)bmMaster.bmSalesman)())
            {
                Services.PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }
            if (_mode == 2 && !HoBoMasterRights.canSaveModify((int)bmMaster.bmSalesman, _oldName))
                return;

            if (!validateInputs()) return;
            populateDTO();
            string msg = "";
            bool success;
            // Modify passes _oldName so that a renamed record is still found.
            if (_mode == 2)
                success = _service.modifyBroker(_oldName, _dto, ref msg);
            else
                success = _service.createBroker(_dto, ref msg);
            if (!success)
            {
                showMessage("Error: " + msg);
                return;
            }

            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                // After a successful modify, validation stays suppressed and the form navigates
                // back when the success popup closes.
                if (_mode == 2)
                {
                    _suppressValidation = true;
                    Services.PopupService.Instance.ShowSuccess("Success", $"Salesman '{Name}' modified successfully!", () =>
                    {
                        _isShowingMessage = false;
                        backCmdExectute(obj);
                    });
                }
                else
                {
                    // In create mode the flag is released at once. If a caller captured a return
                    // callback when this form was built and it accepts the new name, the form goes
                    // back without a popup. Otherwise the form is cleared for the next entry after
                    // the success popup.
                    _isShowingMessage = false;
                    if (MasterFormHelper.InvokeMasterCreatedCallback(_masterReturn, Name))
                    {
                        _suppressValidation = true;
                        backCmdExectute(obj);
                        return;
                    }
                    Services.PopupService.Instance.ShowSuccess("Success", "Salesman saved successfully!", () =>
                    {
                        _suppressValidation = true;
                        clearFields();
                        FocusRequested?.Invoke(this, nameof(Name));
                        Application.Current.Dispatcher.BeginInvoke(new Action(() => _suppressValidation = false), DispatcherPriority.Background);
                    });
                }
            }
        }

        /// <summary>
        /// Writes into the existing _dto. In modify mode that is the loaded record, so DTO members
        /// not assigned here, such as tmpCode, keep their loaded values.
        /// </summary>
        private void populateDTO()
        {
            _dto.Name = Name;
            _dto.Alias = Alias;
            _dto.PrintName = PrintName;
            if (_dto.Address == null) _dto.Address = new AddressDTO();
            // Splits the address into four slots of up to 40 characters, and indexes 0 to 3 are
            // read. A null address becomes an empty string first.
            var addressLines = CommonFnc.splitAddress(Address ?? "", 40, 4);
            _dto.Address.Address1 = addressLines[0];
            _dto.Address.Address2 = addressLines[1];
            _dto.Address.Address3 = addressLines[2];
            _dto.Address.Address4 = addressLines[3];
            _dto.Address.TelNo = TelNo;
            _dto.Address.Mobile = Mobile;
            if (CompSettings.Country == (int)Domain.Enums.bmCountry.bmcIndia)
            {
                // For India, a bare 10-digit number gets the 91 country prefix, so 9876543210
                // becomes 919876543210. Numbers of any other length are stored as typed.
                if (!string.IsNullOrEmpty(WhatsApp) && WhatsApp.Length == 10)
                    _dto.Address.WhatsAppNo = "91" + WhatsApp;
                else
                    _dto.Address.WhatsAppNo = WhatsApp;
            }
            else
                _dto.Address.WhatsAppNo = WhatsApp;

            _dto.Address.Email = Email;
            _dto.BrokerCrAccName = CreditAccount;
            // A debit mode of 0 keeps the typed account name; any other mode stores an empty name.
            int salesDebitFrom = CommonFnc.getBrokerageDebitAccFromStr2Num(CommissionDebitModeInSales);
            _dto.SalesBrokerageDebitAccFrom = salesDebitFrom;
            if (salesDebitFrom == 0)
                _dto.SalesBrokerageDebitAccName = DebitAccountSales;
            else
                _dto.SalesBrokerageDebitAccName = "";
            int purcDebitFrom = CommonFnc.getBrokerageDebitAccFromStr2Num(CommissionDebitModeInPurchase);
            _dto.PurcBrokerageDebitAccFrom = purcDebitFrom;
            if (purcDebitFrom == 0)
                _dto.PurcBrokerageDebitAccName = DebitAccountPurchase;
            else
                _dto.PurcBrokerageDebitAccName = "";
            // Only the exact string "Y" turns commission on. When it is off, the mode falls back
            // to on-selected-amounts, and the value and freeze flag are zeroed, whatever the form
            // shows.
            _dto.BrokerageConfigured = (CommissionYN == "Y");
            if (_dto.BrokerageConfigured)
            {
                _dto.BrokerageMode = CommonFnc.getBrokerageStr2Type(CommissionMode);
                // A value that does not parse is saved as 0.
                _dto.Brokerage = double.TryParse(CommissionValue, out double val) ? val : 0;
                _dto.FreezeBrokerage = (CommissionFreeze == "Y");
            }
            else
            {
                _dto.BrokerageMode = CommonFnc.getBrokerageStr2Type(CommonFnc.getBrokerageType2Str((int)Domain.Enums.bmBrokerageMode.bmbOnSelectedAmounts));
                _dto.Brokerage = 0;
                _dto.FreezeBrokerage = false;
            }
            // Carries the loaded block and deactivate flags back unchanged.
            _dto.MasterBlocked = _masterBlocked;
            _dto.MasterDeactive = _masterDeactive;
        }

        /// <summary>
        /// Stops at the first failure: name, then alias, then the accounts. The account checks run
        /// only when PostBrokerage is on. A lookup that returns 0 means no account with that name
        /// exists.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateAccName()) return false;
            if (!validateAlias()) return false;
            if (CompSettings.PostBrokerage)
            {
                if (Controller.Helpers.MasterHelper.masterName2CodeIfExist(CreditAccount, (int)Domain.Enums.bmMasterCodeType.bmctOfAccount) == 0)
                {
                    showMessage("Invalid " + CompSettings.BrokerRepStr + " Credit Account.", () => FocusRequested?.Invoke(this, nameof(CreditAccount))); return false;
                }
                if (CompSettings.BrokerageEnableInSales)
                {
                    // The sales debit account is required only when its mode is the by-account
                    // option.
                    if (CommonFnc.getBrokerageDebitAccFromStr2Num(CommissionDebitModeInSales) == (int)Domain.Enums.bmBrokerageDebitFrom.bmbdAccount)
                        if (Controller.Helpers.MasterHelper.masterName2CodeIfExist(DebitAccountSales, (int)Domain.Enums.bmMasterCodeType.bmctOfAccount) == 0)
                        {
                            showMessage("Invalid Sales " + CompSettings.BrokerageRepStr + " Debit Account.", () => FocusRequested?.Invoke(this, nameof(DebitAccountSales))); return false;
                        }
                }
                if (CompSettings.BrokerageEnableInpurchase)
                {
                    // Same rule for the purchase side, checked only when brokerage is enabled in
                    // purchase.
                    if (CommonFnc.getBrokerageDebitAccFromStr2Num(CommissionDebitModeInPurchase) == (int)Domain.Enums.bmBrokerageDebitFrom.bmbdAccount)
                        if (Controller.Helpers.MasterHelper.masterName2CodeIfExist(DebitAccountPurchase, (int)Domain.Enums.bmMasterCodeType.bmctOfAccount) == 0)
                        {
                            showMessage("Invalid Purchase " + CompSettings.BrokerageRepStr + " Debit Account.", () => FocusRequested?.Invoke(this, nameof(DebitAccountPurchase))); return false;
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// Resets the form for a new entry. CommissionMode takes the company default, which also
        /// resets the decimal count. Both debit modes become null, so no option is selected.
        /// </summary>
        private void clearFields()
        {
            Name = string.Empty;
            Alias = string.Empty;
            PrintName = string.Empty;
            Address = string.Empty;
            CreditAccount = string.Empty;
            TelNo = string.Empty;
            Mobile = string.Empty;
            WhatsApp = string.Empty;
            Email = string.Empty;
            DebitAccountSales = string.Empty;
            DebitAccountPurchase = string.Empty;
            CommissionYN = "N";
            int defType = CompSettings.BrokerageMode;
            CommissionMode = CommonFnc.getBrokerageType2Str(defType);
            CommissionValue = "0";
            CommissionFreeze = "N";
            CommissionDebitModeInSales = null;
            CommissionDebitModeInPurchase = null;
        }

        /// <summary>
        /// Posts the navigation at Background priority and goes back only when the navigation
        /// history allows it. The command parameter is ignored.
        /// </summary>
        private void backCmdExectute(object obj)
        {
            // Let the closing message box finish its event handling
            // before navigating away.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, DispatcherPriority.Background);
        }

        // --- IKeyHandler Implementation ---
        public string FormTag => "MASTER";
        /// <summary>
        /// Record navigation, copy and delete depend on modify mode, and printing is disabled.
        /// </summary>
        public int FormState => 0;
        /// <summary>
        /// Reports 2 in modify mode and 1 in every other mode.
        /// </summary>
        int IKeyHandler.InputMode => (_mode == 2) ? 2 : 1;

        private bool _keyPressed;
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        /// <summary>
        /// Same path as the Save button, with no command parameter.
        /// </summary>
        public void saveRec() => save(null);

        /// <summary>
        /// Checks delete rights, then HoBo rights. It then needs modify mode and a positive
        /// tmpCode, and refuses while transactions exist for the master. Only a confirmation result
        /// of 1 deletes; success raises RequestClose after the popup closes, and failure shows the
        /// service's error.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete((int)bmMaster.bmSalesman)())
            {
                Services.PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!HoBoMasterRights.canDelete((int)bmMaster.bmSalesman, _oldName))
                return;

            if (_mode != 2 || _dto == null || _dto.tmpCode <= 0) return;

            string error = string.Empty;
            if (new MasterService().isTranExistForMaster(_dto.tmpCode, (int)bmMaster.bmSalesman, ref error))
            {
                Services.PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(error) ? "Transactions exist for this master." : error);
                return;
            }

            Services.PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention, "Delete ?", "Delete this master ?",
                "Yes", "No", delegate (int result)
                {
                    if (result == 1)
                    {
                        string delError = string.Empty;
                        if (new MasterService().deleteMasterByCode(_dto.tmpCode, ref delError))
                        {
                            Services.PopupService.Instance.ShowSuccess("Deleted", "Salesman deleted successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            Services.PopupService.Instance.ShowError("Delete Failed", delError);
                        }
                    }
                });
        }

        public void quitRec() { }

        public void copyRec()
        {
            // Codes 1 to 999 are treated as pre-defined and are refused. The lookup here uses the
            // salesman master type, whereas the account checks use the account code type.
            if (_mode != 2) return;
            if (string.IsNullOrEmpty(_oldName)) return;
            long code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(_oldName, (int)bmMaster.bmSalesman);
            if (code > 0 && code < 1000)
            {
                Services.PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }
            var broker = _service.getBrokerByName(_oldName);
            if (broker == null) return;
            // Builds a fresh create-mode form and fills it from the stored record. It then goes
            // back from this form before navigating, so the copy takes this form's place.
            var newView = new Views.CreateSalesman(1, "");
            ((SalesmanViewModel)newView.DataContext).loadFieldsFromDTO(broker);
            NavigationService.Instance.GoBack();
            NavigationService.Instance.NavigateTo(newView);
        }

        /// <summary>
        /// Asks the service for the master before _oldName, and 0 means there is none. The code is
        /// cast to int to fetch the name, which is then loaded in modify mode, replacing _dto,
        /// _oldName and _oldAlias.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            long prevCode = new MasterService().getPrevMaster(_oldName, (short)bmMaster.bmSalesman);
            if (prevCode != 0)
            {
                string name = Convert.ToString(CommonFnc.masterCode2Name((int)prevCode));
                if (!string.IsNullOrEmpty(name)) loadFieldsFromDTO(name);
            }
            else
                Services.PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
        }

        /// <summary>
        /// Mirror of prevRec, moving to the following master.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            long nextCode = new MasterService().getNextMaster(_oldName, (short)bmMaster.bmSalesman);
            if (nextCode != 0)
            {
                string name = Convert.ToString(CommonFnc.masterCode2Name((int)nextCode));
                if (!string.IsNullOrEmpty(name)) loadFieldsFromDTO(name);
            }
            else
                Services.PopupService.Instance.ShowWarning("Navigation", "No more next records.");
        }

        public void printRec() { }

        // ========== For Blocked / Deactivated Message label ==========
        private string _blockedStatusText = "";
        /// <summary>
        /// Raises change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public string BlockedStatusText { get => _blockedStatusText; set { _blockedStatusText = value; OnPropertyChanged(nameof(BlockedStatusText)); } }

        private bool _isBlockedStatusVisible;
        public bool IsBlockedStatusVisible { get => _isBlockedStatusVisible; set { _isBlockedStatusVisible = value; OnPropertyChanged(nameof(IsBlockedStatusVisible)); } }

        /// <summary>
        /// Both flags together take priority over either one alone. When neither is set, the label
        /// is emptied and hidden.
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

        // ========== For Check List Approval Caption ==========
        private string _userDetailsText = "";
        public string UserDetailsText { get => _userDetailsText; set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); } }

        private bool _isUserDetailsVisible;
        public bool IsUserDetailsVisible { get => _isUserDetailsVisible; set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); } }

        /// <summary>
        /// The caption is built only in modify mode; in create mode the label is hidden. It is
        /// visible whenever the caption text is not empty.
        /// </summary>
        private void updateUserDetailsLabel(Controller.DTOs.BrokerMastDTO dto)
        {
            string caption = _mode == 2 ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false) : "";
            UserDetailsText = caption;
            IsUserDetailsVisible = !string.IsNullOrEmpty(caption);
        }
    }
}
