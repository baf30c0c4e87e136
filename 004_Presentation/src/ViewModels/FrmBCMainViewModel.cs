using Presentation.Commands;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows;
using Presentation.Helpers;
using Controller.Services;
using Controller.Registry;

namespace Presentation.ViewModels
{
    public class FrmBCMainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand ConfigureItemLabelsCommand { get; set; }
        public ICommand ConfigureAccountLabelsCommand { get; set; }
        public ICommand PrintItemLabelsCommand { get; set; }
        public ICommand PrintAccountLabelsCommand { get; set; }
        public ICommand PrintAccountLabelsFromVoucherCommand { get; set; }

        public FrmBCMainViewModel()
        {
            initializeTopMenu();

            // Initialize commands  
            ConfigureItemLabelsCommand = new RelayCommand(configureItemLabels, canExecute);
            ConfigureAccountLabelsCommand = new RelayCommand(configureAccountLabels, canExecute);
            PrintItemLabelsCommand = new RelayCommand(printItemLabels, canExecute);
            PrintAccountLabelsCommand = new RelayCommand(printAccountLabels, canExecute);
            PrintAccountLabelsFromVoucherCommand = new RelayCommand(printAccountLabelsFromVoucher, canExecute);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Print Labels",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute, null)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
        }

        /// <summary>
        /// Returns true unconditionally, so all five label commands can always run. They only show
        /// the info boxes below.
        /// </summary>
        private bool canExecute(object obj)
        {
            // All commands are enabled by default
            return true;
        }

        private void configureItemLabels(object obj)
        {
            // Uses System.Windows.MessageBox directly rather than PopupService, so this message is
            // modal and blocks until dismissed.
            System.Windows.MessageBox.Show(
                "Configure Item Labels clicked",
                "Info",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information
            );
        }

        private void configureAccountLabels(object obj)
        {
            System.Windows.MessageBox.Show(
                "Configure Account Labels clicked",
                "Info",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information
            );
        }

        private void printItemLabels(object obj)
        {
            System.Windows.MessageBox.Show(
                "Print Item Labels clicked",
                "Info",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information
            );
        }

        private void printAccountLabels(object obj)
        {
            System.Windows.MessageBox.Show(
                "Print Account Labels clicked",
                "Info",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information
            );
        }

        private void printAccountLabelsFromVoucher(object obj)
        {
            System.Windows.MessageBox.Show(
                "Print Account Labels from Voucher clicked",
                "Info",
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Information
            );
        }
    }
}
