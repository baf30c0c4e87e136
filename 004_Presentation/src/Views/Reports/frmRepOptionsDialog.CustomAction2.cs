/*
 * Reacts to choices made in the report options dialog by rewriting fields of the view model's
 * report options object (RepOpt) and showing or hiding option controls by their numeric option ID.
 * handleCustomAction2Change is the main entry: it records the chosen value and then routes on the
 * report ID. The route leads to a specific handler, to a stored format option that can switch the
 * report ID and CSR, or to a generic bills detail/summary fallback. The cost-centre methods work
 * as a group: handleCCTrialModeChange sets IgnoreCCRangeType and rebuilds the range dropdown,
 * while handleCCRangeChange and applyCCTrialDetailedVisibility show or hide controls for the
 * current CCRange. Each method here that writes RepOpt directly first returns when the view model
 * or RepOpt is null, and stock status changes are delegated to a RepOptionRules built fresh for
 * each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : System.Windows.Window, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        /// <summary>
        /// Does nothing when _masterName1QuaraNex is null. Otherwise it points the lookup control
        /// at the option's master and record type and gives it a new browse helper limited to 10
        /// elements without showing all masters. That helper is also kept in _masterName1BrHelp. At
        /// the end both the control's text and the option's StringValue are cleared, so a name
        /// picked under the previous type is not kept.
        /// </summary>
        private void updateMasterName1QuaraNex(Presentation.ViewModels.Reports.RepOptionControlInfo masterName1Control)
        {
            if (_masterName1QuaraNex != null)
            {
                _masterName1QuaraNex.MasterType = masterName1Control.MasterType;
                _masterName1QuaraNex.RecType = masterName1Control.RecType;
                global::CBrHelp1 cBrHelp = new global::CBrHelp1();
                cBrHelp.MaxElmt = 10;
                cBrHelp.ShowAllMasters = false;
                cBrHelp.RecType = masterName1Control.RecType;
                _masterName1BrHelp = cBrHelp;
                _masterName1QuaraNex.UpdateBrowse(cBrHelp, true);
                // Only a control placed in a Grid gets its drop-down rebound. The scan keeps the
                // last Popup child met and the ListBox from a Popup shaped as Border then ListBox.
                // Both must be found, or UpdateListBox is not called.
                if (_masterName1QuaraNex.Parent is System.Windows.Controls.Grid grid)
                {
                    System.Windows.Controls.Primitives.Popup popup = null;
                    System.Windows.Controls.ListBox listBox = null;
                    foreach (object child in grid.Children)
                    {
                        if (child is System.Windows.Controls.Primitives.Popup childPopup)
                        {
                            popup = childPopup;
                            if (popup.Child is System.Windows.Controls.Border border && border.Child is System.Windows.Controls.ListBox childListBox)
                            {
                                listBox = childListBox;
                            }
                        }
                    }

                    if (listBox != null && popup != null)
                    {
                        _masterName1QuaraNex.UpdateListBox(listBox, popup);
                    }
                }

                _masterName1QuaraNex.Text = "";
                masterName1Control.StringValue = "";
            }
        }

        /// <summary>
        /// sumChs is the value chosen in the second custom action. The report ID checks run in a
        /// fixed order and the first match handles the change and returns, so order matters. For
        /// example, ID 142 is also caught through tmpOrgRepID, and stored format options are tried
        /// before CustomActionType 7 and the later ID checks.
        /// </summary>
        private void handleCustomAction2Change(int sumChs)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            // Stored before any routing, so every branch, including report 1810 and each early
            // return, keeps the latest choice.
            _viewModel.RepOpt.CustomAction2Value = sumChs;
            if (_viewModel.RepOpt.RepID == 75)
            {
                _viewModel.RepOpt.Int1 = sumChs;
                // Maps the choice to a date mode: 2 gives 1, 3 gives 2, and any other value,
                // including 1, gives 0.
                _viewModel.RepOpt.ReportDateMode = ((sumChs != 2) ? ((sumChs == 3) ? 2 : 0) : 1);
                bool flag = sumChs == 1;
                bool flag2 = sumChs == 2;
                bool flag3 = sumChs == 3;
                // Each choice shows only its own pair: 1 shows options 1 and 2, 2 shows 262 and
                // 266, and 3 shows 298 and 299. Any other value hides all six.
                setOptionVisibility(1, flag);
                setOptionVisibility(2, flag);
                setOptionVisibility(262, flag2);
                setOptionVisibility(266, flag2);
                setOptionVisibility(298, flag3);
                setOptionVisibility(299, flag3);
                return;
            }

            if (_viewModel.RepOpt.RepID == 120)
            {
                handleApprovalCA2Change(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 1157)
            {
                _viewModel.RepOpt.Int3 = sumChs;
                // Option 251 is shown only for choice 2. When OptionControls is null or holds no
                // option 251, the visibility step is skipped and only Int3 changes.
                Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo = _viewModel.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 251);
                if (repOptionControlInfo != null)
                {
                    repOptionControlInfo.IsVisible = sumChs == 2;
                }

                return;
            }

            if (_viewModel.RepOpt.RepID == 142 || _viewModel.RepOpt.tmpOrgRepID == 142)
            {
                _viewModel.refreshAuditTrailControls();
                return;
            }

            if (_viewModel.RepOpt.RepID == 1065 || _viewModel.RepOpt.RepID == 1066 || _viewModel.RepOpt.RepID == 1067)
            {
                handleCriticalLevelMCChsChange(sumChs);
                return;
            }

            // Stored format options apply only when the dialog has no option 616 control. The
            // first stored entry whose FormatChoice equals sumChs replaces the CSR, report ID,
            // sorting and list-view flags, then runs its initializer on RepOpt.
            bool hasOption616 = _viewModel.OptionControls?.Any((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 616) == true;
            List<Controller.Reports.ReportRegistry.ReportFormatOption> storedFormatOptions = _viewModel.RepOpt.StoredFormatOptions;
            if (!hasOption616 && storedFormatOptions != null && storedFormatOptions.Count > 0)
            {
                Controller.Reports.ReportRegistry.ReportFormatOption reportFormatOption = storedFormatOptions.FirstOrDefault((Controller.Reports.ReportRegistry.ReportFormatOption f) => f.FormatChoice == sumChs);
                if (reportFormatOption != null)
                {
                    _viewModel.RepOpt.CsrName = reportFormatOption.CsrName;
                    _viewModel.RepOpt.RepID = reportFormatOption.RepID;
                    _viewModel.RepOpt.lvwAllowSorting = reportFormatOption.AllowSorting;
                    _viewModel.RepOpt.ShowOnLV = reportFormatOption.ShowOnLV;
                    reportFormatOption.InitializeOptions?.Invoke(_viewModel.RepOpt);
                    // If the matched entry carries options, the form is rebuilt with them for its
                    // report ID and the method ends. Otherwise control falls through to the checks
                    // below, which now see the report ID the entry just set.
                    if (reportFormatOption.Options != null && reportFormatOption.Options.Count > 0)
                    {
                        _viewModel.showFormScrRep(reportFormatOption.Options.ToList(), _viewModel.RepOpt, reportFormatOption.RepID);
                        return;
                    }
                }
            }

            // For CustomActionType 7, report 10 goes to the payment/receipt type handler and every
            // other report to the party choice handler.
            if (_viewModel.RepOpt.CustomActionType == 7)
            {
                if (_viewModel.RepOpt.RepID == 10)
                {
                    handleColPymtRcptRepType(sumChs);
                }
                else
                {
                    handleColAccRegPartyChs(sumChs);
                }

                return;
            }

            if (_viewModel.RepOpt.RepID == 63 || _viewModel.RepOpt.RepID == 80)
            {
                handleSettlementDetailsModeChange(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 213 || _viewModel.RepOpt.RepID == 215 || _viewModel.RepOpt.RepID == 214)
            {
                // Choices 1 and 2 both use the FIFO CSR and select report 213 or 215. Any other
                // value leaves RepOpt unchanged apart from CustomAction2Value.
                switch (sumChs)
                {
                    case 1:
                        _viewModel.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        _viewModel.RepOpt.RepID = 213;
                        break;
                    case 2:
                        _viewModel.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        _viewModel.RepOpt.RepID = 215;
                        break;
                }

                return;
            }

            if (_viewModel.RepOpt.RepID == 50 || _viewModel.RepOpt.RepID == 55)
            {
                handleMonthlySummaryFormatChange(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 1051 || _viewModel.RepOpt.RepID == 1056)
            {
                handleInvMonthlySummaryFormatChange(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 152 || _viewModel.RepOpt.RepID == 155)
            {
                handleCCMonthlySummaryFormatChange(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 66 || _viewModel.RepOpt.RepID == 71)
            {
                handleAgeingFIFOPartyChsChange(sumChs);
                return;
            }

            if (_viewModel.RepOpt.RepID == 1064)
            {
                handleStockAgeingFIFOItemChsChange(sumChs);
                return;
            }

            // Report 1810 keeps only the stored CustomAction2Value and skips the generic fallback
            // below.
            if (_viewModel.RepOpt.RepID == 1810)
            {
                return;
            }

            // Generic fallback: 1 gives the detailed bills report and 2 the summary. Other values
            // keep the current CSR but still show the detail-only fields, because isSummary is false
            // for them.
            switch (sumChs)
            {
                case 1:
                    _viewModel.RepOpt.CsrName = "CSR_BillsRecPay";
                    _viewModel.RepOpt.BillDetails = true;
                    break;
                case 2:
                    _viewModel.RepOpt.CsrName = "CSR_BillsRecPaySum";
                    _viewModel.RepOpt.BillDetails = false;
                    break;
            }

            // Example: sumChs 2 hides options 402, 407, 154, 105 and 104, while 1 or any other
            // value shows them.
            bool isSummary = sumChs == 2;
            setOptionVisibility(402, !isSummary);
            setOptionVisibility(407, !isSummary);
            setOptionVisibility(154, !isSummary);
            setOptionVisibility(105, !isSummary);
            setOptionVisibility(104, !isSummary);
        }

        /// <summary>
        /// Writes the master choice into both Int2 and MasterRange. Choice 1 hides 257, shows 278
        /// and allows all users, and choice 2 does the reverse for 257 and 278 and disallows all
        /// users. Option 272 is shown for either choice, and other values change only Int2 and
        /// MasterRange. Whatever the choice, a non-null custom action 2 control is made visible
        /// once the null check passes.
        /// </summary>
        private void handleSettlementDetailsTypeChange(int masterChs, Presentation.ViewModels.Reports.RepOptionControlInfo customAction2Control)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.Int2 = masterChs;
            _viewModel.RepOpt.MasterRange = masterChs;
            switch (masterChs)
            {
                case 1:
                    setOptionVisibility(257, false);
                    setOptionVisibility(278, true);
                    setOptionVisibility(272, true);
                    _viewModel.RepOpt.AllowAllUsers = true;
                    break;
                case 2:
                    setOptionVisibility(257, true);
                    setOptionVisibility(278, false);
                    setOptionVisibility(272, true);
                    _viewModel.RepOpt.AllowAllUsers = false;
                    break;
            }

            if (customAction2Control != null)
            {
                customAction2Control.IsVisible = true;
            }
        }

        /// <summary>
        /// Stores the range, then shows and enables exactly one field: option 565 for range 1 or
        /// option 566 for range 2. Any other range hides and disables both. A missing control is
        /// skipped without error.
        /// </summary>
        private void handleCCRangeChange(int ccRange)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.CCRange = ccRange;
            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo = _viewModel.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 565);
            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo2 = _viewModel.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 566);
            switch (ccRange)
            {
                case 1:
                    if (repOptionControlInfo != null)
                    {
                        repOptionControlInfo.IsVisible = true;
                        repOptionControlInfo.IsEnabled = true;
                        // The newly shown field is cleared only outside the initial load, so
                        // values loaded with the dialog survive while a later user change starts
                        // empty.
                        if (!_isInitialLoad)
                        {
                            repOptionControlInfo.StringValue = "";
                        }
                    }

                    if (repOptionControlInfo2 != null)
                    {
                        repOptionControlInfo2.IsVisible = false;
                        repOptionControlInfo2.IsEnabled = false;
                    }

                    break;
                case 2:
                    if (repOptionControlInfo2 != null)
                    {
                        repOptionControlInfo2.IsVisible = true;
                        repOptionControlInfo2.IsEnabled = true;
                        if (!_isInitialLoad)
                        {
                            repOptionControlInfo2.StringValue = "";
                        }
                    }

                    if (repOptionControlInfo != null)
                    {
                        repOptionControlInfo.IsVisible = false;
                        repOptionControlInfo.IsEnabled = false;
                    }

                    break;
                default:
                    if (repOptionControlInfo != null)
                    {
                        repOptionControlInfo.IsVisible = false;
                        repOptionControlInfo.IsEnabled = false;
                    }

                    if (repOptionControlInfo2 != null)
                    {
                        repOptionControlInfo2.IsVisible = false;
                        repOptionControlInfo2.IsEnabled = false;
                    }

                    break;
            }

            // CustomAction1Value holds the mode stored by handleCCTrialModeChange. When it is 2,
            // the range also drives the extra visibility rules.
            if (_viewModel.RepOpt.CustomAction1Value == 2)
            {
                applyCCTrialDetailedVisibility(ccRange);
            }
        }

        /// <summary>
        /// Mode 1 selects CSR_CCTrialBal (report 151, normal font) and sets range type 6, which
        /// drops ranges 1 and 4 from the dropdown. Any other mode selects CSR_CCConSum (report 160,
        /// small font, MasterRange 4) and sets type 4, which drops range 4. The dropdown is rebuilt
        /// only after IgnoreCCRangeType is set, because rebuildCCRangeDropdown reads it.
        /// </summary>
        private void handleCCTrialModeChange(int mode)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.CustomAction1Value = mode;
            // A CCRange of zero or less counts as range 3.
            int ccRange = ((_viewModel.RepOpt.CCRange > 0) ? _viewModel.RepOpt.CCRange : 3);
            if (mode == 1)
            {
                _viewModel.RepOpt.CsrName = "CSR_CCTrialBal";
                _viewModel.RepOpt.RepID = 151;
                _viewModel.RepOpt.SmallFont = false;
                _viewModel.RepOpt.IgnoreCCRangeType = 6;
                rebuildCCRangeDropdown();
                // Range 1 is no longer offered under mode 1, so a current range 1 moves to 3 and
                // handleCCRangeChange runs again. Range 3 takes its default branch and hides both
                // 565 and 566. CustomAction1Value is already 1 at that point, so the extra
                // visibility rules are not applied there.
                if (ccRange == 1)
                {
                    ccRange = 3;
                    _viewModel.RepOpt.CCRange = 3;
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
                _viewModel.RepOpt.CsrName = "CSR_CCConSum";
                _viewModel.RepOpt.RepID = 160;
                _viewModel.RepOpt.SmallFont = true;
                _viewModel.RepOpt.MasterRange = 4;
                _viewModel.RepOpt.IgnoreCCRangeType = 4;
                rebuildCCRangeDropdown();
                setOptionVisibility(1, true);
                setOptionVisibility(2, true);
                setOptionVisibility(110, false);
                setOptionVisibility(3, false);
                // Under this mode, the current range decides which of the extra options stay
                // visible.
                applyCCTrialDetailedVisibility(ccRange);
            }
        }

        /// <summary>
        /// Range 1 hides options 600, 601, 661, 662, 282 and 117 but shows 116. Range 2 hides only
        /// 116. Any other range shows all seven.
        /// </summary>
        private void applyCCTrialDetailedVisibility(int ccRange)
        {
            bool flag = ccRange == 1;
            bool flag2 = ccRange == 2;
            setOptionVisibility(600, !flag);
            setOptionVisibility(601, !flag);
            setOptionVisibility(661, !flag);
            setOptionVisibility(662, !flag);
            setOptionVisibility(282, !flag);
            setOptionVisibility(117, !flag);
            setOptionVisibility(116, !flag2);
        }

        /// <summary>
        /// Fills option 557 from ranges 1 to 4, named by masterRange2Name, leaving out the ones
        /// IgnoreCCRangeType excludes: types 1 to 4 each drop the range of the same number, type 6
        /// drops ranges 1 and 4, and other values keep all four. Example: type 6 leaves ranges 2
        /// and 3. Nothing happens when option 557 is absent or RepOpt is null.
        /// </summary>
        private void rebuildCCRangeDropdown()
        {
            Presentation.ViewModels.Reports.RepOptionControlInfo repOptionControlInfo = _viewModel.OptionControls?.FirstOrDefault((Presentation.ViewModels.Reports.RepOptionControlInfo c) => c.OptionId == 557);
            if (repOptionControlInfo == null || _viewModel.RepOpt == null)
            {
                return;
            }

            int ignoreCCRangeType = _viewModel.RepOpt.IgnoreCCRangeType;
            List<string> list = new List<string>();
            bool removesRange1 = ignoreCCRangeType == 1 || ignoreCCRangeType == 6;
            bool removesRange4 = ignoreCCRangeType == 4 || ignoreCCRangeType == 6;
            if (!removesRange1)
            {
                list.Add(Controller.Helpers.OtherServices.masterRange2Name(1));
            }

            if (ignoreCCRangeType != 2)
            {
                list.Add(Controller.Helpers.OtherServices.masterRange2Name(2));
            }

            if (ignoreCCRangeType != 3)
            {
                list.Add(Controller.Helpers.OtherServices.masterRange2Name(3));
            }

            if (!removesRange4)
            {
                list.Add(Controller.Helpers.OtherServices.masterRange2Name(4));
            }

            repOptionControlInfo.DropdownItems = list;
            // The current range, or 3 when unset, is then selected by both number and display
            // name.
            int ccRange = ((_viewModel.RepOpt.CCRange > 0) ? _viewModel.RepOpt.CCRange : 3);
            repOptionControlInfo.IntValue = ccRange;
            repOptionControlInfo.StringValue = Controller.Helpers.OtherServices.masterRange2Name(ccRange);
        }

        /// <summary>
        /// Returns true for report IDs 501, 502, 506 and 1054, and false for every other ID.
        /// </summary>
        private bool isStockStatusUnified(int repID)
        {
            if (repID != 502 && repID != 1054 && repID != 501)
            {
                return repID == 506;
            }

            return true;
        }

        /// <summary>
        /// The three stock status handlers pass the value straight to a new RepOptionRules.
        /// </summary>
        private void handleStockStatusFormatTypeChange(int formatType) => optionRules().handleStockStatusFormatTypeChange(formatType);

        private void handleStockStatusBalanceTypeChange(int balanceType) => optionRules().handleStockStatusBalanceTypeChange(balanceType);

        private void handleStockStatusReportViewChange(int reportView) => optionRules().handleStockStatusReportViewChange(reportView);

        /// <summary>
        /// Each call builds a new RepOptionRules from the view model, the visibility setter and the
        /// _isInitialLoad value at that moment. The bool is passed by value, so a later change to
        /// the flag is seen only by the next call.
        /// </summary>
        private RepOptionRules optionRules() => new RepOptionRules(_viewModel, setOptionVisibility, _isInitialLoad);

        /// <summary>
        /// Choice 1 sets Bool1 and hides option 277, and choice 2 clears Bool1 and shows it. Any
        /// other value changes nothing.
        /// </summary>
        private void handleSettlementDetailsModeChange(int modeChs)
        {
            if (_viewModel == null || _viewModel.RepOpt == null)
            {
                return;
            }

            switch (modeChs)
            {
                case 1:
                    _viewModel.RepOpt.Bool1 = true;
                    setOptionVisibility(277, false);
                    break;
                case 2:
                    _viewModel.RepOpt.Bool1 = false;
                    setOptionVisibility(277, true);
                    break;
            }
        }

        /// <summary>
        /// Stores the choice in Int1 only and changes no control visibility.
        /// </summary>
        private void handlePANAuditModeChange(int masterChs)
        {
            if (_viewModel != null && _viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.Int1 = masterChs;
            }
        }
    }
}
