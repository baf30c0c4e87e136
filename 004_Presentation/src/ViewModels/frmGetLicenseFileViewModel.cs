using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for requesting a license file with serial number, email and OTP; validation goes
    /// through IDataErrorInfo.
    /// </summary>
    public class frmGetLicenseFileViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _serialNo;
        public string SerialNo
        {
            get { return _serialNo; }
            set
            {
                if (_serialNo != value)
                {
                    _serialNo = value;
                    onPropertyChanged(nameof(SerialNo));
                }
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email != value)
                {
                    _email = value;
                    onPropertyChanged(nameof(Email));
                }
            }
        }

        private string _otp;
        public string OTP
        {
            get { return _otp; }
            set
            {
                if (_otp != value)
                {
                    _otp = value;
                    onPropertyChanged(nameof(OTP));
                }
            }
        }

        public ICommand ResendOTPCommand { get; set; }
        public ICommand GetLicenseFileCommand { get; set; }

        public frmGetLicenseFileViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText           = "Get License File",
                    UsedForListing      = false,
                    StarSource          = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource   = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand         = new RelayCommand(backCmdExecute)
                }
            };

            ResendOTPCommand = new RelayCommand(resendOTPExecute);
            GetLicenseFileCommand = new RelayCommand(getLicenseFileExecute, canGetLicenseFile);
        }

        /// <summary>
        /// Goes back within a navigation host if possible, otherwise closes the owning window.
        /// </summary>
        private void backCmdExecute(object obj)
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
        /// Only shows a confirmation message; no OTP request is made here.
        /// </summary>
        private void resendOTPExecute(object obj)
        {
            MessageBox.Show("OTP has been resent.", "Resend OTP", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Enables the command only when all three fields are non-blank; the email format is
        /// checked only in validateAll.
        /// </summary>
        private bool canGetLicenseFile(object obj)
        {
            return !string.IsNullOrWhiteSpace(SerialNo)
                && !string.IsNullOrWhiteSpace(Email)
                && !string.IsNullOrWhiteSpace(OTP);
        }

        private void getLicenseFileExecute(object obj)
        {
            if (!validateAll())
            {
                MessageBox.Show("Please fill all required fields.", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Shows success without retrieving anything once validation passes.
            MessageBox.Show("License file retrieved successfully.", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// True only when the indexer reports no error for any of the three fields, which includes
        /// the email format check.
        /// </summary>
        private bool validateAll()
        {
            return string.IsNullOrEmpty(this["SerialNo"])
                && string.IsNullOrEmpty(this["Email"])
                && string.IsNullOrEmpty(this["OTP"]);
        }

        #region IDataErrorInfo

        public string Error => null;

        /// <summary>
        /// Returns null for a valid field or an unknown column name, so WPF binding shows no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case "SerialNo":
                        if (string.IsNullOrWhiteSpace(SerialNo)) error = "Serial No. is required";
                        break;
                    case "Email":
                        if (string.IsNullOrWhiteSpace(Email)) error = "Email is required";
                        else if (!isValidEmail(Email)) error = "Invalid email format";
                        break;
                    case "OTP":
                        if (string.IsNullOrWhiteSpace(OTP)) error = "OTP is required";
                        break;
                }
                return error;
            }
        }

        /// <summary>
        /// Only checks that both '@' and '.' appear somewhere, so "a.b@c" passes.
        /// </summary>
        private bool isValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            return email.Contains("@") && email.Contains(".");
        }
        #endregion
    }
}
