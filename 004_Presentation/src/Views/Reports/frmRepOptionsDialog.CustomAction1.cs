/*
 * Reacts to choices made in a report options dialog by reshaping its option controls and writing
 * the choice into the RepOpt parameter object that the view model holds. handleMCRangeChange takes
 * a warehouse scope and does three things. It retargets the detail selection control and its
 * browse text box, stores the matching master and record types in RepOpt, and maps the scope into
 * Int1, Int2 or Int3 and into option visibility, depending on the report id.
 * handleCustomAction1Change passes a selection to one report-specific handler. It tests report ids
 * first, then the number of CustomAction1Items (four, three, two, or anything else), and stops at
 * the first match. The account register handlers point the detail control at group or account
 * masters and clear earlier picks. All handlers share _viewModel's OptionControls and RepOpt, and
 * use either the _isInitialLoad field or an isInit argument to decide whether existing selections
 * survive.
 */
using System;
using System.Linq;
using System.Windows;
using Controller.DTOs;
using Domain.Models;
using Presentation.Controls;
using Presentation.ViewModels.Reports;
using Controller.Constants;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsDialog : Window
    {
        /// <summary>
        /// Per the case labels, mcRange 1 is a single warehouse, 2 a warehouse group and 3 all.
        /// With isInit true, existing selections (StringValue, text box text, RepOpt names and
        /// code) are kept so a stored choice survives dialog setup. With isInit false they are
        /// cleared, because the control now browses a different master type.
        /// </summary>
        private void handleMCRangeChange(int mcRange, bool isInit = false)
        {
            // Without a view model there is nothing to update, so the method returns silently and
            // changes neither controls nor RepOpt.
            if (_viewModel == null) return;

            // MCRange option (555)
            var mcRangeCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 555);
            // Keeps the range option's IntValue in step with the argument. If no control with id
            // 555 exists, only the rest of the method takes effect.
            if (mcRangeCtrl != null)
                mcRangeCtrl.IntValue = mcRange;

            // Consolidated or Individual control (OptionId 252)
            var mcControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252)
                ?? _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 563);

            // Option 563 is used only when no 252 control exists. If neither exists, the control
            // and text box updates are skipped, but RepOpt is still updated further down.
            if (mcControl != null)
            {
                // Values other than 1, 2 and 3 match no case and leave the control untouched. The
                // text box block below still runs for them, because it only excludes 3.
                switch (mcRange)
                {
                    case 1: // Warehouse
                        mcControl.IsVisible = true;
                        mcControl.Label = "Select Warehouse";
                        // MasterType and RecType together choose what the browse lists. The same
                        // pair (MC_MAST with 10) is written into the RepOpt tmp fields further
                        // down, so both places must change together.
                        mcControl.MasterType = MasterConstants.MC_MAST;
                        mcControl.RecType = 10;
                        // Outside initialization the previous pick is dropped, because it was
                        // chosen from the other master type's list.
                        if (!isInit) mcControl.StringValue = "";

                        // When rendered from OptionControl 563 ("Master Name2" in report templates), restore logical property name
                        // so RepOpt lookups (MCName) still resolve even though the UI control is a generic template placeholder.
                        if (mcControl.OptionId == 563)
                        {
                            mcControl.PropertyName = "MCName";
                        }
                        break;
                    case 2: // Warehouse Group
                        mcControl.IsVisible = true;
                        mcControl.Label = "Select Warehouse Group";
                        mcControl.MasterType = MasterConstants.MCGRP_MAST;
                        mcControl.RecType = 14;
                        if (!isInit) mcControl.StringValue = "";

                        // When rendered from OptionControl 563 in templates, restore logical property name to MCGRPName.
                        if (mcControl.OptionId == 563)
                        {
                            mcControl.PropertyName = "MCGRPName";
                        }
                        break;
                    case 3: // All
                        // For All the control is hidden and cleared even during initialization, so
                        // no earlier warehouse filter stays in the control.
                        mcControl.IsVisible = false;
                        mcControl.StringValue = "";
                        break;
                }
                // Update selection textbox UI properties
                var quaraNex = _masterName2QuaraNex ?? _mcNameQuaraNex;
                // The Master Name 2 text box and help are preferred over the MCName ones. The two
                // lookups fall back independently, so a text box from one pair can be combined
                // with help from the other.
                var help = _masterName2BrHelp ?? _mcNameBrHelp;
                
                // Skipped for All, because the control is hidden; the text box then keeps whatever
                // master type it last had.
                if (quaraNex != null && mcRange != 3)
                {
                    quaraNex.MasterType = mcControl.MasterType;
                    quaraNex.RecType = mcControl.RecType;
                    if (help != null)
                    {
                        // The help's RecType is set first so that UpdateBrowse receives a help
                        // object that already carries the new record type. Without help, only the
                        // text box's own type fields change.
                        help.RecType = mcControl.RecType;
                        quaraNex.UpdateBrowse(help, true);
                    }
                    if (!isInit)
                    {
                        quaraNex.Text = "";
                    }
                }
            }

            // Also update RepOpt FK values
            if (_viewModel.RepOpt != null)
            {
                // MCRange always takes the raw UI value, even for reports whose Int2 uses a
                // different encoding below.
                _viewModel.RepOpt.MCRange = mcRange;
                
                if (!isInit)
                {
                    // A code of zero and empty names mean no master has been picked. This reset
                    // runs only on a user change, not during initialization.
                    _viewModel.RepOpt.tmpMasterCode2 = 0;
                    _viewModel.RepOpt.MasterName2 = "";
                    _viewModel.RepOpt.MCName = "";
                    _viewModel.RepOpt.MCGRPName = "";
                }

                // Sync hidden MasterType2 / RecType2 properties so RepOpt.MasterRange2/RecType2 helper properties resolve accurately
                if (mcRange == 1)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.MC_MAST;
                    _viewModel.RepOpt.tmpRecType2 = 10;
                }
                else if (mcRange == 2)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.MCGRP_MAST;
                    _viewModel.RepOpt.tmpRecType2 = 14;
                }
                else if (mcRange == 3)
                {
                    // Unlike the reset above, this one runs even during initialization, so All
                    // always leaves type, record type and code at zero and every name empty.
                    _viewModel.RepOpt.tmpMasterType2 = 0;
                    _viewModel.RepOpt.tmpRecType2 = 0;
                    _viewModel.RepOpt.tmpMasterCode2 = 0;
                    _viewModel.RepOpt.MasterName2 = "";
                    _viewModel.RepOpt.MCName = "";
                    _viewModel.RepOpt.MCGRPName = "";
                }

                // Map to Int2 (GenIntVal2) which represents MCRange/MasterRange for most reports
                // Excludes reports where Int2 is used for other purposes:
                // 502: Closing stock valuation (Montly/Annual)
                // 1054: Sales Register
                // 1058: Sales Return Register
                // 501, 506: Stock-in-hand reports
                // 1064: Date wise stock Movement
                // 1115: Item wise and Summary Statement of Stock and Sales (uses Int2=1 when WH 'All' selected)

                if (_viewModel.RepOpt.RepID != 502 && 
                    _viewModel.RepOpt.RepID != 1054 && 
                    _viewModel.RepOpt.RepID != 1058 && 
                    _viewModel.RepOpt.RepID != 501 && 
                    _viewModel.RepOpt.RepID != 506 && 
                    _viewModel.RepOpt.RepID != 1064 &&
                    _viewModel.RepOpt.RepID != 1115)
                {
                    // For any report not in the list, Int2 simply equals the UI range. For
                    // example, choosing Group gives Int2 = 2.
                    _viewModel.RepOpt.Int2 = mcRange;
                }
                else if (_viewModel.RepOpt.RepID == 1115)
                {
                    // Item wise and Summary Statement of Stock and Sales uses Int2 for MCRange
                    // WHere Int2=2 is 'All', Int2=1 is 'Consolidated/Individual'
                    _viewModel.RepOpt.Int2 = (mcRange == 3) ? 2 : 1;
                }
                else if (_viewModel.RepOpt.RepID == 1064)
                {
                    // Date wise stock Movement
                    // MCRange from UI: 1 = Individual, 2 = Group, 3 = All
                    switch (mcRange)
                    {
                        // Report 1064 orders the values differently: Individual 1 stays 1, All 3
                        // becomes 2, and Group 2 becomes 3. Any other mcRange leaves Int2
                        // unchanged.
                        case 1: _viewModel.RepOpt.Int2 = 1; break;
                        case 3: _viewModel.RepOpt.Int2 = 2; break;
                        case 2: _viewModel.RepOpt.Int2 = 3; break;
                    }
                    // Show MasterType (Consolidated/Individual) option when All is selected or CustomAction2 is not 1
                    if (_viewModel.RepOpt.MasterRange == 1)
                    {
                        // This applies only when MasterRange is 1. Option 292 is hidden only when
                        // a single warehouse or group is chosen and CustomAction2Value is 1; every
                        // other combination shows it.
                        bool showMaster = (mcRange == 3 || _viewModel.RepOpt.CustomAction2Value != 1);
                        setOptionVisibility(292, showMaster);
                    }
                }

                // Int1 mapping for Stock Summary reports:
                // 3749: Job Order Stock Summary - Int1 indicates MC Range/Warehouse scope
                // In UI, mcRange 1 = Individual, 2 = Group, 3 = All. Map accordingly.
                if (_viewModel.RepOpt.RepID == 3749)
                {
                    // Int1 takes the range unchanged, so 1, 2 or 3 passes straight through.
                    _viewModel.RepOpt.Int1 = mcRange;
                }
                
                // Report 3404 is not in the exclusion list, so Int2 already equals mcRange at this
                // point. Only 3 is remapped (to 2); 1 and 2 keep their values.
                if (_viewModel.RepOpt.RepID == 3404)
                {
                    // Non-Blocking GRN Report: Int2=1 stores WH, Int2=2 stores MC.
                    // Map UI mcRange (1=Individual, 3=All) to this.
                    if (mcRange == 1) _viewModel.RepOpt.Int2 = 1;
                    else if (mcRange == 3) _viewModel.RepOpt.Int2 = 2;
                }
            }

            // Show WH bifurcation option unless a single warehouse is selected
            if (_viewModel.RepOpt?.strBool1 == "Show Bifurcation of WH ?")
            {
                // The rule is chosen by the exact label text in strBool1. Later blocks set option
                // 400 again for particular report ids, and the last matching call decides its
                // visibility.
                setOptionVisibility(400, mcRange != 1);
            }
            
            // Show WH bifurcation option only when All is selected
            if (_viewModel.RepOpt?.RepID == 502 || _viewModel.RepOpt?.RepID == 501)
            {
                // Runs after the label-based rule, so for reports 501 and 502 this result replaces
                // it.
                setOptionVisibility(400, mcRange == 3);
            }
            if (_viewModel.RepOpt?.RepID == 1622 || _viewModel.RepOpt?.RepID == 1623)
            {
                var chk = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 564);
                // For reports 1622 and 1623, option 564 is hidden on every range change, whatever
                // the range.
                if (chk != null) chk.IsVisible = false;
            }
            
            // Toggle dependent UI options for stock valuation, stock-in-hand and sales register reports
            if (_viewModel.RepOpt?.RepID == 502 || _viewModel.RepOpt?.RepID == 1054 || _viewModel.RepOpt?.RepID == 1058 || _viewModel.RepOpt?.RepID == 501 || _viewModel.RepOpt?.RepID == 506)
            {
                if (_viewModel.RepOpt != null)
                {
                    // These reports were excluded from the Int2 mapping above and receive the
                    // range through MasterRange instead.
                    _viewModel.RepOpt.MasterRange = mcRange;
                }

                // Example: a single warehouse (1) shows option 351 only when CustomAction1Value is
                // 2. Group or All always show it.
                bool showBifurcation = (_viewModel.RepOpt?.CustomAction1Value == 2) || (mcRange != 1);
                setOptionVisibility(351, showBifurcation);

                // When Int1 is 3, a single warehouse hides 292 and shows 163, while Group or All
                // show 292 and hide 163. When Int1 is anything else, both options are shown.
                bool useMrpBasedRate = (_viewModel?.RepOpt?.Int1 == 3);
                bool showMaster = !useMrpBasedRate || (mcRange != 1);
                setOptionVisibility(292, showMaster);

                bool showMrpFilter = !useMrpBasedRate || (mcRange == 1);
                setOptionVisibility(163, showMrpFilter);
            }

            if (_viewModel.RepOpt?.RepID == 1054 || _viewModel.RepOpt?.RepID == 1058 || _viewModel.RepOpt?.RepID == 506)
            {
                // Set IntVal3 for proc param WHType
                if (_viewModel.RepOpt != null)
                {
                    // The branches map 1, 2 and 3 to themselves, and the last branch copies any
                    // other value, so Int3 always ends up equal to mcRange.
                    if (mcRange == 3) _viewModel.RepOpt.Int3 = 3; // All
                    else if (mcRange == 1) _viewModel.RepOpt.Int3 = 1; // Individual
                    else if (mcRange == 2) _viewModel.RepOpt.Int3 = 2; // Group
                    else _viewModel.RepOpt.Int3 = mcRange;
                }

                bool showMrpModeToggle = (mcRange == 3);
                // For these ids this replaces the option 400 visibility set by the earlier blocks.
                setOptionVisibility(400, showMrpModeToggle);
            }

            if (_viewModel.RepOpt?.RepID == 3404)
            {
                // Show 'Show Bifurcation of WH' only when Master Type is All (mcRange == 3)
                bool showBifurcation = (mcRange == 3);
                // Report 3404 gets its option 400 visibility here, after the label-based rule, so
                // All alone shows it.
                setOptionVisibility(400, showBifurcation);
            }


        }

        /// <summary>
        /// The order of the checks matters. Report-id checks run first, then the branches for four,
        /// three and two items, then a fallback, and each path returns after its handler. Some
        /// early branches store CustomAction1Value themselves; the later ones rely on the shared
        /// store below.
        /// </summary>
        private void handleCustomAction1Change(int masterChs)
        {
            if (_viewModel == null) return;

            // Looked up once and passed to several handlers; it is null when the report has no
            // option 701.
            var mcControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 701);

            // Only consulted inside the three-item branch.
            bool isTransactionDetails = _viewModel.RepOpt != null &&
                (_viewModel.RepOpt.RepID == 3856 || _viewModel.RepOpt.RepID == 3857);

            // If CustomAction1Items is null, all three count flags are false, and the choice goes
            // to the final else branch.
            bool isFourItems = _viewModel.RepOpt?.CustomAction1Items != null && 
                _viewModel.RepOpt.CustomAction1Items.Count == 4;

            bool isThreeItems = _viewModel.RepOpt?.CustomAction1Items != null && 
                _viewModel.RepOpt.CustomAction1Items.Count == 3;

            bool isTwoItems = _viewModel.RepOpt?.CustomAction1Items != null && 
                _viewModel.RepOpt.CustomAction1Items.Count == 2;

            // Report 3661 only records the choice, in two fields, and changes no controls.
            if (_viewModel.RepOpt?.RepID == 3661)
            {
                _viewModel.RepOpt.CustomAction1Value = masterChs;
                _viewModel.RepOpt.tmpGenralListPos = masterChs;
                return;
            }
            

            if (_viewModel.RepOpt?.RepID == 120) // Approval Status
            {
                handleApprovalCA1Change(masterChs);
                return;
            }

            if (_viewModel.RepOpt?.RepID == 1157) // Page Time Usage Report
            {
                _viewModel.RepOpt.CustomAction1Value = masterChs;
                // The choice is mirrored into Int2, and option 252 is shown only for choice 2.
                _viewModel.RepOpt.Int2 = masterChs;
                var mcCtrl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252); 
                
                if (mcCtrl != null) mcCtrl.IsVisible = (masterChs == 2);
                return;
            }
            
            // Cash flow detail is recognised either by id 1801, or by the cursor name together
            // with a two-item list whose first entry is exactly that text.
            if (_viewModel.RepOpt?.RepID == 1801 || (_viewModel.RepOpt?.CsrName == "CSR_CashFlowDet" && _viewModel.RepOpt?.CustomAction1Items?.Count == 2 && _viewModel.RepOpt?.CustomAction1Items[0] == "Summary for All Months")) // CashFlow Detail
            {
                _viewModel.RepOpt.CustomAction1Value = masterChs;
                handleCashFlowLevelChange(masterChs);
                return;
            }

            // Matches when either the current id or tmpOrgRepID is 142, so a derived report that
            // started as 142 is handled the same way.
            if (_viewModel.RepOpt?.RepID == 142 || _viewModel.RepOpt?.tmpOrgRepID == 142) // Audit Trail
            {
                _viewModel.RepOpt.CustomAction1Value = masterChs;
                _viewModel.refreshAuditTrailControls();
                return;
            }

            if (_viewModel.RepOpt?.RepID == 1810) // Party wise Credit Limit Utilization
            {
                handleCreditLimitMasterChsChange(masterChs);
                return;
            }

            if (_viewModel.RepOpt?.RepID == 1104 || _viewModel.RepOpt?.RepID == 1103) // Batch Wise / Stock Batch Wise
            {
                handleBatchOnAccountBasisChange(masterChs);
                return;
            }
            


            if (_viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 1065 || _viewModel.RepOpt.RepID == 1066 || _viewModel.RepOpt.RepID == 1067 ))
            {
                if (_viewModel.RepOpt != null) _viewModel.RepOpt.CustomAction1Value = masterChs;
                handleCriticalLevelItemChsChange(masterChs);
                return;
            }
            
            // Check if this report has OptionControl with OptionId 701 (Mode selection)
            var modeControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 701);

            // From here on, every remaining path stores CustomAction1Value before its specific
            // handler runs.
            if (_viewModel.RepOpt != null) _viewModel.RepOpt.CustomAction1Value = masterChs;

            if (_viewModel.RepOpt?.RepID == 48) // Unbilled Parties
            {
                // Mirror CloseRepPopup; RDLC LstMasterChs=1 => Summary by party region, LstMasterChs=3 => Detail (party/salesman)
                handleUnbilledPartiesMasterChsChange(masterChs);
                return;
            }

            if (_viewModel.RepOpt?.RepID == 75) // Voucherwise Details 
            {
                // The choice is used directly as both the voucher type and the sub-report id, and
                // no controls change.
                _viewModel.RepOpt.tmpVchType = masterChs;
                _viewModel.RepOpt.RepSubID = masterChs;
                return;
            }



            if (_viewModel.RepOpt?.RepID == 73) // PAN WISE RECEIPT DETAIL
            {
                handlePANAuditModeChange(masterChs);
                return;
            }

            // With four items, reports 213 to 215 use the FIFO bills handler, and report 24 (or an
            // original id of 24) uses the sub ledger handler.
            if (isFourItems)
            {
                if (_viewModel.RepOpt?.RepID == 73) // PAN WISE RECEIPT DETAIL
                {
                    handlePANAuditModeChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 213 || _viewModel.RepOpt.RepID == 214 || _viewModel.RepOpt.RepID == 215))
                {
                    handleBillsRecPayFIFOMasterChsChange(masterChs, mcControl);
                    return;
                }

                if (_viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 24 || _viewModel.RepOpt.tmpOrgRepID == 24))
                {
                    handleSubLedgerMasterChsChange(masterChs);
                    return;
                }

                // Any other four-item report goes to the generic bills receivable/payable handler
                // with option 701's control.
                handleBillsRecPayMasterChsChange(masterChs, mcControl);
                return;
            }

            // In the three-item branch the checks run in this order, and a report that matches
            // more than one takes the first.
            if (isThreeItems)
            {
                bool isBillsRecPay = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 213 || _viewModel.RepOpt.RepID == 214 || _viewModel.RepOpt.RepID == 215);
                bool isAccTransfers = _viewModel.RepOpt != null && _viewModel.RepOpt.RepID == 54;
                bool isAging = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 204 || _viewModel.RepOpt.RepID == 205);
                bool isBCN = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 1121 || _viewModel.RepOpt.RepID == 1122);

                if (isBillsRecPay)
                {
                    handleBillsRecPayFIFOMasterChsChange(masterChs, mcControl);
                    return;
                }

                if (isAccTransfers)
                {
                    handleAccTranSumMasterChsChange(masterChs);
                    return;
                }

                if (isAging)
                {
                    handleAgeingMasterChsChange(masterChs);
                    return;
                }

                if (isTransactionDetails)
                {
                    // The GST expense handler receives options 559 and 560 in addition to the
                    // choice.
                    var optControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 559);
                    var mcDtl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 560);

                    handleGSTExpenseMasterChsChange(masterChs, optControl, mcDtl);
                    return;
                }

                if (isBCN)
                {
                    handleBCNStockMasterChsChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 1480 || _viewModel.RepOpt.RepID == 1481)) // Invalid Tax Rate Summary, Invalid Tax Rate
                {
                    handleInvalidTaxRateVchTypeChange(masterChs, modeControl);
                    return;
                }

                // Account Register hides detail master control when masterChs == 3
                if (_viewModel.RepOpt != null && _viewModel.RepOpt.CustomActionType == 111)
                {
                    handleAccRegisterMasterChsChange(masterChs);
                    return;
                }

                // Routing by tmpMasterType1 happens before the id checks below. An item or item
                // group master type therefore reaches the batch wise handler even for ids 1004, 76
                // or 77.
                if (_viewModel.RepOpt != null && (_viewModel.RepOpt.tmpMasterType1 == MasterConstants.ITEM_MAST || _viewModel.RepOpt.tmpMasterType1 == MasterConstants.IGRP_MAST))
                {
                    handleBatchWiseStockMasterChsChange(masterChs, modeControl);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 1004) // Inventory Register
                {
                    handleInvRegisterMasterChsChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 76 || _viewModel.RepOpt?.RepID == 77) // Party & Salesman Wise Cash Summary
                {
                    handlePartyCashSummaryMasterChsChange(masterChs);
                    return;
                }

                // modeControl and mcControl come from the same option 701 lookup, so this fallback
                // receives the same control as the four-item fallback.
                handleBillsRecPayMasterChsChange(masterChs, modeControl);
                return;
            }

            if (isTwoItems)
            {
                bool isDateStock = _viewModel.RepOpt != null && _viewModel.RepOpt.RepID == 1064;
                bool isAccTransfers = _viewModel.RepOpt != null && _viewModel.RepOpt.RepID == 54;
                bool isDayWiseStock = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 66 || _viewModel.RepOpt.RepID == 71);
                bool isMonthlySummary = _viewModel.RepOpt != null && _viewModel.RepOpt.RepID == 55;
                bool isPDCDetails = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 65 || _viewModel.RepOpt.RepID == 64);
                bool isSalesmanWise = _viewModel.RepOpt != null && (_viewModel.RepOpt.RepID == 209 || _viewModel.RepOpt.RepID == 210);

                // CustomActionType 7 is tested before any report id, so it takes precedence over
                // every id matched below in this branch.
                if (_viewModel.RepOpt != null && _viewModel.RepOpt.CustomActionType == 7) // 'Acc Ledger' print mode (Account Register Ctype=7)
                {
                    handleColAccRegSTChs(masterChs);
                    return;
                }

                if (isAccTransfers)
                {
                    handleAccTranSumMasterChsChange(masterChs);
                    return;
                }

                if (isSalesmanWise)
                {
                    handleSalesmanWiseMasterChsChange(masterChs);
                    return;
                }

                if (isPDCDetails)
                {
                    handlePDCDetailsMasterChsChange(masterChs);
                    return;
                }

                if (isDateStock)
                {
                    handleStockAgeingFIFOReportTypeChange(masterChs, mcControl);
                    return;
                }

                if (isDayWiseStock)
                {
                    handleAgeingFIFOReportTypeChange(masterChs, mcControl);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 354) // Payment invoice order details (By Ref No Details / Vch Details)
                {
                    // Report 354 only stores the choice in Int1 and changes no controls.
                    if (_viewModel.RepOpt != null) _viewModel.RepOpt.Int1 = masterChs;
                    return;
                }

                if (isMonthlySummary)
                {
                    handleMonthlySummaryHorizontalMasterChsChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 1056) // Inventory Monthly Summary (MonthsOrder)
                {
                    handleInvMonthlySummaryHorizontalMasterChsChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 63 || _viewModel.RepOpt?.RepID == 80) // Settlement Details
                {
                    handleSettlementDetailsTypeChange(masterChs, mcControl);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 62 || _viewModel.RepOpt?.RepID == 81) // Settlement Summary
                {
                    handleSettlementSummaryTypeChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 4082) // RCM Paid Vs Claimed
                {
                    handleRCMPaidVsClaimedModeChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt?.RepID == 4080 || _viewModel.RepOpt?.RepID == 4081 || _viewModel.RepOpt?.RepID == 4083 || _viewModel.RepOpt?.RepID == 4084 || _viewModel.RepOpt?.RepID == 3992 || _viewModel.RepOpt?.RepID == 3994) // Books 3B 2A 2B, Vendor 3B 2A 2B, ISD 3B 2B
                {
                    handleReconBooks3B2A2BModeChange(masterChs);
                    return;
                }

                // Any two-item report not matched above uses the amount receivable/payable
                // handler.
                handleAmountRecPayMasterChsChange(masterChs);
                return;
            }
            else
            {
                // Reached when the item list is null or has a count other than two, three or four.
                if (_viewModel.RepOpt.RepID == 50 || _viewModel.RepOpt.tmpOrgRepID == 50)
                {
                    handleMonthlySummaryAccountGroupChange(masterChs);
                    return;
                }

                if (_viewModel.RepOpt.RepID == 1051 || _viewModel.RepOpt.tmpOrgRepID == 1051)
                {
                    handleInvMonthlySummaryVerticalMasterChsChange(masterChs);
                    return;
                }

                // Reports in this branch other than 50 and 1051 share the amount
                // receivable/payable fallback.
                handleAmountRecPayMasterChsChange(masterChs);
                return;
            }
        }

        /// <summary>
        /// Choice 1 is Account wise, 2 Group wise, and 3 hides the detail selection. Whether
        /// existing selections are kept is decided by the _isInitialLoad field, not by a parameter.
        /// </summary>
        private void handleAccRegisterMasterChsChange(int masterChs)
        {
            // Fetch the mcControl (Detailed Selection) dynamically by Id from list 252
            var mcControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252);
            int repIntVal = masterChs;

            if (mcControl != null)
            {
                if (repIntVal == 3)
                {
                    // Ledger -> Account wise: LstMasterChs = 3 means no Detailed Selection
                    mcControl.IsVisible = false;
                }
                else if (repIntVal == 2)  // Group wise
                {
                    mcControl.IsVisible = true;
                    mcControl.Label = "Select Group";
                    mcControl.MasterType = MasterConstants.AGRP_MAST;
                    // Record type 205 goes with AGRP_MAST and 104 with ACC_MAST. The same pairs
                    // are written into RepOpt below, and the two places must agree.
                    mcControl.RecType = 205;
                    if (!_isInitialLoad)
                    {
                        mcControl.StringValue = "";
                    }
                }
                else  // Account wise
                {
                    mcControl.IsVisible = true;
                    mcControl.Label = "Select Account";
                    mcControl.MasterType = MasterConstants.ACC_MAST;
                    mcControl.RecType = 104;
                    if (!_isInitialLoad)
                    {
                        mcControl.StringValue = "";
                    }
                }
            }

            // Update typed properties based on radio button selection
            if (_viewModel.RepOpt != null)
            {
                // AccRange and MasterRange both take the raw choice, 1 to 3.
                _viewModel.RepOpt.AccRange = repIntVal;
                _viewModel.RepOpt.MasterRange = repIntVal;

                // For choice 3 the tmp type fields keep whatever values they had before.
                if (repIntVal == 2)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.AGRP_MAST; // Group
                    _viewModel.RepOpt.tmpRecType2 = 205;
                }
                else if (repIntVal == 1)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.ACC_MAST; // Account
                    _viewModel.RepOpt.tmpRecType2 = 104;
                }

                // Reset master values only when user clicks a radio button (not on initial load)
                // AND only if mode is not 'Account wise' (where MasterName2 has no visible textbox to clear)
                if (!_isInitialLoad && repIntVal != 3)
                {
                    _viewModel.RepOpt.MasterName2 = "";
                    _viewModel.RepOpt.tmpMasterCode2 = 0;
                }
            }
        }

        /// <summary>
        /// Choice 1 hides option 251. Choice 2 shows it and, outside the initial load, clears its
        /// value. Any other value, or a missing control, changes nothing, and RepOpt is not
        /// touched.
        /// </summary>
        private void handleColAccRegSTChs(int stChs)
        {
            // Handle Stock Item selection
            var stItemControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 251);
            if (stItemControl != null)
            {
                if (stChs == 1) // All
                {
                    // LstMasterChs=1 => Stock Item DDL hidden
                    stItemControl.IsVisible = false;
                }
                else if (stChs == 2) // Individual
                {
                    // LstMasterChs=2 => Stock Item DDL visible
                    stItemControl.IsVisible = true;
                    if (!_isInitialLoad)
                    {
                        stItemControl.StringValue = "";
                    }
                }
            }
        }

        /// <summary>
        /// partyChs 1 is All, 2 Group and 3 Individual. The handler updates option 252, the Master
        /// Name 2 text box, RepOpt and the broker options 600 and 601.
        /// </summary>
        private void handleColAccRegPartyChs(int partyChs)
        {
            // Fetch the mcControl (Detailed Selection)
            var mcControl = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 252);

            // Check if wh-request or job-request type (where 1=Individual, 3=All)
            int vType = _viewModel.RepOpt?.tmpVchType ?? 0;
            // These four voucher types number their boxes in reverse order compared with all other
            // types.
            bool isWhReq = vType == 9 || vType == 3 || 
                           vType == 2 || vType == 10;
            
            // Translate logical partyChs (1=All, 2=Group, 3=Individual) to UI-specific box numerical index
            int boxIndex;
            if (isWhReq)
            {
                // Example: for these types, partyChs 1 gives boxIndex 3, 3 gives 1, and 2 stays 2.
                // Every other type keeps partyChs as it is.
                boxIndex = partyChs == 1 ? 3 : (partyChs == 3 ? 1 : partyChs);
            }
            else
            {
                boxIndex = partyChs;
            }

            if (mcControl != null)
            {
                if (partyChs == 1) // All
                {
                    // All only hides the control; its label and master type stay as they were last
                    // set.
                    mcControl.IsVisible = false;
                }
                else if (partyChs == 2) // Group
                {
                    // For wh-request: Group is item 2
                    mcControl.Label = "Select Group";
                    mcControl.MasterType = MasterConstants.AGRP_MAST;
                    mcControl.RecType = 205;
                    if (!_isInitialLoad)
                    {
                        mcControl.StringValue = "";
                    }
                    mcControl.IsVisible = true;
                    
                    // Explicitly set strMasterName2 for placeholder update
                    if (_viewModel.RepOpt != null)
                    {
                        // strMasterName2 carries the same label text as the control.
                        _viewModel.RepOpt.strMasterName2 = "Select Group";
                    }
                    // Manually update the UI textbox helper

                    if (!_isInitialLoad && _masterName2QuaraNex != null)
                    {
                        // The text box is retargeted and emptied only outside the initial load;
                        // during initialization it keeps its current master type and text.
                        _masterName2QuaraNex.MasterType = MasterConstants.AGRP_MAST;
                        if (_masterName2BrHelp != null)
                        {
                            _masterName2BrHelp.RecType = 205;
                            _masterName2QuaraNex.UpdateBrowse(_masterName2BrHelp, true);
                        }
                        _masterName2QuaraNex.Text = "";
                    }
                }
                else if (partyChs == 3) // Individual
                {
                    // For wh-request: Individual is item 1
                    mcControl.Label = "Select Account";
                    mcControl.MasterType = MasterConstants.ACC_MAST;
                    mcControl.RecType = 104;
                    if (!_isInitialLoad)
                    {
                        mcControl.StringValue = "";
                    }
                    mcControl.IsVisible = true;
                    
                    if (_viewModel.RepOpt != null)
                    {
                        _viewModel.RepOpt.strMasterName2 = "Select Account";
                    }

                    if (!_isInitialLoad && _masterName2QuaraNex != null)
                    {
                        _masterName2QuaraNex.MasterType = MasterConstants.ACC_MAST;
                        if (_masterName2BrHelp != null)
                        {
                            _masterName2BrHelp.RecType = 104;
                            _masterName2QuaraNex.UpdateBrowse(_masterName2BrHelp, true);
                        }
                        _masterName2QuaraNex.Text = "";
                    }
                }
            }

            // For the reversed voucher types this stores boxIndex, so All is stored as 3 and
            // Individual as 1. For choice 1 the tmp type fields are left unchanged.
            if (_viewModel.RepOpt != null)
            {
                // Populate logical MasterRange (1=All, 2=Group, 3=Individual) in DTO
                _viewModel.RepOpt.MasterRange = boxIndex;

                if (partyChs == 2)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.AGRP_MAST; // Group
                    _viewModel.RepOpt.tmpRecType2 = 205;
                }
                else if (partyChs == 3)
                {
                    _viewModel.RepOpt.tmpMasterType2 = MasterConstants.ACC_MAST; // Account
                    _viewModel.RepOpt.tmpRecType2 = 104;
                }

                // Unlike the account register handler, this also clears the name and code for All
                // when it is not the initial load.
                if (!_isInitialLoad)
                {
                    _viewModel.RepOpt.MasterName2 = "";
                    _viewModel.RepOpt.tmpMasterCode2 = 0;
                }
            }

            // Toggle BrokerView (600) and BrokerGrpView (601) visibility
            var brokerView = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 600);
            var brokerGrpView = _viewModel.OptionControls?.FirstOrDefault(c => c.OptionId == 601);
            
            // Broker filters are shown for All and Group and hidden for Individual. A missing
            // option is simply skipped.
            bool showBrokerFilters = (partyChs == 1 || partyChs == 2); // 1=All, 2=Group
            
            if (brokerView != null) brokerView.IsVisible = showBrokerFilters;
            if (brokerGrpView != null) brokerGrpView.IsVisible = showBrokerFilters;
            
        }
    }
}
