using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels.Reports;
using Controller.Helpers;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Dialog window for report options.
    /// </summary>
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Handles selection change events for ComboBox and DropdownWithSearch.
        /// </summary>
        private void Dropdown_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Skip if we're programmatically updating
            if (_isUpdatingDropdown) return;

            // A throwaway instance of the dialog must not react to selection changes, so nothing
            // in it touches the view model or opens dialogs.
            if (_isTempInstance) return;

            // Only ComboBox-derived senders are handled; each row's DataContext must be its
            // RepOptionControlInfo, otherwise the event is ignored.
            if (sender is not System.Windows.Controls.ComboBox dropdown) return;
            if (dropdown.DataContext is not RepOptionControlInfo optionControl) return;

            // Special handling for RepID 250-253 - Option 264 (Annual Inst. Basic) controls Option 203 (Rate) and slab picker
            if (_viewModel?.RepOpt != null && (_viewModel.RepOpt.RepID == 250 || _viewModel.RepOpt.RepID == 252 || _viewModel.RepOpt.RepID == 251 || _viewModel.RepOpt.RepID == 253))
            {
                if (optionControl.OptionId == 264)
                {
                    // Starts from the stored value so that a selection not found in DropdownItems,
                    // or a null item list, leaves the method code unchanged.
                    int newValue = optionControl.IntValue;
                    if (dropdown.SelectedItem is string selectedStr && optionControl.DropdownItems != null && optionControl.DropdownItemValues != null)
                    {
                        // DropdownItems and DropdownItemValues are parallel lists: the display
                        // text is looked up by position to get its stored code, e.g. item at index
                        // 2 maps to DropdownItemValues[2].
                        int itemIndex = optionControl.DropdownItems.IndexOf(selectedStr);
                        if (itemIndex >= 0 && itemIndex < optionControl.DropdownItemValues.Count)
                        {
                            newValue = optionControl.DropdownItemValues[itemIndex];
                        }
                    }

                    // Only method code 3 allows a user-entered rate; every other method disables
                    // the rate field.
                    bool isCompoundDaily = (newValue == 3); // Compound Daily

                    var rateControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 203);
                    if (rateControl != null)
                    {
                        rateControl.IsEnabled = isCompoundDaily;
                        // Zeroing both the control and RepOpt.Rate keeps a rate typed earlier from
                        // being carried into a non-daily calculation while the field is greyed
                        // out.
                        if (!isCompoundDaily && _viewModel.RepOpt != null)
                        {
                            rateControl.DoubleValue = 0;
                            _viewModel.RepOpt.Rate = 0;
                        }
                    }

                    // The control value is written after the rate is updated, and
                    // RepOpt.InterestCalType is what the slab popup later reads.
                    optionControl.IntValue = newValue;
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.InterestCalType = newValue;
                    }

                    // Slab picker: show for non-Daily (Annual); hide for Daily
                    optionControl.ShowSlabPicker = (newValue != 3);
                }
                // Special handling for RepID 250-253 - Option 612 (Interest Difference Method) controls Option 659 (Col M)
                else if (optionControl.OptionId == 612)
                {
                    // Same parallel-list lookup as for Option 264: an unmatched selection keeps
                    // the current IntValue.
                    int newValue = optionControl.IntValue;
                    if (dropdown.SelectedItem is string selectedStr && optionControl.DropdownItems != null && optionControl.DropdownItemValues != null)
                    {
                        int itemIndex = optionControl.DropdownItems.IndexOf(selectedStr);
                        if (itemIndex >= 0 && itemIndex < optionControl.DropdownItemValues.Count)
                        {
                            newValue = optionControl.DropdownItemValues[itemIndex];
                        }
                    }

                    // Column M only applies when the difference method is not 4, so it is disabled
                    // for that method.
                    bool isWholeDays = (newValue == 4); // 4 = Whole Days

                    var colMControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 659);
                    if (colMControl != null)
                    {
                        colMControl.IsEnabled = !isWholeDays;
                    }
                }
            }

            // Handle Option 551 (Account Range) - Custom: Monthly Summary, Standard: Getting Started/Statement of A/Cs
            if (optionControl.OptionId == 551)
            {
                // Can be null when nothing is selected; name2MasterRange receives it as is.
                string? selectedStr = dropdown.SelectedItem as string;
                int newValue;

                // Custom range logic: Monthly Summary (RepID=50) should also use default mapping
                if (_viewModel?.RepOpt?.RepID == 50)
                {
                    // For Monthly Summary, use the selection index + 1 as a generic mapping
                    int selectedIndex = dropdown.SelectedIndex;
                    // A cleared selection (index -1) falls back to range 1, so the first item maps
                    // to 1, the second to 2, and so on.
                    newValue = selectedIndex >= 0 ? selectedIndex + 1 : 1;
                }
                else
                {
                    // Every report other than 50 maps the display text, not the position, so item
                    // order in the list does not matter here.
                    newValue = OtherServices.name2MasterRange(selectedStr);
                }

                optionControl.IntValue = newValue;

                // Call method to show/hide custom controls based on AccRange
                handleAccRangeChange(newValue);
            }
            // Handle Option 557 (Cost Center Range) - Standard
            else if (optionControl.OptionId == 557)
            {
                string? selectedStr = dropdown.SelectedItem as string;
                int newValue;

                // Custom for RepID 152 and 155 to map by selection order index
                if (_viewModel?.RepOpt?.RepID == 152 || _viewModel?.RepOpt?.RepID == 155)
                {
                    // Ensure the intended item is selected; do NOT revert the UI on no-op
                    int idx = dropdown.SelectedIndex;
                    // An index of -1 occurs while the list is being cleared or refilled; returning
                    // keeps the stored range rather than resetting it.
                    if (idx < 0) return;

                    newValue = idx + 1;
                    // Returning on an unchanged value stops the CC monthly-summary refresh from
                    // running again when the same item is reselected.
                    if (newValue == optionControl.IntValue) return; // No change; avoid redundant refresh

                    optionControl.IntValue = newValue;
                    handleCCMonthlySummaryCCRangeChange(newValue);
                }
                else
                {
                    newValue = OtherServices.name2MasterRange(selectedStr);
                    optionControl.IntValue = newValue;
                    handleCCRangeChange(newValue);
                }
            }
            // Handle Option 616 (Report Format/Type)
            else if (optionControl.OptionId == 616)
            {
                if (dropdown.SelectedIndex >= 0)
                {
                    int selectedIndex = dropdown.SelectedIndex;
                    // Format types are 1-based: the first list item is format 1.
                    handleReportFormatTypeChange(selectedIndex + 1);
                }
            }
            // Handle Option 672 (Purch/ Order Type)
            else if (optionControl.OptionId == 672)
            {
                // Any text other than "Party-wise", including a null selection, is treated as type
                // 1.
                int newValue = dropdown.SelectedItem as string == "Party-wise" ? 2 : 1;
                handlePOTypeChange(newValue);
            }
            // Handle Option 673 (Primary Range)
            else if (optionControl.OptionId == 673)
            {
                int selectedIndex = dropdown.SelectedIndex;
                // With no selection the index is -1, which gives a range of 0.
                int newValue = selectedIndex + 1;

                // StockOptions port: Mapping for custom secondary column ranges (repID 1103, 1104)
                if (_viewModel.RepOpt?.RepID == 1104 || _viewModel.RepOpt?.RepID == 1103)
                {
                    // When CustomAction1Value is 2 the list has no first entry, so the position is
                    // shifted up by one; e.g. index 0 becomes range 2 rather than 1.
                    if (_viewModel.RepOpt.CustomAction1Value == 2)
                    {
                        newValue++; 
                    }
                }
                optionControl.IntValue = newValue;
                handlePrimaryMasterRangeChange(newValue);
            }
            // Handle Option 674 (Secondary Range)
            else if (optionControl.OptionId == 674)
            {
                int selectedIndex = dropdown.SelectedIndex;
                int newValue = selectedIndex + 1;
                optionControl.IntValue = newValue;
                handleSecondaryMasterRangeChange(newValue);
            }
            // Handle Option 553 (Item Range)
            else if (optionControl.OptionId == 553)
            {
                // A null or non-string selection is ignored, and so is an empty string, so
                // clearing the list does not trigger a range change.
                if (dropdown.SelectedItem is string selectedStr)
                {
                    // Skip empty selection
                    if (string.IsNullOrEmpty(selectedStr)) return;

                    int newValue;
                    if (_viewModel?.RepOpt?.ItemRangeItems != null && _viewModel.RepOpt.ItemRangeValues != null)
                    {
                        // ItemRangeItems and ItemRangeValues are parallel lists; text not found in
                        // the list defaults to range 1.
                        int itemIndex = _viewModel.RepOpt.ItemRangeItems.IndexOf(selectedStr);
                        newValue = itemIndex >= 0 && itemIndex < _viewModel.RepOpt.ItemRangeValues.Count
                            ? _viewModel.RepOpt.ItemRangeValues[itemIndex]
                            : 1;
                    }
                    else
                    {
                        newValue = OtherServices.name2MasterRange(selectedStr);
                    }
                    // Handle range change
                    handleItemRangeChange(newValue);
                }
            }
            // Handle Option 671, 676, 677 (Item Category/Brand/Region)
            // These affect showItemList, shouldShowZeroBalanceList, and balanceType visibility
            else if (optionControl.OptionId == 671 || optionControl.OptionId == 676 || optionControl.OptionId == 677)
            {
                // Category, brand and region all feed the same visibility rule, so each one simply
                // re-runs it.
                updateShowDeficiencyVisibility();
            }
            // Handle Option 617 (Balance in or Quantity)
            else if (optionControl.OptionId == 617)
            {
                // Positional mapping: the list order must stay Value first, then Quantity.
                int balanceType = dropdown.SelectedIndex + 1; // 1=Value, 2=Quantity
                handleBalanceTypeChange(balanceType);
            }
            // Handle Option 555 (Managing Companies / Managing Company Range)
            // Only process when user actively changes selection (not auto-selection during data loading)
            else if (optionControl.OptionId == 555)
            {
                if (dropdown.SelectedItem is string selectedStr)
                {
                    // Skip empty selection
                    if (string.IsNullOrEmpty(selectedStr)) return;

                    int newValue;
                    // The warehouse labels have fixed codes that differ from their list order
                    // ("All WH" is 3, not 1); any other text goes through the generic name
                    // mapping.
                    switch (selectedStr)
                    {
                        case "All WH":
                            newValue = 3;
                            break;
                        case "One WH":
                            newValue = 1;
                            break;
                        case "Group of WH":
                            newValue = 2;
                            break;
                        default:
                            newValue = OtherServices.name2MasterRange(selectedStr);
                            break;
                    }

                    // The false argument is passed on every change made through this handler.
                    handleMCRangeChange(newValue, false);

                    // StockOptions port: Save MasterName2 value for repID 1101 and 1102
                    // This specifically targets Option 555 (Managing Companies) which corresponds to Primary Master selection
                    if (_viewModel?.RepOpt?.RepID == 1101 || _viewModel?.RepOpt?.RepID == 1102)
                    {
                        // For reports 1101 and 1102 this runs after handleMCRangeChange, so these
                        // forced values win over anything that call set. The selected name is
                        // saved as master type 11 with record type 10.
                        _viewModel.RepOpt.MCRange = 1; // Force specific primary master
                        _viewModel.RepOpt.MasterName2 = selectedStr;
                        _viewModel.RepOpt.tmpMasterCode2 = CommonFnc.masterName2Code(selectedStr, MasterConstants.MC_MAST);
                        _viewModel.RepOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                        _viewModel.RepOpt.tmpRecType2 = 10;
                    }
                }
            }
            // Handle Option 258 (Value Type) for Profit & Loss types
            else if (optionControl.OptionId == 258)
            {
                // Map dropdown text to internal index (2=Avg, 3=PO, 4=FIFO)
                optionControl.IntValue = CommonFnc.iutStr2No(dropdown.SelectedItem as string);

                // Option 160 is only shown when the value type is 2.
                if (isStockStatusUnified(_viewModel?.RepOpt?.RepID ?? 0))
                {
                    setOptionVisibility(160, optionControl.IntValue == 2);
                }
            }
            // Handle Option 680 for Stock Statement types (stock type: opening vs closing)
            else if (optionControl.OptionId == 680)
            {
                var selectedStr = dropdown.SelectedItem as string;
                // Any text other than "Opening Stock", including null, is treated as closing
                // stock.
                handleStockTypeChange(selectedStr == "Opening Stock");
            }
            // Handle Option 681 for Stock Statement Col# 01 (detailed vs. summed up)
            else if (optionControl.OptionId == 681)
            {
                var selectedStr = dropdown.SelectedItem as string;
                var isDetailed = selectedStr == "Detailed";
                updateRangeOptionsForDetailed(isDetailed);
            }
            // Handle Option 272 (Vouchers Type) - disables/enables Vouchers Series
            else if (optionControl.OptionId == 272)
            {
                int selectedIndex = dropdown.SelectedIndex;
                // The bounds check guards against a list refill leaving the index beyond
                // DropdownItemValues.
                if (selectedIndex >= 0 && optionControl.DropdownItemValues != null && selectedIndex < optionControl.DropdownItemValues.Count)
                {
                    int newValue = optionControl.DropdownItemValues[selectedIndex];

                    // Update ViewModel
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.tmpVchType = newValue;
                    }

                    // Disable/enable Vouchers Series accordingly
                    if (newValue == 0) // "<<-- All -->>"
                    {
                        // Value 0 means all voucher types, and then a series choice has no
                        // meaning, so Option 257 is hidden.
                        setOptionVisibility(257, false);
                    }
                    else
                    {
                        setOptionVisibility(257, true);
                    }

                    // Update Vouchers Series dropdown items based on selected voucher type
                    var vchSeriesControl = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    if (vchSeriesControl != null)
                    {
                        // The list is rebuilt from scratch every time, so series from the previous
                        // voucher type never remain.
                        var items = new List<string>();

                        // Add "<<-All->>" option if allowed
                        if (_viewModel?.RepOpt?.AllowAllSeries == true)
                        {
                            items.Add("<<-All->>");
                        }

                        // Get voucher series names for the selected voucher type
                        try
                        {
                            // If the lookup throws, the list keeps only the optional "<<-All->>"
                            // entry.
                            var seriesNames = OtherServices.getVchSeriesNames(newValue);
                            if (seriesNames != null)
                            {
                                items.AddRange(seriesNames);
                            }
                        }
                        catch (Exception)
                        {
                            // Silent failure
                        }

                        // Update the control's dropdown items
                        vchSeriesControl.DropdownItems = items;

                        // Select first item by default
                        vchSeriesControl.StringValue = items.Count > 0 ? items[0] : "Main";
                    }
                }
            }
            // Handle Option 275 (Vouchers Series Group) - Update Credit Accounts list based on selected series group
            else if (optionControl.OptionId == 275 && !_isInitialLoad)
            {
                // Only user changes are handled here. During the initial load the stored group
                // code is left as loaded.
                string? accountGroupName = dropdown.SelectedItem as string;

                if (_viewModel?.RepOpt != null)
                {
                    // The code 0 stands for all groups: it is used for an empty name and for the
                    // "<<-ALL->>" label, which is spelled differently from the series label
                    // "<<-All->>".
                    _viewModel.RepOpt.VchSeriesGrpName = accountGroupName;

                    // Store series group code
                    _viewModel.RepOpt.tmpVchSeriesGrpCode = string.IsNullOrEmpty(accountGroupName) || accountGroupName == "<<-ALL->>"
                        ? 0
                        : OtherServices.getVchSeriesGroupCodeByName(accountGroupName);

                    // Update Vouchers Series (Option 257) dropdown to show series from this specific group
                    var vchSeriesControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    // The series list is only rebuilt while Option 257 is visible; while it is
                    // hidden, the stored series stays as it was.
                    if (vchSeriesControl != null && vchSeriesControl.IsVisible)
                    {
                        // voucherTypeEx for dropdown filtering: defaults to 9 when no voucher type is set
                        int voucherTypeEx = _viewModel.RepOpt.tmpVchType > 0
                            ? _viewModel.RepOpt.tmpVchType
                            : 9;

                        // Filter series based on selected group
                        int vchSeriesGrpCode = (int)_viewModel.RepOpt.tmpVchSeriesGrpCode;

                        // PARITY: VFP lines 1275-1286 in Options.prg
                        var seriesItems = new List<string>();

                        // Add "<<-All->>" option if allowed
                        if (_viewModel.RepOpt.AllowAllSeries)
                        {
                            // The first entry becomes the default selection below, so "<<-All->>"
                            // is chosen by default whenever it is allowed.
                            seriesItems.Add("<<-All->>");
                        }

                        // A lookup failure leaves the list with at most the "<<-All->>" entry, and
                        // the default below still applies.
                        try
                        {
                            var seriesNames = OtherServices.getVchSeriesNamesInGroup(voucherTypeEx, vchSeriesGrpCode);
                            if (seriesNames != null)
                            {
                                seriesItems.AddRange(seriesNames);
                            }
                        }
                        catch (Exception)
                        {
                            // Silent failure
                        }

                        // Update the control's dropdown items
                        vchSeriesControl.DropdownItems = seriesItems;

                        // Select first item by default (PARITY: VFP line 1286 in Options.prg: STR01 = "<<-All->>")
                        vchSeriesControl.StringValue = seriesItems.Count > 0 ? seriesItems[0] : "<<-All->>";

                        // Update ViewModel VchSeries (PARITY: VFP line 1280 in Options.prg: TMPSERIESNAME=STR01)
                        _viewModel.RepOpt.strVchSeries = vchSeriesControl.StringValue;
                        // Both series fields are updated together so they cannot disagree.
                        _viewModel.RepOpt.VchSeries = vchSeriesControl.StringValue;
                    }
                }
            }
            // Handle Option 294 (Branches) - Update Voucher Series Group and Master Series Group
            // In VFP: On USER VchBranch VALID - branch selection determines Primary Series Group (Page 24)
            // PARITY: VFP lines 1003-1016 in Options.prg inside `<!USE RGTVBRN24 VUSETYPE=P /!>`
            else if (optionControl.OptionId == 294 && !_isInitialLoad)
            {
                // Runs only after the initial load, so loading a saved branch does not overwrite
                // its saved series groups.
                var branchName = dropdown.SelectedItem as string;

                if (_viewModel?.RepOpt != null)
                {
                    _viewModel.RepOpt.BranchName = branchName;

                    // In VFP, selecting a branch uses the branch's mapped Primary Series Group
                    if (string.IsNullOrEmpty(branchName) || branchName == "<<-ALL->>")
                    {
                        // PARITY: VFP lines 1006-1008 (8>COMPMAX)
                        _viewModel.RepOpt.tmpBranchCode = 0;
                        // Choosing all branches clears both series group filters as well, so none
                        // of the previous branch's filters remain.
                        _viewModel.RepOpt.tmpVchSeriesGrpCode = 0;
                        _viewModel.RepOpt.tmpMastSeriesGrpCode = 0;
                        _viewModel.RepOpt.VchSeriesGrpName = "";
                        _viewModel.RepOpt.MastSeriesGrpName = "";
                    }
                    else
                    {
                        // Get branch code 
                        _viewModel.RepOpt.tmpBranchCode = MasterHelper.MasterName2CodeIfExist(branchName, MasterConstants.BRANCH_MAST);

                        // VFP line 1004: Reading Primary Series Group mapped to this Branch
                        if (_viewModel.RepOpt.tmpBranchCode != 0)
                        {
                            try
                            {
                                // Failures here are swallowed, so the group codes keep whatever
                                // they held before the call.
                                long vchSeriesGrpCode = MasterHelper.getVchSeriesGrpCodeForBranch(_viewModel.RepOpt.tmpBranchCode);

                                // PARITY: VFP line 1008 in Options.prg: IF REC01>0 (Overrides blindly if branch exists)
                                if (vchSeriesGrpCode != 0)
                                {
                                    // A branch with no mapped group (code 0) keeps the current
                                    // voucher series group; it is not cleared.
                                    _viewModel.RepOpt.tmpVchSeriesGrpCode = vchSeriesGrpCode;
                                    _viewModel.RepOpt.VchSeriesGrpName = MasterHelper.masterCode2NameIfExist(vchSeriesGrpCode);
                                }

                                // PARITY: VFP line 1011 in Options.prg: IF PARAM17
                                if (CompSettings.EnableMasterSeriesGroup)
                                {
                                    // The master series group is only derived from the branch when
                                    // the company setting enables master series groups.
                                    long mastSeriesGrpCode = MasterHelper.getMastSeriesGrpCodeForBranch(_viewModel.RepOpt.tmpBranchCode);

                                    // PARITY: VFP line 1013 in Options.prg: IF REC01>0 (Overrides blindly if branch exists)
                                    if (mastSeriesGrpCode != 0)
                                    {
                                        _viewModel.RepOpt.tmpMastSeriesGrpCode = mastSeriesGrpCode;
                                        _viewModel.RepOpt.MastSeriesGrpName = MasterHelper.masterCode2NameIfExist(mastSeriesGrpCode);
                                    }
                                }

                            }
                            catch (Exception)
                            {
                                // Silent failure - series group stays unchanged
                            }
                        }
                    }

                    // Update Vouchers Series (Option 257) dropdown to show series from the branch's series group
                    var vchSeriesControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    // Same rebuild as for Option 275, but based on the group that the branch
                    // selection may have just changed.
                    if (vchSeriesControl != null && vchSeriesControl.IsVisible)
                    {
                        // With no voucher type set, type 9 is used for the filter.
                        int voucherTypeEx = _viewModel.RepOpt.tmpVchType > 0
                            ? _viewModel.RepOpt.tmpVchType
                            : 9;

                        // The long code is narrowed to int. Codes outside the int range would not
                        // be kept.
                        int vchSeriesGrpCode = (int)_viewModel.RepOpt.tmpVchSeriesGrpCode;

                        var seriesItems = new List<string>();
                        if (_viewModel.RepOpt.AllowAllSeries)
                        {
                            seriesItems.Add("<<-All->>");
                        }

                        try
                        {
                            var seriesNames = OtherServices.getVchSeriesNamesInGroup(voucherTypeEx, vchSeriesGrpCode);
                            if (seriesNames != null)
                            {
                                seriesItems.AddRange(seriesNames);
                            }
                        }
                        catch (Exception) { }

                        // Assigning a new list replaces the choices, so the old selection cannot
                        // survive a branch change.
                        vchSeriesControl.DropdownItems = seriesItems;
                        vchSeriesControl.StringValue = seriesItems.Count > 0 ? seriesItems[0] : "<<-All->>";
                        _viewModel.RepOpt.strVchSeries = vchSeriesControl.StringValue;
                        _viewModel.RepOpt.VchSeries = vchSeriesControl.StringValue;
                    }
                }
            }
            // Handle Option 292 (Master Series Group)
            else if (optionControl.OptionId == 292 && !_isInitialLoad)
            {
                // The name is stored as shown, including the "<<-ALL->>" label; only the code is
                // set to 0 for that case.
                string? itemGroupName = dropdown.SelectedItem as string;

                // Update ViewModel and related properties
                if (_viewModel?.RepOpt != null)
                {
                    _viewModel.RepOpt.MastSeriesGrpName = itemGroupName;
                    // Master type 26 is used to look up the code.
                    _viewModel.RepOpt.tmpMastSeriesGrpCode = string.IsNullOrEmpty(itemGroupName) || itemGroupName == "<<-ALL->>"
                        ? 0
                        : MasterHelper.MasterName2CodeIfExist(itemGroupName, MasterConstants.MAST_SERIES_GRP_MAST); // Master Series Group
                }
            }
            // Handle Option 700 (Print Item Info. Line#1)
            else if (optionControl.OptionId == 700)
            {
                // Stock Status is routed first, but only when its report-view option 702 exists;
                // reports 151 and 160 come next, and everything else uses the generic handler.
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0 && optionControl.DropdownItemValues != null && selectedIndex < optionControl.DropdownItemValues.Count)
                {
                    // This value comes from DropdownItemValues, not from the position in the list.
                    int customAction1Value = optionControl.DropdownItemValues[selectedIndex];

                    // Trigger specific logic for Stock Status
                    if (isStockStatusUnified(_viewModel.RepOpt?.RepID ?? 0) && _viewModel.OptionControls.Any(c => c.OptionId == 702))
                    {
                        handleStockStatusFormatTypeChange(customAction1Value);
                    }
                    else if (_viewModel.RepOpt?.RepID == 151 || _viewModel.RepOpt?.RepID == 160)
                    {
                        handleCCTrialModeChange(customAction1Value);
                    }
                    else
                    {
                        handleCustomAction1Change(customAction1Value);
                    }
                }
            }
            // Handle Option 701 (Print Info. Col# 01)
            else if (optionControl.OptionId == 701)
            {
                // Same routing as Option 700: the Stock Status path needs Option 702 to be
                // present.
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0 && optionControl.DropdownItemValues != null && selectedIndex < optionControl.DropdownItemValues.Count)
                {
                    int customAction2Value = optionControl.DropdownItemValues[selectedIndex];

                    // Trigger specific logic for Stock Status
                    if (isStockStatusUnified(_viewModel.RepOpt?.RepID ?? 0) && _viewModel.OptionControls.Any(c => c.OptionId == 702))
                    {
                        handleStockStatusBalanceTypeChange(customAction2Value);
                    }
                    else
                    {
                        handleCustomAction2Change(customAction2Value);
                    }
                }
            }
            // Handle Option 702 (Column# 01 Report View)
            else if (optionControl.OptionId == 702)
            {
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0 && optionControl.DropdownItemValues != null && selectedIndex < optionControl.DropdownItemValues.Count)
                {
                    // Report 142 is matched on either RepID or tmpOrgRepID, so it is still
                    // recognised after the current RepID has been changed.
                    int selectedValue = optionControl.DropdownItemValues[selectedIndex];

                    // Specific handling for RepID 142 (Consumption & Recipe Statement)
                    if (_viewModel.RepOpt?.RepID == 142 || _viewModel.RepOpt?.tmpOrgRepID == 142)
                    {
                        // The value is stored before the controls are refreshed, because
                        // refreshAuditTrailControls reads the new view.
                        _viewModel.RepOpt.CustomAction3Value = selectedValue;
                        _viewModel.refreshAuditTrailControls();

                        // Reset item range to default on every report-view change.
                        var itemRangeControlAction = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                        if (itemRangeControlAction != null)
                        {
                            // The item selection is cleared because an item chosen for one view
                            // may not belong in another; the name and the code are reset together.
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                            // Called with the control only when Option 251 exists on this dialog.
                            updateMasterName1QuaraNex(itemRangeControlAction);
                        }
                    }
                    // Trigger specific logic for Stock Status
                    else if (isStockStatusUnified(_viewModel.RepOpt?.RepID ?? 0))
                    {
                        handleStockStatusReportViewChange(selectedValue);
                    }
                }
            }
            // Handle Option 277 (Vch Posting Status)
            else if (optionControl.OptionId == 277)
            {
                // Options 277, 336 and 337 store 1-based positions, so item order in those lists
                // defines the stored codes.
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    optionControl.IntValue = selectedIndex + 1;
                }
            }
            // Handle Option 336 (Managing Company assignment Status)
            else if (optionControl.OptionId == 336)
            {
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    optionControl.IntValue = selectedIndex + 1;
                }
            }
            // Handle Option 337 (Accounting Year)
            else if (optionControl.OptionId == 337)
            {
                int selectedIndex = dropdown.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    optionControl.IntValue = selectedIndex + 1;
                }
            }
        }

        /// <summary>
        /// Opens the Interest Calculation Slabs popup.
        /// </summary>
        private void SlabPicker_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IntCalType from the Annual Inst. Basic ComboBox value (defaults to 1)
            int intCalType = _viewModel?.RepOpt?.InterestCalType ?? 1;
            // Falls back to method 1 when no report options are loaded.
            frmIntCalSlabs.ShowAsPopup(intCalType, null);
        }

        /// <summary>
        /// Handles changes to Option 551 (Account Range):
        /// - 1 = Account: "Select Account" dropdown
        /// - 2 = Group range: Account Group Name dropdown
        /// - 3 = Group range: Account Group Name (disabled)
        /// - 4 = Selected accounts: opens the account selection dialog
        /// </summary>
        private void handleAccRangeChange(int accRange)
        {
            // Nothing can be shown or stored without a view model.
            if (_viewModel == null) return;

            // PARITY: For Monthly Summary (RepID=50), Option 1 is "Account Range".
            // We map its controls (559/560) inline and skip standard account filtering (404/166/251).
            if (_viewModel.RepOpt?.RepID == 50)
            {
                // Report 50 uses its own controls; the standard account range handling below must
                // not run for it.
                handleMonthlySummaryVerticalRangeChange(accRange);
                return;
            }

            // Standard Profit & Loss (RepID=150) mapping
            // Since P&L does not have option 404 (Select Account button), we handle option 559 and 560 inline.
            if (_viewModel.RepOpt?.RepID == 150)
            {
                var accountName = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 559);
                if (accountName != null)
                {
                    // Option 559 must keep record type 1 (account) whatever the range, because P&L
                    // has no Select Account button.
                    accountName.RecType = 1; // 1=Account
                }

                // Toggle visibility of Option 559 (Account Name) and Option 560 (Account Group Name)
                setOptionVisibility(559, accRange == 1); // Account
                // Any range other than 1 or 2 hides both fields.
                setOptionVisibility(560, accRange == 2); // Group Name

                // Clear text boxes when switching range on user action (not during initial load) to prevent stale data persistence
                if (!_isInitialLoad)
                {
                    // Only the field that has just become visible is cleared; the hidden one keeps
                    // its text.
                    if (accRange == 2) // If switching TO Group Name mode
                    {
                        var groupName = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 560);
                        if (groupName != null)
                        {
                            groupName.StringValue = "";
                        }
                    }
                    else if (accRange == 1 && accountName != null) // If switching TO Account mode
                    {
                        accountName.StringValue = "";
                    }
                }


                // PARITY: Ensure tmpMasterCode1 is resolved from MasterName1 if needed (common for fixed reports)
                var repOpt = _viewModel.RepOpt!;
                // The code is only resolved when a name exists and no code is set yet, so an
                // existing code is never overwritten. The lookup uses master type 4.
                if (!string.IsNullOrEmpty(repOpt.MasterName1) && repOpt.tmpMasterCode1 == 0)
                {
                    repOpt.tmpMasterCode1 = MasterHelper.MasterName2CodeIfExist(repOpt.MasterName1, MasterConstants.CC_MAST);
                }

                // P&L stops here: the visibility rules and RepID switching below do not apply to
                // it.
                return;
            }


            // Option 251 changes its meaning with the range: it becomes an account picker or a
            // group picker.
            var control = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Only range 1 counts as account mode for the visibility rules below; ranges 2 to 4
            // all show the group-related options.
            bool isRangeMode = accRange == 1;

            if (control != null)
            {
                switch (accRange)
                {
                    case 1: // ALL (RepID=11 baseline): "Select Account" → Account dropdown
                        control.IsVisible = true;
                        control.IsEnabled = true;
                        control.Label = "Select Account";
                        control.MasterType = MasterConstants.ACC_MAST;      // Account master
                        control.RecType = 107;        // Account type
                        // Clearing only on user changes keeps a saved name when the report is
                        // opened.
                        if (!_isInitialLoad) control.StringValue = ""; // Clear only on user change
                        break;

                    case 2: // Grp Range (GRUP): Account Group Name dropdown
                        control.IsVisible = true;
                        control.IsEnabled = true;
                        control.Label = "Select Account Group Name";
                        control.MasterType = MasterConstants.AGRP_MAST;      // Account Group master
                        // A group record type that is already set is kept; otherwise group record
                        // type 2 is used.
                        control.RecType = _viewModel.RepOpt?.tmpRecType1 != 0 ? _viewModel.RepOpt!.tmpRecType1 : 2; // Use dynamic group filter from VFP statement drill-down
                        if (!_isInitialLoad) control.StringValue = ""; // Clear only on user change
                        break;

                    case 3: // "GRP RANGE": Account Group Range → Group Name dropdown
                        control.IsVisible = true;
                        control.IsEnabled = false;    // GRP RANGE is disabled
                        control.Label = "Select Account Group Name";
                        // Cleared even during load, so a disabled field never shows a stale name.
                        control.StringValue = "";     // Always clear for disabled range
                        break;

                    case 4: // SELECTED ACS: Select Account button (button only, no textbox)
                        control.IsVisible = false;
                        // Open account selection dialog immediately when option 4 is selected.
                        // Skip during InitializeControls data loading to avoid spurious dialog On new report open.
                        if (_isInitialLoad == false)
                        {
                            // During load the dialog is not opened; the saved selection is copied
                            // instead, and a null saved list becomes an empty one.
                            openSelectAccDialog();
                        }
                        else
                        {
                            // Seed visual from stored AccRangeSelectedCol if available
                            _selectedAccCodes = new List<long>(_viewModel.RepOpt?.AccRangeSelectedCol ?? new List<long>());
                        }
                        // A copy is made, so later edits to _selectedAccCodes do not change RepOpt
                        // until it is saved.
                        break;

                    default: // unknown: leave as is
                        // An unknown range changes nothing on the control, but the visibility
                        // rules below still treat it as not range 1.
                        break;
                }
            }

            // These pairs are opposites: account-mode options and group-mode options are never
            // shown at the same time.
            setOptionVisibility(404, isRangeMode);
            setOptionVisibility(166, isRangeMode);
            setOptionVisibility(292, !isRangeMode);
            setOptionVisibility(282, !isRangeMode);
            setOptionVisibility(141, !isRangeMode);

            // Cost Center Range (584) and Analysis Field Name (601/600) for Group Range mode
            setOptionVisibility(600, (accRange == 2 || accRange == 3));
            setOptionVisibility(601, (accRange == 2 || accRange == 3));
            // Cost center range and analysis fields are only relevant for the two group ranges, 2
            // and 3.
            setOptionVisibility(584, (accRange == 2 || accRange == 3));


            // Update ViewModel — clear opposing group so backend reads the correct filter
            if (_viewModel.RepOpt != null)
            {
                // Mirror VFP STATEMENT04.PRG ON SELECTION BUTTON dynamic REPID logic
                _viewModel.RepOpt.AccRange = accRange;
                // AccRange and MasterRange are always set to the same value.
                _viewModel.RepOpt.MasterRange = accRange;
                // fBigger1=.F. in STATEMENT04: dBig.MasterRange1 = 2 ("GLAC"/Account mode) → use RepID 19 or 75
                // fBigger1=.T. in STATEMENT04: dBig.MasterRange1 = 1 ("GRUP"/Group mode) → use RepID 15 or 71
                bool isStatementDrilldown = (_viewModel.RepOpt.CsrName == "CSR_AccLedger" || _viewModel.RepOpt.CsrName == "CSR_AccLedgerSelected");
                // For a statement drill-down, account mode switches the report to 19; any other
                // range switches it to 15 while tmpOrgRepID stays 19, so switching back can find
                // the way home.
                if (accRange == 1)
                {
                    if (isStatementDrilldown)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_AccLedger";
                        _viewModel.RepOpt.RepID = 19;
                        _viewModel.RepOpt.tmpOrgRepID = 19;
                        _viewModel.RepOpt.lvwAllowSorting = true;
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = false;
                    }
                    // Report 74 keeps its own record type filter, so only the master type is
                    // forced here.
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                    if (_viewModel.RepOpt.RepID != 74)
                    {
                        _viewModel.RepOpt.tmpRecType1 = 107;
                    }
                }
                else
                {
                    if (isStatementDrilldown)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_AccLedgerSelected";
                        _viewModel.RepOpt.RepID = 15;
                        _viewModel.RepOpt.tmpOrgRepID = 19;
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.lvwAllowSorting = false;
                    }
                    // In a drill-down the group record type is always reset to 2. Outside a
                    // drill-down, an existing group record type is kept.
                    if (accRange == 2) // Grp Range (GRUP)
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        if (!isStatementDrilldown)
                        {
                            _viewModel.RepOpt.tmpRecType1 = _viewModel.RepOpt.tmpRecType1 != 0 ? _viewModel.RepOpt.tmpRecType1 : 2;
                        }
                        else
                        {
                            _viewModel.RepOpt.tmpRecType1 = 2;
                        }
                    }
                    else if (accRange == 3 || accRange == 4) // GRP RANGE or SELECTED ACS
                    {
                        // Group range and selected accounts do not use a single master, so the
                        // code is cleared so that no earlier account filters the report.
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                }

                // Synchronize Interest Calculation IRC RANGE / SELECTED ACS logic with AccRange
                bool isIrcRange = _viewModel.RepOpt.CsrName == "CSR_IntProd"
                               || _viewModel.RepOpt.CsrName == "CSR_IntProdSum";
                // Bills are also recognised through tmpOrgRepID 251, so a report already switched
                // to 253 still counts as bills.
                bool isBills = _viewModel.RepOpt.CsrName == "CSR_IntBills"
                               || _viewModel.RepOpt.CsrName == "CSR_IntBillsSum"
                               || _viewModel.RepOpt.tmpOrgRepID == 251;
                if (isIrcRange || isBills)
                {
                    if (accRange == 1) // ALL
                    {
                        _viewModel.RepOpt.CsrName = isBills ? "CSR_IntBills" : "CSR_IntProd";
                        // Detailed reports are 250 (products) and 251 (bills); the summarized
                        // versions below are 252 and 253.
                        _viewModel.RepOpt.RepID = isBills ? 251 : 250;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = isBills ? 111 : 107;
                        _viewModel.RepOpt.strMasterName1 = "Select Account";
                        _viewModel.RepOpt.lvwAllowSorting = true;
                    }
                    else // Summary
                    {
                        _viewModel.RepOpt.CsrName = isBills ? "CSR_IntBillsSum" : "CSR_IntProdSum";
                        _viewModel.RepOpt.RepID = isBills ? 253 : 252;

                        // Range 3 and 4 switch to the summarized report but keep the earlier
                        // master type and record type.
                        if (accRange == 2) // Grp Range (GRUP)
                        {
                            _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                            _viewModel.RepOpt.tmpRecType1 = isBills ? 204 : 2; // 204=AC_GRP, 2=Statutory
                            _viewModel.RepOpt.strMasterName1 = "Select Group";
                        }
                    }

                    // The original ID always goes back to the detailed report, whichever version
                    // is active.
                    _viewModel.RepOpt.tmpOrgRepID = isBills ? 251 : 250;

                    // Hide Item Range (Option 251) when range 3 is selected
                    setOptionVisibility(251, accRange != 3);

                    // Show Settlement checkbox (Option 269) only when display is SUMMARIZED
                    setOptionVisibility(269, accRange != 1);
                }

                // Update the control's visible label and options
                if (control != null && accRange != 4 && !_isInitialLoad)
                {
                    // This runs after RepID may have been changed above, so the check sees the
                    // current report.
                    if (_viewModel.RepOpt?.RepID != 74) // Don't overwrite custom 1-WAY/2-WAY filters
                    {
                        control.RecType = _viewModel.RepOpt.tmpRecType1 != 0 ? _viewModel.RepOpt.tmpRecType1 : 2;
                    }
                    // Skipped for range 4 and during load, so a saved account selection and its
                    // label are not reset when the dialog opens.
                    updateMasterName1QuaraNex(control);
                }
            }
        }
    }
}
