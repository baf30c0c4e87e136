/*
 * Runs the F4 actions of a report grid for four kinds of report: setting clear dates on bank
 * reconciliation entries, clearing pending order, quotation, indent and challan references,
 * opening the cancel-reference popup from a prepared info object, and reconciling ledger entries.
 * Each key handler reads hidden columns from the selected DataRowView through the getHidden
 * helpers and checks the report and row. It then opens a popup through PopupService and pumps the
 * dispatcher until the popup's RequestClose handler sets a completion flag. After a save it
 * reloads the report through the view model, in some paths restoring the focused row afterwards. A
 * false return leaves the key unhandled. Every other path returns true, including those that only
 * show a message or an error.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Windows.Threading;
using Controller.Constants;
using System.Data;
using System.Linq;
using Controller.DTOs;
using System.Runtime.CompilerServices;
using Microsoft.Web.WebView2.Core;
using Presentation.Views;
using Controller;
using CrossCutting;
using _Domain = Domain;
using System.Media;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using Controller.Registry;
using Controller.Interfaces;
using Presentation.Interfaces;
using Presentation.ViewModels.Reports;
using Presentation.Services;

namespace Presentation.Views.Reports
{
    public partial class ReportGridView : Page, IExportable
    {
        /// <summary>
        /// F4 on a bank reconciliation report. With several rows selected it opens the clear-date
        /// dialog in batch mode, otherwise for one row. Returns false only when there is nothing to
        /// act on or the report is not the bank reconciliation register.
        /// </summary>
        private bool actionOnKeyDownBankRecoClearEntry()
        {
            // Any exception in the action is shown as an error and still returns true, so a
            // failure still counts as handling the key.
            try
            {
                // A missing view model or options object yields 0, which never equals the bank
                // reconciliation ID, so the key is passed on.
                if ((_viewModel?.RepOptionsVM?.RepID ?? 0) != RepIDs.RID_BANK_RECO_ENTRIES) return false;
                // Multi-select: open FrmClrDate in batch mode
                long multiFallbackBankCode = _viewModel?.RepOptionsVM?.RepOpt?.tmpMasterCode1 ?? 0;
                // The batch path runs only for more than one selected row. A single selection, or
                // none, falls through to the one-row path below.
                var multiSelBanks = ReportDataGrid.SelectedItems;
                if (multiSelBanks != null && multiSelBanks.Count > 1)
                {
                    // All eight lists get exactly one entry per accepted row, in the same order,
                    // so index i in every list describes the same selected row when they reach
                    // FrmClrDate.SetData.
                    var multiLedgers = new System.Collections.Generic.List<long>();
                    var multiTransCodes = new System.Collections.Generic.List<long>();
                    var multiLongs = new System.Collections.Generic.List<long>();
                    var multiInt1s = new System.Collections.Generic.List<int>();
                    var multiDate1s = new System.Collections.Generic.List<System.DateTime>();
                    var multiRemarks = new System.Collections.Generic.List<string>();
                    var multiBools = new System.Collections.Generic.List<int>();
                    var multiLong5s = new System.Collections.Generic.List<long>();
                    // Taken from the first DataRowView met and then used for the hidden-column
                    // lookups of every selected row.
                    System.Data.DataTable multiVisTable = null;
                    bool anyMultiNoDate = false;
                    System.DateTime maxMultiDate = System.DateTime.MinValue;

                    foreach (var item in multiSelBanks)
                    {
                        if (item is System.Data.DataRowView multiRow)
                        {
                            if (multiVisTable == null) multiVisTable = multiRow.DataView.Table;
                            long multiVchCode = getHiddenLong(multiRow, multiVisTable, "_VchCode");
                            // A row with no voucher code is skipped before anything is added, so
                            // it leaves no entry in any list and the lists stay aligned.
                            if (multiVchCode == 0) continue;
                            long multiLedger = getHiddenLong(multiRow, multiVisTable, "_Long1");
                            // A row without its own ledger code gets the report's tmpMasterCode1;
                            // when that is also absent, the value stays 0.
                            if (multiLedger == 0) multiLedger = multiFallbackBankCode;
                            long multiTrnsCode = getHiddenLong(multiRow, multiVisTable, "_Int1");
                            int multiVchType = getHiddenInt(multiRow, multiVisTable, "_Int2");
                            System.DateTime multiVchDate = getHiddenDate(multiRow, multiVisTable, "_Date1");
                            System.DateTime multiRevDate = getHiddenDate(multiRow, multiVisTable, "_Date2");
                            string multiNarr = getHiddenString(multiRow, multiVisTable, "_Str1");
                            int multiInt3 = getHiddenInt(multiRow, multiVisTable, "_Int3");
                            long multiLong5 = getHiddenLong(multiRow, multiVisTable, "_Long5");

                            multiLedgers.Add(multiVchCode);
                            multiTransCodes.Add(multiLedger);
                            multiLongs.Add(multiTrnsCode);
                            multiInt1s.Add(multiVchType);
                            multiDate1s.Add(multiVchDate);
                            multiRemarks.Add(multiNarr);
                            multiBools.Add(multiInt3);
                            multiLong5s.Add(multiLong5);

                            if (multiRevDate == System.DateTime.MinValue || multiRevDate == default)
                                anyMultiNoDate = true;
                            else
                                maxMultiDate = multiRevDate;
                        }
                    }

                    // If every selected row was skipped, nothing is left to act on and the key is
                    // passed on.
                    if (multiLedgers.Count == 0) return false;

                    // Frozen-data guard
                    try
                    {
                        // FreezConfig is read through dynamic, so a missing member or a failed
                        // cast throws at run time; the empty catch swallows that and the dialog
                        // still opens.
                        dynamic mFreez = Controller.BusyObjects.BusyObj.comp.FreezConfig;
                        // The frozen-date check applies only when FreezeType is 0; any other value
                        // skips it.
                        if ((long)mFreez.FreezeType == 0)
                        {
                            System.DateTime mFDate = (System.DateTime)mFreez.FreezeDate;
                            // One row dated on or before the freeze date blocks the whole batch,
                            // because the comparison is inclusive. A row whose voucher date is
                            // MinValue never blocks.
                            foreach (var rd in multiDate1s)
                            {
                                if (rd != System.DateTime.MinValue && rd <= mFDate)
                                {
                                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "Data has been frozen upto - " + mFDate.ToString("dd/MM/yyyy"), null);
                                    // Returning true marks the key as handled even though no
                                    // dialog was opened.
                                    return true;
                                }
                            }
                        }
                    }
                    catch { }

                    // If even one selected row had no reversal date, MinValue is passed instead of
                    // a collected date.
                    System.DateTime mMaxDate = anyMultiNoDate ? System.DateTime.MinValue : maxMultiDate;

                    var multiDlg = new Presentation.Views.FrmClrDate();
                    multiDlg.SetPopupMode();
                    multiDlg.SetData(multiLedgers, multiTransCodes, multiLongs, multiInt1s, multiDate1s,
                                     multiRemarks, multiBools, multiLong5s, multiFallbackBankCode, mMaxDate);

                    bool multiComplete = false;
                    bool multiSaved = false;
                    // The handler closes the popup, records the saved flag and then sets the
                    // completion flag. It writes the captured locals that the wait loop below
                    // reads.
                    multiDlg.RequestClose += (sender, saved) =>
                    {
                        Presentation.Services.PopupService.Instance.Close();
                        multiSaved = saved;
                        multiComplete = true;
                    };
                    Presentation.Services.PopupService.Instance.Show(multiDlg);

                    // Wait for the popup to close
                    while (!multiComplete)
                    {
                        // Each pass invokes an empty action at Background priority on the current
                        // dispatcher, so pending work of higher priority, such as input and
                        // rendering, runs first and the popup stays usable. The loop ends only
                        // once the RequestClose handler has set multiComplete.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Background,
                            new System.Action(() => { }));
                    }

                    // After a batch save the report reloads whenever options exist; unlike the
                    // one-row path, this path does not consult the don't-refresh checkbox or set
                    // SubReportDataModified.
                    if (multiSaved)
                    {
                        if (_viewModel?.RepOptionsVM != null)
                        {
                            // LoadDataAsync is called without awaiting it, so the method returns
                            // true while loading may still be going on.
                            _viewModel.LoadDataAsync(_viewModel.RepOptionsVM, null, null, null);
                        }
                    }
                    return true;
                }

                // Uses the selected row, or the current row when nothing is selected; a null item
                // or an item that is not a DataRowView passes the key on.
                System.Data.DataRowView row = (ReportDataGrid.SelectedItem ?? ReportDataGrid.CurrentItem) as System.Data.DataRowView;
                if (row == null) return false;

                System.Data.DataTable visTable = row.DataView.Table;
                // Unlike the batch path, a voucher code of 0 is not filtered out here; it goes to
                // the dialog as read.
                long vchCode = getHiddenLong(row, visTable, "_VchCode");
                long fallbackBankCode = _viewModel?.RepOptionsVM?.RepOpt?.tmpMasterCode1 ?? 0;
                long ledger = getHiddenLong(row, visTable, "_Long1");
                if (ledger == 0) ledger = fallbackBankCode;
                long trnsCode = getHiddenLong(row, visTable, "_Int1");
                int vchType = getHiddenInt(row, visTable, "_Int2");
                int int3 = getHiddenInt(row, visTable, "_Int3");
                long long5 = getHiddenLong(row, visTable, "_Long5");
                long long4 = getHiddenLong(row, visTable, "_Long4");
                string narr = getHiddenString(row, visTable, "_Str1");
                System.DateTime vchDate = getHiddenDate(row, visTable, "_Date1");
                System.DateTime revDate = getHiddenDate(row, visTable, "_Date2");

                // Frozen-data guard
                try
                {
                    dynamic freez = Controller.BusyObjects.BusyObj.comp.FreezConfig;
                    if ((long)freez.FreezeType == 0)
                    {
                        System.DateTime fDate = (System.DateTime)freez.FreezeDate;
                        // Same inclusive check as the batch path, applied only to this row's
                        // voucher date; a MinValue date skips it.
                        if (vchDate != System.DateTime.MinValue && vchDate <= fDate)
                        {
                            Presentation.Services.PopupService.Instance.ShowInfo("Information", "Data has been frozen upto - " + fDate.ToString("dd/MM/yyyy"), null);
                            return true;
                        }
                    }
                }
                catch { }

                var clrDateWindow = new Presentation.Views.FrmClrDate();
                clrDateWindow.SetPopupMode();
                // The one-row overload also receives _Long4, a column the batch path does not
                // read.
                clrDateWindow.SetData(vchCode, ledger, trnsCode, vchType, fallbackBankCode, int3, long5, narr, vchDate, revDate, long4);

                bool isComplete = false;
                bool wasSaved = false;
                clrDateWindow.RequestClose += (sender, saved) =>
                {
                    Presentation.Services.PopupService.Instance.Close();
                    wasSaved = saved;
                    isComplete = true;
                };
                Presentation.Services.PopupService.Instance.Show(clrDateWindow);

                // Wait for the popup to close
                while (!isComplete)
                {
                    // Same dispatcher pump as the batch path; execution stays here until the
                    // clear-date popup reports that it has closed.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new System.Action(() => { }));
                }

                // Both flags are set after any save, even when the don't-refresh box below stops
                // the reload.
                if (wasSaved && _viewModel != null)
                {
                    _viewModel.SubReportDataModified = true;
                    _pendingParentRefresh = true;
                    // GetValueOrDefault turns an unchecked or indeterminate (null) box into false,
                    // so in both of those states the report reloads.
                    if (!chkDontRefreshRep.IsChecked.GetValueOrDefault() && _viewModel.RepOptionsVM != null)
                    {
                        _viewModel.LoadDataAsync(_viewModel.RepOptionsVM, null, null, null);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The error text includes the exception message; returning true still marks the
                // key as handled.
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error in F4 Clear Entry action: " + ex.Message, null);
                return true;
            }
        }

        /// <summary>The pending order, quotation, indent and challan reports whose references F4 clears (the cases below).</summary>
        private static readonly int[] pendingRefRepIDs =
        {
            RepIDs.RID_PENORDERS, RepIDs.RID_PENQUOTATIONS, RepIDs.RID_PENINDENTS, RepIDs.RID_PENCHALLAN,
            RepIDs.RID_PENORDERS_DOCWISE, RepIDs.RID_PENQUOTATION_DOCWISE, RepIDs.RID_PENCHALLAN_DOCWISE, RepIDs.RID_PENINDENT_DOCWISE
        };

        /// <summary>
        /// F4 handler for the pending-reference reports. It reads the row's hidden columns, applies
        /// the read-only, per-report and rights checks, opens FrmCancelRef and reloads after a
        /// save. Returns false only when the report is not in the list or no DataRowView row is
        /// available.
        /// </summary>
        private bool actionOnKeyDownClearPendingRef()
        {
            try
            {
                int repID = _viewModel?.RepOptionsVM?.RepID ?? 0;
                // Contains is the LINQ extension on the int array; a missing report ID (0) is not
                // in the list, so the key is passed on.
                if (!pendingRefRepIDs.Contains(repID)) return false;
                // Same row choice as the bank path: the selected item first, then the current
                // item.
                System.Data.DataRowView row = (ReportDataGrid.SelectedItem ?? ReportDataGrid.CurrentItem) as System.Data.DataRowView;
                if (row == null) return false;

                System.Data.DataTable visTable = row.DataView.Table;
                // These reports use their own hidden-column layout; here _Int1 is the voucher type
                // and _Int2 is the processed-by value, unlike the bank reconciliation layout.
                long vchCode         = getHiddenLong(row, visTable, "_VchCode");
                long ledger          = getHiddenLong(row, visTable, "_Long1");
                long ordTransCode    = getHiddenLong(row, visTable, "_Long2");
                long long3           = getHiddenLong(row, visTable, "_Long3");
                int vchType          = getHiddenInt(row, visTable, "_Int1");
                int processedBy      = getHiddenInt(row, visTable, "_Int2");
                int int3             = getHiddenInt(row, visTable, "_Int3");
                System.DateTime vchDate  = getHiddenDate(row, visTable, "_Date1");
                string narr          = getHiddenString(row, visTable, "_Str1");
                string item          = getHiddenString(row, visTable, "_Str2");
                string ordBy         = getHiddenString(row, visTable, "_Str3");
                string param         = getHiddenString(row, visTable, "_Str4");
                string paramFilter   = getHiddenString(row, visTable, "_Str5");
                string validDate     = getHiddenString(row, visTable, "_Str6");
                string long3Caption  = getHiddenString(row, visTable, "_Str7");
                bool IsReadLock      = getHiddenBool(row, visTable, "_Bool1");
                bool isReadOnly      = getHiddenBool(row, visTable, "_Bool2");
                double pendQty       = getHiddenDouble(row, visTable, "_D1");
                long memoCode        = getHiddenLong(row, visTable, "_Long4");

                // Secondary rows cannot be cleared. Guard must run before any popup is opened.
                if (isReadOnly)
                {
                    // Only these four report IDs refuse read-only rows. In the other listed
                    // reports a read-only row goes on to the checks below.
                    if (repID == 1609 || repID == 1612 || repID == 1610 || repID == 1620)
                    {
                        Presentation.Services.PopupService.Instance.ShowInfo("Information", "Clearing References is available only from the Primary Row. Please select the Primary Row and press F4.", null);
                        return true;
                    }
                }

                // Each case accepts a positive voucher code or a fixed set of negative codes. Any
                // other code returns true with no message, so the key is swallowed silently. IDs
                // without a case go straight to the rights check.
                switch (repID)
                {
                    case 1601:
                        // For example, vchCode 0 returns true here at once, while -1200 and 42
                        // both pass this gate.
                        if (!(vchCode > 0 || vchCode == -1200 || vchCode == -1100)) return true;
                        // Opening Orders references can't be cleared as multi parameter
                        // stock is present
                        if (vchCode == -1200 || vchCode == -1100)
                        {
                            // The block fires only for the two negative codes, with the
                            // multi-parameter stock setting on and an item, param or param filter
                            // present; all three conditions must hold.
                            if (CompSettings.EnableMultiParamStock)
                            {
                                if (!string.IsNullOrWhiteSpace(item) || !string.IsNullOrWhiteSpace(param) || !string.IsNullOrWhiteSpace(paramFilter))
                                {
                                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "Opening Orders Reference can not be cleared as 'Multi Param Stock' feature is enabled. Kindly clear this reference in previous year.", null);
                                    return true;
                                }
                            }
                        }
                        // A processed-by value of 2 is refused with a message, both for real and
                        // negative voucher codes.
                        if (processedBy == 2)
                        {
                            Presentation.Services.PopupService.Instance.ShowInfo("Information", "Unapproved orders cannot be cleared.", null);
                            return true;
                        }
                        break;
                    case 1613:
                        // Here -1900 and -1800 are the only accepted negative codes; -1200 would
                        // return true silently.
                        if (!(vchCode > 0 || vchCode == -1900 || vchCode == -1800)) return true;
                        break;
                    case 1618:
                        if (!(vchCode > 0 || vchCode == -2000)) return true;
                        break;
                    case 1606:
                        if (!(vchCode > 0 || vchCode == -1500 || vchCode == -1400 || vchCode == -1600 || vchCode == -1700)) return true;
                        break;
                    case 1609:
                        // This report accepts the widest set of negative codes, covering both the
                        // 1601 and 1606 sets.
                        if (!(vchCode > 0 || vchCode == -1200 || vchCode == -1100 || vchCode == -1400 || vchCode == -1500 || vchCode == -1600 || vchCode == -1700)) return true;
                        if (processedBy == 2)
                        {
                            Presentation.Services.PopupService.Instance.ShowInfo("Information", "Unapproved orders cannot be cleared.", null);
                            return true;
                        }
                        // Clearing references in this report won't happen if the param
                        // details are not being shown in this report.
                        if (CompSettings.EnableMultiParamStock)
                        {
                            // If resolving the repository or running the query throws, the empty
                            // catch swallows it and the clear continues as if no parameter
                            // existed.
                            try
                            {
                                // The lookup is keyed on the row's third master code (_Long3), not
                                // on the voucher code.
                                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                                if (repo.checkIfParameterExistForReference(long3))
                                {
                                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "Order reference will not be cleared since parameter details are not being shown in this report. Please go to Order-Itemwise report to clear references.", null);
                                    return true;
                                }
                            }
                            catch { }
                        }
                        break;
                    case 1612:
                        if (!(vchCode > 0 || vchCode == -1900 || vchCode == -1800)) return true;
                        break;
                    case 1610:
                        if (!(vchCode > 0 || vchCode == -1500 || vchCode == -1400 || vchCode == -1600 || vchCode == -1700)) return true;
                        break;
                    case 1620:
                        if (!(vchCode > 0 || vchCode == -2000)) return true;
                        if (processedBy == 2)
                        {
                            Presentation.Services.PopupService.Instance.ShowInfo("Information", "Unapproved orders cannot be cleared.", null);
                            return true;
                        }
                        // Clearing references in this report won't happen if the param
                        // details are not being shown in this report.
                        if (CompSettings.EnableMultiParamStock)
                        {
                            try
                            {
                                var repo = ServiceRegistry.Resolve<IInvoiceRepository>();
                                if (repo.checkIfParameterExistForReference(long3))
                                {
                                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "Indent reference will not be cleared since parameter details are not being shown in this report. Please go to Indent-Itemwise report to clear references.", null);
                                    return true;
                                }
                            }
                            catch { }
                        }
                        break;
                }

                // Validate rights to edit/clear the order.
                if (!Domain.Users.Policies.VoucherPolicy.canModify(vchType)())
                {
                    // Reached only when the check returned by canModify for the row's voucher type
                    // fails. Reports without a named word get "Reference" in the message.
                    string voucher;
                    switch (repID)
                    {
                        case 1601: voucher = "Order"; break;
                        case 1613: voucher = "Quotation"; break;
                        case 1618: voucher = "Indent"; break;
                        default: voucher = "Reference"; break;
                    }
                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "You don't have rights to Clear this " + voucher + ".", null);
                    return true;
                }

                FrmCancelRef clearRef;

                {
                    // Null strings are replaced by empty strings before they reach the form;
                    // numeric, date and flag values pass through unchanged.
                    clearRef = new FrmCancelRef(
                        repID,
                        vchCode,         // VchCode
                        ledger,          // Ledger
                        ordTransCode,    // OrdTransCode
                        long3,           // 3rd Master code
                        vchType,         // VchType
                        processedBy,     // ProcessedBy
                        vchDate,         // VchDate
                        narr ?? "",      // Narration
                        ordBy ?? "",     // OrderedBy
                        int3,            // Receipt/Invoice Voucher Type
                        item ?? "",      // Item
                        param ?? "",     // Param
                        paramFilter ?? "", // Param Filter
                        validDate ?? "", // Valid/Due Date
                        long3Caption ?? "",// Long3 caption
                        IsReadLock,
                        pendQty,         // Pending Qty
                        memoCode         // MemoCode
                    );
                }

                // FrmCancelRef goes through the same popup, close-handler and wait-loop sequence
                // as the clear-date dialog.
                clearRef.SetPopupMode();
                bool isComplete = false;
                bool wasSaved = false;
                clearRef.RequestClose += (sender, saved) =>
                {
                    Presentation.Services.PopupService.Instance.Close();
                    wasSaved = saved;
                    isComplete = true;
                };
                Presentation.Services.PopupService.Instance.Show(clearRef);

                // Wait for the popup to close
                while (!isComplete)
                {
                    // Blocks here, pumping the dispatcher, until the RequestClose handler marks
                    // the popup complete.
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new System.Action(() => { }));
                }

                // The modified and pending-refresh flags are set after a save even when the reload
                // is suppressed.
                if (wasSaved && _viewModel != null)
                {
                    _viewModel.SubReportDataModified = true;
                    _pendingParentRefresh = true;

                    if (!chkDontRefreshRep.IsChecked.GetValueOrDefault() && _viewModel.RepOptionsVM != null)
                    {
                        // The row index is captured before the reload starts; the lambda passed to
                        // LoadDataAsync puts it back into _lastFocusedRowIndex and calls
                        // restoreFocusToGrid.
                        int savedRowIndex = getCurrentRowIndex();
                        _viewModel.LoadDataAsync(_viewModel.RepOptionsVM, null, () =>
                        {
                            // A negative index means no row was current, so focus is left alone.
                            if (savedRowIndex >= 0)
                            {
                                _lastFocusedRowIndex = savedRowIndex;
                                restoreFocusToGrid();
                            }
                        }, null);
                    }
                }
                // Reached after a save or a cancel alike; both count as handling the key.
                return true;
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error in F4 Clear Reference action: " + ex.Message, null);
                // Errors from the popup or the reload are shown with their message and still count
                // as handled.
                return true;
            }
        }

        /// <summary>
        /// Opens the Cancel Reference popup for the given row info.
        /// </summary>
        private bool openCancelRefPopup(Controller.DTOs.SROnEnterInfoDTO info, int repID)
        {
            // Every path of this method, including the rights refusal and the error path, returns
            // true.
            try
            {
                // Policy check
                if (!Domain.Users.Policies.VoucherPolicy.canModify(info.Int1)())
                {
                    // The rights check is made on info.Int1, before the alternative voucher type
                    // below is chosen.
                    Presentation.Services.PopupService.Instance.ShowInfo("Information", "You don't have rights to Modify.", null);
                    return true;
                }

                // For VchCode -1300 a non-zero Int2 takes the place of Int1: Int1 5 with Int2 7
                // gives 7, while Int2 0 keeps 5. Any other VchCode always uses Int1.
                int vchType = (info.VchCode == -1300 && info.Int2 != 0) ? info.Int2 : info.Int1;

                // The info fields are placed in the same constructor slots as the hidden columns
                // in the F4 path; Int2 is also passed as the processed-by value.
                var clearRef = new FrmCancelRef(
                    repID,
                    info.VchCode,      // VchCode
                    info.Long1,        // Ledger
                    info.Long2,        // OrdTransCode
                    info.Long3,        // 3rd Master code
                    vchType,           // VchType
                    info.Int2,         // ProcessedBy
                    info.Date1,        // VchDate
                    info.Str1 ?? "",   // Narration
                    info.Str2 ?? "",   // OrderedBy
                    info.Int3,         // Receipt/Invoice VchType
                    info.Str3 ?? "",   // Item
                    info.Str4 ?? "",   // Param
                    info.Str5 ?? "",   // Param Filter
                    info.Str6 ?? "",   // Valid/Due Date
                    info.Str7 ?? "",   // Long3 caption
                    info.Bool1,        // IsReadLock
                    info.D1,           // Pending Qty
                    info.Long4         // MemoCode
                );

                clearRef.SetPopupMode();
                bool isComplete = false;
                bool wasSaved = false;
                clearRef.RequestClose += (sender, saved) =>
                {
                    Presentation.Services.PopupService.Instance.Close();
                    wasSaved = saved;
                    isComplete = true;
                };
                Presentation.Services.PopupService.Instance.Show(clearRef);

                // Same dispatcher wait as the other popups; the loop ends only once the close
                // handler has run.
                while (!isComplete)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new System.Action(() => { }));
                }

                if (wasSaved)
                {
                    // Without report options, neither flag is set and no reload happens, even
                    // after a save.
                    if (_viewModel?.RepOptionsVM != null)
                    {
                        _viewModel.SubReportDataModified = true;
                        _pendingParentRefresh = true;
                        if (!chkDontRefreshRep.IsChecked.GetValueOrDefault())
                        {
                            // The current row index is captured now and restored by the lambda
                            // once the reload calls it, but only when it is not negative.
                            int savedRowIndex = getCurrentRowIndex();
                            _viewModel.LoadDataAsync(_viewModel.RepOptionsVM, null, () =>
                            {
                                if (savedRowIndex >= 0)
                                {
                                    _lastFocusedRowIndex = savedRowIndex;
                                    restoreFocusToGrid();
                                }
                            }, null);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error opening Clear Reference: " + ex.Message, null);
                return true;
            }
        }

        /// <summary>
        /// F4 handler for ledger reports opened with reconciliation on. It collects the voucher
        /// code, ledger type, reconcile flag, narration and revision date of one or more rows, asks
        /// once for a new reconcile flag and remarks, and writes those values to every collected
        /// row. Returns false when the report does not qualify or no row has a voucher code.
        /// </summary>
        private bool actionOnKeyDownLedgerReconcile()
        {
            try
            {
                var repOpt = _viewModel?.RepOptionsVM?.RepOpt;
                // All three conditions must hold: options present, ReconcileLedger set and
                // LedgerType 0; otherwise the key is passed on.
                if (repOpt == null || !repOpt.ReconcileLedger || repOpt.LedgerType != 0) return false;
                int repID = repOpt.RepID;

                // Build list of (VchCode, Int1, Bool1, Str1 narration, Date1 revDate) tuples — single or multi-row
                var multiSelRows = ReportDataGrid.SelectedItems;
                // Two or more selected rows use the batch branch; otherwise the single selected or
                // current row is used.
                bool isMultiRecon = multiSelRows != null && multiSelRows.Count > 1;
                var pairs = new System.Collections.Generic.List<(long VchCode, int LedType, bool ReconEntry, string Narration, System.DateTime RevDate)>();
                System.Data.DataTable reconVisTable = null;
                if (isMultiRecon)
                {
                    foreach (var item in multiSelRows)
                    {
                        if (item is System.Data.DataRowView rr)
                        {
                            if (reconVisTable == null) reconVisTable = rr.DataView.Table;
                            long vc = getHiddenLong(rr, reconVisTable, "_VchCode");
                            // Rows without a voucher code are left out of the batch and do not
                            // stop the others.
                            if (vc == 0) continue;
                            int lt = getHiddenInt(rr, reconVisTable, "_Int1");
                            bool re = getHiddenBool(rr, reconVisTable, "_Bool1");
                            string nc = getHiddenString(rr, reconVisTable, "_Str1") ?? "";
                            System.DateTime rv = getHiddenDate(rr, reconVisTable, "_Date1");
                            pairs.Add((vc, lt, re, nc, rv));
                        }
                    }
                }
                else
                {
                    System.Data.DataRowView so = (ReportDataGrid.SelectedItem ?? ReportDataGrid.CurrentItem) as System.Data.DataRowView;
                    if (so == null) return false;
                    reconVisTable = so.DataView.Table;
                    long vSo = getHiddenLong(so, reconVisTable, "_VchCode");
                    // A single row without a voucher code passes the key on instead of opening the
                    // popup.
                    if (vSo == 0) return false;
                    int lSo = getHiddenInt(so, reconVisTable, "_Int1");
                    bool rSo = getHiddenBool(so, reconVisTable, "_Bool1");
                    string nSo = getHiddenString(so, reconVisTable, "_Str1") ?? "";
                    System.DateTime rvSo = getHiddenDate(so, reconVisTable, "_Date1");
                    pairs.Add((vSo, lSo, rSo, nSo, rvSo));
                }

                // Reached when a multi-selection held only rows without a voucher code, or no
                // DataRowView rows at all.
                if (pairs.Count == 0) return false;

                var recoWin = new Presentation.Views.FrmLedgerReconcile();
                // The popup is opened with the first collected row's narration, even when several
                // rows are selected.
                recoWin.SetData(true, pairs[0].Narration ?? "");

                bool isComplete = false;
                bool wasSaved = false;
                recoWin.RequestClose += (sender, saved) =>
                {
                    Presentation.Services.PopupService.Instance.Close();
                    wasSaved = saved;
                    isComplete = true;
                };
                Presentation.Services.PopupService.Instance.Show(recoWin);

                while (!isComplete)
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                        System.Windows.Threading.DispatcherPriority.Background,
                        new System.Action(() => { }));
                }

                // A cancelled popup writes nothing and skips the reload, but the key still counts
                // as handled.
                if (!wasSaved) return true;

                // The same flag and remarks from the popup are applied to every collected row.
                bool newRecon = recoWin.ReconcileEntry;
                string newRemarks = recoWin.Remarks;
                // Report 19 maps to table value 1 and every other report to 17.
                int repTable = repID == 19 ? 1 : 17;

                // Apply saved values to all selected rows
                foreach (var p in pairs)
                {
                    // A failure on one row is shown, and the other rows are still updated and the
                    // report still refreshes.
                    try
                    {
                        // Each row keeps its own voucher code, ledger type and revision date; only
                        // the flag and remarks are shared.
                        updateReconStatusInLedger(newRecon, newRemarks, p.VchCode, p.LedType, repTable, p.RevDate);
                    }
                    catch (System.Exception ex)
                    {
                        Presentation.Services.PopupService.Instance.ShowError("Reconcile Entry", ex.Message, null);
                    }
                }

                // Refresh data
                if (_viewModel?.RepOptionsVM != null)
                {
                    // The reload here runs whenever options exist, without consulting the
                    // don't-refresh checkbox, and restores the captured row index when it is not
                    // negative.
                    int savedRowIndex = getCurrentRowIndex();
                    _viewModel.LoadDataAsync(_viewModel.RepOptionsVM, null, () =>
                    {
                        if (savedRowIndex >= 0)
                        {
                            _lastFocusedRowIndex = savedRowIndex;
                            restoreFocusToGrid();
                        }
                    }, null);
                }
                // Returns true after the updates whether or not any row update failed, because
                // failures were already shown one by one.
                return true;
            }
            catch (Exception ex)
            {
                Presentation.Services.PopupService.Instance.ShowError("Error", "Error in F4 Reconcile Entry action: " + ex.Message, null);
                return true;
            }
        }
    }
}
