/*
 * Hosts a GST return dashboard built from a report type passed to its view model, with a
 * return-period dropdown whose list opens in a Popup when the box gains focus. Closing that popup
 * is deferred until focus settles, so it stays open while its list has focus. The close button
 * first asks any frmGetText page shown in PopupFrame to close through its view model, then has the
 * dashboard view model close its popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class FrmGSTReturnDashboard : Page
    {
        private FrmGSTReturnDashboardViewModel viewModel;

        public FrmGSTReturnDashboard(int reportType)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            // The popup card is themed separately because Popup content is outside the page's
            // visual tree.
            ThemeManager.Attach(PopupReturnPeriodCard);
            viewModel = new FrmGSTReturnDashboardViewModel(reportType);
            this.DataContext = viewModel;
            initializeControls();
        }

        private void initializeControls()
        {
            initializeReturnPeriodDropdown();
        }

        private void initializeReturnPeriodDropdown()
        {
            LstReturnPeriod.Visibility = Visibility.Visible;
            TxtReturnPeriod.BoxType = QuaraNex.QuaraNexType.dropdown;
            TxtReturnPeriod.MaxElmt = 12;
            TxtReturnPeriod.ShowListAtStartup = true;
            LstReturnPeriod.ItemsSource = viewModel.ReturnPeriodList;
            TxtReturnPeriod.UpdateListBox(LstReturnPeriod);
            // This uses the QuaraNex MyGotFocus and MyLostFocus events, not the routed GotFocus
            // and LostFocus events.
            TxtReturnPeriod.MyGotFocus += txtReturnPeriod_GotFocus;
            TxtReturnPeriod.MyLostFocus += txtReturnPeriod_LostFocus;
        }

        private void txtReturnPeriod_GotFocus(object sender, EventArgs e)
        {
            PopupReturnPeriod.IsOpen = true;
        }

        private void txtReturnPeriod_LostFocus(object sender, EventArgs e)
        {
            // Deferred to Background priority so a focus move into LstReturnPeriod has completed
            // before the check runs.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                if (!LstReturnPeriod.IsKeyboardFocusWithin)
                    PopupReturnPeriod.IsOpen = false;
            }));
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // If the popup is showing frmGetText, trigger its RequestClose so we don't
            // just clear the content but also reset frmGetText's viewmodel properly.
            var currentPopPage = PopupFrame?.Content as Page;
            if (currentPopPage != null)
            {
                var pgVM = currentPopPage.DataContext as frmGetTextViewModel;
                if (pgVM != null)
                {
                    pgVM.FireRequestClose(false);
                }
            }

            // Fallback / Additional clear for viewmodel (FireRequestClose delivers result which might trigger ViewModel anyway, but this ensures UI sync)
            if (viewModel != null)
            {
                // Runs whether or not a frmGetText page was found, so the dashboard's popup state
                // is reset in every case.
                viewModel.ClosePopup();
            }
        }
    }
}
