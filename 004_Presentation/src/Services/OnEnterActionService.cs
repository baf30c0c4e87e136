using System;
using System.Data;
using Controller.DTOs;
using Controller.Reports;
using Controller.Reports.OnEnterHandlers;

namespace Presentation.Services
{
    /// <summary>
    /// WPF adapter — resolves the report's OnEnter handler, dispatches, and
    /// translates the <see cref="OnEnterActionResult"/> DTO outcome into UI actions.
    /// </summary>
    public class OnEnterActionService
    {
        private static OnEnterActionService _instance;
        /// <summary>
        /// The lazy initialisation has no lock, so two first calls from different threads could
        /// each create an instance.
        /// </summary>
        public static OnEnterActionService Instance => _instance ?? (_instance = new OnEnterActionService());

        /// <summary>
        /// Look up handler from registry, resolve action type, execute.
        /// Returns a result with <c>Handled=false</c> when the handler resolves
        /// <c>None</c> or when an exception occurs, so the caller falls back to
        /// its default OnEnter path.
        /// </summary>
        public OnEnterActionResult HandleRowEnter(int repID, RepOptionsDTO repOpt,
            SROnEnterInfoDTO onEnterInfo, DataRowView rowData, int columnIndex = 0)
        {
            try
            {
                // Initialize is called on every entry, so it must be safe to call many times.
                OnEnterHandlerRegistry.Initialize();

                var ctx = new OnEnterContext
                {
                    RepID = repID,
                    RepOpt = repOpt,
                    OnEnterInfo = onEnterInfo,
                    RowData = rowData,
                    ColumnIndex = columnIndex
                };

                var handler = OnEnterHandlerRegistry.GetHandler(repID);
                var actionType = handler.ResolveAction(ctx);

                // Handled=false tells the grid to run its default OnEnter.
                if (actionType == OnEnterActionType.None)
                {
                    return new OnEnterActionResult { Handled = false };
                }

                var result = handler.Execute(ctx, actionType);
                return result;
            }
            catch (Exception)
            {
                // Let the caller fall back to PerformDefaultOnEnter.
                return new OnEnterActionResult { Handled = false };
            }
        }

        /// <summary>
        /// Process the DTO result.
        /// Returns true when the handler did something that consumes the row
        /// (VoucherEdit / MasterEntry / SubReport); false otherwise so the host
        /// can fall through.
        /// </summary>
        public bool ProcessResult(OnEnterActionResult result, OnEnterActionType actionType)
        {
            if (result == null || !result.Handled) return false;

            switch (actionType)
            {
                case OnEnterActionType.SubReport:
                    // A sub-report is launched only with a non-negative id and options; otherwise
                    // the row is not consumed.
                    return result.SubReportRepID >= 0 && result.SubReportOptions != null
                        ? ReportLauncher.LaunchSubReport(result.SubReportRepID, result.SubReportOptions)
                        : false;

                case OnEnterActionType.VoucherEdit:
                    // For edits and master entries the result only reports whether a positive code
                    // was resolved; no screen is opened here.
                    return result.VchCode > 0;

                case OnEnterActionType.MasterEntry:
                    return result.MasterCode > 0;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Process a multi-choice OnEnter handler: executes the handler with the
        /// given choice index as a <c>MultipleRecords</c> action. On an exception
        /// returns <c>Handled=false</c>.
        /// </summary>
        public OnEnterActionResult HandleRowEnterWithChoice(int repID, RepOptionsDTO repOpt,
            SROnEnterInfoDTO onEnterInfo, DataRowView rowData, int choiceIndex)
        {
            try
            {
                OnEnterHandlerRegistry.Initialize();
                var ctx = new OnEnterContext { RepID = repID, RepOpt = repOpt, OnEnterInfo = onEnterInfo, RowData = rowData, ChoiceIndex = choiceIndex };
                // The choice index travels in the context, and the action is always
                // MultipleRecords, not resolved by the handler.
                return OnEnterHandlerRegistry.GetHandler(repID).Execute(ctx, OnEnterActionType.MultipleRecords);
            }
            catch (System.Exception)
            {
                return new OnEnterActionResult { Handled = false };
            }
        }

        /// <summary>
        /// Check if a handler exists for a report.
        /// </summary>
        public bool HasHandler(int repID)
        {
            OnEnterHandlerRegistry.Initialize();
            return OnEnterHandlerRegistry.HasHandler(repID);
        }
    }
}
