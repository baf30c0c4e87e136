using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Barcode label menu: seven command entries, each opening the screen that does it.
    /// </summary>
    public class BCFormatViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Event
        /// <summary>
        /// OnPropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// Represents the top menu of the view model.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BCFormatViewModel"/> class.
        /// </summary>
        public BCFormatViewModel()
        {
            // Commands are created in the constructor before any binding can read them; their
            // private setters do not raise PropertyChanged, so assigning them later would not
            // update the view.
            initializeTopMenu();
            initializeCommands();
        }

        /// <summary>
        /// Initializes the top menu of the BCFormatViewModel.
        /// </summary>
        private void initializeTopMenu()
        {
            // ShowStarButton is false, so the star icon is loaded but hidden.
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Item Barcode Label",
                ShowStarButton = false,
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(executeBackCommand)
            };
        }

        /// <summary>
        /// Initializes the commands for the BCFormatViewModel.
        /// </summary>
        private void initializeCommands()
        {
            // None of these commands has a CanExecute, so every menu entry is always enabled.
            DesignBarCodeLabelsCommand = new RelayCommand(executeDesignBarCodeLabels);
            PrintBarCodeFromItemMasterCommand = new RelayCommand(executePrintBarCodeFromItemMaster);
            PrintBarCodeFromVoucherCommand = new RelayCommand(executePrintBarCodeFromVoucher);
            PrintBarCodeFromCurrentStockCommand = new RelayCommand(executePrintBarCodeFromCurrentStock);
            PrintBarCodeFromExcelCommand = new RelayCommand(executePrintBarCodeFromExcel);
            PrintBarCodeFromBCNCommand = new RelayCommand(executePrintBarCodeFromBCN);
            GenerateItemAliasCommand = new RelayCommand(executeGenerateItemAlias);
        }

        #region Commands
        /// <summary>
        /// Command to design barcode labels.
        /// </summary>
        public ICommand DesignBarCodeLabelsCommand { get; private set; }

        /// <summary>
        /// Command to print barcode from item master.
        /// </summary>
        public ICommand PrintBarCodeFromItemMasterCommand { get; private set; }

        /// <summary>
        /// Command to print barcode from voucher.
        /// </summary>
        public ICommand PrintBarCodeFromVoucherCommand { get; private set; }

        /// <summary>
        /// Command to print barcode from current stock.
        /// </summary>
        public ICommand PrintBarCodeFromCurrentStockCommand { get; private set; }

        /// <summary>
        /// Command to print barcode from excel.
        /// </summary>
        public ICommand PrintBarCodeFromExcelCommand { get; private set; }

        /// <summary>
        /// Command to print barcode from BCN/Batch/SrNo.
        /// </summary>
        public ICommand PrintBarCodeFromBCNCommand { get; private set; }

        /// <summary>
        /// Command to generate item alias.
        /// </summary>
        public ICommand GenerateItemAliasCommand { get; private set; }
        #endregion

        #region Command Methods
        // Each entry opens the screen that does it (as the barcode printing menu opens them).
        private static void open(System.Windows.Controls.Page page) => Services.NavigationService.Instance.NavigateTo(page);

        private void executeDesignBarCodeLabels(object obj) => open(new Views.FrmZALSAZOFormat());

        private void executePrintBarCodeFromItemMaster(object obj) => open(new Views.FrmRepoption(new Domain.DTOs.BCPrintRequestDTO(), true));

        private void executePrintBarCodeFromVoucher(object obj) => open(new Views.frmBCPrintfromVch());

        private void executePrintBarCodeFromCurrentStock(object obj) => open(new Views.BCPrintFromStockStatus());

        private void executePrintBarCodeFromExcel(object obj) => open(new Views.frmZALSAZOInputPrintOpt());

        private void executePrintBarCodeFromBCN(object obj) => open(new Views.frmBCPrintSingle());

        private void executeGenerateItemAlias(object obj) => open(new Views.FrmZALSAZOAutoGenerateAlias());

        /// <summary>
        /// Executes the action to navigate back.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            // Navigates back when hosted in a frame, otherwise closes the window; with any other
            // parameter type it does nothing.
            if (obj is DependencyObject element)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(element);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                    return;
                }

                var window = Window.GetWindow(element);
                window?.Close();
            }
        }
        #endregion

        #region IDataErrorInfo Implementation
        /// <summary>
        /// Gets the error message indicating what is wrong with this object.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // No validation; every property always reads as valid.
                return null; // No validation logic
            }
        }
        #endregion
    }
}
