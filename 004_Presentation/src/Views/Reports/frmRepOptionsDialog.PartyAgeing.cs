/*
 * Reconfigures the report options dialog when the master-choice combo box changes, for four
 * reports: PDC details or summary, ageing, unbilled parties and party cash summary. Each handler
 * looks up option controls by numeric OptionId in the view model's OptionControls. It then sets
 * their visibility, label, MasterType and RecType, and writes matching settings such as CsrName,
 * RepID, MasterRange and the tmp master fields into RepOpt. All four read the shared
 * _isInitialLoad flag: while it is set, existing picks are kept so restored values survive; after
 * that, each change clears the picked name and code. The handlers return nothing and act only by
 * changing the shared view model state.
 */
using System.Linq;
using System.Windows;
using Controller;
using Presentation.ViewModels.Reports;
using Controller.Constants;

using Constants = Controller.Constants;
namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// PDC Details: Cascade Visible fields based on MasterChs ComboBox
        /// </summary>
        /// <param name="masterChs">1=PDC Details, 2=PDC Summary</param>
        private void handlePDCDetailsMasterChsChange(int masterChs)
        {
            // Returns before any lookup when there is no view model, so the dialog is left exactly
            // as it was.
            if (_viewModel == null) return;

            // Get bank account control (Option ID 251)
            var bankControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Only 1 and 2 are handled; any other value matches no case and leaves every control
            // and RepOpt unchanged. The bank lookup yields null both when OptionControls is null
            // and when no control carries OptionId 251, which is why each branch guards it.
            switch (masterChs)
            {
                case 1: // PDC Details
                    // Show Bank Account selector
                    if (bankControl != null)
                    {
                        // Label, MasterType and RecType are assigned before the clearing step
                        // below, so the control already holds the account lookup settings
                        // (ACC_MAST, rec type 108) when updateMasterName1QuaraNex runs.
                        bankControl.Label = "Bank Name";
                        bankControl.MasterType = MasterConstants.ACC_MAST; // Account type
                        bankControl.RecType = 108;
                        // On the initial load the saved bank pick is kept; on a later switch it is
                        // emptied, so a bank chosen under one mode does not carry into the other.
                        if (!_isInitialLoad)
                        {
                            bankControl.StringValue = "";
                            // This runs after StringValue is emptied, so the quaranex is rebuilt
                            // from the cleared value rather than the previous pick.
                            updateMasterName1QuaraNex(bankControl);
                        }
                        // Visibility is switched on last, after the lookup settings and any
                        // clearing are already in place.
                        bankControl.IsVisible = true;
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        // RepID is written both to RepOpt and to the view model's own RepID so the
                        // two stay equal; switching to summary later sets both to 64.
                        _viewModel.RepOpt.CsrName = "CSR_PDCDet";
                        _viewModel.RepOpt.RepID = 65;
                        _viewModel.RepID = 65;
                        _viewModel.RepOpt.Caption = "PDC DETAILS";
                        _viewModel.RepOpt.RepTitle = "PDC DETAILS";
                        _viewModel.RepOpt.Bool1 = true;
                        _viewModel.RepOpt.SmallFont = true;
                        _viewModel.RepOpt.ApplyEffects = true;
                        _viewModel.RepOpt.lvwAllowSorting = true;
                        // tmpMasterType1 and tmpRecType1 are given the same values as the bank
                        // control's MasterType and RecType, so the stored report settings match
                        // the visible selector.
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 108;
                        if (!_isInitialLoad)
                        {
                            // MasterName1 and tmpMasterCode1 are cleared together, so the stored
                            // name and its code cannot point at a different bank than the emptied
                            // selector shows.
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                        // Details leaves only the account-voucher custom columns unblocked; the
                        // summary branch sets all three block flags to true.
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn = false;
                    }
                    // Options 665 and 269 are both passed to setOptionVisibility as visible here;
                    // the summary branch passes 665 as hidden but does not touch 269.
                    setOptionVisibility(665, true);
                    setOptionVisibility(269, true);
                    break;

                case 2: // PDC Summary
                    // Hide Bank Account selector
                    if (bankControl != null)
                    {
                        // In summary mode the bank selector is hidden and, unlike in details mode,
                        // updateMasterName1QuaraNex is not called after its value is cleared.
                        bankControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            bankControl.StringValue = "";
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_PDCSum";
                        _viewModel.RepOpt.RepID = 64;
                        _viewModel.RepID = 64;
                        _viewModel.RepOpt.Caption = "PDC Summary";
                        _viewModel.RepOpt.RepTitle = "PDC Summary";
                        _viewModel.RepOpt.Bool1 = false;
                        _viewModel.RepOpt.SmallFont = false;
                        _viewModel.RepOpt.ApplyEffects = false;
                        _viewModel.RepOpt.lvwAllowSorting = true;
                        // tmpMasterType1 and tmpRecType1 are not written in this branch, so they
                        // keep whatever the details branch or an earlier state left in them.
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                        _viewModel.RepOpt.BlockItemMastInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockInvVchInReportForCustomColumn = true;
                        _viewModel.RepOpt.BlockAccVchInReportForCustomColumn = true;
                    }
                    setOptionVisibility(665, false);
                    break;
            }
        }

        /// <summary>
        /// Ageing: Cascade Visible fields based on MasterChs ComboBox
        /// </summary>
        /// <param name="masterChs">1=Account, 2=Group, 3=All</param>
        private void handleAgeingMasterChsChange(int masterChs)
        {
            // Get controls by OptionId
            var accountControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            // Each lookup returns the first control with that OptionId, or null when the list is
            // missing or has no such option. Every use below is null-guarded, so an option absent
            // from this report's layout is simply skipped.
            var groupControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 292);
            var showBillsControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 124);
            var showBrokersControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            var brokerNameControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 120);
            var monthWiseControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            var overdueStartControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 600);
            var baseDateControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 601);
            var nonRefundableControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 269);
            var outstandingAsOfControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 139);
            var sundryControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
            var ledgerGuaranteeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 154);
            var advancesControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 104);

            // Values other than 1, 2 or 3 change nothing. Case 3 uses the same CsrName and RepID
            // as case 2, and differs only in MasterRange and in hiding the selector.
            switch (masterChs)
            {
                case 1: // Single account
                    // Show account name selector
                    if (accountControl != null)
                    {
                        accountControl.IsVisible = true;
                        accountControl.Label = "Select Account";
                        accountControl.MasterType = MasterConstants.ACC_MAST;
                        // The rec type depends on the company setting BillByBillForAllAcc: 1 when
                        // it is on, 111 when it is off. For example, with the setting off, both
                        // this control and tmpRecType1 below get 111.
                        accountControl.RecType = Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        if (!_isInitialLoad)
                        {
                            accountControl.StringValue = "";
                            updateMasterName1QuaraNex(accountControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_Ageing";
                        // Unlike the PDC handler, this one sets RepID only on RepOpt and leaves
                        // the view model's own RepID untouched.
                        _viewModel.RepOpt.RepID = 204;
                        // MasterRange takes the combo value itself in each case: 1 here, 2 for
                        // group, 3 for all.
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Account specific fields
                    if (sundryControl != null) sundryControl.IsVisible = true;
                    // Sundry, ledger guarantee and advances (400, 154, 104) are shown only in
                    // single-account mode and hidden in both other cases.
                    if (ledgerGuaranteeControl != null) ledgerGuaranteeControl.IsVisible = true;
                    if (advancesControl != null) advancesControl.IsVisible = true;

                    // Hide group specific fields
                    if (groupControl != null) groupControl.IsVisible = false;
                    if (showBillsControl != null) showBillsControl.IsVisible = false;
                    if (showBrokersControl != null) showBrokersControl.IsVisible = false;
                    // Broker name visibility follows only the company Brokers setting, the same in
                    // all three cases.
                    if (brokerNameControl != null) brokerNameControl.IsVisible = Constants.CompSettings.Brokers;
                    // Month-wise needs both the Brokers setting and a ticked broker-name option.
                    // If the broker-name control is absent, ?? false hides it; for example,
                    // Brokers on but no option 120 gives false.
                    if (monthWiseControl != null) monthWiseControl.IsVisible = Constants.CompSettings.Brokers && (brokerNameControl?.BoolValue ?? false);
                    // Overdue start, base date, non-refundable and outstanding-as-of (600, 601,
                    // 269, 139) are hidden for a single account and shown for group and all.
                    if (overdueStartControl != null) overdueStartControl.IsVisible = false;
                    if (baseDateControl != null) baseDateControl.IsVisible = false;
                    if (nonRefundableControl != null) nonRefundableControl.IsVisible = false;
                    if (outstandingAsOfControl != null) outstandingAsOfControl.IsVisible = false;
                    break;

                case 2: // Account group
                    // Show group name selector
                    if (accountControl != null)
                    {
                        accountControl.IsVisible = true;
                        accountControl.Label = "Group Name";
                        accountControl.MasterType = MasterConstants.AGRP_MAST;
                        // Group mode switches the lookup to AGRP_MAST, with rec type 2 when
                        // BillByBillForAllAcc is on and 204 when it is off, mirrored into
                        // tmpRecType1 below.
                        accountControl.RecType = Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            accountControl.StringValue = "";
                            updateMasterName1QuaraNex(accountControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_AgeingSum";
                        _viewModel.RepOpt.RepID = 205;
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Hide account specific fields
                    if (sundryControl != null) sundryControl.IsVisible = false;
                    if (ledgerGuaranteeControl != null) ledgerGuaranteeControl.IsVisible = false;
                    if (advancesControl != null) advancesControl.IsVisible = false;

                    // Show group specific fields
                    if (groupControl != null) groupControl.IsVisible = true;
                    if (overdueStartControl != null) overdueStartControl.IsVisible = true;
                    if (baseDateControl != null) baseDateControl.IsVisible = true;
                    if (nonRefundableControl != null) nonRefundableControl.IsVisible = true;
                    if (outstandingAsOfControl != null) outstandingAsOfControl.IsVisible = true;
                    if (showBillsControl != null) showBillsControl.IsVisible = true;
                    // Show brokers follows the value of show bills at the moment of the switch;
                    // show bills is made visible just before it, so a ticked show-bills option
                    // brings show brokers along.
                    if (showBrokersControl != null) showBrokersControl.IsVisible = showBillsControl?.BoolValue ?? false;
                    if (brokerNameControl != null) brokerNameControl.IsVisible = Constants.CompSettings.Brokers;
                    if (monthWiseControl != null) monthWiseControl.IsVisible = Constants.CompSettings.Brokers && (brokerNameControl?.BoolValue ?? false);
                    break;

                case 3: // All
                    // Hide account name selector
                    if (accountControl != null)
                    {
                        // In all mode the selector is hidden, and outside the initial load its
                        // value is cleared without calling updateMasterName1QuaraNex.
                        accountControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            accountControl.StringValue = "";
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.CsrName = "CSR_AgeingSum";
                        _viewModel.RepOpt.RepID = 205;
                        // tmpMasterType1 and tmpRecType1 are not written for all, so they keep the
                        // values from the previous mode.
                        _viewModel.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Hide account specific fields
                    if (sundryControl != null) sundryControl.IsVisible = false;
                    if (ledgerGuaranteeControl != null) ledgerGuaranteeControl.IsVisible = false;
                    if (advancesControl != null) advancesControl.IsVisible = false;

                    // Show group specific fields
                    if (groupControl != null) groupControl.IsVisible = true;
                    if (overdueStartControl != null) overdueStartControl.IsVisible = true;
                    if (baseDateControl != null) baseDateControl.IsVisible = true;
                    if (nonRefundableControl != null) nonRefundableControl.IsVisible = true;
                    if (outstandingAsOfControl != null) outstandingAsOfControl.IsVisible = true;
                    if (showBillsControl != null) showBillsControl.IsVisible = true;
                    // Show brokers, broker name and month-wise use the same rules here as in group
                    // mode.
                    if (showBrokersControl != null) showBrokersControl.IsVisible = showBillsControl?.BoolValue ?? false;
                    if (brokerNameControl != null) brokerNameControl.IsVisible = Constants.CompSettings.Brokers;
                    if (monthWiseControl != null) monthWiseControl.IsVisible = Constants.CompSettings.Brokers && (brokerNameControl?.BoolValue ?? false);
                    break;
            }
        }

        /// <summary>
        /// Unbilled Parties: Cascade Visible fields based on MasterChs ComboBox
        /// </summary>
        private void handleUnbilledPartiesMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;

            // Get control by OptionId 251
            var accountControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);

            // Keep Int2 in step with the selection
            if (_viewModel.RepOpt != null)
            {
                _viewModel.RepOpt.Int2 = masterChs;
            }

            // Only 2 selects the group branch; every other value, including 1 and out-of-range
            // numbers, takes the all branch. Int2 above still receives the raw value, so 5 gives
            // Int2 = 5 with MasterRange 3.
            if (masterChs == 2) // Select Account Group
            {
                // Show account group selector
                if (accountControl != null)
                {
                    accountControl.IsVisible = true;
                    accountControl.Label = "Specify the Account Group Name";
                    accountControl.MasterType = MasterConstants.AGRP_MAST; // 1 = Group
                    // Rec type 205 is fixed here, not chosen by BillByBillForAllAcc as in the
                    // ageing handler.
                    accountControl.RecType = 205;
                    if (!_isInitialLoad)
                    {
                        accountControl.StringValue = "";
                        updateMasterName1QuaraNex(accountControl);
                    }
                }
                if (_viewModel.RepOpt != null)
                {
                    _viewModel.RepOpt.MasterRange = 2;
                    // MasterRange and AccRange are set to the same value in both branches: 2 for
                    // group, 3 for all.
                    _viewModel.RepOpt.AccRange = 2;
                    _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST; // Group type
                    _viewModel.RepOpt.tmpRecType1 = 205;
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                }
            }
            else // Select All
            {
                // Hide account group selector
                if (accountControl != null)
                {
                    // In the all branch the selector is hidden, and updateMasterName1QuaraNex is
                    // not called after its value is cleared.
                    accountControl.IsVisible = false;
                    if (!_isInitialLoad)
                    {
                        accountControl.StringValue = "";
                    }
                }
                if (_viewModel.RepOpt != null)
                {
                    _viewModel.RepOpt.MasterRange = 3;
                    _viewModel.RepOpt.AccRange = 3;
                    if (!_isInitialLoad)
                    {
                        _viewModel.RepOpt.MasterName1 = "";
                        _viewModel.RepOpt.tmpMasterCode1 = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Sets up the party cash summary's selector: 1 picks a single account (ACC_MAST, rec type
        /// 1), 2 picks a group (AGRP_MAST, rec type 2) and 3 hides it. Any other value changes
        /// nothing. Like the unbilled parties handler, it writes MasterRange and AccRange together
        /// but sets no CsrName or RepID.
        /// </summary>
        private void handlePartyCashSummaryMasterChsChange(int masterChs)
        {
            if (_viewModel == null) return;
            var accountControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            switch (masterChs)
            {
                case 1: // Select Account
                    if (accountControl != null)
                    {
                        accountControl.IsVisible = true;
                        accountControl.Label = "Select Account";
                        accountControl.MasterType = MasterConstants.ACC_MAST;
                        // Rec types here are fixed at 1 and 2, the values the ageing handler picks
                        // when BillByBillForAllAcc is on.
                        accountControl.RecType = 1;
                        if (!_isInitialLoad)
                        {
                            // As in the other handlers, the value is emptied before
                            // updateMasterName1QuaraNex runs, and both steps are skipped during
                            // the initial load.
                            accountControl.StringValue = "";
                            updateMasterName1QuaraNex(accountControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        // MasterRange and AccRange equal the combo value in every case: 1 here, 2
                        // for group, 3 for all.
                        _viewModel.RepOpt.MasterRange = 1;
                        _viewModel.RepOpt.AccRange = 1;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 1;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
                case 2: // Select Group
                    if (accountControl != null)
                    {
                        accountControl.IsVisible = true;
                        accountControl.Label = "Select Group";
                        accountControl.MasterType = MasterConstants.AGRP_MAST;
                        accountControl.RecType = 2;
                        if (!_isInitialLoad)
                        {
                            accountControl.StringValue = "";
                            updateMasterName1QuaraNex(accountControl);
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 2;
                        _viewModel.RepOpt.AccRange = 2;
                        _viewModel.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _viewModel.RepOpt.tmpRecType1 = 2;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
                case 3: // Select All
                    if (accountControl != null)
                    {
                        // Only visibility and the cleared value change for all; tmpMasterType1 and
                        // tmpRecType1 keep the last account or group values.
                        accountControl.IsVisible = false;
                        if (!_isInitialLoad)
                        {
                            accountControl.StringValue = "";
                        }
                    }
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.MasterRange = 3;
                        _viewModel.RepOpt.AccRange = 3;
                        if (!_isInitialLoad)
                        {
                            _viewModel.RepOpt.MasterName1 = "";
                            _viewModel.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    break;
            }
        }
    }
}
