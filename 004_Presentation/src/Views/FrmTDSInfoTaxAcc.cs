/*
 * Shows a TDS category picker, either as a popup or as a navigated page, bound to
 * FrmTDSInfoTaxAccViewModel, which can be pre-filled with an account name and a category. Esc asks
 * the view model to close and F2 runs its OK command. In page mode, a close request navigates
 * back.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels;
using Presentation.Controls;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class FrmTDSInfoTaxAcc : Page
    {
        private FrmTDSInfoTaxAccViewModel vm;
        public FrmTDSInfoTaxAccViewModel ViewModel => vm;

        /// <summary>
        /// A parameterless construction gets popup mode with no account name or category
        /// pre-filled.
        /// </summary>
        public FrmTDSInfoTaxAcc() : this(true) { }

        public FrmTDSInfoTaxAcc(bool isPopupMode, string accountName = "", string tdsCategory = "")
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);
            Presentation.Services.ThemeManager.Attach(PopupTDSCategoryCard);
            Presentation.Services.ThemeManager.Attach(LstTDSCategory);
            vm = new FrmTDSInfoTaxAccViewModel(isPopupMode);
            // Null or empty arguments leave the view model's own defaults in place.
            if (!string.IsNullOrEmpty(accountName))
                vm.SetAccountName(accountName);
            if (!string.IsNullOrEmpty(tdsCategory))
                vm.TDSCategory = tdsCategory;
            this.DataContext = vm;
            // Only page mode subscribes, so in popup mode a close request does not navigate this
            // page back.
            if (!isPopupMode)
                vm.RequestClose += new EventHandler(viewModel_RequestClose);
            initializeControls();
            this.Loaded += new System.Windows.RoutedEventHandler(page_Loaded);
            // Preview (tunnelling) handling lets Esc and F2 act at page level before the focused
            // QuaraNex gets them.
            this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(page_PreviewKeyDown);
        }

        /// <summary>
        /// Focus is set on Loaded because a control cannot take keyboard focus before it is in the
        /// visual tree.
        /// </summary>
        private void page_Loaded(object sender, System.Windows.RoutedEventArgs e) { TxtTDSCategory.Focus(); }

        private void initializeControls()
        {
            LstTDSCategory.Visibility = System.Windows.Visibility.Visible;
            TxtTDSCategory.BoxType = 5;
            TxtTDSCategory.MasterType = MasterConstants.TDS_MAST;
            TxtTDSCategory.MaxChar = 40;
            TxtTDSCategory.MaxElmt = 5;
            TxtTDSCategory.ShowListAtStartup = true;
            var help = new CBrHelp1();
            help.RecType = 19;
            help.MaxElmt = 5;
            TxtTDSCategory.UpdateBrowse(help, false);
            TxtTDSCategory.UpdateListBox(LstTDSCategory);
            string tdsCaption = Controller.Constants.CompSettings.TDSCaption;
            // The caption comes from company settings, so a TDSCaption of "TDS" gives the label
            // "TDS Category".
            LblTDSCategory.Text = tdsCaption + " Category";
        }

        private void TxtTDSCategory_GotFocus(object sender, System.Windows.RoutedEventArgs e) { }
        private void TxtTDSCategory_LostFocus(object sender, System.Windows.RoutedEventArgs e) { }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                vm?.RaiseCloseRequested();
                e.Handled = true;
            }
            else if (e.Key == Key.F2)
            {
                // The key is marked handled even when the command cannot run, so F2 is not passed
                // on to the focused control.
                if (vm?.OkCommand != null && vm.OkCommand.CanExecute(null))
                    vm.OkCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void viewModel_RequestClose(object sender, EventArgs e)
        {
            // NavigationService is null when the page is not hosted for navigation, and CanGoBack
            // is false when there is no history. In either case the close request does nothing.
            if (this.NavigationService != null && this.NavigationService.CanGoBack)
                this.NavigationService.GoBack();
        }
    }
}
