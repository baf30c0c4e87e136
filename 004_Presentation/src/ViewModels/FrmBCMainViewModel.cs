/*
 * Builds the view model for the label-printing menu. It creates one top-bar entry whose back
 * button steps back through NavigationService, and five commands that all use a canExecute
 * returning true. Both configure commands open FrmZALSAZOFormat. Item printing first asks
 * BarCodeService whether any item exists and opens FrmRepoption with an empty request. Account
 * printing turns every account into a BCDataDTO row and passes that list to FrmRepoption.
 * Voucher-based printing opens frmBCPrintfromVch.
 */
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
        /// <summary>
        /// CallerMemberName fills name with the calling member's name, so a property setter could
        /// call this with no argument.
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Filled once by initializeTopMenu; the setter raises no change notification, so the view
        /// only sees a collection assigned before binding.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand ConfigureItemLabelsCommand { get; set; }
        public ICommand ConfigureAccountLabelsCommand { get; set; }
        public ICommand PrintItemLabelsCommand { get; set; }
        public ICommand PrintAccountLabelsCommand { get; set; }
        public ICommand PrintAccountLabelsFromVoucherCommand { get; set; }

        public FrmBCMainViewModel()
        {
            // The top menu is built before the commands are assigned; its back command does not
            // depend on them.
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
            // With no navigation history (CanGoBack false) the back button simply does nothing.
            if (Services.NavigationService.Instance.CanGoBack) Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Returns true unconditionally, so all five label commands can always run.
        /// </summary>
        private bool canExecute(object obj)
        {
            // All commands are enabled by default
            return true;
        }

        // The label formats (item and account labels alike) are designed on the barcode format screen.
        private void configureItemLabels(object obj)
        {
            // A new form instance is created on every call.
            Services.NavigationService.Instance.NavigateTo(new Views.FrmZALSAZOFormat());
        }

        private void configureAccountLabels(object obj)
        {
            Services.NavigationService.Instance.NavigateTo(new Views.FrmZALSAZOFormat());
        }

        // Item labels print from the item masters, as the barcode menu prints them.
        private void printItemLabels(object obj)
        {
            // A fresh BarCodeService is created per call. The check runs before navigating, so a
            // company with no items gets an error popup instead of the option screen.
            if (!new Controller.Printing.Barcode_Printing.Services.BarCodeService().isAnyItemExists())
            {
                Services.PopupService.Instance.ShowError("No Items", "You do not have any item created in your company.");
                return;
            }
            // No label rows are built here; the request starts empty and the extra true argument
            // is passed, unlike the account path.
            Services.NavigationService.Instance.NavigateTo(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO(), true));
        }

        // Account labels: one label row per account (its name and alias), printed on the chosen format.
        private void printAccountLabels(object obj)
        {
            var rows = new System.Collections.Generic.List<Controller.Printing.DTOs.BCDataDTO>();
            // A null account list is replaced by an empty one, so the loop runs zero times and the
            // Count check below shows the popup.
            foreach (var acc in new Controller.Services.AccountService().getAccountList() ?? new System.Collections.Generic.List<Controller.DTOs.AccountDTO>())
                rows.Add(new Controller.Printing.DTOs.BCDataDTO { PartyName = acc.Name, ItemName = acc.PrintName ?? acc.Name, BarCode = acc.Alias, barcodeQty = 1 });
            if (rows.Count == 0)
            {
                Services.PopupService.Instance.ShowError("No Accounts", "You do not have any account created in your company.");
                return;
            }
            Services.NavigationService.Instance.NavigateTo(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO { BCDataDtoList = rows }));
        }

        private void printAccountLabelsFromVoucher(object obj)
        {
            Services.NavigationService.Instance.NavigateTo(new Views.frmBCPrintfromVch());
        }
    }
}
