/*
 * Reacts to changes in report-option choices on the report options control. The main dispatcher
 * routes a second custom-action choice to per-report handlers, keyed by the current report's ID.
 * Those handlers update the shared RepOpt model and show or hide option controls by OptionId. A
 * group of mode handlers switches between month, quarter and date ranges, and some recompute
 * dates. copyData snapshots every option control, builds a dialog over the same view model,
 * restores the snapshot, delegates the copy, then adjusts fields for certain reports. Two event
 * handlers wire lookup controls to their popup lists and let a button pick a folder path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Presentation.ViewModels.Reports;
using Presentation.Controls;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// Stores the new choice in CustomAction2Value, then checks report IDs in a fixed order;
        /// the first match handles the choice and returns. The order matters because the
        /// stored-format step can rewrite RepID, which changes which later checks match. Reports
        /// that match nothing fall through to the generic detail/summary handling at the end.
        /// </summary>
        private void handleCustomAction2Change(int sumChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.CustomAction2Value = sumChs;
            // This report is matched on tmpOrgRepID rather than RepID, so it applies whatever
            // RepID currently holds.
            if (_repOptionsVM.RepOpt.tmpOrgRepID == 1837)
            {
                if (sumChs == 2)
                {
                    // Choice 2 turns Bool1, Bool2 and controls 400 and 401 on, but not during the
                    // initial load, so values loaded at startup are left as they are.
                    if (!_isInitialLoad)
                    {
                        _repOptionsVM.RepOpt.Bool1 = true;
                        _repOptionsVM.RepOpt.Bool2 = true;
                        var addDetailsCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
                        var showGroupedMasterCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 401);
                        if (addDetailsCtrl != null)
                            addDetailsCtrl.BoolValue = true;
                        if (showGroupedMasterCtrl != null)
                            showGroupedMasterCtrl.BoolValue = true;
                    }
                    // Picking choice 2 while CustomAction1Value is 1 moves it to 3. For example,
                    // CA1=1 and CA2=2 give CA1=3 before handleProfitabilityMasterChsChange runs
                    // with 3.
                    if (_repOptionsVM.RepOpt.CustomAction1Value == 1)
                        _repOptionsVM.RepOpt.CustomAction1Value = 3;
                }
                else
                {
                    // Any choice other than 2 clears Bool1 and control 400 and resets the label
                    // text in both the model and the control.
                    _repOptionsVM.RepOpt.Bool1 = false;
                    _repOptionsVM.RepOpt.strBool1 = "Show Item Details ?";
                    var addDetailsCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
                    if (addDetailsCtrl != null)
                    {
                        addDetailsCtrl.Label = "Show Item Details ?";
                        addDetailsCtrl.BoolValue = false;
                    }
                }
                // Runs for every choice on this report, after CustomAction1Value may have changed,
                // so the master-choice handling sees the adjusted value.
                handleProfitabilityMasterChsChange(_repOptionsVM.RepOpt.CustomAction1Value);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 75)
            {
                _repOptionsVM.RepOpt.Int1 = sumChs;
                // Int1 keeps the raw choice, while ReportDateMode maps it: 1→0, 2→1, 3→2 and
                // anything else→0. Options 1 and 2 show for choice 1, 262 and 266 for choice 2,
                // and 298 and 299 for choice 3. Any other choice hides all six.
                _repOptionsVM.RepOpt.ReportDateMode = sumChs == 2 ? 1 : (sumChs == 3 ? 2 : 0);
                bool isDateMode = sumChs == 1;
                bool isMonthMode = sumChs == 2;
                bool isQuarterMode = sumChs == 3;
                setOptionVisibility(1, isDateMode);
                setOptionVisibility(2, isDateMode);
                setOptionVisibility(262, isMonthMode);
                setOptionVisibility(266, isMonthMode);
                setOptionVisibility(298, isQuarterMode);
                setOptionVisibility(299, isQuarterMode);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1157)
            {
                _repOptionsVM.RepOpt.Int3 = sumChs;
                // Control 251 is visible only for choice 2. If that control is not among
                // OptionControls, only Int3 is updated.
                var billByCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                if (billByCtrl != null)
                    billByCtrl.IsVisible = sumChs == 2;
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1156 || _repOptionsVM.RepOpt.RepID == 1158)
            {
                _repOptionsVM.RepOpt.Int2 = sumChs;
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 120)
            {
                handleApprovalCA2Change(sumChs);
                return;
            }
            // Matches on either RepID or tmpOrgRepID. The choice itself is kept only in
            // CustomAction2Value, and the view model rebuilds its audit-trail controls.
            if (_repOptionsVM.RepOpt.RepID == 142 || _repOptionsVM.RepOpt.tmpOrgRepID == 142)
            {
                _repOptionsVM.refreshAuditTrailControls();
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1065 || _repOptionsVM.RepOpt.RepID == 1066 || _repOptionsVM.RepOpt.RepID == 1067)
            {
                handleCriticalLevelMCChsChange(sumChs);
                return;
            }
            // Stored format options apply only when no option control with OptionId 616 exists.
            // The format whose FormatChoice equals sumChs replaces CsrName, RepID and the sorting
            // and list-view flags, then its InitializeOptions callback runs against RepOpt. If
            // that format carries its own option list, the form is rebuilt through showFormScrRep
            // and handling stops. If no format matches, or it has no options, control continues
            // below with a possibly changed RepID.
            bool hasCA2InOptionControls = _repOptionsVM.OptionControls?.Any(c => c.OptionId == 616) ?? false;
            var formatOptions = _repOptionsVM.RepOpt.StoredFormatOptions;
            if (!hasCA2InOptionControls && formatOptions != null && formatOptions.Count > 0)
            {
                var selectedFormat = formatOptions.FirstOrDefault(f => f.FormatChoice == sumChs);
                if (selectedFormat != null)
                {
                    _repOptionsVM.RepOpt.CsrName = selectedFormat.CsrName;
                    _repOptionsVM.RepOpt.RepID = selectedFormat.RepID;
                    _repOptionsVM.RepOpt.lvwAllowSorting = selectedFormat.AllowSorting;
                    _repOptionsVM.RepOpt.ShowOnLV = selectedFormat.ShowOnLV;
                    selectedFormat.InitializeOptions?.Invoke(_repOptionsVM.RepOpt);
                    if (selectedFormat.Options != null && selectedFormat.Options.Count > 0)
                    {
                        _repOptionsVM.showFormScrRep(selectedFormat.Options.ToList(), _repOptionsVM.RepOpt, selectedFormat.RepID);
                        return;
                    }
                }
            }
            // CustomActionType 7 is checked after the format step. Report 10 gets the
            // payment/receipt type handler and every other report the party-choice handler.
            if (_repOptionsVM.RepOpt.CustomActionType == 7)
            {
                if (_repOptionsVM.RepOpt.RepID == 10)
                    handleColPymtRcptRepType(sumChs);
                else
                    handleColAccRegPartyChs(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 63 || _repOptionsVM.RepOpt.RepID == 80)
            {
                handleSettlementDetailsModeChange(sumChs);
                return;
            }
            // For this group, choice 1 gives RepID 213 and choice 2 gives RepID 215, both with the
            // same FIFO cursor name. Any other choice leaves RepID and CsrName unchanged.
            if (_repOptionsVM.RepOpt.RepID == 213 || _repOptionsVM.RepOpt.RepID == 215 || _repOptionsVM.RepOpt.RepID == 214)
            {
                switch (sumChs)
                {
                    case 1:
                        _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        _repOptionsVM.RepOpt.RepID = 213;
                        break;
                    case 2:
                        _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        _repOptionsVM.RepOpt.RepID = 215;
                        break;
                }
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 50 || _repOptionsVM.RepOpt.RepID == 55)
            {
                handleMonthlySummaryFormatChange(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1051 || _repOptionsVM.RepOpt.RepID == 1056)
            {
                handleInvMonthlySummaryFormatChange(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 152 || _repOptionsVM.RepOpt.RepID == 155)
            {
                handleCCMonthlySummaryFormatChange(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 66 || _repOptionsVM.RepOpt.RepID == 71)
            {
                handleAgeingFIFOPartyChsChange(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1064)
            {
                handleStockAgeingFIFOItemChsChange(sumChs);
                return;
            }
            if (_repOptionsVM.RepOpt.RepID == 1101 || _repOptionsVM.RepOpt.RepID == 1102)
            {
                handleBatchDateModeChange(sumChs);
                return;
            }
            // Report 1810 keeps only the CustomAction2Value stored at the top and skips the
            // generic handling below.
            if (_repOptionsVM.RepOpt.RepID == 1810)
                return;
            // Generic path: choice 1 is detail (CSR_BillsRecPay, BillDetails true) and choice 2 is
            // summary (CSR_BillsRecPaySum, BillDetails false). Only reports 216 and 217 flip
            // RepID, so RepID 216 with choice 2 becomes 217. Other choices change neither field,
            // but the visibility steps below still run.
            bool isDoubleColumnReport = (_repOptionsVM.RepOpt.RepID == 216 || _repOptionsVM.RepOpt.RepID == 217);
            switch (sumChs)
            {
                case 1:
                    _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay";
                    _repOptionsVM.RepOpt.BillDetails = true;
                    if (isDoubleColumnReport)
                        _repOptionsVM.RepOpt.RepID = 216;
                    break;
                case 2:
                    _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPaySum";
                    _repOptionsVM.RepOpt.BillDetails = false;
                    if (isDoubleColumnReport)
                        _repOptionsVM.RepOpt.RepID = 217;
                    break;
            }
            // The entry-status dropdown is told whether summary mode (choice 2) is active.
            updateEntryStatusDropdown(sumChs == 2);
            // Option 351 is hidden only when CustomAction1Value is 3 and summary is chosen. CA1=3
            // with choice 2 hides it; CA1=1 with choice 2 shows it.
            bool isSummaryWithDateFilter = (_repOptionsVM.RepOpt.CustomAction1Value == 3 && sumChs == 2);
            setOptionVisibility(351, !isSummaryWithDateFilter);
            // Summary mode hides options 402, 407, 154, 105 and 104; any other choice shows them.
            bool isSummaryMode = (sumChs == 2);
            setOptionVisibility(402, !isSummaryMode);
            setOptionVisibility(407, !isSummaryMode);
            setOptionVisibility(154, !isSummaryMode);
            setOptionVisibility(105, !isSummaryMode);
            setOptionVisibility(104, !isSummaryMode);
        }

        /// <summary>
        /// Stores the choice in Int2. Choice 1 hides 257, shows 278 and sets AllowAllUsers; choice
        /// 2 does the reverse. Option 272 is shown in both cases, and any other value changes only
        /// Int2. The passed control is made visible for every choice when it is not null.
        /// </summary>
        private void handleSettlementDetailsTypeChange(int masterChs, RepOptionControlInfo customAction2Control)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.Int2 = masterChs;
            switch (masterChs)
            {
                case 1:
                    setOptionVisibility(257, false);
                    setOptionVisibility(278, true);
                    setOptionVisibility(272, true);
                    _repOptionsVM.RepOpt.AllowAllUsers = true;
                    break;
                case 2:
                    setOptionVisibility(257, true);
                    setOptionVisibility(278, false);
                    setOptionVisibility(272, true);
                    _repOptionsVM.RepOpt.AllowAllUsers = false;
                    break;
            }
            if (customAction2Control != null)
                customAction2Control.IsVisible = true;
        }

        /// <summary>
        /// Uses the same visibility and user rules as handleSettlementDetailsTypeChange but stores
        /// the choice in Int1. MasterRange is derived from it: choice 2 gives 1, and any other
        /// value gives 2.
        /// </summary>
        private void handleSettlementSummaryTypeChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.Int1 = masterChs;
            _repOptionsVM.RepOpt.MasterRange = masterChs == 2 ? 1 : 2;
            switch (masterChs)
            {
                case 1:
                    setOptionVisibility(257, false);
                    setOptionVisibility(278, true);
                    setOptionVisibility(272, true);
                    _repOptionsVM.RepOpt.AllowAllUsers = true;
                    break;
                case 2:
                    setOptionVisibility(257, true);
                    setOptionVisibility(278, false);
                    setOptionVisibility(272, true);
                    _repOptionsVM.RepOpt.AllowAllUsers = false;
                    break;
            }
        }

        /// <summary>
        /// Choice 1 is month mode: ReportDateMode 1 with options 262 and 266 shown. Any other value
        /// is quarter mode: ReportDateMode 2 with 298 and 299 shown instead.
        /// </summary>
        private void handleRCMPaidVsClaimedModeChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            bool isMonthMode = masterChs == 1;
            _repOptionsVM.RepOpt.ReportDateMode = isMonthMode ? 1 : 2;
            setOptionVisibility(262, isMonthMode);
            setOptionVisibility(266, isMonthMode);
            setOptionVisibility(298, !isMonthMode);
            setOptionVisibility(299, !isMonthMode);
        }

        /// <summary>
        /// Uses the same month/quarter rule, toggling option 253 for month mode and 265 for quarter
        /// mode.
        /// </summary>
        private void handleIMSFilingModeChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            bool isMonthMode = masterChs == 1;
            _repOptionsVM.RepOpt.ReportDateMode = isMonthMode ? 1 : 2;
            setOptionVisibility(253, isMonthMode);
            setOptionVisibility(265, !isMonthMode);
        }

        /// <summary>
        /// Choice 1 is month mode and any other value is quarter mode. The mode is mirrored into
        /// ReportDateMode and Text10Len, and StartDate, EndDate and the month names are recomputed
        /// for the current financial year.
        /// </summary>
        private void handleReconBooks3B2A2BModeChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            bool isMonthMode = masterChs == 1;
            _repOptionsVM.RepOpt.ReportDateMode = isMonthMode ? 1 : 2;
            _repOptionsVM.RepOpt.Text10Len = isMonthMode ? 1 : 2;
            if (isMonthMode)
            {
                // Only the start date of StartMonth's range and the end date of EndMonth's range
                // are kept. Month names come from converting each financial month number with the
                // company's beginning date.
                Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(_repOptionsVM.RepOpt.StartMonth, Controller.Constants.CompSettings.CurFY, out DateTime startDate, out DateTime _);
                Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(_repOptionsVM.RepOpt.EndMonth, Controller.Constants.CompSettings.CurFY, out _, out DateTime endDate);
                _repOptionsVM.RepOpt.StartDate = startDate;
                _repOptionsVM.RepOpt.EndDate = endDate;
                var otherServices = new Controller.Helpers.OtherServices();
                _repOptionsVM.RepOpt.StartMonthName = otherServices.GetFullMonthStr(Controller.Helpers.CommonFnc.Fin2ActualMonth(_repOptionsVM.RepOpt.StartMonth, Controller.Constants.CompSettings.BegDate, 0), 0);
                _repOptionsVM.RepOpt.EndMonthName = otherServices.GetFullMonthStr(Controller.Helpers.CommonFnc.Fin2ActualMonth(_repOptionsVM.RepOpt.EndMonth, Controller.Constants.CompSettings.BegDate, 0), 0);
            }
            else
            {
                // Quarters become financial month numbers, with values below 1 treated as 1. Start
                // quarter 2 gives (2-1)*3+1 = 4 and end quarter 3 gives 9. Both are written back
                // to StartMonth and EndMonth so the month fields match the quarter selection.
                int startMonth = (Math.Max(_repOptionsVM.RepOpt.StartQuarter, 1) - 1) * 3 + 1;
                int endMonth = Math.Max(_repOptionsVM.RepOpt.EndQuarter, 1) * 3;
                _repOptionsVM.RepOpt.StartMonth = startMonth;
                _repOptionsVM.RepOpt.EndMonth = endMonth;
                Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(startMonth, Controller.Constants.CompSettings.CurFY, out DateTime startDate, out DateTime _);
                Controller.Helpers.CommonFnc.GetFinMonthStartDateEndDate(endMonth, Controller.Constants.CompSettings.CurFY, out _, out DateTime endDate);
                _repOptionsVM.RepOpt.StartDate = startDate;
                _repOptionsVM.RepOpt.EndDate = endDate;
                var otherServices = new Controller.Helpers.OtherServices();
                _repOptionsVM.RepOpt.StartMonthName = otherServices.GetFullMonthStr(Controller.Helpers.CommonFnc.Fin2ActualMonth(startMonth, Controller.Constants.CompSettings.BegDate, 0), 0);
                _repOptionsVM.RepOpt.EndMonthName = otherServices.GetFullMonthStr(Controller.Helpers.CommonFnc.Fin2ActualMonth(endMonth, Controller.Constants.CompSettings.BegDate, 0), 0);
                // TopLabel1 is built only in quarter mode, from the two quarter names and the
                // financial-year string.
                _repOptionsVM.RepOpt.TopLabel1 = " From " + Controller.Helpers.CommonFnc.QuarterNo2Name(_repOptionsVM.RepOpt.StartQuarter) + " To " + Controller.Helpers.CommonFnc.QuarterNo2Name(_repOptionsVM.RepOpt.EndQuarter) + " (" + Controller.Helpers.CommonFnc.GetFinYrStr() + ")";
            }
            // Uses the same visibility pairs as handleRCMPaidVsClaimedModeChange: 262 and 266 for
            // month mode, 298 and 299 for quarter mode.
            setOptionVisibility(262, isMonthMode);
            setOptionVisibility(266, isMonthMode);
            setOptionVisibility(298, !isMonthMode);
            setOptionVisibility(299, !isMonthMode);
        }

        /// <summary>
        /// Choice 1 sets Bool1 and hides option 277; choice 2 clears Bool1 and shows 277. Other
        /// values change nothing.
        /// </summary>
        private void handleSettlementDetailsModeChange(int modeChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            switch (modeChs)
            {
                case 1:
                    _repOptionsVM.RepOpt.Bool1 = true;
                    setOptionVisibility(277, false);
                    break;
                case 2:
                    _repOptionsVM.RepOpt.Bool1 = false;
                    setOptionVisibility(277, true);
                    break;
            }
        }

        /// <summary>
        /// Only records the choice in Int1; no controls change visibility.
        /// </summary>
        private void handlePANAuditModeChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.Int1 = masterChs;
        }

        /// <summary>
        /// Copies option values through a frmRepOptionsDialog built on the same view model. Every
        /// control's values, visibility and enabled state are snapshotted by OptionId before the
        /// dialog is constructed and written back right after. This way the controls hold their
        /// earlier state whatever the constructor does. Returns the dialog's result, error message
        /// and failed index after report-specific adjustments.
        /// </summary>
        internal bool copyData(out string errMsg, out int failedIndex)
        {
            if (_repOptionsVM?.RepOpt != null && _selectedAccCodes != null)
            {
                // Account range 4 copies the selected codes into a new list, so later changes to
                // _selectedAccCodes do not reach RepOpt. This is skipped when RepOpt or the
                // selected codes are null.
                if (_repOptionsVM.RepOpt.AccRange == 4)
                {
                    _repOptionsVM.RepOpt.AccRangeSelectedCol = new List<long>(_selectedAccCodes);
                }
            }
            Dictionary<int, string> savedStringValues = new Dictionary<int, string>();
            Dictionary<int, bool> savedBoolValues = new Dictionary<int, bool>();
            Dictionary<int, int> savedIntValues = new Dictionary<int, int>();
            Dictionary<int, double> savedDoubleValues = new Dictionary<int, double>();
            Dictionary<int, bool> savedVisibility = new Dictionary<int, bool>();
            Dictionary<int, bool> savedEnabled = new Dictionary<int, bool>();
            if (_repOptionsVM?.OptionControls != null)
            {
                savedStringValues = new Dictionary<int, string>();
                savedBoolValues = new Dictionary<int, bool>();
                savedIntValues = new Dictionary<int, int>();
                savedDoubleValues = new Dictionary<int, double>();
                
                foreach (var controlInfo in _repOptionsVM.OptionControls)
                {
                    // Option 265 holds a quarter as text. The names Ist to IVth map to 1 to 4 and
                    // are written into IntValue before the snapshot; for example " IIIrd " trims
                    // to IIIrd, which gives 3. Unrecognised text leaves IntValue as it was.
                    if (controlInfo.OptionId == 265 && !string.IsNullOrEmpty(controlInfo.StringValue))
                    {
                        int qtrNum = 0;
                        string qtrName = controlInfo.StringValue.Trim();
                        switch (qtrName)
                        {
                            case "Ist": qtrNum = 1; break;
                            case "IInd": qtrNum = 2; break;
                            case "IIIrd": qtrNum = 3; break;
                            case "IVth": qtrNum = 4; break;
                        }
                        if (qtrNum > 0 && controlInfo.IntValue != qtrNum)
                            controlInfo.IntValue = qtrNum;
                    }
                    
                    // Assigning through the indexer means a repeated OptionId keeps the last
                    // control's values, and on restore every control with that id receives them.
                    savedStringValues[controlInfo.OptionId] = controlInfo.StringValue;
                    savedBoolValues[controlInfo.OptionId] = controlInfo.BoolValue;
                    savedIntValues[controlInfo.OptionId] = controlInfo.IntValue;
                    savedDoubleValues[controlInfo.OptionId] = controlInfo.DoubleValue;
                    savedVisibility[controlInfo.OptionId] = controlInfo.IsVisible;
                    savedEnabled[controlInfo.OptionId] = controlInfo.IsEnabled;
                }
            }
            frmRepOptionsDialog dlg = new frmRepOptionsDialog(_repOptionsVM, true);
            if (_repOptionsVM?.OptionControls != null && savedStringValues != null)
            {
                foreach (var controlInfo in _repOptionsVM.OptionControls)
                {
                    // Each property is assigned only when it differs from the saved value, so
                    // unchanged controls get no setter calls.
                    if (savedStringValues.TryGetValue(controlInfo.OptionId, out string savedString))
                        if (controlInfo.StringValue != savedString)
                            controlInfo.StringValue = savedString;
                    
                    if (savedBoolValues.TryGetValue(controlInfo.OptionId, out bool savedBool))
                        if (controlInfo.BoolValue != savedBool)
                            controlInfo.BoolValue = savedBool;
                    
                    if (savedIntValues.TryGetValue(controlInfo.OptionId, out int savedInt))
                        if (controlInfo.IntValue != savedInt)
                            controlInfo.IntValue = savedInt;
                    
                    if (savedDoubleValues.TryGetValue(controlInfo.OptionId, out double savedDouble))
                        if (controlInfo.DoubleValue != savedDouble)
                            controlInfo.DoubleValue = savedDouble;
                    
                    if (savedVisibility.TryGetValue(controlInfo.OptionId, out bool savedVis))
                        if (controlInfo.IsVisible != savedVis)
                            controlInfo.IsVisible = savedVis;
                    
                    if (savedEnabled.TryGetValue(controlInfo.OptionId, out bool savedEn))
                        if (controlInfo.IsEnabled != savedEn)
                            controlInfo.IsEnabled = savedEn;
                }
            }

            // For report 1470 the two temporary type fields are saved before the copy. They are
            // restored afterwards only if the copy left them at 0 and the saved value was nonzero.
            int savedTmpRecType = 0;
            int savedTmpMasterType = 0;
            if (_repOptionsVM?.RepOpt?.RepID == 1470)
            {
                savedTmpRecType = _repOptionsVM.RepOpt.tmpRecType1;
                savedTmpMasterType = _repOptionsVM.RepOpt.tmpMasterType1;
            }

            // The dialog does the actual copy; its result is held and returned only after the
            // fixups below.
            bool result = dlg.copyData(out errMsg, out failedIndex);

            // For report 75, a positive CustomAction1Value becomes the voucher type and sub ID. A
            // positive CustomAction2Value sets Int1 and ReportDateMode with the same mapping as in
            // handleCustomAction2Change. Unless Bool7 is set, the title and caption depend on
            // whether tmpVchType equals VoucherConstants.PURCHASE.
            if (_repOptionsVM?.RepOpt?.RepID == 75)
            {
                var repOpt = _repOptionsVM.RepOpt;
                if (repOpt.CustomAction1Value > 0)
                {
                    repOpt.tmpVchType = repOpt.CustomAction1Value;
                    repOpt.RepSubID = repOpt.CustomAction1Value;
                }
                if (repOpt.CustomAction2Value > 0)
                {
                    repOpt.Int1 = repOpt.CustomAction2Value;
                    repOpt.ReportDateMode = repOpt.Int1 == 2 ? 1 : (repOpt.Int1 == 3 ? 2 : 0);
                }
                if (!repOpt.Bool7)
                {
                    repOpt.RepTitle = repOpt.tmpVchType == VoucherConstants.PURCHASE ? "Cash / Credit Purchase Summary" : "Cash / Credit Sales Summary";
                    repOpt.Caption = repOpt.RepTitle;
                }
            }
            // Report 120 maps choices to internal codes: CA1 1→Int1 2 and 2→Int1 1; CA2 1→2, 2→1,
            // 3→4 and 4→5. Other values leave Int1 and Int2 alone. Bool2 is true only when Int1 is
            // 2 and Int2 is not 2; for example CA1=1 and CA2=3 give Int1 2 and Int2 4, so Bool2 is
            // true.
            if (_repOptionsVM?.RepOpt?.RepID == 120)
            {
                var repOpt = _repOptionsVM.RepOpt;
                if (repOpt.CustomAction1Value == 1)
                    repOpt.Int1 = 2;
                else if (repOpt.CustomAction1Value == 2)
                    repOpt.Int1 = 1;
                switch (repOpt.CustomAction2Value)
                {
                    case 1: repOpt.Int2 = 2; break;
                    case 2: repOpt.Int2 = 1; break;
                    case 3: repOpt.Int2 = 4; break;
                    case 4: repOpt.Int2 = 5; break;
                }
                bool isApprovedMode = (repOpt.Int1 == 2);
                bool isQuarterRange = (repOpt.Int2 == 2);
                repOpt.Bool2 = (isApprovedMode && !isQuarterRange);
            }
            if (_repOptionsVM?.RepOpt?.RepID == 1470)
            {
                if (_repOptionsVM.RepOpt.tmpRecType1 == 0 && savedTmpRecType != 0)
                    _repOptionsVM.RepOpt.tmpRecType1 = savedTmpRecType;
                if (_repOptionsVM.RepOpt.tmpMasterType1 == 0 && savedTmpMasterType != 0)
                    _repOptionsVM.RepOpt.tmpMasterType1 = savedTmpMasterType;
            }
            return result;
        }

        /// <summary>
        /// Loaded handler for a QuaraNex lookup whose Tag is its RepOptionControlInfo. It finds the
        /// sibling Popup in the same Grid that wraps a ListBox in a Border, and returns without
        /// changes if none is found. It then configures the lookup and a new CBrHelp1 from the
        /// control's RecType and MasterType.
        /// </summary>
        private void MasterQuaraNex_Loaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is QuaraNex quaraNex)) return;
            if (!(quaraNex.Tag is RepOptionControlInfo controlInfo)) return;
            var parentGrid = quaraNex.Parent as Grid;
            if (parentGrid == null) return;
            Popup popup = null;
            ListBox listBox = null;
            // If the Grid has several Popup children, the last one is kept as popup.
            foreach (var child in parentGrid.Children)
            {
                if (child is Popup p)
                {
                    popup = p;
                    if (popup.Child is Border b && b.Child is ListBox lb)
                        listBox = lb;
                }
            }
            if (listBox == null) return;
            quaraNex.BoxType = 5;
            quaraNex.MaxElmt = 100;
            quaraNex.ShowListAtStartup = true;
            quaraNex.MasterType = controlInfo.MasterType;
            quaraNex.AutoResizeList = true;
            var CBrHelp1 = new CBrHelp1();
            CBrHelp1.MaxElmt = 100;
            CBrHelp1.ShowAllMasters = false;
            CBrHelp1.RecType = controlInfo.RecType;
            quaraNex.RecType = controlInfo.RecType;
            quaraNex.MasterType = controlInfo.MasterType;
            // Only option 660 gets the EntryDone handler.
            if (controlInfo.OptionId == 660)
                quaraNex.EntryDone += MasterQuaraNex_EntryDone;

            // Lookups for options 251, 563, 252 and 260 are kept in fields with their browse
            // helpers so other handlers can reach them. Options 251, 252 and 260 also handle
            // master-action requests. Option 251 additionally prefills its text from the saved
            // StringValue and handles left mouse presses.
            if (controlInfo.OptionId == 251)
            {
                _masterName1QuaraNex = quaraNex;
                _masterName1BrHelp = CBrHelp1;
                quaraNex.RequestMasterAction += MasterName1_RequestMasterAction;
                if (!string.IsNullOrEmpty(controlInfo.StringValue) && quaraNex.Text != controlInfo.StringValue)
                    quaraNex.Text = controlInfo.StringValue;
                quaraNex.PreviewMouseLeftButtonDown += MasterName1_PreviewMouseLeftButtonDown;
            }
            else if (controlInfo.OptionId == 563)
            {
                _mcNameQuaraNex = quaraNex;
                _mcNameBrHelp = CBrHelp1;
            }
            else if (controlInfo.OptionId == 252)
            {
                _masterName2QuaraNex = quaraNex;
                _masterName2BrHelp = CBrHelp1;
                quaraNex.RequestMasterAction += MasterName2_RequestMasterAction;
            }
            else if (controlInfo.OptionId == 260)
            {
                _masterName3QuaraNex = quaraNex;
                _masterName3BrHelp = CBrHelp1;
                quaraNex.RequestMasterAction += MasterName3_RequestMasterAction;
            }
            // The browse helper and list are applied last, after RecType and MasterType have been
            // set on the lookup.
            quaraNex.UpdateBrowse(CBrHelp1, false);
            quaraNex.UpdateListBox(listBox, popup);
        }

        /// <summary>
        /// Opens a WinForms folder browser owned by the window hosting this control. It starts at
        /// the current path only if that folder exists. OK writes the chosen path into StringValue;
        /// cancelling leaves it unchanged.
        /// </summary>
        private void FilePathBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button button)) return;
            if (!(button.Tag is RepOptionControlInfo controlInfo)) return;
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = controlInfo.Label;
            if (!string.IsNullOrEmpty(controlInfo.StringValue) && System.IO.Directory.Exists(controlInfo.StringValue))
            {
                folderDialog.SelectedPath = controlInfo.StringValue;
            }
            var helper = new System.Windows.Interop.WindowInteropHelper(Window.GetWindow(this));
            if (folderDialog.ShowDialog(new Win32Window(helper.Handle)) == System.Windows.Forms.DialogResult.OK)
            {
                controlInfo.StringValue = folderDialog.SelectedPath;
            }
        }
    }
}
