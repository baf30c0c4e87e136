/*
 * Adjusts the report options form when the user changes a selector on an ageing, subaccount
 * ledger, columnar account register or columnar payment/receipt report. Each handler looks up
 * option controls in _repOptionsVM.OptionControls by fixed OptionId, shows or hides them, and
 * re-points the master picker by setting its label, MasterType and RecType. The matching values
 * are mirrored into _repOptionsVM.RepOpt, such as MasterRange, tmpMasterType and tmpRecType. The
 * shared _isInitialLoad flag decides whether a previous selection is cleared: while it is set,
 * restored values are kept. A missing control or a null RepOpt makes that step a no-op instead of
 * an error.
 */
using System.Linq;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions
    {
        #region Ageing helpers

        /// <summary>
        /// masterChs 1 is account-wise, 2 group-wise and 3 consolidated; any other value leaves
        /// every control and RepOpt unchanged. All lookups run before the switch, and each yields
        /// null when OptionControls is null or has no control with that id.
        /// </summary>
        private void handleAgeingMasterChsChange(int masterChs)
        {
            var acAcc   = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            var acDue   = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 292);
            var grRole  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 124);
            var grOpDue = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 260);
            var agRef   = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 120);
            var optBrk  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            var optBrNa = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 600);
            var optGrBk = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 601);
            var dTo     = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 269);
            var outDowm = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 139);
            var optInc  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 400);
            var opTill  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 154);
            var optAbsr = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 104);
            switch (masterChs)
            {
                case 1:  // A/C wise
                    if (acAcc != null)
                    {
                        acAcc.IsVisible = true;
                        acAcc.Label = "Select Account";
                        acAcc.MasterType = MasterConstants.ACC_MAST;
                        // With BillByBillForAllAcc the picker lists RecType 1, otherwise 111;
                        // tmpRecType1 below gets the same expression so the picker and the report
                        // settings agree.
                        acAcc.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        // Outside the initial load the account text is cleared and the control is
                        // passed to updateMasterName1QuaraNex, so an account picked under another
                        // choice does not carry over.
                        if (!_isInitialLoad)
                        {
                            acAcc.StringValue = "";
                            updateMasterName1QuaraNex(acAcc);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        // Account-wise runs CSR_Ageing as report 204, while group-wise and
                        // consolidated both use CSR_AgeingSum as report 205 and differ only in
                        // MasterRange.
                        _repOptionsVM.RepOpt.CsrName = "CSR_Ageing";
                        _repOptionsVM.RepOpt.RepID = 204;
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 1 : 111;
                        if (!_isInitialLoad)
                        {
                            // The stored name and code are reset together, so no old master code
                            // stays paired with the new master type.
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Account-wise shows options 400, 154 and 104 and hides the due, group-role,
                    // broker-name, group-break, date-to and outstanding options that the summary
                    // reports use.
                    if (optInc != null) optInc.IsVisible = true;
                    if (opTill != null) opTill.IsVisible = true;
                    if (optAbsr != null) optAbsr.IsVisible = true;
                    if (acDue != null) acDue.IsVisible = false;
                    if (grRole != null) grRole.IsVisible = false;
                    if (grOpDue != null) grOpDue.IsVisible = false;
                    // The 120 option appears only with the Brokers setting. The 252 option also
                    // needs its current BoolValue, and a missing 120 counts as false, which hides
                    // 252.
                    if (agRef != null) agRef.IsVisible = Controller.Constants.CompSettings.Brokers;
                    if (optBrk != null) optBrk.IsVisible = Controller.Constants.CompSettings.Brokers && (agRef?.BoolValue ?? false);
                    if (optBrNa != null) optBrNa.IsVisible = false;
                    if (optGrBk != null) optGrBk.IsVisible = false;
                    if (dTo != null) dTo.IsVisible = false;
                    if (outDowm != null) outDowm.IsVisible = false;
                    break;
                case 2:  // Group-wise
                    if (acAcc != null)
                    {
                        acAcc.IsVisible = true;
                        acAcc.Label = "Group Name";
                        acAcc.MasterType = MasterConstants.AGRP_MAST;
                        acAcc.RecType = Controller.Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            acAcc.StringValue = "";
                            updateMasterName1QuaraNex(acAcc);
                        }
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.CsrName = "CSR_AgeingSum";
                        _repOptionsVM.RepOpt.RepID = 205;
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = Controller.Constants.CompSettings.BillByBillForAllAcc ? 2 : 204;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Group-wise is the reverse of account-wise: 400, 154 and 104 are hidden and
                    // the summary options are shown.
                    if (optInc != null) optInc.IsVisible = false;
                    if (opTill != null) opTill.IsVisible = false;
                    if (optAbsr != null) optAbsr.IsVisible = false;
                    if (acDue != null) acDue.IsVisible = true;
                    if (optBrNa != null) optBrNa.IsVisible = true;
                    if (optGrBk != null) optGrBk.IsVisible = true;
                    if (dTo != null) dTo.IsVisible = true;
                    if (outDowm != null) outDowm.IsVisible = true;
                    if (grRole != null) grRole.IsVisible = true;
                    // 260 follows the current tick of 124: ticked shows it, while unticked or a
                    // missing 124 hides it.
                    if (grOpDue != null) grOpDue.IsVisible = grRole?.BoolValue ?? false;
                    if (agRef != null) agRef.IsVisible = Controller.Constants.CompSettings.Brokers;
                    if (optBrk != null) optBrk.IsVisible = Controller.Constants.CompSettings.Brokers && (agRef?.BoolValue ?? false);
                    break;
                case 3:  // Consolidated
                    if (acAcc != null)
                    {
                        // Consolidated only hides the picker. Its MasterType and RecType, and
                        // tmpMasterType1 and tmpRecType1, keep whatever the last account or group
                        // choice set.
                        acAcc.IsVisible = false;
                        if (!_isInitialLoad)
                            acAcc.StringValue = "";
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.CsrName = "CSR_AgeingSum";
                        _repOptionsVM.RepOpt.RepID = 205;
                        _repOptionsVM.RepOpt.MasterRange = 3;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // These visibility rules match the group-wise case exactly.
                    if (optInc != null) optInc.IsVisible = false;
                    if (opTill != null) opTill.IsVisible = false;
                    if (optAbsr != null) optAbsr.IsVisible = false;
                    if (acDue != null) acDue.IsVisible = true;
                    if (optBrNa != null) optBrNa.IsVisible = true;
                    if (optGrBk != null) optGrBk.IsVisible = true;
                    if (dTo != null) dTo.IsVisible = true;
                    if (outDowm != null) outDowm.IsVisible = true;
                    if (grRole != null) grRole.IsVisible = true;
                    if (grOpDue != null) grOpDue.IsVisible = grRole?.BoolValue ?? false;
                    if (agRef != null) agRef.IsVisible = Controller.Constants.CompSettings.Brokers;
                    if (optBrk != null) optBrk.IsVisible = Controller.Constants.CompSettings.Brokers && (agRef?.BoolValue ?? false);
                    break;
            }
        }

        #endregion

        #region Subaccount ledger helpers

        /// <summary>
        /// chs 1 is account-wise, 4 another account mode, 2 group-wise and 3 consolidated; other
        /// values change nothing. Unlike the ageing handler, this one returns at once when the view
        /// model is null.
        /// </summary>
        private void handleSubAccLedgerMasterChsChange(int chs)
        {
            if (_repOptionsVM == null) return;
            var optCtrl1  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            switch (chs)
            {
                case 1: // A/C wise
                    if (optCtrl1 != null)
                    {
                        // The picker is always shown as a browse field rather than a dropdown, so
                        // switching from another report layout cannot leave it as a list.
                        optCtrl1.ShowAsDropdown = false;
                        optCtrl1.HasBrowseButton = true;
                        optCtrl1.Label = "Select Account";
                        optCtrl1.MasterType = MasterConstants.ACC_MAST;
                        // RecType 107 here and 1 in case 4 are the only difference between the two
                        // account modes, apart from MasterRange 1 or 4 and the 156/610 options.
                        optCtrl1.RecType = 107;
                        if (!_isInitialLoad)
                        {
                            optCtrl1.StringValue = "";
                            updateMasterName1QuaraNex(optCtrl1);
                        }
                        // Visibility is set last, after the label, type and text have been reset.
                        optCtrl1.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 1;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 107;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Option 156 is shown only for choice 1. Option 610 is also shown only for
                    // choice 1, and only when RepOpt.ReconcileLedger is true.
                    setOptionVisibility(156, true);
                    // Comparing with true makes a null RepOpt or a false flag hide option 610.
                    var reconLed = _repOptionsVM.RepOpt?.ReconcileLedger == true;
                    setOptionVisibility(610, reconLed);
                    break;
                case 4:
                    if (optCtrl1 != null)
                    {
                        optCtrl1.ShowAsDropdown = false;
                        optCtrl1.HasBrowseButton = true;
                        optCtrl1.Label = "Select Account";
                        optCtrl1.MasterType = MasterConstants.ACC_MAST;
                        optCtrl1.RecType = 1;
                        if (!_isInitialLoad)
                        {
                            optCtrl1.StringValue = "";
                            updateMasterName1QuaraNex(optCtrl1);
                        }
                        optCtrl1.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 4;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.ACC_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 1;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    // Case 4 uses the same account master but hides both 156 and 610.
                    setOptionVisibility(156, false);
                    setOptionVisibility(610, false);
                    break;
                case 2: // Group wise
                    if (optCtrl1 != null)
                    {
                        optCtrl1.ShowAsDropdown = false;
                        optCtrl1.HasBrowseButton = true;
                        optCtrl1.Label = "Select Group";
                        // Group-wise points the picker at the group master with RecType 2,
                        // mirrored into tmpRecType1.
                        optCtrl1.MasterType = MasterConstants.AGRP_MAST;
                        optCtrl1.RecType = 2;
                        if (!_isInitialLoad)
                        {
                            optCtrl1.StringValue = "";
                            updateMasterName1QuaraNex(optCtrl1);
                        }
                        optCtrl1.IsVisible = true;
                    }
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterRange = 2;
                        _repOptionsVM.RepOpt.tmpMasterType1 = MasterConstants.AGRP_MAST;
                        _repOptionsVM.RepOpt.tmpRecType1 = 2;
                        if (!_isInitialLoad)
                        {
                            _repOptionsVM.RepOpt.MasterName1 = "";
                            _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                        }
                    }
                    setOptionVisibility(156, false);
                    setOptionVisibility(610, false);
                    break;
                case 3: // Consolidated
                    if (optCtrl1 != null)
                    {
                        // Consolidated hides the picker without calling updateMasterName1QuaraNex
                        // and leaves its master type as it was.
                        optCtrl1.IsVisible = false;
                        if (!_isInitialLoad)
                            optCtrl1.StringValue = "";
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
                    setOptionVisibility(156, false);
                    setOptionVisibility(610, false);
                    break;
            }
        }
        #endregion

        #region Cola Acc Register helpers

        /// <summary>
        /// The 251 particular picker is shown only when stChs is 2. Any other value hides it and,
        /// outside the initial load, clears its text; its text is kept when it is shown.
        /// </summary>
        private void handleColAccRegSTChs(int stChs)
        {
            var optCtrl1 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);  // Particular
            if (optCtrl1 != null)
            {
                optCtrl1.IsVisible = (stChs == 2);
                if (stChs != 2 && !_isInitialLoad) optCtrl1.StringValue = "";
            }
        }

        /// <summary>
        /// partyChs 1 is consolidated, 2 group-wise and 3 account-wise for option 252, while
        /// MasterRange may use a different numbering.
        /// </summary>
        private void handleColAccRegPartyChs(int partyChs)
        {
            var optCtrl2 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 252); 
            // A null RepOpt gives voucher type 0, which takes the unmapped branch.
            var tmpVchType = _repOptionsVM.RepOpt?.tmpVchType ?? 0;

            // For voucher types 9, 3, 2 and 10 the MasterRange codes for account and consolidated
            // are swapped. For example, tmpVchType 3 with partyChs 3 gives MasterRange 1, and
            // partyChs 1 gives 3. Group (2) and every other voucher type pass partyChs through
            // unchanged.
            int ctrlIndex = (tmpVchType is 9 or 3 or 2 or 10) ?
                (partyChs switch
                {
                    3 => 1,       // Acc wise
                    1 => 3,       //Consolidated wise
                    _ => partyChs // Group wise is same
                }) : partyChs;


            if (optCtrl2 != null)
            {
                // Consolidated only hides the picker and does not clear its text; RepOpt's name
                // and code are still cleared further down outside the initial load.
                if (partyChs == 1)
                {
                    optCtrl2.IsVisible = false;
                }
                else if (partyChs == 2)
                {
                    optCtrl2.Label = "Select Group";
                    optCtrl2.MasterType = MasterConstants.AGRP_MAST;
                    // Group uses RecType 205 and account 104, and the same values go into
                    // tmpRecType2 below.
                    optCtrl2.RecType = 205;
                    if (!_isInitialLoad)
                        optCtrl2.StringValue = "";
                    optCtrl2.IsVisible = true;
                    if (_repOptionsVM.RepOpt != null)
                        _repOptionsVM.RepOpt.strMasterName2 = "Select Group";
                    // The name refresh runs only after the text was cleared, never during the
                    // initial load.
                    if (!_isInitialLoad)
                        updateMasterName2QuaraNex(optCtrl2);
                }
                else if (partyChs == 3)
                {
                    optCtrl2.Label = "Select Account";
                    optCtrl2.MasterType = MasterConstants.ACC_MAST;
                    optCtrl2.RecType = 104;
                    if (!_isInitialLoad)
                        optCtrl2.StringValue = "";
                    optCtrl2.IsVisible = true;
                    if (_repOptionsVM.RepOpt != null)
                        _repOptionsVM.RepOpt.strMasterName2 = "Select Account";
                    if (!_isInitialLoad)
                        updateMasterName2QuaraNex(optCtrl2);
                }
            }
            // The RepOpt updates run even when option 252 is missing. MasterRange is always
            // written, but tmpMasterType2 and tmpRecType2 change only for choices 2 and 3.
            if (_repOptionsVM.RepOpt != null)
            {
                _repOptionsVM.RepOpt.MasterRange = ctrlIndex;
                if (partyChs == 2)
                {
                    _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.AGRP_MAST;
                    _repOptionsVM.RepOpt.tmpRecType2 = 205;
                }
                else if (partyChs == 3)
                {
                    _repOptionsVM.RepOpt.tmpMasterType2 = MasterConstants.ACC_MAST;
                    _repOptionsVM.RepOpt.tmpRecType2 = 104;
                }
                if (!_isInitialLoad)
                {
                    // Outside the initial load the second master name and code are reset for every
                    // choice, consolidated included.
                    _repOptionsVM.RepOpt.MasterName2 = "";
                    _repOptionsVM.RepOpt.tmpMasterCode2 = 0;
                }
            }
            //incl/excl
            var optInc  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 600);  //Include
            var optExc  = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 601);  //Exclude
            // Include and exclude are shown for consolidated and group-wise and hidden for
            // account-wise or any other value.
            var visible = (partyChs == 1 || partyChs == 2);
            if (optInc != null) optInc.IsVisible = visible;
            if (optExc != null) optExc.IsVisible = visible;
        }

        #endregion

        #region Col Pymt Rcpt helpers

        /// <summary>
        /// repType is stored in Int1 first, whether or not the 251 control exists.
        /// </summary>
        private void handleColPymtRcptRepType(int repType)
        {
            if (_repOptionsVM.RepOpt != null)
                _repOptionsVM.RepOpt.Int1 = repType;

            var optCtrl1 = _repOptionsVM.OptionControls?.FirstOrDefault(c => c.OptionId == 251);  // Particular
            if (optCtrl1 != null)
            {
                // Party hides the particular picker and clears MasterName1 and its code even
                // during the initial load, unlike the other handlers. This clearing happens only
                // when the 251 control is present.
                if (repType == 1) //Party
                {
                    optCtrl1.IsVisible = false;
                    if (_repOptionsVM.RepOpt != null)
                    {
                        _repOptionsVM.RepOpt.MasterName1    = "";
                        _repOptionsVM.RepOpt.tmpMasterCode1 = 0;
                    }
                }
                else if (repType == 2) //Account
                {
                    // Account points the picker at the account master with RecType 101 but does
                    // not touch tmpMasterType1 or tmpRecType1. repType values other than 1 and 2
                    // leave the control as it is.
                    optCtrl1.Label      = "Account Name"; 
                    optCtrl1.MasterType = MasterConstants.ACC_MAST;          
                    optCtrl1.RecType    = 101;         
                    if (!_isInitialLoad)
                        optCtrl1.StringValue = "";
                    optCtrl1.IsVisible = true;
                    if (_repOptionsVM.RepOpt != null)
                        _repOptionsVM.RepOpt.strMasterName1= "Account Name";
                }
            }
        }
        #endregion
    }
}
