/*
 * Event handlers for a report options dialog: an account picker, plus reactions to changes of item
 * range, balance type and stock type. Each handler reads and writes the shared `_viewModel`, both
 * its `RepOpt` report settings and its `OptionControls` list, which it looks up by option id.
 * `handleItemRangeChange` does the most work: it maps the chosen range to `MasterRange` and master
 * types based on the report id, and reconfigures control 251 along with its text box
 * `_masterName1QuaraNex`. It then shows or hides dependent options through `setOptionVisibility`.
 * `handleStockTypeChange` calls `updateRangeOptionsForDetailed`, which may in turn call
 * `handleMCRangeChange` and `handleItemRangeChange`, so a single stock type change can cascade
 * through these handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Controller.DTOs;
using Presentation.Controls;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Shows a modal account picker seeded with the current selection. `_selectedAccCodes` is
        /// replaced only when the picker's view model reports `EntryDone`, so closing the window
        /// any other way keeps the earlier selection.
        /// </summary>
        private void openSelectAccDialog()
        {
            
            // A new list is passed, so nothing the picker does to its input list can change
            // `_selectedAccCodes` before the result is accepted below.
            var currentAccCodes = new List<long>(_selectedAccCodes);
            
            
            var selectMastView = new SelectMast(2, currentAccCodes, 0, 0, false, "");
            var viewModel = selectMastView.ViewModel;

            var dialog = new Window
            {
                Title = "Select Accounts",
                Content = selectMastView,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Width = 650,
                Height = 550,
                ResizeMode = ResizeMode.CanResize
            };

            if (viewModel != null)
            {
                // The picker view is hosted as plain content, so this subscription is what lets
                // its view model close the host window.
                viewModel.RequestClose += (s, e) => dialog.Close();
            }

            // `ShowDialog` blocks until the window closes, so the `EntryDone` check below sees the
            // picker's final state.
            dialog.ShowDialog();

            
            if (viewModel != null && viewModel.EntryDone)
            {
                _selectedAccCodes = viewModel.GetSelectedCodes();
            }
        }

        
        /// <summary>
        /// Applies a new item range value. It syncs control 553, sets up the master-name control,
        /// updates `RepOpt` range and master fields, and then toggles dependent options. For the
        /// four report ids in the next check it takes a short path and returns early.
        /// </summary>
        private void handleItemRangeChange(int itemRange)
        {
            if (_viewModel == null) return;

            var repId = _viewModel.RepOpt?.RepID ?? 0;


            // For these ids only options 553, 561 and 562 change. Range 1 shows 561, range 2 shows
            // 562, and range 3 hides both and clears the stored item and group. Everything below,
            // including `MasterRange` and the other visibility rules, is skipped for them.
            if (repId == 1610 || repId == 1609 || repId == 1612 || repId == 1620)
            {
                
                var groupCodeCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
                if (groupCodeCtrl != null)
                {
                    groupCodeCtrl.IntValue = itemRange; 
                }

                
                var selectIG = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 561);
                var selectItem = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 562);

                if (selectIG != null) selectIG.IsVisible = (itemRange == 1);
                if (selectItem != null) selectItem.IsVisible = (itemRange == 2);

                
                if (_viewModel.RepOpt != null && itemRange == 3)
                {
                    _viewModel.RepOpt.tmpItemCode = 0;
                    _viewModel.RepOpt.tmpIGRPCode = 0;
                    _viewModel.RepOpt.ItemName = "";
                    _viewModel.RepOpt.IGRPName = "";
                    
                    if (selectIG != null) selectIG.StringValue = "";
                    if (selectItem != null) selectItem.StringValue = "";
                }

                return; 
                
            }

            
            // `rangeIndex` is read only by the fallback switch for control 251, which is used when
            // no caption text is found for the range.
            int rangeIndex = itemRange;
            
            
            // For these five ids ranges 1 and 3 are swapped for the fallback. For example,
            // itemRange 1 gives rangeIndex 3, which hides control 251, and 2 stays 2. Values
            // outside 1 to 3 pass through unchanged.
            bool okayForMastRangeSwap = _viewModel.RepOpt?.RepID == 502  

                || _viewModel.RepOpt?.RepID == 1054  

                || _viewModel.RepOpt?.RepID == 1058  

                || _viewModel.RepOpt?.RepID == 501   

                || _viewModel.RepOpt?.RepID == 506;  


            if (okayForMastRangeSwap)
            {
                switch (itemRange)
                {
                    case 1: rangeIndex = 3; break; 
                    case 2: rangeIndex = 2; break; 
                    case 3: rangeIndex = 1; break; 
                }
            }

            
            var groupCodeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
            if (groupCodeControl != null)
            {
                groupCodeControl.IntValue = itemRange;
            }

            
            var masterNameControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (masterNameControl != null)
            {
                
                
                
                
                // The caption is found by position. The index of itemRange in `ItemRangeValues`
                // selects the entry in `ItemRangeItems`. For example, values [1,2,3] with items
                // ["All Items","Group of Items","One Item"] and itemRange 2 give index 1, "Group
                // of Items". If the value is absent or the lists differ in length, `optionText`
                // stays null and the `rangeIndex` switch decides instead.
                string? optionText = null;
                if(_viewModel.RepOpt?.ItemRangeItems != null)
                {
                    
                    if(_viewModel.RepOpt?.ItemRangeValues != null)
                    {
                        int index = _viewModel.RepOpt.ItemRangeValues.IndexOf(itemRange);
                        if (index >= 0 && index < _viewModel.RepOpt.ItemRangeItems.Count)
                        {
                            optionText = _viewModel.RepOpt.ItemRangeItems[index];
                        }
                    }
                }

                if (!string.IsNullOrEmpty(optionText))
                {
                    // Matching ignores case because of `ToUpper`, and the order of tests matters.
                    // "ALL" is tested first, so "All Items" hides the control even though it also
                    // contains "ITEM". A caption matching none of the branches, such as one
                    // containing "UNMOVED", leaves control 251 exactly as it was.
                    string upperText = optionText.ToUpper();
                    if (upperText.Contains("ALL"))
                    {
                        masterNameControl.IsVisible = false;
                        masterNameControl.StringValue = "";
                        
                        if(_viewModel.RepOpt != null)
                        {
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                            _viewModel.RepOpt.tmpMasterType1 = 0;
                            _viewModel.RepOpt.tmpRecType1 = 0;
                            _viewModel.RepOpt.MasterName1 = "";
                        }
                    }
                    else if (upperText.Contains("GROUP"))
                    {
                        masterNameControl.IsVisible = true;
                        // The group and item branches set the same fields, so `MasterType` and
                        // `RecType` (4 for group, 3 for item) always change together; the text-box
                        // sync below copies both.
                        masterNameControl.HasBrowseButton = false; 
                        masterNameControl.Label = "Specify the Group Name";
                        masterNameControl.MasterType = MasterConstants.IGRP_MAST;
                        masterNameControl.RecType = 4;
                        masterNameControl.StringValue = "";
                    }
                    else if ((upperText.Contains("ONE") || upperText.Contains("ITEM")) && (!upperText.Contains("ALL") && !upperText.Contains("UNMOVED")))
                    {
                        masterNameControl.IsVisible = true;
                        masterNameControl.HasBrowseButton = false; 
                        masterNameControl.Label = "Specify the Item Name";
                        masterNameControl.MasterType = MasterConstants.ITEM_MAST;
                        masterNameControl.RecType = 3;
                        masterNameControl.StringValue = "";
                    }
                }
                else
                {
                    // Fallback used when no caption is found: 1 selects item, 2 selects group, and
                    // 3 hides the control and clears the stored master. Any other value leaves the
                    // control untouched.
                    switch (rangeIndex)
                    {
                        case 1: 
                            masterNameControl.IsVisible = true;
                            masterNameControl.HasBrowseButton = false; 
                            masterNameControl.Label = "Specify the Item Name";
                            masterNameControl.MasterType = MasterConstants.ITEM_MAST;
                            masterNameControl.RecType = 3;
                            masterNameControl.StringValue = "";
                            break;
                        case 2: 
                            masterNameControl.IsVisible = true;
                            masterNameControl.HasBrowseButton = false; 
                            masterNameControl.Label = "Specify the Group Name";
                            masterNameControl.MasterType = MasterConstants.IGRP_MAST;
                            masterNameControl.RecType = 4;
                            masterNameControl.StringValue = "";
                            break;
                        case 3: 
                            masterNameControl.IsVisible = false;
                            masterNameControl.StringValue = "";
                            if(_viewModel.RepOpt != null)
                            {
                                _viewModel.RepOpt.tmpMasterCode1 = 0;
                                _viewModel.RepOpt.tmpMasterType1 = 0;
                                _viewModel.RepOpt.tmpRecType1 = 0;
                                _viewModel.RepOpt.MasterName1 = "";
                            }
                            break;
                    }
                }
                
                
                // Keeps the master-name text box in step with control 251. The browse helper gets
                // the new `RecType` before `UpdateBrowse` runs, so the browse list is rebuilt for
                // the new record type. The text is cleared so a name of the old type does not
                // remain.
                if (_masterName1QuaraNex != null)
                {
                    
                    _masterName1QuaraNex.MasterType = masterNameControl.MasterType;
                    
                    
                    if (_masterName1BrHelp != null)
                    {
                        _masterName1BrHelp.RecType = masterNameControl.RecType;
                        _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, false);
                    }
                    
                    _masterName1QuaraNex.Text = "";
                }
            }

            if (_viewModel.RepOpt != null)
            {
                // The raw itemRange is always stored. How it becomes `MasterRange` depends on the
                // report id, and for the five ids in `isNewRepType` `MasterRange` is left
                // unchanged here.
                _viewModel.RepOpt.ItemRange = itemRange;
                
                
                bool isNewRepType = _viewModel.RepOpt.RepID == 502 
                                 || _viewModel.RepOpt.RepID == 1054 
                                 || _viewModel.RepOpt.RepID == 1058 
                                 || _viewModel.RepOpt.RepID == 501 
                                 || _viewModel.RepOpt.RepID == 506;

                
                bool isInvTxnReport = _viewModel.RepOpt.RepID == 1114 
                                   || _viewModel.RepOpt.RepID == 1115 
                                   || _viewModel.RepOpt.RepID == 1109 
                                   || _viewModel.RepOpt.RepID == 1130
                                   || _viewModel.RepOpt.RepID == 1101
                                   || _viewModel.RepOpt.RepID == 1102;

                
                if (!isNewRepType)
                {
                    
                    // These six ids use the inverted mapping 1→3, 2→2, 3→1, and any other value
                    // becomes 3.
                    if (isInvTxnReport)
                    {
                        switch(itemRange)
                        {
                            
                            case 1: _viewModel.RepOpt.MasterRange = 3; break; 
                            case 2: _viewModel.RepOpt.MasterRange = 2; break; 
                            case 3: _viewModel.RepOpt.MasterRange = 1; break; 
                            default: _viewModel.RepOpt.MasterRange = 3; break;
                        }
                    }
                    else
                    {
                        // Other reports copy the range directly. The exception is
                        // `IgnoreItemRangeType` 1 with range 3, which gives 1; for example
                        // itemRange 3 then yields `MasterRange` 1, not 3.
                        _viewModel.RepOpt.MasterRange = itemRange;
                        
                        
                        if (_viewModel.RepOpt.IgnoreItemRangeType == 1 && itemRange == 3)
                        {
                            _viewModel.RepOpt.MasterRange = 1; 
                        }
                    }
                }
                
                
                // The chosen master code and name are reset on every range change, even when the
                // master type ends up the same.
                _viewModel.RepOpt.tmpMasterCode1 = 0;
                _viewModel.RepOpt.MasterName1 = "";
                
                
                // Master and record types follow the range. For `isInvTxnReport` ids, 3 means
                // item, 2 means group and anything else means none. Other reports use 1 for item,
                // 2 for group and 3 for none, and because that chain has no final else, a value
                // outside 1 to 3 keeps the previous types.
                if (isInvTxnReport)
                {
                    if (itemRange == 3) 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 3;
                    }
                    else if (itemRange == 2) 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 4;
                    }
                    else 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        _viewModel.RepOpt.tmpRecType1 = 0;
                    }
                }
                else
                {
                    
                    if (itemRange == 1) 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 3;
                    }
                    else if (itemRange == 2) 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 4;
                    }
                    else if (itemRange == 3) 
                    {
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        _viewModel.RepOpt.tmpRecType1 = 0;
                    }
                }

                
                
                // Reports whose original id is 1109 or 1130 switch between those two ids by range.
                // Range 1 gives 1130 with all four Block flags on; any other range gives 1109 with
                // the item-master flag off. Both `RepID` and `tmpOrgRepID` are updated, so a later
                // call still enters this branch.
                if (_viewModel.RepOpt.tmpOrgRepID == 1109
                    || _viewModel.RepOpt.tmpOrgRepID == 1130)
                {
                    if (itemRange == 1) 
                    {
                        _viewModel.RepOpt.RepID = 1130;
                        _viewModel.RepOpt.tmpOrgRepID = 1130;
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockAccMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                    else 
                    {
                        _viewModel.RepOpt.RepID = 1109;
                        _viewModel.RepOpt.tmpOrgRepID = 1109;
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = false;
                        _viewModel.RepOpt.BlockAccMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                }
            }
            
            
            // This reads `RepID` after the 1109/1130 switch above. Only 1114 and 1115 invert the
            // visibility rules below.
            bool isInvTxnReportInner = _viewModel?.RepOpt?.RepID == 1114
                                    || _viewModel?.RepOpt?.RepID == 1115; 
                                    
            // By default ranges 2 and 3 show options 602, 603 and 583, and every range except 1
            // shows 116 and 268. For 1114 and 1115 the meanings of 1 and 3 are swapped, so for
            // example range 3 marks `hideItemsWithoutTransaction`.
            bool showUnmappedItems = itemRange == 3 || itemRange == 2;
            bool showMovingSlowFastItems = itemRange != 1;
            bool hideItemsWithoutTransaction = itemRange == 1;

            if (isInvTxnReportInner)
            {
                showUnmappedItems = itemRange == 1 || itemRange == 2;
                showMovingSlowFastItems = itemRange != 3;
                hideItemsWithoutTransaction = itemRange == 3;
            }

            setOptionVisibility(602, showUnmappedItems); 
            setOptionVisibility(603, showUnmappedItems); 
            setOptionVisibility(583, showUnmappedItems);
            

            // When `CustomAction1Value` is 2 and `isStockStatusUnified` accepts the id, options
            // 116, 163 and 401 are hidden whatever the range.
            var hasStockStatus = _viewModel?.RepOpt?.CustomAction1Value == 2
                              && isStockStatusUnified(_viewModel?.RepOpt?.RepID ?? 0);
            setOptionVisibility(116, showMovingSlowFastItems && !hasStockStatus); 
            setOptionVisibility(268, showMovingSlowFastItems);              
            
            // `MCRange` counts as 3 when `RepOpt` is null. For example, a default report with
            // itemRange 1 and `MCRange` 1 hides 292 but shows 163, unless `hasStockStatus` is set.
            int mcRange = _viewModel?.RepOpt?.MCRange ?? 3;
            bool hideAsOnDate = hideItemsWithoutTransaction && mcRange == 1;
            setOptionVisibility(292, !hideAsOnDate);           
            setOptionVisibility(163, !hasStockStatus && (showMovingSlowFastItems || mcRange == 1)); 
            
            if (hasStockStatus)
            {
                setOptionVisibility(401, false); 
            }
            
            // This runs after the `hasStockStatus` hide, so for 1114 and 1115 the visibility of
            // 401 follows the range alone.
            if (isInvTxnReportInner)
            {
                setOptionVisibility(401, showMovingSlowFastItems); 
            }
            
            
            // For 1101 and 1102, option 268 is set again here, which overrides the earlier value,
            // and 616 follows the same rule that hides both for range 1.
            if(_viewModel?.RepOpt?.RepID == 1101
                || _viewModel?.RepOpt?.RepID == 1102)
            {
                bool isVisible = itemRange != 1; 
                setOptionVisibility(616, isVisible);
                setOptionVisibility(268, isVisible);
            }
        }

        /// <summary>
        /// In this code a balance type of 2 means opening. The value is stored in `RepOpt` and
        /// control 617. Control 3 is relabelled, and for opening its date is forced to
        /// `CompSettings.BegDate` in both the control and `RepOpt`. Switching away from opening
        /// changes only the label and does not restore an earlier date. Options 616 and 134 are
        /// hidden while opening is selected.
        /// </summary>
        private void handleBalanceTypeChange(int balanceType)
        {
            if (_viewModel == null) return;

            var isOpening = balanceType == 2; 

            if (_viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.BalanceType = balanceType;
                _viewModel.RepOpt.tmpOpTrial = isOpening; 
            }

            
            var balanceTypeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 617);
            if (balanceTypeControl != null)
            {
                balanceTypeControl.IntValue = balanceType;
            }

            
            var repDateControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 3);
            if (repDateControl != null)
            {
                repDateControl.Label = isOpening ? "Opening Stock as on" : "Stock Status as on";
                if (isOpening)
                {
                    repDateControl.DateValue = Controller.Constants.CompSettings.BegDate;
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.RepDate = Controller.Constants.CompSettings.BegDate;
                    }
                }
            }

            
            setOptionVisibility(616, !isOpening);
            setOptionVisibility(134, !isOpening);
        }

        
        /// <summary>
        /// Opening stock limits control 681 to a single entry and forces it to 1. Control 680 and
        /// `RepOpt.Int2` then get 1 for opening or 2 otherwise. If control 681 is missing, the
        /// method returns at once and nothing changes, including `RepOpt`.
        /// </summary>
        private void handleStockTypeChange(bool isOpening)
        {
            if (_viewModel == null) return;

            var stockTypeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 681);
            if (stockTypeControl == null) return;

            
            if (isOpening)
            {
                stockTypeControl.DropdownItems = new List<string> { "Balance Only" };
                stockTypeControl.StringValue = "Balance Only";
                stockTypeControl.IntValue = 1;
            }
            else
            {
                stockTypeControl.DropdownItems = new List<string> { "Balance Only", "Detailed" };
            }

            
            var isDetailedControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 680);
            if (isDetailedControl != null)
            {
                isDetailedControl.IntValue = isOpening ? 1 : 2; 
            }

            if (_viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.Int2 = isOpening ? 1 : 2;
                _viewModel.RepOpt.tmpOpTrial = isOpening; 
                _viewModel.RepOpt.Bool4 = isOpening; 
            }

            
            if (isOpening)
            {
                updateRangeOptionsForDetailed(false); 
            }
            else
            {
                // When not opening, the detailed state comes from the value control 681 already
                // holds, since that branch leaves it unchanged. For example, IntValue 2 gives
                // detailed.
                bool isDetailed = stockTypeControl.IntValue == 2;
                updateRangeOptionsForDetailed(isDetailed);
            }
        }

        
        /// <summary>
        /// In detailed mode the single-warehouse entry is removed from control 555 and the
        /// single-item entry from 553. Any control left on a removed entry is reset to its "All"
        /// entry, and the matching change handler runs so dependent options and `RepOpt` follow.
        /// Non-detailed mode restores the full lists without changing the current values.
        /// </summary>
        private void updateRangeOptionsForDetailed(bool isDetailed)
        {
            if (_viewModel == null) return;

            

            
            var masterCategoryRangeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 555);
            if (masterCategoryRangeControl != null)
            {
                if (isDetailed)
                {
                    masterCategoryRangeControl.DropdownItems = new List<string> { "All WH", "Group of WH" };
                    // The warehouse control is checked by its text, while the item control below
                    // is checked by its `IntValue` of 3.
                    if (masterCategoryRangeControl.StringValue == "One WH")
                    {
                        masterCategoryRangeControl.StringValue = "All WH";
                        masterCategoryRangeControl.IntValue = 3;
                        // Running the warehouse range handler with 3 keeps dependent state in line
                        // with the forced "All WH" value.
                        handleMCRangeChange(3, false);
                    }
                }
                else
                {
                    masterCategoryRangeControl.DropdownItems = new List<string> { "All WH", "One WH", "Group of WH" };
                }
            }

            
            var itemRangeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
            if (itemRangeControl != null)
            {
                if (isDetailed)
                {
                    itemRangeControl.DropdownItems = new List<string> { "All Items", "Group of Items" };
                    
                    if (itemRangeControl.IntValue == 3)
                    {
                        itemRangeControl.StringValue = "All Items";
                        itemRangeControl.IntValue = 1;
                        
                        
                        if (_viewModel.RepOpt != null)
                        {
                            // `Int1` is set here because the handler call below does not write it.
                            _viewModel.RepOpt.Int1 = 1;
                        }
                        
                        // Re-running the item range handler with 1 rebuilds control 251,
                        // `MasterRange` and the option visibilities for "All Items". That call
                        // also writes 1 into control 553 and `RepOpt.ItemRange`.
                        handleItemRangeChange(1);
                    }
                }
                else
                {
                    
                    itemRangeControl.DropdownItems = new List<string> { "All Items", "Group of Items", "One Item" };
                }
            }
        }
    }
}
