/*
 * A WPF page for editing a user's rights and warning alarm settings, used either on its own (the
 * parameterless constructor loads data through loadOwnUser) or as a modal dialog through the
 * static ShowDialog. ShowDialog fills a view model from the given DTO and builds the page in popup
 * mode. It hosts the page in a window owned by the main window, blocks until that window closes,
 * then returns either the edited data or the original DTO. Both constructors attach the theme and
 * then run InitializeControls. InitializeControls binds five popup lists to the view model's
 * shared WarningOptionsList and turns five QuaraNex boxes into list boxes.
 */
using Controller.DTOs;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    /// <summary>
    /// User Rights and Warning Alarms Configuration
    /// </summary>
    public partial class CSUserRights : Page
    {
        /// <summary>
        /// Assigned in both constructors before InitializeControls, which reads WarningOptionsList
        /// from it, so it must be set before that call.
        /// </summary>
        private CSUserRightsViewModel vm;

        public CSUserRights()
        {
            InitializeComponent();
            // Runs after InitializeComponent, because the named popup cards and lists it attaches
            // are only created by InitializeComponent.
            attachTheme();

            vm = new CSUserRightsViewModel();
            vm.loadOwnUser();
            this.DataContext = vm;

            InitializeControls();
        }

        public CSUserRights(CSUserRightsViewModel viewModel)
        {
            InitializeComponent();
            attachTheme();

            vm = viewModel;
            // Only this constructor registers the keyboard handler, so F2 and Escape work only
            // when the page is shown as a dialog.
            vm.IsPopupMode = true;
            this.DataContext = vm;

            // Wire up keyboard shortcuts
            this.KeyDown += CSUserRights_KeyDown;

            InitializeControls();
        }

        private void attachTheme()
        {
            // Popups are attached one by one as well as the page, since the comment above notes
            // they may sit outside the page's visual tree.
            ThemeManager.Attach(this);
            // Attach overlays that may be outside main visual tree (Popups)
            ThemeManager.Attach(PopupNegativeStockCard);
            ThemeManager.Attach(LstNegativeStock);
            ThemeManager.Attach(PopupMinimumSalesPriceCard);
            ThemeManager.Attach(LstMinimumSalesPrice);
            ThemeManager.Attach(PopupSalesPriceGreaterThanMRPCard);
            ThemeManager.Attach(LstSalesPriceGreaterThanMRP);
            ThemeManager.Attach(PopupCreditLimitCard);
            ThemeManager.Attach(LstCreditLimit);
            ThemeManager.Attach(PopupDueBillsOfPartyCard);
            ThemeManager.Attach(LstDueBillsOfParty);
        }

        private void CSUserRights_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // F2 is marked handled even when saving is not allowed, so the key never reaches
                // other handlers.
                if (vm.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // CloseAction is null until ShowDialog assigns it, so Escape does nothing beyond
                // being handled when no close action is set.
                vm.CloseAction?.Invoke();
                e.Handled = true;
            }
        }

        private void InitializeControls()
        {
            // Set up warning options lists
            LstNegativeStock.ItemsSource = vm.WarningOptionsList;
            // All five lists share the same WarningOptionsList instance.
            LstMinimumSalesPrice.ItemsSource = vm.WarningOptionsList;
            LstSalesPriceGreaterThanMRP.ItemsSource = vm.WarningOptionsList;
            LstCreditLimit.ItemsSource = vm.WarningOptionsList;
            LstDueBillsOfParty.ItemsSource = vm.WarningOptionsList;

            // Set up QuaraNex controls with popup lists
            TxtNegativeStock.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtMinimumSalesPrice.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtSalesPriceGreaterThanMRP.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtCreditLimit.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtDueBillsOfParty.BoxType = Controls.QuaraNex.BoxTypes.LISTBOX;

            // Update list box containers
            TxtNegativeStock.UpdateListBox(LstNegativeStock);
            TxtNegativeStock.ShowListAtStartup = true;
            TxtMinimumSalesPrice.UpdateListBox(LstMinimumSalesPrice);
            TxtMinimumSalesPrice.ShowListAtStartup = true;
            TxtSalesPriceGreaterThanMRP.UpdateListBox(LstSalesPriceGreaterThanMRP);
            TxtSalesPriceGreaterThanMRP.ShowListAtStartup = true;
            TxtCreditLimit.UpdateListBox(LstCreditLimit);
            TxtCreditLimit.ShowListAtStartup = true;
            TxtDueBillsOfParty.UpdateListBox(LstDueBillsOfParty);
            TxtDueBillsOfParty.ShowListAtStartup = true;
        }

        public static CloudSyncUserDTO ShowDialog(CloudSyncUserDTO config)
        {
            var vm = new CSUserRightsViewModel();
            vm.SetData(config);
            var view = new CSUserRights(vm);

            var dialog = new Window
            {
                Content = view,
                Title = "User Rights & Warning Alarms",
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.SingleBorderWindow
            };

            // Assigned after the window exists because the lambda captures dialog.
            vm.CloseAction = () => { dialog.Close(); };

            // Blocks until the window is closed.
            dialog.ShowDialog();

            // When EntryDone is false, the caller gets back the same config object it passed in.
            return vm.EntryDone ? vm.GetData() : config;
        }
    }
}
