/*
 * Reconfigures the report options dialog when a monthly summary report changes format or
 * selection, for both the account-based and the item-based variants. Each handler finds option
 * controls in _viewModel.OptionControls by numeric OptionId and changes their visibility, labels,
 * dropdown lists and lookup types. It also writes the matching settings into _viewModel.RepOpt, so
 * the report parameters stay in step with what the dialog shows. The _isInitialLoad flag splits
 * the behaviour: while it is set, selections already held in RepOpt are restored, and otherwise
 * they are reset to the first choice. Several handlers then refresh the lookup control
 * _masterName1QuaraNex after changing option 251.
 */
#nullable disable
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.Constants;
using Controller.Helpers;
using Domain.Constants;
using Heimdall;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Key = System.Windows.Input.Key;

#endregion

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Repotrs custom option dialog window
    /// </summary>
    public partial class frmRepOptionsDialog : System.Windows.Window
    {
        #region Custom Action Handlers

        /// <summary>
        /// Applies format 1 or format 2 to the account monthly summary. It sets the report identity
        /// fields (CsrName, ProjectName, RepID and the list-view flags), then rebuilds options 700,
        /// 551 and 251 from the current RepOpt values. Any other formatType changes nothing. A
        /// missing option control is skipped, but RepOpt is still updated, so the report parameters
        /// are set even when the dialog has no such control.
        /// </summary>
        private void handleMonthlySummaryFormatChange(int formatType)
        {
            // RepOpt is read and written throughout the method, so nothing is done without it.
            if (_viewModel?.RepOpt == null) return;

            // A lookup gives null when OptionControls is null or when the report has no control
            // with that id, and each later use checks for it.
            var option700Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 700);
            var option551Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 551);
            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (formatType == 1)
            {
                _viewModel.RepOpt.CsrName = "CSR_AccSumVertical";
                _viewModel.RepOpt.ProjectName = "BM2LA";
                _viewModel.RepOpt.RepID = 50;
                _viewModel.RepOpt.lvwAllowSorting = true;
                _viewModel.RepOpt.DisAllowColumnResize = false;

                // The captions in CustomAction1Items and the values in CustomAction1Values are
                // parallel lists. Position 0 maps to value 1 and position 1 to value 2. The index
                // lookup below depends on both lists keeping the same length and order.
                if (option700Item != null)
                {
                    option700Item.IsVisible = true;
                    option700Item.Label = "Monthly Summary for";
                    option700Item.DropdownItems = new List<string> { "Account", "Group" };
                    _viewModel.RepOpt.CustomAction1Items = new List<string> { "Account", "Group" };
                    _viewModel.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // Once the dialog has loaded, switching format resets the choice to 1
                    // (Account). During the initial load the stored value is kept and only its
                    // caption is rebuilt.
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.CustomAction1Value = 1;
                        option700Item.IntValue = 1;
                        option700Item.StringValue = "Account";
                    }
                    else
                    {
                        int currentValue = _viewModel.RepOpt.CustomAction1Value;
                        option700Item.IntValue = currentValue;
                        // Maps the stored value back to its caption. A stored 2 gives index 1 and
                        // the caption Group. A value not in the list, such as 0, gives -1 and
                        // shows Account, while IntValue still holds the raw 0.
                        int index = _viewModel.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        option700Item.StringValue = index >= 0 ? _viewModel.RepOpt.CustomAction1Items[index] : "Account";
                    }
                }

                // Format 1 sets IgnoreAccRangeType to 4 whatever the mode.
                _viewModel.RepOpt.IgnoreAccRangeType = 4;
                // This is read after the option 700 block. Outside the initial load it is
                // therefore false whenever that block ran, because the value was just reset to 1.
                bool isGroupMode = _viewModel.RepOpt.CustomAction1Value == 2;
                _viewModel.RepOpt.strAccRange = isGroupMode ? "Group Range" : "Account Range";

                if (option551Item != null)
                {
                    option551Item.IsVisible = true;
                    option551Item.Label = isGroupMode ? "Group Range" : "Account Range";
                    option551Item.DropdownItems = isGroupMode 
                        ? new List<string> { "One Group", "Group of Groups", "All Groups" } 
                        : new List<string> { "One Account", "Group of Accounts", "All Accounts" };
                    // Outside the initial load the range goes back to its first choice. AccRange
                    // and MasterRange are both set, so later reads of either agree.
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.AccRange = 1;
                        _viewModel.RepOpt.MasterRange = 1;
                        option551Item.IntValue = 1;
                        option551Item.StringValue = isGroupMode ? "One Group" : "One Account";
                    }
                    else
                    {
                        // A stored AccRange of zero or below counts as 1. The range then picks its
                        // caption by position: range 2 in group mode gives Group of Groups. A
                        // range above 3 keeps its number in IntValue but shows the first caption.
                        int range = _viewModel.RepOpt.AccRange > 0 ? _viewModel.RepOpt.AccRange : 1;
                        _viewModel.RepOpt.MasterRange = range;
                        option551Item.IntValue = range;
                        var rangeValues = isGroupMode 
                            ? new[] { "One Group", "Group of Groups", "All Groups" }
                            : new[] { "One Account", "Group of Accounts", "All Accounts" };
                        option551Item.StringValue = range >= 1 && range <= 3 ? rangeValues[range - 1] : (isGroupMode ? "One Group" : "One Account");
                    }
                }

                // Takes AccRange as it stands after the block above, again treating non-positive
                // values as 1. A value of 3 (the All choice) hides option 251, and 2 turns it into
                // a group lookup.
                int masterChs = _viewModel.RepOpt.AccRange > 0 ? _viewModel.RepOpt.AccRange : 1;

                if (option251Item != null)
                {
                    option251Item.IsVisible = masterChs != 3;
                    // Range 2 always looks up groups. The label names a parent group when the
                    // summary itself is by group.
                    if (masterChs == 2)
                    {
                        option251Item.Label = isGroupMode ? "Select Parent Group" : "Select Group";
                        option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                        option251Item.RecType = 2;
                    }
                    else
                    {
                        option251Item.Label = isGroupMode ? "Group Name" : "Account Name";
                        // Any other range picks the master and record types by mode alone: group
                        // mode gives 1 and 2, account mode gives 2 and 107.
                        option251Item.MasterType = isGroupMode ? 1 : 2;
                        option251Item.RecType = isGroupMode ? 2 : 107;
                    }
                    option251Item.ShowAsDropdown = false;
                    option251Item.DropdownItems = null;
                    // Outside the initial load the chosen name is emptied.
                    // updateMasterName1QuaraNex then passes the new types to the lookup control,
                    // so a name picked under the old type is not kept.
                    if (!_isInitialLoad)
                    {
                        option251Item.StringValue = "";
                        updateMasterName1QuaraNex(option251Item);
                    }
                }

                _viewModel.RepOpt.strMasterName1 = isGroupMode ? "Group Name" : "Account Name";
                // Group mode or range 2 gives master type 1 and record type 2. Only account mode
                // with range 1 or 3 gives 2 and 107; for example, account mode with range 2 yields
                // 1 and 2.
                _viewModel.RepOpt.tmpMasterType1 = isGroupMode || masterChs == 2 ? 1 : 2;
                _viewModel.RepOpt.tmpRecType1 = isGroupMode || masterChs == 2 ? 2 : 107;
                // Int1 and Int3 carry the mode, 1 for account and 2 for group.
                // handleMonthlySummaryVerticalRangeChange reads Int1 to pick its lookups.
                _viewModel.RepOpt.Int1 = isGroupMode ? 2 : 1;
                _viewModel.RepOpt.Int3 = isGroupMode ? 2 : 1;

                // Format 1 hides option 269 and shows option 294; format 2 does the reverse.
                setOptionVisibility(269, false);
                setOptionVisibility(294, true);
            }
            else if (formatType == 2)
            {
                // Format 2 has no range option. Option 551 is hidden, and option 700 itself
                // chooses between all accounts (1) and a group of accounts (2); the choice is
                // copied into MasterRange.
                _viewModel.RepOpt.CsrName = "CSR_AccSumHorizontal";
                _viewModel.RepOpt.ProjectName = "BMBR1";
                _viewModel.RepOpt.RepID = 55;
                _viewModel.RepOpt.lvwAllowSorting = true;
                _viewModel.RepOpt.DisAllowColumnResize = true;

                if (option700Item != null)
                {
                    option700Item.IsVisible = true;
                    option700Item.Label = "Monthly Summary for";
                    option700Item.DropdownItems = new List<string> { "All Accounts", "Group of Accounts" };
                    _viewModel.RepOpt.CustomAction1Items = new List<string> { "All Accounts", "Group of Accounts" };
                    _viewModel.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // As in format 1, a loaded dialog resets the choice to 1, while the initial
                    // load restores the stored value with All Accounts as the fallback caption.
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.CustomAction1Value = 1;
                        option700Item.IntValue = 1;
                        option700Item.StringValue = "All Accounts";
                    }
                    else
                    {
                        int currentValue = _viewModel.RepOpt.CustomAction1Value;
                        option700Item.IntValue = currentValue;
                        int index = _viewModel.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        option700Item.StringValue = index >= 0 ? _viewModel.RepOpt.CustomAction1Items[index] : "All Accounts";
                    }
                }

                if (option551Item != null)
                {
                    // Option 551 is only hidden, so its stored AccRange is left as it was.
                    option551Item.IsVisible = false;
                }

                // A non-positive stored choice counts as 1: a stored 0 gives 1 and hides option
                // 251.
                int selectedMasterCht = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;
                _viewModel.RepOpt.MasterRange = selectedMasterCht;

                if (selectedMasterCht == 1)
                {
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = false;
                        // During the initial load the stored text of option 251 is kept even
                        // though the control is hidden.
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                        }
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                    }
                }
                else
                {
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.Label = "Select Group";
                        option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                        option251Item.RecType = 2;
                    }
                }

                // These group lookup settings are written whatever the choice, even when option
                // 251 is hidden.
                _viewModel.RepOpt.strMasterName1 = "Select Group";
                _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.AGRP_MAST;
                _viewModel.RepOpt.tmpRecType1 = 2;
                setOptionVisibility(269, true);
                setOptionVisibility(294, false);

                // Recomputes the same defaulted choice and hands it to
                // handleMonthlySummaryHorizontalMasterChsChange. That handler repeats the
                // visibility step, and for choice 1 it also empties the stored master name and
                // code.
                int masterCh2 = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;
                handleMonthlySummaryHorizontalMasterChsChange(masterCh2);
            }
        }

        /// <summary>
        /// Applies the format 2 account choice from option 700. Choice 1 hides option 251 and
        /// empties MasterName1 and tmpMasterCode1. Choice 2 shows option 251 as a group lookup with
        /// master type AGRP_MAST and record type 2. Unlike most handlers here it has no
        /// initial-load check, so a stored choice of 1 empties the name during loading too. Any
        /// other value only updates MasterRange.
        /// </summary>
        private void handleMonthlySummaryHorizontalMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;

            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            _viewModel.RepOpt.MasterRange = masterChs;

            if (masterChs == 1)
            {
                if (option251Item != null)
                {
                    option251Item.IsVisible = false;
                    option251Item.StringValue = "";
                }
                // Empties the stored name and code, so no group from an earlier choice stays in
                // RepOpt.
                _viewModel.RepOpt.MasterName1 = "";
                _viewModel.RepOpt.tmpMasterCode1 = 0;
            }
            else if (masterChs == 2)
            {
                if (option251Item != null)
                {
                    option251Item.IsVisible = true;
                    option251Item.Label = "Select Group";
                    option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                    option251Item.RecType = 2;
                }
                _viewModel.RepOpt.strMasterName1 = "Select Group";
                _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.AGRP_MAST;
                _viewModel.RepOpt.tmpRecType1 = 2;
            }
        }

        /// <summary>
        /// Handles a change of option 700 in the account format 1 summary. Choice 1 sets up account
        /// lookups and choice 2 group lookups; each resets option 551 to its first range and
        /// empties option 251. Int1 receives the choice and Int2 its opposite, so 1 gives 2 and 2
        /// gives 1. It returns at once during the initial load. Values other than 1 and 2 set Int1
        /// and leave the rest of RepOpt as it was.
        /// </summary>
        private void handleMonthlySummaryAccountGroupChange(int masterChs)
        {
            if (_isInitialLoad) return;

            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            var option551Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 551);

            _viewModel.RepOpt.Int1 = masterChs;
            
            switch (masterChs)
            {
                case 1:
                    _viewModel.RepOpt.Int2 = 2;
                    _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.ACC_MAST;
                    _viewModel.RepOpt.tmpRecType1 = 107;
                    _viewModel.RepOpt.strMasterName1 = "Account Name";
                    
                    if (option551Item != null)
                    {
                        option551Item.Label = "Account Range";
                        option551Item.DropdownItems = new List<string> { "One Account", "Group of Accounts", "All Accounts" };
                        option551Item.IntValue = 1;
                        option551Item.StringValue = "One Account";
                    }
                    _viewModel.RepOpt.strAccRange = "Account Range";
                    // The range goes back to 1 in both AccRange and MasterRange, with RepSubID 1
                    // to match, just as handleMonthlySummaryVerticalRangeChange sets for range 1.
                    _viewModel.RepOpt.AccRange = 1;
                    _viewModel.RepOpt.MasterRange = 1;
                    _viewModel.RepOpt.RepSubID = 1;
                    
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.Label = "Account Name";
                        option251Item.MasterType = Controller.Constants.MasterConstants.ACC_MAST;
                        option251Item.RecType = 107;
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                        }
                    }
                    break;
                    
                case 2:
                    _viewModel.RepOpt.Int2 = 1;
                    _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.AGRP_MAST;
                    _viewModel.RepOpt.tmpRecType1 = 2;
                    _viewModel.RepOpt.strMasterName1 = "Group Name";
                    
                    if (option551Item != null)
                    {
                        option551Item.Label = "Group Range";
                        option551Item.DropdownItems = new List<string> { "One Group", "Group of Groups", "All Groups" };
                        option551Item.IntValue = 1;
                        option551Item.StringValue = "One Group";
                    }
                    _viewModel.RepOpt.strAccRange = "Group Range";
                    _viewModel.RepOpt.AccRange = 1;
                    _viewModel.RepOpt.MasterRange = 1;
                    _viewModel.RepOpt.RepSubID = 1;
                    
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.Label = "Group Name";
                        option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                        option251Item.RecType = 2;
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                        }
                    }
                    break;
            }
            
            // Pushes the new master type into the lookup control and the new record type into its
            // browse helper, and refreshes the browse. It then empties the control's text to match
            // the cleared option. The browse refresh is skipped when no helper exists.
            if (_masterName1QuaraNex != null && option251Item != null)
            {
                _masterName1QuaraNex.MasterType = option251Item.MasterType;
                if (_masterName1BrHelp != null)
                {
                    _masterName1BrHelp.RecType = option251Item.RecType;
                    _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, false);
                }
                if (!_isInitialLoad)
                {
                    _masterName1QuaraNex.Text = "";
                }
            }
        }

        /// <summary>
        /// Handles a change of option 551 in the account format 1 summary. The value goes into both
        /// MasterRange and AccRange, and option 251 is set up for that range. Range 1 looks up a
        /// single account or group by mode, range 2 looks up a group, and range 3 hides the option
        /// and empties the stored master. Nothing happens during the initial load.
        /// </summary>
        private void handleMonthlySummaryVerticalRangeChange(int rangeValue)
        {
            if (_viewModel == null)
                return;

            if (_isInitialLoad)
                return;

            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // The mode comes from Int1, which the format and account/group handlers set to 1 for
            // accounts and 2 for groups.
            bool isAccountMode = _viewModel.RepOpt.Int1 == 1;

            _viewModel.RepOpt.MasterRange = rangeValue;
            _viewModel.RepOpt.AccRange = rangeValue;

            // Every value other than 1 gives RepSubID 2, so range 3, and also 0, both give 2.
            if (rangeValue == 1)
            {
                _viewModel.RepOpt.RepSubID = 1;
            }
            else
            {
                _viewModel.RepOpt.RepSubID = 2;
            }

            switch (rangeValue)
            {
                case 1:
                    // These literal pairs match what handleMonthlySummaryFormatChange writes for
                    // range 1: 2 and 107 for accounts, 1 and 2 for groups.
                    _viewModel.RepOpt.tmpMasterType1 = isAccountMode ? 2 : 1;
                    _viewModel.RepOpt.tmpRecType1 = isAccountMode ? 107 : 2;
                    _viewModel.RepOpt.strMasterName1 = isAccountMode ? "Account Name" : "Group Name";
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                        if (isAccountMode)
                        {
                            option251Item.Label = "Account Name";
                            option251Item.MasterType = Controller.Constants.MasterConstants.ACC_MAST;
                            option251Item.RecType = 107;
                        }
                        else
                        {
                            option251Item.Label = "Group Name";
                            option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                            option251Item.RecType = 2;
                        }
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                            updateMasterName1QuaraNex(option251Item);
                        }
                    }
                    break;

                // Range 2 leaves strMasterName1 unchanged and switches only the lookup types to
                // groups.
                case 2:
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                        option251Item.Label = isAccountMode ? "Select Group" : "Select Parent Group";
                        option251Item.MasterType = Controller.Constants.MasterConstants.AGRP_MAST;
                        option251Item.RecType = 2;
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                            updateMasterName1QuaraNex(option251Item);
                        }
                    }
                    _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.AGRP_MAST;
                    _viewModel.RepOpt.tmpRecType1 = 2;
                    break;

                // Range 3 hides option 251 and empties the stored name and code. tmpMasterType1
                // and tmpRecType1 keep whatever the previous range left.
                case 3:
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = false;
                        option251Item.StringValue = "";
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                    }
                    _viewModel.RepOpt.MasterName1 = "";
                    _viewModel.RepOpt.tmpMasterCode1 = 0;
                    break;
            }

            // This runs for every range, including 3, so the lookup control follows option 251's
            // types even while it is hidden.
            if (_masterName1QuaraNex != null && option251Item != null)
            {
                _masterName1QuaraNex.MasterType = option251Item.MasterType;
                if (_masterName1BrHelp != null)
                {
                    _masterName1BrHelp.RecType = option251Item.RecType;
                    _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, false);
                }
                if (!_isInitialLoad)
                {
                    _masterName1QuaraNex.Text = "";
                }
            }
        }

        /// <summary>
        /// Applies format 1 or 2 to the item monthly summary, along the same lines as the account
        /// version but with item and item-group lookups, other report ids and extra options. In
        /// format 1 group mode, option 258's list shrinks to two entries and a stored IUT of 2 is
        /// forced back to 0. Format 2 offers all three entries and ends by calling
        /// handleInvMonthlySummaryHorizontalMasterChsChange.
        /// </summary>
        private void handleInvMonthlySummaryFormatChange(int formatType)
        {
            if (_viewModel?.RepOpt == null) return;

            var option700Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 700);
            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (formatType == 1)
            {
                _viewModel.RepOpt.CsrName = "CSR_ItemSumVertical";
                _viewModel.RepOpt.ProjectName = "BM2LA";
                _viewModel.RepOpt.RepID = 1051;
                _viewModel.RepOpt.lvwAllowSorting = false;
                _viewModel.RepOpt.DisAllowColumnResize = false;

                if (option700Item != null)
                {
                    option700Item.IsVisible = true;
                    option700Item.Label = "Monthly Summary for";
                    option700Item.DropdownItems = new List<string> { "Item", "Item Group" };
                    _viewModel.RepOpt.CustomAction1Items = new List<string> { "Item", "Item Group" };
                    _viewModel.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // A loaded dialog resets the choice to 1 (Item). The initial load restores the
                    // stored value, with Item as the fallback caption when the value is not in the
                    // list.
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.CustomAction1Value = 1;
                        option700Item.IntValue = 1;
                        option700Item.StringValue = "Item";
                    }
                    else
                    {
                        int currentValue = _viewModel.RepOpt.CustomAction1Value;
                        option700Item.IntValue = currentValue;
                        int index = _viewModel.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        option700Item.StringValue = index >= 0 ? _viewModel.RepOpt.CustomAction1Items[index] : "Item";
                    }
                }

                // This is read after the option 700 block. Outside the initial load it is
                // therefore false whenever that block ran.
                bool isGroupMode = _viewModel.RepOpt.CustomAction1Value == 2;

                if (option251Item != null)
                {
                    option251Item.IsVisible = true;
                    option251Item.Label = isGroupMode ? "Group Name" : "Item Name";
                    // Group mode uses master type 5 and record type 4, and item mode uses 6 and 3.
                    // The same pairs are written into tmpMasterType1 and tmpRecType1 below.
                    option251Item.MasterType = isGroupMode ? 5 : 6;
                    option251Item.RecType = isGroupMode ? 4 : 3;
                    option251Item.ShowAsDropdown = false;
                    option251Item.DropdownItems = null;
                    if (!_isInitialLoad)
                    {
                        option251Item.StringValue = "";
                        updateMasterName1QuaraNex(option251Item);
                    }
                }

                _viewModel.RepOpt.strMasterName1 = isGroupMode ? "Group Name" : "Item Name";
                _viewModel.RepOpt.tmpMasterType1 = isGroupMode ? 5 : 6;
                _viewModel.RepOpt.tmpRecType1 = isGroupMode ? 4 : 3;
                // IUTAllowBoth is false in group mode, and option 258 below drops its third entry
                // to match.
                _viewModel.RepOpt.IUTAllowBoth = !isGroupMode;

                var option258Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                if (option258Item != null)
                {
                    // Entry i is built from iutNo2Str(i), so a position in the list matches its
                    // IUT number.
                    var allowedItems = new List<string> { CommonFnc.iutNo2Str(0), CommonFnc.iutNo2Str(1) };
                    if (!isGroupMode)
                    {
                        allowedItems.Add(CommonFnc.iutNo2Str(2));
                    }
                    option258Item.DropdownItems = allowedItems;
                    
                    // A stored IUT of 2 has no entry in the shortened list. It is reset to 0, and
                    // the control shows the caption for 0.
                    if (isGroupMode && _viewModel.RepOpt.IUT == 2)
                    {
                        _viewModel.RepOpt.IUT = 0;
                        option258Item.IntValue = 0;
                        option258Item.StringValue = CommonFnc.iutNo2Str(0);
                    }
                }

                setOptionVisibility(109, true);
                // Option 147 is shown only when CompSettings.BegFY differs from
                // CompSettings.CurFY.
                setOptionVisibility(147, CompSettings.BegFY != CompSettings.CurFY);
                setOptionVisibility(120, !isGroupMode);
                setOptionVisibility(400, false);
                setOptionVisibility(268, isGroupMode);
                
                // Group mode also turns off IncludeMaster2 and hides option 252. Item mode does
                // not change either of them here.
                if (isGroupMode)
                {
                    _viewModel.RepOpt.IncludeMaster2 = false;
                    setOptionVisibility(252, false);
                }
            }
            else if (formatType == 2)
            {
                _viewModel.RepOpt.CsrName = "CSR_ItemSumHorizontal";
                _viewModel.RepOpt.ProjectName = "BMBR1";
                _viewModel.RepOpt.RepID = 1056;
                _viewModel.RepOpt.lvwAllowSorting = true;
                _viewModel.RepOpt.DisAllowColumnResize = true;

                if (option700Item != null)
                {
                    option700Item.IsVisible = true;
                    option700Item.Label = "Monthly Summary for";
                    option700Item.DropdownItems = new List<string> { "All Items", "Group of Items" };
                    _viewModel.RepOpt.CustomAction1Items = new List<string> { "All Items", "Group of Items" };
                    _viewModel.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.CustomAction1Value = 1;
                        option700Item.IntValue = 1;
                        option700Item.StringValue = "All Items";
                    }
                    else
                    {
                        int currentValue = _viewModel.RepOpt.CustomAction1Value;
                        option700Item.IntValue = currentValue;
                        int index = _viewModel.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        option700Item.StringValue = index >= 0 ? _viewModel.RepOpt.CustomAction1Items[index] : "All Items";
                    }
                }

                // As in the account version, a non-positive choice counts as 1.
                int selectedMasterCht = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;
                _viewModel.RepOpt.MasterRange = selectedMasterCht;

                if (selectedMasterCht == 1)
                {
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            option251Item.StringValue = "";
                        }
                        option251Item.ShowAsDropdown = false;
                        option251Item.DropdownItems = null;
                    }
                }
                else
                {
                    // Choice 2 turns option 251 into an item-group lookup; the item version uses
                    // IGRP_MAST and record type 4 where the account version uses AGRP_MAST and 2.
                    if (option251Item != null)
                    {
                        option251Item.IsVisible = true;
                        option251Item.Label = "Select Group";
                        option251Item.MasterType = Controller.Constants.MasterConstants.IGRP_MAST;
                        option251Item.RecType = 4;
                    }
                }

                _viewModel.RepOpt.strMasterName1 = "Select Group";
                _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.IGRP_MAST;
                _viewModel.RepOpt.tmpRecType1 = 4;
                // Format 2 always allows all three IUT entries and puts the full list back into
                // option 258.
                _viewModel.RepOpt.IUTAllowBoth = true;

                var option258ItemHorizontal = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                if (option258ItemHorizontal != null)
                {
                    option258ItemHorizontal.DropdownItems = new List<string> 
                    { 
                        CommonFnc.iutNo2Str(0), 
                        CommonFnc.iutNo2Str(1), 
                        CommonFnc.iutNo2Str(2) 
                    };
                }

                // Format 2 shows options 400, 120 and 268 and hides 109, 147 and 160.
                setOptionVisibility(400, true);
                setOptionVisibility(120, true);
                setOptionVisibility(268, true);
                setOptionVisibility(109, false);
                setOptionVisibility(147, false);
                setOptionVisibility(160, false);

                // Passes the choice on to handleInvMonthlySummaryHorizontalMasterChsChange. That
                // handler returns at once during the initial load, so at that point only the
                // settings above apply.
                int masterCh2 = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;
                handleInvMonthlySummaryHorizontalMasterChsChange(masterCh2);
            }
        }

        /// <summary>
        /// Applies the format 2 item choice from option 700. Choice 1 hides option 251 and empties
        /// MasterName1 and tmpMasterCode1. Choice 2 shows option 251 as an item-group lookup with
        /// master type IGRP_MAST and record type 4. It does nothing during the initial load, and
        /// values other than 1 and 2 only update MasterRange.
        /// </summary>
        private void handleInvMonthlySummaryHorizontalMasterChsChange(int masterChs)
        {
            if (_viewModel == null)
                return;

            if (_isInitialLoad)
                return;

            var option251Item = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            _viewModel.RepOpt.MasterRange = masterChs;

            if (masterChs == 1)
            {
                if (option251Item != null)
                {
                    option251Item.IsVisible = false;
                    option251Item.StringValue = "";
                }
                // Empties the stored name and code, so no group from an earlier choice stays in
                // RepOpt.
                _viewModel.RepOpt.MasterName1 = "";
                _viewModel.RepOpt.tmpMasterCode1 = 0;
            }
            else if (masterChs == 2)
            {
                if (option251Item != null)
                {
                    option251Item.IsVisible = true;
                    option251Item.Label = "Select Group";
                    option251Item.MasterType = Controller.Constants.MasterConstants.IGRP_MAST;
                    option251Item.RecType = 4;
                }
                _viewModel.RepOpt.strMasterName1 = "Select Group";
                _viewModel.RepOpt.tmpMasterType1 = Controller.Constants.MasterConstants.IGRP_MAST;
                _viewModel.RepOpt.tmpRecType1 = 4;
            }
        }

        #endregion
    }
}
