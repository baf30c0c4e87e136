/*
 * Reconfigures the report-options dialog when the user changes the master choice (masterChs) for
 * five report kinds: the BillsRecPay, BatchWiseStock, InvRegister, BCNStock and SubLedger
 * handlers. Each handler looks up option controls in _viewModel.OptionControls by OptionId and
 * reworks the control with id 251, setting its label, lookup MasterType, RecType and visibility.
 * It then writes the same choice into _viewModel.RepOpt through MasterRange, tmpMasterType1 and
 * tmpRecType1, and shows or hides related options through setOptionVisibility. Every handler reads
 * the shared _isInitialLoad flag. While that flag is set, values already held in the control and
 * in RepOpt are kept. After it clears, a scope change wipes the chosen master.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Controls;
using Controller;
using Presentation.ViewModels.Reports;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Switches the BillsRecPay options between three scopes: 1 is a single account, 2 is an
        /// account group and 3 leaves the master unspecified. The switch sets a visibility pattern
        /// for thirteen options. After it, the final checks can hide five more options. Those
        /// checks run even when masterChs matches no case.
        /// </summary>
        private void handleBillsRecPayMasterChsChange(int masterChs, RepOptionControlInfo customAction2Control)
        {
            // A missing option makes FirstOrDefault return null, and each later use is guarded
            // against that. If OptionControls itself is null, every lookup is null. Then only the
            // RepOpt writes and the setOptionVisibility calls take effect.
            RepOptionControlInfo accControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            RepOptionControlInfo filterAllAcc = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 292);
            RepOptionControlInfo considerVoucher = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 124);
            RepOptionControlInfo openPrevBills = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            RepOptionControlInfo ignoreZeroOs = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 600);
            RepOptionControlInfo showLedgerSumm = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 601);
            RepOptionControlInfo summAsOpen = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 407);
            RepOptionControlInfo showDayBill = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
            RepOptionControlInfo showCrDrSeparately = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 401);
            RepOptionControlInfo showPrimaryDetail = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 405);
            RepOptionControlInfo ignoreUnMapped = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 141);
            RepOptionControlInfo extraOption139 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 139);
            RepOptionControlInfo extraOption165 = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 165);

            switch (masterChs)
            {
                case 1:
                    // In scope 1 the custom-action control is hidden and its IntValue is forced to
                    // 1. This matches the default of 1 that is read for CustomAction2Value after
                    // the switch.
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = false;
                        customAction2Control.IntValue = 1;
                    }
                    if (accControl != null)
                    {
                        accControl.IsVisible = true;
                        accControl.Label = "Select Account";
                        // During the initial load the text is left alone, so a value already in
                        // the control survives the first setup. A later scope change clears it.
                        if (!_isInitialLoad)
                            accControl.StringValue = "";
                        accControl.MasterType = MasterConstants.ACC_MAST;
                        // When CompSettings.BillByBillForAllAcc is true the RecType is 104,
                        // otherwise 111. The same expression feeds tmpRecType1 below, so the
                        // control and RepOpt agree only while both are changed together.
                        accControl.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 104 : 111;
                        // The call comes after MasterType, RecType and the cleared text are
                        // assigned, so updateMasterName1QuaraNex receives the control in its new
                        // state. It is skipped while _isInitialLoad is set.
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(accControl);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        // ShowVal is set to false only in this scope. Cases 2 and 3 do not set it
                        // back.
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.ShowVal = false;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 104 : 111;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    // Scope 1 shows options 400, 401 and 405 and hides the group-related ones.
                    // Bool7 is set true only here, and the other scopes reset it to false.
                    if (filterAllAcc != null) filterAllAcc.IsVisible = false;
                    if (considerVoucher != null) considerVoucher.IsVisible = false;
                    if (openPrevBills != null) openPrevBills.IsVisible = false;
                    if (ignoreZeroOs != null) ignoreZeroOs.IsVisible = false;
                    if (showLedgerSumm != null) showLedgerSumm.IsVisible = false;
                    if (summAsOpen != null) summAsOpen.IsVisible = false;
                    if (showDayBill != null) showDayBill.IsVisible = true;
                    if (showCrDrSeparately != null) showCrDrSeparately.IsVisible = true;
                    if (showPrimaryDetail != null) showPrimaryDetail.IsVisible = true;
                    if (ignoreUnMapped != null) ignoreUnMapped.IsVisible = false;
                    if (extraOption139 != null) extraOption139.IsVisible = false;
                    if (extraOption165 != null) extraOption165.IsVisible = false;
                    if (_viewModel?.RepOpt != null) _viewModel.RepOpt.Bool7 = true;
                    break;
                case 2:
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = true;
                    if (accControl != null)
                    {
                        // Case 2 sets ShowAsDropdown and HasBrowseButton, but case 1 never resets
                        // them. After a switch from 2 back to 1 the control keeps the
                        // browse-button style.
                        accControl.ShowAsDropdown = false;
                        accControl.HasBrowseButton = true;
                        accControl.IsVisible = true;
                        accControl.Label = "Select Group";
                        if (!_isInitialLoad)
                            accControl.StringValue = "";
                        accControl.MasterType = MasterConstants.AGRP_MAST;
                        // The group lookup uses 205 when BillByBillForAllAcc is true, otherwise
                        // 204. tmpRecType1 repeats the choice below.
                        accControl.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 205 : 204;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(accControl);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 205 : 204;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    if (filterAllAcc != null) filterAllAcc.IsVisible = true;
                    if (considerVoucher != null) considerVoucher.IsVisible = true;
                    // openPrevBills is shown only when considerVoucher exists and its BoolValue is
                    // true. A missing considerVoucher yields false through ?? and hides it. The
                    // value is read once, at the time of this call.
                    if (openPrevBills != null) openPrevBills.IsVisible = considerVoucher?.BoolValue ?? false;
                    if (ignoreZeroOs != null) ignoreZeroOs.IsVisible = true;
                    if (showLedgerSumm != null) showLedgerSumm.IsVisible = true;
                    if (summAsOpen != null) summAsOpen.IsVisible = true;
                    if (showDayBill != null) showDayBill.IsVisible = false;
                    if (showCrDrSeparately != null) showCrDrSeparately.IsVisible = false;
                    if (showPrimaryDetail != null) showPrimaryDetail.IsVisible = false;
                    if (ignoreUnMapped != null) ignoreUnMapped.IsVisible = true;
                    if (extraOption139 != null) extraOption139.IsVisible = true;
                    if (extraOption165 != null) extraOption165.IsVisible = true;
                    if (_viewModel?.RepOpt != null) _viewModel.RepOpt.Bool7 = false;
                    break;
                // Scope 3 hides control 251 but changes neither its MasterType and RecType nor
                // RepOpt.tmpMasterType1 and tmpRecType1. Those keep whatever the previous scope
                // left.
                case 3:
                    if (customAction2Control != null)
                        customAction2Control.IsVisible = true;
                    if (accControl != null)
                    {
                        accControl.IsVisible = false;
                        if (!_isInitialLoad)
                            accControl.StringValue = "";
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    if (filterAllAcc != null) filterAllAcc.IsVisible = true;
                    if (considerVoucher != null) considerVoucher.IsVisible = true;
                    if (openPrevBills != null) openPrevBills.IsVisible = considerVoucher?.BoolValue ?? false;
                    if (ignoreZeroOs != null) ignoreZeroOs.IsVisible = true;
                    if (showLedgerSumm != null) showLedgerSumm.IsVisible = true;
                    if (summAsOpen != null) summAsOpen.IsVisible = true;
                    if (showDayBill != null) showDayBill.IsVisible = false;
                    if (showCrDrSeparately != null) showCrDrSeparately.IsVisible = false;
                    if (showPrimaryDetail != null) showPrimaryDetail.IsVisible = false;
                    if (ignoreUnMapped != null) ignoreUnMapped.IsVisible = true;
                    if (extraOption139 != null) extraOption139.IsVisible = true;
                    if (extraOption165 != null) extraOption165.IsVisible = true;
                    if (_viewModel?.RepOpt != null) _viewModel.RepOpt.Bool7 = false;
                    break;
            }

            // Option 269 is shown after every call, whatever masterChs is.
            setOptionVisibility(269, true);

            // The value falls back to 1 when _viewModel or RepOpt is null, which keeps the
            // sundries-wise check below off.
            int ca2BillsRecPay = _viewModel?.RepOpt?.CustomAction2Value ?? 1;
            // For example, masterChs 2 with CustomAction2Value 2 gives true, and five options are
            // hidden. masterChs 1 with any value gives false. An unmatched masterChs such as 4
            // with value 2 also gives true.
            bool sundriesWiseDetailActive = masterChs != 1 && ca2BillsRecPay == 2;
            setOptionVisibility(402, !sundriesWiseDetailActive);
            // Option 407 is the summAsOpen control that cases 2 and 3 just made visible. This call
            // overrides that whenever the sundries-wise detail is active.
            setOptionVisibility(407, !sundriesWiseDetailActive);
            setOptionVisibility(154, !sundriesWiseDetailActive);
            setOptionVisibility(105, !sundriesWiseDetailActive);
            setOptionVisibility(104, !sundriesWiseDetailActive);
        }

        /// <summary>
        /// Switches the batch-wise stock options between a single item (1), an item group (2) and
        /// all items (3). Control 251 and RepOpt are kept in step, and options 268 and 400 are
        /// adjusted. An unmatched masterChs changes nothing.
        /// </summary>
        private void handleBatchWiseStockMasterChsChange(int masterChs, RepOptionControlInfo customAction2Control)
        {
            // With no view model the method returns before any control or RepOpt value is touched.
            if (_viewModel == null) return;

            // Get "Item Name" control
            var itemNameControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (masterChs)
            {
                case 1: // Selected Item
                    // Scope 1 only hides the custom-action control. Unlike the BillsRecPay
                    // handler, it does not reset the control's IntValue.
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = false;
                    }
                    if (itemNameControl != null)
                    {
                        itemNameControl.IsVisible = true;
                        itemNameControl.Label = "Item Name";
                        if (!_isInitialLoad)
                            itemNameControl.StringValue = "";
                        itemNameControl.MasterType = MasterConstants.ITEM_MAST;
                        // Items use RecType 3 and groups use RecType 4. tmpRecType1 gets the same
                        // number as the control in each case.
                        itemNameControl.RecType = 3;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(itemNameControl);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }

                    // Option 268 is hidden only when a single item is chosen. Option 400 is shown
                    // in all three scopes.
                    setOptionVisibility(268, false);
                    setOptionVisibility(400, true);
                    break;

                case 2: // Selected Group
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }
                    if (itemNameControl != null)
                    {
                        itemNameControl.IsVisible = true;
                        itemNameControl.Label = "Select Group";
                        if (!_isInitialLoad)
                            itemNameControl.StringValue = "";
                        itemNameControl.MasterType = MasterConstants.IGRP_MAST;
                        itemNameControl.RecType = 4;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(itemNameControl);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }

                    setOptionVisibility(268, true);
                    setOptionVisibility(400, true);
                    break;

                case 3: // All Items
                    if (customAction2Control != null)
                    {
                        customAction2Control.IsVisible = true;
                    }
                    if (itemNameControl != null)
                    {
                        // All-items scope hides the lookup but leaves its MasterType and RecType
                        // and RepOpt's tmp types from the previous scope.
                        itemNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                            itemNameControl.StringValue = "";
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }

                    setOptionVisibility(268, true);
                    setOptionVisibility(400, true);
                    break;
            }
        }
        /// <summary>
        /// Configures the invoice-register lookup for three scopes and sets AccRange to the same
        /// number as MasterRange in each. Both lookup rec types depend on the voucher type already
        /// stored in RepOpt.tmpVchType, so that value must be set before this runs.
        /// </summary>
        private void handleInvRegisterMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;

            // Get "Account Name" control
            var accName1Control = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Determine tmpVchType based on voucher type selection
            int vcType = _viewModel.RepOpt?.tmpVchType ?? 0;
            // isSales is false only for voucher types 11 and 4. A missing RepOpt gives 0 and
            // counts as true.
            bool isSales = vcType != 11 && vcType != 4;

            // For example, tmpVchType 4 gives 103 and 203, while tmpVchType 0 or 9 gives 104 and
            // 205. The first number serves account lookups and the second group lookups.
            int tmpRecType1 = isSales ? 104 : 103;
            int tmpRecType2 = isSales ? 205 : 203;

            switch (masterChs)
            {
                case 1:
                    // Scope 1 hides control 251 and leaves its label and lookup type as they were.
                    // updateMasterName1QuaraNex is not called. RepOpt still records an account
                    // master with tmpRecType1.
                    if (accName1Control != null)
                    {
                        accName1Control.IsVisible = false;
                        if (!_isInitialLoad)
                            accName1Control.StringValue = "";
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.AccRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // AccountMast
                        _viewModel.RepOpt.tmpRecType1 = tmpRecType1;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    setOptionVisibility(269, true);
                    break;

                case 2: // Selected Group
                    if (accName1Control != null)
                    {
                        // The group scope relabels the lookup and points it at the account-group
                        // master with the second rec type.
                        accName1Control.IsVisible = true;
                        accName1Control.Label = "Select Group";
                        if (!_isInitialLoad)
                            accName1Control.StringValue = "";
                        accName1Control.MasterType = MasterConstants.AGRP_MAST; // AccGroup
                        accName1Control.RecType = tmpRecType2;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(accName1Control);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.AccRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // AccGroup
                        _viewModel.RepOpt.tmpRecType1 = tmpRecType2;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    setOptionVisibility(269, true);
                    break;

                case 3:
                    if (accName1Control != null)
                    {
                        // Scope 3 reuses the visible lookup for a single account with the first
                        // rec type, the same master type that scope 1 records in RepOpt.
                        accName1Control.IsVisible = true;
                        accName1Control.Label = "Select Account";
                        if (!_isInitialLoad)
                            accName1Control.StringValue = "";
                        accName1Control.MasterType = MasterConstants.ACC_MAST; // AccountMast
                        accName1Control.RecType = tmpRecType1;
                        if (!_isInitialLoad)
                            updateMasterName1QuaraNex(accName1Control);
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        _viewModel.RepOpt.AccRange = 3;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST; // AccountMast
                        _viewModel.RepOpt.tmpRecType1 = tmpRecType1;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    // Option 269 is shown in every matched scope. An unmatched masterChs returns
                    // with nothing changed.
                    setOptionVisibility(269, true);
                    break;
            }
        }

        /// <summary>
        /// Configures the BCN stock options. masterChs does not map directly onto MasterRange:
        /// choice 1 gives range 3 with zero master and rec types, choice 2 gives range 2 for item
        /// groups, and choice 4 gives range 1 for a single item. Choice 3 changes nothing in the
        /// switch.
        /// </summary>
        private void handleBCNStockMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;

            var itemNameControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Int1 is written before the switch, so it records the raw choice for every value.
            // This includes 3 and values that no case handles.
            if (_viewModel.RepOpt != null)
                _viewModel.RepOpt.Int1 = masterChs;

            switch (masterChs)
            {
                case 1:
                    // Choice 1 hides the lookup. It also sets tmpMasterType1 and tmpRecType1 to 0,
                    // so no master type carries over from an earlier choice.
                    if (itemNameControl != null)
                    {
                        itemNameControl.IsVisible = false;
                        if (!_isInitialLoad)
                            itemNameControl.StringValue = "";
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        _viewModel.RepOpt.tmpMasterType1 = 0;
                        _viewModel.RepOpt.tmpRecType1 = 0;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    // Option 268 is shown for choices 1 and 2 and hidden only for the single-item
                    // choice 4.
                    setOptionVisibility(268, true);
                    break;

                case 2:
                    if (itemNameControl != null)
                    {
                        itemNameControl.IsVisible = true;
                        // The label and lookup type are set even during the first load. Only the
                        // text reset and the quaranex update wait until the load has finished.
                        itemNameControl.Label = "Specify the Group Name";
                        itemNameControl.MasterType = MasterConstants.IGRP_MAST;
                        itemNameControl.RecType = 4;
                        if (!_isInitialLoad)
                        {
                            itemNameControl.StringValue = "";
                            updateMasterName1QuaraNex(itemNameControl);
                        }
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.IGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 4;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    setOptionVisibility(268, true);
                    break;

                case 3:
                    break;

                case 4:
                    if (itemNameControl != null)
                    {
                        itemNameControl.IsVisible = true;
                        // Like choice 2, the single-item choice sets its label and lookup type
                        // even during the first load. Item lookups use RecType 3, against 4 for
                        // groups.
                        itemNameControl.Label = "Specify the Item Name";
                        itemNameControl.MasterType = MasterConstants.ITEM_MAST;
                        itemNameControl.RecType = 3;
                        if (!_isInitialLoad)
                        {
                            itemNameControl.StringValue = "";
                            updateMasterName1QuaraNex(itemNameControl);
                        }
                    }
                    if (_viewModel?.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ITEM_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    setOptionVisibility(268, false);
                    break;
            }
        }

        /// <summary>
        /// Configures the sub-ledger lookup for four scopes. Choice 1 is an account with RecType
        /// 107 and range 1, choice 2 is an account group with RecType 2, choice 3 hides the lookup,
        /// and choice 4 is an account with RecType 1 and range 4. Unmatched values change nothing.
        /// </summary>
        private void handleSubLedgerMasterChsChange(int masterChs)
        {
            var accControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            switch (masterChs)
            {
                case 1:
                    if (accControl != null)
                    {
                        accControl.IsVisible = true;
                        // Each visible scope sets ShowAsDropdown false and HasBrowseButton true,
                        // so the browse style holds whichever visible scope comes last.
                        accControl.ShowAsDropdown = false;
                        accControl.HasBrowseButton = true;
                        accControl.Label = "Select Account";
                        accControl.MasterType = MasterConstants.ACC_MAST;
                        // The control's RecType and RepOpt.tmpRecType1 must carry the same number.
                        // For choice 1 that number is 107.
                        accControl.RecType = 107;
                        if (!_isInitialLoad)
                        {
                            accControl.StringValue = "";
                            updateMasterName1QuaraNex(accControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 107;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    break;

                case 2:
                    if (accControl != null)
                    {
                        accControl.IsVisible = true;
                        accControl.ShowAsDropdown = false;
                        accControl.HasBrowseButton = true;
                        accControl.Label = "Select Group";
                        accControl.MasterType = MasterConstants.AGRP_MAST;
                        // The group scope uses RecType 2, mirrored in tmpRecType1 below.
                        accControl.RecType = 2;
                        if (!_isInitialLoad)
                        {
                            accControl.StringValue = "";
                            updateMasterName1QuaraNex(accControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 2;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    break;

                case 3:
                    if (accControl != null)
                    {
                        // Scope 3 hides the lookup but keeps its MasterType and RecType. RepOpt's
                        // tmp types also stay at what the previous scope set.
                        accControl.IsVisible = false;
                        if (!_isInitialLoad)
                            accControl.StringValue = "";
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    break;

                case 4:
                    if (accControl != null)
                    {
                        accControl.IsVisible = true;
                        accControl.ShowAsDropdown = false;
                        accControl.HasBrowseButton = true;
                        accControl.Label = "Select Account";
                        accControl.MasterType = MasterConstants.ACC_MAST;
                        // Choice 4 is also an account lookup but with RecType 1. MasterRange
                        // becomes 4 here, the only handler in this group that stores that range.
                        accControl.RecType = 1;
                        if (!_isInitialLoad)
                        {
                            accControl.StringValue = "";
                            updateMasterName1QuaraNex(accControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 4;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 1;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0L;
                        }
                    }
                    break;
            }
        }
    }
}
