using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Core;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Services
{
    /// <summary>
    /// Branch-office automatic data sync: opens the sync screen according to the
    /// HO sync policy, and at company close either shows the screen and waits for
    /// it to close, or transfers the data directly when no navigation surface exists.
    /// </summary>
    public static class BoAutoDataSyncService
    {
        /// <summary>Branch-office auto-sync modifier gate.</summary>
        public static bool IsBoAutoSyncUser()
            => CompSettings.EnableDataSyncToHO
            && !CompSettings.EnableDataSyncToBO
            && UserSession.isInitialized
            && UserSession.userContext.general.askForDataSync;

        /// <summary>
        /// Open the sync screen when policy demands it (ASK / REVIEW).
        /// Otherwise the screen opens only when <paramref name="openWhenNotRequired"/> is set.
        /// </summary>
        public static void RunViaScreen(CentralServerConfigDTO cfg, bool openWhenNotRequired)
        {
            // ASK needs a Yes first and REVIEW always opens the screen in enforced mode; any other
            // mode opens the screen only on request.
            switch (cfg.AskForSyncHOData)
            {
                case Domain.Enums.AskForSyncMode.ASK:
                    if (!PopupService.Instance.AskYesNo("Do you want to Sync Data to/from HO ?", "Data Sync !!"))
                        return;
                    NavigationService.Instance.NavigateTo(new frmDataSyncBO(false));
                    break;
                case Domain.Enums.AskForSyncMode.REVIEW:
                    NavigationService.Instance.NavigateTo(new frmDataSyncBO(true));
                    break;
                default:
                    if (openWhenNotRequired)
                        NavigationService.Instance.NavigateTo(new frmDataSyncBO(false));
                    break;
            }
        }

        /// <summary>
        /// Sync at company close: shows frmDataSyncBO and waits on the page's
        /// <c>RequestClose</c>; without a navigation surface it builds the screen
        /// data itself and sends, receives, or does both.
        /// </summary>
        public static void RunAtExit()
        {
            try
            {
                if (!IsBoAutoSyncUser()) return;
                var cfg = DataSyncBOConfigService.LoadCentralServerConfig();
                if (!cfg.DataSyncAtCompClose) return;

                if (cfg.AskForSyncHOData == Domain.Enums.AskForSyncMode.ASK
                    && !PopupService.Instance.AskYesNo("Do you want to Sync Data to/from HO ?", "Data Sync !!"))
                    return;

                // REVIEW makes the screen enforced. When a screen was shown the sync is left to it
                // and no direct transfer follows.
                if (showScreenAndWait(enforced: cfg.AskForSyncHOData == Domain.Enums.AskForSyncMode.REVIEW))
                    return;

                var transferData = new DataSyncBOScreenService().BuildScreenData(cfg);
                bool hasReceive = transferData.HasDataToReceive;
                // There is something to send when any master count is positive or any voucher
                // group has records or deletions.
                bool hasSend = transferData.MasterSend.Values.Any(c => c > 0) ||
                               transferData.VoucherSend.Values
                               .Any(v => v.Count > 0 || v.DeletionCount > 0);
                // With nothing either way, no connection to the transfer service is made.
                if (!hasReceive && !hasSend) return;

                var engine = new DataSyncBOTransferService();
                string msg = null;
                bool ok;
                // Both directions go through SendReceive in one call, not through two separate
                // calls.
                if (hasReceive && hasSend)
                    ok = engine.SendReceive(cfg, transferData, ref msg);
                else if (hasReceive)
                    ok = engine.ReceiveFromHO(cfg, ref msg);
                else
                    ok = engine.SendToHO(cfg, transferData, ref msg);
                if (!ok) CommonFnc.logErrorToFile("BoAutoDataSyncService.RunAtExit", msg, null, "DataSync");
            }
            catch (Exception ex)
            {
                // Any failure in the auto-sync path must not block the exit flow; it goes to the error log.
                CommonFnc.logErrorToFile("BoAutoDataSyncService.RunAtExit", ex.Message, ex, "DataSync");
            }
        }

        /// <summary>
        /// Show frmDataSyncBO, block until
        /// <c>frmDataSyncBOViewModel.RequestClose</c> fires or the navigation
        /// returns. Returns <c>false</c> when no navigation surface is available.
        /// </summary>
        private static bool showScreenAndWait(bool enforced)
        {
            // Without current content no page can be shown, so the caller falls back to a direct
            // transfer.
            if (NavigationService.Instance.CurrentContent == null) return false;

            var page = new frmDataSyncBO(enforced);
            var frame = new DispatcherFrame();

            frmDataSyncBOViewModel vm;
            if ((vm = page.DataContext as frmDataSyncBOViewModel) != null)
            {
                // The handler detaches itself on first call.
                EventHandler onRequestClose = null;
                onRequestClose = (s, e) =>
                {
                    // Removing the handler first means a repeated RequestClose cannot queue a
                    // second release.
                    vm.RequestClose -= onRequestClose;
                    // Release the nested frame at Background priority.
                    page.Dispatcher.BeginInvoke(new Action(() => frame.Continue = false),
                        DispatcherPriority.Background);
                };
                vm.RequestClose += onRequestClose;
            }

            // Ending the frame on return as well covers leaving the page by navigation, and also a
            // page whose DataContext is not the expected view model.
            NavigationService.Instance.NavigateToAndOnReturn(page,
                () => frame.Continue = false);

            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return true;
        }
    }
}
