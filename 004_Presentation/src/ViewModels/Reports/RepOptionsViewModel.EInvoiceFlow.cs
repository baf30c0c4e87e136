/*
 * Runs the e-invoice and e-way bill generation steps that start from the report options screen.
 * Each proceed method calls a GSTFunc generation routine, shows its status popup only while the
 * shared GlobalVars.ActiveEWBWorkflow is in the ExecutingPrintEWB state, offers printing, and on
 * success runs PostProceedAction with the acknowledgement number and date. buildErrorDataTable
 * asks ScrReps whether errors exist and hands the identifier and message to an overload of the
 * same name. NavigateBackAndRefresh moves that shared workflow from ShowingErrorGrid to
 * Revalidating and re-runs the report. A separate helper makes up to four option controls follow a
 * checkbox.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports.ReportClass;
using Presentation.Services;
using Presentation.Views.Reports;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// Handles report option screens (Sales/Purchase/etc.) — E-way bill and E-invoice generation flow.
    /// </summary>
    public partial class RepOptionsViewModel : ViewModelBase
    {
        /// <summary>
        /// Makes the optional amount, rate and zero-related controls show or hide with bool8Ctrl;
        /// any null control is skipped. Evaluate runs only from the PropertyChanged handler, so
        /// visibility changes only when BoolValue changes after wiring.
        /// </summary>
        private void WireBoolCtrlVisibility(
            RepOptionControlInfo bool8Ctrl,
            RepOptionControlInfo? amt1Ctrl,
            RepOptionControlInfo? amt2Ctrl,
            RepOptionControlInfo? rateCtrl,
            RepOptionControlInfo? dblWoZeroCtrl)
        {
            void Evaluate()
            {
                // A ticked box shows every supplied control, and an unticked one hides them all;
                // no control is handled on its own.
                bool ticked = bool8Ctrl.BoolValue;
                if (amt1Ctrl != null) amt1Ctrl.IsVisible = ticked;
                if (amt2Ctrl != null) amt2Ctrl.IsVisible = ticked;
                if (rateCtrl != null) rateCtrl.IsVisible = ticked;
                if (dblWoZeroCtrl != null) dblWoZeroCtrl.IsVisible = ticked;
            }

            bool8Ctrl.PropertyChanged += (sender, e) =>
            {
                // Changes to any other property of bool8Ctrl are ignored.
                if (e.PropertyName == nameof(RepOptionControlInfo.BoolValue)) Evaluate();
            };
        }

        /// <summary>
        /// E-Way Bill proceed logic. Handles API call, error display, and optional print.
        /// </summary>
        private async Task ProceedEWayBillFromOptions(RepOptionsDTO capturedRepOpt, ReportGridViewModel? gridVmRef)
        {
            // GSTFunc calls back with (title, msg), but AskYesNo takes (msg, title), so the lambda
            // swaps the order.
            var result = await GSTFunc.ProceedEWayBillGeneration(capturedRepOpt,
                (title, msg) => PopupService.Instance.AskYesNo(msg, title));
            var (success, ackNo, ackDt, status, statusTitle, statusMsg) = result;

            // Show status message from API
            if (GlobalVars.ActiveEWBWorkflow?.State == EWBWorkflowState.ExecutingPrintEWB
                && !string.IsNullOrEmpty(status))
            {
                // Only the exact strings "Success", "Error" and "Warning" produce a popup; any
                // other non-empty status shows nothing. A null ActiveEWBWorkflow makes the state
                // test false, so no popup appears.
                if (status == "Success")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, statusTitle, statusMsg, "OK", "", false);
                else if (status == "Error")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, statusTitle, statusMsg, "OK", "", false);
                else if (status == "Warning")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, statusTitle, statusMsg, "OK", "", false);
            }

            // Print offer (only on actual success)
            bool isExistingEWB = capturedRepOpt.Int3 == 0;
            // Int3 == 0 marks an existing e-way bill, and no print is offered for it. The checks
            // short-circuit, so the user is asked only after a new bill succeeds. The series check
            // runs only after the user answers yes.
            if (success
                && !isExistingEWB
                && PopupService.Instance.AskYesNo("Do you want to Print E-Way Bill?", "Print E-Way Bill !!")
                    && confirmSeriesAllowsPrint(capturedRepOpt.tmpVchSeriesCode, true))
            {
                if (gridVmRef != null)
                    gridVmRef.EWayBillStatusMessage = "Please wait while E-Way Bill is Printing !!";
                // The callback answers yes on its own to any prompt titled "Print E-Way Bill !!",
                // because the user has just agreed to that question; prompts with other titles
                // still reach the user. The voucher date falls back to DateTime.Now and the series
                // to "Main".
                var printResult = await new GSTFunc().printEWayBill(
                    ackNo, ackDt,
                    GlobalVars.ActiveEWBWorkflow?.VchDate ?? DateTime.Now,
                    capturedRepOpt.VchNo ?? "",
                    capturedRepOpt.VchSeries ?? "Main", "", false,
                    (title, msg) => title == "Print E-Way Bill !!" || PopupService.Instance.AskYesNo(msg, title));
                // An empty first item means there is nothing to report. Item2 and Item3 are used
                // as the popup title and text.
                if (!string.IsNullOrEmpty(printResult.Item1))
                {
                    if (printResult.Item1 == "Success")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, printResult.Item2, printResult.Item3, "OK", "", false);
                    else if (printResult.Item1 == "Error")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, printResult.Item2, printResult.Item3, "OK", "", false);
                    else if (printResult.Item1 == "Warning")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, printResult.Item2, printResult.Item3, "OK", "", false);
                }
            }

            // Runs after a successful generation whether or not printing was chosen or worked, and
            // receives the generation's ackNo and ackDt.
            if (success && PostProceedAction != null)
                await PostProceedAction(ackNo, ackDt);
        }

        /// <summary>
        /// E-Invoice proceed logic. Handles API call, IRN status display, optional print,
        /// and E-Way Bill chain if an E-Way Bill number was returned.
        /// </summary>
        private async Task ProceedEInvoiceFromOptions(RepOptionsDTO capturedRepOpt, ReportGridViewModel? gridVmRef)
        {
            var result = await GSTFunc.ProceedEInvoiceGeneration(capturedRepOpt,
                (title, msg) => PopupService.Instance.AskYesNo(msg, title));
            // The fifth tuple item is discarded. ewbNoEV and ewbDtEV are the e-way bill number and
            // date returned with the e-invoice, and they drive the chained print further down.
            var (success, irnNo, ackNo, ackDt, _, ewbNoEV, ewbDtEV, status, statusTitle, statusMsg) = result;

            // Show status message from API
            if (GlobalVars.ActiveEWBWorkflow?.State == EWBWorkflowState.ExecutingPrintEWB
                && !string.IsNullOrEmpty(status))
            {
                if (status == "Success")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, statusTitle, statusMsg, "OK", "", false);
                else if (status == "Error")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, statusTitle, statusMsg, "OK", "", false);
                else if (status == "Warning")
                    PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, statusTitle, statusMsg, "OK", "", false);
            }

            // Print E-Invoice (only on actual success)
            bool isExistingEWB = capturedRepOpt.Int3 == 0;
            if (success && !isExistingEWB)
            {
                bool askedToPrintEInv = PopupService.Instance.AskYesNo("Do you want to Print E-Invoice?", "Print E-Invoice !!");
                // The series check runs only after a yes answer. If it fails, the answer becomes
                // no and the print is skipped.
                if (askedToPrintEInv && !confirmSeriesAllowsPrint(capturedRepOpt.tmpVchSeriesCode, false))
                    askedToPrintEInv = false;
                if (askedToPrintEInv)
                {
                    if (gridVmRef != null)
                        gridVmRef.EWayBillStatusMessage = "Please wait while E-Invoice is Printing !!";
                    // Prints the first selected voucher, or code 0 when the collection is null or
                    // empty. For example, [5012, 5013] gives 5012.
                    long vchCodeToPrint = capturedRepOpt.SelectedVchCol?.Count > 0 ? capturedRepOpt.SelectedVchCol[0] : 0;
                    // The list order is voucher code, series, then number, and each missing string
                    // becomes "".
                    List<object?> pickValList = new() { vchCodeToPrint, capturedRepOpt.VchSeries ?? "", capturedRepOpt.VchNo ?? "" };
                    var printResult = await new GSTFunc().PrintEInvoice4API(pickValList, 0, false);
                    // The wait message is cleared as soon as the print call returns, whatever the
                    // outcome.
                    if (gridVmRef != null) gridVmRef.EWayBillStatusMessage = null;
                    bool success2 = printResult.Item1;
                    string errorReason = printResult.Item2;
                    string errorMsg = printResult.Item3;
                    bool sslExpired = printResult.Item4;

                    // A failure with an empty errorMsg shows nothing. A failure that has a message
                    // also stays silent when sslExpired is true.
                    if (!string.IsNullOrEmpty(errorMsg) || success2)
                    {
                        if (success2)
                            PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "E-Invoice Print", "E-Invoice Printed Successfully.", "OK", "", false);
                        else if (!sslExpired)
                            PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, "E-Invoice Print", $"E-Invoice could not be Printed.\r\nReason - {errorReason}\r\n\r\n{errorMsg}", "OK", "", false);
                    }
                }
            }

            // Chain to E-Way Bill printing when an E-Way Bill number was returned
            if (success && !isExistingEWB && !string.IsNullOrEmpty(ewbNoEV)
                && PopupService.Instance.AskYesNo("Do you want to Print E-Way Bill?", "Print E-Way Bill !!")
                    && confirmSeriesAllowsPrint(capturedRepOpt.tmpVchSeriesCode, true))
            {
                if (gridVmRef != null)
                    gridVmRef.EWayBillStatusMessage = "Please wait while E-Way Bill is Printing !!";
                // Unlike the standalone e-way bill path, this call passes the e-invoice IRN and
                // true, and a missing series defaults to "" rather than "Main". The same callback
                // auto-confirms the repeated "Print E-Way Bill !!" prompt.
                var printResult = await new GSTFunc().printEWayBill(
                    ewbNoEV, ewbDtEV,
                    GlobalVars.ActiveEWBWorkflow?.VchDate ?? DateTime.Now,
                    capturedRepOpt.VchNo ?? "",
                    capturedRepOpt.VchSeries ?? "", irnNo, true,
                    (title, msg) => title == "Print E-Way Bill !!" || PopupService.Instance.AskYesNo(msg, title));
                // Clears the wait message before any result popup is shown.
                if (gridVmRef != null) gridVmRef.EWayBillStatusMessage = null;
                if (!string.IsNullOrEmpty(printResult.Item1))
                {
                    if (printResult.Item1 == "Success")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, printResult.Item2, printResult.Item3, "OK", "", false);
                    else if (printResult.Item1 == "Error")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Attention, printResult.Item2, printResult.Item3, "OK", "", false);
                    else if (printResult.Item1 == "Warning")
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Warning, printResult.Item2, printResult.Item3, "OK", "", false);
                }
            }

            // Uses the e-invoice acknowledgement, not the e-way bill data, for the post-proceed
            // step.
            if (success && PostProceedAction != null)
            {
                await PostProceedAction(ackNo, ackDt);
                // When the error-grid sub-flow is active, the grid's close action is replaced with
                // an empty delegate after PostProceedAction. Closing that grid then triggers
                // nothing further.
                if (SubFlowErrorGridActive && gridVmRef != null)
                    gridVmRef.PostCloseAction = () => { };
            }
        }

        /// <summary>
        /// Builds the DataTable for the error grid.
        /// </summary>
        private async Task<DataTable> buildErrorDataTable(RepOptionsDTO refreshRepOpt, List<object?> refreshICol, bool isEWayBill, long vchCode, int vchType)
        {
            // Both branches follow one pattern: an error result gives an empty identifier and
            // message, a missing identifier with a message gives an error popup and an empty
            // table, and anything else passes both values through.
            if (isEWayBill)
            {
                var (hasError, errMsg, ewayBillIDUsed) =
                    await Controller.Reports.ReportClass.ScrReps.CheckEWayBillErrorsExists(refreshRepOpt, refreshICol);
                // When errors exist, the table is built with empty identifier and message strings,
                // so only the voucher code and type go to the overload.
                if (hasError) return buildErrorDataTable("", "", vchCode, vchType);
                // Whitespace-only values count as missing here. A returned e-way bill ID with no
                // message is passed through unchanged.
                if (string.IsNullOrWhiteSpace(ewayBillIDUsed) && !string.IsNullOrWhiteSpace(errMsg))
                {
                    PopupService.Instance.ShowError("E-Way Bill Error", errMsg, null);
                    return buildErrorDataTable("", "", vchCode, vchType);
                }
                return buildErrorDataTable(ewayBillIDUsed, errMsg, vchCode, vchType);
            }
            else
            {
                var (hasError, errMsg, irn) =
                    await Controller.Reports.ReportClass.ScrReps.CheckEInvoiceErrorsExists(refreshRepOpt, refreshICol);
                if (hasError) return buildErrorDataTable("", "", vchCode, vchType);
                if (string.IsNullOrWhiteSpace(irn) && !string.IsNullOrWhiteSpace(errMsg))
                {
                    // In this branch isEWayBill is false, so the title always resolves to
                    // "E-Invoice Error".
                    string title2 = isEWayBill ? "E-Way Bill Error" : "E-Invoice Error";
                    PopupService.Instance.ShowError($"{title2}", $"{errMsg}", null);
                    return buildErrorDataTable("", "", vchCode, vchType);
                }
                return buildErrorDataTable(irn, errMsg, vchCode, vchType);
            }
        }

        /// <summary>
        /// Returns to the report page, marks the workflow for revalidation and refreshes the report.
        /// </summary>
        private void NavigateBackAndRefresh(ReportGridView reportPage, ReportGridViewModel reportGridVM)
        {
            // Shows the wait cursor for the navigation and refresh that follow.
            Mouse.OverrideCursor = Cursors.Wait;
            EWBWorkflowContext workflow = GlobalVars.ActiveEWBWorkflow;
            // The workflow is changed only when it is showing the error grid; in any other state,
            // or when it is null, it stays as it is. For example, RevalidationCount goes from 1 to
            // 2 on the second return.
            if (workflow != null && workflow.State == EWBWorkflowState.ShowingErrorGrid)
            {
                workflow.State = EWBWorkflowState.Revalidating;
                workflow.IsRevalidation = true;
                workflow.RevalidationCount++;
            }
            NavigationService.Instance.NavigateTo(reportPage);
            // Each call drops one entry from the back history, two in all, after arriving at the
            // report page.
            NavigationService.Instance.RemoveLastBackEntry();
            NavigationService.Instance.RemoveLastBackEntry();
            // The refresh is skipped when the command reports that it cannot run.
            if (reportGridVM.RefreshCommand.CanExecute(null))
                reportGridVM.RefreshCommand.Execute(null);
        }
    }
}
