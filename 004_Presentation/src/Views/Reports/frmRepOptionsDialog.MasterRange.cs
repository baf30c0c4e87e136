/*
 * Reacts to choices made in the report-options dialog. It rewrites the report-options object held
 * by the view model, and it shows, hides, relabels and repoints the dynamic option controls, which
 * it looks up by numeric option ID. A change of PO type first rebuilds the range dropdowns and
 * master-picker labels. It then replays the stored ranges through the primary and secondary range
 * handlers, and the primary handler ends by switching the report ID and CSR name between detail
 * and summary variants. The format handler swaps in a stored format's report ID and option list,
 * has the view model rebuild the form, and then re-applies the custom-action column choices.
 * Handlers mostly return early when the view model or its options object is absent, and any option
 * ID not present among the current controls is simply skipped.
 */
using System;
using System.Linq;
using System.Windows;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Core;
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Records the settlement-summary choice in Int1 and derives MasterRange from it. Choice 1
        /// hides option 257 and shows 278, and choice 2 does the reverse; both show 272. Any other
        /// value still updates Int1 and MasterRange but changes no visibility and leaves
        /// AllowAllUsers as it was.
        /// </summary>
        private void handleSettlementSummaryTypeChange(int masterChs)
        {
            if (_viewModel?.RepOpt == null)
            {
                return;
            }

            _viewModel.RepOpt.Int1 = masterChs;
            // Only choice 2 maps to range 1; every other value maps to range 2. For example,
            // masterChs 2 gives MasterRange 1, while 1 or 3 give MasterRange 2.
            _viewModel.RepOpt.MasterRange = masterChs == 2 ? 1 : 2;

            if (masterChs == 1)
            {
                // When "List of Opening Settlements" is selected
                setOptionVisibility(257, false);
                setOptionVisibility(278, true);
                setOptionVisibility(272, true);
                // All users may be offered only for the opening-settlements list, and only when
                // the session profile is a super user. A missing user context or profile falls
                // through the null-conditional chain to false.
                _viewModel.RepOpt.AllowAllUsers = UserSession.userContext?.profile?.isSuperUser ?? false;
            }
            else if (masterChs == 2)
            {
                // When "Summarised View" is selected
                setOptionVisibility(257, true);
                setOptionVisibility(278, false);
                setOptionVisibility(272, true);
                // The summarised view always clears AllowAllUsers, so switching back from choice 1
                // withdraws any super-user allowance granted there.
                _viewModel.RepOpt.AllowAllUsers = false;
            }
        }

        /// <summary>
        /// Switches the report to one of the formats in StoredFormatOptions, matched by
        /// FormatChoice. It returns with nothing changed when the list is missing or empty, when no
        /// entry matches, or when the same RepID and FormatType are already set. That last check
        /// stops a repeated call with the same choice from rebuilding the form again.
        /// </summary>
        private void handleReportFormatTypeChange(int formatChoice)
        {
            if (_viewModel == null) return;

            var formatOptions = _viewModel.RepOpt.StoredFormatOptions;
            if (formatOptions == null || formatOptions.Count == 0)
            {
                return;
            }

            // Find the option for this format choice
            var selectedOption = formatOptions.FirstOrDefault(f => f.FormatChoice == formatChoice);
            if (selectedOption == null)
            {
                return;
            }

            // Check if already configured (prevent re-execution)
            if (_viewModel.RepOpt.RepID == selectedOption.RepID &&
                _viewModel.RepOpt.FormatType == formatChoice)
            {
                return;
            }

            // Update ViewModel state
            _viewModel.RepOpt.CsrName = selectedOption.CsrName;
            _viewModel.RepOpt.RepID = selectedOption.RepID;
            _viewModel.RepOpt.FormatType = formatChoice;
            // Int1 also carries the format choice, the same field the settlement-summary handler
            // writes, so whichever of the two ran last decides its value.
            _viewModel.RepOpt.Int1 = formatChoice;
            _viewModel.RepOpt.lvwAllowSorting = selectedOption.AllowSorting;
            _viewModel.RepOpt.ShowOnLV = selectedOption.ShowOnLV;

            // ProportionalFont is only ever switched on here. A format without the flag leaves any
            // earlier true value in place.
            if (selectedOption.ProportionalFont)
            {
                _viewModel.RepOpt.ProportionalFont = true;
            }

            // Call InitializeOptions callback if defined
            selectedOption.InitializeOptions?.Invoke(_viewModel.RepOpt);

            // Merge the current options with the format-specific options
            System.Collections.Generic.List<int> allOptions;
            // A non-empty Options list replaces the current option set outright. Otherwise the
            // current RepOptions are copied into a new list, so the options object's own list is
            // not modified, and AdditionalOptions are appended with IDs already present skipped.
            // For example, current {1, 5} plus additional {5, 9} gives {1, 5, 9}.
            if (selectedOption.Options != null && selectedOption.Options.Count > 0)
            {
                // Format defines all options explicitly - use only those
                allOptions = selectedOption.Options.ToList();
            }
            else
            {
                // Keep current options, add format-specific options
                allOptions = _viewModel.RepOpt.RepOptions != null
                    ? new System.Collections.Generic.List<int>(_viewModel.RepOpt.RepOptions)
                    : new System.Collections.Generic.List<int>();

                if (selectedOption.AdditionalOptions != null)
                {
                    foreach (var opt in selectedOption.AdditionalOptions)
                    {
                        if (!allOptions.Contains(opt))
                        {
                            allOptions.Add(opt);
                        }
                    }
                }
            }

            // Rebuilds the form from the merged option list for the selected report ID. The call
            // may itself change FormatType or RepID on the options object, which the check below
            // detects.
            _viewModel.showFormScrRep(allOptions, _viewModel.RepOpt, selectedOption.RepID);

            // Check if showFormScrRep changed the format
            // If so, refresh the controls
            if (_viewModel.RepOpt.FormatType != formatChoice || _viewModel.RepOpt.RepID != selectedOption.RepID)
            {
                // showFormScrRep changed the format - sync our state
                _viewModel.RepOpt.FormatType = formatChoice;
                // If either value moved during the rebuild, the selected format's RepID, CsrName
                // and FormatType are written back. InitializeOptions is then run a second time so
                // its settings apply to the restored report, and the controls are refreshed from
                // the options object.
                _viewModel.RepOpt.RepID = selectedOption.RepID;
                _viewModel.RepOpt.CsrName = selectedOption.CsrName;

                // Re-initialize options to ensure all values are correct
                selectedOption.InitializeOptions?.Invoke(_viewModel.RepOpt);

                // Refresh the controls to reflect the changes
                _viewModel.RefreshOptionControls();
            }

            // SPECIAL CASE: Custom Action 1 / Custom Action 2 (options 700 and 701)
            // For these report types, we need to call handleCustomAction1Change/handleCustomAction2Change
            // to properly set up the column choice specific values
            if (_viewModel.OptionControls.Any(c => c.OptionId == 700))
            {
                // Get the current column choice (dropdown selection)
                int colChoice1 = _viewModel.RepOpt.CustomAction1Value > 0 ? _viewModel.RepOpt.CustomAction1Value : 1;
                // Custom-action handlers run last so the column choice is applied to the controls
                // the rebuild just created. A stored CustomAction1Value of 0 or less falls back to
                // choice 1.
                handleCustomAction1Change(colChoice1);
            }
            // Option 701 is checked independently of 700. A page carrying both runs both handlers,
            // action 1 first, each with its stored value or 1 as the fallback.
            if (_viewModel.OptionControls.Any(c => c.OptionId == 701))
            {
                // Get the current column choice (dropdown selection)
                int colChoice2 = _viewModel.RepOpt.CustomAction2Value > 0 ? _viewModel.RepOpt.CustomAction2Value : 1;
                handleCustomAction2Change(colChoice2);
            }
        }

        /// <summary>
        /// Switches the dialog between accounts (POType 0) and items (POType 1) and stores the type
        /// in both POType and tmpPOType. It rebuilds the range dropdowns (673, 674) and repoints
        /// the master pickers (251, 260), then relabels include-zero (110) and sets Show Deficiency
        /// (675). Finally it replays the stored ranges through the range handlers so the master
        /// controls match the new mode.
        /// </summary>
        private void handlePOTypeChange(int poType)
        {
            if (_viewModel == null || _viewModel.RepOpt == null) return;

            var repOpt = _viewModel.RepOpt;
            repOpt.POType = poType;
            repOpt.tmpPOType = poType;

            // POType: 0 = Accounts, 1 = Items
            bool isItems = poType == 1;
            // The item-master flow is also used whenever option 673 is on the page, so such a page
            // shows item wording for the primary lists even when poType is 0.
            bool hasItemsDialog = _viewModel.OptionControls?.Any(c => c.OptionId == 673) == true;
            bool useItemMasterFlow = isItems || hasItemsDialog;

            // 1. Update Master Range Selectors (Option 673/674) Labels & Options
            int primaryRange = repOpt.PrimaryMasterRange > 0 ? repOpt.PrimaryMasterRange : 1;
            // A stored range of 0 or less defaults to 1. Ranges are 1-based positions in the
            // four-entry dropdowns, so after this defaulting the index used below is never
            // negative.
            int secondaryRange = repOpt.SecondaryMasterRange > 0 ? repOpt.SecondaryMasterRange : 1;

            // Primary Range (Option 673)
            var primaryCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 673);
            if (primaryCtrl != null)
            {
                if (useItemMasterFlow)
                {
                    // Outstanding Items Dialog Options
                    primaryCtrl.DropdownItems = new System.Collections.Generic.List<string> 
                    { "One Item", "Group of Items", "All Items", "Selected Items" };
                }
                else
                {
                    // Outstanding Accounts Dialog Options
                    primaryCtrl.DropdownItems = new System.Collections.Generic.List<string> 
                    { "One Account", "Group of Accounts", "All Accounts", "Selected Accounts" };
                }
                
                // Restore selection index if valid
                if (primaryRange <= primaryCtrl.DropdownItems.Count)
                {
                    // For example, primaryRange 2 in the item flow selects "Group of Items". A
                    // range above 4 fails the count check and leaves StringValue unchanged.
                    primaryCtrl.StringValue = primaryCtrl.DropdownItems[primaryRange - 1];
                }
            }

            // Secondary Range (Option 674)
            var secondaryCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 674);
            if (secondaryCtrl != null)
            {
                // The secondary list names the opposite kind of master to the primary list and
                // puts "All" first. Secondary position 1 therefore means all and position 3 means
                // one; for example, in the item flow secondary 3 selects "One Account".
                if (useItemMasterFlow)
                {
                    // Outstanding Items Dialog Secondary Options
                    secondaryCtrl.DropdownItems = new System.Collections.Generic.List<string> 
                    { "All Accounts", "Group of Accounts", "One Account", "Selected Accounts" };
                }
                else
                {
                    // Outstanding Accounts Dialog Secondary Options
                    secondaryCtrl.DropdownItems = new System.Collections.Generic.List<string> 
                    { "All Items", "Group of Items", "One Item", "Selected Items" };
                }
                
                if (secondaryRange <= secondaryCtrl.DropdownItems.Count)
                {
                    secondaryCtrl.StringValue = secondaryCtrl.DropdownItems[secondaryRange - 1];
                }
            }

            // 2. Update Master Selection Fields (251) Labels
            var masterNameCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // The primary picker (251) selects the same kind of master as the mode. Its label,
            // master type and rec type are set together with tmpMasterType1 and tmpRecType1 so the
            // browse picker and the stored options agree. The value is then cleared so a name of
            // the other master kind cannot survive the switch.
            if (masterNameCtrl != null)
            {
                if (useItemMasterFlow)
                {
                    repOpt.strMasterName1 = "Select Item";
                    repOpt.tmpMasterType1 = MasterConstants.ITEM_MAST; repOpt.tmpRecType1 = 3; // Item Master
                    masterNameCtrl.Label = "Select Item";
                    masterNameCtrl.MasterType = MasterConstants.ITEM_MAST;
                    masterNameCtrl.RecType = 3;
                }
                else
                {
                    repOpt.strMasterName1 = "Select Account";
                    repOpt.tmpMasterType1 = MasterConstants.ACC_MAST; repOpt.tmpRecType1 = 103; // Account Master
                    masterNameCtrl.Label = "Select Account";
                    masterNameCtrl.MasterType = MasterConstants.ACC_MAST;
                    masterNameCtrl.RecType = 103;
                }
                // Reset Value on switch
                masterNameCtrl.StringValue = "";
            }

            // Option 260 mirrors option 251 with the opposite kind of master, and its value is
            // cleared for the same reason.
            var masterName3Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            if (masterName3Ctrl != null)
            {
                if (useItemMasterFlow)
                {
                    repOpt.strMasterName3 = "Select Account";
                    repOpt.tmpMasterType3 = MasterConstants.ACC_MAST; repOpt.tmpRecType3 = 103; // Account Master
                    masterName3Ctrl.Label = "Select Account";
                    masterName3Ctrl.MasterType = MasterConstants.ACC_MAST;
                    masterName3Ctrl.RecType = 103;
                }
                else
                {
                    repOpt.strMasterName3 = "Select Item";
                    repOpt.tmpMasterType3 = MasterConstants.ITEM_MAST; repOpt.tmpRecType3 = 3; // Item Master
                    masterName3Ctrl.Label = "Select Item";
                    masterName3Ctrl.MasterType = MasterConstants.ITEM_MAST;
                    masterName3Ctrl.RecType = 3;
                }
                // Reset Value on switch
                masterName3Ctrl.StringValue = "";
            }

            // 3. Update Include Zero Transactions checkbox label
            var pendingReportNoun = GetPendingReportNoun(repOpt);
            // The label wording follows poType alone rather than the option-673 item flow. For
            // example, poType 1 with report 1601 gives "Show Items with Zero Orders ?".
            repOpt.strIncludeZero = isItems ? "Show Items with Zero " + pendingReportNoun + " ?" : "Show Parties with Zero " + pendingReportNoun + " ?";
            var includeZeroCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 110);
            if (includeZeroCtrl != null)
            {
                includeZeroCtrl.Label = repOpt.strIncludeZero;
            }

            // 4. Update Show Deficiency visibility (Option 675) - only for Items in Sales Order/Quotation/Challan
            var showDeficiencyCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 675);
            if (showDeficiencyCtrl != null)
            {
                // Check if we're in Sales-related dialogs
                // Sales Order -> OrderType == 12, Quotation -> QuotationType == 26, Challan -> ChallanType == 9
                bool isInSales = (repOpt.QuotationType == 26 || repOpt.OrderType == 12 || repOpt.ChallanType == 9);
                
                // Show Deficiency appears only in items mode for a quotation type 26, order type
                // 12 or challan type 9. Hiding it also clears ShowDeficiency, Bool1 and the
                // checkbox, so a value ticked earlier cannot reach the report while the control is
                // hidden.
                if (isItems && isInSales)
                {
                    showDeficiencyCtrl.IsVisible = true;
                }
                else
                {
                    showDeficiencyCtrl.IsVisible = false;
                    // Reset to false when hidden
                    repOpt.ShowDeficiency = false;
                    repOpt.Bool1 = false;
                    showDeficiencyCtrl.BoolValue = false;
                }
            }

            // 5. Apply Range Change Logic to update Masters based on new Type
            handlePrimaryMasterRangeChange(primaryRange);
            // Primary is replayed before secondary. The primary handler may switch RepID and
            // CsrName and stores PrimaryMasterRange, which the secondary handler then reads when
            // it re-evaluates option 292. Both handlers overwrite the tmp master fields set above
            // for the range they apply.
            handleSecondaryMasterRangeChange(secondaryRange);
        }

        /// <summary>
        /// Handles Primary Master Range selection change (Option 673)
        /// Dynamically changes the master field (251) based on range selection
        /// </summary>
        private void handlePrimaryMasterRangeChange(int primaryRange)
        {
            if (_viewModel == null || _viewModel.RepOpt == null) return;

            var repOpt = _viewModel.RepOpt;
            // The range is written to both PrimaryMasterRange and MasterRange, so code reading
            // either field sees the same value.
            repOpt.PrimaryMasterRange = primaryRange;
            repOpt.MasterRange = primaryRange; // Legacy field

            // POType: 0 = Accounts, 1 = Items
            bool isItems = (repOpt.POType == 1);
            // Check if we're in Items mode (POType == 1) or if the page has Option 673 (Outstanding Items Dialog)
            bool isItemsMode = isItems || (_viewModel.OptionControls?.Any(c => c.OptionId == 673) == true);

            // Update Option 251 (Primary Master Name) based on range selection
            var masterNameCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // Ranges follow the primary dropdown order: 1 is one master, 2 a group, 3 all (picker
            // hidden) and 4 selected masters. A value outside 1 to 4 matches no case and leaves
            // the picker's shape as it was.
            if (masterNameCtrl != null)
            {
                switch (primaryRange)
                {
                    // Range 1 uses a browse picker for a single item or account, chosen by the
                    // mode.
                    case 1:
                        masterNameCtrl.IsVisible = true;
                        masterNameCtrl.ShowAsDropdown = false;
                        masterNameCtrl.HasBrowseButton = true;
                        if (isItemsMode)
                        {
                            masterNameCtrl.Label = "Select Item";
                            masterNameCtrl.MasterType = MasterConstants.ITEM_MAST;
                            masterNameCtrl.RecType = 3;
                            repOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                            repOpt.tmpRecType1 = 3;
                        }
                        else
                        {
                            masterNameCtrl.Label = "Select Account";
                            masterNameCtrl.MasterType = MasterConstants.ACC_MAST;
                            masterNameCtrl.RecType = 103;
                            repOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                            repOpt.tmpRecType1 = 103;
                        }
                        break;

                    case 2: // Group of Accounts / Group of Items
                        masterNameCtrl.IsVisible = true;
                        masterNameCtrl.ShowAsDropdown = false;
                        masterNameCtrl.HasBrowseButton = true;
                        if (isItemsMode)
                        {
                            masterNameCtrl.Label = "Select Item Group";
                            masterNameCtrl.MasterType = MasterConstants.IGRP_MAST;
                            masterNameCtrl.RecType = 4;
                            repOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                            repOpt.tmpRecType1 = 4;
                            
                            // LOR 1103/1104: Don't open dialog — show fixed dropdown with "General"
                            if (repOpt.tmpOrgRepID == 1103 || repOpt.tmpOrgRepID == 1104)
                            {
                                // For original reports 1103 and 1104, the item-group picker
                                // becomes a one-entry dropdown fixed to "General". The value is
                                // also written to MasterName1, and because ShowAsDropdown is now
                                // true the clearing step below leaves it in place.
                                masterNameCtrl.ShowAsDropdown = true;
                                masterNameCtrl.DropdownItems = new System.Collections.Generic.List<string> { "General" };
                                masterNameCtrl.StringValue = "General";
                                masterNameCtrl.HasBrowseButton = false;
                                repOpt.MasterName1 = "General";
                            }
                        }
                        else
                        {
                            masterNameCtrl.Label = "Select Account Group";
                            masterNameCtrl.MasterType = MasterConstants.AGRP_MAST;
                            masterNameCtrl.RecType = 2;
                            repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                            repOpt.tmpRecType1 = 2;

                            // For Accounts, create dropdown with Bank Accounts and Cash-in-Hand
                            masterNameCtrl.ShowAsDropdown = true;
                            masterNameCtrl.HasBrowseButton = false;
                            // For account groups the picker becomes a dropdown. It starts with two
                            // fixed entries and is followed by account-group names from the master
                            // service. Being a dropdown keeps the "Bank Accounts" default from
                            // being cleared below.
                            masterNameCtrl.DropdownItems = new System.Collections.Generic.List<string>
                            {
                                "Bank Accounts", "Cash-in-Hand"
                            };

                            // Get account groups dynamically
                            try
                            {
                                // If creating the service or fetching the list throws, the
                                // exception is swallowed and the dropdown keeps only the two fixed
                                // entries; a null list likewise adds nothing.
                                var masterService = new MasterService();
                                var accountGroups = masterService.getMastersNameList(MasterConstants.AGRP_MAST, 0); // 1 = Account Group
                                if (accountGroups != null)
                                {
                                    foreach (var group in accountGroups)
                                    {
                                        // Only the first tuple element is shown, and names
                                        // matching the fixed entries are not filtered out.
                                        masterNameCtrl.DropdownItems.Add(group.Item1);
                                    }
                                }
                            }
                            catch { }

                            // Set default
                            masterNameCtrl.StringValue = "Bank Accounts";
                        }
                        break;

                    case 3:
                        // Range 3 only hides the picker, keeping its previous label and master
                        // type. Because it is not a dropdown its value is still cleared, and the
                        // follow-up update is skipped since the picker is hidden.
                        masterNameCtrl.IsVisible = false;
                        break;

                    case 4: // Selected Accounts / Selected Items
                        masterNameCtrl.IsVisible = true;
                        masterNameCtrl.ShowAsDropdown = false;
                        masterNameCtrl.HasBrowseButton = true;
                        if (isItemsMode)
                        {
                            masterNameCtrl.Label = "Select Items";
                            masterNameCtrl.MasterType = MasterConstants.ITEM_MAST;
                            masterNameCtrl.RecType = 3;
                            repOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                            repOpt.tmpRecType1 = 3;
                        }
                        else
                        {
                            // In accounts mode range 4 changes only the label; MasterType, RecType
                            // and the tmp fields keep whatever the previous range set.
                            masterNameCtrl.Label = "Select Accounts";
                        }
                        break;
                }

                // Clear master name value to force user to select the new master
                if (!masterNameCtrl.ShowAsDropdown)
                    masterNameCtrl.StringValue = "";

                // The clearing just above skips dropdown-style pickers, so "General" and "Bank
                // Accounts" survive it. The follow-up update runs only when the picker is shown.
                if (masterNameCtrl.IsVisible)
                    updateMasterName1QuaraNex(masterNameCtrl);
            }

            // The secondary range defaults to 1 only for the option-292 rule below; the default is
            // not written back.
            int secondaryRange = repOpt.SecondaryMasterRange > 0 ? repOpt.SecondaryMasterRange : 1;

            // IncludeZero is visible when Primary Range is not 1
            setOptionVisibility(110, primaryRange != 1);
            if (primaryRange == 1)
            {
                // Range 1 hides include-zero (110) and also unticks IncludeZero, so a hidden tick
                // cannot carry over. Other ranges show the checkbox and keep its value.
                repOpt.IncludeZero = false; // Reset to unchecked
            }

            // Option 268 (ShowZeroBalItem) is hidden only for Items when Range==1
            bool showZeroBalItemVisible = !isItems || primaryRange != 1;
            // Option 268 is hidden only for items with range 1. For example, items with range 2
            // show it, and accounts show it at any range.
            setOptionVisibility(268, showZeroBalItemVisible);

            // Option 269 (ShowZeroBalAcc) is visible for Accounts only, and hidden when Range==1
            bool showZeroBalAccVisible = (!isItems && primaryRange != 1);
            // Option 269 is shown only for accounts with a range other than 1; items never show it
            // from here.
            setOptionVisibility(269, showZeroBalAccVisible);

            // Option 292 (Calculate Closing Bal for only last Mth) is hidden when primary Range==1 and secondary Range==3
            bool showLastMonthsVisible = (primaryRange != 1 || secondaryRange != 3);
            // For example, primary 1 with secondary 3 hides option 292, while primary 1 with
            // secondary 2 shows it. The secondary handler evaluates the same rule, so a change to
            // either range can flip it.
            setOptionVisibility(292, showLastMonthsVisible);

            // Switch report ID between Details and Summary based on selection
            applyPendingReportFormatSwitching(repOpt, primaryRange);
        }

        /// <summary>
        /// Handles Secondary Master Range selection change (Option 674)
        /// </summary>
        private void handleSecondaryMasterRangeChange(int secondaryRange)
        {
            if (_viewModel == null || _viewModel.RepOpt == null) return;

            var repOpt = _viewModel.RepOpt;
            // Only SecondaryMasterRange is stored; MasterRange stays tied to the primary range.
            repOpt.SecondaryMasterRange = secondaryRange;

            // Get program mode
            // POType: 0 = Accounts, 1 = Items
            bool isItems = (repOpt.POType == 1);
            // Whenever option 674 is among the controls, isItemsMode is true regardless of POType,
            // so the account-side branches below are taken.
            bool isItemsMode = isItems || (_viewModel.OptionControls?.Any(c => c.OptionId == 674) == true);
            // Update Option 260 (Secondary Master Name) based on secondary range selection
            var masterName3Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            if (masterName3Ctrl != null)
            {
                // Ranges follow the secondary dropdown order: 1 is all (picker hidden), 2 a group,
                // 3 one master and 4 selected masters. A value outside 1 to 4 leaves the picker's
                // shape unchanged but still clears its value.
                switch (secondaryRange)
                {
                    case 1:
                        // Hide the control (not used in this scenario)
                        masterName3Ctrl.IsVisible = false;
                        break;
                    case 2:
                        // "Group of Accounts", "Group of Items" - Show with Account/Item Group master
                        masterName3Ctrl.IsVisible = true;
                        masterName3Ctrl.ShowAsDropdown = false;
                        masterName3Ctrl.HasBrowseButton = true;
                        if (isItems || isItemsMode)
                        {
                            masterName3Ctrl.Label = "Select Account Group";
                            masterName3Ctrl.MasterType = MasterConstants.AGRP_MAST;
                            // This picker uses rec types 205 and 104 for account group and
                            // account, which differ from the 2 and 103 the primary picker uses for
                            // the same master types.
                            masterName3Ctrl.RecType = 205;
                            repOpt.tmpMasterType3 = MasterConstants.AGRP_MAST;
                            repOpt.tmpRecType3 = 205;
                        }
                        else
                        {
                            masterName3Ctrl.Label = "Select Item Group";
                            masterName3Ctrl.MasterType = MasterConstants.IGRP_MAST;
                            masterName3Ctrl.RecType = 4;
                            repOpt.tmpMasterType3 = MasterConstants.IGRP_MAST;
                            repOpt.tmpRecType3 = 4;
                        }
                        break;
                    case 3:
                        // "One Account", "One Item" - Show with Account/Item
                        masterName3Ctrl.IsVisible = true;
                        masterName3Ctrl.ShowAsDropdown = false;
                        masterName3Ctrl.HasBrowseButton = true;
                        if (isItems || isItemsMode)
                        {
                            masterName3Ctrl.Label = "Select Account";
                            masterName3Ctrl.MasterType = MasterConstants.ACC_MAST;
                            masterName3Ctrl.RecType = 104;
                            repOpt.tmpMasterType3 = MasterConstants.ACC_MAST;
                            repOpt.tmpRecType3 = 104;
                        }
                        else
                        {
                            masterName3Ctrl.Label = "Select Item";
                            masterName3Ctrl.MasterType = MasterConstants.ITEM_MAST;
                            masterName3Ctrl.RecType = 3;
                            repOpt.tmpMasterType3 = MasterConstants.ITEM_MAST;
                            repOpt.tmpRecType3 = 3;
                        }
                        break;
                    case 4:
                        // "Selected Accounts", "Selected Items"
                        masterName3Ctrl.IsVisible = true;
                        // Range 4 sets only visibility and the master fields; ShowAsDropdown and
                        // HasBrowseButton keep whatever the previous range set.
                        if (isItems || isItemsMode)
                        {
                            masterName3Ctrl.Label = "Select Accounts";
                            masterName3Ctrl.MasterType = MasterConstants.ACC_MAST;
                            masterName3Ctrl.RecType = 104;
                            repOpt.tmpMasterType3 = MasterConstants.ACC_MAST;
                            repOpt.tmpRecType3 = 104;
                        }
                        else
                        {
                            masterName3Ctrl.Label = "Select Items";
                        }
                        break;
                }

                // Clear master name value to force user to select the new master
                masterName3Ctrl.StringValue = "";
            }

            // Option 292 (Calculate Closing Bal for only last Mth) is hidden when primary Range==1 and secondary Range==3
            int currentPrimaryRange = repOpt.PrimaryMasterRange > 0 ? repOpt.PrimaryMasterRange : 1;
            // The stored primary range, defaulted to 1, is used so this rule matches the
            // evaluation in the primary handler.
            bool showLastMonthsVisible = (currentPrimaryRange != 1 || secondaryRange != 3);
            setOptionVisibility(292, showLastMonthsVisible);
        }

        /// <summary>
        /// Update Show Deficiency visibility based on current program mode and sales type
        /// Option 675 (ShowDeficiency) should only be visible for Items in Sales Order/Quotation/Challan
        /// </summary>
        private void updateShowDeficiencyVisibility()
        {
            if (_viewModel == null || _viewModel.RepOpt == null) return;

            var repOpt = _viewModel.RepOpt;
            var showDeficiencyCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 675);
            if (showDeficiencyCtrl != null)
            {
                // POType: 0 = Accounts, 1 = Items
                bool isItems = (repOpt.POType == 1);
                // Check if we're in Sales-related dialogs
                bool isInSales = (repOpt.QuotationType == 26 || repOpt.OrderType == 12 || repOpt.ChallanType == 9);
                // The control is visible only when POType is 1 and any one of quotation type 26,
                // order type 12 or challan type 9 matches. Otherwise the tick is cleared in
                // ShowDeficiency, Bool1 and the control together, so a stale tick cannot outlive
                // the hidden control.
                bool shouldShow = isItems && isInSales;

                showDeficiencyCtrl.IsVisible = shouldShow;
                if (!shouldShow)
                {
                    // Reset to false when hidden
                    repOpt.ShowDeficiency = false;
                    repOpt.Bool1 = false;
                    showDeficiencyCtrl.BoolValue = false;
                }
            }
        }

        /// <summary>
        /// Handles setting the visibility for a dynamic control.
        /// </summary>
        private void setOptionVisibility(int optionId, bool isVisible)
        {
            // A missing view model, control list or option ID makes this a no-op, which lets
            // callers toggle IDs that the current report does not carry.
            var ctrl = _viewModel?.OptionControls?.FirstOrDefault(c => c.OptionId == optionId);
            if (ctrl != null)
            {
                ctrl.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// Handles CreditLimitReMasterChs selection change
        /// Adjusts tmpMasterType and MasterRange based on selection
        /// Also controls visibility of Option 3 (Opening Balance Before) and Option 253 (Check All Accounts / All Items)
        /// </summary>
        private void handleCreditLimitMasterChsChange(int masterChs)
        {
            if (_viewModel?.RepOpt == null) return;

            var repOpt = _viewModel.RepOpt;

            // Get the Option 251 control to update its Label
            var option251Ctrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // The raw choice is kept in Int3. Every branch below clears MasterName1 and
            // tmpMasterCode1, so no earlier picked master remains after a switch.
            repOpt.Int3 = masterChs; // Store current selection
            // Choice 2 shows picker 251 as an account-group browser with rec type 206, shows
            // options 3 and 269, hides 253, and allows account-master custom columns.
            if (masterChs == 2)//Selected in dropdown: "Account Group"
            {
                repOpt.tmpMasterType = MasterConstants.ACC_MAST; // MasterType = "GLAC"
                repOpt.MasterRange = 2;
                repOpt.strMasterName1 = "Account Group";
                repOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                repOpt.tmpRecType1 = 206;
                if (option251Ctrl != null)
                {
                    option251Ctrl.IsVisible = true;
                    option251Ctrl.Label = repOpt.strMasterName1;
                    option251Ctrl.MasterType = repOpt.tmpMasterType1;
                    option251Ctrl.RecType = repOpt.tmpRecType1;
                    option251Ctrl.StringValue = "";
                }
                repOpt.MasterName1 = "";
                repOpt.tmpMasterCode1 = 0;
                setOptionVisibility(3, true);
                setOptionVisibility(253, false);
                setOptionVisibility(269, true);
                repOpt.BlockAccMastInReportForCustomColumn = false;
            }
            else if (masterChs == 3)//Selected in dropdown: "Parties"
            {
                // Choice 3 hides the picker and sets tmpMasterType to the account-group constant.
                // It shows 253, hides 3 and 269, and blocks account-master custom columns.
                repOpt.tmpMasterType = MasterConstants.AGRP_MAST; // MasterType = "BSTA/PLST"
                repOpt.MasterRange = 3;
                if (option251Ctrl != null)
                {
                    option251Ctrl.IsVisible = false;
                    option251Ctrl.StringValue = "";
                }
                repOpt.MasterName1 = "";
                repOpt.tmpMasterCode1 = 0;
                setOptionVisibility(3, false);
                setOptionVisibility(253, true);
                setOptionVisibility(269, false);
                repOpt.BlockAccMastInReportForCustomColumn = true;
            }
            else//Selected in dropdown: "One or more Accounts", "One or More Items"
            {
                // Every other value, including 1 and 0, lands here. It uses range 3 like choice 3
                // but with the account master and the same visibility as choice 2.
                repOpt.tmpMasterType = MasterConstants.ACC_MAST; // MasterType = "GLAC"
                repOpt.MasterRange = 3;
                if (option251Ctrl != null)
                {
                    option251Ctrl.IsVisible = false;
                    option251Ctrl.StringValue = "";
                }
                repOpt.MasterName1 = "";
                repOpt.tmpMasterCode1 = 0;
                setOptionVisibility(3, true);
                setOptionVisibility(253, false);
                setOptionVisibility(269, true);
                repOpt.BlockAccMastInReportForCustomColumn = false;
            }
        }

        /// <summary>
        /// Returns the pending report noun based on report type
        /// </summary>
        private static string GetPendingReportNoun(RepOptionsDTO repOpt)
        {
            // A null options object yields the generic noun "Entries".
            if (repOpt == null) return "Entries";
            
            // Map report IDs to nouns
            int reportId = repOpt.tmpOrgRepID != 0 ? repOpt.tmpOrgRepID : repOpt.RepID;
            // The original report ID is preferred over RepID, because the range handler rewrites
            // RepID between detail and summary variants; both IDs of each pair map to the same
            // noun. For example, tmpOrgRepID 0 with RepID 1607 gives "Challans".
            switch (reportId)
            {
                case 1601:
                case 1602:
                case 1609:
                case 1622:
                case 1623:
                    return "Orders";
                case 1606:
                case 1607:
                case 1610:
                    return "Challans";
                case 1612:
                case 1613:
                case 1614:
                    return "Quotations";
                default:
                    return "Entries";
            }
        }

        /// <summary>
        /// Applies pending report format switching for CSR_PenOrder/Quotation/Challan
        /// </summary>
        private void applyPendingReportFormatSwitching(RepOptionsDTO repOpt, int masterRange)
        {
            if (repOpt == null) return;

            int orgReportId = repOpt.tmpOrgRepID;

            bool isPendingReport = orgReportId == 1606 || orgReportId == 1607; // Challan
            bool isPendingQuotationReport = orgReportId == 1613 || orgReportId == 1614; // Quotation
            bool isPurchaseOrder = orgReportId == 1622 || orgReportId == 1623;
            // Order reports are detected from the current RepID, while the other groups are
            // detected from tmpOrgRepID.
            bool isPendingOrderReport = repOpt.RepID == 1601 || repOpt.RepID == 1602 || isPurchaseOrder; // Order or Purchase Order

            bool isOnAccBatch = orgReportId == 1103 || orgReportId == 1104;

            bool isOnAccEntries = orgReportId == 206 || orgReportId == 207;

            // Any report outside these groups returns with the options object unchanged.
            if (!isPendingReport && !isPendingQuotationReport && !isPendingOrderReport && !isOnAccBatch && !isOnAccEntries)
                return;

            // Do not restrict options for CSR_OnAccEntries / CSR_OnAccEntriesSum
            if (isOnAccEntries)
            {
                // For reports 206 and 207 the detail or summary variant is chosen by
                // CustomAction1Value rather than masterRange: value 1 gives detail and any other
                // value gives summary.
                if (repOpt.CustomAction1Value == 1)
                {
                    repOpt.CsrName = "CSR_OnAccEntries";
                    repOpt.RepID = 206;
                }
                else
                {
                    repOpt.CsrName = "CSR_OnAccEntriesSum";
                    repOpt.RepID = 207;
                }
                return;
            }

            if (isOnAccBatch)
            {
                // Reports 1103 and 1104 also switch on CustomAction1Value. The detail variant
                // blocks account-voucher custom columns only, while the summary variant blocks
                // account-master, inventory-voucher and account-voucher columns.
                if (repOpt.CustomAction1Value == 1)
                {
                    repOpt.CsrName = "CSR_OnAccBatch";
                    repOpt.RepID = 1103;
                    
                    // LOR 1103: Block accounts, Block transactions, Allow inventory
                    repOpt.BlockAccVchInReportForCustomColumn = true;
                    repOpt.BlockAccMastInReportForCustomColumn = false;
                    repOpt.BlockInvVchInReportForCustomColumn = false;
                }
                else
                {
                    repOpt.CsrName = "CSR_OnAccBatchSum";
                    repOpt.RepID = 1104;
                    
                    // LOR 1104: Block everything
                    repOpt.BlockAccMastInReportForCustomColumn = true;
                    repOpt.BlockInvVchInReportForCustomColumn = true;
                    repOpt.BlockAccVchInReportForCustomColumn = true;
                }
                return;
            }
            // Only range 1 selects the detail variant; ranges 2, 3 and 4 all select the summary.
            // For example, tmpOrgRepID 1622 with range 3 gives CSR_PenOrderSum and RepID 1623.
            if (masterRange == 1) // DETAILS
            {
                if (isPendingReport)
                {
                    repOpt.CsrName = "CSR_PenOrder";
                    repOpt.RepID = 1606;
                }
                else if (isPendingQuotationReport)
                {
                    repOpt.CsrName = "CSR_PenOrder";
                    repOpt.RepID = 1613;
                }
                else if (isPendingOrderReport)
                {
                    repOpt.CsrName = "CSR_PenOrder";
                    repOpt.RepID = isPurchaseOrder ? 1622 : 1601;
                }

                // The detail variant blocks account-voucher custom columns but allows
                // inventory-voucher ones. Neither variant touches the account-master block flag.
                repOpt.BlockAccVchInReportForCustomColumn = true;
                repOpt.BlockInvVchInReportForCustomColumn = false;
            }
            else // SUMMARY
            {
                if (isPendingReport)
                {
                    repOpt.CsrName = "CSR_PenOrderSum";
                    repOpt.RepID = 1607;
                }
                else if (isPendingQuotationReport)
                {
                    repOpt.CsrName = "CSR_PenOrderSum";
                    repOpt.RepID = 1614;
                }
                else if (isPendingOrderReport)
                {
                    repOpt.CsrName = "CSR_PenOrderSum";
                    repOpt.RepID = isPurchaseOrder ? 1623 : 1602;
                }

                // The summary variant blocks both account-voucher and inventory-voucher custom
                // columns.
                repOpt.BlockAccVchInReportForCustomColumn = true;
                repOpt.BlockInvVchInReportForCustomColumn = true;
            }
        }

        /// <summary>
        /// Compares the name, ignoring case, against the current culture's full month names for
        /// months 1 to 12. The matching calendar month is converted to a financial month relative
        /// to CompSettings.BegDate. A null, empty or unmatched name returns 1; for example, an
        /// abbreviated "Jan" under an English culture does not equal "January" and so returns 1.
        /// </summary>
        private int monthName2FinMonth(string monthName)
        {
            if (string.IsNullOrEmpty(monthName))
            {
                return 1;
            }

            for (int i = 1; i <= 12; i++)
            {
                if (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i).Equals(monthName, StringComparison.OrdinalIgnoreCase))
                {
                    return CommonFnc.Actual2FinMonth(i, CompSettings.BegDate, 0);
                }
            }
            return 1;
        }
    }
}
