/*
 * Backs the demo activation form. Its trial and licence commands only forward to callbacks handed
 * to the constructor, so the caller decides what each button does. Mobile, PinCode and
 * ActivationKey are bindable fields with required-value checks through IDataErrorInfo. The top
 * bar's back command navigates back or closes the window.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged for bindings and IDataErrorInfo so bound fields can show
    /// the required-value messages from the indexer.
    /// </summary>
    public class frmDemoActivationViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand ActivateTrialCommand { get; }
        public ICommand ActivateLicenseCommand { get; }

        /// <summary>
        /// Caller-supplied actions; either may be null, and then its command does nothing when run.
        /// </summary>
        private readonly Action _onActivateLicense;
        private readonly Action _onActivateTrial;
        public frmDemoActivationViewModel(Action onActivateLicense = null, Action onActivateTrial = null)
        {
            _onActivateLicense = onActivateLicense;
            _onActivateTrial = onActivateTrial;

            // The lambdas call the readonly fields through ?.Invoke when run, so a null callback
            // does nothing instead of throwing.
            ActivateTrialCommand = new RelayCommand(_ => _onActivateTrial?.Invoke());
            ActivateLicenseCommand = new RelayCommand(_ => _onActivateLicense?.Invoke());

            // A single top-bar entry holds the title, icons loaded from app assets and the back
            // command.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Demo Activation",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand),
                }
            };
        }
        
        private void executeActivateTrial()
        {
            MessageBox.Show("Activate Trial clicked");
        }

        private void executeActivateLicense()
        {
            MessageBox.Show("Activate License clicked");
        }

        /// <summary>
        /// Only a DependencyObject parameter does anything. If its navigation service has back
        /// history, it goes back; otherwise it closes the containing window, if one is found.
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
                // Notifies only when the value changes; PinCode and ActivationKey follow the same
                // pattern.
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

        private string _activationKey;
        public string ActivationKey
        {
            get => _activationKey;
            set
            {
                if (_activationKey != value)
                {
                    _activationKey = value;
                    OnPropertyChanged(nameof(ActivationKey));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Always null: there is no form-wide error, only per-field messages.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Treats null, empty or whitespace-only text as missing for the three fields. Unknown
        /// column names yield null, meaning valid.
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
                    case nameof(ActivationKey):
                        if (string.IsNullOrWhiteSpace(ActivationKey)) error = "Activation Key is required.";
                        break;
                }
                return error;
            }
        }
    }
}
