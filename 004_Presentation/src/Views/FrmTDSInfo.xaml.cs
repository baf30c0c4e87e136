/*
 * Two TDS settings pages, one with a payee category list and one for an expense account with a TDS
 * category master lookup, each driven by its own view model. In popup mode, the default, neither
 * page subscribes to RequestClose, so the host closes the page using the exposed ViewModel. In
 * page mode, the page navigates back itself. On both pages, Escape calls RaiseCloseRequested, F2
 * runs OkCommand when it can execute, and initializeControls sets up the category input box and
 * builds label text from the configured TDS caption.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller;
using Constants = Controller.Constants;
using Presentation.ViewModels;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmTDSInfo : Page
    {
        private FrmTDSInfoViewModel vm;
        /// <summary>
        /// Exposed so a host showing the page in popup mode can subscribe to the view model and
        /// read its values.
        /// </summary>
        public FrmTDSInfoViewModel ViewModel => vm;

        /// <summary>
        /// The parameterless constructor always chooses popup mode.
        /// </summary>
        public FrmTDSInfo() : this(isPopupMode: true)
        {
        }

        public FrmTDSInfo(bool isPopupMode)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            // Theming is attached to the payee category popup card and list as well as to the
            // page.
            Presentation.Services.ThemeManager.Attach(PopupPayeeCategoryCard);
            Presentation.Services.ThemeManager.Attach(LstPayeeCategory);

            vm = new FrmTDSInfoViewModel(isPopupMode);
            DataContext = vm;

            // Only page mode navigates back on its own.
            if (!isPopupMode)
            {
                vm.RequestClose += viewModel_RequestClose;
            }

            // Runs after the view model exists, because it binds vm.PayeeCategoryList to the list.
            initializeControls();
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TglTDSOnExpenseBooking.Focus();
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm?.RaiseCloseRequested();
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // F2 is marked handled even when OkCommand is missing or cannot execute, so the
                // key never passes on.
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void viewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }

        private void initializeControls()
        {
            LstPayeeCategory.Visibility = Visibility.Visible;

            // A list-box input of at most 80 characters showing up to 4 entries, with the list
            // kept closed until needed.
            TxtPayeeCategory.BoxType = Presentation.Controls.QuaraNex.InputBoxType.ListBox;
            TxtPayeeCategory.MaxChar = 80;
            TxtPayeeCategory.MaxElmt = 4;
            TxtPayeeCategory.ShowListAtStartup = false;
            // ItemsSource is set before the list is handed to the input box through UpdateListBox.
            LstPayeeCategory.ItemsSource = vm.PayeeCategoryList;
            TxtPayeeCategory.UpdateListBox(LstPayeeCategory);

            // Update dynamic labels
            string tdsCaption = Constants.CompSettings.TDSCaption;
            // For a caption of "TDS" this gives "TDS on Expense Booking".
            LblTDSOnExpenseBooking.Text = tdsCaption + " on Expense Booking";
        }

        private void TxtPayeeCategory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPayeeCategory_LostFocus(object sender, RoutedEventArgs e)
        {
        }
    }

    public partial class FrmTDSInfoExpenseAcc : Page
    {
        private FrmTDSInfoExpenseAccViewModel vm;
        public FrmTDSInfoExpenseAccViewModel ViewModel => vm;

        /// <summary>
        /// As with FrmTDSInfo, the parameterless constructor opens in popup mode, here with no
        /// account name.
        /// </summary>
        public FrmTDSInfoExpenseAcc() : this(isPopupMode: true)
        {
        }

        /// <summary>
        /// An empty or null accountName leaves the view model's account name unset.
        /// </summary>
        public FrmTDSInfoExpenseAcc(bool isPopupMode, string accountName = "")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            Presentation.Services.ThemeManager.Attach(PopupTDSCategoryCard);
            Presentation.Services.ThemeManager.Attach(LstTDSCategory);

            vm = new FrmTDSInfoExpenseAccViewModel(isPopupMode);

            // Set account name before DataContext triggers any load logic
            if (!string.IsNullOrEmpty(accountName))
                vm.SetAccountName(accountName);

            DataContext = vm;

            if (!isPopupMode)
            {
                vm.RequestClose += viewModel_RequestClose;
            }

            initializeControls();
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TglTDSOnExpense.Focus();
        }

        private void initializeControls()
        {
            LstTDSCategory.Visibility = Visibility.Visible;

            // A master-lookup input on the TDS master list, at most 40 characters and 5 visible
            // entries, with its list shown at startup.
            TxtTDSCategory.BoxType = Presentation.Controls.QuaraNex.InputBoxType.Masters;
            TxtTDSCategory.MasterType = MasterConstants.TDS_MAST;
            TxtTDSCategory.MaxChar = 40;
            TxtTDSCategory.MaxElmt = 5;
            TxtTDSCategory.ShowListAtStartup = true;
            var hlpTDS = new CBrHelp1();
            hlpTDS.RecType = 19;
            // Kept equal to the input box's MaxElmt of 5.
            hlpTDS.MaxElmt = 5;
            TxtTDSCategory.UpdateBrowse(hlpTDS, false);
            TxtTDSCategory.UpdateListBox(LstTDSCategory);

            string tdsCaption = Constants.CompSettings.TDSCaption;
            LblTDSOnExpense.Text = tdsCaption + " on Expense";
            // For a caption of "TDS", the labels read "TDS on Expense" and "TDS Category".
            LblTDSCategory.Text = tdsCaption + " Category";
        }

        private void TxtTDSCategory_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtTDSCategory_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm?.RaiseCloseRequested();
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // As on the first page, F2 is consumed whether or not OkCommand ran.
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void viewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
                NavigationService.GoBack();
        }
    }
}
