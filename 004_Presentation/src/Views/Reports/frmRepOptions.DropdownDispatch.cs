/*
 * Routes report-option dropdown changes to the logic for each option. The handler reads the
 * option's RepOptionControlInfo from the ComboBox's DataContext and branches on its OptionId. It
 * then updates the shared view model _repOptionsVM, meaning its RepOpt settings object and its
 * OptionControls list of sibling option controls. Most branches turn the selection into an integer
 * range, mode or code, store it in the control's IntValue or in RepOpt, and pass it to a helper
 * method of this partial class. Many branches also test RepOpt.RepID, so one option id can reach
 * different helpers for different reports, and the _isInitialLoad flag keeps several branches from
 * changing state while the form is first filled.
 */
#nullable disable
using Controller;
using Presentation.Helpers;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// frmRepOptions.xaml - Dynamic Report Options Control
    /// </summary>
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// The handler is a run of independent if blocks keyed on OptionId, not an else-if chain,
        /// so one option can pass through more than one block. Option 612 has two blocks and option
        /// 672 has two, and they run in source order. A return inside a block ends the whole
        /// handler, and only the range blocks 557, 553 and 555 use one.
        /// </summary>
        private void Dropdown_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the handler is attached to anything other than a ComboBox, the cast gives null
            // and nothing happens.
            ComboBox combo = sender as ComboBox;
            if (combo == null) return;

            // Get the RepOptionControlInfo from DataContext
            RepOptionControlInfo controlInfo = combo.DataContext as RepOptionControlInfo;
            // Every branch below is chosen by controlInfo.OptionId, so a dropdown whose
            // DataContext is not a RepOptionControlInfo is ignored.
            if (controlInfo == null) return;

            // Handle filter dropdown visibility for Sales/Purchase Register
            if (controlInfo.OptionId == 612)
            {
                // Because RepID is read through ?., a null RepOpt makes each comparison false, so
                // this block is skipped rather than throwing.
                if (_repOptionsVM != null && (_repOptionsVM.RepOpt?.RepID == 3659 || _repOptionsVM.RepOpt?.RepID == 3661 || _repOptionsVM.RepOpt?.RepID == 1157))
                {
                    // The stored IntValue is the fallback. The selected text is looked up in
                    // DropdownItems, and the value at the same index in DropdownItemValues is
                    // used, so the two lists are treated as parallel. For example, items ["A","B"]
                    // with values [1,4] and "B" selected give index 1 and value 4.
                    int selectedFilterValue = controlInfo.IntValue;
                    string selectedItem = combo.SelectedItem as string;
                    if (selectedItem != null && controlInfo.DropdownItems != null && controlInfo.DropdownItemValues != null)
                    {
                        int itemIdx = controlInfo.DropdownItems.IndexOf(selectedItem);
                        // The bounds check covers text that is not in the list (IndexOf returns
                        // -1) and a value list shorter than the item list. In both cases the
                        // fallback IntValue is kept.
                        if (itemIdx >= 0 && itemIdx < controlInfo.DropdownItemValues.Count)
                            selectedFilterValue = controlInfo.DropdownItemValues[itemIdx];
                    }

                    // Update WithOrderRef checkbox visibility
                    var withOrderRefControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 659);
                    // A filter value of 4 hides option 659 and any other value shows it. This
                    // branch changes only IsVisible. The later 612 branch for reports 250–253
                    // changes IsEnabled instead.
                    if (withOrderRefControl != null)
                        withOrderRefControl.IsVisible = (selectedFilterValue != 4);
                }
            }

            // Handle interest mode dropdown - update Rate controls
            if (_repOptionsVM?.RepOpt != null)
            {
                // Check if this is Interest Calculation or Credit Limit Escalation report
                if (_repOptionsVM.RepOpt.RepID == 250
                    || _repOptionsVM.RepOpt.RepID == 252
                    || _repOptionsVM.RepOpt.RepID == 251
                    || _repOptionsVM.RepOpt.RepID == 253)
                {
                    // Option 264 sets the interest mode for reports 250, 251, 252 and 253. The
                    // selected mode also decides whether the rate control 203 can be edited.
                    if (controlInfo.OptionId == 264)
                    {
                        // The mode comes from the same parallel DropdownItems/DropdownItemValues
                        // lookup, with IntValue as the fallback.
                        int selectedMode = controlInfo.IntValue;
                        string selectedItem = combo.SelectedItem as string;
                        if (selectedItem != null && controlInfo.DropdownItems != null && controlInfo.DropdownItemValues != null)
                        {
                            int itemIdx = controlInfo.DropdownItems.IndexOf(selectedItem);
                            if (itemIdx >= 0 && itemIdx < controlInfo.DropdownItemValues.Count)
                                selectedMode = controlInfo.DropdownItemValues[itemIdx];
                        }

                        // Flat rate applies only in mode 3
                        bool isFlatRate = (selectedMode == 3);
                        // Option 203 is the rate control. If the report has no such control, only
                        // the mode fields below are updated.
                        var rateControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 203);
                        if (rateControl != null)
                        {
                            // Enable flat rate control only in flat rate mode
                            rateControl.IsEnabled = isFlatRate;

                            // Reset flat rate when switching away from flat rate mode
                            if (!isFlatRate)
                            {
                                // The control and RepOpt.Rate are both set to zero, so a rate
                                // typed in flat mode is not sent with any other mode.
                                rateControl.DoubleValue = 0;
                                _repOptionsVM.RepOpt.Rate = 0;
                            }
                        }

                        // Update RepOpts
                        controlInfo.IntValue = selectedMode;
                        // The resolved mode is written both to the control and to
                        // RepOpt.InterestCalType. ShowSlabPicker is the opposite of isFlatRate:
                        // mode 3 hides the slab picker and every other mode shows it.
                        _repOptionsVM.RepOpt.InterestCalType = selectedMode;
                        controlInfo.ShowSlabPicker = (selectedMode != 3);
                    }
                    else if (controlInfo.OptionId == 612)
                    {
                        // Item Filter dropdown - toggle With Order Ref availability
                        int selectedFilterValue = controlInfo.IntValue;
                        // For reports 250–253 the earlier 612 block did not run, because its RepID
                        // test names other reports, so this is the only 612 handling these reports
                        // get.
                        string selectedItem = combo.SelectedItem as string;
                        if (selectedItem != null && controlInfo.DropdownItems != null && controlInfo.DropdownItemValues != null)
                        {
                            int itemIdx = controlInfo.DropdownItems.IndexOf(selectedItem);
                            if (itemIdx >= 0 && itemIdx < controlInfo.DropdownItemValues.Count)
                                selectedFilterValue = controlInfo.DropdownItemValues[itemIdx];
                        }

                        // Value 4 disables option 659 here while leaving it visible.
                        var withOrderRefControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 659);
                        if (withOrderRefControl != null)
                            withOrderRefControl.IsEnabled = (selectedFilterValue != 4);
                    }
                }
            }

            // Handle account range dropdown to update numeric range values
            if (controlInfo.OptionId == 551)
            {
                // Option 551 is the account range. The range number is built in one of two ways
                // and then stored and passed on.
                string selectedItem = combo.SelectedItem as string;
                int rangeValue;
                if (_repOptionsVM?.RepOpt?.RepID == 50)
                {
                    // Report 50 maps by position: index 0 gives 1 and index 2 gives 3. With no
                    // selection (-1) the range defaults to 1. Other reports convert the displayed
                    // text with name2MasterRange.
                    int selectedIdx = combo.SelectedIndex;
                    rangeValue = selectedIdx >= 0 ? selectedIdx + 1 : 1;
                }
                else
                {
                    rangeValue = Controller.Helpers.OtherServices.name2MasterRange(selectedItem);
                }

                // The range is stored on the control first and then given to handleAccRangeChange.
                controlInfo.IntValue = rangeValue;
                handleAccRangeChange(rangeValue);
            }

            // Handle cost centre range dropdown to update numeric range values
            if (controlInfo.OptionId == 557)
            {
                string selectedItem = combo.SelectedItem as string;
                int rangeValue;

                // Cost Centre Monthly Summary: no "All Cost Centres" → dropdown order maps directly to range
                if (_repOptionsVM?.RepOpt?.RepID == 152 || _repOptionsVM?.RepOpt?.RepID == 155)
                {
                    // Reports 152 and 155 map position to range, so index 0 gives 1. With no
                    // selection the whole handler returns.
                    int rawIndex = combo.SelectedIndex;
                    if (rawIndex < 0) return;
                    rangeValue = rawIndex + 1;
                    if (rangeValue == controlInfo.IntValue) return; // restore — skip processing
                    // A value equal to the stored IntValue returns early (see above), so
                    // handleCCMonthlySummaryCCRangeChange runs only when the range really changes.
                    controlInfo.IntValue = rangeValue;
                    handleCCMonthlySummaryCCRangeChange(rangeValue);
                }
                else
                {
                    // Other reports convert the text with name2MasterRange and have no equality
                    // check, so handleCCRangeChange runs on every selection event.
                    rangeValue = Controller.Helpers.OtherServices.name2MasterRange(selectedItem);
                    controlInfo.IntValue = rangeValue;
                    handleCCRangeChange(rangeValue);
                }
            }

            // Handle item range dropdown to update numeric range values
            if (controlInfo.OptionId == 553)
            {
                string selectedItem = combo.SelectedItem as string;
                // A null or empty selection ends the whole handler, which leaves IntValue and the
                // item-range helper untouched.
                if (string.IsNullOrEmpty(selectedItem)) return;
                int rangeValue;
                // When RepOpt supplies parallel ItemRangeItems/ItemRangeValues lists, the text is
                // looked up there and text not found gives range 1. Without those lists the text
                // goes through name2MasterRange.
                if (_repOptionsVM?.RepOpt?.ItemRangeItems != null && _repOptionsVM.RepOpt.ItemRangeValues != null)
                {
                    int idx = _repOptionsVM.RepOpt.ItemRangeItems.IndexOf(selectedItem);
                    rangeValue = (idx >= 0 && idx < _repOptionsVM.RepOpt.ItemRangeValues.Count)
                        ? _repOptionsVM.RepOpt.ItemRangeValues[idx] : 1;
                }
                else
                {
                    rangeValue = Controller.Helpers.OtherServices.name2MasterRange(selectedItem);
                }
                controlInfo.IntValue = rangeValue;
                // _isInitialLoad is passed on, so the item-range helper can treat the first fill
                // differently from a user change.
                handleItemRangeChange(rangeValue, _isInitialLoad);
            }

            // Handle Report Format Type dropdown (4-option format)
            if (controlInfo.OptionId == 616)
            {
                // A negative index (no selection) skips the format change altogether.
                int selectedIdx = combo.SelectedIndex;
                if (selectedIdx >= 0)
                {
                    handleReportFormatTypeChange(selectedIdx + 1); // 1-4
                }
            }

            // Handle date mode dropdowns
            if (controlInfo.OptionId == 671 || controlInfo.OptionId == 672 || controlInfo.OptionId == 676 || controlInfo.OptionId == 677)
            {
                // Options 671, 672, 676 and 677 store the 1-based position, but only after initial
                // load, so values already set are not overwritten while the form is filled. Option
                // 672 also reaches the Order Type block further down.
                int selectedIndex = combo.SelectedIndex;
                if (!_isInitialLoad && selectedIndex >= 0)
                {
                    controlInfo.IntValue = selectedIndex + 1; // Update IntValue (1-based)
                }
            }

            // Handle Balance Type dropdown for Trial Balance
            // 617 = Balance Type for Trial Balance (selectedIndex 0-3 → 1-4 values)
            if (controlInfo.OptionId == 617)
            {
                // There is no guard for an empty selection: SelectedIndex -1 becomes 0 and is
                // still passed to handleBalanceTypeChange.
                int selectedIndex = combo.SelectedIndex + 1;
                handleBalanceTypeChange(selectedIndex);
            }

            // Handle dropdown changes that affect visibility of other options
            if (controlInfo.OptionId == 293) // Search In dropdown
            {
                string selectedItem = combo.SelectedItem as string;
                if (!string.IsNullOrEmpty(selectedItem) && !_isInitialLoad)
                {
                    // Visibility depends on an exact, case-sensitive match with the item text
                    // "Single Account (Auto)". Renaming that dropdown entry would keep option 156
                    // hidden.
                    bool showSingleAccount = selectedItem == "Single Account (Auto)";
                    setOptionVisibility(156, showSingleAccount);

                    // Reset Single Account checkbox when switching away from Single Account (Auto)
                    if (!showSingleAccount)
                    {
                        // The checkbox is cleared before the visibility of 610 is worked out just
                        // below. This order makes 610 end up hidden when the user switches away
                        // from single-account mode.
                        var singleAccCheck = _repOptionsVM?.OptionControls?.FirstOrDefault(c2 => c2.OptionId == 156);
                        if (singleAccCheck != null)
                            singleAccCheck.BoolValue = false;
                    }

                    var singleAccountControl = _repOptionsVM?.OptionControls?.FirstOrDefault(c2 => c2.OptionId == 156);
                    // Option 610 is shown only when single-account mode is selected and the 156
                    // checkbox is ticked. A missing 156 control counts as unticked.
                    setOptionVisibility(610, showSingleAccount && (singleAccountControl?.BoolValue ?? false));
                }
            }

            // Handle warehouse (material centre) range dropdown
            if (controlInfo.OptionId == 555)
            {
                // A null or empty warehouse selection ends the whole handler before any range is
                // applied.
                string selectedItem = combo.SelectedItem as string;
                if (string.IsNullOrEmpty(selectedItem)) return;
                int rangeValue;
                switch (selectedItem)
                {
                    // Three fixed texts map to fixed ranges: "All WH" gives 3, "One WH" gives 1
                    // and "Group of WH" gives 2. Any other text goes through name2MasterRange.
                    // Unlike the other range blocks, this one does not write the range to
                    // controlInfo.IntValue.
                    case "All WH": rangeValue = 3; break;
                    case "One WH": rangeValue = 1; break;
                    case "Group of WH": rangeValue = 2; break;
                    default: rangeValue = Controller.Helpers.OtherServices.name2MasterRange(selectedItem); break;
                }
                // The range helper runs first, and the RepOpt fields set below for reports 1101
                // and 1102 are written after it.
                handleMCRangeChange(rangeValue, _isInitialLoad);
                // For reports 1101 and 1102, the selected text is treated as an MC_MAST master
                // name. MCRange is forced to 1, the name goes to MasterName2, its code is resolved
                // with masterName2Code, and the type fields are set to MC_MAST and record type 10.
                if (_repOptionsVM.RepOpt?.RepID == 1101 || _repOptionsVM.RepOpt?.RepID == 1102)
                {
                    _repOptionsVM.RepOpt.MCRange = 1;
                    _repOptionsVM.RepOpt.MasterName2 = selectedItem;
                    _repOptionsVM.RepOpt.tmpMasterCode2 = Controller.Helpers.CommonFnc.masterName2Code(selectedItem, MasterConstants.MC_MAST);
                    _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                    _repOptionsVM.RepOpt.tmpRecType2 = 10;
                }
            }

            // Handle primary master range dropdown
            if (controlInfo.OptionId == 673)
            {
                int selectedIndex = combo.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    // By default the range is the 1-based position, so index 0 gives 1.
                    int rangeValue = selectedIndex + 1;

                    if (_repOptionsVM.RepOpt?.RepID == 1104 || _repOptionsVM.RepOpt?.RepID == 1103)
                    {
                        // For reports 1103 and 1104 with CustomAction1Value 2, the range moves up
                        // by one. Index 0 then gives 2 and index 1 gives 3.
                        if (_repOptionsVM.RepOpt.CustomAction1Value == 2)
                        {
                            rangeValue += 1;
                        }
                    }
                    // The adjusted range is stored on the control and then passed to
                    // handlePrimaryMasterRangeChange.
                    controlInfo.IntValue = rangeValue;
                    handlePrimaryMasterRangeChange(rangeValue);
                }
            }

            // Handle secondary master range dropdown
            if (controlInfo.OptionId == 674)
            {
                int selectedIndex = combo.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    // The secondary range is the plain 1-based position with no report-specific
                    // shift.
                    int rangeValue = selectedIndex + 1;
                    controlInfo.IntValue = rangeValue;
                    handleSecondaryMasterRangeChange(rangeValue);
                }
            }

            // Handle Order Type dropdown
            if (controlInfo.OptionId == 672)
            {
                int selectedIndex = combo.SelectedIndex;
                if (selectedIndex >= 0)
                {
                    if (_repOptionsVM?.RepOpt != null)
                    {
                        // Only index 1 maps to 2. Index 0, and any index above 1, maps to 1.
                        int orderType = selectedIndex == 1 ? 2 : 1; // 1=Items, 2=Party
                        // The order type is copied into POType, tmpPOType and IntValue. For option
                        // 672 this runs after the date-mode block above, so this value is the one
                        // IntValue keeps. It also runs during initial load, which the date-mode
                        // block does not.
                        _repOptionsVM.RepOpt.POType = orderType;
                        _repOptionsVM.RepOpt.tmpPOType = orderType;
                        controlInfo.IntValue = orderType;

                        var primaryControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 110);
                        if (primaryControl != null)
                        {
                            bool isParty = orderType == 2;
                            // The label of option 110 is switched by text replacement. "Items"
                            // becomes "Party" for party orders and the reverse for item orders,
                            // and a label that already matches is left alone.
                            string currentLabel = primaryControl.Label;
                            if (isParty && currentLabel.Contains("Items"))
                                primaryControl.Label = currentLabel.Replace("Items", "Party");
                            else if (!isParty && currentLabel.Contains("Party"))
                                primaryControl.Label = currentLabel.Replace("Party", "Items");
                        }

                        // The current PrimaryMasterRange is reused, or 3 if it is not set (zero or
                        // less). handlePrimaryMasterRangeChange is called again so the primary
                        // controls follow the new order type.
                        int primaryVal = _repOptionsVM.RepOpt.PrimaryMasterRange > 0 ? _repOptionsVM.RepOpt.PrimaryMasterRange : 3;
                        handlePrimaryMasterRangeChange(primaryVal);
                    }
                }
            }

            // Handle item option dropdown
            if (controlInfo.OptionId == 258)
            {
                // The selected text is turned into a number by iutStr2No. For unified stock-status
                // reports, option 160 is shown only when that number is 2.
                controlInfo.IntValue = Controller.Helpers.CommonFnc.iutStr2No(combo.SelectedItem as string);
                if (isStockStatusUnified(_repOptionsVM?.RepOpt?.RepID ?? 0))
                    setOptionVisibility(160, controlInfo.IntValue == 2);
            }

            // Handle Stock Type dropdown change (Closing/Opening Stock)
            if (controlInfo.OptionId == 680)
            {
                string selectedItem = combo.SelectedItem as string;
                // Only the exact text "Opening Stock" selects opening stock. Any other text, or no
                // selection, means closing stock.
                bool isOpeningStock = (selectedItem == "Opening Stock");
                handleStockTypeChange(isOpeningStock);
            }

            // Handle LowStock Report Mode dropdown change (Item Wise/Detailed)
            if (controlInfo.OptionId == 681)
            {
                string selectedItem = combo.SelectedItem as string;
                // Only the exact text "Detailed" counts as detailed mode. Any other value updates
                // the range options for item-wise mode.
                bool isDetailed = (selectedItem == "Detailed");
                updateRangeOptionsForDetailed(isDetailed);
            }

            // Handle report-specific dropdowns 700/701
            if (controlInfo.OptionId == 700 && !_isInitialLoad)
            {
                int sel700 = combo.SelectedIndex;
                // The value comes from DropdownItemValues at the selected index, with bounds
                // checks. Nothing happens during initial load or with no selection.
                if (sel700 >= 0 && controlInfo.DropdownItemValues != null && sel700 < controlInfo.DropdownItemValues.Count)
                {
                    int val700 = controlInfo.DropdownItemValues[sel700];
                    // The first matching test wins, so the order matters. Unified stock-status
                    // reports that have option 702 are caught before the general test for 702.
                    // Audit Trail matches on RepID or tmpOrgRepID 142, and anything unmatched
                    // falls back to handleCustomAction1Change.
                    if (_repOptionsVM.RepOpt?.RepID == 3801 || _repOptionsVM.RepOpt?.RepID == 3870)
                        handleGSTSalesRegLocaleTypeChange(val700);
                    else if (isStockStatusUnified(_repOptionsVM.RepOpt?.RepID ?? 0)
                        && _repOptionsVM.OptionControls.Any(c => c.OptionId == 702))
                        handleStockStatusFormatTypeChange(val700);
                    else if (_repOptionsVM.RepOpt?.RepID == 142 || _repOptionsVM.RepOpt?.tmpOrgRepID == 142)  // Audit Trail
                        handleCustomAction1Change(val700);
                    else if (_repOptionsVM.RepOpt?.RepID == 1156 || _repOptionsVM.RepOpt?.RepID == 1158) // Customer / Supplier Wise Bill Wise
                        handleCustomAction1Change(val700);
                    else if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 702))  // Trial balance format type
                        handleTrialBalanceFormatTypeChange(val700);
                    else if (_repOptionsVM.RepOpt?.RepID == 151 || _repOptionsVM.RepOpt?.RepID == 160)
                        handleCCTrialModeChange(val700);
                    else if (isCCSummaryReport())
                        handleCCSummaryDirectionChange(val700);
                    else
                        handleCustomAction1Change(val700);
                }
            }
            if (controlInfo.OptionId == 701 && !_isInitialLoad)
            {
                int sel701 = combo.SelectedIndex;
                // The value is taken by index in the same way as for option 700.
                if (sel701 >= 0 && controlInfo.DropdownItemValues != null && sel701 < controlInfo.DropdownItemValues.Count)
                {
                    int val701 = controlInfo.DropdownItemValues[sel701];
                    // The order here differs from option 700: the cost-centre summary test comes
                    // before Audit Trail. After the test for 702, the chain checks
                    // CustomActionType 111, then reports 1065–1067, then whether option 616
                    // exists, before falling back to handleCustomAction2Change.
                    if (_repOptionsVM.RepOpt?.RepID == 3801 || _repOptionsVM.RepOpt?.RepID == 3870)
                        handleGSTSalesRegGroupingChange(val701);
                    else if (isStockStatusUnified(_repOptionsVM.RepOpt?.RepID ?? 0)
                        && _repOptionsVM.OptionControls.Any(c => c.OptionId == 702))
                        handleStockStatusBalanceTypeChange(val701);
                    else if (isCCSummaryReport())
                        handleCCSummaryMasterChsChange(val701);
                    else if (_repOptionsVM.RepOpt?.RepID == 142 || _repOptionsVM.RepOpt?.tmpOrgRepID == 142)  // Audit Trail
                        handleCustomAction2Change(val701);
                    else if (_repOptionsVM.RepOpt?.RepID == 1156 || _repOptionsVM.RepOpt?.RepID == 1158) // Customer / Supplier Wise Bill Wise
                        handleCustomAction2Change(val701);
                    else if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 702))  // Trial balance balance type
                        handleTrialBalanceBalanceTypeChange(val701);
                    else if (_repOptionsVM.RepOpt?.CustomActionType == 111)  // Sale/purchase type dropdown
                        handleSalePurchaseTypeRangeChange(val701);
                    else if (_repOptionsVM.RepOpt?.RepID == 1065 || _repOptionsVM.RepOpt?.RepID == 1066 || _repOptionsVM.RepOpt?.RepID == 1067)
                        handleCriticalLevelMCChsChange(val701);
                    else if (_repOptionsVM.OptionControls.Any(c => c.OptionId == 616))
                        handleBatchDateModeChange(val701);
                    else
                        handleCustomAction2Change(val701);
                }
            }

            // Handle trial balance dropdowns (Account Range / Report Type)
            if (controlInfo.OptionId == 703)
            {
                int selIdx = combo.SelectedIndex;
                // Option 703 has no _isInitialLoad guard, so its handler also runs while the form
                // is first filled.
                if (selIdx >= 0 && controlInfo.DropdownItemValues != null && selIdx < controlInfo.DropdownItemValues.Count)
                    handleTrialBalanceAccountRangeChange(controlInfo.DropdownItemValues[selIdx]);
            }
            if (controlInfo.OptionId == 702)
            {
                int selIdx = combo.SelectedIndex;
                // Option 702 also runs during initial load. Its value is taken by index and the
                // bounds are checked.
                if (selIdx >= 0 && controlInfo.DropdownItemValues != null && selIdx < controlInfo.DropdownItemValues.Count)
                {
                    int val = controlInfo.DropdownItemValues[selIdx];
                    if (_repOptionsVM.RepOpt?.RepID == 142 || _repOptionsVM.RepOpt?.tmpOrgRepID == 142)  // Audit Trail
                    {
                        // For Audit Trail the value is stored before refreshAuditTrailControls is
                        // called. The master name and code of option 251 are then cleared, so a
                        // master picked for the old selection is not kept.
                        _repOptionsVM.RepOpt.CustomAction3Value = val;
                        _repOptionsVM.refreshAuditTrailControls();
                        // Reset linked master fields
                        var mc = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
                        // updateMasterName1QuaraNex is given the control after the name and code
                        // have been reset.
                        if (mc != null) { _repOptionsVM.RepOpt.MasterName1 = ""; _repOptionsVM.RepOpt.tmpMasterCode1 = 0; updateMasterName1QuaraNex(mc); }
                    }
                    else if (_repOptionsVM.RepOpt?.RepID == 1156 || _repOptionsVM.RepOpt?.RepID == 1158) // Customer / Supplier Wise Bill Wise
                    {
                        // For reports 1156 and 1158 the value goes to both CustomAction3Value and
                        // Int3. Option 252 is visible only when the value is 2.
                        _repOptionsVM.RepOpt.CustomAction3Value = val;
                        _repOptionsVM.RepOpt.Int3 = val;
                        var mc = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
                        if (mc != null) mc.IsVisible = (val == 2);
                    }
                    else if (_repOptionsVM.RepOpt?.RepID == 3801 || _repOptionsVM.RepOpt?.RepID == 3870)
                        handleGSTSalesRegB2BFilterChange(val);
                    else if (isStockStatusUnified(_repOptionsVM.RepOpt?.RepID ?? 0))
                        handleStockStatusReportViewChange(val);
                    else
                        handleTrialBalanceReportViewChange(val);
                }
            }

            // Handle report type dropdown - updates the taxable amount option label
            if (controlInfo.OptionId == 691 && _repOptionsVM != null)
            {
                // A null selection counts as "Sales" and takes the final branch, which uses the
                // income label. "Purchase" switches to the expense label and "Acc. Vouchers" hides
                // option 401.
                string repType = combo.SelectedItem as string ?? "Sales";
                var repLabelCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 401);
                if (repType == "Purchase")
                {
                    if (repLabelCtrl != null)
                    {
                        repLabelCtrl.IsVisible = true;
                        repLabelCtrl.Label = "Include Expense in Taxable Amt. ?";
                    }
                }
                else if (repType == "Acc. Vouchers")
                {
                    if (repLabelCtrl != null) repLabelCtrl.IsVisible = false;
                }
                else
                {
                    if (repLabelCtrl != null)
                    {
                        repLabelCtrl.IsVisible = true;
                        repLabelCtrl.Label = "Include Income in Taxable Amt. ?";
                    }
                }
            }

            if (controlInfo.OptionId == 692)
            {
                // A null selection is passed on as "All Items".
                string filterType = combo.SelectedItem as string ?? "All Items";
                handleItemTaxChangeFilterChange(filterType);
            }

            // Handle OnDate/BetweenDate filter dropdowns
            if (controlInfo.OptionId == 336)
            {
                int selIdx = combo.SelectedIndex;
                if (selIdx >= 0)
                {
                    // Options 336 and 337 store the 1-based position even during initial load,
                    // unlike the date-mode block above.
                    controlInfo.IntValue = selIdx + 1;
                }
            }

            if (controlInfo.OptionId == 337)
            {
                int selIdx = combo.SelectedIndex;
                if (selIdx >= 0)
                {
                    controlInfo.IntValue = selIdx + 1;
                }
            }

            // Handle broker range dropdown
            if (controlInfo.OptionId == 620)
            {
                string selectedItem = combo.SelectedItem as string;
                if (!string.IsNullOrEmpty(selectedItem))
                {
                    // The text becomes a range with name2MasterRange. BrokerRange is updated even
                    // when option 572 is not present.
                    int rangeValue = Controller.Helpers.OtherServices.name2MasterRange(selectedItem);

                    // Update BrokerRange in DTO
                    if (_repOptionsVM.RepOpt != null)
                        _repOptionsVM.RepOpt.BrokerRange = rangeValue;

                    // Update broker name visibility - shown only for range 1
                    var groupNameControl = _repOptionsVM.OptionControls?.FirstOrDefault(c2 => c2.OptionId == 572);
                    if (groupNameControl != null)
                    {
                        // Values are cleared only after initial load, so a broker already filled
                        // in is not wiped while the form is set up. Clearing happens only when the
                        // 572 control exists.
                        groupNameControl.IsVisible = rangeValue == 1;

                        // Clear field value when hidden
                        if (rangeValue != 1 && !_isInitialLoad)
                        {
                            // The text box, RepOpt.BrokerName and tmpMasterCode3 are cleared
                            // together, so no broker code is left behind without its name.
                            groupNameControl.StringValue = "";
                            if (_repOptionsVM.RepOpt != null)
                            {
                                _repOptionsVM.RepOpt.BrokerName = "";
                                _repOptionsVM.RepOpt.tmpMasterCode3 = 0;
                            }
                        }
                    }
                }
            }

            // Period dropdown: Quarterly → ReportDateMode = 2; otherwise ReportDateMode = 1
            if (controlInfo.OptionId == 277)
            {
                if (_repOptionsVM?.RepOpt != null)
                {
                    string period = combo.SelectedItem as string;
                    // The period switch acts only when both option 298 and option 262 exist. In
                    // any other report this selection changes nothing here.
                    bool hasStockPeriod = _repOptionsVM.OptionControls.Any(c => c.OptionId == 298);
                    bool hasStockDateMode = _repOptionsVM.OptionControls.Any(c => c.OptionId == 262);
                    if (hasStockPeriod && hasStockDateMode)
                    {
                        // Quarterly shows options 298 and 299 and hides 262 and 266. Any other
                        // period does the opposite.
                        bool isQ = period == "Quarterly";
                        _repOptionsVM.RepOpt.ReportDateMode = isQ ? 2 : 1;
                        setOptionVisibility(262, !isQ);
                        setOptionVisibility(266, !isQ);
                        setOptionVisibility(298, isQ);
                        setOptionVisibility(299, isQ);
                    }
                }
            }

            // Quarter dropdown: quarter → counter (1=Ist, 2=IInd, 3=IIIrd, 4=IVth)
            if (controlInfo.OptionId == 265)
            {
                string quarter = combo.SelectedItem as string;
                if (!string.IsNullOrEmpty(quarter))
                {
                    int qCounter = 0;
                    // The text is trimmed before matching. Text that is not recognised leaves
                    // qCounter at 0, so IntValue keeps its previous value.
                    switch (quarter.Trim())
                    {
                        case "Ist": qCounter = 1; break;
                        case "IInd": qCounter = 2; break;
                        case "IIIrd": qCounter = 3; break;
                        case "IVth": qCounter = 4; break;
                    }
                    if (qCounter > 0)
                    {
                        controlInfo.IntValue = qCounter;
                    }
                }
            }

            // Voucher Type dropdown (272) → series (257) visibility + refresh series names
            if (controlInfo.OptionId == 272 && !_isInitialLoad)
            {
                int selIdx = combo.SelectedIndex;
                if (selIdx >= 0 && controlInfo.DropdownItemValues != null && selIdx < controlInfo.DropdownItemValues.Count)
                {
                    // The voucher type is read from DropdownItemValues by index and copied to
                    // RepOpt.tmpVchType for the series lookups of options 275 and 294.
                    int vchType = controlInfo.DropdownItemValues[selIdx];
                    if (_repOptionsVM?.RepOpt != null)
                        _repOptionsVM.RepOpt.tmpVchType = vchType;

                    if (vchType == 0)
                        setOptionVisibility(257, false);    // "All Vouchers" → hide series
                    else
                        setOptionVisibility(257, true);     // concrete voucher type → show series

                    // Refresh series names based on new voucher type
                    var seriesCtrl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    // The series list is rebuilt only when the series control is present and
                    // visible.
                    if (seriesCtrl != null && seriesCtrl.IsVisible)
                    {
                        // When AllowAllSeries is true the list starts with "<<-All->>", followed
                        // by the names for this voucher type. Any exception from the lookup is
                        // swallowed, which leaves only that entry or an empty list.
                        List<string> seriesNames = new List<string>();
                        if (_repOptionsVM.RepOpt?.AllowAllSeries == true)
                            seriesNames.Add("<<-All->>");
                        try
                        {
                            var seriesList = Controller.Helpers.OtherServices.getVchSeriesNames(vchType);
                            if (seriesList != null)
                                seriesNames.AddRange(seriesList);
                        }
                        catch { }

                        seriesCtrl.DropdownItems = seriesNames;
                        // An empty list selects "Main" even though it is not an item. This branch
                        // does not copy the choice into RepOpt.strVchSeries or VchSeries, unlike
                        // the 275 and 294 branches.
                        seriesCtrl.StringValue = seriesNames.Count > 0 ? seriesNames[0] : "Main";
                    }
                }
            }

            // VchSeriesGrpName dropdown (275) → cascading: refresh series (257)
            if (controlInfo.OptionId == 275 && !_isInitialLoad)
            {
                string grpName = combo.SelectedItem as string;
                if (_repOptionsVM?.RepOpt != null)
                {
                    // A null or empty group name, or an exact match with "<<-ALL->>", gives code
                    // 0. Otherwise the code comes from getVchSeriesGroupCodeByName.
                    _repOptionsVM.RepOpt.VchSeriesGrpName = grpName;
                    // Resolve group name to code
                    _repOptionsVM.RepOpt.tmpVchSeriesGrpCode = string.IsNullOrEmpty(grpName) || grpName == "<<-ALL->>"
                        ? 0L : (long)Controller.Helpers.OtherServices.getVchSeriesGroupCodeByName(grpName);

                    var seriesCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    if (seriesCtrl != null && seriesCtrl.IsVisible)
                    {
                        // The series lookup uses tmpVchType when it is positive and 9 otherwise.
                        // The long group code is narrowed to int.
                        int vchType = _repOptionsVM.RepOpt.tmpVchType > 0 ? _repOptionsVM.RepOpt.tmpVchType : 9;
                        int grpCode = (int)_repOptionsVM.RepOpt.tmpVchSeriesGrpCode;

                        List<string> seriesNames = new List<string>();
                        if (_repOptionsVM.RepOpt.AllowAllSeries)
                            seriesNames.Add("<<-All->>");
                        try
                        {
                            var seriesList = Controller.Helpers.OtherServices.getVchSeriesNamesInGroup(vchType, grpCode);
                            if (seriesList != null)
                                seriesNames.AddRange(seriesList);
                        }
                        catch { }

                        seriesCtrl.DropdownItems = seriesNames;
                        // An empty list falls back to "<<-All->>". The first entry becomes the
                        // selection and is copied into both strVchSeries and VchSeries.
                        seriesCtrl.StringValue = seriesNames.Count > 0 ? seriesNames[0] : "<<-All->>";
                        _repOptionsVM.RepOpt.strVchSeries = seriesCtrl.StringValue;
                        _repOptionsVM.RepOpt.VchSeries = seriesCtrl.StringValue;
                    }
                }
            }

            // BranchName dropdown (294) → resolve branch code + cascade series groups from branch
            if (controlInfo.OptionId == 294 && !_isInitialLoad)
            {
                string branchName = combo.SelectedItem as string;
                if (_repOptionsVM?.RepOpt != null)
                {
                    _repOptionsVM.RepOpt.BranchName = branchName;

                    // Choosing all branches resets the branch code and both series-group codes and
                    // names, so a group taken from an earlier branch is not kept.
                    if (string.IsNullOrEmpty(branchName) || branchName == "<<-ALL->>")
                    {
                        _repOptionsVM.RepOpt.tmpBranchCode = 0;
                        _repOptionsVM.RepOpt.tmpVchSeriesGrpCode = 0;
                        _repOptionsVM.RepOpt.tmpMastSeriesGrpCode = 0;
                        _repOptionsVM.RepOpt.VchSeriesGrpName = "";
                        _repOptionsVM.RepOpt.MastSeriesGrpName = "";
                    }
                    else
                    {
                        // A code of 0 means the branch name was not found, and then the cascade
                        // below is skipped.
                        _repOptionsVM.RepOpt.tmpBranchCode = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(branchName, MasterConstants.BRANCH_MAST); // "Branch"=24

                        // Cascade: look up branch's series/master group from database
                        if (_repOptionsVM.RepOpt.tmpBranchCode != 0)
                        {
                            // Any failure while loading the branch is swallowed. Fields already
                            // set stay set, and the series refresh below still runs.
                            try
                            {
                                var branchSvc = new Controller.Services.BranchService();
                                var branchEntity = branchSvc.getBranch(branchName);
                                if (branchEntity != null)
                                {
                                    // The voucher series group is copied only when the branch
                                    // specifies one with a positive code. Otherwise
                                    // tmpVchSeriesGrpCode and VchSeriesGrpName keep their previous
                                    // values.
                                    if (branchEntity.SpecifyVchSeriesGrp && branchEntity.VchSeriesGrpCode > 0)
                                    {
                                        _repOptionsVM.RepOpt.tmpVchSeriesGrpCode = branchEntity.VchSeriesGrpCode;
                                        _repOptionsVM.RepOpt.VchSeriesGrpName = branchEntity.VchSeriesGrpName ?? "";
                                    }

                                    // Master series group only when enabled in company settings
                                    if (Controller.Constants.CompSettings.EnableMasterSeriesGroup && branchEntity.SpecifyMasterSeriesGrp && branchEntity.MasterSeriesGrpCode > 0)
                                    {
                                        // The master series group needs the company setting
                                        // EnableMasterSeriesGroup, and the branch must specify a
                                        // group with a positive code. Its name is looked up from
                                        // the code.
                                        _repOptionsVM.RepOpt.tmpMastSeriesGrpCode = branchEntity.MasterSeriesGrpCode;
                                        _repOptionsVM.RepOpt.MastSeriesGrpName = Controller.Helpers.MasterHelper.masterCode2NameIfExist(branchEntity.MasterSeriesGrpCode);
                                    }
                                }
                            }
                            catch { }
                        }
                    }

                    // Refresh series (257) from branch-cascaded VchSeriesGrp
                    var seriesCtrl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 257);
                    if (seriesCtrl != null && seriesCtrl.IsVisible)
                    {
                        // The same refresh as for option 275, but it uses the group code just
                        // taken from the branch, so the series list follows the branch.
                        int vchType = _repOptionsVM.RepOpt.tmpVchType > 0 ? _repOptionsVM.RepOpt.tmpVchType : 9;
                        int grpCode = (int)_repOptionsVM.RepOpt.tmpVchSeriesGrpCode;

                        List<string> seriesNames = new List<string>();
                        if (_repOptionsVM.RepOpt.AllowAllSeries)
                            seriesNames.Add("<<-All->>");
                        try
                        {
                            var seriesList = Controller.Helpers.OtherServices.getVchSeriesNamesInGroup(vchType, grpCode);
                            if (seriesList != null)
                                seriesNames.AddRange(seriesList);
                        }
                        catch { }

                        seriesCtrl.DropdownItems = seriesNames;
                        seriesCtrl.StringValue = seriesNames.Count > 0 ? seriesNames[0] : "<<-All->>";
                        _repOptionsVM.RepOpt.strVchSeries = seriesCtrl.StringValue;
                        _repOptionsVM.RepOpt.VchSeries = seriesCtrl.StringValue;
                    }
                }
            }

            // MastSeriesGrpName dropdown (292) → resolve master series group code
            if (controlInfo.OptionId == 292 && !_isInitialLoad)
            {
                string grpName = combo.SelectedItem as string;
                if (_repOptionsVM?.RepOpt != null)
                {
                    // The name is stored as given. A null or empty name, or "<<-ALL->>", gives
                    // code 0. Any other name is resolved against MAST_SERIES_GRP_MAST with
                    // MasterName2CodeIfExist.
                    _repOptionsVM.RepOpt.MastSeriesGrpName = grpName;
                    _repOptionsVM.RepOpt.tmpMastSeriesGrpCode = string.IsNullOrEmpty(grpName) || grpName == "<<-ALL->>"
                        ? 0L : (long)Controller.Helpers.MasterHelper.MasterName2CodeIfExist(grpName, MasterConstants.MAST_SERIES_GRP_MAST); // "Series Group"=26
                }
            }
        }
    }
}
