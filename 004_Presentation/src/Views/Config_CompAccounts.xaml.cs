/*
 * Code-behind for a WPF page of company account settings: it themes the page and its two popup
 * pick lists. On Loaded it creates the view model, makes it the DataContext, binds the MSME and
 * balance-sheet option lists to their text boxes, and routes the view model's progress requests to
 * the busy indicator. Closing a popup, by button or by Escape, clears the overlay flag and the
 * current popup page on that view model.
 */
using System.Windows.Controls;
using Presentation.ViewModels;
using Presentation.Services;

namespace Presentation.Views
{
    public partial class CompConfigAccounts : Page
    {
        public CompConfigAccounts()
        {
            InitializeComponent();

            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(MsmePopupCard);
            Services.ThemeManager.Attach(LstMsme);
            Services.ThemeManager.Attach(BalanceSheetPopupCard);
            Services.ThemeManager.Attach(LstBalanceSheet);

            // DataContext stays unset until the first Loaded, so the handlers below test its type
            // before touching the view model.
            this.Loaded += (s, e) =>
            {
                var vm = new ViewModels.CompConfigAccountsViewModel(Services.NavigationService.Instance);
                this.DataContext = vm;

                // Clearing ItemsSource first detaches any earlier collection before the options
                // are bound and passed to the box.
                LstMsme.ItemsSource = null;
                TxtMsme.BoxType = 4;
                LstMsme.ItemsSource = vm.MsmeOptions;
                TxtMsme.UpdateListBox(LstMsme);

                LstBalanceSheet.ItemsSource = null;
                TxtBalanceSheet.BoxType = 4;
                LstBalanceSheet.ItemsSource = vm.BalanceSheetOptions;
                TxtBalanceSheet.UpdateListBox(LstBalanceSheet);

                vm.StartProgressRequested += (duration) => BusyPG.Start(duration);
                vm.CompleteProgressRequested += () => BusyPG.Complete();
            };
        }

        private void BtnClosePopup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is CompConfigAccountsViewModel vm)
            {
                vm.IsPopupOverlayOpen = false;
                vm.CurrentPopupPage = null;
            }
        }

        /// <summary>
        /// Escape closes an open popup first; only with none open does it go back, and if neither
        /// applies the key is left unhandled.
        /// </summary>
        private void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (DataContext is CompConfigAccountsViewModel vm && vm.IsPopupOverlayOpen)
                {
                    vm.IsPopupOverlayOpen = false;
                    vm.CurrentPopupPage = null;
                    e.Handled = true;
                }
                else if (this.NavigationService != null && this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                    e.Handled = true;
                }
            }
        }
    }
}
