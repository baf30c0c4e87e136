/*
 * Shows and saves the mobile number of the event notification configuration. The constructor reads
 * the stored configuration through MasterService to fill MobileNumber and builds a single top bar
 * entry. In popup mode it changes that entry so its settings slot shows a close icon that raises
 * RequestClose. SaveCommand reloads the configuration, replaces only its mobile number and writes
 * it back.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class Config_EventNotiViewModel : ViewModelBase
    {
        private bool _isPopupMode;
        private string _titleText;
        private string _mobileNumber;

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }
        
        // Request popup close event when back button is clicked in popup mode
        public event EventHandler? RequestClose;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value);
        }

        public ICommand SaveCommand { get; }

        public Config_EventNotiViewModel(bool isPopupMode = false)
        {
            // Assigns the backing field directly rather than going through SetProperty, since
            // nothing is bound yet during construction.
            _isPopupMode = isPopupMode;
            TitleText = "Event Notification Configuration";
            // The mobile number of the saved event notification configuration (MasterService.loadEventNotiConfig).
            MobileNumber = new MasterService().loadEventNotiConfig().MobileNo ?? "";

            SaveCommand = new RelayCommand(parameter => save());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Event Notification Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };

            // configureForPopupMode indexes TopMenu[0], so it has to run after TopMenu is built
            // above.
            if (isPopupMode)
            {
                configureForPopupMode();
            }
        }

        private void configureForPopupMode()
        {
            // In popup mode the back and star icons are removed and the settings slot becomes a
            // close button wired to onBackClicked.
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => onBackClicked());
        }

        private void onBackClicked()
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the mobile number in the saved event notification configuration, its events as they are.
        /// </summary>
        private void save()
        {
            var service = new MasterService();
            // Loads the stored configuration again at save time, so every field other than
            // MobileNo is written back as it is stored now.
            var config = service.loadEventNotiConfig();
            // The bound text is copied as entered.
            config.MobileNo = MobileNumber;
            service.saveEventNotiConfig(config);
        }
    }
}
