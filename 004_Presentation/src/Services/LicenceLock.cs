// What a refused licence check does to the open company (MainWindow's hourly check runs it; the activation page it
// shows afterwards is MainWindow's), and the held-voucher question of the top bar's log-out that it skips.
using System;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Presentation.Services
{
    public static class LicenceLock
    {
        /// <summary>Set by a refused licence check until the open company is closed.</summary>
        public static bool Pending { get; private set; }

        /// <summary>
        /// Whether vouchers on hold let the company close: none are held, or the user agrees to close it; on a refused
        /// licence the question is not asked and the company closes, the held vouchers staying held.
        /// </summary>
        public static bool heldVouchersLetClose(bool licenceRefused)
        {
            IHoldVoucherService holdVoucherService = ServiceRegistry.Resolve<IHoldVoucherService>();
            return licenceRefused || holdVoucherService == null || !holdVoucherService.HasAnyHolds()
                || PopupService.Instance.AskYesNo("You have some vouchers put on hold. Would you still like to close the company ?", "Vouchers on Hold !");
        }

        /// <summary>
        /// A refused licence closes the open company through the log-out handed in (told the licence is refused). While
        /// an operation runs it is not tried and stays Pending, to be tried again as soon as the operation has ended.
        /// True when no company is open any more: the activation page is to show.
        /// </summary>
        public static bool closeCompany(Func<bool, bool> logOut)
        {
            Pending = true;
            if (!string.IsNullOrEmpty(GlobalVars.compCode)
                && (GlobalVars.exclusiveOperationInProgress || OcrBatchScanService.scanInProgress() || !logOut(true))) return false;
            Pending = false;
            return true;
        }
    }
}
