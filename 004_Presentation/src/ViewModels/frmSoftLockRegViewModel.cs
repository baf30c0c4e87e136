/*
 * Collects company details for licence registration, checks them through IDataErrorInfo, and on
 * Register activates the key with the licence server. Registration fetches the server's date
 * first, resolves the company-info connection, and runs LicenseValidationService with a licence
 * context shared through MainWindow. Only when activation succeeds and is not barred by the Remote
 * Desktop rule does it hand that context to MainWindow for the heartbeat. ActivationKey, Mobile
 * and Email must be set by the screen that opens this form.
 */
using Heimdall.Licensing;
using Presentation.Commands;
using Presentation.Helpers;
using CompInfoConnectionResolver = Presentation.Services.CompInfoConnectionResolver;
using System;
using System.Globalization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Licence-registration form: checks that the company details are filled and validates GSTIN
    /// length through IDataErrorInfo. Register activates the key with these details through the
    /// licence server; only its confirmation puts the licence in force.
    /// </summary>
    public class frmSoftLockRegViewModel : ViewModelBase, IDataErrorInfo
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> CountryList { get; set; }
        public ObservableCollection<string> StateList { get; set; }

        // Constructor
        public frmSoftLockRegViewModel()
        {
            // TopMenu, the commands and the option lists are all set in the constructor, so they
            // exist before any binding reads them.
            initializeTopMenu();
            initializeCommands();
            initializeLists();
        }
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "License Activation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }
        private void initializeCommands()
        {
            RegisterCommand = new RelayCommand(executeRegister);
        }
        private void initializeLists()
        {
            // Both lists are fixed, and StateList does not change with the selected Country.
            CountryList = new ObservableCollection<string>
            {
                "India",
                "United States",
                "United Kingdom",
                "Canada",
                "Australia"
            };

            StateList = new ObservableCollection<string>
            {
                "Andhra Pradesh",
                "Bihar",
                "Delhi",
                "Gujarat",
                "Karnataka",
                "Kerala",
                "Madhya Pradesh",
                "Maharashtra",
                "Punjab",
                "Rajasthan",
                "Tamil Nadu",
                "Telangana",
                "Uttar Pradesh",
                "West Bengal"
            };
        }
        private string _gstin;
        public string Gstin
        {
            get => _gstin;
            // Each setter raises a change notification, which makes bindings query the
            // IDataErrorInfo indexer again for that property.
            set { _gstin = value; OnPropertyChanged(nameof(Gstin)); }
        }

        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set { _companyName = value; OnPropertyChanged(nameof(CompanyName)); }
        }

        private string _address;
        public string Address
        {
            get => _address;
            set { _address = value; OnPropertyChanged(nameof(Address)); }
        }

        private string _pincode;
        public string Pincode
        {
            get => _pincode;
            set { _pincode = value; OnPropertyChanged(nameof(Pincode)); }
        }

        private string _country;
        public string Country
        {
            get => _country;
            set { _country = value; OnPropertyChanged(nameof(Country)); }
        }

        private string _state;
        public string State
        {
            get => _state;
            set { _state = value; OnPropertyChanged(nameof(State)); }
        }

        private string _city;
        public string City
        {
            get => _city;
            set { _city = value; OnPropertyChanged(nameof(City)); }
        }

        /// <summary>Handed on by the activation chain: the key of the demo activation form, the verified mobile and e-mail of the OTP step.</summary>
        public string ActivationKey { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// One client serves both the server-date request and the activation.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();

        public System.Windows.Input.ICommand RegisterCommand { get; private set; }

        private async void executeRegister(object obj)
        {
            // The same seven-field check as canExecuteRegister; it runs here because
            // RegisterCommand has no can-execute function.
            if (!canExecuteRegister())
            {
                MessageBox.Show("Please fill all required fields!", "Validation",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            ApiResponse date = await _api.GetServerDateAsync();
            if (!date.Success)
            {
                // A network failure gets a fixed connection message; any other failure shows the
                // server's error text, or a fallback text when there is none.
                MessageBox.Show(date.IsNetworkError ? "Could not reach the licence server. Please check your internet connection." : date.ErrorMessage ?? "The licence server did not give its date.",
                    "Registration Failed", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The server's date is expected in day-month-year form with an abbreviated English
            // month name; if it is missing or in another form, the local date is used instead.
            if (!DateTime.TryParseExact(date.GetString("date"), "dd-MMM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime serverDate))
                serverDate = DateTime.Today;
            string appPath = AppDomain.CurrentDomain.BaseDirectory;
            // The backend and source are used both for the licence store and for the heartbeat
            // handover, so the activation and the heartbeat use the same connection.
            var (backend, source) = CompInfoConnectionResolver.Resolve();
            var ctx = MainWindow.GetOrCreateLicenseContext();
            // Gstin.Trim() cannot meet null here, because the field check above has already
            // required a non-blank GSTIN; the company fields are passed without trimming.
            ActivationResult result = await new LicenseValidationService(ctx, _api, appPath, new CompInfoLicenseStore(backend, source))
                .ActivateAsync(ActivationKey?.Trim(), Email?.Trim(), Mobile?.Trim(), Gstin.Trim(), CompanyName, Address, Pincode, State, City, Country, "", serverDate);
            // A licence barred over Remote Desktop is not activated (no licence file or cache is written).
            if (!result.Success || result.BlockedByRdpPolicy)
            {
                MessageBox.Show(result.ErrorMessage ?? "The licence server refused the registration.", "Registration Failed",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Hands the activated context to MainWindow's heartbeat only on this success path,
            // after the checks above.
            MainWindow.AdoptLicenseStateForHeartbeat(ctx, appPath, backend, source);
            MessageBox.Show("Registration successful!", "Success",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Returns true only when all seven company fields hold non-blank text; GSTIN length is
        /// checked only by the indexer and does not block Register.
        /// </summary>
        private bool canExecuteRegister()
        {
            return !string.IsNullOrWhiteSpace(Gstin) &&
                   !string.IsNullOrWhiteSpace(CompanyName) &&
                   !string.IsNullOrWhiteSpace(Address) &&
                   !string.IsNullOrWhiteSpace(Pincode) &&
                   !string.IsNullOrWhiteSpace(Country) &&
                   !string.IsNullOrWhiteSpace(State) &&
                   !string.IsNullOrWhiteSpace(City);
        }

        private void executeBackCommand(object obj)
        {
            if (obj is DependencyObject dep)
            {
                // Navigation host first: going back in the frame history takes priority over
                // closing the window.
                var navigationService = NavigationService.GetNavigationService(dep);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                // Without back history, the window hosting the control is closed; if no window is
                // found, nothing happens.
                var window = Window.GetWindow(dep);
                window?.Close();
            }
        }

        /// <summary>
        /// No object-level error is reported; validation happens only per property through the
        /// indexer.
        /// </summary>
        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string result = null;

                // A null result means the property is valid, and any property not listed here is
                // always valid.
                switch (columnName)
                {
                    case nameof(Gstin):
                        // Example: "ABC" is not blank but has length 3, so it gets the
                        // 15-character message.
                        if (string.IsNullOrWhiteSpace(Gstin))
                            result = "GSTIN is required";
                        else if (Gstin.Length != 15)
                            result = "GSTIN must be 15 characters";
                        break;

                    case nameof(CompanyName):
                        if (string.IsNullOrWhiteSpace(CompanyName))
                            result = "Company Name is required";
                        break;

                    case nameof(Address):
                        if (string.IsNullOrWhiteSpace(Address))
                            result = "Address is required";
                        break;

                    case nameof(Pincode):
                        if (string.IsNullOrWhiteSpace(Pincode))
                            result = "Pincode is required";
                        break;

                    case nameof(Country):
                        if (string.IsNullOrWhiteSpace(Country))
                            result = "Country is required";
                        break;

                    case nameof(State):
                        if (string.IsNullOrWhiteSpace(State))
                            result = "State is required";
                        break;

                    case nameof(City):
                        if (string.IsNullOrWhiteSpace(City))
                            result = "City is required";
                        break;
                }

                return result;
            }
        }
    }
}
