/*
 * Decides whether to show the temporary voucher review page. It checks that the application server
 * is online, then that some voucher needs review for the given source, and shows messages that
 * depend on the source. It then either reuses a review page already on the navigation stack or
 * navigates to a new one.
 */
using Presentation.Services;

namespace Presentation.Services
{
    public static class SameSeriesReconcileFormLauncher
    {
        public static async System.Threading.Tasks.Task ShowAsync(int source)
        {
            var service = new Controller.Services.SameSeriesReconcileService();
            var (isOnline, _) = await service.isXmppUserOnlineAsync();

            // Offline, only sources 0 and 1 show a message; any other source returns silently.
            if (!isOnline)
            {
                if (source == 1)
                    PopupService.Instance.ShowError("Internet Not Connected !", "A temporary voucher number will be assigned. Application server is not connected to internet.");
                else if (source == 0)
                    PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available on application server. Please connect to the internet.");
                return;
            }

            if (!await service.isAnyVchToReconcileAsync(source))
            {
                if (source == 0)
                    PopupService.Instance.ShowError("Nothing to Review", "No vouchers to review.");
                return;
            }

            // Source 2 asks first and stops on No; sources 1 and 4 only warn before opening; other
            // sources open without a prompt.
            if (source == 2)
            {
                if (!PopupService.Instance.AskYesNo("Some temporary vouchers are pending for review on desktop.\nWould you like to review them now?", "Temporary Voucher Review Pending"))
                    return;
            }
            else if (source == 1 || source == 4)
            {
                PopupService.Instance.ShowWarning("Voucher Review!", "Some temporary voucher numbers are pending for review.");
            }

            // An existing review page is brought to the front and reloaded rather than recreated,
            // after its close callback is cleared.
            var existing = NavigationService.Instance.FindPage(typeof(Presentation.Views.frmXMPPVchReview));
            if (existing != null)
            {
                var vm = existing.DataContext as Presentation.ViewModels.frmXMPPVchReviewViewModel;
                vm?.SetOnClose(null);
                NavigationService.Instance.BringToFront(existing);
                vm?.ReloadVouchers();
                return;
            }

            NavigationService.Instance.NavigateTo(new Presentation.Views.frmXMPPVchReview());
        }
    }
}
