/*
 * Handlers and helpers that react to a choice on a report options form by reshaping the dependent
 * option controls and writing matching filter fields into the view model's RepOpt. Each handler
 * follows one pattern: return if the view model is missing, find a control by OptionId in
 * OptionControls, switch on the chosen number, set that control's label, MasterType, RecType and
 * visibility, mirror the type fields into RepOpt, and toggle other keys through
 * setOptionVisibility. Selections the user already made are cleared only when _isInitialLoad is
 * false, so values restored when the form opens survive. The two update helpers rebind the
 * autocomplete lookups behind keys 251 and 252, and they read their master definition from the
 * control, so callers must set it first. The approval pair is chained: handleApprovalCA1Change
 * sets Int1 and then calls handleApprovalCA2Change, which reads Int1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        /// <summary>
        /// Handles critical level item change (CHS) for Report 1020.
        /// Updates visibility and definition of the dependent control (key 251).
        /// </summary>
        private void handleCriticalLevelItemChsChange(int masterChs)
        {
            // Without the view model, nothing changes: not Int1, not the key 251 control, not the
            // tmp fields.
            if (_repOptionsVM == null)
                return;

            // Key 251: Primary dependent control (Master 1)
            var key251Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Store master choice in RepOpt
            if (_repOptionsVM.RepOpt != null)
            {
                // Int1 is written before the switch and for any value, so even a choice the switch
                // does not handle, such as 0, is stored. Such a value leaves the control and the
                // tmp fields as they were.
                _repOptionsVM.RepOpt.Int1 = masterChs;
            }

            // Choices 1 and 3 take identical paths: key 251 is hidden and tmpMasterType1 is
            // zeroed, so only choice 2 leaves an item group filter in RepOpt. Example: after the
            // user has picked a group under 2, switching to 3 hides the control, zeroes
            // tmpMasterType1 and clears MasterName1 and tmpMasterCode1.
            switch (masterChs)
            {
                case 1: // Masters
                    if (key251Control != null)
                    {
                        key251Control.IsVisible = false;
                        // The _isInitialLoad checks throughout this file keep the text, name and
                        // code restored when the form opens. Only a later change by the user wipes
                        // them.
                        if (!_isInitialLoad)
                            key251Control.StringValue = "";
                    }
                    // Reset tmpMasterType since key 251 is hidden and can't be explicitly specified
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // This reset runs during the initial load as well. The name and code below
                        // are cleared only after it.
                        _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                // Item Group is the only choice that leaves key 251 visible. There it becomes a
                // group lookup, and the saved MasterName1 is kept while the form is loading.
                case 2: // Item Group
                    if (key251Control != null)
                    {
                        key251Control.Label = "Specify the Item Group";
                        // The same MasterType and RecType pair is written to the control here and
                        // to tmpMasterType1 and tmpRecType1 below. That way the lookup the user
                        // searches and the filter the report reads name the same kind of master.
                        key251Control.MasterType = MasterConstants.IGRP_MAST;
                        key251Control.RecType = 4;
                        if (!_isInitialLoad)
                            key251Control.StringValue = "";
                        // The lookup is rebound after MasterType and RecType are set, because
                        // updateMasterName1QuaraNex copies both from the control.
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(key251Control);
                        // Visibility is set last in this case, after the label, the master
                        // definition and the lookup are in place.
                        key251Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;

                case 3: // Items
                    if (key251Control != null)
                    {
                        key251Control.IsVisible = false;
                        if (!_isInitialLoad)
                            key251Control.StringValue = "";
                    }
                    // Reset tmpMasterType since key 251 is hidden and can't be explicitly specified
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles warehouse range (MCHS) change for Report 1020.
        /// Updates key 252 label to "Specify the Warehouse" (1), "Specify the WH Group" (2),
        /// or hides the control (3). Also shows/hides key 400.
        /// </summary>
        private void handleCriticalLevelMCChsChange(int mcChs)
        {
            // A value other than 1 to 3 still writes MasterRange and CustomAction2Value but
            // changes no control, no tmp field and no visibility.
            if (_repOptionsVM == null)
                return;

            var key252Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);

            // Keep the warehouse range in sync
            if (_repOptionsVM.RepOpt != null)
            {
                // Both fields receive the same number. For example, choosing 2 sets MasterRange
                // and CustomAction2Value to 2.
                _repOptionsVM.RepOpt.MasterRange = mcChs;
                _repOptionsVM.RepOpt.CustomAction2Value = mcChs;
            }

            // Key 400 is hidden only for a single warehouse (1); it is shown for a group (2) or
            // for none (3). Cases 1 and 2 differ only in label, MasterType constant and RecType
            // (10 versus 14).
            switch (mcChs)
            {
                case 1: // Warehouse
                    if (key252Control != null)
                    {
                        key252Control.Label = "Specify the Warehouse";
                        key252Control.MasterType = MasterConstants.MC_MAST;
                        key252Control.RecType = 10;
                        if (!_isInitialLoad)
                            key252Control.StringValue = "";
                        // updateMasterName2QuaraNex copies MasterType and RecType from the
                        // control, so it has to follow the assignments above. It also clears the
                        // control's StringValue itself.
                        if (!_isInitialLoad)
                            updateMasterName2QuaraNex(key252Control);
                        key252Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // tmpMasterType2 and tmpRecType2 carry the same pair that was just put on
                        // key 252, so the report filters by the kind of master the lookup offered.
                        _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType2 = 10;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, false);
                    break;

                case 2: // Warehouse Group
                    if (key252Control != null)
                    {
                        key252Control.Label = "Specify the WH Group";
                        key252Control.MasterType = MasterConstants.MCGRP_MAST;
                        key252Control.RecType = 14;
                        if (!_isInitialLoad)
                            key252Control.StringValue = "";
                        if (!_isInitialLoad)
                            updateMasterName2QuaraNex(key252Control);
                        key252Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.MCGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType2 = 14;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, true);
                    break;

                // With no warehouse filter, key 252 is hidden and its typed text is dropped, but
                // key 400 is still shown, as for a group.
                case 3: // None
                    if (key252Control != null)
                    {
                        key252Control.IsVisible = false;
                        if (!_isInitialLoad)
                            key252Control.StringValue = "";
                    }
                    // Reset tmpMasterType2 so no stale warehouse filter is kept,
                    // since the control is hidden and cannot be explicitly specified by the user.
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.tmpMasterType2 = 0;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName2 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                        }
                    }
                    setOptionVisibility(400, true);
                    break;
            }
        }

        /// <summary>
        /// Handles Voucher/Master approval report type change.
        /// Updates Int1 (2 for vouchers, 1 for masters), visibility of voucher-only controls
        /// (272, 257, 104, 106, 128), the user option (278), and
        /// the dynamic label/dropdown for the action combobox (701).
        /// </summary>
        private void handleApprovalCA1Change(int masterChs)
        {
            // Both the view model and RepOpt are required, because every step below writes to
            // RepOpt. With either missing, no visibility or label changes.
            if (_repOptionsVM?.RepOpt == null)
                return;

            var opt = _repOptionsVM.RepOpt;
            // Only choice 1 means vouchers; any other value, including 0, is treated as masters.
            // The typeNoun below follows the same test.
            bool isVouchers = masterChs == 1;

            // Int1 must be set before handleApprovalCA2Change runs at the end. That method decides
            // the voucher-only keys from Int1 == 2, not from masterChs. Example: masterChs 1 gives
            // Int1 2; masterChs 2 gives Int1 1.
            opt.Int1 = isVouchers ? 2 : 1;

            // Option 272 is only shown for vouchers
            setOptionVisibility(272, isVouchers);

            // Voucher-type (257) is only meaningful for vouchers
            setOptionVisibility(257, isVouchers && opt.tmpVchType != 0);

            // Options 104, 106 and 128 only for vouchers
            setOptionVisibility(104, isVouchers);
            // Keys 104, 106 and 128 are shown or hidden together with key 272. Key 257
            // additionally needs a non-zero tmpVchType.
            setOptionVisibility(106, isVouchers);
            setOptionVisibility(128, isVouchers);

            // User-option (278): only for superusers; others are fixed to their own user name
            string typeNoun = isVouchers ? "Vouchers" : "Masters";
            // isSuperUser is true only when the session context, its profile and the flag are all
            // present and the flag is true. A missing context counts as not a superuser.
            bool isSuperUser =
                Domain.Users.Core.UserSession.userContext?.profile?.isSuperUser == true;
            setOptionVisibility(278, isSuperUser);
            if (!isSuperUser)
            {
                // For a non-superuser, UserName is overwritten with the session's own name on
                // every call, replacing any restored value. With no profile it becomes an empty
                // string.
                opt.UserName = Domain.Users.Core.UserSession.userContext?.profile?.userName ?? "";
            }

            // Update the label and dropdown on the action combobox (key 701)
            var actionControl = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 701);
            if (actionControl != null)
            {
                // The label and the four entries are built here for the control and again below
                // for RepOpt. Both lists must stay in the order of values 1 to 4, because
                // handleApprovalCA2Change maps those numbers to Int2.
                actionControl.Label = isVouchers
                    ? "Show Voucher Approval Report for"
                    : "Show Master Approval Report for";

                // Rebuild dropdown items with the correct noun
                var items = new List<string>
                {
                    "To Be Approved",
                    "Approved " + typeNoun,
                    "Rejected " + typeNoun + " for User",
                    "Rejected " + typeNoun + " by User"
                };
                var values = new List<int> { 1, 2, 3, 4 };
                // The control gets new lists copied from items and values, so it shares no list
                // instance with the locals.
                actionControl.DropdownItems = new List<string>(items);
                actionControl.DropdownItemValues = new List<int>(values);

                // Keep the current selection in sync with the rebuilt items
                int idx = actionControl.DropdownItemValues.IndexOf(opt.CustomAction2Value);
                // The selection is found by value, not by position. CustomAction2Value 3 finds
                // index 2 and shows "Rejected Vouchers for User" (or "Rejected Masters for User").
                // A value outside 1 to 4 gives -1 and leaves StringValue unchanged.
                if (idx >= 0 && idx < actionControl.DropdownItems.Count)
                    actionControl.StringValue = actionControl.DropdownItems[idx];
            }

            // Rebuild the CustomAction2Items / Values on RepOpt in parallel
            opt.StrCustomAction2 = isVouchers
                ? "Show Voucher Approval Report for"
                : "Show Master Approval Report for";
            // RepOpt gets separately built lists with the same contents as the control's. The
            // stored option data matches the on-screen dropdown without sharing a list with it.
            opt.CustomAction2Items = new List<string>
            {
                "To Be Approved",
                "Approved " + typeNoun,
                "Rejected " + typeNoun + " for User",
                "Rejected " + typeNoun + " by User"
            };
            opt.CustomAction2Values = new List<int> { 1, 2, 3, 4 };

            // Re-apply the current action selection
            handleApprovalCA2Change(opt.CustomAction2Value);
        }

        /// <summary>
        /// Maps CA2 (action selection) to Int2 and toggles the controls with keys 1, 2, 4 and 5.
        /// Mapping: 1→2 (to be approved), 2→1 (approved), 3→4 (rejected for user),
        /// 4→5 (rejected by user). The keyed controls are only shown when Int1=2 (vouchers).
        /// </summary>
        private void handleApprovalCA2Change(int sumChs)
        {
            // With no RepOpt, Int2, Bool2 and the visibility of keys 1, 2, 4 and 5 all stay as
            // they were.
            if (_repOptionsVM?.RepOpt == null)
                return;

            var opt = _repOptionsVM.RepOpt;

            // Step 1: map SUMChs → Int2
            switch (sumChs)
            {
                // A sumChs outside 1 to 4 matches no case and keeps the previous Int2. Bool2 and
                // the visibility below are still recomputed from it.
                case 1: opt.Int2 = 2; break; // To be approved
                case 2: opt.Int2 = 1; break; // Approved
                case 3: opt.Int2 = 4; break; // Rejected for user
                case 4: opt.Int2 = 5; break; // Rejected by user
            }

            // Voucher mode is read from Int1, which handleApprovalCA1Change sets just before
            // calling here. A direct call relies on Int1 already holding 2 or 1.
            bool isVouchers = opt.Int1 == 2;

            // Bool2 is true only for vouchers with an action other than "To Be Approved". Example:
            // vouchers with sumChs 3 give Int2 4 and Bool2 true, while masters with sumChs 3 give
            // Int2 4 and Bool2 false.
            opt.Bool2 = isVouchers && (sumChs != 1);

            bool isToBeApproved = sumChs == 1;

            // Step 2: keys 1/2 are shown for "To Be Approved", keys 4/5 otherwise (vouchers only)
            if (isVouchers)
            {
                // For vouchers exactly one pair is shown: keys 1 and 2 for sumChs 1, keys 4 and 5
                // for any other value. The return skips the hiding below.
                setOptionVisibility(1, isToBeApproved);
                setOptionVisibility(2, isToBeApproved);
                setOptionVisibility(4, !isToBeApproved);
                setOptionVisibility(5, !isToBeApproved);
                return;
            }

            // For masters all four keys are hidden, whatever the action.
            setOptionVisibility(1, false);
            setOptionVisibility(2, false);
            setOptionVisibility(4, false);
            setOptionVisibility(5, false);
        }

        /// <summary>
        /// Handles master choice change (1=Item, 2=Item Group, 3=Company).
        /// Updates dependent masters: key 251 (master name), the group dropdown, keys 268 and 400.
        /// </summary>
        private void handleBatchWiseStockMasterChsChange(int masterChs, RepOptionControlInfo? customAction2Control)
        {
            // customAction2Control comes from the caller and may be null. Then only its visibility
            // step is skipped and the rest of each case still runs.
            if (_repOptionsVM == null)
                return;

            var masterName1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // MasterRange follows the choice directly (1, 2 or 3). Key 400 is shown in every case,
            // and key 268 is hidden only for a single item. A value outside 1 to 3 changes
            // nothing.
            switch (masterChs)
            {
                // For a single item the group dropdown is hidden and key 251 becomes an item
                // lookup labelled "Item Name".
                case 1: // Item
                    // Hide the group dropdown
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = false;

                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Item Name";
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                        // In this handler, updateMasterName1QuaraNex is called only after the
                        // initial load, because it clears the typed text and StringValue.
                        masterName1Control.MasterType = MasterConstants.ITEM_MAST; // M_STK_ITEM
                        masterName1Control.RecType = 3;    // M_STK_ITEM
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(masterName1Control);
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // RepOpt carries the same pair as the control: ITEM_MAST with 3 here,
                        // IGRP_MAST with 4 for a group. The filter therefore matches the kind of
                        // master the user could pick.
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, false); // Hide classification radio option
                    setOptionVisibility(400, true); // Always show sub-analysis checkbox
                    break;

                case 2: // Item Group
                    // Show the group dropdown
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = true;

                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Select Group";
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                        masterName1Control.MasterType = MasterConstants.IGRP_MAST; // M_STK_GROUP
                        masterName1Control.RecType = 4;    // M_STK_GROUP
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(masterName1Control);
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, true); // Show classification radio option
                    setOptionVisibility(400, true); // Always show sub-analysis
                    break;

                // For the company the group dropdown stays visible, but no single master is
                // chosen. Key 251 is hidden and no lookup is rebound.
                case 3: // Company
                    // Show the group dropdown
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = true;

                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = false;
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, true); // Show classification radio option
                    setOptionVisibility(400, true); // Always show sub-analysis
                    break;
            }
        }

        /// <summary>
        /// Handles master choice change (1=Account, 2=Group, 3=All).
        /// Updates dependent master key 251 to the corresponding Ledger or Group selection,
        /// or hides it when "Account" is selected.
        /// </summary>
        private void handleInvRegisterMasterChsChange(int masterChs)
        {
            // Without the view model, nothing below runs, including the voucher-type test.
            if (_repOptionsVM == null)
                return;

            var masterName1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // tmpVchType is read once at the start; with RepOpt null it is taken as 0. The voucher
            // type only selects the RecType numbers, never the MasterType constants.
            int vchType = _repOptionsVM.RepOpt?.tmpVchType ?? 0;
            // Example: a MATERIAL_ISSUE or MATERIAL_RECEIPT voucher type gives RecType 103 for
            // ledgers and 203 for groups. Any other type gives 104 and 205.
            bool isPartyInvoice = (vchType == VoucherConstants.MATERIAL_ISSUE || vchType == VoucherConstants.MATERIAL_RECEIPT);

            // Dynamic RecTypes for Ledger
            int dynLedgerRecType = isPartyInvoice
                ? 103
                : 104;

            // Dynamic RecTypes for Group
            int dynGroupRecType = isPartyInvoice
                ? 203
                : 205;

            // Each case writes the same number to MasterRange and AccRange, and key 269 is shown
            // in all three. Account (1) and All (3) both store ACC_MAST with the ledger RecType,
            // but only All shows key 251 for choosing an account.
            switch (masterChs)
            {
                case 1: // Account
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = false; // Hide unused dependent control
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.AccRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // ledger
                        _repOptionsVM.RepOpt.tmpRecType1 = dynLedgerRecType;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(269, true);
                    break;

                // The group choice is the only one that uses dynGroupRecType. It is placed on the
                // control before the lookup is rebound and repeated in tmpRecType1, so lookup and
                // filter agree.
                case 2: // Group
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Select Group";
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                        masterName1Control.MasterType = MasterConstants.AGRP_MAST; // group
                        masterName1Control.RecType = dynGroupRecType;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(masterName1Control);
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.AccRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // group
                        _repOptionsVM.RepOpt.tmpRecType1 = dynGroupRecType;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(269, true);
                    break;

                // Despite its "All" label, this choice shows key 251 as "Select Account" with a
                // ledger lookup. It stores range 3 in both MasterRange and AccRange.
                case 3: // All
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Select Account";
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                        masterName1Control.MasterType = MasterConstants.ACC_MAST; // ledger
                        masterName1Control.RecType = dynLedgerRecType;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(masterName1Control);
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        _repOptionsVM.RepOpt.AccRange = 3;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // ledger
                        _repOptionsVM.RepOpt.tmpRecType1 = dynLedgerRecType;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(269, true);
                    break;
            }
        }

        /// <summary>
        /// Handles BCN master choice (1=Company, 2=Group, 3=Item).
        /// This controls the visibility and bindings of the dependent "Master" control (Key 251)
        /// and stores the choice in Int1.
        /// </summary>
        private void handleBCNStockMasterChsChange(int masterChs)
        {
            // Without the view model, neither Int1 nor key 251 changes.
            if (_repOptionsVM == null)
                return;

            var masterName1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (_repOptionsVM.RepOpt != null)
            {
                // dbMasterChs is the value saved to Int1, while the switch below still uses the
                // on-screen masterChs. Example: choice 3 on report 1122 stores 4, on any other
                // report it stores 3; choices 1 and 2 are stored unchanged.
                int dbMasterChs = masterChs;
                // Report 1122 stores the item choice as 4
                if (masterChs == 3 && _repOptionsVM.RepOpt.RepID == 1122)
                {
                    dbMasterChs = 4;
                }
                _repOptionsVM.RepOpt.Int1 = dbMasterChs;
            }

            // MasterRange runs opposite to the choice: Company 1 gives 3, Group 2 gives 2, Item 3
            // gives 1. Key 268 is hidden only for the item choice.
            switch (masterChs)
            {
                case 1: // Company
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = false;
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                    }

                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        // The company choice sets both tmp fields to 0, so no master type filter
                        // remains in RepOpt.
                        _repOptionsVM.RepOpt.tmpMasterType1 = 0;
                        _repOptionsVM.RepOpt.tmpRecType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, true);
                    break;

                case 2: // Group
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Specify the Group Name";
                        masterName1Control.MasterType = MasterConstants.IGRP_MAST; // M_STK_GROUP
                        masterName1Control.RecType = 4;    // M_STK_GROUP
                        
                        // Clearing the text and rebinding are grouped under one check.
                        // updateMasterName1QuaraNex clears StringValue again, so the first
                        // assignment matters only when no key 251 autocomplete exists.
                        if (!_isInitialLoad)
                        {
                            masterName1Control.StringValue = "";
                            updateMasterName1QuaraNex(masterName1Control);
                        }
                    }

                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST; // M_STK_GROUP
                        _repOptionsVM.RepOpt.tmpRecType1 = 4;    // M_STK_GROUP
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, true);
                    break;

                case 3: // Item
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Specify the Item Name";
                        masterName1Control.MasterType = MasterConstants.ITEM_MAST; // M_STK_ITEM
                        masterName1Control.RecType = 3;   // M_STK_ITEM
                        
                        if (!_isInitialLoad)
                        {
                            masterName1Control.StringValue = "";
                            updateMasterName1QuaraNex(masterName1Control);
                        }
                    }

                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST; // M_STK_ITEM
                        _repOptionsVM.RepOpt.tmpRecType1 = 3;  // M_STK_ITEM
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(268, false);
                    break;
            }
        }

        /// <summary>
        /// Helper method to instantiate the QuaraNex Master autocomplete bound to Key 251 control.
        /// </summary>
        private void updateMasterName1QuaraNex(RepOptionControlInfo masterName1Control)
        {
            // When the key 251 autocomplete has not been created, the whole method is skipped; the
            // caller's changes to the option control still stand.
            if (_masterName1QuaraNex != null)
            {
                // MasterType and RecType come from the option control, which is why every caller
                // assigns them before calling.
                _masterName1QuaraNex.MasterType = masterName1Control.MasterType;
                _masterName1QuaraNex.RecType = masterName1Control.RecType;
                // A new CBrHelp1 with MaxElmt 100 and ShowAllMasters false is built on each call.
                // It is kept in _masterName1BrHelp and handed to UpdateBrowse, so the field holds
                // the browse helper now in use.
                var newBrHelp = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = masterName1Control.RecType };
                _masterName1BrHelp = newBrHelp;
                _masterName1QuaraNex.UpdateBrowse(newBrHelp, true);

                // Bind popup listbox to the control
                var parentGrid = _masterName1QuaraNex.Parent as System.Windows.Controls.Grid;
                // The popup and its list box are looked up among the siblings in the
                // autocomplete's parent Grid. If the parent is not a Grid, the popup is not
                // rebound, but the browse update above still stands.
                if (parentGrid != null)
                {
                    System.Windows.Controls.Primitives.Popup? busyPopup = null;
                    System.Windows.Controls.ListBox? busyListBox = null;
                    // With several Popup children, busyPopup ends as the last popup. busyListBox
                    // comes from the last popup whose child is a Border holding a ListBox.
                    foreach (var child in parentGrid.Children)
                    {
                        if (child is System.Windows.Controls.Primitives.Popup popup)
                        {
                            busyPopup = popup;
                            if (popup.Child is System.Windows.Controls.Border border && border.Child is System.Windows.Controls.ListBox listBox)
                            {
                                busyListBox = listBox;
                            }
                        }
                    }
                    
                    // UpdateListBox is called only when both a popup and a list box were found.
                    if (busyListBox != null && busyPopup != null)
                    {
                        _masterName1QuaraNex.UpdateListBox(busyListBox, busyPopup);
                    }
                }
                
                // Text and StringValue are emptied last, so the field starts blank for the new
                // master definition. Every change handler except handleItemTaxChangeFilterChange
                // calls this only after the initial load, so restored text survives opening the
                // form.
                _masterName1QuaraNex.Text = "";
                masterName1Control.StringValue = "";
            }
        }

        /// <summary>
        /// Handles ItemTaxChng filter selection for Report 1130.
        /// Sets the item range and master definition for Key 252.
        /// </summary>
        private void handleItemTaxChangeFilterChange(string? selectedText)
        {
            // Both the view model and RepOpt are required; with either missing, ItemRange and the
            // type fields keep their values.
            if (_repOptionsVM?.RepOpt == null)
                return;

            var masterName2Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);

            // Matching is by exact, case-sensitive display text; null or any other text falls to
            // the last branch. Example: "One Item" gives ItemRange 3 with ITEM_MAST and RecType 3;
            // "Item Group" gives ItemRange 2 with IGRP_MAST and RecType 4.
            if (selectedText == "Item Group")
            {
                _repOptionsVM.RepOpt.ItemRange = 2;
                _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.IGRP_MAST; // M_STK_GROUP
                _repOptionsVM.RepOpt.tmpRecType2 = 4;    // M_STK_GROUP
                _repOptionsVM.RepOpt.strMasterName2 = "Select Item Group";
                if (masterName2Control != null)
                {
                    // updateMasterName2QuaraNex takes MasterType and RecType from the key 252
                    // control, not from the tmp fields set just above. Here it runs whether or not
                    // the form is still loading.
                    updateMasterName2QuaraNex(masterName2Control);
                }
            }
            else if (selectedText == "One Item")
            {
                _repOptionsVM.RepOpt.ItemRange = 3;
                _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.ITEM_MAST; // M_STK_ITEM
                _repOptionsVM.RepOpt.tmpRecType2 = 3;    // M_STK_ITEM
                _repOptionsVM.RepOpt.strMasterName2 = "Select Item";
                if (masterName2Control != null)
                {
                    updateMasterName2QuaraNex(masterName2Control);
                }
            }
            else
            {
                // Default to All Items
                _repOptionsVM.RepOpt.ItemRange = 1;
                // The last branch sets the group pair and its label in RepOpt but does not rebind
                // the lookup or change key 252.
                _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.IGRP_MAST;
                _repOptionsVM.RepOpt.tmpRecType2 = 4;
                _repOptionsVM.RepOpt.strMasterName2 = "Select Item Group";
            }
        }

        /// <summary>
        /// Helper method to instantiate the QuaraNex Master autocomplete bound to Key 252 control.
        /// </summary>
        private void updateMasterName2QuaraNex(RepOptionControlInfo masterName2Control)
        {
            // Called from handleCriticalLevelMCChsChange after the initial load and from
            // handleItemTaxChangeFilterChange. In both cases MasterType and RecType must already
            // be set on the key 252 control, and the method does nothing while
            // _masterName2QuaraNex is null.
            if (_masterName2QuaraNex != null)
            {
                _masterName2QuaraNex.MasterType = masterName2Control.MasterType;
                _masterName2QuaraNex.RecType = masterName2Control.RecType;
                // This mirrors updateMasterName1QuaraNex for key 252; the two must be kept in
                // step.
                var newBrHelp = new CBrHelp1 { MaxElmt = 100, ShowAllMasters = false, RecType = masterName2Control.RecType };
                _masterName2BrHelp = newBrHelp;
                _masterName2QuaraNex.UpdateBrowse(newBrHelp, true);

                // Bind popup listbox to the control
                var parentGrid = _masterName2QuaraNex.Parent as System.Windows.Controls.Grid;
                if (parentGrid != null)
                {
                    System.Windows.Controls.Primitives.Popup? busyPopup = null;
                    System.Windows.Controls.ListBox? busyListBox = null;
                    foreach (var child in parentGrid.Children)
                    {
                        if (child is System.Windows.Controls.Primitives.Popup popup)
                        {
                            busyPopup = popup;
                            if (popup.Child is System.Windows.Controls.Border border && border.Child is System.Windows.Controls.ListBox listBox)
                            {
                                busyListBox = listBox;
                            }
                        }
                    }
                    
                    if (busyListBox != null && busyPopup != null)
                    {
                        _masterName2QuaraNex.UpdateListBox(busyListBox, busyPopup);
                    }
                }
                
                _masterName2QuaraNex.Text = "";
                masterName2Control.StringValue = "";
            }
        }

        /// <summary>
        /// Handles master choice change (1=Account, 2=Group).
        /// Updates visibility of options 292, 600, 601 and dependent master (key 251).
        /// </summary>
        private void handleAmountRecPayMasterChsChange(int masterChs)
        {
            // Without the view model, neither key 251 nor keys 292, 600 and 601 change.
            if (_repOptionsVM == null)
                return;

            var masterName1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // This handler never checks _isInitialLoad and writes nothing to RepOpt; it changes
            // only key 251 and the visibility of keys 292, 600 and 601. A value other than 1 or 2
            // changes nothing.
            switch (masterChs)
            {
                case 1: // Account
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = false;
                        // The key 251 text is cleared here even while the form is first loading.
                        masterName1Control.StringValue = "";
                    }
                    setOptionVisibility(292, true);
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    break;

                // For a group, key 292 depends on the report: with RepID 200 it stays visible, for
                // any other report or with RepOpt null it is hidden.
                case 2: // Group
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = true;
                        masterName1Control.Label = "Specify the Group Name";
                        masterName1Control.MasterType = MasterConstants.AGRP_MAST; // M_ACC_GROUP
                        masterName1Control.RecType = 2;    // M_ACC_GROUP
                    }
                    // 600/601 are hidden for groups; 292 stays only for report 200.
                    setOptionVisibility(292, _repOptionsVM.RepOpt != null && _repOptionsVM.RepOpt.RepID == 200);
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    break;
            }
        }

        /// <summary>
        /// Handles account range change (1=All Accounts, 2=Group Summary) for reports 2330/2340.
        /// Updates visibility and binding of the dependent master control Key 251.
        /// </summary>
        private void handleTrialBalanceAccountRangeChange(int accRange)
        {
            // Without the view model, CustomAction4Value, MasterRange and the dependent keys all
            // keep their values.
            if (_repOptionsVM == null)
                return;

            var masterName1Control = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            if (_repOptionsVM.RepOpt != null)
            {
                // The range is saved in CustomAction4Value first, for any value, including ones
                // the switch does not handle.
                _repOptionsVM.RepOpt.CustomAction4Value = accRange;
            }

            // With RepOpt null, isMini defaults to true and isReg to false. A stored 0 is not
            // replaced by the default here, so CustomAction1Value 0 counts as not mini.
            bool isMini = (_repOptionsVM.RepOpt?.CustomAction1Value ?? 1) == 1;
            bool isReg = (_repOptionsVM.RepOpt?.CustomAction3Value ?? 1) == 2;
            // Example: CustomAction1Value 1 with CustomAction3Value 2 is the migration case, where
            // MasterRange is fixed at 2 and the chosen range goes to Int2. With CustomAction3Value
            // 1, the range goes straight into MasterRange, so Group Summary gives MasterRange 2
            // either way.
            bool isMigrationScenario = isMini && isReg;

            switch (accRange)
            {
                case 1: // All Accounts
                    if (masterName1Control != null)
                    {
                        masterName1Control.IsVisible = false;
                        if (!_isInitialLoad)
                            masterName1Control.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        if (isMigrationScenario)
                        {
                            _repOptionsVM.RepOpt.MasterRange = 2;
                            _repOptionsVM.RepOpt.Int2 = accRange;
                        }
                        else
                        {
                            _repOptionsVM.RepOpt.MasterRange = accRange;
                        }
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Show options 292, 600, 601 and 584
                    setOptionVisibility(292, true);
                    // Keys 292, 600, 601 and 584 always move as a set: all shown for All Accounts,
                    // all hidden for Group Summary.
                    setOptionVisibility(600, true);
                    setOptionVisibility(601, true);
                    setOptionVisibility(584, true);
                    break;

                case 2: // Group Summary
                    if (masterName1Control != null)
                    {
                        // The group lookup is defined before it is rebound, and the control is
                        // made visible last.
                        masterName1Control.Label = "Specify the Group Name";
                        masterName1Control.MasterType = MasterConstants.AGRP_MAST; // M_ACC_GROUP
                        masterName1Control.RecType = 2;    // M_ACC_GROUP
                        if (!_isInitialLoad)
                        {
                            masterName1Control.StringValue = "";
                            updateMasterName1QuaraNex(masterName1Control);
                        }
                        masterName1Control.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        if (isMigrationScenario)
                        {
                            _repOptionsVM.RepOpt.MasterRange = 2;
                            _repOptionsVM.RepOpt.Int2 = accRange;
                        }
                        else
                        {
                            _repOptionsVM.RepOpt.MasterRange = accRange;
                        }
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // M_ACC_GROUP
                        _repOptionsVM.RepOpt.tmpRecType1 = 2;    // M_ACC_GROUP
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Hide options 292, 600, 601 and 584
                    setOptionVisibility(292, false);
                    setOptionVisibility(600, false);
                    setOptionVisibility(601, false);
                    setOptionVisibility(584, false);
                    break;
            }
        }

        /// <summary>
        /// Handles balance type change (1/2) for reports 2330 and 2340.
        /// Updates visibility of options 702 and 165 and resets format flags for type 2.
        /// </summary>
        private void handleTrialBalanceBalanceTypeChange(int balanceType)
        {
            // Both the view model and RepOpt are required; with either missing, no flag or
            // visibility changes.
            if (_repOptionsVM?.RepOpt == null)
                return;

            // The balance type is stored in CustomAction2Value and as tmpOpTrial, which is true
            // only for type 2.
            _repOptionsVM.RepOpt.CustomAction2Value = balanceType;
            bool isTypeOld = balanceType == 2;
            _repOptionsVM.RepOpt.tmpOpTrial = isTypeOld;

            // 702 is hidden for balance type 2
            setOptionVisibility(702, !isTypeOld);

            // Full Details is cleared when switching to balance type 2
            if (isTypeOld)
            {
                // Resetting CustomAction3Value to 1 also makes isReg below false for type 2,
                // because isReg reads the value just reset.
                _repOptionsVM.RepOpt.CustomAction3Value = 1; // Reset xlFormat
                _repOptionsVM.RepOpt.FullDet = false;        // Clear fulldet
            }

            // A CustomAction1Value of 0 or less is read as 1, and CustomAction3Value is defaulted
            // the same way. Example: CustomAction1Value 0 and CustomAction3Value 2 with balance
            // type 1 give actionType 1, isMini true and isReg true.
            int actionType = _repOptionsVM.RepOpt.CustomAction1Value > 0 ? _repOptionsVM.RepOpt.CustomAction1Value : 1;
            bool isMini = (actionType == 1);
            bool isReg = ((_repOptionsVM.RepOpt.CustomAction3Value > 0 ? _repOptionsVM.RepOpt.CustomAction3Value : 1) == 2);

            setOptionVisibility(165, isMini);
            // Keys 702 and 165 are set before updateTrialBalanceOptionsForFormat is called. It
            // receives the defaulted action type and the regular flag worked out above.
            updateTrialBalanceOptionsForFormat(actionType, isReg);
        }
    }
}
