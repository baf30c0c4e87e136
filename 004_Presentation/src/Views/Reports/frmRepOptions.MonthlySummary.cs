using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels.Reports;
using Controller.Constants;
using Controller.Reports;
using Controller;
using Controller.Helpers;

using Constants = Controller.Constants;
namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        // Monthly Summary format handlers
        private void handleMonthlySummaryFormatChange(int formatType)
        {
            // Handles a change of the monthly summary layout: 1 is vertical and 2 is horizontal,
            // and any other value changes nothing. It sets which report runs, then relabels and
            // shows or hides the format, range and master-name choices. When _isInitialLoad is
            // true, it keeps the values already read from the saved options and only brings the
            // controls in line with them.
            if (_repOptionsVM?.RepOpt == null) return;

            // Get custom controls
            var formatControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 700);
            // Each lookup can return null, either when no control with that OptionId exists or
            // when OptionControls is null. Every later use is guarded, so a missing control only
            // skips its own setup.
            var rangeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 551);
            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // The vertical layout lets the user pick Account or Group (CustomAction1Value 1 or 2).
            // That choice decides every range and master-name label below.
            if (formatType == 1) // Vertical
            {
                // Set report parameters
                _repOptionsVM.RepOpt.CsrName = "CSR_AccSumVertical";
                _repOptionsVM.RepOpt.ProjectName = "BM2LA";
                _repOptionsVM.RepOpt.RepID = 50;
                _repOptionsVM.RepOpt.lvwAllowSorting = true;
                _repOptionsVM.RepOpt.DisAllowColumnResize = false;

                // Set format control (700) - keep current value
                if (formatControl != null)
                {
                    formatControl.IsVisible = true;
                    formatControl.Label = "Monthly Summary for";
                    formatControl.DropdownItems = new List<string> { "Account", "Group" };
                    // Set CustomAction1Items and CustomAction1Values for consistency
                    _repOptionsVM.RepOpt.CustomAction1Items = new List<string> { "Account", "Group" };
                    // CustomAction1Values lines up with CustomAction1Items by index. Value 1 is
                    // "Account" and value 2 is "Group", and the initial-load branch relies on this
                    // pairing to look up the label.
                    _repOptionsVM.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // Set default only if not initial load
                    // During initial load, PopulateWithReportOptions() has already set CustomAction1Value
                    if (!_isInitialLoad)
                    {
                        // When the user switches layout, the choice resets to Account, so
                        // isGroupForMaster below becomes false.
                        _repOptionsVM.RepOpt.CustomAction1Value = 1; // Default to Account
                        formatControl.IntValue = 1;
                        formatControl.StringValue = "Account";
                    }
                    else
                    {
                        // Initial load: ensure dropdown matches current value
                        int currentValue = _repOptionsVM.RepOpt.CustomAction1Value;
                        formatControl.IntValue = currentValue;
                        // If a saved value is not in the list, IndexOf returns -1. The label then
                        // falls back to "Account" while IntValue keeps the saved value.
                        int idx = _repOptionsVM.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        formatControl.StringValue = idx >= 0 ? _repOptionsVM.RepOpt.CustomAction1Items[idx] : "Account";
                    }
                }

                // IgnoreAccRangeType = 4 means Account or Group range
                _repOptionsVM.RepOpt.IgnoreAccRangeType = 4;
                // This is read after the format control has had its chance to reset
                // CustomAction1Value, so it reflects the default when the user switched layout and
                // the saved value on first load. If the format control is missing, the saved value
                // is used even outside first load.
                bool isGroupForMaster = _repOptionsVM.RepOpt.CustomAction1Value == 2;
                _repOptionsVM.RepOpt.strAccRange = isGroupForMaster ? "Group Range" : "Account Range";

                // Set range control (551) - master range controlled by format type
                if (rangeControl != null)
                {
                    rangeControl.IsVisible = true;
                    rangeControl.Label = isGroupForMaster ? "Group Range" : "Account Range";
                    // The range dropdown order (One / Group of / All) must match AccRange values 1
                    // to 3. Code below indexes rangeItems with savedValue - 1.
                    if (isGroupForMaster)
                    {
                        // Group format
                        rangeControl.DropdownItems = new List<string> { "One Group", "Group of Groups", "All Groups" };
                    }
                    else
                    {
                        // Account format
                        rangeControl.DropdownItems = new List<string> { "One Account", "Group of Accounts", "All Accounts" };
                    }
                    // Set default only if not initial load
                    if (!_isInitialLoad)
                    {
                        // Both AccRange and MasterRange are reset, so masterRange below becomes 1
                        // and the master-name field is shown.
                        _repOptionsVM.RepOpt.AccRange = 1;
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        rangeControl.IntValue = 1;
                        rangeControl.StringValue = isGroupForMaster ? "One Group" : "One Account";
                    }
                    else
                    {
                        // Initial load: preserve from file, but validate
                        int savedValue = _repOptionsVM.RepOpt.AccRange > 0 ? _repOptionsVM.RepOpt.AccRange : 1;
                        _repOptionsVM.RepOpt.MasterRange = savedValue;
                        rangeControl.IntValue = savedValue;
                        // Set string value based on item type
                        var rangeItems = isGroupForMaster 
                            ? new[] { "One Group", "Group of Groups", "All Groups" }
                            : new[] { "One Account", "Group of Accounts", "All Accounts" };
                        // The bounds check stops an out-of-range saved value, such as 4, from
                        // indexing past the array. The label falls back to the first item, while
                        // IntValue keeps 4.
                        rangeControl.StringValue = (savedValue >= 1 && savedValue <= 3) ? rangeItems[savedValue - 1] : rangeItems[0];
                    }
                }

                // Set Account Master Name (251) - visible for Account range (1) and Group range (2)
                int masterRange = (_repOptionsVM.RepOpt.AccRange > 0) ? _repOptionsVM.RepOpt.AccRange : 1;
                if (accountMasterControl != null)
                {
                    // Range 3 means All, so no master name is asked for. Ranges 1 and 2, and any
                    // other value, show the field.
                    accountMasterControl.IsVisible = (masterRange != 3);
                    if (masterRange == 2) // Group range
                    {
                        // For range 2 the field always looks up a group. When the format is Group,
                        // the group the user picks acts as the parent of the groups being
                        // reported.
                        accountMasterControl.Label = isGroupForMaster ? "Select Parent Group" : "Select Group";
                        accountMasterControl.MasterType = MasterConstants.AGRP_MAST;
                        accountMasterControl.RecType = 2;
                    }
                    else // Account range
                    {
                        accountMasterControl.Label = isGroupForMaster ? "Group Name" : "Account Name";
                        // These MasterType/RecType pairs (1/2 for group, 2/107 for account) must
                        // match the tmpMasterType1/tmpRecType1 values set below, so the lookup and
                        // the report agree.
                        accountMasterControl.MasterType = isGroupForMaster ? 1 : 2;
                        accountMasterControl.RecType = isGroupForMaster ? 2 : 107;
                    }
                    // Clear dropdown settings so autocomplete is used
                    accountMasterControl.ShowAsDropdown = false;
                    // A null DropdownItems with ShowAsDropdown false makes the field an
                    // autocomplete instead of a list.
                    accountMasterControl.DropdownItems = null;
                    // Clear existing value only if not initial load
                    // During initial load, we need to keep the saved MasterName1 value to prepopulate the autocomplete
                    if (!_isInitialLoad)
                    {
                        // On first load the saved MasterName1 text is kept so the autocomplete
                        // starts filled in. Afterwards, a name chosen under the old type would be
                        // wrong, so it is cleared.
                        accountMasterControl.StringValue = "";
                        // Update Text attribute to ensure autocomplete picks it up
                        updateMasterName1QuaraNex(accountMasterControl);
                    }
                }

                // Set Report report parameters
                _repOptionsVM.RepOpt.strMasterName1 = isGroupForMaster ? "Group Name" : "Account Name";
                // These report parameters are set even when no master-name control exists, so the
                // report still gets a consistent type.
                _repOptionsVM.RepOpt.tmpMasterType1 = (isGroupForMaster || masterRange == 2) ? 1 : 2;
                _repOptionsVM.RepOpt.tmpRecType1 = (isGroupForMaster || masterRange == 2) ? 2 : 107;

                // Int1 and Int3 both follow the Account/Group choice: 1 for Account and 2 for
                // Group. handleMonthlySummaryVerticalRangeChange reads Int1 to tell which one is
                // in use.
                _repOptionsVM.RepOpt.Int1 = isGroupForMaster ? 2 : 1; // Range At (put under)
                _repOptionsVM.RepOpt.Int3 = isGroupForMaster ? 2 : 1; // Valid For

                // Set visibility of Parent and Child Accounts Only checkboxes
                setOptionVisibility(269, false); // Parent Accounts Only
                // Only child accounts can be limited in the vertical layout. The horizontal layout
                // swaps these two checkboxes.
                setOptionVisibility(294, true);  // Child Accounts Only
            }
            else if (formatType == 2) // Horizontal
            {
                // Set report parameters
                _repOptionsVM.RepOpt.CsrName = "CSR_AccSumHorizontal";
                // The horizontal layout runs a different report definition and report ID, and its
                // columns cannot be resized.
                _repOptionsVM.RepOpt.ProjectName = "BMBR1";
                _repOptionsVM.RepOpt.RepID = 55;
                _repOptionsVM.RepOpt.lvwAllowSorting = true;
                _repOptionsVM.RepOpt.DisAllowColumnResize = true;

                // Set format control (700) - keep current value
                if (formatControl != null)
                {
                    formatControl.IsVisible = true;
                    formatControl.Label = "Monthly Summary for";
                    // In this layout, the format choice itself is the range: 1 is All Accounts and
                    // 2 is Group of Accounts. There is no separate range control.
                    formatControl.DropdownItems = new List<string> { "All Accounts", "Group of Accounts" };
                    // Set CustomAction1Items and CustomAction1Values for consistency
                    _repOptionsVM.RepOpt.CustomAction1Items = new List<string> { "All Accounts", "Group of Accounts" };
                    _repOptionsVM.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // Set default only if not initial load
                    // During initial load, PopulateWithReportOptions() has already set CustomAction1Value
                    if (!_isInitialLoad)
                    {
                        _repOptionsVM.RepOpt.CustomAction1Value = 1; // Default to All Accounts
                        formatControl.IntValue = 1;
                        formatControl.StringValue = "All Accounts";
                    }
                    else
                    {
                        // Initial load: ensure dropdown matches current value
                        int currentValue = _repOptionsVM.RepOpt.CustomAction1Value;
                        formatControl.IntValue = currentValue;
                        int idx = _repOptionsVM.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        // An unknown saved value falls back to the "All Accounts" label.
                        formatControl.StringValue = idx >= 0 ? _repOptionsVM.RepOpt.CustomAction1Items[idx] : "All Accounts";
                    }
                }

                // Set range control (551) - not applicable for horizontal, hide it
                if (rangeControl != null)
                {
                    // The range control is only hidden. Its saved AccRange is left untouched for
                    // when the user returns to the vertical layout.
                    rangeControl.IsVisible = false;
                }

                // Set Account Master Name (251) visibility and label based on format
                // This now controls MasterRange (formatType directly controls master range)
                int accMasterFormatType = (_repOptionsVM.RepOpt.CustomAction1Value > 0) ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                // MasterRange copies the format choice, with 0 or below treated as 1. For example,
                // a saved 2 gives MasterRange 2 and shows the group picker.
                _repOptionsVM.RepOpt.MasterRange = accMasterFormatType;
                if (accMasterFormatType == 1) // All Accounts
                {
                    // No dropdown needed
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = false;
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            // The hidden field keeps its saved text on first load. After that it
                            // is emptied.
                            accountMasterControl.StringValue = "";
                        }
                        accountMasterControl.ShowAsDropdown = false;
                        accountMasterControl.DropdownItems = null;
                    }
                }
                else // Group of Accounts
                {
                    // Show autocomplete for Group Name
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = true;
                        accountMasterControl.Label = "Select Group";
                        accountMasterControl.MasterType = MasterConstants.AGRP_MAST;
                        accountMasterControl.RecType = 2;
                    }
                }

                // Set Report report parameters
                _repOptionsVM.RepOpt.strMasterName1 = "Select Group";
                _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                _repOptionsVM.RepOpt.tmpRecType1 = 2;

                // Set visibility of Parent and Child Accounts Only checkboxes
                setOptionVisibility(269, true);  // Parent Accounts Only
                // Only parent accounts can be limited in the horizontal layout.
                setOptionVisibility(294, false); // Child Accounts Only

                // Trigger MasterRange change logic to set AccountMaster visibility
                int updatedMasterRange = (_repOptionsVM.RepOpt.CustomAction1Value > 0) ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                // This call repeats the visibility setup and, after first load, also clears or
                // sets the master-name parameters. During first load the handler returns at once.
                handleMonthlySummaryHorizontalMasterChsChange(updatedMasterRange);
            }
        }

        // Handler for horizontal format Account Master dropdown
        private void handleMonthlySummaryHorizontalMasterChsChange(int masterChs)
        {
            // Applies the horizontal account layout's choice: 1 is All Accounts and 2 is Group of
            // Accounts. Other values only update MasterRange.
            if (_repOptionsVM == null) return;
            // On first load, the saved selection and name are left as they are.
            if (_isInitialLoad) return; // Don't overwrite during initial load

            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            
            // Update MasterRange when this dropdown changes
            _repOptionsVM.RepOpt.MasterRange = masterChs;
            
            switch (masterChs)
            {
                case 1: // All Accounts
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = false;
                        accountMasterControl.StringValue = "";
                    }
                    // With no master selected, the name and code are cleared so the report does
                    // not filter on a leftover group.
                    _repOptionsVM.RepOpt.MasterName1 = "";
                    _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    break;
                case 2: // Group of Accounts
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = true;
                        accountMasterControl.Label = "Select Group";
                        accountMasterControl.MasterType = MasterConstants.AGRP_MAST;
                        accountMasterControl.RecType = 2;
                    }
                    _repOptionsVM.RepOpt.strMasterName1 = "Select Group";
                    _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                    _repOptionsVM.RepOpt.tmpRecType1 = 2;
                    break;
            }
        }

        // Handler for vertical format Account Master dropdown
        private void handleMonthlySummaryVerticalMasterChsChange(int masterChs)
        {
            // Applies the vertical layout's Account (1) or Group (2) choice. It resets the range
            // to the first entry and clears the chosen master name.
            if (_repOptionsVM == null) return;
            if (_isInitialLoad) return; // Don't overwrite during initial load

            var rangeControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 551);
            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Update Range At and Valid For
            _repOptionsVM.RepOpt.Int1 = masterChs;
            // Int1 and Int3 take the raw choice. Int2 moves the opposite way: 2 for Account and 1
            // for Group.
            _repOptionsVM.RepOpt.Int3 = masterChs;
            
            // Update labels and controls based on selection
            switch (masterChs)
            {
                case 1: // Account
                    // Restore the account range to original value
                    _repOptionsVM.RepOpt.Int2 = 2;
                    // Restore tmp vars
                    _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // MasterType.Account
                    _repOptionsVM.RepOpt.tmpRecType1 = 107; // RecType.Account
                    _repOptionsVM.RepOpt.strMasterName1 = "Account Name";
                    if (rangeControl != null)
                    {
                        rangeControl.Label = "Account Range";
                        rangeControl.DropdownItems = new List<string> { "One Account", "Group of Accounts", "All Accounts" };
                        // Changing between Account and Group always drops back to "One …". A range
                        // picked under the other type would not match the new list.
                        rangeControl.IntValue = 1;
                        rangeControl.StringValue = "One Account";
                    }
                    _repOptionsVM.RepOpt.strAccRange = "Account Range";
                    _repOptionsVM.RepOpt.AccRange = 1;
                    _repOptionsVM.RepOpt.MasterRange = 1;
                    _repOptionsVM.RepOpt.RepSubID = 1;
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.Label = "Account Name";
                        accountMasterControl.MasterType = MasterConstants.ACC_MAST; // MasterType.Account
                        accountMasterControl.RecType = 107; // RecType.Account
                        accountMasterControl.IsVisible = true;
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            accountMasterControl.StringValue = "";
                            // Update Text attribute to ensure autocomplete picks it up
                            updateMasterName1QuaraNex(accountMasterControl);
                        }
                    }
                    break;
                case 2: // Group
                    _repOptionsVM.RepOpt.Int2 = 1;
                    // Restore tmp vars
                    _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // MasterType.Group
                    _repOptionsVM.RepOpt.tmpRecType1 = 2; // RecType.Group
                    _repOptionsVM.RepOpt.strMasterName1 = "Group Name";
                    if (rangeControl != null)
                    {
                        rangeControl.Label = "Group Range";
                        rangeControl.DropdownItems = new List<string> { "One Group", "Group of Groups", "All Groups" };
                        rangeControl.IntValue = 1;
                        rangeControl.StringValue = "One Group";
                    }
                    _repOptionsVM.RepOpt.strAccRange = "Group Range";
                    _repOptionsVM.RepOpt.AccRange = 1;
                    _repOptionsVM.RepOpt.MasterRange = 1;
                    _repOptionsVM.RepOpt.RepSubID = 1;
                    // Set Account Master Name with Group type
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.Label = "Group Name";
                        accountMasterControl.MasterType = MasterConstants.AGRP_MAST; // MasterType.Group
                        accountMasterControl.RecType = 2; // RecType.Group
                        accountMasterControl.IsVisible = true;
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            accountMasterControl.StringValue = "";
                            // Update Text attribute to ensure autocomplete picks it up
                            updateMasterName1QuaraNex(accountMasterControl);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies a vertical range choice: 1 is One, 2 is Group of, 3 is All. AccRange and
        /// MasterRange are both set, so the format handler reads the same value later.
        /// </summary>
        private void handleMonthlySummaryVerticalRangeChange(int rangeValue)
        {
            if (_repOptionsVM == null) return;
            if (_isInitialLoad) return; // Don't overwrite during initial load

            // Update Account Master Name based on Range At selection
            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // Int1 is 1 for Account and 2 for Group, as set by the format and master-choice
            // handlers. Any value other than 1 is treated as Group.
            bool isAccountForMaster = (_repOptionsVM.RepOpt.Int1 == 1);

            _repOptionsVM.RepOpt.MasterRange = rangeValue;
            _repOptionsVM.RepOpt.AccRange = rangeValue;
            // Only a single master gets sub-report 1. Both "Group of" and "All" use 2.
            _repOptionsVM.RepOpt.RepSubID = (rangeValue == 1) ? 1 : 2;
            switch (rangeValue)
            {
                case 1: // One Account
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = true;
                        accountMasterControl.ShowAsDropdown = false;
                        accountMasterControl.DropdownItems = null;
                        if (isAccountForMaster)
                        {
                            accountMasterControl.Label = "Account Name";
                            accountMasterControl.MasterType = MasterConstants.ACC_MAST; // MasterType.Account
                            accountMasterControl.RecType = 107; // RecType.Account
                        }
                        else
                        {
                            accountMasterControl.Label = "Group Name";
                            accountMasterControl.MasterType = MasterConstants.AGRP_MAST; // MasterType.Group
                            accountMasterControl.RecType = 2; // RecType.Group
                        }
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            accountMasterControl.StringValue = "";
                            // Update Text attribute to ensure autocomplete picks it up
                            updateMasterName1QuaraNex(accountMasterControl);
                        }
                    }
                    _repOptionsVM.RepOpt.tmpMasterType1 = isAccountForMaster ? 2 : 1;
                    _repOptionsVM.RepOpt.tmpRecType1 = isAccountForMaster ? 107 : 2;
                    break;
                case 2: // Group of Accounts/Groups
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = true;
                        accountMasterControl.ShowAsDropdown = false;
                        accountMasterControl.DropdownItems = null;
                        // Range 2 always asks for a group. Under the Group format, that group is
                        // the parent of the groups reported.
                        accountMasterControl.Label = isAccountForMaster ? "Select Group" : "Select Parent Group";
                        accountMasterControl.MasterType = MasterConstants.AGRP_MAST; // MasterType.Group
                        accountMasterControl.RecType = 2; // RecType.Group
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            accountMasterControl.StringValue = "";
                            // Update Text attribute to ensure autocomplete picks it up
                            updateMasterName1QuaraNex(accountMasterControl);
                        }
                    }
                    // Update Report report params
                    _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // MasterType.Group
                    _repOptionsVM.RepOpt.tmpRecType1 = 2; // RecType.Group
                    break;
                case 3: // All Masters
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = false;
                        // For All, the name is cleared even though it is hidden, and the code is
                        // reset to 0 so no filter is left behind.
                        accountMasterControl.StringValue = "";
                        accountMasterControl.ShowAsDropdown = false;
                        accountMasterControl.DropdownItems = null;
                    }
                    // Clear Report report parameters
                    _repOptionsVM.RepOpt.MasterName1 = "";
                    _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    break;
            }
        }

        // Inventory Monthly Summary format handlers
        private void handleInvMonthlySummaryFormatChange(int formatType)
        {
            // This is the inventory version of the layout handler. It sets the item report (1051
            // vertical, 1056 horizontal) and the item or item-group lookup. It also limits which
            // IUT choices are allowed, since Both is allowed only for items.
            if (_repOptionsVM?.RepOpt == null) return;

            // Get custom controls
            var formatControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 700);
            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (formatType == 1) // Vertical - CSR_ItemSumVertical, BM2LA, RepID=1051
            {
                // Set report parameters
                _repOptionsVM.RepOpt.CsrName = "CSR_ItemSumVertical";
                _repOptionsVM.RepOpt.ProjectName = "BM2LA";
                _repOptionsVM.RepOpt.RepID = 1051;
                _repOptionsVM.RepOpt.lvwAllowSorting = false;
                _repOptionsVM.RepOpt.DisAllowColumnResize = false;

                // Set format control (700) - switches between Item and Item Group
                if (formatControl != null)
                {
                    formatControl.IsVisible = true;
                    formatControl.Label = "Monthly Summary for";
                    formatControl.DropdownItems = new List<string> { "Item", "Item Group" };
                    // Set CustomAction1Items and CustomAction1Values for consistency
                    _repOptionsVM.RepOpt.CustomAction1Items = new List<string> { "Item", "Item Group" };
                    _repOptionsVM.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // Set default only if not initial load
                    // During initial load, PopulateWithReportOptions() has already set CustomAction1Value
                    if (!_isInitialLoad)
                    {
                        _repOptionsVM.RepOpt.CustomAction1Value = 1; // Default to Item
                        formatControl.IntValue = 1;
                        formatControl.StringValue = "Item";
                    }
                    else
                    {
                        // Initial load: ensure dropdown matches current value
                        int currentValue = _repOptionsVM.RepOpt.CustomAction1Value;
                        formatControl.IntValue = currentValue;
                        int idx = _repOptionsVM.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        formatControl.StringValue = idx >= 0 ? _repOptionsVM.RepOpt.CustomAction1Items[idx] : "Item";
                    }
                }

                // Set Item Master Name (251 repurposed) - switches between Item Name and Group Name
                bool isGroupForMaster = _repOptionsVM.RepOpt.CustomAction1Value == 2;
                var accountMasterControlVertical = accountMasterControl;
                if (accountMasterControlVertical != null)
                {
                    accountMasterControlVertical.IsVisible = true;
                    accountMasterControlVertical.Label = isGroupForMaster ? "Group Name" : "Item Name";
                    // Item lookups use MasterType 6 with RecType 3, and item-group lookups use 5
                    // with 4. These must match tmpMasterType1/tmpRecType1 below.
                    accountMasterControlVertical.MasterType = isGroupForMaster ? 5 : 6; // Item Group : Item
                    accountMasterControlVertical.RecType = isGroupForMaster ? 4 : 3; // Item Group : Item
                    accountMasterControlVertical.ShowAsDropdown = false;
                    accountMasterControlVertical.DropdownItems = null;
                    // Clear existing value only if not initial load
                    if (!_isInitialLoad)
                    {
                        accountMasterControlVertical.StringValue = "";
                        // Update Text attribute to ensure autocomplete picks it up
                        updateMasterName1QuaraNex(accountMasterControlVertical);
                    }
                }

                // Set report parameters
                _repOptionsVM.RepOpt.strMasterName1 = isGroupForMaster ? "Group Name" : "Item Name";
                _repOptionsVM.RepOpt.tmpMasterType1 = isGroupForMaster ? 5 : 6; // Item Group : Item
                _repOptionsVM.RepOpt.tmpRecType1 = isGroupForMaster ? 4 : 3; // Item Group : Item
                // In the vertical layout, Both (IUT 2) is allowed only when reporting by item.
                _repOptionsVM.RepOpt.IUTAllowBoth = !isGroupForMaster;

                // Update IUT (258) dropdown items dynamically
                var iutControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                if (iutControl != null)
                {
                    var iutItems = new List<string> 
                    { 
                        CommonFnc.iutNo2Str(0), 
                        CommonFnc.iutNo2Str(1)
                    };
                    if (!isGroupForMaster) // Add "Both" only for Item (not Group)
                    {
                        iutItems.Add(CommonFnc.iutNo2Str(2));
                    }
                    // The dropdown is rebuilt in value order, so the list index equals the IUT
                    // value: 0, 1, and 2 only for items.
                    iutControl.DropdownItems = iutItems;
                    
                    // Reset if Both was selected but now switching to Group
                    if (isGroupForMaster && _repOptionsVM.RepOpt.IUT == 2) // 2 = Both
                    {
                        // A saved Both is not valid for groups, so it drops back to 0. Otherwise
                        // the control would point past the shorter list.
                        _repOptionsVM.RepOpt.IUT = 0; // Default to Inventory
                        iutControl.IntValue = 0;
                        iutControl.StringValue = CommonFnc.iutNo2Str(0);
                    }
                }

                // Set visibility of controls for vertical format
                setOptionVisibility(109, true); // Suppress All OB and Txns
                // Ignore Prev FY is only offered when the company's first year differs from the
                // current year.
                setOptionVisibility(147, Constants.CompSettings.BegFY != Constants.CompSettings.CurFY); // Ignore Prev FY
                setOptionVisibility(120, !isGroupForMaster); // Level (only for Item, not Group)
                setOptionVisibility(400, false); // Print column headers and blank spaces (Item level not supported)
                setOptionVisibility(268, isGroupForMaster); // Parent Groups Only (only for Item Group)
                
                // Group format: always set parent groups only to True and hide the checkbox
                if (isGroupForMaster)
                {
                    // IncludeMaster2 is stored inverted: false means parent groups only. The Group
                    // format always forces it and hides the option, so it cannot be undone.
                    _repOptionsVM.RepOpt.IncludeMaster2 = false; // Parent groups only = True (inverted, repurposing variable)
                    setOptionVisibility(252, false); // Hide Include Master option
                }
            }
            else if (formatType == 2) // Horizontal - CSR_ItemSumHorizontal, BMBR1, RepID=1056
            {
                // Set report parameters
                _repOptionsVM.RepOpt.CsrName = "CSR_ItemSumHorizontal";
                _repOptionsVM.RepOpt.ProjectName = "BMBR1";
                _repOptionsVM.RepOpt.RepID = 1056;
                _repOptionsVM.RepOpt.lvwAllowSorting = true;
                _repOptionsVM.RepOpt.DisAllowColumnResize = true;

                // Set format control (700) - keep current value
                if (formatControl != null)
                {
                    formatControl.IsVisible = true;
                    formatControl.Label = "Monthly Summary for";
                    // As in the account version, the horizontal format choice is the range: 1 is
                    // All Items and 2 is Group of Items.
                    formatControl.DropdownItems = new List<string> { "All Items", "Group of Items" };
                    // Set CustomAction1Items and CustomAction1Values for consistency
                    _repOptionsVM.RepOpt.CustomAction1Items = new List<string> { "All Items", "Group of Items" };
                    _repOptionsVM.RepOpt.CustomAction1Values = new List<int> { 1, 2 };
                    // Set default only if not initial load
                    // During initial load, PopulateWithReportOptions() has already set CustomAction1Value
                    if (!_isInitialLoad)
                    {
                        _repOptionsVM.RepOpt.CustomAction1Value = 1; // Default to All Items
                        formatControl.IntValue = 1;
                        formatControl.StringValue = "All Items";
                    }
                    else
                    {
                        // Initial load: ensure dropdown matches current value
                        int currentValue = _repOptionsVM.RepOpt.CustomAction1Value;
                        formatControl.IntValue = currentValue;
                        int idx = _repOptionsVM.RepOpt.CustomAction1Values.IndexOf(currentValue);
                        formatControl.StringValue = idx >= 0 ? _repOptionsVM.RepOpt.CustomAction1Items[idx] : "All Items";
                    }
                }

                // Set Item Master Name (251 repurposed) - switches between All Items and Group of Items
                int masterRange = (_repOptionsVM.RepOpt.CustomAction1Value > 0) ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                _repOptionsVM.RepOpt.MasterRange = masterRange;
                var accountMasterControlHorizontal = accountMasterControl;
                if (masterRange == 1) // All Items
                {
                    // No dropdown needed
                    if (accountMasterControlHorizontal != null)
                    {
                        accountMasterControlHorizontal.IsVisible = false;
                        // Clear existing value only if not initial load
                        if (!_isInitialLoad)
                        {
                            accountMasterControlHorizontal.StringValue = "";
                        }
                        accountMasterControlHorizontal.ShowAsDropdown = false;
                        accountMasterControlHorizontal.DropdownItems = null;
                    }
                }
                else // Group of Items
                {
                    // Show autocomplete for Item Group Name
                    if (accountMasterControlHorizontal != null)
                    {
                        accountMasterControlHorizontal.IsVisible = true;
                        accountMasterControlHorizontal.Label = "Select Group";
                        accountMasterControlHorizontal.MasterType = MasterConstants.IGRP_MAST; // Item Group
                        accountMasterControlHorizontal.RecType = 4; // Item Group
                    }
                }

                // Set report parameters
                _repOptionsVM.RepOpt.strMasterName1 = "Select Group";
                _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST; // Item Group
                _repOptionsVM.RepOpt.tmpRecType1 = 4; // Item Group
                // The horizontal layout always allows Both, so all three IUT values are listed.
                // The current IUT stays valid.
                _repOptionsVM.RepOpt.IUTAllowBoth = true; // Horizontal format always allows both (Inventory, Transactions, Both)

                // Update IUT dropdown to include all three options (Inventory, Transactions, Both)
                var iutControlHorizontal = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 258);
                if (iutControlHorizontal != null)
                {
                    iutControlHorizontal.DropdownItems = new List<string> 
                    { 
                        CommonFnc.iutNo2Str(0), 
                        CommonFnc.iutNo2Str(1),
                        CommonFnc.iutNo2Str(2)
                    };
                }

                // Set visibility of controls for horizontal format
                setOptionVisibility(400, true); // Print column headers and blank spaces
                setOptionVisibility(120, true); // Level
                setOptionVisibility(268, true); // Parent Groups Only
                setOptionVisibility(109, false); // Suppress All OB and Txns
                setOptionVisibility(147, false); // Ignore Prev FY
                setOptionVisibility(160, false); // Print Column Headers
                
                // Trigger MasterRange change logic to set AccountMaster visibility
                int updatedMasterRangeHorizontal = (_repOptionsVM.RepOpt.CustomAction1Value > 0) ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                // This call sets MasterRange and the master fields again. It does nothing during
                // first load.
                handleInvMonthlySummaryHorizontalMasterChsChange(updatedMasterRangeHorizontal);
            }
        }

        // Handler for Inventory horizontal format Item Master dropdown
        private void handleInvMonthlySummaryHorizontalMasterChsChange(int masterChs)
        {
            // Applies the horizontal item layout's choice: 1 is All Items and 2 is Group of Items.
            // Other values only set MasterRange. It is skipped on first load so the saved values
            // stay as they are.
            if (_repOptionsVM == null) return;
            if (_isInitialLoad) return; // Don't overwrite during initial load

            var accountMasterControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            
            // Update MasterRange when this dropdown changes
            _repOptionsVM.RepOpt.MasterRange = masterChs;
            
            // Update controls based on selection
            switch (masterChs)
            {
                case 1: // All Items
                    // Hide account master control
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = false;
                        accountMasterControl.StringValue = "";
                    }
                    // Clears the name and code so that All Items is not filtered by a group chosen
                    // before.
                    _repOptionsVM.RepOpt.MasterName1 = "";
                    _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    break;
                case 2: // Group of Items
                    // Show account master control for Item Group Name selection
                    if (accountMasterControl != null)
                    {
                        accountMasterControl.IsVisible = true;
                        accountMasterControl.Label = "Select Group";
                        accountMasterControl.MasterType = MasterConstants.IGRP_MAST; // Item Group type
                        accountMasterControl.RecType = 4; // Item Group rec type
                    }
                    _repOptionsVM.RepOpt.strMasterName1 = "Select Group";
                    _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST; // Item Group
                    _repOptionsVM.RepOpt.tmpRecType1 = 4; // Item Group
                    break;
            }
        }
    }
}
