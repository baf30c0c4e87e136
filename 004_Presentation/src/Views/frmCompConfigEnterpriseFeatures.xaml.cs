/*
 * Runs the enterprise-features configuration page. It creates the view model, passes its progress
 * requests to the busy bar, and turns its close and focus requests into navigating back and a
 * deferred focus on the Branch Details button. The status picker is set up in code. The feature
 * toggles and the status box are disabled unless the session user is a super user or no user
 * exists. An open popup takes priority for keys: Escape closes it. Otherwise F2 saves and Escape
 * closes the page.
 */
using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmCompConfigEnterpriseFeatures : Page
    {
        /// <summary>
        /// Null if DataContext holds another type.
        /// </summary>
        private frmCompConfigEnterpriseFeaturesViewModel vm => DataContext as frmCompConfigEnterpriseFeaturesViewModel;

        public frmCompConfigEnterpriseFeatures()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);
            Services.ThemeManager.Attach(PopupStatusCard);
            Services.ThemeManager.Attach(LstStatus);
            DataContext = new frmCompConfigEnterpriseFeaturesViewModel();

            // Wire the view model's progress requests to the busy-bar control.
            vm.StartProgressRequested += duration => BusyPG.Start(duration, false);
            // Duration goes to the busy bar together with a fixed false flag.
            vm.CompleteProgressRequested += () => BusyPG.Complete();

            initializeControls();

            if (vm != null)
            {
                vm.CloseRequested += onCloseRequested;

                // Move focus to the Branch Details button when the view model
                // asks for it.
                vm.RequestFocusBranchDetails += (s, e) =>
                {
                    // Deferred to ContextIdle so the button is focused after pending layout and
                    // binding work.
                    Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new System.Action(() => BtnBranchDetails.Focus()));
                };
            }
        }

        private void initializeControls()
        {
            // Status QuaraNex initialization
            TxtStatus.BoxType = 4;
            TxtStatus.MaxChar = 20;
            TxtStatus.MaxElmt = 1;
            TxtStatus.UpdateListBox(LstStatus);
            TxtStatus.ShowListAtStartup = true;

            // Lock enterprise feature toggles and status for non-super users
            var isSuperUser = Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser ?? false;
            // A missing context or profile counts as false for both flags, so with no session
            // every listed control is locked.
            var noUserExists = Domain.Users.Core.UserSession.userContext?.profile?.noUserExists ?? false;

            if (!isSuperUser && !noUserExists)
            {
                ToggleApprovalFeature.IsEnabled = false;
                ToggleMasterSeriesTagging.IsEnabled = false;
                ToggleMultipleBranch.IsEnabled = false;
                ToggleHoBoDataSync.IsEnabled = false;
                TxtStatus.IsEnabled = false;
                // Besides disabling the box, this makes the picker refuse changes and gives it the
                // message to show.
                TxtStatus.CanBeChanged = false;
                TxtStatus.CantChangeMsg = "This configuration can be changed by the Super User only.";
            }
        }

        private void onCloseRequested(object sender, System.EventArgs e)
        {
            goBack();
        }

        private void goBack()
        {
            // Navigation goes through the shared service instead of the page's own
            // NavigationService.
            Services.NavigationService.Instance.GoBack();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm?.ClosePopup();
        }

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a popup is open, every key stops here, so F2 cannot save until the popup
            // closes.
            if (vm != null && vm.IsPopupOpen)
            {
                if (e.Key == Key.Escape)
                {
                    vm.ClosePopup();
                    e.Handled = true;
                }
                return;
            }

            if (e.Key == Key.F2 && vm?.SaveCommand?.CanExecute(null) == true)
            {
                vm.SaveCommand.Execute(null);
                e.Handled = true;
                return;
            }

            // Escape reaches the close command only when no popup is open.
            if (e.Key == Key.Escape && vm?.CloseCommand?.CanExecute(null) == true)
            {
                vm.CloseCommand.Execute(null);
                e.Handled = true;
            }
        }
    }
}
