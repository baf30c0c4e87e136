/*
 * Reconfigures the report options panel whenever the user changes one of several choice values:
 * account register range, sale or purchase type range, brokerage detail or summary, bills
 * receivable and payable, party ageing and stock ageing. Each handler finds its picker control by
 * OptionId in the view model's OptionControls and switches on the choice number. Each branch sets
 * that control's visibility, label, master type and record type, writes matching fields into
 * RepOpt, and shows or hides other options through setOptionVisibility. The shared _isInitialLoad
 * flag decides whether the user's earlier entries are cleared or kept as restored. The two ageing
 * report-type handlers read the stored CustomAction2Value and pass it on to their party or item
 * choice handlers, so RepOpt must hold that value before they run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl, IComponentConnector, IStyleConnector
    {
        /// <summary>
        /// Applies the Account (1), Group (2) or All (3) choice for the register: it points the
        /// option 252 picker at the chosen master type and keeps the tmpMasterType2 and tmpRecType2
        /// fields in RepOpt in step with it. It returns at once when there is no view model, and it
        /// skips every RepOpt write when RepOpt is null.
        /// </summary>
        private void handleAccountRegisterMasterChsChange(int chs)
        {
            if (_repOptionsVM == null) return;
            // AccRange is stored before the switch, so any value reaches RepOpt. For example, chs
            // = 4 sets AccRange to 4 and then matches no case, so no control or visibility
            // changes.
            if (_repOptionsVM.RepOpt != null) _repOptionsVM.RepOpt.AccRange = chs;

            // FirstOrDefault gives null when OptionControls is null or has no option 252. In that
            // case the picker edits are skipped but the RepOpt writes below still run. If several
            // controls share the id, only the first is changed.
            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);

            switch (chs)
            {
                case 1: // Account
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Account";
                        // The text is cleared only on a user change, so that a value restored
                        // during the initial load survives.
                        if (!_isInitialLoad) customAction1Control.StringValue = "";
                        // MasterType and RecType must match the tmpMasterType2 and tmpRecType2
                        // values written into RepOpt below. If you change one pair, change the
                        // other too.
                        customAction1Control.MasterType = MasterConstants.ACC_MAST;
                        customAction1Control.RecType = 104;
                        // The quaranex is refreshed only after a user change, because during the
                        // initial load the field still holds its restored value.
                        if (!_isInitialLoad) updateMasterName2QuaraNex(customAction1Control);
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.DropdownItems = null;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // MasterRange takes the same number as the choice: 1 for Account, 2 for
                        // Group, 3 for All.
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType2 = 104;
                        if (!_isInitialLoad)
                        {
                            // The name and the code are reset together, so RepOpt never keeps a
                            // code for a name the user no longer sees.
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                        // This flag is false only for Account. The Group and All branches set it
                        // to true.
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = false;
                    }
                    // Account hides options 292, 600, 601 and 584, which the Group and All
                    // branches show again.
                    setOptionVisibility(292, false);
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(584, false);
                    // Option 269 is only ever shown here, for sale returns and purchase returns.
                    // For any other voucher type, this handler leaves its visibility as it was.
                    if (_repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.SALE_RETURN || _repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.PURCHASE_RETURN)
                    {
                        setOptionVisibility(269, true);
                    }
                    break;

                case 2: // Group
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Group";
                        if (!_isInitialLoad) customAction1Control.StringValue = "";
                        customAction1Control.MasterType = MasterConstants.AGRP_MAST;
                        customAction1Control.RecType = 205;
                        if (!_isInitialLoad) updateMasterName2QuaraNex(customAction1Control);
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.DropdownItems = null;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType2 = 205;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
                    }
                    setOptionVisibility(292, true);
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(584, true);
                    if (_repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.SALE_RETURN || _repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.PURCHASE_RETURN)
                    {
                        setOptionVisibility(269, true);
                    }
                    break;

                case 3: // All
                    if (customAction1Control != null)
                    {
                        // All hides the picker and sets no master type. The tmpMasterType2 and
                        // tmpRecType2 values in RepOpt are left as the previous branch set them.
                        customAction1Control.IsVisible = false;
                        if (!_isInitialLoad) customAction1Control.StringValue = "";
                        customAction1Control.ShowAsDropdown = false;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
                    }
                    setOptionVisibility(292, true);
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(584, true);
                    if (_repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.SALE_RETURN || _repOptionsVM.RepOpt?.tmpVchType == VoucherConstants.PURCHASE_RETURN)
                    {
                        setOptionVisibility(269, true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Stores the chosen type range in CustomAction2Value and shows or hides the option 569
        /// control. Choice 1 shows it. Choice 3 hides it and, on a user change, clears both the
        /// control's text and the saved name and code.
        /// </summary>
        private void handleSalePurchaseTypeRangeChange(int typeRange)
        {
            if (_repOptionsVM == null) return;
            // restoreBillsFIFOCsr later reads CustomAction2Value to pick a report id, so this
            // write also affects that handler.
            if (_repOptionsVM.RepOpt != null) _repOptionsVM.RepOpt.CustomAction2Value = typeRange;

            var customAction2Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 569);
            // Only 1 and 3 have cases. A value of 2 is stored in CustomAction2Value but leaves the
            // control's visibility unchanged.
            switch (typeRange)
            {
                case 1:
                    if (customAction2Control != null) customAction2Control.IsVisible = true;
                    break;
                case 3:
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = false;
                        if (!_isInitialLoad) customAction2Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null && !_isInitialLoad)
                    {
                        // tmpMasterCode1 is the same field that the party and item pickers in this
                        // class reset, so choosing 3 here also clears any code they stored.
                        _repOptionsVM.RepOpt.STName = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Switches between the detailed and summary brokerage reports by rewriting CsrName and
        /// RepID. It also shows or hides the option 251 picker and the block flags for custom
        /// columns.
        /// </summary>
        private void handleBrokerageMasterChsChange(int masterChs)
        {
            // 1 = CSR_Brockerage (RepID 321), 2 = CSR_BrockerageSum (RepID 322).
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (masterChs)
            {
                case 1: // CSR_Brockerage
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            // The quaranex is refreshed only after the text is cleared, and only
                            // on a user change.
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.CsrName = "CSR_Brockerage";
                        _repOptionsVM.RepOpt.RepID = 321;
                        // RepID is written to both RepOpt and the view model so the two stay
                        // equal. The summary branch does the same with 322.
                        _repOptionsVM.RepID = 321;
                        _repOptionsVM.RepOpt.lvwAllowSorting = true;
                        _repOptionsVM.RepOpt.Int1 = 1;
                        // SmallFont is set only in this branch. The summary branch leaves it as it
                        // was.
                        _repOptionsVM.RepOpt.SmallFont = true;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                        // Enable custom action controls for detailed brokerage
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = false;
                        _repOptionsVM.RepOpt.BlockAccMastInReportForCustomColumn = false;
                        _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = false;
                        _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = false;
                    }
                    // Options 269 and 405 are toggled in opposite directions: the detailed report
                    // shows 269 and hides 405, and the summary report does the reverse.
                    setOptionVisibility(269, true);
                    setOptionVisibility(405, false);
                    break;

                case 2: // CSR_BrockerageSum
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        if (!_isInitialLoad) customAction1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.CsrName = "CSR_BrockerageSum";
                        _repOptionsVM.RepOpt.RepID = 322;
                        _repOptionsVM.RepID = 322;
                        _repOptionsVM.RepOpt.lvwAllowSorting = false;
                        _repOptionsVM.RepOpt.Int1 = 2;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                        // Disable custom action controls for summary brokerage
                        _repOptionsVM.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockAccMastInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _repOptionsVM.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                    setOptionVisibility(269, false);
                    setOptionVisibility(405, true);
                    break;
            }
        }

        /// <summary>
        /// Applies the Single Party (1), Group (2) or All (3) choice for the bills report. The
        /// caller passes in the second control; only the option 251 picker is looked up here. The
        /// RepOpt fields Int1, MasterRange, tmpMasterType1 and tmpRecType1, and the report id,
        /// follow the choice.
        /// </summary>
        private void handleBillsRecPayFIFOMasterChsChange(int chs, RepOptionControlInfo customAction2Control)
        {
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (chs)
            {
                case 3: // All
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        // Unlike the Group and Single Party branches, All clears the picker text
                        // even during the initial load.
                        customAction1Control.StringValue = "";
                    }
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // Int1 runs opposite to chs. chs 3 gives Int1 1, chs 2 gives Int1 2, and
                        // chs 1 gives Int1 3.
                        _repOptionsVM.RepOpt.Int1 = 1;
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        _repOptionsVM.RepOpt.MasterName1 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        // For All and Group, the report id depends on the stored
                        // CustomAction2Value through restoreBillsFIFOCsr. Single Party sets a
                        // fixed id instead.
                        restoreBillsFIFOCsr();
                    }
                    setOptionVisibility(269, true);
                    break;

                case 2: // Group
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Party Group";
                        customAction1Control.MasterType = MasterConstants.AGRP_MAST;
                        customAction1Control.RecType = 203;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 2;
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 203;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                        restoreBillsFIFOCsr();
                    }
                    setOptionVisibility(269, true);
                    break;

                case 1: // Single Party
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Party";
                        customAction1Control.MasterType = MasterConstants.ACC_MAST;
                        customAction1Control.RecType = 103;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (customAction2Control != null)
                    {
                        // The second control is hidden only for Single Party. All and Group show
                        // it.
                        customAction2Control.IsVisible = false;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 3;
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 103;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                        _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                        // Single Party always uses report 214, whatever CustomAction2Value holds.
                        _repOptionsVM.RepOpt.RepID = 214;
                    }
                    setOptionVisibility(269, true);
                    break;
            }
        }

        /// <summary>
        /// Picks the bills report id from the stored CustomAction2Value. CsrName is the same in
        /// both branches. It does nothing when there is no view model or RepOpt.
        /// </summary>
        private void restoreBillsFIFOCsr()
        {
            if (_repOptionsVM?.RepOpt == null) return;
            // For example, CustomAction2Value = 2 gives RepID 215, and 1, 3 or any other value
            // gives 213.
            if (_repOptionsVM.RepOpt.CustomAction2Value == 2)
            {
                _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                _repOptionsVM.RepOpt.RepID = 215;
            }
            else
            {
                _repOptionsVM.RepOpt.CsrName = "CSR_BillsRecPay_FIFO";
                _repOptionsVM.RepOpt.RepID = 213;
            }
        }

        /// <summary>
        /// Switches the ageing report between Party (1) and Party Group (2). It stores the choice
        /// in Int2 and sets the report id, CsrName, DirectChildOnly and the date caption. For Party
        /// it then hands off to handleAgeingFIFOPartyChsChange.
        /// </summary>
        private void handleAgeingFIFOReportTypeChange(int repChs, RepOptionControlInfo customAction2Control)
        {
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // Int2 is written before the switch, so any value, even one that matches no case, is
            // stored.
            if (_repOptionsVM.RepOpt != null) _repOptionsVM.RepOpt.Int2 = repChs;
            switch (repChs)
            {
                case 1: // Party
                    if (customAction2Control != null) customAction2Control.IsVisible = true;
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.RepID = 66;
                        _repOptionsVM.RepOpt.CsrName = "CSR_AccAgeing_FIFO";
                        _repOptionsVM.RepOpt.DirectChildOnly = false;
                        _repOptionsVM.RepOpt.strRepDate = "Party Status as on";
                    }
                    // When RepOpt is null the party choice falls back to 1 (Single). Otherwise the
                    // stored CustomAction2Value decides which picker setup follows.
                    int ageChs = _repOptionsVM.RepOpt?.CustomAction2Value ?? 1;
                    // The party choice handler sets up the option 251 picker and options 600, 601
                    // and 269, so this branch does not set them itself.
                    handleAgeingFIFOPartyChsChange(ageChs);
                    break;

                case 2: // Party Group
                    if (customAction2Control != null) customAction2Control.IsVisible = false;
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        // Party Group clears the picker text even during the initial load, and it
                        // also resets the saved name and code.
                        customAction1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.RepID = 71;
                        _repOptionsVM.RepOpt.CsrName = "CSR_AccAgeing_FIFO";
                        // DirectChildOnly is true only for Party Group. The Party branch sets it
                        // to false.
                        _repOptionsVM.RepOpt.DirectChildOnly = true;
                        _repOptionsVM.RepOpt.strRepDate = "Party Group Status as on";
                        _repOptionsVM.RepOpt.MasterName1 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                    // These are the same three options that handleAgeingFIFOPartyChsChange shows
                    // for All and Group.
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(269, false);
                    break;
            }
        }

        /// <summary>
        /// Sets up the option 251 picker for the party ageing choice: All (3), Group (2) or Single
        /// (1). Int1 and the visibility of options 600, 601 and 269 follow the choice.
        /// </summary>
        private void handleAgeingFIFOPartyChsChange(int chs)
        {
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (chs)
            {
                case 3: // All
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        customAction1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // The same reversed mapping as in the bills handler: All gives Int1 1,
                        // Group gives 2, and Single gives 3.
                        _repOptionsVM.RepOpt.Int1 = 1;
                        // The All branch does not touch MasterRange, so it keeps whatever an
                        // earlier choice stored.
                        _repOptionsVM.RepOpt.MasterName1 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(269, true);
                    break;

                case 2: // Group
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Party Group";
                        customAction1Control.MasterType = MasterConstants.AGRP_MAST;
                        customAction1Control.RecType = 203;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            // The quaranex is refreshed only after the user changes the choice,
                            // right after the text is cleared.
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 2;
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 203;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(269, true);
                    break;

                case 1: // Single
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Party";
                        customAction1Control.MasterType = MasterConstants.ACC_MAST;
                        customAction1Control.RecType = 103;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 3;
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 103;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Single hides options 600, 601 and 269. The All and Group branches show them.
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(269, false);
                    break;
            }
        }

        /// <summary>
        /// Switches the stock ageing report between Item (1) and Item Group (2). The choice is
        /// stored in MasterRange. For Item it passes the stored item choice on to
        /// handleStockAgeingFIFOItemChsChange.
        /// </summary>
        private void handleStockAgeingFIFOReportTypeChange(int repChs, RepOptionControlInfo customAction2Control)
        {
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // MasterRange takes the report type itself here, not a master range choice.
            if (_repOptionsVM.RepOpt != null) _repOptionsVM.RepOpt.MasterRange = repChs;
            switch (repChs)
            {
                case 1: // Item
                    if (customAction2Control != null) customAction2Control.IsVisible = true;
                    if (_repOptionsVM.RepOpt != null) _repOptionsVM.RepOpt.DirectChildOnly = false;
                    // When RepOpt is null the item choice falls back to 3 (All), which hides the
                    // picker.
                    int itemChs = _repOptionsVM.RepOpt?.CustomAction2Value ?? 3;
                    handleStockAgeingFIFOItemChsChange(itemChs);
                    break;

                case 2: // Item Group
                    if (customAction2Control != null) customAction2Control.IsVisible = false;
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        customAction1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.DirectChildOnly = true;
                        // Int1 is set to 0 for Item Group, a value the item choice handler never
                        // uses, since it writes 1, 2 or 3.
                        _repOptionsVM.RepOpt.Int1 = 0;
                        _repOptionsVM.RepOpt.MasterName1 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                    // Item Group hides options 292, 602, 603, 583 and 268. Switching back to Item
                    // lets the item choice handler show them again.
                    setOptionVisibility(292, false);
                    setOptionVisibility(602, false);
                    setOptionVisibility(603, false);
                    setOptionVisibility(583, false);
                    setOptionVisibility(268, false);
                    break;
            }
        }

        /// <summary>
        /// Sets up the option 251 picker for the stock ageing item choice: All (3), Item Group (2)
        /// or Single Item (1). Int1, the master and record types, and the visibility of options
        /// 602, 603, 583, 268 and 292 follow the choice.
        /// </summary>
        private void handleStockAgeingFIFOItemChsChange(int chs)
        {
            if (_repOptionsVM == null) return;

            var customAction1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (chs)
            {
                case 3: // All
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = false;
                        customAction1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // All gives Int1 1, Item Group gives 2, and Single Item gives 3.
                        _repOptionsVM.RepOpt.Int1 = 1;
                        _repOptionsVM.RepOpt.MasterName1 = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                    setOptionVisibility(602, true);
                    setOptionVisibility(603, true);
                    setOptionVisibility(583, true);
                    setOptionVisibility(268, true);
                    setOptionVisibility(292, true);
                    break;

                case 2: // Item Group
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Item Group";
                        customAction1Control.MasterType = MasterConstants.IGRP_MAST;
                        // RecType 4 here and tmpRecType1 4 below must stay the same.
                        customAction1Control.RecType = 4;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(602, true);
                    setOptionVisibility(603, true);
                    setOptionVisibility(583, true);
                    setOptionVisibility(268, true);
                    setOptionVisibility(292, true);
                    break;

                case 1: // Single Item
                    if (customAction1Control != null)
                    {
                        customAction1Control.IsVisible = true;
                        customAction1Control.Label = "Select Item";
                        customAction1Control.MasterType = MasterConstants.ITEM_MAST;
                        // RecType 3 here and tmpRecType1 3 below must stay the same.
                        customAction1Control.RecType = 3;
                        customAction1Control.ShowAsDropdown = false;
                        customAction1Control.HasBrowseButton = true;
                        if (!_isInitialLoad)
                        {
                            customAction1Control.StringValue = "";
                            updateMasterName1QuaraNex(customAction1Control);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.Int1 = 3;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Single Item hides options 602, 603 and 583 but keeps option 268 shown.
                    setOptionVisibility(602, false);
                    setOptionVisibility(603, false);
                    setOptionVisibility(583, false);
                    setOptionVisibility(268, true);
                    // Option 292 is shown only when MCRange equals 3. For example, MCRange 3 shows
                    // it and MCRange 1 hides it. A null RepOpt makes the comparison false, so the
                    // option is hidden.
                    bool mcRange = _repOptionsVM.RepOpt?.MCRange == 3;
                    setOptionVisibility(292, mcRange);
                    break;
            }
        }
    }
}
