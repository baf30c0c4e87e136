/*
 * Backs a broker-and-commission dialog with bindable properties, a mode list and an OK command.
 * When the broker name changes, the broker master is looked up and its mode, commission and freeze
 * flag are copied in. When the mode, commission, voucher amount or any quantity changes, the
 * commission amount is recomputed through OtherServices. IsLoading, set by the caller, suppresses
 * both reactions while SetData pushes saved values in. OK validates against company settings and
 * the broker master, raises SaveRequested with a BrokerDetailsData snapshot, sets IsSaved and
 * raises RequestClose; Cancel only raises RequestClose.
 */
using Controller;
using Controller.Constants;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Most setters below compare before assigning and raise PropertyChanged only on a real change,
    /// so rebinding the same value triggers no recalculation or master lookup.
    /// </summary>
    public class FrmBrokerDetailsViewModel : INotifyPropertyChanged
    {

        private bool _specifyDefaultBroker = true; 
        private string _brokerName = "" ;
        private bool _freezeBroker = true; 
        private bool _specifyDefaultCommission = true; 
        private string _mode = "" ;
        /// <summary>
        /// Commission and its computed amount are held as text for binding; Commission is parsed
        /// with decimal.TryParse only when recalculating or validating.
        /// </summary>
        private string _commission = "0.00" ;
        private bool _freezeCommission = true ;
        private string _commissionAmount = "0.00" ;
        private decimal _voucherAmount = 0;
        private decimal _mainQty = 0;
        private decimal _altQty = 0;
        private decimal _pkgQty = 0;
        /// <summary>
        /// One OtherServices instance is created per view model and reused by every commission
        /// recalculation.
        /// </summary>
        private readonly OtherServices _otherServices = new OtherServices();
        /// <summary>
        /// Remembers the last name whose master defaults were loaded, so setting the same name
        /// again does not reload and overwrite values the user has edited.
        /// </summary>
        private string _previousBrokerName = "" ;
        private bool _isSpecifyCommissionVisible = true;
        /// <summary>
        /// While true, BrokerName changes skip the master lookup and commission-affecting changes
        /// skip recalculation.
        /// </summary>
        private bool _isLoading = false;
        private short _voucherType = 0;
        private bool _isVoucherLevelPopup = false;
        private bool _isSaved = false;

        public string FormTitle
        {
            get
            {
              // A BrokerRepStr of "0" is treated the same as empty, so the title falls back to
              // "Salesman Details".
              if (!string.IsNullOrEmpty(CompSettings.BrokerRepStr) && CompSettings.BrokerRepStr != "0")
                    return $"{CompSettings.BrokerRepStr} Details";
                else
                    return $"{"Salesman"} Details";  // Set default title for generic term
            }
        }

        public FrmBrokerDetailsViewModel()
        {
            OkCommand = new RelayCommand(executeOk, canExecuteOk);

            // ModeOptions must be assigned before loadSettings runs, because populateModeOptions
            // calls Clear on it and replaces these two literal entries.
            ModeOptions = new ObservableCollection<string>
            {
                "Percentage",
                "Amount"
            };

            initializeTopMenu();

            loadSettings();

            // When company settings do not enable a default brokerage, the commission section is
            // hidden and SpecifyDefaultCommission is forced off, which also skips commission
            // validation in validateFields.
            IsSpecifyCommissionVisible = CompSettings.DefaultBrokerageSpecified;

            if (!IsSpecifyCommissionVisible)
            {
                SpecifyDefaultCommission = false;
            }
        }

        #region TopBar Menu

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private void initializeTopMenu() { }

        private void backCmdExecute(object obj)
        {
            // An argument that is not a DependencyObject does nothing; otherwise the page
            // navigates back if it can, else its hosting window is closed.
            if (obj is System.Windows.DependencyObject depObj)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(depObj);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
            }
        }
        #endregion TopBar Menu

        #region Properties

        public bool SpecifyDefaultBroker
        {
            get => _specifyDefaultBroker;
            set
            {
                if (_specifyDefaultBroker != value)
                {
                    _specifyDefaultBroker = value;
                    onPropertyChanged(nameof(SpecifyDefaultBroker));

                    // Reset freeze broker checkbox when broker details checkbox is unchecked
                    if (!_specifyDefaultBroker)
                    {
                        // Turning the broker option off clears FreezeBroker, but turning it back
                        // on does not restore the earlier value.
                        FreezeBroker = false;
                    }

                    // The four Is...Enabled properties are computed from SpecifyDefaultBroker, so
                    // each is re-announced here for bound controls to refresh.
                    onPropertyChanged(nameof(IsBrokerNameEnabled));
                    onPropertyChanged(nameof(IsFreezeBrokerEnabled));
                    onPropertyChanged(nameof(IsSpecifyCommissionEnabled));
                    onPropertyChanged(nameof(IsCommissionDataEnabled));
                }
            }
        }

        public string BrokerName
        {
            get => _brokerName;
            set
            {
                if (_brokerName != value)
                {
                    _brokerName = value;
                    onPropertyChanged(nameof(BrokerName));

                    // Load broker defaults when broker name changes (if not loading)
                    if (!_isLoading && !string.IsNullOrWhiteSpace(value) && value != _previousBrokerName)
                    {
                        loadBrokerDefaultsFromMaster(value);
                        _previousBrokerName = value;
                    }
                }
            }
        }

        public bool FreezeBroker
        {
            get => _freezeBroker;
            set
            {
                if (_freezeBroker != value)
                {
                    _freezeBroker = value;
                    onPropertyChanged(nameof(FreezeBroker));
                }
            }
        }

        public bool SpecifyDefaultCommission
        {
            get => _specifyDefaultCommission;
            set
            {
                if (_specifyDefaultCommission != value)
                {
                    _specifyDefaultCommission = value;
                    onPropertyChanged(nameof(SpecifyDefaultCommission));
                    onPropertyChanged(nameof(IsCommissionDataEnabled));
                    onPropertyChanged(nameof(IsCommissionDetailsVisible));
                }
            }
        }

        public string Mode
        {
            get => _mode;
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    onPropertyChanged(nameof(Mode));
                    // ModeLabel is derived from Mode and has no setter, so its change must be
                    // raised here.
                    onPropertyChanged(nameof(ModeLabel));

                    // Calculate commission amount when mode changes
                    calculateCommissionAmount();
                }
            }
        }

        public string ModeLabel
        {
            get
            {
                // Any mode other than the three matched strings, including the quantity modes,
                // gets an empty label.
                if (Mode == "Percentage")
                    return "%";
                else if (Mode == "Lumpsum Amt" || Mode == "Amount")
                    return "₹";
                return "";
            }
        }

        public string Commission
        {
            get => _commission;
            set
            {
                if (_commission != value)
                {
                    _commission = value;
                    onPropertyChanged(nameof(Commission));

                    // Calculate commission amount when commission value changes
                    calculateCommissionAmount();
                }
            }
        }

        public bool FreezeCommission
        {
            get => _freezeCommission;
            set
            {
                if (_freezeCommission != value)
                {
                    _freezeCommission = value;
                    onPropertyChanged(nameof(FreezeCommission));
                }
            }
        }

        public string CommissionAmount
        {
            get => _commissionAmount;
            set
            {
                if (_commissionAmount != value)
                {
                    _commissionAmount = value;
                    onPropertyChanged(nameof(CommissionAmount));
                }
            }
        }

        public decimal VoucherAmount
        {
            get => _voucherAmount;
            set
            {
                if (_voucherAmount != value)
                {
                    _voucherAmount = value;
                    onPropertyChanged(nameof(VoucherAmount));
                    calculateCommissionAmount();
                }
            }
        }

        public decimal MainQty
        {
            get => _mainQty;
            set
            {
                if (_mainQty != value)
                {
                    _mainQty = value;
                    onPropertyChanged(nameof(MainQty));
                    calculateCommissionAmount();
                }
            }
        }

        public decimal AltQty
        {
            get => _altQty;
            set
            {
                if (_altQty != value)
                {
                    _altQty = value;
                    onPropertyChanged(nameof(AltQty));
                    calculateCommissionAmount();
                }
            }
        }

        public decimal PkgQty
        {
            get => _pkgQty;
            set
            {
                if (_pkgQty != value)
                {
                    _pkgQty = value;
                    onPropertyChanged(nameof(PkgQty));
                    calculateCommissionAmount();
                }
            }
        }

        /// <summary>
        /// All four flags simply mirror SpecifyDefaultBroker; the SpecifyDefaultBroker setter
        /// raises their change notifications.
        /// </summary>
        public bool IsBrokerNameEnabled => SpecifyDefaultBroker;
        public bool IsFreezeBrokerEnabled => SpecifyDefaultBroker;
        public bool IsSpecifyCommissionEnabled => SpecifyDefaultBroker;
        public bool IsCommissionDataEnabled => SpecifyDefaultBroker;
        /// <summary>
        /// Visible only when company settings allow the commission section and the user has ticked
        /// it.
        /// </summary>
        public bool IsCommissionDetailsVisible => IsSpecifyCommissionVisible && SpecifyDefaultCommission;
        
        public bool IsSpecifyCommissionVisible
        {
            get => _isSpecifyCommissionVisible;
            set
            {
                if (_isSpecifyCommissionVisible != value)
                {
                    _isSpecifyCommissionVisible = value;
                    _isSpecifyCommissionVisible = value;
                    onPropertyChanged(nameof(IsSpecifyCommissionVisible));
                    onPropertyChanged(nameof(IsCommissionDetailsVisible));
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // Raises no change notification; it is only read by the BrokerName setter and
                // calculateCommissionAmount.
                _isLoading = value;
            }
        }

        public short VoucherType
        {
            get => _voucherType;
            set
            {
                if (_voucherType != value)
                {
                    _voucherType = value;
                    onPropertyChanged(nameof(VoucherType));
                    // Repopulate mode options based on voucher type
                    populateModeOptions();
                }
            }
        }

        public bool IsVoucherLevelPopup
        {
            get => _isVoucherLevelPopup;
            set
            {
                // Read only by validateFields, where true skips all field checks.
                _isVoucherLevelPopup = value;
            }
        }

        /// <summary>Set to true when user clicks OK and data is saved. Caller should check this.</summary>
        public bool IsSaved
        {
            get => _isSaved;
            set
            {
                _isSaved = value;
                onPropertyChanged(nameof(IsSaved));
            }
        }

        #endregion

        #region Dropdown Lists

        public ObservableCollection<string> ModeOptions { get; set; }

        #endregion

        #region Commands

        public ICommand OkCommand { get; set; }

        #endregion

        #region Events

        public event EventHandler? RequestClose;

        #endregion

        #region Methods

        /// <summary>
        /// Closes without setting IsSaved, so a caller that checks IsSaved sees false after a
        /// cancel.
        /// </summary>
        public void Cancel()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The caller should set IsLoading first; otherwise BrokerName triggers a master lookup,
        /// and the Mode and Commission values set after it overwrite whatever that lookup filled
        /// in.
        /// </summary>
        public void SetData(BrokerDetailsData data)
        {
            if (data == null) return;

            // SpecifyDefaultBroker is applied before FreezeBroker because setting it to false
            // forces FreezeBroker off, and the next assignment then restores the saved value.
            SpecifyDefaultBroker = data.SpecifyDefaultBroker;
            BrokerName = data.BrokerName ?? "";
            FreezeBroker = data.FreezeBroker;
            SpecifyDefaultCommission = data.SpecifyDefaultCommission;
            Mode = data.Mode ?? "";
            Commission = data.Commission ?? "0.00";
            FreezeCommission = data.FreezeCommission;
        }

        /// <summary>
        /// The snapshot holds only the user choices; CommissionAmount, the voucher amount and the
        /// quantities are not carried.
        /// </summary>
        public BrokerDetailsData GetData()
        {
            return new BrokerDetailsData
            {
                SpecifyDefaultBroker = SpecifyDefaultBroker,
                BrokerName = BrokerName,
                FreezeBroker = FreezeBroker,
                SpecifyDefaultCommission = SpecifyDefaultCommission,
                Mode = Mode,
                Commission = Commission,
                FreezeCommission = FreezeCommission
            };
        }

        // Event to request closing the parent window
        public event EventHandler? CloseRequested;
        public event EventHandler<BrokerDetailsData> SaveRequested;

        #endregion

        private void loadSettings()
        {
            try
            {
                populateModeOptions();
            }
            catch (Exception ex)
            {
                // Any failure while building the mode list is reported to the user, and
                // construction continues with whatever ModeOptions holds.
                PopupService.Instance.ShowError("Error", "Error loading settings: " + ex.Message);
            }
        }

        /// <summary>
        /// OK is always enabled; all checking happens in executeOk through validateFields.
        /// </summary>
        private bool canExecuteOk(object obj) => true;

        private void executeOk(object obj)
        {
            try
            {
                // Validate fields before saving
                if (!validateFields())
                {
                    return;
                }

                // Raise event to request saving data
                SaveRequested?.Invoke(this, GetData());
                IsSaved = true;

                // Close the popup after successful save
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Error saving broker details: " + ex.Message);
            }
        }

        private bool validateFields()
        {
            // Field checks are skipped entirely for voucher-level popups or when
            // DefaultBrokerageSpecifiedAt is 0.
            bool skipValidation = _isVoucherLevelPopup || CompSettings.DefaultBrokerageSpecifiedAt == 0;

            // Validate Broker specification fields if checkbox is checked
            if (SpecifyDefaultBroker && !skipValidation)
            {
                if (string.IsNullOrWhiteSpace(BrokerName))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select a Broker Name.", "Validation");
                    return false;
                }

                // Validate broker name exists in master
                bool blnAlreadyEntered = false;
                // Only the returned code is used: a code of 0 means the name has no broker master
                // entry.
                Int64 lngMasterCode = MasterHelper.masterName2CodeIfExist(BrokerName, MasterConstants.BROKER_MAST, ref blnAlreadyEntered);

                if (lngMasterCode == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid Broker Name.", "Validation");
                    return false;
                }
            }

            // Validate Commission specification fields if checkbox is checked
            if (SpecifyDefaultCommission && !skipValidation)
            {
                // Checks run in order and stop at the first failure, which shows one message and
                // returns false.
                if (string.IsNullOrWhiteSpace(Mode) || !ModeOptions.Contains(Mode))
                {
                    PopupService.Instance.FieldInvalidMsg("Please select a valid Brokerage Mode.", "Validation");
                    return false;
                }

                if (!decimal.TryParse(Commission, out decimal commissionValue))
                {
                    PopupService.Instance.FieldInvalidMsg("Please enter a valid Commission value.", "Validation");
                    return false;
                }

                if (commissionValue < 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Commission cannot be negative.", "Validation");
                    return false;
                }

                // Additional validation for percentage mode
                if (Mode == "Percentage" && commissionValue > 100)
                {
                    PopupService.Instance.FieldInvalidMsg("Commission percentage cannot exceed 100%.", "Validation");
                    return false;
                }
            }

            return true;
        }

        private void saveSettings()
        {
            try
            {
                // Any exception here is wrapped in a new exception whose message includes the
                // inner message.
                PopupService.Instance.ShowSuccess("Success", "Broker details saved successfully.");
            }
            catch (Exception ex)
            {
                throw new Exception($"Failed to save broker details: {ex.Message}", ex);
            }
        }

        private void populateModeOptions()
        {
            ModeOptions.Clear();

            // Always add Percentage and Amount
            ModeOptions.Add(CommonFnc.getBrokerageType2Str((short)eBrokerage.Percentage));
            ModeOptions.Add(CommonFnc.getBrokerageType2Str((short)eBrokerage.Amount));

            // Skip qty modes for SC/CN (sales return / credit note) voucher types
            if (_voucherType == (short)eVchTypes.SaleReturn || _voucherType == (short)eVchTypes.SaleReturn2 || _voucherType == (short)eVchTypes.CreditNote)
            {
                return;
            }

            // Check for broker qty mode availability
            bool brokerageQty = false;
            bool qtyWise = false;
            // The helper returns both flags through ref; qty modes are added when brokerageQty
            // comes back true.
            CommonFnc.CheckForBrokerWindow(ref brokerageQty, ref qtyWise);

            if (brokerageQty && qtyWise)
            {
                addQtyModes();
            }
            else if (brokerageQty)
            {
                addQtyModes();
            }
        }

        /// <summary>
        /// Adds Qty, Alt Qty, and Pkg Qty modes (conditional on settings).
        /// </summary>
        private void addQtyModes()
        {
            // Qty is always added; the alternate and packaging unit modes are added only when the
            // matching company setting is on.
            ModeOptions.Add(CommonFnc.getBrokerageType2Str((short)eBrokerage.Qty));

            if (CompSettings.AlternateUnit)
            {
                ModeOptions.Add(CommonFnc.getBrokerageType2Str((short)eBrokerage.AltQty));
            }

            if (CompSettings.PackagingUnit)
            {
                ModeOptions.Add(CommonFnc.getBrokerageType2Str((short)eBrokerage.PkgQty));
            }
        }

        private void loadBrokerDefaultsFromMaster(string brokerName)
        {
            try
            {
                var brokerMastService = new BrokerMastService();
                // A new BrokerMastService is created on every lookup.
                var brokerData = brokerMastService.getBrokerByName(brokerName);

                // Brokers without a configured brokerage leave the current mode, commission and
                // freeze flag untouched.
                if (brokerData != null && brokerData.BrokerageConfigured)
                {
                    Mode = CommonFnc.getBrokerageType2Str(brokerData.BrokerageMode);
                    // Example: with CurDecimal 2 the format is "F2", so a brokerage of 2.5 becomes
                    // "2.50"; the Mode and Commission setters each trigger a recalculation.
                    Commission = brokerData.Brokerage.ToString($"F{CompSettings.CurDecimal}");
                    FreezeCommission = brokerData.FreezeBrokerage;
                }
            }
            catch (Exception)
            {
                // Silently fail - user can still manually enter values
            }
        }

        /// <summary>
        /// Calculates the commission amount based on selected mode, commission value, and voucher amount.
        /// </summary>
        private void calculateCommissionAmount()
        {
            // Skip calculation during initial loading
            if (_isLoading) return;

            // Commission text that does not parse, such as an empty box, is treated as 0, so the
            // amount becomes whatever the service returns for a zero rate.
            if (!decimal.TryParse(Commission, out decimal commissionValue))
            {
                commissionValue = 0;
            }

            // The mode string is mapped back to its numeric brokerage type for the service, which
            // picks the amount or quantity base from it.
            int brokerageMode = CommonFnc.getBrokerageStr2Type(Mode);

            // Pass all qty fields so the calculation uses the correct amount based on the mode
            double calculatedAmount = _otherServices.getCalculatedBrokerageAmt(
                brokerageMode,
                     (double)_voucherAmount,
                     (double)commissionValue,
                     (double)_mainQty,
                     (double)_altQty,
                    (double)_pkgQty
            );

            // Example: with CurDecimal 2, a result of 12.5 is stored as "12.50"; the
            // CommissionAmount setter then raises its change only if the text differs.
            CommissionAmount = calculatedAmount.ToString($"F{CompSettings.CurDecimal}");
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        protected virtual void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            // CallerMemberName lets a call with no argument raise the change for the calling
            // property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool setProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            // Returns false and raises nothing when the values are equal by the type's default
            // comparer; otherwise it stores the value, notifies and returns true.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Data class to hold broker and commission details
    /// </summary>
    public class BrokerDetailsData
    {
        /// <summary>
        /// Plain holder passed out through SaveRequested and GetData and read back by SetData; Mode
        /// and Commission are the same strings the view model binds.
        /// </summary>
        public bool SpecifyDefaultBroker { get; set; }
        public string BrokerName { get; set; }
        public bool FreezeBroker { get; set; }        
        public bool SpecifyDefaultCommission { get; set; }
        public string Mode { get; set; }
        public string Commission { get; set; }
        public bool FreezeCommission { get; set; }
    }
}
