using System;
using System.Windows;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Enums;
using Presentation.ViewModels;
using Presentation.Views;
using BusyObjects = Controller.BusyObjects;

namespace Presentation.Services
{
    /// <summary>
    /// Runs the "receive data from BO" flow: checks whether a branch needs
    /// synchronization, takes the exclusive company lock and opens frmDataSyncHO.
    /// The lock is released when the sync view closes.
    /// </summary>
    public class ReceiveDataFromBoOrchestrator
    {
        private readonly IDataSyncQueueRepository _queue;

        public ReceiveDataFromBoOrchestrator()
            : this(ServiceRegistry.Resolve<IDataSyncQueueRepository>()) { }

        public ReceiveDataFromBoOrchestrator(IDataSyncQueueRepository queue)
        {
            _queue = queue;
        }

        /// <summary>
        /// Starts the receive flow. When <paramref name="automate"/> is false a warning
        /// is shown if nothing is pending.
        /// </summary>
        public void ReceiveDataFromBo(bool automate)
        {
            // What the branches sent through the data-sync service is queued first (and what was queued for
            // them goes); a failure is logged and what is already queued is still saved.
            if (!new HoDataSyncEngine().ExchangeWithBranches(DataSyncBOConfigService.LoadCentralServerConfig(), out string exchangeErr))
                Controller.Helpers.CommonFnc.logErrorToFile("ReceiveDataFromBoOrchestrator.ReceiveDataFromBo", exchangeErr, null, "DataSync");

            // ── 1. Check whether sync is required at all ──────────────────────────────
            long branchCode = _queue.GetBranchCodeIfSyncRequired();

            // A branch code of zero means no masters or vouchers are queued, so the lock is never
            // taken.
            if (branchCode == 0)
            {
                // Only show the warning when the user triggered the sync manually.
                if (!automate)
                    PopupService.Instance.ShowWarning(
                        "Data Sync !",
                        "No master and vouchers are available for synchronization.");
                return;
            }

            // The lock path is the data folder joined directly to the company code, with no
            // separator added here.
            string strPath = GlobalVars.dataPath + BusyObjects.BusyObj.compCode;

            // ── 2. Acquire the exclusive company lock ─────────────────────────────────
            if ((bool)BusyObjects.BusyObj.fi1.ExclusiveOperationInCompany(strPath, true))
                return;

            // When exclusive mode cannot be set, nothing has been acquired, so there is nothing to
            // release.
            if (!(bool)BusyObjects.BusyObj.fi1.SetExclusiveMode(strPath, true))
                return;

            // ── 3. Run sync inside frmDataSyncHO ─────────────────────────────────
            try
            {
                RunSync(SyncRecordType.RECEIVEDATAFROMBO, branchCode, automate);
            }
            catch
            {
                ReleaseLock();
                throw;
            }
        }

        // ── Private: navigate to frmDataSyncHO ───────────────────────────────────────

        private void RunSync(SyncRecordType recType, long branchCode, bool automate)
        {
            // The view model resolves its own queue repository from the registry rather than
            // reusing the injected one.
            var engine = ServiceRegistry.Resolve<IDataSyncEngine>();
            var vm     = new frmDataSyncHOViewModel(
                             engine,
                             ServiceRegistry.Resolve<IDataSyncQueueRepository>(),
                             ServiceRegistry.Resolve<IReceiveDataFromBoServices>(),
                             automate,
                             branchCode);

            // Release lock when the view closes; guarded so it runs only once.
            bool released = false;
            // RequestClose and Closed can both fire for the same view, so the flag keeps
            // ResetExclusiveMode from running twice.
            Action releaseOnce = () => { if (!released) { released = true; ReleaseLock(); } };

            // The user log is written only once, on the first RequestClose.
            bool finished = false;
            vm.RequestClose += (s, e) =>
            {
                if (finished) return;
                finished = true;
                // The log write sits in try so that a failure there still releases the lock in
                // finally.
                try   { BusyObjects.BusyObj.fi1.SaveConfigUserLog("M02-05-07", "", 1, 5); }
                finally { releaseOnce(); }
            };
            vm.Closed += (s, e) => releaseOnce();

            var win = new frmDataSyncHO(vm);
            NavigationService.Instance.NavigateTo(win);
        }

        private static void ReleaseLock()
        {
            // Release errors are swallowed so that a close handler or the catch above never throws
            // a second exception.
            try
            {
                BusyObjects.BusyObj.fi1.ResetExclusiveMode(true);
            }
            catch (Exception) { }
        }
    }
}
