/*
 * Holds the settings of the e-way bill configuration form as bindable string and bool properties,
 * along with the option lists for its three dropdowns. The constructor builds the option lists
 * first, then applies defaults that pick the first entry of each list, then creates the OK
 * command. Every property setter goes through SetProperty, which raises PropertyChanged only when
 * the value actually changes. Amounts and distance are kept as text, so any parsing is left to
 * whoever reads them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    public class EwayBillConfigViewModel : INotifyPropertyChanged
    {
        private string _titleText = "E-way Bill Configuration";
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        // From / To Place Information
        private string _fromPlace;
        public string FromPlace
        {
            get => _fromPlace;
            set => SetProperty(ref _fromPlace, value);
        }

        private string _pinCode;
        public string PinCode
        {
            get => _pinCode;
            set => SetProperty(ref _pinCode, value);
        }

        /// <summary>
        /// Amount fields hold text such as "0.00", and no numeric check is made when they are set.
        /// </summary>
        private string _amountB2BB2C;
        public string AmountB2BB2C
        {
            get => _amountB2BB2C;
            set => SetProperty(ref _amountB2BB2C, value);
        }

        // Transaction Configuration
        private bool _ewayBillLocalTransaction;
        public bool EwayBillLocalTransaction
        {
            get => _ewayBillLocalTransaction;
            set => SetProperty(ref _ewayBillLocalTransaction, value);
        }

        private string _applicableTransactions;
        public string ApplicableTransactions
        {
            get => _applicableTransactions;
            set => SetProperty(ref _applicableTransactions, value);
        }

        private string _amountB2BB2C2; // Second amount field for B2B/B2C
        public string AmountB2BB2C2
        {
            get => _amountB2BB2C2;
            set => SetProperty(ref _amountB2BB2C2, value);
        }

        private string _distanceKM;
        public string DistanceKM
        {
            get => _distanceKM;
            set => SetProperty(ref _distanceKM, value);
        }

        private string _amountApplicable;
        public string AmountApplicable
        {
            get => _amountApplicable;
            set => SetProperty(ref _amountApplicable, value);
        }

        private string _printFormat;
        public string PrintFormat
        {
            get => _printFormat;
            set => SetProperty(ref _printFormat, value);
        }

        private bool _generateWithEinvoice;
        public bool GenerateWithEinvoice
        {
            get => _generateWithEinvoice;
            set => SetProperty(ref _generateWithEinvoice, value);
        }

        private bool _restrictChangeApplicability;
        public bool RestrictChangeApplicability
        {
            get => _restrictChangeApplicability;
            set => SetProperty(ref _restrictChangeApplicability, value);
        }

        private bool _restrictModifyDelete;
        public bool RestrictModifyDelete
        {
            get => _restrictModifyDelete;
            set => SetProperty(ref _restrictModifyDelete, value);
        }

        // Collections for dropdowns
        public ObservableCollection<string> ApplicableTransactionsOptions { get; private set; }
        public ObservableCollection<string> AmountApplicableOptions { get; private set; }
        public ObservableCollection<string> PrintFormatOptions { get; private set; }

        // Commands
        public RelayCommand OkCommand { get; }

        public EwayBillConfigViewModel()
        {
            // The order of these calls matters: InitializeDefaults reads the option collections,
            // so they must be built first, and with the calls reversed it would throw on null
            // collections.
            LoadDropdownOptions();
            InitializeDefaults();
            OkCommand = new RelayCommand(_ => OnOk(), _ => CanOk());
        }

        private void LoadDropdownOptions()
        {
            ApplicableTransactionsOptions = new ObservableCollection<string>
            {
                "All Transactions",
                "Sale Only",
                "Purchase Only",
                "Sale & Purchase",
                "Stock Transfer"
            };

            AmountApplicableOptions = new ObservableCollection<string>
            {
                "Invoice Amount",
                "Taxable Amount",
                "Item Amount",
                "Grand Total"
            };

            PrintFormatOptions = new ObservableCollection<string>
            {
                "Standard Format",
                "Detailed Format",
                "Compact Format",
                "Custom Format"
            };
        }

        private void InitializeDefaults()
        {
            // Defaults are set through the property setters, so each one raises PropertyChanged if
            // a listener is already attached.
            FromPlace = string.Empty;
            PinCode = string.Empty;
            AmountB2BB2C = "0.00";
            EwayBillLocalTransaction = true;
            // Picks the first option, or an empty string when a list has no entries, so the
            // defaults follow whatever LoadDropdownOptions puts first.
            ApplicableTransactions = ApplicableTransactionsOptions.Count > 0 ? ApplicableTransactionsOptions[0] : string.Empty;
            AmountB2BB2C2 = "0.00";
            DistanceKM = "0";
            AmountApplicable = AmountApplicableOptions.Count > 0 ? AmountApplicableOptions[0] : string.Empty;
            PrintFormat = PrintFormatOptions.Count > 0 ? PrintFormatOptions[0] : string.Empty;
            GenerateWithEinvoice = true;
            RestrictChangeApplicability = true;
            RestrictModifyDelete = true;
        }

        private bool CanOk()
        {
            // OK is always enabled; no field has to be filled in before it runs.
            return true;
        }

        private void OnOk()
        {
            // OnOk only shows a message box. The catch reports any exception from that call in a
            // second box that includes the exception message.
            try
            {
                System.Windows.MessageBox.Show("E-way Bill Configuration saved successfully.", "Success",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error saving configuration: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Compares with object.Equals, so strings and boxed bools compare by value and null equals
        /// null. When the value is unchanged it returns false and raises nothing. Example: setting
        /// DistanceKM to "0" again after the default raises no event.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
