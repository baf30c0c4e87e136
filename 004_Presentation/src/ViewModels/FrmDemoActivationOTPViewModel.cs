/*
 * Drives the OTP step of demo activation. The resend command checks Mobile and PinCode, asks the
 * licence server for an OTP and keeps the returned token id. The validate command sends that token
 * with the typed OTP for checking. Only after the server confirms does it write the demo registry
 * marker and set the global demo flag. Field checks come from the IDataErrorInfo indexer, server
 * failures go through one shared helper, and _tokenId is set only by a successful resend.
 */
using Heimdall.Licensing;
using Presentation.Commands;
using Presentation.Helpers;
using PopupService = Presentation.Services.PopupService;
using DemoRegistryMarker = Presentation.Services.DemoRegistryMarker;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    /// <summary>
    /// OTP step of trial activation. Mobile and PinCode repeat the activation form's fields but are
    /// separate copies (the demo activation form fills them in when it opens this step). The OTP is
    /// sent and checked by the licence server; only a confirmed OTP registers the demo.
    /// </summary>
    public class FrmDemoActivationOTPViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public FrmDemoActivationOTPViewModel()
        {
            // Both commands run async void methods, so the command can return before the server
            // answers; results show up later through popups and ResendTimerText.
            ResendOTPCommand = new RelayCommand(_ => executeResendOTP());
            ValidateOTPCommand = new RelayCommand(_ => executeValidateOTP());
            // Initial text only; executeResendOTP replaces it with a confirmation once a send
            // succeeds.
            ResendTimerText = "Resend OTP in 60 seconds";
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Demo Activation OTP",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand),
                }
            };
        }

        /// <summary>
        /// One client instance serves both the send and the verify calls.
        /// </summary>
        private readonly LicenseApiClient _api = new LicenseApiClient();
        /// <summary>
        /// Token id from the latest successful send. It stays null until then and is what
        /// executeValidateOTP passes to the verify call.
        /// </summary>
        private string _tokenId;

        /// <summary>
        /// Shows why the licence server's answer is no success: it could not be reached, or it refused
        /// (its message, else fallback, under title). True when it is no success.
        /// </summary>
        private static bool refused(ApiResponse response, string title, string fallback)
        {
            // A network error is checked first, so it gets the connection popup even when Success
            // is also false. Otherwise a refusal shows the server's message, or fallback when that
            // message is null.
            if (response.IsNetworkError)
                PopupService.Instance.ShowError("Connection Error", "Could not reach the server. Please check your internet connection.");
            else if (!response.Success)
                PopupService.Instance.ShowError(title, response.ErrorMessage ?? fallback);
            return response.IsNetworkError || !response.Success;
        }

        /// <summary>Asks the licence server to send the demo OTP to Mobile; its refusal is shown.</summary>
        private async void executeResendOTP()
        {
            // ?? keeps the first failing check in order, so with both fields blank the popup says
            // Mobile is required. Passing this check also means Mobile is non-null before Trim
            // below.
            string error = this[nameof(Mobile)] ?? this[nameof(PinCode)];
            if (error != null)
            {
                PopupService.Instance.ShowError("Invalid Data", error);
                return;
            }
            ApiResponse response = await _api.SendOtpAsync(Mobile.Trim(), "", false);
            if (refused(response, "Could not send OTP", "Please try again in a moment.")) return;
            // Overwrites any earlier token, so only the token of the latest sent OTP is kept for
            // verification.
            _tokenId = response.GetString("tokenId");
            ResendTimerText = "OTP sent to " + Mobile.Trim() + ".";
        }

        /// <summary>
        /// Has the licence server check the OTP; once it confirms, the demo is registered on this
        /// machine, as the start-up activation's demo is.
        /// </summary>
        private async void executeValidateOTP()
        {
            // Same first-failure order as resend, with the OTP field added; a blank OTP never
            // reaches the server.
            string error = this[nameof(Mobile)] ?? this[nameof(PinCode)] ?? this[nameof(MobileOTP)];
            if (error != null)
            {
                PopupService.Instance.ShowError("Invalid Data", error);
                return;
            }
            // _tokenId is still null here if no send has succeeded on this view model.
            ApiResponse response = await _api.VerifyOtpAsync(_tokenId, MobileOTP.Trim(), "");
            if (refused(response, "Invalid OTP", "OTP is incorrect or has expired.")) return;
            // The marker is written only after the server confirmed the OTP. If writing throws,
            // the error is shown and DEMO_COPY is left as it was.
            try
            {
                DemoRegistryMarker.Write(Mobile.Trim(), PinCode.Trim());
            }
            catch (System.Exception ex)
            {
                PopupService.Instance.ShowError("Demo Activation Failed", "Could not save demo registration: " + ex.Message);
                return;
            }
            // Reached only after the marker write succeeded.
            Controller.Constants.GlobalVars.DEMO_COPY = true;
            PopupService.Instance.ShowSuccess("Demo Activated", "The demo runs on this machine for one day.");
        }

        /// <summary>
        /// obj is the command parameter, and anything other than a DependencyObject is ignored.
        /// Inside a navigation host with back history it goes back; otherwise it closes the window
        /// holding the element, if one is found.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (obj is DependencyObject dep)
            {
                NavigationService nav = NavigationService.GetNavigationService(dep);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                }
                else
                {
                    Window window = Window.GetWindow(dep);
                    window?.Close();
                }
            }
        }

        private string _mobile;
        public string Mobile
        {
            get => _mobile;
            set
            {
                // Raises PropertyChanged only on a real change; the properties below follow the
                // same pattern.
                if (_mobile != value)
                {
                    _mobile = value;
                    OnPropertyChanged(nameof(Mobile));
                }
            }
        }

        private string _pinCode;
        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (_pinCode != value)
                {
                    _pinCode = value;
                    OnPropertyChanged(nameof(PinCode));
                }
            }
        }

        private string _mobileOTP;
        public string MobileOTP
        {
            get => _mobileOTP;
            set
            {
                if (_mobileOTP != value)
                {
                    _mobileOTP = value;
                    OnPropertyChanged(nameof(MobileOTP));
                }
            }
        }

        private string _resendTimerText;
        public string ResendTimerText
        {
            get => _resendTimerText;
            set
            {
                if (_resendTimerText != value)
                {
                    _resendTimerText = value;
                    OnPropertyChanged(nameof(ResendTimerText));
                }
            }
        }

        public ICommand ResendOTPCommand { get; }
        public ICommand ValidateOTPCommand { get; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// No object-level error; every check is per property, through the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Used both by bindings and directly by the commands. It returns null for valid values and
        /// for any column name not listed.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                switch (columnName)
                {
                    case nameof(Mobile):
                        if (string.IsNullOrWhiteSpace(Mobile)) error = "Mobile is required.";
                        break;
                    case nameof(PinCode):
                        if (string.IsNullOrWhiteSpace(PinCode)) error = "Pin Code is required.";
                        break;
                    case nameof(MobileOTP):
                        if (string.IsNullOrWhiteSpace(MobileOTP)) error = "Mobile OTP is required.";
                        break;
                }
                return error;
            }
        }
    }
}
