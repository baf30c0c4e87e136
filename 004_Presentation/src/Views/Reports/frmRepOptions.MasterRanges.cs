using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Presentation.ViewModels.Reports;
using Presentation.Controls;
using Controller.Services;
using Controller.DTOs;
using Controller.Reports;
using Controller;
using Domain;

using CrossCutting;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Options Screen for Reports - WPF Code-Behind
    /// Handles master fields, dynamic listview highlighting, and events
    /// </summary>
    public partial class frmRepOptions : System.Windows.Controls.UserControl
    {
        private void updateRangeOptionsForDetailed(bool isDetailed)
        {
            if (_repOptionsVM == null)
                return;

            // Range option 555 (WH Range)
            var warehouseRangeOption = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 555);
            // Detailed layouts do not offer a single warehouse. A stored "One WH" is moved to "All
            // WH", in both the option and the DTO, so the selection still matches the list.
            if (warehouseRangeOption != null)
            {
                if (isDetailed)
                {
                    // Detailed case: exclude "One WH" option
                    warehouseRangeOption.DropdownItems = new List<string> { "All WH", "Group of WH" };

                    // If currently selected option is "One WH", change it to "All WH"
                    if (warehouseRangeOption.StringValue == "One WH")
                    {
                        warehouseRangeOption.StringValue = "All WH";
                        warehouseRangeOption.IntValue = 3; // ecAllName
                        if (_repOptionsVM.RepOpt != null)
                        {
                            _repOptionsVM.RepOpt.MCRange = 3; // ecAllName
                        }
                    }
                }
                else
                {
                    // Full case: include "One WH" option
                    warehouseRangeOption.DropdownItems = new List<string> { "All WH", "One WH", "Group of WH" };
                }
            }

            // Range option 553 (Item Range)
            var itemRangeOption = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 553);
            // Same rule as for warehouses: a detailed layout drops "One Item" and falls back to
            // "All Items" (3).
            if (itemRangeOption != null)
            {
                if (isDetailed)
                {
                    // Detailed case: exclude "One Item" option
                    itemRangeOption.DropdownItems = new List<string> { "All Items", "Group of Items" };

                    // If currently selected option is "One Item", change it to "All Items"
                    if (itemRangeOption.StringValue == "One Item")
                    {
                        itemRangeOption.StringValue = "All Items";
                        itemRangeOption.IntValue = 3; // ecAllName
                        if (_repOptionsVM.RepOpt != null)
                        {
                            _repOptionsVM.RepOpt.ItemRange = 3; // ecAllName
                        }

                        // Trigger item range change handler to clear item fields
                        handleItemRangeChange(3, false);
                    }
                }
                else
                {
                    // Full case: include "One Item" option
                    itemRangeOption.DropdownItems = new List<string> { "All Items", "Group of Items", "One Item" };
                }
            }
        }

        private void handlePrimaryMasterRangeChange(int primaryRange)
        {
            if (_repOptionsVM == null || _repOptionsVM.RepOpt == null)
                return;

            var repOpt = _repOptionsVM.RepOpt;
            repOpt.PrimaryMasterRange = primaryRange;
            // MasterRange mirrors PrimaryMasterRange so code that reads MasterRange sees the same
            // choice.
            repOpt.MasterRange = primaryRange; // Update MasterRange for service compatibility

            bool isPendingOrder = (repOpt.POType == 1);


            // Update master fields based on POType (1 or 2) and radio button selection
            var masterName1Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251); // Option 251 is MasterType/RecType
            if (masterName1Option != null)
            {
                // POType 1 or 2: Configure based on radio button
                // RadioButton A (Option 1): Item
                // RadioButton B (Option 2): Item Group
                // RadioButton C (Option 3): Hide
                // RadioButton D (Option 4): Item
                // Configure master fields based on radio button selection
                switch (primaryRange)
                {
                    case 1: // Item
                            // For POType 1 or 2: Item → MasterType=6, RecType=3
                        masterName1Option.IsVisible = true;
                        masterName1Option.Label = "Select Item";
                        masterName1Option.MasterType = MasterConstants.ITEM_MAST; // Item
                        masterName1Option.RecType = 3; // Item
                        repOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        repOpt.tmpRecType1 = 3;
                        break;

                    case 2: // Item Group
                            // For POType 1 or 2: Item Group → MasterType=5, RecType=4
                        masterName1Option.IsVisible = true;
                        masterName1Option.Label = "Select Item Group";
                        masterName1Option.MasterType = MasterConstants.IGRP_MAST; // Item Group
                        masterName1Option.RecType = 4; // Item Group
                        repOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        repOpt.tmpRecType1 = 4;
                        break;

                    case 3: // Hide
                        masterName1Option.IsVisible = false;
                        break;

                    case 4: // Item
                            // For POType 1 or 2: Item → MasterType=6, RecType=3
                        masterName1Option.IsVisible = true;
                        masterName1Option.Label = "Select Items";
                        masterName1Option.MasterType = MasterConstants.ITEM_MAST; // Item
                        masterName1Option.RecType = 3; // Item
                        repOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        repOpt.tmpRecType1 = 3;
                        break;
                }

                // Always clear text field when primary selection changes (except during initial load)
                if (!_isInitialLoad)
                {
                    masterName1Option.StringValue = "";

                    // Update the QuaraNex control configuration
                    // Only update when not hidden (primaryRange 3 | ecHide)
                    if (_masterName1QuaraNex != null && primaryRange != 3 /*ecHide*/)
                    {
                        _masterName1QuaraNex.MasterType = masterName1Option.MasterType;

                        if (_masterName1BrHelp != null)
                        {
                            _masterName1BrHelp.RecType = masterName1Option.RecType;
                            // forceUpdate makes the browse list use the new RecType even though
                            // the helper object is the same one.
                            _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, true);
                        }

                        _masterName1QuaraNex.Text = "";
                    }
                }
                else
                {
                    // During initial load, don't clear the field, just ensure the control is updated
                    masterName1Option.StringValue = repOpt.MasterName1 ?? "";
                    masterName1Option.LongValue = repOpt.tmpMasterCode1;
                    // Update the QuaraNex control configuration
                    // Only update when not hidden (primaryRange 3 | ecHide)
                    if (_masterName1QuaraNex != null && primaryRange != 3 /*ecHide*/)
                    {
                        _masterName1QuaraNex.MasterType = masterName1Option.MasterType;

                        if (_masterName1BrHelp != null)
                        {
                            _masterName1BrHelp.RecType = masterName1Option.RecType;
                            _masterName1QuaraNex.UpdateBrowse(_masterName1BrHelp, true);
                        }

                        _masterName1QuaraNex.Text = repOpt.MasterName1 ?? "";
                    }
                }
            }

            // Clear tmpMasterCode1 and MasterName1 when primary master option changes
            // But NOT during initial load
            if (!_isInitialLoad)
            {
                repOpt.tmpMasterCode1 = 0;
                repOpt.MasterName1 = "";
            }

            // A secondary range of 0 or less means none has been set yet, so it is treated as 1.
            int secondaryRange = ((repOpt.SecondaryMasterRange > 0) ? repOpt.SecondaryMasterRange : 1);

            // Update secondary master visibility
            setOptionVisibility(110, primaryRange != 1 /* ecItem */);

            // When primary is Item, set IncludeZero to false
            if (primaryRange == 1) // ecItem
            {
                repOpt.IncludeZero = false;
            }

            // Pending Order (option 268) - for POType 1 or 2: hide when primary is Item, show otherwise
            bool showPendingOrder = !isPendingOrder || (isPendingOrder && !(primaryRange == 1 /* ecItem */));
            setOptionVisibility(268, showPendingOrder);

            // Completed Order (option 269) - for POType 1 or 2: hide when primary is Item, show otherwise
            bool showCompletedOrder = !isPendingOrder && !(primaryRange == 1 /* ecItem */);
            setOptionVisibility(269, showCompletedOrder);

            // Latest Date (option 292) - hide if primary is Item and secondaryRange is ecAllName
            bool showLatestDate = !(primaryRange == 1 /* ecItem */ && (secondaryRange == 3 /* ecAllName */));
            setOptionVisibility(292, showLatestDate);

            // Pending-order reports come as detailed/summary pairs: 1606/1607, 1613/1614 and
            // 1601/1602. tmpOrgRepID is never changed here, so the user can switch back and forth
            // and always land in the same pair.
            if (repOpt.tmpOrgRepID == 1606 || repOpt.tmpOrgRepID == 1607 || repOpt.tmpOrgRepID == 1613 || repOpt.tmpOrgRepID == 1614 || repOpt.tmpOrgRepID == 1601 || repOpt.tmpOrgRepID == 1602)
            {
                // Primary Item selects the detailed member of the pair with CSR_PenOrder. Any
                // other primary range selects the summary member with CSR_PenOrderSum. For
                // example, 1607 with Item becomes 1606.
                if (primaryRange == 1 /* ecItem */)
                {

                    if (repOpt.tmpOrgRepID == 1606 || repOpt.tmpOrgRepID == 1607)
                    {
                        repOpt.CsrName = "CSR_PenOrder";
                        repOpt.RepID = 1606;
                    }
                    else if (repOpt.tmpOrgRepID == 1613 || repOpt.tmpOrgRepID == 1614)
                    {
                        repOpt.CsrName = "CSR_PenOrder";
                        repOpt.RepID = 1613;

                    }
                    else if (repOpt.tmpOrgRepID == 1601 || repOpt.tmpOrgRepID == 1602) //POIs and POOs
                    {
                        repOpt.CsrName = "CSR_PenOrder";
                        repOpt.RepID = 1601;

                    }
                    // Account vouchers are always blocked for custom columns. Inventory vouchers
                    // are blocked only in the summary layout.
                    repOpt.BlockAccVchInReportForCustomColumn = true;
                    repOpt.BlockInvVchInReportForCustomColumn = false;

                }
                else
                {
                    if (repOpt.tmpOrgRepID == 1606 || repOpt.tmpOrgRepID == 1607)
                    {
                        repOpt.CsrName = "CSR_PenOrderSum";
                        repOpt.RepID = 1607;
                    }
                    else if (repOpt.tmpOrgRepID == 1613 || repOpt.tmpOrgRepID == 1614)
                    {
                        repOpt.CsrName = "CSR_PenOrderSum";
                        repOpt.RepID = 1614;
                    }
                    else if (repOpt.tmpOrgRepID == 1601 || repOpt.tmpOrgRepID == 1602) //POIs and POOs
                    {
                        repOpt.CsrName = "CSR_PenOrderSum";
                        repOpt.RepID = 1602;
                    }

                    repOpt.BlockAccVchInReportForCustomColumn = true;
                    repOpt.BlockInvVchInReportForCustomColumn = true;

                }
            }


        }

        private void handleSecondaryMasterRangeChange(int secondaryRange)
        {
            if (_repOptionsVM == null || _repOptionsVM.RepOpt == null)
                return;

            var repOpt = _repOptionsVM.RepOpt;
            repOpt.SecondaryMasterRange = secondaryRange;

            // Update row highlighting based on secondary range selection
            var masterName3Option = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 260); // Option 260 is MasterType/RecType2
            if (masterName3Option != null)
            {
                // Configure master fields based on radio button selection
                switch (secondaryRange)
                {
                    // "All" needs no lookup, so the master and record types are reset to 0.
                    case 1: // All (no selection) - hidden
                        masterName3Option.IsVisible = false;
                        // Clear MasterType3 and RecType3 when All is selected
                        repOpt.tmpMasterType3 = 0;
                        repOpt.tmpRecType3 = 0;
                        break;

                    case 2: // Account Group
                        masterName3Option.IsVisible = true;
                        masterName3Option.Label = "Select Account Group";
                        masterName3Option.MasterType = MasterConstants.AGRP_MAST; // Account Group
                        masterName3Option.RecType = 205; // Account Group
                        repOpt.tmpMasterType3 = MasterConstants.AGRP_MAST;
                        repOpt.tmpRecType3 = 205;
                        masterName3Option.ShowAsDropdown = false;
                        masterName3Option.HasBrowseButton = true;
                        break;

                    case 3: // Account
                        masterName3Option.IsVisible = true;
                        masterName3Option.Label = "Select Account";
                        masterName3Option.MasterType = MasterConstants.ACC_MAST; // Master Account
                        masterName3Option.RecType = 104; // Master Account
                        repOpt.tmpMasterType3 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType3 = 104;
                        masterName3Option.ShowAsDropdown = false;
                        masterName3Option.HasBrowseButton = true;
                        break;

                    // Unlike cases 2 and 3, dropdown and browse settings are not set here, so the
                    // values from the previous selection remain.
                    case 4: // Accounts
                        masterName3Option.IsVisible = true;
                        masterName3Option.Label = "Select Accounts";
                        masterName3Option.MasterType = MasterConstants.ACC_MAST; // Master Account
                        masterName3Option.RecType = 104; // Master Account
                        repOpt.tmpMasterType3 = MasterConstants.ACC_MAST;
                        repOpt.tmpRecType3 = 104;
                        break;
                }

                // Always clear text field when secondary selection changes (except during initial load)
                if (!_isInitialLoad)
                {
                    masterName3Option.StringValue = "";
                    // Update the QuaraNex control configuration unless hidden
                    if (_masterName3QuaraNex != null && secondaryRange != 1)
                    {
                        _masterName3QuaraNex.MasterType = masterName3Option.MasterType;

                        if (_masterName3BrHelp != null)
                        {
                            _masterName3BrHelp.RecType = masterName3Option.RecType;
                            _masterName3QuaraNex.UpdateBrowse(_masterName3BrHelp, true);
                        }

                        _masterName3QuaraNex.Text = "";
                    }
                }
                else
                {
                    // During initial load, don't clear the field, just ensure the control is updated
                    masterName3Option.StringValue = repOpt.MasterName3 ?? "";
                    masterName3Option.LongValue = repOpt.tmpMasterCode3;
                    // Update the QuaraNex control configuration unless hidden
                    if (_masterName3QuaraNex != null && secondaryRange != 1)
                    {
                        _masterName3QuaraNex.MasterType = masterName3Option.MasterType;

                        if (_masterName3BrHelp != null)
                        {
                            _masterName3BrHelp.RecType = masterName3Option.RecType;
                            _masterName3QuaraNex.UpdateBrowse(_masterName3BrHelp, true);
                        }

                        _masterName3QuaraNex.Text = repOpt.MasterName3 ?? "";
                    }
                }
            }

            // Clear tmpMasterCode3 and MasterName3 when secondary master option changes (except during initial load)
            if (!_isInitialLoad)
            {
                repOpt.tmpMasterCode3 = 0;
                repOpt.MasterName3 = "";
            }

            // Latest Date (option 292) - hide if primary is Item and secondaryRange is ecAllName
            int primaryRange = (repOpt.PrimaryMasterRange > 0) ? repOpt.PrimaryMasterRange : 1 /* ecItem */;
            bool showLatestDate = !(primaryRange == 1 /* ecItem */ && secondaryRange == 3 /* ecAllName */);
            setOptionVisibility(292, showLatestDate);
        }
        private void handleBatchDateModeChange(int dateMode)
        {
            if (_repOptionsVM == null)
                return;

            // Ensure RepOptionsDTO carries latest Batch-Date mode selection
            _repOptionsVM.RepOpt.Int3 = dateMode;
            // CustomAction2 (option 701): Batch-Date option is in the middle
            _repOptionsVM.RepOpt.CustomAction2Value = dateMode;

            // Update field visibility
            setOptionVisibility(4, false);
            setOptionVisibility(6, false);
        }

        private void handleReportFormatTypeChange(int formatChoice)
        {
            if (_repOptionsVM == null)
                return;

            var lsStored = _repOptionsVM.RepOpt.StoredFormatOptions;
            // Without stored formats, or without one for this choice, nothing changes.
            if (lsStored == null || lsStored.Count == 0)
                return;

            var rep = lsStored.FirstOrDefault(f => f.FormatChoice == formatChoice);
            if (rep == null)
                return;

            // No change: avoid re-initializing or toggling visibility unnecessarily
            if (_repOptionsVM.RepOpt.RepID == rep.RepID && _repOptionsVM.RepOpt.FormatType == formatChoice)
                return;

            // Update report metadata
            _repOptionsVM.RepOpt.CsrName = rep.CsrName;
            _repOptionsVM.RepOpt.RepID = rep.RepID;
            _repOptionsVM.RepOpt.FormatType = formatChoice;
            _repOptionsVM.RepOpt.Int1 = formatChoice;

            // Apply sorting configuration
            _repOptionsVM.RepOpt.lvwAllowSorting = rep.AllowSorting;
            _repOptionsVM.RepOpt.ShowOnLV = rep.ShowOnLV;

            // This only switches ProportionalFont on; a format without it keeps whatever the
            // previous format set.
            if (rep.ProportionalFont)
            {
                _repOptionsVM.RepOpt.ProportionalFont = true;
            }

            // Run all per-report initialization actions from registry
            rep.InitializeOptions?.Invoke(_repOptionsVM.RepOpt);

            // Base options from registry
            List<int> options;
            // A non-empty Options list from the registry replaces the current set completely.
            // Otherwise the current RepOptions are copied and AdditionalOptions are added once
            // each, so the DTO's own list is not modified.
            if (rep.Options != null && rep.Options.Count > 0)
            {
                // Copy with ToList so showFormScrRep never works on the registry's own list.
                options = rep.Options.ToList();
            }
            else
            {
                options = _repOptionsVM.RepOpt.RepOptions != null
                    ? new List<int>(_repOptionsVM.RepOpt.RepOptions)
                    : new List<int>();

                if (rep.AdditionalOptions != null)
                {
                    foreach (var opt in rep.AdditionalOptions)
                    {
                        if (!options.Contains(opt))
                            options.Add(opt);
                    }
                }
            }

            // Apply options + visibility via centralized helper
            _repOptionsVM.showFormScrRep(options, _repOptionsVM.RepOpt, rep.RepID);

            // Ensure downstream combobox/slider handlers see the final tmpRepID/FormatType
            if (_repOptionsVM.RepOpt.FormatType != formatChoice || _repOptionsVM.RepOpt.RepID != rep.RepID)
            {
                _repOptionsVM.RepOpt.FormatType = formatChoice;
                _repOptionsVM.RepOpt.RepID = rep.RepID;
                _repOptionsVM.RepOpt.CsrName = rep.CsrName;

                rep.InitializeOptions?.Invoke(_repOptionsVM.RepOpt);
                _repOptionsVM.RefreshOptionControls();
            }

            // Re-apply one-time visibility adjustments for multi-choice options and
            // sync ComboBox/Slider labels with final DTO state.

            // Item range (553)
            bool hasItemRange = _repOptionsVM.OptionControls.Any(c => c.OptionId == 553);
            if (hasItemRange)
            {
                int itemRange = _repOptionsVM.RepOpt.ItemRange > 0 ? _repOptionsVM.RepOpt.ItemRange : 1;
                handleItemRangeChange(itemRange, _isInitialLoad);
            }

            // Major/Warehouse range (555)
            bool hasMCRange = _repOptionsVM.OptionControls.Any(c => c.OptionId == 555);
            if (hasMCRange)
            {
                int mcRange = _repOptionsVM.RepOpt.MCRange > 0 ? _repOptionsVM.RepOpt.MCRange : 3 /* ecAllName */;
                handleMCRangeChange(mcRange, _isInitialLoad);
            }

            // Custom Action1 (700)
            bool hasCustomAction1 = _repOptionsVM.OptionControls.Any(c => c.OptionId == 700);
            if (hasCustomAction1)
            {
                int ca1 = _repOptionsVM.RepOpt.CustomAction1Value > 0 ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
                handleCustomAction1Change(ca1);
            }

            // Custom Action2 (701)
            bool hasCustomAction2 = _repOptionsVM.OptionControls.Any(c => c.OptionId == 701);
            if (hasCustomAction2)
            {
                int ca2 = _repOptionsVM.RepOpt.CustomAction2Value > 0 ? _repOptionsVM.RepOpt.CustomAction2Value : 1;
                handleCustomAction2Change(ca2);
            }
        }


        /// <summary>
        /// Does nothing when the option is not on the current report, so callers can set visibility
        /// for IDs that may be absent.
        /// </summary>
        private void setOptionVisibility(int optionId, bool isVisible)
        {
            var option = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == optionId);
            if (option != null)
            {
                option.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Applies scheme-used vs scheme-wise visibility to the DTO and option controls.
        /// </summary>
        private void applySchemeUsedVisibility()
        {
            var repOpt = _repOptionsVM?.RepOpt;
            if (repOpt == null) return;

            // show option Scheme Code
            int schemeType = repOpt.tmpSchemeCode == 0 ? 0 : SchemeMastService.schemeCode2Type(repOpt.tmpSchemeCode);

            // The scheme code option is shown only for scheme types 2, 4 and 8.
            bool showScheme = (schemeType == 4) || (schemeType == 2) || (schemeType == 8);
            setOptionVisibility(351, showScheme);

            // --- Schemewise / rest / other-sale mitigation ---
            bool blockItemRange = !SchemeMastService.isVchWiseScheme(schemeType);
            setOptionVisibility(553, blockItemRange);

            if (!blockItemRange)
            {
                // Item range hidden: hide item-range-dependent wrappers and clear item/group
                setOptionVisibility(561, false);
                setOptionVisibility(562, false);
                // While the item range is hidden, the DTO is set to All (3) and the item and group
                // codes are cleared, so no leftover filter is applied.
                repOpt.ItemRange = 3; // ecAllName
                repOpt.tmpItemCode = 0;
                repOpt.tmpIGRPCode = 0;
            }
            else
            {
                // Item range shown: restore visibility according to current ItemRange
                setOptionVisibility(561, repOpt.ItemRange == 1 /* ecOneName */);
                setOptionVisibility(562, repOpt.ItemRange == 2 /* ecGrpRange */);
            }

            applySchemeUsedAccRangeVisibility(repOpt.AccRange);
        }

        private void applySchemeUsedAccRangeVisibility(int accRange)
        {
            // Same pattern for accounts: 559 for one account, 560 for a group, neither for any
            // other AccRange.
            setOptionVisibility(559, accRange == 1 /* ecOneName */);
            setOptionVisibility(560, accRange == 2 /* ecGrpRange */);
        }
    }
}
