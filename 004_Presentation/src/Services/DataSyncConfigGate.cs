using System;
using System.Collections.Generic;
using System.Windows;
using Controller.DTOs;
using Controller.Services;
using Presentation.ViewModels;
using Presentation.Views;

namespace Presentation.Services
{
    /// <summary>
    /// Pre-sync configuration gate shared by the manual (<see cref="frmDataSyncBOViewModel"/>)
    /// and automatic (<see cref="BoAutoDataSyncService"/>) sync paths:
    /// shows FrmCheckConfig when sensitive config mismatches (blocks), then for
    /// non-sensitive differences, then runs the Voucher Series validation, whose
    /// caller owns the early close / navigate back to dashboard.
    /// </summary>
    public static class DataSyncConfigGate
    {
        /// <summary>
        /// This is shown whenever a config check is declined, whether the differences were
        /// sensitive or not.
        /// </summary>
        private const string ConfigNotMatchedMsg =
            "Synchronization process can not start because Branch Office configuration does not match with Head Office.";

        /// <summary>
        /// Returns true when sync may proceed. On a sensitive mismatch the modal
        /// blocks — declining returns false with <see cref="ConfigNotMatchedMsg"/>
        /// shown so the caller closes the module. The sensitive re-match uses
        /// <see cref="DataSyncConfigMatchService"/>; "Match MAST Config" marks the
        /// local 'MAST' settings to HO's.
        /// </summary>
        public static bool EnsureConfigMatched(CentralServerConfigDTO cfg, string validationCaption = "Invalid Data !")
        {
            var engine = new DataSyncBOEngine();
            var cmp = DataSyncConfigMatchService.ComputeAllSensitive(engine, cfg, out var remote, out string cmpMsg);
            // A null result means the comparison could not run at all, so the error text comes
            // from cmpMsg and no modal is shown.
            if (cmp == null)                          // source DB not opened — hard abort, not config mismatch
            {
                PopupService.Instance.ShowError("Data Sync", cmpMsg);
                return false;
            }

            // A pending manual message opens the modal even when every line matched.
            if (!cmp.Matched || cmp.HasManualMsg)     // modal, blocking
            {
                // This is passed to the modal only in the sensitive case; the non-sensitive modal
                // gets no MAST action.
                void matchMastConfig() => DataSyncConfigMatchService.MatchMastConfig(engine, cfg, out _);

                if (!ShowModal(remote, cmp.Lines, sensitive: true,
                               recheck: () => DataSyncConfigMatchService.ComputeAllSensitive(engine, cfg, out _, out _)
                                              ?? new ConfigMatchResultDTO(),
                               matchMastConfig))
                {
                    // Decline / block: validation popup deferred to the next dispatcher
                    // turn so it opens after the FrmCheckConfig popup has closed.
                    ShowValidationAfterModalClose(validationCaption, ConfigNotMatchedMsg);
                    return false;
                }
            }

            // Non-sensitive difference — FrmCheckConfig
            var nonSensitive = DataSyncConfigMatchService.CheckNonSensitive(remote);
            // Both modals can appear one after the other: the non-sensitive check runs only after
            // the sensitive gate has passed.
            if (nonSensitive.Count > 0
                && !ShowModal(remote, nonSensitive, sensitive: false,
                              recheck: () => new ConfigMatchResultDTO
                              {
                                  Lines = DataSyncConfigMatchService.CheckNonSensitive(remote)
                              }))
            {
                ShowValidationAfterModalClose(validationCaption, ConfigNotMatchedMsg);
                return false;
            }

            // Voucher Series validation, Yes/No.
            // On cancel the CALLER owns early close/navigate back to dashboard.
            if (!engine.ValidateVchSeriesConfig(cfg, AskYesNoOnUi, out string valMsg))
            {
                // An empty valMsg means the user cancelled, so no error is shown and the caller
                // handles the close.
                if (!string.IsNullOrWhiteSpace(valMsg))
                    PopupService.Instance.ShowError("Data Sync", valMsg);
                return false;
            }
            return true;
        }

        private static void ShowValidationAfterModalClose(string caption, string message)
        {
            // Without an application dispatcher the error is shown at once, because there is no
            // modal to wait for.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                PopupService.Instance.ShowError(caption, message);
                return;
            }
            // postpone: the validation popup opens after the modal closes, not inside its close
            dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                                   new Action(() => PopupService.Instance.ShowError(caption, message)));
        }

        /// <summary>
        /// UI-thread yes/no question — for sync running on a worker thread.
        /// The question is marshalled to the UI thread rather than rendered off-thread.
        /// </summary>
        private static bool AskYesNoOnUi(string message, string title)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return PopupService.Instance.AskYesNo(message, title);
            // Invoke blocks the worker until the user answers, so the answer is returned in step
            // with the caller.
            return dispatcher.Invoke(() => PopupService.Instance.AskYesNo(message, title));
        }

        /// <summary>
        /// Show FrmCheckConfig as a modal PopupService popup and pump a nested
        /// DispatcherFrame until it closes. Safe on an absent UI — returns true
        /// when there is no dispatcher.
        /// </summary>
        private static bool ShowModal(HOCompConfigDTO ho, List<string> lines, bool sensitive,
                                      Func<ConfigMatchResultDTO> recheck,
                                      Action matchMastConfig = null)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // With no dispatcher the gate passes, so a check without a UI never blocks the sync.
            if (dispatcher == null) return true;
            return dispatcher.Invoke(() =>
            {
                var vm = new CheckConfigViewModel(ho, lines, sensitive, recheck, matchMastConfig);
                var popup = new FrmCheckConfig(vm);
                var frame = new System.Windows.Threading.DispatcherFrame();
                vm.RequestClose += (s, e) =>
                {
                    // Closing the popup raises PopupCloseRequested, which ends the nested frame
                    // below; errors on close are ignored.
                    try { PopupService.Instance.Close(); } catch { }
                };
                EventHandler onPopupClosed = (s, e) =>
                {
                    if (vm.IsPopupOpen) return;                  // popup still open
                    // Closing a child popup raises the same event, so without this check the
                    // form's frame would end too early.
                    if (vm.consumeNestedPopupClosed()) return;   // a nested popup closed — form stays
                    frame.Continue = false;
                };
                PopupService.Instance.PopupCloseRequested += onPopupClosed;
                try
                {
                    PopupService.Instance.Show(popup);
                    // An empty call at Render priority lets the popup draw before the nested loop
                    // starts.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Render, new Action(() => { }));
                    System.Windows.Threading.Dispatcher.PushFrame(frame);
                }
                finally
                {
                    // The handler is removed even if Show throws, so later popup closes cannot
                    // touch a dead frame.
                    PopupService.Instance.PopupCloseRequested -= onPopupClosed;
                }
                // EntryDone is the user's confirmation; when it is false the caller blocks the
                // sync.
                return vm.EntryDone;
            });
        }
    }
}
