/*
 * Backs the salesman/broker configuration screen. The constructor builds the top bar, option lists
 * and save command, then LoadData copies the current CompSettings values into bindable properties.
 * Changing AppliedAt rebuilds the DefaultPickedFrom choices, swapping between a party and an item
 * master entry while keeping the selection. Saving checks the rate and writes every property back
 * to CompSettings. Only when the screen is shown as a page does it also store the settings through
 * CompanyService, and then it raises RequestClose. In popup mode the top bar shows a close icon
 * instead of back and star, and closing is left to whoever handles RequestClose.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Controller.Constants;
using Controller.Helpers;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Unlike a compare-first setter, every setter here raises PropertyChanged on each assignment,
    /// even when the value is unchanged; the field initialisers are only starting values that
    /// LoadData overwrites from CompSettings.
    /// </summary>
    public class FrmBrokerConfigViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A single-item collection; ConfigureForPopupMode addresses the bar as TopMenu[0].
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Popup mode flag
        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                onPropertyChanged(nameof(IsPopupMode));
            }
        }

        // Combo Box Options
        public ObservableCollection<string> AppliedAtOptions { get; set; }
        /// <summary>
        /// Starts empty and is refilled only by UpdateDefaultPickedFromOptions, which runs on every
        /// AppliedAt assignment, so its contents follow the current level.
        /// </summary>
        public ObservableCollection<string> DefaultPickedFromOptions { get; set; }
        public ObservableCollection<string> CommissionModeOptions { get; set; }

        #region General Tab

        private string _salesmanBroker = "Salesman";
        public string SalesmanBroker
        {
            get => _salesmanBroker;
            set { _salesmanBroker = value; onPropertyChanged(nameof(SalesmanBroker)); }
        }

        private string _commissionBrokerage = "Commission";
        public string CommissionBrokerage
        {
            get => _commissionBrokerage;
            set { _commissionBrokerage = value; onPropertyChanged(nameof(CommissionBrokerage)); }
        }

        private string _appliedAt;
        public string AppliedAt
        {
            get => _appliedAt;
            // The change is announced before the options are rebuilt, and the rebuild then
            // reassigns DefaultPickedFrom, so one AppliedAt assignment raises PropertyChanged for
            // both properties.
            set
            {
                _appliedAt = value;
                onPropertyChanged(nameof(AppliedAt));
                UpdateDefaultPickedFromOptions();
            }
        }

        private bool _enableForSales = true;
        public bool EnableForSales
        {
            get => _enableForSales;
            set { _enableForSales = value; onPropertyChanged(nameof(EnableForSales)); }
        }

        private bool _enableForPurchase = true;
        public bool EnableForPurchase
        {
            get => _enableForPurchase;
            set { _enableForPurchase = value; onPropertyChanged(nameof(EnableForPurchase)); }
        }

        private bool _enableForPayment = true;
        public bool EnableForPayment
        {
            get => _enableForPayment;
            set { _enableForPayment = value; onPropertyChanged(nameof(EnableForPayment)); }
        }

        private bool _enableForReceipt = true;
        public bool EnableForReceipt
        {
            get => _enableForReceipt;
            set { _enableForReceipt = value; onPropertyChanged(nameof(EnableForReceipt)); }
        }

        private bool _forAllAccountsExceptCashBank = true;
        public bool ForAllAccountsExceptCashBank
        {
            get => _forAllAccountsExceptCashBank;
            set { _forAllAccountsExceptCashBank = value; onPropertyChanged(nameof(ForAllAccountsExceptCashBank)); }
        }

        private bool _specifyDefaultCommission = true;
        public bool SpecifyDefaultCommission
        {
            get => _specifyDefaultCommission;
            set { _specifyDefaultCommission = value; onPropertyChanged(nameof(SpecifyDefaultCommission)); }
        }

        private string _defaultPickedFrom;
        public string DefaultPickedFrom
        {
            get => _defaultPickedFrom;
            set { _defaultPickedFrom = value; onPropertyChanged(nameof(DefaultPickedFrom)); }
        }

        private string _commissionMode;
        public string CommissionMode
        {
            get => _commissionMode;
            set { _commissionMode = value; onPropertyChanged(nameof(CommissionMode)); }
        }

        private string _commissionRate = "0.00";
        public string CommissionRate
        {
            get => _commissionRate;
            set { _commissionRate = value; onPropertyChanged(nameof(CommissionRate)); }
        }

        private bool _separateCommissionInEachVch = true;
        public bool SeparateCommissionInEachVch
        {
            get => _separateCommissionInEachVch;
            set { _separateCommissionInEachVch = value; onPropertyChanged(nameof(SeparateCommissionInEachVch)); }
        }

        private bool _postCommissionInAccounts = true;
        public bool PostCommissionInAccounts
        {
            get => _postCommissionInAccounts;
            set { _postCommissionInAccounts = value; onPropertyChanged(nameof(PostCommissionInAccounts)); }
        }

        #endregion

        public ICommand SaveCommand { get; }

        public event EventHandler RequestClose;

        /// <summary>
        /// Order matters here. TopMenu must exist before ConfigureForPopupMode edits its first
        /// item. The option lists and SaveCommand are created before LoadData, because LoadData
        /// sets AppliedAt, whose setter clears and refills DefaultPickedFromOptions and would throw
        /// on a null list.
        /// </summary>
        public FrmBrokerConfigViewModel(bool isPopupMode = false)
        {
            // Set through the field, so no PropertyChanged is raised while constructing.
            _isPopupMode = isPopupMode;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Salesman/Broker Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            if (isPopupMode)
            {
                ConfigureForPopupMode();
            }

            AppliedAtOptions = new ObservableCollection<string> { "Voucher Level", "Item Level" };
            DefaultPickedFromOptions = new ObservableCollection<string>();
            CommissionModeOptions = new ObservableCollection<string> { "Percentage", "Lumpsum Amount", "Per Main Qty.", "Per Alt.Qty.", "Per Pack.Qty." };

            SaveCommand = new RelayCommand(saveExecute);

            LoadData();
        }

        /// <summary>
        /// Hides the back and star icons and turns the settings icon into a close button whose
        /// command only raises RequestClose, leaving the subscriber to close the popup.
        /// </summary>
        private void ConfigureForPopupMode()
        {
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => OnBackClicked());
        }

        private void OnBackClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateDefaultPickedFromOptions()
        {
            // Example: with DefaultPickedFrom "Party Master" and AppliedAt changed to "Item
            // Level", partyMaster is "Item Master", the selection carries over as "Item Master",
            // and the list becomes Broker Master, Item Master, As Specified. Any other selection,
            // such as "Broker Master" or "As Specified", is kept unchanged. Any AppliedAt other
            // than "Item Level", including null, gives "Party Master".
            string partyMaster = AppliedAt == "Item Level" ? "Item Master" : "Party Master";

            string currentSelection = DefaultPickedFrom;
            if (currentSelection == "Party Master" || currentSelection == "Item Master")
            {
                currentSelection = partyMaster;
            }

            // Clearing the list can reset the selection held by a bound combo box. The current
            // choice is assigned again after the list is rebuilt.
            DefaultPickedFromOptions.Clear();
            DefaultPickedFromOptions.Add("Broker Master");
            DefaultPickedFromOptions.Add(partyMaster);
            DefaultPickedFromOptions.Add("As Specified");

            DefaultPickedFrom = currentSelection;
        }

        private void LoadData()
        {
            SalesmanBroker = CompSettings.BrokerRepStr;
            CommissionBrokerage = CompSettings.BrokerageRepStr;
            // AppliedAt is assigned before DefaultPickedFrom: its setter rebuilds the list and
            // reassigns the still-unloaded selection, and the stored choice set two lines later
            // then lands on a list that already holds the right master entry. BrokerageLevel 0
            // maps to Voucher Level and any other value to Item Level.
            AppliedAt = CompSettings.BrokerageLevel == 0 ? "Voucher Level" : "Item Level";
            EnableForSales = CompSettings.BrokerageEnableInSales;
            EnableForPurchase = CompSettings.BrokerageEnableInpurchase;
            EnableForPayment = CompSettings.BrokerageInPayment;
            EnableForReceipt = CompSettings.BrokerageInReceipt;
            ForAllAccountsExceptCashBank = CompSettings.BrokerInAllAccounts;
            SpecifyDefaultCommission = CompSettings.DefaultBrokerageSpecified;
            DefaultPickedFrom = CommonFnc.defaultBrokerageSpecifiedAtCode2Name(CompSettings.DefaultBrokerageSpecifiedAt);
            CommissionMode = CommonFnc.brokerageModeCode2Name(CompSettings.BrokerageMode);
            // Formatted with two decimals, so a stored 5 shows as "5.00", the same shape as the
            // field's default.
            CommissionRate = CompSettings.Brokerage.ToString("0.00");
            SeparateCommissionInEachVch = CompSettings.BrokerageInVch;
            PostCommissionInAccounts = CompSettings.PostBrokerage;
        }

        /// <summary>
        /// When the parameter is a DependencyObject, a page whose navigation service can go back
        /// navigates back and stops there; otherwise the hosting window, if any, is closed.
        /// RequestClose is raised in every case except the successful GoBack, including when the
        /// parameter is not a DependencyObject.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (obj is DependencyObject dep)
            {
                NavigationService nav = NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                Window window = Window.GetWindow(dep);
                window?.Close();
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void WriteToCompSettings()
        {
            // A blank rate is saved as 0; any other rate that does not parse stops the save
            // before a setting is written, and the screen shows it.
            double commissionVal = 0;
            // For example, "12.5" stores 12.5 and "abc" throws here; parsing follows the current
            // culture's number format.
            if (!string.IsNullOrWhiteSpace(CommissionRate) && !double.TryParse(CommissionRate, out commissionVal))
                throw new FormatException("Commission rate must be a number.");
            CompSettings.BrokerRepStr = SalesmanBroker;
            CompSettings.BrokerageRepStr = CommissionBrokerage;
            // Only the exact text "Voucher Level" gives 0; every other value, including null, is
            // saved as 1, the reverse of the mapping in LoadData.
            CompSettings.BrokerageLevel = AppliedAt == "Voucher Level" ? 0 : 1;
            CompSettings.BrokerageEnableInSales = EnableForSales;
            CompSettings.BrokerageEnableInpurchase = EnableForPurchase;
            CompSettings.BrokerageInPayment = EnableForPayment;
            CompSettings.BrokerageInReceipt = EnableForReceipt;
            CompSettings.BrokerInAllAccounts = ForAllAccountsExceptCashBank;
            CompSettings.DefaultBrokerageSpecified = SpecifyDefaultCommission;
            CompSettings.DefaultBrokerageSpecifiedAt = CommonFnc.defaultBrokerageSpecifiedAtName2Code(DefaultPickedFrom);
            CompSettings.BrokerageMode = CommonFnc.brokerageModeMode2Code(CommissionMode);
            CompSettings.Brokerage = commissionVal;
            CompSettings.BrokerageInVch = SeparateCommissionInEachVch;
            CompSettings.PostBrokerage = PostCommissionInAccounts;
        }

        /// <summary>
        /// Any exception from validation, writing or storing is shown in a message box and
        /// RequestClose is skipped, so the screen stays open for correction. In popup mode only the
        /// CompSettings values are set; nothing in this method stores them.
        /// </summary>
        private void saveExecute(object parameter)
        {
            try
            {
                WriteToCompSettings();
                // Opened as a page, no parent screen stores the settings, so they are stored here.
                string err = "";
                // saveCompSettings reports failure through its return value and err, which is
                // turned into an exception so the catch below shows the message.
                if (!IsPopupMode && !new Controller.Services.CompanyService().saveCompSettings(ref err))
                    throw new InvalidOperationException(err);
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error saving settings: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Takes the name explicitly with no CallerMemberName default, so each setter must pass its
        /// own property name.
        /// </summary>
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
