/*
 * Backs the form that records installation details for a serial-numbered item. It holds the bound
 * fields, four option lists and a save command, and reports errors through IDataErrorInfo. Each
 * validated setter stores its value, raises PropertyChanged, then runs that field's rule through
 * the indexer and stores the result in _error. The save command re-checks ten field rules through
 * validateAll and calls saveInstallationDetails only when all of them pass; otherwise it shows a
 * warning and stops. Item name, serial number, invoice number and both dates are required; the
 * warranty-months, mobile, email and pincode rules apply only to non-blank values.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.Views;
using Presentation.Controls;

namespace Presentation.ViewModels
{
    /// <summary>View Model for FrmItemSNInstallation (Add Serial No. Installation Details)</summary>
    public class FrmItemSNInstallationViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Top Menu

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass nameof explicitly. The CallerMemberName default applies only when no
        /// argument is given.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public FrmItemSNInstallationViewModel()
        {
            // A single header entry for the top bar, with its BackCommand bound to
            // executeBackCommand.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Add Serial No. Installation Details",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            // Built once and exposed through a get-only property, so the binding keeps the same
            // instance.
            SaveCommand = new RelayCommand(executeSaveCommand);

            initializeCollections();
        }

        /// <summary>
        /// Starts each list empty. The list properties raise no change notification, so fill a list
        /// in place rather than replacing it after binding.
        /// </summary>
        private void initializeCollections()
        {
            ItemNameList = new ObservableCollection<string>();
            DealerNameList = new ObservableCollection<string>();
            CountryList = new ObservableCollection<string>();
            StateList = new ObservableCollection<string>();
        }

        #endregion

        #region Collections

        public ObservableCollection<string> ItemNameList { get; set; }
        public ObservableCollection<string> DealerNameList { get; set; }
        public ObservableCollection<string> CountryList { get; set; }
        public ObservableCollection<string> StateList { get; set; }

        #endregion

        #region Binding Properties

        private string _itemName;
        public string ItemName
        {
            get => _itemName;
            set
            {
                // Each validated setter stores the value, notifies the view, and then validates,
                // so _error reflects the value just set.
                _itemName = value;
                onPropertyChanged(nameof(ItemName));
                validateProperty(nameof(ItemName));
            }
        }

        private string _serialNo;
        public string SerialNo
        {
            get => _serialNo;
            set
            {
                _serialNo = value;
                onPropertyChanged(nameof(SerialNo));
                validateProperty(nameof(SerialNo));
            }
        }

        private string _invoiceNo;
        public string InvoiceNo
        {
            get => _invoiceNo;
            set
            {
                _invoiceNo = value;
                onPropertyChanged(nameof(InvoiceNo));
                validateProperty(nameof(InvoiceNo));
            }
        }

        private string _invoiceDate;
        public string InvoiceDate
        {
            get => _invoiceDate;
            set
            {
                _invoiceDate = value;
                onPropertyChanged(nameof(InvoiceDate));
                validateProperty(nameof(InvoiceDate));
            }
        }

        private string _installationDate;
        public string InstallationDate
        {
            get => _installationDate;
            set
            {
                _installationDate = value;
                onPropertyChanged(nameof(InstallationDate));
                validateProperty(nameof(InstallationDate));
            }
        }

        /// <summary>
        /// Kept as text so the input box can hold anything. The indexer requires a non-blank value
        /// to parse as an int.
        /// </summary>
        private string _installationWarMonths;
        public string InstallationWarMonths
        {
            get => _installationWarMonths;
            set
            {
                _installationWarMonths = value;
                onPropertyChanged(nameof(InstallationWarMonths));
                validateProperty(nameof(InstallationWarMonths));
            }
        }

        private bool _installationThroughDealer;
        public bool InstallationThroughDealer
        {
            get => _installationThroughDealer;
            set
            {
                // This setter only notifies and doesn't re-run the DealerName rule. The dealer
                // error therefore updates when DealerName is next set, or when validateAll runs on
                // save.
                _installationThroughDealer = value;
                onPropertyChanged(nameof(InstallationThroughDealer));
            }
        }

        private string _dealerName;
        public string DealerName
        {
            get => _dealerName;
            set
            {
                _dealerName = value;
                onPropertyChanged(nameof(DealerName));
                validateProperty(nameof(DealerName));
            }
        }

        private string _organization;
        public string Organization
        {
            get => _organization;
            set
            {
                // Organization, ContactPerson, Address, Country, State and City have no case in
                // the indexer, so their setters always leave _error null.
                _organization = value;
                onPropertyChanged(nameof(Organization));
                validateProperty(nameof(Organization));
            }
        }

        private string _contactPerson;
        public string ContactPerson
        {
            get => _contactPerson;
            set
            {
                _contactPerson = value;
                onPropertyChanged(nameof(ContactPerson));
                validateProperty(nameof(ContactPerson));
            }
        }

        private string _mobileNo;
        public string MobileNo
        {
            get => _mobileNo;
            set
            {
                _mobileNo = value;
                onPropertyChanged(nameof(MobileNo));
                validateProperty(nameof(MobileNo));
            }
        }

        private string _emailId;
        public string EmailId
        {
            get => _emailId;
            set
            {
                _emailId = value;
                onPropertyChanged(nameof(EmailId));
                validateProperty(nameof(EmailId));
            }
        }

        private string _address;
        public string Address
        {
            get => _address;
            set
            {
                _address = value;
                onPropertyChanged(nameof(Address));
                validateProperty(nameof(Address));
            }
        }

        private string _country;
        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                onPropertyChanged(nameof(Country));
                validateProperty(nameof(Country));
            }
        }

        private string _state;
        public string State
        {
            get => _state;
            set
            {
                _state = value;
                onPropertyChanged(nameof(State));
                validateProperty(nameof(State));
            }
        }

        private string _city;
        public string City
        {
            get => _city;
            set
            {
                _city = value;
                onPropertyChanged(nameof(City));
                validateProperty(nameof(City));
            }
        }

        private string _pincode;
        public string Pincode
        {
            get => _pincode;
            set
            {
                _pincode = value;
                onPropertyChanged(nameof(Pincode));
                validateProperty(nameof(Pincode));
            }
        }

        private string _narration;
        public string Narration
        {
            get => _narration;
            set
            {
                _narration = value;
                onPropertyChanged(nameof(Narration));
                validateProperty(nameof(Narration));
            }
        }

        #endregion

        #region Commands

        public ICommand SaveCommand { get; }

        /// <summary>
        /// Validation is the only gate before saving. A single failing rule shows one generic
        /// warning, and the field messages come from the bound indexer.
        /// </summary>
        private void executeSaveCommand(object obj)
        {
            if (!validateAll())
            {
                MessageBox.Show("Please correct the validation errors.", "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            saveInstallationDetails();
        }

        private void executeBackCommand(object obj)
        {
        }

        private void saveInstallationDetails()
        {
            MessageBox.Show("Installation details saved successfully!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Holds the message from the last setter's rule, or null if that rule passed. It is not a
        /// combined summary of all fields.
        /// </summary>
        public string Error => _error;

        /// <summary>
        /// Returns the error text for a property name, or null when the field is valid or the name
        /// has no rule. The result is computed from current values on every call and never cached.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(ItemName):
                        if (string.IsNullOrWhiteSpace(ItemName))
                            result = "Item Name is required.";
                        break;

                    case nameof(SerialNo):
                        if (string.IsNullOrWhiteSpace(SerialNo))
                            result = "Serial No. is required.";
                        break;

                    case nameof(InvoiceNo):
                        if (string.IsNullOrWhiteSpace(InvoiceNo))
                            result = "Invoice No. is required.";
                        break;

                    case nameof(InvoiceDate):
                        if (string.IsNullOrWhiteSpace(InvoiceDate))
                            result = "Invoice Date is required.";
                        break;

                    case nameof(InstallationDate):
                        if (string.IsNullOrWhiteSpace(InstallationDate))
                            result = "Installation Date is required.";
                        break;

                    case nameof(InstallationWarMonths):
                        // Blank passes. Otherwise int.TryParse decides: "12" passes, while "12.5"
                        // or "twelve" fail. A negative number such as "-3" also parses and passes.
                        if (!string.IsNullOrWhiteSpace(InstallationWarMonths) &&
                            !int.TryParse(InstallationWarMonths, out _))
                            result = "Installation War. Months must be a number.";
                        break;

                    case nameof(DealerName):
                        // Required only while InstallationThroughDealer is true. With the flag
                        // off, an empty dealer name is accepted.
                        if (InstallationThroughDealer && string.IsNullOrWhiteSpace(DealerName))
                            result = "Dealer's Name is required when Installation through Dealer is enabled.";
                        break;

                    case nameof(MobileNo):
                        // Checks length only, not content. "98765" fails, and any 10 or more
                        // characters pass.
                        if (!string.IsNullOrWhiteSpace(MobileNo) && MobileNo.Length < 10)
                            result = "Mobile No. must be at least 10 digits.";
                        break;

                    case nameof(EmailId):
                        // A loose shape check: the value needs an "@" and a "." anywhere. "a@b"
                        // fails for lacking a dot, while "a.b@c" passes because order isn't
                        // checked.
                        if (!string.IsNullOrWhiteSpace(EmailId) && (!EmailId.Contains("@") || !EmailId.Contains(".")))
                            result = "Email ID must be a valid email address.";
                        break;

                    case nameof(Pincode):
                        // Length check only. "1234" fails and "12345" passes.
                        if (!string.IsNullOrWhiteSpace(Pincode) && Pincode.Length < 5)
                            result = "Pincode must be at least 5 characters.";
                        break;

                    // Naming it here keeps the case explicit. It yields null just like an unlisted
                    // name, and validateAll doesn't query it.
                    case nameof(Narration):
                        // Narration is optional
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Overwrites _error on every call, including with null, so setting a valid field clears an
        /// error left by another field.
        /// </summary>
        private void validateProperty(string propertyName)
        {
            string error = this[propertyName];
            _error = error;
        }

        /// <summary>
        /// Queries the ten ruled fields without short-circuiting and returns true only if every
        /// result is null or empty. It recomputes from the current values rather than trusting
        /// _error.
        /// </summary>
        private bool validateAll()
        {
            bool isValid = true;

            if (!string.IsNullOrEmpty(this[nameof(ItemName)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(SerialNo)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(InvoiceNo)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(InvoiceDate)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(InstallationDate)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(InstallationWarMonths)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(DealerName)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(MobileNo)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(EmailId)])) isValid = false;
            if (!string.IsNullOrEmpty(this[nameof(Pincode)])) isValid = false;

            return isValid;
        }

        /// <summary>
        /// Backing store for Error, written only by validateProperty.
        /// </summary>
        private string _error;

        #endregion
    }
}
