/*
 * Four dialog view models live here. A commission-details page carries its last OK'd values into
 * the next instance through a static property. A voucher-series picker is filled with Sales series
 * names. A TDS-category page's OK and close behaviour depends on a popup flag fixed at
 * construction. A batch master-deletion form validates its choices and asks for confirmation. Each
 * one finishes by raising an event for its host, and bindings learn of changes through
 * ViewModelBase.SetProperty or, on the TDS page, through its own PropertyChanged.
 */
using Domain;
using Domain.Services;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;
using System.Windows;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Commission page whose three strings are kept as typed; nothing here parses or checks them.
    /// </summary>
    public class FrmCommissionDetailsViewModel : ViewModelBase
    {
        private string _modeText;
        private string _commission;   // text (e.g. "10%")
        private string _commissionAmt;// text (amount)

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string ModeText
        {
            get => _modeText;
            set => SetProperty(ref _modeText, value);
        }

        public string Commission
        {
            get => _commission;
            set => SetProperty(ref _commission, value);
        }

        public string CommissionAmt
        {
            get => _commissionAmt;
            set => SetProperty(ref _commissionAmt, value);
        }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Back, OK and Cancel all raise this same event with no result attached; only OK also
        /// replaces kept, so that is the one difference between the three outcomes.
        /// </summary>
        public event EventHandler CloseRequested;

        public FrmCommissionDetailsViewModel()
        {
            // A single top-bar entry; its back arrow closes the page exactly like Cancel, keeping
            // nothing.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Commission Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // init values
            ModeText = kept?.ModeText ?? "";
            // The values are read from the last OK'd instance once, at construction. On the first
            // opening kept is null, so all three start as empty strings. Later edits on this
            // instance do not reach kept until OK makes this instance the kept one.
            Commission = kept?.Commission ?? "";
            CommissionAmt = kept?.CommissionAmt ?? "";

            OkCommand = new RelayCommand(_ => onOk());
            CancelCommand = new RelayCommand(_ => onCancel());
        }

        private void backCommandExecute(object obj)
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The commission details OK last kept in this session; the page reopens with them.</summary>
        public static FrmCommissionDetailsViewModel kept { get; private set; }

        private void onOk()
        {
            // The whole instance becomes kept, so the next page built copies its ModeText,
            // Commission and CommissionAmt.
            kept = this;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onCancel()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Series picker whose captions are fixed to the Sales voucher type and whose choice is left in
    /// SelectedSeries.
    /// </summary>
    public class FrmGetVchSeriesViewModel : ViewModelBase
    {
        private string _titleText;
        private string _voucherTypeCaption;
        private string _selectSeriesLabel;
        private string _selectedSeries;
        private ObservableCollection<string> _seriesList;

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string VoucherTypeCaption
        {
            get => _voucherTypeCaption;
            set => SetProperty(ref _voucherTypeCaption, value);
        }

        public string SelectSeriesLabel
        {
            get => _selectSeriesLabel;
            set => SetProperty(ref _selectSeriesLabel, value);
        }

        public string SelectedSeries
        {
            get => _selectedSeries;
            set => SetProperty(ref _selectedSeries, value);
        }

        public ObservableCollection<string> SeriesList
        {
            get => _seriesList;
            set => SetProperty(ref _seriesList, value);
        }

        public ICommand OkCommand { get; }

        public event EventHandler RequestClose;

        public FrmGetVchSeriesViewModel()
        {
            TitleText = "Select the Series to Copy the Configuration";
            VoucherTypeCaption = "(Voucher Type-Sales)";
            SelectSeriesLabel = "Select Series";
            // Starts with no series chosen; nothing here requires one before OK.
            SelectedSeries = "";
            // The Sales series, as the caption says (a caller's configure() may give another list).
            SeriesList = new ObservableCollection<string>(Controller.Helpers.OtherServices.getVchSeriesNames(Controller.Constants.VoucherConstants.SALE));
            OkCommand = new RelayCommand(okCommandExecute);
        }

        /// <summary>
        /// OK only asks to close; the selection stays in SelectedSeries for whoever handles
        /// RequestClose.
        /// </summary>
        private void okCommandExecute(object parameter)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Implements change notification itself rather than using ViewModelBase, so every setter
    /// raises PropertyChanged even when the value is unchanged.
    /// </summary>
    public class FrmTDSInfoTaxAccViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;
        /// <summary>
        /// Carries the chosen TDSCategory string; it is raised only in popup mode, in place of
        /// closing.
        /// </summary>
        public event EventHandler<string> SaveRequested;
        public event EventHandler CloseRequested;

        /// <summary>
        /// CallerMemberName fills name when it is omitted; the setters here pass nameof explicitly
        /// anyway.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        // ===== Header Title =====
        private string _titleText = "TDS Information for Account";
        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(nameof(TitleText)); }
        }

        // ===== Lists =====
        public ObservableCollection<string> TDSCategoryList { get; set; }

        // ===== Properties =====
        private string accountName = "";
        public string AccountName
        {
            get => accountName;
            private set { accountName = value; onPropertyChanged(nameof(AccountName)); }
        }

        private string tdsCategory = "";
        public string TDSCategory
        {
            get => tdsCategory;
            set { tdsCategory = value; onPropertyChanged(nameof(TDSCategory)); }
        }

        // ===== Commands =====
        public System.Windows.Input.ICommand OkCommand { get; private set; }

        // ===== Constructor =====
        public FrmTDSInfoTaxAccViewModel()
            : this(false)
        {
        }

        /// <summary>
        /// isPopup decides, for the life of the instance, which events OK and close raise. The
        /// category list is loaded once, here.
        /// </summary>
        public FrmTDSInfoTaxAccViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            initializeLists();
            OkCommand = new Presentation.Commands.RelayCommand(executeOk);
        }
        /// <summary>
        /// Read by executeOk and RaiseCloseRequested to choose between CloseRequested/SaveRequested
        /// and RequestClose.
        /// </summary>
        private readonly bool isPopupMode;

        // ===== Initialize Lists =====
        private void initializeLists()
        {
            TDSCategoryList = new ObservableCollection<string>();
            LoadTDSCategoryList();
        }

        private void LoadTDSCategoryList()
        {
            // Cleared first so a reload never duplicates entries.
            TDSCategoryList.Clear();
            try
            {
                var repo = Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.ITDSRepository>();
                // With no registered repository the list simply stays empty.
                if (repo == null) { return; }
                foreach (var c in repo.getTDSMasterList()) { TDSCategoryList.Add(c); }
            }
            catch (Exception)
            {
                // TDS category load failed
            }
        }

        // ===== Public Methods =====
        public void SetAccountName(string name)
        {
            // Null becomes "" so the title check below and any binding see an empty name rather
            // than null.
            AccountName = name ?? "";
            var caption = Controller.Constants.CompSettings.TDSCaption;
            // The caption comes from company settings rather than a fixed "TDS". For caption "TDS"
            // and name "ABC" the title is "TDS Information for Account - ABC"; for a blank name it
            // is "TDS Information for Account". Until this is called, the initial literal title
            // stays.
            TitleText = string.IsNullOrWhiteSpace(AccountName)
                ? caption + " Information for Account"
                : caption + " Information for Account - " + AccountName;
        }

        /// <summary>
        /// Popup pages close through CloseRequested and other pages through RequestClose, so a host
        /// must subscribe to the event that matches its mode.
        /// </summary>
        public void RaiseCloseRequested()
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ===== Execute Ok =====
        private void executeOk(object parameter)
        {
            // In popup mode OK hands the category to SaveRequested and leaves closing to the
            // handler; otherwise OK just requests a close.
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, TDSCategory);
                return;
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // ===== IDataErrorInfo Implementation =====
        public string Error => null;

        /// <summary>
        /// Returns null for every column, so WPF validation reports no error on any bound field.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Batch-deletion form. The master type picks the wording of the group label, and "Group of
    /// Masters" makes a group choice both visible and required.
    /// </summary>
    public class FrmSelMastForDeletionViewModel : ViewModelBase
    {
        private string _titleText;
        private string _selectedMasterType;
        private string _selectedDeletionFor;
        private string _selectedGroupOfAccounts;
        private bool _deleteAccountsWithOpeningBalance;
        private string _groupLabel;
        private ObservableCollection<string> _masterTypeList;
        private ObservableCollection<string> _deletionForList;

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string SelectedMasterType
        {
            get => _selectedMasterType;
            set
            {
                // Only a real change refreshes the dependent visibility and the group label.
                if (SetProperty(ref _selectedMasterType, value))
                {
                    OnPropertyChanged(nameof(IsGroupOfAccountsVisible));
                    updateGroupLabel();
                }
            }
        }

        public string SelectedDeletionFor
        {
            get => _selectedDeletionFor;
            set
            {
                if (SetProperty(ref _selectedDeletionFor, value))
                {
                    // Visibility is derived from this value, so bindings must be told each time it
                    // changes.
                    OnPropertyChanged(nameof(IsGroupOfAccountsVisible));
                }
            }
        }

        public string SelectedGroupOfAccounts
        {
            get => _selectedGroupOfAccounts;
            set => SetProperty(ref _selectedGroupOfAccounts, value);
        }

        public bool DeleteAccountsWithOpeningBalance
        {
            get => _deleteAccountsWithOpeningBalance;
            set => SetProperty(ref _deleteAccountsWithOpeningBalance, value);
        }

        public string GroupLabel
        {
            get => _groupLabel;
            set => SetProperty(ref _groupLabel, value);
        }

        /// <summary>
        /// Compared ignoring case against the DeletionForList entry, so "group of masters" also
        /// shows the group selector, while "All Masters" or "" hides it.
        /// </summary>
        public bool IsGroupOfAccountsVisible => string.Equals(SelectedDeletionFor, "Group of Masters", StringComparison.OrdinalIgnoreCase);

        public ObservableCollection<string> MasterTypeList
        {
            get => _masterTypeList;
            set => SetProperty(ref _masterTypeList, value);
        }

        public ObservableCollection<string> DeletionForList
        {
            get => _deletionForList;
            set => SetProperty(ref _deletionForList, value);
        }

        public ICommand DeleteCommand { get; }
        public event EventHandler RequestClose;

        public FrmSelMastForDeletionViewModel()
        {
            TitleText = "Batch Deletion of Masters";
            SelectedMasterType = "";
            SelectedDeletionFor = "";
            SelectedGroupOfAccounts = "";
            // Accounts with an opening balance are included by default; the confirmation text
            // reports this choice as Yes/No.
            DeleteAccountsWithOpeningBalance = true;
            GroupLabel = "Group of Accounts";

            MasterTypeList = new ObservableCollection<string>
            {
                "Account",
                "Item",
                "Warehouse",
                "Cost Centre",
                "Contact"
            };

            DeletionForList = new ObservableCollection<string>
            {
                "All Masters",
                "Group of Masters"
            };

            DeleteCommand = new RelayCommand(deleteCommandExecute);
        }

        /// <summary>
        /// The strings must match MasterTypeList entries, ignoring case. An empty or unknown type
        /// falls back to the accounts wording, e.g. "" gives "Group of Accounts" and "item" gives
        /// "Group of Items".
        /// </summary>
        private void updateGroupLabel()
        {
            if (string.Equals(SelectedMasterType, "Account", StringComparison.OrdinalIgnoreCase))
            {
                GroupLabel = "Group of Accounts";
            }
            else if (string.Equals(SelectedMasterType, "Item", StringComparison.OrdinalIgnoreCase))
            {
                GroupLabel = "Group of Items";
            }
            else if (string.Equals(SelectedMasterType, "Warehouse", StringComparison.OrdinalIgnoreCase))
            {
                GroupLabel = "Group of Warehouses";
            }
            else if (string.Equals(SelectedMasterType, "Cost Centre", StringComparison.OrdinalIgnoreCase))
            {
                GroupLabel = "Group of Cost Centres";
            }
            else if (string.Equals(SelectedMasterType, "Contact", StringComparison.OrdinalIgnoreCase))
            {
                GroupLabel = "Group of Contacts";
            }
            else
            {
                GroupLabel = "Group of Accounts";
            }
        }

        private void deleteCommandExecute(object parameter)
        {
            // The checks run in order and only the first failure is reported, so an empty master
            // type hides any other missing choices.
            if (string.IsNullOrWhiteSpace(SelectedMasterType))
            {
                System.Windows.MessageBox.Show("Please select Master Type for Deletion.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(SelectedDeletionFor))
            {
                System.Windows.MessageBox.Show("Please select Deletion For.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // A group is demanded only when "Group of Masters" is selected; the warning reuses the
            // current label, e.g. "Please select Group of Items."
            if (IsGroupOfAccountsVisible && string.IsNullOrWhiteSpace(SelectedGroupOfAccounts))
            {
                System.Windows.MessageBox.Show($"Please select {GroupLabel}.", "Validation Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // Example: Item, Group of Masters, group "Raw", with opening balance. This gives lines
            // "Master Type: Item", "Deletion For: Group of Masters", "Group of Items: Raw" and
            // "Delete with Opening Balance: Yes".
            var msg = "Are you sure you want to delete?\n\n";
            msg += "Master Type: " + SelectedMasterType + "\n";
            msg += "Deletion For: " + SelectedDeletionFor + "\n";
            if (IsGroupOfAccountsVisible)
            {
                msg += GroupLabel + ": " + SelectedGroupOfAccounts + "\n";
            }
            msg += "Delete with Opening Balance: " + (DeleteAccountsWithOpeningBalance ? "Yes" : "No");

            var result = System.Windows.MessageBox.Show(msg, "Confirm Deletion", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            // Answering No leaves the form open with every choice intact.
            if (result == System.Windows.MessageBoxResult.Yes)
            {
                System.Windows.MessageBox.Show("Delete is clicked", "Information", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
