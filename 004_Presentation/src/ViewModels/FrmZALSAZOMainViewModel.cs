/*
 * View model for a barcode-printing menu screen. It offers a top bar whose back button raises
 * CloseRequested, plus seven commands, each of which navigates to one screen. The item and
 * transaction routes first ask BarCodeService whether any item or voucher exists, and offer to
 * create one if none does. Those two routes and the three other print routes then call
 * ensureBarcodeFormatExists, which stops the route when no label format is saved. The configure
 * and auto-generate commands navigate without any checks.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Controller.Printing.Barcode_Printing.Services;
using Domain.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public class FrmZALSAZOMainViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Raised only by the top bar's back command; this view model closes nothing itself and
        /// leaves that to whoever subscribes.
        /// </summary>
        public event EventHandler CloseRequested;

        public ICommand ConfigureBarCodeLabelsCommand { get; set; }
        public ICommand PrintBarCodeFromItemCommand { get; set; }
        public ICommand PrintBarCodeFromTransactionsCommand { get; set; }
        public ICommand PrintBarCodeFromStockStatusCommand { get; set; }
        public ICommand PrintBarCodeFromExcelSheetCommand { get; set; }
        public ICommand PrintBarCodeFromBCNCommand { get; set; }
        public ICommand AutoGenerateItemCodeCommand { get; set; }

        public FrmZALSAZOMainViewModel()
        {
            // Top Controls
            initializeTopMenu();

            // Every command shares canExecute, which always returns true, so the buttons are never
            // disabled. Each prerequisite is instead checked inside the handler when it is
            // clicked.
            ConfigureBarCodeLabelsCommand = new RelayCommand(configureBarCodeLabels, canExecute);
            PrintBarCodeFromItemCommand = new RelayCommand(printBarCodeFromItem, canExecute);
            PrintBarCodeFromTransactionsCommand = new RelayCommand(printBarCodeFromTransactions, canExecute);
            PrintBarCodeFromStockStatusCommand = new RelayCommand(printBarCodeFromStockStatus, canExecute);
            PrintBarCodeFromExcelSheetCommand = new RelayCommand(printBarCodeFromExcelSheet, canExecute);
            PrintBarCodeFromBCNCommand = new RelayCommand(printBarCodeFromBCN, canExecute);
            AutoGenerateItemCodeCommand = new RelayCommand(autoGenerateItemCode, canExecute);
        }

        private void initializeTopMenu()
        {
            // A single top bar entry with the star button hidden; its BackCommand is the only path
            // to CloseRequested.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Print Item Bar-Code",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                },
            };
        }

        private void backCommandExecute(object obj)
        {
            // EventArgs.Empty is passed because listeners need only the signal, not any data.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private bool canExecute(object obj)
        {
            return true;
        }

        private void configureBarCodeLabels(object obj)
        {
            NavigationService.Instance.NavigateTo(new FrmZALSAZOFormat());
        }

        private void printBarCodeFromItem(object obj)
        {
            // The item check runs before the format check. A company with no items is offered item
            // creation and is never asked about label formats in the same click.
            BarCodeService barCodeService = new BarCodeService();

            //check any item exists before print item barcode from item
            if (barCodeService.isAnyItemExists() == false)
            {
                if (PopupService.Instance.AskYesNo("You do not have any item created in your company. Would you like to create one now?", "No Items"))
                {
                    // The method returns whatever the user answers, so the item print screen never
                    // opens straight after item creation is offered.
                    NavigationService.Instance.NavigateTo(new ItemMast(1, ""));
                }

                return;
            }

            if (ensureBarcodeFormatExists() == false)
            {
                return;
            }

            // Reached only when at least one item and at least one saved format exist. The print
            // options screen starts from an empty request.
            NavigationService.Instance.NavigateTo(new FrmRepoption(new BCPrintRequestDTO(), true));
        }

        private void printBarCodeFromTransactions(object obj)
        {
            BarCodeService barCodeService = new BarCodeService();

            // Same order as the item route: existence of a voucher first, then the format check.
            if (barCodeService.isAnyVchExists() == false)
            {
                if (PopupService.Instance.AskYesNo("You do not have any transaction created in your company. Would you like to create one now?", "No Transactions"))
                {
                    NavigationService.Instance.NavigateTo(new CreateInvoice(9, 1, 0, false, false, 0, false, null));
                }

                return;
            }

            if (ensureBarcodeFormatExists() == false)
            {
                return;
            }

            NavigationService.Instance.NavigateTo(new frmBCPrintfromVch());
        }

        /// <summary>
        /// Returns true only when getAllFormatNames yields a non-null, non-empty list. On null or
        /// empty it asks the user, may open the format editor, and returns false either way, so the
        /// caller stops.
        /// </summary>
        private bool ensureBarcodeFormatExists()
        {
            try
            {
                var barCodeService = new BarCodeService();
                var formats = barCodeService.getAllFormatNames();

                if (formats != null && formats.Count > 0)
                {
                    return true;
                }

                if (PopupService.Instance.AskYesNo(
                        "You have not created any format for barcode printing. Would you like to create one now?",
                        "No Barcode Format"))
                {
                    // Unlike configureBarCodeLabels, this opens the format screen with true as its
                    // argument.
                    NavigationService.Instance.NavigateTo(new FrmZALSAZOFormat(true));
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated like "no format", so the chosen route simply
                // does not open.
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmZALSAZOMainViewModel.ensureBarcodeFormatExists",
                    "error : " + ex.Message,
                    ex,
                    "", "", 0);

                return false;
            }
        }

        // The other print routes open their screens, each of which prints on a saved format.
        private void printBarCodeFromStockStatus(object obj)
        {
            // A format check alone guards these routes; no item or voucher existence check is
            // made.
            if (ensureBarcodeFormatExists()) NavigationService.Instance.NavigateTo(new BCPrintFromStockStatus());
        }

        private void printBarCodeFromExcelSheet(object obj)
        {
            if (ensureBarcodeFormatExists()) NavigationService.Instance.NavigateTo(new frmZALSAZOInputPrintOpt());
        }

        private void printBarCodeFromBCN(object obj)
        {
            if (ensureBarcodeFormatExists()) NavigationService.Instance.NavigateTo(new frmBCPrintSingle());
        }

        private void autoGenerateItemCode(object obj)
        {
            // Navigates unconditionally, with no item or format check.
            NavigationService.Instance.NavigateTo(new FrmZALSAZOAutoGenerateAlias());
        }
    }
}
