/*
 * Handles option changes on the report options screen for trial balance, cash flow, cost-centre
 * trial balance and cost-centre summary reports. Each handler first stores the user's choice in a
 * slot on _repOptionsVM.RepOpt. It then rewrites report identity fields such as CsrName, RepID and
 * font or detail flags, and finally shows or hides option controls by OptionId through
 * setOptionVisibility. The handlers share state through RepOpt's CustomAction1 to CustomAction4
 * values, CCRange and AccRange, and several of them call each other so the visibility pass runs
 * after the fields it reads are set. _isInitialLoad stops user-entered text from being cleared
 * while saved options are being restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Interaction logic for frmRepOptions.xaml — parameter collection screen for reports.
    /// </summary>
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// Stores the view (2 means detailed) in CustomAction3Value and reads the format from
        /// CustomAction1Value, the reverse of handleTrialBalanceFormatTypeChange, which does the
        /// same field updates. A format other than 1 or 2 changes no report fields but still
        /// refreshes labels and visibility.
        /// </summary>
        private void handleTrialBalanceReportViewChange(int reportView)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.CustomAction3Value = reportView;
            var detailed = reportView == 2;
            // An unset or non-positive format counts as 1. For example, CustomAction1Value 0 gives
            // format 1, so the flat report branch is used.
            var format = _repOptionsVM.RepOpt.CustomAction1Value > 0 ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
            var subFormat = _repOptionsVM.RepOpt.CustomAction4Value > 0 ? _repOptionsVM.RepOpt.CustomAction4Value : 1;

            if (format == 1)
            {
                if (detailed)
                {
                    // Detailed flat view switches to the consolidated summary report (RepID 53)
                    // and carries the sub-format in Int2. Unlike the summary branch, the view
                    // model's own RepID is not written here.
                    _repOptionsVM.RepOpt.CsrName = "CSR_AccConSum";
                    _repOptionsVM.RepOpt.RepID = 53;
                    _repOptionsVM.RepOpt.MasterRange = 2;
                    _repOptionsVM.RepOpt.Int1 = 0;
                    _repOptionsVM.RepOpt.Int2 = subFormat;
                    _repOptionsVM.RepOpt.SmallFont = true;
                }
                else
                {
                    _repOptionsVM.RepOpt.CsrName = "CSR_TrialBalAlpha";
                    _repOptionsVM.RepOpt.RepID = 2;
                    _repOptionsVM.RepID = 2;
                    // In summary view the sub-format becomes MasterRange directly. For example,
                    // CustomAction4Value 2 gives MasterRange 2.
                    _repOptionsVM.RepOpt.MasterRange = subFormat;
                    _repOptionsVM.RepOpt.SmallFont = false;
                }

                // FullDet follows the view for both flat branches, so it is true only when
                // reportView is 2.
                _repOptionsVM.RepOpt.FullDet = detailed;
            }
            else if (format == 2)
            {
                _repOptionsVM.RepOpt.CsrName = "CSR_TrialBalGrouped";
                _repOptionsVM.RepOpt.RepID = 3;
                _repOptionsVM.RepID = 3;

                // The grouped report keeps RepID 3 in both views. RepSubID 1 with small font marks
                // detailed, and RepSubID 0 marks summary.
                if (detailed)
                {
                    _repOptionsVM.RepOpt.FullDet = true;
                    _repOptionsVM.RepOpt.SmallFont = true;
                    _repOptionsVM.RepOpt.RepSubID = 1;
                }
                else
                {
                    _repOptionsVM.RepOpt.FullDet = false;
                    _repOptionsVM.RepOpt.SmallFont = false;
                    _repOptionsVM.RepOpt.RepSubID = 0;
                }
            }

            // Runs after the RepOpt fields are set, because the label and visibility pass reads
            // CustomAction2Value and CustomAction4Value from RepOpt.
            updateTrialBalanceOptionsForFormat(format, detailed);
        }
        /// <summary>
        /// Level 1 configures the group-summary cash flow shown in a sortable list view. Level 2
        /// configures the account-wise detailed report with month captions. Any other level leaves
        /// RepOpt unchanged but still refreshes the controls.
        /// </summary>
        private void handleCashFlowLevelChange(int levelChoice)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            var repo = _repOptionsVM.RepOpt;

            if (levelChoice == 1)
            {
                // ── Normal (Group Summary) ───────────────────────────────────
                repo.CsrName             = "CSR_CashFlow";
                repo.ProjectName         = "BMBR1";
                repo.RepID               = 1801;
                repo.ShowOnLV            = true;
                repo.lvwAllowSorting     = true;
                repo.UsedForScrRepOnly   = true;
            }
            else if (levelChoice == 2)
            {
                // ── Ledger Level (Account-Wise Detailed) ────────────────────
                repo.CsrName             = "CSR_CashFlowDet";
                repo.ProjectName         = "BM2LA";
                repo.RepID               = 1802;
                repo.Bool1               = false;
                repo.ApplyEffects        = true;
                repo.Int1                = 5;
                repo.LargeProportionalFont = true;
                repo.ShowOnLV            = false;
                repo.lvwAllowSorting     = false;
                repo.UsedForScrRepOnly   = false;
                repo.strShowBifurcation  = "Show Account Level Details";
                repo.ShowBifurcation     = false;
                repo.strStartMonthName   = "Start Month";
                repo.strEndMonthName     = "End Month";
                // The financial month is taken from the chosen end month, so the detailed report
                // ends at that month.
                repo.FinMonthNo          = repo.EndMonth;
            }

            // Lets the view model re-read the RepOpt fields just written so the screen reflects
            // the new level.
            _repOptionsVM.refreshCashFlowControls();
        }

        /// <summary>
        /// Stores the format (1 flat, 2 grouped) in CustomAction1Value and reads the view back from
        /// CustomAction3Value to choose the report.
        /// </summary>
        private void handleTrialBalanceFormatTypeChange(int formatType)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            _repOptionsVM.RepOpt.CustomAction1Value = formatType;

            // An unset view counts as 1, which is summary. For example, CustomAction3Value 0 gives
            // role 1 and isDetailed false.
            var role     = _repOptionsVM.RepOpt.CustomAction3Value > 0 ? _repOptionsVM.RepOpt.CustomAction3Value : 1;
            var isDetailed = role == 2;
            var subFormat = _repOptionsVM.RepOpt.CustomAction4Value > 0 ? _repOptionsVM.RepOpt.CustomAction4Value : 1;

            if (formatType == 1)
            {
                if (isDetailed)
                {
                    _repOptionsVM.RepOpt.CsrName    = "CSR_AccConSum";
                    _repOptionsVM.RepOpt.RepID      = 53;
                    _repOptionsVM.RepOpt.MasterRange = 2;
                    _repOptionsVM.RepOpt.Int1       = 0;
                    _repOptionsVM.RepOpt.Int2       = subFormat;
                    _repOptionsVM.RepOpt.SmallFont  = true;
                }
                else
                {
                    _repOptionsVM.RepOpt.CsrName    = "CSR_TrialBalAlpha";
                    _repOptionsVM.RepOpt.RepID      = 2;
                    _repOptionsVM.RepID             = 2;
                    _repOptionsVM.RepOpt.MasterRange = subFormat;
                    _repOptionsVM.RepOpt.SmallFont  = false;
                }

                _repOptionsVM.RepOpt.FullDet = isDetailed;
            }
            else if (formatType == 2)
            {
                _repOptionsVM.RepOpt.CsrName = "CSR_TrialBalGrouped";
                _repOptionsVM.RepOpt.RepID   = 3;
                _repOptionsVM.RepID          = 3;

                if (isDetailed)
                {
                    _repOptionsVM.RepOpt.FullDet  = true;
                    _repOptionsVM.RepOpt.SmallFont = true;
                    _repOptionsVM.RepOpt.RepSubID  = 1;
                }
                else
                {
                    _repOptionsVM.RepOpt.FullDet  = false;
                    _repOptionsVM.RepOpt.SmallFont = false;
                    _repOptionsVM.RepOpt.RepSubID  = 0;
                }
            }

            updateTrialBalanceOptionsForFormat(formatType, isDetailed);
        }

        /// <summary>
        /// Relabels the zero-balance, end-date and start-date controls, then toggles option
        /// visibility from the format, the view and company settings. The grouped format (2) hides
        /// most account-level options and shows option 407 instead.
        /// </summary>
        private void updateTrialBalanceOptionsForFormat(int formatType, bool isDetailed)
        {
            var isGrouped = formatType == 2;

            // Control 110 — zero-balance flag label: grouped shows "Groups", otherwise "Accounts"
            var zeroBalCtrl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 110);
            if (zeroBalCtrl != null)
                zeroBalCtrl.Label = isGrouped ? "Show Zero Balance Groups ?" : "Show Zero Balance Accounts ?";

            // Control 2 — date label
            var endDateCtrl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 2);
            if (endDateCtrl != null)
            {
                // Grouped detailed shows "End Date" and grouped summary shows "At the End of".
                // Every flat format shows "As on Date".
                if (isGrouped) endDateCtrl.Label = isDetailed ? "End Date" : "At the End of";
                else           endDateCtrl.Label = "As on Date";
            }

            // Control 1 — start date label for grouped detailed
            var startDateCtrl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 1);
            // The start-date label is only rewritten for grouped detailed. Other combinations keep
            // whatever label the control already has.
            if (startDateCtrl != null && isGrouped && isDetailed)
                startDateCtrl.Label = "Start Date";

            setOptionVisibility(703, !isGrouped);

            // Option 251 shows only for the flat format with sub-format 2. A null RepOpt is
            // treated as sub-format 1, which hides it.
            setOptionVisibility(251, !isGrouped && (_repOptionsVM?.RepOpt?.CustomAction4Value ?? 1) == 2);

            setOptionVisibility(292, !isGrouped);
            setOptionVisibility(600, !isGrouped);
            setOptionVisibility(601, !isGrouped);
            setOptionVisibility(584, !isGrouped);
            setOptionVisibility(269, !isGrouped);

            // A null RepOpt counts as 1 here, but a stored 0 does not equal 1 and so gives false.
            var isFirstSubTrialBalGrp = (_repOptionsVM?.RepOpt?.CustomAction2Value ?? 1) == 1;
            // Flat, detailed and CustomAction2Value 1 together force master picking. For example,
            // format 1 with view 2 and CustomAction2Value 1 relabels 282 "Masters to be picked"
            // and hides 110 and 400.
            var isForceMasters = !isGrouped && isDetailed && isFirstSubTrialBalGrp;
            setOptionVisibility(282, !isGrouped && isDetailed);

            var summaryTypeCtrl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 282);
            if (summaryTypeCtrl != null)
                summaryTypeCtrl.Label = isForceMasters ? "Masters to be picked" : "Summary Type";

            setOptionVisibility(117, !isGrouped && isDetailed);
            setOptionVisibility(116, !isGrouped);

            setOptionVisibility(110, !isForceMasters);

            // Option 400 also depends on the company MaintainSubLedger setting, so it stays hidden
            // when sub-ledgers are off.
            setOptionVisibility(400, Controller.Constants.CompSettings.MaintainSubLedger && !isGrouped && !isForceMasters);

            setOptionVisibility(270, !isGrouped);

            setOptionVisibility(131, !isGrouped);

            // Cost centre options
            var showCostCentre = !isGrouped && Controller.Constants.CompSettings.CostCentres;
            // Cost-centre options need the company CostCentres setting and the flat format. Option
            // 252 additionally needs IncludeMaster2 to be true, and null counts as false.
            setOptionVisibility(120, showCostCentre);
            setOptionVisibility(252, showCostCentre && _repOptionsVM?.RepOpt?.IncludeMaster2 == true);

            // The start-date option shows only in detailed view, for both flat and grouped
            // formats.
            setOptionVisibility(1, isDetailed);
            setOptionVisibility(407, isGrouped);
            setOptionVisibility(165, !isGrouped);
        }

        /// <summary>
        /// Stores the cost-centre range and shows the matching picker. Range 1 shows control 565,
        /// range 2 shows control 566, and range 3 or any other value hides both. It then reapplies
        /// the visibility rules for whichever cost-centre report is active.
        /// </summary>
        private void handleCCRangeChange(int ccRange)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            _repOptionsVM.RepOpt.CCRange = ccRange;

            var accCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 565);
            var ccCtrl  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 566);

            switch (ccRange)
            {
                case 1:
                    if (accCtrl != null)
                    {
                        accCtrl.IsVisible    = true;
                        accCtrl.IsEnabled    = true;
                        // The picker text is cleared only after initial load, so a saved selection
                        // survives when options are restored.
                        if (!_isInitialLoad) accCtrl.StringValue = "";
                    }
                    if (ccCtrl  != null) { ccCtrl.IsVisible  = false; ccCtrl.IsEnabled  = false; }
                    break;

                case 2:
                    if (ccCtrl  != null)
                    {
                        ccCtrl.IsVisible     = true;
                        ccCtrl.IsEnabled     = true;
                        if (!_isInitialLoad) ccCtrl.StringValue = "";
                    }
                    if (accCtrl != null) { accCtrl.IsVisible = false; accCtrl.IsEnabled = false; }
                    break;

                case 3:
                default:
                    if (accCtrl != null) { accCtrl.IsVisible = false; accCtrl.IsEnabled = false; }
                    if (ccCtrl  != null) { ccCtrl.IsVisible  = false; ccCtrl.IsEnabled  = false; }
                    break;
            }

            // The detailed cost-centre trial is recognised by RepID 151 or 160 together with mode
            // 2 in CustomAction1Value.
            var isTrialBalanceDetailed = (_repOptionsVM.RepOpt.RepID == 151 || _repOptionsVM.RepOpt.RepID == 160)
                && _repOptionsVM.RepOpt.CustomAction1Value == 2;

            // The trial-detailed check runs first, so a report matching both tests gets only the
            // trial rules.
            if (isTrialBalanceDetailed)
                applyCCTrialDetailedVisibility(ccRange);
            else if (isCCSummaryReport())
                applyCCSummaryVisibility();
        }

        /// <summary>
        /// Mode 1 selects the cost-centre trial balance (RepID 151) and excludes range type 6 from
        /// the dropdown. Any other mode selects the consolidated summary (RepID 160) with
        /// MasterRange 4 and range type 4 excluded.
        /// </summary>
        private void handleCCTrialModeChange(int mode)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            var repo = _repOptionsVM.RepOpt;
            repo.CustomAction1Value = mode;

            // An unset range counts as 3.
            var ccRange = repo.CCRange > 0 ? repo.CCRange : 3;

            if (mode == 1)
            {
                repo.CsrName = "CSR_CCTrialBal";
                repo.RepID = 151;
                repo.SmallFont = false;
                repo.IgnoreCCRangeType = 6;
                // Must run after IgnoreCCRangeType is set, because rebuildCCRangeDropdown reads it
                // to decide which items to drop.
                rebuildCCRangeDropdown();

                // Type 6 removes range 1 from the dropdown. A stored range of 1 is therefore moved
                // to 3, and the range handler reruns to hide the 565 and 566 pickers.
                if (ccRange == 1)
                {
                    ccRange = 3;
                    repo.CCRange = ccRange;
                    handleCCRangeChange(ccRange);
                }

                setOptionVisibility(3, true);
                setOptionVisibility(110, true);
                setOptionVisibility(661, true);
                setOptionVisibility(662, true);
                setOptionVisibility(1, false);
                setOptionVisibility(2, false);
                setOptionVisibility(600, false);
                setOptionVisibility(601, false);
                setOptionVisibility(282, false);
                setOptionVisibility(117, false);
                setOptionVisibility(116, false);
            }
            else
            {
                repo.CsrName = "CSR_CCConSum";
                repo.RepID = 160;
                repo.SmallFont = true;
                repo.MasterRange = 4;
                repo.IgnoreCCRangeType = 4;
                rebuildCCRangeDropdown();

                setOptionVisibility(1, true);
                setOptionVisibility(2, true);
                setOptionVisibility(110, false);
                setOptionVisibility(3, false);

                // In the summary mode the range decides which master options remain visible.
                applyCCTrialDetailedVisibility(ccRange);
            }
        }

        /// <summary>
        /// Range 1 (a single master) hides the options that only make sense for several masters,
        /// 600, 601, 661, 662, 282 and 117. Range 2 hides option 116. Other ranges show them all.
        /// </summary>
        private void applyCCTrialDetailedVisibility(int ccRange)
        {
            var isOneMaster = ccRange == 1;
            var isCCMaster = ccRange == 2;

            setOptionVisibility(600, !isOneMaster);
            setOptionVisibility(601, !isOneMaster);
            setOptionVisibility(661, !isOneMaster);
            setOptionVisibility(662, !isOneMaster);
            setOptionVisibility(282, !isOneMaster);
            setOptionVisibility(117, !isOneMaster);
            setOptionVisibility(116, !isCCMaster);
        }

        /// <summary>
        /// Builds the range names for values 1 to 4, leaving some out by IgnoreCCRangeType: 1 drops
        /// 1, 2 drops 2, 3 drops 3, 4 drops 4, and 6 drops both 1 and 4. For example, type 6 leaves
        /// only the names for 2 and 3.
        /// </summary>
        private void rebuildCCRangeDropdown()
        {
            // The null-forgiving operator means a null view model throws here. Callers check
            // _repOptionsVM?.RepOpt before calling.
            var rangeCtrl = _repOptionsVM!.OptionControls?.FirstOrDefault(c => c.OptionId == 557);
            if (rangeCtrl == null || _repOptionsVM.RepOpt == null) return;

            var excludeType = _repOptionsVM.RepOpt.IgnoreCCRangeType;
            var items = new System.Collections.Generic.List<string>();

            var masterExclusion = excludeType == 1 || excludeType == 6;
            var summaryExclusion = excludeType == 4 || excludeType == 6;

            if (!masterExclusion) items.Add(OtherServices.masterRange2Name(1));
            if (excludeType != 2)
                items.Add(OtherServices.masterRange2Name(2));
            if (excludeType != 3)
                items.Add(OtherServices.masterRange2Name(3));
            if (!summaryExclusion) items.Add(OtherServices.masterRange2Name(4));
            rangeCtrl.DropdownItems = items;

            // The control's IntValue is set to the range value itself, not its position in the
            // shortened list, and an unset range counts as 3.
            var ccRange = _repOptionsVM.RepOpt.CCRange > 0 ? _repOptionsVM.RepOpt.CCRange : 3;
            rangeCtrl.IntValue = ccRange;
            rangeCtrl.StringValue = OtherServices.masterRange2Name(ccRange);
        }

        /// <summary>
        /// Checks both RepID and tmpOrgRepID, so a cost-centre summary is still recognised when
        /// either field holds one of the IDs 156 to 159.
        /// </summary>
        private bool isCCSummaryReport()
        {
            if (_repOptionsVM?.RepOpt == null) return false;
            var repo = _repOptionsVM.RepOpt;
            return isCCAccountSummaryRepID(repo.RepID)
                || isCCAccountSummaryRepID(repo.tmpOrgRepID)
                || isCCVchTypeSummaryRepID(repo.RepID)
                || isCCVchTypeSummaryRepID(repo.tmpOrgRepID);
        }

        /// <summary>
        /// 156 and 157 are the two directions of the account and cost-centre summary.
        /// </summary>
        private static bool isCCAccountSummaryRepID(int repID) =>
            repID == 156 || repID == 157;

        /// <summary>
        /// 158 and 159 are the two directions of the voucher-type and cost-centre summary.
        /// </summary>
        private static bool isCCVchTypeSummaryRepID(int repID) =>
            repID == 158 || repID == 159;

        private bool isCCAccountSummaryReport()
        {
            if (_repOptionsVM?.RepOpt == null) return false;
            var repo = _repOptionsVM.RepOpt;
            return isCCAccountSummaryRepID(repo.RepID) || isCCAccountSummaryRepID(repo.tmpOrgRepID);
        }

        /// <summary>
        /// Stores the direction in CustomAction1Value and sets the shared summary report template.
        /// It then switches the account or voucher-type summary pair to the matching RepID and
        /// finishes with a full visibility pass.
        /// </summary>
        private void handleCCSummaryDirectionChange(int direction)
        {
            if (_repOptionsVM?.RepOpt == null) return;

            var repo = _repOptionsVM.RepOpt;
            repo.CustomAction1Value = direction;
            repo.CsrName = "CSR_CCSummaries";
            repo.ProjectName = "BMBR1";

            if (isCCAccountSummaryReport())
                applyCCAccountSummaryDirection(direction);
            else
                applyCCVchTypeSummaryDirection(direction);

            applyCCSummaryVisibility();
        }

        /// <summary>
        /// Direction 2 picks accounts as masters and filters by cost-centre range (RepID 157). Any
        /// other direction picks cost centres and filters by account range (RepID 156). The range
        /// that does not apply to the chosen direction is reset to 0.
        /// </summary>
        private void applyCCAccountSummaryDirection(int direction)
        {
            var repo = _repOptionsVM!.RepOpt!;
            if (direction == 2)
            {
                repo.RepID = 157;
                _repOptionsVM.RepID = 157;
                repo.Caption = "Account - Cost Centre Summary";
                repo.RepTitle = "Account - Cost Centre Summary";
                setCCSummaryMasterChsItems(new List<string> { "One Account", "Account Group", "All Accounts" });
                repo.strSummaryType = "Accounts to be Picked";

                // An unset range defaults to 3. The range control is synced before the range
                // handler runs, so the handler sees a control showing the same value.
                if (repo.CCRange <= 0) repo.CCRange = 3;
                syncCCSummaryRangeControl(557, repo.CCRange);
                handleCCRangeChange(repo.CCRange);
                repo.AccRange = 0;
            }
            else
            {
                repo.RepID = 156;
                _repOptionsVM.RepID = 156;
                repo.Caption = "Cost Centre - Account Summary";
                repo.RepTitle = "Cost Centre - Account Summary";
                setCCSummaryMasterChsItems(new List<string> { "One Cost Centre", "Cost Centre Group", "All Cost Centres" });
                repo.strSummaryType = "Cost Centres to be Picked";

                if (repo.AccRange <= 0) repo.AccRange = 3;
                syncCCSummaryRangeControl(551, repo.AccRange);
                handleAccRangeChange(repo.AccRange);
                repo.CCRange = 0;
            }

            // Reapplies the stored master choice, or 3 (all) when unset, so the browse field
            // matches the new master type.
            var masterChs = repo.CustomAction2Value > 0 ? repo.CustomAction2Value : 3;
            handleCCSummaryMasterChsChange(masterChs);
        }

        /// <summary>
        /// Direction 2 (RepID 159) clears the picked master, because master choice is skipped for
        /// that direction. Any other direction (RepID 158) rebuilds the cost-centre master choices
        /// and reapplies the current one.
        /// </summary>
        private void applyCCVchTypeSummaryDirection(int direction)
        {
            var repo = _repOptionsVM!.RepOpt!;
            if (direction == 2)
            {
                repo.RepID = 159;
                _repOptionsVM.RepID = 159;
                repo.Caption = "Vchtype - Cost Centre Summary";
                repo.RepTitle = "Voucher Type - Cost Centre Summary";
                repo.lvwAllowSorting = true;
                repo.tmpMasterCode1 = 0;
                repo.MasterName1 = "";
                repo.tmpMasterType1 = 0;
                repo.tmpRecType1 = 0;
            }
            else
            {
                repo.RepID = 158;
                _repOptionsVM.RepID = 158;
                repo.Caption = "Cost Centre - Voucher Type Summary";
                repo.RepTitle = "Cost Centre - Voucher Type Summary";
                repo.lvwAllowSorting = false;

                setCCSummaryMasterChsItems(new List<string> { "One Cost Centre", "Cost Centre Group", "All Cost Centres" });
                var masterChs = repo.CustomAction2Value > 0 ? repo.CustomAction2Value : 3;
                handleCCSummaryMasterChsChange(masterChs);
            }
        }

        /// <summary>
        /// Returns early for the voucher-type summary in direction 2, which has no master
        /// selection. Otherwise it stores the choice in CustomAction2Value and Int1. Choice 1 is a
        /// single master and also forces SummaryType 2, 2 is a group, and 3 means all masters and
        /// clears any picked master.
        /// </summary>
        private void handleCCSummaryMasterChsChange(int masterChs)
        {
            if (_repOptionsVM?.RepOpt == null) return;
            var repo = _repOptionsVM.RepOpt;

            if (isCCVchTypeSummaryRepID(repo.RepID) && repo.CustomAction1Value == 2)
                return;

            repo.CustomAction2Value = masterChs;
            repo.Int1 = masterChs;

            if (masterChs == 1)
                repo.SummaryType = 2;

            // Accounts are browsed only for the account summary in direction 2. Every other case
            // browses cost centres, using rec type 5 for one and 6 for a group.
            var isAccountBrowse = isCCAccountSummaryReport() && repo.CustomAction1Value == 2;

            if (masterChs == 2)
            {
                if (isAccountBrowse)
                    setCCSummaryMasterBrowse("Select Group", MasterConstants.AGRP_MAST, 2);
                else
                    setCCSummaryMasterBrowse("Select Group", MasterConstants.CCGRP_MAST, 6);
            }
            else if (masterChs == 3)
            {
                repo.tmpMasterCode1 = 0;
                repo.MasterName1 = "";
                clearCCSummaryMasterBrowseText();
            }
            else
            {
                if (isAccountBrowse)
                    setCCSummaryMasterBrowse("Select Account", MasterConstants.ACC_MAST, 1);
                else
                    setCCSummaryMasterBrowse("Select Cost Centre", MasterConstants.CC_MAST, 5);
            }

            applyCCSummaryVisibility();
        }

        /// <summary>
        /// Shows both dates, then applies the rules for the active summary. The voucher-type
        /// summary in direction 2 hides the master options and stops there.
        /// </summary>
        private void applyCCSummaryVisibility()
        {
            if (_repOptionsVM?.RepOpt == null) return;

            var repo = _repOptionsVM.RepOpt;
            var isAccountSummary = isCCAccountSummaryReport();
            var isVchTypeReport = repo.CustomAction1Value == 2;
            // A master choice of 0 or less counts as 3 (all).
            var masterChs = repo.CustomAction2Value > 0 ? repo.CustomAction2Value : 3;

            setOptionVisibility(1, true);
            setOptionVisibility(2, true);

            if (!isAccountSummary && isVchTypeReport)
            {
                setOptionVisibility(701, false);
                setOptionVisibility(251, false);
                setOptionVisibility(110, false);
                return;
            }

            setOptionVisibility(701, true);
            // The master browse field 251 is hidden when all masters are chosen (3).
            setOptionVisibility(251, masterChs != 3);

            // For the account summary, direction 1 shows the account-range controls 551, 560 and
            // 559, and direction 2 shows the cost-centre range controls 557, 566 and 565. For
            // example, direction 2 with CCRange 1 shows 557 and 565 and hides 566.
            if (isAccountSummary)
            {
                setOptionVisibility(282, masterChs != 1);
                setOptionVisibility(269, !isVchTypeReport || masterChs != 1);
                setOptionVisibility(551, !isVchTypeReport);
                setOptionVisibility(560, !isVchTypeReport && repo.AccRange == 2);
                setOptionVisibility(559, !isVchTypeReport && repo.AccRange == 1);
                setOptionVisibility(557, isVchTypeReport);
                setOptionVisibility(566, isVchTypeReport && repo.CCRange == 2);
                setOptionVisibility(565, isVchTypeReport && repo.CCRange == 1);
                setOptionVisibility(110, false);
                return;
            }

            // The remaining case is the cost-centre voucher-type summary in direction 1, which
            // hides every range control. Option 110 is shown unless a single cost centre is
            // chosen.
            setOptionVisibility(110, masterChs != 1);
            setOptionVisibility(282, false);
            setOptionVisibility(269, false);
            setOptionVisibility(551, false);
            setOptionVisibility(560, false);
            setOptionVisibility(559, false);
            setOptionVisibility(557, false);
            setOptionVisibility(566, false);
            setOptionVisibility(565, false);
        }

        /// <summary>
        /// Sets both the numeric range and its display name, so the control's value and text stay
        /// in step.
        /// </summary>
        private void syncCCSummaryRangeControl(int optionId, int range)
        {
            var ctrl = _repOptionsVM!.OptionControls?.FirstOrDefault(c => c.OptionId == optionId);
            if (ctrl == null) return;
            ctrl.IntValue = range;
            ctrl.StringValue = OtherServices.masterRange2Name(range);
        }

        /// <summary>
        /// Points browse field 251 at the given master type as plain text, with no dropdown or
        /// browse button.
        /// </summary>
        private void setCCSummaryMasterBrowse(string label, int masterType, int recType)
        {
            var repo = _repOptionsVM!.RepOpt!;
            // Compared before the assignment below overwrites tmpMasterType1, so a real type
            // switch can be detected.
            var changed = repo.tmpMasterType1 != masterType;

            repo.strMasterName1 = label;
            repo.tmpMasterType1 = masterType;
            repo.tmpRecType1 = recType;

            // A switch of master type outside initial load clears the picked code and name,
            // because a code of the old type would not fit the new one.
            if (changed && !_isInitialLoad)
            {
                repo.tmpMasterCode1 = 0;
                repo.MasterName1 = "";
            }

            var ctrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (ctrl == null) return;

            ctrl.IsVisible = true;
            ctrl.IsEnabled = true;
            ctrl.ShowAsDropdown = false;
            ctrl.DropdownItems = null;
            ctrl.HasBrowseButton = false;
            ctrl.Label = label;
            ctrl.MasterType = masterType;
            ctrl.RecType = recType;
            if (changed && !_isInitialLoad) ctrl.StringValue = "";

            if (!_isInitialLoad) updateMasterName1QuaraNex(ctrl);

            // When only a name is held, the code is looked up from that name for the new master
            // type.
            if (repo.tmpMasterCode1 == 0 && !CommonFnc.BlankStr(repo.MasterName1))
                repo.tmpMasterCode1 = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(repo.MasterName1, (short)masterType);
        }

        /// <summary>
        /// Clears both the option's stored text and the browse text box, when that box exists.
        /// </summary>
        private void clearCCSummaryMasterBrowseText()
        {
            var ctrl = _repOptionsVM!.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (ctrl != null) ctrl.StringValue = "";
            if (_masterName1QuaraNex != null) _masterName1QuaraNex.Text = "";
        }

        /// <summary>
        /// The choice values are fixed at 1, 2 and 3, matched by position with the three labels
        /// passed in. The shown text follows the current choice, or 3 when unset. For example,
        /// CustomAction2Value 0 gives current 3, index 2, and the third label. A value outside 1 to
        /// 3 falls back to the first label.
        /// </summary>
        private void setCCSummaryMasterChsItems(List<string> items)
        {
            var repo = _repOptionsVM!.RepOpt!;
            repo.CustomAction2Items = new List<string>(items);
            repo.CustomAction2Values = new List<int> { 1, 2, 3 };

            var ctrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 701);
            if (ctrl == null) return;

            ctrl.DropdownItems = new List<string>(items);
            ctrl.DropdownItemValues = new List<int> { 1, 2, 3 };
            var current = repo.CustomAction2Value > 0 ? repo.CustomAction2Value : 3;
            var idx = ctrl.DropdownItemValues.IndexOf(current);
            ctrl.IntValue = current;
            ctrl.StringValue = idx >= 0 ? items[idx] : items[0];
        }

        /// <summary>
        /// True only for the four stock report IDs listed below.
        /// </summary>
        private bool isStockStatusUnified(int repID)
        {
            const int frmStockStatus = 502;
            const int frmStockStatusActual = 506;
            const int frmQueryStockReports = 501;
            const int frmImportStockStatus = 1054;
            return repID == frmStockStatus || repID == frmStockStatusActual || repID == frmQueryStockReports || repID == frmImportStockStatus;
        }
    }
}
